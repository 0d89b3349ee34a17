using System.ServiceProcess;

namespace Cylerio.ASE.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new ASEService()
            };
            // Blocks until the services stop; works only when launched by the Service Control
            // Manager.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
