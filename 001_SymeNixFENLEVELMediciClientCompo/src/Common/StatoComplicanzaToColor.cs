/*
 * Value converter that maps a numeric state to a row brush looked up as a named resource: -1, 1, 0
 * and -2 select the FENLEVEL_Standard Red, Orange, Green and Gray resources, and any other value
 * or null gives a transparent brush. Any error is shown in an error message box, and the gray
 * brush is returned. Converting back gives null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{

    // Viene passato lo stato numerico per colorare la riga in diversi colori
    public class StatoComplicanzaToColor : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Nullable<Int16> Stato = null;
                // This element belongs to no tree, so FindResource on it can resolve only
                // application-level and system resources.
                FrameworkElement ParentFrameworkElement = new FrameworkElement();
                if (value != null)
                {
                    // Convert.ToInt16 accepts any convertible value, so the string "1" or the
                    // double 1.0 both become 1. A non-numeric or out-of-range value throws and
                    // goes to the catch.
                    Stato = System.Convert.ToInt16(value);
                }
                // A null state matches no case and falls to default.
                switch (Stato)
                {
                    case -1:
                        return (SolidColorBrush)ParentFrameworkElement.FindResource("FENLEVEL_StandardRed");
                    case 1:
                        return (SolidColorBrush)ParentFrameworkElement.FindResource("FENLEVEL_StandardOrange");
                    case 0:
                        return (SolidColorBrush)ParentFrameworkElement.FindResource("FENLEVEL_StandardGreen");
                    case -2:
                        return (SolidColorBrush)ParentFrameworkElement.FindResource("FENLEVEL_StandardGray");
                    default:
                        return Brushes.Transparent;
                }
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                return (SolidColorBrush)new FrameworkElement().FindResource("FENLEVEL_StandardGray");
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
