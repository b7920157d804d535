using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Model
{
    /// <summary>
    /// Interface to Video Recording Info which names the feature classes platform and frame geometry are recorded to.
    /// </summary>
    public interface IVideoRecordingInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether video archiving is enabled.
        /// </summary>
        bool IsVideoArchivingEnabled { get; set; }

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
    }
}
