using System.Windows.Media;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Model;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    /// <summary>
    /// How the graphics of one video are drawn on the map and which of them the map follows.
    /// Every setter raises a change with the property name, and the follow switches raise one for
    /// ShouldFollow too.
    /// </summary>
    public class VideoGraphicsInfo : AbstractNotifyPropertyChanged, IVideoGraphicsInfo
    {
        /// <summary>
        /// Readonly and set only by the constructor, so an instance stays tied to one video.
        /// </summary>
        private readonly int videoID;
        private IVideoGraphicsController videoGraphicsController;
        private bool isShowTrailEnabled;
        private int maxTrailPoints;
        private bool isGraphicsEnabled;
        private bool alwaysUsePrimaryColor;
        private Color primaryColor;
        private bool isFollowEnabled;
        private bool isPlatformPositionEnabled;
        private bool isPlatformHeadingEnabled;
        private bool isPlatformPositionFollowEnabled;
        private bool isFrameCenterEnabled;
        private bool isFrameCenterFollowEnabled;
        private bool isFrameOutlineEnabled;
        private bool isFrameOutlineCorrectionEnabled;
        private bool isFieldOfViewEnabled;
        private int fieldOfViewLength;
        private esriSimpleLineStyle fieldOfViewStyle;
        private bool isFrameOutlineFollowEnabled;
        private bool isSensorOrientationEnabled;
        private double platformXOffset;
        private double platformYOffset;
        private double platformSymbolSize;
        private double frameCenterSymbolSize;
        private ISymbol platformSymbol;
        private ISymbol frameCenterSymbol;
        private ISymbol frameOutlineSymbol;

        /// <summary>
        /// Everything besides the ID starts at its default until a setter is called: flags false,
        /// sizes and offsets zero, symbols and controller null.
        /// </summary>
        public VideoGraphicsInfo(int videoID)
        {
            this.videoID = videoID;
        }

        public int VideoID
        {
            get { return videoID; }
        }

        /// <summary>
        /// True while following is on and at least one of the platform, frame centre and frame
        /// outline is followed.
        /// </summary>
        public bool ShouldFollow
        {
            // No follow flag is enough on its own. Example: IsFollowEnabled true with only
            // IsFrameCenterFollowEnabled true gives true; IsFollowEnabled false with all three
            // follow flags true gives false.
            get { return isFollowEnabled && (isPlatformPositionFollowEnabled || isFrameCenterFollowEnabled || isFrameOutlineFollowEnabled); }
        }

        public IVideoGraphicsController VideoGraphicsController
        {
            get { return videoGraphicsController; }
            // Setters here never compare with the old value, so assigning the same value still
            // raises a change.
            set { videoGraphicsController = value; OnPropertyChanged("VideoGraphicsController"); }
        }

        public bool IsShowTrailEnabled
        {
            get { return isShowTrailEnabled; }
            set { isShowTrailEnabled = value; OnPropertyChanged("IsShowTrailEnabled"); }
        }

        public int MaxTrailPoints
        {
            get { return maxTrailPoints; }
            // Stored as given; no range is enforced here, so zero or negative counts pass through.
            set { maxTrailPoints = value; OnPropertyChanged("MaxTrailPoints"); }
        }

        public bool IsGraphicsEnabled
        {
            get { return isGraphicsEnabled; }
            set { isGraphicsEnabled = value; OnPropertyChanged("IsGraphicsEnabled"); }
        }

        public bool AlwaysUsePrimaryColor
        {
            get { return alwaysUsePrimaryColor; }
            set { alwaysUsePrimaryColor = value; OnPropertyChanged("AlwaysUsePrimaryColor"); }
        }

        public Color PrimaryColor
        {
            get { return primaryColor; }
            set { primaryColor = value; OnPropertyChanged("PrimaryColor"); }
        }

        public bool IsFollowEnabled
        {
            get { return isFollowEnabled; }
            // ShouldFollow reads this flag, so its change is raised as well. A setter for any new
            // term added to ShouldFollow must do the same, or bound views keep a stale value.
            set { isFollowEnabled = value; OnPropertyChanged("IsFollowEnabled"); OnPropertyChanged("ShouldFollow"); }
        }

        public bool IsPlatformPositionEnabled
        {
            get { return isPlatformPositionEnabled; }
            // Independent of ShouldFollow; showing a graphic does not make the map follow it.
            set { isPlatformPositionEnabled = value; OnPropertyChanged("IsPlatformPositionEnabled"); }
        }

        public bool IsPlatformHeadingEnabled
        {
            get { return isPlatformHeadingEnabled; }
            set { isPlatformHeadingEnabled = value; OnPropertyChanged("IsPlatformHeadingEnabled"); }
        }

        public bool IsPlatformPositionFollowEnabled
        {
            get { return isPlatformPositionFollowEnabled; }
            // Raises ShouldFollow too, since this flag is one of its three follow terms.
            set { isPlatformPositionFollowEnabled = value; OnPropertyChanged("IsPlatformPositionFollowEnabled"); OnPropertyChanged("ShouldFollow"); }
        }

        public bool IsFrameCenterEnabled
        {
            get { return isFrameCenterEnabled; }
            set { isFrameCenterEnabled = value; OnPropertyChanged("IsFrameCenterEnabled"); }
        }

        public bool IsFrameCenterFollowEnabled
        {
            get { return isFrameCenterFollowEnabled; }
            // One of ShouldFollow's follow terms, so its change is raised too.
            set { isFrameCenterFollowEnabled = value; OnPropertyChanged("IsFrameCenterFollowEnabled"); OnPropertyChanged("ShouldFollow"); }
        }

        public bool IsFrameOutlineEnabled
        {
            get { return isFrameOutlineEnabled; }
            set { isFrameOutlineEnabled = value; OnPropertyChanged("IsFrameOutlineEnabled"); }
        }

        public bool IsFrameOutlineCorrectionEnabled
        {
            get { return isFrameOutlineCorrectionEnabled; }
            set { isFrameOutlineCorrectionEnabled = value; OnPropertyChanged("IsFrameOutlineCorrectionEnabled"); }
        }

        public bool IsFieldOfViewEnabled
        {
            get { return isFieldOfViewEnabled; }
            set { isFieldOfViewEnabled = value; OnPropertyChanged("IsFieldOfViewEnabled"); }
        }

        public int FieldOfViewLength
        {
            get { return fieldOfViewLength; }
            // Stored as given, without a range check.
            set { fieldOfViewLength = value; OnPropertyChanged("FieldOfViewLength"); }
        }

        public esriSimpleLineStyle FieldOfViewStyle
        {
            get { return fieldOfViewStyle; }
            set { fieldOfViewStyle = value; OnPropertyChanged("FieldOfViewStyle"); }
        }

        public bool IsFrameOutlineFollowEnabled
        {
            get { return isFrameOutlineFollowEnabled; }
            // Third follow term of ShouldFollow; raising that change keeps bindings to
            // ShouldFollow current.
            set { isFrameOutlineFollowEnabled = value; OnPropertyChanged("IsFrameOutlineFollowEnabled"); OnPropertyChanged("ShouldFollow"); }
        }

        public bool IsSensorOrientationEnabled
        {
            get { return isSensorOrientationEnabled; }
            set { isSensorOrientationEnabled = value; OnPropertyChanged("IsSensorOrientationEnabled"); }
        }

        public double PlatformXOffset
        {
            get { return platformXOffset; }
            // Stored as given; nothing here bounds the offsets.
            set { platformXOffset = value; OnPropertyChanged("PlatformXOffset"); }
        }

        public double PlatformYOffset
        {
            get { return platformYOffset; }
            set { platformYOffset = value; OnPropertyChanged("PlatformYOffset"); }
        }

        public double PlatformSymbolSize
        {
            get { return platformSymbolSize; }
            set { platformSymbolSize = value; OnPropertyChanged("PlatformSymbolSize"); }
        }

        public double FrameCenterSymbolSize
        {
            get { return frameCenterSymbolSize; }
            set { frameCenterSymbolSize = value; OnPropertyChanged("FrameCenterSymbolSize"); }
        }

        public ISymbol PlatformSymbol
        {
            get { return platformSymbol; }
            // Holds the reference it is given; null is accepted.
            set { platformSymbol = value; OnPropertyChanged("PlatformSymbol"); }
        }

        public ISymbol FrameCenterSymbol
        {
            get { return frameCenterSymbol; }
            set { frameCenterSymbol = value; OnPropertyChanged("FrameCenterSymbol"); }
        }

        public ISymbol FrameOutlineSymbol
        {
            get { return frameOutlineSymbol; }
            set { frameOutlineSymbol = value; OnPropertyChanged("FrameOutlineSymbol"); }
        }
    }
}
