using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    public partial class VideoMultiplexerFunction
    {
        /// <summary>
        /// Keeps the values being validated, which UpdateMessages then reads. No parameter of this
        /// tool is derived from another.
        /// </summary>
        public void UpdateParameters(IArray paramvalues, IGPEnvironmentManager pEnvMgr)
        {
            parameters = paramvalues;
        }
    }
}
