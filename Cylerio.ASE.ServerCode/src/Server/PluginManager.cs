using System.Xml.XPath;
using Cylerio.CommonLibrary.Logging;
using System.Xml.Serialization;

namespace Cylerio.ASE.ServerCode.Server
{
}
