using System.Collections.Generic;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anonymization
{
    /// <summary>
    /// Richiesta al servizio di anonimizzazione, autenticata dal token dell'installazione.
    /// </summary>
    public class WebAPIRequest
    {
        public WebAPIRequest(string token)
        {
            Token = token;
        }

        public string Token { get; set; }

        /// <summary>
        /// Impostazioni di tutti i campi anagrafici.
        /// </summary>
        public List<ImpostazioniAnagrafica> CampiAnagrafica { get; set; }

        /// <summary>
        /// Campi da restituire.
        /// </summary>
        public List<ImpostazioniAnagrafica> FieldsToSelect { get; set; }

        public InputRicercaPazienti InputRicerca { get; set; }

        /// <summary>
        /// Pazienti a cui limitare la ricerca; null per tutti.
        /// </summary>
        public List<int> ListaIdAna { get; set; }
    }
}
