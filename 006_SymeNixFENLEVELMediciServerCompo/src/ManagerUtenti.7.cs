/*
 * Exposes the user-service operations of this manager: reading user names, module settings and a
 * centre's Q score, updating the login note and the centre header, checking credentials, and
 * obtaining or renewing SAML assertions from an identity provider. The data methods share one
 * pattern on the shared m_ADOUtenti data object: open the connection, clear leftover command
 * parameters, run one call, wrap the outcome in a ServiceResult, and close the connection in a
 * finally block. Public methods delegate to internal counterparts that hold the try/catch logic.
 * Credential checks go from VerifyLogin through ExecuteLoginInternal, which picks LDAP, LDAP-plus
 * or standard login from module setting 203 of the centre. The two assertion methods report
 * failures inside their result object rather than through the service status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using ETLDAPNet;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.AccessControl;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using static SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.Instances;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using SymeNix.OpenLDAP;
using System.Data.Common;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
    public partial class ManagerUtenti
    {
        /// <summary>
        /// Builds a map from IdLogin to Nominativo from every row that GetUtenti returns. Rows are
        /// grouped by IdLogin and only the first name of each group is kept, so repeated logins do
        /// not make ToDictionary throw on a duplicate key. For example, rows (5,"A"), (5,"B") and
        /// (7,"C") give {5:"A", 7:"C"}.
        /// </summary>
        internal ServiceResult<Dictionary<int, string>> GetNomiUtentiInternal()
        {
            ServiceResult<Dictionary<int, string>> rtn = new ServiceResult<Dictionary<int, string>>();
            try
            {
                m_ADOUtenti.OpenConnection();
                // m_ADOUtenti is shared by every method here, so parameters left over from an
                // earlier command are cleared before the next query builds its own.
                m_ADOUtenti.ClearCommandParameters();
                var l_utenti = m_ADOUtenti.GetUtenti();
                rtn.Result = (from x in l_utenti group x by x.IdLogin into y select new { IdLogin = y.Key, y.First().Nominativo }).ToDictionary(k => k.IdLogin, y => y.Nominativo);
            }
            catch (ThrownException thrownEx)
            {
                // A ThrownException is stored as it is; the next catch wraps any other exception
                // in a ThrownException that carries the same message.
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nella lettura dei nomi utenti.";
                rtn.ThrownException = thrownEx;
            }
            catch (Exception exc)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nella lettura dei nomi utenti.";
                rtn.ThrownException = new ThrownException("Errore nella lettura dei nomi utenti.", exc);
            }
            finally
            {
                // Runs on success and on failure, so the shared connection is released whichever
                // branch was taken.
                m_ADOUtenti.CloseConnection();
            }

            return rtn;
        }

        public ServiceResult<List<ImpostazioneModulo>> GetImpostazioniModulo(int idCentro)
        {
            return GetImpostazioniModuloInternal(idCentro);
        }

        /// <summary>
        /// Returns the data layer's list of module settings for the given centre; an exception
        /// gives Status.Bad with a wrapped error instead of a list.
        /// </summary>
        internal ServiceResult<List<ImpostazioneModulo>> GetImpostazioniModuloInternal(int idCentro)
        {
            ServiceResult<List<ImpostazioneModulo>> rtn = new ServiceResult<List<ImpostazioneModulo>>();

            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();
                rtn.Result = m_ADOUtenti.GetImpostazioniModulo(idCentro);
                rtn.Status = Status.Good;
            }
            catch (ThrownException thrownEx)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nella lettura delle impostazioni modulo.";
                rtn.ThrownException = thrownEx;
            }
            catch (Exception exc)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nella lettura delle impostazioni modulo.";
                rtn.ThrownException = new ThrownException("Errore nella lettura delle impostazioni modulo.", exc);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return rtn;
        }

        public ServiceResult<bool> UpdateNoteUtenteLogin(string nota)
        {
            return UpdateNoteUtenteLoginInternal(nota);
        }

        internal ServiceResult<bool> UpdateNoteUtenteLoginInternal(string nota)
        {
            ServiceResult<bool> rtn = new ServiceResult<bool>();
            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();
                // The note is written for the login of the current session
                // (Instance.Current.Utente), not for a caller-supplied id; Result is true only
                // when at least one row was affected.
                rtn.Result = m_ADOUtenti.UpdateNoteUtenteLogin(Instance.Current.Utente.IdLogin, nota) > 0;
                rtn.Status = Status.Good;
            }
            catch (ThrownException thrownEx)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nell'update della nota.";
                rtn.ThrownException = thrownEx;
            }
            catch (Exception exc)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nell'update della nota.";
                rtn.ThrownException = new ThrownException("Errore nell'update della nota.", exc);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return rtn;
        }

        public ServiceResult<bool> UpdateIntestazioneCentro(int idCentro, string intestazioneRtf, string intestazioneText)
        {
            return UpdateIntestazioneCentroInternal(idCentro, intestazioneRtf, intestazioneText);
        }

        internal ServiceResult<bool> UpdateIntestazioneCentroInternal(int idCentro, string intestazioneRtf, string intestazioneText)
        {
            ServiceResult<bool> rtn = new ServiceResult<bool>();
            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();
                // Both the RTF and the plain-text form of the header are passed in one update;
                // Result is true when the update touched one row or more.
                rtn.Result = m_ADOUtenti.UpdateIntestazioneCentro(idCentro, intestazioneRtf, intestazioneText) > 0;
                rtn.Status = Status.Good;
            }
            catch (ThrownException thrownEx)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nell'update dell'intestazione del centro.";
                rtn.ThrownException = thrownEx;
            }
            catch (Exception exc)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nell'update dell'intestazione del centro.";
                // idCentro is attached to the wrapped exception so the failing centre can be
                // identified from the error.
                rtn.ThrownException = new ThrownException("Errore nell'update dell'intestazione del centro.", exc, idCentro);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return rtn;
        }

        public ServiceResult<ScoreQCentro> GetScoreQCentro(int idCentro)
        {
            return GetScoreQCentroInternal(idCentro);
        }

        internal ServiceResult<ScoreQCentro> GetScoreQCentroInternal(int idCentro)
        {
            ServiceResult<ScoreQCentro> rtn = new ServiceResult<ScoreQCentro>();

            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();
                // The score object comes straight from the data layer; this method adds only the
                // status and error wrapping.
                rtn.Result = m_ADOUtenti.GetScoreQCentro(idCentro);
                rtn.Status = Status.Good;
            }
            catch (ThrownException thrownEx)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nella lettura dello score Q del centro.";
                rtn.ThrownException = thrownEx;
            }
            catch (Exception exc)
            {
                rtn.Status = Status.Bad;
                rtn.StatusMessage = "Errore nella lettura dello score Q del centro.";
                rtn.ThrownException = new ThrownException("Errore nella lettura dello score Q del centro.", exc, idCentro);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return rtn;
        }

        /// <summary>
        /// Returns only whether the credentials are accepted: Result is true when
        /// ExecuteLoginInternal ends with Status.Good. A rejected login still gives Status.Good
        /// with Result false; Status.Bad means an exception was thrown while checking. The
        /// isCentroDefault output is not used here.
        /// </summary>
        public ServiceResult<bool> VerifyLogin(string userName, string password, int idCentro, string pinCode)
        {
            ServiceResult<bool> rsp = new ServiceResult<bool>();
            try
            {
                // The connection is opened here because ExecuteLoginInternal and the login
                // routines it calls use m_ADOUtenti without opening it themselves.
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();
                bool isCentroDefault = true;
                var r = ExecuteLoginInternal(userName, password, idCentro, pinCode, out isCentroDefault);
                rsp.Result = r.Status == Status.Good;
                rsp.Status = Status.Good;
            }
            catch (ThrownException exc)
            {
                rsp.Status = Status.Bad;
                rsp.StatusMessage = "Errore nella procedura di verifica credenziali.";
                rsp.ThrownException = exc;
            }
            catch (Exception thrownEx)
            {
                rsp.Status = Status.Bad;
                rsp.StatusMessage = "Errore nella procedura di verifica credenziali.";
                rsp.ThrownException = new ThrownException(rsp.StatusMessage, thrownEx);
            }
            finally
            {
                // The null check lets the finally block run without a second exception if
                // m_ADOUtenti was never assigned.
                if (m_ADOUtenti != null)
                {
                    m_ADOUtenti.CloseConnection();
                }
            }

            return rsp;
        }

        /// <summary>
        /// Checks the inputs, then sends the credentials to one of three login routines and returns
        /// that routine's result unchanged. Empty input returns Status.Bad with a
        /// LoginExceptionCodeEnum name as the message and makes no database call.
        /// </summary>
        private ServiceResultWithAction<UtenteLogin, PostLoginAction> ExecuteLoginInternal(string userName, string password, int idCentro, string pinCode, out bool isCentroDefault)
        {
            bool doLDAPLogin = false;
            bool doLDAPPlusLogin = false;
            ImpostazioneModulo l_impOpz = null;
            isCentroDefault = true;

            ServiceResultWithAction<UtenteLogin, PostLoginAction> rsp;

            // The user name is checked first, so a call with both values blank reports USER, not
            // PWD.
            if (string.IsNullOrWhiteSpace(userName))
            {
                rsp = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
                rsp.Status = Status.Bad;
                rsp.StatusMessage = LoginExceptionCodeEnum.USER.ToString(); return rsp;
            }
            else if (string.IsNullOrWhiteSpace(password))
            {
                rsp = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
                rsp.Status = Status.Bad;
                rsp.StatusMessage = LoginExceptionCodeEnum.PWD.ToString(); return rsp;
            }

            // The comparison trims and lower-cases the name, so " Admin " also matches. That
            // account skips the module setting and always goes through the standard login.
            if (userName.Trim().ToLower() != "admin")
            {
                // Reads module setting 203 for the centre; the setting's choice and text value
                // select the authentication mode below.
                l_impOpz = m_ADOUtenti.GetImpostazioneModulo(idCentro, 203);

                // A missing setting or an IdScelta of 0 leaves both flags false, which means
                // standard login. Any other choice turns on one of the LDAP modes.
                if (l_impOpz != null && l_impOpz.IdScelta != 0)
                {
                    // "ADPLUS" is matched without regard to case; any other text, including empty,
                    // selects plain LDAP.
                    if (!string.IsNullOrWhiteSpace(l_impOpz.ValoreStr) && l_impOpz.ValoreStr.ToUpper() == "ADPLUS")
                    {
                        doLDAPPlusLogin = true;
                    }
                    else
                    {
                        doLDAPLogin = true;
                    }
                }
            }

            if (doLDAPLogin)
            {
                // Only the plain LDAP path receives the PIN code and the module setting together.
                rsp = DoLoginLDAP(userName, password, idCentro, l_impOpz, pinCode, out isCentroDefault);

                if (rsp.Status == Status.Good)
                {
                    // On a successful plain LDAP login the password is kept on the result as
                    // LdapPwd; the LDAP-plus and standard paths do not set it.
                    rsp.Result.LdapPwd = password;
                }
            }
            else if (doLDAPPlusLogin)
            {
                rsp = DoLoginLDAPPlus(userName, password, idCentro, l_impOpz, out isCentroDefault);
            }
            else
            {
                rsp = DoLoginStandard(userName, password, idCentro, out isCentroDefault);
            }

            return rsp;
        }

        /// <summary>
        /// Always returns Status.Good. Success or failure is carried by the IsOK flag of the inner
        /// result, and on an exception Errore holds a fixed prefix followed by the exception
        /// message.
        /// </summary>
        public ServiceResult<EsitoOperazioneAssertion> IdentityProviderLogin(InputOperazioneAssertion inputOperazioneAssertion)
        {
            ServiceResult<EsitoOperazioneAssertion> servResult = new ServiceResult<EsitoOperazioneAssertion>();
            EsitoOperazioneAssertion esitoOperazioneAssertion = null;

            try
            {
                esitoOperazioneAssertion = IdentityProviderLoginInternal(inputOperazioneAssertion);
            }
            catch (ThrownException exce)
            {
                esitoOperazioneAssertion = new EsitoOperazioneAssertion();
                esitoOperazioneAssertion.IsOK = false;
                esitoOperazioneAssertion.Errore = "Errore nella procedura di login con l'identity provider aziendale: " + exce.Message;
            }
            catch (Exception ex)
            {
                esitoOperazioneAssertion = new EsitoOperazioneAssertion();
                esitoOperazioneAssertion.IsOK = false;
                esitoOperazioneAssertion.Errore = "Errore nella procedura di login con l'identity provider aziendale: " + ex.Message;
            }

            servResult.Status = Status.Good;
            servResult.Result = esitoOperazioneAssertion;

            return servResult;
        }

        private EsitoOperazioneAssertion IdentityProviderLoginInternal(InputOperazioneAssertion inputOperazioneAssertion)
        {
            EsitoOperazioneAssertion esAss = new EsitoOperazioneAssertion();
            EsitoOperazione esitoOperazione = null;

            // The provider manager is built from the provider name in the input, and the call
            // passes the PIN, password, user name and optional proxy settings in that order.
            IdentityProviderManager mainIDManager = new IdentityProviderManager(inputOperazioneAssertion.IdentityProvider);
            esitoOperazione = mainIDManager.Login(inputOperazioneAssertion.PinCode, inputOperazioneAssertion.Password, inputOperazioneAssertion.UserName, inputOperazioneAssertion.UrlWsProxyService, inputOperazioneAssertion.UseWsProxyService);

            if (esitoOperazione.IsOK)
            {
                esAss.IsOK = true;
                // On success the SAML assertion from the provider is copied as a Base64 string; on
                // failure only the provider's error text is returned.
                esAss.SAMLAssertionBase64 = esitoOperazione.SAMLAssertion;
            }
            else
            {
                esAss.IsOK = false;
                esAss.Errore = esitoOperazione.Errore;
            }

            return esAss;
        }

        /// <summary>
        /// Follows the same rule as IdentityProviderLogin: service status Good every time, and
        /// failures reported through IsOK false and a prefixed Errore text.
        /// </summary>
        public ServiceResult<EsitoOperazioneAssertion> RigeneraAssertion(InputOperazioneAssertion inputOperazioneAssertion)
        {
            ServiceResult<EsitoOperazioneAssertion> servResult = new ServiceResult<EsitoOperazioneAssertion>();
            EsitoOperazioneAssertion esitoOperazioneAssertion = null;

            try
            {
                esitoOperazioneAssertion = RigeneraAssertionInternal(inputOperazioneAssertion.UserName, inputOperazioneAssertion.Password, inputOperazioneAssertion.PinCode,
                    inputOperazioneAssertion.AssertionBase64, inputOperazioneAssertion.IdLogin, inputOperazioneAssertion.UrlWsProxyService, inputOperazioneAssertion.UseWsProxyService);
            }
            catch (ThrownException exce)
            {
                esitoOperazioneAssertion = new EsitoOperazioneAssertion();
                esitoOperazioneAssertion.IsOK = false;
                esitoOperazioneAssertion.Errore = "Errore nella procedura di rigenerazione dell'assertion: " + exce.Message;
            }
            catch (Exception ex)
            {
                esitoOperazioneAssertion = new EsitoOperazioneAssertion();
                esitoOperazioneAssertion.IsOK = false;
                esitoOperazioneAssertion.Errore = "Errore nella procedura di rigenerazione dell'assertion: " + ex.Message;
            }

            servResult.Status = Status.Good;
            servResult.Result = esitoOperazioneAssertion;

            return servResult;
        }

        private EsitoOperazioneAssertion RigeneraAssertionInternal(string userName, string password, string pinCode, string assertionBase64, int idLogin,
            string urlWsProxyService, bool useWsProxyService)
        {
            EsitoOperazioneAssertion esAss = new EsitoOperazioneAssertion();
            EsitoOperazione esitoOperazione = null;

            // A fixed provider name is used here rather than the IdentityProvider field of the
            // input.
            IdentityProviderManager mainIDManager = new IdentityProviderManager("COHESION");
            // The previous assertion and the login id go with the credentials so the provider can
            // issue a new assertion for the same user.
            UserDati userDati = new UserDati(pinCode, password, userName, assertionBase64, idLogin);
            esitoOperazione = mainIDManager.RigeneraAssertion(userDati, urlWsProxyService, useWsProxyService);

            if (esitoOperazione.IsOK)
            {
                esAss.IsOK = true;
                esAss.SAMLAssertionBase64 = esitoOperazione.SAMLAssertion;
            }
            else
            {
                esAss.IsOK = false;
                esAss.Errore = esitoOperazione.Errore;
            }

            return esAss;
        }

        /// <summary>
        /// Reads text in the form "key^value|key^value" and returns the value of the first entry
        /// whose key equals chiave exactly and with case, or null if none matches. For example,
        /// "A^1|B^2" with chiave "B" gives "2".
        /// </summary>
        private string GetValoreOpzioneImpModDaTesto(string testo, string chiave)
        {
            string risultato = null;

            if (!string.IsNullOrWhiteSpace(testo))
            {
                // RemoveEmptyEntries drops empty segments, so "A^1||B^2" is read as two entries.
                string[] valoriAssociati = testo.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                if (valoriAssociati != null && valoriAssociati.Length > 0)
                {
                    string[] currentValore = null;

                    for (int i = 0; i < valoriAssociati.Length; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(valoriAssociati[i]))
                        {
                            // Only the whole entry is trimmed, not its parts, so "B ^2" has the
                            // key "B " and does not match "B".
                            currentValore = valoriAssociati[i].Trim().Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);

                            // Entries that do not split into exactly two non-blank parts are
                            // skipped. "C^3^4" gives three parts, and "D^" gives one part once
                            // empty pieces are removed, so neither can match.
                            if (currentValore != null && currentValore.GetLength(0) == 2 && !string.IsNullOrWhiteSpace(currentValore[0]) && !string.IsNullOrWhiteSpace(currentValore[1])
                                && currentValore[0] == chiave)
                            {
                                risultato = currentValore[1];
                                return risultato;
                            }
                        }
                    }
                }
            }

            return risultato;
        }

        #region EditLoginUtente
        /// <summary>
        /// Delegates to EditLoginUtenteInternal with the second argument set to true.
        /// </summary>
        public ServiceResult<RisultatiEditLoginUtente> EditLoginUtenteWithLDAP(LoginUtenteDB LoginUtente)
        {
            return EditLoginUtenteInternal(LoginUtente, true);
        }

        #endregion
    }
}
