namespace ESRI.ArcGIS.Video.Tests
{
    using System.IO;
    using System.Linq;
    using Xunit;

    public class MosaicVideoFramesTests
    {
        [Fact]
        public void ValidationNamesTheMosaicDatasetAndTheRunStopsWhereTheHostOpensTheWorkspace()
        {
            // The space, dash and dots in the folder name exercise how the mosaic dataset name is
            // derived.
            string folder = GpHost.Folder("Flight 7-a.b");
            GpHost.File(folder, "frame1.ntf");
            GpHost.File(folder, "frame1.csv", "Elapsed Video Time,Video Source\n00:00:01,clip.ts\n");
            var tool = GpHost.Tool("MosaicVideoFrames");
            string[] values = GpHost.Required("MosaicVideoFrames", folder);
            var parameters = GpHost.Parameters(tool, values);

            Assert.All(GpHost.Validate(tool, parameters), m => Assert.Equal("", m));
            // The last dot part and then the separators are dropped, so "Flight 7-a.b" gives
            // "Flight7a". It is joined to the output workspace with a backslash.
            Assert.Equal(values[1] + "\\Flight7a", GpHost.Text(parameters, 4));
            var messages = GpHost.Execute(tool, parameters);

            // The workspace factory is made from its program id, which only the host's COM registration can do.
            Assert.StartsWith("ERROR Execute(): ", messages.Last());
            // The failed run leaves the output workspace empty.
            Assert.Empty(Directory.GetFileSystemEntries(values[1]));
        }

        [Fact]
        public void AMissingFrameFolderCancelsTheRun()
        {
            var tool = GpHost.Tool("MosaicVideoFrames");
            string[] values = GpHost.With(GpHost.Required("MosaicVideoFrames", GpHost.Folder()), 0, "/no/such/frames");
            var messages = GpHost.Execute(tool, GpHost.Parameters(tool, values));
            Assert.Equal("The image folder is invalid.  The operation has been cancelled.", messages.Last());
        }
    }
}
