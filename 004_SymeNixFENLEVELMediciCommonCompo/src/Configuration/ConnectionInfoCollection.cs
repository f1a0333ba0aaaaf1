/*
 * Holds the ConnectionInfo entries of the connection section, keyed by their Name. The
 * configuration system calls CreateNewElement for each child element whose tag IsElementName
 * accepts. It stores each entry under GetElementKey, and the two indexers read entries back by
 * position or by name.
 */
using System;
using System.Configuration;

namespace SymeNix.FENLEVEL.Medici.CommonComponents.DataAccess.Configuration
{
    [ConfigurationCollection(typeof(ConnectionInfo))]
    internal class ConnectionInfoCollection : ConfigurationElementCollection
    {
        internal const string PropertyName = "ConnectionInfo";

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // A basic map: entries appear as plain ConnectionInfo child elements, without add,
                // remove or clear directives.
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        protected override string ElementName
        {
            get
            {
                return PropertyName;
            }
        }

        protected override bool IsElementName(string elementName)
        {
            // Tag matching ignores case, so "connectioninfo" is also accepted.
            return elementName.Equals(PropertyName, StringComparison.InvariantCultureIgnoreCase);
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ConnectionInfo();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ConnectionInfo)element).Name;
        }
        
        public ConnectionInfo this[int idx]
        {
            get { return (ConnectionInfo)BaseGet(idx); }
        }
        /// <summary>
        /// Hides the base indexer and returns null for an unknown name.
        /// </summary>
        public new ConnectionInfo this[string key]
        {
            get { return (ConnectionInfo)BaseGet(key); }
        }
    }
}
