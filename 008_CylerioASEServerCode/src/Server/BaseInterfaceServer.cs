using System.Net.Sockets;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.DAL;

namespace Cylerio.ASE.ServerCode.Server
{
}
