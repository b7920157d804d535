// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geoprocessor): only the members this project calls.
// The geoprocessor keeps its settings; running a tool needs the host.
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.Geoprocessor
{
  public class Geoprocessor
  {
    public bool AddOutputsToMap { get; set; }

    public object Execute(string name, IVariantArray parameters, ITrackCancel trackCancel)
    {
      throw NoEngine.Error("Geoprocessor.Execute(" + name + ")");
    }
  }
}
