namespace ESRI.ArcGIS.Video.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using AvDLL;
    using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
    using ESRI.ArcGIS.Video.Geoprocessing;
    using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
    using Xunit;

    public class ExtractVideoExtentTests
    {
        [Fact]
        public void ValidationNamesTheOutputsAndTheRunReportsTheEnginesRefusal()
        {
            string folder = GpHost.Folder();
            var tool = new ExtractVideoExtentFunction();
            string[] values = GpHost.Required("ExtractVideoExtent", folder);
            var parameters = GpHost.Parameters(tool, values);

            Assert.All(GpHost.Validate(tool, parameters), m => Assert.Equal("", m));
            Assert.Equal(values[1], GpHost.Text(parameters, 6));
            Assert.Equal("clip1_FrameOutline", GpHost.Get(tool, "frameOutlineFCName"));
            var messages = GpHost.Execute(tool, parameters);

            Assert.Equal("ERROR License  specifies an invalid or missing license!", messages.Last());
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(folder, "out.gdb")));
        }

        [Theory]
        [InlineData(1L, new[] { 0, 1, 2, 3, 4 })]
        [InlineData(3L, new[] { 1, 4 })]
        public void TheExtractionRateKeepsEveryNthMetadataEvent(long rate, int[] kept)
        {
            var tool = new ExtractVideoExtentFunction();
            // Execute sets the rate and the queue before it starts playback.
            GpHost.Set(tool, "recordingInterval", rate);
            GpHost.Set(tool, "metadataInfoQueue", new Queue<MetadataInfo2>());
            var producer = new GvParMetadataProducer();
            producer.VideoMetadataChanged += (s, e) => GpHost.Call(tool, "MetadataProducer_VideoMetadataChanged", s, e);
            for (int i = 0; i < 5; i++)
            {
                producer.Receive(GpHost.Packet(i, i), MetadataSourceType.SOURCE_KLV, null);
            }
            var queue = (Queue<MetadataInfo2>)GpHost.Get(tool, "metadataInfoQueue");
            Assert.Equal(kept, queue.Select(m => m.Timestamp.Value.Second));
        }
    }
}
