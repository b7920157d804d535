/*
 * WPF validation rule that accepts an existing directory unless its text ends with ".gdb", which
 * gets its own message.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Validation
{
  public class DirectoryInfoValidationRule2 : ValidationRule
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(DirectoryInfoValidationRule2));
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (value != null)
      {
        // The ".gdb" test is case-sensitive, so an existing "Data.GDB" passes. A missing path
        // ending in ".gdb" gets the geodatabase message, not the not-found one.
        if (Directory.Exists(value.ToString()) && !value.ToString().EndsWith(".gdb"))
        {
          return new ValidationResult(true, "Output directory is valid.");
        }
        else if (value.ToString().EndsWith(".gdb"))
        {
          return new ValidationResult(false, "Imagery cannot be save to a file geodatabase.");
        }
      }
      return new ValidationResult(false, "Output directory not found.");
    }
  }
}
