/*
 * Rule that tests the text of a dependency property of the validated element against RgxPattern,
 * ignoring case. Obbligatorio decides whether an empty value passes. A non-match, or a value that
 * is not a DependencyObject, returns Error.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class RegexValidation : BaseValidator
    {
        #region Public Poperties

        public bool Obbligatorio { get; set; }
        public DependencyProperty PropertyToValidate { get; set; }
        public string RgxPattern { get; set; }
        public object Error { get; set; }
        #endregion Public Poperties

        #region Public Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The pattern is built on every call. IsMatch succeeds on a match anywhere in the text
            // unless the pattern is anchored.
            var rgx = new Regex(RgxPattern, RegexOptions.IgnoreCase);
            var obj = value as DependencyObject;
            if (Obbligatorio)
            {
                // When Obbligatorio is set, an empty string fails even if the pattern would match
                // an empty string.
                if (obj != null && !string.IsNullOrEmpty(obj.GetValue(PropertyToValidate).ToString()) && rgx.IsMatch(obj.GetValue(PropertyToValidate).ToString()))
                    return new ValidationResult(true, null);
            }
            else
            {
                // Optional fields pass when null or empty, before the pattern is tried. For
                // example, with ^\d+$ the value "" passes, "42" passes and "4a" fails.
                if (obj != null && (obj.GetValue(PropertyToValidate) == null || string.IsNullOrEmpty(obj.GetValue(PropertyToValidate).ToString())))
                    return new ValidationResult(true, null);
                if (obj != null && rgx.IsMatch(obj.GetValue(PropertyToValidate).ToString()))
                    return new ValidationResult(true, null);
            }
            return new ValidationResult(false, Error);
        }
        #endregion Public Methods
    }
}
