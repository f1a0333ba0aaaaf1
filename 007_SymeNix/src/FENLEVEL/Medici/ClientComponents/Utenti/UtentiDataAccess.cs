using System;
using System.Collections.Generic;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.Utenti
{
    /// <summary>
    /// Centri e accesso degli utenti: in locale tramite il componente utenti nel processo, altrimenti tramite il
    /// servizio.
    /// </summary>
    public class UtentiDataAccess : LocalDataAccess
    {
        public static List<Centro> GetCentri()
        {
            if (Local)
            {
                ServiceResult<List<Centro>> result = new ManagerUtenti(ConnectionString, TipoDb).GetCentri();
                if (result.Status == Status.Error)
                    throw new ThrownException(result.StatusMessage, result.ThrownException, new { Controller = "ManagerUtenti", Method = "GetCentri" });
                return result.Result;
            }
            // The centres are read before any login, so the request goes without authentication.
            return CallService<List<Centro>>("Utenti", "GetCentri", true);
        }

        /// <summary>
        /// Accesso dell'utente nel centro scelto. In remoto usa Instances.Instance.RestManager, che conserva il
        /// token della sessione. Un accesso rifiutato solleva una ThrownException con la LoginException del codice.
        /// </summary>
        public static ServiceResultWithAction<UtenteLoginResult, PostLoginAction> Login(string user, string password, int idCentro, string pinCode)
        {
            if (Local)
            {
                ServiceResultWithAction<UtenteLogin, PostLoginAction> local =
                    new ManagerUtenti(ConnectionString, TipoDb).DoLogin(user, password, idCentro, null, Environment.OSVersion.ToString(), pinCode);
                if (local.Status == Status.Error)
                    throw Refused(local.StatusMessage, local.ThrownException);
                return new ServiceResultWithAction<UtenteLoginResult, PostLoginAction>
                {
                    Result = new UtenteLoginResult { Utente = local.Result },
                    Actions = local.Actions,
                    StatusMessage = local.StatusMessage
                };
            }

            ServiceResultWithAction<UtenteLoginResult, PostLoginAction> remote = Instances.Instance.RestManager.Login(user, password, idCentro, pinCode);
            if (remote.Status == Status.Error)
                throw Refused(remote.StatusMessage, remote.ThrownException);
            return remote;
        }

        /// <summary>
        /// Controlla di nuovo la password dell'utente collegato, senza un nuovo accesso.
        /// </summary>
        public static bool VerificaPassword(string user, string password, int idCentro, string pinCode)
        {
            if (Local)
                return new ManagerUtenti(ConnectionString, TipoDb).VerifyLogin(user, password, idCentro, pinCode).Result;

            try
            {
                return Instances.Instance.RestManager.Login(user, password, idCentro, pinCode, true).Status != Status.Error;
            }
            catch (ThrownException ex) when (ex.InnerException is LoginException)
            {
                return false;
            }
            catch (LoginException)
            {
                return false;
            }
        }

        private static ThrownException Refused(string code, ThrownException error)
        {
            // A failure of the service carries its own exception; a refused login carries only its code.
            return error != null
                ? new ThrownException(code, error)
                : new ThrownException(code, new LoginException(code));
        }
    }
}
