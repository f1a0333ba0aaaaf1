/*
 * Abstract base for the settings-table queries, built on BaseDataAccess so that a subclass can
 * read and update the settings record on either SQL Server or Oracle. ManagerServerInstances picks
 * the subclass and calls only these two abstract methods.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.ADOModels
{
    public abstract class ADOServerInstances : BaseDataAccess
    {
        #region SYSTEM QUERIES

        internal abstract DbSettings GetSettings();
        internal abstract int UpdateSettings(DbSettings settings);

        #endregion
        #region CTORs

        /// <summary>
        /// Both the connection string, looked up under Constants.CurrentConnectionName, and the
        /// engine type come from the shared configuration.
        /// </summary>
        protected ADOServerInstances() : base(CommonComponents.DataAccess.Configuration.ConnectionStringsManager.Instance[Constants.CurrentConnectionName],
                                              Constants.CurrentDBEngineType) { }

        /// <summary>
        /// Uses the configured connection string but lets the subclass fix the engine type.
        /// </summary>
        protected ADOServerInstances(DBEngineType DbType)
            : base(CommonComponents.DataAccess.Configuration.ConnectionStringsManager.Instance[Constants.CurrentConnectionName], DbType) { }

        protected ADOServerInstances(string ConnectionString, DBEngineType DbType) : base(ConnectionString, DbType) { }

        /// <summary>
        /// Builds on an existing data-access object instead of a connection string.
        /// </summary>
        protected ADOServerInstances(BaseDataAccess dataAccess) : base(dataAccess) { }

        #endregion
    }
}
