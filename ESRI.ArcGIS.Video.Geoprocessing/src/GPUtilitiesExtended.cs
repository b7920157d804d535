/*
 * Creates one geoprocessor when the class is first used and returns that same instance to every
 * caller.
 */
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    public static class GPUtilitiesExtended
    {
        private static IGeoProcessor2 geoProcessor = new GeoProcessor();

        public static IGeoProcessor2 GetGeoProcessor
        {
            get { return geoProcessor; }
        }
    }
}
