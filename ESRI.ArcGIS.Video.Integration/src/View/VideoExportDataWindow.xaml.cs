/*
 * WPF window whose code-behind only loads its XAML-defined content, plus a static logger obtained
 * for this window type.
 */
using System.Windows;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.View
{
    /// <summary>
    /// Interaction logic for VideoExportDataWindow.xaml
    /// </summary>
    public partial class VideoExportDataWindow : Window
    {
        static ILog log = ApplicationLog.GetLog(typeof(VideoExportDataWindow));
        public VideoExportDataWindow()
        {
            InitializeComponent();
        }
    }
}
