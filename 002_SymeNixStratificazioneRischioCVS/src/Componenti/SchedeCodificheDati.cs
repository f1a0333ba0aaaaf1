using System;

namespace SymeNix.StratificazioneRischioCV.ServerManager.Componenti
{
    public class SchedeCodificheDati
    {
        /// <summary>
        /// Coded entries start as out of target, so only entries the risk check clears count as
        /// within target.
        /// </summary>
        public SchedeCodificheDati()
        {
            FuoriTarget = true;
        }

        public string CodiceAMD { get; set; }
        public string CodiceICD9CM { get; set; }
        public string Descrizione { get; set; }
        public DateTime Data { get; set; }
        /// <summary>
        /// indica se non rientra nei valori per cui ho stratificato il rischio
        /// </summary>
        public Boolean FuoriTarget { get; set; }
    }
}
