/*
 * Email output contract: a settable address, a clone typed as IEmail, and serialization into an
 * XmlDocument, complete or partial.
 */
using System.Xml;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.Emails
{
    public interface IEmail : IOutputBaseObject
    {
        string EmailAddress { get; set; }
        IEmail CloneAsEmail();
        XmlElement SerializeObject(XmlDocument document, bool complete);
    }
}
