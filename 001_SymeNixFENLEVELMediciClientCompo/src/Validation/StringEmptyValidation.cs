using System;
using System.Windows.Controls;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Validation
{
    /// <summary>
    /// Validation rule that fails when the bound DependencyProperty's value is null or renders as
    /// empty text.
    /// </summary>
    public class StringEmptyValidation : BaseValidator
    {
        #region PROPRIETA'
        /// <summary>
        /// Restituisce o imposta il messaggio di errore da visualizzare
        /// quando la validazione non va a buon fine
        /// </summary>
        public Object Error { get; set; }

        /// <summary>
        /// Restituisce o imposta la DependencyProperty associata
        /// </summary>
        public System.Windows.DependencyProperty PropertyToValidate { get; set; }
        #endregion

        #region METODI
        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="value">Oggetto da validare</param>
        /// <param name="cultureInfo">CultureInfo per la validazione</param>
        /// <returns>Restituisce un oggetto di tipo ValidationResult corrispondente ad una istanza
        /// di Error, in caso di validazione fallita, oppure un oggetto che corrisponde alla validazione avvenuta
        /// correttamente</returns>
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            System.Windows.DependencyObject dpo = value as System.Windows.DependencyObject;
            // Only null and an empty ToString() fail; whitespace-only text passes. On failure,
            // Error is passed as the error content as it is.
            if (dpo.GetValue(this.PropertyToValidate) == null ||
               string.IsNullOrEmpty(dpo.GetValue(this.PropertyToValidate).ToString()))
                return new ValidationResult(false, this.Error);
            else
                return new ValidationResult(true, null);
        }
        #endregion
    }
}
