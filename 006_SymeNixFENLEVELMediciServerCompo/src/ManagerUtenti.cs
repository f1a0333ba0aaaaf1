#region Using

using System;
using System.Collections.Generic;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using static SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.Instances;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using System.Security.Cryptography;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;

#endregion

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
    /// <summary>
    /// Manager del modulo Utenti
    /// </summary>
    public partial class ManagerUtenti
    {
        #region Local properties

        private ADOUtenti m_ADOUtenti;

        #endregion

        #region Construction and destruction

        /// <summary>s
        /// Costruttore
        /// </summary>
        /// <param name="localConnectionString">Stringa di connessione</param>
        /// <param name="TipoDB">Tipo di database in uso (2 = Oracle.OCI, altrimenti SQL Server)</param>
        public ManagerUtenti(string localConnectionString = null, int TipoDB = 0)
        {
            try
            {
                InitConnections(localConnectionString, TipoDB);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel construttore del ManagerUtenti", ex);
            }
        }

        /// <summary>
        /// Inizializza le connessioni con il database
        /// </summary>
        /// <param name="localConnectionString">Stringa di connessione locale (opzionale)</param>
        private void InitConnections(string localConnectionString, int appsett)
        {
            try
            {
                // Setto la tipologia di db di riferimento
                if (appsett == 2)
                {
                    Constants.CurrentDBEngineType = DBEngineType.ORACLE;
                }
                else
                {
                    Constants.CurrentDBEngineType = DBEngineType.SQLServer;
                }

                string connectionString;
                if (string.IsNullOrEmpty(localConnectionString))
                // Stringa di connessione non locale di default
                {
                    connectionString = ConnectionStringsManager.Instance[Constants.CurrentConnectionName];
                }
                else  
                // Stringa di connessione locale qualora presente
                {
                    connectionString = localConnectionString;
                }

                if (Constants.CurrentDBEngineType == DBEngineType.SQLServer)
                {
                    m_ADOUtenti = new SQLUtenti(connectionString);
                }
                else
                {
                    m_ADOUtenti = new ORACLEUtenti(connectionString);
                }
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante l'InitConnections del modulo Utenti", ex);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Estrae la lista dei centri
        /// </summary>
        /// <returns></returns>
        public ServiceResult<List<Centro>> GetCentri()
        {
            // Predispongo il risultato
            ServiceResult<List<Centro>> serviceResult = new ServiceResult<List<Centro>>();
            try
            {
                // Apro la connessione
                m_ADOUtenti.OpenConnection();

                // Recupero la lista dei modelli e la setto nel manager
                m_ADOUtenti.ClearCommandParameters();
                List<Centro> centri = m_ADOUtenti.GetCentri();
                Instance.Centri = centri;

                // Recupero le impostazioni del modulo Utenti
                List<ImpostazioneModulo> impMods = m_ADOUtenti.GetImpostazioniModuloByIdFunzione(203);
                if (impMods != null && impMods.Count > 0)
                {
                    #region Estrazione dei valori

                    // Imposto il valore dell'opzione SHOW_PIN_CODE_FIELD, valutando 
                    // prima l'impostazione di centro di default, e successivamente le impostazioni 
                    // per ciascun centro (deve prevalere).
                    bool showPinCode = false;
                    ImpostazioneModulo impMod = impMods.Find(l => l.IdCentro == 0);
                    if (impMod != null)
                    // Impostazione di centro di default
                    {
                        // Estraggo il valore dell'opzione
                        string showPinCodeStr = GetValoreOpzioneImpModDaTesto(impMod.Testo, "SHOW_PIN_CODE_FIELD");
                        if (!string.IsNullOrWhiteSpace(showPinCodeStr))
                        {
                            showPinCode = showPinCodeStr.Trim().ToUpper() == "Y";
                        }

                        // Aggiorno
                        Instance.Centri.ForEach(l => l.ShowPinCodeLogin = showPinCode);
                    }
                    {
                        // Ragiono mediante le impostazioni specifiche di ciascun centro
                        for (int i = 0; i < impMods.Count; i++)
                        {
                            impMod = impMods[i];
                            if (impMod.IdCentro != 0)
                            // Impostazione del centro specifico
                            {
                                // Estraggo il valore dell'opzione
                                showPinCode = false;
                                string showPinCodeStr = GetValoreOpzioneImpModDaTesto(impMod.Testo, "SHOW_PIN_CODE_FIELD");
                                if (!string.IsNullOrWhiteSpace(showPinCodeStr))
                                {
                                    showPinCode = showPinCodeStr.Trim().ToUpper() == "Y";
                                }

                                // Aggiornamento dell'istanza del centro opportuno
                                Centro centro = Instance.Centri.Find(l => l.IdCentro == impMod.IdCentro);
                                if (centro != null)
                                {
                                    centro.ShowPinCodeLogin = showPinCode;
                                }
                            }
                        }
                    }
                    #endregion

                }

                // Aggiorno il risultato
                serviceResult.Result = centri;
                serviceResult.Status = Status.Done;
            }
            catch (ThrownException ex)
            {
                serviceResult.Status = Status.Errors;
                serviceResult.StatusMessage = @"Errore nell'estrazione dei centri";
                serviceResult.ThrownException = ex;
            }
            catch (Exception ex)
            {
                serviceResult.Status = Status.Errors;
                serviceResult.StatusMessage = @"Errore nell'estrazione dei centri";
                serviceResult.ThrownException = new ThrownException(@"Errore nell'estrazione dei centri", ex);
            }
            finally
            {
                // Chiudo la connessione col database
                m_ADOUtenti.CloseConnection();
            }
            return serviceResult;
        }

        #endregion

        #region Metodi di servizio e supporto

        /// <summary>
        /// Esegue il login dell'utente tramite lo sblocco (solo per amministratori)
        /// </summary>
        /// <param name="password">Password di sblocco</param>
        /// <param name="idCentro">Centro di login dell'utente</param>
        /// <returns></returns>
        private ServiceResultWithAction<UtenteLogin, PostLoginAction> DoLoginSbloccoOld(string password, int idCentro)
        {
            // Allestimento risultato in uscita e del client di invocazione al servizio
            ServiceResultWithAction<UtenteLogin, PostLoginAction> serviceResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
            try
            {
                // Predispongo il risultato
                serviceResult.Status = Status.Errors;

                // Controllo dell'effettiva validità della password di sblocco
                if (CheckPasswordSbloccoOld(password))
                {
                    // Estraggo l'utente con IdUtente = 0 (sempre valido) con viste di login
                    Utente utente = m_ADOUtenti.GetUtenteLogin(0);
                    if (utente != null)
                    {
                        // Se previsto modifico il centro di login all'utente
                        utente.IdCentro = idCentro;

                        // Setto i flags
                        utente.Amministratore = true;
                        utente.AmmDisCreaUtenti = false;
                        utente.Disabilitato = false;
                        utente.IdTipoLogin = -1;

                        // La password di un utente amministratore dovrebbe essere sempre aggiornata
                        // Ma per sicurezza verifico comunque
                        string password1 = Cryptography.CodificaPasswordOld(password);
                        int checkPwd = m_ADOUtenti.ChangePasswordOld(0, password1);
                        if (checkPwd <= 0)
                        {
                            serviceResult.StatusMessage = "Errore nell'aggiornamento della password";
                            return serviceResult;
                        }

                        // Il controllo di login è stato superato
                        serviceResult.Status = Status.Done;
                        serviceResult.Result = utente;
                    }
                    else
                    {
                        // Utente di login non trovato
                        serviceResult.StatusMessage = LoginExceptionCodeEnum.LoginNonTrovato.ToString();
                    }
                }
                else
                {
                    // Il controllo di login è fallito
                    serviceResult.StatusMessage = LoginExceptionCodeEnum.PasswordErrata.ToString();
                }
                // Restituisco il risultato
                return serviceResult;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel DoLoginSblocco", ex, new { idCentro });
            }
        }

        /// <summary>
        /// Controlla se una determinata password di sblocco è valida oppure no
        /// </summary>
        /// <param name="password">Password di sblocco</param>
        /// <returns></returns>
        private bool CheckPasswordSbloccoOld(string password)
        {
            DateTime now = DateTime.Now;
            try
            {
                // Logica che deve generare la password in modo identico alla Medici 4.0
                // Campi presi in considerazione: Anno, Mese, Giorno
                int valSblocco;
                if (now.Day % 2 == 0)
                {
                    valSblocco = now.Year + now.Month + Convert.ToInt32(Math.Pow(now.Day, 2));
                }
                else
                {
                    valSblocco = now.Year + now.Month - Convert.ToInt32(Math.Pow(now.Day, 2));
                }
                string passwordCheck = "ET2" + valSblocco;
                return password == passwordCheck;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel CheckPasswordSbloccoOld", ex);
            }
        }

        /// <summary>
        /// Estrae e compila i dati del login di un utente di tipologia MMG
        /// </summary>
        /// <param name="utente">Dati degli utenti correnti</param>
        private void FillDatiLoginMMG(Utente utente)
        {
            try
            {
                // Chiamata al metodo di estrazione dati login MMG
                MMG datiMMG = m_ADOUtenti.GetDatiLoginMMG(utente.IdLogin);
                if (datiMMG == null)
                {
                    throw new Exception("Nessun dato estratto per il mmg");
                }

                // Setto i dati del login nell'utente corrente
                utente.IdOper = datiMMG.IdMMG;
                utente.Nominativo = datiMMG.Nominativo;
                utente.Cognome = datiMMG.CognomeMMG;
                utente.Nome = datiMMG.NomeMMG;
                utente.CodFiscale = datiMMG.CodFiscMMG;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel FillDatiLoginMMG", ex, utente);
            }
        }

        /// <summary>
        /// Esegue il login dell'utente tramite un'utenza standard
        /// </summary>
        /// <param name="userName">UserName dell'utente</param>
        /// <param name="password">Password dell'utente</param>
        /// <param name="idCentro">Centro di login dell'utente</param>
        /// <returns></returns>
        private ServiceResultWithAction<UtenteLogin, PostLoginAction> DoLoginStandard(string userName, string password, int idCentro, out bool isCentroDefault)
        {
            try
            {
                isCentroDefault = true;

                // Recupero il modello di login
                Utente utente = null;
                List<Utente> listaUtentiLogin = m_ADOUtenti.GetListaUtenteLogin(userName);
                if (listaUtentiLogin != null && listaUtentiLogin.Count > 0)
                {
                    // Ricerco login con centro corrente
                    if (listaUtentiLogin.Count == 1)
                    {
                        utente = listaUtentiLogin[0];
                    }
                    else
                    {
                        utente = listaUtentiLogin.Find(l => l.IdCentro == idCentro);
                    }
                }

                // Restituisco gli esiti del controllo
                if (utente == null)
                {
                    ServiceResultWithAction<UtenteLogin, PostLoginAction> serviceResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
                    serviceResult.Status = Status.Errors;
                    serviceResult.StatusMessage = LoginExceptionCodeEnum.LoginNonTrovato.ToString();
                    return serviceResult;
                }

                // Controllo che la password sia effettivamente quella corrente
                string password1 = Cryptography.CodificaPasswordOld(password);
                if (password1.Trim() != utente.Password.Trim())
                {
                    // Il controllo di login su Utente è fallito
                    ServiceResultWithAction<UtenteLogin, PostLoginAction> serviceResult = new ServiceResultWithAction<UtenteLogin, PostLoginAction>();
                    serviceResult.Status = Status.Errors;
                    serviceResult.StatusMessage = LoginExceptionCodeEnum.PasswordErrata.ToString();
                    return serviceResult;
                }

                // Procedo con i controlli più in dettaglio
                ServiceResultWithAction<UtenteLogin, PostLoginAction> serviceResult1 = CheckLogin(userName, idCentro, utente, out isCentroDefault);
                if (serviceResult1.Status == Status.Done)
                {
                    // Controllo sulla data dell'ultimo cambio password
                    if (utente.DataPassword == null || DateTime.Today.CompareTo(utente.DataPassword.Value.Date.AddMonths(3)) >= 0)
                    {
                        serviceResult1.Actions.Add(PostLoginAction.ForzaAggiornaPassword);
                    }
                }

                // Controllo se il tipo login è cambiato
                ChangeTipoLoginIfNeeded(utente);

                // Restituisco il risultato
                serviceResult1.Result = utente;
                return serviceResult1;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel DoLoginStandard", ex, new { userName, idCentro });
            }
        }

        #endregion
    }
}
