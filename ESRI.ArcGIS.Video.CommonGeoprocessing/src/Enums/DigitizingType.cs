/*
 * Five-member enumeration; None comes last, with underlying value four.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public enum DigitizingType
    {
        Point,
        Polyline,
        Polygon,
        Text,
        None
    }
}
