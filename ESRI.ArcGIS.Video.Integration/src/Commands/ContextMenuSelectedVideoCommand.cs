/*
 * Builds and shows a WPF context menu for one selected video and routes each choice to that
 * video's controllers. The constructor captures the video view model, the digitized sketch points,
 * the frame corners and the digitizing type, and looks up the editor extension. Execute uses these
 * values to decide which items exist and which start enabled or checked, then opens the menu.
 * Click handlers call the video item's graphics, digitizing and master controllers and log any
 * exception instead of letting it escape. Four lazily created RelayCommands reuse the same private
 * actions and are bound as keyboard shortcuts on the menu after it opens.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Editor;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using Microsoft.Win32;

namespace ESRI.ArcGIS.Video.Integration.Commands
{
    /// <summary>
    /// Context menu command for selected video items
    /// </summary>
	public class ContextMenuSelectedVideoCommand : ICommand
    {
        /// <summary>
        /// Logger shared by all instances. Every click handler sends a caught exception here, with
        /// its message as the log text and the exception attached.
        /// </summary>
        private static readonly log4net.ILog log = ApplicationLog.GetLog(typeof(ContextMenuSelectedVideoCommand));
        /// <summary>
        /// Created on the first Execute and reused afterwards. The set of items and their enabled
        /// and checked states are therefore fixed at that first build; later calls only reopen the
        /// same menu.
        /// </summary>
        private ContextMenu rowContenxtMenu;

        /// <summary>
        /// Resolved once in the constructor. It is null when the extension lookup fails or the
        /// result is not an IEditor3, and then the sketch items are left out of the menu.
        /// </summary>
        private IEditor3 _editor;
        /// <summary>
        /// Sketch vertices supplied by the caller. The count enables Finish Sketch at 2 for
        /// polylines and 3 for polygons, and enables Delete Sketch at 1 for any digitizing type.
        /// </summary>
        private List<IPoint> _digitizedIPoints;
        /// <summary>
        /// Only tested for null. A polyline or polygon sketch can be finished only when a corner
        /// list was passed in; its contents are never read here.
        /// </summary>
        private List<System.Windows.Point> _frameCorners;
        /// <summary>
        /// Chooses the vertex minimum for Finish Sketch. None, Point and Text never enable that
        /// item.
        /// </summary>
        private DigitizingType digitizeType;
        /// <summary>
        /// Every menu action and state lookup goes through this view model, and CanExecute returns
        /// false while it is null.
        /// </summary>
        private VideoItemVM _videoItemVM;

        /// <summary>
        /// Backing fields for the four shortcut commands. Each one stays null until the matching
        /// public property is first read.
        /// </summary>
        private ICommand clearMarksGraphicsCommand;
        private ICommand refreshGraphicsCommand;
        private ICommand zoomToSelectedVideoCommand;
        private ICommand zoomToSelectedVideoFrameOutlineCommand;

        /// <summary>
        /// Stores the list references as given, with no checks. Execute reads the lists only when
        /// the menu is first built, so changes the caller makes before then are still seen.
        /// </summary>
        public ContextMenuSelectedVideoCommand(VideoItemVM video, List<IPoint> points, List<System.Windows.Point> cornerPoints, DigitizingType type)
        {
            _videoItemVM = video;
            // The as-cast yields null instead of throwing when no extension has this name or the
            // extension is not an IEditor3.
            _editor = ArcMap.Application.FindExtensionByName("ESRI Object Editor") as IEditor3;
            _digitizedIPoints = points;
            _frameCorners = cornerPoints;
            digitizeType = type;
        }

        #region ICommand Members

        /// <summary>
        /// Depends only on whether a view model was supplied. Items that need more state are
        /// enabled or disabled one by one inside Execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (_videoItemVM != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Forwarded to WPF's CommandManager.RequerySuggested. Bound controls re-query CanExecute
        /// whenever WPF raises its general requery events, not when anything in this class changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// The parameter is ignored. The first call builds the whole menu from the constructor
        /// state, and every call, including the first, opens it and adds the shortcut bindings.
        /// </summary>
        public void Execute(object parameter)
        {
            if (rowContenxtMenu == null)
            {
                rowContenxtMenu = new ContextMenu();
                rowContenxtMenu.UseLayoutRounding = true;

                // The sketch items appear only while an edit session is active. Outside editing
                // the menu starts directly with the two zoom items.
                if ((_editor != null) && (_editor.EditState == esriEditState.esriStateEditing))
                {
                    //finish sketch
                    bool finishSketch = false;
                    // These three types have no multi-vertex sketch to complete, so they are
                    // handled before the switch.
                    if (digitizeType == DigitizingType.None
                        || digitizeType == DigitizingType.Point
                        || digitizeType == DigitizingType.Text)
                        finishSketch = false;
                    else
                    {
                        switch (digitizeType)
                        {
                            case DigitizingType.Polyline:
                                // Example: a polyline with 2 vertices and a non-null corner list
                                // enables the item. With 1 vertex, or with null corners, it stays
                                // disabled.
                                if ((_digitizedIPoints.Count >= 2) && (_frameCorners != null))
                                    finishSketch = true;
                                else
                                    finishSketch = false;
                                break;
                            case DigitizingType.Polygon:
                                // A polygon needs 3 vertices, one more than a polyline, and the
                                // same non-null corner list.
                                if ((_digitizedIPoints.Count >= 3) && (_frameCorners != null))
                                    finishSketch = true;
                                else
                                    finishSketch = false;
                                break;
                            // Any other digitizing type leaves Finish Sketch disabled.
                            default:
                                finishSketch = false;
                                break;
                        }
                    }
                    // The item is always added while editing and is only greyed out when finishing
                    // is not possible, so the layout of the menu does not shift.
                    MenuItem finishSketchItem = new MenuItem
                    {
                        Name = "FinishSketchItem",
                        Header = "Finish Sketch",
                        ToolTip = "Complete the current edit operation",
                        Icon = new Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/EditingSketchFinish16.png"))
                        },
                        IsEnabled = finishSketch
                    };
                    finishSketchItem.Click += finishSketchItem_Click;
                    rowContenxtMenu.Items.Add(finishSketchItem);

                    //clear sketch
                    bool deleteSketch = false;
                    // A single vertex of any sketch type is enough to offer deleting the sketch.
                    if (_digitizedIPoints.Count >= 1)
                        deleteSketch = true;
                    else
                        deleteSketch = false;

                    MenuItem deleteSketchItem = new MenuItem
                    {
                        Name = "DeleteSketchItem",
                        Header = "Delete Sketch",
                        ToolTip = "Delete the edit sketch",
                        Icon = new Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/EditingFixErrorTool16.png"))
                        },
                        IsEnabled = deleteSketch
                    };
                    deleteSketchItem.Click += deleteSketchItem_Click;
                    rowContenxtMenu.Items.Add(deleteSketchItem);

                    // Separates the editing group from the view and playback items that follow; it
                    // is added only when that group is shown.
                    rowContenxtMenu.Items.Add(new Separator());
                }

                //zoom
                MenuItem zoomItem = new MenuItem
                {
                    Name = "ZoomToItem",
                    Header = "_Zoom",
                    InputGestureText = "Ctrl+Z",
                    ToolTip = "Zoom to the map location of the video",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/ZoomGeneric_B_16.png"))
                    }
                };
                // The item's InputGestureText only displays Ctrl+Z. The working shortcut is the
                // KeyBinding added after the menu opens.
                zoomItem.Click += zoomItem_Click;
                rowContenxtMenu.Items.Add(zoomItem);

            // Same zoom as the item above but limited to the frame outline graphic. Its
            // Ctrl+Shift+Z text is also display only.
            MenuItem zoomFrameOutlineItem = new MenuItem
                {
                    Name = "ZoomToFrameOutlineItem",
                    Header = "_Zoom To Frame",
                    InputGestureText = "Ctrl+Shift+Z",
                    ToolTip = "Zoom to the map location of the video's current frame",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/ZoomGeneric16.png"))
                    }
                };
                zoomFrameOutlineItem.Click += zoomFrameOutlineItem_Click;
                rowContenxtMenu.Items.Add(zoomFrameOutlineItem);

                //track
                bool followTrackEnabled = false;
                // Follow shows as checked when any of the three follow modes is on. The click
                // handler uses the same test to choose between disabling and enabling follow.
                if (_videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterFollowEnabled
                    || _videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineFollowEnabled
                    || _videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionFollowEnabled)
                {
                    followTrackEnabled = true;
                }
                MenuItem followItem = new MenuItem
                {
                    Name = "FollowItem",
                    Header = "Follow",
                    ToolTip = "Continuously center the map display on the video",
                    IsChecked = followTrackEnabled,
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/FollowTrack16.png"))
                    }
                };
                followItem.Click += followItem_Click;
                rowContenxtMenu.Items.Add(followItem);

                //key frames only
                bool keyFramesOnlyEnabled = _videoItemVM.VideoItem.VideoMasterController.KeyFramesOnly;
                // The checked state copies the master controller's KeyFramesOnly flag as it stood
                // when the menu was built.
                MenuItem keyFramesOnlyItem = new MenuItem
                {
                    Name = "KeyFramesOnlyItem",
                    Header = "Key Frames Only",
                    ToolTip = "Play the video using only key frames",
                    IsChecked = keyFramesOnlyEnabled,
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/KeyFramesOnlyNeutral16.png")),
                        Height = 16,
                        Width = 16
                    }
                };
                keyFramesOnlyItem.Click += keyFramesOnlyItem_Click;
                rowContenxtMenu.Items.Add(keyFramesOnlyItem);

                rowContenxtMenu.Items.Add(new Separator());

                //ClearAllMarksAndGraphics
                MenuItem ClearMarksGraphicsItem = new MenuItem
                {
                    Name = "ClearMarksGraphicsItem",
                    Header = "Remove Marks",
                    InputGestureText = "Ctrl+R",
                    ToolTip = "Remove marks from the map and video",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/ClearAllMarksAndGraphics16.png"))
                    }
                };
                // Shares ClearMarksGraphics with the Ctrl+R binding, so a click and the shortcut
                // do the same work.
                ClearMarksGraphicsItem.Click += ClearMarksGraphicsItem_Click;
                rowContenxtMenu.Items.Add(ClearMarksGraphicsItem);

                //save marks
                MenuItem saveMapGraphicsToFeatureClassItem = new MenuItem
                {
                    Name = "SaveMapGraphicsToFeatureClassItem",
                    Header = "Save Marks...",
                    ToolTip = "Save marks to a geodatabase feature class",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/SaveMarkToFeatureClass16.png"))
                    }
                };
                // Saving is left entirely to the graphics controller; this item only forwards the
                // click and logs any failure.
                saveMapGraphicsToFeatureClassItem.Click += saveMapGraphicsToFeatureClassItem_Click;
                rowContenxtMenu.Items.Add(saveMapGraphicsToFeatureClassItem);

                rowContenxtMenu.Items.Add(new Separator());

                //show
                MenuItem ShowVideoMapGraphicsItem = new MenuItem
                {
                    Name = "ShowVideoMapGraphicsItem",
                    Header = "Show Graphics",
                    ToolTip = "Show all graphics for this video (platform, frame center, frame outline, and field of view)",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/LayerGraphics16.png")),
                        Height = 16,
                        Width = 16
                    }
                };
                // Show and Hide are two separate items that are never disabled, so either one can
                // be chosen in any graphics state.
                ShowVideoMapGraphicsItem.Click += ShowVideoMapGraphicsItem_Click;
                rowContenxtMenu.Items.Add(ShowVideoMapGraphicsItem);
                
                //hide
                MenuItem HideVideoMapGraphicsItem = new MenuItem
                {
                    Name = "HideVideoMapGraphicsItem",
                    Header = "Hide Graphics",
                    ToolTip = "Hide all graphics for this video (platform, frame center, frame outline, and field of view)",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/LayerGraphicsNotVisible16.png")),
                        Height = 16,
                        Width = 16
                    }
                };
                HideVideoMapGraphicsItem.Click += HideVideoMapGraphicsItem_Click;
                rowContenxtMenu.Items.Add(HideVideoMapGraphicsItem);

                //RefreshGraphics
                MenuItem RefrehGraphicsItem = new MenuItem
                {
                    Name = "RefrehGraphicsItem",
                    Header = "Refresh Graphics",
                    InputGestureText = "Ctrl+G",
                    ToolTip = "Refresh all graphics for this video (platform, frame center, frame outline, and field of view)",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/GenericRefresh_C_16.png")),
                        Height = 16,
                        Width = 16
                    }
                };
                // Uses the same RefreshGraphics action as the Ctrl+G binding.
                RefrehGraphicsItem.Click += RefrehGraphicsItem_Click;
                rowContenxtMenu.Items.Add(RefrehGraphicsItem);
                // The two mosaic items use the mosaic controller's own commands instead of Click
                // handlers. WPF enables them through those commands' CanExecute, and the Mosaic
                // Frames check mark is read once, at build time.
                rowContenxtMenu.Items.Add(new MenuItem { Header = "Mosaic Frames", ToolTip = "Start or stop adding the video's frames to a mosaic dataset", IsChecked = _videoItemVM.VideoMosaicController.IsMosaickingEnabled, Command = _videoItemVM.VideoMosaicController.StartStopMosaickingCommand });
                rowContenxtMenu.Items.Add(new MenuItem { Header = "Load Mosaic Layer", ToolTip = "Add the mosaic dataset to the map", Command = _videoItemVM.VideoMosaicController.LoadMosaicLayerCommand });

                rowContenxtMenu.Items.Add(new Separator());

                //initialPlayerSize
                MenuItem resetVideoToDefaultSizeItem = new MenuItem
                {
                    Name = "ResetVideoToDefaultSizeItem",
                    Header = "Initial Player Size",
                    ToolTip = "Fit the video player to its initial display size",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/Generic_Screen16.png")),
                        Height = 16,
                        Width = 16
                    }
                };
                // Both sizing handlers redraw the overlays after resizing; see the handlers below.
                resetVideoToDefaultSizeItem.Click += resetVideoToDefaultSize_Click;
                rowContenxtMenu.Items.Add(resetVideoToDefaultSizeItem);

                //fitVideoPlayerToVideo
                MenuItem resetVideoToMaxSizeItem = new MenuItem
                {
                    Header = "Fit Player To Video",
                    ToolTip = "Fit the video player to the video",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/Full_Screen16.png")),
                        Height = 16,
                        Width = 16
                    }
                };
                resetVideoToMaxSizeItem.Click += resetVideoToMaxSize_Click;
                rowContenxtMenu.Items.Add(resetVideoToMaxSizeItem);

                rowContenxtMenu.Items.Add(new Separator());

                // Bookmarks apply only to recorded video. For a live stream the item is left out
                // entirely rather than shown disabled.
                if (!_videoItemVM.VideoItem.VideoItemInfo.IsLiveStream)
                {
                    //OpenBookmarksEditor
                    MenuItem openBookmarksEditor = new MenuItem
                    {
                        Name = "OpenBookmarksItem",
                        Header = "Manage Bookmarks...",
                        ToolTip = "Open the bookmark manager",
                        Icon = new Image
                        {
                            Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/BookmarksManage16.png"))
                        }
                    };
                    openBookmarksEditor.Click += openBookmarks_Click;
                    rowContenxtMenu.Items.Add(openBookmarksEditor);
                }

                //metadata
                MenuItem openMetadataWindow = new MenuItem
                {
                    Name = "OpenVideoMetadataWindowItem",
                    Header = "Metadata...",
                    ToolTip = "Open the metadata window",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/MetadataDocument16.png"))
                    }
                };
                openMetadataWindow.Click += openMetadataWindow_Click;
                rowContenxtMenu.Items.Add(openMetadataWindow);

                //properties
                MenuItem openPropertiesWindow = new MenuItem
                {
                    Name = "OpenVideoPropertiesWindowItem",
                    Header = "Properties...",
                    ToolTip = "Open the properties window",
                    Icon = new Image
                    {
                        Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/TableSummary16.png"))
                    }
                };
                openPropertiesWindow.Click += openPropertiesWindow_Click;
                rowContenxtMenu.Items.Add(openPropertiesWindow);
            }

            // Runs on every Execute, including calls that reuse the cached menu.
            rowContenxtMenu.IsOpen = true;

            //Add keyboard short cuts for the context menu
            rowContenxtMenu.InputBindings.Add(new KeyBinding(ClearMarksGraphicsCommand, Key.R, ModifierKeys.Control));
            // The bindings sit on the menu itself, so WPF handles these keys only while keyboard
            // focus is inside the menu. Reading each command property creates its RelayCommand on
            // first use; Ctrl+R is bound on the line above.
            rowContenxtMenu.InputBindings.Add(new KeyBinding(RefreshGraphicsCommand, Key.G, ModifierKeys.Control));
            rowContenxtMenu.InputBindings.Add(new KeyBinding(ZoomToSelectedVideoCommand, Key.Z, ModifierKeys.Control));
            // KeyBinding matches the exact set of modifiers, so Ctrl+Shift+Z reaches the
            // frame-outline zoom and not the Ctrl+Z zoom.
            rowContenxtMenu.InputBindings.Add(new KeyBinding(ZoomToSelectedVideoFrameOutlineCommand, Key.Z, ModifierKeys.Control | ModifierKeys.Shift));
        }

        #endregion

        /// <summary>
        /// Shared by the menu click and Ctrl+R. It removes marks from both the map and the video,
        /// then redraws intersecting map geometry on the video when feature scan is enabled; the
        /// marks themselves are not drawn back.
        /// </summary>
        private void ClearMarksGraphics()
        {
            _videoItemVM.VideoItem.VideoDigitizingController.ClearMarksFromMap();
            _videoItemVM.VideoItem.VideoDigitizingController.ClearMarksFromVideo();

            if (_videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
            {
                _videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
            }
        }

        /// <summary>
        /// Every graphic info and every digitizing graphic is dropped first. The video overlays are
        /// rebuilt only while a video is loaded, so once it has stopped the graphics stay empty
        /// until something else redraws them.
        /// </summary>
        private void RefreshGraphics()
        {
            // Both clears run in every video state; only the redraw below depends on the video not
            // being stopped.
            _videoItemVM.VideoItem.VideoGraphicsController.RemoveAllGraphicInfos();
            _videoItemVM.VideoItem.VideoDigitizingController.ClearAllGraphics();

            // Overlays are redrawn only while a video is loaded. Once it has stopped nothing is drawn back.
            if (_videoItemVM.VideoItem.VideoMasterController.VideoState != VideoState.Stopped)
            {
                // Feature scan and marking are checked independently, so either overlay, both or
                // neither is drawn back.
                if (_videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
                {
                    _videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                }
                if (_videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
                {
                    _videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                }
                
            }
        }

        private void ZoomToSelectedVideo()
        {
            // Shared by the Zoom click and Ctrl+Z. The zoom covers all of the video's visible
            // graphics and passes no type filter.
            _videoItemVM.VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2,2); 
        }

        private void ZoomToSelectedVideoFrameOutline()
        {
            // A one-entry filter list, so the zoom uses only the frame outline graphic with the
            // same two numeric arguments as the full zoom.
            List<GraphicInfoType> frameOnly = new List<GraphicInfoType>();
            frameOnly.Add(GraphicInfoType.FrameOutline); 
            _videoItemVM.VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2, 2, frameOnly); 
        }

        #region Context Menu Actions

        /// <summary>
        /// Every click handler follows this pattern: one call into the controllers, and any
        /// exception is logged with its message instead of reaching WPF's event routing. The
        /// keyboard shortcuts call the private actions through RelayCommands, so this try/catch
        /// covers clicks only.
        /// </summary>
        void ClearMarksGraphicsItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ClearMarksGraphics(); 
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void deleteSketchItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reachable only when the menu was built during an edit session with at least one
                // vertex, because the item is disabled otherwise.
                _videoItemVM.VideoItem.VideoDigitizingController.DeleteEditSketch();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void finishSketchItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Enabled only when the vertex count and corner rules in Execute were met at build
                // time.
                _videoItemVM.VideoItem.VideoDigitizingController.FinishEditSketch();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void followItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns without changing anything when there is no graphics info. Any exception
                // from the lookup is caught below.
                if (_videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo == null)
                    return;

                IVideoGraphicsInfo vgi = _videoItemVM.VideoItem.VideoGraphicsController.VideoGraphicsInfo;

                // If any one of the three follow modes is on, DisableFollow is called. Only when
                // all three are off does EnableFollow turn following on.
                if (vgi.IsFrameCenterFollowEnabled || vgi.IsFrameOutlineFollowEnabled || vgi.IsPlatformPositionFollowEnabled)
                {
                    _videoItemVM.VideoItem.VideoGraphicsController.DisableFollow();
                }
                else
                {
                    _videoItemVM.VideoItem.VideoGraphicsController.EnableFollow();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void keyFramesOnlyItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does nothing when there is no player controller, so the flag is toggled only
                // while a player exists.
                if (_videoItemVM.VideoItem.VideoMasterController.VideoPlayerController == null)
                    return;

                // Reads the current flag and writes its negation. Example: true becomes false, and
                // the menu's check mark updates only if the menu is rebuilt.
                bool playKeyFramesOnly = !_videoItemVM.VideoItem.VideoMasterController.KeyFramesOnly;
                _videoItemVM.VideoItem.VideoMasterController.KeyFramesOnly = playKeyFramesOnly;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void HideVideoMapGraphicsItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hiding is delegated wholly to the graphics controller; this handler adds only
                // the logging.
                _videoItemVM.VideoItem.VideoGraphicsController.HideGraphics();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void openBookmarks_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The foreach casts every tab item to TabItem, so an item of another type throws
                // and the exception is logged below.
                foreach (TabItem ti in _videoItemVM.VideoPropertyWindow.VideoPropertiesTab.Items)
                {
                    // The tab name must match exactly. If no tab matches, nothing is selected and
                    // the window is not shown.
                    if (ti.Name == "Bookmarks")
                    {
                        _videoItemVM.VideoPropertyWindow.VideoPropertiesTab.SelectedItem = ti;
                        _videoItemVM.VideoPropertyWindow.Show();
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void openPropertiesWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opening the window, and choosing which tab is shown, is left to the view model,
                // unlike the bookmarks handler, which selects a tab itself.
                _videoItemVM.OpenSelectedVideoPropertyWindow();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void openMetadataWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The metadata window is opened wholly by the view model.
                _videoItemVM.OpenSelectedVideoMetadataWindow();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void RefrehGraphicsItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Calls the same RefreshGraphics used by the Ctrl+G binding, wrapped in the
                // logging try/catch.
                RefreshGraphics(); 
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void resetVideoToDefaultSize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // After resizing, the overlays are redrawn for a video that is not stopped, using
                // the same feature scan and marking checks as RefreshGraphics but without clearing
                // any graphics first.
                _videoItemVM.SetVideoPlayerWindowToDefaultSize();

                if (_videoItemVM.VideoItem.VideoMasterController.VideoState != VideoState.Stopped)
                {
                    if (_videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
                    {
                        _videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                    }
                    if (_videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
                    {
                        _videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        /// <summary>
        /// Same flow as the default-size handler, except the player window is sized to the video's
        /// maximum resolution before the overlays are redrawn.
        /// </summary>
        void resetVideoToMaxSize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _videoItemVM.SetVideoPlayerWindowToMaxResolution();
                _videoItemVM.SetVideoPlayerWindowToMaxResolution();
                if (_videoItemVM.VideoItem.VideoMasterController.VideoState != VideoState.Stopped)
                {
                    if (_videoItemVM.VideoItem.VideoDigitizingController.IsFeatureScanEnabled)
                    {
                        _videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                    }
                    if (_videoItemVM.VideoItem.VideoDigitizingController.IsMarkingEnabled)
                    {
                        _videoItemVM.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void ShowVideoMapGraphicsItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Counterpart of the hide handler; the graphics controller decides which graphics
                // become visible.
                _videoItemVM.VideoItem.VideoGraphicsController.ShowGraphics();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void saveMapGraphicsToFeatureClassItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All of the save work is done in the graphics controller; any error it throws
                // ends up in the log.
                _videoItemVM.VideoItem.VideoGraphicsController.SaveMarksToFeatureClass();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void zoomItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu-click path for ZoomToSelectedVideo; Ctrl+Z reaches the same method
                // through the RelayCommand.
                ZoomToSelectedVideo(); 
            }
            catch (Exception ex)
            {
                log.Error(ex.Message,ex);
            }
        }

        void zoomFrameOutlineItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu-click path for the frame-outline zoom; Ctrl+Shift+Z reaches the same
                // method through the RelayCommand.
                ZoomToSelectedVideoFrameOutline();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        #endregion

        /// <summary>
        /// Created once on first read and cached in its backing field. Execute reads it each time
        /// it opens the menu to build the Ctrl+R binding.
        /// </summary>
        public ICommand ClearMarksGraphicsCommand
        {
            get
            {
                if (clearMarksGraphicsCommand == null)
                {
                    clearMarksGraphicsCommand = new RelayCommand(() => ClearMarksGraphics(), () => CanClearMarksGraphics());
                }
                return clearMarksGraphicsCommand;
            }
        }

        /// <summary>
        /// Always true, so Ctrl+R is never disabled by this command.
        /// </summary>
        private bool CanClearMarksGraphics()
        {
            return true;
        }

        /// <summary>
        /// Lazily created like the other shortcut commands and bound to Ctrl+G.
        /// </summary>
        public ICommand RefreshGraphicsCommand
        {
            get
            {
                if (refreshGraphicsCommand == null)
                {
                    refreshGraphicsCommand = new RelayCommand(() => RefreshGraphics(), () => CanRefreshGraphics());
                }
                return refreshGraphicsCommand;
            }
        }

        /// <summary>
        /// Always true, so the refresh shortcut never reports itself disabled.
        /// </summary>
        private bool CanRefreshGraphics()
        {
            return true;
        }

        /// <summary>
        /// Lazily created and bound to Ctrl+Z; it runs the same zoom as the Zoom item.
        /// </summary>
        public ICommand ZoomToSelectedVideoCommand
        {
            get
            {
                if (zoomToSelectedVideoCommand == null)
                {
                    zoomToSelectedVideoCommand = new RelayCommand(() => ZoomToSelectedVideo(), () => CanZoomToSelectedVideo());
                }
                return zoomToSelectedVideoCommand;
            }
        }

        /// <summary>
        /// Always true; the zoom itself runs even when no graphics are visible.
        /// </summary>
        private bool CanZoomToSelectedVideo()
        {
            return true;
        }


        /// <summary>
        /// Lazily created and bound to Ctrl+Shift+Z; it runs the frame-outline-only zoom.
        /// </summary>
        public ICommand ZoomToSelectedVideoFrameOutlineCommand
        {
            get
            {
                if (zoomToSelectedVideoFrameOutlineCommand == null)
                {
                    zoomToSelectedVideoFrameOutlineCommand = new RelayCommand(() => ZoomToSelectedVideoFrameOutline(), () => CanZoomToSelectedVideoFrameOutline());
                }
                return zoomToSelectedVideoFrameOutlineCommand;
            }
        }

        /// <summary>
        /// Always true, so the shortcut stays available in every state.
        /// </summary>
        private bool CanZoomToSelectedVideoFrameOutline()
        {
            return true;
        }
    }
}
