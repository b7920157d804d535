/*
 * Names five image export formats, numbered from bmp as 0 to tiff as 4.
 */
namespace ESRI.ArcGIS.Video.Common.Enums
{
    public enum ImageExportType
    {
        bmp,
        gif, 
        jpg,
        png,
        tiff
    }
}
