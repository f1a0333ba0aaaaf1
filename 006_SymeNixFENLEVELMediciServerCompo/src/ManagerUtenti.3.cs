/*
 * Implements login, activity logging, password change and user listing for ManagerUtenti on top of
 * the shared m_ADOUtenti data-access field. DoLoginP, ChangePassword, ChangePasswordOld and
 * GetListaUtenti each open the connection on m_ADOUtenti, run their queries and close it in a
 * finally block. They catch exceptions and return them in a ServiceResult with Status.ERROR and a
 * ThrownException instead of throwing. A password change reads the stored credentials by IdLogin,
 * runs a Validate method whose Result flag gates the write, and then updates the stored value.
 * ChangePassword pairs with ValidateChangePassword and CodificaPasswordNew, and ChangePasswordOld
 * pairs with ValidateChangePasswordOld and CodificaPasswordOld.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Attivita;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using static SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.Instances;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;
using System;
using System.Data;
using System.Linq;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
    public partial class ManagerUtenti
    {
        /// <summary>
        /// Checks that user name and password are present, hands the credential check to
        /// ExecuteLoginInternal, and on success records the last access and loads the permission
        /// list. Errors come back in the result rather than as exceptions, so callers must inspect
        /// Status.
        /// </summary>
        private ServiceResultWithAction<UtenteLogin, PostLoginAction> DoLoginP(string userName, string password, int idCentro, string ip, string os, string pinCode)
        {
            ServiceResultWithAction<UtenteLogin, PostLoginAction> dsiLoginResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
            // Set through ExecuteLoginInternal's out parameter. Together with IsAdmin it decides
            // whether permissions are loaded without a centre filter.
            bool bIsAD = false;
            try
            {
                #region INIT
                // An empty or whitespace-only user name is rejected before the database is
                // touched. StatusMessage holds the enum member's name, such as "NOUTENTE_ERR",
                // which callers can match as a code.
                if (string.IsNullOrWhiteSpace(userName))
                {
                    return new ServiceResultWithAction<UtenteLogin, PostLoginAction>()
                    {
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NOUTENTE_ERR.ToString()
                    };

                }

                if (string.IsNullOrWhiteSpace(password))
                {
                    return new ServiceResultWithAction<UtenteLogin, PostLoginAction>()
                    {
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NOPASSWORD_ERR.ToString()
                    };
                }
                #endregion

                // The connection must be open before ExecuteLoginInternal because it and the
                // follow-up calls share m_ADOUtenti. The finally block closes it on every exit
                // from the try.
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();

                // The result of ExecuteLoginInternal replaces the initial empty one. Only
                // Status.OK leads to the access update and permission loading; any other status is
                // returned as it stands.
                dsiLoginResult = ExecuteLoginInternal(userName, password, idCentro, pinCode, out bIsAD);
                if (dsiLoginResult.Status == Status.OK)
                {
                    //Aggiorna la data ultimo accesso 
                    m_ADOUtenti.UpdateDataUltimoAccesso(dsiLoginResult.Result.IdLogin);

                    // Admins and users with bIsAD set get every permission for IdLogin with no
                    // centre filter. Other users get only the permissions for their IdCentro. A
                    // user with no IdCentro gets no ListaPermessoDato assignment at all.
                    if (dsiLoginResult.Result.IsAdmin || bIsAD)
                    {
                        dsiLoginResult.Result.ListaPermessoDato = m_ADOUtenti.GetPermessiUtente(dsiLoginResult.Result.IdLogin).Cast<PermessoDato>().ToList();//Estrae tutti i permessi
                    }
                    else
                    {
                        if (dsiLoginResult.Result.IdCentro.HasValue)
                        {
                            dsiLoginResult.Result.ListaPermessoDato = m_ADOUtenti.GetPermessiUtente(dsiLoginResult.Result.IdLogin, dsiLoginResult.Result.IdCentro.Value).Cast<PermessoDato>().ToList();//Estrae tutti i permessi
                        }
                    }
                }

            }
            catch (ThrownException tEx)
            {
                // A ThrownException raised below is kept unchanged and paired with a generic
                // message.
                dsiLoginResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>()
                {
                    Status = Status.ERROR,
                    StatusMessage = "Errore nella procedura di login.",
                    ThrownException = tEx
                };
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped with userName and idCentro as context. The
                // password is not part of that context object.
                dsiLoginResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>()
                {
                    Status = Status.ERROR,
                    StatusMessage = "Errore nella procedura di login.",
                    ThrownException = new ThrownException("Errore nella procedura di login", ex, new { userName, idCentro })
                };
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }
            return dsiLoginResult;

        }

        /// <summary>
        /// Writes one activity record stamped with DateTime.Now, which is local server time. A
        /// missing idLogin or idCentro falls back to the current user's value. If the current
        /// user's IdCentro is also null, idCentro.Value throws InvalidOperationException.
        /// </summary>
        public void LogAttivitaUtente(TipoAttivitaUtente tipo, int? idLogin = null, int? idCentro = null, string ip = null, string os = null)
        {
            if (!idLogin.HasValue)
                idLogin = Instance.Current.Utente.IdLogin;

            if (!idCentro.HasValue)
                idCentro = Instance.Current.Utente.IdCentro;

            m_ADOUtenti.AddLogAttivitaUtenti(new LogAttivitaUtenti()
            {
                IdLogin = idLogin.Value,
                IdCentro = idCentro.Value,
                Data = DateTime.Now,
                TipoAttivita = tipo,
                IndirizzoIP = ip,
                SistemaOperativo = os,
            });

        }

        /// <summary>
        /// Checks a change request against the stored credentials and returns Result false with a
        /// LoginExceptionCodeEnum name on the first check that fails. Order matters: if the old and
        /// new passwords are both blank, the code reported is NOOLDPASSWORD_ERR. Unexpected
        /// exceptions are rethrown as ThrownException, not returned.
        /// </summary>
        private ServiceResult<bool> ValidateChangePassword(UtenteCambioPassword utenteCambioPassword, UtentePassword utenteOldPassword)
        {

            try
            {
                #region INIT


                if (string.IsNullOrWhiteSpace(utenteCambioPassword.OldPassword))
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NOOLDPASSWORD_ERR.ToString()

                    };
                }

                if (string.IsNullOrWhiteSpace(utenteCambioPassword.NuovaPassword))
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NONUOVAPASSWORD_ERR.ToString()

                    };
                }

                if (string.IsNullOrWhiteSpace(utenteCambioPassword.ConfermaPassword))
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NOCONFERMAPASSWORD_ERR.ToString()

                    };
                }

                // Both sides are trimmed before comparing, so " Abc12345" and "Abc12345 " match.
                // The comparison is ordinal and case-sensitive, so "abc12345" and "ABC12345" do
                // not match.
                if (utenteCambioPassword.ConfermaPassword.Trim() != utenteCambioPassword.NuovaPassword.Trim())
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.CONFERMAPASSWORDERRATA_ERR.ToString()

                    };
                }

                #endregion

                #region CONTROLLI LOGICI

                string sOldPasswordCrypted, sNuovaPasswordCrypted, sOldPasswordDaVerificare;

                // Picks the encoding scheme from the stored record. When Password2 is "N" or
                // blank, the old encoding is checked against the Password column; otherwise the
                // new encoding is checked against Password2. The old and new plain texts are
                // always encoded with the same scheme, so the comparisons below stay consistent.
                if (utenteOldPassword.Password2 == "N" || string.IsNullOrWhiteSpace(utenteOldPassword.Password2))
                {
                    sNuovaPasswordCrypted = Cryptography.CodificaPasswordOld(utenteCambioPassword.NuovaPassword.Trim());
                    sOldPasswordCrypted = Cryptography.CodificaPasswordOld(utenteCambioPassword.OldPassword.Trim());
                    sOldPasswordDaVerificare = utenteOldPassword.Password.Trim();
                }
                else
                {
                    sNuovaPasswordCrypted = Cryptography.CodificaPasswordNew(utenteCambioPassword.NuovaPassword.Trim());
                    sOldPasswordCrypted = Cryptography.CodificaPasswordNew(utenteCambioPassword.OldPassword.Trim());
                    sOldPasswordDaVerificare = utenteOldPassword.Password2.Trim();
                }
                // The stored value and the freshly encoded old password are both trimmed, so
                // trailing blanks in the stored column do not cause a mismatch.
                if (sOldPasswordDaVerificare.Trim() != sOldPasswordCrypted.Trim())
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.PASSWORDVECCHIAERRATA_ERR.ToString()

                    };
                }

                //La nuova password non può essere identica alla vecchia
                if (sNuovaPasswordCrypted == sOldPasswordCrypted)
                {
                    // The comparison uses the encoded forms from one scheme rather than the plain
                    // texts.
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.PASSWORDUGUALE_ERR.ToString()

                    };
                }

                //La nuova password deve essere lunga almeno 8 caratteri
                if (utenteCambioPassword.NuovaPassword.Trim().Length < 8)
                {
                    // Length is measured after trimming, so "  abc123  " counts as 6 characters
                    // and fails. This check runs after the old-password check, so a wrong old
                    // password is reported before a short new one.
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.PASSWORDCORTA_ERR.ToString()

                    };
                }
                #endregion

                // Only Result is set on success. Status and StatusMessage keep their defaults, and
                // the caller sets Status after the database write.
                return new ServiceResult<bool>()
                {
                    Result = true
                };
            }
            catch (ThrownException)
            {
                // Rethrowing a ThrownException unchanged means callers only ever see that type.
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel ValidateChangePassword", ex);
            }

        }

        /// <summary>
        /// Applies the same checks in the same order as ValidateChangePassword. It always uses the
        /// old encoding and the Password column, whatever Password2 holds.
        /// </summary>
        private ServiceResult<bool> ValidateChangePasswordOld(UtenteCambioPassword utenteCambioPassword, UtentePassword utenteOldPassword)
        {

            try
            {
                #region INIT


                if (string.IsNullOrWhiteSpace(utenteCambioPassword.OldPassword))
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NOOLDPASSWORD_ERR.ToString()

                    };
                }

                if (string.IsNullOrWhiteSpace(utenteCambioPassword.NuovaPassword))
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NONUOVAPASSWORD_ERR.ToString()

                    };
                }

                if (string.IsNullOrWhiteSpace(utenteCambioPassword.ConfermaPassword))
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.NOCONFERMAPASSWORD_ERR.ToString()

                    };
                }

                if (utenteCambioPassword.ConfermaPassword.Trim() != utenteCambioPassword.NuovaPassword.Trim())
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.CONFERMAPASSWORDERRATA_ERR.ToString()

                    };
                }

                #endregion

                #region CONTROLLI LOGICI

                string sOldPasswordCrypted, sNuovaPasswordCrypted, sOldPasswordDaVerificare;

                
                    // Unlike ValidateChangePassword, this method does not look at Password2.
                    sNuovaPasswordCrypted = Cryptography.CodificaPasswordOld(utenteCambioPassword.NuovaPassword.Trim());
                    sOldPasswordCrypted = Cryptography.CodificaPasswordOld(utenteCambioPassword.OldPassword.Trim());
                    sOldPasswordDaVerificare = utenteOldPassword.Password.Trim();                
                if (sOldPasswordDaVerificare.Trim() != sOldPasswordCrypted.Trim())
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.PASSWORDVECCHIAERRATA_ERR.ToString()

                    };
                }

                //La nuova password non può essere identica alla vecchia
                if (sNuovaPasswordCrypted == sOldPasswordCrypted)
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.PASSWORDUGUALE_ERR.ToString()

                    };
                }

                //La nuova password deve essere lunga almeno 8 caratteri
                if (utenteCambioPassword.NuovaPassword.Trim().Length < 8)
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = LoginExceptionCodeEnum.PASSWORDCORTA_ERR.ToString()

                    };
                }
                #endregion

                return new ServiceResult<bool>()
                {
                    Result = true
                };
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel ValidateChangePassword", ex);
            }

        }

        /// <summary>
        /// Reads the stored credentials, validates the request through ValidateChangePassword, and
        /// writes the new password only when validation returns Result true. All failures come back
        /// as Status.ERROR inside the result.
        /// </summary>
        public  ServiceResult<bool> ChangePassword(UtenteCambioPassword utenteCambioPassword)
        {
            ServiceResult<bool> dsiChangeResult = new ServiceResult<bool>();

            try
            {
                //Raccolgo i dati di login (la vecchia password)
                m_ADOUtenti.OpenConnection();

                // A null record for IdLogin returns an error that names the identifier. The
                // finally block still closes the connection.
                UtentePassword uOldPassword = m_ADOUtenti.GetPassword(utenteCambioPassword.IdLogin);
                if (uOldPassword == null)
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = "Errore nell'estrazione delle credenziali dell'utente (identificativo: " + utenteCambioPassword.IdLogin.ToString() + ")"
                    };
                }


                // The validator's result becomes the returned object, so a validation failure
                // reaches the caller with the validator's Status and code unchanged.
                dsiChangeResult = ValidateChangePassword(utenteCambioPassword, uOldPassword);
                if (dsiChangeResult.Result)
                {
                    // La password è valida effettuo il cambio
                    string sNewPassword = Cryptography.CodificaPasswordNew(utenteCambioPassword.NuovaPassword.Trim());

                    // The new password is always stored with CodificaPasswordNew, even when
                    // validation used the old scheme. A positive return count from
                    // m_ADOUtenti.ChangePassword counts as success, and zero becomes an error
                    // naming IdLogin.
                    if (m_ADOUtenti.ChangePassword(utenteCambioPassword.IdLogin, sNewPassword) > 0)
                    {
                        dsiChangeResult.Status = Status.OK;
                    }
                    else
                    {
                        dsiChangeResult.Status = Status.ERROR;
                        dsiChangeResult.StatusMessage = "Errore nell'aggiornamento della nuova password (identificativo: " + utenteCambioPassword.IdLogin.ToString() + ")";
                    }

                }

            }
            catch (ThrownException tEx)
            {
                // These catches only set fields on the existing result, so Result can still be
                // true from validation when the write throws. Status, not Result, tells whether
                // the change was saved.
                dsiChangeResult.Status = Status.ERROR;
                dsiChangeResult.StatusMessage = "Errore nella procedura di cambio password.";
                dsiChangeResult.ThrownException = tEx;
            }
            catch (Exception ex)
            {
                dsiChangeResult.Status = Status.ERROR;
                dsiChangeResult.StatusMessage = "Errore nella procedura di cambio password.";
                dsiChangeResult.ThrownException = new ThrownException("Errore nella procedura di cambio password", ex);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return dsiChangeResult;

        }

        /// <summary>
        /// Follows the same steps as ChangePassword, but validates with ValidateChangePasswordOld
        /// and saves through the old-encoding path.
        /// </summary>
        public ServiceResult<bool> ChangePasswordOld(UtenteCambioPassword utenteCambioPassword)
        {
            ServiceResult<bool> dsiChangeResult = new ServiceResult<bool>();

            try
            {
                //Raccolgo i dati di login (la vecchia password)
                m_ADOUtenti.OpenConnection();

                UtentePassword uOldPassword = m_ADOUtenti.GetPassword(utenteCambioPassword.IdLogin);
                if (uOldPassword == null)
                {
                    return new ServiceResult<bool>()
                    {
                        Result = false,
                        Status = Status.ERROR,
                        StatusMessage = "Errore nell'estrazione delle credenziali dell'utente (identificativo: " + utenteCambioPassword.IdLogin.ToString() + ")"
                    };
                }


                dsiChangeResult = ValidateChangePasswordOld(utenteCambioPassword, uOldPassword);
                if (dsiChangeResult.Result)
                {
                    // La password è valida effettuo il cambio
                    string sNewPassword = Cryptography.CodificaPasswordOld(utenteCambioPassword.NuovaPassword.Trim());

                    if (m_ADOUtenti.ChangePasswordOld(utenteCambioPassword.IdLogin, sNewPassword) > 0)
                    {
                        dsiChangeResult.Status = Status.OK;
                    }
                    else
                    {
                        dsiChangeResult.Status = Status.ERROR;
                        dsiChangeResult.StatusMessage = "Errore nell'aggiornamento della nuova password (identificativo: " + utenteCambioPassword.IdLogin.ToString() + ")";
                    }

                }

            }
            catch (ThrownException tEx)
            {
                dsiChangeResult.Status = Status.ERROR;
                dsiChangeResult.StatusMessage = "Errore nella procedura di cambio password.";
                dsiChangeResult.ThrownException = tEx;
            }
            catch (Exception ex)
            {
                dsiChangeResult.Status = Status.ERROR;
                dsiChangeResult.StatusMessage = "Errore nella procedura di cambio password.";
                dsiChangeResult.ThrownException = new ThrownException("Errore nella procedura di cambio password", ex);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return dsiChangeResult;

        }

        /// <summary>
        /// Returns the users matching the filter. When IsInit is set, it also returns the login
        /// types visible to the current user, with some types removed and, for non-admins, some
        /// users filtered out.
        /// </summary>
        public  ServiceResult<ListaUtentiOutput> GetListaUtenti(UtenteListaFilter utenteListaFilter)
        {
            // Starts as ERROR, so only a run that gets through both queries reports OK.
            ServiceResult<ListaUtentiOutput> dsiResult = new ServiceResult<ListaUtentiOutput>()
            {
                Status = Status.ERROR
            };

            ListaUtentiOutput lResultOutput = new ListaUtentiOutput();

            try
            {
                m_ADOUtenti.ClearCommandParameters();
                m_ADOUtenti.OpenConnection();

                // Login types are loaded only on the initial request, identified by IsInit. Later
                // calls with IsInit false leave ListaLoginTipi unset and fetch only the users.
                if (utenteListaFilter.IsInit)
                {
                    // Admins get every login type because null means no centre filter. Non-admins
                    // with a centre get only that centre's types. A non-admin without a centre
                    // gets no list.
                    if (Instance.Current.Utente.IsAdmin)
                    {
                        lResultOutput.ListaLoginTipi = m_ADOUtenti.GetListaLoginTipo(null);
                    }
                    else
                        if (Instance.Current.Utente.IdCentro.HasValue)
                        {
                            lResultOutput.ListaLoginTipi = m_ADOUtenti.GetListaLoginTipo(Instance.Current.Utente.IdCentro.Value);
                        }

                    if (lResultOutput.ListaLoginTipi != null)
                    {
                        // Drops the entries with the listed IdTipoLogin values from the list sent
                        // back, for admins and non-admins alike.
                        lResultOutput.ListaLoginTipi.RemoveAll(delegate (LoginTipo l)
                        {
                            return l.IdTipoLogin == -1 || l.IdTipoLogin == -100 || l.IdTipoLogin == -101 || l.IdTipoLogin == -5 || l.IdTipoLogin == -4 || l.IdTipoLogin == -10000;
                        });
                    }

                }

                // The user list is fetched on every call, whatever the value of IsInit.
                lResultOutput.ListaUtenti = m_ADOUtenti.GetListaUtenti(utenteListaFilter);

                if (lResultOutput.ListaUtenti != null)
                {
                    // For a non-admin caller, any user whose IdLogin is 0 is removed from the
                    // list.
                    if (!Instance.Current.Utente.IsAdmin)
                    {
                        lResultOutput.ListaUtenti.RemoveAll(u => u.IdLogin == 0);
                    }
                }

                dsiResult.Result = lResultOutput;
                dsiResult.Status = Status.OK;

            }
            catch (ThrownException tEx)
            {
                dsiResult.Status = Status.ERROR;
                dsiResult.StatusMessage = "Errore nella procedura di estrazione utenti.";
                dsiResult.ThrownException = tEx;
            }
            catch (Exception ex)
            {
                dsiResult.Status = Status.ERROR;
                dsiResult.StatusMessage = "Errore nella procedura di estrazione utenti.";
                // The whole filter object is attached to the ThrownException as context.
                dsiResult.ThrownException = new ThrownException("Errore nella procedura di estrazione utenti", ex, utenteListaFilter);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }
            return dsiResult;

        }

    }
}
