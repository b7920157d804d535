/*
 * WPF validation rule that accepts a string holding a positive whole number.
 */
using System.Globalization;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Validation
{
  public class IsMetadataRecordingRateValidRule : ValidationRule
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(IsMetadataRecordingRateValidRule));
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (value != null)
      {
        // A non-string value throws InvalidCastException here.
        string valueToCheck = (string)value;
        int check = -1;
        bool successConvertCheck = int.TryParse(valueToCheck, out check);
        if (successConvertCheck)
        {
          // Accepts 1 through int.MaxValue minus 1: "0" and "-5" fail, and "2147483647" parses but
          // fails the upper bound.
          if (check > 0 && check < int.MaxValue)
          {
            return new ValidationResult(true, "Number is valid");
          }
        }
      }

      return new ValidationResult(false, "Value must be a number greater than 0");
    }
  }
}
