/*
 * WPF validation rule that checks only that the value is a well-formed path; it does not check
 * that the directory exists.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Validation
{
  public class DirectoryInfoValidationRule3 : ValidationRule
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(DirectoryInfoValidationRule3));
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      try
      {
        // A non-string value throws InvalidCastException here, which the outer catch logs and
        // reports with its message. A null value fails in IndexOfAny and is caught by the inner
        // catch.
        string path = (string)value;
        try
        {
          // Check for invalid characters.
          if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            return new ValidationResult(false, "The path is invalid.");

          // Check for valid path.
          var dir = new DirectoryInfo(path);

          // Reached only when DirectoryInfo accepted the path; it throws for an empty string, and
          // the inner catch turns that into "The path is invalid."
          return new ValidationResult(true, null);
        }
        catch (Exception)
        {
          // Cannot get directory information.
          return new ValidationResult(false, "The path is invalid.");
        }
      }
      catch (Exception ex)
      {
        log.Error(ex.Message, ex);
        return new ValidationResult(false, ex.Message);
      }
    }
  }
}
