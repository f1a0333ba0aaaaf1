/*
 * Builds and creates the folder tree that holds the client's settings: a company folder under the
 * per-user root from CommonPaths.CommonApplicationData, an application folder inside it, and a
 * per-login folder inside that. CheckPaths creates the first two levels. UserSettingsPath creates
 * the user level on demand and needs a logged-in user.
 */
using SymeNix.FENLEVEL.Medici.CommonComponents.Core.Exceptions;
using System;
using System.Security.Principal;
using System.IO;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici.Common
{
  public static class ApplicationPaths
  {
    /// <summary>
    /// Any exception, including an IO or permission error, is rethrown as a ThrownException with
    /// the original kept as the inner exception.
    /// </summary>
    public static void CheckPaths()
    {
      try
      {
        CreateCommonFolders();
      }
      catch (Exception ex)
      {
        throw new ThrownException("Errore durante la creazione delle path di sistema", ex);
      }
    }

    public static string ApplicationPath
    {
      get
      {
        return AppDomain.CurrentDomain.BaseDirectory;
      }
    }

    public static string CompanySettingsPath
    {
      get
      {
        // CommonPaths.CommonApplicationData resolves to a folder under the user's local
        // application data and creates it when read, so reading this path can already touch the
        // disk.
        return Path.Combine(CommonPaths.CommonApplicationData, MyStarConnectMedici.Common.ApplicationSettings.CompanyName);
      }
    }

    public static string ApplicationSettingsPath
    {
      get
      {
        return Path.Combine(CompanySettingsPath, MyStarConnectMedici.Common.ApplicationSettings.ShortApplicationName);
      }
    }

    public static string UserSettingsPath
    {
      get
      {
        // The check comes first because the Login access below would otherwise fail with a
        // NullReferenceException instead of this ThrownException.
        if (SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances.Instance.LoggedUser == null)
        {
          throw new ThrownException("Utente non loggato");
        }

        // Every read makes sure the directory exists, so callers can write straight into it; e.g.
        // login "rossi" yields <root>\<company>\<short app name>\rossi.
        CreateUserFolder();

        return Path.Combine(ApplicationSettingsPath, SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances.Instance.LoggedUser.Login);
      }
    }

    private static void CreateUserFolder()
    {
      // Relies on the caller having already checked that LoggedUser is not null.
      String StartupPath = Path.Combine(ApplicationSettingsPath, SymeNix.FENLEVEL.Medici.ClientComponents.CommonControls.Instances.Instance.LoggedUser.Login);

      if (!Directory.Exists(StartupPath))
      {
        Directory.CreateDirectory(StartupPath);
      }
    }

    private static void CreateCommonFolders()
    {
      if (!Directory.Exists(ApplicationPaths.CompanySettingsPath))
      {
        Directory.CreateDirectory(ApplicationPaths.CompanySettingsPath);
      }

      if (!Directory.Exists(ApplicationPaths.ApplicationSettingsPath))
      {
        Directory.CreateDirectory(ApplicationPaths.ApplicationSettingsPath);
      }
    }
  }
}
