/*
 * Wraps an operation's outcome: a success flag, an error text and a result of any type T.
 */
using System;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;

namespace SymeNix.StratificazioneRischioCV.ServerManager.Componenti
{
    public class EsitoOperazione<T>
    {
        public EsitoOperazione()
        { }

        public Boolean IsOK { get; set; }
        public String Errore { get; set; }
        public T Result { get; set; }
    }
}
