/*
 * Reads and writes program settings through System.Configuration, either in a named .config file
 * or in the running executable's default config when the name is empty. The named file is mapped
 * to this assembly's folder at machine level and to a SymeNix folder under local application data
 * for user levels. openConfiguration loads the Configuration for the chosen level into _config.
 * Every other accessor first calls chkChangeLevel, which reopens only when level has changed since
 * the last successful open. Writers edit it in memory and return 1 or -1, filling lastErr; only
 * SaveConfiguration writes to disk.
 */
using System.IO;
using System.Configuration;
using System.Reflection;


namespace SymeNix.FENLEVEL.Medici.ClientComponents.Impostazioni {
    public class ConfigurationSettings {
        /// <summary>
        /// Level requested by the caller; a change through the level property takes effect lazily,
        /// on the next accessor call, through chkChangeLevel.
        /// </summary>
        ConfigurationUserLevel _level = ConfigurationUserLevel.PerUserRoamingAndLocal;
        /// <summary>
        /// Level of the last successful open; it is updated only when openConfiguration succeeds,
        /// so after a failed open with a new level the next accessor call tries again.
        /// </summary>
        ConfigurationUserLevel _lastLevel = ConfigurationUserLevel.PerUserRoamingAndLocal;

        /// <summary>
        /// Stays null until openConfiguration succeeds, so that call must come first: with the
        /// level unchanged, chkChangeLevel will not open it and each accessor ends in its catch,
        /// with readers returning their default and writers -1.
        /// </summary>
        System.Configuration.Configuration _config = null;

        /// <summary>
        /// Used for both the exe-level and the user-level mapped files; null or empty makes
        /// openConfiguration use the default exe configuration. A new name is picked up only by
        /// calling openConfiguration again, since chkChangeLevel watches the level alone.
        /// </summary>
        string _confFileName = "StratificazioneRischioCV.config";
        /// <summary>
        /// Holds a report of the last failing call, giving the method name, the message, code -1
        /// and the stack trace. GetCustomSection and the int-returning methods clear it at the
        /// start, while the string-returning read methods leave it untouched.
        /// </summary>
        private string _lastErr;
        public string lastErr {
            get { return _lastErr; }
            set { _lastErr = value; }
        }
        public string confFileName {
            get { return _confFileName; }
            set { _confFileName = value; }
        }
        /// <summary>
        /// Gives the directory of the loaded file, not its full path; it throws if no configuration
        /// has been opened.
        /// </summary>
        public string ConfigFilePath {
            get { return Path.GetDirectoryName(_config.FilePath); }
        }
        public ConfigurationUserLevel level {
            get { return _level; }
            set { _level = value; }
        }
        /// <summary>
        /// Replacing _config on a level change drops any edits not yet saved in the previous
        /// configuration object.
        /// </summary>
        void chkChangeLevel() {
            if (_level != _lastLevel) {
                openConfiguration();
            }
        }
        /// <summary>
        /// Returns 1 on success, or -1 on any exception with lastErr filled.
        /// </summary>
        public int openConfiguration() {
            int rtn = -1;
            _lastErr = "";
            try {
                // Null is turned into empty so that the branch below treats both cases alike.
                if (_confFileName == null) _confFileName = "";
                if (_confFileName != "") {

                    ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
                    // Example: with this assembly in folder D and the default name, the
                    // machine-level file is D\StratificazioneRischioCV.config.
                    configFile.ExeConfigFilename = getAppPath() + _confFileName;
                    // Roaming and local user files share one path, so PerUserRoaming and
                    // PerUserRoamingAndLocal both use LocalApplicationData\SymeNix\ plus the name.
                    configFile.LocalUserConfigFilename = getLocalPath() + _confFileName;
                    configFile.RoamingUserConfigFilename = configFile.LocalUserConfigFilename;

                    _config = ConfigurationManager.OpenMappedExeConfiguration(
                        configFile, _level);
                } else {
                    // With no name, this opens the running executable's own config at the chosen
                    // level.
                    _config = ConfigurationManager.OpenExeConfiguration(_level);
                }
                // Recorded only after a successful open, which keeps chkChangeLevel retrying a
                // level that failed to open.
                _lastLevel = _level;
                rtn = 1;
            }
            catch (System.Exception ex) {
                rtn = -1;
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, rtn.ToString(), ex.StackTrace);
            }
            return rtn;
        }
        string getLocalPath() {
            // Builds LocalApplicationData\SymeNix\ with a trailing backslash and creates the
            // folder if it is missing, so that user-level saves have a directory to write to.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            // Adds a separator only when the folder path does not already end in a backslash.
            string lastBackSlash = path.Substring(path.Length-1,1) == "\\" ? "" : "\\";
            path = path + lastBackSlash + "SymeNix\\";
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);

            return path;
        }
        string getAppPath() {
            // Takes the folder of the assembly containing this class, which can differ from the
            // host executable's folder; the trailing backslash lets openConfiguration append the
            // file name directly.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            path = System.IO.Path.GetDirectoryName(path);

            if (path.Substring(path.Length-1,1) != "\\") path += "\\";

            return path;
        }
        public int SaveConfiguration() {
            int rtn = -1;
            _lastErr = "";
            try {
                // If level has just changed, the reopen happens before Save, so edits made under
                // the old level are discarded rather than written.
                chkChangeLevel();
                _config.Save();
                rtn = 1;
            }
            catch (System.Exception ex) {
                rtn = -1;
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, rtn.ToString(), ex.StackTrace);
            }
            return rtn;
        }

        /// <summary>
        /// Adds or replaces a top-level section; the change stays in memory until
        /// SaveConfiguration. For the two user levels, AllowExeDefinition is widened down to the
        /// local or roaming user file. At ConfigurationUserLevel.None it is left as the caller set
        /// it.
        /// </summary>
        public int WriteCustomSection(string sectionName, ConfigurationSection configData) {
            int rtn = -1;
            _lastErr = "";
            try {
                chkChangeLevel();
                if (_level == ConfigurationUserLevel.PerUserRoamingAndLocal)
                    configData.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                else if (_level == ConfigurationUserLevel.PerUserRoaming)
                    configData.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToRoamingUser;

                // Removing first lets Add replace an existing section of the same name instead of
                // clashing with it.
                _config.Sections.Remove(sectionName);
                _config.Sections.Add(sectionName, configData);
                rtn= 1;

            }
            catch (System.Exception ex)  {
                rtn = -1;
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, rtn.ToString(), ex.StackTrace);
            }
            return rtn;
        }

        /// <summary>
        /// Works like the single-name overload but puts the section inside sectionGroup, creating
        /// an empty group first when the lookup returns null.
        /// </summary>
        public int WriteCustomSection(string sectionGroup, string sectionName, System.Configuration.ConfigurationSection configData) {
            int rtn = -1;
            _lastErr = "";
            try {
                chkChangeLevel();
                if (_level == ConfigurationUserLevel.PerUserRoamingAndLocal)
                    configData.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                else if (_level == ConfigurationUserLevel.PerUserRoaming)
                    configData.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToRoamingUser;

                ConfigurationSectionGroup csg = _config.SectionGroups[sectionGroup];
                if (csg == null) {
                    csg = new ConfigurationSectionGroup();
                    _config.SectionGroups.Add(sectionGroup, csg);
                }
                ConfigurationSectionCollection csc = csg.Sections;
                csc.Remove(sectionName);
                csc.Add(sectionName, configData);
                rtn = 1;
       
            }
            catch (System.Exception ex) {
                rtn = -1;
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, rtn.ToString(), ex.StackTrace);
            }
            return rtn;
        }
        /// <summary>
        /// Returns the named section, or null when it is absent or on failure; only a failure sets
        /// lastErr.
        /// </summary>
        public ConfigurationSection GetCustomSection(string sectionName) {
            _lastErr = "";
            ConfigurationSection rtn = null;
            try {
                chkChangeLevel();
                rtn = _config.GetSection(sectionName);
            }
            catch (System.Exception ex)  {
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, "-1", ex.StackTrace);
                rtn = null;
            }
            return rtn;
        }
        /// <summary>
        /// Returns null when the group or the section is absent, and also on failure.
        /// </summary>
        public ConfigurationSection GetCustomSection(string sectionGroup, string sectionName) {
            _lastErr = "";
            ConfigurationSection rtn = null;
            try {
                chkChangeLevel();
                ConfigurationSectionGroup  csg = _config.SectionGroups[sectionGroup];
                if (csg != null)
                    rtn = csg.Sections[sectionName];
            }
            catch (System.Exception ex) {
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, "-1", ex.StackTrace);
                rtn = null;
            }
            return rtn;
        }
        
        /// <summary>
        /// Sets keyName to keyValue inside an appSettings-style section named sectionName, creating
        /// that section when the lookup does not yield an AppSettingsSection. It returns 1 or -1.
        /// </summary>
        public int writeCustomKey(string sectionName, string keyName, string keyValue) {
            int rtn = -1;
            _lastErr = "";
            try {
                chkChangeLevel();
                AppSettingsSection customSection = _config.Sections[sectionName] as AppSettingsSection;
                if (customSection == null) {
                    customSection = new AppSettingsSection();
                    if (level == ConfigurationUserLevel.PerUserRoamingAndLocal)
                        customSection.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                    else if (level == ConfigurationUserLevel.PerUserRoaming)
                        customSection.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToRoamingUser;

                    customSection.SectionInformation.AllowExeDefinition = ConfigurationAllowExeDefinition.MachineToLocalUser;
                    _config.Sections.Add(sectionName, customSection);
                }
                KeyValueConfigurationElement customSetting = null;
                // Any exception from the indexer is treated like a missing key, so the key is then
                // added.
                try {
                    customSetting = customSection.Settings[keyName];
                }
                catch {
                    customSetting = null;
                }

                // An existing key is overwritten in place; otherwise a new entry is added, and
                // either way it reaches disk only through SaveConfiguration.
                if (customSetting != null) {
                    customSetting.Value = keyValue;
                } else {
                    customSection.Settings.Add(keyName, keyValue);
                }
                rtn = 1;
            }
            catch (System.Exception ex) {
                rtn = -1;
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, rtn.ToString(), ex.StackTrace);
            }
            return rtn;
        }
        /// <summary>
        /// Returns defaultkeyValue when the section is missing or is not an AppSettingsSection,
        /// when the key is absent, or when anything throws; lastErr is not touched.
        /// </summary>
        public string readCustomKey(string sectionName, string keyName, string defaultkeyValue) {
            string rtn = defaultkeyValue;
            try {
                chkChangeLevel();
                AppSettingsSection customSection = _config.Sections[sectionName] as AppSettingsSection;
                if (customSection == null)
                    return rtn;
                KeyValueConfigurationElement customSetting = null;
                try {
                    customSetting = customSection.Settings[keyName];
                }
                catch {
                    customSetting = null;
                }
                if (customSetting != null) rtn = customSetting.Value;
            }
            catch (System.Exception  ) {
            }
            return rtn;
        }

        /// <summary>
        /// Uses the same update-or-add logic as writeCustomKey, but on the standard appSettings
        /// section of the open configuration.
        /// </summary>
        public int writeAppSettingsKey(string keyName, string keyValue) {
            int rtn = -1;
            _lastErr = "";
            try {
                chkChangeLevel();
                AppSettingsSection appSection = _config.AppSettings;

                KeyValueConfigurationElement customSetting = null;
                try {
                    customSetting = appSection.Settings[keyName];
                }
                catch {
                    customSetting = null;
                }
                if (customSetting != null) {
                    customSetting.Value = keyValue;
                } else {
                    appSection.Settings.Add(keyName, keyValue);
                }
                rtn = 1;
            }
            catch (System.Exception ex) {
                rtn = -1;
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, rtn.ToString(), ex.StackTrace);
            }
            return rtn;
        }
        /// <summary>
        /// Returns the connection string stored under keyName, or the default when it is absent or
        /// on any error.
        /// </summary>
        public string readConnString(string keyName, string defaultkeyValue) {
            string rtn = defaultkeyValue;
            try {
                chkChangeLevel();
                ConnectionStringsSection connSection = _config.ConnectionStrings;
                ConnectionStringSettingsCollection connStrings = connSection.ConnectionStrings;
                ConnectionStringSettings connString = null;
                try {
                    connString = connStrings[keyName];
                }
                catch {
                    connString = null;
                }
                if (connString != null) rtn = connString.ConnectionString;
            }
            catch (System.Exception) {
            }
            return rtn;
        }
        /// <summary>
        /// Updates an existing entry in place or adds a new one with no provider name; returns 1 or
        /// -1.
        /// </summary>
        public int writeConnString(string keyName, string keyValue) {
            int rtn = -1;
            _lastErr = "";
            try {
                chkChangeLevel();
                ConnectionStringsSection connSection = _config.ConnectionStrings;
                ConnectionStringSettingsCollection connStrings = connSection.ConnectionStrings;
                ConnectionStringSettings connString = null;
                try {
                    connString = connStrings[keyName];
                }
                catch {
                    connString = null;
                }
                if (connString != null) {
                    connString.ConnectionString = keyValue;
                } else {
                    connString = new System.Configuration.ConnectionStringSettings(keyName, keyValue);
                    connStrings.Add(connString);
                }
                rtn = 1;
            }
            catch (System.Exception ex) {
                rtn = -1;
                _lastErr = string.Format("Funzione: {0}\n Message: {1}\n numeroErrore: {2}\n Stack Trace:\n {3}",
                    ex.TargetSite.Name, ex.Message, rtn.ToString(), ex.StackTrace);
            }
            return rtn;
        }
        /// <summary>
        /// The appSettings counterpart of readCustomKey: a missing key or any error yields
        /// defaultkeyValue.
        /// </summary>
        public string readAppSettingsKey(string keyName, string defaultkeyValue) {
            string rtn = defaultkeyValue;
            try {
                chkChangeLevel();
                AppSettingsSection appSetting = _config.AppSettings;
                KeyValueConfigurationElement customSetting = null;
                try {
                    customSetting = appSetting.Settings[keyName];
                }
                catch {
                    customSetting = null;
                }
                if (customSetting != null) rtn = customSetting.Value;
            }
            catch (System.Exception) {
            }
            return rtn;
        }

    }
}
