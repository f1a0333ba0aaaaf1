/*
 * Implements the Oracle side of the ADOUtenti data layer. Each method clears the shared command
 * parameters, sets this.Query to a statement with :name placeholders and binds values through
 * AddParameter. It then runs the inherited ExecuteScalar, ExecuteReader or ExecuteNoQuery and maps
 * rows with GetSingleEntity or GetAllEntities. The methods cover logins, operators, per-centre
 * logins, permission rows, login types with their centre links and templates, module settings and
 * an activity log. Query and the parameter set live on the instance, so calls must not interleave,
 * and the methods that reuse a prepared command rely on nothing else touching it in between.
 * Booleans are written as -1 for true and 0 for false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;

using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;


namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels
{
    /// <summary>
    /// Fixes the engine type passed to the base as Oracle; every operation is an internal override,
    /// so callers reach it through ADOUtenti.
    /// </summary>
    public class ORACLEUtenti : ADOUtenti
    {
        #region Costruttori

        /// <summary>
        /// The connection string is left to the base class; only the engine type is supplied.
        /// </summary>
        public ORACLEUtenti()
            : base(DBEngineType.ORACLE)
        { }

        /// <summary>
        /// Passes the given connection string and the Oracle engine type to the base.
        /// </summary>
        public ORACLEUtenti(string ConnectionString)
            : base(ConnectionString, DBEngineType.ORACLE)
        { }

        #endregion

        #region Metodi ADOUtenti

        #region Lettura

        /// <summary>
        /// Looks up a login id by name, ignoring case: both the column and the argument are
        /// upper-cased, so "abc" finds a row stored as "Abc". The argument is not trimmed here,
        /// unlike GetUtenteLogin, so " abc" would not match. A null userName fails on ToUpper and
        /// comes back wrapped in a ThrownException.
        /// </summary>
        internal override int? GetIdLogin(string userName)
        {
            int? ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdLogin FROM Login WHERE UPPER(Login)=:Login";

                this.AddParameter("Login", OracleType.NVarChar, userName.ToUpper());

                // ExecuteScalar yields the first column of the first row. It is null when no row
                // matches and DBNull when the stored IdLogin is null, and both cases leave ret
                // null.
                object recordCount = this.ExecuteScalar();

                if (recordCount != null && recordCount != DBNull.Value)
                {
                    ret = Convert.ToInt32(recordCount);
                }

                return ret;
            }
            catch (ThrownException)
            {
                // Errors already wrapped by the base helpers are rethrown unchanged so they are
                // not wrapped twice; the same pair of catch blocks recurs in the methods below.
                throw;
            }
            catch (Exception x)
            {
                // Any other failure is wrapped with the method name and the argument as context.
                throw new ThrownException("Errore nel metodo GetIdLogin", x, userName);
            }
        }

        /// <summary>
        /// Lookup by id only; the null name is never read because the id branch is taken.
        /// </summary>
        internal override Utente GetUtenteLogin(int idLogin)
        {
            return this.GetUtenteLogin(idLogin, null);
        }

        /// <summary>
        /// Lookup by name; passing a null id makes the private overload build the name filter.
        /// </summary>
        internal override Utente GetUtenteLogin(string userName)
        {
            return this.GetUtenteLogin(null, userName);
        }

        /// <summary>
        /// Shared body for both public lookups. The SELECT joins the login to its Operatori row and
        /// to RepartiEventi, matched on both reparto and login type. The LEFT OUTER joins let a
        /// login lacking either still come back, with null operator and event columns. Only the
        /// WHERE clause depends on which argument is set.
        /// </summary>
        private Utente GetUtenteLogin(int? idLogin, string userName)
        {
            Utente ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT l.IdLogin, l.Login, l.Password, l.Password2, l.DataPassword, l.CodFiscale, l.IdReparto, l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.AmmDisCreaUtenti, l.IdPermessiUtente, l.Note, o.IdOper, o.Nominativo, o.Cognome, o.Nome, o.Codice, re.EventiAbilitati "
                                + "FROM Login l "
                                + "LEFT OUTER JOIN Operatori o ON l.IdLogin = o.IdLogin "
                                + "LEFT OUTER JOIN RepartiEventi re ON l.IdReparto = re.IdReparto AND l.IdTipoLogin = re.IdTipoLogin ";

                // An id takes precedence and the name is used only when idLogin is null. With both
                // null, userName.ToUpper throws and the error is wrapped below.
                if (idLogin != null)
                {
                    this.Query += "WHERE (l.IdLogin = :IdLogin)";

                    this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                }
                else
                {
                    this.Query += "WHERE (UPPER(l.Login) = :Login)";

                    // The name is upper-cased and trimmed to match UPPER(l.Login), so "  abc "
                    // finds "ABC".
                    this.AddParameter("Login", OracleType.NVarChar, userName.ToUpper().Trim());
                }

                using (DbDataReader dr = this.ExecuteReader())
                {
                    // The using block disposes the reader before the mapped Utente is returned.
                    ret = base.GetSingleEntity<Utente>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetUtenteLogin", x, new { idLogin, userName });
            }
        }

        /// <summary>
        /// Reads the MediciMMG row linked to a login, with idLogin as the only filter.
        /// </summary>
        internal override MMG GetDatiLoginMMG(int idLogin)
        {
            MMG ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdMMG, Nominativo, CognomeMMG, NomeMMG, CodFiscMMG, IdLogin "
                                + "FROM MediciMMG "
                                + "WHERE IdLogin=:IdLogin";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetSingleEntity<MMG>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetDatiLoginMMG", x, idLogin);
            }
        }

        /// <summary>
        /// Reads the settings of one login for one centre from LoginCentri, keyed by the pair of
        /// ids.
        /// </summary>
        internal override LoginCentro GetLoginCentro(int idLogin, int idCentro)
        {
            LoginCentro ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdCentro, Amministratore, Disabilitato, IdPermessiUtente, AmmDisCreaUtenti "
                                + "FROM LoginCentri "
                                + "WHERE (IdLogin = :IdLogin) AND (IdCentro = :IdCentro)";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetSingleEntity<LoginCentro>(dr);
                }

                // IdLogin is not in the SELECT list, so it is copied from the argument after
                // mapping; when nothing was returned there is nothing to fill.
                if (ret != null)
                {
                    ret.IdLogin = idLogin;
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetLoginCentro", x, new { idLogin, idCentro });
            }
        }

        #endregion

        #region Gestione Accesso / Utenze

        /// <summary>
        /// Stamps the last-access column with the local server clock, time included. The result is
        /// the affected row count: 1 for an existing login, 0 for an unknown id.
        /// </summary>
        internal override int UpdateDataUltimoAccesso(int idLogin)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Login SET DataUltimoAccesso = :DataUltimoAccesso "
                                + "WHERE (IdLogin = :IdLogin)";

                this.AddParameter("DataUltimoAccesso", OracleType.DateTime, DateTime.Now);
                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdateDataUltimoAccesso", x, idLogin);
            }
        }

        /// <summary>
        /// Writes the new value to the Password2 column, not Password, and resets DataPassword to
        /// today's date with the time removed by .Date. The exception context holds only idLogin,
        /// so the password value is not attached to errors.
        /// </summary>
        internal override int ChangePassword(int idLogin, string password)
        {
            int ret;

            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Login SET Password2 = :Password2, DataPassword = :DataPassword "
                                + "WHERE (IdLogin = :IdLogin)";

                this.AddParameter("Password2", OracleType.NVarChar, password);
                this.AddParameter("DataPassword", OracleType.DateTime, DateTime.Now.Date);
                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                ret = this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo ChangePassword", x, new { idLogin });
            }

            return ret;
        }

        /// <summary>
        /// Same update as ChangePassword but on the Password column, again with today's date in
        /// DataPassword. Its error message reuses the ChangePassword name.
        /// </summary>
        internal override int ChangePasswordOld(int idLogin, string password)
        {
            int ret;

            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Login SET Password = :Password, DataPassword = :DataPassword "
                                + "WHERE (IdLogin = :IdLogin)";

                this.AddParameter("Password", OracleType.NVarChar, password);
                this.AddParameter("DataPassword", OracleType.DateTime, DateTime.Now.Date);
                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                ret = this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo ChangePassword", x, new { idLogin });
            }

            return ret;
        }

        #region Permessi

        /// <summary>
        /// Returns all PermessiDati rows of a login, each joined to PermessiOggetti to add
        /// IdScheda. The INNER JOIN drops permission rows whose IdPo has no object.
        /// </summary>
        internal override List<PermessoDatoExt> GetPermessiUtente(int idLogin)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT d.IdLogin, d.IdPo, d.Lettura, d.Inserimento, d.Modifica, d.Eliminazione, o.IdScheda "
                                + "FROM PermessiDati d "
                                + "INNER JOIN PermessiOggetti o ON d.IdPo = o.IdPo "
                                + "WHERE d.IdLogin = :IdLogin";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                List<PermessoDatoExt> ret;

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<PermessoDatoExt>(dr);
                }

                return ret;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiUtente", x, idLogin);
            }

        }

        /// <summary>
        /// Per-centre variant that reads PermessiDati2, filtered on both the login and the centre.
        /// </summary>
        internal override List<PermessoDato2Ext> GetPermessiUtente(int idLogin, int idCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT d.IdLogin, d.IdPo, d.Lettura, d.Inserimento, d.Modifica, d.Eliminazione, o.IdScheda "
                                + "FROM PermessiDati2 d "
                                + "INNER JOIN PermessiOggetti o ON d.IdPo = o.IdPo "
                                + "WHERE (IdLogin = :IdLogin) AND (IdCentro = :IdCentro)";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                List<PermessoDato2Ext> ret;

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<PermessoDato2Ext>(dr);
                }

                return ret;

            }
            catch (ThrownException)
            {                
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiUtente", x, new { idLogin, idCentro });
            }

        }

        /// <summary>
        /// Lists every permission object, with the login's flags where a PermessiDati row exists.
        /// The IdLogin test sits in the ON clause rather than in WHERE, so objects without a row
        /// still appear with null Lettura, Inserimento, Modifica and Eliminazione. Moving the test
        /// to WHERE would behave like an inner join and hide those objects.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiOggettiUtente(int idLogin)
        {
            List<PermessoDatoOggetto> ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT po.IdPo, pd.Lettura, pd.Inserimento, pd.Modifica, pd.Eliminazione, "
                                + "po.Modulo, po.Oggetto, po.IdScheda "
                                + "FROM PermessiOggetti po "
                                + "LEFT JOIN PermessiDati pd ON po.IdPo=pd.IdPo AND pd.IdLogin = :IdLogin "
                                + "ORDER BY po.Modulo, po.Oggetto";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<PermessoDatoOggetto>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiOggettiUtente", x, idLogin);
            }
        }

        /// <summary>
        /// Same shape as the single-login version, with both IdLogin and IdCentro inside the ON
        /// clause of the PermessiDati2 join so unmatched objects keep appearing.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiOggettiUtente(int idLogin, int idCentro)
        {
            List<PermessoDatoOggetto> ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT po.IdPo, pd.Lettura, pd.Inserimento, pd.Modifica, pd.Eliminazione, "
                                + "po.Modulo, po.Oggetto, po.IdScheda "
                                + "FROM PermessiOggetti po "
                                + "LEFT JOIN PermessiDati2 pd ON (pd.IdPo = po.IdPo) AND (pd.IdLogin = :IdLogin) AND (pd.IdCentro = :IdCentro) "
                                + "ORDER BY po.Modulo, po.Oggetto";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<PermessoDatoOggetto>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiOggettiUtente", x, new { idLogin, idCentro });
            }
        }

        /// <summary>
        /// Lists all permission objects without flag columns. No parameter is bound, but
        /// ClearCommandParameters still removes those left by the previous call.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiOggetti()
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT po.IdPo, po.Modulo, po.Oggetto, po.IdScheda "
                                + "FROM PermessiOggetti po "
                                + "ORDER BY po.Modulo, po.Oggetto";

                List<PermessoDatoOggetto> ret;

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<PermessoDatoOggetto>(dr);
                }

                return ret;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiOggettiUtente", x);
            }
        }

        /// <summary>
        /// Inserts one per-centre permission row. Each flag goes through Convert.ToBoolean and is
        /// stored as -1 or 0, so a true Lettura becomes -1. A duplicate key is not caught here and
        /// surfaces as a wrapped error, unlike the list overload.
        /// </summary>
        internal override int InsertPermessiUtenteAltroCentro(PermessoDato2Ext permesso)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO PermessiDati2 (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione, IdCentro) "
                                + "VALUES (:IdLogin, :IdPo, :Lettura, :Inserimento, :Modifica, :Eliminazione, :IdCentro)";

                this.AddParameter("IdLogin", OracleType.Int32, permesso.IdLogin);
                this.AddParameter("IdPo", OracleType.Int32, permesso.IdPo);
                this.AddParameter("Lettura", OracleType.Int32, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                this.AddParameter("Inserimento", OracleType.Int32, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                this.AddParameter("Modifica", OracleType.Int32, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                this.AddParameter("Eliminazione", OracleType.Int32, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);
                this.AddParameter("IdCentro", OracleType.Int32, permesso.IdCentro);

                return this.ExecuteNoQuery();

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertPermessiUtenteAltroCentro", x, permesso);
            }
        }

        /// <summary>
        /// Updates the four flags of the PermessiDati2 row identified by login, object and centre.
        /// It returns 0 when no such row exists and does not insert one.
        /// </summary>
        internal override int UpdatePermessiUtenteAltroCentro(PermessoDato2Ext permesso)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE PermessiDati2 "
                                + "SET Lettura = :Lettura, Inserimento = :Inserimento, Modifica = :Modifica, Eliminazione = :Eliminazione "
                                + "WHERE (IdLogin = :IdLogin) AND (IdPO = :IdPo) AND (IdCentro = :IdCentro)";

                this.AddParameter("Lettura", OracleType.Int32, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                this.AddParameter("Inserimento", OracleType.Int32, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                this.AddParameter("Modifica", OracleType.Int32, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                this.AddParameter("Eliminazione", OracleType.Int32, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);
                this.AddParameter("IdLogin", OracleType.Int32, permesso.IdLogin);
                this.AddParameter("IdPo", OracleType.Int32, permesso.IdPo);
                this.AddParameter("IdCentro", OracleType.Int32, permesso.IdCentro);

                return this.ExecuteNoQuery();

            }
            catch (ThrownException)
            {                
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdatePermessiUtenteAltroCentro", x, permesso);
            }
        }

        /// <summary>
        /// Inserts one row into PermessiDati, the table without a centre column, using the same
        /// -1/0 flag encoding.
        /// </summary>
        internal override int InsertPermessiUtente(PermessoDatoExt permesso)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO PermessiDati (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) "
                                + "VALUES (:IdLogin, :IdPo, :Lettura, :Inserimento, :Modifica, :Eliminazione)";

                this.AddParameter("IdLogin", OracleType.Int32, permesso.IdLogin);
                this.AddParameter("IdPo", OracleType.Int32, permesso.IdPo);
                this.AddParameter("Lettura", OracleType.Int32, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                this.AddParameter("Inserimento", OracleType.Int32, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                this.AddParameter("Modifica", OracleType.Int32, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                this.AddParameter("Eliminazione", OracleType.Int32, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);

                return this.ExecuteNoQuery();

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertPermessiUtente", x, permesso);
            }

        }

        /// <summary>
        /// Rewrites the flags of one PermessiDati row matched by login and object; 0 affected rows
        /// means the row was absent.
        /// </summary>
        internal override int UpdatePermessiUtente(PermessoDatoExt permesso)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE PermessiDati "
                                + "SET Lettura = :Lettura, Inserimento = :Inserimento, Modifica = :Modifica, Eliminazione = :Eliminazione "
                                + "WHERE (IdLogin = :IdLogin) AND (IdPO = :IdPo)";


                this.AddParameter("Lettura", OracleType.Int32, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                this.AddParameter("Inserimento", OracleType.Int32, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                this.AddParameter("Modifica", OracleType.Int32, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                this.AddParameter("Eliminazione", OracleType.Int32, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);
                this.AddParameter("IdLogin", OracleType.Int32, permesso.IdLogin);
                this.AddParameter("IdPo", OracleType.Int32, permesso.IdPo);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdatePermessiUtente", x, permesso);
            }

        }

        /// <summary>
        /// Bulk insert into PermessiDati2 with one prepared statement: parameters are declared once
        /// without values, and each loop pass only replaces the values and executes. The total
        /// counts rows actually inserted, so entries skipped as duplicates are not counted. An
        /// empty list returns 0 without executing anything.
        /// </summary>
        internal override int InsertPermessiUtente(List<PermessoDato2Ext> listaPermessi)
        {
            int i = 0;

            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO PermessiDati2 (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione, IdCentro) "
                                + "VALUES (:IdLogin, :IdPo, :Lettura, :Inserimento, :Modifica, :Eliminazione, :IdCentro)";

                // Declared with a type only; the values are set for each row inside the loop.
                base.AddParameter("IdLogin", OracleType.Int32);
                base.AddParameter("IdPo", OracleType.Int32);
                base.AddParameter("Lettura", OracleType.Int32);
                base.AddParameter("Inserimento", OracleType.Int32);
                base.AddParameter("Modifica", OracleType.Int32);
                base.AddParameter("Eliminazione", OracleType.Int32);
                base.AddParameter("IdCentro", OracleType.Int32);

                foreach (PermessoDato2Ext p in listaPermessi)
                {
                    base.SetParameterValue("IdLogin", p.IdLogin);
                    base.SetParameterValue("IdPO", p.IdPo);
                    base.SetParameterValue("Lettura", Convert.ToBoolean(p.Lettura) ? -1 : 0);
                    base.SetParameterValue("Inserimento", Convert.ToBoolean(p.Inserimento) ? -1 : 0);
                    base.SetParameterValue("Modifica", Convert.ToBoolean(p.Modifica) ? -1 : 0);
                    base.SetParameterValue("Eliminazione", Convert.ToBoolean(p.Eliminazione) ? -1 : 0);
                    base.SetParameterValue("IdCentro", p.IdCentro);

                    try
                    {
                        i += base.ExecuteNoQuery();
                    }
                    catch (ThrownException x)
                    {
                        // Oracle error code 1 is the unique-constraint violation raised when a row
                        // with the same key already exists. That entry is skipped and the loop
                        // goes on, while any other Oracle error is rethrown and ends the batch.
                        if (x.InnerException is OracleException)
                        {
                            if (((OracleException)x.InnerException).Code == 1)
                            {
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                return i;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertPermessiUtente", x, listaPermessi);
            }
        }

        /// <summary>
        /// Same bulk pattern for PermessiDati, without the centre column. Duplicates are again
        /// skipped and not counted: three entries where the second already exists return 2.
        /// </summary>
        internal override int InsertPermessiUtente(List<PermessoDatoExt> listaPermessi)
        {
            int i = 0;

            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO PermessiDati (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) "
                                + "VALUES (:IdLogin, :IdPo, :Lettura, :Inserimento, :Modifica, :Eliminazione)";

                base.AddParameter("IdLogin", OracleType.Int32);
                base.AddParameter("IdPo", OracleType.Int32);
                base.AddParameter("Lettura", OracleType.Int32);
                base.AddParameter("Inserimento", OracleType.Int32);
                base.AddParameter("Modifica", OracleType.Int32);
                base.AddParameter("Eliminazione", OracleType.Int32);

                foreach (PermessoDatoExt p in listaPermessi)
                {
                    base.SetParameterValue("IdLogin", p.IdLogin);
                    base.SetParameterValue("IdPO", p.IdPo);
                    base.SetParameterValue("Lettura", Convert.ToBoolean(p.Lettura) ? -1 : 0);
                    base.SetParameterValue("Inserimento", Convert.ToBoolean(p.Inserimento) ? -1 : 0);
                    base.SetParameterValue("Modifica", Convert.ToBoolean(p.Modifica) ? -1 : 0);
                    base.SetParameterValue("Eliminazione", Convert.ToBoolean(p.Eliminazione) ? -1 : 0);

                    try
                    {
                        i += base.ExecuteNoQuery();
                    }
                    catch (ThrownException x)
                    {
                        if (x.InnerException is OracleException)
                        {
                            if (((OracleException)x.InnerException).Code == 1)
                            {
                                continue;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }

                return i;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertPermessiUtente", x, listaPermessi);
            }
        }

        /// <summary>
        /// Removes every PermessiDati row of the login and returns how many were deleted.
        /// </summary>
        internal override int DeletePermessiUtente(int idLogin)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "DELETE FROM PermessiDati WHERE (IdLogin = :IdLogin)";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                return this.ExecuteNoQuery();

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo DeletePermessiUtente", x, idLogin);
            }
        }

        /// <summary>
        /// Removes only the login's PermessiDati2 rows for one centre; rows of other centres stay.
        /// </summary>
        internal override int DeletePermessiUtente(int idLogin, int idCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "DELETE FROM PermessiDati2 WHERE (IdLogin = :IdLogin) AND (IdCentro = :IdCentro)";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo DeletePermessiUtente", x, new { idLogin, idCentro });
            }
        }

        #endregion

        /// <summary>
        /// Builds a filtered user list as a UNION of two selects. The first takes logins in their
        /// home centre from Login; the second takes logins added to other centres from LoginCentri,
        /// with that centre's Amministratore and Disabilitato. The centre, admin and disabled tests
        /// point at l in one half and lc in the other, so filters are collected in two strings, wc
        /// and wc2. The INNER JOINs leave out any login lacking an operator, reparto, type or
        /// centre row.
        /// </summary>
        internal override List<UtenteLista> GetListaUtenti(UtenteListaFilter utenteListaFilter)
        {
            List<UtenteLista> ret;

            string wc = "";
            string wc2 = "";

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT l.IdLogin, l.Login, l.DataUltimoAccesso, l.DataPassword, l.Amministratore, l.Disabilitato, r.Descrizione RepartoDescr, " +
                                "r.IdReparto, lt.Descrizione TipoLoginDescr, lt.IdTipoLogin, c.Descrizione CentroDescr, c.IdCentro, o.IdOper, o.Nominativo, " +
                                "o.Cognome, o.Nome " +
                                "FROM Login l " +
                                "INNER JOIN Operatori o ON o.IdLogin = l.IdLogin " +
                                "INNER JOIN Reparti r ON r.IdReparto = l.IdReparto " +
                                "INNER JOIN LoginTipi lt ON lt.IdTipoLogin = l.IdTipoLogin " +
                                "INNER JOIN Centri c ON c.IdCentro = l.IdCentro ";

                // A null filter field adds nothing. Each set field adds one parameter and one AND
                // clause to both strings, and both halves share the same parameter name.
                if (utenteListaFilter.IdCentro != null)
                {
                    this.AddParameter("IdCentro", OracleType.Int32, utenteListaFilter.IdCentro);
                    wc = "AND (l.IdCentro=:IdCentro) ";
                    wc2 = "AND (lc.IdCentro=:IdCentro) ";
                }

                if (utenteListaFilter.IdReparto != null)
                {
                    this.AddParameter("IdReparto", OracleType.Int32, utenteListaFilter.IdReparto);
                    wc += "AND (l.IdReparto=:IdReparto) ";
                    wc2 += "AND (l.IdReparto=:IdReparto) ";
                }

                if (utenteListaFilter.TipoLogin != null)
                {
                    this.AddParameter("IdTipoLogin", OracleType.Int16, utenteListaFilter.TipoLogin);
                    wc += "AND (l.IdTipoLogin=:IdTipoLogin) ";
                    wc2 += "AND (l.IdTipoLogin=:IdTipoLogin) ";
                }

                if (utenteListaFilter.Amministratore != null)
                {
                    // The nullable bool is cast and stored as -1 or 0 to match the column
                    // encoding.
                    this.AddParameter("Amministratore", OracleType.Int16, (bool)utenteListaFilter.Amministratore ? -1 : 0);
                    wc += "AND (l.Amministratore=:Amministratore) ";
                    wc2 += "AND (lc.Amministratore=:Amministratore) ";
                }

                if (utenteListaFilter.Disabilitato != null)
                {
                    this.AddParameter("Disabilitato", OracleType.Int16, (bool)utenteListaFilter.Disabilitato ? -1 : 0);
                    wc += "AND (l.Disabilitato=:Disabilitato) ";
                    wc2 += "AND (lc.Disabilitato=:Disabilitato) ";
                }

                // Non-blank text becomes a prefix search on the login, surname or first name, all
                // upper-cased; "ro" becomes "RO%".
                if (!string.IsNullOrWhiteSpace(utenteListaFilter.Login))
                {
                    this.AddParameter("Login", OracleType.NVarChar, utenteListaFilter.Login.Trim().ToUpper() + "%");

                    this.AddParameter("CognomeNome", OracleType.NVarChar, utenteListaFilter.Login.Trim().ToUpper() + "%");

                    wc += "AND ((UPPER(l.Login) LIKE :Login) OR (UPPER(o.Cognome) LIKE :CognomeNome) OR (UPPER(o.Nome) LIKE :CognomeNome)) ";
                    wc2 += "AND ((UPPER(l.Login) LIKE :Login) OR (UPPER(o.Cognome) LIKE :CognomeNome) OR (UPPER(o.Nome) LIKE :CognomeNome)) ";
                }

                // The first half always gets a WHERE with the id range test (ids above 0 or at
                // most -100, so -99 to 0 are excluded), which lets wc start with AND. The second
                // half has no fixed condition.
                this.Query += "WHERE (l.IdLogin>0 OR l.IdLogin<=-100) " + wc +
                                    "UNION " +
                                    "SELECT l.IdLogin, l.Login, l.DataUltimoAccesso, l.DataPassword, lc.Amministratore, lc.Disabilitato, r.Descrizione RepartoDescr, " +
                                    "r.IdReparto, lt.Descrizione TipoLoginDescr, lt.IdTipoLogin, c.Descrizione CentroDescr, c.IdCentro, o.IdOper, o.Nominativo, " +
                                    "o.Cognome, o.Nome " +
                                    "FROM LoginCentri lc " +
                                    "INNER JOIN Login l ON l.IdLogin = lc.IdLogin " +
                                    "INNER JOIN Operatori o ON o.IdLogin = lc.IdLogin " +
                                    "INNER JOIN Reparti r ON r.IdReparto = l.IdReparto " +
                                    "INNER JOIN LoginTipi lt ON lt.IdTipoLogin = l.IdTipoLogin " +
                                    "INNER JOIN Centri c ON c.IdCentro = lc.IdCentro ";

                // wc2 starts with "AND ", so Substring(3) drops the word and leaves "
                // (lc.IdCentro=:IdCentro) AND ...", a valid WHERE. With no filters wc2 stays empty
                // and the second half gets no WHERE at all.
                if (!string.IsNullOrWhiteSpace(wc2))
                {
                    this.Query += "WHERE " + wc2.Substring(3);
                }

                // ORDER BY after a UNION sorts the combined result, using the Login column name
                // shared by both halves. UNION also removes rows that are identical in every
                // column.
                this.Query += "ORDER BY Login";

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<UtenteLista>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetListaUtenti", x, utenteListaFilter);
            }
        }

        /// <summary>
        /// Reads only the Password column, not Password2, into an UtentePassword.
        /// </summary>
        internal override UtentePassword GetPassword(int idLogin)
        {
            UtentePassword ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT Password FROM Login WHERE IdLogin=:IdLogin";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetSingleEntity<UtentePassword>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPassword", x, idLogin);
            }
        }

        /// <summary>
        /// Joins a login with one operator row. Both ids must match, so an IdOper that belongs to
        /// another login gives no row.
        /// </summary>
        internal override LoginOperatore GetLoginOperatore(int idLogin, int idOper)
        {
            LoginOperatore ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT o.IdLogin, o.IdOper, o.Codice, o.CodiceEmpam, o.Nominativo, o.Indirizzo, o.Localita, " +
                                    "o.Telefono, o.TelCell, o.email, o.TipoRapporto, o.Cognome, o.Nome, l.Login, " +
                                    "l.CodFiscale, l.IdReparto, l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.AmmDisCreaUtenti, l.IdPermessiUtente, l.Note " +
                                    "FROM Login l " +
                                    "INNER JOIN Operatori o ON l.IdLogin = o.IdLogin " +
                                    "WHERE (o.IdLogin = :IdLogin) AND (o.IdOper = :IdOper)";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                this.AddParameter("IdOper", OracleType.Int32, idOper);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetSingleEntity<LoginOperatore>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetLoginOperatore", x, new { idLogin, idOper });
            }
        }

        /// <summary>
        /// Lists all per-centre rows of a login. IdLogin is selected here, unlike in
        /// GetLoginCentro.
        /// </summary>
        internal override List<LoginCentro> GetLoginCentri(int idLogin)
        {
            List<LoginCentro> ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdLogin, IdCentro, Amministratore, Disabilitato, IdPermessiUtente, AmmDisCreaUtenti " +
                            "FROM LoginCentri " +
                            "WHERE IdLogin = :IdLogin";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<LoginCentro>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetLoginCentri", x, idLogin);
            }
        }

        /// <summary>
        /// Adds a login to another centre, with the bool flags stored as -1 or 0. IdLoginInput and
        /// DataInput come from the caller rather than the clock.
        /// </summary>
        internal override int InsertLoginCentro(LoginCentro loginCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO LoginCentri (IdLogin, IdCentro, IdLoginInput, DataInput, Amministratore, Disabilitato, IdPermessiUtente, AmmDisCreaUtenti) " +
                                                "VALUES (:IdLogin, :IdCentro, :IdLoginInput, :DataInput, :Amministratore, :Disabilitato, :IdPermessiUtente, :AmmDisCreaUtenti)";

                this.AddParameter("IdLogin", OracleType.Int32, loginCentro.IdLogin);
                this.AddParameter("IdCentro", OracleType.Int32, loginCentro.IdCentro);
                this.AddParameter("IdLoginInput", OracleType.Int32, loginCentro.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, loginCentro.DataInput);
                this.AddParameter("Amministratore", OracleType.Int16, loginCentro.Amministratore ? -1 : 0);
                this.AddParameter("Disabilitato", OracleType.Int16, loginCentro.Disabilitato ? -1 : 0);
                this.AddParameter("IdPermessiUtente", OracleType.Int16, loginCentro.IdPermessiUtente);
                this.AddParameter("AmmDisCreaUtenti", OracleType.Int16, loginCentro.AmmDisCreaUtenti ? -1 : 0);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertLoginCentro", x, loginCentro);
            }
        }

        /// <summary>
        /// Updates the per-centre row keyed by login and centre; the key columns themselves are not
        /// changed.
        /// </summary>
        internal override int UpdateLoginCentro(LoginCentro loginCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE LoginCentri " +
                                "SET IdLoginInput = :IdLoginInput, DataInput = :DataInput, Amministratore = :Amministratore, " +
                                "Disabilitato = :Disabilitato, IdPermessiUtente = :IdPermessiUtente, AmmDisCreaUtenti = :AmmDisCreaUtenti " +
                                "WHERE (IdLogin = :IdLogin) AND (IdCentro = :IdCentro)";

                this.AddParameter("IdLoginInput", OracleType.Int32, loginCentro.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, loginCentro.DataInput);
                this.AddParameter("Amministratore", OracleType.Int16, loginCentro.Amministratore ? -1 : 0);
                this.AddParameter("Disabilitato", OracleType.Int16, loginCentro.Disabilitato ? -1 : 0);
                this.AddParameter("IdPermessiUtente", OracleType.Int16, loginCentro.IdPermessiUtente);
                this.AddParameter("AmmDisCreaUtenti", OracleType.Int16, loginCentro.AmmDisCreaUtenti ? -1 : 0);
                this.AddParameter("IdLogin", OracleType.Int32, loginCentro.IdLogin);
                this.AddParameter("IdCentro", OracleType.Int32, loginCentro.IdCentro);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdateLoginCentro", x, loginCentro);
            }
        }

        /// <summary>
        /// Removes one login-centre pair and returns the deleted count, 0 if the pair was absent.
        /// </summary>
        internal override int DeleteLoginCentro(int idLogin, int idCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "DELETE FROM LoginCentri WHERE (IdLogin = :IdLogin) AND (IdCentro = :IdCentro)";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo DeleteLoginCentro", x, new { idLogin, idCentro });
            }
        }

        /// <summary>
        /// Tests whether a login name exists, ignoring case, after trimming the argument.
        /// ExecuteScalar returns 1 for the first matching row and null when none match, so the
        /// result is true only if some login equals the name ignoring case. A null login throws on
        /// ToUpper and is wrapped.
        /// </summary>
        internal override bool CheckLoginExist(string login)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT 1 FROM Login WHERE (UPPER(Login) = :Login)";

                this.AddParameter("Login", OracleType.NVarChar, login.ToUpper().Trim());

                return this.ExecuteScalar() != null;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo CheckLoginExist", x, login);
            }
        }

        /// <summary>
        /// Creates the Login row for a new user. TipoLogon and IdLingua are fixed at 0 and
        /// Password2 at the literal 'N' in the SQL itself, while the Password column receives the
        /// object's Password2 property. DataPassword is set to 1 January 1900 rather than to the
        /// current date.
        /// </summary>
        internal override int InsertLogin(LoginOperatore loginOperatore)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO Login (IdLogin, Login, Password, CodFiscale, IdCentro, Disabilitato, IdTipoLogin, Amministratore, IdReparto, " +
                                "IdLoginInput, DataInput, Operatore, MedicoMMG, MedicoReparto, Paziente, CentroServizi, Amministrativo, " +
                                "TipoLogon, IdLingua, DataPassword, Password2, AmmDisCreaUtenti, IdPermessiUtente, Specializzando) " +
                                "VALUES (:IdLogin, :Login, :Password, :CodFiscale, :IdCentro, :Disabilitato, :IdTipoLogin, :Amministratore, :IdReparto, " +
                                ":IdLoginInput, :DataInput, :Operatore, :MedicoMMG, :MedicoReparto, :Paziente, :CentroServizi, :Amministrativo, " +
                                "0, 0, :DataPassword, 'N', :AmmDisCreaUtenti, :IdPermessiUtente, :Specializzando)";

                this.AddParameter("Login", OracleType.NVarChar, loginOperatore.Login.Trim());
                this.AddParameter("Password", OracleType.NVarChar, loginOperatore.Password2);
                this.AddParameter("CodFiscale", OracleType.NChar, loginOperatore.CodFiscale);
                this.AddParameter("IdCentro", OracleType.Int32, loginOperatore.IdCentro);
                this.AddParameter("Disabilitato", OracleType.Int16, loginOperatore.Disabilitato ? -1 : 0);
                this.AddParameter("IdTipoLogin", OracleType.Int16, loginOperatore.IdTipoLogin);
                this.AddParameter("Amministratore", OracleType.Int16, loginOperatore.Amministratore ? -1 : 0);
                this.AddParameter("IdReparto", OracleType.Int32, loginOperatore.IdReparto);
                this.AddParameter("IdLoginInput", OracleType.Int32, loginOperatore.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, loginOperatore.DataInput);
                // The role columns come from IdTipoLogin: -3 Operatore, -4 MedicoMMG, -2 or -8
                // MedicoReparto, -5 Paziente, -6 CentroServizi, -7 Amministrativo, and -8 also
                // sets Specializzando. For example, type -8 sets MedicoReparto and Specializzando
                // to -1 and the rest to 0. A positive type id sets all of them to 0.
                this.AddParameter("Operatore", OracleType.Int16, loginOperatore.IdTipoLogin == -3 ? -1 : 0);
                this.AddParameter("MedicoMMG", OracleType.Int16, loginOperatore.IdTipoLogin == -4 ? -1 : 0);
                this.AddParameter("MedicoReparto", OracleType.Int16, (loginOperatore.IdTipoLogin == -2 || loginOperatore.IdTipoLogin == -8) ? -1 : 0);
                this.AddParameter("Paziente", OracleType.Int16, loginOperatore.IdTipoLogin == -5 ? -1 : 0);
                this.AddParameter("CentroServizi", OracleType.Int16, loginOperatore.IdTipoLogin == -6 ? -1 : 0);
                this.AddParameter("Amministrativo", OracleType.Int16, loginOperatore.IdTipoLogin == -7 ? -1 : 0);
                this.AddParameter("DataPassword", OracleType.DateTime, new DateTime(1900, 1, 1));
                this.AddParameter("AmmDisCreaUtenti", OracleType.Int16, loginOperatore.AmmDisCreaUtenti ? -1 : 0);
                this.AddParameter("IdPermessiUtente", OracleType.Int16, loginOperatore.IdPermessiUtente);
                this.AddParameter("Specializzando", OracleType.Int16, loginOperatore.IdTipoLogin == -8 ? -1 : 0);

                // The new id is obtained just before IdLogin is bound and is stored back on
                // loginOperatore, so the object carries it after the call. InsertOperatore reads
                // loginOperatore.IdLogin, so for a new user this insert has to run first.
                loginOperatore.IdLogin = this.GetNewId<OracleCommand>("Login", "IdLogin", null, false);
                this.AddParameter("IdLogin", OracleType.Int32, loginOperatore.IdLogin);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertLogin", x, loginOperatore);
            }
        }

        /// <summary>
        /// Rewrites the profile columns of a login, but never the login name. The role columns are
        /// recomputed from IdTipoLogin with the same mapping as InsertLogin, so changing the type
        /// also flips those flags.
        /// </summary>
        internal override int UpdateLogin(LoginOperatore loginOperatore)
        {
            int ret;

            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Login SET CodFiscale=:CodFiscale, IdCentro=:IdCentro, "
                + "Disabilitato=:Disabilitato, IdTipoLogin=:IdTipoLogin, Amministratore=:Amministratore, "
                + "IdReparto=:IdReparto, AmmDisCreaUtenti=:AmmDisCreaUtenti, "
                + "Operatore=:Operatore, MedicoMMG=:MedicoMMG, MedicoReparto=:MedicoReparto, Paziente=:Paziente, "
                + "CentroServizi=:CentroServizi, Amministrativo=:Amministrativo, "
                + "IdLoginInput=:IdLoginInput, DataInput=:DataInput, IdPermessiUtente=:IdPermessiUtente, "
                + "Specializzando=:Specializzando ";

                this.AddParameter("CodFiscale", OracleType.NChar, loginOperatore.CodFiscale);
                this.AddParameter("IdCentro", OracleType.Int32, loginOperatore.IdCentro);
                this.AddParameter("Disabilitato", OracleType.Int16, loginOperatore.Disabilitato ? -1 : 0);
                this.AddParameter("IdTipoLogin", OracleType.Int16, loginOperatore.IdTipoLogin);
                this.AddParameter("Amministratore", OracleType.Int16, loginOperatore.Amministratore ? -1 : 0);
                this.AddParameter("IdReparto", OracleType.Int32, loginOperatore.IdReparto);
                this.AddParameter("AmmDisCreaUtenti", OracleType.Int16, loginOperatore.AmmDisCreaUtenti ? -1 : 0);
                this.AddParameter("Operatore", OracleType.Int16, loginOperatore.IdTipoLogin == -3 ? -1 : 0);
                this.AddParameter("MedicoMMG", OracleType.Int16, loginOperatore.IdTipoLogin == -4 ? -1 : 0);
                this.AddParameter("MedicoReparto", OracleType.Int16, (loginOperatore.IdTipoLogin == -2 || loginOperatore.IdTipoLogin == -8) ? -1 : 0);
                this.AddParameter("Paziente", OracleType.Int16, loginOperatore.IdTipoLogin == -5 ? -1 : 0);
                this.AddParameter("CentroServizi", OracleType.Int16, loginOperatore.IdTipoLogin == -6 ? -1 : 0);
                this.AddParameter("Amministrativo", OracleType.Int16, loginOperatore.IdTipoLogin == -7 ? -1 : 0);
                this.AddParameter("IdLoginInput", OracleType.Int32, loginOperatore.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, loginOperatore.DataInput);
                this.AddParameter("IdPermessiUtente", OracleType.Int16, loginOperatore.IdPermessiUtente);
                this.AddParameter("Specializzando", OracleType.Int16, loginOperatore.IdTipoLogin == -8 ? -1 : 0);

                // The password columns change only when Password2 is non-blank; otherwise the
                // stored password and its date stay as they are. A missing DataPassword falls back
                // to 1 January 1900, and a present one loses its time part.
                if (!string.IsNullOrWhiteSpace(loginOperatore.Password2))
                {
                    this.AddParameter("DataPassword", OracleType.DateTime, loginOperatore.DataPassword.HasValue ? loginOperatore.DataPassword.Value.Date : new DateTime(1900, 1, 1));
                    this.AddParameter("Password", OracleType.NVarChar, loginOperatore.Password2);
                    // This fragment starts with a comma and must be appended before the WHERE
                    // below, so the order of the two appends matters.
                    this.Query += ", DataPassword=:DataPassword, Password=:Password ";
                }

                this.AddParameter("IdLogin", OracleType.Int32, loginOperatore.IdLogin);
                this.Query += "WHERE IdLogin = :IdLogin";

                ret = this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdateLogin", x, loginOperatore);
            }

            return ret;
        }

        /// <summary>
        /// Creates the Operatori row linked to loginOperatore.IdLogin. Text parameters carry sizes:
        /// 10 for the codes, 40 for names and address, 20 for the phones, 50 for email and 30 for
        /// Nome, the same as in the operator updates.
        /// </summary>
        internal override int InsertOperatore(LoginOperatore loginOperatore)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO Operatori (IdOper, IdLogin, CodiceEmpam, Codice, " +
                                "Nominativo, Indirizzo, Localita, Telefono, TelCell, email, " +
                                "TipoRapporto, IdLoginInput, DataInput, Cognome, Nome) " +
                                "VALUES (:IdOper, :IdLogin, :CodiceEmpam, :Codice, " +
                                ":Nominativo, :Indirizzo, :Localita, :Telefono, :TelCell, :email, " +
                                ":TipoRapporto, :IdLoginInput, :DataInput, :Cognome, :Nome)";

                this.AddParameter("IdLogin", OracleType.Int32, loginOperatore.IdLogin);
                this.AddParameter("CodiceEmpam", OracleType.NChar, 10, loginOperatore.CodiceEmpam);
                this.AddParameter("Codice", OracleType.NChar, 10, loginOperatore.Codice);
                this.AddParameter("Nominativo", OracleType.NVarChar, 40, loginOperatore.Nominativo);
                this.AddParameter("Indirizzo", OracleType.NVarChar, 40, loginOperatore.Indirizzo);
                this.AddParameter("Localita", OracleType.NVarChar, 40, loginOperatore.Localita);
                this.AddParameter("Telefono", OracleType.NVarChar, 20, loginOperatore.Telefono);
                this.AddParameter("TelCell", OracleType.NVarChar, 20, loginOperatore.TelCell);
                this.AddParameter("email", OracleType.NVarChar, 50, loginOperatore.Email);
                this.AddParameter("TipoRapporto", OracleType.Int16, loginOperatore.TipoRapporto);
                this.AddParameter("IdLoginInput", OracleType.Int32, loginOperatore.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, loginOperatore.DataInput);
                this.AddParameter("Cognome", OracleType.NVarChar, 40, loginOperatore.Cognome);
                this.AddParameter("Nome", OracleType.NVarChar, 30, loginOperatore.Nome);

                // As in InsertLogin, the new IdOper is written back onto the object before it is
                // bound, so callers can read it after the insert.
                loginOperatore.IdOper = this.GetNewId<OracleCommand>("Operatori", "IdOper", null, false);
                this.AddParameter("IdOper", OracleType.Int32, loginOperatore.IdOper);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertOperatore", x, loginOperatore);
            }
        }

        /// <summary>
        /// Updates an operator matched by both IdOper and IdLogin; a mismatched pair affects 0
        /// rows.
        /// </summary>
        internal override int UpdateOperatore(LoginOperatore loginOperatore)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Operatori SET CodiceEmpam = :CodiceEmpam, Codice = :Codice, Nominativo = :Nominativo, Indirizzo = :Indirizzo, " +
                                "Localita = :Localita, Telefono = :Telefono, TelCell = :TelCell, email = :email, " +
                                "TipoRapporto = :TipoRapporto, IdLoginInput = :IdLoginInput, DataInput = :DataInput, Cognome = :Cognome, Nome = :Nome " +
                                "WHERE (IdOper = :IdOper) AND (IdLogin = :IdLogin)";

                this.AddParameter("CodiceEmpam", OracleType.NChar, 10, loginOperatore.CodiceEmpam);
                this.AddParameter("Codice", OracleType.NChar, 10, loginOperatore.Codice);
                this.AddParameter("Nominativo", OracleType.NVarChar, 40, loginOperatore.Nominativo);
                this.AddParameter("Indirizzo", OracleType.NVarChar, 40, loginOperatore.Indirizzo);
                this.AddParameter("Localita", OracleType.NVarChar, 40, loginOperatore.Localita);
                this.AddParameter("Telefono", OracleType.NVarChar, 20, loginOperatore.Telefono);
                this.AddParameter("TelCell", OracleType.NVarChar, 20, loginOperatore.TelCell);
                this.AddParameter("email", OracleType.NVarChar, 50, loginOperatore.Email);
                this.AddParameter("TipoRapporto", OracleType.Int16, loginOperatore.TipoRapporto);
                this.AddParameter("IdLoginInput", OracleType.Int32, loginOperatore.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, loginOperatore.DataInput);
                this.AddParameter("Cognome", OracleType.NVarChar, 40, loginOperatore.Cognome);
                this.AddParameter("Nome", OracleType.NVarChar, 30, loginOperatore.Nome);
                this.AddParameter("IdOper", OracleType.Int32, loginOperatore.IdOper);
                this.AddParameter("IdLogin", OracleType.Int32, loginOperatore.IdLogin);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdateOperatore", x, loginOperatore);
            }
        }

        /// <summary>
        /// Collects every centre a login can use, with its admin flag: the home centre from Login
        /// and the extra centres from LoginCentri. The same :IdLogin is bound once and used in both
        /// halves. UNION removes identical pairs, but a centre listed with different admin flags in
        /// the two tables gives two tuples.
        /// </summary>
        internal override List<Tuple<int, bool>> GetInfoCentriLogin(int idLogin)
        {
            List<Tuple<int,bool>> ret = new List<Tuple<int,bool>>();
            Tuple<int, bool> item = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdCentro, Amministratore FROM Login WHERE IdLogin = :IdLogin UNION SELECT IdCentro, Amministratore FROM LoginCentri WHERE IdLogin = :IdLogin ";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    bool a;

                    while (dr.Read())
                    {
                        a = false;
                        
                        // Rows with a null centre are skipped. A null admin value counts as false
                        // and any nonzero value as true, so Login (5, -1) and LoginCentri (7, 0)
                        // give [(5, true), (7, false)].
                        if (!dr.IsDBNull(0))
                        {
                            if (!dr.IsDBNull(1)) a = Convert.ToInt16(dr[1])==0 ? false : true;

                            item = new Tuple<int, bool>(Convert.ToInt32(dr[0]), a);
                            ret.Add(item);
                        }
                    }
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetInfoCentriLogin", x, idLogin);
            }
        }

        /// <summary>
        /// Returns the home centre of a login, or null when the login is unknown or its IdCentro is
        /// null.
        /// </summary>
        internal override int? GetIdCentroDefaultLogin(int idLogin)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdCentro FROM Login WHERE IdLogin = :IdLogin ";

                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        if (!dr.IsDBNull(0))
                        {
                            return Convert.ToInt32(dr[0]);
                        }
                    }
                }

                // Reached when no row exists or every IdCentro read was null.
                return null;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetIdCentroDefaultLogin", x, idLogin);
            }
        }
        
        /// <summary>
        /// Lists login types with the centres they are linked to, one row per link. The optional
        /// centre test is appended to the LoginTipiCentri ON clause before the Centri join, so it
        /// has to be added at exactly this point in the string. Types without a matching link still
        /// appear, and NVL shows their Centro as 'Tutti i centri'.
        /// </summary>
        internal override List<LoginTipoLista> GetListaLoginTipo(string descrizione, int? idCentro)
        {
            List<LoginTipoLista> ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT lt.IdTipoLogin, lt.Descrizione, c.IdCentro, NVL(c.Descrizione, 'Tutti i centri') Centro " +
                            "FROM LoginTipi lt LEFT JOIN LoginTipiCentri ltc ON ltc.IdTipoLogin = lt.IdTipoLogin ";

                if (idCentro != null)
                {
                    this.Query += " AND ltc.IdCentro = :IdCentro ";

                    this.AddParameter("IdCentro", OracleType.Int32, idCentro);
                }

                this.Query += "LEFT JOIN Centri c ON c.IdCentro = ltc.IdCentro ";

                // A non-blank description becomes an upper-cased prefix pattern; " med" becomes
                // "MED%".
                if (!string.IsNullOrWhiteSpace(descrizione))
                {
                    this.Query += "WHERE UPPER(lt.Descrizione) LIKE :Descrizione ";

                    this.AddParameter("Descrizione", OracleType.NVarChar, descrizione.Trim().ToUpper() + "%");
                }

                this.Query += "ORDER BY lt.Descrizione";

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<LoginTipoLista>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetListaLoginTipo", x, new { descrizione = descrizione, idCentro = idCentro });
            }
        }

        /// <summary>
        /// Lists every centre together with its link to the given type. IdTipoLogin is filled where
        /// LoginTipiCentri has a row for that centre and null otherwise, because the type test sits
        /// in the ON clause.
        /// </summary>
        internal override List<LoginTipoCentro> GetLoginTipoCentro(short idTipoLogin)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT c.IdCentro, c.Descrizione DescrCentro, ltc.IdTipoLogin " +
                                "FROM Centri c LEFT JOIN LoginTipiCentri ltc ON (ltc.IdCentro = c.IdCentro) AND (ltc.IdTipoLogin = :IdTipoLogin) " +
                                "ORDER BY c.Descrizione";

                this.AddParameter("IdTipoLogin", OracleType.Int16, idTipoLogin);

                List<LoginTipoCentro> ret;

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<LoginTipoCentro>(dr);
                }

                return ret;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiOggettiUtente", x, idTipoLogin);
            }
        }

        /// <summary>
        /// Checks whether a description is already in use, ignoring case and surrounding spaces.
        /// When idTipoLogin is given, that type is excluded, so saving a type with its own current
        /// description does not count as a clash.
        /// </summary>
        internal override bool CheckLoginTipoExist(string descrizione, short? idTipoLogin)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT 1 FROM LoginTipi WHERE (UPPER(Descrizione) = :Descrizione)";

                this.AddParameter("Descrizione", OracleType.NVarChar, descrizione.Trim().ToUpper());

                if (idTipoLogin != null)
                {
                    this.Query += " AND (IdTipoLogin <> :IdTipoLogin)";
                    this.AddParameter("IdTipoLogin", OracleType.Int16, idTipoLogin);
                }

                return this.ExecuteScalar() != null;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo CheckLoginExist", x, new { descrizione = descrizione, idTipoLogin = idTipoLogin });
            }
        }

        /// <summary>
        /// Inserts a new login type under a freshly computed id, which is written back onto
        /// loginTipo.
        /// </summary>
        internal override int InsertLoginTipo(LoginTipo loginTipo)
        {
            try
            {
                // The id is computed first because GetNewIdTipoLoginTemplate replaces Query and
                // clears the parameters. ClearCommandParameters then runs again before the insert
                // is built.
                loginTipo.IdTipoLogin = this.GetNewIdTipoLoginTemplate();

                this.ClearCommandParameters();

                this.Query = "INSERT INTO LoginTipi (IdTipoLogin, Descrizione) " +
                                "VALUES (:IdTipoLogin, :Descrizione)";

                this.AddParameter("IdTipoLogin", OracleType.Int16, loginTipo.IdTipoLogin);
                this.AddParameter("Descrizione", OracleType.NVarChar, loginTipo.Descrizione);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertLoginTipo", x, loginTipo);
            }
        }

        /// <summary>
        /// The next type id is MAX(IdTipoLogin) + 1, but never below 1. A maximum of 12 gives 13,
        /// while an empty table (DBNull) or a maximum of 0 or less gives 1.
        /// </summary>
        private short GetNewIdTipoLoginTemplate()
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT MAX(IdTipoLogin) FROM LoginTipi ";

                short idTipoLogin = 0;

                object recordCount = this.ExecuteScalar();

                if (recordCount != null && recordCount != DBNull.Value)
                {
                    idTipoLogin = Convert.ToInt16(recordCount);
                }

                if (idTipoLogin <= 0)
                {
                    idTipoLogin = 1;
                }
                else
                {
                    idTipoLogin++;
                }

                return idTipoLogin;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetNewIdTipoLoginTemplate", x);
            }
        }

        /// <summary>
        /// Changes only the description of the type identified by IdTipoLogin.
        /// </summary>
        internal override int UpdateLoginTipo(LoginTipo loginTipo)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE LoginTipi SET Descrizione = :Descrizione " +
                                "WHERE IdTipoLogin = :IdTipoLogin";

                this.AddParameter("Descrizione", OracleType.NVarChar, loginTipo.Descrizione);
                this.AddParameter("IdTipoLogin", OracleType.Int16, loginTipo.IdTipoLogin);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdateLoginTipo", x, loginTipo);
            }
        }

        /// <summary>
        /// Links a type to a centre. An existing link (Oracle code 1, unique-constraint violation)
        /// counts as success and returns 1, so calling it twice for the same pair does not fail.
        /// Other errors are rethrown.
        /// </summary>
        internal override int InsertLoginTipiCentri(LoginTipoCentro loginTipoCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "INSERT INTO LoginTipiCentri (IdTipoLogin, IdCentro) " +
                            "VALUES (:IdTipoLogin, :IdCentro)";

                this.AddParameter("IdTipoLogin", OracleType.Int16, loginTipoCentro.IdTipoLogin);
                this.AddParameter("IdCentro", OracleType.Int32, loginTipoCentro.IdCentro);
                
                try
                {
                    return this.ExecuteNoQuery();
                }
                catch (ThrownException x)
                {
                    if (x.InnerException is OracleException && ((OracleException)x.InnerException).Code == 1)
                    {
                        return 1;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertLoginTipiCentri", x, loginTipoCentro);
            }

        }

        /// <summary>
        /// Removes one type-centre link and returns the deleted count.
        /// </summary>
        internal override int DeleteLoginTipiCentri(LoginTipoCentro loginTipoCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "DELETE FROM LoginTipiCentri WHERE (IdTipoLogin = :IdTipoLogin) AND (IdCentro = :IdCentro)";

                this.AddParameter("IdTipoLogin", OracleType.Int16, loginTipoCentro.IdTipoLogin);
                this.AddParameter("IdCentro", OracleType.Int32, loginTipoCentro.IdCentro);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo DeleteLoginTipiCentri", x, loginTipoCentro);
            }
        }

        /// <summary>
        /// Prepares the template insert with typed, value-less parameters so
        /// InsertTemplatePermessiUtente can fill and run it repeatedly. It replaces whatever Query
        /// and parameters were set before.
        /// </summary>
        private void SetCommandForInsertTemplatePermessiUtente()
        {
            this.ClearCommandParameters();
            
            this.Query = "INSERT INTO PermessiDatiTemplate (IdTipoLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) "
                            + "VALUES (:IdTipoLogin, :IdPo, :Lettura, :Inserimento, :Modifica, :Eliminazione)";
            
            base.AddParameter("IdTipoLogin", OracleType.Int16);
            base.AddParameter("IdPo", OracleType.Int32);
            base.AddParameter("Lettura", OracleType.Int32);
            base.AddParameter("Inserimento", OracleType.Int32);
            base.AddParameter("Modifica", OracleType.Int32);
            base.AddParameter("Eliminazione", OracleType.Int32);

        }

        /// <summary>
        /// Fills and executes the template insert. With setCommand false it assumes
        /// SetCommandForInsertTemplatePermessiUtente prepared the command and nothing has changed
        /// it since. The IdTipoLogin parameter takes permessoDatoOggetto.IdLogin, so that property
        /// carries the type id here.
        /// </summary>
        private int InsertTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto, bool setCommand)
        {
            try
            {
                if (setCommand)
                {
                    this.SetCommandForInsertTemplatePermessiUtente();
                }

                base.SetParameterValue("IdTipoLogin", permessoDatoOggetto.IdLogin);
                base.SetParameterValue("IdPO", permessoDatoOggetto.IdPo);                
                base.SetParameterValue("Lettura", Convert.ToBoolean(permessoDatoOggetto.Lettura) ? -1 : 0);
                base.SetParameterValue("Inserimento", Convert.ToBoolean(permessoDatoOggetto.Inserimento) ? -1 : 0);
                base.SetParameterValue("Modifica", Convert.ToBoolean(permessoDatoOggetto.Modifica) ? -1 : 0);
                base.SetParameterValue("Eliminazione", Convert.ToBoolean(permessoDatoOggetto.Eliminazione) ? -1 : 0);          

                try
                {
                    return base.ExecuteNoQuery();
                }
                catch (ThrownException x)
                {
                    // A duplicate template row (Oracle code 1) returns 1 as if it had been
                    // inserted, so batch totals count it.
                    if (x.InnerException is OracleException && ((OracleException)x.InnerException).Code == 1)
                    {
                        return 1;
                    }
                    else
                    {
                        throw;
                    }
                }

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertTemplatePermessiUtente", x, new { permessoDatoOggetto = permessoDatoOggetto, setCommand = setCommand });
            }
        }

        /// <summary>
        /// Single insert: passing true makes the private overload prepare the command itself.
        /// </summary>
        internal override int InsertTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto)
        {
            try
            {   
                return this.InsertTemplatePermessiUtente(permessoDatoOggetto, true);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertTemplatePermessiUtente", x, permessoDatoOggetto);
            }

        }

        /// <summary>
        /// Prepares the command once, then inserts each entry with setCommand false and sums the
        /// results. Duplicates return 1, so three entries of which one already exists give 3, where
        /// InsertPermessiUtente on a list would give 2. Any other error stops the loop.
        /// </summary>
        internal override int InsertTemplatePermessiUtente(List<PermessoDatoOggetto> listaPermessi)
        {
            
            int r = 0;
            
            try
            {
                this.SetCommandForInsertTemplatePermessiUtente();

                foreach (PermessoDatoOggetto permessoDatoOggetto in listaPermessi)
                {                    
                    r += this.InsertTemplatePermessiUtente(permessoDatoOggetto, false);                    
                }

                return r;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo InsertTemplatePermessiUtente", x, listaPermessi);
            }

        }

        /// <summary>
        /// Lists all permission objects with one type's template flags, null where the template has
        /// no row. IdScheda is not selected here.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiDatiTemplate(short idTipoLogin)
        {
            List<PermessoDatoOggetto> ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT po.IdPo, pd.Lettura, pd.Inserimento, pd.Modifica, pd.Eliminazione, "
                                + "po.Modulo, po.Oggetto "
                                + "FROM PermessiOggetti po "
                                + "LEFT JOIN PermessiDatiTemplate pd ON (pd.IdPo = po.IdPo) AND (pd.IdTipoLogin = :IdTipoLogin) "
                                + "ORDER BY po.Modulo, po.Oggetto";

                this.AddParameter("IdTipoLogin", OracleType.Int16, idTipoLogin);

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<PermessoDatoOggetto>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiDatiTemplate", x, idTipoLogin);
            }
        }

        /// <summary>
        /// Declares the parameters, then sets their values in a second step, with the same effect
        /// as AddParameter with a value. IdTipoLogin again comes from permessoDatoOggetto.IdLogin.
        /// It returns 0 when the template has no row for that object and does not insert one.
        /// </summary>
        internal override int UpdateTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE PermessiDatiTemplate "
                                + "SET Lettura = :Lettura, Inserimento = :Inserimento, Modifica = :Modifica, Eliminazione = :Eliminazione "
                                + "WHERE (IdTipoLogin = :IdTipoLogin) AND (IdPo = :IdPo)";                

                this.AddParameter("IdTipoLogin", OracleType.Int16);
                this.AddParameter("IdPo", OracleType.Int32);
                this.AddParameter("Lettura", OracleType.Int32);
                this.AddParameter("Inserimento", OracleType.Int32);
                this.AddParameter("Modifica", OracleType.Int32);
                this.AddParameter("Eliminazione", OracleType.Int32);

                this.SetParameterValue("Lettura", Convert.ToBoolean(permessoDatoOggetto.Lettura) ? -1 : 0);
                this.SetParameterValue("Inserimento", Convert.ToBoolean(permessoDatoOggetto.Inserimento) ? -1 : 0);
                this.SetParameterValue("Modifica", Convert.ToBoolean(permessoDatoOggetto.Modifica) ? -1 : 0);
                this.SetParameterValue("Eliminazione", Convert.ToBoolean(permessoDatoOggetto.Eliminazione) ? -1 : 0);
                this.SetParameterValue("IdTipoLogin", permessoDatoOggetto.IdLogin);
                this.SetParameterValue("IdPO", permessoDatoOggetto.IdPo);

                return this.ExecuteNoQuery();

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdateTemplatePermessiUtente", x, permessoDatoOggetto);
            }
        }

        /// <summary>
        /// Reads a type's template rows into PermessoDatoExt. The IdTipoLogin column is aliased as
        /// IdLogin, so that property holds the type id rather than a login id.
        /// </summary>
        internal override List<PermessoDatoExt> GetPermessiDatiTemplateUtente(short idTipoLogin)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdTipoLogin IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione "
                                + "FROM PermessiDatiTemplate WHERE IdTipoLogin = :IdTipoLogin";

                this.AddParameter("IdTipoLogin", OracleType.Int16, idTipoLogin);

                List<PermessoDatoExt> ret;

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<PermessoDatoExt>(dr);
                }

                return ret;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetPermessiDatiTemplateUtente", x,idTipoLogin);
            }

        }

        /// <summary>
        /// Returns types with no centre link at all (first half, IdCentro null) together with types
        /// linked to centres (second half). With idCentro set, the second half keeps only links to
        /// that centre; with null it keeps every link, one row per centre. For example, type 1
        /// unlinked and type 2 linked to centres 3 and 4, with idCentro 3, give (1, null) and (2,
        /// 3).
        /// </summary>
        internal override List<LoginTipo> GetListaLoginTipo(int? idCentro)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT lt.IdTipoLogin, lt.Descrizione, ltc.IdCentro " +
                            "FROM LoginTipi lt LEFT JOIN LoginTipiCentri ltc ON ltc.IdTipoLogin = lt.IdTipoLogin " +
                            "WHERE ltc.IdTipoLogin is null and ltc.IdCentro is null " +
                            "UNION " +
                            "SELECT lt.IdTipoLogin, lt.Descrizione, ltc.IdCentro " +
                            "FROM LoginTipi lt INNER JOIN LoginTipiCentri ltc ON ltc.IdTipoLogin = lt.IdTipoLogin ";

                if (idCentro != null)
                {
                    this.Query += "WHERE ltc.IdCentro = :IdCentro ";

                    this.AddParameter("IdCentro", OracleType.Int32, idCentro);
                }
                
                List<LoginTipo> ret;

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<LoginTipo>(dr);
                }

                return ret;

            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetListaLoginTipo", x, idCentro);
            }
        }

        /// <summary>
        /// Sets or clears the disabled flag on the main login row (-1 disabled, 0 enabled) and
        /// records who made the change and when, by the server clock. Rows in LoginCentri are not
        /// touched here.
        /// </summary>
        internal override int AbilitaDisabilitaLogin(int idLogin, bool disabilitato, int idLoginInput)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Login SET Disabilitato=:Disabilitato, IdLoginInput=:IdLoginInput, DataInput=:DataInput WHERE IdLogin=:IdLogin";

                this.AddParameter("Disabilitato", OracleType.Int16, disabilitato ? -1 : 0);
                this.AddParameter("IdLoginInput", OracleType.Int32, idLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, DateTime.Now);
                this.AddParameter("IdLogin", OracleType.Int32, idLogin);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo AbilitaDisabilitaUtente", x, new { idLogin, disabilitato, idLoginInput });
            }
        }

        /// <summary>
        /// Same change, limited to one centre's LoginCentri row.
        /// </summary>
        internal override int AbilitaDisabilitaLoginCentro(int idLogin, int idCentro, bool disabilitato, int idLoginInput)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE LoginCentri SET Disabilitato=:Disabilitato, IdLoginInput=:IdLoginInput, DataInput=:DataInput WHERE IdLogin=:IdLogin AND IdCentro=:IdCentro";

                this.AddParameter("Disabilitato", OracleType.Int16, disabilitato ? -1 : 0);
                this.AddParameter("IdLoginInput", OracleType.Int32, idLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, DateTime.Now);
                this.AddParameter("IdLogin", OracleType.Int32, idLogin);
                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo AbilitaDisabilitaLoginCentro", x, new { idLogin, idCentro, disabilitato, idLoginInput });
            }
        }

        /// <summary>
        /// Reads the whole Login row into LoginUtenteDB. The command is prepared before the try, so
        /// only the read itself is wrapped in a ThrownException.
        /// </summary>
        internal override LoginUtenteDB GetLogin(int idLogin)
        {
            this.ClearCommandParameters();

            this.Query = "SELECT * FROM Login WHERE IdLogin = :IdLogin";

            this.AddParameter("IdLogin", OracleType.Int32, idLogin);

            try
            {
                return this.GetSingleEntity<LoginUtenteDB>(this.Query);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura deli dati login", ex, idLogin);
            }
        }

        internal override Operator GetOperator(int idLogin)
        {
            this.ClearCommandParameters();

            // Oracle assigns ROWNUM before ORDER BY at the same level, so the sort is done in the
            // subquery. The outer filter then keeps the operator with the lowest IdOper, and a
            // login with several operators returns only that one.
            this.Query = "SELECT * FROM (SELECT * FROM Operatori WHERE IdLogin = :IdLogin ORDER BY IdOper ASC) WHERE ROWNUM <= 1";

            this.AddParameter("IdLogin", OracleType.Int32, idLogin);

            try
            {
                return this.GetSingleEntity<Operator>(this.Query);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura deli dati operatore", ex, idLogin);
            }
        }

        /// <summary>
        /// Profile update that works from a LoginUtenteDB. Disabilitato, Amministratore and
        /// AmmDisCreaUtenti are bound as given, without the -1/0 conversion used elsewhere. Unlike
        /// UpdateLogin, MedicoReparto is set only for type -2 and Specializzando is not written.
        /// </summary>
        internal override int EditLogin(LoginUtenteDB LoginUtenteDB, bool withLDAP)
        {
            int ret;

            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Login SET CodFiscale=:CodFiscale, IdCentro=:IdCentro, "
                + "Disabilitato=:Disabilitato, IdTipoLogin=:IdTipoLogin, Amministratore=:Amministratore, "
                + "IdReparto=:IdReparto, AmmDisCreaUtenti=:AmmDisCreaUtenti, "
                + "Operatore=:Operatore, MedicoMMG=:MedicoMMG, MedicoReparto=:MedicoReparto, Paziente=:Paziente, "
                + "CentroServizi=:CentroServizi, Amministrativo=:Amministrativo, "
                + "IdLoginInput=:IdLoginInput, DataInput=:DataInput, IdPermessiUtente=:IdPermessiUtente ";

                this.AddParameter("CodFiscale", OracleType.NChar, LoginUtenteDB.CodFiscale);
                this.AddParameter("IdCentro", OracleType.Int32, LoginUtenteDB.IdCentro);
                this.AddParameter("Disabilitato", OracleType.Int16, LoginUtenteDB.Disabilitato);
                this.AddParameter("IdTipoLogin", OracleType.Int16, LoginUtenteDB.IdTipoLogin);
                this.AddParameter("Amministratore", OracleType.Int16, LoginUtenteDB.Amministratore);
                this.AddParameter("IdReparto", OracleType.Int32, LoginUtenteDB.IdReparto);
                this.AddParameter("AmmDisCreaUtenti", OracleType.Int16, LoginUtenteDB.AmmDisCreaUtenti);
                this.AddParameter("Operatore", OracleType.Int16, LoginUtenteDB.IdTipoLogin == -3 ? -1 : 0);
                this.AddParameter("MedicoMMG", OracleType.Int16, LoginUtenteDB.IdTipoLogin == -4 ? -1 : 0);
                this.AddParameter("MedicoReparto", OracleType.Int16, LoginUtenteDB.IdTipoLogin == -2 ? -1 : 0);
                this.AddParameter("Paziente", OracleType.Int16, LoginUtenteDB.IdTipoLogin == -5 ? -1 : 0);
                this.AddParameter("CentroServizi", OracleType.Int16, LoginUtenteDB.IdTipoLogin == -6 ? -1 : 0);
                this.AddParameter("Amministrativo", OracleType.Int16, LoginUtenteDB.IdTipoLogin == -7 ? -1 : 0);
                this.AddParameter("IdLoginInput", OracleType.Int32, LoginUtenteDB.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, LoginUtenteDB.DataInput);
                this.AddParameter("IdPermessiUtente", OracleType.Int16, LoginUtenteDB.IdPermessiUtente);

                // The password columns change only when Password2 is non-blank. The new value goes
                // to the Password column under the name NewPassword, which keeps it apart from
                // CurrentPassword below.
                if (!string.IsNullOrWhiteSpace(LoginUtenteDB.Password2))
                {
                    this.AddParameter("DataPassword", OracleType.DateTime, LoginUtenteDB.DataPassword);
                    this.AddParameter("NewPassword", OracleType.NVarChar, LoginUtenteDB.Password2);
                    this.Query += ", DataPassword=:DataPassword, Password=:NewPassword ";
                }

                this.AddParameter("IdLogin", OracleType.Int32, LoginUtenteDB.IdLogin);

                // Without withLDAP the WHERE also requires the stored Password to equal
                // LoginUtenteDB.Password, so a wrong current password updates nothing and the
                // method returns 0. With withLDAP only the id is checked.
                if (withLDAP)
                {
                    this.Query += "WHERE IdLogin = :IdLogin";
                }
                else
                {
                    this.AddParameter("CurrentPassword", OracleType.NVarChar, LoginUtenteDB.Password);
                    this.Query += "WHERE IdLogin = :IdLogin AND Password = :CurrentPassword";
                }

                ret = this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo UpdateLogin", x, LoginUtenteDB);
            }

            return ret;
        }

        /// <summary>
        /// Same update as UpdateOperatore, read from an Operator entity; both ids must match.
        /// </summary>
        internal override int EditOperator(Operator Operator)
        {
            try
            {
                this.ClearCommandParameters();

                this.Query = "UPDATE Operatori SET CodiceEmpam = :CodiceEmpam, Codice = :Codice, Nominativo = :Nominativo, Indirizzo = :Indirizzo, " +
                                "Localita = :Localita, Telefono = :Telefono, TelCell = :TelCell, email = :email, " +
                                "TipoRapporto = :TipoRapporto, IdLoginInput = :IdLoginInput, DataInput = :DataInput, Cognome = :Cognome, Nome = :Nome " +
                                "WHERE (IdOper = :IdOper) AND (IdLogin = :IdLogin)";

                this.AddParameter("CodiceEmpam", OracleType.NChar, 10, Operator.CodiceEmpam);
                this.AddParameter("Codice", OracleType.NChar, 10, Operator.Codice);
                this.AddParameter("Nominativo", OracleType.NVarChar, 40, Operator.Nominativo);
                this.AddParameter("Indirizzo", OracleType.NVarChar, 40, Operator.Indirizzo);
                this.AddParameter("Localita", OracleType.NVarChar, 40, Operator.Localita);
                this.AddParameter("Telefono", OracleType.NVarChar, 20, Operator.Telefono);
                this.AddParameter("TelCell", OracleType.NVarChar, 20, Operator.TelCell);
                this.AddParameter("email", OracleType.NVarChar, 50, Operator.email);
                this.AddParameter("TipoRapporto", OracleType.Int16, Operator.TipoRapporto);
                this.AddParameter("IdLoginInput", OracleType.Int32, Operator.IdLoginInput);
                this.AddParameter("DataInput", OracleType.DateTime, Operator.DataInput);
                this.AddParameter("Cognome", OracleType.NVarChar, 40, Operator.Cognome);
                this.AddParameter("Nome", OracleType.NVarChar, 30, Operator.Nome);
                this.AddParameter("IdOper", OracleType.Int32, Operator.IdOper);
                this.AddParameter("IdLogin", OracleType.Int32, Operator.IdLogin);

                return this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nell'aggiornamento dell'utente operatore", x, Operator);
            }
        }

        /// <summary>
        /// Reads every Operatori row, with no filter, into UtenteBase objects.
        /// </summary>
        internal override List<UtenteBase> GetUtenti()
        {
            this.ClearCommandParameters();

            this.Query = "SELECT * FROM Operatori ";

            try
            {
                return this.GetAllEntities<UtenteBase>(this.Query);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura degli utenti", ex);
            }
        }

        internal override List<Centro> GetCentri()
        {
            this.ClearCommandParameters();

            // The LEFT JOIN keeps centres without a Comuni match, with null CodComune and CodReg;
            // results are sorted by description.
            this.Query = "SELECT IdCentro, Descrizione, TestoRTF, CodComune, CodReg " +
                            "FROM Centri " +
                            "LEFT JOIN Comuni ON Centri.IDComune=Comuni.IDComune " +
                            "ORDER BY Descrizione";

            try
            {
                return base.GetAllEntities<Centro>(this.Query);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura dei centri", ex);
            }
        }

        /// <summary>
        /// Returns the module settings that apply to a centre: rows stored for centre 0 plus rows
        /// for the given centre, leaving out any with IdScelta 0. A centre 0 row and a
        /// centre-specific row for the same IdFunzione are both returned, and the list does not
        /// choose between them. Text values are trimmed, and null columns leave the property at its
        /// default.
        /// </summary>
        internal override List<ImpostazioneModulo> GetImpostazioniModulo(int idCentro)
        {
            List<ImpostazioneModulo> ret = new List<ImpostazioneModulo>();
            ImpostazioneModulo item = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdFunzione, IdScelta, ValoreStr, Testo, IdCentro FROM ImpostazioniModuli WHERE (IdCentro = 0 OR IdCentro = :IdCentro) AND (IdScelta <> 0)";

                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                using (var dr = this.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        item = new ImpostazioneModulo();
                        item.IdFunzione = Convert.ToInt16(dr["IdFunzione"]);
                        item.IdScelta = Convert.ToInt16(dr["IdScelta"]);
                        if (!dr.IsDBNull(dr.GetOrdinal("ValoreStr"))) item.ValoreStr = dr["ValoreStr"].ToString().Trim();
                        if (!dr.IsDBNull(dr.GetOrdinal("Testo"))) item.Testo = dr["Testo"].ToString().Trim();
                        if (!dr.IsDBNull(dr.GetOrdinal("IdCentro"))) item.IdCentro = Convert.ToInt32(dr["IdCentro"]);

                        ret.Add(item);
                    }
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura delle impostazioni modulo", ex);
            }
        }

        /// <summary>
        /// Overwrites the login's note. Setup happens outside the try, so only execution errors are
        /// wrapped.
        /// </summary>
        internal override int UpdateNoteUtenteLogin(int idLogin, string nota)
        {
            int ret = 0;

            this.ClearCommandParameters();

            this.Query = "UPDATE Login SET Note = :Note WHERE IdLogin = :IdLogin";

            this.AddParameter("Note", OracleType.NVarChar, nota);
            this.AddParameter("IdLogin", OracleType.Int32, idLogin);

            try
            {
                ret = this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante l'update della nota", ex);
            }

            return ret;
        }

        /// <summary>
        /// Reads the score row of one centre.
        /// </summary>
        internal override ScoreQCentro GetScoreQCentro(int IdCentro)
        {
            this.ClearCommandParameters();

            this.Query = "SELECT IdCentro, ScoreQAttuale, DataCalcoloScoreQ, ScoreQAnnoPrec, AnnoPrec, IdLoginInput, DataInput FROM ScoreQCentro WHERE IdCentro = :IdCentro";

            this.AddParameter("IdCentro", OracleType.Int32, IdCentro);

            try
            {
                return this.GetSingleEntity<ScoreQCentro>(this.Query);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante il recupero dello scoreQ del centro", ex, IdCentro);
            }
        }

        /// <summary>
        /// Both the RTF and the plain-text headers are bound as Clob, the Oracle large-object type,
        /// so long texts can be passed.
        /// </summary>
        internal override int UpdateIntestazioneCentro(int idCentro, string intestazioneRtf, string intestazioneText)
        {
            int ret = 0;

            this.ClearCommandParameters();

            this.Query = "UPDATE Centri SET testoRTF = :IntestazioneRtf, Testo = :IntestazioneText WHERE IdCentro = :IdCentro";

            this.AddParameter("IntestazioneRtf", OracleType.Clob, intestazioneRtf);
            this.AddParameter("IntestazioneText", OracleType.Clob, intestazioneText);
            this.AddParameter("IdCentro", OracleType.Int32, idCentro);

            try
            {
                ret = this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante l'update dell'inestazione del centro", ex, idCentro);
            }

            return ret;
        }

        /// <summary>
        /// Same name lookup as GetUtenteLogin, but it returns every matching row instead of one and
        /// does not select Password2. Because of the joins, a login with two operator rows or two
        /// matching RepartiEventi rows gives more than one entry.
        /// </summary>
        internal override List<Utente> GetListaUtenteLogin(string userName)
        {
            List<Utente> ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT l.IdLogin, l.Login, l.Password, l.DataPassword, l.CodFiscale, l.IdReparto, l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.AmmDisCreaUtenti, l.IdPermessiUtente, l.Note, o.IdOper, o.Nominativo, o.Cognome, o.Nome, o.Codice, re.EventiAbilitati "
                                + "FROM Login l "
                                + "LEFT OUTER JOIN Operatori o ON l.IdLogin = o.IdLogin "
                                + "LEFT OUTER JOIN RepartiEventi re ON l.IdReparto = re.IdReparto AND l.IdTipoLogin = re.IdTipoLogin "
                                + "WHERE (UPPER(l.Login) = :Login)";

                this.AddParameter("Login", OracleType.NVarChar, userName.ToUpper().Trim());

                using (DbDataReader dr = this.ExecuteReader())
                {
                    ret = base.GetAllEntities<Utente>(dr);
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw new ThrownException("Errore nel metodo GetListaUtenteLogin", x, new { userName });
            }
        }

        /// <summary>
        /// Reads one setting for a function, from centre 0 or the given centre, and returns null
        /// when nothing matches. Only the first row read is used, and with no ORDER BY the query
        /// does not fix which of the two comes first. Rows with IdScelta 0 are not excluded here,
        /// unlike in the list versions.
        /// </summary>
        internal override ImpostazioneModulo GetImpostazioneModulo(int idCentro, short idFunzione)
        {
            ImpostazioneModulo ret = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdFunzione, IdScelta, ValoreStr, Testo, IdCentro FROM ImpostazioniModuli WHERE (IdFunzione=:IdFunzione) AND (IdCentro = 0 OR IdCentro = :IdCentro)";

                this.AddParameter("IdFunzione", OracleType.Int16, idFunzione);
                this.AddParameter("IdCentro", OracleType.Int32, idCentro);

                using (var dr = this.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        ret = new ImpostazioneModulo();
                        ret.IdFunzione = Convert.ToInt16(dr["IdFunzione"]);
                        ret.IdScelta = Convert.ToInt16(dr["IdScelta"]);
                        if (!dr.IsDBNull(dr.GetOrdinal("ValoreStr"))) ret.ValoreStr = dr["ValoreStr"].ToString().Trim();
                        if (!dr.IsDBNull(dr.GetOrdinal("Testo"))) ret.Testo = dr["Testo"].ToString().Trim();
                        if (!dr.IsDBNull(dr.GetOrdinal("IdCentro"))) ret.IdCentro = Convert.ToInt32(dr["IdCentro"]);
                    }

                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura delle impostazioni modulo", ex);
            }
        }

        /// <summary>
        /// The Id comes from the Oracle sequence PK_LogAttivitaUtenti through nextVal inside the
        /// INSERT, so no id is read back into attivita.
        /// </summary>
        internal override int AddLogAttivitaUtenti(LogAttivitaUtenti attivita)
        {
            int ret = 0;

            this.ClearCommandParameters();

            this.Query = "INSERT INTO LogAttivitaUtenti (Id, IdLogin, IdCentro, Data, TipoAttivita, IndirizzoIP, SistemaOperativo) "
            + "VALUES (PK_LogAttivitaUtenti.nextVal, :IdLogin, :IdCentro, :Data, :TipoAttivita, :IndirizzoIP, :SistemaOperativo)";

            this.AddParameter("IdLogin", OracleType.Int32, attivita.IdLogin);
            this.AddParameter("IdCentro", OracleType.Int32, attivita.IdCentro);
            this.AddParameter("Data", OracleType.DateTime, attivita.Data);
            this.AddParameter("TipoAttivita", OracleType.Int32, attivita.TipoAttivita);
            this.AddParameter("IndirizzoIP", OracleType.NVarChar, attivita.IndirizzoIP);
            this.AddParameter("SistemaOperativo", OracleType.NVarChar, attivita.SistemaOperativo);

            try
            {
                ret = this.ExecuteNoQuery();
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante l'inserimento dell'attività nel log", ex, attivita);
            }

            return ret;
        }

        /// <summary>
        /// Returns one function's settings for all centres, IdScelta 0 excluded. IdFunzione is
        /// copied from the argument rather than read from the row.
        /// </summary>
        internal override List<ImpostazioneModulo> GetImpostazioniModuloByIdFunzione(short idFunzione)
        {
            List<ImpostazioneModulo> ret = new List<ImpostazioneModulo>();
            ImpostazioneModulo item = null;

            try
            {
                this.ClearCommandParameters();

                this.Query = "SELECT IdFunzione, IdScelta, ValoreStr, Testo, IdCentro FROM ImpostazioniModuli WHERE (IdFunzione = :IdFunzione) AND (IdScelta <> 0)";

                this.AddParameter("IdFunzione", OracleType.Int16, idFunzione);

                using (var dr = this.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        item = new ImpostazioneModulo();
                        item.IdFunzione = idFunzione;
                        item.IdScelta = Convert.ToInt16(dr["IdScelta"]);
                        if (!dr.IsDBNull(dr.GetOrdinal("ValoreStr"))) item.ValoreStr = dr["ValoreStr"].ToString().Trim();
                        if (!dr.IsDBNull(dr.GetOrdinal("Testo"))) item.Testo = dr["Testo"].ToString().Trim();
                        if (!dr.IsDBNull(dr.GetOrdinal("IdCentro"))) item.IdCentro = Convert.ToInt32(dr["IdCentro"]);

                        ret.Add(item);
                    }
                }

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura delle impostazioni modulo", ex);
            }
        }

        /// <summary>
        /// Disables a login by exact name, case-sensitive since no UPPER is applied, and then its
        /// per-centre rows. There is no try/catch here, so errors leave the method as the base
        /// raises them.
        /// </summary>
        internal override int DisabilitaUtenteLDAPlus(string login)
        {
            int ret = 0;

            this.ClearCommandParameters();

            this.Query = "UPDATE Login SET Disabilitato = -1 WHERE (Login = :Login)";

            this.AddParameter("Login", OracleType.VarChar, login);

            ret = this.ExecuteNoQuery();

            if (ret > 0)
            {
                // Parameters are not cleared between the two statements, so this one reuses the
                // :Login value bound above. It runs only if the first update matched a row, and
                // its count is not added to the result.
                this.Query = "UPDATE LoginCentri SET Disabilitato = -1 WHERE (IdLogin IN (SELECT IdLogin FROM Login WHERE (Login = :Login)))";

                this.ExecuteNoQuery();
            }            

            return ret;
        }

        /// <summary>
        /// Maps home centre to login id for every login with exactly this name. Rows with a null
        /// centre are skipped, and for a repeated centre the first login read is kept. For example,
        /// rows (IdLogin 3, centre 10), (4, 10) and (5, null) give {10: 3}.
        /// </summary>
        internal override Dictionary<int, int> VerificaLoginLDAPPlus(string login)
        {
            this.ClearCommandParameters();

            this.Query = "SELECT l.IdLogin, l.IDCentro FROM Login l WHERE (l.Login = :Login)";

            this.AddParameter("Login", OracleType.VarChar, login);

            Dictionary<int, int> ret = new Dictionary<int, int>();
            int idc = 0;
            int idl = 0;

            using (var dr = this.ExecuteReader())
            {
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        if (dr["IDCentro"] != DBNull.Value)
                        {
                            idc = Convert.ToInt32(dr["IDCentro"]);

                            if (!ret.ContainsKey(idc))
                            {
                                idl = Convert.ToInt32(dr["IdLogin"]);
                                ret.Add(idc, idl);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Only IdLogin and IdOper are selected, so the other properties of the result are not
        /// filled by this query; there is no error wrapping.
        /// </summary>
        internal override LoginOperatore GetLoginOperatoreLDAPPlus(int idLogin)
        {
            LoginOperatore ret = null;

            this.ClearCommandParameters();

            this.Query = "SELECT o.IdLogin, o.IdOper FROM Operatori o WHERE (o.IdLogin = :IdLogin)";

            this.AddParameter("IdLogin", OracleType.Int32, 4, idLogin);

            using (var dr = this.ExecuteReader())
            {
                ret = base.GetSingleEntity<LoginOperatore>(dr);
            }

            return ret;
        }

        /// <summary>
        /// Same columns as GetUtenteLogin plus sUserAuth and Specializzando, filtered by id only;
        /// unlike GetUtenteLogin it has no error wrapping.
        /// </summary>
        internal override Utente GetUtenteLoginLDAPPlus(int idLogin)
        {
           Utente ret = null;

            this.ClearCommandParameters();

            this.Query = "SELECT l.IdLogin, l.Login, l.Password, l.Password2, l.DataPassword, l.CodFiscale, l.IdReparto, l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.AmmDisCreaUtenti, l.IdPermessiUtente, l.Note, l.sUserAuth, l.Specializzando, o.IdOper, o.Nominativo, o.Cognome, o.Nome, o.Codice, re.EventiAbilitati "
                                + "FROM Login l "
                                + "LEFT OUTER JOIN Operatori o ON l.IdLogin = o.IdLogin "
                                + "LEFT OUTER JOIN RepartiEventi re ON l.IdReparto = re.IdReparto AND l.IdTipoLogin = re.IdTipoLogin "
                                + "WHERE (l.IdLogin = :IdLogin)";

            this.AddParameter("IdLogin", OracleType.Int32, 4, idLogin);

            using (DbDataReader dr = this.ExecuteReader())
            {
                ret = base.GetSingleEntity<Utente>(dr);
            }

            return ret;
        }
        #endregion

        #endregion
    }
}
