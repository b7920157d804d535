/*
 * Hosts a video frame control with stacked overlay canvases and routes keyboard commands to
 * controllers reached through a VideoItemVM data context. A Win32 message hook follows interactive
 * resizing. When a size/move loop starts it saves the marking and feature-scan flags, turns them
 * off and clears drawn graphics. When the loop ends it refits the window, resizes the overlays,
 * restores the saved flags and redraws intersecting marks. A separate SizeChanged handler on the
 * frame grid corrects the window size after the expander opens or closes, measuring against a
 * baseline taken once content has rendered. Almost every handler casts DataContext to VideoItemVM,
 * so it must already be that type when they run.
 */
using System;
using System.Windows;
using System.Windows.Input;
using log4net;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using ESRI.ArcGIS.Video.Integration.Controller;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.GvPar.Controller;
using System.Windows.Interop;
using Xceed.Wpf.Toolkit;


namespace ESRI.ArcGIS.Video.Integration.View
{
    /// <summary>
    /// Represents a windows for playing a video.
    /// </summary>
    public partial class VideoPlayerWindow : VideoWindowBase
    {
        /// <summary>
        /// Shared by all instances; the catch blocks below write exceptions here instead of letting
        /// them escape the event or message handlers.
        /// </summary>
        private static ILog log = ApplicationLog.GetLog(typeof(VideoPlayerWindow));

        #region Command

        /// <summary>
        /// Routed commands owned by this window type; each has a CanExecute/Executed handler pair
        /// further down.
        /// </summary>
        public static RoutedCommand AddBookmarkShortcutCommand = new RoutedCommand("AddBookmarkShortcutCommand", typeof(VideoPlayerWindow));
        public static RoutedCommand AddFrameToPowerPointCommand = new RoutedCommand("AddFrameToPowerPointCommand", typeof(VideoPlayerWindow));
        public static RoutedCommand RefreshGraphicsCommand = new RoutedCommand("RefreshGraphicsCommand", typeof(VideoPlayerWindow));
        public static RoutedCommand RemoveMarksCommand = new RoutedCommand("RemoveMarksCommand", typeof(VideoPlayerWindow));
        public static RoutedCommand SliceVideoShortcutCommand = new RoutedCommand("SliceVideoShortcutCommand", typeof(VideoPlayerWindow));
        public static RoutedCommand SnapImageShortcutCommand = new RoutedCommand("SnapImageShortcutCommand", typeof(VideoPlayerWindow));
        public static RoutedCommand ZoomToVisibleExtentCommand = new RoutedCommand("ZoomToVisibleExtentCommand", typeof(VideoPlayerWindow));
        public static RoutedCommand ZoomToFrameOutlineCommand = new RoutedCommand("ZoomToFrameOutlineCommand", typeof(VideoPlayerWindow));

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of VideoPlayerWindow
        /// </summary>
        public VideoPlayerWindow()
        {
            // Builds the visual tree first, because the grid subscribed to on the next line only
            // exists after this call.
            InitializeComponent();

            // Only this grid's SizeChanged is wired here; it drives the expander compensation and
            // overlay resync in VideoFrameControlGrid_SizeChanged.
            this.VideoFrameControl.VideoFrameControlGrid.SizeChanged +=
                new SizeChangedEventHandler(VideoFrameControlGrid_SizeChanged);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// When true, WindowResized skips fitting the window to the video and leaves the expander
        /// width alone, so the user's drag size is kept.
        /// </summary>
        public bool IsManuallyResizeVideoPlayerWindowEnabled { get; set; }

        #endregion

        #region Private Methods
        /// <summary>
        /// Runs at the start of a drag resize. The two flags are read before being set to false,
        /// because WindowResized writes the saved values back; reversing the order would save false
        /// and marks would stay off after the resize.
        /// </summary>
        private void DisableGraphicsMarks()
        {
	        ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ClearAllGraphics();
            ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ClearMarksFromVideo();
            _isMarkingEnabled = ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsMarkingEnabled;
            _isFeatureScanEnabled = ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsFeatureScanEnabled;
            ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsFeatureScanEnabled = false;
            ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsMarkingEnabled = false;
        }

        /// <summary>
        /// The window handle only exists once the source is initialized, so the message hook is
        /// attached here rather than in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The as-cast yields null when the presentation source is not HWND-based, and then no
            // hook is added and drag-resize tracking is skipped.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WinProc);
            }
        }

        /// <summary>
        /// Redraws only what the current flags allow. After a resize it must run after
        /// WindowResized restores the flags, since DisableGraphicsMarks left both false.
        /// </summary>
        private void RefreshIntersectingGraphicsMarks()
        {
            if (((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
            {
                ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
            }

            if (((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsMarkingEnabled)
            {
                ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
            }
        }

        /// <summary>
        /// Sizes all four overlay canvases to the rendered video frame so drawing on any layer uses
        /// the same extent as the picture. For example, a 640x360 frame gives each canvas 640x360.
        /// </summary>
        private void SyncVideoFrameControls()
        {
            VideoFrameControl.SymbolCanvas.Height = VideoFrameControl.VideoFrame.ActualHeight;
            VideoFrameControl.SymbolCanvas.Width = VideoFrameControl.VideoFrame.ActualWidth;

            VideoFrameControl.MarkingCanvas.Height = VideoFrameControl.VideoFrame.ActualHeight;
            VideoFrameControl.MarkingCanvas.Width = VideoFrameControl.VideoFrame.ActualWidth;

            VideoFrameControl.MeasuringCanvas.Height = VideoFrameControl.VideoFrame.ActualHeight;
            VideoFrameControl.MeasuringCanvas.Width = VideoFrameControl.VideoFrame.ActualWidth;

            VideoFrameControl.RubberBandingCanvas.Height = VideoFrameControl.VideoFrame.ActualHeight;
            VideoFrameControl.RubberBandingCanvas.Width = VideoFrameControl.VideoFrame.ActualWidth;
        }

        /// <summary>
        /// Flag values saved by DisableGraphicsMarks and written back to the digitizing controller
        /// in WindowResized.
        /// </summary>
        private bool _isMarkingEnabled;
        private bool _isFeatureScanEnabled;


        private double _actualWidth;
        private double _actualHeight;

        /// <summary>
        /// One-shot flags set by the expander events and cleared by the next grid size change that
        /// consumes them.
        /// </summary>
        private bool _isExpanderCollapsed;
        private bool _isExpanderExpanded;
        /// <summary>
        /// Stays false until ContentRendered records the baseline frame size; until then grid size
        /// changes are ignored.
        /// </summary>
        private bool _isContentRendered;

        /// <summary>
        /// Most recent window SizeChanged arguments; WindowResized uses their
        /// HeightChanged/WidthChanged flags to tell the view model which dimension the user
        /// dragged.
        /// </summary>
        private SizeChangedEventArgs _sizeChangedEventArgs;

        /// <summary>
        /// Grid size seen at the last processed change, used to compute how much the expander added
        /// or removed.
        /// </summary>
        private Size _previousVideoFrameSize = new Size();

        /// <summary>
        /// Called once when a drag resize ends. The window is refit before the canvases are synced
        /// and the frame window is optimized, so those steps see the final size.
        /// </summary>
        private void WindowResized()
        {
            if (!IsManuallyResizeVideoPlayerWindowEnabled)
            {
                // If no SizeChanged has arrived yet, the parameterless overload is used, because
                // there are no changed-dimension flags to pass.
                if (_sizeChangedEventArgs != null)
                {
                    ((VideoItemVM) DataContext).SetVideoPlayerWindowToFitVideo(_sizeChangedEventArgs.HeightChanged, _sizeChangedEventArgs.WidthChanged);
                }
                else
                {
                    ((VideoItemVM)DataContext).SetVideoPlayerWindowToFitVideo();        
                }

                if (ExpanderGrid != null)
                {
                    // Keeps the expander 45 units narrower than the window; a window 800 wide
                    // gives an expander 755 wide.
                    ExpanderGrid.Width = ActualWidth - 45;
                }
            }

            if (OnWindowResized != null)
            {
                // Raised with null event arguments, so subscribers cannot rely on e.
                OnWindowResized(this, null);
            }
            
            SyncVideoFrameControls();

            ((VideoItemVM)DataContext).OptimizeVideoPlayerFrameWindow();

            ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsMarkingEnabled = _isMarkingEnabled;
            ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsFeatureScanEnabled = _isFeatureScanEnabled;

            // A stopped video has no current frame, so the resolution reset and mark redraw are
            // skipped; the restored flags still apply when playback resumes.
            if (((VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoState != VideoState.Stopped)
            {
                // Only the GvPar controller exposes SetFrameWindowToFullResolution, so other
                // controller types skip it.
                if (((VideoItemVM) DataContext).VideoItem.VideoMasterController is GvParVideoMasterController)
                {
                    ((GvParVideoMasterController) (((VideoItemVM) DataContext).VideoItem.VideoMasterController)).SetFrameWindowToFullResolution(); 
                }

                RefreshIntersectingGraphicsMarks();
            }
        }

        /// <summary>
        /// True between WM_ENTERSIZEMOVE and WM_EXITSIZEMOVE, so a repeated enter message does not
        /// run DisableGraphicsMarks again and overwrite the saved flags with the false values it
        /// set.
        /// </summary>
        private bool _isSizeChanging;

        /// <summary>
        /// Hook for the window's Win32 messages. It never sets handled and always returns zero, so
        /// every message still reaches default processing and the hook only observes.
        /// </summary>
        private IntPtr WinProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            IntPtr result = IntPtr.Zero;

            try
            {
                switch (msg)
                {
                    // Sizing messages during the drag are ignored; all work is deferred to the end
                    // of the drag so graphics are not redrawn on every step.
                    case WM_SIZING:
                        break;
                    case WM_EXITSIZEMOVE:
                        // The resize work runs before the flag is cleared, so it is still true
                        // while WindowResized runs.
                        WindowResized();
                        _isSizeChanging = false;
                        break;
                    case WM_ENTERSIZEMOVE:
                        if (!_isSizeChanging)
                        {
                            DisableGraphicsMarks();
                        }
                        _isSizeChanging = true;
                        // Records the window size at the start of the drag.
                        _actualHeight = ActualHeight;
                        _actualWidth = ActualWidth;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failure in resize handling cannot
                // break the window's message loop.
                log.Error(ex.Message, ex);
            }

            return result;
        }

        /// <summary>
        /// Standard Win32 message identifiers for a sizing step, the end of a size/move loop and
        /// its start.
        /// </summary>
        private const Int32 WM_SIZING = 0x0214;
        private const Int32 WM_EXITSIZEMOVE = 0x0232;
        private const Int32 WM_ENTERSIZEMOVE = 0x231;
        
        #endregion

        #region Windows Events

        /// <summary>
        /// Raised from WindowResized after a user drag-resize completes, not on every size change.
        /// </summary>
        public event OnWindowResizedEvent OnWindowResized;
        public delegate void OnWindowResizedEvent(object sender, EventArgs e);

        void VideoExpander_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only records the toggle; the window height is corrected in
                // VideoFrameControlGrid_SizeChanged once the grid has actually resized.
                _isExpanderExpanded = true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        void VideoExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                _isExpanderCollapsed = true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Keeps the video area steady when the expander toggles by growing or shrinking the window
        /// by the grid's size change. For example, if the grid was 480 high and is now 400, Height
        /// becomes ActualHeight + (480 - 400), making the window 80 taller. Width is corrected only
        /// when height did not differ.
        /// </summary>
        void VideoFrameControlGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                if (!_isContentRendered)
                {
                    return;
                }

                if (_isExpanderCollapsed)
                {
                    if (_previousVideoFrameSize.Height != VideoFrameControl.ActualHeight)
                    {
                        // In this branch the height test compares against the frame control's
                        // height while the delta is taken from the grid's height.
                        Height = ActualHeight + (Math.Abs(_previousVideoFrameSize.Height) - Math.Abs(VideoFrameControl.VideoFrameControlGrid.ActualHeight));
                    }
                    else if (_previousVideoFrameSize.Width != VideoFrameControl.VideoFrameControlGrid.ActualWidth)
                    {
                        Width = ActualWidth + (Math.Abs(_previousVideoFrameSize.Width) - Math.Abs(VideoFrameControl.VideoFrameControlGrid.ActualWidth));
                    }
                    // The flag is cleared after one correction, so a size change caused by setting
                    // Height or Width here only refreshes the baseline and overlays.
                    _isExpanderCollapsed = false;
                }

                if (_isExpanderExpanded)
                {
                    if (_previousVideoFrameSize.Height != VideoFrameControl.VideoFrameControlGrid.ActualHeight)
                    {
                        Height = ActualHeight + (Math.Abs(_previousVideoFrameSize.Height) - Math.Abs(VideoFrameControl.VideoFrameControlGrid.ActualHeight));
                    }
                    else if (_previousVideoFrameSize.Width != VideoFrameControl.ActualWidth)
                    {
                        Width = ActualWidth + (Math.Abs(_previousVideoFrameSize.Width) - Math.Abs(VideoFrameControl.VideoFrameControlGrid.ActualWidth));
                    }
                    _isExpanderExpanded = false;
                }

                // The baseline is updated on every processed change, including plain window
                // resizes, so the next expander toggle measures only its own effect.
                _previousVideoFrameSize.Height = VideoFrameControl.VideoFrameControlGrid.ActualHeight;
                _previousVideoFrameSize.Width = VideoFrameControl.VideoFrameControlGrid.ActualWidth;
                
                SyncVideoFrameControls();

                // As in WindowResized, only the GvPar controller exposes a full resolution frame
                // window, so other controllers skip that step.
                if (((VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoState != VideoState.Stopped)
                {
                    ((VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoPlayerController.PanZoom();
                    // Runs after PanZoom, matching the order used in WindowResized.
                    if (((VideoItemVM)DataContext).VideoItem.VideoMasterController is GvParVideoMasterController)
                    {
                        ((GvParVideoMasterController)((VideoItemVM)DataContext).VideoItem.VideoMasterController).SetFrameWindowToFullResolution();
                    }

                    RefreshIntersectingGraphicsMarks();
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        void VideoWindowBase_ContentRendered(object sender, EventArgs e)
        {
            // The flag is set only when the graphics controller is the concrete
            // VideoGraphicsController; other implementations are left unchanged.
            VideoGraphicsController graphicsController = ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController as VideoGraphicsController;
            if (graphicsController != null)
            {
                graphicsController.IsSavePlatformTrailMetadataEnabled = true;
            }

            // The baseline comes from the frame control here, while later updates read the inner
            // grid.
            _previousVideoFrameSize.Height = VideoFrameControl.ActualHeight;
            _previousVideoFrameSize.Width = VideoFrameControl.ActualWidth;
            // Set last so no grid size change is processed before the baseline exists.
            _isContentRendered = true;
        }

        void VideoWindowBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Stored for WindowResized, which reads it at the end of a drag; programmatic size
                // changes also overwrite it.
                _sizeChangedEventArgs = e;
                if (ExpanderGrid != null)
                {
                    ExpanderGrid.Width = ActualWidth - 45;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        void AddBookmarkShortcutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always available; the command works on whatever video item is bound.
            e.CanExecute = true;
        }

        void AddBookmarkShortcutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((VideoItemVM)DataContext).VideoItem.VideoBookmarkController.AddBookmark();
            // Gives keyboard focus back to the window after the action so routed shortcuts
            // continue to reach this window's bindings.
            Focus();
        }

        void AddFrameToPowerPointCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void AddFrameToPowerPointCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((VideoItemVM)DataContext).VideoItem.VideoBookmarkController.CreatePowerPointSlide(VideoFrameControl.VideoFrame);
            Focus();
        }

        void RefreshGraphicsCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Removes all graphics and redraws them from scratch. The redraw happens only when the
        /// video is not stopped, and each layer only when its flag is on.
        /// </summary>
        void RefreshGraphicsCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.RemoveAllGraphicInfos();
                ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ClearAllGraphics();
                
                if (((VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoState != VideoState.Stopped)
                {
                    if (((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
                    {
                        ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();    
                    }

                    if (((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsMarkingEnabled)
                    {
                        ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                    }
                }
                
                Focus();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        void RemoveMarksCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void RemoveMarksCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ClearMarksFromMap();
                ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ClearMarksFromVideo();

                if (((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
                {
                    ((VideoItemVM)DataContext).VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                }
                Focus();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        void SliceVideoShortcutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Slicing is refused for live streams, so the shortcut is disabled for them.
            if (((VideoItemVM)DataContext).VideoItem.VideoItemInfo.IsLiveStream)
            {
                e.CanExecute = false;
                return;    
            }

            e.CanExecute = true;
        }

        void SliceVideoShortcutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The live-stream flag is passed as the view-model command's CanExecute parameter, so
            // that command can also reject live streams before Execute runs.
            if (((VideoItemVM)DataContext).VideoPlayerCommandManager.SliceVideoCommand.CanExecute(((VideoItemVM)DataContext).VideoItem.VideoItemInfo.IsLiveStream))
            {
                ((VideoItemVM)DataContext).VideoPlayerCommandManager.SliceVideoCommand.Execute(null);
            }
            Focus();
        }

        void SnapImageShortcutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void SnapImageShortcutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // When zoomed, the displayed frame control is captured, reached through the view
                // model's window reference; otherwise the controller's own Snap is used.
                if (((VideoItemVM)DataContext).VideoItem.VideoPanZoomController.IsZoomed)
                {
                    ((VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoImageryController.SnapImageControl(((VideoItemVM)DataContext).VideoPlayerWindow.VideoFrameControl.VideoFrame);
                }
                else
                {
                    ((VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoImageryController.Snap();
                }
                Focus();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        void ZoomToVisibleExtentCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void ZoomToVisibleExtentCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2.2, 2.2);
            Focus();
        }

        void ZoomToFrameOutlineCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void ZoomToFrameOutlineCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same zoom as above, restricted to the frame outline graphic type.
            var graphicInfoTypes = new System.Collections.Generic.List<GraphicInfoType>();
            graphicInfoTypes.Add(GraphicInfoType.FrameOutline);
            
            ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2.2, 2.2, graphicInfoTypes);        
            Focus();
        }

        #endregion
    }
}
