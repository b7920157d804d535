using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.GvPar.Controller;
using ESRI.ArcGIS.Video.Integration.Commands;
using ESRI.ArcGIS.Video.Integration.Controller;
using ESRI.ArcGIS.Video.Integration.View;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.ViewModel
{
    /// <summary>
    /// The view model of one video: its item with the controllers, its player, property and
    /// metadata windows, and the command managers the windows bind to. The windows are made once
    /// and only hidden when the user closes them; Dispose closes them for good.
    /// </summary>
    public class VideoItemVM : AbstractNotifyPropertyChanged, IDisposable
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoItemVM));

        /// <summary>
        /// The frame width of a player window at its default size; the height follows the video.
        /// </summary>
        private const double DefaultVideoFrameWidth = 640;

        private bool isPlayButtonVisible = true;
        private bool isPauseButtonVisible;
        private bool isUpdatingTimeSlider;
        private bool disposed;
        private UnitsOfMeasure unitsOfMeasure;
        private WriteableBitmap videoFrame;

        public VideoItemVM(IVideoItem videoItem, IntPtr? ownerWindowHandle, HardwareAccelerationController hardwareAccelerationController)
        {
            VideoItem = videoItem;
            HardwareAccelerationController = hardwareAccelerationController;

            VideoPlayerCommandManager = new VideoPlayerCommandManager(this);
            VideoBookmarkCommandManager = new VideoBookmarkCommandManager(this);
            VideoBookmarkContextMenuCommand = new VideoBookmarkContextMenuCommand(this);
            VideoBookmarkSearchCommand = new VideoBookmarkSearchCommand(this);
            VideoMosaicController = new VideoMosaicController(videoItem);

            VideoPlayerWindow = new VideoPlayerWindow();
            VideoPropertyWindow = new VideoPropertyWindow();
            VideoMetadataWindow = new VideoMetadataWindow2(videoItem);
            foreach (VideoWindowBase window in new VideoWindowBase[] { VideoPlayerWindow, VideoPropertyWindow, VideoMetadataWindow })
            {
                window.DataContext = this;
                window.VideoID = videoItem.VideoItemInfo.VideoID;
                window.Title = videoItem.VideoItemInfo.ShortName;
                if (ownerWindowHandle.HasValue)
                {
                    window.SetOwnerFromHandle(ownerWindowHandle.Value);
                }
                window.Closing += VideoWindow_Closing;
            }
            VideoPlayerWindow.SourceInitialized += VideoPlayerWindow_SourceInitialized;

            // The bookmark controller filters, scrolls and reads its selection through the grid of
            // the property window.
            VideoItem.VideoBookmarkController.BookmarkDataGrid = VideoPropertyWindow.VideoBookmarkControl.BookmarkDataGrid;
            VideoItem.VideoBookmarkController.BookmarkDataGrid.CellEditEnding += BookmarkDataGrid_CellEditEnding;

            VideoItem.VideoMasterController.ReceivedImage2 += VideoMasterController_ReceivedImage2;
            VideoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += MetadataProducer_VideoMetadataChanged;
            VideoItem.VideoMasterController.VideoStateChanged += VideoMasterController_VideoStateChanged;
            VideoPlayerWindow.VideoPlaybackControl.VideoRangeSlider.PropertyChanged += VideoRangeSlider_PropertyChanged;
            UpdateTimeSliderControls();
        }

        /// <summary>
        /// Raised when the user finishes editing a bookmark in the grid.
        /// </summary>
        public event EventHandler BookmarksEditedEvent;

        public IVideoItem VideoItem { get; private set; }

        /// <summary>
        /// The item's recording controller, for the metadata window's recording file path.
        /// </summary>
        public IVideoRecordingController VideoRecordingController
        {
            get { return VideoItem.VideoRecordingController; }
        }

        public HardwareAccelerationController HardwareAccelerationController { get; set; }

        /// <summary>
        /// The ground corners of the latest frame whose metadata held them; null before then.
        /// </summary>
        public WKSPointZ[] FrameCorners { get; private set; }

        public VideoPlayerWindow VideoPlayerWindow { get; private set; }

        public VideoPropertyWindow VideoPropertyWindow { get; private set; }

        public VideoMetadataWindow2 VideoMetadataWindow { get; private set; }

        public VideoPlayerCommandManager VideoPlayerCommandManager { get; set; }

        public VideoBookmarkCommandManager VideoBookmarkCommandManager { get; set; }

        public VideoBookmarkContextMenuCommand VideoBookmarkContextMenuCommand { get; set; }

        public VideoBookmarkSearchCommand VideoBookmarkSearchCommand { get; set; }

        /// <summary>
        /// Adds the video's frames to a mosaic dataset while mosaicking is on.
        /// </summary>
        public VideoMosaicController VideoMosaicController { get; private set; }

        public bool PlayButtonVisibility
        {
            get { return isPlayButtonVisible; }
            set
            {
                isPlayButtonVisible = value;
                OnPropertyChanged("PlayButtonVisibility");
            }
        }

        public bool PauseButtonVisibility
        {
            get { return isPauseButtonVisible; }
            set
            {
                isPauseButtonVisible = value;
                OnPropertyChanged("PauseButtonVisibility");
            }
        }

        /// <summary>
        /// The player's position, announced with each frame.
        /// </summary>
        public TimeSpan ElapsedTime
        {
            get { return VideoItem.VideoMasterController.VideoPlayerController.ElapsedTime; }
        }

        /// <summary>
        /// The units distances measured on this video are shown in.
        /// </summary>
        public UnitsOfMeasure UnitsOfMeasure
        {
            get { return unitsOfMeasure; }
            set
            {
                unitsOfMeasure = value;
                OnPropertyChanged("UnitsOfMeasure");
            }
        }

        public void OpenSelectedVideoPlayerWindow()
        {
            ShowWindow(VideoPlayerWindow);
        }

        /// <summary>
        /// Shows the property window with the map's time-aware layers read again.
        /// </summary>
        public void OpenSelectedVideoPropertyWindow()
        {
            VideoItem.VideoTimeSyncController.RefreshTimeAwareLayersCollection();
            ShowWindow(VideoPropertyWindow);
        }

        public void OpenSelectedVideoMetadataWindow()
        {
            ShowWindow(VideoMetadataWindow);
        }

        /// <summary>
        /// Sizes the player so the frame is DefaultVideoFrameWidth wide, or the video's own width
        /// when that is smaller, with the video's aspect ratio.
        /// </summary>
        public void SetVideoPlayerWindowToDefaultSize()
        {
            var videoWidth = VideoItem.VideoMasterController.VideoPlayerController.Width;
            var frameWidth = videoWidth > 0 ? Math.Min(DefaultVideoFrameWidth, videoWidth) : DefaultVideoFrameWidth;
            SetVideoFrameSize(frameWidth, FrameHeightForWidth(frameWidth));
        }

        /// <summary>
        /// Sizes the player so the frame shows the video at its native resolution.
        /// </summary>
        public void SetVideoPlayerWindowToMaxResolution()
        {
            var playerController = VideoItem.VideoMasterController.VideoPlayerController;
            if (playerController.Width > 0 && playerController.Height > 0)
            {
                SetVideoFrameSize(playerController.Width, playerController.Height);
            }
        }

        /// <summary>
        /// Keeps the frame's current width and fits the height to the video's aspect ratio.
        /// </summary>
        public void SetVideoPlayerWindowToFitVideo()
        {
            SetVideoPlayerWindowToFitVideo(false, true);
        }

        /// <summary>
        /// Fits the frame to the video's aspect ratio after the user resized the window: a change
        /// of the height alone keeps the new height, any other change keeps the new width.
        /// </summary>
        public void SetVideoPlayerWindowToFitVideo(bool heightChanged, bool widthChanged)
        {
            var frameGrid = VideoPlayerWindow.VideoFrameControl.VideoFrameControlGrid;
            if (heightChanged && !widthChanged)
            {
                SetVideoFrameSize(FrameWidthForHeight(frameGrid.ActualHeight), frameGrid.ActualHeight);
            }
            else
            {
                SetVideoFrameSize(frameGrid.ActualWidth, FrameHeightForWidth(frameGrid.ActualWidth));
            }
        }

        /// <summary>
        /// Lets the player render frames at the size the frame control shows them.
        /// </summary>
        public void OptimizeVideoPlayerFrameWindow()
        {
            var masterController = VideoItem.VideoMasterController as GvParVideoMasterController;
            var frameGrid = VideoPlayerWindow.VideoFrameControl.VideoFrameControlGrid;
            if (masterController != null && frameGrid.ActualWidth > 0 && frameGrid.ActualHeight > 0)
            {
                masterController.OptimizeFrameWindow((int)frameGrid.ActualWidth, (int)frameGrid.ActualHeight);
            }
        }

        /// <summary>
        /// Sets the time slider to the video's start and end, in milliseconds, and its handles to
        /// the current position.
        /// </summary>
        public void UpdateTimeSliderControls()
        {
            var playerController = VideoItem.VideoMasterController.VideoPlayerController;
            var slider = VideoPlayerWindow.VideoPlaybackControl.VideoRangeSlider;
            isUpdatingTimeSlider = true;
            try
            {
                slider.Minimum = playerController.StartTime.TotalMilliseconds;
                slider.Maximum = playerController.EndTime.TotalMilliseconds;
                if (!slider.IsClipping)
                {
                    slider.LowerSliderValue = slider.Minimum;
                    slider.UpperSliderValue = slider.Maximum;
                }
                slider.PrimarySliderValue = playerController.ElapsedTime.TotalMilliseconds;
                VideoPlayerWindow.VideoPlaybackControl.elapsedTime.Text = string.Format("{0} / {1}",
                    playerController.ElapsedTime.ToString("hh\\:mm\\:ss"), playerController.EndTime.ToString("hh\\:mm\\:ss"));
                VideoPlayerWindow.VideoPlaybackControl.playbackRate.Text = string.Format("{0}x", playerController.Rate);
                OnPropertyChanged("ElapsedTime");
            }
            finally
            {
                isUpdatingTimeSlider = false;
            }
        }

        /// <summary>
        /// Saves the clip between the time slider's handles to a file the user chooses.
        /// </summary>
        public void SliceVideoWithRangeSliders()
        {
            var slider = VideoPlayerWindow.VideoPlaybackControl.VideoRangeSlider;
            SliceVideo((long)Math.Min(slider.LowerSliderValue, slider.UpperSliderValue),
                       (long)Math.Max(slider.LowerSliderValue, slider.UpperSliderValue));
        }

        /// <summary>
        /// Saves the clip from the earliest to the latest of the bookmarks to a file the user
        /// chooses. Bookmarks whose elapsed time does not parse are left out.
        /// </summary>
        public void SliceVideoWithBookmarks(List<IVideoBookmarkInfo> bookmarks)
        {
            TimeSpan timeSpan;
            var times = bookmarks.Where(b => TimeSpan.TryParse(b.ElapsedTime, out timeSpan))
                                 .Select(b => TimeSpan.Parse(b.ElapsedTime).TotalMilliseconds).ToList();
            if (times.Count > 0)
            {
                SliceVideo((long)times.Min(), (long)times.Max());
            }
        }

        /// <summary>
        /// Saves the live stream's replay buffer to a file the user chooses.
        /// </summary>
        public void SaveReplayBufferToFile()
        {
            var file = GeneralFunctions.SaveFileDialog(VideoItem.VideoItemInfo.ShortName + ".ts", ".ts", "Transport Stream (.ts)|*.ts");
            if (!string.IsNullOrWhiteSpace(file))
            {
                VideoItem.VideoMasterController.VideoPlayerController.SaveReplayBufferToFile(file);
            }
        }

        /// <summary>
        /// Selects in the property window's elevation layer list the raster layer the transform
        /// settings name.
        /// </summary>
        public void ExplicitlySetVideoXFormVideoItemControlMapLayerIndex()
        {
            var xFormInfo = VideoItem.VideoXFormController.VideoXFormInfo;
            VideoPropertyWindow.VideoXFormVideoItemControl.ElevationLayersListBox.SelectedIndex =
                xFormInfo.RasterLayerCollection.IndexOf(xFormInfo.RasterMapLayer);
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;

            if (VideoItem.VideoMasterController != null)
            {
                VideoItem.VideoMasterController.ReceivedImage2 -= VideoMasterController_ReceivedImage2;
                VideoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
                VideoItem.VideoMasterController.VideoStateChanged -= VideoMasterController_VideoStateChanged;
            }
            if (VideoItem.VideoBookmarkController != null && VideoItem.VideoBookmarkController.BookmarkDataGrid != null)
            {
                VideoItem.VideoBookmarkController.BookmarkDataGrid.CellEditEnding -= BookmarkDataGrid_CellEditEnding;
            }
            VideoPlayerWindow.VideoPlaybackControl.VideoRangeSlider.PropertyChanged -= VideoRangeSlider_PropertyChanged;
            foreach (IDisposable controller in new object[] { VideoItem.VideoBookmarkController, VideoItem.VideoDigitizingController,
                VideoItem.VideoGraphicsController, VideoItem.VideoGenerateImagesController, VideoItem.VideoTimeSyncController,
                VideoItem.VideoPanZoomController, VideoMosaicController, VideoItem.VideoMasterController }.OfType<IDisposable>())
            {
                controller.Dispose();
            }

            foreach (Window window in new Window[] { VideoPlayerWindow, VideoPropertyWindow, VideoMetadataWindow })
            {
                window.Closing -= VideoWindow_Closing;
                window.Close();
            }
        }

        private static void ShowWindow(Window window)
        {
            window.Show();
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
        }

        private double FrameHeightForWidth(double width)
        {
            var playerController = VideoItem.VideoMasterController.VideoPlayerController;
            return playerController.Width > 0 ? width * playerController.Height / playerController.Width : width * 3 / 4;
        }

        private double FrameWidthForHeight(double height)
        {
            var playerController = VideoItem.VideoMasterController.VideoPlayerController;
            return playerController.Height > 0 ? height * playerController.Width / playerController.Height : height * 4 / 3;
        }

        /// <summary>
        /// Resizes the player window so its frame area gets the size; the window keeps the room its
        /// tool bar, playback controls and border take.
        /// </summary>
        private void SetVideoFrameSize(double frameWidth, double frameHeight)
        {
            var frameGrid = VideoPlayerWindow.VideoFrameControl.VideoFrameControlGrid;
            var extraWidth = Math.Max(0, VideoPlayerWindow.ActualWidth - frameGrid.ActualWidth);
            var extraHeight = Math.Max(0, VideoPlayerWindow.ActualHeight - frameGrid.ActualHeight);
            VideoPlayerWindow.Width = frameWidth + extraWidth;
            VideoPlayerWindow.Height = frameHeight + extraHeight;
        }

        private void SliceVideo(long startMilliseconds, long endMilliseconds)
        {
            var file = GeneralFunctions.SaveFileDialog(Path.GetFileNameWithoutExtension(VideoItem.VideoItemInfo.ShortName) + "_clip.ts",
                                                       ".ts", "Transport Stream (.ts)|*.ts");
            if (!string.IsNullOrWhiteSpace(file))
            {
                VideoItem.VideoMasterController.VideoPlayerController.Slice(startMilliseconds, endMilliseconds, file);
            }
        }

        /// <summary>
        /// The windows outlive a close by the user: closing only hides them.
        /// </summary>
        private void VideoWindow_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            ((Window)sender).Hide();
        }

        private void VideoPlayerWindow_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                if (HardwareAccelerationController != null)
                {
                    HardwareAccelerationController.SetProcessRenderModeForAllHwndTargets();
                    HardwareAccelerationController.SetBitmapScalingMode();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void BookmarkDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var handler = BookmarksEditedEvent;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows the new frame and moves the time slider along with it.
        /// </summary>
        private void VideoMasterController_ReceivedImage2(object sender, EventArgs e)
        {
            try
            {
                var masterController = VideoItem.VideoMasterController as GvParVideoMasterController;
                var frame = masterController == null ? null : masterController.GetFrame(videoFrame);
                if (frame != null && frame != videoFrame)
                {
                    videoFrame = frame;
                    VideoPlayerWindow.VideoFrameControl.VideoFrame.Source = videoFrame;
                }
                UpdateTimeSliderControls();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            if (e.MetadataInfo2 != null && e.MetadataInfo2.FrameCorners != null)
            {
                FrameCorners = e.MetadataInfo2.FrameCorners;
            }
            if (e.MetadataInfo2 != null && e.MetadataInfo2.Timestamp.HasValue)
            {
                VideoPlayerWindow.UNIXTimeStamp.Text = e.MetadataInfo2.Timestamp.Value.ToString("MMM. dd, yyyy. H:mm:ss.fff");
            }
            if (e.MetadataInfo2 != null && e.MetadataInfo2.CameraPoint.HasValue)
            {
                VideoPlayerWindow.Position.Text = string.Format("{0:0.000000}, {1:0.000000}", e.MetadataInfo2.CameraPoint.Value.Y, e.MetadataInfo2.CameraPoint.Value.X);
            }
        }

        private void VideoMasterController_VideoStateChanged(object sender, VideoStateChangedEventsArgs e)
        {
            PauseButtonVisibility = e.VideoState == VideoState.Playing;
            PlayButtonVisibility = !PauseButtonVisibility;
        }

        /// <summary>
        /// Dragging the time slider seeks the video; the slider's own updates do not.
        /// </summary>
        private void VideoRangeSlider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var slider = VideoPlayerWindow.VideoPlaybackControl.VideoRangeSlider;
                if (!isUpdatingTimeSlider && e.PropertyName == "PrimarySliderValue" && slider.IsPrimarySliderActive)
                {
                    VideoItem.VideoMasterController.VideoPlayerController.SeekTo(TimeSpan.FromMilliseconds(slider.PrimarySliderValue), true);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
    }
}
