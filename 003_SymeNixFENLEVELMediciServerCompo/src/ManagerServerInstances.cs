/*
 * Entry point for reading and updating the database settings. A constructor picks the SQL Server
 * or Oracle query class, either from the configured engine type or from an existing data-access
 * object. The internal methods open the connection, run the query and always close it. Failures
 * become a Warning status on the ServiceResult instead of an exception. GetSettings serves the
 * copy cached by DatiStaticiServer, whose first creation calls GetSettingsInternal.
 * UpdateSettingsInternal writes to the database and then replaces that cached copy.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess;
using SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances.ADOModels;
using System;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances
{
    public class ManagerServerInstances
    {
        #region Private Members
        /// <summary>
        /// Chosen once in a constructor and reused by every method.
        /// </summary>
        private ADOServerInstances m_ADOServerInstances;
        #endregion
        #region CTORs
        public ManagerServerInstances(string localConnectionString = null)
        {
            try
            {
                InitConnections(localConnectionString);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel construttore del ManagerComplicanze",
                                          ex);
            }
        }

        public ManagerServerInstances(BaseDataAccess dataAccess)
        {
            try
            {
                // Only SQLServer is checked, so any other engine type gets the Oracle class.
                if (dataAccess.DBEngineType == DBEngineType.SQLServer)
                {
                    m_ADOServerInstances = new SQLServerInstances(dataAccess);
                }
                else
                {
                    m_ADOServerInstances = new ORACLEServerInstances(dataAccess);
                }
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore nel construttore del ManagerServerInstances",
                                          ex,
                                          dataAccess);
            }
        }
        #endregion
        #region Private Methods
        private void InitConnections(string localConnectionString)
        {
            try
            {
                string connString = string.Empty;

                // A null or empty argument falls back to the connection string configured under
                // Constants.CurrentConnectionName.
                if (string.IsNullOrEmpty(localConnectionString))
                {
                    connString = ConnectionStringsManager.Instance[Constants.CurrentConnectionName];
                }
                else
                {
                    connString = localConnectionString;
                }

                // The engine comes from Constants.CurrentDBEngineType, not from the connection
                // string, so a local string is always paired with the configured engine.
                if (Constants.CurrentDBEngineType == DBEngineType.SQLServer)
                    m_ADOServerInstances = new SQLServerInstances(connString);
                else
                    m_ADOServerInstances = new ORACLEServerInstances(connString);
            }
            catch (ThrownException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ThrownException("Errore durante l'InitConnections del modulo ManagerServerInstances",
                                          ex);
            }
        }
        #endregion
        #region System Methods

        public ServiceResult<DbSettings> GetSettings(string LocalConnectionName = null)
        {
            // The argument only matters before DatiStaticiServer is first created; afterwards the
            // cached settings stay as first loaded. This returns the cached object, not a fresh
            // read, and the Result is null if the first load failed.
            if (LocalConnectionName != null) { DatiStaticiServer.LocalConnectionString = LocalConnectionName; }

            return new ServiceResult<DbSettings>
            {
                Result = DatiStaticiServer.Instance.Settings
            };
        }

        internal ServiceResult<DbSettings> GetSettingsInternal()
        {
            ServiceResult<DbSettings> ret = new ServiceResult<DbSettings>();

            try
            {
                m_ADOServerInstances.OpenConnection();

                m_ADOServerInstances.ClearCommandParameters();

                DbSettings settings = m_ADOServerInstances.GetSettings();

                // When the query returns null, default settings are used, with only Language set
                // to "en-GB".
                if (settings == null)
                {
                    // default settings
                    settings = new DbSettings()
                    {
                        Language = "en-GB"
                    };
                }

                ret.Result = settings;
            }
            catch (ThrownException ex)
            {
                // Errors are reported rather than thrown: Status becomes Warning and Result is
                // never assigned.
                ret.Status = Status.Warning;
                ret.StatusMessage = "Errore nella lettura dei settings.";
                ret.ThrownException = ex;
            }
            catch (Exception ex)
            {
                ret.Status = Status.Warning;
                ret.StatusMessage = "Errore nella lettura dei settings.";
                ret.ThrownException = new ThrownException("Errore nella lettura dei settings.",
                                                          ex);
            }
            finally
            {
                // Runs on success and on failure, so the connection opened above is closed either
                // way.
                m_ADOServerInstances.CloseConnection();
            }

            return ret;
        }

        public ServiceResult<int> UpdateSettings(DbSettings settings)
        {
            return UpdateSettingsInternal(settings);
        }

        internal ServiceResult<int> UpdateSettingsInternal(DbSettings settings)
        {
            ServiceResult<int> ret = new ServiceResult<int>();

            try
            {
                m_ADOServerInstances.OpenConnection();

                m_ADOServerInstances.ClearCommandParameters();

                int updatedRecords = m_ADOServerInstances.UpdateSettings(settings);

                // Records the affected row count even when it is zero. Next, the cache is replaced
                // by the whole passed object, even though the UPDATE stores only
                // DimensioneMaxAllegatiMB. If the cache does not exist yet, this access first
                // loads it from the database.
                ret.Result = updatedRecords;

                // update static data
                DatiStaticiServer.Instance.Settings = settings;
            }
            catch (ThrownException ex)
            {
                // A failed write skips the cache update, so the cache keeps its previous value.
                ret.Status = Status.Warning;
                ret.StatusMessage = "Errore nell'update dei settings.";
                ret.ThrownException = ex;
            }
            catch (Exception ex)
            {
                ret.Status = Status.Warning;
                ret.StatusMessage = "Errore nell'update dei settings.";
                ret.ThrownException = new ThrownException("Errore nell'update dei settings.",
                                                          ex, settings);
            }
            finally
            {
                // Closes the connection whatever the outcome.
                m_ADOServerInstances.CloseConnection();
            }

            return ret;
        }
        #endregion
    }
}
