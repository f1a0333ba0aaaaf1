/*
 * Prepares the WPF application at startup. It loads saved preferences, makes tooltips stay open,
 * and decides where connection data comes from. It installs crash handlers, picks the service
 * address, sets the UI language, preloads centres and server settings, and reads the instance id.
 * Connection data comes from a per-user registry key, checked with a service call, or else from
 * the local ImpostazioniCS object, whose values go into the process's appSettings with Local=True.
 * The order matters: ReadSettings runs before any use of ApplicationSettings.Instance, and
 * appSettings is filled before the Server key is resolved.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.BaseClasses;
using SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici.Common;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using System.Threading;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.MessageBox;
using System.Windows.Threading;
using System.Runtime.ExceptionServices;
using System.Windows.Markup;
using Microsoft.Win32;
using static SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances;
using SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls;
using SymeNix.FENLEVEL.Medici.CommonComponents.SharedEntities.Utenti;
using SymeNix.FENLEVEL.Medici.ClientComponents.Utenti;
using System.Collections.ObjectModel;
using SymeNix.FENLEVEL.Medici.ClientComponents.Impostazioni;
using System.Security.Principal;

namespace SymeNix.StratificazioneRischioCV
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);

      // Must come first: ApplicationSettings.Instance is null until this runs, and both
      // LoadConnectionInfo and the server setup below use it.
      SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici.Common.ApplicationSettings.ReadSettings();

      // modifico la durata dei tooltip ...
      // imposto tutti i tooltip a infinito ...
      ToolTipService.ShowDurationProperty.OverrideMetadata( typeof( DependencyObject ), new FrameworkPropertyMetadata( Int32.MaxValue ) );

      // Fills the appSettings entries that the Server lookup below reads.
      LoadConnectionInfo();


      //Gestione delle eccezioni del Dispatchere genale del sistema se non gestita
      DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler( App_DispatcherUnhandledException );
      AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;


      #region inizialiizzazione dl setting server 

      // If the saved key is not in appSettings, the first key starting with "ServiceAddress" in
      // AllKeys order is used. The "ServiceAddress" entry written by LoadConnectionInfo is itself
      // such a key.
      if ( ConfigurationManager.AppSettings[ ApplicationSettings.Instance.Server ] == null )
      {
        ApplicationSettings.Instance.Server = ConfigurationManager.AppSettings.AllKeys.FirstOrDefault<string>( x => x.StartsWith( "ServiceAddress" ) );
      }

      Instance.ServiceAddress = ConfigurationManager.AppSettings[ ApplicationSettings.Instance.Server ];
      Instance.RisultatiMassimiRicercaPaziente = 10000;
      Instance.ContentNavigator = new SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici.Navigator();
      Instance.RestManagerNoAuth = RestManager.RestManagerWithoutCredentials(Instance.ServiceAddress);

      #endregion

      // OverrideMetadata may be called only once per type and property, so SetLanguage must run a
      // single time per process.
      SetLanguage();

      //inizzializzo i centri e i server setting .. per il login ...
      InitCentri();
      InitServerSettings();

      SymeNix.FENLEVEL.Medici.ClientComponents.Impostazioni.ConfigurationSettings cs = new SymeNix.FENLEVEL.Medici.ClientComponents.Impostazioni.ConfigurationSettings();
      cs.openConfiguration();
      Instances.Instance.ApplicationName = "Stratificazione Rischio Cardio Vascolare";
      // Falls back to an empty string when the key is not in the opened configuration.
      Instances.Instance.INSTANCEID = cs.readCustomKey("INSTANCEID", "INSTANCEID", "");
    }
    /// <summary>
    /// readConfig ends up true, meaning the local configuration is used, in three cases: the
    /// registry key is missing, CheckServizio returns anything other than 1, or anything inside the
    /// try throws.
    /// </summary>
    private void LoadConnectionInfo()
    {

      RegistryKey subKey = Registry.CurrentUser.OpenSubKey("METACLINIC\\Settings");
      Boolean readConfig = true;
      //se non esiste la chiave nei registri di sistema, si va a prendere il config e si configura il client come in Local
      if (subKey != null)
      {
        // Each listed name is copied into appSettings. A value missing from the registry is stored
        // as an empty string, so these names never stay unset after this call.
        GetData(subKey, "ServiceAddress", "Servername", "Dbname", "Tipodb", "Utente", "Password", "Trusted_Connection", "Local", "Version");
        subKey.Close();
        readConfig = false;

        //provo a leggere la chiave di configurazione del client
        // se non è corretta oppure va in stato disponibile ma va problemi nel server
        //vado in Local ... perchp è un errore di configuration del sistema
        try
        {
          #region INIZIALIZZAZIONE
          #region inizialiizzazione del setting server 

          if (ConfigurationManager.AppSettings[ApplicationSettings.Instance.Server] == null)
          {
            ApplicationSettings.Instance.Server = ConfigurationManager.AppSettings.AllKeys.FirstOrDefault<string>(x => x.StartsWith("ServiceAddress"));
          }

          Instance.ServiceAddress = ConfigurationManager.AppSettings[ApplicationSettings.Instance.Server];
          Instance.RestManagerNoAuth = RestManager.RestManagerWithoutCredentials(Instance.ServiceAddress);

          #endregion
          #endregion


          if (StratificazioneRischioCVDataAccess.CheckServizio() == 1)
          {
            readConfig = false;
          }
          else
          {
            readConfig = true;
          }
        }
        catch
        {
          // Deleting the whole key on any failure means later startups find no key and go straight
          // to the local configuration.
          Registry.CurrentUser.DeleteSubKeyTree("METACLINIC\\Settings");
          readConfig = true;
        }
      }

      //se il webconfig o la key non esiste si va a prendere le info del cs e ci si configura come in Local. 
      if (readConfig)
      {
        //INIZIALIZZIAMO I LINQ CON QUESTI SETTING
        ImpostazioniCS cs = new ImpostazioniCS();

        // With this sentinel the user only sees a message; appSettings and LocalDataAccess are
        // left unchanged.
        if (cs.DbNome == "_NODB_")
        {
          MessageBoxEx.Show("Gentile Utente, la sua versione della cartella clinica è compatibile con il programma. La preghiamo di prendere contatto con l'assistenza Symenix al numero 0000 000000 o all'indirizzo mail assistenza@supporto.example");
        }
        else
        {
          // Blanks the remote entries and sets Local to True so code reading appSettings sees
          // local mode, while LocalDataAccess gets its connection string and database type
          // directly.
          ConfigurationManager.AppSettings.Set("Servername", cs.DbServer);
          ConfigurationManager.AppSettings.Set("Dbname", cs.DbNome);
          ConfigurationManager.AppSettings.Set("Tipodb", cs.TipoDB.ToString());
          ConfigurationManager.AppSettings.Set("Local", Boolean.TrueString);
          ConfigurationManager.AppSettings.Set("Utente", string.Empty);
          ConfigurationManager.AppSettings.Set("Password", string.Empty);
          ConfigurationManager.AppSettings.Set("ServiceAddress", string.Empty);
          ConfigurationManager.AppSettings.Set("Trusted_Connection", string.Empty);
          ConfigurationManager.AppSettings.Set("Version", string.Empty);
          LocalDataAccess.ConnectionString = cs.ConnectionString;
          LocalDataAccess.Local = true;
          LocalDataAccess.TipoDb = cs.TipoDB;
        }
      }

    }

    private void GetData(RegistryKey key, params string[] args)
    {
      foreach (string value in args)
      {
        var item = key.GetValue(value);
        if (item != null)
        {
          ConfigurationManager.AppSettings.Set(value, item.ToString());
        }
        else
        {
          ConfigurationManager.AppSettings.Set(value, string.Empty);
        }
      }
    }


    private void SetLanguage()
    {
      // Uses the current UI culture, e.g. it-IT makes bound dates and numbers format in the
      // Italian style. Run is set separately because it does not inherit from FrameworkElement.
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag)));
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(Run), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag)));
    }

    private void InitServerSettings()
    {
      try
      {
        // On failure the error is shown and startup continues with DbSettings unchanged.
        Instance.DbSettings = CommonControlsDataAccess.GetSettings();
      }
      catch (ThrownException ex)
      {
        MessageBoxEx.ShowError(ex);
      }
      catch (Exception ex)
      {
        MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
      }
    }

    private void InitCentri()
    {
      try
      {
        // On failure the error is shown and startup continues with Centri unchanged.
        Instance.Centri = new ObservableCollection<Centro>(UtentiDataAccess.GetCentri());
      }
      catch (ThrownException ex)
      {
        MessageBoxEx.ShowError(ex);
      }
      catch (Exception ex)
      {
        MessageBoxEx.ShowError(new ThrownException(ex.Message, ex));
      }
    }

    private void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
    }

    private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
    {
    }

    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      // ExceptionObject need not be an Exception, and in that case the inner exception passed here
      // is null.
      MessageBoxEx.ShowError(new ThrownException("Eccezione non gestita", e.ExceptionObject as Exception));

      Shutdown();
    }

    private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      MessageBoxEx.ShowError(new ThrownException("Eccezione non gestita", e.Exception));
      // The error is shown first, then the application is asked to shut down.
      Shutdown();
    }
  }
}
