/*
 * Client whose only constructor forwards the endpoints, server id and timeout to the inherited
 * Initialize, fixing the flags to false and true.
 */
using System.Net;
using System.Net.Sockets;

namespace Cylerio.ASE.CommunicationLibrary.Clients
{
    public class ASPClientInterfaceClient : BaseInterfaceClient
    {
        #region Construction and Destruction

        public ASPClientInterfaceClient(IPEndPoint[] ipEndPoints, string serverId, int timeOut)
        {
            Initialize(ipEndPoints, false, serverId, timeOut, true);
        }

        #endregion
    }
}
