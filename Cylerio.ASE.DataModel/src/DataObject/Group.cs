/*
 * Holds a group record (name, description, alias, domain ids, program type, default flag, two
 * lists of site ids and four counters) and converts it to and from XML. SerializeObject writes
 * each value as a child of a Group element. DeSerializeObject reads the same child names back
 * through the full constructor plus initializers for the counters, so the two methods must agree
 * on every element name. Sync overwrites one instance's state from another Group, and GetGroup
 * finds an instance by Id in a sequence. Both XML methods log exceptions and return null rather
 * than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// This class represents a Group.
    /// </summary>
    [Serializable]
    public class Group : Id_Alias_Object, IGroup
    {
        #region Member Variables

        /// <summary>
        /// Site ids in insertion order. AddSite keeps repeats out, but the constructor, the setter
        /// and Sync can bring in duplicates or replace the list outright.
        /// </summary>
        private List<int> _siteList = new List<int>();
        /// <summary>
        /// Same rules as the site list, for the second set of site ids written under MsSiteList.
        /// </summary>
        private List<int> _msSiteList = new List<int>();
        private string _description;
        private bool _isDefaultGroup;
        private int? _domainId;
        private int? _msDomainId;
        private ProgramType _programType;
        private int _smsCount;
        private int _emailCount;
        private int _smartphoneCount;
        private int _socialMediaAccountsCount;

        #endregion

        #region Public Properties

        /// <summary>
        /// XmlSerializer writes this count under SmsList, the name SerializeObject and
        /// DeSerializeObject also use, so both XML paths agree; the other three counters follow the
        /// same pattern.
        /// </summary>
        [XmlElement("SmsList")]
        public int SmsCount
        {
            get => _smsCount;
            set => _smsCount = value;
        }

        [XmlElement("EmailList")]
        public int EmailCount
        {
            get => _emailCount;
            set => _emailCount = value;
        }

        [XmlElement("SmartphoneList")]
        public int SmartphoneCount
        {
            get => _smartphoneCount;
            set => _smartphoneCount = value;
        }

        [XmlElement("SocialMediaAccountList")]
        public int SocialMediaAccountsCount
        {
            get => _socialMediaAccountsCount;
            set => _socialMediaAccountsCount = value;
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get => _description;
            set
            {
                // Notification fires only on an actual change, so assigning the same text again
                // raises nothing.
                if (_description != value)
                {
                    _description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }
        

        /// <summary>
        /// Gets or sets the IsDefaultGroup variable.
        /// </summary>
        public bool IsDefaultGroup
        {
            get => _isDefaultGroup;
            set
            {
                if (_isDefaultGroup != value)
                {
                    _isDefaultGroup = value;
                    NotifyPropertyChanged(nameof(IsDefaultGroup));
                }
            }
        }

        /// <summary>
        /// Gets or sets the site list.
        /// </summary>
        [XmlArrayItem("SiteId")]
        public List<int> SiteList
        {
            get => _siteList;
            // The setter stores the caller's list itself, so later changes through either
            // reference show in both.
            set => _siteList = value;
        }

        /// <summary>
        /// Gets or sets the ms site list.
        /// </summary>
        [XmlArrayItem("MSSiteId")]
        public List<int> MsSiteList
        {
            get => _msSiteList;
            set => _msSiteList = value;
        }

        /// <summary>
        /// Gets or sets the domain id.
        /// </summary>
        public int? DomainId
        {
            get => _domainId;
            set
            {
                if (_domainId != value)
                {
                    _domainId = value;
                    NotifyPropertyChanged(nameof(DomainId));
                }
            }
        }

        /// <summary>
        /// Gets or sets the ms domain id.
        /// </summary>
        public int? MsDomainId
        {
            get => _msDomainId;
            // Unlike DomainId, this setter and ProgramType's raise no change notification.
            set => _msDomainId = value;
        }

        /// <summary>
        /// Gets or sets the program type.
        /// </summary>
        public ProgramType ProgramType
        {
            get => _programType;
            set => _programType = value;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Copies every id from the two sequences into the object's own lists without checking for
        /// repeats, so siteList {3, 3} yields SiteList [3, 3]. A null sequence leaves the list
        /// empty. The counters are not parameters and start at 0.
        /// </summary>
        public Group(int id, string groupName, string description, int? alias = null, ProgramType programType = ProgramType.All, int? domainId = null, int? msDomainId = null,
            bool isDefaultGroup = false, IEnumerable<int> siteList = null, IEnumerable<int> msSiteList = null) : base(id, alias, groupName)
        {
            _description = description;
            _domainId = domainId;
            _msDomainId = msDomainId;
            _programType = programType;
            _isDefaultGroup = isDefaultGroup;
            if (siteList != null)
            {
                foreach (var siteId in siteList)
                {
                    _siteList.Add(siteId);
                }
            }

            if (msSiteList != null)
            {
                foreach (var msSiteId in msSiteList)
                {
                    _msSiteList.Add(msSiteId);
                }
            }
        }

        /// <summary>
        /// Leaves every field at its initializer or default: empty site lists, null description and
        /// domain ids, and counts of 0. ProgramType gets the enum's zero value instead of the All
        /// default the full constructor takes.
        /// </summary>
        public Group()
        {
        }

        /// <summary>
        /// Passes null for both alias and name to the base.
        /// </summary>
        public Group(int id) : base(id, null, null)
        {
        }
        
        #endregion

        #region Methods
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A linear Contains check keeps repeats out, so adding an id already present does nothing.
        /// </summary>
        public void AddSite(int siteId)
        {
            if (!_siteList.Contains(siteId))
            {
                _siteList.Add(siteId);
            }
        }

        public void AddMsSite(int msSiteId)
        {
            if (!_msSiteList.Contains(msSiteId))
            {
                _msSiteList.Add(msSiteId);
            }
        }

        /// <summary>
        /// Builds a detached Group element created by document; the caller must append it. Id,
        /// Name, Description, ProgramType, IsDefaultGroup, the four counters and both list
        /// containers are always written. Alias, DomainId and MsDomainId appear only when set, and
        /// DeSerializeObject reads a missing one back as null. Any exception is logged and null is
        /// returned.
        /// </summary>
        public XmlElement SerializeObject(XmlDocument document)
        {
            try
            {
                var element = document.CreateElement("Group");
                var node = document.CreateElement("Id");
                node.InnerText = Id.ToString();
                element.AppendChild(node);
                node = document.CreateElement("Name");
                node.InnerText = Name;
                element.AppendChild(node);

                node = document.CreateElement("Description");
                node.InnerText = _description;
                element.AppendChild(node);

                if (Alias != null)
                {
                    node = document.CreateElement("Alias");
                    node.InnerText = Alias.ToString();
                    element.AppendChild(node);
                }

                if (_domainId != null)
                {
                    node = document.CreateElement("DomainId");
                    node.InnerText = _domainId.ToString();
                    element.AppendChild(node);
                }

                if (_msDomainId != null)
                {
                    node = document.CreateElement("MsDomainId");
                    node.InnerText = _msDomainId.ToString();
                    element.AppendChild(node);
                }

                node = document.CreateElement("ProgramType");
                // Text comes from ProgramTypeConvertor and is read back with its ToEnum, so the
                // two conversions must match for a round trip.
                node.InnerText = ProgramTypeConvertor.ToString(ProgramType);
                element.AppendChild(node);

                node = document.CreateElement("IsDefaultGroup");
                // bool.ToString writes True or False, which bool.TryParse accepts on the way back.
                node.InnerText = IsDefaultGroup.ToString();
                element.AppendChild(node);

                node = document.CreateElement("EmailList");
                node.InnerText = _emailCount.ToString();
                element.AppendChild(node);

                node = document.CreateElement("SmsList");
                node.InnerText = _smsCount.ToString();
                element.AppendChild(node);

                node = document.CreateElement("SmartphoneList");
                node.InnerText = _smartphoneCount.ToString();
                element.AppendChild(node);

                node = document.CreateElement("SocialMediaAccountList");
                node.InnerText = _socialMediaAccountsCount.ToString();
                element.AppendChild(node);

                // The container is written even for an empty list, giving an empty SiteList
                // element.
                node = document.CreateElement("SiteList");
                element.AppendChild(node);

                foreach (var siteId in _siteList)
                {
                    var element1 = document.CreateElement("SiteId");
                    element1.InnerText = siteId.ToString();
                    node.AppendChild(element1);
                }

                node = document.CreateElement("MsSiteList");
                element.AppendChild(node);

                foreach (var msSiteId in _msSiteList)
                {
                    // Items here are named MSSiteId; the reader ignores item names and looks only
                    // at their text.
                    var element1 = document.CreateElement("MSSiteId");
                    element1.InnerText = msSiteId.ToString();
                    node.AppendChild(element1);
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
        /// Returns null when element is null or not named Group, and after logging any exception.
        /// Children are matched by name in any order, and unknown names are ignored. A repeated
        /// scalar element overwrites the earlier one, while repeated list containers add to the
        /// same list.
        /// </summary>
        public static Group DeSerializeObject(XmlElement element)
        {
            try
            {
                if (element != null && element.Name == "Group")
                {
                    var groupId = 0;
                    int? alias = null;
                    int? domainId = null;
                    int? msDomainId = null;
                    int emailCount = 0;
                    int smsCount = 0;
                    int smartphoneCount = 0;
                    int socialMediaAccountsCount = 0;
                    var groupName = string.Empty;
                    var description = string.Empty;
                    var isDefaultGroup = false;
                    var siteList = new List<int>();
                    var msSiteList = new List<int>();
                    var programType = ProgramType.All;

                    // Each child node is cast to XmlElement, so a text or comment child throws
                    // InvalidCastException, which the catch turns into a null result.
                    foreach (XmlElement childNode in element)
                    {
                        switch (childNode.Name)
                        {
                            case "Id":
                                // int.TryParse sets the out value to 0 on failure, so an Id of "x"
                                // leaves groupId at 0. The counters and IsDefaultGroup below
                                // likewise fall to 0 or false on bad text.
                                int.TryParse(childNode.InnerText, out groupId);
                                break;
                            case "Name":
                                groupName = childNode.InnerText;
                                break;
                            case "Description":
                                description = childNode.InnerText;
                                break;
                            case "Alias":
                                // The nullable fields change only on a successful parse, so bad
                                // text leaves Alias, DomainId or MsDomainId null, just as a
                                // missing element does.
                                if (int.TryParse(childNode.InnerText, out var al))
                                {
                                    alias = al;
                                }
                                break;
                            case "DomainId":
                                if (int.TryParse(childNode.InnerText, out var dom))
                                {
                                    domainId = dom;
                                }
                                break;
                            case "MsDomainId":
                                if (int.TryParse(childNode.InnerText, out var msDom))
                                {
                                    msDomainId = msDom;
                                }
                                break;
                            case "ProgramType":
                                programType = ProgramTypeConvertor.ToEnum(childNode.InnerText);
                                break;
                            case "IsDefaultGroup":
                                bool.TryParse(childNode.InnerText, out isDefaultGroup);
                                break;
                            case "SiteList":
                            {
                                foreach (XmlElement siteElement in childNode)
                                {
                                    // Items whose text is not an int are skipped rather than
                                    // stored as 0; given SiteId items 4, x, 7 the list becomes [4,
                                    // 7].
                                    if (int.TryParse(siteElement.InnerText, out var id))
                                    {
                                        siteList.Add(id);
                                    }
                                }

                                break;
                            }
                            case "MsSiteList":
                            {
                                foreach (XmlElement msSiteElement in childNode)
                                {
                                    if (int.TryParse(msSiteElement.InnerText, out var msId))
                                    {
                                        msSiteList.Add(msId);
                                    }
                                }

                                break;
                            }
                            case "EmailList":
                                int.TryParse(childNode.InnerText, out emailCount);
                                break;
                            case "SmsList":
                                int.TryParse(childNode.InnerText, out smsCount);
                                break;
                            case "SmartphoneList":
                                int.TryParse(childNode.InnerText, out smartphoneCount);
                                break;
                            case "SocialMediaAccountList":
                                int.TryParse(childNode.InnerText, out socialMediaAccountsCount);
                                break;
                        }
                    }
                    
                    // Counters are set after construction because the constructor takes none. The
                    // initializers go through the plain setters, so no notification is involved.
                    return new Group(groupId, groupName, description, alias, programType, domainId, msDomainId, isDefaultGroup, siteList, msSiteList)
                    {
                        SmsCount = smsCount,
                        EmailCount = emailCount,
                        SmartphoneCount = smartphoneCount,
                        SocialMediaAccountsCount = socialMediaAccountsCount
                    };
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
            return null;
        }

        public static Group GetGroup(int id, IEnumerable<Group> groupList)
        {
            // Returns the first match or null; a null groupList throws ArgumentNullException from
            // FirstOrDefault.
            return groupList.FirstOrDefault(group => group.Id == id);
        }

        /// <summary>
        /// Overwrites this group's state with the other's when idObject is a Group, and does
        /// nothing otherwise. Fields are set directly, so the notifying setters for Description,
        /// IsDefaultGroup and DomainId raise nothing here. The base Sync is not called.
        /// </summary>
        public override void Sync(IId_Object idObject)
        {
            if(!(idObject is Group group))
            {
                return;
            }
            
            Name = group.Name;
            _description = group._description;
            _emailCount = group._emailCount;
            _isDefaultGroup = group._isDefaultGroup;
            // The list references are shared, not copied: after Sync both groups point to the same
            // lists, so AddSite on either changes the other.
            _siteList = group._siteList;
            _msSiteList = group._msSiteList;
            _emailCount = group._emailCount;
            _smsCount = group._smsCount;
            _smartphoneCount = group._smartphoneCount;
            _socialMediaAccountsCount = group._socialMediaAccountsCount;
            Alias = group.Alias;
            _domainId = group._domainId;
            _msDomainId = group._msDomainId;
            _programType = group._programType;
        }
        #endregion
    }
}
