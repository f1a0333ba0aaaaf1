/*
 * Exposes Windows special folders as strings. Every property but one is a direct
 * Environment.GetFolderPath call. CommonApplicationData instead returns a fixed subfolder of the
 * current user's local application data and creates it when missing. Its result always ends with a
 * backslash, and ApplicationPaths builds the settings tree on top of it.
 */
using System;
using System.IO;

namespace SymeNix.FENLEVEL.Medici.ClientComponents.MyStarConnectMedici.Common
{
  public static class CommonPaths
  {
    public static String CommonStartMenu
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu);
      }
    }

    public static String CommonPrograms
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms);
      }
    }

    public static String CommonStartup
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
      }
    }

    public static String CommonDesktopDirectory
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
      }
    }

    public static String CommonApplicationData
    {
      get
      {
        // ATTENZIONE IL CUSTOMFOLDER può essere ereditato da .. CommonApplicationData 
        String customFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        customFolder = customFolder + ((customFolder.Substring(customFolder.Length-1,1) == "\\")? "" : "\\") + "SymeNix\\";

        // The folder is created inside the getter, so each read touches the file system and can
        // throw IO or permission exceptions.
        if (!Directory.Exists(customFolder))
        {
          Directory.CreateDirectory(customFolder);
        }

        return customFolder;
      }
    }

    public static String CommonProgramFiles
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
      }
    }


    public static String CommonProgramFilesX86
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86);
      }
    }


    public static String CommonTemplates
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonTemplates);
      }
    }

    public static String CommonDocuments
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
      }
    }

    public static String CommonAdminTools
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonAdminTools);
      }
    }

    public static String CommonMusic
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonMusic);
      }
    }

    public static String CommonPictures
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonPictures);
      }
    }

    public static String CommonVideos
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonVideos);
      }
    }

    public static String CommonOemLinks
    {
      get
      {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonOemLinks);
      }
    }

  }
}
