using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Moves the map's time display along with the timestamps in the video metadata. Metadata
    /// events cache the latest timestamp. A timer thread reads that cache and queues SetTimeExtent
    /// on the WPF dispatcher, where the map is updated.
    /// </summary>
    public class VideoTimeSyncController : AbstractNotifyPropertyChanged, IVideoTimeSyncController, IDisposable
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof (VideoTimeSyncController));
        private IMetadataProducer metadataProducer;
        private ESRI.ArcGIS.esriSystem.ITimeExtent timeExtent = new ESRI.ArcGIS.esriSystem.TimeExtentClass();
        private ITimeDisplay timeDisplay;
        private System.Timers.Timer timer;
        /// <summary>
        /// Set on the timer thread before queuing SetTimeExtent and cleared when the dispatcher
        /// operation finishes. Ticks that arrive in between are skipped, so at most one update is
        /// queued at a time.
        /// </summary>
        private bool isSetTimeExtentBusy;
        /// <summary>
        /// Holds the last timestamp taken from the metadata. It stays null until metadata with a
        /// timestamp arrives while sync is enabled.
        /// </summary>
        private DateTime? metadataInfoDateTime = null;
        private ObservableCollection<string> timeAwareLayers;
        private IVideoTimeSyncInfo videoTimeSyncInfo;
        private ICommand startStopTimeSyncCommand;
        private ICommand resetTimeExtentCommand;
        private bool disposed;

        public VideoTimeSyncController(IVideoItem videoItem, IVideoTimeSyncInfo timeSyncInfo)
        {
            ESRI.ArcGIS.Video.Base.Controller.IVideoMasterController videoMasterController = videoItem.VideoMasterController;
            this.metadataProducer = videoMasterController.MetadataProducer;

            if (metadataProducer != null)
            {
                metadataProducer.VideoMetadataChanged += MetadataProducer_VideoMetadataChanged;
            }

            VideoTimeSyncInfo = timeSyncInfo;

            timeDisplay = ArcMap.Document.ActiveView.ScreenDisplay as ITimeDisplay;
        }

        public ObservableCollection<string> TimeAwareLayers
        {
            get
            {
                return timeAwareLayers;
            }
            set
            {
                timeAwareLayers = value;
                OnPropertyChanged("TimeAwareLayers");
            }
        }

        public IVideoTimeSyncInfo VideoTimeSyncInfo
        {
            get
            { 
                return videoTimeSyncInfo;
            }
            set
            {
                IVideoTimeSyncInfo originalValue = videoTimeSyncInfo;
                if(!ReferenceEquals(originalValue, value))
                {
                    if (videoTimeSyncInfo != null)
                    {
                        originalValue.PropertyChanged -= videoTimeSyncInfo_PropertyChanged;
                        videoTimeSyncInfo = null;
                    }

                    videoTimeSyncInfo = value;
                    // The value must not be null, or subscribing throws. Only RefreshRate and
                    // IsSyncTimeExtentToVideoEnabled changes are acted on later. Assigning an info
                    // that is already enabled does not start the timer.
                    videoTimeSyncInfo.PropertyChanged += videoTimeSyncInfo_PropertyChanged;

                    OnPropertyChanged("VideoTimeSyncInfo", originalValue, value);
                }
            }
        }

        private void dispatcherOp_Completed(object sender, EventArgs e)
        {
            isSetTimeExtentBusy = false;
        }

        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                // Timestamps are ignored while sync is off. After re-enabling, the first ticks can
                // reuse the timestamp cached before sync was turned off.
                if (videoTimeSyncInfo != null && videoTimeSyncInfo.IsSyncTimeExtentToVideoEnabled && e.MetadataInfo2 != null)
                {
                    DateTime? timestamp;
                    timestamp = null;

                    if (e.MetadataInfo2.TryGetAttribute((MetaDataUID.UID_UNIX_TIME_STAMP), out timestamp))
                    {
                        metadataInfoDateTime = e.MetadataInfo2.Timestamp.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!isSetTimeExtentBusy && videoTimeSyncInfo.IsSyncTimeExtentToVideoEnabled && metadataInfoDateTime != null && metadataInfoDateTime.HasValue)
                {
                    isSetTimeExtentBusy = true;
                    Action<DateTime?> action = SetTimeExtent;
                    // The timestamp is copied at queue time, so metadata that arrives before the
                    // dispatcher runs does not change this update.
                    DispatcherOperation dispatcherOp = Application.Current.Dispatcher.BeginInvoke(action, new DateTime(metadataInfoDateTime.Value.Ticks));
                    dispatcherOp.Completed += dispatcherOp_Completed;

                    // Below added to prevent the timer thread from getting locked while processing the method invocation.
                    if (dispatcherOp.Status == DispatcherOperationStatus.Completed || dispatcherOp.Status == DispatcherOperationStatus.Aborted)
                    {
                        isSetTimeExtentBusy = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void videoTimeSyncInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "RefreshRate":
                        if (timer != null)
                        {
                            // RefreshRate is in seconds, so 0.5 gives a 500 ms interval. A zero or
                            // negative rate makes the timer throw, and the exception is logged
                            // below.
                            double milliseconds = TimeSpan.FromSeconds(VideoTimeSyncInfo.RefreshRate).TotalMilliseconds;
                            timer.Interval = milliseconds;
                        }
                        break;

                    case "IsSyncTimeExtentToVideoEnabled":
                        if (VideoTimeSyncInfo.IsSyncTimeExtentToVideoEnabled)
                        {
                            // The timer is created on first enable and reused afterwards.
                            // Disabling only stops it, and Dispose releases it.
                            if (timer == null)
                            {
                                double milliseconds = TimeSpan.FromSeconds(VideoTimeSyncInfo.RefreshRate).TotalMilliseconds;
                                timer = new Timer(milliseconds);
                                // Elapsed is raised on thread-pool threads, which is why
                                // timer_Elapsed marshals to the dispatcher.
                                timer.Elapsed += timer_Elapsed;
                            }

                            timer.Start();
                        }
                        else
                        {
                            if (timer != null)
                            {
                                timer.Stop();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private string FormatTime(ESRI.ArcGIS.esriSystem.ITime time)
        {
            string day = time.Day.ToString();
            string month = time.Month.ToString();
            string year = time.Year.ToString();
            string hour = time.Hour.ToString();
            string minute = time.Minute.ToString();
            string second = time.Second.ToString();

            // Fields are not zero-padded and the year is followed by "/ ". For example, day 5,
            // month 3, 07:04:09 gives "5/3/<year>/ 7:4:9".
            return day + "/" + month + "/" + year + "/ " + hour + ":" + minute + ":" + second;
        }

        /// <summary>
        /// Returns null for a null map. get_Layers with recursion walks layers nested in group
        /// layers as well. Only names are kept, so duplicate names appear once per layer.
        /// </summary>
        private ObservableCollection<string> GetTimeAwareLayers(IMap map)
        {
            if (map == null)
            {
                return null;
            }

            ObservableCollection<string> tempLayers = new ObservableCollection<string>();
            IEnumLayer layers = map.get_Layers(null, true);
            layers.Reset();
            ILayer layer = layers.Next();
            while (layer != null)
            {
                ITimeData timeData = layer as ITimeData;

                if (timeData != null && timeData.SupportsTime && timeData.UseTime)
                {
                    tempLayers.Add(layer.Name);
                }
                layer = layers.Next();
            }

            return tempLayers;
        }

        public void RefreshTimeAwareLayersCollection()
        {
            // Creating a temp collection and assigning it to the property so as to make sure the 
            // property changed notication is not just the refresh of the collection object.
            TimeAwareLayers = GetTimeAwareLayers(ArcMap.Document.ActiveView.FocusMap);
        }

        private void ResetTimeExtent()
        {
            if (ArcMap.Document.ActiveView == null)
            {
                return;
            }

            // The display captured in the constructor is null if the screen display does not
            // implement ITimeDisplay, so it is looked up again here.
            if (timeDisplay == null)
            {
                timeDisplay = ArcMap.Document.ActiveView.ScreenDisplay as ITimeDisplay;
            }

            // Clearing both the reference and the value removes the time filter. The time-enabled
            // layers are then redrawn to show all features.
            timeDisplay.TimeReference = null;
            timeDisplay.TimeValue = null;

            RefreshTimeAwareLayers();
        }

        private void RefreshTimeAwareLayers()
        {
            IMap iFocusMap = ArcMap.Document.FocusMap;

            // Applying a partial refresh on the layer that previously related to the time extent.
            IEnumLayer layers = iFocusMap.get_Layers(null, true);
            layers.Reset();
            ILayer layer = layers.Next();
            while (layer != null)
            {
                ITimeData timeData = layer as ITimeData;
                if (timeData != null && timeData.SupportsTime && timeData.UseTime)
                {
                    // Only time-enabled layers are redrawn, in the geography phase over the
                    // current extent, instead of refreshing the whole view.
                    ArcMap.Document.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, layer, ArcMap.Document.ActiveView.Extent);
                }
                layer = layers.Next();
            }
        }

        private void SetIsSyncTimeExtentToVideoEnabled()
        {
            // Setting the flag raises PropertyChanged, and the handler starts or stops the timer.
            if (videoTimeSyncInfo.IsSyncTimeExtentToVideoEnabled)
            {
                videoTimeSyncInfo.IsSyncTimeExtentToVideoEnabled = false;
            }
            else
            {
                videoTimeSyncInfo.IsSyncTimeExtentToVideoEnabled = true;
            }
        }

        /// <summary>
        /// This runs on the dispatcher thread. dateTime must have a value, or .Value throws. The
        /// round trip through "yyyyMMddHHmmss" drops sub-seconds. For example, 12:00:00.750 with a
        /// 5 second backward buffer and a 2 minute forward buffer gives a window of 11:59:55 to
        /// 12:02:00.
        /// </summary>
        public void SetTimeExtent(DateTime? dateTime)
        {
            string dateTimeString = dateTime.Value.ToString("yyyyMMddHHmmss");
            dateTime = null;
            ESRI.ArcGIS.esriSystem.ITime from = new ESRI.ArcGIS.esriSystem.TimeClass();
            from.SetFromTimeString(esriTimeStringFormat.esriTimeStringFormatCompactDateTime, dateTimeString.ToString());

            ESRI.ArcGIS.esriSystem.ITime to = new ESRI.ArcGIS.esriSystem.TimeClass();
            to.SetFromTimeString(esriTimeStringFormat.esriTimeStringFormatCompactDateTime, dateTimeString.ToString());

            ESRI.ArcGIS.esriSystem.ITimeOffsetOperator offsetterFrom = from as ESRI.ArcGIS.esriSystem.ITimeOffsetOperator;
            // Units are matched as exact lowercase strings. An unmatched unit leaves that end of
            // the window at the video time. Math.Abs ignores the buffer's sign, so "from" never
            // moves forward and "to" never moves backward.
            switch (videoTimeSyncInfo.TimeBackwardBufferUnits)
            {
                case "seconds":
                    offsetterFrom.AddSeconds(-1 * Math.Abs(videoTimeSyncInfo.TimeBackwardBuffer));
                    break;
                case "minutes":
                    offsetterFrom.AddMinutes(-1 * Math.Abs(videoTimeSyncInfo.TimeBackwardBuffer));
                    break;
                case "hours":
                    offsetterFrom.AddHours(-1 * Math.Abs(videoTimeSyncInfo.TimeBackwardBuffer));
                    break;
                case "days":
                    offsetterFrom.AddDays(-1 * Math.Abs(videoTimeSyncInfo.TimeBackwardBuffer));
                    break;
                case "years":
                    offsetterFrom.AddYears(-1 * Math.Abs(videoTimeSyncInfo.TimeBackwardBuffer), false, false);
                    break;
            }

            ESRI.ArcGIS.esriSystem.ITimeOffsetOperator offsetterTo = to as ESRI.ArcGIS.esriSystem.ITimeOffsetOperator;
            switch (videoTimeSyncInfo.TimeForwardBufferUnits)
            {
                case "seconds":
                    offsetterTo.AddSeconds(Math.Abs(videoTimeSyncInfo.TimeForwardBuffer));
                    break;
                case "minutes":
                    offsetterTo.AddMinutes(Math.Abs(videoTimeSyncInfo.TimeForwardBuffer));
                    break;
                case "hours":
                    offsetterTo.AddHours(Math.Abs(videoTimeSyncInfo.TimeForwardBuffer));
                    break;
                case "days":
                    offsetterTo.AddDays(Math.Abs(videoTimeSyncInfo.TimeForwardBuffer));
                    break;
                case "years":
                    offsetterTo.AddYears(Math.Abs(videoTimeSyncInfo.TimeForwardBuffer), false, false);
                    break;
            }

            // The same extent object is reused on every call and assigned to the display again
            // each time.
            timeExtent.SetExtent(from, to);

            // This uses the display captured in the constructor or by ResetTimeExtent and is not
            // looked up again here.
            timeDisplay.TimeValue = timeExtent;
            RefreshTimeAwareLayers();
        }

        public ICommand StartStopTimeSyncCommand
        {
            get
            {
                if (startStopTimeSyncCommand == null)
                {
                    startStopTimeSyncCommand = new RelayCommand(() =>
                        {
                            SetIsSyncTimeExtentToVideoEnabled();
                        },
                        () =>
                        {
                            return CanStartStopTimeSync();
                        });
                }

                return startStopTimeSyncCommand;
            }
        }

        private bool CanStartStopTimeSync()
        {
            if (ArcMap.Document.ActiveView == null)
            {
                return false;
            }

            return true;
        }

        public ICommand ResetTimeExtentCommand
        {
            get
            {
                if (resetTimeExtentCommand == null)
                {
                    resetTimeExtentCommand = new RelayCommand(() =>
                    {
                        ResetTimeExtent();
                    },
                    () =>
                    {
                        return CanResetTimeExtent();
                    });
                }
                return resetTimeExtentCommand;
            }
        }

        private bool CanResetTimeExtent()
        {
            if (ArcMap.Document.ActiveView == null)
            {
                return false;
            }

            return true;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes of the Video Time Sync object, Stops the timer, Unregsiter the PropertyChanged event.
        /// The Video Time Sync object should be disposed at the time of plugin unload.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the Video Time Sync object, Stops the timer, Unregsiter the PropertyChanged event.
        /// The Video Time Sync object should be disposed at the time of plugin unload.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing.
            if (disposed)
            {
                return;
            }

            // Managed objects are only touched when called from Dispose. The finalizer path only
            // marks the object disposed.
            if (disposing)
            {
                // free managed resources
                if (timer != null)
                {
                    timer.Stop();
                    timer.Elapsed -= timer_Elapsed;
                    timer.Dispose();
                }

                // Unregistering event
                if (metadataProducer != null)
                {
                    metadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
                }

                if (videoTimeSyncInfo != null)
                {
                    videoTimeSyncInfo.PropertyChanged -= videoTimeSyncInfo_PropertyChanged;
                    videoTimeSyncInfo = null;
                }
            }

            this.disposed = true;

        }

        /// <summary>
        /// Destructor of VideoTimeSyncController
        /// </summary>
        ~VideoTimeSyncController()
        {
            Dispose(false);
        }
        # endregion
    }
}
