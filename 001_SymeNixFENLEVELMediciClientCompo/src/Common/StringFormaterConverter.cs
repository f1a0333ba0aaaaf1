/*
 * Multi-binding converter that formats a number as text. values[0] holds the number and values[1]
 * an optional .NET format string. The value is tried first as an int and then as a double, each
 * parsed from its ToString text. A missing or unparsable value shows "--".
 */
using System;

using System.Windows.Data;
using System.Windows;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    /// <summary>
    /// Converte Valori Nullable o valori vai in stringa in stringa formattata a seconda del SFormat
    /// </summary>
    public class StringFormaterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (values[0] == null || values[0] == DependencyProperty.UnsetValue)
                {
                    return "--";
                }
                int valInt;
                String SFormat;
                // Example: "42" with format "D3" gives "042". "3.5" fails int parsing and, under a
                // culture whose decimal point is '.', gives "3.50" with format "F2".
                if (int.TryParse(values[0].ToString(), out valInt))
                {
                    if (values[1] == null || values[1] == DependencyProperty.UnsetValue)
                        return valInt.ToString();
                    else
                    {
                        SFormat = values[1] as string;
                        // A non-string format becomes null here, and ToString(null) uses the
                        // general format. An empty format skips this branch; the value then also
                        // parses as a double, meets the same empty check and ends as "--".
                        if (SFormat != string.Empty)
                            return valInt.ToString(SFormat);
                    }
                }
                double valDouble;
                if (double.TryParse(values[0].ToString(), out valDouble))
                {
                    if (values[1] == null || values[1] == DependencyProperty.UnsetValue)
                        return valDouble.ToString();
                    else
                    {
                        SFormat = values[1] as string;
                        if (SFormat != string.Empty)
                            return valDouble.ToString(SFormat);
                    }
                }
                // Reached when the text parses as neither number, such as "abc", or when the
                // format string is empty.
                return "--";
            }
            catch (System.Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                // Errors are shown to the user and false is returned, for example when only one
                // value is bound and it parses as a number.
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
