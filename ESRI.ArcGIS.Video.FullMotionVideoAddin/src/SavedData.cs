using ESRI.ArcGIS.Video.Common.Enums;
using System;
using System.Windows.Interop;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
    /// <summary>
    /// This class holds all non-tied-to-video data.  Ex. Global Properties and all other non-video data.
    /// </summary>
    [Serializable]
    public sealed class SavedData
    {
        /// <summary>
        /// Backing field for Videos; it stays null until a caller or the deserializer assigns it.
        /// </summary>
        private PersistedVideoCollection videos;

        /// <summary>
        /// All videos that we need to NOT loose on shutdown/startup.
        /// </summary>
        public PersistedVideoCollection Videos
        {
            // Returns the stored reference as-is, so callers share and can change the same
            // collection.
            get { return videos; }
            set { videos = value; }
        }

        /// <summary>
        /// A list of UDP addresses that were used.
        /// </summary>
        public string[] GlobalAutoCompleteUdpAddressCollection { get; set; }

        /// <summary>
        /// Elevation Data Type
        /// </summary>
        public AccuracyElevationType GlobalAccuracyElevationType { get; set; }

        /// <summary>
        /// Where PowerPoint generated presentations should be put.
        /// </summary>
        public string GlobalDefaultPowerPointDirectoryAndFileName { get; set; }

        /// <summary>
        /// Elevation constant
        /// </summary>
        public int GlobalElevationConstant { get; set; }

        /// <summary>
        /// Follow Extent Type
        /// </summary>
        public FollowExtentType GlobalFollowExtentType { get; set; }

        /// <summary>
        /// Graphics Refresh Rate
        /// </summary>
        public GraphicsRefreshRate GlobalGraphicsRefreshRate { get; set; }

        /// <summary>
        /// How the frames show up in the player.
        /// </summary>
        public RenderMode GlobalHardwareAccelerationRenderMode { get; set; }

        /// <summary>
        /// Bitmap Scaling
        /// </summary>
        public BitmapScaling GlobalHardwareAccelerationBitmapScalingMode { get; set; }

        /// <summary>
        /// Add default data if Digitizing is enabled
        /// </summary>
        public bool GlobalIsAddDefaultDataWhenDigitizingEnabled { get; set; }

        /// <summary>
        /// Allow resizing video player windows
        /// </summary>
        public bool GlobalIsManuallyResizeVideoPlayerWindowsEnabled { get; set; }

        /// <summary>
        /// Whether or not a frame outline slide should be created in the global PowerPoint.
        /// </summary>
        public bool GlobalIsCreateFrameOutlinePowerPointSlideEnabled { get; set; }

        /// <summary>
        /// Whether or not a full extent slide should be created in the global PowerPoint.
        /// </summary>
        public bool GlobalIsCreateFullExtentPowerPointSlideEnabled { get; set; }

        /// <summary>
        /// Whether or not a video frame control slide should be created in the global PowerPoint.
        /// </summary>
        public bool GlobalIsCreateVideoFrameControlPowerPointSlideEnabled { get; set; }

        /// <summary>
        /// Where the raster file is.
        /// </summary>
        public string GlobalRasterFilePath { get; set; }

        /// <summary>
        /// The Raster Map Layer
        /// </summary>
        public string GlobalRasterMapLayer { get; set; }

        /// <summary>
        /// How to display for distance.
        /// </summary>
        public UnitsOfMeasure GlobalUnitsOfMeasure { get; set; }
    }
}
