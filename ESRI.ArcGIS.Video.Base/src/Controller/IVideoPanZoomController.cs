using System.Drawing;
using System.Windows;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Holds the pan and zoom state of the video together with the size and placement of the
    /// overview maps. RegionOfInterest is given in video pixel coordinates, inside the bounds of
    /// VideoSize. When the video is not zoomed, RegionOfInterest is expected to cover the whole
    /// frame. The overview sizes and origins are WPF layout units and are not video pixels.
    /// </summary>
    public interface IVideoPanZoomController
    {
        /// <summary>
        /// Gets the Region of Interest on the Panned Video
        /// </summary>
        Rectangle RegionOfInterest { get; }

        /// <summary>
        /// Gets the Video Size for convenience
        /// </summary>
        System.Drawing.Size VideoSize { get; }

        /// <summary>
        /// Gets or sets a value determining if the Full Extent Rectangle is Visible
        /// </summary>
        Visibility IsOverviewMapVisible { get; set; }

        /// <summary>
        /// Gets a value determining if the video is Zoomed or not.
        /// </summary>
        bool IsZoomed { get; }

        /// <summary>
        /// Gets or sets the height of the Orientation Map in Background Video
        /// </summary>
        double FullExtentOrientationMapHeight { get; set; }

        /// <summary>
        /// Gets or sets the height of the Area of Interest Map in Foreground Video
        /// </summary>
        double AreaOfInterestOrientationMapHeight { get; set; }

        /// <summary>
        /// Gets or sets the width of the Area of Interest Map in Foreground Video
        /// </summary>
        double AreaOfInterestOrientationMapWidth { get; set; }

        /// <summary>
        /// Gets or sets the origin X Coordinate of the Area of Interest Map in Foreground Video
        /// </summary>
        double AreaOfInterestOrientationMapOriginX { get; set; }

        /// <summary>
        /// Gets or sets the origin Y Coordinate of the Area of Interest Map in Foreground Video
        /// </summary>
        double AreaOfInterestOrientationMapOriginY { get; set; }

        /// <summary>
        /// Gets or sets the margin used for the Area of Interest Map in Foreground Video
        /// </summary>
        Thickness AreaOfInterestOverviewMargin { get; set; }
    }
}
