using System.Net;

namespace Cylerio.ASE.ServerCode.Server
{
    /// <summary>
    /// Class for the GuiInterfaceServer
    /// </summary>
    public class GuiInterfaceServer : BaseInterfaceServerListener {
        /// <summary>
        /// constructor for the GuiInterfaceServer
        /// </summary>
        /// <param name="ipEndPoint">Current EndPoint</param>
        /// <param name="serverId">Requested Id</param>
        public GuiInterfaceServer(IPEndPoint ipEndPoint, string serverId) :
          base(ipEndPoint, true, false, "ASE Manager", serverId, true) {
        }
    }
}
