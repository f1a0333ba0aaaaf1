/*
 * Turns a stored code into its description, using the converter parameter as the key that picks
 * one code list from Instances.Instance.CodificheAnagrafica.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class CodificaAnagraficaToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string ret = "";

            if (parameter == null || value == null) return ret;

            KeyValuePair<string, List<CodificaAnagrafica>> codice = Instances.Instance.CodificheAnagrafica.FirstOrDefault(x => x.Key == parameter.ToString());
            // The value is first compared as a numeric id with IdCodifica; the cast unboxes, so
            // this lookup expects a boxed short or null.
            CodificaAnagrafica codifica = codice.Value.FirstOrDefault(x => x.IdCodifica == (short?)value);
            if (codifica != null)
            {
                ret = codifica.Descrizione;
            }
            else
            {
                // Only if no entry has that id is the value's text compared with Codice, e.g.
                // "A1"; when neither lookup matches, the result stays the empty string.
                codifica = codice.Value.FirstOrDefault(x => x.Codice == value.ToString());
                if (codifica != null)
                {
                    ret = codifica.Descrizione;
                }
            }
            return ret;            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
