using System.Collections.Generic;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses
{
    /// <summary>
    /// Risultato di un servizio: valore, esito, messaggio ed eventuale eccezione.
    /// </summary>
    public class ServiceResult<T>
    {
        public T Result { get; set; }

        public Status Status { get; set; }

        public string StatusMessage { get; set; }

        public ThrownException ThrownException { get; set; }
    }

    /// <summary>
    /// Risultato di un servizio con le azioni che il chiamante deve compiere dopo.
    /// </summary>
    public class ServiceResultWithAction<T, TAction> : ServiceResult<T>
    {
        public List<TAction> Actions { get; set; } = new List<TAction>();
    }
}
