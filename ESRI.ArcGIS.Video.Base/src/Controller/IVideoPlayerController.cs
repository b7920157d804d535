using System;
using log4net;
using System.ComponentModel;
using System.Windows;
using ESRI.ArcGIS.Video.Base.Events;
using System.Windows.Threading;
using System.IO;
using ESRI.ArcGIS.Video.Common.Enums;
using System.Runtime.InteropServices.ComTypes;
using ESRI.ArcGIS.Video.Common;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Neo Video Player Controller which manages all video neo player operations
    /// </summary>
    public interface IVideoPlayerController
    {
        /// <summary>
        /// Gets the video frame height
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Gets the video frame width
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Gets or sets a value indicating the playback rate where (1.0) is normal
        /// </summary>
        double Rate { get; set; }

        /// <summary>
        /// Gets the current video time elapsed
        /// </summary>
        TimeSpan ElapsedTime { get; }

        /// <summary>
        /// Gets the media end time
        /// </summary>
        TimeSpan EndTime { get; }

        /// <summary>
        /// Gets the start time of the media content.
        /// </summary>
        TimeSpan StartTime { get; }

        /// <summary>
        /// Gets or sets the time interval to step forwards
        /// </summary>
        TimeSpan StepForwardTimeIncrement { get; set; }

        /// <summary>
        /// Gets or sets the time interval to step backwards
        /// </summary>
        TimeSpan StepBackwardTimeIncrement { get; set; }

        /// <summary>
        /// Gets or sets the state of the currently loaded video
        /// </summary>
        VideoState VideoPlayerState { get; set; }

        /// <summary>
        /// Starts playback
        /// </summary>
        void Play();

        /// <summary>
        /// Pauses playback
        /// </summary>
        void Pause();

        /// <summary>
        /// Stop playback
        /// </summary>
        void Stop();

        /// <summary>
        /// Step forwards by the set time increment
        /// </summary>
        void StepForward();

        /// <summary>
        /// Step reverse by the set time increment
        /// </summary>
        void StepReverse();

        /// <summary>
        /// Slow down playback by 1/2 speed
        /// </summary>
        void SlowForward();

        /// <summary>
        /// Slow down reverse playback by 1/2 speed
        /// </summary>
        void SlowReverse();

        /// <summary>
        /// Speed up playback by 2X
        /// </summary>
        void FastForward();

        /// <summary>
        /// Speed up reverse playback
        /// </summary>
        void FastReverse();

        /// <summary>
        /// Jump to the start of the video
        /// </summary>
        void JumpToStart();

        /// <summary>
        /// Jump to the end of the video
        /// </summary>
        void JumpToEnd();

        /// <summary>
        /// Enable the zoom and pan functionality
        /// </summary>
        void PanZoom();

        /// <summary>
        /// Save the replay buffer of the video to a file
        /// </summary>
        void SaveReplayBufferToFile(string outputFilePath);

        /// <summary>
        /// Seek to a new position in the video stream
        /// </summary>
        /// <param name="elapsedTime">Specifies the time which to skip in the video stream</param>
        /// <param name="precise">Specifies going to the exact keyframe requested</param>
        /// <param name="clearAllGraphics">Specifies to clear all the graphics before seeking to new video position</param>
        void SeekTo(TimeSpan elapsedTime, bool precise = false, bool clearAllGraphics = true);

        /// <summary>
        /// Seek to percentage of the duration within the playing time span
        /// </summary>
        /// <param name="percent">Percentage to seek to</param>
        void SeekToPercent(double percent);

        /// <summary>
        /// Create a replay buffer of the video starting at the startTime and ending at the endTime
        /// </summary>
        void Slice(long startTime, long endTime, string filePath);

        /// <summary>
        /// Start recording a Live Stream to file
        /// </summary>
        /// <param name="filePath">File Path to where video will be recorded</param>
        /// <returns>True if recording was started successfully</returns>
        bool StartLiveStreamRecording(string filePath);

        /// <summary>
        /// Stop recording the Live Stream
        /// </summary>
        void StopLiveStreamRecording();

        /// <summary>
        /// Event to be triggered upon state of video is changed
        /// </summary>
        event EventHandler<VideoStateChangedEventsArgs> OnVideoPlayerStateChanged;

        /// <summary>
        /// Event to be triggered when any player function is invoked
        /// </summary>
        event EventHandler<VideoPlayerFunctionEventArgs> PlayerFunctionCalled;

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }

}
