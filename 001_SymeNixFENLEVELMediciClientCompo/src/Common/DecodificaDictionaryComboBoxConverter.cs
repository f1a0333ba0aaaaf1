/*
 * Turns a dictionary of coding lists, keyed by property name, into the item source for a combo
 * box, using the list named by the converter parameter. For most keys it first puts an entry with
 * a null Codice and an empty Descrizione at the head of the list, so the user can pick nothing;
 * four keys skip this. Two keys get a new ObservableCollection filled from the list instead of the
 * list itself. Any exception is shown in an error box, and the converter then returns false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze;
using System.Linq;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using System.Collections.ObjectModel;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    /// <summary>
    /// Inserisce il valore vuoto nella lista
    /// </summary>
    public class DecodificaDictionaryComboBoxConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var listaCodifiche = value as Dictionary<string, List<SchedePrestazioniCodifica>>;

                if (listaCodifiche != null)
                {
                    // A non-string parameter makes this cast throw, and a null parameter makes
                    // ContainsKey throw; both cases end in the catch below.
                    var nomeProprieta = (string)parameter;
                    if (listaCodifiche.ContainsKey(nomeProprieta))
                    {
                        var list = listaCodifiche[nomeProprieta];
                        if (list.Any())
                        {
                            // The insert changes the list held in the dictionary. The check for a
                            // null Codice at the head stops later conversions from adding a second
                            // blank entry, as long as real entries have a non-null Codice.
                            if (list[0].Codice != null && nomeProprieta != "EccessivoApporto" && nomeProprieta != "InsufficienteApporto"
                                && nomeProprieta != "TentativiDieteticiPregressi" && nomeProprieta != "CondotteEliminazione")//la prima sarà la fascia come vuota
                                list.Insert(0, new SchedePrestazioniCodifica() { Codice = null, Descrizione = string.Empty });//inserisco il valore vuoto
                        }
                        if (nomeProprieta == "EccessivoApporto" || nomeProprieta == "InsufficienteApporto")
                            return new ObservableCollection<SchedePrestazioniCodifica>(list);
                        else
                            return list;
                    }
                }
                // Null is returned when the value is not this dictionary type or the key is
                // absent.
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
