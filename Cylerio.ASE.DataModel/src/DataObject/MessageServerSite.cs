/*
 * Describes a message-server site by SiteId, Name and DomainId. Its setters check whether the
 * value changed but raise no notification. Equality depends on SiteId alone. SerializeObject
 * builds an XmlElement through XmlSerializerHelper, with DomainId optional, and DeSerializeObject
 * rebuilds a site from such an element, filling any missing values with defaults.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Xml;

namespace Cylerio.ASE.DataModel.DataObject
{
    public class MessageServerSite : IMessageServerSite
    {
        private int siteId;
        private int domainId;
        public int SiteId
        {
            get { return siteId; }
            set {
                if (siteId != value)
                {
                  siteId = value;
                 }       
            }
        }

        private string name;

        public string Name
        {
            get { return name; }
            set {
                if (name != value)
                {
                    name = value;
                }
            }
        }

        public int DomainId
        {
            get { return domainId; }
            set {
                if (domainId != value)
                {
                    domainId = value;
                    
                }
            }
        }

        #region Constructors

        public MessageServerSite()
        {
        }

        public MessageServerSite(int siteId, string siteName, int domainId)
        {
            name = siteName;
            this.domainId = domainId;
            this.siteId = siteId;

        }
    #endregion
    #region Public methods

        public override bool Equals(Object obj)
        {
            // The runtime types must match exactly, so an instance of a derived type never equals
            // a plain MessageServerSite.
            if (obj == null || ((object) this).GetType() != obj.GetType())
            {
                return false;
            }
            var site = obj as MessageServerSite;
            if (site!= null)
            {
                // Only SiteId is compared, so two sites with different names or domains still
                // count as equal.
                return SiteId == site.SiteId;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public XmlElement SerializeObject(XmlDocument document, bool includeDomainId)
        {
            try
            {
                // Children are written in the order SiteId, then DomainId if requested, then Name.
                // The reader does not depend on this order.
                var siteElement = document.CreateElement(TagLibrary.MessageServerSiteTag);
                XmlSerializerHelper.SerializeObject(siteElement, "SiteId", siteId);
                // When DomainId is left out, DeSerializeObject gives the result a DomainId of -1.
                if (includeDomainId)
                {
                    XmlSerializerHelper.SerializeObject(siteElement, "DomainId", domainId);
                }
                XmlSerializerHelper.SerializeObject(siteElement, "Name", name);
                return siteElement;
            }
            catch (Exception ex)
            {
                // On failure the exception is logged and the method returns null instead of an
                // element.
                Logger.LogException(ex);
            }
            return null;
        }

        public static MessageServerSite DeSerializeObject(XmlElement element)
        {
            try
            {
                // A null element returns null without logging anything.
                if (element != null)
                {
                    // Missing children leave these defaults. For example, an element with only a
                    // Name child gives SiteId -1 and DomainId -1.
                    var siteName = "";
                    int siteId = -1;
                    int domainId = -1;
                    // Each child node is cast to XmlElement, so a text or comment child throws.
                    // The catch logs that and the method returns null.
                    foreach (XmlElement dataElement in element)
                    {
                        if (dataElement.Name == "SiteId")
                        {
                            siteId = XmlSerializerHelper.DeserializeObject(dataElement);
                        }
                        if (dataElement.Name == "DomainId")
                        {
                            domainId = XmlSerializerHelper.DeserializeObject(dataElement);
                        }
                        if (dataElement.Name == "Name")
                        {
                            siteName = dataElement.InnerText;
                        }
                    }
                    // If a child name appears more than once, the last value read is the one used.
                    return new MessageServerSite(siteId, siteName, domainId);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }


        #endregion
    }
}
