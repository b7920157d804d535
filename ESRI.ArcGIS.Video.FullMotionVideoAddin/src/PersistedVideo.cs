using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Video.Common.Enums;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
    /// <summary>
    /// This class holds all the video-dependent items that needs information kept.
    /// </summary>
    [Serializable]
    public sealed class PersistedVideo
    {
        private string[] bookmarks;
        private bool isDescriptionVisibleInMenuItems;
        private string defaultPowerPointDirectoryAndFileName;
        private bool isFeatureScanAutoClearEnabled;
        private bool alwaysUsePrimaryColor;
        /// <summary>
        /// ArcObjects symbol classes are held by their concrete types here, one field for each
        /// marker style the platform can use.
        /// </summary>
        private SimpleMarkerSymbolClass platformSimpleMarkerSymbol;
        private CharacterMarkerSymbolClass platformCharacterMarkerSymbol;
        private PictureMarkerSymbolClass platformPictureMarkerSymbol;
        private ArrowMarkerSymbolClass platformArrowMarkerSymbol;
        private MultiLayerMarkerSymbolClass platformMultiLayerMarkerSymbol;
        /// <summary>
        /// Colors and sizes are kept as strings. PrimaryColor and the symbol colors can be stored
        /// in the "A:R:G:B" form that SerializeColor writes.
        /// </summary>
        private string platformSymbolColor;
        private string platformSymbolSize;
        private string frameCenterSymbolColor;
        private string frameCenterSymbolSize;
        private string frameOutlineSymbolColor;
        private esriSimpleLineStyle fieldOfViewStyle;
        private int fieldOfViewLength;
        private ISymbol frameCenterSymbol;
        private ISymbol frameOutlineSymbol;
        private bool isFieldOfViewEnabled;
        private bool isFrameCenterEnabled;
        private bool isFrameCenterFollowEnabled;
        private bool isFrameOutlineEnabled;
        private bool isFrameOutlineFollowEnabled;
        private bool isFollowEnabled;
        private bool isGraphicsEnabled;
        private bool isPlatformPositionEnabled;
        private bool isPlatformHeadingEnabled;
        private bool isPlatformPositionFollowEnabled;
        private bool isSensorOrientationEnabled;
        private bool isShowTrailEnabled;
        private int maxTrailPoints;
        private string primaryColor;
        private bool addImageToMapAfterSnap;
        private bool clipImageAfterSnap;
        private bool displayBackgroundValue;
        /// <summary>
        /// Channel values are plain ints with no range check here. A Color channel is a byte, so
        /// only 0–255 converts losslessly.
        /// </summary>
        private int displayBackgroundValueRed;
        private int displayBackgroundValueGreen;
        private int displayBackgroundValueBlue;
        /// <summary>
        /// Folders are kept as DirectoryInfo, which holds a path whether or not the folder exists.
        /// </summary>
        private DirectoryInfo imageOutputDirectory;
        private ImageExtension selectedImageExtension;
        private bool isArchivingEnabled;
        private bool isFrameOutlineCorrectionEnabled;
        private bool isDigitizingEnabled;
        private string shortName;
        private string uri;
        private VideoFileType videoFileType;
        private int videoID;
        /// <summary>
        /// The interval is kept as text; this class does not parse or validate it.
        /// </summary>
        private string imageCaptureInterval;
        private DirectoryInfo generateImagesOutputDirectory;
        /// <summary>
        /// TimeSpan values drive playback: the elapsed duration and the step sizes used for
        /// stepping backward and forward.
        /// </summary>
        private TimeSpan elapsedTime;
        private TimeSpan stepBackwardTimeIncrement;
        private TimeSpan stepForwardTimeIncrement;
        private DirectoryInfo liveStreamOutputDirectory;
        private string frameOutlineFCName;
        private string frameOutlineFCNameString;
        private string frameCenterFCName;
        private string frameCenterFCNameString;
        private string platformFCName;
        private string platformFCNameString;
        private VideoFileExtensions selectedVideoFileExtension;
        private bool isSyncTimeExtentToVideoEnabled;
        /// <summary>
        /// Each buffer amount is stored apart from its unit string. The two must be read together.
        /// </summary>
        private int timeForwardBuffer;
        private string timeForwardBufferUnits;
        private int timeBackwardBuffer;
        private string timeBackwardBufferUnits;
        /// <summary>
        /// A double with no unit attached in this class; the code that reads it decides the unit.
        /// </summary>
        private double refreshRate;
        private AccuracyElevationType accuracyElevationType;
        private int elevationConstant;
        private string rasterFilePath;
        private string rasterMapLayer;
        private string metadataRecordingFilePath;
        /// <summary>
        /// Together with the width, height and window state below, this lets the player window come
        /// back with the same size and state after a restart.
        /// </summary>
        private Visibility visibility;
        private double videoWindowWidth;
        private double videoWindowHeight;
        private WindowState windowState;

        /// <summary>
        /// Utility call to reconstitute a color out of a serialized format.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public Color DeserializeColor(string color)
        {
            byte a, r, g, b;
            // A null argument throws NullReferenceException. With fewer than four parts, indexing
            // throws IndexOutOfRangeException. Extra parts are ignored.
            string[] numbers = color.Split(':');

            // Byte.Parse throws FormatException on non-numeric text and OverflowException outside
            // 0–255.
            a = Byte.Parse(numbers[0]);
            r = Byte.Parse(numbers[1]);
            g = Byte.Parse(numbers[2]);
            b = Byte.Parse(numbers[3]);

            // The parameter order is alpha first, which matches the order the string is written
            // in.
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Utility call to serialize a color down to 4 integers.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public string SerializeColor(Color color)
        {
            // Writes alpha first, so opaque red becomes "255:255:0:0". DeserializeColor reads the
            // same order back, so any change here must be made in both methods.
            return String.Format("{0}:{1}:{2}:{3}", color.A, color.R, color.G, color.B);
        }

        #region General
        /// <summary>
        /// Bookmarks are the extents of the timeline that are stored.  These are the available extents.
        /// </summary>
        public string[] Bookmarks
        {
            get { return bookmarks; }
            set { bookmarks = value; }
        }

        /// <summary>
        /// File description such as scale or geographic information.
        /// </summary>
        public bool IsDescriptionVisibleInMenuItems
        {
            get { return isDescriptionVisibleInMenuItems; }
            set { isDescriptionVisibleInMenuItems = value; }
        }

        /// <summary>
        /// Where to put the PowerPoint file.
        /// </summary>
        public string DefaultPowerPointDirectoryAndFileName
        {
            get { return defaultPowerPointDirectoryAndFileName; }
            set { defaultPowerPointDirectoryAndFileName = value; }
        }

        /// <summary>
        /// Track if we should clear on new Feature Scan or not.
        /// </summary>
        public bool IsFeatureScanAutoClearEnabled
        {
            get { return isFeatureScanAutoClearEnabled; }
            set { isFeatureScanAutoClearEnabled = value; }
        }
        #endregion

        #region Symbols
        /// <summary>
        /// Make every graphic take on Primary Color.
        /// </summary>
        public bool AlwaysUsePrimaryColor
        {
            get { return alwaysUsePrimaryColor; }
            set { alwaysUsePrimaryColor = value; }
        }
        
        /// <summary>
        /// Our Simple Marker
        /// </summary>
        public SimpleMarkerSymbolClass PlatformSimpleMarkerSymbol
        {
            get { return platformSimpleMarkerSymbol; }
            set { platformSimpleMarkerSymbol = value; }
        }

        /// <summary>
        /// Our Character Marker
        /// </summary>
        public CharacterMarkerSymbolClass PlatformCharacterMarkerSymbol
        {
            get { return platformCharacterMarkerSymbol; }
            set { platformCharacterMarkerSymbol = value; }
        }

        /// <summary>
        /// Our Picture Marker
        /// </summary>
        public PictureMarkerSymbolClass PlatformPictureMarkerSymbol
        {
            get { return platformPictureMarkerSymbol; }
            set { platformPictureMarkerSymbol = value; }
        }

        /// <summary>
        /// Our Arrow Marker
        /// </summary>
        public ArrowMarkerSymbolClass PlatformArrowMarkerSymbol
        {
            get { return platformArrowMarkerSymbol; }
            set { platformArrowMarkerSymbol = value; }
        }

        /// <summary>
        /// Our Multi Layer Marker
        /// </summary>
        public MultiLayerMarkerSymbolClass PlatformMultiLayerMarkerSymbol
        {
            get { return platformMultiLayerMarkerSymbol; }
            set { platformMultiLayerMarkerSymbol = value; }
        }

        /// <summary>
        /// Platform Symbol Color
        /// </summary>
        public string PlatformSymbolColor
        {
            get { return platformSymbolColor; }
            set { platformSymbolColor = value; }
        }

        /// <summary>
        /// Platform Symbol Size
        /// </summary>
        public string PlatformSymbolSize
        {
            get { return platformSymbolSize; }
            set { platformSymbolSize = value; }
        }

        /// <summary>
        /// Frame Center Symbol Color
        /// </summary>
        public string FrameCenterSymbolColor
        {
            get { return frameCenterSymbolColor; }
            set { frameCenterSymbolColor = value; }
        }

        /// <summary>
        /// Frame Center Symbol Size
        /// </summary>
        public string FrameCenterSymbolSize
        {
            get { return frameCenterSymbolSize; }
            set { frameCenterSymbolSize = value; }
        }

        /// <summary>
        /// Frame Outline Symbol Color
        /// </summary>
        public string FrameOutlineSymbolColor
        {
            get { return frameOutlineSymbolColor; }
            set { frameOutlineSymbolColor = value; }
        }

        /// <summary>
        /// Field of View Style
        /// </summary>
        public esriSimpleLineStyle FieldOfViewStyle
        {
            get { return fieldOfViewStyle; }
            set { fieldOfViewStyle = value; }
        }

        /// <summary>
        /// Field of View Distance
        /// </summary>
        public int FieldOfViewLength
        {
            get { return fieldOfViewLength; }
            set { fieldOfViewLength = value; }
        }

        /// <summary>
        /// Frame Center Symbol
        /// </summary>
        public ISymbol FrameCenterSymbol
        {
            get { return frameCenterSymbol; }
            set { frameCenterSymbol = value; }
        }

        /// <summary>
        /// Frame Outline Symbol
        /// </summary>
        public ISymbol FrameOutlineSymbol
        {
            get { return frameOutlineSymbol; }
            set { frameOutlineSymbol = value; }
        }

        /// <summary>
        /// Indicator if Field of View is enabled.
        /// </summary>
        public bool IsFieldOfViewEnabled
        {
            get { return isFieldOfViewEnabled; }
            set { isFieldOfViewEnabled = value; }
        }

        /// <summary>
        /// Indicator if Frame Center is enabled.
        /// </summary>
        public bool IsFrameCenterEnabled
        {
            get { return isFrameCenterEnabled; }
            set { isFrameCenterEnabled = value; }
        }

        /// <summary>
        /// Indication whethe to follow the Frame Center.
        /// </summary>
        public bool IsFrameCenterFollowEnabled
        {
            get { return isFrameCenterFollowEnabled; }
            set { isFrameCenterFollowEnabled = value; }
        }

        /// <summary>
        /// Indicator if the Frame Outline is enabled.
        /// </summary>
        public bool IsFrameOutlineEnabled
        {
            get { return isFrameOutlineEnabled; }
            set { isFrameOutlineEnabled = value; }
        }

        /// <summary>
        /// Indication whethe to follow the Frame Outline.
        /// </summary>
        public bool IsFrameOutlineFollowEnabled
        {
            get { return isFrameOutlineFollowEnabled; }
            set { isFrameOutlineFollowEnabled = value; }
        }

        /// <summary>
        /// Indicator if following is enabled.
        /// </summary>
        public bool IsFollowEnabled
        {
            get { return isFollowEnabled; }
            set { isFollowEnabled = value; }
        }

        /// <summary>
        /// Indicator if graphics are enabled.
        /// </summary>
        public bool IsGraphicsEnabled
        {
            get { return isGraphicsEnabled; }
            set { isGraphicsEnabled = value; }
        }

        /// <summary>
        /// Indicator if the platform position symbol is enabled.
        /// </summary>
        public bool IsPlatformPositionEnabled
        {
            get { return isPlatformPositionEnabled; }
            set { isPlatformPositionEnabled = value; }
        }

        /// <summary>
        /// Indicator if the platform heading symbol is enabled.
        /// </summary>
        public bool IsPlatformHeadingEnabled
        {
            get { return isPlatformHeadingEnabled; }
            set { isPlatformHeadingEnabled = value; }
        }

        /// <summary>
        /// Indicator whether or not to follow the platform position
        /// </summary>
        public bool IsPlatformPositionFollowEnabled
        {
            get { return isPlatformPositionFollowEnabled; }
            set { isPlatformPositionFollowEnabled = value; }
        }

        /// <summary>
        /// Indicator if sensor orientation is enabled.
        /// </summary>
        public bool IsSensorOrientationEnabled
        {
            get { return isSensorOrientationEnabled; }
            set { isSensorOrientationEnabled = value; }
        }

        /// <summary>
        /// Indicator to display trail
        /// </summary>
        public bool IsShowTrailEnabled
        {
            get { return isShowTrailEnabled; }
            set { isShowTrailEnabled = value; }
        }

        /// <summary>
        /// Max trail points
        /// </summary>
        public int MaxTrailPoints
        {
            get { return maxTrailPoints; }
            set { maxTrailPoints = value; }
        }

        /// <summary>
        /// Primary Color
        /// </summary>
        public string PrimaryColor
        {
            get { return primaryColor; }
            set { primaryColor = value; }
        }
        #endregion

        #region Snapshot
        /// <summary>
        /// Indicator if an image should be added to the map document after it is snapped.
        /// </summary>
        public bool AddImageToMapAfterSnap
        {
            get { return addImageToMapAfterSnap; }
            set { addImageToMapAfterSnap = value; }
        }

        /// <summary>
        /// Indicator to clip the image after the snap has been taken.
        /// </summary>
        public bool ClipImageAfterSnap
        {
            get { return clipImageAfterSnap; }
            set { clipImageAfterSnap = value; }
        }

        /// <summary>
        /// Indicator if a background value should be displayed.
        /// </summary>
        public bool DisplayBackgroundValue
        {
            get { return displayBackgroundValue; }
            set { displayBackgroundValue = value; }
        }

        /// <summary>
        /// Color Properties (Red) used to build a Color to send to a bitmap to change the background of a snapshot.
        /// </summary>
        public int DisplayBackgroundValueRed
        {
            get { return displayBackgroundValueRed; }
            set { displayBackgroundValueRed = value; }
        }

        /// <summary>
        /// Color Properties (Green) used to build a Color to send to a bitmap to change the background of a snapshot.
        /// </summary>
        public int DisplayBackgroundValueGreen
        {
            get { return displayBackgroundValueGreen; }
            set { displayBackgroundValueGreen = value; }
        }

        /// <summary>
        /// Color Properties (Blue) used to build a Color to send to a bitmap to change the background of a snapshot.
        /// </summary>
        public int DisplayBackgroundValueBlue
        {
            get { return displayBackgroundValueBlue; }
            set { displayBackgroundValueBlue = value; }
        }

        /// <summary>
        /// The folder the images will be placed in after a snapshot is taken.
        /// </summary>
        public DirectoryInfo ImageOutputDirectory
        {
            get { return imageOutputDirectory; }
            set { imageOutputDirectory = value; }
        }

        /// <summary>
        /// The file extension type for the image, based on what encoder is being used.
        /// </summary>
        public ImageExtension SelectedImageExtension
        {
            get { return selectedImageExtension; }
            set { selectedImageExtension = value; }
        }
        #endregion

        #region Digitizing and Frame Outline
        /// <summary>
        /// Indicator if data should be archived.
        /// </summary>
        public bool IsArchivingEnabled
        {
            get { return isArchivingEnabled; }
            set { isArchivingEnabled = value; }
        }

        /// <summary>
        /// Indicator if frame outline correction is enabled or not.
        /// </summary>
        public bool IsFrameOutlineCorrectionEnabled
        {
            get { return isFrameOutlineCorrectionEnabled; }
            set { isFrameOutlineCorrectionEnabled = value; }
        }

        /// <summary>
        /// Indicator if digitization is enabled.
        /// </summary>
        public bool IsDigitizingEnabled
        {
            get { return isDigitizingEnabled; }
            set { isDigitizingEnabled = value; }
        }
        #endregion

        #region File and Video Info
        ///<summary>
        ///The name of the Video Stream as this is the only way we can remember it.
        ///</summary>
        public string ShortName
        {
            get { return shortName; }
            set { shortName = value; }
        }

        ///<summary>
        ///The file path to the Video Stream. 
        ///</summary>
        public string Uri
        {
            get { return uri; }
            set { uri = value; }
        }

        /// <summary>
        /// The type of stream to be opened.
        /// eg: LiveStream, LiveEvent, SingleImage, RasterFile, Overlay, etc.
        /// </summary>
        public VideoFileType VideoFileType
        {
            get { return videoFileType; }
            set { videoFileType = value; }
        }

        /// <summary>
        /// The Video ID associated with the Video Stream.  This is used for identification purposes.
        /// </summary>
        public int VideoID
        {
            get { return videoID; }
            set { videoID = value; }
        }
        #endregion

        #region Image Generation
        /// <summary>
        /// The frequency to capture images at.
        /// </summary>
        public string ImageCaptureInterval
        {
            get { return imageCaptureInterval; }
            set { imageCaptureInterval = value; }
        }
        
        /// <summary>
        /// The location to put the generated images pulled from a Video Stream into.
        /// </summary>
        public DirectoryInfo GenerateImagesOutputDirectory
        {
            get { return generateImagesOutputDirectory; }
            set { generateImagesOutputDirectory = value; }
        }

        /// <summary>
        /// The duration of the video stream.  This is used for video streams that have defined ends.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return elapsedTime; }
            set { elapsedTime = value; }
        }

        /// <summary>
        /// The increment to do backward to during Playback.
        /// </summary>
        public TimeSpan StepBackwardTimeIncrement
        {
            get { return stepBackwardTimeIncrement; }
            set { stepBackwardTimeIncrement = value; }
        }

        /// <summary>
        /// The increment to do forward to during Playback.
        /// </summary>
        public TimeSpan StepForwardTimeIncrement
        {
            get { return stepForwardTimeIncrement; }
            set { stepForwardTimeIncrement = value; }
        }

        /// <summary>
        /// Where to put the Live Stream recorded file.
        /// </summary>
        public DirectoryInfo LiveStreamOutputDirectory
        {
            get { return liveStreamOutputDirectory; }
            set { liveStreamOutputDirectory = value; }
        }
        #endregion

        #region Feature Class Names
        /// <summary>
        /// Frame Outline Feature Class Name
        /// </summary>
        public string FrameOutlineFCName
        {
            get { return frameOutlineFCName; }
            set { frameOutlineFCName = value; }
        }

        /// <summary>
        /// Frame Outline Feature Class NameString
        /// </summary>
        public string FrameOutlineFCNameString
        {
            get { return frameOutlineFCNameString; }
            set { frameOutlineFCNameString = value; }
        }

        /// <summary>
        /// Frame Center Feature Class Name
        /// </summary>
        public string FrameCenterFCName
        {
            get { return frameCenterFCName; }
            set { frameCenterFCName = value; }
        }

        /// <summary>
        /// Frame Center Feature Class Name
        /// </summary>
        public string FrameCenterFCNameString
        {
            get { return frameCenterFCNameString; }
            set { frameCenterFCNameString = value; }
        }

        /// <summary>
        /// Platform Feature Class Name
        /// </summary>
        public string PlatformFCName
        {
            get { return platformFCName; }
            set { platformFCName = value; }
        }

        /// <summary>
        /// Platform Feature Class Name
        /// </summary>
        public string PlatformFCNameString
        {
            get { return platformFCNameString; }
            set { platformFCNameString = value; }
        }

        /// <summary>
        /// Selected Video File Extension
        /// </summary>
        public VideoFileExtensions SelectedVideoFileExtension
        {
            get { return selectedVideoFileExtension; }
            set { selectedVideoFileExtension = value; }
        }
        #endregion

        #region Elevation
        /// <summary>
        /// Whether or not to align the TOC Time Extent to the video's time extent.
        /// </summary>
        public bool IsSyncTimeExtentToVideoEnabled
        {
            get { return isSyncTimeExtentToVideoEnabled; }
            set { isSyncTimeExtentToVideoEnabled = value; }
        }

        /// <summary>
        /// Where the raster file is on the file system.
        /// </summary>
        public string RasterFilePath
        {
            get { return rasterFilePath; }
            set { rasterFilePath = value; }
        }

        /// <summary>
        /// Raster Map Layer
        /// </summary>
        public string RasterMapLayer
        {
            get { return rasterMapLayer; }
            set { rasterMapLayer = value; }
        }
        #endregion

        #region Metadata Recording
        /// <summary>
        /// Where the metadata recording file is.
        /// </summary>
        public string MetadataRecordingFilePath
        {
            get { return metadataRecordingFilePath; }
            set { metadataRecordingFilePath = value; }
        }
        #endregion
        
        #region Window & Metadata Properties
        /// <summary>
        /// Time Forward Buffer
        /// </summary>
        public int TimeForwardBuffer
        {
            get { return timeForwardBuffer; }
            set { timeForwardBuffer = value; }
        }

        /// <summary>
        /// Time Forward Buffer Units
        /// </summary>
        public string TimeForwardBufferUnits
        {
            get { return timeForwardBufferUnits; }
            set { timeForwardBufferUnits = value; }
        }

        /// <summary>
        /// Time Backward Buffer
        /// </summary>
        public int TimeBackwardBuffer
        {
            get { return timeBackwardBuffer; }
            set { timeBackwardBuffer = value; }
        }

        /// <summary>
        /// Time Backward Buffer Units
        /// </summary>
        public string TimeBackwardBufferUnits
        {
            get { return timeBackwardBufferUnits; }
            set { timeBackwardBufferUnits = value; }
        }
        #endregion

        #region Live Stream Properties
        /// <summary>
        /// How long to wait before querying the metadata source for a Live Event.
        /// </summary>
        public double RefreshRate
        {
            get { return refreshRate; }
            set { refreshRate = value; }
        }
        #endregion
         
        #region Ground Elevtion
        /// <summary>
        /// Elevation Data Type
        /// </summary>
        public AccuracyElevationType AccuracyElevationType
        {
            get { return accuracyElevationType; }
            set { accuracyElevationType = value; }
        }

        /// <summary>
        /// Elevation Constant
        /// </summary>
        public int ElevationConstant
        {
            get { return elevationConstant; }
            set { elevationConstant = value; }
        }
        #endregion

        #region Video Player Size and Position
        /// <summary>
        /// Video Window Visibility
        /// </summary>
        public Visibility Visibility
        {
            get { return visibility; }
            set { visibility = value; }
        }

        /// <summary>
        /// Video Window Width
        /// </summary>
        public double VideoWindowWidth
        {
            get { return videoWindowWidth; }
            set { videoWindowWidth = value; }
        }

        /// <summary>
        /// Video Window Height
        /// </summary>
        public double VideoWindowHeight
        {
            get { return videoWindowHeight; }
            set { videoWindowHeight = value; }
        }

        /// <summary>
        /// Window State
        /// </summary>
        public WindowState WindowState
        {
            get { return windowState; }
            set { windowState = value; }
        }
        #endregion
    }
}
