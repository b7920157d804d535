// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geodatabase): only the members this project calls.
namespace ESRI.ArcGIS.Geodatabase
{
    public class GPMessages : GPMessagesClass
    {
    }
}
