/*
 * Keeps one domain's message-server id, optional SMS account and its lists of SMTP server, site
 * and email-settings ids, and copies every incoming collection into lists the domain owns.
 * SerializeObjectForMessageServer builds a small MessageServerDomain XML element from the
 * message-server id and name, and Sync overwrites this domain's fields with those of another
 * Domain.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.DataObject
{
	public class Domain : IdNameObject
	{
		#region Fields
		private int _msgServerDomainId;
		private int? _smsAccountId;
	    /// <summary>
	    /// Not readonly because Sync assigns another domain's list to this field.
	    /// </summary>
	    private List<int> _smtpServerIdList = new List<int>();
	    private readonly List<int> _siteIdList = new List<int>();
	    private readonly List<int> _domainEmailSettingsIdList = new List<int>();
        #endregion

		#region Constructors
		public Domain()
		{
		}

		/// <summary>
		/// Delegates with nulls, so the domain starts with empty SMTP and email-settings lists, no
		/// SMS account and no default settings id.
		/// </summary>
		public Domain(int id, string msgServerDomainName, int msgServerDomainId)
			: this(id, msgServerDomainName, msgServerDomainId, smsAccountId: null, domainEmailSettingsIdList: null, smtpServerList: null, defaultEmailSettingsId: null)
		{
		}

        public Domain(int id, string msgServerDomainName, int msgServerDomainId, int? smsAccountId, List<int> domainEmailSettingsIdList, IEnumerable<int> smtpServerList, int? defaultEmailSettingsId)
			: base(id, msgServerDomainName)
		{
			_msgServerDomainId = msgServerDomainId;
			_smsAccountId = smsAccountId;

		    DefaultDomainEmailSettingsId = defaultEmailSettingsId;

            // A null sequence leaves the list empty. Duplicates are copied as given, unlike
            // AddSmtpServer, which skips ids already present.
            if (smtpServerList != null)
            {
                foreach (var serverId in smtpServerList)
                {
                    _smtpServerIdList.Add(serverId);
                }
		    }

		    // Goes through the setter, which copies the items into the owned list instead of
		    // keeping the caller's list; null gives an empty list.
		    DomainEmailSettingsIdList = domainEmailSettingsIdList;
		}
		#endregion

		#region Public Properties
		public int MsgServerDomainId
		{
			get
			{
				return _msgServerDomainId;
			}

			set { _msgServerDomainId = value; }
		}

		public int? SmsAccountId
		{
			get
			{
				return _smsAccountId;
			}

			set
			{
				// Notifies only on a real change, so assigning the current value raises no
				// PropertyChanged.
				if (_smsAccountId != value)
				{
					_smsAccountId = value;
					NotifyPropertyChanged("SmsAccountId");
				}
			}
		}

		/// <summary>
		/// XmlSerializer checks this Specified companion to decide whether to write SmsAccountId,
		/// so a null account id is left out of the XML.
		/// </summary>
		[XmlIgnore]
		public bool SmsAccountIdSpecified
		{
			get
			{
				return SmsAccountId.HasValue;
			}
		}

		/// <summary>
		/// Has no setter: XmlSerializer fills a get-only List property by adding items to the
		/// existing list.
		/// </summary>
		[XmlArrayItem("SmtpServerId")]
		public List<int> SmtpServerIdList
		{
			get
			{
				return _smtpServerIdList;
			}
		}

		[XmlIgnore]
		public List<int> SiteIdList => _siteIdList;

	    [XmlArrayItem("DomainEmailSettingsId")]
	    public List<int> DomainEmailSettingsIdList
	    {
	        get { return _domainEmailSettingsIdList; }
	        set
	        {
	            // Clears before adding, so afterwards the list holds exactly the items of value.
	            _domainEmailSettingsIdList.Clear();
	            if (value != null)
	            {
	                _domainEmailSettingsIdList.AddRange(value);
	            }
	        }
	    }

	    public int? DefaultDomainEmailSettingsId { get; set; }

	    #endregion

		#region Public Methods
		public void AddSmtpServer(int smtpServer)
		{
			if (!_smtpServerIdList.Contains(smtpServer))
			{
				_smtpServerIdList.Add(smtpServer);
			}
		}

		public XmlElement SerializeObjectForMessageServer(XmlDocument document)
		{
			try
			{
				XmlElement node = document.CreateElement("MessageServerDomain");
				// A negative id, such as -1, leaves out the DomainId element; 0 is still written.
				if (_msgServerDomainId >= 0)
				{
					XmlElement element = document.CreateElement("DomainId");
					element.InnerText = _msgServerDomainId.ToString();
					node.AppendChild(element);
				}

				if (!string.IsNullOrEmpty(Name))
				{
					XmlElement element = document.CreateElement("Name");
					element.InnerText = Name;
					node.AppendChild(element);
				}

				return node;
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed, and the method returns null, so callers
				// must handle a null element.
				Logger.LogException(ex);
			}

			return null;
		}

		public override void Sync(IId_Object idObject)
		{
			base.Sync(idObject);
			var newDom = idObject as Domain;
			if (newDom != null)
			{
                // The setter copies the ids, so this list does not share the other domain's list.
                DomainEmailSettingsIdList = newDom.DomainEmailSettingsIdList;
                _smsAccountId = newDom.SmsAccountId;
				_msgServerDomainId = newDom.MsgServerDomainId;
				_smtpServerIdList = newDom.SmtpServerIdList;
			    DefaultDomainEmailSettingsId = newDom.DefaultDomainEmailSettingsId;
			}
		}
#endregion
	}
}
