using System;
using System.IO;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.GvPar.Controller;
using ESRI.ArcGIS.Video.Integration.Model;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Mosaicking a video's frames, behind the engine's licence check (the master controller is
    /// made without its constructor). Starting names the image folder and the geodatabase and
    /// mosaic dataset from the video; with no geodatabase engine the dataset is not made, so
    /// mosaicking stays off.
    /// </summary>
    [Collection("Host application")]
    public class VideoMosaicTests
    {
        [Theory]
        [InlineData("", "Flight1Amp4")]
        [InlineData("Out.gdb", "Out")]
        public void StartingNamesTheImageFolderAndMosaicFromTheVideo(string output, string gdbName)
        {
            ArcMap.Application = null;
            string directory = Path.Combine(Path.GetTempPath(), "mosaic " + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            var item = new VideoItem(new VideoItemInfo { ShortName = "Flight 1-A.mp4" })
            {
                VideoMasterController = (GvParVideoMasterController)FormatterServices.GetUninitializedObject(typeof(GvParVideoMasterController))
            };
            try
            {
                var controller = new VideoMosaicController(item);
                controller.OutputDirectory = Path.Combine(directory, output);
                controller.StartStopMosaicking();

                string images = Path.Combine(directory, "Flight1Amp4");
                Assert.True(Directory.Exists(images));
                Assert.Equal(images, controller.DataSourceDirectory);
                Assert.Equal(gdbName, controller.GdbName);
                Assert.Equal("Flight1Amp4MD", controller.MosaicDatasetName);
                Assert.False(controller.IsMosaickingEnabled);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
