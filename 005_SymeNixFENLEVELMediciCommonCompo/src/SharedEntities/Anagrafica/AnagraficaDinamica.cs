using System.ComponentModel;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Base dei tipi anagrafici costruiti a run time da ModelGenerator, con un campo per impostazione.
    /// </summary>
    public class AnagraficaDinamica : AnagraficaBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
