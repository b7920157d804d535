namespace ESRI.ArcGIS.Video.Common.Enums
{
    /// <summary>
    /// The type of data the video recording controls are recording when the
    /// user initiates a recording event
    /// </summary>
    public enum VideoRecordingType
    {
        /// <summary>
        /// The Digitized members cover point, line, polygon and text; Outline, Platform and Target
        /// come from adorners rather than drawing.
        /// </summary>
        DigitizedPoint,
        DigitizedLine,
        DigitizedPolygon,
        DigitizedText,
        Outline,
        Platform, // data from the platform location adorner
        Target  // data from the target location adorner
    }
}
