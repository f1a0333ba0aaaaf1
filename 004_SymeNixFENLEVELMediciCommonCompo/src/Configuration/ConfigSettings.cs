/*
 * Reads the "ConnectionSection" section through ConfigurationManager each time a property is used,
 * and exposes its connection entries as the raw collection or as a filtered sequence.
 */
using System.Collections.Generic;
using System.Configuration;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration
{
    internal class ConfigSettings
    {
        public ConnectionSection ConnectionConfiguration { get { return (ConnectionSection)ConfigurationManager.GetSection("ConnectionSection"); } }
        public ConnectionInfoCollection ConnectionInfos { get { return ConnectionConfiguration.ConnectionInfos; } }

        public IEnumerable<ConnectionInfo> ConnectionInfo
        {
            get 
            {
                // The sequence is lazy and skips null entries, so the section is read only when
                // enumeration starts.
                foreach (ConnectionInfo element in ConnectionInfos)
                    if (element != null)
                        yield return element;
            }
        }

    }
}
