/*
 * Five lowercase members valued zero through four; ToString returns them as written.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public enum ImageExtension
    {
        jp2,
        jpg,
        ntf,
        png,
        tif
    }
}
