using System.Net;

namespace Cylerio.ASE.ServerCode.Server
{
  /// <summary>
  /// Class for the ASInterfaceServer
  /// </summary>
  public class ASInterfaceServer : BaseInterfaceServerListener {
    /// <summary>
    /// Constructor for the ASInterFaceServer
    /// </summary>
    /// <param name="ipEndPoint">Current ipEndPoint</param>
    /// <param name="serverId">Requested Id</param>
    public ASInterfaceServer(IPEndPoint ipEndPoint, string serverId) : base(ipEndPoint, false, false, "Alert Server", serverId) {
    }
  }
}
