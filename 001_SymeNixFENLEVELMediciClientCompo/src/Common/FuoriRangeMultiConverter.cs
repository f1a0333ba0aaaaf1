/*
 * Multi-binding converter that colours a value by whether it lies between a minimum and a maximum;
 * the values arrive in that order. Each is parsed as a double from its ToString text, and a null
 * bound is simply not checked. Brushes are found by resource key through a new FrameworkElement
 * that is not in any tree, so the lookup falls through to application resources. On error an error
 * box is shown and false is returned.
 */
using System;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    /// <summary>
    /// Convertitore: in base ai minimi e massimi restituisce il colore rosso se fuori range, altrimenti grigio
    /// </summary>
    public class FuoriRangeMultiConverter : IMultiValueConverter
    {

        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                FrameworkElement fe = new FrameworkElement();

                // A failed parse leaves the variable at 0, so an unparsable value is compared as
                // 0.
                double dValue = 0;
                double DecimalMinMaxMinimo = 0;
                double DecimalMinMaxMassimo = 0;
                //Converting toDouble
                if (values[0] != null)
                    double.TryParse(values[0].ToString(), out dValue);

                if (values[1] != null)
                    double.TryParse(values[1].ToString(), out DecimalMinMaxMinimo);

                if (values[2] != null)
                    double.TryParse(values[2].ToString(), out DecimalMinMaxMassimo);

                // Example: a value of 12 with a minimum of 5 and a maximum of 10 exceeds the
                // maximum and gets the red brush. A value equal to a bound counts as in range.
                if ((values[1] != null && dValue < DecimalMinMaxMinimo) || (values[2] != null && dValue > DecimalMinMaxMassimo))
                    return (SolidColorBrush)fe.FindResource("FENLEVEL_StandardRed");
                else if (fe.FindResource("FENLEVEL_StandardGray") != null)
                    return (SolidColorBrush)fe.FindResource("FENLEVEL_StandardGray");
                else
                    return null;

            }
            catch (System.Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                // Binding fewer than three values throws on the index and ends here.
                return false;
            }

        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
