using System.ComponentModel;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.Integration.Model;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class VideoRecordingInfoTests
    {
        readonly VideoRecordingInfo info = new VideoRecordingInfo();

        string Error(string propertyName)
        {
            return ((IDataErrorInfo)info)[propertyName];
        }

        /// <summary>
        /// Only the folder rule is checked here: the file name rules go through GeneralFunctions,
        /// whose colour table needs WPF, which Mono does not have.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("metadata.csv")]
        [InlineData("missing/metadata.csv")]
        public void TheMetadataFileMustBeInAnExistingFolder(string file)
        {
            // Null and a bare file name are set as they are. A name with "/" is rooted in the temp
            // folder, where "missing" is expected not to exist, so all three rows break the folder
            // rule.
            info.MetadataRecordingFilePath = file == null || !file.Contains("/") ? file : Path.Combine(Path.GetTempPath(), file);

            Assert.Equal("This directory and filename are not valid.", Error("MetadataRecordingFilePath"));
        }

        [Theory]
        [InlineData("PlatformFCNameString")]
        [InlineData("FrameCenterFCNameString")]
        [InlineData("FrameOutlineFCNameString")]
        public void AFeatureClassPathOutsideAGeodatabaseIsInvalidAndClearsTheStoredName(string propertyName)
        {
            // All three names are set first, so clearing can be seen on whichever property is
            // tested. For example "PlatformFCNameString" clears "PlatformFCName".
            info.PlatformFCName = info.FrameCenterFCName = info.FrameOutlineFCName = new FeatureClassNameClass();
            // A plain temp folder path holds no geodatabase, so the string cannot resolve to a
            // feature class.
            typeof(VideoRecordingInfo).GetProperty(propertyName).SetValue(info, Path.Combine(Path.GetTempPath(), "Platform"));

            Assert.Equal("Path is invalid", Error(propertyName));
            var stored = (IFeatureClassName)typeof(VideoRecordingInfo).GetProperty(propertyName.Replace("String", "")).GetValue(info);
            Assert.Null(stored);
        }
    }
}
