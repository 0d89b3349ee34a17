/*
 * An SMS output record with a phone number that serializes itself into an XmlDocument; complete
 * defaults to true.
 */
using System.Xml;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.Sms
{
    public interface ISms : IOutputBaseObject
    {
        string PhoneNumber { get; set; }

        XmlElement SerializeObject(XmlDocument document, bool complete = true);
    }

}
