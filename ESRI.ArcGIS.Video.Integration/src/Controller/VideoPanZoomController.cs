/*
 * Keeps a zoom viewport over the video frame, with its size and offsets in the same units as the
 * player's width and height, and drives it from mouse events on the player's frame control. The
 * constructor reads the video size and subscribes four mouse handlers, which Dispose removes
 * again. A wheel turn changes a zoom step from 1 to 10 and resizes the viewport around its current
 * centre, while a drag with a button held shifts the offsets. Each change is clamped to the frame,
 * passed to the player through PanZoom, and reflected in overview-map properties that raise change
 * notifications. Cursor choice and pan state follow the digitizing controller's editing, marking
 * and measuring flags.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.GvPar.Controller;
using ESRI.ArcGIS.Video.Integration.Properties;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Exposes the current viewport to other code through RegionOfInterest and VideoSize, and
    /// exposes overview-map geometry for binding through the notifying properties.
    /// </summary>
    public class VideoPanZoomController : AbstractNotifyPropertyChanged, IVideoPanZoomController, IDisposable
    {
        /// <summary>
        /// Top-left corner of the viewport in video pixels; after every wheel or drag step it is
        /// kept within 0..videoWidth-viewportColumns (likewise for yOffset).
        /// </summary>
        private int xOffset;
        private int yOffset;
        /// <summary>
        /// Zoom level from 1 to 10; level n shows the frame magnified by 1.5^(n-1), so level 1 is
        /// the whole frame and level 10 about 38.4 times.
        /// </summary>
        private int zoomStepSize;
        /// <summary>
        /// Frame size taken once from the player controller at construction; every bound and ratio
        /// below divides by these.
        /// </summary>
        private int videoWidth;
        private int videoHeight;
        /// <summary>
        /// Visible viewport size in video pixels, equal to the frame size at zoom level 1 and
        /// smaller when zoomed.
        /// </summary>
        private int viewportColumns;
        private int viewportRows;
        /// <summary>
        /// Mouse positions used to measure the drag distance between two MouseMove events.
        /// </summary>
        private Point prevPt;
        private Point currPt;
        /// <summary>
        /// Set to PanDrag while a pan is possible or under way and to None otherwise; the mouse
        /// handlers below only write it.
        /// </summary>
        private PanDragState panState;
        private readonly VideoItemVM videoItemVM;
        private Visibility isOverviewMapVisible;
        /// <summary>
        /// Overview-map geometry is scaled so the full frame is 100 units wide, and its height
        /// keeps the frame's aspect ratio.
        /// </summary>
        private double fullExtentOrientationMapHeight;
        private double areaOfInterestOrientationMapHeight;
        private double areaOfInterestOrientationMapWidth;
        private double areaOfInterestOrientationMapOriginX;
        private double areaOfInterestOrientationMapOriginY;
        private Thickness areaOfInterestOverviewMargin;
        private Rectangle regionOfInterest;
        private Size videoSize;

        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoPanZoomController));

        /// <summary>
        /// Initializes a new instance of <see cref="VideoPanZoomController"/> class.
        /// </summary>
        /// <param name="item"></param>
        public VideoPanZoomController(VideoItemVM item)
        {
            // SetPanZoomDefaults must run before the overview height is computed, because it is
            // what loads videoWidth and videoHeight.
            videoItemVM = item;
            SetPanZoomDefaults();
            prevPt = new Point();
            currPt = new Point();
            // These four subscriptions keep the controller reachable from the frame control until
            // Dispose removes them.
            videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseDown += VideoFrameControl_MouseDown;
            videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseUp += VideoFrameControl_MouseUp;
            videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseWheel += VideoFrameControl_MouseWheel;
            videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseMove += VideoFrameControl_MouseMove;
            IsOverviewMapVisible = Visibility.Hidden;
            // Double division, so a 1920x1080 video gives 56.25; a zero width yields infinity or
            // NaN rather than an exception.
            FullExtentOrientationMapHeight = (100.00 * videoHeight) / (videoWidth);
            AreaOfInterestOrientationMapHeight = FullExtentOrientationMapHeight;
            AreaOfInterestOrientationMapWidth = 100.00;
            AreaOfInterestOrientationMapOriginX = 0.00;
            AreaOfInterestOrientationMapOriginY = 0.00;
            panState = PanDragState.None;

        }

        /// <summary>
        /// Gets a value indicating whether video is zoomed.
        /// </summary>
        public bool IsZoomed
        {
            // At zoom level 1 the viewport width equals the frame width, so this is false; any
            // higher level makes the truncated width smaller.
            get { return viewportColumns < videoWidth; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Overview Map of video is visible.
        /// </summary>
        public Visibility IsOverviewMapVisible
        {
            get { return isOverviewMapVisible; }
            set
            {
                isOverviewMapVisible = value;
                OnPropertyChanged("IsOverviewMapVisible");
            }
        }

        /// <summary>
        /// Gets or sets the full extent height of the overview map.
        /// </summary>
        public double FullExtentOrientationMapHeight
        {
            get { return fullExtentOrientationMapHeight; }
            set
            {
                fullExtentOrientationMapHeight = value;
                OnPropertyChanged("FullExtentOrientationMapHeight");
            }
        }

        /// <summary>
        /// Gets or sets the area of the interest height of the overview map.
        /// </summary>
        public double AreaOfInterestOrientationMapHeight
        {
            // Rounded to a whole unit on read, while the stored field keeps whatever value was
            // assigned.
            get { return Math.Round(areaOfInterestOrientationMapHeight); }
            set
            {
                areaOfInterestOrientationMapHeight = value;
                OnPropertyChanged("AreaOfInterestOrientationMapHeight");
            }
        }

        /// <summary>
        /// Gets or sets the area of the interest weidth of the overview map.
        /// </summary>
        public double AreaOfInterestOrientationMapWidth
        {
            // Rounded to a whole unit on read; a viewport 853 pixels wide on a 1920-pixel frame
            // stores 44.43 and reads back as 44.
            get { return Math.Round(areaOfInterestOrientationMapWidth, 0); }
            set
            {
                areaOfInterestOrientationMapWidth = value;
                OnPropertyChanged("AreaOfInterestOrientationMapWidth");
            }
        }

        /// <summary>
        /// Gets or sets the X origin of the area of the interest of the overview map.
        /// </summary>
        public double AreaOfInterestOrientationMapOriginX
        {
            get { return areaOfInterestOrientationMapOriginX; }
            set
            {
                areaOfInterestOrientationMapOriginX = value;
                OnPropertyChanged("AreaOfInterestOrientationMapOriginX");
            }
        }

        /// <summary>
        /// Gets or sets the Y origin of the area of the interest of the overview map.
        /// </summary>
        public double AreaOfInterestOrientationMapOriginY
        {
            get { return areaOfInterestOrientationMapOriginY; }
            set
            {
                areaOfInterestOrientationMapOriginY = value;
                OnPropertyChanged("AreaOfInterestOrientationMapOriginY");
            }
        }

        /// <summary>
        /// Gets or sets the margin of the area of the interest of the overview map.
        /// </summary>
        public Thickness AreaOfInterestOverviewMargin
        {
            get { return areaOfInterestOverviewMargin; }
            set
            {
                areaOfInterestOverviewMargin = value;
                OnPropertyChanged("AreaOfInterestOverviewMargin");
            }
        }

        /// <summary>
        /// Gets the ROI for the current video.
        /// </summary>
        public Rectangle RegionOfInterest
        {
            get
            {
                // A new rectangle is built on each read from the current viewport, so callers get
                // a snapshot and not a live object.
                regionOfInterest = new Rectangle();
                regionOfInterest.Width = viewportColumns;
                regionOfInterest.Height = viewportRows;
                regionOfInterest.X = xOffset;
                regionOfInterest.Y = yOffset;
                return regionOfInterest;
            }
        }

        /// <summary>
        /// Gets the video size for the current video.
        /// </summary>
        public Size VideoSize
        {
            get
            {
                // Built from the frame size loaded at construction; it does not change later.
                videoSize = new Size();
                videoSize.Width = videoWidth;
                videoSize.Height = videoHeight;
                return videoSize;
            }
        }

        /// <summary>
        /// Invokes on mouse down event on video player.
        /// </summary>
        /// <param name="sender">Video player window</param>
        /// <param name="e">Mouse Eventargs</param>
        private void VideoFrameControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Left-button panning is allowed only when zoomed and when neither editing nor
                // marking is on, so those tools keep their left clicks.
                if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed && IsZoomed && !videoItemVM.VideoItem.VideoDigitizingController.IsEditing && !videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
                {
                    // While distance measuring is on the cursor is left alone, but the pan state
                    // is still set.
                    if (!videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled)
                        Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.PanDrag));

                    // Only the pan state changes here; the offsets move in MouseMove.
                    panState = PanDragState.PanDrag;
                }
                else if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed && IsZoomed)
                {
                    if (!videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled)
                        Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.PanDrag));

                    panState = PanDragState.PanDrag;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any of the handlers are logged and swallowed, so a mouse event
                // never raises an error into the UI.
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Invokes on mouse up event on video player.
        /// </summary>
        /// <param name="sender">Video player window</param>
        /// <param name="e">Mouse Eventargs</param> 
        private void VideoFrameControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The cursor and pan-state logic is shared in UpdateCursorOnMouseUp, which depends
                // on which button was released.
                UpdateCursorOnMouseUp(e);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Invokes on mouse wheel event on video player.
        /// </summary>
        /// <param name="sender">Video player window</param>
        /// <param name="e">Mouse Eventargs</param>
        private void VideoFrameControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A zero delta returns at once, so the division by Math.Abs(e.Delta) below never
            // divides by zero.
            try
            {
                // delta is positive if turned away from user else is negative
                // range: 1-10
                if (Math.Abs(e.Delta) == 0)
                {
                    return; // no changes 
                }

                // Captures the viewport centre before resizing so the zoom keeps that point
                // centred; at level 1 on 1920x1080 it is (960, 540).
                int offsetX = xOffset + viewportColumns / 2;
                int offsetY = yOffset + viewportRows / 2;

                // Only the sign of the delta counts: a positive delta lowers the level (zoom out)
                // and a negative one raises it, one step per event whatever the magnitude.
                zoomStepSize -= e.Delta / Math.Abs(e.Delta);
                // Clamps to 1..10, so extra turns at either end leave the level, and therefore the
                // viewport, unchanged.
                zoomStepSize = Math.Min(Math.Max(zoomStepSize, 1), 10);

                // Level 3 gives 1.5^2 = 2.25, so a 1920x1080 frame shows a 853x480 viewport after
                // truncation.
                double zoomFactor = Math.Pow(1.5, zoomStepSize - 1);

                // correctly update viewport dimensions
                viewportColumns = (int)(videoWidth / zoomFactor);
                // Truncation to int means the viewport can be a pixel smaller than the exact
                // ratio.
                viewportRows = (int)(videoHeight / zoomFactor);

                // correctly center the offsets
                xOffset = offsetX - viewportColumns / 2;
                // Continuing the example, the centre (960, 540) gives offsets 960-426 = 534 and
                // 540-240 = 300.
                yOffset = offsetY - viewportRows / 2;

                //set bounds for x offset
                xOffset = Math.Max(xOffset, 0);
                // The lower bound is applied first, then the upper one; because the viewport is
                // never larger than the frame, the result still stays at or above zero.
                if (xOffset + viewportColumns > videoWidth)
                {
                    xOffset = videoWidth - viewportColumns;
                }

                //set bounds for y offset
                yOffset = Math.Max(yOffset, 0);
                if (yOffset + viewportRows > videoHeight)
                {
                    yOffset = videoHeight - viewportRows;
                }

                // The player is told about the change only after the offsets are final.
                videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.PanZoom();

                // When paused, the frame window is switched to full resolution through the
                // GvPar-specific controller; other controller types skip this step.
                if (videoItemVM.VideoItem.VideoMasterController.VideoState == VideoState.Paused)
                {
                    GvParVideoMasterController videoMasterController = videoItemVM.VideoItem.VideoMasterController as GvParVideoMasterController;
                    if (videoMasterController != null)
                        videoMasterController.SetFrameWindowToFullResolution();
                }

                // Overlay refresh matches RefreshIntersectingFeatures: map features when feature
                // scan is on, marks only while paused.
                if (videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
                {
                    videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                }

                if (videoItemVM.VideoItem.VideoMasterController.VideoState == VideoState.Paused)
                {
                    videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                }

                // Updating the overview map also switches its visibility, so zooming back to level
                // 1 hides it.
                UpdateOrientationMap();

                // The cursor is chosen after the zoom so that IsZoomed reflects the new level.
                UpdateCursorOnMouseWheel();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Invokes on mouse move event on video player.
        /// </summary>
        /// <param name="sender">Video player window</param>
        /// <param name="e">Mouse Eventargs</param>
        private void VideoFrameControl_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag pans when left-button panning is allowed (as in MouseDown, plus measuring
            // off) or whenever the middle button is held.
            try
            {
                // user pan-dragging
                if ((e.LeftButton == MouseButtonState.Pressed && IsZoomed && !videoItemVM.VideoItem.VideoDigitizingController.IsEditing && !videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled && !videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled) || (e.MiddleButton == MouseButtonState.Pressed))
                {
                    // Covers a drag that starts without a matching MouseDown, such as a button
                    // pressed outside the control and dragged in.
                    if ((IsZoomed && panState != PanDragState.PanDrag))
                    {
                        if (!videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled)
                            Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.PanDrag));
                        panState = PanDragState.PanDrag;
                    }

                    // The position is taken relative to the frame control that raised the event,
                    // the same reference as prevPt.
                    currPt = e.GetPosition((IInputElement)sender);
                    double adjustAmount = 0;

                    // The gain added to the raw mouse distance depends on zoom: levels 1–3 move
                    // the viewport 1.9 times the mouse distance, level 4 about 1.33 times, and
                    // levels 5 and up half of it.
                    if (zoomStepSize >= 0 && zoomStepSize <= 3)
                    {
                        adjustAmount = 0.9;
                    }
                    else if (zoomStepSize == 4)
                    {
                        adjustAmount = 0.33;
                    }
                    else if (zoomStepSize >= 5)
                    {
                        adjustAmount = -0.5;
                    }

                    // For example, a 10-pixel move to the right at level 2 gives adjustX = 9.
                    double adjustX = adjustAmount * (currPt.X - prevPt.X);
                    double adjustY = adjustAmount * (currPt.Y - prevPt.Y);

                    // Each part is truncated separately and then subtracted, so in the example
                    // xOffset falls by 19 and the image moves with the cursor.
                    xOffset -= (int)(currPt.X - prevPt.X) + (int)(adjustX);
                    yOffset -= (int)(currPt.Y - prevPt.Y) + (int)(adjustY);

                    // ensure xOffset,yOffset,xOffset+viewportColumns,yOffset+viewportRow remains in Bound
                    xOffset = Math.Max(xOffset, 0);
                    // The same clamping as after a wheel zoom keeps the viewport inside the frame.
                    if (xOffset + viewportColumns > videoWidth)
                    {
                        xOffset = videoWidth - viewportColumns;
                    }

                    yOffset = Math.Max(yOffset, 0);
                    if (yOffset + viewportRows > videoHeight)
                    {
                        yOffset = videoHeight - viewportRows;
                    }

                    // The player is updated on every move event of a drag, not only when the drag
                    // ends.
                    videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.PanZoom();

                    UpdateOrientationMap();

                    // Re-read after the update so the next event measures its distance from this
                    // position.
                    prevPt = e.GetPosition((IInputElement)sender);
                    RefreshIntersectingFeatures();
                }
                else if (e.MiddleButton == MouseButtonState.Released)
                {
                    // Tracking the cursor while no drag is under way means the first drag event
                    // measures from a recent position instead of a stale one.
                    prevPt = e.GetPosition((IInputElement)sender);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Refreshes the VideoFeatureCollection.
        /// </summary>
        private void RefreshIntersectingFeatures()
        {
            // Called after each pan step; feature geometry is redrawn only when scanning is on,
            // and marks only while paused.
            if (videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
            {
                videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
            }

            if (videoItemVM.VideoItem.VideoMasterController.VideoState == VideoState.Paused)
            {
                videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
            }
        }

        /// <summary>
        /// Sets pan and zoom defaults.
        /// </summary>
        private void SetPanZoomDefaults()
        {
            // Level 1 with zero offsets and a viewport equal to the frame means no zoom.
            zoomStepSize = 1; // underlying video is displayed at zoomFactor = 1
            xOffset = 0;
            yOffset = 0;
            // Read once here; the controller does not read the size again later.
            videoWidth = videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Width;
            videoHeight = videoItemVM.VideoItem.VideoMasterController.VideoPlayerController.Height;
            viewportColumns = videoWidth;
            viewportRows = videoHeight;
        }

        /// <summary>
        /// Update overview map and area of interest rectangle.
        /// </summary>
        private void UpdateOrientationMap()
        {
            // Hidden first and shown only when zoomed, so the visibility always matches the
            // current level.
            IsOverviewMapVisible = Visibility.Hidden;
            if (IsZoomed)
            {
                IsOverviewMapVisible = Visibility.Visible;
            }
            // A 853-pixel viewport on a 1920-pixel frame gives 44.43 of the 100 units.
            AreaOfInterestOrientationMapWidth = (100.00 * viewportColumns) / videoWidth;
            // Height is derived from the column ratio and the full map height; for the same
            // example this is floor(56.25*853/1920) = 24.
            AreaOfInterestOrientationMapHeight = Math.Floor(fullExtentOrientationMapHeight * viewportColumns / videoWidth);
            // The origins add a fixed 4 units and are floored; xOffset 534 gives floor(4 + 27.81)
            // = 31, and yOffset 300 gives floor(4 + 15.63) = 19 for Y.
            AreaOfInterestOrientationMapOriginX = Math.Floor(4 + (100.00 * xOffset) / videoWidth);
            AreaOfInterestOrientationMapOriginY = Math.Floor(4 + (fullExtentOrientationMapHeight * yOffset) / videoHeight);
            // The margin uses the stored origin fields, which already hold the floored values set
            // just above.
            AreaOfInterestOverviewMargin = new Thickness(areaOfInterestOrientationMapOriginX, areaOfInterestOrientationMapOriginY, 0, 0);
        }

        /// <summary>
        /// Update Cursor video based on digitizing type while editing.
        /// </summary>
        private void UpdateCursorForEditingVideo()
        {
            // The ID of the active ArcMap tool is compared to a fixed identifier, and the cursor
            // override is cleared when they match.
            if (ArcMap.Application.CurrentTool != null && ArcMap.Application.CurrentTool.ID.Value.ToString() == "{9EBF3A1E-D0C0-11D0-802D-0000F8037368}")
            {
                Mouse.OverrideCursor = null;
                return;
            }

            // Measurement-line templates also clear the override; a template with no digitizing
            // type gets the Null resource cursor, and all others get the crosshair.
            if (DigitizingType.MeasurementLine == videoItemVM.VideoItem.VideoDigitizingController.GetGeometryTypeFromCurrentFeatureTemplate())
            {
                Mouse.OverrideCursor = null;
                return;
            }

            if (DigitizingType.None == videoItemVM.VideoItem.VideoDigitizingController.GetGeometryTypeFromCurrentFeatureTemplate())
            {
                Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.Null));
                return;
            }
            Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.crosshair));
        }

        /// <summary>
        /// Update Cursor on mouse up.
        /// </summary>
        private void UpdateCursorOnMouseUp(MouseButtonEventArgs e)
        {
            // Marking mode takes priority over the released button and always resets panning.
            if (videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
            {
                panState = PanDragState.None;
                Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.HighlightPoint));
            }
            else if ((e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Middle) && e.ButtonState == MouseButtonState.Released)
            {
                // When zoomed, the pan state is set to PanDrag at the end of this branch whichever
                // cursor was chosen.
                if (IsZoomed)
                {
                    if (videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled)
                    {
                        Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.measure));
                    }
                    else if (videoItemVM.VideoItem.VideoDigitizingController.IsEditing)
                    {
                        panState = PanDragState.None;
                        UpdateCursorForEditingVideo();
                    }
                    else
                    {
                        Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.Pan));
                    }
                    panState = PanDragState.PanDrag;
                }
                else
                {
                    // When not zoomed, the pan state is reset except while measuring, where it is
                    // left as it was.
                    if (videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled)
                    {
                        Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.measure));
                    }
                    else if (videoItemVM.VideoItem.VideoDigitizingController.IsEditing)
                    {
                        panState = PanDragState.None;
                        UpdateCursorForEditingVideo();
                    }
                    else
                    {
                        panState = PanDragState.None;
                        Mouse.OverrideCursor = null;
                    }
                }
            }
            else if (videoItemVM.VideoItem.VideoDigitizingController.IsEditing && !videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled && !videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled)
            {
                // Reached for other buttons or states while editing, so the editing cursor is
                // restored.
                panState = PanDragState.None;
                UpdateCursorForEditingVideo();
            }
        }

        /// <summary>
        /// Update Cursor on while mouse wheel.
        /// </summary>
        private void UpdateCursorOnMouseWheel()
        {
            // The checks run in priority order: marking, then measuring, then editing, then
            // whether the new level is zoomed.
            if (videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
            {
                panState = PanDragState.None;
                Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.HighlightPoint));
            }
            else if (videoItemVM.VideoItem.VideoDigitizingController.IsMeasureDistanceOnVideoEnabled)
            {
                Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.measure));
            }
            else if (videoItemVM.VideoItem.VideoDigitizingController.IsEditing)
            {
                panState = PanDragState.None;
                UpdateCursorForEditingVideo();
            }
            else if (IsZoomed)
            {
                Mouse.OverrideCursor = new Cursor(new MemoryStream(Resources.Pan));
                // Marks that a pan is possible at this level even before any button is pressed.
                panState = PanDragState.PanDrag;
            }
            else
            {
                Mouse.OverrideCursor = null;
                panState = PanDragState.None;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Makes a second Dispose call do nothing, so the handlers are removed only once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed because the handlers are already gone.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Both Dispose and the finalizer come through here; the flag stops repeated work.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Remove event handlers
                videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseDown -= VideoFrameControl_MouseDown;
                // The handlers are removed only when disposing, because from the finalizer the
                // frame control may already have been collected.
                videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseUp -= VideoFrameControl_MouseUp;
                videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseWheel -= VideoFrameControl_MouseWheel;
                videoItemVM.VideoPlayerWindow.VideoFrameControl.MouseMove -= VideoFrameControl_MouseMove;
            }

            // Set on both paths, so a finalizer run after Dispose does nothing.
            disposed = true;
        }

        /// <summary>
        /// Destructor of VideoPanZoomController.
        /// </summary>
        ~VideoPanZoomController()
        {
            // Passes false, so only the disposed flag is set and the event handlers are left
            // untouched.
            Dispose(false);
        }

        #endregion
    }
}
