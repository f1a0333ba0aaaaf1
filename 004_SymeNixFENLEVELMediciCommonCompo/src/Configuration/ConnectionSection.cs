/*
 * Maps the "ConnectionSection" configuration section: a ConnectionInfos collection plus the name
 * of the connection to treat as current.
 */
using System.Configuration;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration
{
    internal class ConnectionSection : ConfigurationSection
    {
        [ConfigurationProperty("ConnectionInfos")]
        public ConnectionInfoCollection ConnectionInfos
        {
            get { return (ConnectionInfoCollection)base["ConnectionInfos"]; }
            set { base["ConnectionInfos"] = value; }
        }

        /// <summary>
        /// Defaults to empty; ConnectionStringsManager.Instance sets the global current connection
        /// only when this is non-blank.
        /// </summary>
        [ConfigurationProperty("CurrentConnection", DefaultValue = "", IsRequired = false, IsKey = true)]
        public string CurrentConnection
        {
            get { return (string)base["CurrentConnection"]; }
            set { base["CurrentConnection"] = value; }
        }
    }
}
