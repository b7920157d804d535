using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Integration.Commands;
using ESRI.ArcGIS.Video.Integration.Model;
using ESRI.ArcGIS.Video.Integration.ViewModel;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    public partial class VideoSearchController
    {
        /// <summary>
        /// Starts with no search indexes and no results, the date range on today and the time range
        /// over the whole day. The map's selection count is followed from here on.
        /// </summary>
        public VideoSearchController(MasterVideoVM masterVideoVM, IntPtr ownerWindowHandle)
        {
            _masterVideoVM = masterVideoVM;
            _wgs84GCS = (ISpatialReference)GeneralArcObjectsFunctions.GetWGS84GeographicCoordinateSystem();
            _esriDatasets = new ObservableCollection<EsriDatasetWrapper>();
            _videoSearchResultsCollection = new ObservableCollection<CheckedListItem<VideoSearchResultItem>>();
            _videoSearchResultsCollectionDistinct = new List<CheckedListItem<VideoSearchResultItem>>();
            _compareVideoSearchResultItems = new CompareVideoSearchResultItems();

            // The element names of the XML that SaveVideoSearchResultsToXML writes and
            // ImportVideoSearchResultsFromXML reads back.
            _xmlVideoSearchResultsElement = "VideoSearchResults";
            _xmlSegmentElement = "Segment";
            _xmlFileName = "FileName";
            _xmlSegmentLengthElement = "SegmentLength";
            _xmlUNIXTimeStamp = "UNIXTimeStamp";
            _xmlFirstFrameDateTime = "FirstFrameDateTime";
            _xmlSource = "Source";
            // The invariant form, which TimeSpan.Parse reads back.
            _basicTimeSpanFormat = "c";

            _startDate = DateTime.Today.ToShortDateString();
            _endDate = DateTime.Today.ToShortDateString();
            _startTime = DateTime.Today.ToLongTimeString();
            _endTime = DateTime.Today.AddDays(1).AddSeconds(-1).ToLongTimeString();

            VideoSearchContextMenuCommand = new VideoSearchContextMenuCommand(masterVideoVM);

            if (ArcMap.Document != null)
            {
                _activeViewEvent = ArcMap.Document.FocusMap as IActiveViewEvents_Event;
                if (_activeViewEvent != null)
                {
                    _activeViewEvent.SelectionChanged += ActiveViewEvent_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// Stops a running search and lets go of the map's events and the context menu.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (_activeViewEvent != null)
                {
                    _activeViewEvent.SelectionChanged -= ActiveViewEvent_SelectionChanged;
                }

                if (_backgroundWorker != null && _backgroundWorker.IsBusy)
                {
                    _backgroundWorker.CancelAsync();
                }

                if (_messagingTokenSource != null)
                {
                    _messagingTokenSource.Cancel();
                }

                TryDispose(_videoSearchContextMenuCommand);
            }

            disposed = true;
        }
    }
}
