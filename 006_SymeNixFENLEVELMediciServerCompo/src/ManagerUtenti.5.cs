/*
 * Handles several operator-account operations: updating an operator's login and permission
 * profile, reading and saving per-centre permission trees, and listing login types. Every public
 * method shares the m_ADOUtenti data object. Each one opens its connection, builds a ServiceResult
 * that starts as KO and turns OK only at the end of the happy path, and closes the connection in
 * finally. Reads go from GetPermessiUtente through the two GetListaPermessoDatoTreeView overloads,
 * which turn flat rows into module nodes with object children. SavePermessiUtente(IList) flattens
 * that tree back into rows. Both read and save send the login's default centre, or a login with no
 * default centre, to per-login calls, and any other centre to per-centre calls.
 */
#region Namespaces

using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;

#endregion

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
    public partial class ManagerUtenti
    {
        #region Public methods

        /// <summary>
        /// Aggiorna il login e i dati dell'operatore
        /// </summary>
        public ServiceResult<int> UpdateLoginOperatore(LoginOperatore loginOperatore, bool amministratoreChanged, bool centroDefaultChanged, bool changePassword, bool idPermessiUtenteChanged)
        {
            // Result stays 0 and Status KO on every early return and on every exception; only a
            // completed commit sets them to 1 and OK.
            var serviceResult = new ServiceResult<int>()
            {
                Status = Status.KO,
                Result = 0
            };

            // Null means no permission profile must be written; the branch below assigns it only
            // when the administrator flag or the profile id has changed.
            short? idPermessiUtente = null;

            // These two flags drive the finally block: a rollback happens only when a transaction
            // was started but the commit was never reached, which covers both the early returns
            // and the exceptions.
            bool previousTransactionStatus = false;
            bool committedTransaction = false;

            try
            {
                // Records the currently logged-in user as the author of this change, and the
                // current time as the change time.
                loginOperatore.IdLoginInput = Instances.Instance.Current.Utente.IdLogin;
                loginOperatore.DataInput = DateTime.Now;

                // With changePassword set but a blank Password2, the password is neither encoded
                // nor touched, and DataPassword keeps its incoming value; without changePassword,
                // Password2 is cleared to null.
                if (changePassword)
                {
                    if (!string.IsNullOrWhiteSpace(loginOperatore.Password2))
                    {
                        // The trimmed plain password is replaced in place by its encoded form, so
                        // the entity no longer holds the clear text after this line.
                        loginOperatore.Password2 = SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities.Cryptography.CodificaPasswordOld(loginOperatore.Password2.Trim());

                        // When someone edits another login, DataPassword is set to 1 January 1900;
                        // when users change their own password it is set to today.
                        if (loginOperatore.IdLoginInput != loginOperatore.IdLogin)
                            loginOperatore.DataPassword = new DateTime(1900, 1, 1);
                        else
                            loginOperatore.DataPassword = DateTime.Today;
                    }
                }
                else
                    loginOperatore.Password2 = null;

                // Parameters left on the shared command by a previous call are removed before this
                // method adds its own.
                m_ADOUtenti.ClearCommandParameters();

                m_ADOUtenti.OpenConnection();

                // The transaction is attached to the shared Command, and the flag is raised
                // immediately so that any later failure triggers the rollback in finally.
                m_ADOUtenti.Command.Transaction = m_ADOUtenti.BeginTransaction();
                previousTransactionStatus = true;

                // An affected-row count of zero or less counts as failure. The method returns KO
                // with a message, and finally rolls back the transaction.
                if (m_ADOUtenti.UpdateLogin(loginOperatore) <= 0)
                {
                    serviceResult.StatusMessage = "Errore: mancato aggiornamento dei dati login.";
                    return serviceResult;
                }

                if (m_ADOUtenti.UpdateOperatore(loginOperatore) <= 0)
                {
                    serviceResult.StatusMessage = "Errore: mancato aggiornamento dei dati operatore.";
                    return serviceResult;
                }

                // Deletion runs only when IdLogin has a value. A null IdCentro makes .Value throw,
                // which the generic catch turns into KO with a rollback.
                if (centroDefaultChanged)
                {
                    if (loginOperatore.IdLogin.HasValue)
                        m_ADOUtenti.DeleteLoginCentro(loginOperatore.IdLogin.Value, loginOperatore.IdCentro.Value);
                }

                // Worked cases: administrator turned on gives -1; administrator turned off gives
                // IdPermessiUtente; administrator unchanged, profile changed and not administrator
                // gives IdPermessiUtente. An administrator whose profile id alone changed leaves
                // the value null, and nothing is saved.
                if (amministratoreChanged)
                {
                    if (loginOperatore.Amministratore)
                        idPermessiUtente = -1;
                    else
                        idPermessiUtente = loginOperatore.IdPermessiUtente;
                }
                else if (idPermessiUtenteChanged)
                {
                    if (!loginOperatore.Amministratore)
                        idPermessiUtente = loginOperatore.IdPermessiUtente;
                }

                if (idPermessiUtente != null)
                {
                    // The save target depends on IsIdCentroDefault. The default centre uses the
                    // login-only overload, and any other centre uses the overload that also takes
                    // IdCentro.
                    if (loginOperatore.IsIdCentroDefault)
                    {
                        if (loginOperatore.IdLogin.HasValue)
                            this.SavePermessiUtente(idPermessiUtente.Value, loginOperatore.IdLogin.Value);
                    }
                    else
                    {
                        if (loginOperatore.IdLogin.HasValue)
                            this.SavePermessiUtenteAltroCentro(idPermessiUtente.Value, loginOperatore.IdLogin.Value, loginOperatore.IdCentro.Value);
                    }
                }

                // The flag is set only after CommitTransaction returns. If the commit itself
                // throws, finally still attempts a rollback.
                m_ADOUtenti.CommitTransaction();
                committedTransaction = true;

                serviceResult.Result = 1;
                serviceResult.Status = Status.OK;
            }
            catch (ThrownException ex)
            {
                // A ThrownException from lower layers is passed on unchanged, keeping its original
                // message and context.
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura di aggiornamento del login utente.";
                serviceResult.ThrownException = ex;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped in a ThrownException with the original as inner
                // exception.
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura di aggiornamento del login utente.";
                serviceResult.ThrownException = new ThrownException("Errore nella procedura di aggiornamento del login utente", ex);
            }
            finally
            {
                // Errors from the rollback are swallowed so that CloseConnection still runs and
                // the result already built is the one returned.
                if (previousTransactionStatus && !committedTransaction)
                {
                    try
                    {
                        m_ADOUtenti.RollbackTransaction();
                    }
                    catch
                    {
                    }
                }

                // Runs on every path, including the early returns inside the try.
                m_ADOUtenti.CloseConnection();
            }

            return serviceResult;
        }

        /// <summary>
        /// Estrae i permessi di un utente per il centro passato
        /// </summary>
        public ServiceResult<GestionePermessi> GetPermessiUtente(int idLogin, int idCentro, bool isInit)
        {
            // Result stays null unless the whole read succeeds.
            var serviceResult = new ServiceResult<GestionePermessi>()
            {
                Status = Status.KO
            };

            var gestionePermessi = new GestionePermessi();

            try
            {
                m_ADOUtenti.ClearCommandParameters();

                m_ADOUtenti.OpenConnection();

                // Only an initial load also fetches the centres linked to the login; otherwise
                // ListaInfoCentri keeps whatever a new GestionePermessi holds.
                if (isInit)
                    gestionePermessi.ListaInfoCentri = m_ADOUtenti.GetInfoCentriLogin(idLogin);

                // If the tree builder returns null, ToList throws ArgumentNullException, and the
                // generic catch below reports KO.
                gestionePermessi.ListaPermessi = this.GetListaPermessoDatoTreeView(idLogin, idCentro).ToList();

                serviceResult.Result = gestionePermessi;
                serviceResult.Status = Status.OK;
            }
            catch (ThrownException ex)
            {
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura di aggiornamento del login utente.";
                serviceResult.ThrownException = ex;
            }
            catch (Exception ex)
            {
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura di aggiornamento del login utente.";
                serviceResult.ThrownException = new ThrownException("Errore nella procedura di aggiornamento del login utente", ex);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return serviceResult;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Chooses the permission query for the requested centre, stamps login and centre onto
        /// every row, and delegates tree building to the list overload.
        /// </summary>
        private ObservableCollection<PermessoDatoOggetto> GetListaPermessoDatoTreeView(int idLogin, int idCentro)
        {
            try
            {
                ObservableCollection<PermessoDatoOggetto> ret = null;

                // The login's default centre decides which query is used, so the same centre id is
                // read differently for different logins.
                var idCentroAttivo = this.m_ADOUtenti.GetIdCentroDefaultLogin(idLogin);

                List<PermessoDatoOggetto> listaPermessoDatoOggetto;
                // Example: with default centre 3, a request for centre 3 uses the per-login query
                // and a request for centre 5 uses the per-centre query with 5. With no default
                // centre, every request uses the per-login query.
                if (!idCentroAttivo.HasValue || idCentroAttivo.Value == idCentro)
                    listaPermessoDatoOggetto = this.m_ADOUtenti.GetPermessiOggettiUtente(idLogin);
                else
                    listaPermessoDatoOggetto = this.m_ADOUtenti.GetPermessiOggettiUtente(idLogin, idCentro);

                // A null result from the data layer is passed on as null rather than as an empty
                // collection.
                if (listaPermessoDatoOggetto != null)
                {
                    // Every row carries the requested idLogin and idCentro. SavePermessiUtente
                    // later reads both values from the first row to pick its save branch and
                    // target.
                    listaPermessoDatoOggetto.ForEach(x =>
                        {
                            x.IdCentro = idCentro;
                            x.IdLogin = idLogin;
                        });

                    ret = this.GetListaPermessoDatoTreeView(listaPermessoDatoOggetto);
                }

                return ret;
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The wrapped exception carries the two ids as context for diagnosis.
                throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetListaPermessoDatoTreeView 1", ex, new { idLogin = idLogin, idCentro = idCentro });
            }
        }

        /// <summary>
        /// Builds a two-level tree: top nodes are modules, and each node holds the object-level
        /// rows of its module as children, sorted by Oggetto.
        /// </summary>
        private ObservableCollection<PermessoDatoOggetto> GetListaPermessoDatoTreeView(List<PermessoDatoOggetto> listaPermessoDatoOggetto)
        {
            try
            {
                ObservableCollection<PermessoDatoOggetto> ret = new ObservableCollection<PermessoDatoOggetto>();

                // Rows with a blank Oggetto are module-level rows and become top nodes, ordered by
                // Modulo.
                List<PermessoDatoOggetto> listaPermessoDatoModulo = listaPermessoDatoOggetto.FindAll(p => string.IsNullOrWhiteSpace(p.Oggetto)).OrderBy(p => p.Modulo).ToList();

                // Rows with a negative IdPo are grouped by Modulo, keeping the first row of each
                // group; each group yields one extra top node.
                var listaNodiTreeView = listaPermessoDatoOggetto.FindAll(p => p.IdPo < 0).GroupBy(p => p.Modulo).Select(p => p.FirstOrDefault()).ToList();

                for (int i = 0; i < listaNodiTreeView.Count; i++)
                {
                    // Synthetic nodes are marked with IdPo int.MinValue and a null Oggetto.
                    // SavePermessiUtente skips the node itself but still saves its children. They
                    // are appended after the sorted module rows, not merged into that order.
                    listaPermessoDatoModulo.Add(new PermessoDatoOggetto()
                    {
                        IdPo = int.MinValue,
                        Modulo = listaNodiTreeView[i].Modulo,
                        Oggetto = null
                    });
                }

                // Example: rows (M1, blank), (M1, "B"), (M1, "A") give one node M1 with children A
                // then B. A module node with no object rows is still added, but without children.
                foreach (PermessoDatoOggetto permesso in listaPermessoDatoModulo)
                {
                    List<PermessoDatoOggetto> listaPermessoOggetto = listaPermessoDatoOggetto.FindAll(p => p.Modulo == permesso.Modulo && !string.IsNullOrWhiteSpace(p.Oggetto)).OrderBy(p => p.Oggetto).ToList();

                    if (listaPermessoOggetto.Count > 0)
                        permesso.AddPermessoFiglio(listaPermessoOggetto);

                    ret.Add(permesso);
                }

                return ret;
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The whole input list is attached to the wrapped exception as context.
                throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetListaPermessoDatoTreeView 2", ex, listaPermessoDatoOggetto);
            }
        }

        /// <summary>
        /// Salva i permessi utente per il centro indicato nella lista (dove elementoLista non appartiene a listaPermessi)
        /// </summary>
        public ServiceResult<int> SavePermessiUtente(IList<PermessoDatoOggetto> permessiDatiOggettiUtente)
        {
            // Result is never set when the list is null or empty; Status is still OK in that case.
            var serviceResult = new ServiceResult<int>()
            {
                Status = Status.KO
            };

            try
            {
                m_ADOUtenti.ClearCommandParameters();

                m_ADOUtenti.OpenConnection();

                if (permessiDatiOggettiUtente != null && permessiDatiOggettiUtente.Count > 0)
                {
                    // The first item's IdLogin and IdCentro choose the branch for the whole list.
                    // This relies on all items sharing the values stamped by
                    // GetListaPermessoDatoTreeView.
                    var idCentroPrecedente = m_ADOUtenti.GetIdCentroDefaultLogin(permessiDatiOggettiUtente[0].IdLogin);
                    // No default centre, or a match with it, gives rows without a centre id; any
                    // other centre gives rows with IdCentro.
                    if (idCentroPrecedente == null || idCentroPrecedente.Value == permessiDatiOggettiUtente[0].IdCentro)
                    {
                        var permessiDatiUtente = new List<PermessoDatoExt>();

                        for (int i = 0; i < permessiDatiOggettiUtente.Count; i++)
                        {
                            var permesso = permessiDatiOggettiUtente[i];
                            // Synthetic module nodes, with IdPo int.MinValue, produce no row of
                            // their own.
                            if (permesso.IdPo != int.MinValue)
                            {
                                var permessoDatoExtra = new PermessoDatoExt()
                                {
                                    IdLogin = permesso.IdLogin,
                                    IdPo = permesso.IdPo,
                                    Lettura = permesso.Lettura,
                                    Inserimento = permesso.Inserimento,
                                    Modifica = permesso.Modifica,
                                    Eliminazione = permesso.Eliminazione
                                };

                                permessiDatiUtente.Add(permessoDatoExtra);
                            }

                            // Children are copied for every node, synthetic or not, so each
                            // object-level permission is saved.
                            if (permesso.ListaPermessiFigli != null && permesso.ListaPermessiFigli.Count > 0)
                            {
                                for (int j = 0; j < permesso.ListaPermessiFigli.Count; j++)
                                {
                                    var permessoFiglio = permesso.ListaPermessiFigli[j];
                                    var permessoDatoExtra = new PermessoDatoExt()
                                    {
                                        IdLogin = permessoFiglio.IdLogin,
                                        IdPo = permessoFiglio.IdPo,
                                        Lettura = permessoFiglio.Lettura,
                                        Inserimento = permessoFiglio.Inserimento,
                                        Modifica = permessoFiglio.Modifica,
                                        Eliminazione = permessoFiglio.Eliminazione
                                    };

                                    permessiDatiUtente.Add(permessoDatoExtra);
                                }
                            }
                        }

                        // The overload taking List<PermessoDatoExt> does the write and supplies
                        // the Result value.
                        serviceResult.Result = this.SavePermessiUtente(permessiDatiUtente);
                    }
                    else
                    {
                        // Same flattening as above, but each row also gets IdCentro. A null
                        // IdCentro on any copied item makes .Value throw, and the generic catch
                        // turns this into KO.
                        var permessiDatiUtente2 = new List<PermessoDato2Ext>();

                        for (int i = 0; i < permessiDatiOggettiUtente.Count; i++)
                        {
                            var permesso = permessiDatiOggettiUtente[i];
                            if (permesso.IdPo != int.MinValue)
                            {
                                var permessoDatoExtra = new PermessoDato2Ext()
                                {
                                    IdLogin = permesso.IdLogin,
                                    IdPo = permesso.IdPo,
                                    IdCentro = permesso.IdCentro.Value,
                                    Lettura = permesso.Lettura,
                                    Inserimento = permesso.Inserimento,
                                    Modifica = permesso.Modifica,
                                    Eliminazione = permesso.Eliminazione
                                };

                                permessiDatiUtente2.Add(permessoDatoExtra);
                            }

                            if (permesso.ListaPermessiFigli != null && permesso.ListaPermessiFigli.Count > 0)
                            {
                                for (int j = 0; j < permesso.ListaPermessiFigli.Count; j++)
                                {
                                    var permessoFiglio = permesso.ListaPermessiFigli[j];
                                    var permessoDatoExtra = new PermessoDato2Ext()
                                    {
                                        IdLogin = permessoFiglio.IdLogin,
                                        IdPo = permessoFiglio.IdPo,
                                        IdCentro = permessoFiglio.IdCentro.Value,
                                        Lettura = permessoFiglio.Lettura,
                                        Inserimento = permessoFiglio.Inserimento,
                                        Modifica = permessoFiglio.Modifica,
                                        Eliminazione = permessoFiglio.Eliminazione
                                    };

                                    permessiDatiUtente2.Add(permessoDatoExtra);
                                }
                            }
                        }

                        // The per-centre overload does the write and supplies the Result value.
                        serviceResult.Result = this.SavePermessiUtenteAltroCentro(permessiDatiUtente2);
                    }
                }

                serviceResult.Status = Status.OK;
            }
            catch (ThrownException ex)
            {
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura di salvataggio dei permessi utente.";
                serviceResult.ThrownException = ex;
            }
            catch (Exception ex)
            {
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura di salvataggio dei permessi utente.";
                // The exception text is concatenated into the message, and the input list is
                // attached as context instead of an inner exception.
                serviceResult.ThrownException = new ThrownException("Errore nella procedura di salvataggio dei permessi utente" + ex, permessiDatiOggettiUtente);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return serviceResult;
        }
        
        /// <summary>
        /// Estrae la lista dei tipi-login
        /// </summary>
        public ServiceResult<List<LoginTipoLista>> GetListaLoginTipo(string descrizione, int? idCentro)
        {
            // Result stays null unless the query succeeds.
            var serviceResult = new ServiceResult<List<LoginTipoLista>>()
            {
                Status = Status.KO
            };

            try
            {
                m_ADOUtenti.OpenConnection();

                List<LoginTipoLista> listaLoginTipo = m_ADOUtenti.GetListaLoginTipo(descrizione, idCentro);
                // Five fixed IdTipoLogin values are removed before returning; a null list is
                // returned as null with Status OK.
                if (listaLoginTipo != null)
                    listaLoginTipo.RemoveAll(l => l.IdTipoLogin == -100 || l.IdTipoLogin == -101 || l.IdTipoLogin == -5 || l.IdTipoLogin == -4 || l.IdTipoLogin == -10000);


                serviceResult.Result = listaLoginTipo;
                serviceResult.Status = Status.OK;
            }
            catch (ThrownException ex)
            {
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura estrazione dei tipi-login.";
                serviceResult.ThrownException = ex;
            }
            catch (Exception ex)
            {
                serviceResult.Status = Status.KO;
                serviceResult.StatusMessage = "Errore nella procedura estrazione dei tipi-login.";
                serviceResult.ThrownException = new ThrownException("Errore nella procedura estrazione dei tipi-login", ex);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return serviceResult;
        }

        #endregion
    }
}
