namespace ESRI.ArcGIS.Video.Tests
{
    using System.IO;
    using System.Linq;
    using AvDLL;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
    using ESRI.ArcGIS.Video.Geoprocessing;
    using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
    using Xunit;

    public class MosaicVideoTests
    {
        [Fact]
        public void ValidationNamesTheMosaicDatasetAndTheEnginesRefusalComesBackAsAnError()
        {
            string folder = GpHost.Folder();
            var tool = GpHost.Tool("MosaicVideo");
            string[] values = GpHost.Required("MosaicVideo", folder);
            var parameters = GpHost.Parameters(tool, values);

            Assert.All(GpHost.Validate(tool, parameters), m => Assert.Equal("", m));
            // Validation fills parameter 8 with the output workspace plus a name derived from the
            // video.
            Assert.Equal(values[1] + "\\clip1", GpHost.Text(parameters, 8));
            Assert.Equal("2", GpHost.Text(parameters, 6));
            var messages = GpHost.Execute(tool, parameters);

            // The engine's licence refusal comes back as the last message rather than as an
            // exception.
            Assert.Equal("ERROR Execute(): License  specifies an invalid or missing license!", messages.Last());
            // The only directory under the folder is the output workspace, so the refused run
            // created nothing beside it.
            Assert.Equal(new[] { values[1] }, Directory.GetDirectories(folder));
        }

        [Theory]
        [InlineData("Flight 01-a.v2.mp4", "Flight01av2")]
        [InlineData("clip.ts", "clip")]
        public void TheMosaicDatasetIsNamedAfterTheVideoWithoutSeparators(string video, string name)
        {
            var tool = GpHost.Tool("MosaicVideo");
            // Only the video and the workspace are given, and validation still derives the name
            // from them.
            var parameters = GpHost.Parameters(tool, "/videos/" + video, "/data/out.gdb");
            GpHost.Validate(tool, parameters);
            // The extension goes first, then spaces, dashes and the remaining dots: "Flight
            // 01-a.v2.mp4" gives "Flight01av2".
            Assert.Equal("/data/out.gdb\\" + name, GpHost.Text(parameters, 8));
        }

        /// <summary>
        /// When values are updated, 0.05 is raised to 0.1 and unreadable text becomes 2 with no
        /// message. Otherwise the text stays as typed and the error is reported.
        /// </summary>
        [Theory]
        [InlineData(true, "0.05", "0.1", "")]
        [InlineData(true, "every second", "2", "")]
        [InlineData(false, "0.05", "0.05", "ERROR The minimum image capture interval is 0.1 seconds.")]
        [InlineData(false, "", "", "ERROR Image Capture Interval is not in the correct format.")]
        public void TheImageCaptureIntervalIsRaisedToOneTenthOfASecond(bool updateValues, string interval, string shown, string message)
        {
            var tool = GpHost.Tool("MosaicVideo");
            var parameters = GpHost.Parameters(tool, GpHost.With(GpHost.Required("MosaicVideo", GpHost.Folder()), 6, interval));
            Assert.Equal(message, GpHost.Validate(tool, parameters, updateValues)[6]);
            Assert.Equal(shown, GpHost.Text(parameters, 6));
        }

        [Fact]
        public void TheFrameIsPlacedByTheLastMetadataThatHadCorners()
        {
            var tool = new MosaicVideoFunction();
            var producer = new GvParMetadataProducer();
            // The tool's private handler receives every batch the producer publishes.
            producer.VideoMetadataChanged += (s, e) => GpHost.Call(tool, "MetadataProducer_VideoMetadataChanged", s, e);
            producer.Receive(GpHost.Packet(1, 34.0), MetadataSourceType.SOURCE_KLV, null);
            MetadataInfo2 withCorners = (MetadataInfo2)GpHost.Get(tool, "_metadataInfo");
            // Only the first five items of the second packet are sent, so that batch has no
            // corners. The tool keeps the earlier metadata and its corners.
            producer.Receive(GpHost.Packet(2, 35.0).Take(5).ToArray(), MetadataSourceType.SOURCE_KLV, null);

            Assert.Same(withCorners, GpHost.Get(tool, "_metadataInfo"));
            Assert.Equal(withCorners.FrameCorners, (WKSPointZ[])GpHost.Get(tool, "_frameCorners"));
            Assert.Equal(4, withCorners.FrameCorners.Length);
        }
    }
}
