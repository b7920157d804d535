/*
 * Runs a bookmark search with the command parameter as the search text. The command is enabled
 * only when the bookmark collection exists and holds at least one entry. It re-queries through
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;
using ESRI.ArcGIS.Video.Integration.ViewModel;

namespace ESRI.ArcGIS.Video.Integration.Commands
{
    public class VideoBookmarkSearchCommand : ICommand
    {
        private VideoItemVM videoItemVM;

        public VideoBookmarkSearchCommand(VideoItemVM viewModel)
        {
            videoItemVM = viewModel;
        }

        #region ICommand implementation

        /// <summary>
        /// Unlike the clear-search predicate, an empty but non-null collection gives false here.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            if (this.videoItemVM.VideoItem.VideoBookmarkController.Bookmarks != null && this.videoItemVM.VideoItem.VideoBookmarkController.Bookmarks.Count > 0)
            {
                return true;
            }

            return false;
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        void ICommand.Execute(object parameter)
        {
            // The parameter is cast directly: a null parameter passes through as null, and any
            // non-string value throws InvalidCastException.
            this.videoItemVM.VideoItem.VideoBookmarkController.SearchBookmarks((string)parameter);
        }

        #endregion
    }
}
