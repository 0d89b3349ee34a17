/*
 * Reads, creates, updates and deletes domain records through the table adapters held by a shared
 * DatabaseManager, and counts alert devices per site. Create and update reread the stored domain
 * through GetDomain, so callers get the row as saved rather than the object they passed in. Every
 * method here except the device count returns null when the domains adapter is missing.
 * GetNumberOfDevicesByGisInformation maps each site of a messaging domain to its groups. It then
 * loads the email, SMS, smartphone and social media entries of those groups, narrows them with the
 * given GIS information, and counts them per site.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DAL;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.ServerCode.Redundancy;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace Cylerio.ASE.ServerCode.DataManagers
{
	public class DomainDataManager
	{
		private readonly DatabaseManager _dataBaseManager;

		public DomainDataManager(DatabaseManager dataBaseManager)
		{
			_dataBaseManager = dataBaseManager;
		}

		/// <summary>
		/// Inserts the domain, links it to the default SMTP servers, then rereads it by the new id.
		/// Returns null when either adapter is missing or the insert yields no id; a missing SMTP
		/// adapter is only detected after the domain row has been written.
		/// </summary>
		public Domain CreateDomain(Domain domain)
		{
			var domainsAdapter = _dataBaseManager.DomainsTableAdapter;

			if (domainsAdapter == null)
			{
				return null;
			}

			var domainId = domainsAdapter.InsertAndReturnId(domain);

			if (domainId == null)
			{
				return null;
			}

			var smtpServerSitesAdapter = _dataBaseManager.SmtpServersSitesTableAdapter;

			if (smtpServerSitesAdapter == null)
			{
				return null;
			}

			smtpServerSitesAdapter.InsertWithDefaultSmtpServers(domainId.Value);

			// Rereading returns the domain as stored, with its generated id, instead of the
			// caller's object.
			domain = GetDomain(domainId.Value);

			return domain;
		}


		/// <summary>
		/// Writes the domain fields, then replaces its email settings links. Every existing link
		/// for the domain is deleted first, and the current DomainEmailSettingsIdList is inserted
		/// only when it is non-empty, so an empty list leaves the domain with no links.
		/// </summary>
		public Domain UpdateDomain(Domain domain)
		{
			var domainsAdapter = _dataBaseManager.DomainsTableAdapter;

			if (domainsAdapter == null)
			{
				return null;
			}

			domainsAdapter.UpdateQuery(domain);

			// The adapters take id lists; a one-element list targets just this domain.
			var idList = new List<int>
			{
				domain.Id
			};

			_dataBaseManager.EmailSettingsDomainsTableAdapter.DeleteByDomainId(idList);

			if (domain.DomainEmailSettingsIdList.Count > 0)
			{
				_dataBaseManager.EmailSettingsDomainsTableAdapter.Insert(domain.DomainEmailSettingsIdList, idList);
			}

			return GetDomain(domain.Id);
		}

		/// <summary>
		/// Returns the domains as they were before deletion, read first because they can no longer
		/// be read afterwards. Null ids, an empty list or a missing adapter give null and delete
		/// nothing.
		/// </summary>
		public List<Domain> DeleteDomains(List<int> ids)
		{
			if (_dataBaseManager.DomainsTableAdapter == null)
				return null;

			if (ids == null || ids.Count < 1)
				return null;

			var domains = GetDomains(ids);

			if (domains == null)
				return null;

			// The domain rows and their SMTP server-site links are both removed by domain id.
			_dataBaseManager.DomainsTableAdapter.DeleteQuery(ids);
			_dataBaseManager.SmtpServersSitesTableAdapter.DeleteByDomainId(ids);
			return domains;
		}

		/// <summary>
		/// Same as DeleteDomains but keyed by messaging domain ids, which are first resolved to the
		/// matching domains; those domains' own ids drive the deletes. Returns null when none
		/// match.
		/// </summary>
		public List<Domain> DeleteDomainsByMsgDomainId(List<int> ids)
		{
			if (_dataBaseManager.DomainsTableAdapter == null)
				return null;

			if (ids == null || ids.Count < 1)
				return null;

			var domains = GetDomainListByMsDomainIdList(ids);

			if (domains == null || domains.Count < 1)
				return null;

			// Null entries are skipped when collecting ids, but the returned list still holds
			// them.
			var idList = domains.Where(domain => domain != null).Select(domain => domain.Id).ToList();

			_dataBaseManager.DomainsTableAdapter.DeleteQuery(idList);
			_dataBaseManager.SmtpServersSitesTableAdapter.DeleteByDomainId(idList);
			return domains;
		}

		/// <summary>
		/// Fetches through the list query with one id and returns the first match, or null when
		/// there is none.
		/// </summary>
		public Domain GetDomain(int id)
		{
			if (_dataBaseManager.DomainsTableAdapter == null)
			{
				return null;
			}

			var list = GetDomains(new List<int> { id });

			return list.Count > 0 ? list[0] : null;
		}

		/// <summary>
		/// Returns null, not an empty list, when the adapter is missing; DeleteDomains tests for
		/// that.
		/// </summary>
		public List<Domain> GetDomains(IList<int> list)
		{

			return _dataBaseManager.DomainsTableAdapter?.GetDomains(list);
		}

		/// <summary>
		/// Lookup by messaging domain id, built on the list query in the same way as GetDomain.
		/// </summary>
		public Domain GetDomainByMsDomainId(int id)
		{
			if (_dataBaseManager.DomainsTableAdapter == null)
			{
				return null;
			}

			var list = GetDomainListByMsDomainIdList(new List<int> { id });

			return list.Count > 0 ? list[0] : null;
		}

		public List<Domain> GetDomainListByMsDomainIdList(List<int> list)
		{

			return _dataBaseManager.DomainsTableAdapter?.GetDomainsByMsDomainId(list);
		}

		public List<Domain> GetDomainsBySmtpServerId(List<int> idList)
		{
			return _dataBaseManager.DomainsTableAdapter?.GetDomainsBySmtpServerId(idList);
		}

		public List<Domain> GetDomainsBySmsAccountId(List<int> idList)
		{
			return _dataBaseManager.DomainsTableAdapter?.GetDomainsBySmsAccountId(idList);
		}

		/// <summary>
		/// Returns one SiteDeviceCount per site of the messaging domain that has groups for the
		/// program type, or an empty list when the adapter is missing or gives no rows.
		/// </summary>
		public List<SiteDeviceCount> GetNumberOfDevicesByGisInformation(int msDomainId, Gis gisInformation, ProgramType programType, ConfigurationSettings configurationSettings)
		{
			var numberOfDevices = new List<SiteDeviceCount>();

			var groupDictionary = new Dictionary<int, List<int>>();
			var listOfGroupIds = new List<int>();

			if (_dataBaseManager.DomainsTableAdapter != null)
			{
				var sitesGroups = _dataBaseManager.DomainsTableAdapter.GetSitesGroupsByMsDomainId(msDomainId, programType);

				if (sitesGroups != null)
				{
					// Each row pairs a site with one group. Rows (site 1, group 10), (site 1,
					// group 11), (site 2, group 10) give groupDictionary {1: [10, 11], 2: [10]}
					// and listOfGroupIds [10, 11]; repeated pairs are added once.
					foreach (DataRow row in sitesGroups.Rows)
					{
						var siteId = (int)row["MsgServerSiteId"];
						var groupId = (int)row["GroupId"];

						if (!listOfGroupIds.Contains(groupId))
						{
							listOfGroupIds.Add(groupId);
						}

						List<int> groupList;

						if (groupDictionary.ContainsKey(siteId))
						{
							groupList = groupDictionary[siteId];
						}
						else
						{
							groupList = new List<int>();
							groupDictionary.Add(siteId, groupList);
						}

						if (!groupList.Contains(groupId))
						{
							groupList.Add(groupId);
						}
					}
				}
			}

			var emailList = new List<Email>();
			{
				{
					// Emails and SMS are loaded once for the union of all groups and split per
					// site later. They pass through GetGisList with the request's GIS information
					// and the configured settings.
					if (listOfGroupIds.Count > 0)
					{
						var emailAdapter = _dataBaseManager.EmailsTableAdapter;
						if (emailAdapter != null)
						{
							var emails = emailAdapter.GetEmailListByGroupIdList(listOfGroupIds);
							if (emails != null && emails.Count > 0)
							{
								emailList = ActiveOutputHelper.GetGisList(gisInformation, emails, null, configurationSettings.GisSettings.IncludeNoGisDefault);
							}
						}
					}

					var smsList = new List<Sms>();
					if (listOfGroupIds.Count > 0)
					{
						var smsAdapter = _dataBaseManager.SmsTableAdapter;
						if (smsAdapter != null)
						{
							var BaseSmsList = smsAdapter.GetSmsListByGroupIdList(listOfGroupIds);
							if (BaseSmsList != null && BaseSmsList.Count > 0)
							{
								smsList = ActiveOutputHelper.GetGisList(gisInformation, BaseSmsList, null, configurationSettings.GisSettings.IncludeNoGisDefault);
							}
						}
					}

					var smartphoneDict = new Dictionary<int, int>();
					if (listOfGroupIds.Count > 0)
					{
						var smartphoneAdapter = _dataBaseManager.SmartphoneTableAdapter;
						if (smartphoneAdapter != null)
						{
							// One connection is shared by all the per-site smartphone queries.
							using (var connection = _dataBaseManager.CreateNewConnection())
							{
								// As email and text messages, smartphones are deduplicated per
								// site, by UniqueIdentifier. A device shared by two sites is
								// counted at both.
								foreach (var groupKeyValue in groupDictionary)
								{
									var smartphoneList = new List<DataModel.Smartphones.SmartphoneLimited>();
									var baseSmartphoneList = smartphoneAdapter.GetSmartphoneLimitedListByGroupIdList(groupKeyValue.Value, connection);
									if (baseSmartphoneList != null && baseSmartphoneList.Count > 0)
									{
										var smartphoneDeviceIds = baseSmartphoneList.Select(smartphone => smartphone.Id).ToList();
										// GIS data for smartphones is loaded separately by device
										// id and handed to GetGisList, unlike the other kinds,
										// which pass null.
										var gisInfoList = _dataBaseManager.GisInformationTableAdapter.GetGisInformationObjectListByKind(OutputType.Smartphone, smartphoneDeviceIds);
										smartphoneList = ActiveOutputHelper.GetGisList(gisInformation, baseSmartphoneList, gisInfoList, configurationSettings.GisSettings.IncludeNoGisDefault);
									}

									smartphoneList = smartphoneList
										.Select(s => s)
										.GroupBy(s => s.UniqueIdentifier)
										.Select(y => y.First())
										.ToList();

									smartphoneDict[groupKeyValue.Key] = smartphoneList.Count;
								}
							}
						}
					}

					var socialMediaDict = new Dictionary<int, int>();
					if (listOfGroupIds.Count > 0)
					{
						var socialMediaTableAdapter = _dataBaseManager.SocialMediaAccountsTableAdapter;
						if (socialMediaTableAdapter != null)
						{
							// Social media accounts are queried per site and deduplicated by
							// PostInformation, so accounts with equal PostInformation count once.
							foreach (var groupKeyValue in groupDictionary)
							{
								List<SocialMediaAccount> socialMediaList = new List<SocialMediaAccount>();
								var baseSocialMediaList = socialMediaTableAdapter.GetSocialMediaAccountListByGroupIdList(groupKeyValue.Value);
								if (baseSocialMediaList != null && baseSocialMediaList.Count > 0)
								{
									socialMediaList = ActiveOutputHelper.GetGisList(gisInformation, baseSocialMediaList, null, configurationSettings.GisSettings.IncludeNoGisDefault);
								}

								socialMediaList = socialMediaList
									.Select(s => s)
									.GroupBy(s => s.PostInformation)
									.Select(y => y.First())
									.ToList();

								socialMediaDict[groupKeyValue.Key] = socialMediaList.Count;
							}
						}
					}

					// Continuing the example above, an address in both groups 10 and 11 counts
					// once for site 1 and once for site 2.
					foreach (var groupKeyValue in groupDictionary)
					{
						// Like smartphones, an address or phone number counts once per site, at each
						// site that has one of its groups.
						var emailCount = emailList.Where(email => groupKeyValue.Value.Contains(email.GroupId)).Select(email => email.EmailAddress).Distinct().Count();
						var smsCount = smsList.Where(sms => groupKeyValue.Value.Contains(sms.GroupId)).Select(sms => sms.PhoneNumber).Distinct().Count();
						// A site has no entry when the smartphone or social media adapter is null
						// while group ids exist; it then counts zero.
						var smartphoneCount = smartphoneDict.ContainsKey(groupKeyValue.Key) ? smartphoneDict[groupKeyValue.Key] : 0;
						var socialMediaCount = socialMediaDict.ContainsKey(groupKeyValue.Key) ? socialMediaDict[groupKeyValue.Key] : 0;

						numberOfDevices.Add(new SiteDeviceCount(groupKeyValue.Key, emailCount, smsCount, smartphoneCount, socialMediaCount));
					}
					return numberOfDevices;
				}
			}
		}
	}
}
