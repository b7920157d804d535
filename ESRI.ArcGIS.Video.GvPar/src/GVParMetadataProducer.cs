/*
 * Receives metadata batches from an AvDLL player and republishes them as one VideoMetadataChanged
 * event per batch on the WPF UI thread. Receive runs on the player's side. It drops a batch while
 * an earlier one is still queued or being processed. Once an ESD batch has arrived, it also
 * ignores KLV batches. Accepted entries are copied into a list and queued on the application
 * dispatcher to ReceiveMetadata. ReceiveMetadata turns each entry into a MetadataAttribute in the
 * shared metadata2 instance and then calls FireMetadataInfoChangedEvent. That method raises the
 * event and starts a fresh instance for the next batch.
 */
using AvDLL;

using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Logging;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    public class GvParMetadataProducer : AbstractNotifyPropertyChanged, IDataReceiver, IMetadataReceiver, IMetadataProducer
    {
        private static readonly log4net.ILog log =
            ApplicationLog.GetLog(typeof(GvParMetadataProducer));
        /// <summary>
        /// Collects the attributes of the batch being processed. It is replaced by a new instance
        /// after every fire, so an event handler keeps an instance that this class never writes to
        /// again.
        /// </summary>
        private MetadataInfo2 metadata2;

        private readonly ManualResetEventSlim dataAvailableFlag = new ManualResetEventSlim();
        private EventHandler<VideoMetadataEventArgs> _videoMetadataChangedEvent;
        /// <summary>
        /// Set by Receive when a batch is queued and cleared in ReceiveMetadata's finally block.
        /// While it is true, incoming batches are discarded, not queued.
        /// </summary>
        private bool klvInProgress = false;
        /// <summary>
        /// Latched to true by the first ESD batch and never reset, so from then on every KLV batch
        /// is ignored.
        /// </summary>
        private bool klvPredatorMetadata = false;

        public GvParMetadataProducer()
        {
            metadata2 = new MetadataInfo2();
        }

        private void FireMetadataInfoChangedEvent()
        {
            if (_videoMetadataChangedEvent != null)
            {
                this.metadata2.TryPopulateSpecialValues(true, true, true);
                // The event is raised only when the batch produced at least one attribute and a
                // WPF application exists. Otherwise the batch is discarded.
                if (metadata2.MetadataAttributes.Count > 0 && Application.Current != null && _videoMetadataChangedEvent != null)
                {
                    VideoMetadataEventArgs args = new VideoMetadataEventArgs()
                    {
                        MetadataInfo2 = metadata2
                    };

                    _videoMetadataChangedEvent(this, args);
                }
            }
            
            // The new instance is created whether or not the event was raised, so no attributes
            // carry over from one batch to the next.
            this.metadata2 = new MetadataInfo2();
        }


        public bool WaitForNextMetadata(int timeoutMs)
        {

            return false;
        }

        public event EventHandler<VideoMetadataEventArgs> VideoMetadataChanged
        {
            add
            {
                _videoMetadataChangedEvent += value;
            }

            remove
            {
                _videoMetadataChangedEvent -= value;
            }
        }


        public void Receive(MetaData[] entries, MetadataSourceType sourceType, object sourceData)
        {
            if (this.klvInProgress)
                return;

            switch (sourceType)
            {
                case MetadataSourceType.SOURCE_ESD:
                    this.klvPredatorMetadata = true;
                    break;
                // Only the ESD and KLV source types are filtered here. Any other source type goes
                // straight through to queuing.
                case MetadataSourceType.SOURCE_KLV:
                    if (this.klvPredatorMetadata)
                        return;
                    break;
            }
            Application app = Application.Current;
            // Without a WPF application there is no dispatcher to marshal to. The batch is dropped
            // without setting klvInProgress.
            if (app == null)
                return;
            this.klvInProgress = true;
            // A null array becomes an empty list. That list still reaches
            // FireMetadataInfoChangedEvent, which then usually finds no attributes and raises
            // nothing.
            List<MetaData> metaDataList = new List<MetaData>(entries == null ? new MetaData[] { } : entries);

            Action<List<MetaData>> receiveMetadata = this.ReceiveMetadata;
            // BeginInvoke returns at once, and ReceiveMetadata later runs on the UI thread. The
            // copied list keeps the queued batch independent of the caller's array.
            app.Dispatcher.BeginInvoke(receiveMetadata, metaDataList);
            
        }

        protected void ReceiveMetadata(List<MetaData> entries)
        {
            try
            {
                try
                {
                    if (entries != null)
                    {
                        foreach (MetaData entry in entries)
                        {
                            MetadataAttribute attributeEntry = new MetadataAttribute
                            {
                                Description = entry.Description,
                                ESD = entry.ESD,
                                ESDName = entry.ESDName,
                                Format = entry.Format,
                                Identifier = (ESRI.ArcGIS.Video.Common.Enums.MetaDataUID)entry.Identifier,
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

                            // Attributes are keyed by Identifier, so if a batch holds two entries
                            // with the same identifier, the later one wins.
                            metadata2[attributeEntry.Identifier] = attributeEntry;
                        }
                        FireMetadataInfoChangedEvent();
                        
                    }
                }
                catch (Exception e)
                {
                    log.Error(e.Message, e);
                }
            }
            finally
            {
                // Clearing the flag in finally means an exception in one batch does not block all
                // later batches.
                this.klvInProgress = false;
            }
        }

        public void Receive(byte[] bytes)
        {
        }

        private void ProcessCustomKLV(byte[] key, int length, byte[] value)
        {

        }
    }
}
