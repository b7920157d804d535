/*
 * WPF validation rule that passes only when the value's text names an existing directory.
 */
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Validation
{
  public class DirectoryInfoValidationRule : ValidationRule
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(DirectoryInfoValidationRule));
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // Checks any bound object by its ToString text; a relative path resolves against the
      // process's current directory.
      if (value != null && Directory.Exists(value.ToString()))
      {
        return new ValidationResult(true, "Output directory is valid.");
      }
      else
      {
        return new ValidationResult(false, "Output directory not found.");
      }
    }
  }
}
