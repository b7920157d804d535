/*
 * Code-behind for the general-properties panel, which only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    public partial class VideoGeneralPropertiesControl : UserControl
    {
        public VideoGeneralPropertiesControl()
        {
            InitializeComponent();
        }
    }
}
