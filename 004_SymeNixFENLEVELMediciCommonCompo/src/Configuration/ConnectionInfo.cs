/*
 * Describes one named database connection, read from a ConnectionInfo configuration element, and
 * turns it into a provider connection string. Each setting is an attribute kept in the
 * ConfigurationElement property bag, and its declared default applies when the attribute is
 * absent. ConnectionString picks a connection string builder from DBType, decrypts the stored
 * password and copies over only the settings that provider's builder is given here.
 */
using System.Configuration;
using System.Data.SqlClient;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Utilities;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration
{

    /// <summary>
    /// Created by ConnectionInfoCollection for each entry; settings are only reachable through the
    /// typed properties below.
    /// </summary>
    internal class ConnectionInfo : ConfigurationElement
    {
        public ConnectionInfo()
        {
        }

        /// <summary>
        /// Nome della connessione
        /// </summary>
        [ConfigurationProperty("Name", DefaultValue = "", IsRequired = true, IsKey = true)]
        public string Name
        {
            // Name is the collection key: ConnectionInfoCollection and ConnectionStringsManager
            // look entries up by this value.
            get { return (string)base["Name"]; }
            set { base["Name"] = value; }
        }

        /// <summary>
        /// Selects the branch in ConnectionString; when the attribute is omitted it defaults to
        /// SQLServer.
        /// </summary>
        [ConfigurationProperty("DBType", DefaultValue = DBEngineType.SQLServer, IsRequired = true, IsKey = false)]
        public DBEngineType DBType
        {
            get { return (DBEngineType)base["DBType"]; }
            set { base["DBType"] = value; }
        }

        [ConfigurationProperty("Server", DefaultValue = "", IsRequired = true, IsKey = false)]
        public string Server
        {
            get { return (string)base["Server"]; }
            set { base["Server"] = value; }
        }
        /// <summary>
        /// Used only for SQL Server as InitialCatalog; the Oracle branches ignore it.
        /// </summary>
        [ConfigurationProperty("Database", DefaultValue = "EtWeb", IsRequired = false, IsKey = false)]
        public string Database
        {
            get { return (string)base["Database"]; }
            set { base["Database"] = value; }
        }
        [ConfigurationProperty("Username", DefaultValue = "", IsRequired = true, IsKey = false)]
        public string Username
        {
            get { return (string)base["Username"]; }
            set { base["Username"] = value; }
        }
        /// <summary>
        /// The value is stored encrypted: ConnectionString passes it through
        /// Cryptography.DecryptData, which also happens to the default when no Password attribute
        /// is given.
        /// </summary>
        [ConfigurationProperty("Password", DefaultValue = "<ENCRYPTED_DEFAULT_PASSWORD>", IsRequired = false, IsKey = false)]
        public string Password
        {
            get { return (string)base["Password"]; }
            set { base["Password"] = value; }
        }
        /// <summary>
        /// Encrypt, ConnectTimeout and IntegratedSecurity reach only the SQL Server builder.
        /// </summary>
        [ConfigurationProperty("Encrypt", DefaultValue = false, IsRequired = false, IsKey = false)]
        public bool Encrypt
        {
            get { return (bool)base["Encrypt"]; }
            set { base["Encrypt"] = value; }
        }
        /// <summary>
        /// In seconds, as SqlConnectionStringBuilder reads it; 15 is used when the attribute is
        /// missing.
        /// </summary>
        [ConfigurationProperty("ConnectTimeout", DefaultValue = 15, IsRequired = false, IsKey = false)]
        public int ConnectTimeout
        {
            get { return (int)base["ConnectTimeout"]; }
            set { base["ConnectTimeout"] = value; }
        }
        [ConfigurationProperty("PersistSecurityInfo", DefaultValue = true, IsRequired = false, IsKey = false)]
        public bool PersistSecurityInfo
        {
            get { return (bool)base["PersistSecurityInfo"]; }
            set { base["PersistSecurityInfo"] = value; }
        }
        /// <summary>
        /// When true, SqlClient authenticates with the Windows identity instead of Username and
        /// Password.
        /// </summary>
        [ConfigurationProperty("IntegratedSecurity", DefaultValue = false, IsRequired = false, IsKey = false)]
        public bool IntegratedSecurity
        {
            get { return (bool)base["IntegratedSecurity"]; }
            set { base["IntegratedSecurity"] = value; }
        }

        /// <summary>
        /// Not used in ConnectionString; ConnectionStringsManager.IsDbCrypted reads it.
        /// </summary>
        [ConfigurationProperty("CryptedDb", DefaultValue = false, IsRequired = false, IsKey = false)]
        public bool CryptedDb
        {
            get { return (bool)base["CryptedDb"]; }
            set { base["CryptedDb"] = value; }
        }

        [ConfigurationProperty("ColumnEncryptionSetting", DefaultValue = false, IsRequired = false, IsKey = false)]
        public bool ColumnEncryptionSetting
        {
            get { return (bool)base["ColumnEncryptionSetting"]; }
            set { base["ColumnEncryptionSetting"] = value; }
        }

        /// <summary>
        /// Built again on every read, so the password is decrypted on each access and config
        /// changes seen by the element are picked up.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                if (this.DBType == DBEngineType.SQLServer)
                {
					string connectionString = new SqlConnectionStringBuilder
					{
						DataSource = this.Server,
						InitialCatalog = this.Database,
						UserID = this.Username,
						Password = Cryptography.DecryptData(this.Password),
						Encrypt = this.Encrypt,
						ConnectTimeout = this.ConnectTimeout,
						PersistSecurityInfo = this.PersistSecurityInfo,
						IntegratedSecurity = this.IntegratedSecurity
					}.ConnectionString;
					// Appended as raw text after the builder output, e.g. "Data Source=srv;Initial
					// Catalog=EtWeb;...;Connect Timeout=15" becomes "...;Connect Timeout=15;
					// Column Encryption Setting=enabled".
					if (this.ColumnEncryptionSetting)
					{
						connectionString += "; Column Encryption Setting=enabled";
					}
					return connectionString;
                }
                else if (this.DBType == DBEngineType.ORACLE)
                {
                    // Uses the System.Data.OracleClient builder; Server serves as DataSource and
                    // only user, password and PersistSecurityInfo are set.
                    return new System.Data.OracleClient.OracleConnectionStringBuilder
                    {
                        DataSource = this.Server,
                        UserID = this.Username,
                        Password = Cryptography.DecryptData(this.Password),
                        PersistSecurityInfo = this.PersistSecurityInfo
                    }.ConnectionString;
                }
                else if (this.DBType == DBEngineType.ORACLE_MANAGED_DATA_ACCESS)
                {
                    // Same settings, built with the Oracle.ManagedDataAccess builder; any other
                    // DBType value falls through to the exception.
                    return new Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder
                    {
                        DataSource = this.Server,
                        UserID = this.Username,
                        Password = Cryptography.DecryptData(this.Password),
                        PersistSecurityInfo = this.PersistSecurityInfo
                    }.ConnectionString;
                }
                else
                    throw new System.Exception("Tipo di database non riconosciuto nel file di configurazione");
            }
        }
    }
}
