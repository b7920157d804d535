/*
 * Seven members valued zero to six; the four Digitized members come first.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public enum VideoRecordingType
    {
        DigitizedPoint,
        DigitizedLine,
        DigitizedPolygon,
        DigitizedText,
        Platform,
        FrameCenter,
        FrameOutline
    }
}
