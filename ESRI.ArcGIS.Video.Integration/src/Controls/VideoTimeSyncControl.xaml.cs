/*
 * Loads its XAML layout through InitializeComponent and creates a shared logger that no code here
 * writes to.
 */
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using System.Windows.Controls;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoTimeSyncControl.xaml
    /// </summary>
    public partial class VideoTimeSyncControl : UserControl
    {
        static ILog log = ApplicationLog.GetLog(typeof(VideoTimeSyncControl));
        public VideoTimeSyncControl()
        {
            InitializeComponent();
        }
    }
}
