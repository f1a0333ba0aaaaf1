using System;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions
{
    /// <summary>
    /// Errore già gestito che non va mostrato all'utente.
    /// </summary>
    public class SilentException : Exception
    {
    }
}
