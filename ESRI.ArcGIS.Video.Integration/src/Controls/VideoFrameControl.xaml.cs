/*
 * Code-behind for a user control whose only work is loading its XAML content, with a logger kept
 * for the type.
 */
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoFrameControl.xaml
    /// </summary>
    ///
    public partial class VideoFrameControl : UserControl
    {
        private static ILog log = ApplicationLog.GetLog(typeof(VideoFrameControl));

        public VideoFrameControl()
        {
            InitializeComponent();
        }
    }
}
