/*
 * Gathers the metadata entries from each receive callback into one MetadataInfo2 batch and
 * publishes it as CurrentMetadataInfo and through VideoMetadataChanged. It then starts a new batch
 * and wakes any thread blocked in WaitForNextMetadata. Raw bytes passed to the data receiver are
 * ignored.
 */
using AvDLL;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using MetaDataUID = ESRI.ArcGIS.Video.CommonGeoprocessing.Enums.MetaDataUID;
using System;
using System.Linq;
using System.Threading;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    public class GvParMetadataProducer : IDataReceiver, IMetadataReceiver, IMetadataProducer
    {
        /// <summary>
        /// Set each time a batch is published. Reset when a wait begins, so a signal left over from
        /// an earlier batch cannot end a new wait.
        /// </summary>
        private readonly ManualResetEventSlim dataAvailableFlag = new ManualResetEventSlim(false);
        private MetadataInfo2 metadata2;

        public GvParMetadataProducer()
        {
            metadata2 = new MetadataInfo2();
        }

        /// <summary>
        /// Special values are filled in, and the event raised, only when there is a subscriber. The
        /// event also needs at least one attribute.
        /// </summary>
        private void FireMetadataInfoChangedEvent()
        {
            CurrentMetadataInfo = metadata2;
            if (VideoMetadataChanged != null)
            {
                metadata2.TryPopulateSpecialValues(true, true, true);
                if (metadata2.MetadataAttributes.Count > 0 && VideoMetadataChanged != null)
                {
                    VideoMetadataChanged(this, new VideoMetadataEventArgs { MetadataInfo2 = metadata2 });
                }
            }
            // A fresh instance keeps the published batch from being changed by later entries.
            metadata2 = new MetadataInfo2();
            dataAvailableFlag.Set();
        }

        public bool WaitForNextMetadata(int timeoutMs)
        {
            dataAvailableFlag.Reset();
            // Returns false if no batch is published within timeoutMs.
            return dataAvailableFlag.Wait(timeoutMs);
        }

        #region IMetadataProducer Members

        public MetadataInfo2 CurrentMetadataInfo { get; set; }

        public event EventHandler<VideoMetadataEventArgs> VideoMetadataChanged;

        #endregion IMetadataProducer Members

        #region IMetadataReceiver Members

        public void Receive(MetaData[] entries, MetadataSourceType srcType, Object metadataSource)
        {
            ReceiveMetadata(entries, srcType, metadataSource);
        }

        protected void ReceiveMetadata(MetaData[] entries, MetadataSourceType srcType, Object metadataSource)
        {
            // Any exception drops the batch silently, so nothing is published and waiters are not
            // woken. Entries already added stay in metadata2 and go out with the next batch.
            try
            {
                foreach (MetaData entry in entries.ToList())
                {
                    MetadataAttribute metadataItem = new MetadataAttribute
                    {
                        Description = entry.Description,
                        ESD = entry.ESD,
                        ESDName = entry.ESDName,
                        Format = entry.Format,
                        Identifier = (MetaDataUID)entry.Identifier,
                        LDSName = entry.Description,
                        MappedUDS = entry.MappedUDS,
                        ReturnValue = entry.Value,
                        ShortName = entry.ShortName,
                        SystemType = entry.SystemType,
                        Tag = entry.Tag,
                        UDS = entry.UDS,
                        UDSName = entry.UDSName,
                        Units = entry.Units,
                        Value = entry.Value
                    };
                    if (metadataItem != null)
                    {
                        // Entries are keyed by identifier, so a repeated identifier replaces the
                        // earlier one and the last entry wins.
                        metadata2[metadataItem.Identifier] = metadataItem;
                    }
                }
                // Runs once per call, even for an empty array. CurrentMetadataInfo is still
                // replaced and waiters are still woken.
                FireMetadataInfoChangedEvent();
            }
            catch (Exception) { }
        }

        #endregion IMetadataReceiver Members

        #region IDataReceiver Members

        public void Receive(Byte[] bytes)
        {
            //No action is required; metadata is delivered later in IMetadataReceiver.ReceiveMetadata
        }

        #endregion IDataReceiver Members
    }
}
