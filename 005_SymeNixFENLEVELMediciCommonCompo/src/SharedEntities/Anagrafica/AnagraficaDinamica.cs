using System.ComponentModel;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Base dei tipi anagrafici costruiti a run time da ModelGenerator, con un campo per impostazione.
    /// </summary>
    public class AnagraficaDinamica : AnagraficaBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public System.Collections.Generic.List<Eventi.EventoClient> Eventi { get; set; }

        /// <summary>
        /// Riga di dettaglio del paziente: cognome, nome e data di nascita.
        /// </summary>
        public string StringaDettaglio => $"{Cognome} {Nome} {DDN:d}".Trim();

        /// <summary>
        /// Seconda riga di dettaglio: codice fiscale.
        /// </summary>
        public string StringaDettaglioBassa => CodFiscale;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
