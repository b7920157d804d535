// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geometry): only the members this project calls.
namespace ESRI.ArcGIS.Geometry
{
    public enum esriMGRSModeEnum
    {
        esriMGRSMode_Automatic
    }

    /// <summary>Conversion of a point to a military grid reference; it needs the spatial engine.</summary>
    public interface IConversionMGRS
    {
        string CreateMGRS(int numDigits, bool roundNumbers, esriMGRSModeEnum mode);
    }
}
