using System.Net;

namespace Cylerio.ASE.ServerCode.Server
{
    /// <summary>
    /// Class for the ASPClientInterfaceServer
    /// </summary>
    public class ASPClientInterfaceServer : BaseInterfaceServerListener
    {
        /// <summary>
        /// Constructor of the ASP ClientInterfaceServer
        /// </summary>
        /// <param name="ipEndPoint">Current ipEndpoint</param>
        /// <param name="serverId">Requested Id</param>
        public ASPClientInterfaceServer(IPEndPoint ipEndPoint, string serverId) :
            base(ipEndPoint, false, false, "Extern Website", serverId) {
        }
    }
}
