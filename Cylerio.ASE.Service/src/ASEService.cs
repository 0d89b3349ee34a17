/*
 * Hosts the ASE server as a Windows service. OnStart points the shared work folder at the
 * assembly's directory, then creates and starts a ServerApplication, which OnStop later stops.
 * Both methods log failures instead of throwing them.
 */
using Cylerio.ASE.ServerCode;
using Cylerio.CommonLibrary.Logging;
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using ASECommonLibrary = Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.Service
{
    public partial class ASEService : ServiceBase
    {
        private ServerApplication serverApplication;

        public ASEService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // Anchors the work folder to the install directory rather than the process's
                // current directory, and sets it before the server is created.
                ASECommonLibrary.Constants.WorkFolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                serverApplication = new ServerApplication();
                serverApplication.Start();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        protected override void OnStop()
        {
            try
            {
                // If start failed before the server was created, this field is still null, and the
                // resulting exception is logged as well.
                serverApplication.Stop();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
