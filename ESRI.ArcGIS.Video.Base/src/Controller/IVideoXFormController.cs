using ESRI.ArcGIS.Video.Base.Model;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    /// <summary>
    /// Interface to display points on the map based on video coordinates.
    /// </summary>
    public interface IVideoXFormController
    {
        /// <summary>
        /// Gets or sets the VideoXFormInfo
        /// </summary>
        IVideoXFormInfo VideoXFormInfo { get; set; }

        /// <summary>
        /// Refreshes the current raster layer list
        /// </summary>
        void RefreshRasterLayerCollection();
    }
}
