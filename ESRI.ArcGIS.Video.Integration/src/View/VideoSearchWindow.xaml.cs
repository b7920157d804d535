/*
 * A WPF window whose constructor only loads the content declared in its XAML and adds no fields or
 * behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.Integration.View
{
    /// <summary>
    /// Interaction logic for VideoSearchWindow.xaml
    /// </summary>
    public partial class VideoSearchWindow : Window
    {
        public VideoSearchWindow()
        {
            // Builds the controls declared in this window's XAML markup.
            InitializeComponent();
        }
    }
}
