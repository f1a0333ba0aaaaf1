/*
 * Sets up client-side data access: a static constructor reads app settings once to pick Oracle or
 * SQL Server and build ConnectionString. The CallService family sends REST requests through a
 * shared RestManager and unwraps the ServiceResult envelope. Server errors and other request
 * failures become ThrownException carrying the call's parameters. The Local flag lets derived
 * classes choose between calling server code in process with ConnectionString and making a remote
 * call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.OracleClient;
using System.Data.SqlClient;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses
{
    public class LocalDataAccess
    {
        /// <summary>
        /// Field initializers run before the static constructor body, so Local is set first; a
        /// missing setting gives false, while text other than true or false throws FormatException,
        /// which surfaces as TypeInitializationException on first use of the class.
        /// </summary>
        public static bool Local = Convert.ToBoolean(ConfigurationManager.AppSettings["Local"]);
        /// <summary>
        /// Stays empty when Utente is missing or blank, since the constructor then builds nothing.
        /// </summary>
        public static string ConnectionString = string.Empty;
        /// <summary>
        /// Set to 2 only on the Oracle branch; SQL Server connections leave it at 0.
        /// </summary>
        public static int TipoDb = 0;



        static LocalDataAccess()
        {
            // Connection details are built only when a user name is configured; both Utente and
            // Password pass through Cryptography.DecryptData first, even on the
            // integrated-security branch where they are not applied.
            if (!String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["Utente"]))
            {
                string password = Cryptography.DecryptData(ConfigurationManager.AppSettings["Password"]);
                string username = Cryptography.DecryptData(ConfigurationManager.AppSettings["Utente"]);

                // The match is exact and case-sensitive: Tipodb of "2" or "ORACLE" selects Oracle,
                // and any other value, including a missing one, falls through to SQL Server;
                // Constants.CurrentDBEngineType is set on both branches.
                if (ConfigurationManager.AppSettings["Tipodb"] == "2" || ConfigurationManager.AppSettings["Tipodb"] == "ORACLE")
                {
                    TipoDb = 2;
                    Constants.CurrentDBEngineType = DBEngineType.ORACLE;
                    OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder();
                    builder.DataSource = ConfigurationManager.AppSettings["Servername"];
                    builder.UserID = username;
                    builder.Password = password;
                    builder.PersistSecurityInfo = true;
                    ConnectionString = builder.ConnectionString;
                }
                else
                {
                    Constants.CurrentDBEngineType = DBEngineType.SQLServer;
                    // Only the exact lowercase string "true" selects Windows authentication with
                    // server and database names and a 30-second connect timeout; anything else
                    // uses the decrypted user name and password.
                    if (ConfigurationManager.AppSettings["Trusted_Connection"] == "true")
                    {
                        SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
                        sqlBuilder.DataSource = ConfigurationManager.AppSettings["Servername"];
                        sqlBuilder.InitialCatalog = ConfigurationManager.AppSettings["Dbname"];
                        sqlBuilder.IntegratedSecurity = true;
                        sqlBuilder.ConnectTimeout = 30;
                        ConnectionString = sqlBuilder.ConnectionString;
                    }
                    else
                    {
                        SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
                        sqlBuilder.DataSource = ConfigurationManager.AppSettings["Servername"];
                        sqlBuilder.InitialCatalog = ConfigurationManager.AppSettings["Dbname"];
                        sqlBuilder.UserID = username;
                        sqlBuilder.Password = password;
                        sqlBuilder.IntegratedSecurity = false;
                        sqlBuilder.PersistSecurityInfo = true;
                        sqlBuilder.Encrypt = false;
                        sqlBuilder.ConnectTimeout = 30;
                        ConnectionString = sqlBuilder.ConnectionString;
                    }
                }
            }
        }

        /// <summary>
        /// The RestManager is picked by NoAuth before the try block, so a missing instance raises
        /// its own ThrownException without being rewrapped. Inside, SilentException and
        /// ThrownException are rethrown unchanged, and any other exception from the request is
        /// wrapped with the controller and method in its message; the anonymous object records the
        /// call arguments.
        /// </summary>
        public static TOut CallService<TIn, TOut>(string Controller, string Method, TIn Input, bool NoAuth = false, string WebRequestMethod = "POST")
        {
            RestManager RM = NoAuth ? Instances.Instance.RestManagerNoAuth : Instances.Instance.RestManager;
            if (RM == null)
                throw new ThrownException("Impossibile eseguire la richiesta al server", new Exception("L'oggetto RestManager non è stato inizializzato"), new { Controller = Controller, Method = Method, Input = Input, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });
            try
            {
                ServiceResult<TOut> _result = RM.ExecuteRequest<TIn, ServiceResult<TOut>>(Controller, Method, Input, WebRequestMethod);

                // This ThrownException, built from the server's message and exception, is caught
                // by the ThrownException clause below and rethrown as is, so the server's message
                // reaches the caller unwrapped.
                if (_result.Status == Status.Error)
                    throw new ThrownException(_result.StatusMessage, _result.ThrownException, new { Controller = Controller, Method = Method, Input = Input, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });

                return _result.Result;
            }
            catch (SilentException)
            {
                throw;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The format string yields a single backslash: Controller "Access" and Method
                // "SendError" give "Errore durante la richiesta Access\SendError al server".
                throw new ThrownException(string.Format("Errore durante la richiesta {0}\\{1} al server", Controller, Method), ex, new { Controller = Controller, Method = Method, Input = Input, NoAuth = NoAuth });
            }
        }

        /// <summary>
        /// Same flow as the overload above but with no request body, and without a separate
        /// SilentException clause.
        /// </summary>
        public static TOut CallService<TOut>(string Controller, string Method, bool NoAuth = false, string WebRequestMethod = "POST")
        {
            RestManager RM = NoAuth ? Instances.Instance.RestManagerNoAuth : Instances.Instance.RestManager;
            if (RM == null)
                throw new ThrownException("Impossibile eseguire la richiesta al server", new Exception("L'oggetto RestManager non è stato inizializzato"), new { Controller = Controller, Method = Method, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });
            try
            {
                ServiceResult<TOut> _result = RM.ExecuteRequest<ServiceResult<TOut>>(Controller, Method, WebRequestMethod);

                if (_result.Status == Status.Error)
                    throw new ThrownException(_result.StatusMessage, _result.ThrownException, new { Controller = Controller, Method = Method, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });

                return _result.Result;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante la richiesta {0}\\{1} al server", Controller, Method), ex, new { Controller = Controller, Method = Method, NoAuth = NoAuth });
            }
        }

        /// <summary>
        /// Returns the whole envelope, so the caller gets the result and actions together; an Error
        /// status still throws before anything is returned.
        /// </summary>
        public static ServiceResultWithAction<TOut, TAction> CallServiceWithActions<TIn, TOut, TAction>(string Controller, string Method, TIn Input, bool NoAuth = false, string WebRequestMethod = "POST")
        {
            RestManager RM = NoAuth ? Instances.Instance.RestManagerNoAuth : Instances.Instance.RestManager;
            if (RM == null)
                throw new ThrownException("Impossibile eseguire la richiesta al server", new Exception("L'oggetto RestManager non è stato inizializzato"), new { Controller = Controller, Method = Method, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });
            try
            {
                ServiceResultWithAction<TOut, TAction> _result = RM.ExecuteRequest<TIn, ServiceResultWithAction<TOut, TAction>>(Controller, Method, Input, WebRequestMethod);

                if (_result.Status == Status.Error)
                    throw new ThrownException(_result.StatusMessage, _result.ThrownException, new { Controller = Controller, Method = Method, Input = Input, WebRequestMethod = WebRequestMethod });

                return _result;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante la richiesta {0}\\{1} al server", Controller, Method), ex, new { Controller = Controller, Method = Method, Input = Input, WebRequestMethod = WebRequestMethod });
            }
        }

        /// <summary>
        /// Unlike the other overloads this is an instance method, callable only from derived
        /// instances; it copies Result and Actions into a ResultWithActions, dropping the status
        /// fields already checked.
        /// </summary>
        protected ResultWithActions<TOut, TAction> CallServiceWithActions<TOut, TAction>(string Controller, string Method, bool NoAuth = false, string WebRequestMethod = "POST")
        {
            RestManager RM = NoAuth ? Instances.Instance.RestManagerNoAuth : Instances.Instance.RestManager;
            if (RM == null)
                throw new ThrownException("Impossibile eseguire la richiesta al server", new Exception("L'oggetto RestManager non è stato inizializzato"), new { Controller = Controller, Method = Method, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });
            try
            {
                ServiceResultWithAction<TOut, TAction> _result = RM.ExecuteRequest<ServiceResultWithAction<TOut, TAction>>(Controller, Method, WebRequestMethod);

                if (_result.Status == Status.Error)
                    throw new ThrownException(_result.StatusMessage, _result.ThrownException, new { Controller = Controller, Method = Method, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });

                var ReturnValue = new ResultWithActions<TOut, TAction>()
                {
                    Result = _result.Result,
                    Actions = _result.Actions
                };

                return ReturnValue;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException(string.Format("Errore durante la richiesta {0}\\{1} al server", Controller, Method), ex, new { Controller = Controller, Method = Method, NoAuth = NoAuth, WebRequestMethod = WebRequestMethod });
            }
        }

    }

    /// <summary>
    /// Holder filled by the protected CallServiceWithActions overload with the unwrapped result and
    /// its action list.
    /// </summary>
    public class ResultWithActions<TResult, TAction>
    {
        public TResult Result { get; set; }

        public List<TAction> Actions { get; set; }
    }
}
