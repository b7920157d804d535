/*
 * Declares the named option sets that the video code shares, such as digitizing mode, bitmap
 * scaling, line style, extent following and refresh rate.
 */
namespace ESRI.ArcGIS.Video.Common.Enums
{
  public enum DigitizingType
  {
    Point,
    Polyline,
    Polygon,
    Text,
    None,
    MeasurementLine
  }

  public enum BitmapScaling
  {
    Fant,
    HighQuality,
    Linear,
    LowQuality,
    NearestNeighbor,
    Unspecified
  }

  public enum EsriSimpleLineStyles
  {
    esriSLSDash,
    esriSLSDashDot,
    esriSLSDashDotDot,
    esriSLSDot,
    esriSLSSolid
  }

  public enum FollowExtentType
  {
    Manual,
    FullExtent,
    FullExtentExpanded
  }
  
  public enum GraphicsRefreshRate
  {
    Low,
    Medium,
    High
  }

  public enum AccuracyElevationType
  {
    /// <summary>
    /// These values are pinned at 0 to 3, so int casts keep their meaning if members are reordered;
    /// the other enums number their members from 0 in declaration order.
    /// </summary>
    None = 0,
    Constant = 1,
    MapLayer = 2,
    File = 3
  }

  public enum AndOr
  {
    AND,
    OR
  }

  public enum GraphicInfoType
  {
    Platform,
    PlatformTrail,
    FrameOutline,
    FrameCenter,
    FieldOfView
  }
}
