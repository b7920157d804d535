using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    /// <summary>
    /// Video Time and Map Display Syncronization Info.
    /// </summary>
    public class VideoTimeSyncInfo : AbstractNotifyPropertyChanged, IVideoTimeSyncInfo
    {
        private static readonly log4net.ILog
          log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(VideoTimeSyncInfo));

        private int videoID;
        private bool isSyncTimeExtentToVideoEnabled;
        private double refreshRate;
        private int timeForwardBuffer;
        private string timeForwardBufferUnits;
        private int timeBackwardBuffer;
        private string timeBackwardBufferUnits;

        /// <summary>
        /// The video ID is fixed here; VideoID has no setter.
        /// </summary>
        public VideoTimeSyncInfo(int id)
        {
            videoID = id;
        }

        /// <summary>
        /// Gets the ID of the video
        /// </summary>
        public int VideoID
        {
            get { return videoID; }
        }

        /// <summary>
        /// If true, syncs the map extent to the video time extent
        /// </summary>
        public bool IsSyncTimeExtentToVideoEnabled
        {
            get { return isSyncTimeExtentToVideoEnabled; }
            // Only this property sends the old and new values to the base class; the others raise
            // just the name.
            set { var oldValue = isSyncTimeExtentToVideoEnabled; isSyncTimeExtentToVideoEnabled = value; base.OnPropertyChanged("IsSyncTimeExtentToVideoEnabled", oldValue, value); }
        }

        /// <summary>
        /// The refesh rate in seconds
        /// </summary>
        public double RefreshRate
        {
            get { return refreshRate; }
            // The value is in seconds and stored without a range check, so zero or negative values
            // are kept as given.
            set { refreshRate = value; OnPropertyChanged("RefreshRate"); }
        }

        /// <summary>
        /// The time forward buffers value in the <see cref="TimeForwardBufferUnits"/>
        /// </summary>
        public int TimeForwardBuffer
        {
            get { return timeForwardBuffer; }
            // The amount is read in TimeForwardBufferUnits; the units string is not checked here.
            set { timeForwardBuffer = value; OnPropertyChanged("TimeForwardBuffer"); }
        }

        /// <summary>
        /// The time forward buffers units.
        /// </summary>
        public string TimeForwardBufferUnits
        {
            get { return timeForwardBufferUnits; }
            set { timeForwardBufferUnits = value; OnPropertyChanged("TimeForwardBufferUnits"); }
        }

        /// <summary>
        /// The time backward buffers value in the <see cref="TimeBackwardBufferUnits"/>
        /// </summary>
        public int TimeBackwardBuffer
        {
            get { return timeBackwardBuffer; }
            set { timeBackwardBuffer = value; OnPropertyChanged("TimeBackwardBuffer"); }
        }

        /// <summary>
        /// The time backward buffers units.
        /// </summary>
        public string TimeBackwardBufferUnits
        {
            get { return timeBackwardBufferUnits; }
            set { timeBackwardBufferUnits = value; OnPropertyChanged("TimeBackwardBufferUnits"); }
        }
    }
}
