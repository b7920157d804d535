/*
 * Creates and licenses the native player for one video item and loads the item's source. It
 * registers itself as the player's state and video receiver, and a new metadata producer as its
 * data and metadata receiver. On a successful load it builds player and imagery controllers that
 * share the player; on failure it destroys the player and reports false through the ref flag.
 * Playback state changes are moved onto a background task, mapped onto the player controller's
 * state and raised again as an event. Frame-ready callbacks queue a refresh on the WPF dispatcher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Fx.CustomEventArgs;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using ESRI.ArcGIS.Video.GvParGeoprocessing.Properties;
namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    /// <summary>
    /// Main eventing class for the GlobalVideo Player. 
    /// </summary>
    public class GvParVideoMasterController : AbstractNotifyPropertyChanged, IVideoMasterController, AvDLL.IStateReceiver, AvDLL.IVideoReceiver2
    {
        private AvDLL.Player player;
        private bool receiveBitmapImages = true;


        public event EventHandler<VideoFrameChangedEventArgs> OnVideoFrameChanged;

        public event EventHandler<VideoStateChangedEventsArgs> OnVideoPlayerStateChanged;


        private IVideoItem videoItem;

        public IVideoItem VideoItem
        {
            get { return this.videoItem; }
        }

        private IMetadataProducer metadataProducer;
        public IMetadataProducer MetadataProducer { get { return metadataProducer; } }


        private IVideoPlayerController videoPlayerController;
        private IVideoImageryController videoImageryController;

        public IVideoPlayerController VideoPlayerController
        {
            get { return this.videoPlayerController; }
            set
            {
                var oldValue = videoPlayerController;
                this.videoPlayerController = value;
                base.OnPropertyChanged("VideoPlayerController", oldValue, value);
            }
        }

        public IVideoImageryController VideoImageryController
        {
            get { return this.videoImageryController; }
            set
            {
                var oldValue = videoImageryController;
                this.videoImageryController = value;
                base.OnPropertyChanged("VideoImageryController", oldValue, value);
            }
        }

        public GvParVideoMasterController(IVideoItem item, ref bool isPlayerLoadedSuccessfully)
        {
            this.videoItem = item;
            // The item is linked back to this controller before the player exists, so the link
            // stays in place even when loading fails.
            VideoItem.VideoMasterController = this;

            AvDLL.Player.License lic = new AvDLL.Player.License(Resources.ESRI2_GV2F);
            metadataProducer = new GvParMetadataProducer();
            // The producer is cast with as, so if it lacks one of the receiver interfaces, null is
            // passed in that slot.
            player = new AvDLL.Player(lic, this, metadataProducer as AvDLL.IDataReceiver, null, metadataProducer as AvDLL.IMetadataReceiver, null, this);

            if (LoadSourceUri(videoItem.VideoItemInfo.SourceUri, player))
            {
                VideoPlayerController = new GvParVideoPlayerController(player, videoItem);
                VideoImageryController = new GvParVideoImageryController(player, videoItem);
                // The flag is only set here and in the failure branch, so callers must check it
                // before using the controllers.
                isPlayerLoadedSuccessfully = true;
            }
            else
            {
                // After a failed load the player is destroyed and both sub-controllers stay null.
                player.Destroy();
                player = null;
                isPlayerLoadedSuccessfully = false;
            }
        }


        /// <summary>
        /// This attribute lets the catch below receive corrupted-state exceptions raised in native
        /// code, which the runtime otherwise does not deliver to managed catch blocks.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private bool LoadSourceUri(Uri uri, AvDLL.Player player)
        {
            if (player == null || uri == null)
                return false;

            try
            {
                var loaded = false;
                // Streams load by their full URI text and start playing at once; archives load by
                // local file path and are not started; any other file type leaves loaded false.
                if (videoItem.VideoItemInfo.VideoFileType == VideoFileType.Stream)
                {

                    loaded = player.Load(uri.ToString(), false, false, 5000);
                    player.Play();
                }
                else if (videoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive)
                {
                    loaded = player.Load(uri.LocalPath, false, false, 5000);
                }

                return loaded;
            }
            catch (Exception)
            {
                //There was a problem with loading the stream

                return false;
            }
        }



        void AvDLL.IStateReceiver.Receive(AvDLL.PlaybackState state)
        {
            try
            {
                // IStateReceiver.Receive is a delegate that is called whenever the playback state changes
                // This could be after the Invoke tasks of a UI In Thread - so Wait could deadlock the application.
                Task.Factory.StartNew(() => ReceiveState(state));
                
            }
            catch (Exception)
            {
                // We supress this exception, since it is neither vital to the performance of application
                // and can create problems when Closing and Opening video streams while having an 
                // instance of this control. 
            }
        }

        protected void ReceiveState(AvDLL.PlaybackState state)
        {
            // Flags are tested in a fixed order and the first match wins, so PAUSED together with
            // PLAYING gives Paused; stopped is also reported as Paused.
            if (videoPlayerController != null)
            {
                if ((state & AvDLL.PlaybackState.PLAYBACK_PAUSED) == AvDLL.PlaybackState.PLAYBACK_PAUSED)
                {
                    VideoPlayerController.VideoPlayerState = VideoState.Paused;
                }
                else if ((state & AvDLL.PlaybackState.PLAYBACK_STOPPED) == AvDLL.PlaybackState.PLAYBACK_STOPPED)
                {
                    VideoPlayerController.VideoPlayerState = VideoState.Paused;
                }
                else if ((state & AvDLL.PlaybackState.PLAYBACK_PLAYING) == AvDLL.PlaybackState.PLAYBACK_PLAYING)
                {
                    VideoPlayerController.VideoPlayerState = VideoState.Playing;
                }
                else if ((state & AvDLL.PlaybackState.PLAYBACK_SEEKING) == AvDLL.PlaybackState.PLAYBACK_SEEKING)
                {
                    VideoPlayerController.VideoPlayerState = VideoState.Seeking;
                }
                else if ((state & AvDLL.PlaybackState.PLAYBACK_UNLOADED) == AvDLL.PlaybackState.PLAYBACK_UNLOADED)
                {
                    VideoPlayerController.VideoPlayerState = VideoState.NotReady;
                }
                else if ((state & AvDLL.PlaybackState.PLAYBACK_CUING) == AvDLL.PlaybackState.PLAYBACK_CUING)
                {
                    VideoPlayerController.VideoPlayerState = VideoState.Cuing;
                } 
                else
                {
                    // A state with none of the tested flags maps to NotReady.
                    VideoPlayerController.VideoPlayerState = VideoState.NotReady;
                }

            }

            if (OnVideoPlayerStateChanged != null)
            {
                // Subscribers get the value read back from the controller after the assignment,
                // not the raw flags.
                OnVideoPlayerStateChanged(this, new VideoStateChangedEventsArgs {VideoState = VideoPlayerController.VideoPlayerState});

            }
        }

        public bool ReceiveBitmapImages
        {
            get { return this.receiveBitmapImages; }
            set { this.receiveBitmapImages = value; }
        }

        /// <summary>
        /// Creates a WPF Application when none exists so that a dispatcher is available, then
        /// queues RefreshFrame without waiting for it.
        /// </summary>
        public void FrameReady()
        {
            var refreshAction = new Action(RefreshFrame);
            if (Application.Current == null) new Application();
            Application.Current.Dispatcher.BeginInvoke(refreshAction);
        }

        protected void RefreshFrame()
        {

        }
    }
}
