using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Controller
{
    /// <summary>
    /// Interface to Video Recording Controller that holds what a video's metadata is recorded to
    /// </summary>
    public interface IVideoRecordingController
    {
        /// <summary>
        /// Gets or sets the video recording information
        /// </summary>
        IVideoRecordingInfo VideoRecordingInfo { get; set; }
    }
}
