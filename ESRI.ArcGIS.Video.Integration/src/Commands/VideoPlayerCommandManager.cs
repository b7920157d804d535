/*
 * Exposes the playback, recording, replay-buffer and slicing actions of one video item as commands
 * for the player UI to bind to, each forwarding to the item's master, player or recording
 * controller. Each command is created on first read of its property and then reused, and its
 * can-execute predicate reads the item's file type, live-stream flag or replay-buffer state each
 * time it is evaluated. The two tooltip properties are changed together with the recording and
 * replay-buffer toggles and raise property-change notifications, so bound tooltips show the text
 * for the toggle's next action. Every command follows the item reference given to the constructor
 * when it runs, so that reference must not be null.
 */
using System;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using System.Windows.Input;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Integration.Commands
{
    public class VideoPlayerCommandManager : AbstractNotifyPropertyChanged
    {
        /// <summary>
        /// Every command and predicate reaches its controllers through this item; it is assigned
        /// only in the constructor.
        /// </summary>
        private VideoItemVM videoItemVM = null;

        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoPlayerCommandManager));

        /// <summary>
        /// Command fields stay null until their property is first read; after that the same
        /// instance is returned, so every binding shares one command.
        /// </summary>
        private ICommand fastForwardVideoCommand = null;
        private ICommand fastReverseVideoCommand = null;
        private ICommand jumpToVideoStartCommand = null;
        private ICommand jumpToVideoEndCommand = null;
        private ICommand playVideoCommand = null;
        private ICommand pauseVideoCommand = null;
        private RelayCommand recordLiveStreamCommand = null;
        /// <summary>
        /// The two recording tooltip texts that IsRecordingLiveStreamTooltip switches between.
        /// </summary>
        private string startRecordingLiveStreamTooltip = "Start recording the live stream";
        private string stopRecordingLiveStreamTooltip = "Stop recording the live stream";
        /// <summary>
        /// Current recording tooltip; the constructor sets it to the start text.
        /// </summary>
        private string isRecordingLiveStreamTooltip = null;
        private RelayCommand saveReplayBufferToFileCommand = null;
        private RelayCommand sliceVideoCommand = null;
        private ICommand stopVideoCommand = null;
        private ICommand stepVideoForwardCommand = null;
        private ICommand stepVideoReverseCommand = null;
        private ICommand startStopLiveStreamReplayBufferCommand = null;
        /// <summary>
        /// The two review tooltip texts that IsReviewingLiveStreamBufferTooltip switches between.
        /// </summary>
        private string startReviewingLiveStreamBufferTooltip = "Review the previous 30 seconds";
        private string stopReviewingLiveStreamBufferTooltip = "Resume the live stream";
        /// <summary>
        /// Current review tooltip; the constructor sets it to the start text.
        /// </summary>
        private string isReviewingLiveStreamBufferTooltip = null;

        /// <summary>
        /// Sets both tooltips through their properties rather than their fields, so the initial
        /// start texts are announced through property-change notifications.
        /// </summary>
        public VideoPlayerCommandManager(VideoItemVM item)
        {
            videoItemVM = item;
            this.IsRecordingLiveStreamTooltip = startRecordingLiveStreamTooltip;
            this.IsReviewingLiveStreamBufferTooltip = startReviewingLiveStreamBufferTooltip;
        }

        public ICommand FastForwardVideoCommand
        {
            get
            {
                if (fastForwardVideoCommand == null)
                {
                    fastForwardVideoCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.FastForward(),
                        () => CanFastForwardVideo());
                }

                return fastForwardVideoCommand;
            }
        }

        /// <summary>
        /// Archive files can always be navigated; a live stream only while its replay buffer is
        /// enabled. Fast reverse, both jumps and both steps use this same test.
        /// </summary>
        private bool CanFastForwardVideo()
        {
            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive
                || videoItemVM.VideoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
            {
                return true;
            }
            return false;
        }

        public ICommand FastReverseVideoCommand
        {
            get
            {
                if (fastReverseVideoCommand == null)
                {
                    fastReverseVideoCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.FastReverse(),
                        () => CanFastReverseVideo());
                }

                return fastReverseVideoCommand;
            }
        }

        /// <summary>
        /// Same rule as CanFastForwardVideo: archive file, or replay buffer enabled.
        /// </summary>
        private bool CanFastReverseVideo()
        {

            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive
                || videoItemVM.VideoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
            {
                return true;
            }
            return false;
        }

        public ICommand JumpToVideoStartCommand
        {
            get
            {
                if (jumpToVideoStartCommand == null)
                {
                    jumpToVideoStartCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.JumpToStart(),
                        () => CanJumpToVideoStart());
                }

                return jumpToVideoStartCommand;
            }
        }

        /// <summary>
        /// Same rule as CanFastForwardVideo: archive file, or replay buffer enabled.
        /// </summary>
        private bool CanJumpToVideoStart()
        {

            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive
                || videoItemVM.VideoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
            {
                return true;
            }
            return false;
        }

        public ICommand JumpToVideoEndCommand
        {
            get
            {
                if (jumpToVideoEndCommand == null)
                {
                    jumpToVideoEndCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.JumpToEnd(),
                        () => CanJumpToVideoEnd());
                }

                return jumpToVideoEndCommand;
            }
        }

        /// <summary>
        /// Same rule as CanFastForwardVideo: archive file, or replay buffer enabled.
        /// </summary>
        private bool CanJumpToVideoEnd()
        {

            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive
                || videoItemVM.VideoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
            {
                return true;
            }
            return false;
        }

        public ICommand PlayVideoCommand
        {
            get
            {
                if (playVideoCommand == null)
                {
                    playVideoCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Play(),
                        () => CanPlayVideo());
                }

                return playVideoCommand;
            }
        }

        /// <summary>
        /// Play is enabled for every source type and state.
        /// </summary>
        private bool CanPlayVideo()
        {
            return true;
        }

        public ICommand PauseVideoCommand
        {
            get
            {
                if (pauseVideoCommand == null)
                {
                    pauseVideoCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Pause(),
                        () => CanPauseVideo());
                }

                return pauseVideoCommand;
            }
        }

        /// <summary>
        /// Pause is enabled for every source type and state.
        /// </summary>
        private bool CanPauseVideo()
        {
            return true;
        }

        public ICommand RecordLiveStreamCommand
        {
            get
            {
                if (this.recordLiveStreamCommand == null)
                {
                    this.recordLiveStreamCommand = new RelayCommand(() => ExecuteRecordLiveStreamCommand(),
                        () => CanRecordLiveStream());
                }

                return this.recordLiveStreamCommand;
            }
        }

        /// <summary>
        /// Enabled only when the item is a live stream; recording is not offered for video files.
        /// </summary>
        private bool CanRecordLiveStream()
        {
            //For now, we only want to allow the user to be able to record Live Streams, not Video Files
            if (videoItemVM.VideoItem.VideoItemInfo.IsLiveStream)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles recording based on the recording info's IsRecordingLiveStream flag. Each tooltip
        /// is set only after its controller call returns, so if a call throws, the tooltip keeps
        /// its old text and the error is only logged.
        /// </summary>
        private void ExecuteRecordLiveStreamCommand()
        {
            try
            {
                if (videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.IsRecordingLiveStream)
                {
                    videoItemVM.VideoItem.VideoRecordingController.StopRecordingLiveStream();
                    this.IsRecordingLiveStreamTooltip = startRecordingLiveStreamTooltip;
                }
                else
                {
                    //If the directory to write the videos to is not set, then use the default ArcGIS directory.
                    if (videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory == null ||
                        videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory.Exists == false)
                    {
                        // The null test comes first so Exists is never read on a null directory; a
                        // folder that no longer exists is replaced the same way as an unset one.
                        videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory =
                            new System.IO.DirectoryInfo(GeneralArcObjectsFunctions.GetDefaultArcGISHomeDirectory());
                    }

                    // The recording controller receives the folder's full path as a string, not
                    // the DirectoryInfo.
                    videoItemVM.VideoItem.VideoRecordingController.StartRecordingLiveStream(videoItemVM.VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory.FullName);
                    this.IsRecordingLiveStreamTooltip = stopRecordingLiveStreamTooltip;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; the user sees no error and the toggle state
                // is left as the controller left it.
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// The setter raises a notification carrying the old and new text on every assignment, even
        /// when the value does not change.
        /// </summary>
        public string IsRecordingLiveStreamTooltip
        {
            get
            {
                return isRecordingLiveStreamTooltip;
            }
            set
            {
                string oldValue = isRecordingLiveStreamTooltip;
                this.isRecordingLiveStreamTooltip = value;
                this.OnPropertyChanged("IsRecordingLiveStreamTooltip", oldValue, value);
            }
        }

        public ICommand SaveReplayBufferToFileCommand
        {
            get
            {
                if (saveReplayBufferToFileCommand == null)
                {
                    saveReplayBufferToFileCommand = new RelayCommand(() => ExecuteSaveReplayBufferToFileCommand(),
                        () => CanSaveReplayBufferToFile());
                }

                return saveReplayBufferToFileCommand;
            }
        }

        /// <summary>
        /// Same live-stream-only rule as CanRecordLiveStream.
        /// </summary>
        private bool CanSaveReplayBufferToFile()
        {
            //For now, we only want to allow the user to be able to record Live Streams, not Video Files
            if (videoItemVM.VideoItem.VideoItemInfo.IsLiveStream)
            {
                return true;
            }
            return false;
        }

        private void ExecuteSaveReplayBufferToFileCommand()
        {
            try
            {
                // The save itself is done by the view model; this command only adds error logging
                // around it.
                this.videoItemVM.SaveReplayBufferToFile();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        public ICommand SliceVideoCommand
        {
            get
            {
                if (sliceVideoCommand == null)
                {
                    sliceVideoCommand = new RelayCommand(() => ExecuteSliceVideoCommand(),
                        () => CanSliceVideo());
                }

                return sliceVideoCommand;
            }
        }

        /// <summary>
        /// The reverse of the recording rule: disabled for live streams, enabled for every other
        /// item.
        /// </summary>
        private bool CanSliceVideo()
        {
            //For now, we do only want to allow users to slice the content loaded into the TOC, not the live stream
            if (videoItemVM.VideoItem.VideoItemInfo.IsLiveStream)
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        private void ExecuteSliceVideoCommand()
        {
            try
            {
                // Slicing is done by the view model using its range-slider positions; this command
                // only logs failures.
                this.videoItemVM.SliceVideoWithRangeSliders();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        public ICommand StopVideoCommand
        {
            get
            {
                if (stopVideoCommand == null)
                {
                    stopVideoCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Stop(),
                        () => CanStopVideo());
                }

                return stopVideoCommand;
            }
        }

        /// <summary>
        /// Only archive files can be stopped; unlike the navigation commands, an enabled replay
        /// buffer does not enable stop.
        /// </summary>
        private bool CanStopVideo()
        {
            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive)
            {
                return true;
            }
            return false;
        }

        public ICommand StepVideoForwardCommand
        {
            get
            {
                if (stepVideoForwardCommand == null)
                {
                    stepVideoForwardCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.StepForward(),
                        () => CanStepVideoForward());
                }

                return stepVideoForwardCommand;
            }
        }

        /// <summary>
        /// Same rule as CanFastForwardVideo: archive file, or replay buffer enabled.
        /// </summary>
        private bool CanStepVideoForward()
        {

            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive
                || videoItemVM.VideoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
            {
                return true;
            }
            return false;
        }

        public ICommand StepVideoReverseCommand
        {
            get
            {
                if (stepVideoReverseCommand == null)
                {
                    stepVideoReverseCommand = new RelayCommand(() => this.videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.StepReverse(),
                        () => CanStepVideoReverse());
                }

                return stepVideoReverseCommand;
            }
        }

        /// <summary>
        /// Same rule as CanFastForwardVideo: archive file, or replay buffer enabled.
        /// </summary>
        private bool CanStepVideoReverse()
        {

            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive
                || videoItemVM.VideoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
            {
                return true;
            }
            return false;
        }

        public ICommand StartStopLiveStreamReplayBufferCommand
        {
            get
            {
                if (startStopLiveStreamReplayBufferCommand == null)
                {
                    startStopLiveStreamReplayBufferCommand = new RelayCommand(() => this.SetStartStopReviewLiveStream(),
                        () => CanStartStopLiveStreamReplayBuffer());
                }

                return startStopLiveStreamReplayBufferCommand;
            }
        }

        private bool CanStartStopLiveStreamReplayBuffer()
        {

            // Enablement depends on the file type being Stream, but SetStartStopReviewLiveStream
            // also requires IsLiveStream; without it, running the command does nothing.
            if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Stream)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flips the replay buffer by passing the opposite of IsLiveStreamReplayBufferEnabled to
        /// ManageLiveStreamReplayBuffer, then updates the review tooltip. There is no try/catch
        /// here, so an exception from the controller reaches the command's caller.
        /// </summary>
        private void SetStartStopReviewLiveStream()
        {
            if (videoItemVM.VideoItem.VideoItemInfo.IsLiveStream)
            {
                if (videoItemVM.VideoItem.VideoMasterController.IsLiveStreamReplayBufferEnabled)
                {
                    // Turning the buffer off goes with the stop-review text.
                    videoItemVM.VideoItem.VideoMasterController.ManageLiveStreamReplayBuffer(false);
                    this.IsReviewingLiveStreamBufferTooltip = stopReviewingLiveStreamBufferTooltip;
                }
                else
                {
                    // Turning the buffer on goes with the start-review text.
                    videoItemVM.VideoItem.VideoMasterController.ManageLiveStreamReplayBuffer(true);
                    this.IsReviewingLiveStreamBufferTooltip = startReviewingLiveStreamBufferTooltip;
                }

            }
        }

        /// <summary>
        /// Like IsRecordingLiveStreamTooltip, the setter notifies on every assignment and passes
        /// the old and new text.
        /// </summary>
        public string IsReviewingLiveStreamBufferTooltip
        {
            get
            {
                return isReviewingLiveStreamBufferTooltip;
            }
            set
            {
                string oldValue = isReviewingLiveStreamBufferTooltip;
                this.isReviewingLiveStreamBufferTooltip = value;
                this.OnPropertyChanged("IsReviewingLiveStreamBufferTooltip", oldValue, value);
            }
        }
    }
}
