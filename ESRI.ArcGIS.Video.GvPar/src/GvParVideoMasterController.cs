/*
 * Drives one video item through AvDLL players. There is a primary player, created in the
 * constructor, and an optional buffer player that replays a live stream's recorded buffer. Both
 * players report frames and playback state back to this object and feed metadata to one shared
 * GvParMetadataProducer. CurrentPlayer picks the buffer player whenever one exists, so
 * frame-window and frame-copy calls follow whichever player is active. Player callbacks are
 * marshalled to the WPF dispatcher, where they raise ReceivedImage2 and VideoStateChanged. The
 * constructor must load the source before the player and imagery controllers exist, and
 * DestroyVideoPlayers or Dispose tears both players down.
 */
using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Windows;

using AvDLL;
using ESRI.ArcGIS.Editor;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;

using System.ComponentModel;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    public class GvParVideoMasterController : DependencyObject, INotifyPropertyChanged, IVideoMasterController, IVideoReceiver2, IStateReceiver, IDisposable
    {
        private IVideoItem _videoItem;
        private System.Drawing.Bitmap _frame;
        private Player _bufferPlayer;
        private Player _player;
        private Player.License _license;
        private ESRI.ArcGIS.Editor.IEditor3 _editor3;
        /// <summary>
        /// True only while RefreshFrame is running. FrameReady does not queue another refresh
        /// during that time, but refreshes already queued on the dispatcher still run.
        /// </summary>
        private bool _isImagePaintInProgress;
        /// <summary>
        /// Path returned by the primary player's GetReplayBuffer. EnableLiveStreamReplayBuffer
        /// deletes that file when it tears the buffer player down.
        /// </summary>
        private string _bufferPlayerFilePath;
        private static readonly log4net.ILog log =
            ApplicationLog.GetLog(typeof(GvParVideoMasterController));
        /// <summary>
        /// Registered read-only with a default of false. Only code holding this key can change the
        /// value, through the protected setter of IsLiveStreamReplayBufferEnabled.
        /// </summary>
        internal static readonly DependencyPropertyKey IsReplayLiveStreamBufferEnabledPropertyKey =
            DependencyProperty.RegisterReadOnly("IsReplayLiveStreamBufferEnabled", typeof(bool), typeof(GvParVideoMasterController),
            new PropertyMetadata(false));
        public static readonly DependencyProperty IsReplayLiveStreamBufferEnabledProperty = IsReplayLiveStreamBufferEnabledPropertyKey.DependencyProperty;

        /// <summary>
        /// Can only become true for archive items, because the IsVideoLoopingEnabled setter forces
        /// false otherwise.
        /// </summary>
        private bool _isAutomaticVideoLoopingEnabled;

        private IMetadataProducer _metadataProducer;
        private IVideoPlayerController _videoPlayerController;
        private IVideoImageryController _videoImageryController;
        private VideoState _videoState;

        /// <summary>
        /// When false, FrameReady queues no refreshes, so ReceivedImage2 is raised only by explicit
        /// RefreshFrame calls.
        /// </summary>
        private bool _isReceiveBitmapImagesEnabled = true;

        public GvParVideoMasterController(IVideoItem item, ref bool isPlayerLoadedSuccessfully)
        {
            _frame = null;
            _videoItem = item;
            // The item is pointed at this controller before anything else.
            // EnableLiveStreamReplayBuffer later reaches this object and its metadata producer
            // through _videoItem.VideoMasterController.
            _videoItem.VideoMasterController = this;

            _license = new global::AvDLL.Player.License(global::ESRI.ArcGIS.Video.GvPar.Properties.Resources.ESRI1_GV2F);
            _metadataProducer = new GvParMetadataProducer();
            // The primary player sends frames and playback state to this object and data and
            // metadata to the producer. The producer therefore receives metadata from both this
            // player and any buffer player.
            _player = new Player(_license,
                this as IVideoReceiver2,
                _metadataProducer as IDataReceiver,
                null,
                _metadataProducer as IMetadataReceiver,
                null,
                this as IStateReceiver);
            _player.FrameDrop = true;
            ConfigureTrickPlay(false);

            // The player and imagery controllers are created only after a successful load. On
            // failure they stay null and the caller sees false.
            if (this.LoadSourceUri(_videoItem.VideoItemInfo.SourceUri))
            {
                this._videoPlayerController = new GvParVideoPlayerController(this._videoItem);
                this._videoImageryController = new GvParVideoImageryController(this._videoItem, ImageExtension.None);
                // The as cast leaves _editor3 null when the extension is not found.
                this._editor3 = ArcMap.Application.FindExtensionByName("ESRI Object Editor") as IEditor3;
                isPlayerLoadedSuccessfully = true;
                return;
            }
            isPlayerLoadedSuccessfully = false;
        }

        #region ExtendedVideoMasterController

        #region Properties

        /// <summary>
        /// Gets whether replay of live stream buffer is enabled
        /// </summary>
        public bool IsLiveStreamReplayBufferEnabled
        {
            get => (bool)GetValue(IsReplayLiveStreamBufferEnabledProperty);
            protected set => SetValue(IsReplayLiveStreamBufferEnabledPropertyKey, value);
        }

        public string BufferPlayerFilePath => _bufferPlayerFilePath;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Toggles the live stream replay buffer and sets IsLiveStreamReplayBufferEnabled
        /// </summary>
        public void ManageLiveStreamReplayBuffer(bool isLiveStreamBufferEnabled)
        {
            // The outcome depends on whether a buffer player already exists. On a live stream,
            // successive calls switch to the buffer player and then back to the primary player,
            // and the dependency property mirrors the result.
            if (EnableLiveStreamReplayBuffer(isLiveStreamBufferEnabled) == ActivePlayerType.BufferPlayer)
                IsLiveStreamReplayBufferEnabled = true;
            else
                IsLiveStreamReplayBufferEnabled = false;
        }

        /// <summary>
        /// Toggles between primary player and buffer player
        /// </summary>
        /// <param name="isLiveStreamBufferEnabled">
        /// Enabled status of live stream replay buffer
        /// </param>
        /// <returns>
        /// Returns whether the buffer player is active or primary player is active
        /// </returns>
        private ActivePlayerType EnableLiveStreamReplayBuffer(bool isLiveStreamBufferEnabled)
        {
            try
            {
                // Live stream replay buffer is meaningless for not live streams
                if (!_videoItem.VideoItemInfo.IsLiveStream)
                {
                    // A non-live item keeps no buffer player: any existing one is destroyed and
                    // the primary player stays active.
                    if (_bufferPlayer != null)
                    {
                        _bufferPlayer.Stop();
                        _bufferPlayer.Destroy();
                        _bufferPlayer = null;
                    }
                    return ActivePlayerType.PrimaryPlayer;
                }
                else if (_bufferPlayer != null)
                {
                    // A buffer player already exists, so this call switches back. It destroys the
                    // buffer player, clears graphics drawn over the replay, resumes live play and
                    // deletes the replay file.
                    _bufferPlayer.Stop();
                    _bufferPlayer.Destroy();
                    _bufferPlayer = null;
                    _videoItem.VideoGraphicsController.RemoveAllGraphicInfos();
                    _videoItem.VideoDigitizingController.ClearAllGraphics();
                    _videoItem.VideoMasterController.VideoPlayerController.Play();
                    FileInfo fi = new FileInfo(_bufferPlayerFilePath);
                    if (fi.Exists)
                        fi.Delete();
                    return ActivePlayerType.PrimaryPlayer; // PrimaryPlayer
                }
                else
                {
                    // The state is captured before GetReplayBuffer so it can be restored if the
                    // buffer file cannot be found.
                    VideoState currentVideoState = _videoItem.VideoMasterController.VideoPlayerController.VideoPlayerState;
                    try
                    {
                        _bufferPlayerFilePath = _player.GetReplayBuffer();
                    }
                    catch (FileNotFoundException fnfEx)
                    {
                        log.Error(fnfEx.Message, fnfEx);
                        // Playing resumes play and FastForward resumes fast forward. Any other
                        // captured state ends in Pause.
                        if (currentVideoState == VideoState.Playing)
                            _videoItem.VideoMasterController.VideoPlayerController.Play();
                        else if (currentVideoState == VideoState.FastForward)
                            _videoItem.VideoMasterController.VideoPlayerController.FastForward();
                        else if (currentVideoState == VideoState.FastForward)
                            _videoItem.VideoMasterController.VideoPlayerController.FastReverse();
                        else
                            _videoItem.VideoMasterController.VideoPlayerController.Pause();
                        return ActivePlayerType.PrimaryPlayer; // PrimaryPlayer
                    }
                    // A null path means the primary player produced no replay buffer. The user is
                    // told and the primary player stays active.
                    if (_bufferPlayerFilePath == null)
                    {
                        MessageBox.Show("Live streams must be transmitted via UDP to be reviewed." + Environment.NewLine + _videoItem.VideoItemInfo.ShortName, "Review Live Stream", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return ActivePlayerType.PrimaryPlayer;
                    }
                    // Live playback is paused and its graphics cleared before the buffer player
                    // takes over, because CurrentPlayer switches as soon as _bufferPlayer is
                    // assigned.
                    _videoItem.VideoMasterController.VideoPlayerController.Pause();
                    _videoItem.VideoGraphicsController.RemoveAllGraphicInfos();
                    _videoItem.VideoDigitizingController.ClearAllGraphics();


                    Player.License license;
                    license = new global::AvDLL.Player.License(global::ESRI.ArcGIS.Video.GvPar.Properties.Resources.ESRI1_GV2F);
                    // The buffer player gets its own license but the same receivers as the primary
                    // player. Its frames, state and metadata therefore flow through this
                    // controller and the shared producer.
                    _bufferPlayer = new Player(license,
                        _videoItem.VideoMasterController as IVideoReceiver2,
                        _videoItem.VideoMasterController.MetadataProducer as IDataReceiver,
                        null,
                        _videoItem.VideoMasterController.MetadataProducer as IMetadataReceiver,
                        null,
                        _videoItem.VideoMasterController as IStateReceiver);

                    _bufferPlayer.Load(_bufferPlayerFilePath, false, false, 5000);
                    // Uses the same trick-play buffer size that ConfigureTrickPlay sets on the
                    // primary player, with trick play left disabled.
                    _bufferPlayer.SetTrickplayBufferSize(350000000);
                    _bufferPlayer.SetTrickplayEnabled(false);

                    _bufferPlayer.BufferCapacity.Time = 0;
                    _bufferPlayer.BufferCapacity.Size = 0;


                    _videoItem.VideoMasterController.VideoPlayerController.Play();
                    return ActivePlayerType.BufferPlayer;
                }
            }
            catch (Exception e)
            {
                // Any failure during the switch destroys a partly built buffer player, so
                // CurrentPlayer falls back to the primary player.
                if (_bufferPlayer != null)
                {
                    _bufferPlayer.Stop();
                    _bufferPlayer.Destroy();
                    _bufferPlayer = null;
                }
                log.Error(e.Message, e);
                return ActivePlayerType.PrimaryPlayer;
            }
        }

        /// <summary>
        /// Loads a new video source to GvParPlayer
        /// </summary>
        /// <param name="uri">
        /// The URI of the video source
        /// </param>
        /// <returns>
        /// True if the video source is successfully loaded otherwise false
        /// </returns>
        [HandleProcessCorruptedStateExceptions]
        public bool LoadSourceUri(Uri uri, bool recreatePlayer = false)
        {
            _frame = null;
            if (_player == null)
                return false;
            try
            {
                bool isLoaded = false;
                // Only Stream and Archive items are loaded. Any other file type leaves isLoaded
                // false.
                if (_videoItem.VideoItemInfo.VideoFileType == VideoFileType.Stream)
                {
                    // With recreatePlayer, the primary player is destroyed and rebuilt before the
                    // stream is loaded.
                    if (recreatePlayer)
                        RecreatePlayerObject();

                    _player.BufferCapacity.Time = 0;
                    _player.BufferCapacity.Size = 0;

                    // The replay buffer length is set before Load. It is what later lets
                    // GetReplayBuffer return recorded stream data.
                    _player.ReplayBufferLength = 30000;

                    // OriginalString keeps the stream address exactly as given. Archive items
                    // below use LocalPath to get a file-system path.
                    isLoaded = _player.Load(uri.OriginalString, false, false, 5000);

                    if (isLoaded)
                    {
                        // A recreated player needs a new player controller. It is built only after
                        // the load succeeds.
                        if (recreatePlayer)
                            this._videoPlayerController = new GvParVideoPlayerController(this._videoItem);

                        // Streams start playing as soon as they load. Archives are only loaded and
                        // wait for a play command.
                        _player.Play();
                    }
                }
                else if (_videoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive)
                {
                    isLoaded = _player.Load(uri.LocalPath, false, false, 5000);
                }
                return isLoaded;
            }
            catch (Exception loadEx)
            {

                log.Error(loadEx.Message, loadEx);
                return false;
            }
        }

        /// <summary>
        /// Returns current frame window 
        /// </summary>
        /// <param name="region">
        /// This parameter stores current scaled frame
        /// </param>
        /// <param name="bitmapSize">
        /// The region is mapped in size of this
        /// </param>
        /// <remarks>
        /// Frame image is mapped from Region to bitmapsize. 
        /// </remarks>
        public void GetFrameWindow(out System.Drawing.Rectangle region, out System.Drawing.Size bitmapSize)
        {
            // When no player exists, both outputs stay as an empty rectangle and a zero size.
            region = new System.Drawing.Rectangle();
            bitmapSize = new System.Drawing.Size();
            if (CurrentPlayer != null)
            {
                CurrentPlayer.GetFrameWindow(out region, out bitmapSize);
            }
        }

        /// <summary>
        /// Gets the current frame window and resizes it to be scaled to imageControl width
        /// </summary>
        /// <param name="imageControlWidth">
        /// The width of the display screen(will be translated to frame width)
        /// </param>
        /// <param name="imageControlHeight">
        /// The height of the display screen(will be translated to frame height)
        /// </param>
        public void OptimizeFrameWindow(int imageControlWidth, int imageControlHeight)
        {
            // A width that is not a multiple of 4 is rounded up to the next multiple, and the
            // height is recomputed from the video's aspect ratio. For example, width 1001 becomes
            // 4 - 1 + 1001 = 1004, and a 1280 x 720 video gives 720 * 1004 / 1280 = 564 by integer
            // division.
            if (imageControlWidth % 4 != 0)
            {
                var absWidth = Math.Abs(imageControlWidth);
                // The absolute value drops a negative sign, so -5 becomes 8.
                imageControlWidth = 4 - (absWidth % 4) + absWidth;
                var wid = VideoPlayerController.Width;
                var hgt = VideoPlayerController.Height;

                imageControlHeight = hgt * imageControlWidth / wid;
            }
            System.Drawing.Rectangle frameRegion;
            System.Drawing.Size frameSize;
            GetFrameWindow(out frameRegion, out frameSize);

            // The player is updated only when the size differs. Each dimension is reduced to the
            // control's value only if that value is smaller than the source region. Example:
            // region 1280 x 720 and control 1004 x 564 give an output of 1004 x 564, while a
            // larger control keeps the current output size.
            if (frameSize.Height != imageControlHeight || frameSize.Width != imageControlWidth)
            {
                if (imageControlWidth < frameRegion.Width)
                {
                    frameSize.Width = imageControlWidth;
                }
                if (imageControlHeight < frameRegion.Height)
                {
                    frameSize.Height = imageControlHeight;
                }
                CurrentPlayer.SetFrameWindow(frameRegion, frameSize);
            }
        }

        private void RecreatePlayerObject()
        {
            _frame = null;
            global::AvDLL.Player.License license;
            license = new global::AvDLL.Player.License(global::ESRI.ArcGIS.Video.GvPar.Properties.Resources.ESRI1_GV2F);
            // Destroy is skipped when the player is already destroyed, for example after
            // DestroyVideoPlayers.
            if (!_player.Destroyed)
            {
                _player.Destroy();
            }
            this._player = null;
            // The new player is wired to the same receivers and metadata producer as the one it
            // replaces, so existing subscribers keep receiving events.
            this._player = new Player(license,
                this as IVideoReceiver2,
                this._metadataProducer as IDataReceiver,
                null,
                this._metadataProducer as IMetadataReceiver,
                null,
                this as IStateReceiver);
            ConfigureTrickPlay(false);
        }


        protected void RefreshFrame()
        {
            // The flag is raised only while subscribers handle ReceivedImage2. FrameReady checks
            // it to avoid queuing refreshes during painting.
            _isImagePaintInProgress = true;
            OnReceivedImage2();
            _isImagePaintInProgress = false;
        }

        public void SetFrameWindowToFullResolution()
        {
            System.Drawing.Rectangle region;
            System.Drawing.Size bitmapSize;
            GetFrameWindow(out region, out bitmapSize);
            // The current region is kept and the output size is set to the video's native width
            // and height, so frames are no longer scaled down.
            bitmapSize.Height = this.CurrentPlayer.VideoInfo.Height;
            bitmapSize.Width = this.CurrentPlayer.VideoInfo.Width;
            this.CurrentPlayer.SetFrameWindow(region, bitmapSize);
            System.Action updateImage = this.RefreshFrame;
            // Queuing a refresh lets subscribers repaint at the new size without waiting for the
            // next frame from the player.
            Application.Current.Dispatcher.BeginInvoke(updateImage);
        }

        /// <summary>
        /// Copies the current player's latest frame into the bitmap, or into a new one when the
        /// frame size differs; null when no frame is ready.
        /// </summary>
        public System.Windows.Media.Imaging.WriteableBitmap GetFrame(System.Windows.Media.Imaging.WriteableBitmap bitmap)
        {
            System.Windows.Media.Imaging.WriteableBitmap frame = null;
            if (CurrentPlayer != null)
            {
                // Passes through to whichever player CurrentPlayer chooses. Without a player, null
                // is returned.
                CurrentPlayer.GetFrame(bitmap, out frame);
            }
            return frame;
        }
        #endregion Methods

        #endregion ExtendedVideoMasterController

        #region IVideoMasterController Members

        #region Properties
        public bool IsReceiveBitmapImagesEnabled
        {
            get
            {
                return _isReceiveBitmapImagesEnabled;
            }
            set
            {
                _isReceiveBitmapImagesEnabled = value;
            }
        }

        internal Player PrimaryPlayer => _player;
        /// <summary>
        /// The buffer player takes precedence whenever it exists, and null is returned only when
        /// neither player exists.
        /// </summary>
        internal Player CurrentPlayer
        {
            get
            {
                Player currentPlayer = null;
                if (_bufferPlayer != null)
                {
                    currentPlayer = _bufferPlayer;
                }
                else if (_player != null)
                {
                    currentPlayer = _player;
                }
                return currentPlayer;
            }
        }

        /// <summary>
        /// Enable or disable looping of a local video;
        /// when playback ends it restarts at the first frame
        /// </summary>
        public bool IsVideoLoopingEnabled
        {
            get => _isAutomaticVideoLoopingEnabled;
            // The value sticks only for archive items. For a stream, or with no video item,
            // setting true stores false.
            set => _isAutomaticVideoLoopingEnabled = (_videoItem != null) && (_videoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive) && value;
        }

        public bool KeyFramesOnly
        {
            get
            {
                // Only the primary player's setting is read. The setter keeps both players in
                // step.
                if (_player.FrameSkip == global::AvDLL.FrameSkip.SKIP_NONKEY)
                {
                    return true;
                }
                else return false;
            }
            set
            {
                if (value)
                {
                    _player.FrameSkip = global::AvDLL.FrameSkip.SKIP_NONKEY;
                    if (_bufferPlayer != null)
                    {
                        _bufferPlayer.FrameSkip = global::AvDLL.FrameSkip.SKIP_NONKEY;
                    }
                }
                else
                {
                    _player.FrameSkip = global::AvDLL.FrameSkip.SKIP_NONE;
                    if (_bufferPlayer != null)
                    {
                        _bufferPlayer.FrameSkip = global::AvDLL.FrameSkip.SKIP_NONE;
                    }
                }
                NotifyPropertyChanged("KeyFramesOnly");
            }
        }

        public IMetadataProducer MetadataProducer
        {
            get
            {
                return _metadataProducer;
            }
        }

        public IVideoPlayerController VideoPlayerController
        {
            get
            {
                return _videoPlayerController;
            }
            set
            {
                _videoPlayerController = value;
                NotifyPropertyChanged("VideoPlayerController");
            }
        }

        public IVideoImageryController VideoImageryController
        {
            get
            {
                return _videoImageryController;
            }
            set
            {
                _videoImageryController = value;
                NotifyPropertyChanged("VideoImageryController");
            }
        }
        /// <summary>
        /// ReceiveState writes the field directly. Player state changes therefore raise
        /// VideoStateChanged, not PropertyChanged for this property.
        /// </summary>
        public VideoState VideoState
        {
            get
            {
                return _videoState;
            }
            set
            {
                _videoState = value;
                NotifyPropertyChanged("VideoState");
            }
        }
        #endregion Properties

        #region Methods

        public void ConfigureTrickPlay(bool isTrickPlayEnabled)
        {

            if (isTrickPlayEnabled)
            {

                // The buffer size is set only when enabling trick play. Disabling leaves the last
                // size in place. This method affects the primary player only.
                _player.SetTrickplayBufferSize(350000000);
            }
            _player.SetTrickplayEnabled(isTrickPlayEnabled);
        }
        public void DestroyVideoPlayers()
        {
            // The buffer player goes first, and each field is nulled, so repeated calls do
            // nothing. The replay file on disk is not deleted here.
            if (_bufferPlayer != null)
            {
                _bufferPlayer.Stop();
                _bufferPlayer.Destroy();
                _bufferPlayer = null;
            }
            if (_player != null)
            {
                _player.Stop();
                _player.Destroy();
                _player = null;
            }
        }

        #endregion Methods

        #region Events

        public event EventHandler ReceivedImage2;

        protected virtual void OnReceivedImage2()
        {
            // Copying the delegate keeps a subscriber removed between the check and the call from
            // causing a null invocation. Subscribers receive null as the EventArgs.
            var handler = ReceivedImage2;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        public event EventHandler<VideoStateChangedEventsArgs> VideoStateChanged;

        protected virtual void OnStateChanged(VideoStateChangedEventsArgs args)
        {
            if (VideoStateChanged != null)
            {
                VideoStateChanged(this, args);
            }
        }
        #endregion Events
        #endregion IVideoMasterController Members

        #region IVideoReceiver2 Members

        public void FrameReady()
        {
            // Refreshes are queued only when bitmap images are enabled and no paint is running.
            // Application.Current must be non-null here.
            if ((_isReceiveBitmapImagesEnabled) && !_isImagePaintInProgress)
            {
                System.Action updateImage = RefreshFrame;
                Application.Current.Dispatcher.BeginInvoke(updateImage);

            }
        }
        #endregion IVideoReceiver2 Members

        #region IStateReceiver

        void IStateReceiver.Receive(PlaybackState state)
        {
            try
            {
                // An exact end-of-media state on a looping archive rewinds and replays the primary
                // player directly. That state is not forwarded, so subscribers never see Stopped
                // between loops.
                if ((this.IsVideoLoopingEnabled) && (this._videoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive) && (state == PlaybackState.PLAYBACK_EOM))
                {
                    if ((this.PrimaryPlayer != null) && (this.PrimaryPlayer.Loaded))
                    {
                        PrimaryPlayer.Seek(0);
                        PrimaryPlayer.Play();
                    }
                }
                else
                {
                    System.Action<global::AvDLL.PlaybackState> receiveState = ReceiveState;
                    // Every other state is handed to the UI thread. The null-conditional drops it
                    // when no WPF application exists.
                    Application.Current?.Dispatcher.BeginInvoke(receiveState, state);
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
            }
        }

        protected void ReceiveState(PlaybackState state)
        {
            try
            {
 
                // Flags are checked in this order and the first match wins. A state carrying both
                // PLAYING and BUFFERING reports Playing.
                if (state.HasFlag(PlaybackState.PLAYBACK_PLAYING)) 
                {
                    _videoState = VideoState.Playing;
                }
                else if (state.HasFlag(PlaybackState.PLAYBACK_INACTIVE))
                {
                    _videoState = VideoState.Playing;
                }
                else if (state.HasFlag(PlaybackState.PLAYBACK_BUFFERING))
                {
                    _videoState = VideoState.Buffering;
                }
                else if (state.HasFlag(PlaybackState.PLAYBACK_READY))
                {
                    _videoState = VideoState.Ready;
                }
                else if (state.HasFlag(PlaybackState.PLAYBACK_BUFFER_LOW))
                {
                    _videoState = VideoState.Slow;
                }
                else if (state.HasFlag(PlaybackState.PLAYBACK_EOM))
                {
                    _videoState = VideoState.Stopped;
                }
                else if (state.HasFlag(PlaybackState.PLAYBACK_UNLOADED))
                {
                    _videoState = VideoState.Stopped;
                }


                // The event fires even when no flag matched. In that case it repeats the previous
                // state.
                OnStateChanged(new VideoStateChangedEventsArgs() { VideoState = _videoState });

            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
            }
        }

        #endregion IStateReceiver

        #region NotifyPropertyChangedIMplementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion NotifyPropertyChangedIMplementation

        #region IDisposable Members

        /// <summary>
        /// Return type of EnableLiveStreamReplayBuffer, which tells ManageLiveStreamReplayBuffer
        /// which player ended up active.
        /// </summary>
        private enum ActivePlayerType
        {
            BufferPlayer,
            PrimaryPlayer
        }

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose, or the finalizer after an explicit Dispose, do
            // nothing.
            if (this.disposed) return;

            // Release unmanaged resources.
            this.DestroyVideoPlayers();

            disposed = true;
        }

        ~GvParVideoMasterController()
        {
            Dispose(false);
        }
        #endregion IDisposable Members
    }
}
