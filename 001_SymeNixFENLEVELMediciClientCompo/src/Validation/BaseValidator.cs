/*
 * Abstract ValidationRule base that gives every rule an on/off flag and a field name; the
 * constructor sets the flag to enabled and the name to empty.
 */
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    public abstract class BaseValidator : ValidationRule
    {
        public bool IsValidationEnabled { get; set; }

        public string FieldToValidate { get; set; }

        protected BaseValidator()
            : base()
        {
            FieldToValidate = "";
            IsValidationEnabled = true;
        }
    }
}
