/*
 * Holds video metadata for one image named at construction: a precision timestamp, elapsed time, a
 * formatted source URI and the sensor's latitude, longitude and altitude.
 */
#region using
using System;
using ESRI.ArcGIS.Geometry;

#endregion

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    internal class MosaicDatasetVideoAttributes
    {
        string _imageName;

        public MosaicDatasetVideoAttributes(string imageName)
        {
            _imageName = imageName;
        }

        /// <summary>
        /// Nullable, so it stays null until a timestamp is assigned.
        /// </summary>
        public DateTime? PrecisionTimeStamp { get; set; }
        public System.TimeSpan ElapsedTime { get; set; }
        public string FormattedSourceUri { get; set; }
        public string ImageName { get { return _imageName; } set { _imageName = value;} }
        public double SensorLatitude { get; set; }
        public double SensorLongitude { get; set; }
        public double SensorAltitude { get; set; }
    }
}
