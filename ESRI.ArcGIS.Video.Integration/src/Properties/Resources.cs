using System.IO;

namespace ESRI.ArcGIS.Video.Integration.Properties
{
    /// <summary>
    /// The cursors shipped with this assembly, read from its embedded resources.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] crosshair
        {
            get { return GetBytes("crosshair.cur"); }
        }

        internal static byte[] HighlightPoint
        {
            get { return GetBytes("HighlightPoint.cur"); }
        }

        internal static byte[] measure
        {
            get { return GetBytes("measure.cur"); }
        }

        internal static byte[] Null
        {
            get { return GetBytes("Null.cur"); }
        }

        internal static byte[] Pan
        {
            get { return GetBytes("Pan.cur"); }
        }

        internal static byte[] PanDrag
        {
            get { return GetBytes("PanDrag.cur"); }
        }

        private static byte[] GetBytes(string fileName)
        {
            // The resource name is this assembly's namespace plus ".Resources." and the file name.
            // If no resource has that name, GetManifestResourceStream returns null and CopyTo
            // throws. Each read of a property returns a new array.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("ESRI.ArcGIS.Video.Integration.Resources." + fileName))
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }
    }
}
