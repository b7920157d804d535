/*
 * Code-behind for a WPF user control that has no behaviour of its own beyond building its
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using log4net;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoXFormControl.xaml
    /// </summary>
    public partial class VideoXFormControl : UserControl
    {
        /// <summary>
        /// Static logger shared by every instance; nothing in this class writes to it.
        /// </summary>
        private static ILog log = ApplicationLog.GetLog(typeof(VideoXFormControl));

        #region Constructors
        public VideoXFormControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
