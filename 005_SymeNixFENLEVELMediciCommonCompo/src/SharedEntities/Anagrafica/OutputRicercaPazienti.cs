using System.Collections.Generic;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Esito di una ricerca di pazienti: un oggetto JSON per paziente.
    /// </summary>
    public class OutputRicercaPazienti
    {
        public int NumeroPazientiTrovati { get; set; }

        public List<string> PazientiJson { get; set; }
    }
}
