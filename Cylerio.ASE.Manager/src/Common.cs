/*
 * Helpers shared by the manager UI for checking administrator rights, relaunching the running
 * executable with the runas verb, building an indeterminate progress dialog, reporting exceptions
 * and probing file write access. CheckElevationState and Elevated both rely on NeedsToElevate, and
 * Elevated hands the relaunch to RunCommandElevated, exiting the current instance only when the
 * new process started.
 */
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommunicationLibrary;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using Cylerio.ASE.CommonLibrary;
using System.IO;
using System.Windows.Forms;
using Cylerio.Controls;

namespace Cylerio.ASE.Manager
{
    public static class Common
    {
        /// <summary>
        /// Returns false only when the process lacks the Administrator role and the user picks
        /// Cancel, which is also the default button; it relaunches nothing itself.
        /// </summary>
        public static bool CheckElevationState()
        {
            if (NeedsToElevate())
            {
                if (MessageBox.Show(@"The application needs to restart for this action. Continue?",
                    "Manager",
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button2) == DialogResult.Cancel)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool NeedsToElevate()
        {
            var wi = WindowsIdentity.GetCurrent();
            if (wi == null)
            {
                throw new ApplicationException("Unable to get your Windows identity");
            }

            var wp = new WindowsPrincipal(wi);
            // The check runs against the current process token, so under UAC a non-elevated
            // administrator usually reports false here and still needs to elevate.
            if (wp.IsInRole(WindowsBuiltInRole.Administrator))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True means already elevated and the caller may proceed; otherwise the executable is
        /// relaunched with commandParameters and false tells the caller to stop.
        /// </summary>
        public static bool Elevated(string commandParameters)
        {
            if (NeedsToElevate())
            {
                if (RunCommandElevated(Application.ExecutablePath, commandParameters))
                {
                    Application.Exit();
                }

                return false;
            }

            return true;
        }

        public static bool RunCommandElevated(string fileName, string args)
        {
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent() ?? WindowsIdentity.GetAnonymous());
            var verb = principal.IsInRole(WindowsBuiltInRole.Administrator) ? "open" : "runas";

            var startInfo = new ProcessStartInfo
            {
                Verb = verb,
                FileName = fileName,
                Arguments = args,
            };

            // A Win32Exception, raised for example when the user declines the UAC prompt, is
            // swallowed and reported as false.
            try
            {
                Process.Start(startInfo);
                return true;
            }
            catch (Win32Exception)
            {
            }

            return false;
        }

        public static ProgressDialog CreateProgressDialog(string text)
        {
            var progressDialog = new ProgressDialog
            {
                Text = text,
                ProgressBar =
                {
                    Style = ProgressBarStyle.Marquee,
                    MarqueeAnimationSpeed = 30
                },
                ButtonCancel =
                {
                    Visible = false
                }
            };

            return progressDialog;
        }

        /// <summary>
        /// Only the outer message and one level of inner message are shown, e.g. "Save failed" then
        /// "Access denied" on a new line; deeper causes reach only the log.
        /// </summary>
        public static void HandleException(Exception exc, string caption)
        {
            Logger.LogException(exc);

            var errorMessage = exc.Message;
            if (exc.InnerException != null)
            {
                errorMessage += Environment.NewLine;
                errorMessage += exc.InnerException.Message;
            }
            MessageBox.Show(errorMessage, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// A missing file yields false without an exception; an existing one is opened read-write
        /// and closed at once, and any failure is logged and yields false.
        /// </summary>
        public static bool HasWritePermissions(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    using (File.Open(filePath, FileMode.Open, FileAccess.ReadWrite))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                return false;
            }

            return false;
        }
    }
}
