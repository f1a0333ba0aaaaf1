/*
 * A DoubleUpDown that turns either decimal key into the current culture's separator and rolls back
 * any text change that does not match a numeric pattern limited by NumberDecimal.
 */
namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;
    using Xceed.Wpf.Toolkit;

    /// <summary>
    /// Gestisce un controllo DoubleUpDown con maschera per i valori da inserire
    /// </summary>
    public class DoubleUpDownEx : DoubleUpDown
    {
        public static readonly DependencyProperty NumberDecimalProperty =
            DependencyProperty.Register("NumberDecimal", typeof(int?), typeof(DoubleUpDownEx), new PropertyMetadata((PropertyChangedCallback)null));

        public int? NumberDecimal
        {
            get { return (int?)GetValue(NumberDecimalProperty); }
            set { SetValue(NumberDecimalProperty, value); }
        }

        /// <summary>
        /// When '.' or ',' is typed and is not the culture's separator, the key is swallowed and a
        /// new text composition carrying the culture's separator is started in its place. Other
        /// input is left as it is.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (e.Text == "." || e.Text == ",")
            {
                if (e.Text != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                {
                    e.Handled = true;
                    TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, e.OriginalSource as IInputElement, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                }
            }
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            string regex;

            // With null, any number of decimals is allowed; with 0, only integers; with n, at most
            // n digits after one separator. For example, with 2, "-12,34" passes and "12.345"
            // fails. Both '.' and ',' match in every case, and "" and "-" also pass.
            switch (NumberDecimal)
            {
                case null:
                    regex = @"^-?\d*(\.|,)?\d*$";
                    break;
                case 0:
                    regex = @"^-?\d*$";
                    break;
                default:
                    regex = @"^-?\d*(\.|,)?\d{0," + NumberDecimal + "}$";
                    break;
            }

            if (Regex.IsMatch(newValue, regex))
            {
                base.OnTextChanged(oldValue, newValue);
            }
            else
            {
                // A rejected change restores the previous text and puts the caret one position
                // left of where it stood. For example, a caret at 4 after the bad character ends
                // at 3, which is just before the spot of the rejected input.
                var index = this.TextBox.CaretIndex - 1;
                this.TextBox.Text = oldValue;
                if (index >= 0)
                {
                    this.TextBox.CaretIndex = index;
                }
            }
        }
    }
}
