/*
 * Keeps one shared set of client preferences (last user, last centre, language, server key) and
 * loads it from and saves it to settings.txt in ApplicationPaths.ApplicationSettingsPath as JSON
 * with Newtonsoft.Json. Instance stays null until ReadSettings or SaveSettings has run, so
 * App.OnStartup calls ReadSettings before anything else uses it. The static name properties read
 * through to Instances and are excluded from the JSON. Instance property setters raise
 * PropertyChanged so bound UI sees changes.
 */
using System;
using System.IO;
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using System.ComponentModel;
using Newtonsoft.Json;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici.Common
{
  public class ApplicationSettings : INotifyPropertyChanged
  {
    #region Properties

    /// <summary>
    /// Assigned only by ReadSettings and SaveSettings in this class; ReadSettings replaces the
    /// whole object, so handlers attached to an earlier instance stay on that object.
    /// </summary>
    public static ApplicationSettings m_Instance;

    public static ApplicationSettings Instance
    {
      get { return m_Instance; }
    }

    [JsonIgnore]
    public static string ApplicationName
    {
      get { return SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances.Instance.ApplicationName; }
    }

    [JsonIgnore]
    public static string CompanyName
    {
      get { return SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances.CompanyName; }
    }

    [JsonIgnore]
    public static string ShortApplicationName
    {
      get { return SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances.ShortApplicationName; }
    }

    private String m_LastLoggedUser;
    public String LastLoggedUser
    {
      get { return m_LastLoggedUser; }
      // The event name is a string literal, so renaming a property also needs this literal changed
      // or bindings stop updating.
      set { m_LastLoggedUser = value; OnPropertyChanged("LastLoggedUser"); }
    }

    private int m_LastIdCentro;
    public int LastIdCentro
    {
      get { return m_LastIdCentro; }
      set { m_LastIdCentro = value; OnPropertyChanged("LastIdCentro"); }
    }

    private String m_Language;
    public String Language
    {
      get { return m_Language; }
      set { m_Language = value; OnPropertyChanged("Language"); }
    }

    /// <summary>
    /// Holds an appSettings key, not an address: App looks up
    /// ConfigurationManager.AppSettings[Server] to get the service address.
    /// </summary>
    private String m_Server;
    public String Server
    {
      get { return m_Server; }
      set { m_Server = value; OnPropertyChanged("Server"); }
    }
    
    #endregion

    public static void ReadSettings()
    {
      try
      {
        // A missing file gives a default instance with null strings and LastIdCentro 0.
        if (File.Exists(Path.Combine(ApplicationPaths.ApplicationSettingsPath, @"settings.txt")))
        {
          String settingsFromFile = File.ReadAllText(Path.Combine(ApplicationPaths.ApplicationSettingsPath, @"settings.txt"));

          // Content made only of NUL, space, CR and LF counts as empty; e.g. a file holding just
          // "\r\n" gives a default instance instead of reaching the deserializer.
          if (settingsFromFile.Trim(new char[] { (char)0, (char)0x20, (char)0xD, (char)0xA }).Length < 1)
          {
            m_Instance = new ApplicationSettings();
          }
          else
          {
            // Malformed JSON throws here and is wrapped by the general catch below.
            m_Instance = (ApplicationSettings)JsonConvert.DeserializeObject(settingsFromFile, typeof(ApplicationSettings));
          }
        }
        else
        {
          m_Instance = new ApplicationSettings();
        }
      }
      catch (ThrownException ex)
      {
        // ThrownException, for example from ApplicationPaths, passes through without being wrapped
        // again.
        throw ex;
      }
      catch (Exception ex)
      {
        throw new ThrownException("Errore durante la lettura delle impostazioni utente", ex);
      }
    }

    public static void SaveSettings()
    {
      try
      {
        // Saving before any read writes a default instance and keeps it as the current one.
        if (m_Instance == null)
        {
          m_Instance = new ApplicationSettings();
        }

        // Replaces the whole file each time. If the folder does not exist, WriteAllText throws and
        // the error is wrapped below.
        File.WriteAllText(Path.Combine(ApplicationPaths.ApplicationSettingsPath, "settings.txt"), JsonConvert.SerializeObject(m_Instance));
      }
      catch (ThrownException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        throw new ThrownException("Errore durante il salvataggio delle impostazioni utente", ex);
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// With no subscribers this does nothing.
    /// </summary>
    public void OnPropertyChanged(string info)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    }
    #endregion
  }
}
