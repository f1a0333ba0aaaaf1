/*
 * Offsets a message row by sender type: Mittente is pushed 50 units from the left, every other
 * type 50 from the right, each with 2 above and below.
 */
using System;
using System.Globalization;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.MDP;
using System.Windows;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class MDP_TipoDestinatarioToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TipoDestinatario? tipoDest = value as TipoDestinatario?;
            if(tipoDest!=null)
            {
                if (tipoDest == TipoDestinatario.Mittente)
                {
                    return new Thickness(50, 2, 0, 2);
                }
                return new Thickness(0, 2, 50, 2);
            }
            // A null or non-TipoDestinatario value returns UnsetValue, so the binding uses its
            // fallback or the property's default margin.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
