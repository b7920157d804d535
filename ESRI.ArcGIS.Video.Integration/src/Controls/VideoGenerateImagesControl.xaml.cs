using log4net;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.CatalogUI;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Common.Extensions;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoGenerateImagesControl.xaml
    /// </summary>
    public partial class VideoGenerateImagesControl : UserControl
    {
        private static ILog log = ApplicationLog.GetLog(typeof(VideoGenerateImagesControl));

        public VideoGenerateImagesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only containers can be selected, one at a time, and the dialog reopens at the last
        /// location used. The result is set on the controller, which the text box shows.
        /// </summary>
        private void directoryBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IGxDialog gxDlg = new GxDialogClass();
                gxDlg.Title = "Select Directory";
                gxDlg.ButtonCaption = "Select";
                gxDlg.AllowMultiSelect = false;
                gxDlg.RememberLocation = true;
                gxDlg.ObjectFilter = new GxFilterContainersClass();

                //Get the window containing the user control
                Window ownerWindow = Window.GetWindow(this);
                // The owner window is null when the control is not hosted in a Window. A null
                // result means the dialog was cancelled and nothing changes.
                IGxObject selectedDir = gxDlg.DoModalOpenSingleSelection(ownerWindow);
                if (selectedDir != null)
                {
                    // A container the catalog can show is not always a file system directory, such
                    // as a database. Only folders that exist on disk are accepted, and anything
                    // else gets a message instead.
                    if (System.IO.Directory.Exists(selectedDir.FullName))
                    {
                        ((ViewModel.VideoItemVM)DataContext).VideoItem.VideoGenerateImagesController.ImageOutputDirectory = new System.IO.DirectoryInfo(selectedDir.FullName);
                    }
                    else
                    {
                        MessageBoxResult mbResult = MessageBox.Show("The directory could not be found.",
                            "Select Directory",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk);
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
