/*
 * Reads five plugin settings from the application's appSettings once, at construction, and exposes
 * them as read-only properties. The page passes an instance to the data-access calls that check,
 * update and load the remote plugin.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls;
using System;
using System.Configuration;
using System.Windows;

namespace SymeNix.StratificazioneRischioCV.Common
{
    internal class ConfigRemoteRun
    {
        #region Construction

        public ConfigRemoteRun()
        {
            // Values are read only here, so later changes to the configuration are not seen. A
            // missing key leaves its property null, because AppSettings returns null for absent
            // keys.
            Init();
        }

        #endregion Construction

        #region Properties
        public String ProgId { get; private set; }
        public String ProgVersion { get; private set; }
        public String DLLName { get; private set; }
        public String LockID { get; private set; }
        public String TypeName { get; private set; }

        #endregion

        private void Init()
        {
            this.ProgId = ConfigurationManager.AppSettings["ProgId"];
            this.ProgVersion = ConfigurationManager.AppSettings["ProgVersion"];
            this.DLLName = ConfigurationManager.AppSettings["DLLName"];
            this.LockID = ConfigurationManager.AppSettings["LockID"];
            this.TypeName = ConfigurationManager.AppSettings["TypeName"];
        }
    }
}
