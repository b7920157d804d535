/*
 * Two-member enumeration; Archive is the default value zero, Stream is one.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public enum VideoFileType { Archive, Stream }
}
