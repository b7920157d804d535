using System.Collections.ObjectModel;
using System.ComponentModel;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Model
{
    /// <summary>
    /// Interface to Video XForm Info View Model used to manage rubber sheeting of the video to the map.
    /// </summary>
    public interface IVideoXFormInfo
    {
        /// <summary>
        /// Gets or sets the accuracy elevation type to measure accuracy
        /// </summary>
        AccuracyElevationType AccuracyElevationType { get; set; }

        /// <summary>
        /// Gets or sets the elevation constant to adjust for measure accuracy
        /// </summary>
        int ElevationConstant { get; set; }

        /// <summary>
        /// Gets or sets the raster file path
        /// </summary>
        string RasterFilePath { get; set; }

        /// <summary>
        /// Gets or sets the selected map raster layer
        /// </summary>
        UIRasterLayer RasterMapLayer { get; set; }

        /// <summary>
        /// Gets or sets the raster layer collection current in memory of ArcMap
        /// </summary>
        ObservableCollection<UIRasterLayer> RasterLayerCollection { get; set; }

        /// <summary>
        /// Represents the method that will handle the PropertyChanged event raised when a property is changed on a component.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
    }
}
