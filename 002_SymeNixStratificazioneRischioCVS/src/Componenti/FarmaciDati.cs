using System;

namespace SymeNix.StratificazioneRischioCV.ServerManager.Componenti
{
    public class FarmaciDati
    {
        /// <summary>
        /// Every drug entry starts as out of target; the risk check must clear the flag explicitly.
        /// </summary>
        public FarmaciDati()
        {
            FuoriTarget = true;
        }

        public DateTime Data { get; set; }
        public string CodiceATC { get; set; }
        public string Descrizione { get; set; }
        /// <summary>
        /// indica se non rientra nei valori per cui ho stratificato il rischio
        /// </summary>
        public Boolean FuoriTarget { get; set; }
    }
}
