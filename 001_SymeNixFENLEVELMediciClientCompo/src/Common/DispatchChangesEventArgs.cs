/*
 * Event data carrying key/value pairs keyed by page notification. Receivers read a value through
 * the indexer or GetValue, or test for a key with ContainPageNotification. When no pairs are
 * given, every lookup returns null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common
{
    public class DispatchChangesEventArgs : EventArgs
    {
        private List<DispatchedObject> m_Parameters = null;
        public List<DispatchedObject> Parameters
        {
            get { return m_Parameters; }
        }

        public DispatchChangesEventArgs(params DispatchedObject[] parameters)
        {
            // A null or empty argument leaves m_Parameters null rather than an empty list, so
            // callers of Parameters can get null.
            if (parameters != null && parameters.Count() > 0)
            {
                m_Parameters = parameters.ToList();
            }
        }

        public object this[PageNotifications dispatchObject]
        {
            get { return this.GetValue(dispatchObject); }
        }

        /// <summary>
        /// Ottiene l'oggetto uplodato col parametro
        /// </summary>        
        public Object GetValue(PageNotifications dispatchObject)
        {
            Object dispatchedObject = null;
            if (this.Parameters == null)
            {
                return dispatchedObject;
            }
            // With duplicate keys only the first match counts; a missing key and a key stored with
            // a null value both return null.
            DispatchedObject tmp = this.Parameters.FirstOrDefault(i => i.Key == dispatchObject);
            if (tmp != null)
            {
                dispatchedObject = tmp.Value;
            }
            return dispatchedObject;
        }

        /// <summary>
        /// Recupera l'info sul dispatch delle modifiche
        /// </summary>        
        public bool ContainPageNotification(PageNotifications dispatchObject)
        {
            if (this.Parameters == null)
            {
                return false;
            }
            // Only the key is tested, so a pair whose value is null still counts as present.
            DispatchedObject dispatchedObject = this.Parameters.FirstOrDefault(i => i.Key == dispatchObject);
            if (dispatchedObject != null)
            {
                return true;
            }
            return false;
        }
    }

    
}
