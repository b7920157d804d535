using System;
using System.Collections.Generic;
using AvDLL;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.GvPar.Controller;
using Xunit;
using Uid = ESRI.ArcGIS.Video.Common.Enums.MetaDataUID;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// Feeds the producer the batches of decoded KLV items that the engine's metadata callback
    /// delivers; each batch is turned into the metadata model on the WPF dispatcher.
    /// </summary>
    public class GvParMetadataProducerTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test starts with an empty list.
        /// </summary>
        readonly GvParMetadataProducer producer = new GvParMetadataProducer();
        readonly List<MetadataInfo2> published = new List<MetadataInfo2>();

        public GvParMetadataProducerTests()
        {
            producer.VideoMetadataChanged += (s, e) => published.Add(e.MetadataInfo2);
        }

        static MetaData Item(MetaDataUID uid, object value)
        {
            return new MetaData { Identifier = uid, Value = value, Description = uid.ToString() };
        }

        void Receive(MetadataSourceType source, params MetaData[] batch)
        {
            producer.Receive(batch, source, null);
        }

        [WpfFact]
        public void ABatchIsPublishedOnceKeyedByIdentifierWithTheLastItemWinning()
        {
            var time = new DateTime(2020, 5, 17, 8, 30, 0);
            var mission = Item(MetaDataUID.UID_MISSION_ID, "second");
            Wpf.Run(() => Receive(MetadataSourceType.SOURCE_KLV,
                Item(MetaDataUID.UID_MISSION_ID, "first"), Item(MetaDataUID.UID_UNIX_TIME_STAMP, time), mission));
            var info = Assert.Single(published);
            Assert.Equal(2, info.MetadataAttributes.Count);
            var attribute = info[Uid.UID_MISSION_ID];
            Assert.Equal("second", attribute.Value);
            Assert.Equal("second", attribute.ReturnValue);
            Assert.Equal("UID_MISSION_ID", attribute.LDSName);
            // ShortName and Units are copied from the item itself.
            Assert.Equal(mission.ShortName, attribute.ShortName);
            Assert.Equal(mission.Units, attribute.Units);
            Assert.Equal(time, info.Timestamp);
        }

        /// <summary>
        /// An ESD batch after KLV is still published, and so is KLV after KLV. Only KLV after ESD
        /// is dropped.
        /// </summary>
        [WpfTheory]
        [InlineData(MetadataSourceType.SOURCE_ESD, MetadataSourceType.SOURCE_KLV, 1)]
        [InlineData(MetadataSourceType.SOURCE_KLV, MetadataSourceType.SOURCE_ESD, 2)]
        [InlineData(MetadataSourceType.SOURCE_KLV, MetadataSourceType.SOURCE_KLV, 2)]
        public void KlvBatchesAreIgnoredOnceAnEsdBatchHasArrived(MetadataSourceType first, MetadataSourceType second, int batches)
        {
            // Separate runs let the first batch be published before the second arrives.
            Wpf.Run(() => Receive(first, Item(MetaDataUID.UID_MISSION_ID, "a")));
            Wpf.Run(() => Receive(second, Item(MetaDataUID.UID_MISSION_ID, "b")));
            Assert.Equal(batches, published.Count);
        }

        [WpfFact]
        public void ABatchArrivingWhileOneIsQueuedIsDropped()
        {
            // Both batches arrive in one run, so the first is still queued when the second comes.
            Wpf.Run(() =>
            {
                Receive(MetadataSourceType.SOURCE_KLV, Item(MetaDataUID.UID_MISSION_ID, "queued"));
                Receive(MetadataSourceType.SOURCE_KLV, Item(MetaDataUID.UID_MISSION_ID, "dropped"));
            });
            Assert.Equal("queued", Assert.Single(published)[Uid.UID_MISSION_ID].Value);
        }
    }
}
