namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Controller
{
    /// <summary>
    /// Interface to the controller that owns a video's player and hands out its controllers.
    /// </summary>
    public interface IVideoMasterController
    {
        /// <summary>
        /// Gets the MetadataProducer
        /// </summary>
        IMetadataProducer MetadataProducer { get; }

        /// <summary>
        /// Gets or sets the VideoPlayerController. The video player is responsible
        /// for controlling the video playback.
        /// </summary>
        IVideoPlayerController VideoPlayerController { get; set; }

        /// <summary>
        /// Gets or sets the imagery controller, which saves video frames as images
        /// </summary>
        IVideoImageryController VideoImageryController { get; set; }
    }
}
