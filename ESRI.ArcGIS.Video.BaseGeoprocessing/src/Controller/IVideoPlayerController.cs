using System;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Controller
{
    /// <summary>
    /// Interface to the Video Player Controller that controls playback
    /// </summary>
    public interface IVideoPlayerController
    {
        /// <summary>
        /// Gets the position of the current frame
        /// </summary>
        TimeSpan ElapsedTime { get; }

        /// <summary>
        /// Gets the position of the video's end
        /// </summary>
        TimeSpan EndTime { get; }

        /// <summary>
        /// Gets the position of the video's start
        /// </summary>
        TimeSpan StartTime { get; }

        /// <summary>
        /// Gets the frame height in pixels
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Gets the frame width in pixels
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets or sets the playback rate
        /// </summary>
        double Rate { get; set; }

        /// <summary>
        /// Gets or sets the time one step forward moves
        /// </summary>
        TimeSpan StepForwardTimeIncrement { get; set; }

        /// <summary>
        /// Gets or sets the time one step backward moves
        /// </summary>
        TimeSpan StepBackwardTimeIncrement { get; set; }

        /// <summary>
        /// Gets or sets the state of the video player
        /// </summary>
        VideoState VideoPlayerState { get; set; }

        /// <summary>
        /// Plays the video
        /// </summary>
        void Play();

        /// <summary>
        /// Stops the video
        /// </summary>
        void Stop();

        /// <summary>
        /// Moves to the given position
        /// </summary>
        void SeekTo(TimeSpan elapsedTime);

        /// <summary>
        /// Moves to the given position, to the exact frame when precise is set
        /// </summary>
        void SeekTo(TimeSpan elapsedTime, bool precise);

        /// <summary>
        /// Stops and destroys the video player
        /// </summary>
        void DestroyVideoPlayer();
    }
}
