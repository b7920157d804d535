/*
 * WPF validation rule that accepts a whole number from 0 to 255 inclusive.
 */
using System.Globalization;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Validation
{
  public class IsRGBColorValueValidationRule : ValidationRule
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(IsRGBColorValueValidationRule));
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      ValidationResult result = new ValidationResult(true, null);
      int num = 0;
      // "255" passes, "256" and "-1" fail the range, and "12.5" fails parsing; both failures give
      // the same message. A null value throws in ToString.
      if (int.TryParse(value.ToString(), out num))
      {
        if (num < 0 || num > 255)
        {
          result = new ValidationResult(false, "The value is invalid. Enter a value between 0 - 255.");
        }
      }
      else
      {
        result = new ValidationResult(false, "The value is invalid. Enter a value between 0 - 255.");
      }

      return result;
    }
  }
}
