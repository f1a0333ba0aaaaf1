/*
 * Joins bound values into one string with the parameter as separator, dropping a value whose text
 * equals the previous input's text, so only consecutive repeats go: "A","A","B","A" with ", "
 * gives "A, B, A".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class StringAppendRemoveDuplicatesConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (!values.Any()) return string.Empty;
                string sep = parameter.ToString();
                // The first value always starts the result and is never checked for null or
                // UnsetValue, unlike later ones.
                var temp = new System.Text.StringBuilder(values[0].ToString());
                for (int i = 1; i < values.Count(); i++)
                {
                    // Later null or UnsetValue entries are skipped; the repeat test compares with
                    // the previous input entry, not with the last text appended.
                    if (values[i] != null &&
                        values[i] != DependencyProperty.UnsetValue &&
                        values[i].ToString() != values[i - 1].ToString())
                        temp.Append(string.Format("{0}{1}", sep, values[i]));
                }
                return temp.ToString();
            }
            catch (Exception ex)
            {
                // Any failure, e.g. a null parameter, shows an error box and returns false instead
                // of a string.
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
