using System.Collections.ObjectModel;
using ESRI.ArcGIS.Video.Base.Model;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Common;
using System;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to Video Bookmark Controller used to managed an observable collection of Bookmarks
    /// </summary>
    public interface IVideoBookmarkController
    {
        /// <summary>
        /// Gets or sets a value indicating whether the filter string by using And or Or operator
        /// </summary>
        AndOr AndOr
        {
            // Selects how the keywords in BookmarkFilterKeywords are combined when filtering,
            // requiring all of them or any one of them. FilterBookmarkCollection is expected to
            // apply this value to each bookmark's Name and Description.
            get;
            // Changing this value does not filter the list by itself. The bookmark collection view
            // has to be filtered again, for example through SearchBookmarks, before the grid shows
            // the new result. Listeners that need the change should get a PropertyChanged
            // notification.
            set;
        }

        /// <summary>
        /// Gets the collection views for the bookmarks observable collection
        /// </summary>
        System.ComponentModel.ICollectionView BookmarkCollectionView { get; }
        
        /// <summary>
        /// Gets or sets the DoubleCollection for the BookmarksSlider
        /// </summary>
        DoubleCollection BookmarksDoubleCollection { get; set; }

        /// <summary>
        /// Gets or sets the ObservableCollection of bookmarks
        /// </summary>
        ObservableCollection<IVideoBookmarkInfo> Bookmarks { get; set; }

        /// <summary>
        /// Gets or sets the bookmark data grid or list view
        /// </summary>
        DataGrid BookmarkDataGrid { get; set; }

        /// <summary>
        /// Gets or sets the filter keywords to search for bookmarks
        /// </summary>
        string BookmarkFilterKeywords { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the bookmark description is visible in the context menu
        /// </summary>
        bool IsDescriptionVisibleInMenuItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to create slide with video frame control and metadata based on selected bookmarks
        /// </summary>
        bool IsCreateVideoFrameControlPowerPointSlideEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to create slide with frame outline and map visible extent based on selected bookmarks
        /// </summary>
        bool IsCreateFrameOutlinePowerPointSlideEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to create slide with full map extent and no metadata based on selected bookmarks
        /// </summary>
        bool IsCreateFullExtentPowerPointSlideEnabled { get; set; }

        /// <summary>
        /// Gets or sets the default PowerPoint directory and file name
        /// </summary>
        string DefaultPowerPointDirectoryAndFileName { get; set; }

        /// <summary>
        /// Gets or sets the selected bookmark information
        /// </summary>
        IVideoBookmarkInfo SelectedBookmarkInfo { get; set; }

        /// <summary>
        /// Gets the selected bookmark information list
        /// </summary>
        List<IVideoBookmarkInfo> SelectedBookmarkInfos { get; }

        /// <summary>
        /// Adds a bookmark to a list of bookmarks
        /// </summary>
        void AddBookmark();

        /// <summary>
        /// Create PowerPoint slide using video frame control
        /// </summary>
        /// <param name="videoFrameImage">Video frame image control</param>
        void CreatePowerPointSlide(System.Windows.Controls.Image videoFrameImage);

        /// <summary>
        /// Clears bookmark search string to show all bookmarks
        /// </summary>
        void ClearBookmarkSearch();

        /// <summary>
        /// Deletes the selected bookmarks from the bookmark collection
        /// </summary>
        void DeleteSelectedBookmarks();

        /// <summary>
        /// Deletes the selected bookmark from the bookmark collection
        /// </summary>
        void DeleteSelectedBookmark();

        /// <summary>
        /// Filters the Bookmark collection to contain bookmarks with either the Name and/or Description
        /// </summary>
        /// <param name="o">Bookmark information object</param>
        /// <returns>Flag if search contains the Name and/or Description</returns>
        bool FilterBookmarkCollection(object o);

        /// <summary>
        /// Imports bookmarks from external XML file
        /// </summary>
        void ImportBookmarks();

        /// <summary>
        /// Saves Bookmarks list to external file
        /// </summary>
        void SaveBookmarks();

        /// <summary>
        /// Searches Bookmark collection using keywords from filter bar
        /// </summary>
        /// <param name="keywords">Keywords from the search bar</param>
        void SearchBookmarks(string keywords);

        /// <summary>
        /// Seek to the video to the selected bookmark time
        /// </summary>
        void SeekToSelectedBookmark();

        /// <summary>
        /// Synchronize bookmark times to BookmarksDoubleCollection used by the MasterSlider on MainWindow
        /// </summary>
        void SyncBookmarksDoubleCollection();

        /// <summary>
        /// Event used to seek to the correct elapsed time to the selected bookmark
        /// </summary>
        event EventHandler<EventArgs> OnSeekToSelectedBookmark;

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
