namespace ESRI.ArcGIS.Video.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using AvDLL;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geometry;
    using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
    using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
    using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
    using ESRI.ArcGIS.Video.Geoprocessing;
    using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
    using Xunit;
    using MetaDataUID = ESRI.ArcGIS.Video.CommonGeoprocessing.Enums.MetaDataUID;

    public class ExtractMetadataFromVideoTests
    {
        [Fact]
        public void ValidationNamesTheOutputsAndTheRunStopsWhereTheHostOpensTheWorkspace()
        {
            string folder = GpHost.Folder();
            var tool = GpHost.Tool("ExtractMetadataFromVideo");
            string[] values = GpHost.Required("ExtractMetadataFromVideo", folder);
            var parameters = GpHost.Parameters(tool, values);

            Assert.All(GpHost.Validate(tool, parameters), m => Assert.Equal("", m));
            Assert.Equal(values[1] + "\\clip1_Platform", GpHost.Text(parameters, 6));
            var messages = GpHost.Execute(tool, parameters);

            // The workspace factory is made from its program id, which only the host's COM registration can do.
            Assert.StartsWith("ERROR Execute(): ", messages.Last());
            Assert.Empty(Directory.GetFileSystemEntries(values[1]));
        }

        [Theory]
        [InlineData("flight 01.mp4", "flight01")]
        [InlineData("2019-clip.ts", "_2019clip")]
        public void FeatureClassNamesComeFromTheVideoName(string video, string name)
        {
            Assert.Equal(new[] { name + "_Platform", name + "_FrameCenter", name + "_FrameOutline" }, Names(video));
        }

        [Fact]
        public void LongVideoNamesAreCutSoEachFeatureClassNameHas145Characters()
        {
            Assert.Equal(new[] { 145, 145, 145 }, Names(new string('a', 150) + ".mpg").Select(n => n.Length));
        }

        private static string[] Names(string video)
        {
            var tool = GpHost.Tool("ExtractMetadataFromVideo");
            var parameters = GpHost.Parameters(tool, GpHost.File(GpHost.Folder(), video), "/data/out.gdb");
            GpHost.Validate(tool, parameters);
            return new[] { 6, 7, 8 }.Select(i => GpHost.Text(parameters, i).Replace("/data/out.gdb\\", "")).ToArray();
        }

        [Fact]
        public void EveryNthMetadataEventIsKeptAndWrittenAsOneRowPerFeatureClass()
        {
            var tool = new ExtractVideoMetadataFunction();
            // Execute sets the extraction rate and the queue before it starts playback.
            GpHost.Set(tool, "recordingInterval", 2L);
            GpHost.Set(tool, "metadataInfoQueue", new Queue<MetadataInfo2>());
            var producer = new GvParMetadataProducer();
            producer.VideoMetadataChanged += (s, e) => GpHost.Call(tool, "MetadataProducer_VideoMetadataChanged", s, e);
            for (int i = 0; i < 4; i++)
            {
                producer.Receive(GpHost.Packet(i, 34.0 + i), MetadataSourceType.SOURCE_KLV, null);
            }
            var queue = (Queue<MetadataInfo2>)GpHost.Get(tool, "metadataInfoQueue");
            Assert.Equal(new object[] { 34.0, 36.0 }, queue.Select(m => m[MetaDataUID.UID_SENSOR_LATITUDE].Value));

            // The frame outline is simplified by the host's spatial engine, so the point rows are written here.
            var classes = new[] { FeatureClass("clip_Platform"), FeatureClass("clip_FrameCenter") };
            foreach (MetadataInfo2 record in queue)
            {
                GpHost.Call(tool, "WriteFeatures", record, classes[0], VideoRecordingType.Platform, false, "/videos/clip 1.mp4");
                GpHost.Call(tool, "WriteFeatures", record, classes[1], VideoRecordingType.FrameCenter, false, "/videos/clip 1.mp4");
            }

            foreach (IFeatureClass featureClass in classes)
            {
                IFeatureCursor cursor = featureClass.Search(null, false);
                IFeature row = cursor.NextFeature();
                Assert.Equal(34.0, row.get_Value(featureClass.FindField("Sensor_Latitude")));
                Assert.Equal("M-7", row.get_Value(featureClass.FindField("Mission_ID")));
                Assert.Equal("Mar. 04, 2015. 9:07:00.120", row.get_Value(featureClass.FindField("UNIX_Time_Stamp")));
                Assert.Equal(new DateTime(2015, 3, 4, 9, 7, 0, 120).ToString(), row.get_Value(featureClass.FindField("UNIX_Time_Stamp_Esri")));
                Assert.Equal("/videos/clip 1.mp4", row.get_Value(featureClass.FindField("Video_Source")));
                Assert.Equal(36.0, cursor.NextFeature().get_Value(featureClass.FindField("Sensor_Latitude")));
                Assert.Null(cursor.NextFeature());
            }
            IPoint platform = (IPoint)classes[0].GetFeature(1).Shape, frameCenter = (IPoint)classes[1].GetFeature(1).Shape;
            Assert.Equal(new[] { -117.2, 34.0, -117.19, 34.01 }, new[] { platform.X, platform.Y, frameCenter.X, frameCenter.Y });
        }

        [Theory]
        [InlineData(typeof(string), esriFieldType.esriFieldTypeString, 4096)]
        [InlineData(typeof(char), esriFieldType.esriFieldTypeString, 1)]
        [InlineData(typeof(bool), esriFieldType.esriFieldTypeSmallInteger, 5)]
        [InlineData(typeof(float), esriFieldType.esriFieldTypeSingle, 0)]
        [InlineData(typeof(decimal), esriFieldType.esriFieldTypeDouble, 0)]
        [InlineData(typeof(ulong), esriFieldType.esriFieldTypeDouble, 0)]
        [InlineData(typeof(DateTime), esriFieldType.esriFieldTypeDate, 0)]
        [InlineData(typeof(Guid), esriFieldType.esriFieldTypeGUID, 0)]
        [InlineData(typeof(byte[]), esriFieldType.esriFieldTypeBlob, 0)]
        [InlineData(null, esriFieldType.esriFieldTypeString, 0)]
        public void EachAttributeTypeGetsItsFieldType(Type type, esriFieldType fieldType, int length)
        {
            var field = (IField)GpHost.Call(new ExtractVideoMetadataFunction(), "CreateMetadataAttributeField", "Value", new MetadataAttribute { SystemType = type });
            Assert.Equal(fieldType, field.Type);
            Assert.Equal(length, field.Length);
        }

        /// <summary>
        /// The tool's own schema takes the host's WGS 1984 spatial reference, which only the host's
        /// class registration makes, so the rows are written into a class with the fields they fill.
        /// </summary>
        private static IFeatureClass FeatureClass(string name)
        {
            var fields = new FieldsClass();
            fields.AddField(GeneralArcObjectsFunctions.CreateOIDField("OBJECTID"));
            fields.AddField(new FieldClass { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry });
            foreach (string field in new[] { "Sensor_Latitude", "Mission_ID", "UNIX_Time_Stamp", "UNIX_Time_Stamp_Esri", "Video_Source" })
            {
                fields.AddField(new FieldClass { Name = field, Type = esriFieldType.esriFieldTypeString });
            }
            var workspace = new WorkspaceClass(GpHost.Folder("out.gdb"), esriWorkspaceType.esriLocalDatabaseWorkspace);
            return workspace.CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
        }
    }
}
