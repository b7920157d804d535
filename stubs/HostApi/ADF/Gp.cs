// Stand-in for the desktop GIS host API (ESRI.ArcGIS.ADF.CATIDs): only the members this project calls.
using System.Collections.Generic;

namespace ESRI.ArcGIS.ADF.CATIDs
{
    /// <summary>The host's category of geoprocessing tool factories, as registered class keys.</summary>
    public static class GPFunctionFactories
    {
        private static readonly HashSet<string> registered = new HashSet<string>();

        public static void Register(string regKey) { registered.Add(regKey); }

        public static void Unregister(string regKey) { registered.Remove(regKey); }
    }
}
