/*
 * Rule that reads a string dependency property from the validated element and fails when that
 * string is non-blank but shorter than eight characters.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
   public class PasswordValidation: BaseValidator
    {
       public DependencyProperty PropertyToValidate { get; set; }
       public override ValidationResult Validate(object value, CultureInfo cultureInfo)
       {
          if ( value is DependencyObject)
          {
             var valore = (value as DependencyObject).GetValue(PropertyToValidate) as string;
             // Blank and non-string values pass, so the rule checks length only. For example,
             // "abc" fails, "" passes, and "abcdefgh" passes.
             if (!string.IsNullOrWhiteSpace(valore) && valore.Length < 8)
                return new ValidationResult(false, "La password deve essere almeno di 8 caratteri");
          }
             return new ValidationResult(true, null);
       }
    }
}
