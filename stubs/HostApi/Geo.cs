// Stand-in for the desktop GIS host API (ESRI.ArcGIS, runtime binding): only the members this project calls.
using System;
namespace ESRI.ArcGIS
{
    public class RuntimeInfo
    {
        public string Path { get; set; }
        public ProductCode Product { get; set; }
        public string Version { get; set; }
    }

    /// <summary>The host's bound runtime. No runtime is installed with the stand-in, so none is active until one is set.</summary>
    public static class RuntimeManager
    {
        public static RuntimeInfo ActiveRuntime { get; set; }

        /// <summary>Binds to the active runtime when it is of the product asked for.</summary>
        public static bool Bind(ProductCode product)
        {
            return ActiveRuntime != null && ActiveRuntime.Product == product;
        }
    }
}

namespace ESRI.ArcGIS
{
    internal static class NoEngine
    {
        /// <summary>The error a stand-in member raises where the host would need its spatial, raster or geodatabase engine.</summary>
        public static NotSupportedException Error(string member)
        {
            return new NotSupportedException(member + ": the host API stand-in has no spatial, raster or geodatabase engine.");
        }
    }
}
