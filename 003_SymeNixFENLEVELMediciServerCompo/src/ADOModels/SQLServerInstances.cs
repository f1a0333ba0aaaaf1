/*
 * SQL Server implementation of the settings queries. Each method clears leftover command
 * parameters, sets Query and runs it through the inherited helpers. A ThrownException passes
 * through unchanged, and any other exception is wrapped in one. The caller opens and closes the
 * connection.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using System;
using System.Data;
using System.Data.SqlClient;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.ADOModels
{
    public class SQLServerInstances : ADOServerInstances
    {
        #region CTORs

        /// <summary>
        /// Uses the configured connection string but forces the SQL Server engine type, whatever
        /// Constants.CurrentDBEngineType says.
        /// </summary>
        public SQLServerInstances() : base(DBEngineType.SQLServer) { }

        public SQLServerInstances(string ConnectionString) : base(ConnectionString, DBEngineType.SQLServer) { }

        public SQLServerInstances(BaseDataAccess dataAccess) : base(dataAccess) { }

        #endregion
        #region QUERIES

        #region SYSTEM QUERIES

        internal override DbSettings GetSettings()
        {
            ClearCommandParameters();

            // Reads every column, and GetSingleEntity maps the result to one DbSettings object.
            Query = "SELECT * FROM Settings";

            try
            {
                DbSettings ret = GetSingleEntity<DbSettings>(Query);

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante la lettura dei settings", ex);
            }
        }

        internal override int UpdateSettings(DbSettings settings)
        {
            int ret = 0;

            ClearCommandParameters();

            // SQL Server parameters use an @ prefix, while AddParameter gets the bare name. The
            // statement has no WHERE clause, so it sets the column on every row of Settings.
            Query = "UPDATE Settings SET DimensioneMaxAllegatiMB = @DimensioneMaxAllegatiMB ";

            AddParameter("DimensioneMaxAllegatiMB", SqlDbType.Int, settings.DimensioneMaxAllegatiMB);

            try
            {
                // The result is whatever count ExecuteNoQuery reports for the statement.
                ret = ExecuteNoQuery();

                return ret;
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The settings object is passed along with the wrapped exception.
                throw new ThrownException("Errore durante la modifica delle impostazioni", ex, settings);
            }
        }
        #endregion
        #endregion
    }
}
