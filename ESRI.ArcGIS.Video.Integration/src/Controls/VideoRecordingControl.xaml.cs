/*
 * Code-behind for the recording settings panel. It fills the output-format list, records the
 * property window's native handle when the control loads, and lets the user choose a live-stream
 * output folder, which is written to the item's recording info.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;
using System.Windows.Interop;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    public partial class VideoRecordingControl : UserControl
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoRecordingControl));

        /// <summary>
        /// Native handle of the item's property window, captured in the Loaded handler; it stays
        /// zero if capture fails.
        /// </summary>
        private IntPtr parentWindowHandle;

        public VideoRecordingControl()
        {
            InitializeComponent();
            // Lists every value of the VideoFileExtensions enum, ordered by underlying value.
            recordingFileTypeComboBox.ItemsSource = Enum.GetValues(typeof(VideoFileExtensions));
        }

        /// <summary>
        /// Expects the DataContext to be a VideoItemVM. A wrong type or a null property window
        /// throws, and the error is logged instead of propagated. The handle is zero if the window
        /// has not yet been shown.
        /// </summary>
        private void VideoRecordingUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var item = (ViewModel.VideoItemVM)this.DataContext;
                var playerPropertyWindow = item.VideoPropertyWindow;
                this.parentWindowHandle = new System.Windows.Interop.WindowInteropHelper(playerPropertyWindow).Handle;
            }
            catch (ArgumentNullException argNullEx)
            {
                log.Error(argNullEx.Message, argNullEx);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Lets the user pick the live stream output folder and sets it on the recording info,
        /// which the text box shows.
        /// </summary>
        private void LiveStreamOutputDirectoryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the catalog browser filtered to containers, owned by this control's
                // window, and allows a single selection.
                IGxDialog folderBrowser = new GxDialogClass();

                folderBrowser.Title = "Select Directory";
                folderBrowser.ButtonCaption = "Select";
                folderBrowser.AllowMultiSelect = false;

                folderBrowser.RememberLocation = true;

                //Restricting to folders ONLY; must be set AFTER RememberLocation=true
                folderBrowser.ObjectFilter = new GxFilterContainersClass();

                // A null result means the user cancelled, which leaves the folder unchanged.
                IGxObject result = CatalogExtensions.DoModalOpenSingleSelection(folderBrowser, Window.GetWindow(this));

                // Cancelling leaves the folder unchanged.
                if (result != null) //will be null if the user canceled
                {
                    // A selected folder is used as-is, while a selected file contributes its
                    // parent directory. A path that exists as neither shows a message and leaves
                    // the setting unchanged.
                    if (System.IO.Directory.Exists(result.FullName) == true)
                    {
                        ((ViewModel.VideoItemVM)DataContext).VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory = new System.IO.DirectoryInfo(result.FullName);
                    }
                    else if (System.IO.File.Exists(result.FullName) == true)
                    {
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(result.FullName);
                        ((ViewModel.VideoItemVM)DataContext).VideoItem.VideoRecordingController.VideoRecordingInfo.LiveStreamOutputDirectory = fileInfo.Directory;
                    }
                    else
                    {
                        MessageBox.Show("The directory could not be found.", "Select Directory", MessageBoxButton.OK, MessageBoxImage.Information);
                    }

                }

            }
            catch (Exception ex)
            {
                // Any failure, including a DataContext that is not a VideoItemVM, is only logged.
                log.Error(ex.Message, ex);
            }
        }
    }
}
