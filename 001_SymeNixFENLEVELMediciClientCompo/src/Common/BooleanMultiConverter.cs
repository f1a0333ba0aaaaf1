/*
 * Multi-binding converter that gives true only when there are values and all of them are true.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class BooleanMultiConverter : IMultiValueConverter
   {
      public virtual object Convert(object[] values, Type targetType,
                     object parameter, System.Globalization.CultureInfo culture)
      {
         // An empty array gives false rather than the vacuous true of All; a null or non-bool
         // entry makes the cast throw.
         return values.Length > 0 && values.All(value => (bool)value);
      }
      public object[] ConvertBack(object value, Type[] targetTypes,
      object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
   }
}
