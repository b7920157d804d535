using System.Windows.Controls;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Catalog;

namespace ESRI.ArcGIS.Video.Integration.View
{
    /// <summary>
    /// Interaction logic for VideoPropertyWindow, which contains the Tabs for the Tab Control.
    /// </summary>
    public partial class VideoPropertyWindow : VideoWindowBase
    {
        /// <summary>
        /// Builds the tab control declared in the XAML; each tab hosts one control, and Imagery
        /// nests its own tab control.
        /// </summary>
        public VideoPropertyWindow()
        {
            InitializeComponent();
        }
    }
}
