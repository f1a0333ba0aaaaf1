/*
 * Loads, creates and updates permission templates, and enables, disables, reads and edits user
 * logins, all through the shared m_ADOUtenti data-access object. Every public method returns a
 * ServiceResult and does not throw: it starts in an error state, becomes Ok only after the last
 * step succeeds, and turns exceptions into a ThrownException with an Italian status message.
 * Methods that talk to the database clear command parameters, open the connection and close it in
 * finally. The insert and update methods set Command.Transaction and roll back in finally whenever
 * the commit was not reached. The private helpers throw instead, so the caller's catch and
 * rollback handle their errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using System.Collections.ObjectModel;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using System.Diagnostics.Eventing.Reader;
using SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances;
using System.Security.Principal;
using System.Security.Cryptography;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
    public partial class ManagerUtenti
    {
        #region Permessi

        /// <summary>
        /// Ottiene il template per l'inserimento dalla gestione template dell'utente
        /// </summary>
        /// <param name="idTipoLogin"></param>
        /// <param name="isNew">Imposta se è per nuovo utente</param>
        /// <returns></returns>
        public ServiceResult<GestionePermessi> GetTemplatePermessiUtente(short? idTipoLogin, bool isNew, bool fromUser)
        {

            // Status stays Error unless the end of the try is reached, so any early exception
            // leaves the caller with an error result and whatever Result held before.
            ServiceResult<GestionePermessi> result = new ServiceResult<GestionePermessi>() { Status = Status.Error };
            GestionePermessi gp = new GestionePermessi();
            ObservableCollection<PermessoDatoOggetto> observListaPermessi = null;
            List<LoginTipoCentro> listaLoginTipoCentro = null;

            try
            {
                m_ADOUtenti.ClearCommandParameters();
                m_ADOUtenti.OpenConnection();

                List<PermessoDatoOggetto> lista;

                // The source of the permission list depends on idTipoLogin and fromUser: null
                // loads all objects, fromUser or a negative id loads the permissions of a single
                // user, and a positive or zero id loads the saved data of that template.
                if (idTipoLogin != null)
                {
                    if (fromUser)
                    {
                        // With fromUser set, the value is used as a user id, not as a template id,
                        // even though the parameter has the type of a template id.
                        lista = m_ADOUtenti.GetPermessiOggettiUtente((int)idTipoLogin.Value);
                    }
                    else if (idTipoLogin.Value < 0)
                    {
                        // A negative id with fromUser false still goes to the per-user query, so
                        // -3 asks for the permissions of user -3 and is never looked up as a
                        // template.
                        lista = m_ADOUtenti.GetPermessiOggettiUtente((int)idTipoLogin.Value);
                    }
                    else
                    {
                        // For example, idTipoLogin 4 with fromUser false reads the permissions
                        // stored for template 4.
                        lista = m_ADOUtenti.GetPermessiDatiTemplate(idTipoLogin.Value);
                    }
                }
                else
                {
                    // No id means there is no existing template or user, so the whole catalogue of
                    // permission objects is the starting point.
                    lista = m_ADOUtenti.GetPermessiOggetti();
                }

                // A null list leaves observListaPermessi null, and gp.ListaPermessi is then left
                // at its default instead of being set.
                if (lista != null)
                {
                    // Convert.ToInt32 on a null short? gets a boxed null and returns 0, so with no
                    // id every row gets IdLogin 0, while id 4 stamps 4 on every row.
                    lista.ForEach(l => l.IdLogin = Convert.ToInt32(idTipoLogin));
                    observListaPermessi = GetListaPermessoDatoTreeView(lista);
                }

                // A new template starts with every known centre listed and unchecked, so the
                // client can choose its centres before anything exists in the database.
                if (isNew)
                {
                    listaLoginTipoCentro = new List<LoginTipoCentro>();
                    // The centres come from the shared server instance, not from the database
                    // connection opened above.
                    ServerInstances.Instances.Instance.Centri.ForEach(c =>
                        {
                            listaLoginTipoCentro.Add(new LoginTipoCentro() { IdCentro = c.IdCentro, DescrCentro = c.Descrizione, IdTipoLogin = null, IsChecked = false });
                        });
                }
                else
                {
                    // When the template is not new and no id was given, no centre list is loaded,
                    // so ListaLoginTipoCentro comes back null.
                    if (idTipoLogin != null)
                    {
                        listaLoginTipoCentro = m_ADOUtenti.GetLoginTipoCentro((short)idTipoLogin.Value);
                    }
                    if (listaLoginTipoCentro != null)
                    {
                        // A centre counts as already linked when the loaded row carries a template
                        // id, so rows with a null IdTipoLogin show as unchecked.
                        listaLoginTipoCentro.ForEach(l => l.IsChecked = l.IdTipoLogin != null ? true : false);
                    }
                }

                if (observListaPermessi != null)
                {
                    gp.ListaPermessi = observListaPermessi.ToList();
                }
                // The centre list is assigned even when null, so callers must allow for a null
                // ListaLoginTipoCentro.
                gp.ListaLoginTipoCentro = listaLoginTipoCentro;

                result.Result = gp;
                result.Status = Status.Ok;
            }
            catch (ThrownException exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura di estrazione template permessi utente.";
                result.ThrownException = exc;
            }
            catch (Exception exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura di estrazione template permessi utente.";
                result.ThrownException = new ThrownException("Errore nella procedura di estrazione template permessi utente", exc);
            }
            finally
            {
                // The connection is closed on both the success path and the error path.
                m_ADOUtenti.CloseConnection();
            }
            return result;
        }

        /// <summary>
        /// Inserimento del template
        /// </summary>
        /// <param name="descrizione"></param>
        /// <param name="listaLoginTipoCentro"></param>
        /// <param name="permessi"></param>
        /// <returns></returns>
        public ServiceResult<bool> InsertTemplatePermessiUtente(string descrizione, List<LoginTipoCentro> listaLoginTipoCentro, List<PermessoDatoOggetto> permessi)
        {
            // Result is false and Status is Error from the start, so every early return below
            // reports failure without setting them again.
            ServiceResult<bool> result = new ServiceResult<bool>() { Status = Status.Error, Result = false };
            Boolean beginTransaction = false, commitTransaction = false;
            try
            {
                LoginTipo loginTipo = new LoginTipo();
                loginTipo.Descrizione = descrizione;

                m_ADOUtenti.ClearCommandParameters();
                m_ADOUtenti.OpenConnection();

                // The name check runs before the transaction starts, so a duplicate name returns
                // at once and nothing is written or rolled back.
                if (m_ADOUtenti.CheckLoginTipoExist(loginTipo.Descrizione, null))
                {
                    result.StatusMessage = "Il nome " + loginTipo.Descrizione + " è già stato utilizzato per un altro template. Cambiare nome del template.";
                    result.ThrownException = new ThrownException(result.StatusMessage);
                    return result;
                }

                // The transaction goes on the shared Command so that the later inserts for the
                // template, its centres and its permissions all commit or roll back together.
                m_ADOUtenti.Command.Transaction = m_ADOUtenti.BeginTransaction();
                beginTransaction = true;
                /* prima istruzione */
                int ret = m_ADOUtenti.InsertLoginTipo(loginTipo);
                // Returning here skips the commit, so the finally block rolls back; this early
                // return depends on the beginTransaction and commitTransaction flags.
                if (ret <= 0)
                {
                    result.StatusMessage = "Errore mancato inserimento tipologin";
                    result.ThrownException = new ThrownException(result.StatusMessage);
                    return result;
                }

                // The template's id is read from loginTipo after InsertLoginTipo has run, and it
                // is copied onto every centre row before the rows are written.
                if (listaLoginTipoCentro != null)
                {
                    listaLoginTipoCentro.ForEach((l) => { l.IdTipoLogin = loginTipo.IdTipoLogin; });
                    InsertLoginTipoCentro(listaLoginTipoCentro);
                }

                // The tree sent by the client is flattened into one list, and each row gets the
                // template's id before it is written.
                List<PermessoDatoOggetto> permessiToSave = GetPermessiToSaveFromTreeView(permessi, loginTipo.IdTipoLogin);

                // permessi utente p_po, servizio che scrive nella tabella permessioggetto
                m_ADOUtenti.InsertTemplatePermessiUtente(permessiToSave);
                // commitTransaction is set only after CommitTransaction returns, so a failing
                // commit is still followed by an attempted rollback.
                m_ADOUtenti.CommitTransaction();
                commitTransaction = true;
                result.Result = true;
                result.Status = Status.Ok;
            }
            catch (ThrownException ex)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura di inserimento template permessi utente.";
                result.ThrownException = ex;
            }
            catch (Exception exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura di inserimento template permessi utente.";
                result.ThrownException = new ThrownException("Errore nella procedura di inserimento template permessi utente", exc);
            }
            finally
            {
                // The rollback runs only when a transaction was started and not committed. Its own
                // errors are swallowed so that the connection is still closed and the result keeps
                // the original error.
                if (beginTransaction && !commitTransaction)
                {
                    try
                    {
                        m_ADOUtenti.RollbackTransaction();
                    }
                    catch
                    { }
                }

                m_ADOUtenti.CloseConnection();
            }
            return result;
        }

        /// <summary>
        /// Aggiornamento del template
        /// </summary>
        /// <param name="loginTipo"></param>
        /// <param name="listaLoginTipoCentro"></param>
        /// <param name="permessi"></param>
        /// <returns></returns>
        public ServiceResult<bool> UpdateTemplatePermessiUtente(LoginTipo loginTipo, List<LoginTipoCentro> listaLoginTipoCentro, List<PermessoDatoOggetto> permessi)
        {
            ServiceResult<bool> result = new ServiceResult<bool>() { Status = Status.Error, Result = false };
            Boolean beginTransaction = false, commitTransaction = false;
            try
            {
                m_ADOUtenti.ClearCommandParameters();
                m_ADOUtenti.OpenConnection();

                // The template's own id is passed here, where the insert passes null, and the
                // template's current name is checked against other templates.
                if (m_ADOUtenti.CheckLoginTipoExist(loginTipo.Descrizione, loginTipo.IdTipoLogin))
                {
                    result.StatusMessage = "Il nome " + loginTipo.Descrizione + " è già stato utilizzato per un altro template. Cambiare nome del template.";
                    result.ThrownException = new ThrownException(result.StatusMessage);
                    return result;
                }
                // The template row, the centre links and the permissions share this one
                // transaction and are committed together.
                m_ADOUtenti.Command.Transaction = m_ADOUtenti.BeginTransaction();
                beginTransaction = true;
                /* prima istruzione */
                int ret = m_ADOUtenti.UpdateLoginTipo(loginTipo);
                // Zero rows updated returns early with a message, and the finally block rolls back
                // the open transaction.
                if (ret <= 0)
                {
                    result.StatusMessage = "Errore mancato aggiornamento tipologin";
                    result.ThrownException = new ThrownException(result.StatusMessage);
                    return result;
                }
                // A null centre list leaves the existing centre links unchanged, while a list is
                // compared row by row against what is stored.
                if (listaLoginTipoCentro != null)
                {
                    UpdateLoginTipoCentro(listaLoginTipoCentro, loginTipo.IdTipoLogin);
                }
                // The flattened rows are written one at a time below so that each row can fall
                // back to an insert.
                List<PermessoDatoOggetto> permessiToSave = GetPermessiToSaveFromTreeView(permessi, loginTipo.IdTipoLogin);

                // permessi utente p_po, servizio che scrive nella tabella permessioggetto
                for(int i=0; i<permessiToSave.Count; i++)
                {
                    PermessoDatoOggetto p= permessiToSave[i];

                    // Each permission row is written as an upsert: an update that changes no row,
                    // for example because the object was added to the catalogue after the template
                    // was saved, is followed by an insert of the same row.
                    ret = m_ADOUtenti.UpdateTemplatePermessiUtente(p);
                    if(ret<=0)
                    {
                        m_ADOUtenti.InsertTemplatePermessiUtente(p);
                    }
                }
                // The commit comes only after every permission row has been written, so a failure
                // on any row undoes the template and centre changes too.
                m_ADOUtenti.CommitTransaction();
                commitTransaction = true;
                result.Result = true;
                result.Status = Status.Ok;
            }
            catch (ThrownException ex)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura di aggiornamento template permessi utente.";
                result.ThrownException = ex;
            }
            catch (Exception exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura di aggiornamento template permessi utente.";
                result.ThrownException = new ThrownException("Errore nella procedura di aggiornamento template permessi utente", exc);
            }
            finally
            {
                if (beginTransaction && !commitTransaction)
                {
                    try
                    {
                        m_ADOUtenti.RollbackTransaction();
                    }
                    catch
                    { }
                }
                m_ADOUtenti.CloseConnection();
            }
            return result;
        }

        /// <summary>
        /// Inserimento associazioni tra le righe LoginTipo e il Centro
        /// </summary>
        /// <param name="listaLoginTipoCentro"></param>
        private void InsertLoginTipoCentro(List<LoginTipoCentro> listaLoginTipoCentro)
        {
            try
            {
                for (int i = 0; i < listaLoginTipoCentro.Count; i++)
                {
                    LoginTipoCentro elem = listaLoginTipoCentro[i];
                    // Only checked centres are linked, so an unchecked row in the list is ignored
                    // and not stored.
                    if (elem.IsChecked)
                    {
                        m_ADOUtenti.InsertLoginTipiCentri(elem);
                    }
                }
            }
            catch (ThrownException)
            {
                // ThrownException is rethrown unchanged so that a message set deeper down reaches
                // the caller's catch, which also rolls back.
                throw;
            }
            catch (Exception exc)
            {
                // Other exceptions are wrapped together with the input list, so the error carries
                // the data that was being saved.
                throw new ThrownException("Errore nel metodo InsertLoginTipoCentro", exc, listaLoginTipoCentro);
            }
        }

        /// <summary>
        /// Aggiorna associazioni tra le righe LoginTipo e il Centro
        /// </summary>
        /// <param name="listaLoginTipoCentro"></param>
        private void UpdateLoginTipoCentro(List<LoginTipoCentro> listaLoginTipoCentro, short idTipoLogin)
        {
            try
            {
                for (int i = 0; i < listaLoginTipoCentro.Count; i++)
                {
                    LoginTipoCentro elem = listaLoginTipoCentro[i];
                    // Rows are compared with their stored state: a row with a template id that is
                    // now unchecked is deleted, and a row with no id that is now checked is
                    // inserted. For example, centre A (id 5, unchecked) is removed, centre B (no
                    // id, checked) gets id 5 and is added, and rows with no change are left alone.
                    if (elem.IdTipoLogin != null && !elem.IsChecked)
                    {
                        m_ADOUtenti.DeleteLoginTipiCentri(elem);
                    }
                    else if (elem.IdTipoLogin == null && elem.IsChecked)
                    {
                        // The template id is set before the insert because rows that were never
                        // linked come in with a null IdTipoLogin.
                        elem.IdTipoLogin = idTipoLogin;
                        m_ADOUtenti.InsertLoginTipiCentri(elem);
                    }
                }
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ThrownException("Errore nel metodo UpdateLoginTipoCentro", exc, new { listaLoginTipoCentro, idTipoLogin });
            }
        }

        /// <summary>
        /// Flattens a two-level permission tree into the list of rows to store and stamps the
        /// template id on each row. For example, parent A with IdPo Int32.MinValue and children B
        /// and C, followed by parent D with IdPo 7, gives [B, C, D].
        /// </summary>
        private List<PermessoDatoOggetto> GetPermessiToSaveFromTreeView(List<PermessoDatoOggetto> permessi, short idTipoLogin)
        {
            List<PermessoDatoOggetto> toSave = new List<PermessoDatoOggetto>();

            try
            {
                for (int i = 0; i < permessi.Count; i++)
                {
                    PermessoDatoOggetto padre = permessi[i];

                    // A parent whose IdPo is Int32.MinValue is not stored itself but its children
                    // are, so such nodes only group their children in the tree.
                    if (padre.IdPo != Int32.MinValue)
                    {
                        padre.IdLogin = (int)idTipoLogin;
                        toSave.Add(padre);
                    }
                    // Only one level of children is read, so children of children would not be
                    // saved.
                    if (padre.ListaPermessiFigli != null && padre.ListaPermessiFigli.Count > 0)
                    {
                        for (int j = 0; j < padre.ListaPermessiFigli.Count; j++)
                        {
                            PermessoDatoOggetto figlio = padre.ListaPermessiFigli[j];
                            // IdLogin is set on the caller's own objects, so the list passed in is
                            // changed as well as copied into toSave.
                            figlio.IdLogin = (int)idTipoLogin;
                            toSave.Add(figlio);
                        }
                    }
                }
                // A null permessi list fails on Count and is wrapped as a ThrownException with the
                // inputs, and the caller's catch rolls back.
                return toSave;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new ThrownException("Errore nel metodo GetPermessiToSaveFromTreeView", exc, new { permessi, idTipoLogin });
            }
        }

        #endregion Permessi

        #region Login

        /// <summary>
        /// Public entry point that only calls the private implementation below.
        /// </summary>
        public ServiceResult<bool> AbilitaDisabilitaLogin(int idLogin, bool disabilitato)
        {
            return AbilitaDisabilitaLoginI(idLogin, disabilitato);
        }
        /// <summary>
        /// Sets the disabled flag of a login and records the currently logged-in user as the one
        /// who made the change.
        /// </summary>
        private ServiceResult<bool> AbilitaDisabilitaLoginI(int idLogin, bool disabilitato)
        {
            ServiceResult<bool> result = new ServiceResult<bool>() { Result = false, Status = Status.Error };
            try
            {
                m_ADOUtenti.ClearCommandParameters();
                m_ADOUtenti.OpenConnection();

                // Success means at least one row was changed; zero rows, for example for an id
                // that does not exist, gives Result false and the message below.
                result.Result = m_ADOUtenti.AbilitaDisabilitaLogin(idLogin, disabilitato, ServerInstances.Instances.Instance.Current.Utente.IdLogin) > 0;
                // A zero-row update is not an exception, so Status stays Error and only
                // StatusMessage explains the failure.
                if (result.Result)
                {
                    result.Status = Status.Ok;
                }
                else
                {
                    result.StatusMessage = "Salvataggio impostazione non riuscita";
                }
            }
            catch (ThrownException exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura abilita/disabilita utente.";
                result.ThrownException = exc;
            }
            catch (Exception exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura abilita/disabilita utente.";
                result.ThrownException = new ThrownException("Errore nella procedura abilita/disabilita utente", exc);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }
            return result;
        }
        public ServiceResult<bool> AbilitaDisabilitaLoginCentro(int idLogin, int idCentro, bool disabilitato)
        {
            return AbilitaDisabilitaLoginCentroI(idLogin, idCentro, disabilitato);
        }
        /// <summary>
        /// Works like AbilitaDisabilitaLoginI but limits the flag to one centre of the login; this
        /// path does not clear parameters or open the connection before the call, and it closes the
        /// connection in finally.
        /// </summary>
        private ServiceResult<bool> AbilitaDisabilitaLoginCentroI(int idLogin, int idCentro, bool disabilitato)
        {
            ServiceResult<bool> result = new ServiceResult<bool>() { Result = false, Status = Status.Error };
            try
            {
                // The currently logged-in user's IdLogin is passed as the one making the change,
                // and success again means more than zero rows changed.
                result.Result = m_ADOUtenti.AbilitaDisabilitaLoginCentro(idLogin, idCentro, disabilitato, ServerInstances.Instances.Instance.Current.Utente.IdLogin) > 0;
                if (result.Result)
                {
                    result.Status = Status.Ok;
                }
                else
                {
                    result.StatusMessage = "Salvataggio impostazione non riuscita";
                }
            }
            catch (ThrownException exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura abilita/disabilita utente.";
                result.ThrownException = exc;
            }
            catch (Exception exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella procedura abilita/disabilita utente.";
                result.ThrownException = new ThrownException("Errore nella procedura abilita/disabilita utente", exc);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }
            return result;
        }

        /// <summary>
        /// Public entry point that delegates to the internal version, which other server code can
        /// also call.
        /// </summary>
        public ServiceResult<LoginUtenteDB> GetLogin(int IdLogin)
        {
            return GetLoginInternal(IdLogin);
        }
        /// <summary>
        /// Reads a login row and attaches its operator data, returning a null Result without an
        /// error when the login does not exist.
        /// </summary>
        internal ServiceResult<LoginUtenteDB> GetLoginInternal(int IdLogin)
        {
            ServiceResult<LoginUtenteDB> result = new ServiceResult<LoginUtenteDB>();

            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();

                var loginUtente = m_ADOUtenti.GetLogin(IdLogin);

                // The operator is loaded only for a login that was found, so a missing login
                // causes no second query.
                if (loginUtente != null)
                {
                    loginUtente.LoginOperator = m_ADOUtenti.GetOperator(IdLogin);
                }

                // Status is set only in the catch blocks, so a successful read keeps whatever
                // status a new ServiceResult starts with.
                result.Result = loginUtente;
            }
            catch (ThrownException exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella lettura dei dati del login utente.";
                result.ThrownException = exc;
            }
            catch (Exception exc)
            {
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella lettura dei dati del login utente.";
                // The id that was asked for is attached to the wrapped exception to help trace
                // which login failed.
                result.ThrownException = new ThrownException("Errore nella lettura dei dati del login utente.", exc, IdLogin);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }
            return result;
        }

        /// <summary>
        /// Public entry point that always calls the internal version with withLDAP left false.
        /// </summary>
        public ServiceResult<RisultatiEditLoginUtente> EditLoginUtente(LoginUtenteDB LoginUtente)
        {
            return EditLoginUtenteInternal(LoginUtente);
        }
        /// <summary>
        /// Edits the var login utente internal.
        /// </summary>
        /// <param name="LoginUtente">The var login utente.</param>
        /// <param name="withLDAP">if set to <c>true</c> [with LDAP].</param>
        /// <returns></returns>
        internal ServiceResult<RisultatiEditLoginUtente> EditLoginUtenteInternal(LoginUtenteDB LoginUtente, bool withLDAP = false)
        {
            // Saves a login and its operator in one transaction. The row counts from the two
            // writes together decide between commit and rollback, and the outcome comes back as a
            // RisultatiEditLoginUtente value.
            ServiceResult<RisultatiEditLoginUtente> result = new ServiceResult<RisultatiEditLoginUtente>();

            try
            {
                m_ADOUtenti.OpenConnection();
                m_ADOUtenti.ClearCommandParameters();

                // The transaction is started on m_ADOUtenti so that the login edit and the
                // operator edit are committed or rolled back together.
                m_ADOUtenti.BeginTransaction();

                // Each edit is stamped with the id of the currently logged-in user and the current
                // time, whatever values the client sent.
                LoginUtente.IdLoginInput = ServerInstances.Instances.Instance.Current.Utente.IdLogin;
                // DataPassword below is set to the current time on every edit, even when no new
                // password was given.
                LoginUtente.DataInput = DateTime.Now;

                // encoding password
                if (!string.IsNullOrWhiteSpace(LoginUtente.Password2))
                    LoginUtente.Password2 = Cryptography.CodificaPasswordOld(LoginUtente.Password2.Trim());

                // set data password
                LoginUtente.DataPassword = DateTime.Now;

                // edit login
                int ret = m_ADOUtenti.EditLogin(LoginUtente, withLDAP);
                /* ret = 0  -> mancato inserimento per informazioni non complete
                 * ret = 1  -> mancato account LDAP
                 * ret > 1  -> OK */
                if (ret == 0) // mancato inserimento per informazioni non complete
                {
                    // A zero from EditLogin stops here, before the operator is written, and the
                    // transaction is rolled back.
                    m_ADOUtenti.RollbackTransaction();
                    result.Result = RisultatiEditLoginUtente.InformazioniNonComplete;
                }
                else
                {

                    // The operator row count is added to the login result, so the sum decides the
                    // outcome: EditLogin 1 and EditOperator 0 give 1 and roll back, while 2 and 0
                    // give 2 and commit.
                    ret += m_ADOUtenti.EditOperator(LoginUtente.LoginOperator);

                    // Any total above 1 commits the login and operator changes together.
                    if (ret > 1)
                    {
                        m_ADOUtenti.CommitTransaction();
                        result.Result = RisultatiEditLoginUtente.Ok;
                    }
                    else
                    {
                        // A total of exactly 1 is reported as a missing LDAP account, and nothing
                        // from this call is kept.
                        m_ADOUtenti.RollbackTransaction();
                        result.Result = RisultatiEditLoginUtente.ErroreLDAPAccount;
                    }
                }
            }
            catch (ThrownException exc)
            {
                // Errors from either write roll back the transaction before the error result is
                // built, and the connection is then closed in finally.
                m_ADOUtenti.RollbackTransaction();
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella modifica dei dati del login utente.";
                result.ThrownException = exc;
            }
            catch (Exception exc)
            {
                m_ADOUtenti.RollbackTransaction();
                result.Status = Status.Error;
                result.StatusMessage = "Errore nella modifica dei dati del login utente.";
                result.ThrownException = new ThrownException("Errore nella modifica dei dati del login utente.", exc);
            }
            finally
            {
                m_ADOUtenti.CloseConnection();
            }

            return result;
        }
        /// <summary>
        /// Public entry point that returns the result of GetNomiUtentiInternal unchanged, a
        /// dictionary from int keys to strings.
        /// </summary>
        public ServiceResult<Dictionary<int, string>> GetNomiUtenti()
        {
            return GetNomiUtentiInternal();
        }
        #endregion
    }
}
