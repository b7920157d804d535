using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Video.Common.Extensions;
using System.IO;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    public partial class VideoImageryControl : UserControl
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoImageryControl));

        public VideoImageryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the user pick an output folder for captured images and sets it on the imagery
        /// controller, which the text box shows. Errors are logged rather than shown to the user.
        /// </summary>
        private void directoryBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IGxDialog folderBrowser = new GxDialogClass();

                folderBrowser.Title = "Select Directory";
                folderBrowser.ButtonCaption = "Select";
                folderBrowser.AllowMultiSelect = false;
                //Note that the RememberLocation property must be set before the ObjectFilter property is set.
                folderBrowser.RememberLocation = true;
                //Note that the ObjectFilter property must be set AFTER the RememberLocation property is set.
                folderBrowser.ObjectFilter = new GxFilterContainersClass();

                // The dialog is shown modally over this control's window. A null result means the
                // user cancelled.
                IGxObject browseResult = CatalogExtensions.DoModalOpenSingleSelection(folderBrowser, Window.GetWindow(this));

                if (browseResult != null) //will be null if the user canceled
                {
                    FileInfo fileInfo = null;

                    if (System.IO.Directory.Exists(browseResult.FullName) == true)
                    {
                        ((ViewModel.VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoImageryController.ImageOutputDirectory = new DirectoryInfo(browseResult.FullName);
                    }
                    else if (System.IO.File.Exists(browseResult.FullName) == true)
                    {
                        fileInfo = new FileInfo(browseResult.FullName);
                        ((ViewModel.VideoItemVM)DataContext).VideoItem.VideoMasterController.VideoImageryController.ImageOutputDirectory = fileInfo.Directory;
                    }
                    else
                    {
                        MessageBox.Show("The directory could not be found.", "Select Directory", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
    }
}
