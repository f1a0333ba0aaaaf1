/*
 * Rule that fails with the configured Error when the validated ItemsControl holds no items, and
 * passes otherwise.
 */
using System.Globalization;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public class ItemsControlEmptyValidation : BaseValidator
    {
        #region Public Poperties

        public object Error { get; set; }

        #endregion Public Poperties

        #region Public Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value is the control itself, as ValidationBehaviour passes it, so the rule
            // counts the control's items rather than bound data.
            var control = (ItemsControl)value;
            if (control == null || control.Items.Count == 0)
                return new ValidationResult(false, Error);
            return new ValidationResult(true, null);
        }
        #endregion Public Methods
    }
}
