/*
 * Process-wide singleton holding server configuration values and logged-in users. Named values go
 * through the inherited GetValue and SetValue, which call ReadValue and WriteValue on a private
 * dictionary, so each property is just a string key into that store. Sessions live separately in
 * Users, keyed by each BaseIdentity's Token. Current resolves the caller from LocalUser or from
 * the identity on the current HTTP request. Instance builds the object lazily under a lock, and
 * ResetInstances swaps in a freshly initialized one.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Telemedicina;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Web;

namespace SymeNix.FENLEVEL.Medici.ServerComponents.ServerInstances
{
    public class Instances : PersistentInstances
    {
        #region Private Instances
        private static Instances m_Instances;
        #endregion
        public static Instances Instance
        {
            get
            {
                // Once the singleton exists this returns without locking. The second null check
                // inside the lock stops two threads that both saw null from each building an
                // object.
                if (m_Instances != null)
                    return m_Instances;

                lock (m_LockObj)
                {
                    if (m_Instances == null)
                    {
                        m_Instances = Init();

                        m_Instances.Telemedicina = new Telemedicina();
                    }
                }

                return m_Instances;
            }
        }

        /// <summary>
        /// Creates an object with an empty value store and seeds the user table with one fixed
        /// identity under a constant token. It also sets the patient search limit to 10000.
        /// </summary>
        static Instances Init()
        {
            Instances ret = new Instances();

            ret.Users = new Dictionary<Guid, BaseIdentity>();
            ret.Users.Add(
                            new Guid("ffffffffffffffffffffffffffffffff"),
                            new BaseIdentity("symenix", "PASSWORD_PLACEHOLDER")
                          );

            ret.RisultatiMassimiRicercaPaziente = 10000;

            return ret;
        }

        /// <summary>
        /// Reset the Instances after the change of global settings
        /// </summary>
        public void ResetInstances()
        {
            m_InstancedObjects.Values.ToList().ForEach(val => val = null);

            // Later Instance calls return the new object. Callers still holding the old reference
            // keep its values and users.
            m_Instances = Init();
        }

        /// <summary>
        /// Backing store for every GetValue and SetValue property, keyed by the string each
        /// accessor passes.
        /// </summary>
        private Dictionary<string, object> m_InstancedObjects = new Dictionary<string, object>();

        #region Constructors
        public Instances()
        {

        }
        #endregion

        #region Properties
        public String InstallationName
        {
            get { return GetValue<String>("InstallationName"); }
            set { SetValue<String>("InstallationName", value); }
        }

        public int RisultatiMassimiRicercaPaziente
        {
            get { return GetValue<int>("RisultatiMassimiRicercaPaziente"); }
            set { SetValue<int>("RisultatiMassimiRicercaPaziente", value); }
        }

        public List<ImpostazioniAnagrafica> CampiAnagrafica
        {
            get { return GetValue<List<ImpostazioniAnagrafica>>("CampiAnagrafica"); }
            set { SetValue<List<ImpostazioniAnagrafica>>("CampiAnagrafica", value); }
        }

        public Dictionary<string, List<CodificaAnagrafica>> CodificheAnagrafica
        {
            get { return GetValue<Dictionary<string, List<CodificaAnagrafica>>>("CodificheAnagrafica"); }
            set { SetValue<Dictionary<string, List<CodificaAnagrafica>>>("CodificheAnagrafica", value); }
        }

        public List<Centro> Centri
        {
            get
            {
                return GetValue<List<Centro>>("Centri");
            }
            set
            {
                SetValue<List<Centro>>("Centri", value);
            }
        }

        public Dictionary<int, List<ClassificazioneGenerale>> ClassificazioniICD9CM
        {
            get { return GetValue<Dictionary<int, List<ClassificazioneGenerale>>>("ClassificazioniICD9CM"); }
            set { SetValue<Dictionary<int, List<ClassificazioneGenerale>>>("ClassificazioniICD9CM", value); }
        }
        /// <summary>
        /// Session table keyed by token. Only Init assigns it, so a reset replaces it with a table
        /// holding just the seeded identity.
        /// </summary>
        public Dictionary<Guid, BaseIdentity> Users { get; private set; }
        /// <summary>
        /// When set, Current returns this identity without consulting the HTTP context.
        /// </summary>
        public BaseIdentity LocalUser { get; set; }
        public BaseIdentity Current
        {
            get
            {
                // LocalUser is checked first, then the request's identity. The result is null when
                // there is no HTTP context or when the request principal's identity is not a
                // BaseIdentity.
                if (LocalUser != null)
                    return LocalUser;

                if (HttpContext.Current == null)
                    return null;

                BaseIdentity identity = HttpContext.Current.User.Identity as BaseIdentity;

                if (identity == null)
                    return null;

                // This updates LastRequest on the request's identity object, then returns the
                // entry stored under its token, which may be a different object. A token missing
                // from Users makes the dictionary indexer throw KeyNotFoundException.
                identity.LastRequest = DateTime.Now;

                return Users[identity.Token];
            }
            set
            {
                // Assigning null logs out the requesting user by removing its token from Users.
                // This path reads HttpContext.Current directly.
                if (value == null)
                {
                    Guid token = (HttpContext.Current.User.Identity as BaseIdentity).Token;
                    Users.Remove(token);
                    return;
                }

                // Adds or replaces the entry under value.Token, then refreshes its LastRequest and
                // moves its expiry to 60 minutes from now. Example: a set at 10:00 gives a
                // TokenExpireDate of 11:00.
                if (!Users.ContainsKey(value.Token))
                    Users.Add(value.Token, null);

                Users[value.Token] = value;
                Users[value.Token].LastRequest = DateTime.Now;
                Users[value.Token].TokenExpireDate = DateTime.Now.AddMinutes(60);
            }
        }

        /// <summary>
        /// Unlike Current, an unknown token gives null instead of an exception.
        /// </summary>
        public BaseIdentity this[Guid Token]
        {
            get
            {
                if (Users.ContainsKey(Token))
                    return Users[Token];
                else
                    return null;
            }
            // The setter changes only tokens already present: null removes the entry and any other
            // value replaces it. An unknown token is ignored, so this setter never adds a session.
            set
            {
                if (Users.ContainsKey(Token))
                {
                    if (value == null)
                    {
                        Users.Remove(Token);
                    }
                    else
                    {
                        Users[Token] = value;
                    }
                }
            }
        }
        #endregion

        #region PersistentInstances implementation
        //This functions are used by PersistentInstances.GetValue and PersistentInstances.SetValue
        //to read/write values
        protected override object ReadValue(string ObjectName)
        {
            // A missing key comes back as null, and GetValue decides what the typed property then
            // returns.
            if (m_InstancedObjects.ContainsKey(ObjectName))
                return m_InstancedObjects[ObjectName];
            else
                return null;
        }
        protected override void WriteValue(string ObjectName, object ObjectValue)
        {
            // The indexer assignment adds or overwrites, so setting a property twice keeps only
            // the last value.
            m_InstancedObjects[ObjectName] = ObjectValue;
        }

        #region ANONYMIZATION

        public Boolean Anonymization
        {
            get { return GetValue<Boolean>("Anonymization"); }
            set { SetValue<Boolean>("Anonymization", value); }
        }

        public String AnonymizationServiceToken
        {
            get { return GetValue<String>("AnonymizationServiceToken"); }
            set { SetValue<String>("AnonymizationServiceToken", value); }
        }

        public String AnonymizationServiceAddress
        {
            get { return GetValue<String>("AnonymizationServiceAddress"); }
            set { SetValue<String>("AnonymizationServiceAddress", value); }
        }

        #endregion
        #region VERSIONE CLOUD

        public Boolean VersioneCloud
        {
            get { return GetValue<Boolean>("VersioneCloud"); }
            set { SetValue<Boolean>("VersioneCloud", value); }
        }

        #endregion
        #region EMAIL
        /// <summary>
        /// SMTP email host
        /// </summary>
        public String EmailHost
        {
            // The email values are stored under short keys such as "Host", "Port" and "UserName",
            // not under their property names.
            get { return GetValue<String>("Host"); }
            set { SetValue<String>("Host", value); }
        }

        /// <summary>
        /// Port for SMTP email host
        /// </summary>
        public Int32 EmailPort
        {
            get { return GetValue<Int32>("Port"); }
            set { SetValue<Int32>("Port", value); }
        }

        /// <summary>
        /// True if the email host uses SSL encryption
        /// </summary>
        public Boolean EmailEnableSsl
        {
            get { return GetValue<Boolean>("EnableSsl"); }
            set { SetValue<Boolean>("EnableSsl", value); }
        }

        /// <summary>
        /// User name for SMTP email host
        /// </summary>
        public String EmailUserName
        {
            get { return GetValue<String>("UserName"); }
            set { SetValue<String>("UserName", value); }
        }

        /// <summary>
        /// Password for SMTP email host
        /// </summary>
        public String EmailPassword
        {
            get { return GetValue<String>("Password"); }
            set { SetValue<String>("Password", value); }
        }

        /// <summary>
        /// Timeout for SMTP email host
        /// </summary>
        public Int32 EmailTimeout
        {
            get { return GetValue<Int32>("Timeout"); }
            set { SetValue<Int32>("Timeout", value); }
        }

        /// <summary>
        /// Sender for SMTP email host
        /// </summary>
        public String EmailSender
        {
            get { return GetValue<String>("Sender"); }
            set { SetValue<String>("Sender", value); }
        }

        /// <summary>
        /// Sender display name for SMTP email host
        /// </summary>
        public String EmailSenderDisplayName
        {
            get { return GetValue<String>("SenderDisplayName"); }
            set { SetValue<String>("SenderDisplayName", value); }
        }

        /// <summary>
        /// Recipients for SMTP email host
        /// </summary>
        public String Recipients
        {
            get { return GetValue<String>("Recipients"); }
            set { SetValue<String>("Recipients", value); }
        }
        #endregion
        #region DATA PRESENTATION
        public String MDP_CodiceInstallazione
        {
            get { return GetValue<String>("MDP_CodiceInstallazione"); }
            set { SetValue<String>("MDP_CodiceInstallazione", value); }
        }

        public String MDP_ClientId
        {
            get { return GetValue<String>("MDP_ClientId"); }
            set { SetValue<String>("MDP_ClientId", value); }
        }

        public String MDP_ClientSecret
        {
            get { return GetValue<String>("MDP_ClientSecret"); }
            set { SetValue<String>("MDP_ClientSecret", value); }
        }

        public String MDP_ServiceAddress
        {
            get { return GetValue<String>("MDP_ServiceAddress"); }
            set { SetValue<String>("MDP_ServiceAddress", value); }
        }
        #endregion
        #region SCORE Q
        /**
         * Indirizzo IP per la connessione al server SCORE Q
         * */
        public String ScoreQ_IndirizzoIPServer
        {
            get { return GetValue<String>("ScoreQ_IndirizzoIPServer"); }
            set { SetValue<String>("ScoreQ_IndirizzoIPServer", value); }
        }

        /**
         * Porta per la connessione al server SCORE Q
         * */
        public Int32 ScoreQ_PortaServer
        {
            get { return GetValue<Int32>("ScoreQ_PortaServer"); }
            set { SetValue<Int32>("ScoreQ_PortaServer", value); }
        }
        #endregion
        #region TELEMEDICINA

        public Telemedicina Telemedicina
        {
            get { return GetValue<Telemedicina>("Telemedicina"); }
            set { SetValue<Telemedicina>("Telemedicina", value); }
        }
        #endregion

        #endregion

        #region Static load methods
        /// <summary>
        /// Used only by Instance to serialize first creation. Static field initializers run before
        /// the static getter can use it.
        /// </summary>
        private static object m_LockObj = new object();
        /// <summary>
        /// Read once from appSettings when the class is first initialized, and null if the key is
        /// absent.
        /// </summary>
        public static string ApplicationName = ConfigurationManager.AppSettings["ApplicationName"];
        public static string ShortApplicationName = ConfigurationManager.AppSettings["ShortApplicationName"];
        public static string CompanyName = "SYMENIX";

        #endregion
    }
}
