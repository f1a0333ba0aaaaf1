/*
 * Holds the client's application-wide shared state in one lazily created, lock-guarded singleton:
 * the logged user, the current patient, REST managers, lookup tables, module settings and UI
 * hosts. Most properties keep their values by name in a private dictionary, through the ReadValue
 * and WriteValue overrides behind the PersistentInstances base's GetValue and SetValue. Some
 * setters also raise PropertyChanged so that bound views refresh. Assigning RestManager forwards
 * its auth-check timer events to this instance's OnAuthCheck, and setting LoggedUser then starts
 * or stops that check, so RestManager must be assigned first. Module flags are computed from the
 * module settings on every read, and GetIDEvento maps a date to one of the current patient's
 * events.
 */
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Common;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.CustomControls;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.NotifyControl;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.UserControls;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.BaseClasses;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Anagrafica;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Complicanze;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Esami;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Eventi;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Prescrizioni;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Statistiche;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Telemedicina;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Deployment.Application;
using System.Linq;
using System.Timers;
using System.Windows;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls
{
    public class Instances : PersistentInstances, INotifyPropertyChanged
    {
        public Instances() { }
        /// <summary>
        /// Identifier held as a string, starting at "0" for every new instance.
        /// </summary>
        public string INSTANCEID = "0";
        public WindowState LastNonMinimizedState;

        /// <summary>
        /// Read once, when the type is initialised, from the ShortApplicationName key in the
        /// configuration file's appSettings; it stays null if that key is missing.
        /// </summary>
        public static string ShortApplicationName = ConfigurationManager.AppSettings["ShortApplicationName"];
        public static string CompanyName = "SYMENIX";


        #region Singleton

        static Instances m_Instances;
        static readonly object m_LockObj = new object();

        /// <summary>
        /// Every read takes the lock, so only one thread can create the instance. The first read
        /// builds it, attaches a new Telemedicina and records whether the application runs as a
        /// ClickOnce deployment; later reads return that same object.
        /// </summary>
        public static Instances Instance
        {
            get
            {
                lock (m_LockObj)
                {
                    if (m_Instances == null)
                    {
                        m_Instances = new Instances();
                        // The Telemedicina setter raises PropertyChanged here, but the object is
                        // brand new, so no handler can be listening yet.
                        m_Instances.Telemedicina = new Telemedicina();

                        try
                        {
                            // Any exception while querying ClickOnce deployment is caught below
                            // and treated as not deployed, so building the singleton does not fail
                            // on this check.
                            m_Instances.IsClickOnceDeployed = ApplicationDeployment.IsNetworkDeployed;
                        }
                        catch (Exception)
                        {
                            m_Instances.IsClickOnceDeployed = false;
                        }
                    }
                }

                return m_Instances;
            }
        }

        #endregion



        // dynamic objects are instantiated only one time

        readonly Dictionary<string, object> m_InstancedObjects = new Dictionary<string, object>();
        public bool unloaded = true;

        #region Fields

        public string ApplicationName
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue(value);
                OnPropertyChanged("ApplicationName");
            }
        }

        /// <summary>
        /// Plain auto-property, not kept in the dictionary; it is set only while the singleton is
        /// being created.
        /// </summary>
        public bool IsClickOnceDeployed { get; private set; }

        public List<Type> DashboardTiles
        {
            get { return GetValue<List<Type>>(); }
            set { SetValue(value); }
        }

        public int RisultatiMassimiRicercaPaziente
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }

        public ContentNavigator ContentNavigator
        {
            get { return GetValue<ContentNavigator>(); }
            set { SetValue(value); }
        }

        public WindowsContainer WindowsContainer
        {
            get { return GetValue<WindowsContainer>(); }
            set { SetValue(value); }
        }

        public RestManager RestManager
        {
            get { return GetValue<RestManager>(); }
            set
            {
                SetValue(value);
                // Each assignment adds a new handler to the OnAuthCheck event of the manager that
                // was just stored, read back through the getter. The handler re-raises the timer's
                // elapsed event through this instance's OnAuthCheck, so listeners can subscribe
                // here and do not need the manager itself.
                RestManager.OnAuthCheck += (s, e) =>
                {
                    OnAuthCheckEvent(this, e);
                };
            }
        }

        public NotifyArea NotifyArea
        {
            get { return GetValue<NotifyArea>(); }
            set { SetValue(value); }
        }

        public UCPopUpProprietaDelDato PopUpPropieta
        {
            get { return GetValue<UCPopUpProprietaDelDato>(); }
            set { SetValue(value); }
        }

        public RestManager RestManagerNoAuth
        {
            get { return GetValue<RestManager>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// A non-null user turns on the REST manager's auth check, so RestManager must already be
        /// assigned before login. A null user turns the check off, and only when a manager exists.
        /// PropertyChanged is raised after the check is switched, for either value.
        /// </summary>
        public UtenteLogin LoggedUser
        {
            get { return GetValue<UtenteLogin>(); }
            set
            {
                SetValue(value);

                if (value != null)
                {
                    RestManager.SetAuthCheck();
                }
                else
                {
                    if (RestManager != null)
                        RestManager.RemoveAuthCheck();
                }
                OnPropertyChanged("LoggedUser");
            }
        }

        public bool VersioneOAuth
        {
            get
            {
                // Read from the Version key in appSettings on every get. A missing or empty value
                // falls back to 10.9.10.0.
                var v = System.Configuration.ConfigurationManager.AppSettings["Version"];
                string[] Ver;

                if (!string.IsNullOrEmpty(v))
                {
                    Ver = v.Split('.');
                }
                else
                {
                    Ver = new string[] { "10", "9", "10", "0" };
                }

                if (Convert.ToInt32(Ver[0]) > 10 || (Convert.ToInt32(Ver[0]) == 10 && Convert.ToInt32(Ver[1]) > 9)
                    || (Convert.ToInt32(Ver[0]) == 10 && Convert.ToInt32(Ver[1]) >= 9 && Convert.ToInt32(Ver[2]) >= 11))
                    return true;

                return false;
            }
        }

        public AnagraficaDinamica Paziente
        {
            get { return GetValue<AnagraficaDinamica>(); }
            set
            {
                SetValue(value);
                OnPropertyChanged("Paziente");
            }
        }

        public LandedPage PaginaSelezionePaziente
        {
            get { return GetValue<LandedPage>(); }
            set { SetValue(value); }
        }

        public InputRicercaPazienti InputRicerca
        {
            get { return GetValue<InputRicercaPazienti>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Any property change other than the two detail strings makes the current patient
        /// re-announce both of them, so bound views can rebuild those summaries. The two names are
        /// excluded so that the notifications raised here, if they come back to this handler, do
        /// not repeat without end.
        /// </summary>
        public void CurPaziente_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "StringaDettaglio" && e.PropertyName != "StringaDettaglioBassa" && Paziente != null)
            {
                Paziente.OnPropertyChanged("StringaDettaglio");
                Paziente.OnPropertyChanged("StringaDettaglioBassa");
            }
        }

        public ObservableCollection<ImpostazioniAnagrafica> CampiAnagrafica
        {
            get { return GetValue<ObservableCollection<ImpostazioniAnagrafica>>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<AnagraficaDinamica> ListaAnagrafica
        {
            get { return GetValue<ObservableCollection<AnagraficaDinamica>>(); }
            set { SetValue(value); OnPropertyChanged("ListaAnagrafica"); }
        }

        public ObservableCollection<ImpostazioniAnagrafica> CampiGrigliaAnagrafica
        {
            get { return GetValue<ObservableCollection<ImpostazioniAnagrafica>>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<ImpostazioniAnagrafica> CampiDettaglioAnagrafica
        {
            get { return GetValue<ObservableCollection<ImpostazioniAnagrafica>>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<ImpostazioniAnagrafica> CampiRicercaAnagrafica
        {
            get { return GetValue<ObservableCollection<ImpostazioniAnagrafica>>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Note templates grouped by module, one collection for each ModuliEnum key.
        /// </summary>
        public Dictionary<ModuliEnum, ObservableCollection<TemplateNota>> TemplateNote
        {
            get { return GetValue<Dictionary<ModuliEnum, ObservableCollection<TemplateNota>>>(); }
            set { SetValue(value); }
        }

        public Dictionary<string, List<CodificaAnagrafica>> CodificheAnagrafica
        {
            get { return GetValue<Dictionary<string, List<CodificaAnagrafica>>>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<VisitaSpecialistica> VisitaSpecialistica
        {
            get { return GetValue<ObservableCollection<VisitaSpecialistica>>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<Centro> Centri
        {
            get { return GetValue<ObservableCollection<Centro>>(); }
            set { SetValue(value); }
        }

        public Dictionary<int, string> NomiUtenti
        {
            get { return GetValue<Dictionary<int, string>>(); }
            set { SetValue(value); }
        }

        public Dictionary<int, string> NomiMediciMG
        {
            get { return GetValue<Dictionary<int, string>>(); }
            set { SetValue(value); }
        }

        public List<LogAnagTabella> LogAnag
        {
            get { return GetValue<List<LogAnagTabella>>(); }
            set { SetValue(value); }
        }

        public Dictionary<int, List<ClassificazioneGenerale>> ClassificazioniICD9CM
        {
            get { return GetValue<Dictionary<int, List<ClassificazioneGenerale>>>(); }
            set { SetValue(value); }
        }

        public ModelGenerator ModelGenerator
        {
            get { return GetValue<ModelGenerator>(); }
            set { SetValue(value); }
        }


        public string ServiceAddress
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Fixed value with no stored backing and no setter.
        /// </summary>
        public int FadeDuration
        {
            get { return 200; }
        }

        public Dictionary<int, string> FormatoEsami
        {
            get { return GetValue<Dictionary<int, string>>(); }
            set { SetValue(value); }
        }

        public List<GruppoEsameImp> Esami
        {
            get { return GetValue<List<GruppoEsameImp>>(); }
            set { SetValue(value); }
        }

        public DbSettings DbSettings
        {
            get { return GetValue<DbSettings>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// The flags raised here are computed from these settings, so views bound to them re-read
        /// them after each assignment. IsCentroCardiologia, IsPneumologia, IsOculistica and
        /// IsEndocrinologia get no notification of their own; they are evaluated again only when
        /// read.
        /// </summary>
        public List<ImpostazioneModulo> ImpostazioniModulo
        {
            get { return GetValue<List<ImpostazioneModulo>>(); }
            set
            {
                SetValue(value);
                OnPropertyChanged("IsPediatriaActived");
                OnPropertyChanged("IsOSDIActived");
                OnPropertyChanged("IsTrendActived");
                OnPropertyChanged("IsDashboardActived");
                OnPropertyChanged("ImpostazioniModulo");
                OnPropertyChanged("IsVisitaEnabled");
            }
        }

        public bool IsPediatriaActived
        {
            get { return ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(139); }
        }
        public bool IsOSDIActived
        {
            get { return ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(150); }
        }
        public bool IsTrendActived
        {
            // Negated, so the flag is true when module setting 184 is not enabled.
            // IsDashboardActived tests the same setting the same way, so the two flags always
            // match.
            get { return !ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(184); }
        }

        public bool IsDashboardActived
        {
            get { return !ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(184); }
        }

        public bool IsCentroCardiologia
        {
            get { return ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(176); }
        }

        public bool IsPneumologia
        {
            get { return ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(197); }
        }

        public bool IsOculistica
        {
            get { return ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(221); }
        }

        public bool IsEndocrinologia
        {
            get { return ImpostazioniModuloUtil.IsImpostazioneModuloEnabled(178); }
        }

        /// <summary>
        /// True when at least one of the cardiology, pneumology or endocrinology flags is set.
        /// Oculistica is not part of this test.
        /// </summary>
        public bool IsVisitaEnabled
        {
            get { return this.IsCentroCardiologia || this.IsPneumologia || this.IsEndocrinologia; }
        }

        public SessionSettings SessionSettings
        {
            get { return GetValue<SessionSettings>(); }
            set { SetValue<SessionSettings>(value); }
        }

        /// <summary>
        /// Returns null for a name that was never written, and never throws on a missing key.
        /// </summary>
        protected override object ReadValue(string ObjectName)
        {
            if (m_InstancedObjects.ContainsKey(ObjectName))
                return m_InstancedObjects[ObjectName];
            return null;
        }

        /// <summary>
        /// The indexer adds the name on its first write and replaces the stored value on later
        /// writes.
        /// </summary>
        protected override void WriteValue(string ObjectName, object ObjectValue)
        {
            m_InstancedObjects[ObjectName] = ObjectValue;
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so that code outside the class can raise notifications for computed properties.
        /// The null check skips the call when nothing is subscribed.
        /// </summary>
        public void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));

            }
        }

        /// <summary>
        /// Returns the IdED of the current patient's event that covers dataEvento. It returns null
        /// when there is no patient, no matching event, or an error, which is shown in a message
        /// box.
        /// </summary>
        public int? GetIDEvento(DateTime dataEvento)
        {
            int? IDEvento = null;
            try
            {
                if (Paziente != null)
                {
                    // An event matches when the date is on or after DataInizio or DataInizio2 and
                    // not after DataFine. An open event with a null DataFine matches from
                    // DataInizio onward. It needs the second clause because lifted comparisons
                    // with a null DataFine are false.
                    List<EventoClient> evs = Paziente.Eventi.Where(ev => ((dataEvento >= ev.DataInizio2 || dataEvento >= ev.DataInizio) && dataEvento <= ev.DataFine) ||
                                                                        (dataEvento >= ev.DataInizio && ev.DataFine == null)).ToList();

                    if (evs.Any())
                    {
                        if (evs.Count > 1)
                        {
                            // With several matches, the pairwise fold keeps whichever event starts
                            // later and carries that winner forward. Example: events starting on 1
                            // January and 1 March, both covering 10 April, give the IdED of the
                            // March event. On a tie the later event in the list wins, because the
                            // comparison falls through to i2.
                            IDEvento = evs.Aggregate((i1, i2) => (((i1.DataInizio > i2.DataInizio ||
                                                          i1.DataInizio > i2.DataInizio2 ||
                                                          (i1.DataInizio2 > i2.DataInizio2) ? i1 : i2)))).IdED;
                        }
                        else
                        {
                            EventoClient ev = evs.FirstOrDefault();
                            if (ev != null)
                                IDEvento = ev.IdED;
                        }
                    }
                }
            }
            catch (ThrownException ex)
            {
                // ThrownException instances are shown as they are; any other exception is wrapped
                // below with its message and kept as the inner exception.
                MessageBoxEx.ShowError(ex);
            }
            catch (Exception e)
            {
                MessageBoxEx.ShowError(new ThrownException(e.Message, e));
            }

            return IDEvento;
        }
        #endregion

        /// <summary>
        /// Re-raised with this singleton as the sender, not the RestManager that fired it, so
        /// subscribers cannot tell which manager's timer elapsed.
        /// </summary>
        public event System.Timers.ElapsedEventHandler OnAuthCheck;
        private void OnAuthCheckEvent(object sender, ElapsedEventArgs e)
        {
            if (OnAuthCheck != null)
                OnAuthCheck(this, e);
        }

        public bool VersioneCloud
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public bool DiaWatch
        {
            get
            {
                return GetValue<bool>();
            }
            set
            {
                SetValue(value);
            }
        }

        public Telemedicina Telemedicina
        {
            get
            {
                return GetValue<Telemedicina>();
            }
            set
            {
                SetValue(value);
                OnPropertyChanged("Telemedicina");
            }
        }

        public string ScoreQ_IndirizzoIPServer
        {
            get
            {
                return GetValue<string>();
            }
            set
            {
                SetValue(value);
            }
        }

        public int ScoreQ_PortaServer
        {
            get
            {
                return GetValue<int>();
            }
            set
            {
                SetValue(value);
            }
        }

        /// <summary>
        /// Plain auto-property: unlike the dictionary-backed properties above, it is not stored
        /// through WriteValue and raises no change notification.
        /// </summary>
        public StatisticheData Statistiche { get; set; }
    }
}
