/*
 * A WPF window that loads its XAML-defined content and gives each instance a new random Guid,
 * readable but not settable from outside.
 */
using System;
using System.Windows;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Video.Integration.View
{
    /// <summary>
    /// Interaction logic for VideoSearchResultsWindow.xaml
    /// </summary>
    public partial class VideoSearchResultsWindow : Window
    {
        private Guid uniqueWindowID;

        public VideoSearchResultsWindow()
        {
            InitializeComponent();
            // Set once, after the XAML content loads, so each window gets its own identifier.
            uniqueWindowID = Guid.NewGuid();
        }

        public Guid UniqueWindowID { get { return uniqueWindowID; } }
    }
}
