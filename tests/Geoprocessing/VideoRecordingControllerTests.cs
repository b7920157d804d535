using System;
using System.IO;
using System.Reflection;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Model;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    public class VideoRecordingControllerTests
    {
        /// <summary>
        /// Builds an archive item whose controller writes into the recording info handed back.
        /// </summary>
        private static VideoItem Item(out VideoRecordingInfo recordingInfo)
        {
            var item = new VideoItem(new VideoItemInfo { ShortName = "run 1.v2", VideoFileType = VideoFileType.Archive, VideoID = Guid.NewGuid() });
            recordingInfo = new VideoRecordingInfo();
            item.VideoRecordingController = new VideoRecordingController(item, recordingInfo);
            return item;
        }

        [Fact]
        public void RecordingIsSwitchedInTheInfoOfTheItemItWasGiven()
        {
            VideoRecordingInfo recordingInfo;
            var controller = (VideoRecordingController)Item(out recordingInfo).VideoRecordingController;

            controller.StartRecording();
            Assert.True(recordingInfo.IsVideoArchivingEnabled);
            controller.StopRecording();
            Assert.False(recordingInfo.IsVideoArchivingEnabled);
        }

        [Fact]
        public void NoFeatureClassIsNamedOutsideAFileGeodatabase()
        {
            VideoRecordingInfo recordingInfo;
            var controller = (VideoRecordingController)Item(out recordingInfo).VideoRecordingController;

            // A plain temporary folder is not a file geodatabase, so none of the feature class
            // names are set.
            controller.CreateDefaultFeatureClasses(new WorkspaceNameClass { PathName = Path.GetTempPath() });

            Assert.Null(recordingInfo.PlatformFCName);
            Assert.Null(recordingInfo.FrameCenterFCName);
            Assert.Null(recordingInfo.FrameOutlineFCName);
        }

        /// <summary>
        /// ulong and decimal fall back to double. Only the string, char, bool and int cases get a
        /// nonzero length: 4096, 1, 5 and 9.
        /// </summary>
        [Theory]
        [InlineData(null, esriFieldType.esriFieldTypeString, 0)]
        [InlineData(typeof(char), esriFieldType.esriFieldTypeString, 1)]
        [InlineData(typeof(string), esriFieldType.esriFieldTypeString, 4096)]
        [InlineData(typeof(bool), esriFieldType.esriFieldTypeSmallInteger, 5)]
        [InlineData(typeof(int), esriFieldType.esriFieldTypeInteger, 9)]
        [InlineData(typeof(ulong), esriFieldType.esriFieldTypeDouble, 0)]
        [InlineData(typeof(float), esriFieldType.esriFieldTypeSingle, 0)]
        [InlineData(typeof(decimal), esriFieldType.esriFieldTypeDouble, 0)]
        [InlineData(typeof(DateTime), esriFieldType.esriFieldTypeDate, 0)]
        [InlineData(typeof(Guid), esriFieldType.esriFieldTypeGUID, 0)]
        [InlineData(typeof(byte[]), esriFieldType.esriFieldTypeBlob, 0)]
        public void EachMetadataValueTypeIsRecordedInAFieldOfItsKind(Type valueType, esriFieldType fieldType, int length)
        {
            // The recording fields are made by a private step of the controller.
            MethodInfo create = typeof(VideoRecordingController).GetMethod("CreateMetadataAttributeField", BindingFlags.NonPublic | BindingFlags.Static);
            var attribute = new MetadataAttribute { Description = "Sensor Latitude", SystemType = valueType };

            // EsriFieldName turns the space in the description into an underscore, and that name
            // is used for both the field name and the alias.
            var field = (IField)create.Invoke(null, new object[] { attribute.EsriFieldName, attribute });

            Assert.Equal("Sensor_Latitude", field.Name);
            Assert.Equal("Sensor_Latitude", field.AliasName);
            Assert.Equal(fieldType, field.Type);
            Assert.Equal(length, field.Length);
        }
    }
}
