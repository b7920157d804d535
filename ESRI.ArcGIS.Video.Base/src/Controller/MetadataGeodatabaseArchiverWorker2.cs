/*
 * Runs a background worker that keeps one metadata archive per video item and, on each loop pass,
 * flushes every archive with queued samples to the geodatabase with 5 retries.
 * StartMetadataArchiving registers an archive wired to a producer and recording rate.
 * StopMetadataArchiving unregisters it and stops the thread once none remain. The dictionary is
 * locked for every read and change, but writing happens outside that lock on a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Common.Threading;
using log4net;
namespace ESRI.ArcGIS.Video.Base.Controller
{
    public class MetadataGeodatabaseArchiverWorker2 : AbstractWorkerThread
    {
        /// <summary>
        /// Keyed by video item; each value owns its own queue, locks and feature classes.
        /// </summary>
        private readonly IDictionary<IVideoItem, MetadataGeodatabaseArchive2> _archiveInfos =
            new Dictionary<IVideoItem, MetadataGeodatabaseArchive2>();
        private static readonly ILog log = ApplicationLog.GetLog(typeof(MetadataGeodatabaseArchiverWorker2));
        public MetadataGeodatabaseArchiverWorker2()
        {
            Name = "Metadata Geodatabase Archiver 2";
        }
        private void AddMetadataQueue(IVideoItem videoItem, MetadataGeodatabaseArchive2 archiveInfo)
        {
            lock (_archiveInfos)
            {
                if (!_archiveInfos.ContainsKey(videoItem))
                {
                    // An existing entry for the item wins, and the newly built archive is not
                    // stored.
                    _archiveInfos[archiveInfo.VideoItem] = archiveInfo;
                }
            }
        }
        private bool RemoveMetadataQueue(IVideoItem videoItem)
        {
            lock (_archiveInfos)
            {
                return _archiveInfos.Remove(videoItem);
            }
        }
        /// <summary>
        /// Returns the registered archive or creates and stores one with only VideoItem set. An
        /// archive created this way has no producer, so it receives samples only through direct
        /// EnqueueMetadata calls.
        /// </summary>
        private MetadataGeodatabaseArchive2 GetArchiveInfo(IVideoItem videoItem)
        {
            MetadataGeodatabaseArchive2 archiveInfo;
            lock (_archiveInfos)
            {
                if (!_archiveInfos.TryGetValue(videoItem, out archiveInfo))
                {
                   archiveInfo =  new MetadataGeodatabaseArchive2
                    {
                        VideoItem = videoItem
                    };
                    _archiveInfos[videoItem] = archiveInfo;
                }
            }
            return archiveInfo;
        }
        /// <summary>
        /// Copies the non-empty archives out under the lock, so the slow geodatabase writes in
        /// RunLoop do not block start or stop calls.
        /// </summary>
        private IEnumerable<MetadataGeodatabaseArchive2> GetQueuesWithData()
        {
            List<MetadataGeodatabaseArchive2> queues;
            lock (_archiveInfos)
            {
                queues =
                    _archiveInfos
                    .Where(p => !p.Value.QueueEmpty)
                    .Select(p => p.Value)
                    .ToList();
            }
            return queues;
        }
        protected override void RunLoop(DisposableCollection disposableCollection)
        {
            foreach (var queue in GetQueuesWithData())
            {
                queue.WriteQueuedMetadata(5);
            }
        }

        public void StartMetadataArchiving(IVideoItem videoItem, IMetadataProducer producer, int recordingRate)
        {
            // MetadataProducer is assigned before VideoItem; events arriving in between are
            // ignored by the handler's null check.
            var archiveInfo = new MetadataGeodatabaseArchive2
            {
                MetadataProducer = producer,
                VideoItem = videoItem,
                RecordingRate = recordingRate
            };

            AddMetadataQueue(videoItem, archiveInfo);
        }

        public void StopMetadataArchiving(IVideoItem videoItem)
        {
            RemoveMetadataQueue(videoItem);
            // when nothing left to archive, shut worker down
            if (_archiveInfos != null && _archiveInfos.Count() == 0)
            {
                // Waits up to two seconds for the loop to finish.
                Stop(TimeSpan.FromSeconds(2.0));
            }
        }
    }


}
