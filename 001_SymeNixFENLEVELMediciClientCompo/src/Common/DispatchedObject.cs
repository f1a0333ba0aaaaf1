using System;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
     /// <summary>
     /// One key/value pair for the destination page, carried by DispatchChangesEventArgs.
     /// </summary>
     public class DispatchedObject    
    {
        /// <summary>
        /// Holds the zero value of PageNotifications until a key is set.
        /// </summary>
        private PageNotifications m_Key = 0;
        /// <summary>
        /// Chiave pubblicabile sulla pagina di arrivo.
        /// </summary>
        public PageNotifications Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        /// <summary>
        /// May be null; key and value have public setters, so they can change after construction.
        /// </summary>
        private Object m_Value = null;

        /// <summary>
        /// Oggetto pubblicabile sulla pagina di arrivo.
        /// </summary>
        public Object Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        /// <summary>
        /// Costruttore
        /// </summary>
        /// <param name="key">Chiave per identificare la proprietà sulla pagina di arrivo.</param>
        /// <param name="value">Oggetto da pubblicare sulla pagina di arrivo.</param>
        public DispatchedObject(PageNotifications key, Object value)
        {
            this.Key = key;
            this.Value = value;
        }
    }
}
