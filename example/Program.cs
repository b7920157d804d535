using System;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Video.Geoprocessing;

namespace ESRI.ArcGIS.Video.Example
{
    /// <summary>Does the host's part at each start of the project, and no more.</summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            StartGeoprocessing();
            AddInStart.Run();
        }

        /// <summary>
        /// The geoprocessing start: the host creates the toolbox's factory, asks it for the tool
        /// names and for each tool by name, and checks whether the tool is licensed.
        /// </summary>
        private static void StartGeoprocessing()
        {
            IGPFunctionFactory factory = new VideoFunctionFactory();
            Console.WriteLine("Toolbox: " + factory.Name);
            IEnumGPName names = factory.GetFunctionNames();
            names.Reset();
            for (IGPName name = names.Next(); name != null; name = names.Next())
            {
                IGPFunction tool = factory.GetFunction(name.Name);
                Console.WriteLine("  {0} ({1}): {2} parameters, licensed: {3}",
                    name.Name, tool.DisplayName, tool.ParameterInfo.Count, tool.IsLicensed());
            }
        }
    }
}
