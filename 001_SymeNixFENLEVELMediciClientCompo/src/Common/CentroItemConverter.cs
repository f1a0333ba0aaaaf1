/*
 * WPF multi-binding converter that shows the Descrizione of the Centro whose IdCentro matches the
 * id in the second bound value, searched in the collection passed as the first bound value; it
 * works one way only.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class CentroItemConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if ((values != null) && (values.Length >= 2))
            {

                var availableCentri = values[0] as ObservableCollection<Centro>;
                // The second value must be a boxed int; anything else, null included, becomes 0,
                // which means "no centre" and gives an empty string.
                int idCentro = (int)((values[1] as int?) ?? 0);
                if (idCentro == 0) return "";
                if (availableCentri == null) return "";
                
                // An id with no match, e.g. 7 when the collection holds no centre 7, falls through
                // to the empty string.
                Centro centro = availableCentri.FirstOrDefault(p => p.IdCentro== idCentro);
                if (centro != null) return centro.Descrizione;
                
            }
            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();

        }
    }


}
