/*
 * Adds custom steps to an installer run for a PowerPoint add-in. Install checks for a supported
 * PowerPoint version and throws InstallException before the base install runs when none is found.
 * Uninstall removes the add-in's registry key under the current user and its shared
 * application-data folder, logging errors to Trace rather than failing. Helper methods grant
 * access rights on a directory, either through the .NET access-control API or by starting
 * CACLS.EXE.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace Cylerio.Installer2010
{
  [RunInstaller(true)]
  public partial class Installer1 : Installer
  {
    public Installer1()
    {
      InitializeComponent();
    }

    #region Override Installer

    public override void Install(IDictionary stateSaver)
    {
      // detect the installed Powerpoint Version
      DetectOfficeVersion();

      // after all call the base method
      base.Install(stateSaver);
    }

    /// <summary>
    /// Errors are logged and swallowed so base.Uninstall still runs. The registry key is removed
    /// first, so a failing folder delete does not leave it behind.
    /// </summary>
    public override void Uninstall(IDictionary savedState)
    {
      try
      {
        DeleteRegistryKey(@"Software\Microsoft\Office\PowerPoint\Addins", "Cylerio.PowerPointAddIn");

        string directory =
          Path.Combine(
          Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cylerio", "PowerPointPublisher");
        Trace.WriteLine("Installer::Uninstall::Delete Folder " + directory);
        // Deletes recursively; this throws if the folder is absent, which only reaches the catch
        // below.
        Directory.Delete(directory, true);
      }
      catch (Exception e)
      {
        Trace.WriteLine("Installer::Uninstall::Exception " + e);
      }

      base.Uninstall(savedState);
    }

    #endregion

    #region Registry

    #region DetectOfficeVersion

    private static void DetectOfficeVersion()
    {
      bool officeDetected = false;

      try
      {
        RegistryKey officeVersion = Registry.ClassesRoot.OpenSubKey(@"PowerPoint.Application\CurVer", RegistryKeyPermissionCheck.ReadSubTree);
        if (officeVersion != null)
        {
          // A CurVer value such as "PowerPoint.Application.16" yields "16" from the text after the
          // last dot. With no dot, LastIndexOf gives -1, so the whole string is compared. A
          // missing value gives null here, and the resulting exception is wrapped below.
          string curVer = (string)officeVersion.GetValue(null);

          string sVersion = curVer.Substring(curVer.LastIndexOf(".", StringComparison.Ordinal) + 1);

          // Only the major versions 12, 14, 15 and 16 pass; any other value leaves officeDetected
          // false.
          switch (sVersion)
          {
            case "12":
            case "14":
            case "15":
            case "16":
              officeDetected = true;
              break;
          }
        }
      }
      catch (Exception e)
      {
        throw new InstallException("Error detecting Office Version: " + e.Message);
      }

      // Sits outside the try, so this exception is not rewrapped by the catch above.
      if (!officeDetected)
      {
        throw new InstallException("Office is not installed or the wrong version is installed. Please install Office 2007 or higher.");
      }
    }

    #endregion

    /// <summary>
    /// Works under HKEY_CURRENT_USER. The base key is opened writable because DeleteSubKey needs
    /// it. A missing base key or subkey is a no-op, and a subkey that still has children makes
    /// DeleteSubKey throw, which is only traced.
    /// </summary>
    private static void DeleteRegistryKey(string baseRegistryKey, string subKey)
    {
      try
      {
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(baseRegistryKey, true);
        if (registryKey != null)
        {
          RegistryKey skey = registryKey.OpenSubKey(subKey);
          if (skey != null)
          {
            // Key existed before
            // Delete the key.
            registryKey.DeleteSubKey(subKey);
          }
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine("Installer::DeleteRegistryKey: " + e);
      }
    }
    #endregion

    #region CreateWithReadAccess

    private static void CreateWithReadAccess(string targetDirectory)
    {
      try
      {
        // Get a DirectorySecurity object that represents the 
        // current security settings.
        DirectorySecurity directorySecurity = Directory.GetAccessControl(targetDirectory);

        // Add the FileSystemAccessRule to the security settings.
        WellKnownSidType worldType = WellKnownSidType.BuiltinUsersSid;
        SecurityIdentifier worldId = new SecurityIdentifier("S-1-0-0");
        SecurityIdentifier sid = new SecurityIdentifier(worldType, worldId);
        // Adds an Allow rule for FullControl alongside the directory's existing rules rather than
        // replacing them.
        FileSystemAccessRule accessRule = new FileSystemAccessRule(sid, FileSystemRights.FullControl,
                                                                   AccessControlType.Allow);
        directorySecurity.AddAccessRule(accessRule);

        // Set the new access settings.
        Directory.SetAccessControl(targetDirectory, directorySecurity);
      }
      catch (Exception e)
      {
        Trace.WriteLine(e);
      }
    }
    #endregion

    #region Cacls
    private void Cacls(string directory)
    {
      try
      {
        const string permission = @"Users:W";

        Trace.WriteLine("Installer1::Cacls: Give Permission: " + directory);

        const string subdirs = @" /T /E /C /G ";
        string cacls = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "CACLS.EXE");

        if (Directory.Exists(directory))
        {
          Trace.WriteLine("Installer1::Cacls: Directory Exists: " + directory);
          Process proc = new Process();
          proc.StartInfo.FileName = cacls;
          // Embedded quotes are stripped before quoting, so C:\Data gives "C:\Data" /T /E /C /G
          // Users:W. The flags recurse into subfolders, edit the ACL instead of replacing it,
          // continue on errors and grant write access to Users.
          proc.StartInfo.Arguments = "\"" + directory.Replace("\"", string.Empty) + "\"" + subdirs + permission;
          proc.StartInfo.Verb = "runas";

          Trace.WriteLine("Installer1::Cacls: Start Process: " + directory);
          proc.Start();
          // The process is not waited on, so the permission change may still be running when this
          // method returns.
          proc.Dispose();
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine("Installer1::Cacls: " + e);
      }
    }
    #endregion

  }
}
