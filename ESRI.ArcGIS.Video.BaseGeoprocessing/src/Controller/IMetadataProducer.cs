using System;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Events;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Controller
{
    /// <summary>
    /// Raises VideoMetadataChanged for each decoded frame's metadata and keeps the latest set.
    /// </summary>
    public interface IMetadataProducer
    {
        /// <summary>
        /// Gets the metadata of the latest completed batch
        /// </summary>
        MetadataInfo2 CurrentMetadataInfo { get; }

        event EventHandler<VideoMetadataEventArgs> VideoMetadataChanged;
    }
}
