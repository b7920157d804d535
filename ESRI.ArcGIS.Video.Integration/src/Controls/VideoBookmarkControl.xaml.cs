/*
 * Code-behind for the bookmark panel. It forwards mouse-wheel input over the bookmark grid to the
 * surrounding scroll viewer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    public partial class VideoBookmarkControl : UserControl
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoBookmarkControl));

        public VideoBookmarkControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Scrolls by a third of the wheel delta, using integer division. A forward notch with
        /// delta 120 lowers the vertical offset by 40 and moves the view up; errors are logged.
        /// </summary>
        private void BookmarkDataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
           try
           {
            if (this.VideoBookmarkControlScrollViewer != null)
	        {
		        this.VideoBookmarkControlScrollViewer.ScrollToVerticalOffset(this.VideoBookmarkControlScrollViewer.VerticalOffset - e.Delta/3);
	        }
           }
           catch (Exception ex)
           {
               log.Error(ex.Message, ex);
           }
        }
    }
}
