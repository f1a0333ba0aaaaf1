/*
 * Holds one patient's registry data, the latest risk class and score date, and computes age at a
 * given date.
 */
using System;

namespace SymeNix.StratificazioneRischioCV.ServerManager.Componenti
{
    public class Anagrafica
    {
        public int IdAna { get; set; }
        public string Nome { get; set; }
        public string Cognome { get; set; }
        public string Sesso { get; set; }
        public DateTime? DDN { get; set; }
        /// <summary>
        /// Returns null without a birth date; otherwise subtracts years, minus one if the birthday
        /// falls later that year.
        /// </summary>
        public int? GetEta(DateTime data)
        {
            int? eta = null;

            if (DDN != null)
            {
                eta = data.Year - ((DateTime)DDN).Year;

                if (DDN > data.AddYears(-(int)eta))
                    eta--;
            }
            return eta;
        }
        public string CodFiscale { get; set; }
        public int IdRischioPaziente { get; set; }
        /// <summary>
        /// Codes 0 to 3 map to labels; any other code gives an empty string.
        /// </summary>
        public string RischioPaziente => IdRischioPaziente switch
        {
            0 => "Non calcolabile",
            1 => "Moderate Risk",
            2 => "High Risk",
            3 => "Very High Risk",
            _ => "",
        };
        public DateTime? DataScore { get; set; }
        public int? Indice { get; set; }
    }
}
