/*
 * Wraps a Player so the video item's player interface can drive it. Each transport method calls
 * the player, raises PlayerFunctionCalled, stores the new VideoState and raises
 * OnVideoPlayerStateChanged. Step and seek methods turn TimeSpan values into player positions
 * through GvParTimeSpanExtensions.TicksToPosition. Percent seeks instead map onto the player's
 * PositionInfo range. The constructor turns trick play on at once. DestroyVideoPlayer stops,
 * destroys and drops the player, after which the time getters return TimeSpan.MinValue.
 */
using System;
using AvDLL;
using ESRI.ArcGIS.Video.BaseGeoprocessing;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    public class GvParVideoPlayerController : AbstractNotifyPropertyChanged, IVideoPlayerController
    {
        #region fields

        private Player player;
        private IVideoItem videoItem;
        /// <summary>
        /// Both step increments start as TimeSpan.Zero and change only through their properties, so
        /// until they are set a step seeks to the current time.
        /// </summary>
        private TimeSpan stepForwardTimeIncrement;
        private TimeSpan stepBackwardTimeIncrement;
        /// <summary>
        /// Holds the last state set by the transport methods; it is never read back from the
        /// player.
        /// </summary>
        private VideoState videoPlayerState;

        #endregion fields

        #region Constructors

        public GvParVideoPlayerController(Player parPlayer, IVideoItem item)
        {
            player = parPlayer;
            videoItem = item;
            // Every controller starts with trick play enabled and the player's filters cleared.
            ConfigureTrickPlay(true);
        }

        #endregion Constructors

        #region Public Functions

        public void ConfigureTrickPlay(bool isTrickPlayEnabled)
        {

            // On enable, the filters are removed and the buffer size is set to 250,000,000 before
            // the switch is turned on. On disable, the call is made only when the player reports
            // trick play as active.
            if (isTrickPlayEnabled)
            {
                player.Filters.RemoveAll();
                player.SetTrickplayBufferSize(250*1000*1000);
                player.SetTrickplayEnabled(isTrickPlayEnabled);
                return;
            }
            
            if (player.IsTrickplayEnabled())
            {
                player.SetTrickplayEnabled(isTrickPlayEnabled);
            }
        }

        public void Play()
        {
            player.Play();
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
            {
                PlayerFunction = PlayerFunctions.Play
            });
            VideoPlayerState = VideoState.Playing;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.Playing
            });
        }

        public void Pause()
        {
            player.Pause();
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
            {
                PlayerFunction = PlayerFunctions.Pause
            });
            VideoPlayerState = VideoState.Paused;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.Paused
            });
        }

        public void Stop()
        {
            player.Stop();
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
            {
                PlayerFunction = PlayerFunctions.Stop
            });
            VideoPlayerState = VideoState.Stopped;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.Stopped
            });
        }

        public void StepForward()
        {
            // A playing player is paused first, so it ends in the paused state this method
            // reports.
            if (player.Paused == false)
            {
                player.Pause();
            }

            // The elapsed time is read through the video item's master controller rather than from
            // this player directly.
            TimeSpan elapsedTime = videoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
            {
                // The whole increment is used, including minutes and fractions of a second.
                var steppedTime = elapsedTime.Add(StepForwardTimeIncrement);
                // SeekTo converts the new time to a player position. For example, an elapsed time
                // of 10s with a 2s increment seeks to 12s; no upper clamp against EndTime is
                // applied.
                SeekTo(steppedTime);
                FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
                {
                    PlayerFunction = PlayerFunctions.StepForward
                });
                VideoPlayerState = VideoState.Paused;
                VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
                {
                    VideoState = VideoState.Paused
                });
            }
        }

        public void StepReverse()
        {
            if (player.Paused == false)
            {
                player.Pause();
            }

            TimeSpan elapsedTime = videoItem.VideoMasterController.VideoPlayerController.ElapsedTime;
            {
                // The whole increment is subtracted. Near the start a negative result is raised
                // to zero before it is passed to SeekTo.
                var timeStepped = elapsedTime.Subtract(StepBackwardTimeIncrement);
                // Example: an elapsed time of 3s with a 5s increment gives -2s, which becomes
                // zero.
                if (timeStepped < TimeSpan.Zero)
                {
                    timeStepped = TimeSpan.Zero;
                }
                SeekTo(timeStepped);
                FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
                {
                    PlayerFunction = PlayerFunctions.StepBackward
                });
                VideoPlayerState = VideoState.Paused;
                VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
                {
                    VideoState = VideoState.Paused
                });
            }
        }

        public void SlowForward()
        {
            //If the rate is not positive
            if (player.Rate < 0 || player.Rate > 1)
            {
                player.Rate = 1;
            }
            player.SlowFwd();
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() {PlayerFunction = PlayerFunctions.SlowForward});
            VideoPlayerState = VideoState.SlowForward;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.SlowForward
            });
        }

        public void SlowReverse()
        {
            //If the rate is positive
            if (player.Rate > 0 || player.Rate<-1)
            {
                player.Rate = 1;
            }
            player.SlowRev();
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() {PlayerFunction = PlayerFunctions.SlowReverse});
            VideoPlayerState = VideoState.SlowRewind;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.SlowRewind
            });
        }

        public void FastForward()
        {
            // Rates are written to the player directly, so the Rate property's change notification
            // is not raised. Starting from integer rates, the cycle is 1, 2, 3, 4, then back to 1,
            // and any negative rate restarts at 1.
            if (player.Rate < 0) // switch from rev to fwd
            {
                player.Rate = 1;
            }
            else if (player.Rate == 4) //If the max rate already reached, back to normal rate
            {
                player.Rate = 1;
            }
            else
            {
                player.Rate = player.Rate + 1; // plus one
            }
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
            {
                PlayerFunction = PlayerFunctions.FastForward
            });
            VideoPlayerState = VideoState.FastForward;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.FastForward
            });

        }

        public void FastReverse()
        {
            // Mirrors FastForward: the cycle is -1, -2, -3, -4, then back to -1, and any positive
            // rate restarts at -1. The event reports PlayerFunctions.Rewind.
            if (player.Rate > 0) // switch from fwd to rev
            {
                player.Rate = -1;
            }
            else if (player.Rate == -4) //If the max rate already reached, back to normal rate
            {
                player.Rate = -1;
            }
            else
            {
                player.Rate = player.Rate - 1; // minus one
            }
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
            {
                PlayerFunction = PlayerFunctions.Rewind
            });
            VideoPlayerState = VideoState.FastRewind;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.FastRewind
            });
        }

        public void JumpToStart()  // Go to start of movie
        {
            // Going to the start is done with Stop and is reported the same way Stop is, with
            // PlayerFunctions.Stop and VideoState.Stopped.
            player.Stop();
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs()
            {
                PlayerFunction = PlayerFunctions.Stop
            });
            VideoPlayerState = VideoState.Stopped;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.Stopped
            });
        }

        public void JumpToEnd() // Go to end of movie
        {
            // Seeks a fixed 500000000 position units back from PositionInfo.End by calling the
            // player directly, so no TimeSpan conversion is involved.
            player.Seek(player.PositionInfo.End - 500000000); // (5 sec before end of stream) 

            // A stream resumes playing and a file pauses; in both cases the reported state is
            // Paused.
            if (this.videoItem.VideoItemInfo.VideoFileType == VideoFileType.Stream)
            {
                player.Play();
            }
            else
            {
                player.Pause();
            }
            FirePlayerFunctionCalledEvent(new VideoPlayerFunctionEventArgs() { PlayerFunction = PlayerFunctions.JumpToEnd });
            VideoPlayerState = VideoState.Paused;
            VideoPlayerStateChanged(new VideoStateChangedEventsArgs()
            {
                VideoState = VideoState.Paused
            });
        }

        public void SeekTo(TimeSpan elapsedTime)
        {
            // The position comes from TicksToPosition alone; PositionInfo.Start is not added here,
            // unlike in SeekToPercent.
            long startTimeAddition = GvParTimeSpanExtensions.TicksToPosition(elapsedTime.Ticks);

            player.Seek(startTimeAddition);
        }

        public void SeekTo(TimeSpan elapsedTime, bool precise)
        {
            long startTimeAddition = GvParTimeSpanExtensions.TicksToPosition(elapsedTime.Ticks);
            
            // Uses the same conversion as the one-argument overload and passes the precise flag
            // straight to the player's Seek.
            player.Seek(startTimeAddition, precise);
        }

        public void SeekToPercent(double percent)
        {
            var positionInfo = player.PositionInfo;
            // The percentage maps onto the Start..End range. With Start 1000, End 5000 and percent
            // 25, the span is 4000, a quarter of it is 1000, and the seek goes to 2000. Percent is
            // not clamped, so values outside 0..100 yield positions outside the range.
            long stopPosition = positionInfo.End - positionInfo.Start;
            long newPosition = (long)((percent / 100.0) * stopPosition) + positionInfo.Start;
            player.Seek(newPosition);
        }
        #endregion Public Functions

        #region Properties
        public int Height
        {
            get
            {
                // An unloaded player reports 0 for both dimensions instead of reading VideoInfo.
                if (!player.Loaded)
                {
                    return 0;
                }
                return player.VideoInfo.Height;
            }
        }

        public int Width
        {
            get
            {
                if (!player.Loaded)
                {
                    return 0;
                }
                return player.VideoInfo.Width;
            }
        }

        
        public bool IsLoaded
        {
            get
            {
                return player.Loaded;
            }
        }

        public double Rate
        {
            get { return player.Rate; }
            set
            {
                // Unlike the rate changes made in the transport methods, this setter raises
                // PropertyChanged with the old and new rates.
                double oldValue = player.Rate;
                player.Rate = value;
                OnPropertyChanged("Rate", oldValue, value);
            }
        }

        public TimeSpan ElapsedTime
        {

            get
            {
                // TimeSpan.MinValue is the result once DestroyVideoPlayer has cleared the player;
                // EndTime and StartTime behave the same way.
                if (player == null) return TimeSpan.MinValue;
                return player.PositionInfo.CurrentTimeSpan();
            }
        }

        public TimeSpan EndTime
        {
            get
            {
                if (player == null) return TimeSpan.MinValue;
                return player.PositionInfo.EndTimeSpan();
            }
        }

        public TimeSpan StartTime
        {
            get
            {
                if (player == null) return TimeSpan.MinValue;
                return player.PositionInfo.StartTimeSpan();
            }
        }

        /// <summary>
        /// Setting either increment raises PropertyChanged with the name only, without old and new
        /// values.
        /// </summary>
        public TimeSpan StepForwardTimeIncrement
        {
            get { return stepForwardTimeIncrement; }
            set
            {
                stepForwardTimeIncrement = value;
                OnPropertyChanged("StepForwardTimeIncrement");
            }
        }

        public TimeSpan StepBackwardTimeIncrement
        {
            get { return stepBackwardTimeIncrement; }
            set
            {
                stepBackwardTimeIncrement = value;
                OnPropertyChanged("StepBackwardTimeIncrement");
            }
        }

        /// <summary>
        /// Each transport method assigns this state, and VideoPlayerStateChanged assigns the same
        /// value again when the event has subscribers.
        /// </summary>
        public VideoState VideoPlayerState
        {
            get { return videoPlayerState; }
            set
            {
                VideoState oldState = videoPlayerState;
                videoPlayerState = value;
                OnPropertyChanged("VideoPlayerState", oldState, value);
            }
        }
        #endregion Properties

        #region Events

        public event EventHandler<VideoStateChangedEventsArgs> OnVideoPlayerStateChanged;

        protected virtual void VideoPlayerStateChanged(VideoStateChangedEventsArgs args)
        {
            // The state is reassigned and the event raised only when at least one handler is
            // attached.
            if (OnVideoPlayerStateChanged != null)
            {
                VideoPlayerState = args.VideoState;
                OnVideoPlayerStateChanged(this, args);
            }
        }

        public event EventHandler<VideoPlayerFunctionEventArgs> PlayerFunctionCalled;

        protected virtual void FirePlayerFunctionCalledEvent(VideoPlayerFunctionEventArgs videoPlayerFunctionEventArgs)
        {
            // In every method that raises it, this event fires before the state update, and only
            // when a handler is attached.
            if (PlayerFunctionCalled != null)
            {
                PlayerFunctionCalled(this, videoPlayerFunctionEventArgs);
            }
        }
        #endregion Events

        public void DestroyVideoPlayer()
        {
            // Stop comes before Destroy. Clearing the field makes a second call do nothing and
            // makes the time getters return TimeSpan.MinValue.
            if (null != player)
            {
                player.Stop();
                player.Destroy();
                player = null; 
            }
        }
    }
}
