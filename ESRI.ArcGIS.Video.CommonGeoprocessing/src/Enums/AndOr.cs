/*
 * Declares a two-member enumeration, AND and OR, valued zero and one.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public enum AndOr { AND, OR }
}
