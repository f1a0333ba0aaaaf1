/*
 * Reads and writes SQL Server rows for logins, their operator records, per-centre access, data
 * permissions, login types with their permission templates, module settings and an activity log.
 * Each method works on the query text and parameter collection inherited from ADOUtenti: it clears
 * the parameters, assigns Query, adds named parameters and then calls ExecuteScalar, ExecuteReader
 * or ExecuteNoQuery, so one instance must not run two of these methods at once. Boolean flags are
 * written as -1 for true and 0 for false, and the role columns of Login are derived from
 * IdTipoLogin. Most methods pass a ThrownException through untouched and wrap any other exception
 * in a new ThrownException carrying a message and the call arguments. Bulk inserts reuse one
 * prepared command and skip rows rejected with SQL Server error 2627.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.Models;


namespace SymeNix.FENLEVEL.Medici.ServerComponents.Utenti.ADOModels
{
    /// <summary>
    /// SQL Server implementation of the ADOUtenti overrides. Both constructors fix the engine type
    /// to DBEngineType.SQLServer and differ only in whether a connection string is handed to the
    /// base class.
    /// </summary>
    public class SQLUtenti : ADOUtenti
    {
        public SQLUtenti()
            : base(DBEngineType.SQLServer) { }

        public SQLUtenti(string ConnectionString)
            : base(ConnectionString, DBEngineType.SQLServer) { }

        /// <summary>
        /// Looks up the numeric id for an exact login name. ExecuteScalar yields null when no row
        /// matches and DBNull when the column is null, and both give a null result, so callers
        /// treat null as an unknown login. The name is not trimmed here, unlike
        /// GetUtenteLogin(string) and CheckLoginExist, so surrounding spaces make this lookup miss
        /// where those succeed.
        /// </summary>
        internal override int? GetIdLogin(string userName)
        {
            int? idLogin = null;
            try
            {
                // Every method starts with this call because the parameter collection belongs to
                // the shared base-class command and would otherwise still carry the parameters of
                // the previous call.
                ClearCommandParameters();
                Query = "SELECT IdLogin FROM Login WHERE Login=@Login";
                AddParameter("Login", SqlDbType.NVarChar, userName);

                object oIdLogin = ExecuteScalar();
                // Both tests are needed: a missing row gives null and a NULL column gives
                // DBNull.Value, and Convert.ToInt32 is reached only for a real value.
                if (oIdLogin != null && oIdLogin != DBNull.Value)
                {
                    idLogin = Convert.ToInt32(oIdLogin);
                }
                return idLogin;
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetIdLogin", ex, userName); }
        }

        /// <summary>
        /// Selects a user by id. The null name routes the private overload to its id branch.
        /// </summary>
        internal override Utente GetUtenteLogin(int idLogin)
        {
            return GetUtenteLogin(idLogin, null);
        }

        /// <summary>
        /// Selects a user by login name. The null id routes the private overload to its name
        /// branch, where the name is trimmed.
        /// </summary>
        internal override Utente GetUtenteLogin(string userName)
        {
            return GetUtenteLogin(null, userName);
        }

        /// <summary>
        /// Builds one query for both lookups. The base SELECT joins Login to Operatori, and to
        /// RepartiEventi matched on both department and login type, with LEFT OUTER JOINs, so a
        /// login with no operator or no event row is still returned with nulls in those columns.
        /// The WHERE clause is appended after the joins and chosen by idLogin.HasValue, so if both
        /// arguments were given the id wins and the name is ignored.
        /// </summary>
        private Utente GetUtenteLogin(int? idLogin, string userName)
        {
            Utente utente = null;
            try
            {
                ClearCommandParameters();
                // The alias IDCentro IdCentro renames the column in the result set. The trailing
                // space at the end of the last fragment keeps the appended WHERE apart from the
                // join condition.
                Query = "SELECT l.IdLogin, l.Login, l.Password, l.Password2, l.DataPassword, l.CodFiscale, l.IdReparto, " +
                        "l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.AmmDisCreaUtenti, " +
                        "l.IdPermessiUtente, l.Note, o.IdOper, o.Nominativo, o.Cognome, o.Nome, o.Codice, " +
                        "re.EventiAbilitati " +
                        "FROM Login l    " +
                        "LEFT OUTER JOIN Operatori o ON l.IdLogin = o.IdLogin " +
                        "LEFT OUTER JOIN RepartiEventi re ON l.IdReparto = re.IdReparto AND l.IdTipoLogin = re.IdTipoLogin ";
                // Example: idLogin 42 ends the query in WHERE (l.IdLogin = @IdLogin) with @IdLogin
                // bound to 42. A null id with userName " admin " ends it in WHERE (l.Login =
                // @Login) with @Login bound to "admin".
                if (idLogin.HasValue)
                {
                    Query += "WHERE (l.IdLogin = @IdLogin)";
                    AddParameter("IdLogin", SqlDbType.Int, idLogin);
                }
                else
                {
                    Query += "WHERE (l.Login = @Login)";
                    // A null userName in this branch makes Trim throw a NullReferenceException,
                    // which the generic catch wraps in a ThrownException carrying both arguments.
                    AddParameter("Login", SqlDbType.NVarChar, userName.Trim());
                }

                // The reader is disposed by the using block once GetSingleEntity has mapped it,
                // before the result is returned.
                using (DbDataReader reader = ExecuteReader())
                {
                    utente = GetSingleEntity<Utente>(reader);
                }
                return utente;
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetUtenteLogin", ex, new { idLogin, userName }); }
        }

        /// <summary>
        /// Fetches the MediciMMG row linked to a login id and maps it to MMG. A login with no
        /// linked row yields whatever GetSingleEntity returns for an empty reader.
        /// </summary>
        internal override MMG GetDatiLoginMMG(int idLogin)
        {
            MMG mMG = null;
            try
            {
                ClearCommandParameters();
                Query =
                    "SELECT IdMMG, Nominativo, CognomeMMG, NomeMMG, CodFiscMMG, IdLogin " +
                    "FROM MediciMMG WHERE IdLogin=@IdLogin";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    mMG = GetSingleEntity<MMG>(reader);
                }
                return mMG;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetDatiLoginMMG", ex, idLogin); }
        }

        /// <summary>
        /// Reads the per-centre overrides (admin, disabled, permission profile, user-creation flag)
        /// for one login in one centre from LoginCentri.
        /// </summary>
        internal override LoginCentro GetLoginCentro(int idLogin, int idCentro)
        {
            LoginCentro loginCentro = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdCentro, Amministratore, Disabilitato, IdPermessiUtente, AmmDisCreaUtenti " +
                        "FROM LoginCentri WHERE (IdLogin = @IdLogin) AND (IdCentro = @IdCentro)";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                using (DbDataReader reader = ExecuteReader())
                {
                    loginCentro = GetSingleEntity<LoginCentro>(reader);
                }
                // IdLogin is not in the SELECT list, so it is copied from the argument after
                // mapping. The null check skips the copy when no LoginCentri row matched and the
                // mapping gave nothing.
                if (loginCentro != null)
                {
                    loginCentro.IdLogin = idLogin;
                }
                return loginCentro;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetLoginCentro", ex, new { idLogin, idCentro }); }
        }

        /// <summary>
        /// Stamps the last-access time using the process clock (DateTime.Now, local time). Returns
        /// the affected row count, which is 0 when the id does not exist.
        /// </summary>
        internal override int UpdateDataUltimoAccesso(int idLogin)
        {
            try
            {
                ClearCommandParameters();
                Query =
                    "UPDATE Login SET DataUltimoAccesso = @DataUltimoAccesso " +
                    "WHERE (IdLogin = @IdLogin)";
                // SmallDateTime stores whole minutes, so a call at 10:15:42 is stored as 10:16 and
                // one at 10:15:12 as 10:15.
                AddParameter("DataUltimoAccesso", SqlDbType.SmallDateTime, DateTime.Now);
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdateDataUltimoAccesso", ex, idLogin); }
        }

        /// <summary>
        /// Writes the new value into the Password2 column and stores the string exactly as given,
        /// with no transformation here. The error context passes only idLogin, so the password
        /// value does not travel with the exception.
        /// </summary>
        internal override int ChangePassword(int idLogin, string password)
        {
            int changedRows;
            try
            {
                ClearCommandParameters();
                Query =
                    "UPDATE Login SET Password2 = @Password2, DataPassword = @DataPassword " +
                    "WHERE (IdLogin = @IdLogin)";
                AddParameter("Password2", SqlDbType.NVarChar, password);
                // DateTime.Now.Date keeps only the day at midnight, so the time of the change is
                // not recorded.
                AddParameter("DataPassword", SqlDbType.SmallDateTime, System.DateTime.Now.Date);
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                changedRows = ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo ChangePassword", ex, new { idLogin }); }
            return changedRows;
        }

        /// <summary>
        /// Same steps as ChangePassword, but writes the Password column instead of Password2. Both
        /// methods set DataPassword to today's date.
        /// </summary>
        internal override int ChangePasswordOld(int idLogin, string password)
        {
            int changedRows;
            try
            {
                ClearCommandParameters();
                Query =
                    "UPDATE Login SET Password = @Password, DataPassword = @DataPassword " +
                    "WHERE (IdLogin = @IdLogin)";
                AddParameter("Password", SqlDbType.NVarChar, password);
                AddParameter("DataPassword", SqlDbType.SmallDateTime, System.DateTime.Now.Date);
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                changedRows = ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo ChangePassword", ex, new { idLogin }); }
            return changedRows;
        }

        /// <summary>
        /// Returns the centre-independent permissions from PermessiDati, one entry per object for
        /// which the login has a row. The INNER JOIN adds each object's IdScheda and drops rows
        /// whose IdPo has no PermessiOggetti entry. GetPermessiOggettiUtente instead lists every
        /// object, whether or not a row exists.
        /// </summary>
        internal override List<PermessoDatoExt> GetPermessiUtente(int idLogin)
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT d.IdLogin, d.IdPo, d.Lettura, d.Inserimento, d.Modifica, d.Eliminazione, o.IdScheda " +
                        "FROM PermessiDati d INNER JOIN PermessiOggetti o ON d.IdPo = o.IdPo " +
                        "WHERE d.IdLogin = @IdLogin";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    // Returning inside the using block still disposes the reader, after
                    // GetAllEntities has consumed it.
                    return GetAllEntities<PermessoDatoExt>(reader);
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiUtente", ex, idLogin); }
        }

        /// <summary>
        /// Centre-specific counterpart that reads PermessiDati2, filtered by both login and centre.
        /// The rows map to PermessoDato2Ext, the same type that InsertPermessiUtenteAltroCentro,
        /// UpdatePermessiUtenteAltroCentro and the matching list InsertPermessiUtente write.
        /// </summary>
        internal override List<PermessoDato2Ext> GetPermessiUtente(int idLogin, int idCentro)
        {
            try
            {
                ClearCommandParameters();
                Query =
                    "SELECT d.IdLogin, d.IdPo, d.Lettura, d.Inserimento, d.Modifica, d.Eliminazione, o.IdScheda " +
                    "FROM PermessiDati2 d INNER JOIN PermessiOggetti o ON d.IdPo = o.IdPo " +
                    "WHERE (IdLogin = @IdLogin) AND (IdCentro = @IdCentro)";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                using (DbDataReader reader = ExecuteReader())
                {
                    return GetAllEntities<PermessoDato2Ext>(reader);
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiUtente", ex, new { idLogin, idCentro }); }
        }

        /// <summary>
        /// Lists every object in PermessiOggetti, ordered by module and then object, with the
        /// login's flags where a PermessiDati row exists and nulls otherwise. The login filter sits
        /// in the LEFT JOIN's ON clause rather than in a WHERE, and that placement is what keeps
        /// objects that have no row; in a WHERE it would drop them. Example: with objects 1, 2 and
        /// 3 and rows only for 1 and 3, object 2 comes back with null Lettura, Inserimento,
        /// Modifica and Eliminazione.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiOggettiUtente(int idLogin)
        {
            List<PermessoDatoOggetto> listaPermessiDatiOgg = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT po.IdPo, pd.Lettura, pd.Inserimento, pd.Modifica, pd.Eliminazione, po.Modulo, po.Oggetto, po.IdScheda " +
                        "FROM PermessiOggetti po " +
                        "LEFT JOIN PermessiDati pd ON po.IdPo=pd.IdPo AND pd.IdLogin = @IdLogin ORDER BY po.Modulo, po.Oggetto";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    listaPermessiDatiOgg = GetAllEntities<PermessoDatoOggetto>(reader);
                }
                return listaPermessiDatiOgg;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiOggettiUtente", ex, idLogin); }
        }

        /// <summary>
        /// Same listing as the single-argument overload, but the flags come from PermessiDati2 for
        /// one login in one centre. Both filters stay in the ON clause so that every object is
        /// still returned.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiOggettiUtente(int idLogin, int idCentro)
        {
            List<PermessoDatoOggetto> listaPermessiDatiOgg = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT po.IdPo, pd.Lettura, pd.Inserimento, pd.Modifica, pd.Eliminazione, po.Modulo, po.Oggetto, po.IdScheda " +
                        "FROM PermessiOggetti po LEFT JOIN PermessiDati2 pd ON (pd.IdPo = po.IdPo) AND (pd.IdLogin = @IdLogin) AND (pd.IdCentro = @IdCentro) ORDER BY po.Modulo, po.Oggetto";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                using (DbDataReader reader = ExecuteReader())
                {
                    listaPermessiDatiOgg = GetAllEntities<PermessoDatoOggetto>(reader);
                }
                return listaPermessiDatiOgg;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiOggettiUtente", ex, new { idLogin, idCentro }); }
        }

        /// <summary>
        /// Object catalogue only. It uses the same module and object ordering as the per-login
        /// lists, with no permission columns selected and no parameters bound.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiOggetti()
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT po.IdPo, po.Modulo, po.Oggetto, po.IdScheda " +
                        "FROM PermessiOggetti po ORDER BY po.Modulo, po.Oggetto";

                using (DbDataReader reader = ExecuteReader())
                {
                    return GetAllEntities<PermessoDatoOggetto>(reader);
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiOggettiUtente", ex); }
        }

        /// <summary>
        /// Inserts one centre-specific permission row. Each flag goes through Convert.ToBoolean and
        /// is stored as -1 or 0: true, or any non-zero number, becomes -1, and false or 0 becomes
        /// 0. A duplicate key is not caught here, unlike in the list overload of
        /// InsertPermessiUtente, so it reaches the caller as an exception.
        /// </summary>
        internal override int InsertPermessiUtenteAltroCentro(PermessoDato2Ext permesso)
        {
            try
            {
                ClearCommandParameters();
                Query = "INSERT INTO PermessiDati2 (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione, IdCentro) " +
                        "VALUES (@IdLogin, @IdPo, @Lettura, @Inserimento, @Modifica, @Eliminazione, @IdCentro)";
                AddParameter("IdLogin", SqlDbType.Int, permesso.IdLogin);
                AddParameter("IdPo", SqlDbType.Int, permesso.IdPo);
                AddParameter("Lettura", SqlDbType.Int, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                AddParameter("Inserimento", SqlDbType.Int, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                AddParameter("Modifica", SqlDbType.Int, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                AddParameter("Eliminazione", SqlDbType.Int, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);
                AddParameter("IdCentro", SqlDbType.Int, permesso.IdCentro);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertPermessiUtenteAltroCentro", ex, permesso); }
        }

        /// <summary>
        /// Updates the four flags of an existing (login, object, centre) row, using the same -1/0
        /// encoding. A result of 0 means no row matched, and nothing is inserted in that case.
        /// </summary>
        internal override int UpdatePermessiUtenteAltroCentro(PermessoDato2Ext permesso)
        {
            try
            {
                ClearCommandParameters();
                Query = "UPDATE PermessiDati2 " +
                        "SET Lettura = @Lettura, Inserimento = @Inserimento, Modifica = @Modifica, Eliminazione = @Eliminazione " +
                        "WHERE (IdLogin = @IdLogin) AND (IdPO = @IdPo) AND (IdCentro = @IdCentro)";
                AddParameter("Lettura", SqlDbType.Int, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                AddParameter("Inserimento", SqlDbType.Int, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                AddParameter("Modifica", SqlDbType.Int, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                AddParameter("Eliminazione", SqlDbType.Int, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);
                AddParameter("IdLogin", SqlDbType.Int, permesso.IdLogin);
                AddParameter("IdPo", SqlDbType.Int, permesso.IdPo);
                AddParameter("IdCentro", SqlDbType.Int, permesso.IdCentro);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdatePermessiUtenteAltroCentro", ex, permesso); }
        }

        /// <summary>
        /// Centre-independent counterpart that writes PermessiDati without IdCentro. A duplicate
        /// key raises an exception here rather than being skipped.
        /// </summary>
        internal override int InsertPermessiUtente(PermessoDatoExt permesso)
        {
            try
            {
                ClearCommandParameters();
                Query = "INSERT INTO PermessiDati (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) " +
                        "VALUES (@IdLogin, @IdPo, @Lettura, @Inserimento, @Modifica, @Eliminazione)";
                AddParameter("IdLogin", SqlDbType.Int, permesso.IdLogin);
                AddParameter("IdPo", SqlDbType.Int, permesso.IdPo);
                AddParameter("Lettura", SqlDbType.Int, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                AddParameter("Inserimento", SqlDbType.Int, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                AddParameter("Modifica", SqlDbType.Int, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                AddParameter("Eliminazione", SqlDbType.Int, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertPermessiUtente", ex, permesso); }
        }

        /// <summary>
        /// Updates the flags of the (login, object) row in PermessiDati and returns 0 when that
        /// pair has no row.
        /// </summary>
        internal override int UpdatePermessiUtente(PermessoDatoExt permesso)
        {
            try
            {
                ClearCommandParameters();
                Query = "UPDATE PermessiDati " +
                        "SET Lettura = @Lettura, Inserimento = @Inserimento, Modifica = @Modifica, Eliminazione = @Eliminazione " +
                        "WHERE (IdLogin = @IdLogin) AND (IdPO = @IdPo)";
                AddParameter("Lettura", SqlDbType.Int, Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                AddParameter("Inserimento", SqlDbType.Int, Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                AddParameter("Modifica", SqlDbType.Int, Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                AddParameter("Eliminazione", SqlDbType.Int, Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);
                AddParameter("IdLogin", SqlDbType.Int, permesso.IdLogin);
                AddParameter("IdPo", SqlDbType.Int, permesso.IdPo);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdatePermessiUtente", ex, permesso); }
        }

        /// <summary>
        /// Bulk insert into PermessiDati2 using one command: the parameters are declared once
        /// without values, and each loop pass overwrites the values and executes again. Only
        /// successful inserts add to the total, so the result can be smaller than the list.
        /// Example: three items where the second already exists give 2, assuming each insert
        /// affects one row.
        /// </summary>
        internal override int InsertPermessiUtente(List<PermessoDato2Ext> listaPermessi)
        {
            int changedRows = 0;
            try
            {
                ClearCommandParameters();
                Query = "INSERT INTO PermessiDati2 (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione, IdCentro) " +
                        "VALUES (@IdLogin, @IdPo, @Lettura, @Inserimento, @Modifica, @Eliminazione, @IdCentro)";
                AddParameter("IdLogin", SqlDbType.Int);
                AddParameter("IdPo", SqlDbType.Int);
                AddParameter("Lettura", SqlDbType.Int);
                AddParameter("Inserimento", SqlDbType.Int);
                AddParameter("Modifica", SqlDbType.Int);
                AddParameter("Eliminazione", SqlDbType.Int);
                AddParameter("IdCentro", SqlDbType.Int);

                // An empty list skips the loop and returns 0 without touching the database.
                foreach (var permesso in listaPermessi)
                {
                    SetParameterValue("IdLogin", permesso.IdLogin);
                    SetParameterValue("IdPO", permesso.IdPo);
                    SetParameterValue("Lettura", Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                    SetParameterValue("Inserimento", Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                    SetParameterValue("Modifica", Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                    SetParameterValue("Eliminazione", Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);
                    SetParameterValue("IdCentro", permesso.IdCentro);

                    try
                    {
                        changedRows += ExecuteNoQuery();
                    }
                    catch (CommonComponents.Core.Exceptions.ThrownException ex)
                    {
                        // The test reads the inner exception, which depends on ExecuteNoQuery
                        // having wrapped the SqlException inside a ThrownException. Error 2627 is
                        // SQL Server's primary-key or unique-constraint violation; that item is
                        // skipped and the loop continues, so an existing row keeps its old flags
                        // rather than being updated. Any other SqlException is rethrown and stops
                        // the loop, and earlier inserts stay in place because no transaction is
                        // opened here.
                        if (ex.InnerException is System.Data.SqlClient.SqlException)
                        {
                            if (((System.Data.SqlClient.SqlException)ex.InnerException).Number == 2627)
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
                return changedRows;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertPermessiUtente", ex, listaPermessi); }
        }

        /// <summary>
        /// Same bulk pattern as the PermessoDato2Ext overload, but writes PermessiDati without a
        /// centre. Duplicate keys are skipped and do not add to the returned count.
        /// </summary>
        internal override int InsertPermessiUtente(List<PermessoDatoExt> listaPermessi)
        {
            int changedRows = 0;
            try
            {
                ClearCommandParameters();
                Query = "INSERT INTO PermessiDati (IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) " +
                        "VALUES (@IdLogin, @IdPo, @Lettura, @Inserimento, @Modifica, @Eliminazione)";
                AddParameter("IdLogin", SqlDbType.Int);
                AddParameter("IdPo", SqlDbType.Int);
                AddParameter("Lettura", SqlDbType.Int);
                AddParameter("Inserimento", SqlDbType.Int);
                AddParameter("Modifica", SqlDbType.Int);
                AddParameter("Eliminazione", SqlDbType.Int);

                foreach (var permesso in listaPermessi)
                {
                    SetParameterValue("IdLogin", permesso.IdLogin);
                    SetParameterValue("IdPO", permesso.IdPo);
                    SetParameterValue("Lettura", Convert.ToBoolean(permesso.Lettura) ? -1 : 0);
                    SetParameterValue("Inserimento", Convert.ToBoolean(permesso.Inserimento) ? -1 : 0);
                    SetParameterValue("Modifica", Convert.ToBoolean(permesso.Modifica) ? -1 : 0);
                    SetParameterValue("Eliminazione", Convert.ToBoolean(permesso.Eliminazione) ? -1 : 0);

                    try
                    {
                        changedRows += ExecuteNoQuery();
                    }
                    catch (CommonComponents.Core.Exceptions.ThrownException ex)
                    {
                        // As in the centre overload, a 2627 violation moves on to the next item,
                        // while any other SQL error ends the whole call after the rows already
                        // inserted.
                        if (ex.InnerException is System.Data.SqlClient.SqlException)
                        {
                            if (((System.Data.SqlClient.SqlException)ex.InnerException).Number == 2627)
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
                return changedRows;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertPermessiUtente", ex, listaPermessi); }
        }

        /// <summary>
        /// Removes every centre-independent permission row of the login and returns how many were
        /// deleted. Combined with the list InsertPermessiUtente, this lets a caller replace a
        /// login's whole permission set.
        /// </summary>
        internal override int DeletePermessiUtente(int idLogin)
        {
            try
            {
                ClearCommandParameters();
                Query = "DELETE FROM PermessiDati WHERE (IdLogin = @IdLogin)";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo DeletePermessiUtente", ex, idLogin); }
        }

        /// <summary>
        /// Removes only the login's PermessiDati2 rows for one centre; rows for other centres and
        /// the PermessiDati rows are untouched.
        /// </summary>
        internal override int DeletePermessiUtente(int idLogin, int idCentro)
        {
            try
            {
                ClearCommandParameters();
                Query = "DELETE FROM PermessiDati2 WHERE (IdLogin = @IdLogin) AND (IdCentro = @IdCentro)";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo DeletePermessiUtente", ex, new { idLogin, idCentro }); }
        }

        /// <summary>
        /// Builds a two-part UNION. The first SELECT lists logins with their default centre from
        /// Login; the second lists their extra centres from LoginCentri and takes the admin and
        /// disabled flags from LoginCentri. Each optional filter adds one parameter and one
        /// condition to both fragment strings: filtroCommon qualifies the first part and filtro the
        /// second, and for centre, admin and disabled, filtro tests lc instead of l. Both parts use
        /// INNER JOINs to Operatori, Reparti, LoginTipi and Centri, so a login missing any of those
        /// rows is left out.
        /// </summary>
        internal override List<UtenteLista> GetListaUtenti(UtenteListaFilter utenteListaFilter)
        {
            try
            {
                string filtroCommon = string.Empty;
                string filtro = string.Empty;

                ClearCommandParameters();
                Query =
                    "SELECT l.IdLogin, l.Login, l.DataUltimoAccesso, l.DataPassword, l.Amministratore, l.Disabilitato, " +
                    "r.Descrizione RepartoDescr, r.IdReparto, lt.Descrizione TipoLoginDescr, lt.IdTipoLogin, c.Descrizione CentroDescr, c.IdCentro, " +
                    "o.IdOper, o.Nominativo, o.Cognome, o.Nome " +
                    "FROM Login l " +
                    "INNER JOIN Operatori o ON o.IdLogin = l.IdLogin " +
                    "INNER JOIN Reparti r ON r.IdReparto = l.IdReparto " +
                    "INNER JOIN LoginTipi lt ON lt.IdTipoLogin = l.IdTipoLogin " +
                    "INNER JOIN Centri c ON c.IdCentro = l.IdCentro ";
                // Example: IdCentro 5 alone gives filtroCommon "AND (l.IdCentro=@IdCentro) " and
                // filtro "AND (lc.IdCentro=@IdCentro) ". With no filter set, both strings stay
                // empty.
                if (utenteListaFilter.IdCentro.HasValue)
                {
                    AddParameter("IdCentro", SqlDbType.Int, utenteListaFilter.IdCentro);
                    filtroCommon = "AND (l.IdCentro=@IdCentro) ";
                    filtro = "AND (lc.IdCentro=@IdCentro) ";
                }
                if (utenteListaFilter.IdReparto.HasValue)
                {
                    AddParameter("IdReparto", SqlDbType.Int, utenteListaFilter.IdReparto);
                    filtroCommon += "AND (l.IdReparto=@IdReparto) ";
                    filtro += "AND (l.IdReparto=@IdReparto) ";
                }
                if (utenteListaFilter.TipoLogin.HasValue)
                {
                    // The login type and the two flags are bound as SmallInt, and the flags use -1
                    // for true and 0 for false, matching how this class stores them.
                    AddParameter("IdTipoLogin", SqlDbType.SmallInt, utenteListaFilter.TipoLogin);
                    filtroCommon += "AND (l.IdTipoLogin=@IdTipoLogin) ";
                    filtro += "AND (l.IdTipoLogin=@IdTipoLogin) ";
                }
                if (utenteListaFilter.Amministratore.HasValue)
                {
                    AddParameter("Amministratore", SqlDbType.SmallInt, utenteListaFilter.Amministratore.Value ? -1 : 0);
                    filtroCommon += "AND (l.Amministratore=@Amministratore) ";
                    filtro += "AND (lc.Amministratore=@Amministratore) ";
                }
                if (utenteListaFilter.Disabilitato.HasValue)
                {
                    AddParameter("Disabilitato", SqlDbType.SmallInt, utenteListaFilter.Disabilitato.Value ? -1 : 0);
                    filtroCommon += "AND (l.Disabilitato=@Disabilitato) ";
                    filtro += "AND (lc.Disabilitato=@Disabilitato) ";
                }
                // The search text is trimmed and given a trailing %, so "ros " becomes "ros%" and
                // matches any login, surname or first name starting with those letters. The same
                // value is bound twice, once under each of the two names used in the condition.
                if (!string.IsNullOrWhiteSpace(utenteListaFilter.Login))
                {
                    AddParameter("Login", SqlDbType.NVarChar, utenteListaFilter.Login.Trim() + "%");
                    AddParameter("CognomeNome", SqlDbType.NVarChar, utenteListaFilter.Login.Trim() + "%");
                    filtroCommon += "AND ((l.Login LIKE @Login) OR (o.Cognome LIKE @CognomeNome) OR (o.Nome LIKE @CognomeNome)) ";
                    filtro += "AND ((l.Login LIKE @Login) OR (o.Cognome LIKE @CognomeNome) OR (o.Nome LIKE @CognomeNome)) ";
                }
                // The first part always has a WHERE, so filtroCommon can start with AND. The id
                // test keeps ids above 0 and at or below -100: 7 and -100 pass, while 0 and -50 do
                // not. The second part applies no such range test.
                Query += "WHERE (l.IdLogin>0 OR l.IdLogin<=-100) " + filtroCommon +
                    "UNION SELECT l.IdLogin, l.Login, l.DataUltimoAccesso, l.DataPassword, " +
                    "lc.Amministratore, lc.Disabilitato, r.Descrizione RepartoDescr, r.IdReparto, " +
                    "lt.Descrizione TipoLoginDescr, lt.IdTipoLogin, c.Descrizione CentroDescr, c.IdCentro, " +
                    "o.IdOper, o.Nominativo, o.Cognome, o.Nome " +
                    "FROM LoginCentri lc INNER JOIN Login l ON l.IdLogin = lc.IdLogin " +
                    "INNER JOIN Operatori o ON o.IdLogin = lc.IdLogin " +
                    "INNER JOIN Reparti r ON r.IdReparto = l.IdReparto " +
                    "INNER JOIN LoginTipi lt ON lt.IdTipoLogin = l.IdTipoLogin " +
                    "INNER JOIN Centri c ON c.IdCentro = lc.IdCentro ";
                // The second part gets a WHERE only when some filter exists. Substring(3) cuts the
                // leading "AND" of the first condition, turning "AND (lc.IdCentro=@IdCentro) "
                // into " (lc.IdCentro=@IdCentro) ". Every condition is built with a leading AND,
                // so this works whichever filter comes first.
                if (!string.IsNullOrWhiteSpace(filtro))
                {
                    Query += "WHERE " + filtro.Substring(3);
                }
                // ORDER BY sorts the combined result. UNION also removes rows that come out
                // identical from both parts.
                Query += "ORDER BY Login";

                using (DbDataReader reader = ExecuteReader())
                {
                    return GetAllEntities<UtenteLista>(reader);
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetListaUtenti", ex, utenteListaFilter); }
        }

        /// <summary>
        /// Returns only the Password column, not Password2, for the login, mapped to
        /// UtentePassword.
        /// </summary>
        internal override UtentePassword GetPassword(int idLogin)
        {
            UtentePassword utentePassword = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT Password FROM Login WHERE IdLogin=@IdLogin";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    utentePassword = GetSingleEntity<UtentePassword>(reader);
                }
                return utentePassword;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPassword", ex, idLogin); }
        }

        /// <summary>
        /// The INNER JOIN gives a result only when an Operatori row with both this IdLogin and this
        /// IdOper exists. The combined Login and Operatori columns are the ones that UpdateLogin
        /// and UpdateOperatore write back.
        /// </summary>
        internal override LoginOperatore GetLoginOperatore(int idLogin, int idOper)
        {
            LoginOperatore loginOperatore = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT o.IdLogin, o.IdOper, o.Codice, o.CodiceEmpam, o.Nominativo, o.Indirizzo, o.Localita, o.Telefono, o.TelCell, o.email, o.TipoRapporto, o.Cognome, o.Nome, " +
                        "l.Login, l.CodFiscale, l.IdReparto, l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.AmmDisCreaUtenti, l.IdPermessiUtente, l.Note " +
                        "FROM Login l INNER JOIN Operatori o ON l.IdLogin = o.IdLogin " +
                        "WHERE (o.IdLogin = @IdLogin) AND (o.IdOper = @IdOper)";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);
                AddParameter("IdOper", SqlDbType.Int, idOper);

                using (DbDataReader reader = ExecuteReader())
                {
                    loginOperatore = GetSingleEntity<LoginOperatore>(reader);
                }
                return loginOperatore;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetLoginOperatore", ex, new { idLogin, idOper }); }
        }

        /// <summary>
        /// Lists every extra-centre entry of the login; a login with only its default centre in
        /// Login gets an empty list.
        /// </summary>
        internal override List<LoginCentro> GetLoginCentri(int idLogin)
        {
            List<LoginCentro> listaLoginCentro = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdLogin, IdCentro, Amministratore, Disabilitato, IdPermessiUtente, AmmDisCreaUtenti " +
                        "FROM LoginCentri WHERE IdLogin = @IdLogin";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    listaLoginCentro = GetAllEntities<LoginCentro>(reader);
                }
                return listaLoginCentro;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetLoginCentri", ex, idLogin); }
        }

        /// <summary>
        /// Adds an extra centre for a login, with its own admin, disabled and user-creation flags
        /// stored as -1/0. The audit pair IdLoginInput and DataInput comes from the object, not
        /// from the clock. A second insert of the same pair is not caught here.
        /// </summary>
        internal override int InsertLoginCentro(LoginCentro loginCentro)
        {
            try
            {
                ClearCommandParameters();
                Query = "INSERT INTO LoginCentri (IdLogin, IdCentro, IdLoginInput, DataInput, Amministratore, Disabilitato, IdPermessiUtente, AmmDisCreaUtenti) " +
                        "VALUES (@IdLogin, @IdCentro, @IdLoginInput, @DataInput, @Amministratore, @Disabilitato, @IdPermessiUtente, @AmmDisCreaUtenti)";
                AddParameter("IdLogin", SqlDbType.Int, loginCentro.IdLogin);
                AddParameter("IdCentro", SqlDbType.Int, loginCentro.IdCentro);
                AddParameter("IdLoginInput", SqlDbType.Int, loginCentro.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, loginCentro.DataInput);
                AddParameter("Amministratore", SqlDbType.SmallInt, loginCentro.Amministratore ? -1 : 0);
                AddParameter("Disabilitato", SqlDbType.SmallInt, loginCentro.Disabilitato ? -1 : 0);
                AddParameter("IdPermessiUtente", SqlDbType.SmallInt, loginCentro.IdPermessiUtente);
                AddParameter("AmmDisCreaUtenti", SqlDbType.SmallInt, loginCentro.AmmDisCreaUtenti ? -1 : 0);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertLoginCentro", ex, loginCentro); }
        }

        /// <summary>
        /// Overwrites every non-key column of the (IdLogin, IdCentro) row. Returns 0 when the login
        /// is not linked to that centre.
        /// </summary>
        internal override int UpdateLoginCentro(LoginCentro loginCentro)
        {
            try
            {
                ClearCommandParameters();
                Query =
                    "UPDATE LoginCentri SET IdLoginInput = @IdLoginInput, DataInput = @DataInput, Amministratore = @Amministratore, " +
                    "Disabilitato = @Disabilitato, IdPermessiUtente = @IdPermessiUtente, AmmDisCreaUtenti = @AmmDisCreaUtenti " +
                    "WHERE (IdLogin = @IdLogin) AND (IdCentro = @IdCentro)";
                AddParameter("IdLoginInput", SqlDbType.Int, loginCentro.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, loginCentro.DataInput);
                AddParameter("Amministratore", SqlDbType.SmallInt, loginCentro.Amministratore ? -1 : 0);
                AddParameter("Disabilitato", SqlDbType.SmallInt, loginCentro.Disabilitato ? -1 : 0);
                AddParameter("IdPermessiUtente", SqlDbType.SmallInt, loginCentro.IdPermessiUtente);
                AddParameter("AmmDisCreaUtenti", SqlDbType.SmallInt, loginCentro.AmmDisCreaUtenti ? -1 : 0);
                AddParameter("IdLogin", SqlDbType.Int, loginCentro.IdLogin);
                AddParameter("IdCentro", SqlDbType.Int, loginCentro.IdCentro);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdateLoginCentro", ex, loginCentro); }
        }

        /// <summary>
        /// Unlinks one extra centre from a login; the permissions stored for that centre in
        /// PermessiDati2 are not removed here.
        /// </summary>
        internal override int DeleteLoginCentro(int idLogin, int idCentro)
        {
            try
            {
                ClearCommandParameters();
                Query = "DELETE FROM LoginCentri WHERE (IdLogin = @IdLogin) AND (IdCentro = @IdCentro)";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo DeleteLoginCentro", ex, new { idLogin, idCentro }); }
        }

        /// <summary>
        /// True when any Login row has the trimmed name. SELECT 1 makes ExecuteScalar return 1 for
        /// a match and null for no rows, so the null test alone decides. A null login fails on Trim
        /// and is wrapped.
        /// </summary>
        internal override bool CheckLoginExist(string login)
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT 1 FROM Login WHERE (Login = @Login)";
                AddParameter("Login", SqlDbType.NVarChar, login.Trim());

                return (ExecuteScalar() != null);
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo CheckLoginExist", ex, login); }
        }

        /// <summary>
        /// Creates a Login row and hands the generated id back through loginOperatore.IdLogin.
        /// InsertOperatore reads that same property, so calling InsertLogin first on the same
        /// object links the Operatori row to the new login.
        /// </summary>
        internal override int InsertLogin(LoginOperatore loginOperatore)
        {
            try
            {
                ClearCommandParameters();
                // TipoLogon and IdLingua are written as 0, and Password2 as the literal 'N',
                // directly in the SQL text. The object's Password2 property goes into the Password
                // column instead.
                Query = "INSERT INTO Login (IdLogin, Login, Password, CodFiscale, IdCentro, Disabilitato, IdTipoLogin, Amministratore, IdReparto, IdLoginInput, DataInput, Operatore, MedicoMMG, MedicoReparto, Paziente, CentroServizi, Amministrativo, TipoLogon, IdLingua, DataPassword, Password2, AmmDisCreaUtenti, IdPermessiUtente, Specializzando) VALUES " +
                        "(@IdLogin, @Login, @Password, @CodFiscale, @IdCentro, @Disabilitato, @IdTipoLogin, @Amministratore, @IdReparto, @IdLoginInput, @DataInput, @Operatore, @MedicoMMG, @MedicoReparto, @Paziente, @CentroServizi, @Amministrativo, 0, 0, @DataPassword, 'N', @AmmDisCreaUtenti, @IdPermessiUtente, @Specializzando)";
                AddParameter("Login", SqlDbType.NVarChar, loginOperatore.Login.Trim());
                AddParameter("Password", SqlDbType.NVarChar, loginOperatore.Password2);
                AddParameter("CodFiscale", SqlDbType.NChar, loginOperatore.CodFiscale);
                AddParameter("IdCentro", SqlDbType.Int, loginOperatore.IdCentro);
                AddParameter("Disabilitato", SqlDbType.SmallInt, loginOperatore.Disabilitato ? -1 : 0);
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, loginOperatore.IdTipoLogin);
                AddParameter("Amministratore", SqlDbType.SmallInt, loginOperatore.Amministratore ? -1 : 0);
                AddParameter("IdReparto", SqlDbType.Int, loginOperatore.IdReparto);
                AddParameter("IdLoginInput", SqlDbType.Int, loginOperatore.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, loginOperatore.DataInput);
                // Role columns are derived from IdTipoLogin, one flag per value: -3 Operatore, -4
                // MedicoMMG, -2 or -8 MedicoReparto, -5 Paziente, -6 CentroServizi, -7
                // Amministrativo. Example: IdTipoLogin -8 sets MedicoReparto and Specializzando to
                // -1 and all other role flags to 0. A positive id, as produced by InsertLoginTipo,
                // sets none of them.
                AddParameter("Operatore", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -3) ? -1 : 0);
                AddParameter("MedicoMMG", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -4) ? -1 : 0);
                AddParameter("MedicoReparto", SqlDbType.SmallInt, ((loginOperatore.IdTipoLogin == -2) || (loginOperatore.IdTipoLogin == -8)) ? -1 : 0);
                AddParameter("Paziente", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -5) ? -1 : 0);
                AddParameter("CentroServizi", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -6) ? -1 : 0);
                AddParameter("Amministrativo", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -7) ? -1 : 0);
                // A new login starts with DataPassword at 1900-01-01 rather than today.
                AddParameter("DataPassword", SqlDbType.SmallDateTime, new DateTime(1900, 1, 1));
                AddParameter("AmmDisCreaUtenti", SqlDbType.SmallInt, loginOperatore.AmmDisCreaUtenti ? -1 : 0);
                AddParameter("IdPermessiUtente", SqlDbType.SmallInt, loginOperatore.IdPermessiUtente);
                AddParameter("Specializzando", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -8) ? -1 : 0);

                // The id is requested only after the other parameters are in place and is bound
                // last. The order of AddParameter calls does not matter, because SqlClient binds
                // parameters by name.
                loginOperatore.IdLogin = GetNewId<SqlCommand>("Login", "IdLogin", null);
                AddParameter("IdLogin", SqlDbType.Int, loginOperatore.IdLogin);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertLogin", ex, loginOperatore); }
        }

        /// <summary>
        /// Rewrites the profile columns of Login, re-derives the role flags from IdTipoLogin
        /// exactly as InsertLogin does, and stores the given audit pair. The login name itself is
        /// never changed here.
        /// </summary>
        internal override int UpdateLogin(LoginOperatore loginOperatore)
        {
            int changedRows;
            try
            {
                ClearCommandParameters();
                Query = "UPDATE Login " +
                        "SET CodFiscale=@CodFiscale, IdCentro=@IdCentro, Disabilitato=@Disabilitato, IdTipoLogin=@IdTipoLogin, Amministratore=@Amministratore, IdReparto=@IdReparto, AmmDisCreaUtenti=@AmmDisCreaUtenti, Operatore=@Operatore, MedicoMMG=@MedicoMMG, MedicoReparto=@MedicoReparto, Paziente=@Paziente, CentroServizi=@CentroServizi, Amministrativo=@Amministrativo, IdLoginInput=@IdLoginInput, DataInput=@DataInput, IdPermessiUtente=@IdPermessiUtente, Specializzando=@Specializzando ";
                AddParameter("CodFiscale", SqlDbType.NChar, loginOperatore.CodFiscale);
                AddParameter("IdCentro", SqlDbType.Int, loginOperatore.IdCentro);
                AddParameter("Disabilitato", SqlDbType.SmallInt, loginOperatore.Disabilitato ? -1 : 0);
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, loginOperatore.IdTipoLogin);
                AddParameter("Amministratore", SqlDbType.SmallInt, loginOperatore.Amministratore ? -1 : 0);
                AddParameter("IdReparto", SqlDbType.Int, loginOperatore.IdReparto);
                AddParameter("AmmDisCreaUtenti", SqlDbType.SmallInt, loginOperatore.AmmDisCreaUtenti ? -1 : 0);
                AddParameter("Operatore", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -3) ? -1 : 0);
                AddParameter("MedicoMMG", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -4) ? -1 : 0);
                AddParameter("MedicoReparto", SqlDbType.SmallInt, ((loginOperatore.IdTipoLogin == -2) || (loginOperatore.IdTipoLogin == -8)) ? -1 : 0);
                AddParameter("Paziente", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -5) ? -1 : 0);
                AddParameter("CentroServizi", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -6) ? -1 : 0);
                AddParameter("Amministrativo", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -7) ? -1 : 0);
                AddParameter("IdLoginInput", SqlDbType.Int, loginOperatore.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, loginOperatore.DataInput);
                AddParameter("IdPermessiUtente", SqlDbType.SmallInt, loginOperatore.IdPermessiUtente);
                AddParameter("Specializzando", SqlDbType.SmallInt, (loginOperatore.IdTipoLogin == -8) ? -1 : 0);

                // The password is touched only when Password2 holds non-blank text. In that case
                // the Password column gets it, and DataPassword gets the day of the supplied date,
                // or 1900-01-01 when none is given. Blank or null leaves both columns as they
                // were. The fragment begins with a comma to extend the SET list and ends before
                // the WHERE added next.
                if (!string.IsNullOrWhiteSpace(loginOperatore.Password2))
                {
                    AddParameter("DataPassword", SqlDbType.SmallDateTime, loginOperatore.DataPassword.HasValue ? loginOperatore.DataPassword.Value.Date : new DateTime(1900, 1, 1));
                    AddParameter("Password", SqlDbType.NVarChar, loginOperatore.Password2);
                    Query += ", DataPassword=@DataPassword, Password=@Password ";
                }

                // The WHERE is appended last so that it follows any optional password columns.
                AddParameter("IdLogin", SqlDbType.Int, loginOperatore.IdLogin);
                Query += "WHERE IdLogin = @IdLogin";

                changedRows = ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdateLogin", ex, loginOperatore); }
            return changedRows;
        }

        /// <summary>
        /// Inserts the Operatori row linked through loginOperatore.IdLogin, which InsertLogin
        /// fills. String parameters carry explicit sizes: 10 for the two codes, 20 for phones, 30
        /// for Nome, 40 for the other names and addresses, and 50 for email. IdOper is generated
        /// and written back onto the object.
        /// </summary>
        internal override int InsertOperatore(LoginOperatore loginOperatore)
        {
            try
            {
                ClearCommandParameters();
                Query = "INSERT INTO Operatori (IdOper, IdLogin, CodiceEmpam, Codice, Nominativo, Indirizzo, Localita, Telefono, TelCell, email, TipoRapporto, IdLoginInput, DataInput, Cognome, Nome) " +
                        "VALUES (@IdOper, @IdLogin, @CodiceEmpam, @Codice, @Nominativo, @Indirizzo, @Localita, @Telefono, @TelCell, @email, @TipoRapporto, @IdLoginInput, @DataInput, @Cognome, @Nome)";
                AddParameter("IdLogin", SqlDbType.Int, loginOperatore.IdLogin);
                AddParameter("CodiceEmpam", SqlDbType.NChar, 10, loginOperatore.CodiceEmpam);
                AddParameter("Codice", SqlDbType.NChar, 10, loginOperatore.Codice);
                AddParameter("Nominativo", SqlDbType.NVarChar, 40, loginOperatore.Nominativo);
                AddParameter("Indirizzo", SqlDbType.NVarChar, 40, loginOperatore.Indirizzo);
                AddParameter("Localita", SqlDbType.NVarChar, 40, loginOperatore.Localita);
                AddParameter("Telefono", SqlDbType.NVarChar, 20, loginOperatore.Telefono);
                AddParameter("TelCell", SqlDbType.NVarChar, 20, loginOperatore.TelCell);
                AddParameter("email", SqlDbType.NVarChar, 50, loginOperatore.Email);
                AddParameter("TipoRapporto", SqlDbType.SmallInt, loginOperatore.TipoRapporto);
                AddParameter("IdLoginInput", SqlDbType.Int, loginOperatore.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, loginOperatore.DataInput);
                AddParameter("Cognome", SqlDbType.NVarChar, 40, loginOperatore.Cognome);
                AddParameter("Nome", SqlDbType.NVarChar, 30, loginOperatore.Nome);

                // As in InsertLogin, the new id is taken after the other values are bound, then
                // stored on the object so the caller can see it.
                loginOperatore.IdOper = GetNewId<SqlCommand>("Operatori", "IdOper", null);
                AddParameter("IdOper", SqlDbType.Int, loginOperatore.IdOper);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertOperatore", ex, loginOperatore); }
        }

        /// <summary>
        /// Updates the operator only when both IdOper and IdLogin match, so a mismatched pair
        /// changes nothing and returns 0. The sizes match InsertOperatore.
        /// </summary>
        internal override int UpdateOperatore(LoginOperatore loginOperatore)
        {
            try
            {
                ClearCommandParameters();
                Query = "UPDATE Operatori SET " +
                        "CodiceEmpam = @CodiceEmpam, Codice = @Codice, Nominativo = @Nominativo, Indirizzo = @Indirizzo, Localita = @Localita, " +
                        "Telefono = @Telefono, TelCell = @TelCell, email = @email, TipoRapporto = @TipoRapporto, IdLoginInput = @IdLoginInput, DataInput = @DataInput, Cognome = @Cognome, Nome = @Nome " +
                        "WHERE (IdOper = @IdOper) AND (IdLogin = @IdLogin)";
                AddParameter("CodiceEmpam", SqlDbType.NChar, 10, loginOperatore.CodiceEmpam);
                AddParameter("Codice", SqlDbType.NChar, 10, loginOperatore.Codice);
                AddParameter("Nominativo", SqlDbType.NVarChar, 40, loginOperatore.Nominativo);
                AddParameter("Indirizzo", SqlDbType.NVarChar, 40, loginOperatore.Indirizzo);
                AddParameter("Localita", SqlDbType.NVarChar, 40, loginOperatore.Localita);
                AddParameter("Telefono", SqlDbType.NVarChar, 20, loginOperatore.Telefono);
                AddParameter("TelCell", SqlDbType.NVarChar, 20, loginOperatore.TelCell);
                AddParameter("email", SqlDbType.NVarChar, 50, loginOperatore.Email);
                AddParameter("TipoRapporto", SqlDbType.SmallInt, loginOperatore.TipoRapporto);
                AddParameter("IdLoginInput", SqlDbType.Int, loginOperatore.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, loginOperatore.DataInput);
                AddParameter("Cognome", SqlDbType.NVarChar, 40, loginOperatore.Cognome);
                AddParameter("Nome", SqlDbType.NVarChar, 30, loginOperatore.Nome);

                AddParameter("IdOper", SqlDbType.Int, loginOperatore.IdOper);
                AddParameter("IdLogin", SqlDbType.Int, loginOperatore.IdLogin);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdateOperatore", ex, loginOperatore); }
        }

        /// <summary>
        /// Collects the centres a login can use: its default centre from Login and each extra
        /// centre from LoginCentri, each paired with an administrator flag. UNION drops identical
        /// (IdCentro, Amministratore) pairs, but not a centre that appears with two different
        /// flags, so the list can hold the same centre twice.
        /// </summary>
        internal override List<Tuple<int, bool>> GetInfoCentriLogin(int idLogin)
        {
            List<Tuple<int, bool>> listaInfoCentriLogin = new List<Tuple<int, bool>>();
            Tuple<int, bool> infoCentroLogin = null;
            bool superuser;
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdCentro, Amministratore FROM Login WHERE IdLogin = @IdLogin UNION SELECT IdCentro, Amministratore FROM LoginCentri WHERE IdLogin = @IdLogin ";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    while (reader.Read())
                    {
                        superuser = false;
                        // Rows with a null centre are skipped. A null admin flag counts as false
                        // and any non-zero value as true. Example: rows (3, -1), (5, 0), (null,
                        // -1) give [(3, true), (5, false)].
                        if (!reader.IsDBNull(0))
                        {
                            if (!reader.IsDBNull(1))
                            {
                                superuser = !(Convert.ToInt16(reader[1]) == 0);
                            }
                            infoCentroLogin = new Tuple<int, bool>(Convert.ToInt32(reader[0]), superuser);
                            listaInfoCentriLogin.Add(infoCentroLogin);
                        }
                    }
                }
                return listaInfoCentriLogin;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetInfoCentriLogin", ex, idLogin); }
        }

        /// <summary>
        /// Returns the default centre stored in Login, or null when the login does not exist or has
        /// no centre. The loop returns on the first non-null value.
        /// </summary>
        internal override int? GetIdCentroDefaultLogin(int idLogin)
        {
            int? idCentro = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdCentro FROM Login WHERE IdLogin = @IdLogin ";
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            return Convert.ToInt32(reader[0]);
                        }
                    }
                }
                return idCentro;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetIdCentroDefaultLogin", ex, idLogin); }
        }

        /// <summary>
        /// Lists login types with the centres they are linked to; a type linked to no centre shows
        /// the label 'Tutti i centri' produced by ISNULL. A type linked to several centres yields
        /// one row per link.
        /// </summary>
        internal override List<LoginTipoLista> GetListaLoginTipo(string descrizione, int? idCentro)
        {
            List<LoginTipoLista> loginTipo = null;
            try
            {
                ClearCommandParameters();
                Query =
                    "SELECT lt.IdTipoLogin, lt.Descrizione, c.IdCentro, ISNULL(c.Descrizione, 'Tutti i centri') Centro FROM LoginTipi lt " +
                        "LEFT JOIN LoginTipiCentri ltc ON ltc.IdTipoLogin = lt.IdTipoLogin ";
                // The centre test is appended to the first LEFT JOIN's ON clause, so it narrows
                // which links are joined without removing any type. Example with idCentro 4: a
                // type linked to centres 2 and 4 appears once, with centre 4. A type linked only
                // to centre 2 still appears, with null IdCentro and the fallback label.
                if (idCentro.HasValue)
                {
                    Query += " AND ltc.IdCentro = @IdCentro ";
                    AddParameter("IdCentro", SqlDbType.Int, idCentro);
                }
                Query +=
                        "LEFT JOIN Centri c ON c.IdCentro = ltc.IdCentro ";
                // The description filter is a trimmed prefix match, so "med" becomes "med%".
                // Without it every type is listed.
                if (!string.IsNullOrWhiteSpace(descrizione))
                {
                    Query += "WHERE lt.Descrizione LIKE @Descrizione ";
                    AddParameter("Descrizione", SqlDbType.NVarChar, descrizione.Trim() + "%");
                }
                Query += "ORDER BY lt.Descrizione";

                using (DbDataReader reader = ExecuteReader())
                {
                    loginTipo = GetAllEntities<LoginTipoLista>(reader);
                }
                return loginTipo;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetListaLoginTipo", ex, new { descrizione, idCentro }); }
        }

        /// <summary>
        /// Lists every centre by description, with IdTipoLogin filled only where the type is linked
        /// to that centre. Unlinked centres come back with a null value, so a caller can show all
        /// centres with the linked ones marked.
        /// </summary>
        internal override List<LoginTipoCentro> GetLoginTipoCentro(short idTipoLogin)
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT c.IdCentro, c.Descrizione DescrCentro, ltc.IdTipoLogin FROM Centri c " +
                        "LEFT JOIN LoginTipiCentri ltc ON (ltc.IdCentro = c.IdCentro) AND (ltc.IdTipoLogin = @IdTipoLogin) " +
                        "ORDER BY c.Descrizione";
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, idTipoLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    return GetAllEntities<LoginTipoCentro>(reader);
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiOggettiUtente", ex, idTipoLogin); }
        }

        /// <summary>
        /// Checks whether a type description is already taken. When idTipoLogin is given, that type
        /// is excluded, so renaming type 5 to its own current description returns false, while a
        /// match on type 7 returns true.
        /// </summary>
        internal override bool CheckLoginTipoExist(string descrizione, short? idTipoLogin)
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT 1 FROM LoginTipi WHERE (Descrizione = @Descrizione)";
                AddParameter("Descrizione", SqlDbType.NVarChar, descrizione.Trim());
                if (idTipoLogin.HasValue)
                {
                    Query += " AND (IdTipoLogin <> @IdTipoLogin)";
                    AddParameter("IdTipoLogin", SqlDbType.SmallInt, idTipoLogin);
                }

                return (ExecuteScalar() != null);
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo CheckLoginExist", ex, new { descrizione, idTipoLogin }); }
        }

        /// <summary>
        /// Adds a login type with a computed id and stores that id on loginTipo for the caller.
        /// </summary>
        internal override int InsertLoginTipo(LoginTipo loginTipo)
        {
            try
            {
                // This must run before the insert is built, because GetNewIdTipoLoginTemplate
                // clears the parameters and replaces the shared Query; building the insert first
                // would lose it.
                loginTipo.IdTipoLogin = GetNewIdTipoLoginTemplate();

                ClearCommandParameters();
                Query = "INSERT INTO LoginTipi (IdTipoLogin, Descrizione) VALUES (@IdTipoLogin, @Descrizione)";
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, loginTipo.IdTipoLogin);
                AddParameter("Descrizione", SqlDbType.NVarChar, loginTipo.Descrizione);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertLoginTipo", ex, loginTipo); }
        }

        /// <summary>
        /// Computes the next type id as MAX + 1 when the maximum is positive, and 1 otherwise.
        /// Examples: an empty table gives DBNull, then 0, then 1; a maximum of -2 gives 1; a
        /// maximum of 12 gives 13. The non-positive ids in use elsewhere therefore never collide
        /// with the ones created here.
        /// </summary>
        private short GetNewIdTipoLoginTemplate()
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT MAX(IdTipoLogin) FROM LoginTipi ";
                short newId = 0;
                object idTipoLogin = ExecuteScalar();
                if ((idTipoLogin != null) && (idTipoLogin != DBNull.Value))
                {
                    newId = Convert.ToInt16(idTipoLogin);
                }
                if (newId <= 0)
                {
                    newId = 1;
                }
                else
                    newId += 1;

                return newId;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetNewIdTipoLoginTemplate", ex); }
        }

        /// <summary>
        /// Renames an existing type; a 0 result means the id was not found.
        /// </summary>
        internal override int UpdateLoginTipo(LoginTipo loginTipo)
        {
            try
            {
                ClearCommandParameters();
                Query = "UPDATE LoginTipi SET Descrizione = @Descrizione WHERE IdTipoLogin = @IdTipoLogin";
                AddParameter("Descrizione", SqlDbType.NVarChar, loginTipo.Descrizione);
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, loginTipo.IdTipoLogin);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdateLoginTipo", ex, loginTipo); }
        }

        /// <summary>
        /// Links a type to a centre. A duplicate-key error (2627) returns 1 as if the row had been
        /// inserted, so linking an existing pair reports success. Other errors are rethrown,
        /// including a ThrownException with no SqlException inside.
        /// </summary>
        internal override int InsertLoginTipiCentri(LoginTipoCentro loginTipoCentro)
        {
            try
            {
                ClearCommandParameters();
                Query = "INSERT INTO LoginTipiCentri (IdTipoLogin, IdCentro) " +
                        "VALUES (@IdTipoLogin, @IdCentro)";
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, loginTipoCentro.IdTipoLogin);
                AddParameter("IdCentro", SqlDbType.Int, loginTipoCentro.IdCentro);

                try
                {
                    return ExecuteNoQuery();
                }
                catch (CommonComponents.Core.Exceptions.ThrownException ex)
                {
                    if (ex.InnerException is System.Data.SqlClient.SqlException)
                    {
                        if (((System.Data.SqlClient.SqlException)ex.InnerException).Number == 2627)
                        {
                            return 1;
                        }
                    }
                    throw;
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertLoginTipiCentri", ex, loginTipoCentro); }
        }

        /// <summary>
        /// Unlinks a type from a centre; the centre's other links and the type itself remain.
        /// </summary>
        internal override int DeleteLoginTipiCentri(LoginTipoCentro loginTipoCentro)
        {
            try
            {
                ClearCommandParameters();
                Query = "DELETE FROM LoginTipiCentri WHERE (IdTipoLogin = @IdTipoLogin) AND (IdCentro = @IdCentro)";
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, loginTipoCentro.IdTipoLogin);
                AddParameter("IdCentro", SqlDbType.Int, loginTipoCentro.IdCentro);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo DeleteLoginTipiCentri", ex, loginTipoCentro); }
        }

        /// <summary>
        /// Prepares the shared command for template inserts: it sets the INSERT text and declares
        /// the six parameters without values, leaving them to SetParameterValue.
        /// </summary>
        private void SetCommandForInsertTemplatePermessiUtente()
        {
            ClearCommandParameters();
            Query = "INSERT INTO PermessiDatiTemplate (IdTipoLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione) " +
                    "VALUES (@IdTipoLogin, @IdPo, @Lettura, @Inserimento, @Modifica, @Eliminazione)";
            AddParameter("IdTipoLogin", SqlDbType.SmallInt);
            AddParameter("IdPo", SqlDbType.Int);
            AddParameter("Lettura", SqlDbType.Int);
            AddParameter("Inserimento", SqlDbType.Int);
            AddParameter("Modifica", SqlDbType.Int);
            AddParameter("Eliminazione", SqlDbType.Int);
        }

        /// <summary>
        /// Inserts one template permission row. With setCommand true it prepares the command
        /// itself. With false it relies on the command prepared by
        /// SetCommandForInsertTemplatePermessiUtente still being in place, with no other query run
        /// since on this object.
        /// </summary>
        private int InsertTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto, bool setCommand)
        {
            try
            {
                if (setCommand)
                {
                    SetCommandForInsertTemplatePermessiUtente();
                }

                // The item's IdLogin field carries the login type id for templates.
                // GetPermessiDatiTemplateUtente reads IdTipoLogin back under the alias IdLogin, so
                // both directions use that field.
                SetParameterValue("IdTipoLogin", permessoDatoOggetto.IdLogin);
                SetParameterValue("IdPO", permessoDatoOggetto.IdPo);
                SetParameterValue("Lettura", Convert.ToBoolean(permessoDatoOggetto.Lettura) ? -1 : 0);
                SetParameterValue("Inserimento", Convert.ToBoolean(permessoDatoOggetto.Inserimento) ? -1 : 0);
                SetParameterValue("Modifica", Convert.ToBoolean(permessoDatoOggetto.Modifica) ? -1 : 0);
                SetParameterValue("Eliminazione", Convert.ToBoolean(permessoDatoOggetto.Eliminazione) ? -1 : 0);

                try
                {
                    return ExecuteNoQuery();
                }
                catch (CommonComponents.Core.Exceptions.ThrownException ex)
                {
                    // A duplicate returns 1, so a list insert counts existing template rows as
                    // written: three items with one already present still total 3. Other failures
                    // are rethrown.
                    if (ex.InnerException is System.Data.SqlClient.SqlException)
                    {
                        if (((System.Data.SqlClient.SqlException)ex.InnerException).Number == 2627)
                        {
                            return 1;
                        }
                    }
                    throw;
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertTemplatePermessiUtente", ex, new { permessoDatoOggetto, setCommand }); }
        }

        /// <summary>
        /// Single-row entry point that prepares the command first, so it is safe to call after any
        /// other method on this object.
        /// </summary>
        internal override int InsertTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto)
        {
            try
            {
                return InsertTemplatePermessiUtente(permessoDatoOggetto, true);
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertTemplatePermessiUtente", ex, permessoDatoOggetto); }
        }

        /// <summary>
        /// Prepares the command once and then inserts each item without rebuilding it. An error
        /// other than a duplicate stops the loop and leaves the earlier rows inserted.
        /// </summary>
        internal override int InsertTemplatePermessiUtente(List<PermessoDatoOggetto> listaPermessi)
        {
            int changedRows = 0;
            try
            {
                SetCommandForInsertTemplatePermessiUtente();
                foreach (var permesso in listaPermessi)
                {
                    changedRows += InsertTemplatePermessiUtente(permesso, false);
                }
                return changedRows;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo InsertTemplatePermessiUtente", ex, listaPermessi); }
        }

        /// <summary>
        /// Returns every object with the template flags of one login type, or nulls where the type
        /// has no row. The type filter is in the ON clause for the same reason as in
        /// GetPermessiOggettiUtente. IdScheda is not selected here.
        /// </summary>
        internal override List<PermessoDatoOggetto> GetPermessiDatiTemplate(short idTipoLogin)
        {
            List<PermessoDatoOggetto> listaPermessiDatiOgg = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT po.IdPo, pd.Lettura, pd.Inserimento, pd.Modifica, pd.Eliminazione, po.Modulo, po.Oggetto " +
                        "FROM PermessiOggetti po LEFT JOIN PermessiDatiTemplate pd ON (pd.IdPo = po.IdPo) AND (pd.IdTipoLogin = @IdTipoLogin) ORDER BY po.Modulo, po.Oggetto";
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, idTipoLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    listaPermessiDatiOgg = GetAllEntities<PermessoDatoOggetto>(reader);
                }
                return listaPermessiDatiOgg;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiDatiTemplate", ex, idTipoLogin); }
        }

        /// <summary>
        /// Declares the parameters first and then assigns their values, the same two-step form used
        /// by the bulk inserts. The row is keyed by the type id held in IdLogin plus IdPo, and 0 is
        /// returned when no template row exists.
        /// </summary>
        internal override int UpdateTemplatePermessiUtente(PermessoDatoOggetto permessoDatoOggetto)
        {
            try
            {
                ClearCommandParameters();
                Query = "UPDATE PermessiDatiTemplate " +
                        "SET Lettura = @Lettura, Inserimento = @Inserimento, Modifica = @Modifica, Eliminazione = @Eliminazione " +
                        "WHERE (IdTipoLogin = @IdTipoLogin) AND (IdPo = @IdPo)";
                AddParameter("IdTipoLogin", SqlDbType.SmallInt);
                AddParameter("IdPo", SqlDbType.Int);
                AddParameter("Lettura", SqlDbType.Int);
                AddParameter("Inserimento", SqlDbType.Int);
                AddParameter("Modifica", SqlDbType.Int);
                AddParameter("Eliminazione", SqlDbType.Int);

                SetParameterValue("Lettura", Convert.ToBoolean(permessoDatoOggetto.Lettura) ? -1 : 0);
                SetParameterValue("Inserimento", Convert.ToBoolean(permessoDatoOggetto.Inserimento) ? -1 : 0);
                SetParameterValue("Modifica", Convert.ToBoolean(permessoDatoOggetto.Modifica) ? -1 : 0);
                SetParameterValue("Eliminazione", Convert.ToBoolean(permessoDatoOggetto.Eliminazione) ? -1 : 0);

                SetParameterValue("IdTipoLogin", permessoDatoOggetto.IdLogin);
                SetParameterValue("IdPO", permessoDatoOggetto.IdPo);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdateTemplatePermessiUtente", ex, permessoDatoOggetto); }
        }

        /// <summary>
        /// Returns a type's template rows in the PermessoDatoExt shape, with IdTipoLogin aliased to
        /// IdLogin. The IdLogin of each entry therefore holds the type id, not a login id.
        /// </summary>
        internal override List<PermessoDatoExt> GetPermessiDatiTemplateUtente(short idTipoLogin)
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdTipoLogin IdLogin, IdPo, Lettura, Inserimento, Modifica, Eliminazione " +
                        "FROM PermessiDatiTemplate WHERE IdTipoLogin = @IdTipoLogin";
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, idTipoLogin);

                using (DbDataReader reader = ExecuteReader())
                {
                    return GetAllEntities<PermessoDatoExt>(reader);
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetPermessiDatiTemplateUtente", ex, idTipoLogin); }
        }

        /// <summary>
        /// The first part of the UNION picks types with no LoginTipiCentri row at all; the second
        /// picks linked types, restricted to one centre when idCentro is given. Example with
        /// idCentro 4: unlinked types plus types linked to centre 4 appear, while types linked only
        /// to other centres do not. Without idCentro, every link of every linked type gives a row.
        /// </summary>
        internal override List<LoginTipo> GetListaLoginTipo(int? idCentro)
        {
            try
            {
                ClearCommandParameters();
                Query = "SELECT lt.IdTipoLogin, lt.Descrizione, ltc.IdCentro FROM LoginTipi lt LEFT JOIN LoginTipiCentri ltc ON ltc.IdTipoLogin = lt.IdTipoLogin WHERE ltc.IdTipoLogin is null and ltc.IdCentro is null " +
                        "UNION SELECT lt.IdTipoLogin, lt.Descrizione, ltc.IdCentro FROM LoginTipi lt INNER JOIN LoginTipiCentri ltc ON ltc.IdTipoLogin = lt.IdTipoLogin ";
                if (idCentro.HasValue)
                {
                    Query += "WHERE ltc.IdCentro = @IdCentro ";
                    AddParameter("IdCentro", SqlDbType.Int, idCentro);
                }
                Query += "ORDER BY lt.Descrizione";

                using (DbDataReader reader = ExecuteReader())
                {
                    return GetAllEntities<LoginTipo>(reader);
                }
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetListaLoginTipo", ex, idCentro); }
        }

        /// <summary>
        /// Sets or clears the disabled flag on Login (-1 disabled, 0 enabled), records who made the
        /// change, and stamps DataInput with the current time. The per-centre flags in LoginCentri
        /// are left alone; AbilitaDisabilitaLoginCentro handles those.
        /// </summary>
        internal override int AbilitaDisabilitaLogin(int idLogin, bool disabilitato, int idLoginInput)
        {
            try
            {
                ClearCommandParameters();
                Query =
                    "UPDATE Login SET Disabilitato=@Disabilitato, IdLoginInput=@IdLoginInput, DataInput=@DataInput " +
                    "WHERE IdLogin=@IdLogin";
                AddParameter("Disabilitato", SqlDbType.SmallInt, disabilitato ? -1 : 0);
                AddParameter("IdLoginInput", SqlDbType.Int, idLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, DateTime.Now);
                AddParameter("IdLogin", SqlDbType.Int, idLogin);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo AbilitaDisabilitaUtente", ex, new { idLogin, disabilitato, idLoginInput }); }
        }

        /// <summary>
        /// Per-centre counterpart that changes only the LoginCentri row of one login in one centre,
        /// with the same audit stamping.
        /// </summary>
        internal override int AbilitaDisabilitaLoginCentro(int idLogin, int idCentro, bool disabilitato, int idLoginInput)
        {
            try
            {
                ClearCommandParameters();
                Query =
                    "UPDATE LoginCentri SET Disabilitato=@Disabilitato, IdLoginInput=@IdLoginInput, DataInput=@DataInput " +
                    "WHERE IdLogin=@IdLogin AND IdCentro=@IdCentro";
                AddParameter("Disabilitato", SqlDbType.SmallInt, disabilitato ? -1 : 0);
                AddParameter("IdLoginInput", SqlDbType.Int, idLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, DateTime.Now);
                AddParameter("IdLogin", SqlDbType.Int, idLogin);
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo AbilitaDisabilitaLoginCentro", ex, new { idLogin, idCentro, disabilitato, idLoginInput }); }
        }

        /// <summary>
        /// Reads the whole Login row into LoginUtenteDB using the GetSingleEntity overload that
        /// takes the query text. The parameters are set up before the try, so a failure while
        /// adding them propagates without the wrapper.
        /// </summary>
        internal override LoginUtenteDB GetLogin(int idLogin)
        {
            this.ClearCommandParameters();
            Query = @"SELECT * FROM Login WHERE IdLogin = @IdLogin";
            AddParameter("IdLogin", SqlDbType.Int, idLogin);

            try
            {
                return GetSingleEntity<LoginUtenteDB>(Query);
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante la lettura deli dati login", ex, idLogin); }
        }

        /// <summary>
        /// TOP 1 with ORDER BY IdOper picks the operator with the lowest IdOper when a login has
        /// several.
        /// </summary>
        internal override Operator GetOperator(int idLogin)
        {
            this.ClearCommandParameters();
            Query = @"SELECT TOP 1 * FROM Operatori WHERE IdLogin = @IdLogin ORDER BY IdOper ASC";
            AddParameter("IdLogin", SqlDbType.Int, idLogin);

            try
            {
                return GetSingleEntity<Operator>(Query);
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante la lettura deli dati operatore", ex, idLogin); }
        }

        /// <summary>
        /// Profile update driven by LoginUtenteDB. Disabilitato, Amministratore and
        /// AmmDisCreaUtenti are passed as stored, without the bool-to-(-1/0) conversion. Role flags
        /// come from IdTipoLogin as in UpdateLogin, except that -8 sets none of them and no
        /// Specializzando column is written. A null IdTipoLogin sets all of them to 0.
        /// </summary>
        internal override int EditLogin(LoginUtenteDB LoginUtenteDB, bool withLDAP)
        {
            int changedRows;
            try
            {
                ClearCommandParameters();
                Query = "UPDATE Login " +
                        "SET CodFiscale=@CodFiscale, IdCentro=@IdCentro, Disabilitato=@Disabilitato, IdTipoLogin=@IdTipoLogin, Amministratore=@Amministratore," +
                        " IdReparto=@IdReparto, AmmDisCreaUtenti=@AmmDisCreaUtenti, Operatore=@Operatore, MedicoMMG=@MedicoMMG, " +
                        "MedicoReparto=@MedicoReparto, Paziente=@Paziente, CentroServizi=@CentroServizi, Amministrativo=@Amministrativo, " +
                        "IdLoginInput=@IdLoginInput, DataInput=@DataInput, IdPermessiUtente=@IdPermessiUtente ";
                AddParameter("CodFiscale", SqlDbType.NChar, LoginUtenteDB.CodFiscale);
                AddParameter("IdCentro", SqlDbType.Int, LoginUtenteDB.IdCentro);
                AddParameter("Disabilitato", SqlDbType.SmallInt, LoginUtenteDB.Disabilitato);
                AddParameter("IdTipoLogin", SqlDbType.SmallInt, LoginUtenteDB.IdTipoLogin);
                AddParameter("Amministratore", SqlDbType.SmallInt, LoginUtenteDB.Amministratore);
                AddParameter("IdReparto", SqlDbType.Int, LoginUtenteDB.IdReparto);
                AddParameter("AmmDisCreaUtenti", SqlDbType.SmallInt, LoginUtenteDB.AmmDisCreaUtenti);
                AddParameter("Operatore", SqlDbType.SmallInt, LoginUtenteDB.IdTipoLogin == -3 && LoginUtenteDB.IdTipoLogin != null ? -1 : 0);
                AddParameter("MedicoMMG", SqlDbType.SmallInt, LoginUtenteDB.IdTipoLogin == -4 && LoginUtenteDB.IdTipoLogin != null ? -1 : 0);
                AddParameter("MedicoReparto", SqlDbType.SmallInt, LoginUtenteDB.IdTipoLogin == -2 && LoginUtenteDB.IdTipoLogin != null ? -1 : 0);
                AddParameter("Paziente", SqlDbType.SmallInt, LoginUtenteDB.IdTipoLogin == -5 && LoginUtenteDB.IdTipoLogin != null ? -1 : 0);
                AddParameter("CentroServizi", SqlDbType.SmallInt, LoginUtenteDB.IdTipoLogin == -6 && LoginUtenteDB.IdTipoLogin != null ? -1 : 0);
                AddParameter("Amministrativo", SqlDbType.SmallInt, LoginUtenteDB.IdTipoLogin == -7 && LoginUtenteDB.IdTipoLogin != null ? -1 : 0);
                AddParameter("IdLoginInput", SqlDbType.Int, LoginUtenteDB.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, LoginUtenteDB.DataInput);
                AddParameter("IdPermessiUtente", SqlDbType.SmallInt, LoginUtenteDB.IdPermessiUtente);

                // As in UpdateLogin, the password columns change only when Password2 is non-blank.
                // Here DataPassword is taken from the object as given, not reduced to its date.
                if (!string.IsNullOrWhiteSpace(LoginUtenteDB.Password2))
                {
                    AddParameter("DataPassword", SqlDbType.SmallDateTime, LoginUtenteDB.DataPassword);
                    AddParameter("NewPassword", SqlDbType.NVarChar, LoginUtenteDB.Password2);
                    Query += ", DataPassword=@DataPassword, Password=@NewPassword ";
                }

                AddParameter("IdLogin", SqlDbType.Int, LoginUtenteDB.IdLogin);
                // Without LDAP, the update also requires the stored Password to equal
                // LoginUtenteDB.Password, so a wrong current password updates nothing and returns
                // 0. With LDAP, the id alone selects the row.
                if (withLDAP)
                {
                    Query += "WHERE IdLogin = @IdLogin";
                }
                else
                {
                    AddParameter("CurrentPassword", SqlDbType.NVarChar, LoginUtenteDB.Password);
                    Query += "WHERE IdLogin = @IdLogin AND Password = @CurrentPassword";
                }
                changedRows = ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo UpdateLogin", ex, LoginUtenteDB); }
            return changedRows;
        }

        /// <summary>
        /// Same column set and sizes as UpdateOperatore, but reads from an Operator entity; both
        /// IdOper and IdLogin must match for a row to change.
        /// </summary>
        internal override int EditOperator(Operator Operator)
        {
            try
            {
                ClearCommandParameters();
                Query = "UPDATE Operatori SET CodiceEmpam = @CodiceEmpam, Codice = @Codice, Nominativo = @Nominativo, Indirizzo = @Indirizzo, " +
                        "Localita = @Localita, Telefono = @Telefono, TelCell = @TelCell, email = @email, TipoRapporto = @TipoRapporto, " +
                        "IdLoginInput = @IdLoginInput, DataInput = @DataInput, Cognome = @Cognome, Nome = @Nome " +
                        "WHERE (IdOper = @IdOper) AND (IdLogin = @IdLogin)";
                AddParameter("CodiceEmpam", SqlDbType.NChar, 10, Operator.CodiceEmpam);
                AddParameter("Codice", SqlDbType.NChar, 10, Operator.Codice);
                AddParameter("Nominativo", SqlDbType.NVarChar, 40, Operator.Nominativo);
                AddParameter("Indirizzo", SqlDbType.NVarChar, 40, Operator.Indirizzo);
                AddParameter("Localita", SqlDbType.NVarChar, 40, Operator.Localita);
                AddParameter("Telefono", SqlDbType.NVarChar, 20, Operator.Telefono);
                AddParameter("TelCell", SqlDbType.NVarChar, 20, Operator.TelCell);
                AddParameter("email", SqlDbType.NVarChar, 50, Operator.email);
                AddParameter("TipoRapporto", SqlDbType.SmallInt, Operator.TipoRapporto);
                AddParameter("IdLoginInput", SqlDbType.Int, Operator.IdLoginInput);
                AddParameter("DataInput", SqlDbType.SmallDateTime, Operator.DataInput);
                AddParameter("Cognome", SqlDbType.NVarChar, 40, Operator.Cognome);
                AddParameter("Nome", SqlDbType.NVarChar, 30, Operator.Nome);
                AddParameter("IdOper", SqlDbType.Int, Operator.IdOper);
                AddParameter("IdLogin", SqlDbType.Int, Operator.IdLogin);

                return ExecuteNoQuery();
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nell'aggiornamento dell'utente operatore", ex, Operator); }
        }

        /// <summary>
        /// All Operatori rows, unfiltered and unordered, mapped to UtenteBase.
        /// </summary>
        internal override List<UtenteBase> GetUtenti()
        {
            this.ClearCommandParameters();
            Query = "SELECT * FROM Operatori ";
            try
            {
                return GetAllEntities<UtenteBase>(Query);
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante la lettura degli utenti", ex); }
        }

        /// <summary>
        /// The LEFT JOIN keeps centres with no matching Comuni row, whose CodComune and CodReg come
        /// back null. Results are ordered by description.
        /// </summary>
        internal override List<Centro> GetCentri()
        {
            this.ClearCommandParameters();
            Query = "SELECT IdCentro, Descrizione, TestoRTF, CodComune, CodReg FROM Centri LEFT JOIN Comuni ON Centri.IDComune=Comuni.IDComune ORDER BY Descrizione";
            try
            {
                return GetAllEntities<Centro>(Query);
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante la lettura dei centri", ex); }
        }

        /// <summary>
        /// Returns the module settings that apply to a centre: rows stored for centre 0 plus rows
        /// for the given centre, skipping IdScelta 0. When the same IdFunzione exists at both
        /// levels, both rows are returned, and choosing between them is left to the caller.
        /// </summary>
        internal override List<ImpostazioneModulo> GetImpostazioniModulo(int idCentro)
        {
            var rst = new List<ImpostazioneModulo>();
            ImpostazioneModulo impostazioneModulo = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdFunzione, IdScelta, ValoreStr, Testo, IdCentro FROM ImpostazioniModuli WHERE (IdCentro = 0 OR IdCentro = @IdCentro) AND (IdScelta <> 0)";
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                using (DbDataReader reader = ExecuteReader())
                {
                    while (reader.Read())
                    {
                        impostazioneModulo = new ImpostazioneModulo();
                        // These direct casts unbox, so IdFunzione and IdScelta must arrive as
                        // Int16 and IdCentro as Int32; any other type raises an
                        // InvalidCastException, which is wrapped. Text columns are trimmed, and a
                        // null column leaves its property at its default.
                        impostazioneModulo.IdFunzione = (short)reader["IdFunzione"];
                        impostazioneModulo.IdScelta = (short)reader["IdScelta"];
                        if (!reader.IsDBNull(reader.GetOrdinal("ValoreStr")))
                        {
                            impostazioneModulo.ValoreStr = reader["ValoreStr"].ToString().Trim();
                        }
                        if (!reader.IsDBNull(reader.GetOrdinal("Testo")))
                        {
                            impostazioneModulo.Testo = reader["Testo"].ToString().Trim();
                        }
                        if (!reader.IsDBNull(reader.GetOrdinal("IdCentro")))
                        {
                            impostazioneModulo.IdCentro = (int)reader["IdCentro"];
                        }
                        rst.Add(impostazioneModulo);
                    }
                }
                return rst;
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante la lettura delle impostazioni modulo", ex); }
        }

        /// <summary>
        /// Replaces the free-text note of a login and returns the affected row count. The
        /// parameters are added outside the try, so only the execution is wrapped.
        /// </summary>
        internal override int UpdateNoteUtenteLogin(int idLogin, string nota)
        {
            var res = 0;
            this.ClearCommandParameters();
            Query = @" UPDATE Login SET Note = @Note WHERE IdLogin = @IdLogin";
            AddParameter("Note", SqlDbType.NVarChar, nota);
            AddParameter("IdLogin", SqlDbType.Int, idLogin);
            try
            {
                res = ExecuteNoQuery();
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante l'update della nota", ex); }
            return res;
        }

        /// <summary>
        /// Reads the score row of one centre, mapped to ScoreQCentro.
        /// </summary>
        internal override ScoreQCentro GetScoreQCentro(int IdCentro)
        {
            this.ClearCommandParameters();
            Query = @"SELECT IdCentro, ScoreQAttuale, DataCalcoloScoreQ, ScoreQAnnoPrec, AnnoPrec, IdLoginInput, DataInput FROM ScoreQCentro WHERE IdCentro = @IdCentro";
            AddParameter("IdCentro", SqlDbType.Int, IdCentro);
            try
            {
                return GetSingleEntity<ScoreQCentro>(Query);
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante il recupero dello scoreQ del centro", ex, IdCentro); }
        }

        /// <summary>
        /// Stores the centre header twice, as RTF in testoRTF and as plain text in Testo, both
        /// bound as NText. Returns 0 when the centre id does not exist.
        /// </summary>
        internal override int UpdateIntestazioneCentro(int idCentro, string intestazioneRtf, string intestazioneText)
        {
            var res = 0;
            this.ClearCommandParameters();
            Query = @" UPDATE Centri SET testoRTF = @IntestazioneRtf, Testo = @IntestazioneText WHERE IdCentro = @IdCentro";
            AddParameter("IntestazioneRtf", SqlDbType.NText, intestazioneRtf);
            AddParameter("IntestazioneText", SqlDbType.NText, intestazioneText);
            AddParameter("IdCentro", SqlDbType.Int, idCentro);
            try
            {
                res = ExecuteNoQuery();
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante l'update dell'inestazione del centro", ex, idCentro); }
            return res;
        }

        /// <summary>
        /// Uses the same joins as GetUtenteLogin by name but returns every joined row, so a login
        /// with several operators gives several entries. Password2, AmmDisCreaUtenti and
        /// IdPermessiUtente are not selected.
        /// </summary>
        internal override List<Utente> GetListaUtenteLogin(string userName)
        {
            List<Utente> utente = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT l.IdLogin, l.Login, l.Password, l.DataPassword, l.CodFiscale, l.IdReparto, " +
                        "l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.Note, o.IdOper, o.Nominativo, o.Cognome, o.Nome, o.Codice, " +
                        "re.EventiAbilitati FROM Login l LEFT OUTER JOIN Operatori o ON l.IdLogin = o.IdLogin " +
                        "LEFT OUTER JOIN RepartiEventi re ON l.IdReparto = re.IdReparto AND l.IdTipoLogin = re.IdTipoLogin " +
                        "WHERE (l.Login = @Login)";
                AddParameter("Login", SqlDbType.NVarChar, userName.Trim());

                using (DbDataReader reader = ExecuteReader())
                {
                    utente = GetAllEntities<Utente>(reader);
                }
                return utente;
            }
            catch (CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new CommonComponents.Core.Exceptions.ThrownException("Errore nel metodo GetListaUtenteLogin", ex, new { userName }); }
        }

        /// <summary>
        /// Unlike GetImpostazioniModulo, this reads only the first row and does not skip IdScelta
        /// 0. The query has no ORDER BY, so when both a centre-0 row and a centre-specific row
        /// exist, the row used is whichever the server returns first. Returns null when nothing
        /// matches.
        /// </summary>
        internal override ImpostazioneModulo GetImpostazioneModulo(int idCentro, short idFunzione)
        {
            ImpostazioneModulo rst = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdFunzione, IdScelta, ValoreStr, Testo, IdCentro FROM ImpostazioniModuli WHERE (IdFunzione=@IdFunzione) AND (IdCentro = 0 OR IdCentro = @IdCentro)";
                AddParameter("IdFunzione", SqlDbType.SmallInt, idFunzione);
                AddParameter("IdCentro", SqlDbType.Int, idCentro);

                using (DbDataReader reader = ExecuteReader())
                {
                    if (reader.Read())
                    {
                        rst = new ImpostazioneModulo();
                        rst.IdFunzione = (short)reader["IdFunzione"];
                        rst.IdScelta = (short)reader["IdScelta"];
                        if (!reader.IsDBNull(reader.GetOrdinal("ValoreStr")))
                        {
                            rst.ValoreStr = reader["ValoreStr"].ToString().Trim();
                        }
                        if (!reader.IsDBNull(reader.GetOrdinal("Testo")))
                        {
                            rst.Testo = reader["Testo"].ToString().Trim();
                        }
                        if (!reader.IsDBNull(reader.GetOrdinal("IdCentro")))
                        {
                            rst.IdCentro = (int)reader["IdCentro"];
                        }
                    }
                }
                return rst;
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante la lettura delle impostazioni modulo", ex); }
        }

        /// <summary>
        /// Appends one activity record. Data is bound as DateTime rather than SmallDateTime, so
        /// seconds are kept, unlike the other timestamps in this class.
        /// </summary>
        internal override int AddLogAttivitaUtenti(LogAttivitaUtenti attivita)
        {
            var res = 0;
            this.ClearCommandParameters();
            Query = @"INSERT INTO LogAttivitaUtenti (IdLogin, IdCentro, Data, TipoAttivita, IndirizzoIP, SistemaOperativo) VALUES (@IdLogin, @IdCentro, @Data, @TipoAttivita, @IndirizzoIP, @SistemaOperativo)";
            AddParameter("IdLogin", SqlDbType.Int, attivita.IdLogin);
            AddParameter("IdCentro", SqlDbType.Int, attivita.IdCentro);
            AddParameter("Data", SqlDbType.DateTime, attivita.Data);
            AddParameter("TipoAttivita", SqlDbType.Int, attivita.TipoAttivita);
            AddParameter("IndirizzoIP", SqlDbType.NVarChar, attivita.IndirizzoIP);
            AddParameter("SistemaOperativo", SqlDbType.NVarChar, attivita.SistemaOperativo);
            try
            {
                res = ExecuteNoQuery();
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante l'inserimento dell'attività nel log", ex, attivita); }
            return res;
        }

        /// <summary>
        /// Returns one setting across all centres, including centre 0, skipping IdScelta 0.
        /// IdFunzione is taken from the argument rather than read from the row.
        /// </summary>
        internal override List<ImpostazioneModulo> GetImpostazioniModuloByIdFunzione(short idFunzione)
        {
            var rst = new List<ImpostazioneModulo>();
            ImpostazioneModulo impostazioneModulo = null;
            try
            {
                ClearCommandParameters();
                Query = "SELECT IdFunzione, IdScelta, ValoreStr, Testo, IdCentro FROM ImpostazioniModuli WHERE (IdFunzione = @IdFunzione) AND (IdScelta <> 0)";
                AddParameter("IdFunzione", SqlDbType.SmallInt, idFunzione);

                using (DbDataReader reader = ExecuteReader())
                {
                    while (reader.Read())
                    {
                        impostazioneModulo = new ImpostazioneModulo();
                        impostazioneModulo.IdFunzione = idFunzione;
                        impostazioneModulo.IdScelta = (short)reader["IdScelta"];
                        if (!reader.IsDBNull(reader.GetOrdinal("ValoreStr")))
                        {
                            impostazioneModulo.ValoreStr = reader["ValoreStr"].ToString().Trim();
                        }
                        if (!reader.IsDBNull(reader.GetOrdinal("Testo")))
                        {
                            impostazioneModulo.Testo = reader["Testo"].ToString().Trim();
                        }
                        if (!reader.IsDBNull(reader.GetOrdinal("IdCentro")))
                        {
                            impostazioneModulo.IdCentro = (int)reader["IdCentro"];
                        }
                        rst.Add(impostazioneModulo);
                    }
                }
                return rst;
            }
            catch (SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException)
            { throw; }
            catch (Exception ex)
            { throw new SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions.ThrownException("Errore durante la lettura delle impostazioni modulo", ex); }
        }

        /// <summary>
        /// Disables every Login row with this name and then their LoginCentri rows. There is no
        /// try/catch here, so exceptions reach the caller as the base class raises them.
        /// </summary>
        internal override int DisabilitaUtenteLDAPlus(string login)
        {
            int res = 0;

            this.ClearCommandParameters();
            Query = @"UPDATE Login SET Disabilitato = -1 WHERE (Login = @Login)";
            AddParameter("Login", SqlDbType.VarChar, login);
            res = this.ExecuteNoQuery();

            // The first update's count decides: when no Login row matched, LoginCentri is left
            // alone.
            if (res > 0)
            {
                // The parameters are not cleared, so @Login from the first statement is reused by
                // the subquery. The count of this second update is discarded, and only the Login
                // count is returned.
                Query = @"UPDATE LoginCentri SET Disabilitato = -1 WHERE (IdLogin IN (SELECT IdLogin FROM Login WHERE (Login = @Login)))";
                this.ExecuteNoQuery();
            }

            return res;
        }

        /// <summary>
        /// Maps each default centre to a login id for every Login row with this name. Rows with a
        /// null centre are skipped, and when two logins share a centre the first one read is kept.
        /// Example: rows (10, 3), (11, 3), (12, 4) give {3: 10, 4: 12}.
        /// </summary>
        internal override Dictionary<int, int> VerificaLoginLDAPPlus(string login)
        {
            this.ClearCommandParameters();
            Query = @"SELECT l.IdLogin, l.IDCentro FROM Login l WHERE (l.Login = @Login)";
            AddParameter("Login", SqlDbType.VarChar, login);

            var res = new Dictionary<int, int>();
            int idCentro = 0;
            int idLogin = 0;
            using (var reader = base.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        if (reader["IDCentro"] != DBNull.Value)
                        {
                            idCentro = Convert.ToInt32(reader["IDCentro"]);
                            if (!res.ContainsKey(idCentro))
                            {
                                idLogin = Convert.ToInt32(reader["IdLogin"]);
                                res.Add(idCentro, idLogin);
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Reads only IdLogin and IdOper, so every other LoginOperatore field is left unfilled by
        /// this query. There is no try/catch, so errors are not wrapped.
        /// </summary>
        internal override LoginOperatore GetLoginOperatoreLDAPPlus(int idLogin)
        {
            LoginOperatore loginOperatore = null;

            this.ClearCommandParameters();
            Query = @"SELECT o.IdLogin, o.IdOper FROM Operatori o WHERE (o.IdLogin = @IdLogin)";
            this.AddParameter("IdLogin", SqlDbType.Int, 4, idLogin);
            using (DbDataReader reader = ExecuteReader())
            {
                loginOperatore = GetSingleEntity<LoginOperatore>(reader);
            }

            return loginOperatore;
        }

        /// <summary>
        /// Like GetUtenteLogin by id, but also selects sUserAuth and Specializzando. There is no
        /// try/catch, so exceptions reach the caller unwrapped.
        /// </summary>
        internal override Utente GetUtenteLoginLDAPPlus(int idLogin)
        {
            Utente utente = null;

            this.ClearCommandParameters();
            Query = @"SELECT l.IdLogin, l.Login, l.Password, l.Password2, l.DataPassword, l.CodFiscale, l.IdReparto, " +
                        "l.IDCentro IdCentro, l.IdTipoLogin, l.Amministratore, l.Disabilitato, l.AmmDisCreaUtenti, " +
                        "l.IdPermessiUtente, l.Note, l.sUserAuth, l.Specializzando, o.IdOper, o.Nominativo, o.Cognome, o.Nome, o.Codice, " +
                        "re.EventiAbilitati FROM Login l    " +
                        "LEFT OUTER JOIN Operatori o ON l.IdLogin = o.IdLogin " +
                        "LEFT OUTER JOIN RepartiEventi re ON l.IdReparto = re.IdReparto AND l.IdTipoLogin = re.IdTipoLogin " +
                        "WHERE (l.IdLogin = @IdLogin)";
            this.AddParameter("IdLogin", SqlDbType.Int, 4, idLogin);
            using (DbDataReader reader = ExecuteReader())
            {
                utente = GetSingleEntity<Utente>(reader);
            }

            return utente;
        }
    }
}
