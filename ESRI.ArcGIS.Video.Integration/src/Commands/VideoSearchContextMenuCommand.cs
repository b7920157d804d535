/*
 * Builds and opens a two-item WPF context menu for video search results, and passes each item's
 * click on to the search controller reached through the master view model. CanExecute enables the
 * command only when the search results collection is non-null and holds at least one item. WPF
 * asks that question again whenever CommandManager suggests a requery. Each Execute builds a new
 * menu with new items, attaches their Click handlers and opens it. Dispose detaches the handlers
 * from the most recently built items and clears those fields.
 */
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ESRI.ArcGIS.Video.Integration.Commands
{
    public class VideoSearchContextMenuCommand : System.Windows.Input.ICommand, IDisposable
    {
        #region Members
        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoSearchContextMenuCommand));
        /// <summary>
        /// Holds the menu built by the latest Execute; each call replaces it with a new instance.
        /// </summary>
        private System.Windows.Controls.ContextMenu rowContenxtMenu;
        /// <summary>
        /// Set once in the constructor; CanExecute and both click handlers dereference it, so a
        /// null master makes them throw.
        /// </summary>
        private MasterVideoVM _masterVideoVM = null;
        private MenuItem _queueVideoToUnixTimeStamp;
        private MenuItem _exportSegmentAsVideoClip;
        #endregion

        #region Constructor
        public VideoSearchContextMenuCommand(MasterVideoVM master)
        {
            this._masterVideoVM = master;
        }
        #endregion

        #region ICommand Implamentation
        /// <summary>
        /// Count() enumerates the results to check for at least one item, e.g. a collection of
        /// three results returns true and an empty one returns false; the parameter is not used.
        /// </summary>
        bool System.Windows.Input.ICommand.CanExecute(object parameter)
        {
            if (this._masterVideoVM.MasterVideoVMController.VideoSearchController.VideoSearchResultsCollection != null && this._masterVideoVM.MasterVideoVMController.VideoSearchController.VideoSearchResultsCollection.Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested means this class never raises the event
        /// itself; WPF re-runs CanExecute when its own requery triggers fire, such as input or
        /// focus changes.
        /// </summary>
        event EventHandler System.Windows.Input.ICommand.CanExecuteChanged
        {
            add
            {
                System.Windows.Input.CommandManager.RequerySuggested += value;
            }
            remove
            {
                System.Windows.Input.CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// The parameter is ignored; the menu and its items are rebuilt on every call, so handlers
        /// are attached to new MenuItem objects each time.
        /// </summary>
        void System.Windows.Input.ICommand.Execute(object parameter)
        {
            if (rowContenxtMenu != null)
            {
                rowContenxtMenu = null;
            }
            rowContenxtMenu = new System.Windows.Controls.ContextMenu();
            // The icon comes from a pack URI that points at an image resource inside the
            // ESRI.ArcGIS.Video.Common assembly.
            this._queueVideoToUnixTimeStamp = new MenuItem()
            {
                Name = "queueVideoToUnixTimeStamp",
                Header = "Queue Video",
                ToolTip = "Queue the selected segment",
                Icon = new Image()
                {
                    Height = 16,
                    Width = 16,
                    Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/Icon-Archived_16x16.png"))
                }
            };
            // The handler is a method of this instance, so Dispose can detach it by building an
            // equal delegate for the same method.
            this._queueVideoToUnixTimeStamp.Click += new RoutedEventHandler(queueVideoToUnixTimeStamp_Click);
            rowContenxtMenu.Items.Add(this._queueVideoToUnixTimeStamp);

            this._exportSegmentAsVideoClip = new MenuItem()
            {
                Name = "exportSegmentAsVideoClip",
                Header = "Export Segment",
                ToolTip = "Export the selected segment as a new video clip",
                Icon = new Image()
                {
                    Margin = new System.Windows.Thickness(2, 0, 0, 0),
                    Height = 16,
                    Width = 16,
                    Source = new BitmapImage(new Uri("pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/SliceVideo16.png"))
                }
            };
            this._exportSegmentAsVideoClip.Click += new RoutedEventHandler(exportSegmentAsVideoClip_Click);
            rowContenxtMenu.Items.Add(this._exportSegmentAsVideoClip);

            // Setting IsOpen shows the menu at once, without it being attached to any element's
            // ContextMenu property.
            rowContenxtMenu.IsOpen = true;
        }

        /// <summary>
        /// Any exception from AddVideos is logged with its message and not rethrown, so a failed
        /// queue leaves the UI running.
        /// </summary>
        private void queueVideoToUnixTimeStamp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                this._masterVideoVM.MasterVideoVMController.VideoSearchController.AddVideos();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Any exception from SliceVideo is logged with its message and not rethrown.
        /// </summary>
        private void exportSegmentAsVideoClip_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                this._masterVideoVM.MasterVideoVMController.VideoSearchController.SliceVideo();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        #endregion

        #region IDisposable Members
        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        ~VideoSearchContextMenuCommand()
        {
            this.Dispose(false);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    if (this._exportSegmentAsVideoClip != null)
                    {
                        // Removing a newly created delegate works because delegates for the same
                        // target and method compare equal.
                        this._exportSegmentAsVideoClip.Click -= new RoutedEventHandler(exportSegmentAsVideoClip_Click);
                        this._exportSegmentAsVideoClip = null;
                    }
                    if (this._queueVideoToUnixTimeStamp != null)
                    {
                        this._queueVideoToUnixTimeStamp.Click -= new RoutedEventHandler(queueVideoToUnixTimeStamp_Click);
                        this._queueVideoToUnixTimeStamp = null;
                    }
                }
            }
            disposed = true;
        }

        /// <summary>
        /// Calls Dispose only when the object implements IDisposable; a null or non-disposable
        /// argument does nothing.
        /// </summary>
        private static void TryDispose(object obj)
        {
            var disposable = obj as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

        #endregion
    }
}
