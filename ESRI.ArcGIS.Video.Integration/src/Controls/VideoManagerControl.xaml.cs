/*
 * Code-behind for the video list grid, bound to a MasterVideoVM data context, from which the user
 * reorders, deletes, bookmarks and adds videos. Row reordering runs as a small state machine: a
 * left press on a row records DraggedItem and sets IsDragging, mouse moves show a popup and select
 * the row under the pointer, and the release moves the dragged item to the selected row's position
 * in DragDropList. IsEditing is set by the grid's edit events, and it both blocks and cancels
 * dragging. DragDropList is taken from the view model's Videos when the control first loads. Files
 * dropped from outside become new video items, either one by one or through an XML playlist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Xml;
using ESRI.ArcGIS.Video.Integration.DragDrop;
using ESRI.ArcGIS.Video.Integration.View;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using System.IO;
using System.Xml.Linq;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideManagerControl.xaml
    /// </summary>
    ///
    public partial class VideoManagerControl : UserControl
    {
        #region Private Members

        private static ILog log = Common.Logging.ApplicationLog.GetLog(typeof(VideoManagerControl));

        #endregion

        #region Bookmark Shortcut

        /// <summary>
        /// Routued command allows to declare Keyboard Shortcut for creating bookmark
        /// </summary>
        public static RoutedCommand AddBookmarkShortcutCommand = new RoutedCommand("AddBookmarkShortcutCommand", typeof(VideoManagerControl));
        
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public VideoManagerControl()
        {
            // The Xceed.Wpf.Toolkit assembly is loaded before InitializeComponent because the view
            // resolves it at runtime. Any failure is logged and swallowed, so the control can
            // exist without its Loaded handler attached.
            try
            {
                //using Xceed for control, ensure assembly is loaded as it is referenced dynamically by the view
                System.Reflection.Assembly.Load("Xceed.Wpf.Toolkit");
                InitializeComponent();
                this.Loaded += VideoManagerControl_Loaded;
            }
            catch (Exception exceptionObject)
            {
                log.Error(exceptionObject.Message, exceptionObject);
            }
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Check if a certain video is selected 
        /// </summary>
        /// <returns></returns>
        private bool IsSelectedVideoManagerItemInfoValid()
        {
            // A notice is shown and false returned when the selected row holds no VideoItemVM; a
            // selection of any other type counts as none.
            VideoItemVM vItemVM = VideoItemsDataGrid.SelectedItem as VideoItemVM;
            if (vItemVM == null)
            {
                System.Windows.MessageBox.Show("Select a specific video before using this tool.", "ArcMap Video", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }

            return true;
        }
        #endregion

        #region Event Handlers

        private void VideoItemsDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete acts only when at least one row is selected and the view model also reports a
            // selected video; the event is not marked handled here.
            if (e.Key == Key.Delete)
            {
                DataGrid grid = (DataGrid)sender;

                if (grid.SelectedItems.Count > 0 && ((MasterVideoVM)DataContext).SelectedVideo != null)
                {
                    ((MasterVideoVM)DataContext).MasterVideoVMController.DeleteSelectedVideo();
                }
            }
        }

        private void VideoManagerControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first makes this run only on the first load. If DataContext is not yet set
            // at that moment, DragDropList is never assigned.
            this.Loaded -= VideoManagerControl_Loaded;
            if(DataContext!=null)
            {
                // DragDropList refers to the view model's own Videos collection, so moves made
                // while reordering change the order the view model sees.
                DragDropList = ((MasterVideoVM) DataContext).Videos;
            }
        }
        private void AddBookmarkShortcutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The bookmark shortcut is enabled only for a selected video whose file type is
            // Archive; no selection or any other file type disables it.
            if (((MasterVideoVM)DataContext).SelectedVideo != null && ((MasterVideoVM)DataContext).SelectedVideo.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void AddBookmarkShortcutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((MasterVideoVM)DataContext).SelectedVideo.VideoItem.VideoBookmarkController.AddBookmark();
            // Focus returns to this control after the bookmark is added, so the command binding
            // here stays on the keyboard focus route for the next shortcut.
            this.Focus();
        }
        #endregion
        #region dependency property
        /// <summary>
        /// Dragged item from the list
        /// </summary>
        public VideoItemVM DraggedItem
        {
            get { return (VideoItemVM)GetValue(DraggedItemProperty); }
            set { SetValue(DraggedItemProperty, value); }
        }
        public static readonly DependencyProperty DraggedItemProperty =
          DependencyProperty.Register("DraggedItem", typeof(VideoItemVM), typeof(VideoManagerControl));

        #endregion

        #region Drag Drop
        /// <summary>
        /// Indicates editing is in progress
        /// </summary>
        public bool IsEditing
        {
            get; set;
        }

        private void OnBeginEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // Starting a cell edit cancels any drag already in progress, which also hides the
                // popup and makes the grid editable again.
                IsEditing = true;
                if (IsDragging)
                {
                    ResetDragDrop();
                }
            }
            catch (Exception exceptionObject)
            {
                log.Error(exceptionObject.Message, exceptionObject);
            }
        }

        private void OnEndEdit(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // This runs whether the edit is committed or cancelled, and it lets dragging start
                // again.
                IsEditing = false;
            }
            catch (Exception exceptionObject)
            {
                log.Error(exceptionObject.Message, exceptionObject);
            }
        }
        /// <summary>
        /// Item List
        /// </summary>
        public ObservableCollection<VideoItemVM> DragDropList
        {
            get;
            set;
        }

        /// <summary>
        /// Gives the indication if drag & drop operation is in progress
        /// </summary>
        public bool IsDragging { get; set; }
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // No drag begins while a cell is being edited, or from a press outside any row, or
                // on a row that is in edit mode.
                if (IsEditing)
                {
                    return;
                }

                DataGridRow row = UIHelpers.TryFindFromPoint<DataGridRow>((UIElement)sender, e.GetPosition(VideoItemsDataGrid));
                if (row == null || row.IsEditing)
                    return;

                // set flag that indicates we're capturing mouse movements
                IsDragging = true;
                // Only the item is recorded here; nothing moves until the button is released.
                DraggedItem = (VideoItemVM)row.Item;
            }
            catch (Exception exceptionObject)
            {
                log.Error(exceptionObject.Message, exceptionObject);
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A release with no drag recorded, or during an edit, only resets the drag state.
                if (!IsDragging || IsEditing)
                {
                    ResetDragDrop();
                    return;
                }

                // The target is the row that OnMouseMove last selected under the pointer.
                VideoItemVM targetItem = (VideoItemVM)VideoItemsDataGrid.SelectedItem;
                // When a drag target is selected, the dragged item moves to the target's index. If
                // the selection is null, nothing is moved.
                if (targetItem != null && !ReferenceEquals(DraggedItem, targetItem))
                {
                    // Example: with [A, B, C, D], dragging A and releasing over C calls Move(0,
                    // 2), which gives [B, C, A, D]. The dragged item is then reselected.
                    DragDropList.Move(DragDropList.IndexOf(DraggedItem), DragDropList.IndexOf(targetItem));
                    VideoItemsDataGrid.SelectedItem = DraggedItem;
                }
                ResetDragDrop();
            }
            catch (Exception exceptionObject)
            {
                log.Error(exceptionObject.Message, exceptionObject);
            }
            finally
            {
                // Graphics refresh on the view model's controller is switched back on after every
                // release, whatever the outcome.
                if (this.DataContext != null)
                {
                    ((MasterVideoVM)this.DataContext).MasterVideoVMController.IsGraphicsRefreshEnabled = true;
                }
            }
        }

        /// <summary>
        /// Clears the drag flag, hides the drag popup and restores editing; DraggedItem keeps its
        /// last value.
        /// </summary>
        private void ResetDragDrop()
        {
            IsDragging = false;
            popup1.IsOpen = false;
            VideoItemsDataGrid.IsReadOnly = false;
        }
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // if not dragging, nothing to do
                if (!IsDragging || e.LeftButton != MouseButtonState.Pressed)
                    return;

                // The first move of a drag makes the grid read-only and shows the popup; later
                // moves only reposition it.
                if (!popup1.IsOpen)
                {
                    VideoItemsDataGrid.IsReadOnly = true;
                    popup1.IsOpen = true; // open pop-up now to make sure we don't get "no current item" exception from the following line
                }

                Size popupSize = new Size(popup1.ActualWidth, popup1.ActualHeight);
                // The popup follows the pointer: its placement rectangle starts at the pointer
                // position relative to this control and has the popup's current rendered size.
                popup1.PlacementRectangle = new Rect(e.GetPosition(this), popupSize);

                // make sure the row under the grid is being selected
                Point position = e.GetPosition(VideoItemsDataGrid);
                // Selecting the row under the pointer sets the drop target that mouse-up reads;
                // over empty space the previous selection is kept.
                DataGridRow row = UIHelpers.TryFindFromPoint<DataGridRow>(VideoItemsDataGrid, position);
                if (row != null)
                {
                    VideoItemsDataGrid.SelectedItem = row.Item;
                }
            }
            catch (Exception exceptionObject)
            {
                log.Error(exceptionObject.Message, exceptionObject);
            }
        }
        #endregion

        #region Drag and Drop of files to be added as videos

        private void VideoItemsDataGrid_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Only file-list drops are processed, but any other payload is still marked
                // handled.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    List<string> unhandledExtensions = new List<string>();

                    string[] files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                    for (int i = 0; i < files.Count(); i++)
                    {
                        string file = files[i];
                        // The extension is compared without its dot, so clip.xml gives xml and a
                        // name with no extension gives an empty string. Only the exact lowercase
                        // xml takes the playlist branch; XML, for example, goes to the
                        // video-extension check instead.
                        string fileExtension = Path.GetExtension(file).TrimStart('.');

                        //handle the XML file separately than the other video files (as there could be multiple videos in the xml)
                        if (fileExtension == "xml")
                        {
                            // Each video listed in the playlist opens and gets its window shown;
                            // a video that cannot be loaded is skipped.
                            XDocument xmlDocument = XDocument.Load(file);

                            // Each playlist entry supplies a Path that is passed to
                            // CreateVideoItemVM. Unlike a single dropped file, an entry that fails
                            // shows no message.
                            List<XMLVideo> videosXML = XMLVideo.ReadVideoXML(xmlDocument);

                            foreach (XMLVideo videoXml in videosXML)
                            {
                                VideoItemVM videoItem = ((MasterVideoVM)DataContext).MasterVideoVMController.CreateVideoItemVM(videoXml.Path);

                                if (videoItem == null)
                                {
                                    continue;
                                }

                                videoItem.VideoPlayerWindow.Show();
                                videoItem.SetVideoPlayerWindowToDefaultSize();
                            }
                        }
                        //for all other video files being handled the same way
                        else
                        {
                            // The extension is upper-cased before the lookup in
                            // GxFilterVideos.DefaultVideoFileExtensions; an unmatched one is kept
                            // in its original case for the summary below.
                            if (GxFilterVideos.DefaultVideoFileExtensions.Contains(fileExtension.ToUpper()))
                            {
                                VideoItemVM videoItem = ((MasterVideoVM)DataContext).MasterVideoVMController.CreateVideoItemVM(file);

                                if (videoItem == null)
                                {
                                    System.Windows.MessageBox.Show("The video could not be loaded.  Please check the file or stream and try again.", "Add Video", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }
                                else
                                {
                                    // Layout is updated before the lookup so the grid has a row
                                    // for the new item. The item is then selected and scrolled
                                    // into view, and it gets focus if its row exists.
                                    VideoItemsDataGrid.UpdateLayout();
                                    int videoRowIndex = VideoItemsDataGrid.Items.IndexOf(videoItem);
                                    VideoItemsDataGrid.SelectedIndex = videoRowIndex;
                                    VideoItemsDataGrid.ScrollIntoView(videoItem);
                                    DataGridRow selectedRow = VideoItemsDataGrid.GetRow(videoRowIndex);
                                    if (selectedRow != null)
                                    {
                                        selectedRow.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                                    }

                                    if (videoItem != null && videoItem.VideoPlayerWindow != null)
                                    {
                                        videoItem.VideoPlayerWindow.Show();
                                        videoItem.SetVideoPlayerWindowToDefaultSize();
                                    }
                                }
                            }
                            else
                            {
                                unhandledExtensions.Add(fileExtension);
                            }
                        }
                    }

                    // Unrecognized extensions from the whole drop are reported together in one
                    // message once every file has been handled. For example, dropping a.abc and
                    // b.def lists abc, def.
                    if (unhandledExtensions.Count > 0)
                    {
                        System.Windows.MessageBox.Show("The following types are not recognized: " + Environment.NewLine + string.Join(", ", unhandledExtensions.ToArray()) + Environment.NewLine
                        + Environment.NewLine + "Valid types include: " + Environment.NewLine + string.Join(", ", GxFilterVideos.DefaultVideoFileExtensions.ToArray())
                        + Environment.NewLine + Environment.NewLine + "Valid types must be added to ArcCatalog manually. Close ArcMap > Open ArcCatalog > Customize > ArcCatalog Options... > File Types > New Type... > Add each type > Close ArcCatalog > Restart ArcMap"
                        , "Add Video", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }

                // The drop is marked handled after normal completion. An exception stops the
                // remaining files from being processed, is logged, and leaves the event unhandled.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                e.Handled = false;
            }
        }

        #endregion
    }
}
