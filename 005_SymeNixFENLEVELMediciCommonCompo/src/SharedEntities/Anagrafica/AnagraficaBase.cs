using System;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica
{
    /// <summary>
    /// Dati anagrafici comuni a ogni paziente.
    /// </summary>
    public class AnagraficaBase
    {
        public int IdAna { get; set; }

        /// <summary>
        /// Posizione del paziente nella lista di IdAna inviata al servizio di anonimizzazione.
        /// </summary>
        public int? Indice { get; set; }

        public string Cognome { get; set; }

        public string Nome { get; set; }

        public string Sesso { get; set; }

        public DateTime? DDN { get; set; }

        public string CodFiscale { get; set; }
    }
}
