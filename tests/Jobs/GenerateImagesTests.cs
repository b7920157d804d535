using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.GvPar.Controller;
using ESRI.ArcGIS.Video.Integration.Controller;
using ESRI.ArcGIS.Video.Integration.Model;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Generating images from a video, behind the engine's licence check: the master controller is
    /// made without its constructor and given the player controller and metadata producer that
    /// the constructor makes after the check. With no default geodatabase the images go to the
    /// temp folder.
    /// </summary>
    [Collection("Host application")]
    public class GenerateImagesTests
    {
        [Theory]
        [InlineData(VideoFileType.Archive, ".ts")]
        [InlineData(VideoFileType.Stream, "")]
        public void StartingMakesTheVideosImageFolderAndStoppingEndsTheCapture(VideoFileType type, string folderSuffix)
        {
            ArcMap.Application = null;
            string name = "images " + Guid.NewGuid().ToString("N");
            var item = new VideoItem(new VideoItemInfo { ShortName = name + ".ts", VideoFileType = type });
            var master = (GvParVideoMasterController)FormatterServices.GetUninitializedObject(typeof(GvParVideoMasterController));
            typeof(GvParVideoMasterController).GetField("_metadataProducer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(master, new GvParMetadataProducer());
            master.VideoPlayerController = new GvParVideoPlayerController(item);
            item.VideoMasterController = master;
            var folder = new DirectoryInfo(Path.Combine(Path.GetTempPath(), name + folderSuffix));
            try
            {
                var controller = new VideoGenerateImagesController(item);
                controller.StartGeneratingImages();
                Assert.True(controller.IsGenerateImagesEnabled);
                Assert.True(folder.Exists);
                Assert.Equal(folder.FullName, controller.ImageOutputDirectory.FullName);

                controller.StopGeneratingImages();
                Assert.False(controller.IsGenerateImagesEnabled);
            }
            finally
            {
                if (Directory.Exists(folder.FullName)) folder.Delete(true);
            }
        }
    }
}
