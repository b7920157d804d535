using System.ComponentModel;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Interface to Video Recording Info which contains information to record platform and geometry to feature classes.
    /// </summary>
    public interface IVideoRecordingInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether it is currently recording from live stream.
        /// </summary>
        bool IsRecordingLiveStream { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether video archiving is enabled.
        /// </summary>
        bool IsVideoArchivingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the metadata recording file path.
        /// </summary>
        string MetadataRecordingFilePath { get; set; }

        /// <summary>
        /// Gets or sets the recording rate adjusted to milliseconds.
        /// </summary>
        int RecordingRate { get; set; }

        /// <summary>
        /// Gets or sets the platform feature class name string.
        /// </summary>
        string PlatformFCNameString { get; set; }

        /// <summary>
        /// Gets or sets the frame center feature class string.
        /// </summary>
        string FrameCenterFCNameString { get; set; }

        /// <summary>
        /// Gets or sets the frame outline feature class name string.
        /// </summary>
        string FrameOutlineFCNameString { get; set; }

        /// <summary>
        /// Gets or sets the platform feature class name.
        /// </summary>
        IFeatureClassName PlatformFCName { get; set; }

        /// <summary>
        /// Gets or sets the frame center feature class name.
        /// </summary>
        IFeatureClassName FrameCenterFCName { get; set; }

        /// <summary>
        /// Gets or sets the frame outline feature class name.
        /// </summary>
        IFeatureClassName FrameOutlineFCName { get; set; }

        /// <summary>
        /// Gets or sets selected live stream output directory.
        /// </summary>
        DirectoryInfo LiveStreamOutputDirectory { get; set; }

        /// <summary>
        /// Gets or sets the selected video file extension.
        /// </summary>
        VideoFileExtensions SelectedVideoFileExtension { get; set; }

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
