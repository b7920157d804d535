/*
 * Exposes the bookmark panel's actions as commands for binding, each created as a RelayCommand on
 * its first get and returned as the same instance afterward. Each action delegates to the
 * VideoBookmarkController reached through the VideoItemVM passed to the constructor. The one
 * exception is slicing, which calls the view model with the controller's current selection. Each
 * command pairs its action with a private predicate that decides whether it is enabled. The
 * predicates read controller state each time they are called, so a command's enabled state follows
 * later changes to that state.
 */
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Integration.ViewModel;

namespace ESRI.ArcGIS.Video.Integration.Commands
{
    public class VideoBookmarkCommandManager
    {
        /// <summary>
        /// Every action and predicate goes through videoItemVM.VideoItem.VideoBookmarkController
        /// when it runs, not at construction, so a missing item surfaces only once a command is
        /// used or queried.
        /// </summary>
        private VideoItemVM videoItemVM;

        public VideoBookmarkCommandManager(VideoItemVM item)
        {
            this.videoItemVM = item;
        }

        #region command - AddFrameToPowerPoint
        private ICommand addFrameToPowerPointCommand;
        public ICommand AddFrameToPowerPointCommand
        {
            get
            {
                // The command is built on the first get only; later gets return the cached
                // instance, so all bindings share one command.
                if (addFrameToPowerPointCommand == null)
                {
                    addFrameToPowerPointCommand = new RelayCommand(() =>
                    {
                        // The frame is read from the player window's frame control when the
                        // command runs, so the slide receives whatever frame is shown at that
                        // moment.
                        this.videoItemVM.VideoItem.VideoBookmarkController.CreatePowerPointSlide(this.videoItemVM.VideoPlayerWindow.VideoFrameControl.VideoFrame);
                    },
                    () =>
                    {
                        return CanAddFrameToPowerPoint();
                    });
                }

                return addFrameToPowerPointCommand;
            }
        }

        /// <summary>
        /// Always true, so this command is never disabled by bookmark state.
        /// </summary>
        private bool CanAddFrameToPowerPoint()
        {
            return true;
        }
        #endregion
        #region command - BookmarkAdd
        private ICommand bookmarkAddCommand;

        public ICommand BookmarkAddCommand
        {
            get
            {
                if (bookmarkAddCommand == null)
                {
                    bookmarkAddCommand = new RelayCommand(() =>
                    {
                        this.videoItemVM.VideoItem.VideoBookmarkController.AddBookmark();
                    },
                    () =>
                    {
                        return CanAddBookmark();
                    });
                }

                return bookmarkAddCommand;
            }
        }

        /// <summary>
        /// Enabled whenever the Bookmarks collection exists; an empty but non-null collection still
        /// returns true.
        /// </summary>
        private bool CanAddBookmark()
        {
            if (this.videoItemVM.VideoItem.VideoBookmarkController.Bookmarks != null)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region command - BookmarkClearSearch
        private ICommand bookmarkClearSearchCommand;

        public ICommand BookmarkClearSearchCommand
        {
            get
            {
                if (bookmarkClearSearchCommand == null)
                {
                    bookmarkClearSearchCommand = new RelayCommand(() =>
                    {
                        this.videoItemVM.VideoItem.VideoBookmarkController.ClearBookmarkSearch();
                    },
                    () =>
                    {
                        return CanBookmarkClearSearch();
                    });
                }

                return bookmarkClearSearchCommand;
            }
        }

        /// <summary>
        /// Uses the same rule as CanAddBookmark: a non-null Bookmarks collection enables clearing,
        /// even with no entries.
        /// </summary>
        private bool CanBookmarkClearSearch()
        {
            if (this.videoItemVM.VideoItem.VideoBookmarkController.Bookmarks != null)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region command - BookmarkDelete
        private ICommand bookmarkDeleteCommand;

        public ICommand BookmarkDeleteCommand
        {
            get
            {
                if (bookmarkDeleteCommand == null)
                {
                    bookmarkDeleteCommand = new RelayCommand(() =>
                    {
                        this.videoItemVM.VideoItem.VideoBookmarkController.DeleteSelectedBookmarks();
                    },
                    () =>
                    {
                        return CanDeleteBookmark();
                    });
                }

                return bookmarkDeleteCommand;
            }
        }

        /// <summary>
        /// Always true; the command stays enabled even with nothing selected, and that case is
        /// handled inside DeleteSelectedBookmarks.
        /// </summary>
        private bool CanDeleteBookmark()
        {
            return true;
        }
        #endregion

        #region command - BookmarkImport
        private ICommand importBookmarksCommand;

        public ICommand ImportBookmarksCommand
        {
            get
            {
                if (this.importBookmarksCommand == null)
                {
                    this.importBookmarksCommand = new RelayCommand(() =>
                    {
                        this.videoItemVM.VideoItem.VideoBookmarkController.ImportBookmarks();
                    },
                    () =>
                    {
                        return CanImportBookmarksCommand();
                    });
                }

                return this.importBookmarksCommand;
            }
        }

        private bool CanImportBookmarksCommand()
        {
            return true;
        }
        #endregion

        #region command - BookmarkSave
        private ICommand saveBookmarksCommand;

        public ICommand SaveBookmarksCommand
        {
            get
            {
                if (this.saveBookmarksCommand == null)
                {
                    this.saveBookmarksCommand = new RelayCommand(() =>
                    {
                        this.videoItemVM.VideoItem.VideoBookmarkController.SaveBookmarks();
                    },
                    () =>
                    {
                        return CanSaveBookmarksCommand();
                    });
                }

                return this.saveBookmarksCommand;
            }
        }

        private bool CanSaveBookmarksCommand()
        {
            return true;
        }
        #endregion

        #region command - SliceVideoWithBookmarks
        private ICommand sliceVideoWithBookmarksCommand;

        public ICommand SliceVideoWithBookmarksCommand
        {
            get
            {
                if (sliceVideoWithBookmarksCommand == null)
                {
                    sliceVideoWithBookmarksCommand = new RelayCommand(() =>
                    {
                        // The selection is read when the command runs, so whichever two bookmarks
                        // are selected at that moment are passed on.
                        this.videoItemVM.SliceVideoWithBookmarks(this.videoItemVM.VideoItem.VideoBookmarkController.SelectedBookmarkInfos);
                    },
                    () =>
                    {
                        return CanSliceVideoWithBookmarks();
                    });
                }

                return sliceVideoWithBookmarksCommand;
            }
        }

        /// <summary>
        /// Requires a non-live source and exactly two selected bookmarks. For example, a file with
        /// 2 selected returns true, while 1 or 3 selected, or any live stream, returns false.
        /// </summary>
        private bool CanSliceVideoWithBookmarks()
        {
            if (!this.videoItemVM.VideoItem.VideoItemInfo.IsLiveStream && this.videoItemVM.VideoItem.VideoBookmarkController.SelectedBookmarkInfos.Count == 2)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
