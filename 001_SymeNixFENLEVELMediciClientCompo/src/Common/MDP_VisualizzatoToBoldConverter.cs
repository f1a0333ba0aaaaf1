/*
 * Maps a nullable short flag to a font weight: 0 gives bold, while any other number, null or a
 * non-short value gives UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class MDP_VisualizzatoToBoldConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short? isRead = value as short?;
            if (isRead == 0)
            {
                return FontWeights.Bold;
            }
            else
            {
                // UnsetValue makes the binding fall back to the style or default weight instead of
                // forcing Normal.
                return DependencyProperty.UnsetValue;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
