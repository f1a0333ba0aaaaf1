using System.Collections.Generic;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Criteri di una ricerca di pazienti.
    /// </summary>
    public class InputRicercaPazienti
    {
        public int? IdCentro { get; set; }

        public bool NomeCognomeSeparati { get; set; }

        public bool CondizioneLike { get; set; }

        public string Cognome { get; set; }

        public string Nome { get; set; }

        public string CodiceFiscale { get; set; }

        /// <summary>
        /// Altri campi anagrafici con il valore cercato.
        /// </summary>
        public List<KeyValuePair<ImpostazioniAnagrafica, object>> CampiLiberi { get; set; }

        public List<string> CampiDaLeggere { get; set; }
    }
}
