/*
 * WPF validation rule that passes when the value's text parses as a 32-bit int.
 */
using System.Globalization;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Validation
{
  public class IsIntegerValidationRule : ValidationRule
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(IsIntegerValidationRule));
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      ValidationResult result = new ValidationResult(true, null);
      int num = 0;
      // Parses with the current culture, not cultureInfo. Text such as "3000000000" fails as out
      // of range, and a null value throws in ToString.
      if (!int.TryParse(value.ToString(), out num))
      {
        result = new ValidationResult(false, "The value is invalid");
      }

      return result;
    }
  }
}
