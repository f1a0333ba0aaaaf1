/*
 * Performs a login against an external directory service and mirrors the directory's answer into
 * the local login and operator tables. DoLoginLDAPPlus sends the user, the password and the text
 * of a module setting, then parses the pipe-separated reply. On success, VerificaUtenteLDAPPlus
 * reads the key^value fields, maps profile names to a login type, and either inserts or updates
 * the local record through InserisciUtenteLDAPPlus or ModificaUtenteLDAPPlus, each running its own
 * transaction on m_ADOUtenti. The resulting id is then used to load the user, apply the shared
 * CheckLogin rules and adjust the login type for Specializzando users. DoLoginLDAPPlus catches
 * every exception, including those the helpers rethrow, and reports it through Status and
 * StatusMessage.
 */
using System;
using System.Collections.Generic;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
    public partial class ManagerUtenti
    {
        /// <summary>
        /// isCentroDefault starts true and changes only when CheckLogin runs, so every early
        /// failure leaves it true. A null userName, password or impMod raises inside the try and
        /// comes back as a FAILURE whose message carries the exception text.
        /// </summary>
        private ServiceResultWithAction<UtenteLogin, PostLoginAction> DoLoginLDAPPlus(string userName, string password, int idCentro, ImpostazioneModulo impMod, out bool isCentroDefault)
        {
            ServiceResultWithAction<UtenteLogin, PostLoginAction> retResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
            isCentroDefault = true;

            try
            {
                // Without the setting text there is nothing to send as the third request part, so
                // the call fails before contacting the service.
                if(string.IsNullOrWhiteSpace(impMod.Testo))
                {
                    retResult.Status = Status.FAILURE; ;
                    retResult.StatusMessage = LoginExceptionCodeEnum.Login_LDAPPlus_URLNotSet.ToString();

                    return retResult;
                }
                ETLDAPNet.ETLDAPNet etLDAPNet = new ETLDAPNet.ETLDAPNet();
                // Each part is trimmed and joined with '~'; for example, user ' abc ', password
                // 'pw' and setting 'x' give 'abc~pw~x'.
                string par = string.Format("{0}~{1}~{2}", userName.Trim(), password.Trim(), impMod.Testo.Trim());
                string risLDAPPlus = etLDAPNet.LoginLDAPPlus(par);

                if (string.IsNullOrWhiteSpace(risLDAPPlus))
                {
                    retResult.Status = Status.FAILURE; ;
                    retResult.StatusMessage = LoginExceptionCodeEnum.Login_LDAPPlus_ErrorNoResponse.ToString();

                    return retResult;
                }

                // RemoveEmptyEntries drops empty segments, so 'OK||NOME^A' yields two fields, 'OK'
                // and 'NOME^A'. The first field is the status; the rest are key^value pairs on
                // success, or a code and a message on failure.
                string[] risLDAPPlusFileds = risLDAPPlus.Trim().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                if(risLDAPPlusFileds != null && risLDAPPlusFileds.GetLength(0) > 0 && !string.IsNullOrWhiteSpace(risLDAPPlusFileds[0]))
                {
                    // The status check ignores case and surrounding spaces, so ' ok ' counts as
                    // success.
                    if (risLDAPPlusFileds[0].Trim().ToUpper() == "OK")
                    {
                        // A bare OK with no data fields cannot identify the user, so it fails with
                        // NoData.
                        if(risLDAPPlusFileds.GetLength(0)==1)
                        {
                            retResult.Status = Status.FAILURE; ;
                            retResult.StatusMessage = LoginExceptionCodeEnum.Login_LDAPPlus_NoData.ToString();

                            return retResult;
                        }

                        // The whole array is passed on, including the status field; the 'OK' entry
                        // has no '^', so it is never matched as a key.
                        int idLogin = VerificaUtenteLDAPPlus(userName, idCentro, risLDAPPlusFileds);

                        // -1 and -2 are the two refusal codes VerificaUtenteLDAPPlus returns; any
                        // other value is a local login id.
                        if(idLogin == -1)
                        {
                            retResult.Status = Status.FAILURE; ;
                            retResult.StatusMessage = LoginExceptionCodeEnum.Login_LDAPPlus_NoProfile.ToString();

                            return retResult;
                        }
                        else if(idLogin == -2)
                        {
                            retResult.Status = Status.FAILURE; ;
                            retResult.StatusMessage = LoginExceptionCodeEnum.Login_LDAPPlus_ErrorLoginNotSaved.ToString();

                            return retResult;
                        }

                        Utente utenteLogin = m_ADOUtenti.GetUtenteLoginLDAPPlus(idLogin);

                        // CheckLogin's result replaces retResult, so its Status and message are
                        // what the caller receives.
                        retResult = CheckLogin(userName, idCentro, utenteLogin, out isCentroDefault);

                        // Runs after CheckLogin, so CheckLogin sees the type stored in the
                        // database and only the returned user carries the adjusted type.
                        ChangeTipoLoginIfNeeded(utenteLogin);

                        // Overwrites whatever Result CheckLogin set, even when CheckLogin reported
                        // a failure.
                        retResult.Result = utenteLogin;

                        return retResult;
                        
                    }
                    else
                    {
                        retResult.Status = Status.FAILURE; ;

                        // A failure reply is read as status|code|message: field 2 supplies the
                        // message suffix and field 1 the code, so 'KO|-21|X' gives
                        // 'LDAP_ERRORE_X'.
                        if (risLDAPPlusFileds.GetLength(0) >= 3 && !string.IsNullOrWhiteSpace(risLDAPPlusFileds[2]))
                        {
                            retResult.StatusMessage = "LDAP_ERRORE_" + risLDAPPlusFileds[2].Trim();

                            // The comparison is exact, with no trimming of the code field.
                            if(risLDAPPlusFileds[1] == "-21")
                            {
                                //se la password è scaduta devo bloccare l'utente...

                                m_ADOUtenti.DisabilitaUtenteLDAPlus(userName.Trim());
                            }
                        }
                        else
                        {
                            retResult.StatusMessage = LoginExceptionCodeEnum.Login_LDAPPlus_ErrorWithoutMessage.ToString();
                        }


                        return retResult;                        
                    }
                }
                else
                {
                    // Reached when the reply yields no fields or its first field is blank.
                    retResult.Status = Status.FAILURE; ;
                    retResult.StatusMessage = LoginExceptionCodeEnum.Login_LDAPPlus_ErrorWithoutMessage.ToString();

                    return retResult;
                }
            }
            catch (Exception ex)
            {
                // A fresh result discards any Status or Result that CheckLogin had already set
                // before the exception.
                retResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
                retResult.Status = Status.FAILURE;
                retResult.StatusMessage = "Errore nel DoLoginLDAPPlus: " + ex.Message;

                return retResult;
            }
        }

        /// <summary>
        /// Restituisce l'idlogin, se &lt; 0 vuol dire che non puoi accedere (-1) non ha il profilo corretto o (-2) l'utente non lo riesco a salvare
        /// </summary>
        /// <returns></returns>
        private int VerificaUtenteLDAPPlus(string login, int idCentro, string[] ldapFields)
        {

            // Each lookup returns null when the key is absent or its value is blank, and the null
            // is stored as is in the record below.
            string nome = GetValueFromLDAPPlusField(ldapFields, "NOME");
            string cognome = GetValueFromLDAPPlusField(ldapFields, "COGNOME");
            string nominativo = GetValueFromLDAPPlusField(ldapFields, "FULLNAME");
            string cfOper = GetValueFromLDAPPlusField(ldapFields, "CF");
            string email = GetValueFromLDAPPlusField(ldapFields, "EMAIL");

            List<string> lstProfili = GetProfiliLDAPPlus(ldapFields);


            short amministratore = 0;
            short? idPermessi = null;

            // idPermessi keeps the value from the last profile in the list, while amministratore
            // stays -1 once any profile sets it. For example, [MYSTAR AMMINISTRATORE, MYSTAR
            // MEDICO] yields an administrator with the Operatore type, but the reverse order ends
            // with null and returns -1.
            foreach (string profilo in lstProfili)
            {
                idPermessi = GetTipoLoginDaProfiloLDAPPlus(profilo, ref amministratore);
            }

            if(idPermessi == null)
            {
                return -1;
            }

            int login_id = 0;

            // Only the entry for the requested centre matters; a login that exists only in other
            // centres still gets a new record here.
            Dictionary<int, int> retLogin = m_ADOUtenti.VerificaLoginLDAPPlus(login);

            if (retLogin.ContainsKey(idCentro))
            {
                login_id = retLogin[idCentro];
            }

            LoginOperatore loginOperatore = null;

            // Zero means there is no login for this centre, so a new record is built from the
            // directory fields with IdLoginInput set to 0.
            if (login_id == 0)
            {
                loginOperatore = new LoginOperatore();

                loginOperatore.Login = login;
                loginOperatore.Password2 = Cryptography.CodificaPasswordOld("___");
                loginOperatore.IdCentro = idCentro;
                loginOperatore.Disabilitato = false;
                loginOperatore.CodFiscale = cfOper;
                loginOperatore.IdTipoLogin = idPermessi.Value;
                loginOperatore.IdPermessiUtente = idPermessi.Value;
                loginOperatore.Amministratore = amministratore == -1 ? true : false;
                loginOperatore.AmmDisCreaUtenti = true;

                loginOperatore.Nominativo = nominativo;
                loginOperatore.Nome = nome;
                loginOperatore.Cognome = cognome;
                loginOperatore.Email = email;

                loginOperatore.IdLoginInput = 0;
                loginOperatore.DataInput = DateTime.Now;

                InserisciUtenteLDAPPlus(loginOperatore);
            }
            else
            {
                loginOperatore = m_ADOUtenti.GetLoginOperatoreLDAPPlus(login_id);

                if(loginOperatore == null)
                {
                    return -2;
                }

                // Every directory-supplied field is rewritten on each login, so directory changes
                // reach the local record; Login and the password are left as loaded.
                loginOperatore.IdCentro = idCentro;
                loginOperatore.CodFiscale = cfOper;
                loginOperatore.IdTipoLogin = idPermessi.Value;
                loginOperatore.IdPermessiUtente = idPermessi.Value;
                loginOperatore.Amministratore = amministratore == -1 ? true : false;
                loginOperatore.AmmDisCreaUtenti = true;

                loginOperatore.Nominativo = nominativo;
                loginOperatore.Nome = nome;
                loginOperatore.Cognome = cognome;
                loginOperatore.Email = email;

                loginOperatore.IdLoginInput = 0;
                loginOperatore.DataInput = DateTime.Now;

                ModificaUtenteLDAPPlus(loginOperatore);
            }

            // IdLogin.Value throws if IdLogin has no value after the insert or update; that
            // exception reaches the catch in DoLoginLDAPPlus.
            return loginOperatore.IdLogin.Value;
        }

        /// <summary>
        /// Splits the PROFILO value on '^' and removes every 'CN=' occurrence, so 'CN=MYSTAR
        /// MEDICO^CN=X' gives ['MYSTAR MEDICO', 'X']. A missing PROFILO gives an empty list, which
        /// makes the caller return -1.
        /// </summary>
        private List<string> GetProfiliLDAPPlus(string[] ldapFields)
        {
            List<string> retList = new List<string>();
            string profilo = GetValueFromLDAPPlusField(ldapFields, "PROFILO");

            if(profilo != null)
            {
                string[] profili = profilo.Trim().Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);

                if(profili!=null && profili.GetLength(0)>=1)
                {
                    for (int i = 0; i < profili.Length; i++)
                    {
                        retList.Add(profili[i].Replace("CN=", ""));
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Fields have the form 'KEY^VALUE' and the key must match exactly, including case; the
        /// first matching field wins, and entries with a blank key or value are skipped. For
        /// PROFILO only the second and third parts are kept, rejoined with '^', so a fourth part is
        /// dropped.
        /// </summary>
        private string GetValueFromLDAPPlusField(string[] ldapFields, string chiave)
        {
            string retVal = null;

            if (ldapFields != null && ldapFields.Length > 0)
            {
                string[] keyField = null;

                for (int i = 0; i < ldapFields.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(ldapFields[i]))
                    {
                        keyField = ldapFields[i].Trim().Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);

                        if (keyField != null && keyField.GetLength(0) >= 2 && !string.IsNullOrWhiteSpace(keyField[0]) && !string.IsNullOrWhiteSpace(keyField[1]) && keyField[0] == chiave)
                        {
                            retVal = keyField[1];

                            if(chiave.ToUpper() == "PROFILO" && keyField.GetLength(0) > 2)
                            {
                                retVal = retVal + "^" + keyField[2];
                            }

                            return retVal;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Matching ignores case. Only the two recognised names produce a type; the administrator
        /// name sets the ref flag to -1 and returns null, and any other name returns null and
        /// leaves the flag unchanged.
        /// </summary>
        private short? GetTipoLoginDaProfiloLDAPPlus(string profilo, ref short amministratore)
        {
            short? idTipoLogin = null;

            switch (profilo.ToUpper())
            {
                case "MYSTAR AMMINISTRATORE":
                    amministratore = -1;
                    break;
                case "MYSTAR MEDICO":
                    idTipoLogin = (short)TipoUtente.Operatore;                    
                    break;
                case "MYSTAR OPERATORE":
                    idTipoLogin = (short)TipoUtente.MMG;                    
                    break;
                default:
                    break;
            }

            return idTipoLogin;
        }

        /// <summary>
        /// Each step runs only if the previous one reported a positive count, yet the transaction
        /// is committed either way. An exception rolls back and is rethrown, and finally closes the
        /// connection. The returned value is the last executed step's count; the result of
        /// InsertPermessiUtente is not captured.
        /// </summary>
        private int InserisciUtenteLDAPPlus(LoginOperatore login)
        {
            int retVal = 0;

            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.BeginTransaction();

                retVal = m_ADOUtenti.InsertLogin(login);

                if (retVal > 0)
                {
                    retVal = m_ADOUtenti.InsertOperatore(login);

                    if (retVal > 0)
                    {
                        // Administrators get permission type -1 instead of their IdPermessiUtente.
                        short idTipoPermesso = login.Amministratore? (short)-1 : login.IdPermessiUtente;
                        InsertPermessiUtente(idTipoPermesso, login.IdLogin.Value);
                    }
                }

                m_ADOUtenti.CommitTransaction();
            }
            catch (Exception ex)
            {
                m_ADOUtenti.RollbackTransaction();
                throw ex;
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return retVal;
        }

        /// <summary>
        /// Mirrors InserisciUtenteLDAPPlus with the update calls, and uses SavePermessiUtente for
        /// permissions, with the same commit, rollback and close behaviour.
        /// </summary>
        private int ModificaUtenteLDAPPlus(LoginOperatore login)
        {
            int retVal = 0;

            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.BeginTransaction();

                retVal = m_ADOUtenti.UpdateLogin(login);

                if (retVal > 0)
                {
                    retVal = m_ADOUtenti.UpdateOperatore(login);

                    if (retVal > 0)
                    {
                        short idTipoPermesso = login.Amministratore ? (short)-1 : login.IdPermessiUtente;
                        SavePermessiUtente(idTipoPermesso, login.IdLogin.Value);
                    }
                }

                m_ADOUtenti.CommitTransaction();
            }
            catch (Exception ex)
            {
                m_ADOUtenti.RollbackTransaction();
                throw ex;
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return retVal;
        }

        /// <summary>
        /// Changes the user in place: an Operatore whose Specializzando is set and non-zero becomes
        /// MMG_Specializzando, while null users and other types are left alone.
        /// </summary>
        private void ChangeTipoLoginIfNeeded(Utente utente)
        {
            if(utente != null)
            {
                if(utente.IdTipoLogin == (short)TipoUtente.Operatore && utente.Specializzando != null)
                {
                    if (utente.Specializzando.Value != 0)
                    {
                        utente.IdTipoLogin = (short)TipoUtente.MMG_Specializzando;
                    }
                }
            }
        }

        public bool CheckPasswordAggiornamentoFarmaciUtenteSYMENIX(string password)
        {
            bool retIsValid = false;
            if(password == "password")
            {
                retIsValid = true;
            }

            return retIsValid;
        }
    }
}
