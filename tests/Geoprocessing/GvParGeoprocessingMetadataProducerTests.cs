using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using AlteZo;
using AvDLL;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
using Xunit;
using UID = ESRI.ArcGIS.Video.CommonGeoprocessing.Enums.MetaDataUID;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Starts behind the engine's licence check: the producer is handed the decoded entries that
    /// the player would deliver.
    /// </summary>
    public class GvParGeoprocessingMetadataProducerTests
    {
        private static readonly DateTime Time = new DateTime(2014, 3, 5, 14, 30, 15);

        private static MetaData Entry(MetaDataUID id, string description, object value)
        {
            return new MetaData { Identifier = id, Description = description, Value = value };
        }

        private static MetaData[] Frame(params MetaDataUID[] leaveOut)
        {
            var entries = new List<MetaData>
            {
                Entry(MetaDataUID.UID_UNIX_TIME_STAMP, "UNIX Time Stamp", Time),
                Entry(MetaDataUID.UID_SENSOR_LONGITUDE, "Sensor Longitude", -117.1),
                Entry(MetaDataUID.UID_SENSOR_LATITUDE, "Sensor Latitude", 34.1),
                Entry(MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, "Sensor True Altitude", 1500.0),
                Entry(MetaDataUID.UID_FRAME_CENTER_LONGITUDE, "Frame Center Longitude", -117.0),
                Entry(MetaDataUID.UID_FRAME_CENTER_LATITUDE, "Frame Center Latitude", 34.0),
            };
            for (int i = 0; i < 8; i++)
            {
                // Corners 1 to 4, latitude then longitude, as the engine numbers them.
                var id = (MetaDataUID)((int)MetaDataUID.UID_CORNER_LATITUDE_POINT_1 + i);
                entries.Add(Entry(id, id.ToString(), i % 2 == 0 ? 34.0 + i : -117.0 - i));
            }
            return entries.Where(e => !leaveOut.Contains(e.Identifier)).ToArray();
        }

        private static List<MetadataInfo2> Listen(GvParMetadataProducer producer)
        {
            var received = new List<MetadataInfo2>();
            producer.VideoMetadataChanged += (s, e) => received.Add(e.MetadataInfo2);
            return received;
        }

        [Fact]
        public void ABatchOfEngineEntriesBecomesOneMetadataEvent()
        {
            var producer = new GvParMetadataProducer();
            var received = Listen(producer);

            producer.Receive(Frame(), MetadataSourceType.SOURCE_KLV, null);

            MetadataInfo2 info = Assert.Single(received);
            Assert.Same(info, producer.CurrentMetadataInfo);
            Assert.Equal(14, info.MetadataAttributes.Count);
            MetadataAttribute latitude = info[UID.UID_SENSOR_LATITUDE];
            Assert.Equal(34.1, latitude.ReturnValue);
            Assert.Equal("Sensor_Latitude", latitude.EsriFieldName);
            Assert.Equal(Time, info.Timestamp);
            Assert.Equal(-117.1, info.CameraPoint.Value.X);
            Assert.Equal(34.1, info.CameraPoint.Value.Y);
            Assert.Equal(1500.0, info.CameraPoint.Value.Z);
            Assert.Equal(-117.0, info.FrameCenterPoint.Value.X);
            Assert.Equal(new[] { -118.0, -120.0, -122.0, -124.0 }, info.FrameCorners.Select(c => c.X));
            Assert.Equal(new[] { 34.0, 36.0, 38.0, 40.0 }, info.FrameCorners.Select(c => c.Y));
        }

        [Fact]
        public void EachBatchGetsItsOwnMetadataAndTheLastEntryOfAnIdentifierWins()
        {
            var producer = new GvParMetadataProducer();
            var received = Listen(producer);

            producer.Receive(Frame(), MetadataSourceType.SOURCE_KLV, null);
            producer.Receive(new[] { Entry(MetaDataUID.UID_MISSION_ID, "Mission ID", "A"), Entry(MetaDataUID.UID_MISSION_ID, "Mission ID", "B") },
                MetadataSourceType.SOURCE_KLV, null);

            Assert.Equal(2, received.Count);
            Assert.Equal(14, received[0].MetadataAttributes.Count);
            Assert.Equal("B", Assert.Single(received[1].MetadataAttributes).Value.Value);
            Assert.Null(received[1].CameraPoint);
        }

        [Theory]
        [InlineData(MetaDataUID.UID_CORNER_LONGITUDE_POINT_3, true, false)]
        [InlineData(MetaDataUID.UID_SENSOR_LATITUDE, false, true)]
        public void APartialBatchKeepsOnlyThePlacesItFullyDescribes(MetaDataUID missing, bool hasCamera, bool hasCorners)
        {
            var producer = new GvParMetadataProducer();
            var received = Listen(producer);

            producer.Receive(Frame(missing), MetadataSourceType.SOURCE_KLV, null);

            MetadataInfo2 info = Assert.Single(received);
            Assert.Equal(hasCamera, info.CameraPoint.HasValue);
            Assert.Equal(hasCorners, info.FrameCorners != null);
            Assert.True(info.FrameCenterPoint.HasValue);
        }

        [Fact]
        public void WithoutAListenerTheBatchIsKeptButNotWorkedOut()
        {
            var producer = new GvParMetadataProducer();

            producer.Receive(Frame(), MetadataSourceType.SOURCE_KLV, null);

            Assert.Equal(14, producer.CurrentMetadataInfo.MetadataAttributes.Count);
            Assert.Null(producer.CurrentMetadataInfo.Timestamp);
            Assert.Null(producer.CurrentMetadataInfo.CameraPoint);
        }

        [Fact]
        public void ABatchThatCannotBeReadRaisesNoEvent()
        {
            var producer = new GvParMetadataProducer();
            var received = Listen(producer);

            producer.Receive(null, MetadataSourceType.SOURCE_KLV, null);
            // A timestamp that is not a date fails while the places are worked out.
            producer.Receive(new[] { Entry(MetaDataUID.UID_UNIX_TIME_STAMP, "UNIX Time Stamp", 1394029815000000L) }, MetadataSourceType.SOURCE_KLV, null);

            Assert.Empty(received);
        }

        [Fact]
        public void AMultiplexerPayloadReleasesTheBuffersOfItsItemsAndKeepsTheItems()
        {
            Type payloadType = typeof(GvParMetadataProducer).Assembly.GetType("ESRI.ArcGIS.Video.GvParGeoprocessing.Controller.MetadataPayload");
            object payload = Activator.CreateInstance(payloadType, 2500L);
            var items = (List<DecodedMetadataItem_s>)payloadType.GetField("items").GetValue(payload);
            items.Add(new DecodedMetadataItem_s(MetadataItemIDs.MISSION_ID, "M-7"));
            items.Add(new DecodedMetadataItem_s(MetadataItemIDs.SENSOR_LATITUDE, 34.1));

            payloadType.GetMethod("Dispose").Invoke(payload, null);

            Assert.Equal(2500L, payloadType.GetField("timestamp").GetValue(payload));
            Assert.Equal(2, items.Count);
            Assert.Equal(IntPtr.Zero, items[1].raw);
        }
    }
}
