/*
 * A rule that passes unless the value is a DependencyObject whose PropertyToValidate holds null or
 * text that DateTime.TryParse rejects; then it fails with Error as content. Parsing uses the
 * thread's current culture, not the cultureInfo argument.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class DateStringValidator : BaseValidator
    {
        public Object Error { get; set; }
        public DependencyProperty PropertyToValidate { get; set; }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            var dependencyObject = value as DependencyObject;

            if (dependencyObject != null)
            {
                var dataString = dependencyObject.GetValue(PropertyToValidate);

                DateTime dateTime;
                if (dataString == null || !DateTime.TryParse(dataString.ToString(), out dateTime))
                {
                    return new ValidationResult(false, Error);
                }
            }

            return new ValidationResult(true, null);
        }
    }
}
