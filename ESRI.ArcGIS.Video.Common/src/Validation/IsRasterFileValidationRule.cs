/*
 * WPF validation rule that passes when the path string opens as a raster layer through
 * GeneralArcObjectsFunctions.OpenRasterFile.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Validation
{
  public class IsRasterFileValidationRule : ValidationRule
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(IsRasterFileValidationRule));
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // Null, empty and whitespace-only text fail at once; a non-string value throws
      // InvalidCastException in the cast.
      if (String.IsNullOrEmpty((String)value) || string.IsNullOrWhiteSpace((String)value) || ((String)value).Length==0)
      {
        return new ValidationResult(false, "The selected raster file was not found or is invalid");
      }

      string raster = (string)value;
      // Splits the path so that C:\Data\dem.tif gives the folder C:\Data and the name dem.tif,
      // which are passed as name and then folder.
      string file = Path.GetDirectoryName(raster);
      string name = Path.GetFileName(raster);

      IRasterLayer rasterLayer = GeneralArcObjectsFunctions.OpenRasterFile(name, file);

      // Any path that OpenRasterFile cannot open as a layer counts as not found or invalid.
      if (rasterLayer == null)
      {
        return new ValidationResult(false, "The selected raster file was not found or is invalid");
      }
      else
      {
        return new ValidationResult(true, null);
      }
    }
  }
}
