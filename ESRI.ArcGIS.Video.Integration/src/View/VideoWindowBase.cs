/*
 * Abstract base window that lets derived windows carry a settable integer video identifier.
 */
using System.Windows;
using ESRI.ArcGIS.Video.Common;

namespace ESRI.ArcGIS.Video.Integration.View
{
    public abstract class VideoWindowBase : Window
    {
        public int VideoID { get; set; }
    }
}
