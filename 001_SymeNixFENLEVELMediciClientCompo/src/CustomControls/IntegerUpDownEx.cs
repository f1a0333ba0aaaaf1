/*
 * Limits an Xceed IntegerUpDown's text to an optional minus sign followed by digits and undoes any
 * other edit; empty text and a lone minus still pass, and null text is ignored.
 */
using Xceed.Wpf.Toolkit;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls
{
    public class IntegerUpDownEx : Xceed.Wpf.Toolkit.IntegerUpDown
    {
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            if (newValue != null)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(newValue, @"^-?\d*$"))
                {
                    base.OnTextChanged(oldValue, newValue);
                }
                else
                {
                    // Read before the text is restored, so the caret can go back one place, to
                    // just before the rejected character.
                    int x = this.TextBox.CaretIndex - 1;
                    this.TextBox.Text = oldValue;
                    if (x >= 0)
                    {
                        this.TextBox.CaretIndex = x;

                    }
                }
            }
        }

    }
}
