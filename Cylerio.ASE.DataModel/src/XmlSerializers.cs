/*
 * Declares one sealed XmlSerializer subclass for each of six data-model types. Each parameterless
 * constructor passes its type to the base, so an instance reads and writes that type just as
 * XmlSerializer does.
 */
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;

namespace Microsoft.Xml.Serialization.GeneratedAssembly
{
    // The serializers that the callers name, one for each type, as XmlSerializer makes them.
    public sealed class GroupSerializer : XmlSerializer { public GroupSerializer() : base(typeof(Group)) { } }

    /// <summary>
    /// None of these classes holds state of its own; all reading and writing goes through the base
    /// serializer built for the type.
    /// </summary>
    public sealed class SiteSerializer : XmlSerializer { public SiteSerializer() : base(typeof(Site)) { } }

    public sealed class SmtpServerSerializer : XmlSerializer { public SmtpServerSerializer() : base(typeof(SmtpServer)) { } }

    public sealed class SocialMediaAppSerializer : XmlSerializer { public SocialMediaAppSerializer() : base(typeof(SocialMediaApp)) { } }

    public sealed class SmartphoneAppSerializer : XmlSerializer { public SmartphoneAppSerializer() : base(typeof(SmartphoneApp)) { } }

    public sealed class SmsAccountSerializer : XmlSerializer { public SmsAccountSerializer() : base(typeof(SmsAccount)) { } }
}
