/*
 * Supplies the right-click command for the bookmark grid. It is enabled only when bookmarks exist
 * and at least one is selected. Running it builds a new context menu with Zoom and Remove items
 * and opens it. Zoom seeks to the selected bookmark unless a grid row is being edited, and Remove
 * deletes the current selection through the bookmark controller.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Integration.ViewModel;

namespace ESRI.ArcGIS.Video.Integration.Commands
{
    public class VideoBookmarkContextMenuCommand : ICommand
    {
        /// <summary>
        /// Holds the menu built by the latest Execute; each run replaces it.
        /// </summary>
        private ContextMenu rowContenxtMenu;
        private VideoItemVM videoItemVM;

        public VideoBookmarkContextMenuCommand(VideoItemVM item)
        {
            this.videoItemVM = item;
        }

        #region ICommand implementation

        /// <summary>
        /// All four checks must pass. For example, 5 bookmarks with none selected gives false, as
        /// does a null selection list.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            if (this.videoItemVM.VideoItem.VideoBookmarkController.Bookmarks != null &&
                this.videoItemVM.VideoItem.VideoBookmarkController.Bookmarks.Count > 0 &&
                this.videoItemVM.VideoItem.VideoBookmarkController.SelectedBookmarkInfos != null &&
                this.videoItemVM.VideoItem.VideoBookmarkController.SelectedBookmarkInfos.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF re-query CanExecute on its own
        /// input and focus changes, so this class never raises the event itself.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        void ICommand.Execute(object parameter)
        {
            if (rowContenxtMenu != null)
            {
                rowContenxtMenu = null;
            }

            // Each run creates a new menu and new items, so click handlers are attached once per
            // item and never pile up on a reused item.
            this.rowContenxtMenu = new ContextMenu();
            // The icon comes from a pack URI into the ESRI.ArcGIS.Video.Common assembly's
            // resources, so that assembly must be loaded for the image to resolve.
            MenuItem zoomBookmarkItem = new MenuItem()
            {
                Name = "zoomToBookmark",
                Header = "Zoom",
                ToolTip = "Zoom to the selected bookmark",
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/ZoomGeneric_B_16.png")) }
            };
            zoomBookmarkItem.Click += new RoutedEventHandler(this.zoomToBookmark_Click);

            rowContenxtMenu.Items.Add(zoomBookmarkItem);

            MenuItem deleteBookmarkItem = new MenuItem()
            {
                Name = "deleteBookmark",
                Header = "Remove",
                ToolTip = "Delete the selected bookmarks",
                Icon = new Image() { Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/GenericDeleteBlack16.png")) }
            };
            deleteBookmarkItem.Click += new RoutedEventHandler(this.deleteBookmark_Click);
            rowContenxtMenu.Items.Add(deleteBookmarkItem);
            // Setting IsOpen shows the menu right away; no PlacementTarget is set, so WPF
            // positions it by the default placement.
            rowContenxtMenu.IsOpen = true;
        }

        #endregion

        /// <summary>
        /// Seeking happens only when no grid row is in edit mode and a single selected bookmark
        /// exists; during an edit the click does nothing.
        /// </summary>
        private void zoomToBookmark_Click(object sender, RoutedEventArgs e)
        {
            var editingRow = videoItemVM.VideoItem.VideoBookmarkController.BookmarkDataGrid.GetEditingRow();
            if (editingRow == null && this.videoItemVM.VideoItem.VideoBookmarkController.SelectedBookmarkInfo != null)
            {
                this.videoItemVM.VideoItem.VideoBookmarkController.SeekToSelectedBookmark();
            }
        }
        
        /// <summary>
        /// Removes every selected bookmark, not just the row that was right-clicked.
        /// </summary>
        private void deleteBookmark_Click(object sender, RoutedEventArgs e)
        {
            this.videoItemVM.VideoItem.VideoBookmarkController.DeleteSelectedBookmarks();
        }
    }
}
