/*
 * Wraps an optional ArcGIS raster layer so its name and file path can be shown and bound to safely
 * when no layer is set.
 */
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.Video.Base.Model
{
    public class UIRasterLayer
    {
        public IRasterLayer RasterLayer { get; set; }
        /// <summary>
        /// Returns an empty string rather than null when no layer is assigned.
        /// </summary>
        public string Name 
        { 
            get 
            {
                if (RasterLayer != null)
                {
                    return RasterLayer.Name;
                }
                return string.Empty;
            }  
        }
        public string FilePath
        {
            get
            {
                if (RasterLayer != null)
                {
                    return RasterLayer.FilePath;
                }
                return string.Empty;
            }
        }
    }
}
