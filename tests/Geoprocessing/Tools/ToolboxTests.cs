namespace ESRI.ArcGIS.Video.Tests
{
    using System.Collections.Generic;
    using ESRI.ArcGIS.Geoprocessing;
    using ESRI.ArcGIS.Video.Geoprocessing;
    using Xunit;

    public class ToolboxTests
    {
        [Fact]
        public void TheHostGetsSixToolsByNameAndTheLicensingRefusesEach()
        {
            IGPFunctionFactory factory = new VideoFunctionFactory();
            List<string> found = new List<string>();
            IEnumGPName names = factory.GetFunctionNames();
            names.Reset();
            // The enumerator is walked until Next returns null.
            for (IGPName name = names.Next(); name != null; name = names.Next())
            {
                IGPFunction tool = factory.GetFunction(name.Name);
                Assert.Same(factory, name.Factory);
                Assert.Equal(name.DisplayName, tool.DisplayName);
                Assert.Equal(name.Name, factory.GetFunctionName(tool.Name).Name);
                // Every tool reports itself unlicensed under the test host.
                Assert.False(tool.IsLicensed());
                found.Add(name.Name);
            }
            // The enumeration order is fixed and is checked as a whole.
            Assert.Equal(new[] { "ExtractMetadataFromVideo", "MosaicVideo", "ExtractVideoExtent", "VideoMultiplexer", "MosaicVideoFrames", "ExtractVideoFramesForOrthomosaic" }, found);
            // Lookup by name is case-sensitive, and an unknown name gives null rather than an
            // exception.
            Assert.Null(factory.GetFunction("extractmetadatafromvideo"));
            Assert.Null(factory.GetFunctionName("Unknown"));
        }
    }
}
