/*
 * Inverse of StringEqualValidation: the rule fails with Error when the property text equals
 * StringToCompare (STRING mode) or the same property on ObjectToCompare (CONTROL mode). A null
 * value on either side also fails, and a value that is not a DependencyObject passes.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class StringNotEqualValidation : BaseValidator
    {
        public enum CompareTypes
        {
            STRING,
            CONTROL
        }

        #region Public Poperties

        public CompareTypes CompareType { get; set; }
        public object Error { get; set; }
        public DependencyProperty PropertyToValidate { get; set; }
        public DependencyObject ObjectToCompare { get; set; }
        public string StringToCompare { get; set; }

        #endregion Public Poperties

        #region Public Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (CompareType == CompareTypes.CONTROL)
            {
                var obj = value as DependencyObject;
                if (obj != null)
                {
                    // For example, a new value equal to the other element's value fails. The
                    // comparison is case-sensitive, so "Abc" against "abc" passes.
                    if (ObjectToCompare.GetValue(PropertyToValidate) == null || obj.GetValue(PropertyToValidate) == null || string.Equals(ObjectToCompare.GetValue(PropertyToValidate).ToString(), obj.GetValue(PropertyToValidate).ToString()))
                        return new ValidationResult(false, Error);
                }
                return new ValidationResult(true, null);
            }
            if (CompareType == CompareTypes.STRING)
            {
                var obj = value as DependencyObject;
                if (obj != null)
                {
                    // A null property value fails here as well, even though it cannot equal a
                    // string.
                    if (obj.GetValue(PropertyToValidate) == null || string.Equals(StringToCompare, obj.GetValue(PropertyToValidate).ToString()))
                        return new ValidationResult(false, Error);
                }
                return new ValidationResult(true, null);
            }
            // Any CompareType outside the two members passes.
            return new ValidationResult(true, null);
        }
        #endregion Public Methods
    }
}
