/*
 * Manages operator logins, their per-centre settings and their data permissions, with every
 * operation going through the shared m_ADOUtenti data-access object. Each public method opens the
 * connection, calls the ADO methods and closes the connection in a finally block. Errors come back
 * as a ServiceResult with Status.Fail instead of being thrown. The private permission helpers
 * choose the permission source by the sign of idTipoLogin: a negative value loads the
 * administrator set, any other value loads the template for that profile. They rethrow
 * ThrownException and wrap any other exception, so the calling public method's catch blocks record
 * the error. InsertLoginOperatore wraps its inserts in a transaction and rolls back when it does
 * not reach the commit.
 */
using System;
using System.Collections.Generic;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;
using static SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.Instances;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti
{
	public partial class ManagerUtenti
	{

		/// <summary>
		/// Loads an operator's login and attaches its other-centre rows. When a non-admin caller
		/// belongs to a different centre than the login, the login is replaced by that centre's
		/// settings or hidden.
		/// </summary>
		public ServiceResult<LoginOperatore> GetLoginOperatore(int idLogin, int idOper)
		{
			// Starts as Fail, so any path that does not reach the end of the try block reports
			// failure.
			var result = new ServiceResult<LoginOperatore>() { Status = Status.Fail };
			try
			{
				m_ADOUtenti.ClearCommandParameters();
				m_ADOUtenti.OpenConnection();
				var login = m_ADOUtenti.GetLoginOperatore(idLogin, idOper);
				if (login != null)
				{
					var loginAltriCentri = m_ADOUtenti.GetLoginCentri(idLogin);
					// The other-centre list is attached only when it is non-empty, but the lookup
					// below uses it either way.
					if (loginAltriCentri != null && loginAltriCentri.Count > 0)
						login.LoginAltriCentri = loginAltriCentri;
					// Administrators see the login exactly as stored, whatever their centre.
					if (!Instance.Current.Utente.IsAdmin)
					{
						// Example: the caller has IdCentro 5 and the login's IdCentro is 3. The
						// code searches loginAltriCentri for centre 5 and, if a row exists, copies
						// it over the login; if none exists, login becomes null. A caller with no
						// IdCentro sees the stored login.
						if (Instance.Current.Utente.IdCentro.HasValue && login.IdCentro != Instance.Current.Utente.IdCentro)
						{
							LoginCentro loginCentro = null;
							if (loginAltriCentri != null)
								loginCentro = loginAltriCentri.Find(c => c.IdCentro == Instance.Current.Utente.IdCentro);
							if (loginCentro != null)
							{
								// After this overwrite the returned object describes the caller's
								// centre, not the login's home centre.
								login.IdCentro = loginCentro.IdCentro;
								login.Amministratore = loginCentro.Amministratore;
								login.AmmDisCreaUtenti = loginCentro.AmmDisCreaUtenti;
								login.Disabilitato = loginCentro.Disabilitato;
								login.IdPermessiUtente = loginCentro.IdPermessiUtente;
							}
							else
								login = null;
						}
					}
				}
				// A missing or hidden login still gives Success with a null Result, so callers
				// must check Result as well as Status.
				result.Result = login;
				result.Status = Status.Success;
			}
			catch (ThrownException exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di estrazione dati operatore.";
				result.ThrownException = exc;
			}
			catch (Exception exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di estrazione dati operatore.";
				result.ThrownException = new ThrownException("Errore nella procedura di estrazione dati operatore",
					exc, new
					{
						idLogin = idLogin,
						idOper = idOper
					});
			}
			finally
			{
				// Runs on every path, including returns and caught exceptions.
				m_ADOUtenti.CloseConnection();
			}
			return result;
		}

		/// <summary>
		/// Inserts a login-centre settings row stamped with the current user and time, then seeds
		/// that centre's permissions for the login.
		/// </summary>
		public ServiceResult<int> InsertLoginCentro(LoginCentro loginCentro)
		{
			var result = new ServiceResult<int>() { Status = Status.Fail };
			try
			{
				m_ADOUtenti.ClearCommandParameters();
				m_ADOUtenti.OpenConnection();
				// The audit fields overwrite whatever the caller put in them.
				loginCentro.IdLoginInput = Instance.Current.Utente.IdLogin;
				loginCentro.DataInput = DateTime.Now;
				result.Result = m_ADOUtenti.InsertLoginCentro(loginCentro);
				if (result.Result > 0)
				{
					// -1 marks an administrator, so the helper copies the administrator permission
					// set instead of the IdPermessiUtente template.
					short tipoPermesso = loginCentro.Amministratore ? (short)-1 : loginCentro.IdPermessiUtente;
					// IdCentro.Value throws if IdCentro is null; the generic catch turns that into
					// a Fail result.
					InsertPermessiUtenteAltroCentro(tipoPermesso, loginCentro.IdLogin, loginCentro.IdCentro.Value);
					result.Status = Status.Success;
				}
				else
				{
					result.StatusMessage = "Errore mancato inserimento impostazioni login-centro";
					result.ThrownException = new ThrownException(result.StatusMessage);
				}
			}
			catch (ThrownException exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di inserimento impostazioni login-centro.";
				result.ThrownException = exc;
			}
			catch (Exception exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di inserimento impostazioni login-centro.";
				result.ThrownException = new ThrownException("Errore nella procedura di inserimento impostazioni login-centro",
					exc, loginCentro);
			}
			finally
			{
				m_ADOUtenti.CloseConnection();
			}
			return result;
		}

		/// <summary>
		/// Updates a login-centre row and rewrites that centre's permissions only when the caller
		/// reports that the admin flag or the permission profile changed.
		/// </summary>
		public ServiceResult<int> UpdateLoginCentro(LoginCentroExt loginCentro, bool amministratoreChanged, bool idPermessiUtenteChanged)
		{
			var result = new ServiceResult<int>() { Status = Status.Fail };
			try
			{
				m_ADOUtenti.ClearCommandParameters();
				m_ADOUtenti.OpenConnection();
				loginCentro.IdLoginInput = Instance.Current.Utente.IdLogin;
				loginCentro.DataInput = DateTime.Now;
				result.Result = m_ADOUtenti.UpdateLoginCentro(loginCentro);
				if (result.Result > 0)
				{
					// If the admin flag changed, the login now gets the administrator set (-1) or,
					// if it lost admin rights, the template of IdPermessiUtente.
					if (amministratoreChanged)
					{
						if (loginCentro.Amministratore)
							SavePermessiUtenteAltroCentro((short)-1, loginCentro.IdLogin, loginCentro.IdCentro.Value);
						else
							SavePermessiUtenteAltroCentro(loginCentro.IdPermessiUtente, loginCentro.IdLogin, loginCentro.IdCentro.Value);
					}
					else
						if (idPermessiUtenteChanged)
						{//Salvo i permessi per il caso: amministratore FALSE e permesso cambiato
							// If the admin flag did not change and the login is still an
							// administrator, a changed profile is ignored, because administrators
							// use the administrator set.
							if (!loginCentro.Amministratore)
								SavePermessiUtenteAltroCentro(loginCentro.IdPermessiUtente, loginCentro.IdLogin, loginCentro.IdCentro.Value);
						}
					result.Status = Status.Success;
				}
				else
				{
					result.StatusMessage = "Errore mancata modifica impostazioni login-centro";
					result.ThrownException = new ThrownException(result.StatusMessage);
				}
			}
			catch (ThrownException exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di modifica impostazioni login-centro.";
				result.ThrownException = exc;
			}
			catch (Exception exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di modifica impostazioni login-centro.";
				result.ThrownException = new ThrownException("Errore nella procedura di modifica impostazioni login-centro",
					exc);
			}
			finally
			{
				m_ADOUtenti.CloseConnection();
			}
			return result;
		}

		public ServiceResult<List<LoginCentro>> GetLoginCentri(int IdLogin)
		{
			// Public entry point that delegates to the internal version.
			return GetLoginCentriInternal(IdLogin);
		}

		/// <summary>
		/// Returns Fail with a null Result when the data layer returns null. An empty list counts
		/// as Success.
		/// </summary>
		internal ServiceResult<List<LoginCentro>> GetLoginCentriInternal(int IdLogin)
		{
			ServiceResult<List<LoginCentro>> result = new ServiceResult<List<LoginCentro>>
			{
				Status = Status.Fail
			};
			List<LoginCentro> lista;
			try
			{
				m_ADOUtenti.OpenConnection();
				lista = m_ADOUtenti.GetLoginCentri(IdLogin);
				if (lista != null)
				{
					result.Result = lista;
					result.Status = Status.Success;
				}
				else
				{
					result.Result = null;
					result.Status = Status.Fail;
				}
			}
			catch (ThrownException exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura estrazione dei login-centri.";
				result.ThrownException = exc;
			}
			catch (Exception exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura estrazione dei login-centri.";
				result.ThrownException = new ThrownException("Errore nella procedura estrazione dei login-centri",
					exc);
			}
			finally
			{
				m_ADOUtenti.CloseConnection();
			}
			return result;
		}

		/// <summary>
		/// Copies permission rows from the administrator set or from a template, stamps each with
		/// idLogin and inserts them. InsertLoginOperatore calls it inside its open transaction.
		/// </summary>
		private void InsertPermessiUtente(short idTipoLogin, int idLogin)
		{
			List<PermessoDatoExt> listaPermessi = null;
			try
			{
				// Negative idTipoLogin values select the administrator permission set, and the
				// same value is passed on to the query.
				if (idTipoLogin < 0)
				{//Utente amministratore
					listaPermessi = m_ADOUtenti.GetPermessiUtente(idTipoLogin);
					listaPermessi.ForEach((c) => c.IdLogin = idLogin);
					m_ADOUtenti.InsertPermessiUtente(listaPermessi);
				}
				else
				{//Utente non amministratore
					listaPermessi = m_ADOUtenti.GetPermessiDatiTemplateUtente(idTipoLogin);
					listaPermessi.ForEach((c) => c.IdLogin = idLogin);
					m_ADOUtenti.InsertPermessiUtente(listaPermessi);
				}
			}
			catch (ThrownException)
			{
				// ThrownException passes through unchanged. Any other exception is wrapped below
				// together with the arguments, for context.
				throw;
			}
			catch (Exception exc)
			{
				throw new ThrownException("Errore nel metodo InsertPermessiUtente", exc,
					new
					{
						idTipoLogin = idTipoLogin,
						idLogin = idLogin
					});
			}
		}

		/// <summary>
		/// Same selection as InsertPermessiUtente, but it builds PermessoDato2Ext rows that also
		/// carry the centre id, so the permissions are stored per centre.
		/// </summary>
		private void InsertPermessiUtenteAltroCentro(short idTipoLogin, int idLogin, int idCentroUtente)
		{
			List<PermessoDatoExt> listaPermessi = null;
			List<PermessoDato2Ext> listaPermessi2 = new List<PermessoDato2Ext>();
			try
			{
				if (idTipoLogin < 0)
				{//Utente amministratore
					listaPermessi = m_ADOUtenti.GetPermessiUtente(idTipoLogin);
					listaPermessi.ForEach((c) =>
					{
						// Only IdPo and the four access flags are copied from the source row;
						// IdLogin and IdCentro come from the arguments.
						PermessoDato2Ext item = new PermessoDato2Ext()
						{
							IdCentro = idCentroUtente,
							IdLogin = idLogin,
							Eliminazione = c.Eliminazione,
							IdPo = c.IdPo,
							Inserimento = c.Inserimento,
							Lettura = c.Lettura,
							Modifica = c.Modifica
						};
						listaPermessi2.Add(item);
					});
					m_ADOUtenti.InsertPermessiUtente(listaPermessi2);
				}
				else
				{//Utente non amministratore
					listaPermessi = m_ADOUtenti.GetPermessiDatiTemplateUtente(idTipoLogin);
					listaPermessi.ForEach((c) =>
					{
						PermessoDato2Ext item = new PermessoDato2Ext()
						{
							IdCentro = idCentroUtente,
							IdLogin = idLogin,
							Eliminazione = c.Eliminazione,
							IdPo = c.IdPo,
							Inserimento = c.Inserimento,
							Lettura = c.Lettura,
							Modifica = c.Modifica
						};
						listaPermessi2.Add(item);
					});
					m_ADOUtenti.InsertPermessiUtente(listaPermessi2);
				}
			}
			catch (ThrownException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new ThrownException("Errore nel metodo InsertPermessiUtenteAltroCentro", exc,
					new
					{
						idTipoLogin = idTipoLogin,
						idLogin = idLogin,
						idCentroUtente = idCentroUtente
					});
			}
		}

		/// <summary>
		/// Replaces a login's permissions: it loads the administrator or template set, stamps the
		/// rows with idLogin, deletes all the login's rows and inserts the new set.
		/// </summary>
		private void SavePermessiUtente(short idTipoLogin, int idLogin)
		{
			List<PermessoDatoExt> listaPermessi = null;
			try
			{
				if (idTipoLogin < 0)//Utente amministratore
					listaPermessi = m_ADOUtenti.GetPermessiUtente(idTipoLogin);
				else//Utente non amministratore
					listaPermessi = m_ADOUtenti.GetPermessiDatiTemplateUtente(idTipoLogin);
				// Only the stamping is guarded against null; the list is passed to the insert
				// either way.
				if (listaPermessi != null)
					listaPermessi.ForEach((c) => c.IdLogin = idLogin);
				// Deleting before inserting makes the new set replace the old one instead of being
				// added to it.
				m_ADOUtenti.DeletePermessiUtente(idLogin);
				m_ADOUtenti.InsertPermessiUtente(listaPermessi);
			}
			catch (ThrownException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new ThrownException("Errore nel metodo SavePermessiUtente", exc,
					new
					{
						idTipoLogin = idTipoLogin,
						idLogin = idLogin
					});
			}
		}

		/// <summary>
		/// Upserts each permission: it tries an update first and inserts when no row is affected.
		/// Example: with three items where two updates succeed and one insert returns 1, ret is 3.
		/// A null list returns 0.
		/// </summary>
		private int SavePermessiUtente(List<PermessoDatoExt> listaPermessi)
		{
			int ret = 0;
			try
			{
				if (listaPermessi != null)
				{
					for (int i = 0; i < listaPermessi.Count; i++)
					{
						PermessoDatoExt permesso = listaPermessi[i];
						if (m_ADOUtenti.UpdatePermessiUtente(permesso) > 0)
							ret++;
						else
							ret += m_ADOUtenti.InsertPermessiUtente(permesso);
					}
				}
				return ret;
			}
			catch (ThrownException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new ThrownException("Errore nel metodo SavePermessiUtente", exc, listaPermessi);
			}
		}

		/// <summary>
		/// Per-centre version of the replace. It deletes only the rows for this login and centre,
		/// so the login's permissions in other centres stay as they are. UpdateLoginCentro uses it.
		/// </summary>
		private void SavePermessiUtenteAltroCentro(short idTipoLogin, int idLogin, int idCentroUtente)
		{
			List<PermessoDatoExt> listaPermessi = null;
			List<PermessoDato2Ext> listaPermessi2 = new List<PermessoDato2Ext>();
			try
			{
				if (idTipoLogin < 0)//Utente amministratore
					listaPermessi = m_ADOUtenti.GetPermessiUtente(idTipoLogin);
				else//Utente non amministratore
					listaPermessi = m_ADOUtenti.GetPermessiDatiTemplateUtente(idTipoLogin);
				// A null list from the data layer would throw here, and the wrap below reports it
				// with the arguments.
				listaPermessi.ForEach((c) =>
				{
					PermessoDato2Ext permesso = new PermessoDato2Ext()
					{
						IdCentro = idCentroUtente,
						IdLogin = idLogin,
						Eliminazione = c.Eliminazione,
						IdPo = c.IdPo,
						Inserimento = c.Inserimento,
						Lettura = c.Lettura,
						Modifica = c.Modifica
					};
					listaPermessi2.Add(permesso);
				});
				m_ADOUtenti.DeletePermessiUtente(idLogin, idCentroUtente);
				m_ADOUtenti.InsertPermessiUtente(listaPermessi2);
			}
			catch (ThrownException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new ThrownException("Errore nel metodo SavePermessiUtenteAltroCentro", exc,
					new
					{
						idTipoLogin = idTipoLogin,
						idLogin = idLogin,
						idCentroUtente = idCentroUtente
					});
			}
		}

		/// <summary>
		/// Per-centre upsert that counts rows the same way as the PermessoDatoExt overload.
		/// </summary>
		private int SavePermessiUtenteAltroCentro(List<PermessoDato2Ext> listaPermessi)
		{
			int ret = 0;
			try
			{
				if (listaPermessi != null)
				{
					foreach (var permesso in listaPermessi)
					{
						if (m_ADOUtenti.UpdatePermessiUtenteAltroCentro(permesso) > 0)
							ret++;
						else
							ret += m_ADOUtenti.InsertPermessiUtenteAltroCentro(permesso);
					}
				}
				return ret;
			}
			catch (ThrownException)
			{
				throw;
			}
			catch (Exception exc)
			{
				throw new ThrownException("Errore nel metodo SavePermessiUtenteAltroCentro", exc, listaPermessi);
			}
		}

		/// <summary>
		/// Creates the login record, the operator record and the initial permissions in one
		/// transaction. A taken login name gives Fail with the LoginGiàEsistente code name as the
		/// message.
		/// </summary>
		public ServiceResult<LoginOperatore> InsertLoginOperatore(LoginOperatore loginOperatore)
		{
			var result = new ServiceResult<LoginOperatore>() { Status = Status.Fail, Result = null };
			bool beginTransaction = false, success = false;
			try
			{
				m_ADOUtenti.ClearCommandParameters();
				m_ADOUtenti.OpenConnection();
				//Controllo esistenza della login
				if (m_ADOUtenti.CheckLoginExist(loginOperatore.Login))
				{
					// Returns before any transaction starts, so the finally block only closes the
					// connection.
					result.StatusMessage = LoginExceptionCodeEnum.LoginGiàEsistente.ToString();
					return result;
				}
				loginOperatore.IdLoginInput = Instance.Current.Utente.IdLogin;
				loginOperatore.DataInput = DateTime.Now;
				// Password2 is trimmed and then encoded with CodificaPasswordOld before storage; a
				// null Password2 throws and ends up as a Fail result.
				loginOperatore.Password2 = Cryptography.CodificaPasswordOld(loginOperatore.Password2.Trim());
				// The transaction is assigned to the shared Command, so the inserts that follow
				// run inside it.
				m_ADOUtenti.Command.Transaction = m_ADOUtenti.BeginTransaction();
				// Tells the finally block that a rollback may be needed.
				beginTransaction = true;
				if (m_ADOUtenti.InsertLogin(loginOperatore) > 0)
				{
					if (m_ADOUtenti.InsertOperatore(loginOperatore) > 0)
					{
						short tipoPermesso = loginOperatore.Amministratore ? (short)-1 : loginOperatore.IdPermessiUtente;
						// If IdLogin has no value after the inserts, the permissions are skipped
						// and the commit still happens.
						if (loginOperatore.IdLogin.HasValue)
							InsertPermessiUtente(tipoPermesso, loginOperatore.IdLogin.Value);
					}
					else
					{
						result.StatusMessage = "Errore: mancato inserimento dell'operatore.";
						// Returning here leaves success false, so the finally block rolls back the
						// login insert.
						return result;
					}
				}
				else
				{
					result.StatusMessage = "Errore: mancato inserimento del login.";
					return result;
				}
				// The commit runs only after the login, the operator and the permissions have all
				// been inserted.
				m_ADOUtenti.CommitTransaction();
				success = true;
				result.Result = loginOperatore;
				result.Status = Status.Success;
			}
			catch (ThrownException exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di inserimento del login utente.";
				result.ThrownException = exc;
			}
			catch (Exception exc)
			{
				result.Status = Status.Fail;
				result.StatusMessage = "Errore nella procedura di inserimento del login utente.";
				result.ThrownException = new ThrownException("Errore nella procedura di inserimento del login utente",
					exc, loginOperatore);
			}
			finally
			{
				// Rolls back after an early return or an exception. Errors from the rollback are
				// swallowed, so the connection still closes and the result already built is the
				// one returned.
				if (beginTransaction && !success)
				{
					try
					{
						m_ADOUtenti.RollbackTransaction();
					}
					catch { }
				}
				m_ADOUtenti.CloseConnection();
			}
			return result;
		}
	}
}
