/*
 * Lets an object write itself to an XmlWriter supplied by the caller.
 */
using System.Xml;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IIsXmlSerializable
    {
        void SerializeObject(XmlWriter xmlWriter);
    }
}
