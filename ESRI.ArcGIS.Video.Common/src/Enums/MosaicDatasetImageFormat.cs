/*
 * Names three mosaic dataset image formats: jp2 is 0, ntf 1, tif 2.
 */
namespace ESRI.ArcGIS.Video.Common.Enums
{
    public enum MosaicDatasetImageFormat { jp2, ntf, tif }
}
