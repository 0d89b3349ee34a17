/*
 * Entry point of the manager: it sets the work folder to the executable's directory, brings a
 * stored settings version up to the current one, maps the first command-line argument to a start
 * option and runs the main form with both. Any exception escaping startup or the message loop is
 * logged and the process ends without a message.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.Manager.Settings;
using Cylerio.ASE.Manager.UI;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.Manager
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Set first so that code reading Constants.WorkFolderPath later sees the
                // executable's folder.
                Constants.WorkFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                var managerSettings = SettingsManager.LoadManagerSettings();
                // Missing settings or a missing version are left untouched; a differing version is
                // overwritten and saved, so the save happens once per upgrade.
                if (managerSettings != null && managerSettings.Version != null)
                {
                    if (managerSettings.Version != Constants.CurrentVersion)
                    {
                        // Setting version in managerSettings file for upgrade.
                        managerSettings.Version = Constants.CurrentVersion;
                        SettingsManager.SaveManagerSettings(managerSettings);
                    }
                }

                var startOptions = StartOptions.Normal;
                // Only args[0] is read; any unrecognised value keeps StartOptions.Normal and later
                // arguments are ignored.
                if (args.Length >= 1)
                {
                    Logger.LogInformation("Arguments " + args[0]);
                    if (args[0] == "SetManagerSettingsUser")
                    {
                        startOptions = StartOptions.ShowManagerSettings;
                    }

                    if (args[0] == "SetDatabaseSettingsUser")
                    {
                        startOptions = StartOptions.ShowDatabaseSettings;
                    }

                    if (args[0] == "SetCurrentServiceSettingsUser")
                    {
                        startOptions = StartOptions.ShowCurrentServiceSettings;
                    }
                }

                Application.Run(new AseManagementForm(managerSettings, startOptions));
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
            }
        }
    }
}
