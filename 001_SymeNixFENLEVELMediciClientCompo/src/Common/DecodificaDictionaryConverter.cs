/*
 * Looks up the settings entry named by the converter parameter in a dictionary keyed by property
 * name, and hands that entry to the binding. A missing key yields a new empty settings object
 * instead of null, so bindings on its properties still get a source. A value of any other type
 * yields null. Errors are shown in an error box, and false is returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class DecodificaDictionaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var listaImpostazioni = value as Dictionary<string, SchedePrestazioniImpostazione>;
                if (listaImpostazioni != null)
                {
                    // As in the combo box variant, a null or non-string parameter throws and lands
                    // in the catch.
                    var nomeProprieta = (string)parameter;
                    if (listaImpostazioni.ContainsKey(nomeProprieta))
                    {
                        return listaImpostazioni[nomeProprieta];
                    }
                    else
                    {
                        return new SchedePrestazioniImpostazione();
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
