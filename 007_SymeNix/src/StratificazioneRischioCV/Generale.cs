/*
 * Loads the program's database settings once at construction and turns them into a connection
 * string, backed by Win32 helpers for INI files, system folders and a character-shift password
 * encoding. ImpostazioniCS finds ETCS.ini in the user profile folder, or else the Windows folder,
 * and reads names and paths from it. It then reads type, security, password and user from
 * Dbserver.dat in ProgramPath, decoding the last two with Generale.DecodificaPassword. The INI's
 * SQLSecurity then overrides the file's security line, and CreaConnectionString builds the string.
 * Generale's helpers return empty strings or -1 rather than throwing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;


using SymeNix.StratificazioneRischioCV;
using SymeNix.StratificazioneRischioCV.ServerManager;
using SymeNix.FENLEVEL.Medici.ClientComponents.Impostazioni;

namespace SymeNix.StratificazioneRischioCV {
    //Classe per raggruppare le impostazioni comuni a tutta la procedura
    internal class ImpostazioniCS {
        private int _tipoDB;
        private string _passwordDB="";
        private string _dbNome="ETWeb";
		/// <summary>
		/// Server name for types 0 and 2; for type 1 it is instead the database file name, appended
		/// to _dataPath.
		/// </summary>
		private string _dbServer=".";
        private string _user="UserEtWeb"; 
        private string _programPath="";
        private string _dataPath="";
        private string _docPath="";
        private string _connectionString;
        /// <summary>
        /// For type 0, 1 selects a SQL login with user and password, and any other value selects
        /// integrated Windows security.
        /// </summary>
        private int _sQLSecurity=1;

        private string _iniFile="";
        private string _winDir ="";
        private string _userDir="";
        private string _ultimoLogin;
        private int _ultimoCentro;

        public int UltimoCentro {
            get { return _ultimoCentro; }
        }

        public string UltimoLogin {
            get { return _ultimoLogin; }
        }

        public string ConnectionString {
            get { return _connectionString; }
        }
        public string DbNome {
            get { return _dbNome; }
        }
        public string DbServer {
            get { return _dbServer; }
        }
        public string ProgramPath {
            get { return _programPath; }
        }
        public string DataPath {
            get { return _dataPath; }
        }
        public string DocPath {
            get { return _docPath; }
        }
        /// <summary>
        /// The setter rebuilds the connection string immediately, so ConnectionString follows the
        /// new value.
        /// </summary>
        public int SqlSecurity {
            get { return _sQLSecurity; }
            set {
                _sQLSecurity = value;
                _connectionString = CreaConnectionString();
            }
        }

        public string IniFile {
            get {return _iniFile;}
        }
        public string WinDir {
            get {return _winDir;}
        }
        public string UserDir {
            get {return _userDir;}
        }
    
        public int TipoDB {
            get {return _tipoDB;}
        }

        /// <summary>
        /// Builds the string from the current fields. For type 0 with SQL security, or for type 2,
        /// an empty password is replaced by a built-in value. That value stays in _passwordDB, so
        /// later rebuilds reuse it.
        /// </summary>
        private string CreaConnectionString() {
            string cnnStr = "";
            switch(_tipoDB) {
                case 0 : // con sqlServer

                if(_sQLSecurity==1) {
                    if(_passwordDB.Length<=0) _passwordDB="<db-password>";
                    cnnStr = "server="+_dbServer+";database="+_dbNome+";uid="+_user+";pwd="+_passwordDB;
                }
                else {
                    cnnStr = "server="+_dbServer+";database="+_dbNome+";Integrated Security=SSPI;" ;
                }
                    break;

                case 1 :
                    // Uses _dataPath + _dbServer as the file path, so _dataPath must carry its own
                    // trailing separator.
                    cnnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+_dataPath+_dbServer+";Persist Security Info=False;Jet OLEDB:Database Password=<mdb-password>;";
                    break;
                case 2 :
                    if(_passwordDB.Length<=0) _passwordDB="<db-password>";
                    cnnStr = "Data Source="+_dbServer+";User ID="+_user+";Password="+_passwordDB+";";
                    break;
                }
            return cnnStr;
        }

          /// <summary>
          /// Without ETCS.ini, the only setting changed beyond the folder fields is _dbNome, set to
          /// the _NODB_ marker, and ConnectionString stays null.
          /// </summary>
          public ImpostazioniCS() {
             
            _userDir = Generale.GetUserProfileDir();
            _winDir  = Generale.GetWindowsDir();

            _iniFile="";
            // The profile folder comes first; the Windows folder is the fallback when
            // GetUserProfileDir returns empty.
            if(_userDir=="") _iniFile = _winDir;
            else             _iniFile = _userDir;
            // Appends the separator only if it is missing, then the fixed file name.
            if(_iniFile.Substring(_iniFile.Length-1,1) != "\\") _iniFile = _iniFile + "\\";
            _iniFile = _iniFile + "ETCS.ini";

            if(File.Exists(_iniFile)) {

                _dbNome     = Generale.LeggiIni("General","DbNome","ETWeb",     _iniFile);
                _dbServer   = Generale.LeggiIni("General","DbServer","."          , _iniFile);
                _programPath= Generale.LeggiIni("General","ProgramPath","",         _iniFile);
                _dataPath   = Generale.LeggiIni("General","DataPath","",            _iniFile);
                _docPath    = Generale.LeggiIni("General","DocPath","",             _iniFile);

                int  k=0;
                // The path is ProgramPath plus the file name, so ProgramPath must end with a
                // separator; a missing file throws out of the constructor, because nothing here
                // catches it.
                System.IO.StreamReader f = new StreamReader(_programPath+"Dbserver.dat");
                while (f.Peek()>0) {
                    string curLine = f.ReadLine();
                    switch(k) {
                    case 1 : //punta al tipo di Database
                        // Int32.Parse throws on a non-numeric line, which is also uncaught here.
                        _tipoDB = Int32.Parse(curLine);
                        break;
                    case 2 : //punta alla security del database
                        // An empty security line keeps the current value, 1 by default.
                        if(curLine!=string.Empty)
                            _sQLSecurity = Int32.Parse(curLine);
                        break;
                    case 3 : //punta alla Password del database
                        _passwordDB = curLine.Trim();
                        // An empty password line leaves _passwordDB empty, which
                        // CreaConnectionString later replaces with its built-in value.
                        if(curLine.Length>0)
                            _passwordDB = Generale.DecodificaPassword(_passwordDB);
                        break;
                    case 4 : //punta all'username
                        if(curLine.Trim()!=string.Empty)
                            _user = Generale.DecodificaPassword(curLine.Trim());
                        break;
                    }
                    k++;
                }
                f.Close();

                _sQLSecurity = Int32.Parse(Generale.LeggiIni("General","SQLSecurity","1"         , _iniFile));

                // Last user and centre come from the LastUser section, defaulting to admin and 1.
                _ultimoLogin = Generale.LeggiIni("LastUser", "User"  ,"admin"         , _iniFile);
                _ultimoCentro = Int32.Parse(Generale.LeggiIni("LastUser", "Center","1"           , _iniFile));

                _connectionString = CreaConnectionString();
            } else {
                _dbNome = "_NODB_";
            }
        }
  } // end ImpostazioniCS

/*************************************************************************************
 * Generale contiene le funzioni comuni a tutta la procedura
 *************************************************************************************/
  internal class Generale {
        /// <summary>
        /// Access right passed to OpenProcessToken; 8 is the Win32 TOKEN_QUERY right.
        /// </summary>
        const int TOKEN_QUERY = 8;
        [DllImport("kernel32.dll",EntryPoint="GetCurrentProcess",CharSet=CharSet.Auto)]
        static extern int GetCurrentProcess();

        [DllImport("advapi32.dll",EntryPoint="OpenProcessToken",CharSet=CharSet.Auto)]
        static extern int OpenProcessToken(int ProcessHandle,int DesiredAccess,ref int TokenHandle);

        [DllImport("userenv.dll",EntryPoint="GetUserProfileDirectory",CharSet=CharSet.Auto)]
        static extern int GetUserProfileDirectory(int hToken,string lpProfileDir, ref int lpcchSize);

        [DllImport("kernel32.dll", EntryPoint = "GetWindowsDirectory",SetLastError = true, CharSet = CharSet.Auto)]
        static extern uint GetWindowsDirectory(System.Text.StringBuilder lpBuffer, uint uSize);

        [DllImport("kernel32.dll",EntryPoint="WritePrivateProfileString",CharSet=CharSet.Auto)]
        static extern int WritePrivateProfileString(string lpAppName,string lpKeyName,string lpString,string lpFileName);

        [DllImport("kernel32.dll",EntryPoint="GetPrivateProfileString")]
        static extern uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault,System.Text.StringBuilder lpReturnedString,uint nSize,
            string lpFileName);

      public Generale() {}

        /// <summary>
        /// Cuts a buffer filled by a native call at its first NUL character; input with no NUL
        /// comes back unchanged.
        /// </summary>
        static string StripTerminator(string strStringa) {
            try {
                if(strStringa==string.Empty) return string.Empty;
                string st = strStringa;
                int pos = st.IndexOf((char)0);
                if(pos>=0)
                    st =strStringa.Substring(0,pos);
                return st;
				}
            catch {return strStringa;}
        } //fine StripTerminator

        /// <summary>
        /// Reads one INI value into a 500-character buffer, so longer values are cut. The native
        /// call returns strDefault when the key or the file is missing, and any exception gives an
        /// empty string.
        /// </summary>
        public static string LeggiIni(string strSezione, string strChiave, string strDefault, string strFileIni) {
            try {
                System.Text.StringBuilder strReturnString=new System.Text.StringBuilder (500);
                GetPrivateProfileString(strSezione,strChiave,strDefault,strReturnString,(uint) strReturnString.Capacity,strFileIni);
                return strReturnString.ToString();
            }
            catch {return string.Empty;}
        }  //fine LeggiIni

        /// <summary>
        /// Passes back WritePrivateProfileString's result, nonzero on success and 0 on failure, or
        /// -1 if the call throws.
        /// </summary>
        public static int ScriviIni(string strSezione, string strChiave, string strValore, string strFileIni) {
            try {
                int intRknt;
                intRknt= WritePrivateProfileString(strSezione,strChiave,strValore,strFileIni);
                return intRknt;
            }
            catch {return -1;}
        } //fine ScriviIni

        /// <summary>
        /// GetWindowsDirectory returns the copied length, which is used to cut the buffer; a result
        /// of 0 gives an empty string. A required length over 255 makes ToString throw, and the
        /// catch turns that into an empty string.
        /// </summary>
        public static string GetWindowsDir() {
            try {
                string l_strRknt;
                System.Text.StringBuilder strStringa = new System.Text.StringBuilder (255);
                int intDim = (int) GetWindowsDirectory(strStringa,255);
                l_strRknt = strStringa.ToString(0,intDim);
                return l_strRknt;
               }
            catch { return string.Empty;}
           } //fine GetWindowsDir


        /// <summary>
        /// Opens the current process token for query, then fetches its profile folder into a
        /// 255-character NUL-filled buffer that StripTerminator trims. If either call fails the
        /// result is empty, and ImpostazioniCS falls back to the Windows folder.
        /// </summary>
        public static string GetUserProfileDir() {
            try {
                string strStringa;
                strStringa  = new String('\0',255);
                int lngTOKEN_QUERY = 0;
                int lngRetVal = 0;
		      int lngRknt = 255;
                lngRetVal = OpenProcessToken(GetCurrentProcess(),TOKEN_QUERY,ref lngTOKEN_QUERY);
                if (lngRetVal == 0) return string.Empty;
                lngRetVal = GetUserProfileDirectory(lngTOKEN_QUERY,strStringa,ref lngRknt);
                if (lngRetVal == 0) return string.Empty;
                strStringa = StripTerminator(strStringa);
      		 return strStringa;
                }
            catch {return string.Empty;}
           } //fine GetUserProfileDir

    /// <summary>
    /// Uppercases and trims pwd, then shifts each character up by 5 plus its 1-based position;
    /// codes outside 1 to 255 become 42. Example: AB gives A 65+5+1=71 G and B 66+5+2=73 I, so GI.
    /// </summary>
    public static string CodificaPassword( string pwd ) {

        string stmp;
        char c;
        int  i;
        string l_strRknt = "";
        stmp = pwd.ToUpper().Trim();

        for(int ctr=1; ctr<=pwd.Length;ctr++) {
            c = Convert.ToChar(stmp.Substring(0,1));
            stmp = stmp.Substring(1,stmp.Length-1);
            i = Convert.ToInt32(c) +5 + ctr;
            if(i<1 || i>255) i=42;
            c = Convert.ToChar(i);
            l_strRknt = l_strRknt +c;
        } //fine for
        return l_strRknt;
    }  // fine CodificaPassword

     /// <summary>
     /// Reverses the shift by subtracting 5 plus the 1-based position from each character, then
     /// lowercases the result. So GI gives 71-5-1=65 A and 73-5-2=66 B, returned as ab; the input's
     /// case is not kept.
     /// </summary>
     public static  string DecodificaPassword(  string pwd) {

        string  stmp= pwd;
        char c;
        int i;
        string l_strRknt="";

        for(int ctr=1;ctr<=pwd.Length;ctr++) {
            c = Convert.ToChar(stmp.Substring(0,1));
            stmp = stmp.Substring(1,stmp.Length-1);
            i = Convert.ToInt32(c) -5 - ctr;
            c = Convert.ToChar(i);
            l_strRknt = l_strRknt + c;
        } //fine for
        return l_strRknt.ToLower();
    } // fine DecodificaPassword


	 } // fine Generale
}
