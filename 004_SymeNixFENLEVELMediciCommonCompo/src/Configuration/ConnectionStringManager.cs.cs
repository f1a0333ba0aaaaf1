/*
 * Exposes connection strings built from the configured ConnectionInfo entries through a lazily
 * created shared instance. The first access to Instance loads ConfigSettings and, if the section
 * names a current connection, publishes its name and engine type to Constants. The indexers return
 * either a plain provider string or an Entity Framework string that wraps it. IsDbCrypted depends
 * on Instance having been read first.
 */
using System.Data.SqlClient;
using System.Reflection;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration
{
    public class ConnectionStringsManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        static ConnectionStringsManager m_ConnectionStringsManager;
        ConfigSettings m_ConfigSettings;

        public static ConnectionStringsManager Instance
        {
            get
            {
                if (m_ConnectionStringsManager == null)
                {
                    m_ConnectionStringsManager = new ConnectionStringsManager();
                    if (m_ConnectionStringsManager.m_ConfigSettings == null)
                        m_ConnectionStringsManager.m_ConfigSettings = new ConfigSettings();

                    // Runs once, on creation: for CurrentConnection "Main",
                    // Constants.CurrentConnectionName becomes "Main" and CurrentDBEngineType takes
                    // that entry's DBType.
                    if (!string.IsNullOrWhiteSpace(m_ConnectionStringsManager.m_ConfigSettings.ConnectionConfiguration.CurrentConnection))
                    {
                        Constants.CurrentConnectionName = m_ConnectionStringsManager.m_ConfigSettings.ConnectionConfiguration.CurrentConnection;
Constants.CurrentDBEngineType = m_ConnectionStringsManager.m_ConfigSettings.ConnectionInfos[Constants.CurrentConnectionName].DBType;
                    }
                }

                return m_ConnectionStringsManager;
            }
        }

        public string this[string ConnectionName]
        {
            get
            {
                if (m_ConfigSettings == null)
                    m_ConfigSettings = new ConfigSettings();
                // Returns the provider string that ConnectionInfo.ConnectionString builds for the
                // named entry.
                return m_ConfigSettings.ConnectionInfos[ConnectionName].ConnectionString;
            }
        }

        /// <summary>
        /// A partire dalla stringa di connessione memorizzata nel web.config restituisce 
        ///  una stringa di connessione che Entity Framework può usare 
        /// </summary>
        /// <param name="DbType">la stringa di connessione ha il provider mentre questo parametro indica il tipo di db a cui ci si vuole connettere</param>
        /// <param name="ConnectionName">Nome della connessione da utilizzare</param>
        /// <returns></returns>
        public string this[DBEngineType DbType, string ConnectionName]
        {
            // The DbType argument, not the entry's configured DBType, picks the template; only
            // SQLServer and ORACLE are handled, and any other value throws.
            get
            {
                if (m_ConfigSettings == null)
                    m_ConfigSettings = new ConfigSettings();

                if (DbType == DBEngineType.SQLServer)
                    return string.Format("metadata=res://{1}/EFModels.SQLModel.csdl|res://{1}/EFModels.SQLModel.ssdl|res://{1}/EFModels.SQLModel.msl;provider=System.Data.SqlClient;provider connection string=\"{0};App=EntityFramework\"", m_ConfigSettings.ConnectionInfos[ConnectionName].ConnectionString, Assembly.GetCallingAssembly().GetName().Name);
                else if (DbType == DBEngineType.ORACLE)
                    return string.Format("metadata=res://{1}/Models.ORACLEModel.csdl|res://{1}/Models.ORACLEModel.ssdl|res://{1}/Models.ORACLEModel.msl;provider=Oracle.ManagedDataAccess.Client;provider connection string=\"{0}\"", m_ConfigSettings.ConnectionInfos[ConnectionName].ConnectionString, Assembly.GetCallingAssembly().GetName().Name);
                else
                    throw new System.Exception(string.Format("Il tipo di database {0} non è supportato", DbType.ToString()));
            }
        }

        /// <summary>
        /// restituisce true se il database della connessione è crittografato
        /// </summary>
        /// <returns></returns>
        public static bool IsDbCrypted(string ConnectionName)
        {
            // Returns false until Instance has been accessed; after that it reports the entry's
            // CryptedDb flag.
            return m_ConnectionStringsManager != null && m_ConnectionStringsManager.m_ConfigSettings.ConnectionInfos[ConnectionName].CryptedDb;
        }
    }
}
