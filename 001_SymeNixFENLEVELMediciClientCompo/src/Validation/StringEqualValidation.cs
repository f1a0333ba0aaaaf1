/*
 * Rule that requires a dependency property of the validated element to equal a fixed string
 * (STRING mode) or the same property on another element (CONTROL mode). Texts are compared with
 * ToString() and a case-sensitive ordinal string.Equals, and a null on either side fails with
 * Error. A value that is not a DependencyObject passes.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class StringEqualValidation : BaseValidator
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
        /// <summary>
        /// Read only in CONTROL mode, where PropertyToValidate is read from this object and from
        /// the validated element alike.
        /// </summary>
        public DependencyObject ObjectToCompare { get; set; }
        public string StringToCompare { get; set; }

        #endregion Public Poperties

        #region Public Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            switch (CompareType)
            {
                case CompareTypes.CONTROL:
                    var objToVerify = value as DependencyObject;
                    if (objToVerify != null)
                    {
                        // For a confirm field, "Secret1" against "Secret1" passes, while "Secret1"
                        // against "secret1" fails.
                        if (ObjectToCompare.GetValue(PropertyToValidate) == null || objToVerify.GetValue(PropertyToValidate) == null || !string.Equals(ObjectToCompare.GetValue(PropertyToValidate).ToString(), objToVerify.GetValue(PropertyToValidate).ToString()))
                            return new ValidationResult(false, Error);
                    }
                    return new ValidationResult(true, null);
                case CompareTypes.STRING:
                    var obj = value as DependencyObject;
                    if (obj != null)
                    {
                        // If StringToCompare is left null, no element value can equal it, so every
                        // element fails.
                        if (obj.GetValue(PropertyToValidate) == null || !string.Equals(StringToCompare, obj.GetValue(PropertyToValidate).ToString()))
                            return new ValidationResult(false, Error);
                    }
                    return new ValidationResult(true, null);
                default:
                    // Reached only by a CompareType value outside the two members, and it passes.
                    return new ValidationResult(true, null);
            }
        }
        #endregion Public Methods
    }
}
