/*
 * A rule that fails with Error when the value is a DependencyObject whose PropertyToValidate is
 * null, DateTime.MinValue or DateTime.MaxValue. It passes otherwise, including for values that are
 * not DependencyObjects.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class DateValidation : BaseValidator
    {
        public Object Error { get; set; }
        public DependencyProperty PropertyToValidate { get; set; }

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            var dependencyObject = value as DependencyObject;

            if (dependencyObject != null)
            {
                // The null test comes first so the DateTime unboxing never sees null; a non-null
                // value of another type throws InvalidCastException.
                if (dependencyObject.GetValue(PropertyToValidate) == null
                    || (DateTime)dependencyObject.GetValue(PropertyToValidate) == DateTime.MinValue
                    || (DateTime)dependencyObject.GetValue(PropertyToValidate) == DateTime.MaxValue)
                {
                    return new ValidationResult(false, Error);
                }
            }

            return new ValidationResult(true, null);
        }
    }
}
