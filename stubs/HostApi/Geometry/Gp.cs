// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geometry): only the members this project calls.
namespace ESRI.ArcGIS.Geometry
{
    public interface ICompositeXform : IGeodataXform { }

    public interface ICompositeXform2 : IGeodataXform { }
}
