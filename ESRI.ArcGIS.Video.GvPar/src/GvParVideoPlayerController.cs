using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using log4net;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Base.Events;
using AvDLL;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    /// <summary>
    /// Adapts one video item to the player interface. Every call resolves its player through the
    /// item's master controller, so the item's controller must be a GvParVideoMasterController or
    /// the cast throws.
    /// </summary>
    public class GvParVideoPlayerController : AbstractNotifyPropertyChanged, IVideoPlayerController
    {
        #region Private Variables

        /// <summary>
        /// Shared by all instances of this controller.
        /// </summary>
        static ILog log = ApplicationLog.GetLog(typeof(GvParVideoPlayerController));

        private IVideoItem videoItem;
        /// <summary>
        /// Set only by StartLiveStreamRecording and cleared by StopLiveStreamRecording. It is a
        /// guard against starting a second recording while one runs.
        /// </summary>
        private bool isRecordingLiveStream = false;
        private TimeSpan stepForwardTimeIncrement;
        private TimeSpan stepBackwardTimeIncrement;
        
        /// <summary>
        /// Kept here rather than read from the player, so it reflects the last command issued, not
        /// what the player is actually doing.
        /// </summary>
        private VideoState videoPlayerState;

        #endregion
        
        #region Constructor

        /// <summary>
        /// Constructor for class GvParVideoPlayerController.
        /// </summary>
        /// <param name="item">A reference to an IVideoItem object.</param>
        public GvParVideoPlayerController(IVideoItem item)
        {
            videoItem = item;
        }
        
        #endregion

        #region Private Properties

        /// <summary>
        /// The primary player is used for size, recording and slicing. The current player, which
        /// may be a different instance, is used for playback and seeking.
        /// </summary>
        private Player GetPrimaryPlayer()
        {
            GvParVideoMasterController controller = (GvParVideoMasterController)videoItem.VideoMasterController;
            return controller.PrimaryPlayer;
        }

        private Player GetCurrentPlayer()
        {
            GvParVideoMasterController controller = (GvParVideoMasterController)videoItem.VideoMasterController;
            return controller.CurrentPlayer;
        }
        #endregion

        #region IVideoPlayerController Members

        /// <summary>
        /// Reports zero until the primary player has loaded, so callers never read VideoInfo from
        /// an unloaded player.
        /// </summary>
        public int Height
        {
            get
            {
                return GetPrimaryPlayer().Loaded ? GetPrimaryPlayer().VideoInfo.Height : 0;
            }
        }

        public int Width
        {
            get
            {
                return GetPrimaryPlayer().Loaded ? GetPrimaryPlayer().VideoInfo.Width : 0;
            }
        }

        /// <summary>
        /// The old rate is read before the set so the change notification carries both the old and
        /// the new value.
        /// </summary>
        public double Rate
        {
            get
            {
                return GetCurrentPlayer().Rate;
            }
            set
            {
                double tmpRate = this.GetCurrentPlayer().Rate;
                GetCurrentPlayer().Rate = value;

                // Notify 'controls' that the property 'value' has changed and what the new 'value' is
                OnPropertyChanged("Rate", tmpRate, value);
            }
        }

        /// <summary>
        /// Returns TimeSpan.MinValue when no current player exists, so callers must check for it
        /// before doing arithmetic. StepForward and StepReverse do not check for it.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get
            {
                if (GetCurrentPlayer() == null)
                    return TimeSpan.MinValue;
                else
                    return GetCurrentPlayer().PositionInfo.CurrentTimeSpan();
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                if (GetCurrentPlayer() == null)
                    return TimeSpan.MinValue;
                else
                    return GetCurrentPlayer().PositionInfo.EndTimeSpan();
            }
        }
        
        public TimeSpan StartTime
        {
            get
            {
                if (GetCurrentPlayer() == null)
                    return TimeSpan.MinValue;
                else
                    return GetCurrentPlayer().PositionInfo.StartTimeSpan();
            }
        }

        /// <summary>
        /// Only the whole-seconds component of this value is used when stepping. For example, 1.5 s
        /// steps 1 s, 500 ms steps nothing, and 1 min 5 s steps only 5 s.
        /// </summary>
        public TimeSpan StepForwardTimeIncrement
        {
            get
            {
                return stepForwardTimeIncrement;
            }
            set
            {
                stepForwardTimeIncrement = value;
                OnPropertyChanged("StepForwardTimeIncrement");
            }
        }

        public TimeSpan StepBackwardTimeIncrement
        {
            get
            {
                return stepBackwardTimeIncrement;
            }
            set
            {
                stepBackwardTimeIncrement = value;
                OnPropertyChanged("StepBackwardTimeIncrement");
            }
        }

        public VideoState VideoPlayerState
        {
            get
            {
                return videoPlayerState;
            }
            set
            {
                // The previous state is captured so the notification carries the old and new
                // values.
                VideoState tmpVideoState = this.videoPlayerState;
                videoPlayerState = value;
                OnPropertyChanged("VideoPlayerState", tmpVideoState, value);
            }
        }
        
        /// <summary>
        /// Method that executes the actual pan/zoom logic.
        /// </summary>
        public void PanZoom()
        {
            Rectangle viewportExt = new Rectangle();
            viewportExt = this.videoItem.VideoPanZoomController.RegionOfInterest;
            Size size = new Size();
            size = this.videoItem.VideoPanZoomController.VideoSize;
            GetCurrentPlayer().SetFrameWindow(viewportExt, size);

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// The method saves the replay buffer to file. This method does not support live streams that are not
        /// transmitted via UDP. For most live streams the replay buffer is disabled by default. If a live stream does
        /// not have a replay buffer then you will need to call the method StartLiveStreamRecording to record the stream.
        /// </summary>
        /// <param name="outputFilePath">The path for the output file.</param>
        public void SaveReplayBufferToFile(string outputFilePath)
        {
            // When the master controller keeps its own buffer file, that file is copied. Otherwise
            // the player is asked for its buffer, and a null buffer means the stream is not UDP.
            // In both branches a missing source file is skipped silently, and an existing
            // outputFilePath is overwritten.
            if (videoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
            {
                string replayBufferFilePath = videoItem.VideoMasterController.BufferPlayerFilePath;
                FileInfo replayBufferFi = new FileInfo(replayBufferFilePath);
                if (replayBufferFi.Exists)
                {
                    replayBufferFi.CopyTo(outputFilePath, true);
                }
            }
            else
            {
                string replayBuffer = GetCurrentPlayer().GetReplayBuffer();
                if (replayBuffer == null)
                {
                    System.Windows.MessageBox.Show("Live streams must be transmitted via UDP to be saved."
                        + Environment.NewLine +
                        videoItem.VideoItemInfo.ShortName,
                        "Save Live Stream", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }
                else
                {
                    FileInfo replayBufferFi = new FileInfo(replayBuffer);
                    if (replayBufferFi.Exists)
                    {
                        replayBufferFi.CopyTo(outputFilePath, true);
                    }
                }
            }
        }

        /// <summary>
        /// This method seeks through the video based on the passed in time span.
        /// </summary>
        /// <param name="elapsedTime">A System.TimeSpan object that represents the amount of time to 
        /// generate the next video frame from.</param>
        /// <param name="precise">True indicates that is using precise seeking, meaning it will take longer
        /// to seek through the stream, but seek functionality will be accurate to the specific frame.
        /// False signifies that it uses key frames instead which is faster, but less accurate.</param>
        /// <param name="clearAllGraphics">True indicates that the call to seek should clear all graphics.
        /// Default is true but will be set to false when useing stepforward and stepreverse.</param>
        public void SeekTo(TimeSpan elapsedTime, bool precise = true, bool clearAllGraphics = true)
        {
            // Converts TimeSpan ticks into player position units, which are 100 times finer. For
            // example, 1 s = 10,000,000 ticks = 1,000,000,000 position units.
            long position = GvParTimeSpanExtensions.TicksToPosition(elapsedTime.Ticks);
            GetCurrentPlayer().Seek(position, precise);
            // The seek has already been issued at this point, so a null item only skips the
            // graphics cleanup.
            if (videoItem != null)
            {
                if (videoItem.VideoDigitizingController != null)
                {
                    if (clearAllGraphics == true)
                    {
                        videoItem.VideoDigitizingController.ClearAllGraphics();
                    }
                }
            }
        }

        /// <summary>
        /// Seeks to a given percentage of time in the video.
        /// </summary>
        /// <param name="percent">A double between 0 and 100 representing how far 
        /// through the video to seek.</param>
        public void SeekToPercent(double percent)
        {
            IPositionInfo posInfo = GetCurrentPlayer().PositionInfo;

            // Maps 0–100 linearly onto the Start..End range. For example, with Start = 0 and End =
            // 2,000,000,000, a value of 25 gives 500,000,000. Values outside 0–100 are not
            // clamped.
            long durationLongPos = posInfo.End - posInfo.Start;
            long newPlaybackPos = (long)((percent / 100) * durationLongPos) + posInfo.Start;
            GetCurrentPlayer().Seek(newPlaybackPos);

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// Create a trimmed clip
        /// </summary>
        /// <param name="startTime">Clip start time (inclusive)</param>
        /// <param name="endTime">Clip end time (exclusive)</param>
        /// <param name="filePath">The path for the clip file.</param>
        public void Slice(long startTime, long endTime, string filePath)
        {
            // Times are passed straight through as player position units, not TimeSpan ticks.
            GetPrimaryPlayer().Slice(filePath, startTime, endTime);
        }

        /// <summary>
        /// This method starts recording the live stream. This method will record a live stream only if 
        /// the stream is streamed via UDP. For a source that is not a live stream, or while a recording is
        /// already running, this method does nothing and returns false.
        /// For recording to work the directory of the file path must exist. If it does not exist this method
        /// will return false and not start recording the live stream. 
        /// </summary>
        /// <param name="fileOutputPath">The full output path of the recording file. Its directory must exist.</param>
        /// <returns>Returns a Boolean. Returns true if successfull, returns false if an error occurred.</returns>
        public bool StartLiveStreamRecording(string fileOutputPath)
        {
            // A second call while already recording returns false and also clears the recording
            // flag. The recording itself keeps running, and a later call can then start a new one.
            if (videoItem.VideoItemInfo.IsLiveStream == false || isRecordingLiveStream == true)
            {
                isRecordingLiveStream = false;
                return false;
            }

            // Only sources whose formatted URI begins with "udp" can be recorded.
            if (videoItem.VideoItemInfo.FormattedSourceUri.StartsWith("udp"))
            {
               
                if (Directory.Exists(Path.GetDirectoryName(fileOutputPath)) == true)
                {
                    // Always records from the primary player, whichever player is current.
                    GetPrimaryPlayer().Record(fileOutputPath, 30);
                    isRecordingLiveStream = true;
                    return true;
                }
                else
                {
                    // A missing output directory is treated like a stop request, so any recording
                    // in progress is ended.
                    GetPrimaryPlayer().Record(null, 0);
                    isRecordingLiveStream = false;
                    return false;
                }
            } 
            else
            {
                System.Windows.MessageBox.Show("Live streams must be transmitted via UDP to be recorded."
                    + Environment.NewLine +
                    videoItem.VideoItemInfo.ShortName,
                    "Record Live Stream", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                isRecordingLiveStream = false;
                return false;
            }
        }

        /// <summary>
        /// This method stops recording a live stream.
        /// </summary>
        public void StopLiveStreamRecording()
        {
            GetPrimaryPlayer().Record(null, 0);
            isRecordingLiveStream = false;
        }

        /// <summary>
        /// This method starts playing the video.
        /// </summary>
        public void Play()
        {
            // The state is read right after Play, and events are raised only if the player reports
            // Running.
            Player currentPlayer = GetCurrentPlayer();
            currentPlayer.Play();
            PlaybackState playerState = currentPlayer.State;

            // Determine the state that the player is in now and raise events and if its a network source reload it.
            // Since player states are flags, we have to use the HasFlag method for a comparison.
            if (playerState.HasFlag(PlaybackState.PLAYBACK_PLAYING))
            {
                this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.Play });
                this.VideoPlayerState = VideoState.Playing;
                this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.Playing });
            }
            else if (playerState.HasFlag(PlaybackState.PLAYBACK_STOPPED) || playerState.HasFlag(PlaybackState.PLAYBACK_UNLOADED))
            {

                // A stopped or still-loading network source is reloaded and played again. A failed
                // reload pauses the player and shows the invalid-address message. File sources in
                // these states are left alone.
                if (videoItem.VideoItemInfo.VideoFileType == VideoFileType.Stream)
                {
                    if (videoItem.VideoMasterController.LoadSourceUri(videoItem.VideoItemInfo.SourceUri, true) == true)
                    {
                        currentPlayer.Play();
                    }
                    else
                    {
                        Pause();
                        GeneralFunctions.UDPAddressIsInvalidMessage(videoItem.VideoItemInfo.ShortName);
                    }
                }
            }
            else
            {
                // Any other resulting state is treated as a failed start and forces a Pause,
                // including its events.
                this.Pause();
            }

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method pauses the video playing.
        /// </summary>
        public void Pause()
        {
            this.GetCurrentPlayer().Pause(); // Pause the current player.

            // Fire required events.
            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.Pause });
            this.VideoPlayerState = VideoState.Paused;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.Paused });
        }

        /// <summary>
        /// This method stops the video playing.
        /// </summary>
        public void Stop()
        {
            this.GetCurrentPlayer().Stop(); // Stop the video player.

            // Fire required events
            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.Stop });
            this.VideoPlayerState = VideoState.Stopped;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.Stopped });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method steps the video forward the amount specified by the StepForwardTimeIncrement property.
        /// </summary>
        public void StepForward()
        {
            // Ensure that the current player is paused anytime 'step go forward' is called.
            Player currentPlayer = this.GetCurrentPlayer();
            // The player is paused first so the seek lands on a still frame and the state reported
            // below is accurate.
            if (currentPlayer.Paused == false)
            {
                currentPlayer.Pause();
            }

            // Get the time you want to move forward in the video by.
            TimeSpan movedForwardTimeSpan = this.ElapsedTime.Add(this.StepForwardTimeIncrement);

            // Ask CCK to seek to the position, without clearing all the AO's.
            this.SeekTo(movedForwardTimeSpan, true, false);

            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.StepForward });
            this.VideoPlayerState = VideoState.Paused;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.Paused });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method steps the video backwards the amount specified by the StepBackwardTimeIncrement property.
        /// </summary>
        public void StepReverse()
        {
            // Ensure that the current player is paused anytime 'step go reverse' is called.
            Player currentPlayer = this.GetCurrentPlayer();
            if (currentPlayer.Paused == false)
            {
                currentPlayer.Pause();
            }

            // Get the amount of time you want to move backwards in the video by.
            TimeSpan movedBackwardTimeSpan = this.ElapsedTime.Subtract(this.StepBackwardTimeIncrement);
            if (movedBackwardTimeSpan < TimeSpan.Zero)
            {
                movedBackwardTimeSpan = TimeSpan.Zero;
            }

            // Ask CCK to seek to the position, without clearing all the AO's.
            this.SeekTo(movedBackwardTimeSpan, true, false);

            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.StepBackward });
            this.VideoPlayerState = VideoState.Paused;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.Paused });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method plays the video slowly forward. 'Slowly' is determined by the amount of detail
        /// created bsed on the value of the rate variable. This method ensures the rate is between 0 and 1, so
        /// the video playes slowly forward.
        /// </summary>
        public void SlowForward()
        {
            // Ensure that the rate is in the proper place to produce a slow forward motion.
            Player currentPlayer = this.GetCurrentPlayer();
            // Any rate outside 0..1 is reset to 1 before SlowFwd is called.
            if ((currentPlayer.Rate < 0) || (currentPlayer.Rate > 1))
            {
                currentPlayer.Rate = 1;
            }

            // slow fwd method automatically pauses the player.
            currentPlayer.SlowFwd();

            // Raise event for player control button.
            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.SlowForward });
            this.VideoPlayerState = VideoState.SlowForward;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.SlowForward });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method plays the video slowly backwards. 'Slowly' is determined by the amount of detail
        /// created bsed on the value of the rate variable. If the rate is above 0 or below -1 it is reset
        /// to 1 before the player is asked to play slowly in reverse.
        /// </summary>
        public void SlowReverse()
        {
            // Ensure that the rate is in the proper place to produce a slow reverse motion.
            Player currentPlayer = this.GetCurrentPlayer();
            // Any rate above 0 or below -1 is reset to positive 1, not -1, before SlowRev is
            // called.
            if ((currentPlayer.Rate > 0) || (currentPlayer.Rate < -1))
            {
                currentPlayer.Rate = 1;
            }

            // slow rev method automatically pauses the player.
            currentPlayer.SlowRev();

            // Raise event for video player control button
            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.SlowReverse });
            this.VideoPlayerState = VideoState.SlowRewind;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.SlowRewind });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method plays the video rapidly forward. 'Rapidly' is determined by the value specified in the rate
        /// variable. Each time this method is called, the rate increases at an integers level.
        /// </summary>
        public void FastForward()
        {
            // If the rate is a negative number, it is reset to 1. Else, if the rate is positive, the rate needs to be
            // increased; rejecting the decimals, and increasing the number by 1.
            Player player = this.GetCurrentPlayer();
            if (player.Rate < 0)
            {
                player.Rate = 1;
            }
            else
            {
                // Truncates toward zero and then adds 1, so 1.5 becomes 2, 0.5 becomes 1, and 3
                // becomes 4. There is no upper bound. The decimal round-trip throws
                // OverflowException for rates beyond decimal's range.
                player.Rate = (Convert.ToDouble(Math.Truncate(Convert.ToDecimal(player.Rate))) + 1);
            }

            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.FastForward });
            this.VideoPlayerState = VideoState.FastForward;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.FastForward });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method plays the video rapidly backwards. 'Rapidly' is determined by the value specified in the rate
        /// variable. Each time this method is called, the rate decreases by 1 until it reaches -4, then it starts over at -1.
        /// </summary>
        public void FastReverse()
        {
            // If the rate is a positive number, it is reset to -1. Else, if the rate is negative; the number decrements by 1
            // each time the method is called, unless the rate is at the its 'mindpoint' and needs to be 
            // specifically reset.
            Player player = this.GetCurrentPlayer();
            // Cycles -1, -2, -3, -4, -1 using an exact comparison with -4. A fractional negative
            // rate, for example -2.5, never equals -4 and keeps decreasing. A rate of 0 becomes
            // -1.
            if (player.Rate > 0)
            {
                player.Rate = -1;
            }
            else if (player.Rate == -4)
            {
                player.Rate = -1;
            }
            else
            {
                player.Rate += -1;
            }

            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.Rewind });
            this.VideoPlayerState = VideoState.FastRewind;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.FastRewind });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method stops the video so that it is at its starting position.
        /// </summary>
        public void JumpToStart()
        {
            // Stop the player so the current position is the starting position
            Player currentPlayer = this.GetCurrentPlayer();
            // Stop is relied on to leave the position at the start, so no seek is issued.
            currentPlayer.Stop();  

            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.JumpToStart });
            this.VideoPlayerState = VideoState.Stopped;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.Stopped });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// This method seeks the video to the end and displays the last frame.
        /// </summary>
        public void JumpToEnd()
        {
            // Seek to the half second
            GetCurrentPlayer().Seek(GetCurrentPlayer().PositionInfo.End - 500000000);

            // If the player did not land exactly on the requested position, it seeks again to
            // 1,000,000,000 units, which is 1 s before the end.
            if (GetCurrentPlayer().PositionInfo.Current != (GetCurrentPlayer().PositionInfo.End - 500000000))
            {
                // Went past the end of the video, so seek back to one second
                GetCurrentPlayer().Seek(GetCurrentPlayer().PositionInfo.End - 1000000000);
            }

            // If a network source without a replay buffer, we seek to the end and play. Otherwise we seek to the end and pause.
            if (videoItem.VideoItemInfo.VideoFileType == VideoFileType.Stream && videoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled == false)
            {
                GetCurrentPlayer().Play();
            }
            else
            {
                GetCurrentPlayer().Pause();
            }

            // Fire required events for player control button.
            this.FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.JumpToEnd });
            this.VideoPlayerState = VideoState.Paused;
            this.VideoPlayerStateChanged(new VideoStateChangedEventsArgs() { VideoState = VideoState.Paused });

            // Clears all displayed graphics.
            this.videoItem.VideoDigitizingController.ClearAllGraphics();
        }

        /// <summary>
        /// The video player state has changed events. This event is fired when the video player is in different states.
        /// This event does not return a video track.
        /// </summary>
        public event EventHandler<VideoStateChangedEventsArgs> OnVideoPlayerStateChanged;
        /// <summary>
        /// The state is stored and the event raised only when a handler is attached. Callers set
        /// VideoPlayerState themselves beforehand, so a subscriber's handler triggers a second
        /// property notification.
        /// </summary>
        protected virtual void VideoPlayerStateChanged(VideoStateChangedEventsArgs args)
        {
            if (OnVideoPlayerStateChanged != null)
            {
                this.VideoPlayerState = args.VideoState;
                OnVideoPlayerStateChanged(this, args);
            }
        }

        /// <summary>
        /// This event is fired when a player function is called. This event does not return a video track.
        /// </summary>
        public event EventHandler<VideoPlayerFunctionEventArgs> PlayerFunctionCalled;
        /// <summary>
        /// With no subscribers the call does nothing.
        /// </summary>
        protected virtual void FirePlayerFunctionCalledEvent(VideoPlayerFunctionEventArgs videoPlayerFunctionEventArgs)
        {
            if (PlayerFunctionCalled != null)
            {
                PlayerFunctionCalled(this, videoPlayerFunctionEventArgs);
            }
        }

        #endregion
    }
}
