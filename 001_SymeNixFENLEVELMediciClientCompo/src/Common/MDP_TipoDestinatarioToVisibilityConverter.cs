/*
 * Picks which side element to show by sender type: with parameter "DX" an element is visible only
 * for Mittente, with "SX" only for other types. Hidden, not Collapsed, keeps the space reserved,
 * so the layout of both sides stays the same.
 */
using System;
using System.Globalization;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.MDP;
using System.Windows;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class MDP_TipoDestinatarioToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TipoDestinatario? tipo = value as TipoDestinatario?;
            if(tipo!=null)
            {
                // The parameter must be set whenever the value is a TipoDestinatario; the
                // comparison is case-sensitive, so "dx" hides the element for every type.
                string param=parameter.ToString();
                if(tipo==TipoDestinatario.Mittente)
                {
                    if(param=="DX")
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Hidden;
                    }
                }
                // caso diverso da Mittente quindi Destinatario
                if (param == "SX")
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }

            }
            // A null or unrelated value hides the element whatever the parameter.
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
