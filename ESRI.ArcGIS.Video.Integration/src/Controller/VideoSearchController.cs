/*
 * Backs the video search and search results windows. It holds the loaded search indexes, the
 * filter settings and the result segments that are bound to their grids.
 * SearchIndexedDataForVideosBackgroundWorker checks the filters and starts a BackgroundWorker,
 * whose DoWork runs SearchIndexedDataForVideos and calls RunVideoSearch on each indexed feature
 * class. RunWorkerCompleted passes the merged matches to FinalizeVideoSearch, which joins them
 * into continuous segments and shows the results window. Segments can then be opened at their
 * offset, stepped through, cut into clips, or saved to and loaded from XML. Grid selection can
 * only be read after ShowVideoSearchWindow or ShowVideoSearchResultsWindow has created its window
 * and captured its grid.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DisplayUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.GeoprocessingUI;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.GvPar.Controller;
using ESRI.ArcGIS.Video.Integration.Commands;
using ESRI.ArcGIS.Video.Integration.Model;
using ESRI.ArcGIS.Video.Integration.View;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using ESRI.ArcGIS.esriSystem;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using ESRI.ArcGIS.Geoprocessing;
using Path = System.IO.Path;


namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Video search controller class.
    /// </summary>
    public partial class VideoSearchController : AbstractNotifyPropertyChanged , IDisposable
    {
        #region Logging
        /// <summary>
        /// The log.
        /// </summary>
        static ILog log = ApplicationLog.GetLog(typeof(VideoSearchController));
        #endregion

        #region Fields
        /// <summary>
        /// Sizes applied only when a window is first created in ShowVideoSearchWindow or
        /// ShowVideoSearchResultsWindow. Later shows keep whatever size the user gave the hidden
        /// window.
        /// </summary>
        private const int _initialSearchWindowHeight = 660;
        private const int _initialSearchWindowWidth = 520;
        private const int _initialResultsWindowHeight = 350;
        private const int _initialResultsWindowWidth = 670;

        /// <summary>
        /// Each index feature class must contain both of these fields. RunVideoSearch looks them up
        /// by name and, when either is absent, returns a message naming the missing ones instead of
        /// searching that class.
        /// </summary>
        private const string _videoPathFieldName = "Video_Source";
        private const string _unixTimeStampFieldName = "UNIX_Time_Stamp";
        private const string _geoFeatureLayerUID = "{E156D7E5-22AF-11D3-9F99-00C04F6BC78E}";
        /// <summary>
        /// Title shared by both GxDialog browsers, the index browser and the custom tool browser.
        /// </summary>
        private const string _gxDialogTitle = "Select Video Search Indexes";
        private const string _featureDatasetClassPathPropertyName = "FeatureDatasetClassPath";
        /// <summary>
        /// File name suggested in the save dialog when GetFMVToolbox writes the embedded toolbox to
        /// disk.
        /// </summary>
        private const string _fmvToolboxName = "FMV_Geoprocessing_Models.tbx";
        /// <summary>
        /// Name of the manifest resource that GetFMVToolbox copies byte for byte into the file the
        /// user chooses.
        /// </summary>
        private const string _fmvToolboxManifestResourcePath = "ESRI.ArcGIS.Video.Integration.Resources.FMV_Geoprocessing_Models.tbx";

        private IActiveViewEvents_Event _activeViewEvent;
        /// <summary>
        /// Source of the open video view models and of the controller that creates new video items
        /// and supplies the owner window handle for dialogs and windows.
        /// </summary>
        private MasterVideoVM _masterVideoVM;
        /// <summary>
        /// Created for each search and disposed and set to null in
        /// backgroundWorker_RunWorkerCompleted. A non-null, busy worker therefore means a search is
        /// running, and a second search request returns without starting anything.
        /// </summary>
        private BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Index grid taken from the search window when it is first created.
        /// SelectedDatasetWrappers reads its SelectedItems.
        /// </summary>
        private System.Windows.Controls.DataGrid _videoSearchDataGrid;
        /// <summary>
        /// Results grid taken from the results window when it is first created. Selection, the move
        /// up and down commands and their can-execute checks all read it.
        /// </summary>
        private System.Windows.Controls.DataGrid _videoSearchResultsDataGrid;
        /// <summary>
        /// Single selected index bound from the view. It only gates the clear-selected command,
        /// while the removal itself uses the grid's full selection.
        /// </summary>
        private EsriDatasetWrapper _selectedDatasetWrapper;
        private ObservableCollection<EsriDatasetWrapper> _esriDatasets;
        private IDocumentEvents_Event _documentEvent;
        private VideoSearchContextMenuCommand _videoSearchContextMenuCommand;
        private VideoSearchWindow _videoSearchItemsWindow;
        private VideoSearchResultsWindow _videoSearchResultsWindow;
        /// <summary>
        /// Target spatial reference for every geometry RunVideoSearch compares. Map extents, drawn
        /// corners and selected shapes whose factory code is not 4326 are projected into it.
        /// </summary>
        private ISpatialReference _wgs84GCS;
        /// <summary>
        /// Corners set by the draw search area tool. RunVideoSearch and the pre-search check read
        /// only the lower-left and upper-right corners to build the search envelope.
        /// </summary>
        private IPoint _upperLeftBoundingBoxCoord;
        private IPoint _upperRightBoundingBoxCoord;
        private IPoint _lowerLeftBoundingBoxCoord;
        private IPoint _lowerRightBoundingBoxCoord;
        private bool _isDisplayMapFeaturesOnVideoEnabled;
        private bool _isProgressBarIndeterminate;
        private bool _isProgressBarVisible;
        private bool _isVideoSearchConfinedToBoundingBox;
        private bool _isVideoSearchConfinedToDateTimeRange;
        private bool _isVideoSearchConfinedToSelectedFeatures;
        private bool _isVideoSearchConfinedToVisibleBounds;
        private bool _isVideoSearchConfinedToExtent;
        /// <summary>
        /// True while a GxDialog is open. CanBrowseDatasetsCommand returns false during that time,
        /// so the browse button cannot open a second dialog.
        /// </summary>
        private bool _isGxDialogOpen;
        /// <summary>
        /// Re-entrancy guard for MoveResultFrameDown. It is set at entry and cleared in finally, so
        /// a repeated key press while a seek is in progress is ignored.
        /// </summary>
        private bool _isMoveResultFrameDownBusy;
        private bool _isMoveResultFrameUpBusy;
        /// <summary>
        /// Kept in step with the map's selection count by ActiveViewEvent_SelectionChanged so the
        /// search window can show how many features a selected-features search would use.
        /// </summary>
        private int _featureSelectionCount;
        /// <summary>
        /// The four date and time strings are parsed with Convert.ToDateTime. The date part comes
        /// from the date strings and the time of day from the time strings.
        /// </summary>
        private string _startDate;
        private string _startTime;
        private string _endTime;
        private string _endDate;
        private string _progressBarMessage;
        private string _progressBarStatusMessage;
        /// <summary>
        /// Element names used both to write and to read result XML, so a file saved by
        /// SaveVideoSearchResultsToXML can be loaded again by ImportVideoSearchResultsFromXML.
        /// </summary>
        private string _xmlSource;
        private string _xmlFileName;
        private string _xmlSegmentElement;
        private string _xmlUNIXTimeStamp;
        private string _xmlSegmentLengthElement;
        private string _xmlFirstFrameDateTime;
        private string _xmlVideoSearchResultsElement;
        /// <summary>
        /// Format string for the segment length written on save. Import reads the value back with
        /// TimeSpan.Parse, so the format has to stay parseable by it.
        /// </summary>
        private string _basicTimeSpanFormat;
        /// <summary>
        /// Background task that animates ProgressBarStatusMessage during a search. It is replaced
        /// at the start of each search and stopped through _messagingTokenSource.
        /// </summary>
        private Task _messagingTask;
        private CancellationTokenSource _messagingTokenSource;
        /// <summary>
        /// Equality comparer used to drop duplicate result items when merging. It is created lazily
        /// by whichever of SearchIndexedDataForVideos or FinalizeVideoSearch runs first.
        /// </summary>
        private CompareVideoSearchResultItems _compareVideoSearchResultItems;
        /// <summary>
        /// One entry per video built by UpdateVideoCheckedSubsetDistinct. Checking or unchecking an
        /// entry and running the refresh command shows or hides every segment of that video.
        /// </summary>
        private List<CheckedListItem<VideoSearchResultItem>> _videoSearchResultsCollectionDistinct;
        /// <summary>
        /// Result segments bound to the results grid through VideoSearchResultsView. Searches
        /// append only segments the comparer does not already find, while imports append every
        /// parsed segment.
        /// </summary>
        private ObservableCollection<CheckedListItem<VideoSearchResultItem>> _videoSearchResultsCollection;

        #region Command Fields
        private ICommand addVideosCommand;
        private ICommand browseDatasetsCommand;
        private ICommand cancelvideoSearchCommand;
        private ICommand clearSelectedDatasetCommand;
        private ICommand clearAllDatasetsCommand;
        private ICommand clearSelectedVideoSearchResultItemCommand;
        private ICommand clearAllVideoSearchResultItemsCommand;
        private ICommand closeVideoSearchWindowCommand;
        private ICommand closeVideoSearchResultsWindowCommand;
        private ICommand enableDrawVideoSearchAreaToolCommand;
        private ICommand enableSelectFeaturesToolCommand;
        private ICommand exportSegmentAsVideoClipCommand;
        private ICommand getFMVToolboxCommand;
        private ICommand importVideoSearchResultsCommand;
        private ICommand moveFrameDownCommand;
        private ICommand moveFrameUpCommand;
        private ICommand openGPModelCommand;
        private ICommand openGPToolCommand;
        private ICommand saveVideoSearchResultsCommand;
        private ICommand showVideoSearchResultsWindowCommand;
        private ICommand videoSearchCommand;
        private ICommand videoSearchResultsSubsetDistinctRefreshCommand;
        #endregion

        #endregion

        #region Properties

        #region Bounding Box Coords
        /// <summary>
        /// Upper Left Bounding Box Coord.
        /// </summary>
        public IPoint UpperLeftBoundingBoxCoord
        {
            get
            {
                return _upperLeftBoundingBoxCoord;
            }
            set
            {
                _upperLeftBoundingBoxCoord = value;
                OnPropertyChanged("UpperLeftBoundingBoxCoord");
            }
        }

        /// <summary>
        /// Upper Right Bounding Box Coord.
        /// </summary>
        public IPoint UpperRightBoundingBoxCoord
        {
            get
            {
                return _upperRightBoundingBoxCoord;
            }
            set
            {
                _upperRightBoundingBoxCoord = value;
                OnPropertyChanged("UpperRightBoundingBoxCoord");
            }
        }

        /// <summary>
        /// Lower Left Bounding Box Coord.
        /// </summary>
        public IPoint LowerLeftBoundingBoxCoord
        {
            get
            {
                return _lowerLeftBoundingBoxCoord;
            }
            set
            {
                _lowerLeftBoundingBoxCoord = value;
                OnPropertyChanged("LowerLeftBoundingBoxCoord");
            }
        }

        /// <summary>
        /// Lower Right Bounding Box Coord.
        /// </summary>
        public IPoint LowerRightBoundingBoxCoord
        {
            get
            {
                return _lowerRightBoundingBoxCoord;
            }
            set
            {
                _lowerRightBoundingBoxCoord = value;
                OnPropertyChanged("LowerRightBoundingBoxCoord");
            }
        }
        #endregion

        #region Video Search Options
        /// <summary>
        /// Is display map features on video enabled property.
        /// When set, feature scanning is enabled on the videos opened from the search results.
        /// </summary>
        public bool IsDisplayMapFeaturesOnVideoEnabled
        {
            get
            {
                return _isDisplayMapFeaturesOnVideoEnabled;
            }
            set
            {
                _isDisplayMapFeaturesOnVideoEnabled = value;
                OnPropertyChanged("IsDisplayMapFeaturesOnVideoEnabled");
            }
        }

        /// <summary>
        /// Progress bar indeterminate flag.
        /// When true, the progress bar continuously animates. It does not indicate a completion percentage.
        /// </summary>
        public bool IsProgressBarIndeterminate
        {
            get
            {
                return _isProgressBarIndeterminate;
            }
            set
            {
                _isProgressBarIndeterminate = value;
                OnPropertyChanged("IsProgressBarIndeterminate");
            }
        }

        /// <summary>
        /// Progress bar visible flag.
        /// When true, the progress bar is visible to the user. 
        /// </summary>
        public bool IsProgressBarVisible
        {
            get
            {
                return _isProgressBarVisible;
            }
            set
            {
                _isProgressBarVisible = value;
                OnPropertyChanged("IsProgressBarVisible"); 
            }
        }
        #endregion

        #region Video Search DateTimeRange

        /// <summary>
        /// Gets or sets the end date value for limiting search by time range.
        /// </summary>
        /// <value>
        /// The end date.
        /// </value>
        public string EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }
    
        /// <summary>
        /// Gets or sets the start date value for limiting search by time range.
        /// </summary>
        /// <value>
        /// The start date.
        /// </value>
        public string StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
                OnPropertyChanged("StartDate");
            }     
        }

        /// <summary>
        /// Gets or sets the end time value for limiting search by time range.
        /// </summary>
        /// <value>
        /// The end time.
        /// </value>
        public string EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                OnPropertyChanged("EndTime");
            }
        }

        /// <summary>
        /// Gets or sets the start time value for limiting search by time range.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public string StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged("StartTime");
            }   
        }
        #endregion

        /// <summary>
        /// Gets or sets the message for the Progress Bar which is updated by the search window.
        /// </summary>
        /// <value>
        /// The progress bar message.
        /// </value>
        public string ProgressBarMessage
        {
            get
            {
                return _progressBarMessage;
            }
            set
            {
                _progressBarMessage = value;
                OnPropertyChanged("ProgressBarMessage");
            }
        }

        /// <summary>
        /// Animated status text written by the Messaging task on a background thread while a search
        /// runs. It is set to empty when the task stops.
        /// </summary>
        public string ProgressBarStatusMessage
        {
            get
            {
                return _progressBarStatusMessage;
            }
            set
            {
                _progressBarStatusMessage = value;
                OnPropertyChanged("ProgressBarStatusMessage");
            }
        }

        #region Video Search Confined to Extent

        /// <summary>
        /// Is Video Search confined to the user defined bounding box property.
        /// When set, the video search results are limited to results intersecting the drawn bounding box.
        /// </summary>
        public bool IsVideoSearchConfinedToBoundingBox
        {
            get
            {
                return _isVideoSearchConfinedToBoundingBox;
            }
            set
            {
                _isVideoSearchConfinedToBoundingBox = value;
                OnPropertyChanged("IsVideoSearchConfinedToBoundingBox");
            }
        }

        /// <summary>
        /// Is Video Search confined to a spatial extent property.
        /// When set, the video search results are limited to results intersecting the visible map bounds or the drawn bounding box.
        /// </summary>
        public bool IsVideoSearchConfinedToExtent
        {
            get
            {
                return _isVideoSearchConfinedToExtent;
            }
            set
            {
                _isVideoSearchConfinedToExtent = value;
                OnPropertyChanged("IsVideoSearchConfinedToExtent");
                // Turning the extent filter off refreshes the map graphics so a previously drawn
                // search box disappears along with the filter.
                if (!_isVideoSearchConfinedToExtent)
                {
                    ClearActiveViewGraphics();
                }

            }
        }

        /// <summary>
        /// Is Video Search confined to the DateTime range property.
        /// When set, the video search results are limited to results within the time range.
        /// </summary>
        public bool IsVideoSearchConfinedToDateTimeRange
        {
            get
            {
                return _isVideoSearchConfinedToDateTimeRange;
            }
            set
            {
                _isVideoSearchConfinedToDateTimeRange = value;
                OnPropertyChanged("IsVideoSearchConfinedToDateTimeRange");
            }
        }

        /// <summary>
        /// Is Video Search confined to the selected features property.
        /// When set, the video search results are limited to results intersecting the features selected in the map.
        /// </summary>
        public bool IsVideoSearchConfinedToSelectedFeatures
        {
            get
            {
                return _isVideoSearchConfinedToSelectedFeatures;
            }
            set
            {
                _isVideoSearchConfinedToSelectedFeatures = value;
                OnPropertyChanged("IsVideoSearchConfinedToSelectedFeatures");
            }
        }

        /// <summary>
        /// Is Video Search confined to the VisibleBounds property.
        /// When set, the video search results are limited to results intersecting the visible map bounds.
        /// </summary>
        public bool IsVideoSearchConfinedToVisibleBounds
        {
            get
            {
                return _isVideoSearchConfinedToVisibleBounds ;
            }
            set
            {
                _isVideoSearchConfinedToVisibleBounds = value;
                OnPropertyChanged("IsVideoSearchConfinedToVisibleBounds");

                // Switching to visible-bounds mode also refreshes the graphics so a drawn bounding
                // box is no longer shown while the map extent is used instead.
                if (_isVideoSearchConfinedToVisibleBounds)
                {
                    ClearActiveViewGraphics();
                }
            }
        }

        /// <summary>
        /// Filter for VideoSearchResultsView. Only checked items stay visible, so unchecking a
        /// video in the distinct list and refreshing hides all of its segments. Items are cast
        /// directly to CheckedListItem, so the view must only hold that type.
        /// </summary>
        private bool VideoSearchResultsFilter(Object item)
        {
            var clItem = item as CheckedListItem<VideoSearchResultItem>;
            return (clItem.IsChecked);
        }

        #endregion

        /// <summary>
        /// Gets or sets the VideoSearchWindow current feature selection count.
        /// </summary>
        /// <value>
        /// The current feature selection count.
        /// </value>
        public int FeatureSelectionCount
        {
            get
            {
                return _featureSelectionCount;
            }
            set
            {
                _featureSelectionCount = value;
                OnPropertyChanged("FeatureSelectionCount");
            }
        }

        /// <summary>
        /// Gets or sets the EsriDatasetWrapper. This wraps feature classes that 
        /// contain video metadata that can be used for spatial video search queries.
        /// </summary>
        /// <value>
        /// The IEsriDatasetWrapper wraps an Esri IDataset.
        /// </value>
        public EsriDatasetWrapper SelectedDatasetWrapper
        {
            get
            {
                return _selectedDatasetWrapper;
            }
            set
            {
                _selectedDatasetWrapper = value;
                OnPropertyChanged("SelectedDatasetWrapper");
            }
        }

        /// <summary>
        /// A collection of one or more EsriDatasetWrapper objects that represent the search indexes loaded to for spatial video search queries.
        /// </summary>
        public ObservableCollection<EsriDatasetWrapper> EsriDatasets
        {
            get
            {
                return _esriDatasets;
            }
            set
            {
                _esriDatasets = value;
                OnPropertyChanged("EsriDatasets");
            }
        }

        /// <summary>
        /// ICollectionView for VideoSearchResultsCollection.
        /// </summary>
        public CollectionView VideoSearchResultsView { get; private set; }

        /// <summary>
        /// A collection of zero or more ESRI.ArcGIS.Video.Integration.Model.VideoSearchResultItem 
        /// objects that represent video spatial search results.
        /// </summary>
        public ObservableCollection<CheckedListItem<VideoSearchResultItem>> VideoSearchResultsCollection
        {
            get
            {
                return _videoSearchResultsCollection;
            }
            set
            {
                _videoSearchResultsCollection = value;
                OnPropertyChanged("VideoSearchResultsCollection");
            }
        }

        /// <summary>
        /// A distinct collection of zero or more ESRI.ArcGIS.Video.Integration.Model.VideoSearchResultItem 
        /// objects that represent video spatial search results.
        /// </summary>
        public List<CheckedListItem<VideoSearchResultItem>> VideoSearchResultsCollectionDistinct
        {
            get
            {
                return _videoSearchResultsCollectionDistinct;
            }
            set
            {
                _videoSearchResultsCollectionDistinct = value;
                OnPropertyChanged("VideoSearchResultsCollectionDistinct");
            }
        }
        

        /// <summary>
        /// Gets/sets the ESRI.ArcGIS.Video.Integration.Commands.VideoSearchContextMenuCommand.
        /// </summary>
        /// <value>
        /// The ESRI.ArcGIS.Video.Integration.VideoSearchContextMenuCommand.
        /// </value>
        public VideoSearchContextMenuCommand VideoSearchContextMenuCommand
        {
            get
            {
                return _videoSearchContextMenuCommand ;
            }
            set
            {
                _videoSearchContextMenuCommand = value;
                OnPropertyChanged("VideoSearchContextMenuCommand");
            }
        }

        /// <summary>
        /// Builds a new list from the grid's current selection on each access. Removing items from
        /// EsriDatasets inside a foreach over it does not change the list being enumerated.
        /// </summary>
        private List<EsriDatasetWrapper> SelectedDatasetWrappers
        {
            get
            {
                return _videoSearchDataGrid.SelectedItems.Cast<EsriDatasetWrapper>().ToList();
            }
        }

        /// <summary>
        /// Builds a new list from the results grid selection on each access. Callers that check
        /// Count and then iterate therefore read the selection several times.
        /// </summary>
        internal List<CheckedListItem<VideoSearchResultItem>> SelectedVideoSearchResultItems
        {
            get
            {
                return _videoSearchResultsDataGrid.SelectedItems.Cast<CheckedListItem<VideoSearchResultItem>>().ToList();
            }
        }
    
        #endregion

        #region Methods

        /// <summary>
        /// Opens a video only when its path has an extension listed in
        /// GxFilterVideos.DefaultVideoFileExtensions. The comparison is upper-case, so a path
        /// ending in ".ts" is checked as "TS". Any other path returns null without opening
        /// anything.
        /// </summary>
        private VideoItemVM AddVideo(string uri)
        {
            if (!Path.HasExtension(uri))
                return null;
            // A frame cache size of -1 leaves the cache size to the video item creation logic.
            const int defaultFrameCacheSize = -1; // auto set the value based on video properties/hardware
            string extension = Path.GetExtension(uri).Substring(1); // remove the "." infornt of the extension 
            if (GxFilterVideos.DefaultVideoFileExtensions.Contains(extension.ToUpper()))
            {
                VideoItemVM vivm = _masterVideoVM.MasterVideoVMController.CreateVideoItemVM(uri,
                   defaultFrameCacheSize);
                if (vivm == null)
                {
                    return null;
                }
                // A created item may have no player window. Showing it and resizing to the default
                // size happens only when one exists.
                if (vivm != null && vivm.VideoPlayerWindow != null)
                {
                    vivm.VideoPlayerWindow.Show();
                    vivm.SetVideoPlayerWindowToDefaultSize();
                }
                return vivm;
            }
            return null;
        }

        /// <summary>
        /// Opens one player per video among the selected results and seeks each to its earliest
        /// selected segment. Returns at once when nothing is selected.
        /// </summary>
        internal void AddVideos()
        {
            List<CheckedListItem<VideoSearchResultItem>> itemsToProcess = null;
            if (SelectedVideoSearchResultItems != null && SelectedVideoSearchResultItems.Count > 0)
            {
                // Sorting by timestamp before grouping makes the first item of each path group the
                // earliest selected segment of that video, because GroupBy keeps element order
                // within groups. Example: selected A 10:05, B 10:01 and A 10:02 give B 10:01 and A
                // 10:02.
                itemsToProcess = SelectedVideoSearchResultItems
                    .OrderBy(x => x.Item.UnixTimeStamp)
                    .GroupBy(p => p.Item.VideoPath)
                    .Select(g => g.FirstOrDefault()).ToList();
            }
            else
            {
                return;
            }
            // Reverses the per-video list so videos are opened from the latest group start to the
            // earliest. In the example, A is opened before B.
            itemsToProcess.Reverse();

            foreach (var item in itemsToProcess)
            {
                // Reuses an already open video whose formatted source URI equals the stored path.
                // Only when none matches is a new player created through AddVideo.
                VideoItemVM vivm = _masterVideoVM.Videos.FirstOrDefault(x => x.VideoItem.VideoItemInfo.FormattedSourceUri == item.Item.VideoPath);
                if (vivm == null)
                {
                    vivm = AddVideo(item.Item.VideoPath);
                }
                if (vivm != null)
                {
                    // The seek offset is the segment timestamp minus the stored first frame time.
                    // Example: 10:02:30 minus 10:00:00 seeks to 2 minutes 30 seconds into the
                    // video.
                    TimeSpan ts = item.Item.UnixTimeStamp.Subtract(item.Item.FirstFrameDateTime);
                    // Playback is paused and the platform trail cleared before the seek, so the
                    // trail drawn from the old position does not join the new one.
                    vivm.VideoItem.VideoMasterController.VideoPlayerController.Pause();
                    vivm.VideoItem.VideoGraphicsController.ClearGraphicInfoPlatformTrail();
                    vivm.OpenSelectedVideoPlayerWindow();

                    // Feature scanning is only switched on here when the option is set. A video
                    // already scanning is left as it is when the option is off.
                    if (IsDisplayMapFeaturesOnVideoEnabled == true)
                    {
                        vivm.VideoItem.VideoDigitizingController.IsFeatureScanEnabled = true;
                    }

                    vivm.VideoItem.VideoMasterController.VideoPlayerController.SeekTo(ts, true, true);
                }
                   
            }

        }

        /// <summary>
        /// Cancels the video search if the BackgroundWorker is busy.
        /// </summary>
        private void CancelVideoSearch()
        {
            // Does nothing unless a search is running. The animation token is cancelled first so
            // the status text stops, then the progress message changes and the worker is asked to
            // cancel. The search loops poll CancellationPending and return what they have found so
            // far.
            if (_backgroundWorker != null && _backgroundWorker.IsBusy)
            {
                if (_messagingTokenSource != null && !_messagingTokenSource.IsCancellationRequested)
                {
                    _messagingTokenSource.Cancel(false);
                    ProgressBarMessage = "";
                }
                ProgressBarMessage = "Cancelling search...";
                _backgroundWorker.CancelAsync();
            }

        }

        /// <summary>
        /// Invalidates the graphics draw phase over the current visible map bounds so temporary
        /// drawing, such as the interactive search box, is redrawn away.
        /// </summary>
        private void ClearActiveViewGraphics()
        {
            IEnvelope activeViewEnvelope = ArcMap.Document.ActiveView.ScreenDisplay.DisplayTransformation.VisibleBounds;
            ArcMap.Document.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, activeViewEnvelope);
            ArcMap.Document.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, activeViewEnvelope);
        }

        /// <summary>
        /// Called to clear the selected Esri dataset from the EsriDatasets collection.
        /// </summary>
        private void ClearSelectedEsriDatasetFromCollection()
        {
            // Removes every index selected in the grid, not only SelectedDatasetWrapper. Having
            // nothing selected leaves EsriDatasets unchanged.
            if (SelectedDatasetWrappers != null && SelectedDatasetWrappers.Count > 0)
            {
                foreach (var wrapper in SelectedDatasetWrappers)
                {
                    EsriDatasets.Remove(wrapper);
                }
            }
        }

        /// <summary>
        /// Called to clear the selected video search result item from the SelectedVideoSearchResultItems collection.
        /// </summary>
        private void ClearSelectedVideoSearchResultItemFromCollection()
        {
            if (SelectedVideoSearchResultItems != null && SelectedVideoSearchResultItems.Count > 0)
            {
                foreach (CheckedListItem<VideoSearchResultItem> item in SelectedVideoSearchResultItems)
                {
                    VideoSearchResultsCollection.Remove(item);
                }
            }
            // After removing segments, the per-video list is rebuilt from the remaining results,
            // so a video with no segments left drops out of it. Each entry takes the check state
            // of that video's first remaining segment.
            if (VideoSearchResultsCollectionDistinct != null)
            {
                VideoSearchResultsCollectionDistinct.Clear();
                VideoSearchResultsCollectionDistinct = UpdateVideoCheckedSubsetDistinct();
            }
        }

        /// <summary>
        /// Called to clear the Esri datasets from the EsriDatasets collection.
        /// </summary>
        private void ClearAllEsriDatasets()
        {
            if (EsriDatasets != null)
            {
                EsriDatasets.Clear();
            }
        }

        /// <summary>
        /// Called to clear all the video search result items from the VideoSearchResultsCollection collection.
        /// </summary>
        private void ClearAllVideoSearchResultItems()
        {
            if (VideoSearchResultsCollection != null)
            {
                VideoSearchResultsCollection.Clear();
            }
            // The old distinct list is emptied and replaced by one built from the now empty
            // results, so the bound per-video list becomes empty too.
            if (VideoSearchResultsCollectionDistinct != null)
            {
                VideoSearchResultsCollectionDistinct.Clear();
                VideoSearchResultsCollectionDistinct = UpdateVideoCheckedSubsetDistinct();
            }
        }

        /// <summary>
        /// Close raises Closing, which VideoSearchWindow_Closing cancels and turns into Hide. The
        /// window object and its captured grid stay usable for the next show.
        /// </summary>
        private void CloseVideoSearchWindow()
        {
            if (_videoSearchItemsWindow != null)
            {
                _videoSearchItemsWindow.Close();
            }
        }

        /// <summary>
        /// Same as CloseVideoSearchWindow. The results window is hidden through its Closing handler
        /// rather than destroyed.
        /// </summary>
        private void CloseVideoSearchResultsWindow()
        {
            if (_videoSearchResultsWindow != null)
            {
                _videoSearchResultsWindow.Close();
            }
        }


        /// <summary>
        /// Called to enable the draw video search area tool.
        /// </summary>
        private void EnableDrawVideoSearchAreaTool()
        {
            // Looks up the draw tool by its command UID string. If it is found, the tool is made
            // current, any WPF cursor override is removed and both the extent and bounding box
            // filters are switched on. If it is not found, nothing changes.
            UID searchAreaToolUID = new UIDClass();
            searchAreaToolUID.Value = "ESRI_ArcGIS_Video_DrawVideoSearchAreaTool";
            ICommandItem searchAreaCommand = ArcMap.Application.Document.CommandBars.Find(searchAreaToolUID, false, false);
            if (searchAreaCommand != null)
            {
                ArcMap.Application.CurrentTool = searchAreaCommand;
                System.Windows.Input.Mouse.OverrideCursor = null;
                IsVideoSearchConfinedToExtent = true;
                IsVideoSearchConfinedToBoundingBox = true;
            }
        }

        /// <summary>
        /// Called to enable the selected features select tool.
        /// </summary>
        private void EnableSelectFeaturesTool()
        {
            // Activates the standard select features tool the same way and turns on the
            // selected-features filter. If the command is not found, the filter stays as it was.
            UID esriSelectToolUID = new UIDClass();
            esriSelectToolUID.Value = "esriArcMapUI.SelectFeaturesTool";
            ICommandItem selectFeaturesCommand = ArcMap.Application.Document.CommandBars.Find(esriSelectToolUID, false, false);
            if (selectFeaturesCommand != null)
            {
                ArcMap.Application.CurrentTool = selectFeaturesCommand;
                System.Windows.Input.Mouse.OverrideCursor = null;
                IsVideoSearchConfinedToSelectedFeatures = true;
            }
        }
       
        /// <summary>
        /// Receives the merged matches from the worker and turns them into result segments. Points
        /// of one video no more than five seconds apart are joined into a single segment that
        /// starts at the first point, with ContinuousTimeSpan set to the last point minus the
        /// first. The segments are then appended and the results window is shown.
        /// </summary>
        private void FinalizeVideoSearch(HashSet<CheckedListItem<VideoSearchResultItem>> videoPathDateTimeHash, string messages)
        {
            if (videoPathDateTimeHash != null && videoPathDateTimeHash.Count > 0)
            {
                // Sorting by file name and then by time puts each video's points in time order, so
                // runs of close timestamps sit next to each other in the list.
                List<CheckedListItem<VideoSearchResultItem>> videoPathDateTimeNameList = videoPathDateTimeHash.OrderBy(o => o.Item.VideoFileName).ThenBy(o => o.Item.UnixTimeStamp).ToList();
                List<CheckedListItem<VideoSearchResultItem>> filteredVideoPathDateTimeNameList = new List<CheckedListItem<VideoSearchResultItem>>();
                
                // filter the list for unique time spans

                CheckedListItem<VideoSearchResultItem> currentVideoPathDateTimeNameRow = null;
                CheckedListItem<VideoSearchResultItem> nextVideoPathDateTimeNameRow = null;
                // i marks the first point of the current run. Each inner loop advances j until the
                // run ends and then sets i to the run's last index, so the outer increment starts
                // the next run at the following point.
                for (int i = 0; i < videoPathDateTimeNameList.Count(); i++)
                {
                    currentVideoPathDateTimeNameRow = videoPathDateTimeNameList[i];
                    // j runs one past the last index so that previous, which is list[j-1], reaches
                    // the final element and the end of the list can be handled inside the loop.
                    for (int j = i + 1; j < videoPathDateTimeNameList.Count()+1; j++)
                    {
                        CheckedListItem<VideoSearchResultItem> previousVideoPathDateTimeNameRow = videoPathDateTimeNameList[j-1];

                        // End of the list reached: the open run is closed here and the outer loop
                        // is ended by setting i to Count.
                        if (j == videoPathDateTimeNameList.Count())
                        {
                            // The last run is added only when it starts at index 0 or its last
                            // timestamp is later than its first. Example: A at 10:00:00, 10:00:03,
                            // 10:00:06 and 10:00:20 plus B at 09:00:00 give A 10:00:00 lasting 6 s
                            // and A 10:00:20 lasting 0 s. B is a single point after earlier runs
                            // and is not added.
                            if (i - 1 < 0 || previousVideoPathDateTimeNameRow.Item.UnixTimeStamp > currentVideoPathDateTimeNameRow.Item.UnixTimeStamp)
                            {
                                currentVideoPathDateTimeNameRow.Item.ContinuousTimeSpan = previousVideoPathDateTimeNameRow.Item.UnixTimeStamp.Subtract(currentVideoPathDateTimeNameRow.Item.UnixTimeStamp);
                                filteredVideoPathDateTimeNameList.Add(currentVideoPathDateTimeNameRow);
                            }
                            i = videoPathDateTimeNameList.Count();
                            break;
                        }
                        nextVideoPathDateTimeNameRow = videoPathDateTimeNameList[j];

                        // Gap limit between neighbouring points of one video. A larger gap starts
                        // a new segment. In the example, the 14-second jump from 10:00:06 to
                        // 10:00:20 splits A into two segments.
                        TimeSpan tsFiveSeconds = new TimeSpan(0, 0, 0, 5, 0);

                        if (currentVideoPathDateTimeNameRow.Item.VideoPath == nextVideoPathDateTimeNameRow.Item.VideoPath)
                        {
                            // The gap is measured between neighbours, previous and next, not from
                            // the run's start. Points arriving every 3 seconds therefore keep
                            // extending one segment for any length of time.
                            if (nextVideoPathDateTimeNameRow.Item.UnixTimeStamp.Subtract(previousVideoPathDateTimeNameRow.Item.UnixTimeStamp) > tsFiveSeconds)
                            {
                                currentVideoPathDateTimeNameRow.Item.ContinuousTimeSpan = previousVideoPathDateTimeNameRow.Item.UnixTimeStamp.Subtract(currentVideoPathDateTimeNameRow.Item.UnixTimeStamp);
                                filteredVideoPathDateTimeNameList.Add(currentVideoPathDateTimeNameRow);
                                // Setting i to j-1, the run's last point, makes the outer loop's
                                // increment start the next run at j.
                                i = j - 1;
                                break;
                            }
                        }
                        else
                        {
                            // A change of video path closes the run even without a time gap, so a
                            // segment never spans two videos.
                            currentVideoPathDateTimeNameRow.Item.ContinuousTimeSpan = previousVideoPathDateTimeNameRow.Item.UnixTimeStamp.Subtract(currentVideoPathDateTimeNameRow.Item.UnixTimeStamp);
                            filteredVideoPathDateTimeNameList.Add(currentVideoPathDateTimeNameRow);
                            i = j - 1;
                            break;
                        }
                    }
                }

                if(_compareVideoSearchResultItems == null)
                    _compareVideoSearchResultItems = new CompareVideoSearchResultItems();

                if (VideoSearchResultsCollection == null)
                    VideoSearchResultsCollection = new ObservableCollection<CheckedListItem<VideoSearchResultItem>>();

                foreach (var clItem in filteredVideoPathDateTimeNameList)
                {
                    // Skips segments the comparer finds already in the collection, so running
                    // further searches appends only new segments instead of duplicating earlier
                    // ones.
                    if (!VideoSearchResultsCollection.Contains<CheckedListItem<VideoSearchResultItem>>(clItem, _compareVideoSearchResultItems))
                    {
                        VideoSearchResultsCollection.Add(clItem);
                    }
                }

                 // The default view is fetched again and its filter reattached, because
                 // VideoSearchResultsCollection may have just been created above. The view then
                 // hides unchecked items.
                 VideoSearchResultsView = CollectionViewSource.GetDefaultView(VideoSearchResultsCollection) as CollectionView;
                 VideoSearchResultsView.Filter = VideoSearchResultsFilter;

                 VideoSearchResultsCollectionDistinct = UpdateVideoCheckedSubsetDistinct();

                ShowVideoSearchResultsWindow();

                
            }
            else
            {
                // Also shown when the worker returned no result object, for example when
                // SearchIndexedDataForVideos caught an exception and returned null.
                MessageBox.Show("No records found.", "Video Search", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // Per-index messages, such as missing required fields, are shown even when no records
            // were found. Text over 400 characters is cut to 400 and followed by "...".
            if (messages != null && messages != string.Empty && messages.Length > 0)
            {
                if (messages.Length > 400)
                {
                    messages = messages.Truncate(400) + "...";
                }
                MessageBox.Show("Search Summary:" + Environment.NewLine + Environment.NewLine + messages, "Video Search", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Copies the embedded toolbox to a file the user names. The loop repeats only when the
        /// chosen name already exists and the user presses OK to choose again. Cancelling the save
        /// dialog, cancelling that prompt or writing the file ends it.
        /// </summary>
        private void GetFMVToolbox()
        {
            try
            {
                bool isDone = false;
                do
                {
                    string fileName = GeneralFunctions.SaveFileDialog(_fmvToolboxName, ".tbx", "Toolbox files (*.tbx)|*.tbx", "");

                    if (fileName == null || fileName == string.Empty)
                    {
                        return;
                    }

                    FileInfo f = new FileInfo(fileName);
                    if (!f.Exists)
                    {
                        // The resource stream is written to the new file through the WriteToFile
                        // extension. Setting isDone to false then ends the loop, because the loop
                        // continues only while isDone is true.
                        Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(_fmvToolboxManifestResourcePath);
                        stream.WriteToFile(f);
                        isDone = false;
                    }
                    else
                    {
                        var result = MessageBox.Show("A toolbox with this name already exists. Please choose a different name and try again.", "Video Search", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                        if (result == MessageBoxResult.OK)
                        {
                            isDone = true;
                        }
                        else
                        {
                            isDone = false;
                        }
                    }
                }
                while (isDone);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }

        }

        /// <summary>
        /// Selects the next result row, opens or reuses that row's video, and seeks it to the row's
        /// offset, the same steps AddVideos uses. When the new index has no result item, the method
        /// returns, and finally clears the busy flag in every case.
        /// </summary>
        private void MoveResultFrameDown() 
        {
            try
            {
                if (_isMoveResultFrameDownBusy)
                    return;

                _isMoveResultFrameDownBusy = true;

                // The next index is the current one plus one. With nothing selected, SelectedIndex
                // is -1, so the first row, index 0, is chosen.
                int nextIndex = _videoSearchResultsDataGrid.SelectedIndex + 1;
                _videoSearchResultsDataGrid.SelectedIndex = nextIndex;

                CheckedListItem<VideoSearchResultItem> item = _videoSearchResultsDataGrid.SelectedItem as CheckedListItem<VideoSearchResultItem>;
                if (item == null)
                    return;
                VideoItemVM vivm = _masterVideoVM.Videos.FirstOrDefault(x => x.VideoItem.VideoItemInfo.FormattedSourceUri == item.Item.VideoPath);
                
                if (vivm == null)
                {
                    vivm = AddVideo(item.Item.VideoPath);
                }
                TimeSpan ts = item.Item.UnixTimeStamp.Subtract(item.Item.FirstFrameDateTime);
                vivm.VideoItem.VideoMasterController.VideoPlayerController.Pause();
                vivm.VideoItem.VideoGraphicsController.ClearGraphicInfoPlatformTrail();
                vivm.OpenSelectedVideoPlayerWindow();

                if (IsDisplayMapFeaturesOnVideoEnabled == true & vivm.VideoItem.VideoDigitizingController.IsFeatureScanEnabled == false)
                {
                    vivm.VideoItem.VideoDigitizingController.IsFeatureScanEnabled = true;
                }

                vivm.VideoItem.VideoMasterController.VideoPlayerController.SeekTo(ts, true, true);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                _isMoveResultFrameDownBusy = false;
            }
        }

        /// <summary>
        /// Mirror of MoveResultFrameDown that steps to the previous row. Exceptions are logged and
        /// the busy flag is cleared in finally.
        /// </summary>
        private void MoveResultFrameUp() 
        {
            
            try
            {
            if (_isMoveResultFrameUpBusy)
                return;

            _isMoveResultFrameUpBusy = true;

             int nextIndex = _videoSearchResultsDataGrid.SelectedIndex - 1;

             // When the first row is selected, the previous index is -1 and the method returns,
             // leaving the selection on the first row.
             if (nextIndex == -1)
                 return;

             _videoSearchResultsDataGrid.SelectedIndex = nextIndex;

             CheckedListItem<VideoSearchResultItem> item = _videoSearchResultsDataGrid.SelectedItem as CheckedListItem<VideoSearchResultItem>;
             if (item == null)
                 return;

             VideoItemVM vivm = _masterVideoVM.Videos.FirstOrDefault(x => x.VideoItem.VideoItemInfo.FormattedSourceUri == item.Item.VideoPath);
            if (vivm == null)
            {
                vivm = AddVideo(item.Item.VideoPath);
            }
            TimeSpan ts = item.Item.UnixTimeStamp.Subtract(item.Item.FirstFrameDateTime);
            vivm.VideoItem.VideoMasterController.VideoPlayerController.Pause();
            vivm.VideoItem.VideoGraphicsController.ClearGraphicInfoPlatformTrail();
            vivm.OpenSelectedVideoPlayerWindow();

            if (IsDisplayMapFeaturesOnVideoEnabled == true & vivm.VideoItem.VideoDigitizingController.IsFeatureScanEnabled == false)
            {
                vivm.VideoItem.VideoDigitizingController.IsFeatureScanEnabled = true;
            }

            vivm.VideoItem.VideoMasterController.VideoPlayerController.SeekTo(ts, true, true);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                _isMoveResultFrameUpBusy = false;
            }
        }

        /// <summary>
        /// Finds the ArcToolbox extension, looks up the tool named ExtractMetadataFromVideo and
        /// opens its dialog modally through GPToolCommandHelper. Any exception ends the method with
        /// no message and no log entry.
        /// </summary>
        private void OpenGPTool(string gpToolName)
        {
            try
            {
                UID gpToolboxExtUID = new UIDClass();
                gpToolboxExtUID.Value = "esriGeoprocessingUI.ArcToolboxExtension";
                IArcToolboxExtension arcToolboxExt = ArcMap.Application.FindExtensionByCLSID(gpToolboxExtUID) as IArcToolboxExtension;

                IArcToolbox arcToolbox = arcToolboxExt.ArcToolbox;
                IGPTool gpTool = arcToolbox.GetToolbyNameString("ExtractMetadataFromVideo");

                IGPToolCommandHelper2 tool = new GPToolCommandHelper() as IGPToolCommandHelper2;
                tool.SetTool(gpTool);
                IGPMessages gpMessages = new GPMessages();
                bool modal = true;
                tool.InvokeModal(0, null, out modal, out gpMessages);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Splits a tool path inside a toolbox into the toolbox file and the tool name, then opens
        /// that tool's dialog modally. Example: for a path ending "FMV.tbx\MyModel", the directory
        /// ends in "FMV.tbx". Splitting on ".tbx" and appending ".tbx" again rebuilds that toolbox
        /// path, and the tool name is "MyModel".
        /// </summary>
        private void OpenGPModel(string gpModelName)
        {
            try
            {
                // A null path, which is what a cancelled browse returns, throws here. The empty
                // catch then ends the method without opening anything.
                FileInfo f = new FileInfo(gpModelName.Trim());
                string toolboxName = ".tbx";
                string toolboxPath = Regex.Split(f.Directory.FullName, toolboxName).ToList().FirstOrDefault();
                toolboxPath += toolboxName;

                string toolName = f.Name;
                IGPToolCommandHelper2 tool = new GPToolCommandHelper() as IGPToolCommandHelper2;
                tool.SetToolByName(toolboxPath,toolName);
                
                IGPMessages gpMessages = new GPMessages();
                bool modal = true;
                
                tool.InvokeModal(0, null, out modal, out gpMessages);
            }
            catch (Exception)
            {
            }
        }

        #region Messaging Code

        /// <summary>
        /// Runs on the task started by SearchIndexedDataForVideos and cycles the status text
        /// through "Searching", then one, two and three dots, twice in each pass of eight steps.
        /// Each step lasts 777 ms, so a pass takes about 6.2 seconds. Cancellation is checked
        /// before every step, and the text is set to empty when the task stops.
        /// </summary>
        private void Messaging()

        {
            List<string> str = new List<string>();

            str.Add("Searching");

            var rand = new Random();

            while (!_messagingTokenSource.IsCancellationRequested)
            {

                int randomNumber = 0;

                for (var i = 0; i < 8; i++)

                {

                    if (_messagingTokenSource.IsCancellationRequested)
                    {
                        ProgressBarStatusMessage = "";
                        return;
                    }

                    if (i == 0 || i == 4)
                    {
                        ProgressBarStatusMessage = str[randomNumber];
                    }

                    else if (i == 1 || i == 5)
                    {
                        ProgressBarStatusMessage = str[randomNumber] + " .";
                    }

                    else if (i == 2 || i == 6)
                    {
                        ProgressBarStatusMessage = str[randomNumber] + " . .";
                    }

                    else if (i == 3 || i == 7)
                    {
                        ProgressBarStatusMessage = str[randomNumber] + " . . .";
                    }
                    Thread.Sleep(777);
                }

            }
            ProgressBarStatusMessage = "";
                   
        }

        #endregion

        /// <summary>
        /// Searches one index feature class under the active filters and returns its matching
        /// points as checked result items. Each item carries the video path, its timestamp and the
        /// earliest timestamp in the class. The method returns null, with a message only when
        /// required fields are missing. On cancellation it returns the partial set.
        /// </summary>
        private HashSet<CheckedListItem<VideoSearchResultItem>> RunVideoSearch(IFeatureClass videoIndexedfeatureClass, DoWorkEventArgs doWorkEventArgs, out string messages)
        {

            // Only the missing-fields path writes to messages. The caller puts the index name in
            // front, giving text such as "Index1 is missing required fields:" followed by the
            // field names.
            messages = string.Empty;
         
            HashSet<CheckedListItem<VideoSearchResultItem>> videoPathDateTimeHash = new HashSet<CheckedListItem<VideoSearchResultItem>>();
            
            IMap map = ArcMap.Document.FocusMap;
            
            // FindField returns -1 when a field is absent, which the check below tests for each of
            // the two required fields.
            int videoIndexedfeatureClassVideoPathFieldIndex = videoIndexedfeatureClass.FindField(_videoPathFieldName);
            int videoIndexedfeatureClassUnixTimeStampFieldIndex = videoIndexedfeatureClass.FindField(_unixTimeStampFieldName);

            if (videoIndexedfeatureClassVideoPathFieldIndex == -1 || videoIndexedfeatureClassUnixTimeStampFieldIndex == -1 || (videoIndexedfeatureClassVideoPathFieldIndex == -1 && videoIndexedfeatureClassUnixTimeStampFieldIndex == -1))
            {
                List<string> missingFieldNames = new List<string>();
                if (videoIndexedfeatureClassVideoPathFieldIndex == -1)
                {
                    missingFieldNames.Add(_videoPathFieldName);
                }
                if (videoIndexedfeatureClassUnixTimeStampFieldIndex == -1)
                {
                    missingFieldNames.Add(_unixTimeStampFieldName);
                }

                messages += " is missing required fields:" + Environment.NewLine + string.Join(",", missingFieldNames) + Environment.NewLine;
                
                return null;
            }
            
            // first, create a sort object
            ESRI.ArcGIS.Geodatabase.ITable tableSortThis = null;
            // The class is sorted ascending by timestamp only so that the first row holds its
            // earliest timestamp. That value becomes FirstFrameDateTime for every result from this
            // class, and AddVideos and SliceVideo subtract it to get a seek offset.
            tableSortThis = (ESRI.ArcGIS.Geodatabase.ITable)videoIndexedfeatureClass;

            ESRI.ArcGIS.Geodatabase.ITableSort tableSortObj = null;
            tableSortObj = new ESRI.ArcGIS.Geodatabase.TableSortClass();
            tableSortObj.set_Ascending(_unixTimeStampFieldName, true);
            
            // set the table and invoke the sort ...
            tableSortObj.Table = tableSortThis;
            tableSortObj.Fields = _unixTimeStampFieldName;
            tableSortObj.Sort(null);
            ICursor featureClassCursor = tableSortObj.Rows;
            
            int searchTerms = featureClassCursor.Fields.FindField(_unixTimeStampFieldName);
            int cursorRecordCount = 0;
            
            IRow cursorRow = null;
            DateTime unixTimeStampDateTime = new DateTime();
            
            cursorRow = featureClassCursor.NextRow();
            
            // An empty class, or a first timestamp that DateTime.TryParse rejects, returns null
            // with no message, so the index adds nothing to the results.
            if (cursorRow == null || !DateTime.TryParse(cursorRow.get_Value(searchTerms).ToString(), out unixTimeStampDateTime))
            {
                return null;
            }

            TimeSpan timeRangeStartTimeValue = new TimeSpan();
            DateTime dateTimeStart = new DateTime();
            TimeSpan timeRangeEndTimeValue = new TimeSpan();
            DateTime dateTimeEnd = new DateTime();

            // The range bounds combine the date part of the date strings with the time of day from
            // the time strings. For example, an EndTime of "18:00" makes the end bound 18:00 on
            // the EndDate's day.
            if (IsVideoSearchConfinedToDateTimeRange)
            {
                timeRangeStartTimeValue = Convert.ToDateTime(StartTime).TimeOfDay;
                dateTimeStart = Convert.ToDateTime(StartDate).Date.Add(timeRangeStartTimeValue);
                timeRangeEndTimeValue = Convert.ToDateTime(EndTime).TimeOfDay;
                dateTimeEnd = Convert.ToDateTime(EndDate).Date.Add(timeRangeEndTimeValue);

                // A start later than the end yields null for this index. The pre-search check in
                // SearchIndexedDataForVideosBackgroundWorker already rejects that case with a
                // message.
                if (dateTimeStart > dateTimeEnd)
                {
                    return null;
                }
            }
            
            IEnvelope userDefinedMapBoundingBoxEnvelope = null;
            
            // When both extent sub-modes are set, visible bounds take priority over the drawn box.
            // The current map extent is projected if needed and copied into a new envelope in
            // _wgs84GCS.
            if (IsVideoSearchConfinedToExtent && IsVideoSearchConfinedToVisibleBounds)
            {
                IEnvelope visibleBounds = ArcMap.Document.ActiveView.ScreenDisplay.DisplayTransformation.VisibleBounds;
                if (visibleBounds.SpatialReference.FactoryCode != 4326)
                {
                    visibleBounds.Project(_wgs84GCS);
                }
                userDefinedMapBoundingBoxEnvelope = new EnvelopeClass();
                userDefinedMapBoundingBoxEnvelope.SpatialReference = _wgs84GCS;
                userDefinedMapBoundingBoxEnvelope.PutCoords(visibleBounds.LowerLeft.X, visibleBounds.LowerLeft.Y, visibleBounds.UpperRight.X, visibleBounds.UpperRight.Y);
            }
            else if (IsVideoSearchConfinedToExtent && IsVideoSearchConfinedToBoundingBox)
            {
                // The drawn box needs both corners set and non-empty. Otherwise this index returns
                // null.
                if (LowerLeftBoundingBoxCoord == null || LowerLeftBoundingBoxCoord.IsEmpty || UpperRightBoundingBoxCoord == null || UpperRightBoundingBoxCoord.IsEmpty)
                {
                    return null;
                }

                // Project changes the stored corner points themselves, so later searches find them
                // already at factory code 4326 and skip the projection.
                if (LowerLeftBoundingBoxCoord.SpatialReference.FactoryCode != 4326)
                {
                    LowerLeftBoundingBoxCoord.Project(_wgs84GCS);
                }
                if (UpperRightBoundingBoxCoord.SpatialReference.FactoryCode != 4326)
                {
                    UpperRightBoundingBoxCoord.Project(_wgs84GCS);
                }

                userDefinedMapBoundingBoxEnvelope = new EnvelopeClass();
                userDefinedMapBoundingBoxEnvelope.SpatialReference = _wgs84GCS;
                userDefinedMapBoundingBoxEnvelope.PutCoords(LowerLeftBoundingBoxCoord.X, LowerLeftBoundingBoxCoord.Y, UpperRightBoundingBoxCoord.X, UpperRightBoundingBoxCoord.Y);
            }

            if (userDefinedMapBoundingBoxEnvelope != null && userDefinedMapBoundingBoxEnvelope.SpatialReference.FactoryCode != 4326)
            {
                userDefinedMapBoundingBoxEnvelope.Project(_wgs84GCS);
            }

            // The progress text from SearchIndexedDataForVideos, such as "Searching index (1 of
            // 3)", is kept so the match count can be appended to it and the text restored at the
            // end.
            string previousProgressBarMessage = this.ProgressBarMessage;

            // When the selected-features filter is on but nothing is selected, neither this branch
            // nor the else-if runs and an empty set is returned. FinalizeVideoSearch then reports
            // no records unless other indexes matched.
            if (IsVideoSearchConfinedToSelectedFeatures && map.SelectionCount > 0)
            {
                
                IEnumFeature selectedFeatures = ArcMap.Document.FocusMap.FeatureSelection as IEnumFeature;
                
                if (selectedFeatures == null)
                {
                    return null;
                }


                IRelationalOperator2 extentRelationalOp = null;
                
                // Only with an active extent mode is the search envelope used to pre-test selected
                // features. Otherwise the operator stays null and the condition below lets every
                // feature through.
                if (IsVideoSearchConfinedToExtent)
                {
                    if (IsVideoSearchConfinedToVisibleBounds || IsVideoSearchConfinedToBoundingBox)
                    {
                        extentRelationalOp = (IRelationalOperator2)userDefinedMapBoundingBoxEnvelope;
                    }
                }
              
                selectedFeatures.Reset();

                IEnumFeatureSetup enumFeatureSetup = null;
                enumFeatureSetup = (IEnumFeatureSetup)selectedFeatures;
                // Makes the selection enumerator return features with all their fields, not only
                // the default subset.
                enumFeatureSetup.AllFields = true;
               
                IFeature feature = null;
                
                while ((feature = selectedFeatures.Next()) != null)
                {
                    
                    // ShapeCopy gives a separate geometry, so projecting it into WGS84 does not
                    // change the selected feature's shape on the map.
                    IGeometry selectedFeatureGeometry = feature.ShapeCopy;
                    
                    if (selectedFeatureGeometry.SpatialReference.FactoryCode != 4326)
                    {
                        selectedFeatureGeometry.Project(_wgs84GCS);
                    }


                    // A selected feature is searched when no extent filter is on, or when it lies
                    // in, overlaps, touches or contains the search envelope. With the extent
                    // filter on but neither sub-mode set, every feature is skipped.
                    if (!IsVideoSearchConfinedToExtent || ((IsVideoSearchConfinedToVisibleBounds || IsVideoSearchConfinedToBoundingBox) && (extentRelationalOp.Contains(selectedFeatureGeometry) || extentRelationalOp.Overlaps(selectedFeatureGeometry) || extentRelationalOp.Touches(selectedFeatureGeometry) || extentRelationalOp.Within(selectedFeatureGeometry))))
                    {
                        // The ComReleaser releases the feature cursor when the block ends,
                        // including on the early return after cancellation.
                        using (ComReleaser comReleaser = new ComReleaser())
                        {
                            ISpatialFilter spatialFilter = new SpatialFilter();

                            spatialFilter.Geometry = selectedFeatureGeometry;
                            spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                            IFeatureCursor featureCursor = videoIndexedfeatureClass.Search(spatialFilter, false);
                            comReleaser.ManageLifetime((object)featureCursor);
                            int foundCount = 0;
                            IFeature queryFeature = null;
                            while ((queryFeature = featureCursor.NextFeature()) != null)
                            {
                                string videoPath = queryFeature.get_Value(videoIndexedfeatureClassVideoPathFieldIndex) as string;
                                string unixTimeStampString = queryFeature.get_Value(videoIndexedfeatureClassUnixTimeStampFieldIndex).ToString();
                                // Convert.ToDateTime throws on a value it cannot parse. The
                                // exception reaches the catch in SearchIndexedDataForVideos, which
                                // logs it and ends the whole search with no result.
                                DateTime unixTimeStamp = Convert.ToDateTime(unixTimeStampString);
                                // Both bounds are inclusive: a point exactly at the start or end
                                // time is kept.
                                if (IsVideoSearchConfinedToDateTimeRange && (unixTimeStamp < dateTimeStart || unixTimeStamp > dateTimeEnd))
                                {
                                    continue;
                                }
                                CheckedListItem<VideoSearchResultItem> clItem = new CheckedListItem<VideoSearchResultItem>(new VideoSearchResultItem { VideoPath = videoPath, UnixTimeStamp = unixTimeStamp, FirstFrameDateTime=unixTimeStampDateTime }, true);
                                
                                // This duplicate test scans the set with the custom comparer. The
                                // set's own hashing is not used to decide whether two items are
                                // the same.
                                if (!videoPathDateTimeHash.Contains<CheckedListItem<VideoSearchResultItem>>(clItem, _compareVideoSearchResultItems))
                                {
                                    videoPathDateTimeHash.Add(clItem);
                                }
                                
                                if (_backgroundWorker != null && _backgroundWorker.CancellationPending)
                                {
                                    // Cancel stays false so RunWorkerCompleted can read e.Result,
                                    // because reading Result of a cancelled run throws. A
                                    // cancelled search therefore still shows what it found so far.
                                    doWorkEventArgs.Cancel = false;                                    
                                    return videoPathDateTimeHash;
                                }
                                else
                                {
                                    // The counter is incremented after it is formatted, so the
                                    // first match shows "Matches: 0" and the third shows "Matches:
                                    // 2".
                                    ProgressBarMessage = previousProgressBarMessage + " Matches: " + foundCount++.ToString();
                                }
                            }
                        }

                    }

                    if (_backgroundWorker != null && _backgroundWorker.CancellationPending)
                    {
                        doWorkEventArgs.Cancel = false;                        
                        return videoPathDateTimeHash;
                    }
                }
            }
            else if (!IsVideoSearchConfinedToSelectedFeatures)
            {
                // Without the selected-features filter, one search covers the whole class using
                // the envelope as filter geometry. The envelope is null here whenever no extent
                // mode is active, for example in a time-range-only search.
                using (ComReleaser comReleaser = new ComReleaser())
                {
                    ISpatialFilter spatialFilter = new SpatialFilter();

                    spatialFilter.Geometry = userDefinedMapBoundingBoxEnvelope;
                    spatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                    IFeatureCursor featureCursor = videoIndexedfeatureClass.Search(spatialFilter, false);
                    comReleaser.ManageLifetime((object)featureCursor);
                    int foundCount = 0;
                    IFeature queryFeature = null;
                    while ((queryFeature = featureCursor.NextFeature()) != null)
                    {
                        string videoPath = queryFeature.get_Value(videoIndexedfeatureClassVideoPathFieldIndex) as string;
                        string unixTimeStampString = queryFeature.get_Value(videoIndexedfeatureClassUnixTimeStampFieldIndex).ToString();
                        DateTime unixTimeStamp = Convert.ToDateTime(unixTimeStampString);
                        if (IsVideoSearchConfinedToDateTimeRange && (unixTimeStamp < dateTimeStart || unixTimeStamp > dateTimeEnd))
                        {
                            continue;
                        }
                        CheckedListItem<VideoSearchResultItem> clItem = new CheckedListItem<VideoSearchResultItem>(new VideoSearchResultItem { VideoPath = videoPath, UnixTimeStamp = unixTimeStamp, FirstFrameDateTime = unixTimeStampDateTime }, true);

                        // Unlike the selected-features path, items are added here without the
                        // comparer check. Duplicates within one class are removed later when
                        // SearchIndexedDataForVideos merges the sets with the comparer.
                        videoPathDateTimeHash.Add(clItem);
                        
                        if (_backgroundWorker != null && _backgroundWorker.CancellationPending)
                        {
                            doWorkEventArgs.Cancel = false;
                            return videoPathDateTimeHash;
                        }
                        else
                        {
                            ProgressBarMessage = previousProgressBarMessage + " Matches: " + foundCount++.ToString();
                        }

                    }
                }
            }

            // The progress text is restored to what it was before the match counts were appended.
            ProgressBarMessage = previousProgressBarMessage;

            return videoPathDateTimeHash;
        }

        /// <summary>
        /// DoWork body running on the worker thread. It shows an indeterminate progress bar, starts
        /// the status animation and searches every entry in _esriDatasets. A feature class is
        /// searched directly, and a feature dataset by each feature class it contains. It returns
        /// the merged unique matches with the per-index messages, partial results on cancellation,
        /// or null after an exception.
        /// </summary>
        private Tuple<HashSet<CheckedListItem<VideoSearchResultItem>>, string> SearchIndexedDataForVideos(DoWorkEventArgs doWorkEventArgs)
        {
            try
            {
                if (_compareVideoSearchResultItems == null)
                    _compareVideoSearchResultItems = new CompareVideoSearchResultItems();

                IsProgressBarVisible = true;
                IsProgressBarIndeterminate = true;

                HashSet<CheckedListItem<VideoSearchResultItem>> videoPathDateTimeHash = new HashSet<CheckedListItem<VideoSearchResultItem>>();
                int datasetCount = 1;
                
                ProgressBarMessage = "Searching index (" + datasetCount + " of " + _esriDatasets.Count + ")";
                // An animation task still running from an earlier search is cancelled before a new
                // one is started with a fresh token source.
                if (_messagingTask != null && _messagingTask.Status == TaskStatus.Running && _messagingTokenSource != null)
                {
                    _messagingTokenSource.Cancel();
                }

                _messagingTask = null;
                _messagingTokenSource = new CancellationTokenSource();
                _messagingTask = Task.Factory.StartNew(() => Messaging(), _messagingTokenSource.Token);

                string messages = string.Empty;
                // Entries whose dataset is neither a feature class nor a feature dataset are
                // passed over without a message.
                foreach (EsriDatasetWrapper item in _esriDatasets)
                {
                    if (item.Dataset.Type == esriDatasetType.esriDTFeatureClass)
                    {

                        IFeatureClass videoIndexedfeatureClass = item.Dataset as IFeatureClass;
                        
                        HashSet<CheckedListItem<VideoSearchResultItem>> resultItems = null;
                        string searchMessages;
                        resultItems = RunVideoSearch(videoIndexedfeatureClass, doWorkEventArgs, out searchMessages);
                        
                        if (searchMessages != null && searchMessages != string.Empty)
                        {
                            messages += item.Name + " " + searchMessages + Environment.NewLine;
                        }
                        if (resultItems != null)
                        {
                            foreach (CheckedListItem<VideoSearchResultItem> resultItem in resultItems)
                            {
                                // Items from different indexes are merged with the same comparer,
                                // so a point found in two indexes appears once. The copy found
                                // first is kept.
                                if (!videoPathDateTimeHash.Contains<CheckedListItem<VideoSearchResultItem>>(resultItem, _compareVideoSearchResultItems))
                                {
                                    videoPathDateTimeHash.Add(resultItem);
                                }
                                if (_backgroundWorker != null && _backgroundWorker.CancellationPending)
                                {
                                    doWorkEventArgs.Cancel = false;
                                    return new Tuple<HashSet<CheckedListItem<VideoSearchResultItem>>, string>(videoPathDateTimeHash, messages);
                                }
                            }
                        }
                    }
                    else if (item.Dataset.Type == esriDatasetType.esriDTFeatureDataset)
                    {
                        IFeatureDataset videoIndexedfeatureDataset = item.Dataset as IFeatureDataset;
                        if (videoIndexedfeatureDataset != null)
                        {

                            // Subsets enumerates the classes inside the feature dataset. Each
                            // feature class among them is searched like a top-level index, and its
                            // messages carry its own dataset name.
                            IEnumDataset featureDatasetClasses = videoIndexedfeatureDataset.Subsets;
                            IDataset dataset = featureDatasetClasses.Next();
                            while (dataset != null)
                            {

                                if (dataset.Type == esriDatasetType.esriDTFeatureClass)
                                {
                                    IFeatureClass videoIndexedfeatureClass = dataset as IFeatureClass;
                                    HashSet<CheckedListItem<VideoSearchResultItem>> resultItems = null;
                                    string searchMessages;
                                    resultItems = RunVideoSearch(videoIndexedfeatureClass, doWorkEventArgs, out searchMessages);

                                    if (searchMessages != null && searchMessages != string.Empty)
                                    {
                                        messages += dataset.Name + " " + searchMessages + Environment.NewLine;
                                    }
                                    if (resultItems != null)
                                    {
                                        foreach (CheckedListItem<VideoSearchResultItem> resultItem in resultItems)
                                        {
                                            if (!videoPathDateTimeHash.Contains<CheckedListItem<VideoSearchResultItem>>(resultItem, _compareVideoSearchResultItems))
                                            {
                                                videoPathDateTimeHash.Add(resultItem);
                                            }
                                            if (_backgroundWorker != null && _backgroundWorker.CancellationPending)
                                            {
                                                doWorkEventArgs.Cancel = false;
                                                return new Tuple<HashSet<CheckedListItem<VideoSearchResultItem>>, string>(videoPathDateTimeHash, messages);
                                            }
                                        }
                                    }
                                }
                                // Cancellation is checked after each subset as well as after each
                                // merged item, so a dataset with many empty classes can still be
                                // interrupted between them.
                                if (_backgroundWorker != null && _backgroundWorker.CancellationPending)
                                {
                                    doWorkEventArgs.Cancel = false;
                                    return new Tuple<HashSet<CheckedListItem<VideoSearchResultItem>>, string>(videoPathDateTimeHash, messages);
                                }
                                dataset = featureDatasetClasses.Next();
                            }
                        }
                    
                    }

                    if (_backgroundWorker != null && _backgroundWorker.CancellationPending)
                    {
                        doWorkEventArgs.Cancel = false;
                        return new Tuple<HashSet<CheckedListItem<VideoSearchResultItem>>, string>(videoPathDateTimeHash, messages);
                    }
                    datasetCount++;
                    ProgressBarMessage = "Searching index (" + datasetCount + " of " + _esriDatasets.Count + ")";
                }

                return new Tuple<HashSet<CheckedListItem<VideoSearchResultItem>>, string>(videoPathDateTimeHash, messages);
            }
            catch (Exception ex)
            {
                // On an exception the partial results are discarded and null is returned.
                // FinalizeVideoSearch then shows "No records found."
                log.Error(ex.Message, ex);
                return null;
            }
            finally
            {
                // The finally block runs on every exit path: it stops the status animation,
                // disposes its token source and hides the progress bar.
                if (_messagingTask != null && _messagingTask.Status == TaskStatus.Running && _messagingTokenSource != null)
                {
                    _messagingTokenSource.Cancel();
                }
                _messagingTask = null;
                _messagingTokenSource.Dispose();
                IsProgressBarIndeterminate = false;
                IsProgressBarVisible = false;
            }

        }

        /// <summary>
        /// Called to import video search results from an xml file.
        /// </summary>
        public void ImportVideoSearchResultsFromXML()
        {
            // Loads result segments from one or more XML files chosen by the user and appends
            // them, checked, to the results, without the duplicate test searches use. It reads
            // every element saved by SaveVideoSearchResultsToXML except the file name. An
            // exception in any file stops the import, shows "The xml is invalid." and keeps the
            // items already added.
            try
            {
                OpenFileDialog openVideoSearchResultsFileDialog = new OpenFileDialog();

                openVideoSearchResultsFileDialog.DefaultExt = ".xml";
                openVideoSearchResultsFileDialog.Filter = "All xml Files (*.xml)|*.xml";
                openVideoSearchResultsFileDialog.Multiselect = true;
                bool? openDialogSelected = openVideoSearchResultsFileDialog.ShowDialog();
                
                // ShowDialog returns a nullable bool. Anything other than false, meaning true or
                // null, goes on to the import.
                if (openDialogSelected != false)
                {
                    bool isXmlValid = true;

                    try
                    {
                        List<string> filesToImport = openVideoSearchResultsFileDialog.FileNames.ToList();

                        foreach (string videoSearchResultsFile in filesToImport)
                        {
                            XDocument xDocumentSource;
                            // DTD processing is prohibited and no resolver is set, so the reader
                            // neither processes DTDs nor resolves external resources referenced by
                            // the file.
                            XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                            using (XmlReader reader = XmlReader.Create(videoSearchResultsFile, readerSettings))
                            {
                                xDocumentSource = XDocument.Load(reader);
                            }
                            IEnumerable<XElement> xElementSources = xDocumentSource.Root.Elements(_xmlSegmentElement);

                            // The timestamps are stored in the file in the UNIX form written on
                            // save. ConvertUNIXTimetoESRITime turns them back into text that
                            // DateTime.Parse accepts. A missing element makes x.Element return
                            // null and throws, which marks the file invalid.
                            Func<XElement, VideoSearchResultItem> videoSearchResultItemQuery = (x) => new VideoSearchResultItem
                            {
                                UnixTimeStamp = DateTime.Parse(x.Element(_xmlUNIXTimeStamp).Value.ConvertUNIXTimetoESRITime()),
                                ContinuousTimeSpan = TimeSpan.Parse(x.Element(_xmlSegmentLengthElement).Value),
                                FirstFrameDateTime = DateTime.Parse(x.Element(_xmlFirstFrameDateTime).Value.ConvertUNIXTimetoESRITime()),
                                VideoPath = x.Element(_xmlSource).Value.ToString(),
                            };

                            List<VideoSearchResultItem> videoSearchResultItems = xElementSources.Select(videoSearchResultItemQuery).ToList();

                            if (videoSearchResultItems.Count > 0)
                            {

                                foreach (var videoSearchResultItem in videoSearchResultItems)
                                {
                                    CheckedListItem<VideoSearchResultItem> clItem = new CheckedListItem<VideoSearchResultItem> { IsChecked = true, Item = videoSearchResultItem };
                                    VideoSearchResultsCollection.Add(clItem);
                                }

                                // The view and its checked-items filter are set again and the
                                // per-video list rebuilt after each file that had segments. The
                                // results window is not opened here.
                                VideoSearchResultsView = CollectionViewSource.GetDefaultView(VideoSearchResultsCollection) as CollectionView;
                                VideoSearchResultsView.Filter = VideoSearchResultsFilter;

                                VideoSearchResultsCollectionDistinct = UpdateVideoCheckedSubsetDistinct();
                            }
                            
                        }
                    }
                    catch (Exception ex)
                    {
                        isXmlValid = false;
                        log.Error(ex.Message, ex);
                    }

                    if (!isXmlValid)
                    {
                        MessageBox.Show("The xml is invalid.", "Import Video Search", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
               
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Called to save video search results to an xml file.
        /// </summary>
        public void SaveVideoSearchResultsToXML()
        {
            // Writes every result segment, checked or not, sorted by timestamp, to a new XML file.
            // An empty result list, a cancelled dialog, an existing file or a file name longer
            // than 260 characters end the method with nothing written.
            if (VideoSearchResultsCollection == null || VideoSearchResultsCollection.Count == 0)
            {
                return;
            }

            string fileToSaveTo = GeneralFunctions.SaveFileDialog("VideoSearchResults.xml", ".xml", "XML Data (.xml)|*.xml");

            if (string.IsNullOrEmpty(fileToSaveTo) || string.IsNullOrWhiteSpace(fileToSaveTo))
            {
                return;
            }

            // Existing files are never overwritten. The user is told to pick another name and has
            // to start the save again.
            if (File.Exists(fileToSaveTo))
            {
                MessageBox.Show("The video search results could not be saved. " + Environment.NewLine + Environment.NewLine + fileToSaveTo + "A file with this name already exists. Create a new file name and save the results again.", "Save As", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (string.IsNullOrEmpty(fileToSaveTo) || string.IsNullOrWhiteSpace(fileToSaveTo))
            {
                return;
            }

            string fileToSaveToFilename = Path.GetFileName(fileToSaveTo);

            if (fileToSaveToFilename.Length > 260)
            {
                MessageBox.Show("The search results could not be saved. The directory and/or filename are not valid.", "Save As", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            using (XmlWriter writer = XmlWriter.Create(fileToSaveTo))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(_xmlVideoSearchResultsElement);
                
                foreach (CheckedListItem<VideoSearchResultItem> item in VideoSearchResultsCollection.OrderBy(o => o.Item.UnixTimeStamp).ToList())
                {
                    writer.WriteStartElement(_xmlSegmentElement);
                    writer.WriteElementString(_xmlFileName, item.Item.VideoFileName);
                    writer.WriteElementString(_xmlSegmentLengthElement, item.Item.ContinuousTimeSpan.ToString(_basicTimeSpanFormat));
                    // Timestamps are formatted with DateTime.ToString, which uses the current
                    // culture, and then converted to UNIX form. Import reverses this with
                    // ConvertUNIXTimetoESRITime and DateTime.Parse.
                    writer.WriteElementString(_xmlUNIXTimeStamp, item.Item.UnixTimeStamp.ToString().ConvertESRITimeToUNIXTime());
                    writer.WriteElementString(_xmlFirstFrameDateTime, item.Item.FirstFrameDateTime.ToString().ConvertESRITimeToUNIXTime());
                    writer.WriteElementString(_xmlSource, item.Item.VideoPath);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        /// <summary>
        /// Runs on the UI thread before any search. It checks that indexes are loaded, that a drawn
        /// box has both corners, that at least one filter is on and that the time range is ordered,
        /// and shows a message when a check fails. It then clears map graphics and starts the
        /// background worker unless one is already running.
        /// </summary>
        private void SearchIndexedDataForVideosBackgroundWorker()
        {
            if (EsriDatasets == null || EsriDatasets.Count == 0)
            {
                MessageBox.Show("Search indexes must be loaded before running this tool.  To create search indexes for your videos use the 'Extract Metadata from Video' geoprocessing tool.", "Video Search", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (IsVideoSearchConfinedToExtent && IsVideoSearchConfinedToBoundingBox)
            {
                if (LowerLeftBoundingBoxCoord == null || UpperRightBoundingBoxCoord == null)
                {
                    MessageBox.Show("There are no bounding box coordinates defined for a search by spatial extent. Use the draw bounding box tool to define the coordinates and then restart your search.", "Video Search", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }

            if (VideoSearchResultsCollection != null)
            {
                // All existing results are checked again before a new search, so nothing stays
                // hidden by the view filter once the new results arrive.
                VideoSearchResultsCollection.Where(x => x.IsChecked == false).ToList().ForEach(k => k.IsChecked = true);
                

            }
            
            //check to see whether one or more filters were specified before proceeding
            string errorMessages = null;
            
            bool isInputInvalid = false;

            // At least one filter family is required: spatial extent, selected features or time
            // range. A search with none set stops here with a message.
            if (!IsVideoSearchConfinedToExtent && !IsVideoSearchConfinedToSelectedFeatures && !IsVideoSearchConfinedToDateTimeRange  )
            {
                errorMessages = errorMessages + "Please select one or more filters before searching. The search filters are Spatial Extent, Selected Features, and/or Time Range." + Environment.NewLine;         
                isInputInvalid = true;
            }

            if (IsVideoSearchConfinedToDateTimeRange)
            {
                TimeSpan timeRangeStartTimeValue = new TimeSpan();
                DateTime dateTimeStart = new DateTime();
                TimeSpan timeRangeEndTimeValue = new TimeSpan();
                DateTime dateTimeEnd = new DateTime();

                // Convert.ToDateTime returns DateTime.MinValue for a null string, so an unset time
                // counts as midnight and an unset date as the earliest possible date.
                timeRangeStartTimeValue = Convert.ToDateTime(StartTime).TimeOfDay;
                dateTimeStart = Convert.ToDateTime(StartDate).Date.Add(timeRangeStartTimeValue);
                timeRangeEndTimeValue = Convert.ToDateTime(EndTime).TimeOfDay;
                dateTimeEnd = Convert.ToDateTime(EndDate).Date.Add(timeRangeEndTimeValue);

                if (dateTimeStart > dateTimeEnd)
                {
                    errorMessages = errorMessages + "The values in the time range filter are invalid. Please check the Start Date and End Date." + Environment.NewLine;
                    isInputInvalid = true;
                }

            }

            if (isInputInvalid)
            {
                MessageBox.Show(errorMessages, "Video Search", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            
            //clear the interactive line from the active view if it was visible before searching so it doesn't return a partial result set           
            ClearActiveViewGraphics();

            // A search already in progress is left running, and this request does nothing further.
            if (_backgroundWorker != null && _backgroundWorker.IsBusy)
            {
                return;
            }

            // A new worker is built for each search because RunWorkerCompleted disposes the
            // previous one and sets the field to null.
            if (_backgroundWorker == null)
            {
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                _backgroundWorker.RunWorkerAsync();
                _backgroundWorker.WorkerSupportsCancellation = true;
            }

        }

        /// <summary>
        /// Called to set a custom geoprocessing tool or toolbox file for use in the video search options.
        /// </summary>
        private void SetCustomGPModelValue()
        {
            // Lets the user pick a tool or model in a toolbox and opens its dialog. When the
            // browse returns null, OpenGPModel ends in its empty catch and nothing opens.
            string gpToolFile =  ShowGxDialogBrowseCustomGPTools(_masterVideoVM.MasterVideoVMController.OwnerWindowHandle);
            OpenGPModel(gpToolFile);
        }

        /// <summary>
        /// Shows a single-select GxDialog limited to toolboxes, tools and models. It returns the
        /// PathName of the first valid GP tool chosen, or null when the dialog is cancelled,
        /// nothing valid is chosen or an exception is logged. The finally block clears
        /// _isGxDialogOpen on every path, including the early return.
        /// </summary>
        private string ShowGxDialogBrowseCustomGPTools(IntPtr? windowHandle)
        {
            IGxDialog gxDialog = null;
            try
            {
                _isGxDialogOpen = true;
                gxDialog = new GxDialogClass();

                IGxObjectFilterCollection gxFilters = (IGxObjectFilterCollection)gxDialog;
                gxFilters.AddFilter(new GxFilterToolboxesGPToolsModels(), true);
                gxDialog.AllowMultiSelect = false;
                gxDialog.RememberLocation = true;
                gxDialog.Title = _gxDialogTitle;
                IEnumGxObject resultEnum = null;
                if (gxDialog.DoModalOpen((int)windowHandle, out resultEnum))
                {
                    IGxObject gxObject = null;
                    while ((gxObject = resultEnum.Next()) != null)
                    {

                        if (gxObject != null && gxObject.IsValid && gxObject is IGxGPTool)
                        {
                            IGxGPTool gpTool = gxObject as IGxGPTool;
                            return gpTool.Tool.PathName;
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                gxDialog = null;
                _isGxDialogOpen = false;
            }
            return null;
        }

        /// <summary>
        /// Called to browse to one or more polygon feature classes or polygon feature datasets containing one or more polygon feature classes as indexes for unstructured search.
        /// </summary>
        /// <param name="windowHandle">
        /// Used to set this function's parent window instance.
        /// </param>
        private void ShowGxDialogBrowsePolygonsFeatDatasets(IntPtr? windowHandle)
        {
            IGxDialog gxDialog = null;
            try
            {
                _isGxDialogOpen = true;
                gxDialog = new GxDialogClass();

                IGxObjectFilterCollection gxFilters = (IGxObjectFilterCollection)gxDialog;
                gxFilters.AddFilter(new GxFilterPolygonsFeatureDatasets(), true);
                gxDialog.AllowMultiSelect = true;
                gxDialog.RememberLocation = true;
                gxDialog.Title = _gxDialogTitle;
                IEnumGxObject resultEnum = null;
                if (gxDialog.DoModalOpen((int)windowHandle, out resultEnum))
                {
                    IGxObject gxObject = null;
                    while ((gxObject = resultEnum.Next()) != null)
                    {

                        if (gxObject != null && gxObject.IsValid && gxObject is IGxDataset)
                        {
                            IGxDataset videoIndexesGxDataset = gxObject as IGxDataset;
                            if (videoIndexesGxDataset != null)
                            {
                                if (!EsriDatasets.Any(x => x.FullPath == gxObject.FullName))
                                {
                                    EsriDatasets.Add(new EsriDatasetWrapper(videoIndexesGxDataset.Dataset, gxObject.FullName));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return;
            }
            finally
            {
                gxDialog = null;
                _isGxDialogOpen = false;
            }

        }

        /// <summary>
        /// Called to show the video search results window.
        /// </summary>
        internal void ShowVideoSearchResultsWindow()
        {
            // Creates the results window on first use: it binds to this controller, gets its
            // initial size and an owner window, and its Closing is turned into Hide. Its grid is
            // captured into _videoSearchResultsDataGrid at that point. Each call then shows the
            // window if hidden, restores it from minimized and focuses it.
            if (_videoSearchResultsWindow == null)
            {
                _videoSearchResultsWindow = new VideoSearchResultsWindow();
                _videoSearchResultsWindow.DataContext = this;
                _videoSearchResultsWindow.Height = _initialResultsWindowHeight;
                _videoSearchResultsWindow.Width = _initialResultsWindowWidth;
                _videoSearchResultsWindow.Closing += new System.ComponentModel.CancelEventHandler(videoSearchResultsWindow_Closing);

                if (_masterVideoVM.MasterVideoVMController.OwnerWindowHandle != null)
                {
                    _videoSearchResultsWindow.SetOwnerFromHandle(_masterVideoVM.MasterVideoVMController.OwnerWindowHandle.Value);
                }

                if (_videoSearchResultsDataGrid == null)
                {
                    this._videoSearchResultsDataGrid = _videoSearchResultsWindow.VideoSearchResultsControl.VideoSearchResultsGrid;
                }

                
            }
            
            if(!_videoSearchResultsWindow.IsVisible)
            {
                _videoSearchResultsWindow.Show();
            }

            _videoSearchResultsWindow.WindowState = WindowState.Normal;
            _videoSearchResultsWindow.Focus();
        }

        /// <summary>
        /// Same pattern as ShowVideoSearchResultsWindow for the search window, capturing the index
        /// grid into _videoSearchDataGrid when the window is first created.
        /// </summary>
        internal void ShowVideoSearchWindow()
        {
            if (_videoSearchItemsWindow == null)
            {
                _videoSearchItemsWindow = new VideoSearchWindow();
                _videoSearchItemsWindow.DataContext = this;
                _videoSearchItemsWindow.Height = _initialSearchWindowHeight;
                _videoSearchItemsWindow.Width = _initialSearchWindowWidth;
                _videoSearchItemsWindow.Closing += new System.ComponentModel.CancelEventHandler(VideoSearchWindow_Closing);
                
                if (_masterVideoVM.MasterVideoVMController.OwnerWindowHandle != null)
                {
                    _videoSearchItemsWindow.SetOwnerFromHandle(_masterVideoVM.MasterVideoVMController.OwnerWindowHandle.Value);
                }

                if (_videoSearchDataGrid == null)
                {
                    this._videoSearchDataGrid = _videoSearchItemsWindow.VideoSearchControl.FeatureClassDatasetGrid;
                }

                
            }

           if(!_videoSearchItemsWindow.IsVisible)
           {
                _videoSearchItemsWindow.Show();
           }

            _videoSearchItemsWindow.WindowState = WindowState.Normal;
            _videoSearchItemsWindow.Focus();
        }

        /// <summary>
        /// Called to export the selected video segment as a new video clip.
        /// </summary>
        internal void SliceVideo() 
        {

            // Exports only the first selected segment. Start is the segment offset into its video
            // and end is the start plus ContinuousTimeSpan. Example: timestamp 10:02:30, first
            // frame 10:00:00 and a 6 s span give 150000 ms to 156000 ms. With nothing selected,
            // nothing happens.
            if (SelectedVideoSearchResultItems != null && SelectedVideoSearchResultItems.Count() > 0)
            {
                CheckedListItem<VideoSearchResultItem> item = SelectedVideoSearchResultItems.FirstOrDefault();
                if (item != null)
                {
                    TimeSpan startTime = item.Item.UnixTimeStamp.Subtract(item.Item.FirstFrameDateTime);
                    TimeSpan endTime = startTime + item.Item.ContinuousTimeSpan;
                    SliceVideoAndSave(startTime.TotalMilliseconds, endTime.TotalMilliseconds, item.Item.VideoPath);
                }
            }
        }

        /// <summary>
        /// Suggests a clip name from the video name and the start and end times, asks where to
        /// save, cuts the range from the source with GvParLightVideoPlayer and opens the new clip
        /// in a player. An existing target file, a cancelled dialog or a file name over 260
        /// characters ends it before slicing.
        /// </summary>
        private void SliceVideoAndSave(double startTime, double endTime, string videoPath)
        {
            // Ordering the two values lets a caller pass start and end either way round.
            double newStartTime = Math.Min(startTime, endTime);
            double newEndTime = Math.Max(startTime, endTime);

            long newStartTimeLong = Convert.ToInt64(newStartTime);
            long newEndTimeLong = Convert.ToInt64(newEndTime);

            TimeSpan startTimeTimeSpan = TimeSpan.FromMilliseconds(newStartTime);
            // TimeSpan.Hours is 0 to 23, so the name shows hours, minutes and seconds and drops
            // whole days. Example: 150000 ms gives "00-02-30", and the suggested name becomes the
            // video name followed by "_00-02-30_00-02-36".
            string startTimeString = string.Format("{0:D2}-{1:D2}-{2:D2}",
                              startTimeTimeSpan.Hours,
                              startTimeTimeSpan.Minutes,
                              startTimeTimeSpan.Seconds); ;

            TimeSpan endTimeTimeSpan = TimeSpan.FromMilliseconds(newEndTime);
            string endTimeString = string.Format("{0:D2}-{1:D2}-{2:D2}",
                              endTimeTimeSpan.Hours,
                              endTimeTimeSpan.Minutes,
                              endTimeTimeSpan.Seconds); ;

            Uri videoUri = new Uri(videoPath);
            string parentTitle = Path.GetFileNameWithoutExtension(videoUri.LocalPath).RemoveInvalidFileNameChars();
            
            string suggestedFileName = parentTitle + "_" + startTimeString + "_" + endTimeString;
            suggestedFileName = suggestedFileName.Replace(" ", string.Empty);

            string extension = null;
            if (Path.HasExtension(videoUri.AbsoluteUri))
            {
                Uri videoAbsoluteUri = videoUri;
                // The extension is taken from scheme, authority and path only, so any query or
                // fragment in the URI does not end up in it.
                string resourcePath = string.Format(
                "{0}{1}{2}{3}",
                videoAbsoluteUri.Scheme,
                Uri.SchemeDelimiter,
                videoAbsoluteUri.Authority,
                videoAbsoluteUri.AbsolutePath);
                extension = System.IO.Path.GetExtension(resourcePath);
            }

            string filter = GeneralFunctions.CreateSortedVideoDialogFilter(extension, GeneralFunctions.VideoFileTypes);
            string destFile = GeneralFunctions.SaveFileDialog(suggestedFileName, extension, filter, string.Empty);

            // File.Exists returns false for a null or empty path, so a cancelled dialog passes
            // this test and is caught by the empty-path check that follows.
            if (File.Exists(destFile))
            {
                MessageBox.Show("The video could not be saved. " + Environment.NewLine + Environment.NewLine + destFile + " already exists. Create a new file name and save the video again.", "Save As", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (string.IsNullOrEmpty(destFile) || string.IsNullOrWhiteSpace(destFile))
            {
                return;
            }

            string destFileName = Path.GetFileName(destFile);

            if (destFileName.Length > 260)
            {
                MessageBox.Show("The video could not be saved. The directory and filename are not valid." + Environment.NewLine + Environment.NewLine + parentTitle, "Save Video", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var lightVideoPlayer = new GvParLightVideoPlayer(videoUri);
            // Threshold of 2500 ms. A start beyond it is moved 2000 ms earlier and an end beyond
            // it 2000 ms later. Example: 150000 to 156000 becomes 148000 to 158000, while a start
            // of 1000 stays unchanged.
            long newVideoLength = Convert.ToInt64(new TimeSpan(0, 0, 0, 2, 500).TotalMilliseconds);

            if (newStartTimeLong > newVideoLength)
            {
                newStartTimeLong = newStartTimeLong - Convert.ToInt64(new TimeSpan(0, 0, 0, 2).TotalMilliseconds);
            }

            if (newEndTimeLong > newVideoLength)
            {
                newEndTimeLong = newEndTimeLong + Convert.ToInt64(new TimeSpan(0, 0, 0, 2).TotalMilliseconds);
            }
            
            lightVideoPlayer.VideoPlayer.Slice(destFile, newStartTimeLong, newEndTimeLong);
            VideoItemVM vivm = _masterVideoVM.MasterVideoVMController.CreateVideoItemVM(destFile);
            if(vivm != null)
            {
                vivm.VideoPlayerWindow.Show();
                vivm.SetVideoPlayerWindowToDefaultSize();
            }
            lightVideoPlayer.Dispose();

        }

        /// <summary>
        /// Builds a new per-video list from the results. For each group that
        /// CompareVideoSearchResultItemNames treats as equal, the first result is kept, and a new
        /// item is made holding only its VideoPath and that result's check state. Being new
        /// objects, these entries change nothing in the results until
        /// VideoSearchResultsSubsetDistinctRefresh copies their states back.
        /// </summary>
        private List<CheckedListItem<VideoSearchResultItem>> UpdateVideoCheckedSubsetDistinct()
        {
            List<CheckedListItem<VideoSearchResultItem>> distinctVideoSearchResultsCollection = new List<CheckedListItem<VideoSearchResultItem>>();

            List<CheckedListItem<VideoSearchResultItem>> videoFileDistinct = VideoSearchResultsCollection.Distinct(new CompareVideoSearchResultItemNames()).ToList();

                   
            foreach (var item in videoFileDistinct)
            {
                CheckedListItem<VideoSearchResultItem> videoItemFile = new CheckedListItem<VideoSearchResultItem>(new VideoSearchResultItem { VideoPath = item.Item.VideoPath }, item.IsChecked);
                distinctVideoSearchResultsCollection.Add(videoItemFile);
            }

            return distinctVideoSearchResultsCollection;
        }

        /// <summary>
        /// Update the checked state for the list of distinct video searches based on the selection 
        /// made in the data grid at the bottom of the video search window.
        /// </summary>
        private void VideoSearchResultsSubsetDistinctRefresh()
        {
            // Copies each per-video check state onto every result whose VideoFileName matches,
            // then refreshes the view so the filter hides unchecked segments. Example: unchecking
            // video A hides all of A's segments, while other videos stay visible.
            List<CheckedListItem<VideoSearchResultItem>> checkedItems = VideoSearchResultsCollectionDistinct.Where(x => x.IsChecked == true).ToList();
            List<CheckedListItem<VideoSearchResultItem>> uncheckedItems = VideoSearchResultsCollectionDistinct.Where(x => x.IsChecked == false).ToList();


            foreach (var videoSearchResultsCollectionDistinctItem in checkedItems)
            {
                VideoSearchResultsCollection.Where(j => j.Item.VideoFileName == videoSearchResultsCollectionDistinctItem.Item.VideoFileName).ToList().ForEach(k => k.IsChecked = videoSearchResultsCollectionDistinctItem.IsChecked);

            }
            foreach (var uncheckedItem in uncheckedItems)
            {
                VideoSearchResultsCollection.Where(j => j.Item.VideoFileName == uncheckedItem.Item.VideoFileName).ToList().ForEach(k => k.IsChecked = uncheckedItem.IsChecked);
            }

            VideoSearchResultsView.Refresh();
        }

        #region Esri Events

        /// <summary>
        /// Handler for map selection changes. It mirrors the focus map's selection count into
        /// FeatureSelectionCount and logs any exception instead of passing it back to ArcMap.
        /// </summary>
        private void ActiveViewEvent_SelectionChanged()
        {
            try
            {
                if (ArcMap.Document.FocusMap != null)
                {
                    FeatureSelectionCount = ArcMap.Document.FocusMap.SelectionCount;
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }

        }

        #endregion

        #region Events

        /// <summary>
        /// Runs on a worker thread. The result, possibly null, becomes e.Result. An exception is
        /// logged here, so the completed handler sees a null Result rather than an error.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = SearchIndexedDataForVideos(e);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs when the worker finishes, whether normally or after cancellation, and passes the
        /// result set and messages to FinalizeVideoSearch. A null result becomes null arguments,
        /// which show "No records found." The worker is always disposed and set to null so the next
        /// search builds a new one.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                var resultObject = e.Result as Tuple<HashSet<CheckedListItem<VideoSearchResultItem>>, string>;
                string messages = resultObject == null ? null : resultObject.Item2;
                HashSet<CheckedListItem<VideoSearchResultItem>> videoPathDateTimeHash = resultObject == null ? null : resultObject.Item1;
                this.FinalizeVideoSearch(videoPathDateTimeHash, messages);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                _backgroundWorker.Dispose();
                _backgroundWorker = null;
            }
        }

        /// <summary>
        /// The close is cancelled and the window hidden instead, so the same window instance and
        /// its captured grid are reused by ShowVideoSearchResultsWindow.
        /// </summary>
        private void videoSearchResultsWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;

                if (_videoSearchResultsWindow != null)
                {
                   _videoSearchResultsWindow.Hide();
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Same hide-instead-of-close handling for the search window, keeping _videoSearchDataGrid
        /// pointing at a live grid.
        /// </summary>
        private void VideoSearchWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                e.Cancel = true;

                if (_videoSearchItemsWindow != null)
                {
                   _videoSearchItemsWindow.Hide();
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        #endregion

        #endregion

        #region Commands

        /// <summary>
        /// Each command property creates its RelayCommand on first access and returns the same
        /// instance afterwards. The paired Can method supplies its enabled state.
        /// </summary>
        public ICommand AddVideosCommand
        {
            get
            {
                if (addVideosCommand == null)
                {
                    addVideosCommand = new RelayCommand(
                        () => AddVideos(),
                        () => CanAddVideosCommand());

                }

                return addVideosCommand;
            }
        }

        private bool CanAddVideosCommand()
        {
            // Enabled only while at least one row is selected in the results grid, which AddVideos
            // also requires.
            if (this.SelectedVideoSearchResultItems != null && this.SelectedVideoSearchResultItems.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to browse for Polygon Feature Class datasets and Subsets within Polygon Feature Datasets for video spatial search.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand BrowseDatasetsCommand
        {
            get
            {
                if (browseDatasetsCommand == null)
                {
                    browseDatasetsCommand = new RelayCommand(
                        () => ShowGxDialogBrowsePolygonsFeatDatasets(_masterVideoVM.MasterVideoVMController.OwnerWindowHandle),
                        () => CanBrowseDatasetsCommand());

                }

                return browseDatasetsCommand;
            }
        }

        /// <summary>
        /// Disabled while any GxDialog from this controller is open, using the flag both browse
        /// methods set and clear.
        /// </summary>
        private bool CanBrowseDatasetsCommand()
        {
            if (_isGxDialogOpen == false)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to cancel the running video search.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand CancelVideoSearchCommand
        {
            get
            {
                if (cancelvideoSearchCommand == null)
                {
                    cancelvideoSearchCommand = new RelayCommand(
                        () => CancelVideoSearch(),
                        () => CanCancelVideoSearchCommand());

                }

                return cancelvideoSearchCommand;
            }
        }

        private bool CanCancelVideoSearchCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to clear the selected search indexes from the list.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand ClearSelectedDatasetCommand
        {
            get
            {
                if (clearSelectedDatasetCommand == null)
                {
                    clearSelectedDatasetCommand = new RelayCommand(
                        () => ClearSelectedEsriDatasetFromCollection(),
                        () => CanClearSelectedDatasetCommand());

                }

                return clearSelectedDatasetCommand;
            }
        }

        /// <summary>
        /// Enabled by the single bound SelectedDatasetWrapper, while the removal itself uses every
        /// row selected in the grid.
        /// </summary>
        private bool CanClearSelectedDatasetCommand()
        {
            if (this.SelectedDatasetWrapper == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the command to clear all search indexes from the list.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand ClearAllDatasetsCommand
        {
            get
            {
                if (clearAllDatasetsCommand == null)
                {
                    clearAllDatasetsCommand = new RelayCommand(
                        () => ClearAllEsriDatasets(),
                        () => CanClearAllDatasetsCommand());

                }

                return clearAllDatasetsCommand;
            }
        }

        private bool CanClearAllDatasetsCommand()
        {
            if (EsriDatasets != null && EsriDatasets.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to clear the selected video search result item from the list box.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand ClearSelectedVideoSearchResultItemCommand
        {
            get
            {
                if (clearSelectedVideoSearchResultItemCommand  == null)
                {
                    clearSelectedVideoSearchResultItemCommand = new RelayCommand(
                        () => ClearSelectedVideoSearchResultItemFromCollection(),
                        () => CanClearSelectedVideoSearchResultItemCommand());

                }

                return clearSelectedVideoSearchResultItemCommand;
            }
        }

        private bool CanClearSelectedVideoSearchResultItemCommand()
        {
            if (SelectedVideoSearchResultItems != null && SelectedVideoSearchResultItems.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to clear all the video search results from the list box.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand ClearAllVideoSearchResultItemsCommand
        {
            get
            {
                if (clearAllVideoSearchResultItemsCommand == null)
                {
                    clearAllVideoSearchResultItemsCommand = new RelayCommand(
                        () => ClearAllVideoSearchResultItems(),
                        () => CanClearAllVideoSearchResultItemsCommand());

                }

                return clearAllVideoSearchResultItemsCommand;
            }
        }

        private bool CanClearAllVideoSearchResultItemsCommand()
        {
            if (VideoSearchResultsCollection != null && VideoSearchResultsCollection.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to close the video search window.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand CloseVideoSearchWindowCommand
        {
            get
            {
                if (closeVideoSearchWindowCommand == null)
                {
                    closeVideoSearchWindowCommand = new RelayCommand(
                        () => CloseVideoSearchWindow(),
                        () => CanCloseVideoSearchWindowCommand());

                }

                return closeVideoSearchWindowCommand;
            }
        }

        private bool CanCloseVideoSearchWindowCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to close the video search results window.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand CloseVideoSearchResultsWindowCommand
        {
            get
            {
                if (closeVideoSearchResultsWindowCommand == null)
                {
                    closeVideoSearchResultsWindowCommand = new RelayCommand(
                        () => CloseVideoSearchResultsWindow(),
                        () => CanCloseVideoSearchResultsWindowCommand());

                }

                return closeVideoSearchResultsWindowCommand;
            }
        }

        private bool CanCloseVideoSearchResultsWindowCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to enable the draw video search area tool from the video search window.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand EnableDrawVideoSearchAreaToolCommand
        {
            get
            {
                if (enableDrawVideoSearchAreaToolCommand == null)
                {
                    enableDrawVideoSearchAreaToolCommand = new RelayCommand(
                        () => EnableDrawVideoSearchAreaTool(),
                        () => CanEnableDrawVideoSearchAreaToolCommand());

                }

                return enableDrawVideoSearchAreaToolCommand;
            }
        }

        private bool CanEnableDrawVideoSearchAreaToolCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to enable the select features tool from the video search window.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand EnableSelectFeaturesToolCommand
        {
            get
            {
                if (enableSelectFeaturesToolCommand == null)
                {
                    enableSelectFeaturesToolCommand = new RelayCommand(
                        () => EnableSelectFeaturesTool(),
                        () => CanEnableSelectFeaturesToolCommand());

                }

                return enableSelectFeaturesToolCommand;
            }
        }

        private bool CanEnableSelectFeaturesToolCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the  command to export video segment as video clip from the video search window.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand ExportSegmentAsVideoClipCommand
        {
            get
            {
                if (exportSegmentAsVideoClipCommand == null)
                {
                    exportSegmentAsVideoClipCommand = new RelayCommand(
                        () => SliceVideo(),
                        () => CanExportSegmentAsVideoClipCommand());

                }

                return exportSegmentAsVideoClipCommand;
            }
        }

        /// <summary>
        /// Enabled whenever any results exist. SliceVideo itself does nothing unless a row is
        /// selected.
        /// </summary>
        private bool CanExportSegmentAsVideoClipCommand()
        {
            if (VideoSearchResultsCollection != null && VideoSearchResultsCollection.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to get and save the fmv toolbox file.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand GetFMVToolboxCommand
        {
            get
            {
                if (getFMVToolboxCommand == null)
                {
                    getFMVToolboxCommand = new RelayCommand(
                        () => GetFMVToolbox(),
                        () => CanGetFMVToolboxCommand());

                }

                return getFMVToolboxCommand;
            }
        }

        private bool CanGetFMVToolboxCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to import video search results.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand ImportVideoSearchResultsCommand
        {
            get
            {
                if (importVideoSearchResultsCommand == null)
                {
                    importVideoSearchResultsCommand = new RelayCommand(
                        () => ImportVideoSearchResultsFromXML(),
                        () => CanImportVideoSearchResultsCommand());

                }

                return importVideoSearchResultsCommand;
            }
        }

        private bool CanImportVideoSearchResultsCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command that defines the move frame down logic.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand MoveFrameDownCommand
        {
            get
            {
                if (moveFrameDownCommand == null)
                {
                    moveFrameDownCommand = new RelayCommand(
                        () => MoveResultFrameDown(),
                        () => CanMoveFrameDownCommand());

                }

                return moveFrameDownCommand;
            }
        }

        /// <summary>
        /// Enabled only once the results grid has been captured and holds rows. Before the results
        /// window is first shown, the field is null and the command is disabled.
        /// </summary>
        private bool CanMoveFrameDownCommand()
        {
            if (this._videoSearchResultsDataGrid != null && this._videoSearchResultsDataGrid.Items.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command that defines the move frame up logic.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand MoveFrameUpCommand
        {
            get
            {
                if (moveFrameUpCommand == null)
                {
                    moveFrameUpCommand = new RelayCommand(
                        () => MoveResultFrameUp(),
                        () => CanMoveFrameUpCommand());

                }

                return moveFrameUpCommand;
            }
        }

        private bool CanMoveFrameUpCommand()
        {
            if (this._videoSearchResultsDataGrid !=  null && this._videoSearchResultsDataGrid.Items.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to browse for and open a custom geoprocessing tool or model.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand OpenGPModelCommand
        {
            get
            {
                if (openGPModelCommand == null)
                {
                    openGPModelCommand = new RelayCommand(
                        () => SetCustomGPModelValue(),
                        () => CanOpenGPModelCommand());

                }

                return openGPModelCommand;
            }
        }

        private bool CanOpenGPModelCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command that opens the metadata extraction geoprocessing tool.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand OpenGPToolCommand
        {
            get
            {
                if (openGPToolCommand == null)
                {
                    // The generic RelayCommand hands the bound command parameter to OpenGPTool as
                    // a string.
                    openGPToolCommand = new RelayCommand<string>(
                        (parameter) => OpenGPTool(parameter),
                       (parameter) => CanOpenGPToolCommand());

                }

                return openGPToolCommand;
            }
        }

        private bool CanOpenGPToolCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to save video search results.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand SaveVideoSearchResultsCommand
        {
            get
            {
                if (saveVideoSearchResultsCommand == null)
                {
                    saveVideoSearchResultsCommand = new RelayCommand(
                        () => SaveVideoSearchResultsToXML(),
                        () => CanSaveVideoSearchResultsCommand());

                }

                return saveVideoSearchResultsCommand;
            }
        }

        private bool CanSaveVideoSearchResultsCommand()
        {
            if (VideoSearchResultsCollection != null && VideoSearchResultsCollection.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the command to show the video search results window.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand ShowVideoSearchResultsWindowCommand
        {
            get
            {
                if (showVideoSearchResultsWindowCommand == null)
                {
                    showVideoSearchResultsWindowCommand = new RelayCommand(
                        () => ShowVideoSearchResultsWindow(),
                        () => CanShowVideoSearchResultsWindowCommand());

                }

                return showVideoSearchResultsWindowCommand;
            }
        }

        private bool CanShowVideoSearchResultsWindowCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to search for geotagged video given a set of user defined filter criaria.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand VideoSearchCommand
        {
            get
            {
                if (videoSearchCommand == null)
                {
                    videoSearchCommand = new RelayCommand(
                        () => SearchIndexedDataForVideosBackgroundWorker(),
                        () => CanVideoSearchCommand());

                }

                return videoSearchCommand;
            }
        }

        private bool CanVideoSearchCommand()
        {
            return true;
        }

        /// <summary>
        /// Gets the command to refresh the video search results collection based on the checked state of the distinct collection.
        /// </summary>
        /// <value>
        /// The ICommand object.
        /// </value>
        public ICommand VideoSearchResultsSubsetDistinctRefreshCommand
        {
            get
            {
                if (videoSearchResultsSubsetDistinctRefreshCommand == null)
                {
                    videoSearchResultsSubsetDistinctRefreshCommand = new RelayCommand(
                        () => VideoSearchResultsSubsetDistinctRefresh(),
                        () => CanVideoSearchResultsSubsetDistinctRefreshCommand());

                }

                return videoSearchResultsSubsetDistinctRefreshCommand;
            }
        }

        private bool CanVideoSearchResultsSubsetDistinctRefreshCommand()
        {
            if (VideoSearchResultsCollection != null && VideoSearchResultsCollection.Count > 0)
            {
                return true;
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Disposes the Model
        /// </summary>
        public void Dispose()
        {
            // Runs the Dispose(bool) overload with true and then suppresses the finalizer, so
            // cleanup does not run a second time from finalization.
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        /// <summary>
        /// Disposes the object when it implements IDisposable. Any other object, or null, is left
        /// alone.
        /// </summary>
        private static void TryDispose(object obj)
        {
            IDisposable d = obj as IDisposable;

            if (d != null)
            {
                d.Dispose();
            }
        }

        /// <summary>
        /// Finalizer path: calls Dispose(false), which is only reached when Dispose was never
        /// called.
        /// </summary>
        ~VideoSearchController()
        {
            Dispose(false);
        }

        /// <summary>
        /// Cleanup state flag kept for the Dispose(bool) overload.
        /// </summary>
        bool disposed = false;
    }
}
