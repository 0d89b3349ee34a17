/*
 * Builds and parses the XML messages that request sites, return them and announce changes to sites
 * and domains. Each Create method starts from the element returned by
 * Message.CreateMessageElement, appends children to it inside its owner document and wraps that
 * document's InnerXml in a new Message. The matching Get...Data method takes the received element
 * and pulls ids, sites or domains back out into lists. Requests that carry plain integer ids share
 * one private builder and one parser keyed by the child element name. Answers share private
 * builders that add an Ok error info before the site elements. Apart from constants, the class
 * holds only one shared serializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Microsoft.Xml.Serialization.GeneratedAssembly;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
  public static class SiteMessageLibrary
  {
    /// <summary>
    /// Names of the root element of each message built here. A request and its answer use the same
    /// name, except that CreateGetASSitesAnswer switches to GetMsStructure when domains are
    /// included. DomainTag names the per-domain child element in GetSites requests and in
    /// GetMsStructure answers.
    /// </summary>
    public const string GetSitesTag = "GetSites";
    public const string GetSitesBySiteIdsTag = "GetSitesBySiteIds";
    public const string GetSitesByMsDomainIdsTag = "GetSitesByMsDomainIds";
    public const string GetSitesByMsSiteIdsTag = "GetSitesByMsSiteIds";
    public const string GetAsSitesTag = "GetASSites";
    public const string AsSiteListChangedTag = "ASSiteListChanged";
    public const string SiteListChangedTag = "SiteListChanged";
    public const string CreateSiteTag = "CreateSite";
    public const string UpdateSiteTag = "UpdateSite";
    public const string DeleteSiteTag = "DeleteSite";
    public const string GetAvailableSitesTag = "GetAvailableSites";
    public const string GetMsStructureTag = "GetMsStructure";
    public const string DomainTag = "Domain";

    /// <summary>
    /// Reads forward from the reader's current position to its end and deserializes every element
    /// named Site through the shared serializer, reading only that element's subtree. The result is
    /// cast with as, so if the serializer returns some other type, null is added to the list.
    /// </summary>
    public static void GetSiteData(XmlReader xmlReader, out List<Site> sites)
    {
      sites = new List<Site>();
      while (xmlReader.Read())
      {
        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Site")
        {
          var site = SiteSerializer.Deserialize(xmlReader.ReadSubtree()) as Site;
          sites.Add(site);
        }
      }
    }
    /// <summary>
    /// Single instance shared by all calls to GetSiteData. As a static readonly field it is set
    /// during type initialization, so it is ready before GetSiteData reads it even though it is
    /// declared after that method.
    /// </summary>
    private static readonly SiteSerializer SiteSerializer = new SiteSerializer();
    #region Methods used for GetSitesBySiteIds

    /// <summary>
    /// Sends each id as the text of its own SiteId element. For example, ids 3 and 7 give
    /// &lt;SiteId&gt;3&lt;/SiteId&gt;&lt;SiteId&gt;7&lt;/SiteId&gt;, and GetGetSitesBySiteIdsData
    /// reads them back using the same element name.
    /// </summary>
    public static Message CreateGetSitesBySiteIdsMessage(string serverId, string messageId, IList<int> idList)
    {
      return CreateGetSitesBySiteIdsMessage(serverId, messageId, GetSitesBySiteIdsTag, "SiteId", idList);
    }

    /// <summary>
    /// Takes full Site objects, so overload resolution picks the private builder that serializes
    /// each Site itself. The GetSites and MS variants pass SiteInfo lists and get the fixed
    /// MSSiteId and flag layout instead.
    /// </summary>
    public static Message CreateGetSitesBySiteIdsAnswer(string serverId, string messageId, List<Site> siteList)
    {
      return CreateGetSitesBySiteIdsAnswer(serverId, messageId, GetSitesBySiteIdsTag, siteList);
    }

    public static void GetGetSitesBySiteIdsData(XmlElement element, out List<int> siteIdList)
    {
      GetGetSitesBySiteIdsData(element, "SiteId", out siteIdList);
    }

    #endregion

    #region GetSites Methods to call if separate sites and domains is used

    /// <summary>
    /// Unlike the shared id-list builder, this puts each id in an Id attribute rather than in
    /// element text. isSiteId chooses the element name for the whole list, so one call sends either
    /// site ids or domain ids. For example, ids [4] with isSiteId false give &lt;Domain
    /// Id="4"/&gt;. A null list sends an empty request.
    /// </summary>
    public static Message CreateGetSitesMessage(string serverId, string messageId, IList<int> idList, bool isSiteId)
    {
      XmlElement answerElement = Message.CreateMessageElement(serverId, messageId, GetSitesTag);
      XmlDocument xmlDocument = answerElement.OwnerDocument;
      if (idList != null)
      {
        foreach (int siteId in idList)
        {
          XmlElement siteElement;
          if (isSiteId)
          {
            siteElement = xmlDocument.CreateElement("Site");
          }
          else
          {
            siteElement = xmlDocument.CreateElement(DomainTag);
          }
          siteElement.SetAttribute("Id", siteId.ToString());
          answerElement.AppendChild(siteElement);
        }
      }
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    public static Message CreateGetSitesAnswer(string serverId, string messageId, List<SiteInfo> siteList)
    {
      return CreateGetSitesBySiteIdsAnswer(serverId, messageId, GetSitesTag, siteList);
    }

    /// <summary>
    /// Runs a fresh reader over the element's markup and sorts Id attributes by element name: Site
    /// ids go to siteIdList and Domain ids to domainIdList, in document order. If an Id is missing
    /// or not an integer, XmlConvert.ToInt32 throws. Because the try sits inside the read loop, the
    /// exception is logged and only that element is skipped.
    /// </summary>
    public static void GetGetSitesData(XmlElement element, out List<int> siteIdList, out List<int> domainIdList)
    {
      siteIdList = new List<int>();
      domainIdList = new List<int>();

      var xmlReader = XmlReader.Create(new StringReader(element.OuterXml));
      while (xmlReader.Read())
      {
        try
        {
          if (xmlReader.NodeType == XmlNodeType.Element)
          {
            string nodeName = xmlReader.Name;
            if (nodeName == "Site")
            {
              int siteId = XmlConvert.ToInt32(xmlReader.GetAttribute("Id"));
              siteIdList.Add(siteId);
            }
            if (nodeName == DomainTag)
            {
              int domainId = XmlConvert.ToInt32(xmlReader.GetAttribute("Id"));
              domainIdList.Add(domainId);
            }
          }
        }
        catch (Exception exception)
        {
          Logger.LogException(exception);
        }
      }
    }

    #endregion

    #region Methods used for GetSitesByMsSiteIds
    /// <summary>
    /// Same text-element layout as the SiteId request, with the element name MSSiteId.
    /// GetGetSitesByMsSiteIdsData must use the same name to read it.
    /// </summary>
    public static Message CreateGetSitesByMsSiteIdsMessage(string serverId, string messageId, IList<int> idList)
    {
      return CreateGetSitesBySiteIdsMessage(serverId, messageId, GetSitesByMsSiteIdsTag, "MSSiteId", idList);
    }

    public static Message CreateGetSitesByMsSiteIdsAnswer(string serverId, string messageId, List<SiteInfo> siteList)
    {
      return CreateGetSitesBySiteIdsAnswer(serverId, messageId, GetSitesByMsSiteIdsTag, siteList);
    }

    public static void GetGetSitesByMsSiteIdsData(XmlElement element, out List<int> siteIdList)
    {
      GetGetSitesBySiteIdsData(element, "MSSiteId", out siteIdList);
    }

    #endregion

    #region Methods used for GetSitesByMsDomainIds

    /// <summary>
    /// Domain ids travel as MsDomainId elements. The name here and the one in
    /// GetGetSitesByMsDomainIdsData must match exactly, including case.
    /// </summary>
    public static Message CreateGetSitesByMsDomainIdsMessage(string serverId, string messageId, IList<int> idList)
    {
      return CreateGetSitesBySiteIdsMessage(serverId, messageId, GetSitesByMsDomainIdsTag, "MsDomainId", idList);
    }

    public static Message CreateGetSitesByMsDomainIdsAnswer(string serverId, string messageId, List<SiteInfo> siteList)
    {
      return CreateGetSitesBySiteIdsAnswer(serverId, messageId, GetSitesByMsDomainIdsTag, siteList);
    }

    public static void GetGetSitesByMsDomainIdsData(XmlElement element, out List<int> siteIdList)
    {
      GetGetSitesBySiteIdsData(element, "MsDomainId", out siteIdList);
    }


    #endregion

    #region Methods used for GetASSites

    /// <summary>
    /// Version 2 is signalled only by the Version attribute. Without includeVersion the request
    /// carries no attribute at all.
    /// </summary>
    public static Message CreateGetASSitesMessage(string serverId, string messageId, bool includeVersion)
    {
      XmlElement getAsSitesElement = Message.CreateMessageElement(serverId, messageId, GetAsSitesTag);
      if (includeVersion)
      {
        getAsSitesElement.SetAttribute("Version", "2");
      }
      XmlDocument xmlDocument = getAsSitesElement.OwnerDocument;
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    /// <summary>
    /// With includeDomains, the root becomes GetMsStructure and sites are nested under their
    /// domain. Without it, all sites sit flat under GetASSites and domainList is ignored. Any site
    /// for which SerializeMsSiteObject returns null is left out.
    /// </summary>
    public static Message CreateGetASSitesAnswer(string serverId, string messageId, List<Domain> domainList, List<Site> siteList, bool includeDomains)
    {
      XmlElement getAsSitesElement;
      if (includeDomains)
      {
        getAsSitesElement = Message.CreateMessageElement(serverId, messageId, GetMsStructureTag);
      }
      else
      {
        getAsSitesElement = Message.CreateMessageElement(serverId, messageId, GetAsSitesTag);
      }

      XmlDocument xmlDocument = getAsSitesElement.OwnerDocument;


      if (includeDomains)
      {

        if (domainList != null)
        {
          // A site is nested under a domain when its DomainId equals the domain's Id, while the
          // Domain element carries MsgServerDomainId. Sites whose DomainId matches no listed
          // domain appear nowhere in the answer. The inner loop scans the whole site list once per
          // domain.
          foreach (Domain domain in domainList)
          {
            var domainElement = xmlDocument.CreateElement(DomainTag);
            domainElement.SetAttribute("Id", domain.MsgServerDomainId.ToString());
            domainElement.SetAttribute("Name", domain.Name);
            getAsSitesElement.AppendChild(domainElement);
            
            if (siteList != null)
            {
              foreach (Site site in siteList)
              {
                if (site.DomainId == domain.Id)
                {
                  XmlElement element = site.SerializeMsSiteObject(xmlDocument);
                  if (element != null)
                  {
                    domainElement.AppendChild(element);
                  }
                }
              }
            }
          }
        }
      }
      else
      {
        if (siteList != null)
        {
          foreach (Site site in siteList)
          {
            XmlElement element = site.SerializeMsSiteObject(xmlDocument);
            if (element != null)
            {
              getAsSitesElement.AppendChild(element);
            }
          }
        }
      }

      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    /// <summary>
    /// Reads the flat form that CreateGetASSitesAnswer writes without domains. Every child must be
    /// an element, because the foreach casts each child node to XmlElement. Each site child yields
    /// one Site with the SiteId and Name it contains and the default domain id. SiteId falls back
    /// to -1 and Name to null when absent, and SiteId also falls back to -1 when it is not an
    /// integer.
    /// </summary>
    public static void GetGetASSitesData(XmlElement parentElement, out List<Site> siteList)
    {
      siteList = new List<Site>();

      foreach (XmlElement dataElement in parentElement)
      {
        if (dataElement.Name == TagLibrary.MessageServerSiteTag)
        {
          int siteId = -1;
          string name = null;

          // When SiteId or Name appears more than once, the last occurrence wins.
          foreach (XmlElement element in dataElement)
          {
            int tempSiteId;
            if (element.Name == "SiteId" && int.TryParse(element.InnerText, out tempSiteId))
            {
              siteId = tempSiteId;
            }
            if (element.Name == "Name")
            {
              name = element.InnerText;
            }
          }

          var site = new Site(0, siteId, name, 0, 0, 0, CommonLibrary.Constants.DefaultDomainId);

          siteList.Add(site);
        }
      }
    }

    /// <summary>
    /// Reads the nested form written with includeDomains. Each child of parentElement is taken as a
    /// domain, and each of that domain's site children becomes a Site carrying the domain's id.
    /// </summary>
    public static void GetGetMsStructureData(XmlElement parentElement, out List<Domain> domainList, out List<Site> siteList)
    {
      domainList = new List<Domain>();
      siteList = new List<Site>();

      foreach (XmlElement dataElement in parentElement)
      {
        int domainId = CommonLibrary.Constants.DefaultDomainId;
        string domainName = CommonLibrary.Constants.DefaultDomainName;

        string domainIdString = dataElement.GetAttribute("Id");
        // int.TryParse writes 0 into domainId when it fails, so the default is restored here. A
        // missing or empty Id keeps the default without parsing. For example, Id="x" gives
        // DefaultDomainId and Id="12" gives 12.
        if (!string.IsNullOrEmpty(domainIdString) && !int.TryParse(domainIdString, out domainId))
        {
          domainId = CommonLibrary.Constants.DefaultDomainId;
        }

        string domainNameString = dataElement.GetAttribute("Name");
        if (!string.IsNullOrEmpty(domainNameString))
        {
          domainName = domainNameString;
        }
        // Only ids above zero create a Domain entry, but the sites below are still read and given
        // domainId whatever its value.
        if (domainId > 0)
        {
          var domain = new Domain(0, domainName, domainId);
          domainList.Add(domain);
        }

        // Site parsing works as in GetGetASSitesData, except that the domain id comes from the
        // enclosing element.
        foreach (XmlElement element in dataElement)
        {
          if (element.Name == TagLibrary.MessageServerSiteTag)
          {
            int siteId = -1;
            string name = null;

            foreach (XmlElement variable in element)
            {
              int tempSiteId;
              if (variable.Name == "SiteId" && int.TryParse(variable.InnerText, out tempSiteId))
              {
                siteId = tempSiteId;
              }
              if (variable.Name == "Name")
              {
                name = variable.InnerText;
              }
            }

            var site = new Site(0, siteId, name, 0, 0, 0, domainId);

            siteList.Add(site);
          }
        }
      }
    }

    #endregion

    #region Methods to communicate changes from the Site settings to MAO

    /// <summary>
    /// Only ItemAdded, ItemChanged and ItemDeleted produce a list element, named Added, Changed or
    /// Removed. Any other change type sends the root element with no children. Each entry is cast
    /// to MessageServerSite by the foreach and serialized with the flag set to true. Entries that
    /// serialize to null are skipped.
    /// </summary>
    public static Message CreateAsSiteListChangedMessage(string serverId, string messageId, SiteListChangedObject siteListChangedObject)
    {
      XmlElement element = Message.CreateMessageElement(serverId, messageId, AsSiteListChangedTag);
      XmlDocument xmlDocument = element.OwnerDocument;
      XmlElement siteListElement = null;
      if (siteListChangedObject.ListChangedType == ListChangedType.ItemAdded)
      {
        siteListElement = xmlDocument.CreateElement("Added");
      }
      else if (siteListChangedObject.ListChangedType == ListChangedType.ItemChanged)
      {
        siteListElement = xmlDocument.CreateElement("Changed");
      }
      else if (siteListChangedObject.ListChangedType == ListChangedType.ItemDeleted)
      {
        siteListElement = xmlDocument.CreateElement("Removed");
      }
      if (siteListElement != null)
      {
        element.AppendChild(siteListElement);

        if (siteListChangedObject.SiteList != null && siteListChangedObject.SiteList.Count > 0)
        {
          foreach (MessageServerSite site in siteListChangedObject.SiteList)
          {
            XmlElement siteElement = site.SerializeObject(xmlDocument, true);
            if (siteElement != null)
            {
              siteListElement.AppendChild(siteElement);
            }
          }
        }
      }
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    public static Message CreateASSiteListChangedAnswer(string serverId, string messageId)
    {
      return Message.CreateStandardAnswer(serverId, messageId);
    }

    /// <summary>
    /// One message may hold Added, Removed and Changed lists together, and each fills its own
    /// output list. Other child names are ignored. Each site is read by GetSite, so only SiteId,
    /// DomainId and Name are kept.
    /// </summary>
    public static void GetASSiteListChangedData(XmlElement element, out List<Site> addedSiteList, out List<Site> removedSiteList, out List<Site> changedSiteList)
    {
      addedSiteList = new List<Site>();
      removedSiteList = new List<Site>();
      changedSiteList = new List<Site>();

      foreach (XmlElement siteListElement in element)
      {
        if (siteListElement.Name == "Added")
        {
          foreach (XmlElement siteElement in siteListElement)
          {
            Site site = GetSite(siteElement);
            if (site != null)
            {
              addedSiteList.Add(site);
            }
          }
        }

        if (siteListElement.Name == "Removed")
        {
          foreach (XmlElement siteElement in siteListElement)
          {
            Site site = GetSite(siteElement);
            if (site != null)
            {
              removedSiteList.Add(site);
            }
          }
        }

        if (siteListElement.Name == "Changed")
        {
          foreach (XmlElement siteElement in siteListElement)
          {
            Site site = GetSite(siteElement);
            if (site != null)
            {
              changedSiteList.Add(site);
            }
          }
        }
      }
    }
    #endregion

    #region SiteListChangedMethods

    /// <summary>
    /// Works like the AS variant, but Reset is also mapped, to a Reset element. Null sites are
    /// skipped, and sites are serialized with the flag false. Since type holds a single value, at
    /// most one of the checks below matches.
    /// </summary>
    public static Message CreateSiteListChangedMessage(string serverId, string messageId, List<Site> siteList, ListChangedType type)
    {
      XmlElement element = Message.CreateMessageElement(serverId, messageId, SiteListChangedTag);
      XmlDocument xmlDocument = element.OwnerDocument;
      XmlElement siteListElement = null;
      if (type == ListChangedType.ItemAdded)
      {
        siteListElement = xmlDocument.CreateElement("Added");
      }
      if (type == ListChangedType.ItemChanged)
      {
        siteListElement = xmlDocument.CreateElement("Changed");
      }
      if (type == ListChangedType.ItemDeleted)
      {
        siteListElement = xmlDocument.CreateElement("Removed");
      }
      if (type == ListChangedType.Reset)
      {
        siteListElement = xmlDocument.CreateElement("Reset");
      }
      if (siteListElement != null)
      {
        element.AppendChild(siteListElement);

        if (siteList != null)
        {
          foreach (Site site in siteList)
          {
            if (site != null)
            {
              XmlElement siteElement = site.SerializeObject(xmlDocument, false);
              if (siteElement != null)
              {
                siteListElement.AppendChild(siteElement);
              }
            }
          }
        }
      }
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    public static Message CreateSiteListChangedAnswer(string serverId, string messageId)
    {
      return Message.CreateStandardAnswer(serverId, messageId);
    }

    /// <summary>
    /// Sites from every child list are merged into one siteList through Site.DeSerializeObject.
    /// type ends as the change named by the last child with a recognised name, and stays Reset when
    /// there are no children or none is recognised. A message from CreateSiteListChangedMessage has
    /// one child, so both the sites and the type round-trip.
    /// </summary>
    public static void GetSiteListChangedData(XmlElement element, out List<Site> siteList, out ListChangedType type)
    {
      siteList = new List<Site>();
      type = ListChangedType.Reset;

      foreach (XmlElement siteListElement in element)
      {
        foreach (XmlElement siteElement in siteListElement)
        {
          Site site = Site.DeSerializeObject(siteElement);
          if (site != null)
          {
            siteList.Add(site);
          }
        }

        if (siteListElement.Name == "Added")
        {
          type = ListChangedType.ItemAdded;
        }
        if (siteListElement.Name == "Removed")
        {
          type = ListChangedType.ItemDeleted;
        }
        if (siteListElement.Name == "Changed")
        {
          type = ListChangedType.ItemChanged;
        }
        if (siteListElement.Name == "Reset")
        {
          type = ListChangedType.Reset;
        }
      }
    }

    #endregion

    #region Create/Delete/Update Site
    /// <summary>
    /// Carries one site. If SerializeObject returns null, the message goes out with an empty
    /// UpdateSite element.
    /// </summary>
    public static Message CreateUpdateSiteMessage(string serverId, string messageId, Site site)
    {
      XmlElement element = Message.CreateMessageElement(serverId, messageId, UpdateSiteTag);
      XmlDocument xmlDocument = element.OwnerDocument;
      XmlElement siteElement = site.SerializeObject(xmlDocument, false);
      if (siteElement != null)
      {
        element.AppendChild(siteElement);
      }
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    public static Message CreateUpdateSiteAnswer(string serverId, string messageId)
    {
      return Message.CreateStandardAnswer(serverId, messageId);
    }

    /// <summary>
    /// Returns a list so that several site children can be read. Each child element is passed to
    /// Site.DeSerializeObject in document order, and the result is added.
    /// </summary>
    public static void GetUpdateSiteData(XmlElement element, out List<Site> siteList)
    {
      siteList = new List<Site>();

      foreach (XmlElement variable in element)
      {
        Site site = Site.DeSerializeObject(variable);
        siteList.Add(site);
      }
    }
    #endregion

    #region Methods used for GetAvailableSites for user group
    /// <summary>
    /// The group id is sent as the only GroupId element, reusing the id-list builder.
    /// </summary>
    public static Message CreateGetAvailableSitesMessage(string serverId, string messageId, int groupId)
    {
      return CreateGetSitesBySiteIdsMessage(serverId, messageId, GetAvailableSitesTag, "GroupId", new List<int>() { groupId });
    }

    public static Message CreateGetAvailableSitesAnswer(string serverId, string messageId, List<Site> siteList)
    {
      return CreateGetSitesBySiteIdsAnswer(serverId, messageId, GetAvailableSitesTag, siteList);
    }

    /// <summary>
    /// Returns the first GroupId found and ignores any others. When none parses, ArgumentException
    /// is thrown, so callers must handle a request without a usable group id.
    /// </summary>
    public static void GetSiteListAvailableSitesData(XmlElement element, out int groupId)
    {
      List<int> groupIdList;
      GetGetSitesBySiteIdsData(element, "GroupId", out groupIdList);
      if (groupIdList != null && groupIdList.Count > 0)
      {
        groupId = groupIdList[0];
        return;
      }
      throw new ArgumentException("No group id found");
    }


    #endregion
    #region Local methods

    /// <summary>
    /// Reads SiteId, DomainId and Name children. A child that is absent or not an integer leaves
    /// its default of -1, DefaultDomainId or null, and a repeated child overrides the earlier one.
    /// The Site is built even when no child matched, so the result is never null.
    /// </summary>
    private static Site GetSite(XmlElement xmlElement)
    {
      int siteId = -1;
      int domainId = CommonLibrary.Constants.DefaultDomainId;
      string name = null;

      foreach (XmlElement element in xmlElement)
      {
        int tempSiteId;
        if (element.Name == "SiteId" && int.TryParse(element.InnerText, out tempSiteId))
        {
          siteId = tempSiteId;
        }
        int tempDomainId;
        if (element.Name == "DomainId" && int.TryParse(element.InnerText, out tempDomainId))
        {
          domainId = tempDomainId;
        }
        if (element.Name == "Name")
        {
          name = element.InnerText;
        }
      }
      return new Site(0, siteId, name, 0, 0, 0, domainId);

    }

    /// <summary>
    /// Shared by the SiteId, MSSiteId, MsDomainId and GroupId requests, which differ only in
    /// messageName and idName.
    /// </summary>
    private static Message CreateGetSitesBySiteIdsMessage(string serverId, string messageId, string messageName, string idName, IList<int> idList)
    {
      XmlElement answerElement = Message.CreateMessageElement(serverId, messageId, messageName);
      XmlDocument xmlDocument = answerElement.OwnerDocument;
      if (idList != null)
      {
        foreach (int siteId in idList)
        {
          XmlElement siteElement = xmlDocument.CreateElement(idName);
          siteElement.InnerText = siteId.ToString();
          answerElement.AppendChild(siteElement);
        }
      }
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    /// <summary>
    /// Adds error info with result Ok ahead of the sites, so this answer always reports success.
    /// Any site for which SerializeObject returns null is left out.
    /// </summary>
    private static Message CreateGetSitesBySiteIdsAnswer(string serverId, string messageId, string messageName, List<Site> siteList)
    {
      XmlElement answerElement = Message.CreateMessageElement(serverId, messageId, messageName);
      XmlDocument xmlDocument = answerElement.OwnerDocument;
      StandardAnswerMessage.AddErrorInfo(answerElement, AnswerResult.Ok, null);
      if (siteList != null)
      {
        foreach (Site site in siteList)
        {
          XmlElement siteElement = site.SerializeObject(xmlDocument, false);
          if (siteElement != null)
          {
            answerElement.AppendChild(siteElement);
          }
        }
      }
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    /// <summary>
    /// Writes the SiteInfo entries as a fragment, one Site element per entry holding MSSiteId and
    /// the channel flags as the literal strings "True" and "False". The fragment is appended
    /// after the error info added just above, so the answer carries the error info and then the
    /// Site elements.
    /// </summary>
    private static Message CreateGetSitesBySiteIdsAnswer(string serverId, string messageId, string messageName, List<SiteInfo> siteList)
    {
      XmlElement answerElement = Message.CreateMessageElement(serverId, messageId, messageName);
      XmlDocument xmlDocument = answerElement.OwnerDocument;
      StandardAnswerMessage.AddErrorInfo(answerElement, AnswerResult.Ok, null);
      if (siteList != null)
      {
        var settings = new XmlWriterSettings();
        // Fragment conformance lets the writer emit several top-level Site elements without a
        // single root.
        settings.ConformanceLevel = ConformanceLevel.Fragment;
        StringWriter stringWriter = new StringWriter();
        XmlWriter xmlWriter = XmlWriter.Create(stringWriter, settings);
        if (xmlWriter != null)
        {
          foreach (SiteInfo site in siteList)
          {
            xmlWriter.WriteStartElement("Site");
            xmlWriter.WriteStartElement("MSSiteId");
            xmlWriter.WriteValue(site.MsSiteId);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(TagLibrary.HasEmailTag);
            // Passing strings rather than bools fixes the text as True and False. WriteValue with
            // a bool would write the XML forms true and false.
            xmlWriter.WriteValue(site.HasEmail ? "True" : "False");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(TagLibrary.HasMsEmailTag);
            xmlWriter.WriteValue(site.HasMSEmail ? "True" : "False");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(TagLibrary.HasMSnewsletterTag);
            xmlWriter.WriteValue(site.HasMSNewsletter ? "True" : "False");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(TagLibrary.HasSmsTag);
            xmlWriter.WriteValue(site.HasSms ? "True" : "False");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(TagLibrary.HasSmartphoneTag);
            xmlWriter.WriteValue(site.HasSmartphone ? "True" : "False");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement(TagLibrary.HasSocialMediaTag);
            xmlWriter.WriteValue(site.HasSocialMedia ? "True" : "False");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
          }
          // The writer buffers its output, so it is flushed and closed before the StringWriter's
          // text is read.
          xmlWriter.Flush();
          xmlWriter.Close();
        }
        stringWriter.Flush();
        XmlDocumentFragment fragment = xmlDocument.CreateDocumentFragment();
        // Setting InnerXml parses the text into nodes owned by xmlDocument. Appending the fragment
        // moves its children into answerElement, so the fragment itself adds no element.
        fragment.InnerXml = stringWriter.ToString();
        answerElement.AppendChild(fragment);
      }
      return new Message(serverId, messageId, xmlDocument.InnerXml);
    }

    /// <summary>
    /// Runs a fresh reader over the element's markup, remembering the name of the most recent start
    /// element. Each text or CDATA node under idTag is converted with XmlConvert.ToInt32. For
    /// example, &lt;X&gt;&lt;SiteId&gt;5&lt;/SiteId&gt;&lt;SiteId&gt;a&lt;/SiteId&gt;&lt;/X&gt;
    /// with idTag SiteId yields [5]; the failure on a is logged and reading continues. Ids come
    /// back in document order, and matching is by name only, so idTag elements nested at any depth
    /// are read.
    /// </summary>
    public static void GetGetSitesBySiteIdsData(XmlElement element, string idTag, out List<int> idList)
    {
      idList = new List<int>();
      var xmlReader = XmlReader.Create(new StringReader(element.OuterXml));
      string nodeName = null;
      while (xmlReader.Read())
      {
        try
        {
          if (xmlReader.NodeType == XmlNodeType.Element)
          {
            nodeName = xmlReader.Name;
          }
          else if (xmlReader.NodeType == XmlNodeType.CDATA || xmlReader.NodeType == XmlNodeType.Text)
          {
            if (nodeName == idTag)
            {
              int id = XmlConvert.ToInt32(xmlReader.Value);
              idList.Add(id);
            }
          }
        }
        catch (Exception exception)
        {
          Logger.LogException(exception);
        }
      }
    }
    #endregion
  }
}
