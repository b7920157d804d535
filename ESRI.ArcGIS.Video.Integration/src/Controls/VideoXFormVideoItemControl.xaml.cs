/*
 * Code-behind for a WPF user control that does nothing beyond building its XAML-defined content in
 * the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using log4net;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using System.Windows.Interop;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoXFormVideoItemControl.xaml
    /// </summary>
    public partial class VideoXFormVideoItemControl : UserControl
    {
        /// <summary>
        /// Static logger tied to this control's type and shared by every instance; no member here
        /// writes to it.
        /// </summary>
        private static ILog log = ApplicationLog.GetLog(typeof(VideoXFormVideoItemControl));

        #region Constructors
        public VideoXFormVideoItemControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
