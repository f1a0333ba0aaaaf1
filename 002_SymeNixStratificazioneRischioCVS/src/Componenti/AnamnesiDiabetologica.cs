/*
 * Records diabetes type, name and onset date, and counts whole years since onset.
 */
using System;

namespace SymeNix.StratificazioneRischioCV.ServerManager.Componenti
{
    public class AnamnesiDiabetologica
    {
        public int TipoDiabete { get; set; }
        public string NomeDiabete { get; set; }
        public DateTime DataDiabete { get; set; }
        /// <summary>
        /// One year is dropped when the onset anniversary falls after the given date.
        /// </summary>
        public int AnniDiabete(DateTime data)
        {
            int Anni = 0;

            Anni = data.Year - DataDiabete.Year;

            if (DataDiabete > data.AddYears(-Anni))
                Anni--;

            return Anni;
        }
    }
}
