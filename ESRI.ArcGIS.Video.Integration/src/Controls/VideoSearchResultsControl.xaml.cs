/*
 * Code-behind for a WPF results grid that scrolls the selected row into view whenever the
 * selection changes, including changes made through binding.
 */
using System.Windows.Controls;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoSearchResultsControl.xaml
    /// </summary>
    public partial class VideoSearchResultsControl : UserControl
    {
        private static ILog log = ApplicationLog.GetLog(typeof(VideoSearchResultsControl));

        #region Constructors
        public VideoSearchResultsControl()
        {
            InitializeComponent();
        }
        #endregion

        #region UI Events
        private void VideoSearchResultsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            // Skips a sender that is not a DataGrid and a cleared selection, where SelectedItem is
            // null.
            if (grid != null && grid.SelectedItem != null)
            {
                grid.ScrollIntoView(grid.SelectedItem);
            }
        }
        #endregion
    }
}
