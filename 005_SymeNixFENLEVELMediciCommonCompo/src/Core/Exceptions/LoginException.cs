using System;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions
{
    /// <summary>
    /// Accesso rifiutato: il codice è il testo ricevuto dal servizio.
    /// </summary>
    public class LoginException : Exception
    {
        public LoginException(string loginExceptionCode) : base(loginExceptionCode)
        {
            LoginExceptionCode = loginExceptionCode;
        }

        public string LoginExceptionCode { get; }
    }
}
