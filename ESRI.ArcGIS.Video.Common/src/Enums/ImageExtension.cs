namespace ESRI.ArcGIS.Video.Common.Enums
{
    /// <summary>
    /// Supported video image extensions
    /// </summary>
    public enum ImageExtension { jp2, jpg, ntf, png, tif, pgw, tfw, None }
}
