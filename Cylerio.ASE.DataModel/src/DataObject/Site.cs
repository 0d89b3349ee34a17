/*
 * Holds a site record (id and name from the base, an optional message-server site id, three
 * default group ids, a domain id and a list of group ids) and converts it to and from XML.
 * SerializeObject writes a Site element whose content depends on isMessageServer, and
 * SerializeMsSiteObject writes a short id-and-name element. DeSerializeObject rebuilds a Site from
 * the child names it recognises. The constructor, SerializeObject and DeSerializeObject all treat
 * a negative message-server id as absent. Sync copies state from another Site after the base Sync,
 * and GetSite finds one by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// This class represents a Site.
    /// </summary>
    [Serializable]
    public class Site : IdNameObject, ISite
    {
        private int _defaultGroupId;
        private int _defaultGroupMsId;
        private int _defaultGroupAsId;
        private List<int> _groupList;
        /// <summary>
        /// Null means no message-server site. The constructor maps negative values to null, but the
        /// MSSiteId setter accepts any value.
        /// </summary>
        private int? _msSiteId;

        public int? MSSiteId
        {
            get => _msSiteId;
            set
            {
                if (_msSiteId != value)
                {
                    _msSiteId = value;
                    NotifyPropertyChanged(nameof(MSSiteId));
                }
            }
        }

        public int DefaultGroupId
        {
            get => _defaultGroupId;
            set
            {
                if (_defaultGroupId != value)
                {
                    _defaultGroupId = value;
                    NotifyPropertyChanged("DefaultGroupId");
                }
            }
        }

        public int DefaultGroupMsId
        {
            get => _defaultGroupMsId;
            set
            {
                if (_defaultGroupMsId != value)
                {
                    _defaultGroupMsId = value;
                    NotifyPropertyChanged("DefaultGroupMsId");
                }
            }
        }

        public int DefaultGroupAsId
        {
            get => _defaultGroupAsId;
            set
            {
                if (_defaultGroupAsId != value)
                {
                    _defaultGroupAsId = value;
                    NotifyPropertyChanged("DefaultGroupAsId");
                }
            }
        }


        [XmlArrayItem("GroupId")]
        public List<int> GroupList
        {
            get => _groupList;
            set => _groupList = value;
        }

        /// <summary>
        /// Auto-property with no change notification, unlike the other id properties.
        /// </summary>
        public int DomainId { get; set; }

        /// <summary>
        /// Delegates to the shorter constructor, which creates the empty list, then appends every
        /// id from groupList without checking for repeats. A null groupList leaves the list empty.
        /// </summary>
        public Site(int id, int? msgServerSiteId, string siteName, int defaultGroupId, int defaultGroupMsId, int defaultGroupAsId, int domainId, IEnumerable<int> groupList)
            : this(id, msgServerSiteId, siteName, defaultGroupId, defaultGroupMsId, defaultGroupAsId, domainId)
        {
            if (groupList != null)
            {
                foreach (var groupId in groupList)
                {
                    _groupList.Add(groupId);
                }
            }
        }

        public Site(int id, int? msgServerSiteId, string siteName, int defaultGroupId, int defaultGroupMsId, int defaultGroupAsId, int domainId)
            : base(id, siteName)
        {
            // A negative id such as -1 becomes null. Null itself stays null, because comparing a
            // null int? with 0 gives false.
            _msSiteId = msgServerSiteId < 0 ? null : msgServerSiteId;
            _defaultGroupId = defaultGroupId;
            _defaultGroupMsId = defaultGroupMsId;
            _defaultGroupAsId = defaultGroupAsId;
            DomainId = domainId;
            _groupList = new List<int>();
        }

        /// <summary>
        /// _groupList stays null with this constructor, so AddGroup and the group loop in
        /// SerializeObject require GroupList to be set first.
        /// </summary>
        public Site()
        {
        }


        /// <summary>
        /// Appends only ids not already present.
        /// </summary>
        public void AddGroup(int group)
        {
            if (!_groupList.Contains(group))
            {
                _groupList.Add(group);
            }
        }

        /// <summary>
        /// Creates a detached Site element. MSSiteId is written only for a non-negative value. With
        /// isMessageServer true nothing else is added, so a site without that id yields an empty
        /// element; otherwise Id, default group id, Name, DomainId and the group list follow. The
        /// Ms and As default group ids are not written. Exceptions are logged and null is returned.
        /// </summary>
        public XmlElement SerializeObject(XmlDocument document, bool isMessageServer)
        {
            try
            {
                var element = document.CreateElement("Site");
                if (_msSiteId != null && _msSiteId.Value >= 0)
                {
                    var node = document.CreateElement("MSSiteId");
                    node.InnerText = _msSiteId.ToString();
                    element.AppendChild(node);
                }

                if (!isMessageServer)
                {
                    var node = document.CreateElement("Id");
                    node.InnerText = Id.ToString();
                    element.AppendChild(node);

                    node = document.CreateElement(TagLibrary.DefaultGroupIdTag);
                    node.InnerText = _defaultGroupId.ToString();
                    element.AppendChild(node);

                    node = document.CreateElement("Name");
                    node.InnerText = Name;
                    element.AppendChild(node);

                    node = document.CreateElement("DomainId");
                    node.InnerText = DomainId.ToString();
                    element.AppendChild(node);

                    node = document.CreateElement(TagLibrary.GroupListTag);
                    element.AppendChild(node);

                    foreach (int groupId in _groupList)
                    {

                        var element1 = document.CreateElement("GroupId");
                        element1.InnerText = groupId.ToString();
                        node.AppendChild(element1);
                    }
                }
                return element;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Writes the message-server id and name under the TagLibrary element name. With no
        /// MSSiteId the SiteId text is empty, since a null int? formats as an empty string.
        /// Exceptions are logged and null is returned.
        /// </summary>
        public XmlElement SerializeMsSiteObject(XmlDocument document)
        {
            try
            {
                var msParentElement = document.CreateElement(TagLibrary.MessageServerSiteTag);
                var node = document.CreateElement("SiteId");
                node.InnerText = _msSiteId.ToString();
                msParentElement.AppendChild(node);

                node = document.CreateElement("Name");
                node.InnerText = Name;
                msParentElement.AppendChild(node);

                return msParentElement;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Returns null unless element is named Site, and after logging an exception. Each child is
        /// tested against every recognised name, so order does not matter and a repeated element
        /// overwrites the earlier value. As in Group, a non-element child fails the XmlElement cast
        /// and ends in null. Absent tags leave their value at 0, null or empty.
        /// </summary>
        public static Site DeSerializeObject(XmlElement element)
        {
            try
            {
                if (element != null && element.Name == "Site")
                {
                    var siteId = 0;
                    var defaultGroupId = 0;
                    var defaultGroupMsId = 0;
                    var defaultGroupAsId = 0;
                    int? msSiteId = null;
                    var domainId = 0;
                    var siteName = string.Empty;
                    var groupList = new List<int>();

                    foreach (XmlElement childNode in element)
                    {
                        if (childNode.Name == "Id")
                        {
                            int.TryParse(childNode.InnerText, out siteId);
                        }
                        if (childNode.Name == TagLibrary.DefaultGroupIdTag)
                        {
                            int.TryParse(childNode.InnerText, out defaultGroupId);
                        }
                        if (childNode.Name == TagLibrary.DefaultGroupMsIdTag)
                        {
                            int.TryParse(childNode.InnerText, out defaultGroupMsId);
                        }
                        if (childNode.Name == TagLibrary.DefaultGroupAsIdTag)
                        {
                            int.TryParse(childNode.InnerText, out defaultGroupAsId);
                        }
                        if (childNode.Name == "MSSiteId")
                        {
                            // A failed parse sets id to 0, which passes the check, so MSSiteId
                            // text "x" yields 0, while "-2" leaves msSiteId null.
                            int.TryParse(childNode.InnerText, out var id);
                            if (id >= 0)
                            {
                                msSiteId = id;
                            }
                        }
                        if (childNode.Name == "DomainId")
                        {
                            int.TryParse(childNode.InnerText, out var id);
                            // A negative domain id keeps the default of 0.
                            if (id >= 0)
                            {
                                domainId = id;
                            }
                        }
                        if (childNode.Name == "Name")
                        {
                            siteName = childNode.InnerText;
                        }
                        if (childNode.Name == TagLibrary.GroupListTag)
                        {
                            foreach (XmlElement groupElement in childNode)
                            {
                                // Unlike Group's lists, an item that fails to parse is still
                                // added, as 0; items 5, x give [5, 0].
                                int.TryParse(groupElement.InnerText, out var id);
                                groupList.Add(id);
                            }
                        }
                    }

                    // The constructor applies the negative-to-null rule again and copies groupList
                    // into a new list.
                    return new Site(siteId, msSiteId, siteName, defaultGroupId, defaultGroupMsId, defaultGroupAsId, domainId, groupList);
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return null;
        }

        public static Site GetSite(int id, IEnumerable<Site> siteList)
        {
            // Returns the first match or null; a null sequence throws ArgumentNullException.
            return siteList.FirstOrDefault(site => site.Id == id);
        }

        /// <summary>
        /// base.Sync runs before the type check, so it applies even when idObject is not a Site.
        /// Fields are then set directly, so the notifying setters raise nothing.
        /// </summary>
        public override void Sync(IId_Object idObject)
        {
            base.Sync(idObject);
            if(!(idObject is Site site))
            {
                return;
            }
            _defaultGroupId = site._defaultGroupId;
            _defaultGroupMsId = site._defaultGroupMsId;
            _defaultGroupAsId = site._defaultGroupAsId;
            // Shares the other site's list instance instead of copying it, so AddGroup on either
            // site then changes both.
            _groupList = site._groupList;
            _msSiteId = site._msSiteId;
            DomainId = site.DomainId;
        }
    }
}
