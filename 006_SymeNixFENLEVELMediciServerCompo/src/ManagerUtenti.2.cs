/*
 * Authenticates a user against an external directory service after checking the local login
 * records, and works out which centre the session belongs to. DoLoginLDAP loads the user's login
 * rows and picks the one for the requested centre. It then calls CheckLogin, which applies the
 * centre rules, copies per-centre permissions and checks the disabled flag. Only if that passes
 * does it choose a directory protocol from impModLDAP.ValoreStr, build a delimited request and map
 * the pipe-separated reply to a status and message code. CheckLogin throws ThrownException on
 * unexpected errors, and DoLoginLDAP's catch turns any exception into a KO result; DoLogin is the
 * public entry and forwards to DoLoginP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
    public partial class ManagerUtenti
    {
        /// <summary>
        /// Tentativo di login
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="idCentro"></param>
        /// <param name="impModLDAP"></param>
        /// <param name="pinCode"></param>
        /// <param name="isCentroDefault"></param>
        /// <returns></returns>
        private ServiceResultWithAction<UtenteLogin, PostLoginAction> DoLoginLDAP(
			string userName,
			string password,
			int idCentro,
			ImpostazioneModulo impModLDAP,
			string pinCode,
			out Boolean isCentroDefault)
        {
            // Filled by CheckLogin and then changed in place by the directory branch that runs;
            // the outer catch replaces it with a fresh KO result.
            ServiceResultWithAction<UtenteLogin, PostLoginAction> lResult = null;
            string lPasswordError = "";
            string lStrToSend = "";
            string[] lStr = null;
            // Set before the try because it is an out parameter; paths that return before
            // CheckLogin, such as no matching user, leave it true.
            isCentroDefault = true;
            try
            {
                Utente lUtente = null;
                List<Utente> lUtenti = null;

                //--Controlli di login
                lUtenti = m_ADOUtenti.GetListaUtenteLogin(userName);

                //Prendo solo l'utente del centro utilizzato per il collegamento
                if (lUtenti != null && lUtenti.Count > 0)
                {
                    // With a single login row that row is used whatever its centre; CheckLogin
                    // then decides whether the requested centre is allowed.
                    if (lUtenti.Count == 1)
                    {
                        lUtente = lUtenti[0];
                    }
                    else
                    {
                        // With several rows, Find returns the first row whose IdCentro equals the
                        // requested centre, or null if none matches.
                        lUtente = lUtenti.Find(l => l.IdCentro == idCentro);
                    }
                } //fine piu' utenti

                // Reached when no rows exist or none of several rows matches the centre; the
                // caller gets only the LoginFallito code and no user.
                if (lUtente == null)
                {
                    //Collegamento negato
                    lResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
                    lResult.Status = Status.KO;
                    //Metto codice per indicare errore di login
                    lResult.StatusMessage = LoginExceptionCodeEnum.LoginFallito.ToString();
                    return lResult;
                }

                // CheckLogin can change lUtente's centre and permission fields. If it throws, the
                // outer catch reports the error text as a KO result.
                lResult = CheckLogin(userName, idCentro, lUtente, out isCentroDefault);

                //--Se ok controllo la password
                if (lResult.Status == Status.OK)
                {

                    //'--CONTROLLO LOGIN SSO
                    //'--Se ho impostato il testo per la connessione LDAP
                    if (string.IsNullOrWhiteSpace(impModLDAP.Testo))
                    {
                        // A blank connection text stops the login before any directory call is
                        // made.
                        lResult.Status = Status.KO;
                        lResult.StatusMessage = LoginExceptionCodeEnum.LDAPNonDefinito.ToString();
                        return lResult;
                    }

                    // A blank protocol value is treated the same as "AD", so AD is the default.
                    if (string.IsNullOrWhiteSpace(impModLDAP.ValoreStr) || impModLDAP.ValoreStr.Trim() == "AD")
                    {
                        //--AD
                        ETLDAPNet.ETLDAPNet lETLDAP = new ETLDAPNet.ETLDAPNet();
                        // The request joins trimmed user name, password and connection text with
                        // '~'. For user "mrossi", password "pw" and text "srv", it sends
                        // "mrossi~pw~srv".
                        lStrToSend = userName.Trim() + "~" + password.Trim() + "~" + impModLDAP.Testo.Trim();
                        lPasswordError = lETLDAP.LoginLDAP(lStrToSend);
                        if (string.IsNullOrWhiteSpace(lPasswordError))
                        {
                            lResult.Status = Status.KO;
                            lResult.StatusMessage = LoginExceptionCodeEnum.LDAPNessunaRisposta.ToString();
                            return lResult;
                        }
                        // The reply is split on '|' and the first token picks the outcome. For
                        // example, "KO|x|Password scaduta" falls to the last branch and yields
                        // "LDAP_ERRORE_Password scaduta".
                        lStr = lPasswordError.Trim().Split('|');
                        if (lStr != null && lStr.GetLength(0) > 0 && !string.IsNullOrWhiteSpace(lStr[0]))
                        {
                            // Plain OK only sets the status, so control goes on to
                            // ChangeTipoLoginIfNeeded and the user is attached at the end of the
                            // method.
                            if (lStr[0].Trim().ToUpper() == "OK")
                            {
                                lResult.Status = Status.OK;
                            }
                            else if (lStr[0].Trim().ToUpper() == "OKWITHACTION")
                            {
                                lResult.Status = Status.OK;
                                // The user is attached here because this early return skips the
                                // assignment at the end of the method; the third reply token
                                // becomes the message shown with the ChangePassword action.
                                lResult.Result = lUtente;
                                lResult.StatusMessage = lStr[2];
                                lResult.Actions.Add(PostLoginAction.ChangePassword);
                                return lResult;
							}
                            else if (lStr[0].Trim().ToUpper() == "KOWITHACTION")
                            {
                                lResult.Status = Status.KO;
                                // The third reply token is kept after a fixed prefix so the caller
                                // can tell this case apart from plain errors.
                                lResult.StatusMessage = "LDAP_KOWITHACTION_" + lStr[2];
                                return lResult;
                            }
                            else
                            {
                                // A non-blank third token is passed through as the error text;
                                // otherwise the generic wrong-credentials code is used.
                                if (lStr.GetLength(0) >= 3 && !string.IsNullOrWhiteSpace(lStr[2]))
                                {
                                    lResult.Status = Status.KO;
                                    lResult.StatusMessage = "LDAP_ERRORE_" + lStr[2].Trim();
                                    return lResult;
                                }
                                lResult.Status = Status.KO;
                                lResult.StatusMessage = LoginExceptionCodeEnum.UserOPasswordErrati.ToString();
                                return lResult;
                            }
                        }
                        else  //non ho stringhe
                        {
                            // Reached when the first reply token is blank.
                            lResult.Status = Status.KO;
                            lResult.StatusMessage = LoginExceptionCodeEnum.UserOPasswordErrati.ToString();
                            return lResult;
                        }
                    }	//fine AD
			        else if (impModLDAP.ValoreStr.Trim() == "OL")
                    {
                        //--OL
                        OpenLDAP.LdapManager lOL = new OpenLDAP.LdapManager();
                        // The connection text is split on '|'. At most its first four parts go
                        // before the credentials, and any extra parts (the code comment mentions
                        // timeout) go after them.
                        string[] lArrParOL = impModLDAP.Testo.Trim().Split('|');
                        if (lArrParOL != null)
                        {
                            for (int i = 0; i < lArrParOL.GetLength(0); i++)
                            {
                                // The break fires at index 4, so only indices 0 to 3 are copied in
                                // this loop.
                                if (i > 3) { break; }
                                if (lStrToSend != "") { lStrToSend = lStrToSend + "|"; }
                                lStrToSend = lStrToSend + lArrParOL[i].Trim();
                            }
                        }
                        // Trace: text "a|b|c|d|e" with user "u" and password "p" gives
                        // "a|b|c|d|u|p|e". Text "a|b" gives "a|b|u|p".
                        lStrToSend = lStrToSend + "|" + userName.Trim() + "|" + password.Trim();
                        //altre anche timeout
                        if (lArrParOL.GetLength(0) > 4)
                        {
                            for (int i = 4; i < lArrParOL.GetLength(0); i++)
                            {
                                lStrToSend = lStrToSend + "|" + lArrParOL[i].Trim();
                            }
                        }

                        lPasswordError = lOL.VB6CheckLdap(lStrToSend);
                        if (string.IsNullOrWhiteSpace(lPasswordError))
                        {
                            lResult.Status = Status.KO;
                            lResult.StatusMessage = LoginExceptionCodeEnum.LDAPNessunaRisposta.ToString();
                            return lResult;
                        }
                        lStr = lPasswordError.Trim().Split('|');
                        // This reply needs at least two tokens: a leading OK followed by a numeric
                        // code, or some other first token followed by an error text.
                        if (lStr != null && lStr.GetLength(0) > 1 && !string.IsNullOrWhiteSpace(lStr[0]))
                        {
                            if (lStr[0].Trim().ToUpper() == "OK")
                            {
                                // Only code "1" is success. Codes 2 to 4 map to fixed Italian
                                // messages, and any other code is echoed inside the generic
                                // message.
                                if (lStr[1].Trim() == "1") //ok
                                {
                                    lResult.Status = Status.OK;
                                }
                                else if (lStr[1].Trim() == "2")
                                {
                                    lResult.Status = Status.KO;
                                    lResult.StatusMessage = "LDAP_ERRORE_Utente o password non validi";
                                    return lResult;
                                }
                                else if (lStr[1].Trim() == "3")
                                {
                                    lResult.Status = Status.KO;
                                    lResult.StatusMessage = "LDAP_ERRORE_Utente non abilitato all'accesso al programma. Rivolgersi al CED per l'abilitazione";
                                    return lResult;
                                }
                                else if (lStr[1].Trim() == "4")
                                {
                                    lResult.Status = Status.KO;
                                    lResult.StatusMessage = "LDAP_ERRORE_Impostazioni errate";
                                    return lResult;
                                }
                                else
                                {  //errore generico
                                    lResult.Status = Status.KO;
                                    lResult.StatusMessage = "LDAP_ERRORE_Tipologia errore interno non gestito (" + lStr[1].Trim() + ")";
                                    return lResult;
                                }
                            }   //errore 
                            else
                            {
                                // When the first token is not OK, a non-blank second token is used
                                // as the error text after the LDAP_ERRORE_ prefix.
                                if (!string.IsNullOrWhiteSpace(lStr[1]))
                                {
                                    lResult.Status = Status.KO;
                                    lResult.StatusMessage = "LDAP_ERRORE_" + lStr[1].Trim();
                                    return lResult;
                                }
                                lResult.Status = Status.KO;
                                lResult.StatusMessage = LoginExceptionCodeEnum.UserOPasswordErrati.ToString();
                                return lResult;
                            }
                        }   //fine stringhe ok
                        else //non ho stringhe
                        {
                            // Reached when the reply has fewer than two tokens or a blank first
                            // token.
                            lResult.Status = Status.KO;
                            lResult.StatusMessage = LoginExceptionCodeEnum.UserOPasswordErrati.ToString();
                            return lResult;
                        }
                    }	//fine OL
					else if (impModLDAP.ValoreStr.Trim() == "COHESION")
                    {
                        //Cohesion
                        ETLDAPNet.IdentityProviderManager localIdp = new ETLDAPNet.IdentityProviderManager("COHESION");

                        ETLDAPNet.EsitoOperazione outEsitoOperazione = null;
                        string wsUrl = null;
                        string useWSProxy = null;
                        bool bUseWSProxy = true;

                        // leggo i parametri COHESION da impModLDAP.Testo XML
                        wsUrl = GetValoreOpzioneImpModDaTesto(impModLDAP.Testo, "URLWSPROXYCOHESION");
                        // Both options are read from the connection text; a missing proxy URL is
                        // passed through as returned.
                        useWSProxy = GetValoreOpzioneImpModDaTesto(impModLDAP.Testo, "USEWSPROXYCOHESION");

						// The proxy defaults to on. A non-blank value keeps it on only if it is
						// "Y" after trimming and upper-casing, so "n" or "no" turns it off.
						if (!string.IsNullOrWhiteSpace(useWSProxy))
                        {
                            bUseWSProxy = (useWSProxy.Trim().ToUpper() == "Y");
                        }

                        //Pin Code e URLWSproxyCohesion
                        outEsitoOperazione = localIdp.Login(pinCode, password, userName, wsUrl, bUseWSProxy);

                        // On success the assertion returned by the identity provider is stored on
                        // the user and travels with the result.
                        if (outEsitoOperazione.IsOK)
                        {
                            lUtente.SAMLAssertion = outEsitoOperazione.SAMLAssertion;
                            //Ok procedo

                            //Assegno password a null perchè gestita da idm (compare rosso quando ho digitato giusta)
                            password = null;
                            lResult.Status = Status.OK;
                        }
                        else
                        {
                            lResult.Status = Status.KO;
                            // The provider's error text is passed to the caller after the
                            // LDAP_ERRORE_ prefix.
                            lResult.StatusMessage = "LDAP_ERRORE_" + outEsitoOperazione.Errore;
                            return lResult;
                        }
                    }	//fine COHESION
					else
                    {
                        //Errore tipo Login
                        lResult.Status = Status.KO;
                        // Any protocol value other than blank, AD, OL or COHESION is rejected.
                        lResult.StatusMessage = LoginExceptionCodeEnum.TipoLDAPNonGestito.ToString(); //Messaggio di errori specifico
                        return lResult;
                    }		//fine tipo login
			    //--FINE CONTROLLO LOGIN SSO
		    }

		    // This point is reached both after a successful directory check and when CheckLogin
		    // returned KO; in the KO case the directory step was skipped.
		    ChangeTipoLoginIfNeeded(lUtente);

		    // The user is attached even when the status from CheckLogin is KO, so callers must
		    // check Status before using Result.
		    lResult.Result = lUtente;
		    return lResult;

		    }
		    catch (Exception ex)
		    {
			    // The partial result is discarded. isCentroDefault keeps whatever value was
			    // assigned before the exception.
			    lResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
			    lResult.Status = Status.KO;
			    lResult.StatusMessage = "Errore nel DoLoginLDAP: " + ex.Message;
			    return lResult;
		    }
	    }   //fine DoLoginLDAP

        /// <summary>
        /// Validates the chosen login row for the requested centre and fills in centre data on the
        /// user. It returns KO with a code for rule failures and throws ThrownException for
        /// unexpected errors.
        /// </summary>
        private ServiceResultWithAction<UtenteLogin, PostLoginAction> CheckLogin(
            string userName,
            int idCentro,
            Utente utente,
            out Boolean isCentroDefault)
        {
            ServiceResultWithAction<UtenteLogin, PostLoginAction> result = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();

            try
            {
                // Starts as KO so that every early return reports failure; only the final step
                // sets OK.
                result.Status = Status.KO;
                isCentroDefault = true;

                // In the cloud version only admins and super-admins are moved to the requested
                // centre; other users keep their own centre, and idCentro is not validated.
                if (ServerInstances.Instances.Instance.VersioneCloud)
                {
                    if (utente.IsAdmin || utente.IsSuperAdmin)
                    {
                        utente.IdCentro = idCentro;
                    }
                }
                else
                {
                    //Soltanto se la versione non è cloud gestiamo il fatto che non ci sia il centro nella login
                    if (idCentro <= 0)
                    {
                        result.StatusMessage = LoginExceptionCodeEnum.IdCentroMissing.ToString();
                        return result;
                    }

                    if (utente.IsAdmin || utente.IsSuperAdmin)
                    {
                        utente.IdCentro = idCentro;
                    }
                    else
                    {
                        // A non-admin asking for a centre other than their own needs a per-centre
                        // login record. Its permissions and disabled flag replace the user's, and
                        // the session is marked as not on the default centre.
                        if (!(utente.IdCentro.HasValue && utente.IdCentro.Value == idCentro))
                        {
                            LoginCentro loginCentro = m_ADOUtenti.GetLoginCentro(utente.IdLogin, idCentro);

                            if (loginCentro == null)
                            {
                                result.StatusMessage = LoginExceptionCodeEnum.LoginCentroNotFound.ToString();
                                return result;
                            }

                            isCentroDefault = false;

                            utente.Disabilitato = loginCentro.Disabilitato;
                            utente.IdPermessiUtente = loginCentro.IdPermessiUtente;
                            utente.AmmDisCreaUtenti = loginCentro.AmmDisCreaUtenti;
                            utente.Amministratore = loginCentro.Amministratore;
                            utente.IdCentro = loginCentro.IdCentro;
                        }
                    }
                }

                // Checked after the per-centre override, so a user enabled by default but disabled
                // on the requested centre is refused.
                if (utente.Disabilitato)
                {
                    result.StatusMessage = LoginExceptionCodeEnum.IdDisabilitato.ToString();
                    return result;
                }

                //Login MMG
                if (utente.IdTipoLogin == -4)
                {
                    // The centre is reset to 0 before FillDatiLoginMMG runs, so the centre lookup
                    // below searches for id 0.
                    utente.IdCentro = 0;
                    FillDatiLoginMMG(utente);
                }

                // The centre list is loaded once into a shared instance, ordered by description,
                // and reused by later logins; command parameters are cleared first so that none
                // are left over from earlier queries.
                if (ServerInstances.Instances.Instance.Centri == null)
                {
                    m_ADOUtenti.ClearCommandParameters();
                    ServerInstances.Instances.Instance.Centri = m_ADOUtenti.GetAllEntities<Centro>("select idcentro, descrizione from centri order by descrizione");
                }

                // If the user's IdCentro is null or not in the list, no centre matches and the
                // description and score are left unset.
                Centro centro = ServerInstances.Instances.Instance.Centri.Find(c => c.IdCentro == utente.IdCentro);

                if (centro != null)
                {
                    utente.DescrizioneCentro = centro.Descrizione;

                    if (centro.IsDiabetologia == -1)
                    {
                        // The score is loaded only for centres whose IsDiabetologia equals -1.
                        utente.ScoreQCentro = m_ADOUtenti.GetScoreQCentro(utente.IdCentro.Value);
                    }
                }

                result.Status = Status.OK;
                return result;
            }
            catch (ThrownException)
            {
                // ThrownException is re-thrown unchanged so it is not wrapped twice; other
                // exceptions are wrapped with the user name, centre and user as context.
                throw;
            }
            catch (Exception e)
            {
                throw new ThrownException("Errore nel CheckLogin", e, new
                {
                    userName = userName,
                    idCentro = idCentro,
                    utente = utente
                });
            }
        }

        /// <summary>
        /// Tentativo di login
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="idCentro"></param>
        /// <param name="ip"></param>
        /// <param name="os"></param>
        /// <param name="pinCode"></param>
        /// <returns></returns>
        public ServiceResultWithAction<UtenteLogin, PostLoginAction> DoLogin(string userName, string password, int idCentro, string ip, string os, string pinCode)
		{
			// All arguments are forwarded unchanged to DoLoginP.
			return DoLoginP(userName, password, idCentro, ip, os,pinCode);
		}
	}
}
