using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.GvPar.Controller;
using ESRI.ArcGIS.Video.Integration.Controller;
using ESRI.ArcGIS.Video.Integration.Model;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Recording metadata while playing, behind the engine's licence check (the master controller is
    /// made without its constructor): the archive reopens the feature classes from their stored
    /// names and writes one feature per queued frame to each. The attributes carry no description,
    /// whose setter needs WPF, so only the shapes, time stamp and video source are written.
    /// </summary>
    [Collection("Host application")]
    public class MetadataArchiveTests
    {
        /// <summary>
        /// Only the fields the archive writes are made: the shape, the time stamp and the video
        /// source. The name handed back is what the recording info stores and the archive reopens.
        /// </summary>
        static IFeatureClassName Create(IWorkspaceName gdb, string name, esriGeometryType shape)
        {
            var fields = new FieldsClass();
            fields.AddField(new FieldClass { Name = "OBJECTID", Type = esriFieldType.esriFieldTypeOID });
            fields.AddField(new FieldClass { Name = "SHAPE", Type = esriFieldType.esriFieldTypeGeometry, GeometryDef = new GeometryDefClass { GeometryType = shape } });
            fields.AddField(new FieldClass { Name = "UNIX_Time_Stamp_Esri", Type = esriFieldType.esriFieldTypeDate });
            fields.AddField(new FieldClass { Name = "Video_Source", Type = esriFieldType.esriFieldTypeString, Length = 4096 });
            ((IFeatureWorkspace)((IName)gdb).Open()).CreateFeatureClass(name, fields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            return new FeatureClassNameClass { Name = name, WorkspaceName = gdb };
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EachQueuedFrameIsWrittenToEachNamedClass(bool withFrameCenter)
        {
            // ArcMap.Application is static, which is why this class shares the non-parallel
            // collection.
            ArcMap.Application = new ApplicationClass { Document = new MxDocumentClass() };
            // The GUID in "N" form gives each run its own folder, and the finally block deletes it
            // even when an assertion fails.
            string directory = Path.Combine(Path.GetTempPath(), "archive " + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var gdb = new FileGDBWorkspaceFactoryClass().Create(directory, "Flight.gdb", null, 0);
                var recording = new VideoRecordingInfo
                {
                    PlatformFCName = Create(gdb, "Platform", esriGeometryType.esriGeometryPoint),
                    FrameCenterFCName = withFrameCenter ? Create(gdb, "Center", esriGeometryType.esriGeometryPoint) : null,
                    FrameOutlineFCName = Create(gdb, "Outline", esriGeometryType.esriGeometryPolygon),
                    IsVideoArchivingEnabled = true
                };
                var item = new VideoItem(new VideoItemInfo { SourceUri = new Uri("file:///data/flight.ts") });
                item.VideoRecordingController = new VideoRecordingController(item, recording);
                var master = (GvParVideoMasterController)FormatterServices.GetUninitializedObject(typeof(GvParVideoMasterController));
                // The player is marked Playing, since metadata is recorded while playing.
                master.VideoPlayerController = new GvParVideoPlayerController(item) { VideoPlayerState = VideoState.Playing };
                item.VideoMasterController = master;

                var time = new DateTime(2015, 6, 1, 12, 0, 0, 750);
                var metadata = new MetadataInfo2();
                foreach (var value in new (MetaDataUID, object)[] { (MetaDataUID.UID_UNIX_TIME_STAMP, time),
                    (MetaDataUID.UID_SENSOR_LONGITUDE, 8.5), (MetaDataUID.UID_SENSOR_LATITUDE, 47.5), (MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, 900.0),
                    (MetaDataUID.UID_FRAME_CENTER_LONGITUDE, 8.6), (MetaDataUID.UID_FRAME_CENTER_LATITUDE, 47.6),
                    (MetaDataUID.UID_CORNER_LONGITUDE_POINT_1, 8.0), (MetaDataUID.UID_CORNER_LATITUDE_POINT_1, 47.0),
                    (MetaDataUID.UID_CORNER_LONGITUDE_POINT_2, 9.0), (MetaDataUID.UID_CORNER_LATITUDE_POINT_2, 47.0),
                    (MetaDataUID.UID_CORNER_LONGITUDE_POINT_3, 9.0), (MetaDataUID.UID_CORNER_LATITUDE_POINT_3, 48.0),
                    (MetaDataUID.UID_CORNER_LONGITUDE_POINT_4, 8.0), (MetaDataUID.UID_CORNER_LATITUDE_POINT_4, 48.0) })
                {
                    // Value and ReturnValue hold the same object, and SystemType is its run-time
                    // type: DateTime for the time stamp, double for the rest.
                    metadata[value.Item1] = new MetadataAttribute { Identifier = value.Item1, ReturnValue = value.Item2, Value = value.Item2, SystemType = value.Item2.GetType() };
                }
                metadata.TryPopulateSpecialValues(true, true, true);

                var archive = new MetadataGeodatabaseArchive2 { VideoItem = item };
                archive.EnqueueMetadata(metadata);
                // One frame is enqueued, so each named class should receive exactly one feature.
                Assert.True(archive.WriteQueuedMetadata(5));

                var workspace = (IFeatureWorkspace)((IName)gdb).Open();
                foreach (var name in withFrameCenter ? new[] { "Platform", "Center", "Outline" } : new[] { "Platform", "Outline" })
                {
                    var row = Assert.Single(((FeatureClassClass)workspace.OpenFeatureClass(name)).Rows);
                    Assert.Equal(time, row.get_Value(row.Fields.FindField("UNIX_Time_Stamp_Esri")));
                    Assert.Equal("/data/flight.ts", row.get_Value(row.Fields.FindField("Video_Source")));
                }
                var platform = (IPoint)((FeatureClassClass)workspace.OpenFeatureClass("Platform")).Rows.Single().Shape;
                // The platform point takes the sensor longitude, latitude and true altitude as X,
                // Y and Z.
                Assert.Equal(new[] { 8.5, 47.5, 900.0 }, new[] { platform.X, platform.Y, platform.Z });
                if (withFrameCenter)
                {
                    var center = (IPoint)((FeatureClassClass)workspace.OpenFeatureClass("Center")).Rows.Single().Shape;
                    Assert.Equal(new[] { 8.6, 47.6 }, new[] { center.X, center.Y });
                }
                var outline = (IPointCollection)((FeatureClassClass)workspace.OpenFeatureClass("Outline")).Rows.Single().Shape;
                // The four corners plus the point that closes the ring make 5.
                Assert.Equal(5, outline.PointCount);
                // Writing drains the queue.
                Assert.True(archive.QueueEmpty);
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
