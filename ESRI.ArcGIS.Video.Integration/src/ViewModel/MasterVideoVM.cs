/*
 * Keeps an observable list of video view models for a video manager UI, follows the user's current
 * video through the list's default collection view, and rebuilds a bookmarks menu from each
 * video's bookmarks. The constructor wires everything in order: the list, its cross-thread lock,
 * the controller (which gets this instance), then the collection view whose current-item changes
 * drive IsSelectedVideoValid and SelectedVideo notifications. FillMenuItems can only build the
 * menu after VideoManagerControl has been assigned. Clicks on bookmark entries are decoded in
 * MenuItemFileMenuClick and handed to the controller to seek. On shutdown the controller's archive
 * worker is stopped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.Controller;
using System.ComponentModel;
using ESRI.ArcGIS.Video.Integration.Controls;
using ESRI.ArcGIS.Video.Integration.FileMenu.Model;
using log4net;
using System.Reflection;
using System.Text;
using System.Linq;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.Video.Integration.ViewModel
{
    public class MasterVideoVM : AbstractNotifyPropertyChanged, IDllThreadManager
    {
        public MasterVideoVM()
        {
            // The shared resource dictionary is merged into the application's resources each time
            // an instance is built, so Application.Current must already exist.
            Uri resourceDictionaryUri = new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Integration;component/Resources/ResourceDictionary.xaml");
            ResourceDictionary resourceDictionary = new ResourceDictionary() { Source = resourceDictionaryUri };
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
            videos = new ObservableCollection<VideoItemVM>();

            // Synchronization is enabled before the default view is created, so bound views take
            // _videosLock when the list is changed from another thread.
            MasterVideoVM.EnableCollectionSynchronization(videos, _videosLock);
            masterVideoVMController = new MasterVideoVMController(this);
            // This is the default view that any control bound to videos shares, so its current
            // item is the app-wide selection.
            videoCollectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(videos);
            videoCollectionView.CurrentChanged += new EventHandler(VideoCollectionView_CurrentChanged);
        }


        private static log4net.ILog log = ApplicationLog.GetLog(typeof(MasterVideoVM));

        /// <summary>
        /// Lock passed to WPF for cross-thread access to videos.
        /// </summary>
        private object _videosLock = new object();
        private bool isSelectedVideoValid;
        private readonly ICollectionView videoCollectionView;
        private readonly ObservableCollection<VideoItemVM> videos;

        private readonly MasterVideoVMController masterVideoVMController;


        public bool IsSelectedVideoValid
        {
            get { return isSelectedVideoValid; }
            set
            {
                isSelectedVideoValid = value;
                OnPropertyChanged("IsSelectedVideoValid");
            }
        }

        public VideoItemVM SelectedVideo
        {
            // Returns null when the view has no current item.
            get { return videoCollectionView.CurrentItem as VideoItemVM; }
            set
            {
                // A null value or one not in the view is ignored with no notification, so the
                // selection stays as it was.
                if (value != null && videoCollectionView.Contains(value))
                {
                    videoCollectionView.MoveCurrentTo(value);
                    OnPropertyChanged("SelectedVideo");
                }
            }
        }


        public ObservableCollection<VideoItemVM> Videos
        {
            get { return videos; }
        }

        public MasterVideoVMController MasterVideoVMController
        {
            get { return masterVideoVMController; }
        }


        public VideoManagerControl VideoManagerControl { get; set; }

        private void VideoCollectionView_CurrentChanged(object sender, EventArgs e)
        {


            // The selection counts as valid only when the current item is a VideoItemVM.
            if (videoCollectionView.CurrentItem != null && videoCollectionView.CurrentItem is VideoItemVM)
            {

                IsSelectedVideoValid = true;
            }
            else
            {

                IsSelectedVideoValid = false;

            }

            // Raised on every current-item change, so bindings on SelectedVideo refresh even when
            // the move started in a bound control rather than in the setter.
            OnPropertyChanged("SelectedVideo");
        }



        /// <summary>
        /// Looks up BindingOperations.EnableCollectionSynchronization by reflection and calls it
        /// only if the loaded WPF exposes that overload; otherwise nothing happens and the
        /// collection gets no synchronization.
        /// </summary>
        public static void EnableCollectionSynchronization(System.Collections.IEnumerable collection, object lockObject)
        {
            MethodInfo methodInfo = typeof(BindingOperations).GetMethod
                      ("EnableCollectionSynchronization", new Type[] { typeof(System.Collections.IEnumerable), typeof(Object) });
            if (methodInfo != null)
            {
                methodInfo.Invoke(null, new object[] { collection, lockObject });
            }
        }

        private ObservableCollection<FileMenu.Model.FileMenu> menuItems = new ObservableCollection<FileMenu.Model.FileMenu>();


        public ObservableCollection<FileMenu.Model.FileMenu> MenuItems
        {
            get { return menuItems; }
        }

        /// <summary>
        /// Rebuilds the whole menu from Videos on each call; with no control or no BookmarksMenu it
        /// returns without touching MenuItems.
        /// </summary>
        public void FillMenuItems()
        {
            if (VideoManagerControl == null || VideoManagerControl.BookmarksMenu == null)
                return;

            // The menu is detached before clearing so it does not react to every removal and
            // addition while the tree is rebuilt.
            VideoManagerControl.BookmarksMenu.ItemsSource = null;

            MenuItems.Clear();

            // Videos appear sorted by ShortName, and M3U entries get no menu item.
            foreach (VideoItemVM videoItemVM in Videos.OrderBy(x => x.VideoItem.VideoItemInfo.ShortName))
            {
                if (videoItemVM.VideoItem.VideoItemInfo.VideoFileType == VideoFileType.M3U)
                    continue;

                string videoHeaderString;
                // Null or empty names give an empty header; names over 75 characters are cut to
                // their first 75.
                if (videoItemVM.VideoItem.VideoItemInfo.ShortName == null || videoItemVM.VideoItem.VideoItemInfo.ShortName.Length == 0)
                {
                    videoHeaderString = "";
                }
                else if (videoItemVM.VideoItem.VideoItemInfo.ShortName.Length > 75)
                {
                    videoHeaderString = videoItemVM.VideoItem.VideoItemInfo.ShortName.Substring(0, 75);
                }
                else
                {
                    videoHeaderString = videoItemVM.VideoItem.VideoItemInfo.ShortName;
                }

                // Each video becomes a top-level item whose bookmark entries are its children.
                FileMenu.Model.FileMenu videoItems = new FileMenu.Model.FileMenu()
                {
                    Header = videoHeaderString,
                    CommandParameter = "parentItem"
                };



                // Bookmarks are listed in ElapsedTime order under their video.
                foreach (IVideoBookmarkInfo videoBookmarkInfo in videoItemVM.VideoItem.VideoBookmarkController.Bookmarks.OrderBy(x => x.ElapsedTime))
                {
                    string bookmarkStringForMenu;
                    // The name is prefixed with ", " so the header reads as time then name, e.g.
                    // "00:01:30" and "Bridge" give "00:01:30, Bridge"; with no name only the time
                    // is shown.
                    if (videoBookmarkInfo.Name == null || videoBookmarkInfo.Name.Length == 0)
                    {
                        bookmarkStringForMenu = "";
                    }
                    else if (videoBookmarkInfo.Name.Length > 75)
                    {
                        bookmarkStringForMenu = ", " + videoBookmarkInfo.Name.Substring(0, 75);
                    }
                    else
                    {
                        bookmarkStringForMenu = ", " + videoBookmarkInfo.Name;
                    }

                    string timestampToDisplay = String.Empty;
                    // The UNIX timestamp is shown when it has any non-whitespace text; otherwise
                    // the elapsed time is used.
                    if (String.IsNullOrEmpty(videoBookmarkInfo.UNIXTimeStamp) || String.IsNullOrWhiteSpace(videoBookmarkInfo.UNIXTimeStamp) || videoBookmarkInfo.UNIXTimeStamp.Length == 0)
                    {
                        timestampToDisplay = videoBookmarkInfo.ElapsedTime;
                    }
                    else
                    {
                        timestampToDisplay = videoBookmarkInfo.UNIXTimeStamp;
                    }

                    // The command string holds kind, video id and elapsed time at comma positions
                    // 0, 1 and 2, the layout MenuItemFileMenuClick splits and reads.
                    FileMenu.Model.FileMenu fileMenu = new FileMenu.Model.FileMenu()
                    {
                        Header = timestampToDisplay + bookmarkStringForMenu,
                        CommandParameter = "VideoBookmarkMenuItem," + videoItemVM.VideoItem.VideoItemInfo.VideoID + "," + videoBookmarkInfo.ElapsedTime
                    };

                    // A description child is added only when the video's bookmark controller
                    // allows descriptions in menus and the text is non-empty.
                    if (videoItemVM.VideoItem.VideoBookmarkController.IsDescriptionVisibleInMenuItems && videoBookmarkInfo.Description != null && videoBookmarkInfo.Description.Length > 0)
                    {
                        bool descriptionTooLong = false;
                        string bookmarkDescriptionString;
                        // Descriptions over 140 characters are cut to 140, wrapped and ended with
                        // an ellipsis; shorter ones are shown whole.
                        if (videoBookmarkInfo.Description.Length > 140)
                        {
                            bookmarkDescriptionString = videoBookmarkInfo.Description.Substring(0, 140);
                            descriptionTooLong = true;
                        }
                        else
                        {
                            bookmarkDescriptionString = videoBookmarkInfo.Description;
                        }

                        bookmarkDescriptionString = bookmarkDescriptionString.Trim(' ');
                        if (descriptionTooLong)
                        {
                            // Each word is appended with a trailing space; the first word that
                            // brings the length to 50 or more gets a line break, then the next at
                            // 100, then at 140, one break per word and at most three, with earlier
                            // break characters counting toward the length.
                            string[] bookmarkDescriptionFragments = bookmarkDescriptionString.Split(' ');

                            bool newLine50 = false;
                            bool newLine100 = false;
                            bool newLine140 = false;

                            StringBuilder newLineString = new StringBuilder("");
                            int newLineStringLength = 0;
                            foreach (string s in bookmarkDescriptionFragments)
                            {
                                newLineString.Append(s + " ");
                                newLineStringLength = newLineString.Length;
                                if (newLineStringLength >= 50 && !newLine50)
                                {
                                    newLineString.AppendLine();
                                    newLine50 = true;
                                }
                                else if (newLineStringLength >= 100 && !newLine100)
                                {
                                    newLineString.AppendLine();
                                    newLine100 = true;
                                }
                                else if (newLineStringLength >= 140 && !newLine140)
                                {
                                    newLineString.AppendLine();
                                    newLine140 = true;
                                }
                            }

                            // Trailing line breaks and spaces are removed so the last space found
                            // is one between words.
                            string tempDescription = newLineString.ToString().TrimEnd(Environment.NewLine.ToCharArray()).Trim(' ');

                            // Cutting at the last space drops the final word, which the
                            // 140-character cut may have split; since only trailing characters
                            // were trimmed, the index is also valid in the untrimmed builder text.
                            int lastWhiteSpaceInNewLineStringIndex = tempDescription.LastIndexOf(" ");
                            if (lastWhiteSpaceInNewLineStringIndex != -1)
                            {
                                tempDescription = newLineString.ToString().Remove(lastWhiteSpaceInNewLineStringIndex).Trim();
                            }
                            // E.g. text ending "the quick brow" becomes "the quick...".
                            bookmarkDescriptionString = tempDescription + "...";
                        }

                        FileMenu.Model.FileMenu descriptionFileMenu = new FileMenu.Model.FileMenu()
                        {
                            Header = bookmarkDescriptionString,
                            CommandParameter = "VideoBookmarkDescriptionMenuItem," + videoItemVM.VideoItem.VideoItemInfo.VideoID + "," + videoBookmarkInfo.ElapsedTime
                        };
                        // The description becomes a submenu of its bookmark item, carrying the
                        // same video id and time.
                        fileMenu.Items.Add(descriptionFileMenu);
                    }

                    videoItems.Items.Add(fileMenu);

                }
                MenuItems.Add(videoItems);
            }

            // Handlers go on the items below each video, recursively, so the top-level video items
            // themselves get none.
            foreach (FileMenu.Model.FileMenu videoParentItems in MenuItems)
            {
                RegisterMenuItemsEventHandler(videoParentItems);
            }
            // Reattached only after the tree is complete and every handler is registered.
            VideoManagerControl.BookmarksMenu.ItemsSource = MenuItems;
        }

        private void RegisterMenuItemsEventHandler(FileMenu.Model.FileMenu root)
        {
            foreach (FileMenu.Model.FileMenu fileMenu in root.Items)
            {
                fileMenu.FileMenuClick += new FileMenuHandler(MenuItemFileMenuClick);

                if (fileMenu.HasChildren)
                {
                    RegisterMenuItemsEventHandler(fileMenu);
                }
            }
        }


        /// <summary>
        /// Splits the command at commas and, for bookmark or description entries, finds the video
        /// by id and seeks it to the parsed time, e.g. "00:01:30" seeks to 90 seconds.
        /// </summary>
        public virtual void MenuItemFileMenuClick(Object sender, FileMenuEventArgs args)
        {
            try
            {
                string[] commandNameTokens = args.CommandName.Split(',');
                string baseCommandName = commandNameTokens[0];
                if (baseCommandName == "VideoBookmarkMenuItem" || baseCommandName == "VideoBookmarkDescriptionMenuItem")
                {
                    string id = commandNameTokens[1];
                    string timeSpanString = commandNameTokens[2];

                    // First throws when no video has this id and Convert.ToInt32 throws on
                    // non-numeric text; both go to the catch below and are logged.
                    VideoItemVM searchedVideoItemVM = Videos.First(x => x.VideoItem.VideoItemInfo.VideoID == Convert.ToInt32(id));

                    if (searchedVideoItemVM != null)
                    {
                        TimeSpan ts;
                        // An empty or unparseable time leaves playback where it is.
                        if (timeSpanString.Length > 0 && TimeSpan.TryParse(timeSpanString, out ts))
                        {
                            masterVideoVMController.SeekToTimeSpan(ts, searchedVideoItemVM);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Explicit interface implementation, so it runs only through an IDllThreadManager
        /// reference; a failure is logged, not rethrown, so shutdown goes on.
        /// </summary>
        void IDllThreadManager.OnShutdown()
        {
            try
            {
                masterVideoVMController.StopArchiveWorker();
            }
            catch (Exception e)
            {
                log.Error(e.Message, e);
            }
        }

    }
}
