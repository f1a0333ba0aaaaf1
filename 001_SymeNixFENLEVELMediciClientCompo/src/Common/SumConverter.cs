/*
 * Adds up all bound values as integers; anything that is not a boxed int, such as null, UnsetValue
 * or a double, counts as 0, so 3, null and 4 give 7.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class SumConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return values.Select(x => { int? a = x as int?; return a.HasValue ? a.Value : 0; }).Sum();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
