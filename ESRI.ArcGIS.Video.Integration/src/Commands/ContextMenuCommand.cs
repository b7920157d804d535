/*
 * Builds and opens a right-click menu for the video currently selected in a MasterVideoVM, and
 * exposes zoom and remove actions as reusable commands. The class is itself a WPF ICommand:
 * CanExecute requires a non-empty video list and a selection, and Execute assembles a fresh
 * ContextMenu whose items send clicks to private handlers. Each handler forwards to the selected
 * video's view model or its controllers, catching and logging any exception. Three lazily created
 * RelayCommand properties wrap the zoom, frame-outline zoom and delete actions, and Execute binds
 * them to keyboard shortcuts on the menu. All state these paths share is read through the single
 * MasterVideoVM passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.ViewModel;

namespace ESRI.ArcGIS.Video.Integration.Commands {
    #region ContextMenuCommand

    /// <summary>
    /// Implements ICommand directly so a view can bind it to a command source; once invoked,
    /// Execute both shows the menu and wires up the shortcut keys.
    /// </summary>
    public class ContextMenuCommand : ICommand {

        /// <summary>
        /// One logger shared by all instances and named after this class; every click handler
        /// reports caught exceptions through it at error level.
        /// </summary>
        private static log4net.ILog log = ApplicationLog.GetLog(typeof(ContextMenuCommand));

        /// <summary>
        /// Holds the menu built by the most recent Execute call; each call replaces it, and an old
        /// menu is never reused.
        /// </summary>
        private ContextMenu rowContenxtMenu;

        /// <summary>
        /// The view model every method reads from: Videos and SelectedVideo for the enablement
        /// checks, and SelectedVideo's windows and controllers for the actions. It is assigned once
        /// in the constructor and never changed.
        /// </summary>
        private MasterVideoVM masterVideoVM;

        // --------------------------------------------------------------------

        private ICommand deleteSelectedVideoCommand;
        /// <summary>
        /// Backing fields for the command properties below; each stays null until its property is
        /// first read, then holds the same RelayCommand for the lifetime of this object.
        /// </summary>
        private ICommand zoomToSelectedVideoCommand;
        private ICommand zoomToSelectedVideoFrameOutlineCommand;
        // --------------------------------------------------------------------

        #region public ContextMenuCommand(MasterVideoVM master)

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuCommand"/> class.
        /// </summary>
        /// <param name="master">The master.</param>
        public ContextMenuCommand(MasterVideoVM master) {
            // The reference is stored without a null check; a null master would surface later as a
            // NullReferenceException in CanExecute, which WPF calls whenever it requeries.
            this.masterVideoVM = master;
        }

        #endregion

        // --------------------------------------------------------------------

        #region Command implementation

        #region public bool CanExecute(object parameter)

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.</param>
        /// <returns>true if this command can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter) {
            // Both conditions must hold: with a Videos.Count of 0, or with no SelectedVideo, this
            // returns false and a bound command source stays disabled. Execute depends on this,
            // because it reads SelectedVideo.VideoItem without checking for null.
            if (masterVideoVM.Videos.Count > 0 && masterVideoVM.SelectedVideo != null) {
                return true;
            }

            return false;
        }

        #endregion

        #region public event EventHandler CanExecuteChanged

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged {
            // Handlers are attached to CommandManager.RequerySuggested rather than stored here, so
            // WPF polls CanExecute again on its own triggers, such as focus and keyboard changes,
            // and this class never raises the event itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion

        #region public void Execute(object parameter)

        /// <summary>
        /// Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the command.
        /// If the command does not require data to be passed, this object can be set to null.</param>
        public void Execute(object parameter) {
            // A new menu is built on every invocation so its items match the video selected at
            // that moment; the previous menu is just released from the field.
            if (rowContenxtMenu != null) {
                rowContenxtMenu = null;
            }

            rowContenxtMenu = new ContextMenu();
            
            // Snaps the menu's layout to whole device pixels, which keeps the 16-pixel icons from
            // blurring at fractional offsets.
            rowContenxtMenu.UseLayoutRounding = true;


            // Open video image
            MenuItem mnuOpenVideoPlayerWindow=new MenuItem();
            
            Image openVideoImg = new Image();
            // The pack URI loads the icon from resources compiled into the
            // ESRI.ArcGIS.Video.Common assembly, as every other item does. Only this icon gets an
            // explicit 16 by 16 size; the others take the size of their bitmap.
            openVideoImg.Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/VideoAddIn_16x16.png", UriKind.RelativeOrAbsolute));
            openVideoImg.Height = 16;
            openVideoImg.Width = 16;

            mnuOpenVideoPlayerWindow.Name = "OpenVideoPlayerWindowItem";
            mnuOpenVideoPlayerWindow.Icon = openVideoImg;
            mnuOpenVideoPlayerWindow.Header = "Open...";
            mnuOpenVideoPlayerWindow.ToolTip = "Open the video player";
            // The handler is attached to this new MenuItem instance, and the menu is rebuilt on
            // every call, so handlers do not pile up across invocations.
            mnuOpenVideoPlayerWindow.Click += openVideoPlayerWindow_Click;

            rowContenxtMenu.Items.Add(mnuOpenVideoPlayerWindow);

            // Zoom item/image
            MenuItem mnuZoomToSelectedVideo = new MenuItem();

            Image imgZoomToSelectedVideo = new Image();
            imgZoomToSelectedVideo.Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/ZoomGeneric_B_16.png", UriKind.RelativeOrAbsolute));

            mnuZoomToSelectedVideo.Name = "ZoomToItem";
            mnuZoomToSelectedVideo.Header = "Zoom";
            // InputGestureText only displays the shortcut beside the header; the key works because
            // of the KeyBinding added to the menu at the end of Execute.
            mnuZoomToSelectedVideo.InputGestureText = "Ctrl+Z";
            mnuZoomToSelectedVideo.Icon = imgZoomToSelectedVideo;
            mnuZoomToSelectedVideo.ToolTip = "Zoom to the map location of the video";
            mnuZoomToSelectedVideo.Click += zoomItem_Click;

            rowContenxtMenu.Items.Add(mnuZoomToSelectedVideo);

            // Zoom item to current frame/image
            MenuItem mnuZoomToSelectedVideoFrameOutline = new MenuItem();

            Image imgZoomToSelectedVideoFrameOutline = new Image();
            imgZoomToSelectedVideoFrameOutline.Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/ZoomGeneric16.png", UriKind.RelativeOrAbsolute));

            mnuZoomToSelectedVideoFrameOutline.Name = "ZoomToItemFrameOutline";
            mnuZoomToSelectedVideoFrameOutline.Header = "Zoom To Frame";
            mnuZoomToSelectedVideoFrameOutline.InputGestureText = "Ctrl+Shift+Z";
            mnuZoomToSelectedVideoFrameOutline.Icon = imgZoomToSelectedVideoFrameOutline;
            mnuZoomToSelectedVideoFrameOutline.ToolTip = "Zoom to the map location of the video's current frame";
            mnuZoomToSelectedVideoFrameOutline.Click += zoomItemFrameOutline_Click;

            rowContenxtMenu.Items.Add(mnuZoomToSelectedVideoFrameOutline);


            #region .....

            // The first separator divides the open and zoom items from the bookmarks, metadata and
            // properties items.
            rowContenxtMenu.Items.Add(new Separator());


            // The bookmarks entry is added only when the selected video is not a live stream.
            // Counting both separators, the menu has nine entries for a recorded video and eight
            // for a live stream.
            if (masterVideoVM.SelectedVideo.VideoItem.VideoItemInfo.IsLiveStream == false) {
                // Open bookmarks image
                MenuItem mnuOpenBookmarksWindow = new MenuItem();

                Image openBookmarksWindowImg = new Image();
                openBookmarksWindowImg.Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/BookmarksManage16.png", UriKind.RelativeOrAbsolute));

                mnuOpenBookmarksWindow.Name = "OpenBookmarksItem";
                mnuOpenBookmarksWindow.Icon = openBookmarksWindowImg;
                mnuOpenBookmarksWindow.Header = "Manage Bookmarks...";
                mnuOpenBookmarksWindow.ToolTip = "Open the bookmark manager";
                mnuOpenBookmarksWindow.Click += openBookmarks_Click;

                rowContenxtMenu.Items.Add(mnuOpenBookmarksWindow);
            }


            // Open metadata image
            MenuItem mnuMetadataWindow = new MenuItem();

            Image openMetadataWindowImg = new Image();
            openMetadataWindowImg.Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/MetadataDocument16.png", UriKind.RelativeOrAbsolute));

            mnuMetadataWindow.Name = "OpenVideoMetadataWindowItem";
            mnuMetadataWindow.Icon = openMetadataWindowImg;
            mnuMetadataWindow.Header = "Metadata...";
            mnuMetadataWindow.ToolTip = "Open the metadata window";
            mnuMetadataWindow.Click += openMetadataWindow_Click;

            rowContenxtMenu.Items.Add(mnuMetadataWindow);



            // Open properties image
            MenuItem mnuOpenPropertiestWindow = new MenuItem();

            Image openPropertiestWindowImg = new Image();
            openPropertiestWindowImg.Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/TableSummary16.png", UriKind.RelativeOrAbsolute));

            mnuOpenPropertiestWindow.Name = "OpenVideoPropertiesWindowItem";
            mnuOpenPropertiestWindow.Icon = openPropertiestWindowImg;
            mnuOpenPropertiestWindow.Header = "Properties...";
            mnuOpenPropertiestWindow.ToolTip = "Open the properties window";
            mnuOpenPropertiestWindow.Click += openPropertiesWindow_Click;

            rowContenxtMenu.Items.Add(mnuOpenPropertiestWindow);





            // The second separator sets the Remove item apart, and Remove is always the last
            // entry.
            rowContenxtMenu.Items.Add(new Separator());



            #endregion





            // Delete item/image
            MenuItem mnuDelete = new MenuItem();

            Image deleteImg = new Image();
            deleteImg.Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/GenericDeleteBlack16.png", UriKind.RelativeOrAbsolute));


            mnuDelete.Name = "RemoveVideoItem";
            mnuDelete.Icon = deleteImg;
            mnuDelete.Header = "Remove";
            mnuDelete.InputGestureText = "Ctrl+D";
            mnuDelete.ToolTip = "Remove the selected video";
            mnuDelete.Click += deleteItem_Click;

            rowContenxtMenu.Items.Add(mnuDelete);

            



            // Setting IsOpen displays the popup at once; here the menu is not assigned to any
            // control's ContextMenu property, so nothing else opens it.
            rowContenxtMenu.IsOpen = true;




            // Reading the three command properties creates their RelayCommands on first use and
            // returns the cached ones after that. Ctrl+Z and Ctrl+Shift+Z differ only by Shift, so
            // the two zoom gestures stay distinct. The bindings go into this menu's own
            // InputBindings collection, so each new menu gets its own set.
            rowContenxtMenu.InputBindings.Add(new KeyBinding(ZoomToSelectedVideoCommand, Key.Z, ModifierKeys.Control));
            rowContenxtMenu.InputBindings.Add(new KeyBinding(ZoomToSelectedVideoFrameOutlineCommand, Key.Z, ModifierKeys.Control | ModifierKeys.Shift));
            rowContenxtMenu.InputBindings.Add(new KeyBinding(DeleteSelectedVideoCommand, Key.D, ModifierKeys.Control));
        }

        #endregion

        #endregion

        // --------------------------------------------------------------------

        #region private void ClearAllMapGraphicsItem_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Clears all map graphics item_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ClearAllMapGraphicsItem_Click(object sender, RoutedEventArgs e) {
            // The graphics controller removes its graphic infos first, and then the digitizing
            // controller clears its own graphics; both belong to the selected video's item. Any
            // exception, including one from a null SelectedVideo, is logged and not passed up to
            // the WPF event dispatcher.
            try {
                masterVideoVM.SelectedVideo.VideoItem.VideoGraphicsController.RemoveAllGraphicInfos();
                masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.ClearAllGraphics();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void deleteItem_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Deletes the item_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void deleteItem_Click(object sender, RoutedEventArgs e) {
            // Calls the same DeleteSelectedVideo method that the Ctrl+D command runs, so the click
            // and the shortcut act alike; this click path does not call CanDeleteSelectedVideo
            // first.
            try {
                DeleteSelectedVideo();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }

        }

        #endregion

        #region private void openBookmarks_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Opens the bookmarks_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void openBookmarks_Click(object sender, RoutedEventArgs e) {
            try {
                // Scans the tabs of the selected video's properties window for the first TabItem
                // whose Name is "Bookmarks", selects it, and only then shows the window, so the
                // window opens on that tab. If no tab matches, nothing is shown. An item that is
                // not a TabItem makes the foreach cast throw InvalidCastException, which the catch
                // logs.
                foreach (TabItem item in masterVideoVM.SelectedVideo.VideoPropertyWindow.VideoPropertiesTab.Items) {
                    if (item.Name == "Bookmarks") {
                        masterVideoVM.SelectedVideo.VideoPropertyWindow.VideoPropertiesTab.SelectedItem = item;
                        masterVideoVM.SelectedVideo.VideoPropertyWindow.Show();

                        // Stops after the first match, so the window is shown at most once per
                        // click.
                        break;
                    }
                }
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void openPropertiesWindow_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Opens the properties window_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void openPropertiesWindow_Click(object sender, RoutedEventArgs e) {
            try {
                // Everything about the window is left to the selected video's view model; this
                // handler only catches and logs what that call throws.
                masterVideoVM.SelectedVideo.OpenSelectedVideoPropertyWindow();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void openMetadataWindow_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Opens the metadata window_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void openMetadataWindow_Click(object sender, RoutedEventArgs e) {
            try {
                // Same pattern as the properties handler, for the metadata window.
                masterVideoVM.SelectedVideo.OpenSelectedVideoMetadataWindow();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void openVideoPlayerWindow_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Opens the video player window_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void openVideoPlayerWindow_Click(object sender, RoutedEventArgs e) {
            try {
                // Handles the menu's first entry, "Open...", by handing off to the selected
                // video's view model.
                masterVideoVM.SelectedVideo.OpenSelectedVideoPlayerWindow();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void resetVideoToDefaultSize_Click(object sender, RoutedEventArgs e)

        private void resetVideoToDefaultSize_Click(object sender, RoutedEventArgs e) {
            try {
                // The window is resized before the overlays are refreshed below, and the refresh
                // happens only while VideoState is Playing.
                masterVideoVM.SelectedVideo.SetVideoPlayerWindowToDefaultSize();



                // Feature-scan geometry and marks are refreshed independently. With both
                // IsFeatureScanEnabled and IsMarkingEnabled true, both Show methods run in that
                // order; in any other VideoState, neither runs.
                if (masterVideoVM.SelectedVideo.VideoItem.VideoMasterController.VideoState == VideoState.Playing) {
                    if (masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.IsFeatureScanEnabled == true) {
                        masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                    }

                    if (masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.IsMarkingEnabled == true) {
                        masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                    }
                }
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void resetVideoToPlayerSize_Click(object sender, RoutedEventArgs e)

        private void resetVideoToPlayerSize_Click(object sender, RoutedEventArgs e) {
            try {
                // Same sequence as the default-size handler, except that the player window is
                // fitted to the video.
                masterVideoVM.SelectedVideo.SetVideoPlayerWindowToFitVideo();



                if (masterVideoVM.SelectedVideo.VideoItem.VideoMasterController.VideoState == VideoState.Playing) {
                    if (masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.IsFeatureScanEnabled == true) {
                        masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                    }

                    if (masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.IsMarkingEnabled == true) {
                        masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                    }
                }
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void resetVideoToMaxSize_Click(object sender, RoutedEventArgs e)

        private void resetVideoToMaxSize_Click(object sender, RoutedEventArgs e) {
            try {
                // Sets the player window to the maximum resolution, followed by the same overlay
                // refresh as the other two resize handlers.
                masterVideoVM.SelectedVideo.SetVideoPlayerWindowToMaxResolution();



                masterVideoVM.SelectedVideo.SetVideoPlayerWindowToMaxResolution();



                if (masterVideoVM.SelectedVideo.VideoItem.VideoMasterController.VideoState == VideoState.Playing) {
                    if (masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.IsFeatureScanEnabled == true) {
                        masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();
                    }

                    if (masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.IsMarkingEnabled == true) {
                        masterVideoVM.SelectedVideo.VideoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();
                    }
                }
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void saveMapGraphicsToFeatureClassItem_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Saves the map graphics to feature class item_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void saveMapGraphicsToFeatureClassItem_Click(object sender, RoutedEventArgs e) {
            try {
                // Hands the save to the selected video's graphics controller; a failure only
                // reaches the log.
                masterVideoVM.SelectedVideo.VideoItem.VideoGraphicsController.SaveMarksToFeatureClass();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void zoomItem_Click(object sender, RoutedEventArgs e)

        /// <summary>
        /// Zooms the item_ click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void zoomItem_Click(object sender, RoutedEventArgs e) {
            try {
                // Runs the same method that the Ctrl+Z binding's command runs.
                ZoomToSelectedVideo();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        #region private void zoomItemFrameOutline_Click(object sender, RoutedEventArgs e)

        private void zoomItemFrameOutline_Click(object sender, RoutedEventArgs e) {
            try {
                // Runs the same method that the Ctrl+Shift+Z binding's command runs; an exception,
                // such as one caused by a missing selected video, is logged.
                ZoomToSelectedVideoFrameOutline();
            }
            catch (Exception exc) {
                log.Error(exc.Message, exc);
            }
        }

        #endregion

        // --------------------------------------------------------------------
        #region Methods & Properties

        private void DeleteSelectedVideo() {
            // Deletion is handed to the master view model's controller; no video is passed, so the
            // controller decides which one is removed.
            masterVideoVM.MasterVideoVMController.DeleteSelectedVideo();
        }

        /// <summary>
        /// Created lazily and cached, so every read returns the same RelayCommand. The lambdas
        /// capture this instance, so they read masterVideoVM when they run, not when the command is
        /// created.
        /// </summary>
        public ICommand DeleteSelectedVideoCommand {
            get {
                if (deleteSelectedVideoCommand == null) {
                    deleteSelectedVideoCommand = new RelayCommand(
                        () => DeleteSelectedVideo(),
                        () => CanDeleteSelectedVideo()
                    );
                }

                return deleteSelectedVideoCommand;
            }
        }

        /// <summary>
        /// Looser than CanExecute: only a non-null SelectedVideo is needed, with no check on the
        /// Videos count.
        /// </summary>
        private bool CanDeleteSelectedVideo() {
            if (masterVideoVM.SelectedVideo == null) {
                return false;
            }

            return true;
        }


        private void ZoomToSelectedVideo() {
            // Passes the literal arguments 2 and 2 to the graphics controller's
            // ZoomToVisibleExtent; unlike the frame-outline variant, it passes no type list.
            masterVideoVM.SelectedVideo.VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2, 2);
        }

        /// <summary>
        /// Same lazy, cached pattern as DeleteSelectedVideoCommand; Execute binds it to Ctrl+Z.
        /// </summary>
        public ICommand ZoomToSelectedVideoCommand {
            get {
                if (zoomToSelectedVideoCommand == null) {
                    zoomToSelectedVideoCommand = new RelayCommand(
                        () => ZoomToSelectedVideo(),
                        () => CanZoomToSelectedVideo()
                    );
                }

                return zoomToSelectedVideoCommand;
            }
        }

        private bool CanZoomToSelectedVideo() {
            if (masterVideoVM.SelectedVideo == null) {
                return false;
            }

            return true;
        }


        private void ZoomToSelectedVideoFrameOutline() {
            // Builds a one-element list holding GraphicInfoType.FrameOutline and passes it as a
            // third argument to the same ZoomToVisibleExtent call that ZoomToSelectedVideo makes,
            // with the same 2 and 2. A new list is built on every call.
            List<GraphicInfoType> ignorList = new List<GraphicInfoType>();
            ignorList.Add(GraphicInfoType.FrameOutline);

            masterVideoVM.SelectedVideo.VideoItem.VideoGraphicsController.ZoomToVisibleExtent(2, 2, ignorList);
        }

        /// <summary>
        /// The third lazily cached RelayCommand; Execute binds it to Ctrl+Shift+Z.
        /// </summary>
        public ICommand ZoomToSelectedVideoFrameOutlineCommand {
            get {
                if (zoomToSelectedVideoFrameOutlineCommand == null) {
                    zoomToSelectedVideoFrameOutlineCommand = new RelayCommand(
                        () => ZoomToSelectedVideoFrameOutline(),
                        () => CanZoomToSelectedVideoFrameOutline()
                    );
                }

                return zoomToSelectedVideoFrameOutlineCommand;
            }
        }

        /// <summary>
        /// Identical to the other two can-execute checks: true whenever a video is selected, no
        /// matter how many videos are loaded.
        /// </summary>
        private bool CanZoomToSelectedVideoFrameOutline() {
            if (masterVideoVM.SelectedVideo == null) {
                return false;
            }

            return true;
        }


        #endregion


    }

    #endregion

}
