namespace ESRI.ArcGIS.Video.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using AvDLL;
    using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
    using ESRI.ArcGIS.Video.Geoprocessing;
    using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
    using Xunit;

    public class ExtractVideoFramesForOrthomosaicTests
    {
        [Fact]
        public void AValidRunReachesTheEngineWhoseRefusalComesBackAsAnError()
        {
            string folder = GpHost.Folder();
            var tool = GpHost.Tool("ExtractVideoFramesForOrthomosaic");
            var parameters = GpHost.Parameters(tool, GpHost.Required("ExtractVideoFramesForOrthomosaic", folder));

            Assert.All(GpHost.Validate(tool, parameters), m => Assert.Equal("", m));
            var messages = GpHost.Execute(tool, parameters);

            Assert.Equal("ERROR License  specifies an invalid or missing license!", messages.Last());
            Assert.Equal(new[] { Path.Combine(folder, "out.gdb") }, Directory.GetDirectories(folder));
        }

        [Theory]
        [InlineData(1, "/no/such/folder", "ERROR The Output Image and Metadata Directory parameter is invalid.  Please check the path and try again.")]
        [InlineData(2, "sixty", "ERROR The Image overlap Percent parameter is invalid.  Please check the value and try again.")]
        [InlineData(0, "/videos/clip", "ERROR The Input Video File parameter is invalid. Please check the path and try again.")]
        public void BadValuesStopTheRunBeforeTheEngine(int index, string value, string message)
        {
            var tool = GpHost.Tool("ExtractVideoFramesForOrthomosaic");
            var parameters = GpHost.Parameters(tool, GpHost.With(GpHost.Required("ExtractVideoFramesForOrthomosaic", GpHost.Folder()), index, value));
            Assert.Equal(message, GpHost.Execute(tool, parameters).Last());
        }

        [Theory]
        [InlineData("CSV", "WARNING To manually enter a value for focal length use Metadata Type EXIF.", "")]
        [InlineData("EXIF", "", "35")]
        public void AFocalLengthIsOnlyKeptForExifMetadata(string metadataType, string message, string focalLength)
        {
            var tool = GpHost.Tool("ExtractVideoFramesForOrthomosaic");
            var parameters = GpHost.Parameters(tool, GpHost.With(GpHost.With(GpHost.Required("ExtractVideoFramesForOrthomosaic", GpHost.Folder()), 4, metadataType), 5, "35"));
            Assert.Equal(message, GpHost.Validate(tool, parameters)[5]);
            Assert.Equal(focalLength, GpHost.Text(parameters, 5));
        }

        [Fact]
        public void EachFrameIsRecordedOnceAndItsCsvRowFollowsTheHeader()
        {
            var tool = new ExtractVideoFramesForOrthomosaic();
            MetadataInfo2 record = null;
            var producer = new GvParMetadataProducer();
            producer.VideoMetadataChanged += (s, e) => record = e.MetadataInfo2;
            producer.Receive(GpHost.Packet(5, 34.0), MetadataSourceType.SOURCE_KLV, null);
            record.ElapsedTime = TimeSpan.FromSeconds(5);

            string temp = GpHost.File(GpHost.Folder(), "temp_coords.txt");
            GpHost.Call(tool, "WriteVideoMetadataToTempFile", record, temp);
            GpHost.Call(tool, "WriteVideoMetadataToTempFile", record, temp);
            string[] lines = File.ReadAllLines(temp);
            Assert.Equal(new[] { "00:00:05" }.Concat(record.FrameCorners.Select(c => c.Y + ", " + c.X)), lines);

            string[] row = ((string)GpHost.Call(tool, "GetMetadataValuesAsString", record, TimeSpan.FromSeconds(65))).Split(new[] { ", " }, StringSplitOptions.None);
            Assert.Equal(new[] { "34.01", "-117.19", "1500", "34", "-117.2", "", "", "", "", "", "", "03-04-2015 09:07:05", "2015/03/04 9:07:05.120", "00.00:01:05", "" },
                row.Take(15));
            Assert.Equal(record.FrameCorners.SelectMany(c => new[] { c.Y.ToString(), c.X.ToString() }), row.Skip(15));
        }
    }
}
