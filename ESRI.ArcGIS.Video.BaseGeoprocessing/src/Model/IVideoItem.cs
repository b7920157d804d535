using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Model
{
    /// <summary>
    /// Interface to the container of one video's information and controllers.
    /// </summary>
    public interface IVideoItem
    {
        /// <summary>
        /// Gets or sets the video item information
        /// </summary>
        IVideoItemInfo VideoItemInfo { get; set; }

        /// <summary>
        /// Gets or sets the video master controller
        /// </summary>
        IVideoMasterController VideoMasterController { get; set; }

        /// <summary>
        /// Gets or sets the VideoRecordingController
        /// </summary>
        IVideoRecordingController VideoRecordingController { get; set; }
    }
}
