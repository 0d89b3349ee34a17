/*
 * Turns an alert or message into stored recipient rows, then sends it out in language batches by
 * e-mail, SMS and smartphone push. FillActiveOutputTable drives the first stage. GetSites sorts
 * the alert's sites into one list per channel, and the domain, SMTP servers and SMS account decide
 * which channels may go ahead. Recipients are then looked up by group, de-duplicated, filtered by
 * GIS area and written to the active output table, and the alert moves from initiate to running.
 * The Send methods form the second stage: they cut a recipient list sorted by country and language
 * into runs, fetch the matching text with a fallback to the default language, and hand each run to
 * a manager as a job, waiting until it is done. Problems are added to the alert with AddError and
 * logged rather than thrown, so callers read the alert's errors and counters to learn the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.ServerCode.DataManagers;
using Cylerio.ASE.ServerCode.Smartphones;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.DataModel.Alerts.Output;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace Cylerio.ASE.ServerCode.Redundancy
{
    /// <summary>
    /// Holds no fields; every method works only on the arguments it receives and the data managers
    /// reached through them.
    /// </summary>
    public static class AlertHelper
    {
        /// <summary>
        /// Fills four new lists, one per channel, with the sites the message reaches. The lists are
        /// always created, so callers get empty lists rather than null when nothing matches. Each
        /// site found has its GroupList narrowed in place to the groups whose program type fits
        /// before it is added, and sites that cannot be resolved are skipped.
        /// </summary>
        public static void GetSites(AlertMessageBase alertMessageBase, GlobalDataManager globalDataManager, out List<Site> emailSiteList, out List<Site> smsSiteList, out List<Site> smartphoneList, out List<Site> socialMediaList)
        {
            emailSiteList = new List<Site>();
            smsSiteList = new List<Site>();
            smartphoneList = new List<Site>();
            socialMediaList = new List<Site>();

            // Email messages are checked first, by runtime type, and only ever fill the email
            // list, whatever their Program value; everything else goes through the program switch.
            EmailMessage emailMessage = alertMessageBase as EmailMessage;
            if (emailMessage is not null)
            {
                // The site is found by the message's SiteId; a site that is not found leaves the
                // email list empty and, unlike the AS path, adds no error.
                Site currentSite = globalDataManager.SiteDataManager.GetSiteByMsSiteId(emailMessage.SiteId);
                if (currentSite is not null)
                {
                    List<int> groupIds = currentSite.GroupList;
                    if (groupIds != null && groupIds.Count > 0)
                    {
                        // FilterGroupIds builds its result with ToList before returning, so
                        // clearing GroupList on the next line does not empty the ids that are then
                        // copied back.
                        IEnumerable<int> groupsWithProgramType = FilterGroupIds(groupIds, emailMessage.Program, globalDataManager);
                        // The list is cleared even when the filter returns null, so a site whose
                        // groups all belong to another program ends up with no groups and later
                        // yields no recipients.
                        currentSite.GroupList.Clear();
                        if (groupsWithProgramType != null && groupsWithProgramType.Count() > 0)
                        {
                            foreach (int i in groupsWithProgramType)
                            {
                                currentSite.GroupList.Add(i);
                            }
                        }
                    }

                    emailSiteList.Add(currentSite);
                }
            }
            else
            {
                // Only AS and MS are handled; any other program value leaves all four lists empty
                // and adds no error.
                switch (alertMessageBase.Program)
                {
                    case ProgramType.AS:

                        // An AS message that is not an Alert instance falls through with empty
                        // lists and no error.
                        Alert currentAlert = alertMessageBase as Alert;
                        if (currentAlert is not null)
                        {
                            if (currentAlert.AlertSiteList.Count == 0)
                            {
                                IError error = new Error(currentAlert.MessageId, "Site", "No sites defined");
                                currentAlert.AddError(error, true);
                                Logger.LogError(error.FullMessage);
                            }
                            else
                            {
                                // Null entries in AlertSiteList are skipped without an error.
                                foreach (AlertSite alertSite in from site in currentAlert.AlertSiteList
                                                                where site is not null
                                                                select site)
                                {
                                    var currentSite = globalDataManager.SiteDataManager.GetSiteByMsSiteId(alertSite.ID);
                                    if (currentSite is not null)
                                    {
                                        List<int> groupIds = currentSite.GroupList;
                                        if (groupIds != null && groupIds.Count > 0)
                                        {
                                            IEnumerable<int> groupsWithProgramType = FilterGroupIds(groupIds, ProgramType.AS, globalDataManager);
                                            currentSite.GroupList.Clear();
                                            if (groupsWithProgramType != null && groupsWithProgramType.Count() > 0)
                                            {
                                                foreach (int i in groupsWithProgramType)
                                                {
                                                    currentSite.GroupList.Add(i);
                                                }
                                            }
                                        }
                                        // The four flags on an AlertSite are independent, so one
                                        // Site object may land in several lists; with SendEmail
                                        // and SendSms both true, it is added to both the email and
                                        // the SMS list.
                                        if (alertSite.SendEmail)
                                        {
                                            emailSiteList.Add(currentSite);
                                        }

                                        if (alertSite.SendSms)
                                        {
                                            smsSiteList.Add(currentSite);
                                        }

                                        if (alertSite.SendSmartphone)
                                        {
                                            smartphoneList.Add(currentSite);
                                        }

                                        if (alertSite.SendSocialMedia)
                                        {
                                            socialMediaList.Add(currentSite);
                                        }
                                    }
                                    else
                                    {
                                        // A missing site is reported and the loop goes on with the
                                        // next entry, so one bad id does not stop the other sites.
                                        IError error = new Error(currentAlert.MessageId, "Site", "Site " + alertSite.ID + " not found");
                                        alertMessageBase.AddError(error, true);
                                        Logger.LogError(error.FullMessage);
                                    }
                                }
                            }
                        }

                        break;
                    case ProgramType.MS:
                        var message = alertMessageBase as Message;
                        if (message is not null)
                        {
                            Site currentSite = globalDataManager.SiteDataManager.GetSiteByMsSiteId(message.SiteId);
                            if (currentSite is not null)
                            {
                                List<int> groupIds = currentSite.GroupList;
                                if (groupIds != null && groupIds.Count > 0)
                                {
                                    IEnumerable<int> groupsWithProgramType = FilterGroupIds(groupIds, ProgramType.MS, globalDataManager);
                                    currentSite.GroupList.Clear();
                                    if (groupsWithProgramType != null && groupsWithProgramType.Count() > 0)
                                    {
                                        foreach (int i in groupsWithProgramType)
                                        {
                                            currentSite.GroupList.Add(i);
                                        }
                                    }
                                }
                                // The message kind picks exactly one channel; Newsletter shares
                                // the email list, and GIS adds the site nowhere.
                                switch (message.Kind)
                                {
                                    case MessageType.GIS:
                                        break;
                                    case MessageType.Sms:
                                        smsSiteList.Add(currentSite);
                                        break;
                                    case MessageType.Email:
                                    case MessageType.Newsletter:
                                        emailSiteList.Add(currentSite);
                                        break;
                                    case MessageType.Smartphone:
                                        smartphoneList.Add(currentSite);
                                        break;
                                    case MessageType.SocialMedia:
                                        socialMediaList.Add(currentSite);
                                        break;
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Resolves recipients for every channel of the alert, writes them to the active output
        /// table, adds their number to the alert's totals and switches the alert and primaryAseTask
        /// to running. A failure on one channel is added to the alert and does not stop the others.
        /// When extendedAreaInfos is given, its areas replace the alert's own GIS for filtering,
        /// are appended to the alert afterwards, and their stored records are deleted at the end.
        /// </summary>
        public static void FillActiveOutputTable(GlobalDataManager globalDataManager, AlertMessageBase alert,
            ConfigurationSettings configurationSettings, List<ExtendedAreaInfo> extendedAreaInfos, ASETask primaryAseTask)
        {
            Logger.LogInformation("Begin");
            List<Site> emailSiteList;
            List<Site> smsSiteList;
            List<Site> smartphoneList;
            List<Site> socialMediaList;
            GetSites(alert, globalDataManager, out emailSiteList, out smsSiteList, out smartphoneList, out socialMediaList);

            Gis gisItem = alert.GisItem;

            // With extended areas, the GIS used for filtering holds only the areas deserialized
            // from each entry's GisInformation XML; the alert's own areas are not part of it.
            if (extendedAreaInfos is not null)
            {
                gisItem = new Gis(false);
                foreach (ExtendedAreaInfo extendedAreaInfo in extendedAreaInfos)
                {
                    foreach (Area area in Gis.Deserialize(XmlReader.Create(new StringReader(extendedAreaInfo.GisInformation))).AreaList)
                    {
                        gisItem.AreaList.Add(area);
                    }
                }
            }

            // Without a domain, email and SMS are dropped below, while smartphone and social media
            // output still go ahead.
            Domain currentDomain = GetDomain(globalDataManager, alert);
            if (currentDomain != null)
            {
                if (emailSiteList.Count > 0)
                {
                    try
                    {
                        // A failure while building the email text does not clear the email list;
                        // only the lack of valid SMTP servers does that.
                        BuildEmailMessages(currentDomain, alert, configurationSettings, globalDataManager);
                    }
                    catch (Exception e)
                    {
                        alert.AddError(new Error(alert.MessageId, "E-mail", e), true);
                        Logger.LogException(e);
                    }
                    // The server list only decides whether email can go out at all; the servers
                    // themselves are not kept here.
                    List<SmtpServer> smtpServerList = GetSmtpServers(currentDomain, globalDataManager.SmtpServerDataManager, configurationSettings.EmailConfigSettings, alert);

                    if (smtpServerList == null || smtpServerList.Count == 0)
                    {
                        emailSiteList.Clear();
                    }
                }

                if (smsSiteList.Count > 0)
                {
                    try
                    {
                        // The SMS site list is cleared only when no SMS account can be found, not
                        // when building the messages throws.
                        alert.BuildSmsMessages();
                    }
                    catch (Exception e)
                    {
                        alert.AddError(new Error(alert.MessageId, "Sms", e), true);
                        Logger.LogException(e);
                    }

                    // The account is only checked for presence here; it is not kept.
                    SmsAccount smsAccount = GetSmsAccount(currentDomain, globalDataManager, configurationSettings, alert);

                    if (smsAccount is null)
                    {
                        smsSiteList.Clear();
                    }
                }

                if (smartphoneList.Count > 0)
                {
                    try
                    {
                        // Smartphone sites are never cleared in this branch; whether a payload
                        // exists is checked later for each platform with HasSmartphoneOutput.
                        alert.BuildSmartphoneMessages(configurationSettings.SmartphoneConfigSettings);
                    }
                    catch (Exception e)
                    {
                        alert.AddError(new Error(alert.MessageId, "Smartphone", e), true);
                        Logger.LogException(e);
                    }
                }
            }
            else
            {
                // Only email and SMS are dropped; the smartphone and social media lists are left
                // as they are.
                smsSiteList.Clear();
                emailSiteList.Clear();
            }


            // This list is reused for each channel and cleared before each use. The Contains check
            // keeps group ids unique across all sites of a channel: sites with groups [1,2] and
            // [2,3] give [1,2,3].
            List<int> tempGroupIdList = new List<int>();
            tempGroupIdList.Clear();
            foreach (Site s in emailSiteList)
            {
                foreach (int groupId in s.GroupList)
                {
                    if (!tempGroupIdList.Contains(groupId))
                    {
                        tempGroupIdList.Add(groupId);
                    }
                }
            }

            List<Email> emailList = null;

            if (tempGroupIdList.Count > 0)
            {
                emailList = globalDataManager.EmailDataManager.GetEmailListByGroupIdList(tempGroupIdList, null, null);
            }

            if (emailList != null)
            {
                // Duplicates across groups are removed by address, keeping the first entry of
                // each; the same address in groups 1 and 3 yields one recipient.
                emailList = emailList.Select(e => e).GroupBy(e => e.EmailAddress).Select(y => y.First()).ToList();
            }


            // The GIS filter runs even when no groups were found, in which case emailList is still
            // null when it is passed in.
            emailList = ActiveOutputHelper.GetGisList(gisItem, emailList, null, configurationSettings.GisSettings.IncludeNoGisDefault);
            if (emailList != null)
            {
                // Sorting by country and then language puts recipients with the same pair next to
                // each other. The Send methods start a new batch whenever the pair changes from
                // one entry to the next, so they depend on this order.
                emailList = emailList.OrderBy(item => item.CountryCode).ThenBy(item => item.LanguageCode).ToList();
                ActiveOutputHelper.FillActiveOutputTable(globalDataManager, emailList, alert.Id, OutputType.Email);
                // The total is added to, not set, so repeated calls on the same alert add up.
                alert.AlertInfo.AllOutputs.CountOfEmails.Total += emailList.Count;
            }



            tempGroupIdList.Clear();
            foreach (Site s in smsSiteList)
            {
                foreach (int groupId in s.GroupList)
                {
                    if (!tempGroupIdList.Contains(groupId))
                    {
                        tempGroupIdList.Add(groupId);
                    }
                }
            }

            List<Sms> smsList = null;

            if (tempGroupIdList.Count > 0)
            {
                smsList = globalDataManager.SmsDataManager.GetSmsListByGroupIdList(tempGroupIdList);
            }

            if (smsList != null)
            {
                // SMS recipients are de-duplicated by phone number, keeping the first of each.
                smsList = smsList.Select(s => s).GroupBy(s => s.PhoneNumber).Select(y => y.First()).ToList();
            }


            smsList = ActiveOutputHelper.GetGisList(gisItem, smsList, null, configurationSettings.GisSettings.IncludeNoGisDefault);
            if (smsList != null)
            {
                smsList = smsList.OrderBy(item => item.CountryCode).ThenBy(item => item.LanguageCode).ToList();
                ActiveOutputHelper.FillActiveOutputTable(globalDataManager, smsList, alert.Id, OutputType.Sms);
                alert.AlertInfo.AllOutputs.CountOfSms.Total += smsList.Count;
            }

            tempGroupIdList.Clear();
            foreach (Site s in smartphoneList)
            {
                foreach (int groupId in s.GroupList)
                {
                    if (!tempGroupIdList.Contains(groupId))
                    {
                        tempGroupIdList.Add(groupId);
                    }
                }
            }

            List<Smartphone> tempSmartphoneList = null;

            if (tempGroupIdList.Count > 0)
            {
                // Smartphones are not de-duplicated here; FilterSmartphoneList does that for each
                // platform, by UniqueIdentifier.
                tempSmartphoneList = globalDataManager.SmartphoneDataManager.GetSmartphoneListByGroupIdListInternal(tempGroupIdList);
            }
            else
            {
                Logger.LogInformation("Smartphone: No groups found.");
            }

            if (tempSmartphoneList is not null)
            {
                Logger.LogInformation("Number of smartphones found: " + tempSmartphoneList.Count);

                List<Smartphone> smartphoneAndroidList = new List<Smartphone>();
                List<Smartphone> smartphoneIosList = new List<Smartphone>();

                foreach(Smartphone smartphone in tempSmartphoneList)
                {
                    // Only the Iphone and Android kinds are kept; a smartphone of any other kind
                    // is left out of both lists.
                    switch(smartphone.Kind)
                    {
                        case SmartphoneKind.Iphone:
                            smartphoneIosList.Add(smartphone);
                            break;
                        case SmartphoneKind.Android:
                            smartphoneAndroidList.Add(smartphone);
                            break;
                    }
                }

                // The result is the app list in which FilterSmartphoneList looks up each phone's
                // app.
                var smartphoneApps = globalDataManager.SmartphoneAppsDataManager.GetSmartphoneApps(null);

                // A platform with no payload on the alert is skipped entirely and reported as an
                // error, even when that platform's list is empty.
                if (alert.HasSmartphoneOutput(SmartphoneKind.Android))
                {
                    FilterSmartphoneList(smartphoneAndroidList, smartphoneApps, SmartphoneKind.Android, globalDataManager, configurationSettings, gisItem, alert);
                }
                else
                {
                    Error error = new Error(alert.MessageId, "Smartphone", "No Android payload found");
                    alert.AddError(error, true);
                    Logger.LogError(error.FullMessage);
                }

                if (alert.HasSmartphoneOutput(SmartphoneKind.Iphone))
                {
                    FilterSmartphoneList(smartphoneIosList, smartphoneApps, SmartphoneKind.Iphone, globalDataManager, configurationSettings, gisItem, alert);
                }
                else
                {
                    Error error = new Error(alert.MessageId, "Smartphone", "No iOs payload found");
                    alert.AddError(error, true);
                    Logger.LogError(error.FullMessage);
                }
            }

            // Social media sites are handed over unfiltered; SocialMediaHelper works out its
            // recipients from them and the same GIS.
            var tempSocialMediaHelper = new SocialMediaHelper();
            tempSocialMediaHelper.FillActiveOutput(socialMediaList, globalDataManager, configurationSettings, alert, gisItem);

            // The alert is saved before the extended areas are merged into its GisItem below.
            globalDataManager.AlertDataManager.UpdateAlert(alert);

            if (extendedAreaInfos is not null)
            {
                // The extended areas are appended to the alert's existing areas, and
                // RebuildGisItemXml refreshes its XML form from the combined list.
                foreach (Area area in gisItem.AreaList)
                {
                    alert.GisItem.AreaList.Add(area);
                }
                alert.RebuildGisItemXml();
            }
            
            // The task status is set in memory before ChangeFromInitiateToRunning is called with
            // both the alert and the task.
            primaryAseTask.Status = AseTaskStatus.Running;
            globalDataManager.AlertDataManager.ChangeFromInitiateToRunning(alert, primaryAseTask);

            if (extendedAreaInfos is not null)
            {
                // The stored extended area records are deleted by id only after the alert has
                // changed to running.
                var extendedAreaInfoIds = extendedAreaInfos.Select(item => item.Id).ToList();

                globalDataManager.AlertDataManager.DeleteGisInfoById(extendedAreaInfoIds);
            }

            Logger.LogInformation("End");
        }

        /// <summary>
        /// Writes the smartphones of one platform to the active output table and adds their count
        /// to that platform's total. Phones are first de-duplicated, then split by whether their
        /// app uses GIS on this platform. Phones with GIS pass through the area filter, while
        /// phones without it are always kept. A phone whose app name matches no entry in
        /// smartphoneApps gets no output.
        /// </summary>
        private static void FilterSmartphoneList(List<Smartphone> smartphoneList, List<SmartphoneApp> smartphoneApps, SmartphoneKind kind, GlobalDataManager globalDataManager,
            ConfigurationSettings configurationSettings, Gis gisItem, AlertMessageBase alert)
        {
            // This replaces only the local reference, so the caller's list is left as it was; the
            // first phone of each UniqueIdentifier is kept.
            smartphoneList = smartphoneList.Select(s => s).GroupBy(s => s.UniqueIdentifier).Select(y => y.First()).ToList();

            var smartphoneIdList = smartphoneList.Select(smartphone => smartphone.Id).ToList();

            // GIS records are fetched for the de-duplicated ids and passed to GetGisList below for
            // the GIS-enabled phones.
            var gisInformationObjectList = globalDataManager.GisInformationDataManager.GetGisInformationObjectListByKind(OutputType.Smartphone, smartphoneIdList);

            
            var smartphoneListNoGis = new List<Smartphone>();
            var smartphoneListGis = new List<Smartphone>();
            Cylerio.ASE.DataModel.Smartphones.SmartphoneApp currentSmartphoneApp = null;
            foreach (Smartphone smartphone in smartphoneList)
            {
                // The last app found is reused while consecutive phones share its name, so Find
                // runs only when the name changes; after a null result, the next phone is looked
                // up again.
                if (currentSmartphoneApp is null || currentSmartphoneApp.UniqueAppName != smartphone.SmartphoneAppName)
                {
                    currentSmartphoneApp =
                        smartphoneApps.Find(app => app.UniqueAppName == smartphone.SmartphoneAppName);
                }

                // Phones whose app is not found go into neither list, so they are dropped.
                if (currentSmartphoneApp is not null)
                {
                    // The default of true only applies to kinds other than Android and Iphone.
                    var gisEnabled = true;
                    if(kind == SmartphoneKind.Android)
                    {
                        gisEnabled = currentSmartphoneApp.GisEnabledAndroid;
                    }
                    if (kind == SmartphoneKind.Iphone)
                    {
                        gisEnabled = currentSmartphoneApp.GisEnabledIos;
                    }
                    if (gisEnabled)
                    {
                        smartphoneListGis.Add(smartphone);
                    }
                    else
                    {
                        smartphoneListNoGis.Add(smartphone);
                    }
                }
            }
            // Non-GIS phones skip this filter, so they receive output whatever the alert's areas
            // are.
            var smartphoneListGisFiltered = ActiveOutputHelper.GetGisList(gisItem, smartphoneListGis, gisInformationObjectList,
                configurationSettings.GisSettings.IncludeNoGisDefault);

            // The GIS-filtered phones are appended to the non-GIS list, which from here on holds
            // every phone that gets output.
            smartphoneListNoGis.AddRange(smartphoneListGisFiltered);

            // The most recently updated phones come first in the table.
            smartphoneListNoGis =
                smartphoneListNoGis.OrderByDescending(x => x.LastTimeUpdated).ToList();


            if (kind == SmartphoneKind.Android)
            {
                ActiveOutputHelper.FillActiveOutputTable(globalDataManager, smartphoneListNoGis, alert.Id, OutputType.Android);
                alert.AlertInfo.AllOutputs.CountOfAndroids.Total += smartphoneListNoGis.Count;
            }


            if (kind == SmartphoneKind.Iphone)
            {
                ActiveOutputHelper.FillActiveOutputTable(globalDataManager, smartphoneListNoGis, alert.Id, OutputType.Iphone);
                alert.AlertInfo.AllOutputs.CountOfIphones.Total += smartphoneListNoGis.Count;
            }
        }


        /// <summary>
        /// Returns the ids of the groups that belong to the given program type or to All. It
        /// returns null, never an empty list, when no group exists or none matches. With
        /// ProgramType.All every group is kept, except null entries.
        /// </summary>
        private static IEnumerable<int> FilterGroupIds(IList<int> groupIds, ProgramType type, GlobalDataManager globalDataManager)
        {
            List<Group> groups = globalDataManager.GroupDataManager.GetGroups(groupIds);

            if (groups is null || groups.Count <= 0)
            {
                return null;
            }

            IEnumerable<Group> filteredGroups;

            if (type == ProgramType.All)
            {
                filteredGroups = groups.Where(group => group != null);
            }
            else
            {
                filteredGroups = groups.Where(group => group is not null && (group.ProgramType == ProgramType.All || group.ProgramType == type));
            }

            if (filteredGroups.Count() > 0)
            {
                return filteredGroups.Select(group => group.Id).ToList();
            }

            return null;
        }

        /// <summary>
        /// Returns the valid SMTP servers for the domain: its own server ids when it has any,
        /// otherwise every server marked IsDefault. Valid servers are set up with the email limits
        /// and sleep times, and invalid ones are removed with their errors added to the alert.
        /// Returns null without an error when domain is null. Otherwise, a null or empty result is
        /// reported as no valid servers found.
        /// </summary>
        public static List<SmtpServer> GetSmtpServers(Domain domain, SmtpServerDataManager smtpServerDataManager, EmailConfigSettings emailConfigSettings, AlertMessageBase alert)
        {
            if (domain == null)
                return null;

            List<SmtpServer> smtpServerList = null;

            List<int> smtpIdList = new List<int>();
            if (domain.SmtpServerIdList.Count > 0)
            {
                smtpIdList.AddRange(domain.SmtpServerIdList);
            }
            else
            {
                smtpIdList.AddRange(smtpServerDataManager.AllSMTPServers.Where(server => server.IsDefault).Cast<ISmtpServer>().Select(server => server.Id));
            }

            // When no ids were collected, smtpServerList stays null and the error below is raised.
            if (smtpIdList.Count != 0)
            {
                smtpServerList = smtpServerDataManager.GetSmtpServers(smtpIdList);

                List<SmtpServer> smtpServerToRemoveList = new List<SmtpServer>();

                foreach (SmtpServer smtpServer in smtpServerList)
                {
                    Error error = smtpServer.IsValid;
                    if (error == null)
                    {
                        // Every valid server gets the same recipient limits, sleep times and
                        // exception limit from EmailConfigSettings.
                        smtpServer.Set(emailConfigSettings.MaxNumOfRecipients, emailConfigSettings.MaxNumOfRecipientsInQueue, emailConfigSettings.InitialSleepTime,
                                        emailConfigSettings.MaxSleepTime, emailConfigSettings.MaxNumOfSmtpExceptions);
                    }
                    else
                    {
                        // Invalid servers are collected and removed after the loop, because
                        // removing from a List while a foreach runs over it throws
                        // InvalidOperationException.
                        smtpServerToRemoveList.Add(smtpServer);
                        alert.AddError(error, true);
                        Logger.LogError(error.FullMessage);
                    }
                }

                foreach (SmtpServer smtpServerToRemove in smtpServerToRemoveList)
                {
                    smtpServerList.Remove(smtpServerToRemove);
                }
            }

            // This also fires when every server was removed as invalid; the alert then holds one
            // error per invalid server plus this one.
            if (smtpServerList == null || smtpServerList.Count == 0)
            {
                IError error = new Error(alert.MessageId, "Smtp", "No Valid Smtp Servers found");
                alert.AddError(error, true);
                Logger.LogError(error.FullMessage);
            }

            return smtpServerList;
        }

        /// <summary>
        /// Chooses the SMS account: the alert's own SmsAccountId first, then the domain's. Each
        /// missing account is reported, so an alert whose account id is not found, and whose domain
        /// has no account id, gets two errors. A found account is set up with the SMS settings, and
        /// a non-empty SmsAccountFrom on the alert replaces its From.
        /// </summary>
        public static SmsAccount GetSmsAccount(Domain domain, GlobalDataManager globalDataManager, ConfigurationSettings configurationSettings, AlertMessageBase alert)
        {
            SmsAccount smsAccount = null;
            if (alert == null)
                return null;

            if (alert.SmsAccountId.HasValue)
            {
                smsAccount = globalDataManager.SmsAccountDataManager.GetSmsAccount(alert.SmsAccountId.Value);

                if (smsAccount == null)
                {
                    IError error = new Error(alert.MessageId, "Sms Account", "SmsAccount " + alert.SmsAccountId.Value + " Not Found");
                    alert.AddError(error, true);
                    Logger.LogError(error.FullMessage);
                }
            }

            // The domain is only used when the alert has no account id or its account was not
            // found.
            if (smsAccount == null && domain != null)
            {
                if (domain.SmsAccountId.HasValue)
                {
                    smsAccount = globalDataManager.SmsAccountDataManager.GetSmsAccount(domain.SmsAccountId.Value);

                    if (smsAccount == null)
                    {
                        IError error = new Error(alert.MessageId, "Sms Account", "SmsAccount " + domain.SmsAccountId.Value + " Not Found");
                        alert.AddError(error, true);
                        Logger.LogError(error.FullMessage);
                    }
                }
                else
                {
                    IError error = new Error(alert.MessageId, "Sms Account", "No SmsAccountId Found");
                    alert.AddError(error, true);
                    Logger.LogError(error.FullMessage);
                }
            }

            if (smsAccount != null)
            {
                smsAccount.Set(configurationSettings.SmsConfigSettings.InitialSleepTime,
                    configurationSettings.SmsConfigSettings.MaxSleepTime,
                    configurationSettings.SmsConfigSettings.MaxCharsOfSmsMessage,
                    configurationSettings.NetworkSettings);

                if (!string.IsNullOrEmpty(alert.SmsAccountFrom))
                {
                    smsAccount.From = alert.SmsAccountFrom;
                }
            }

            return smsAccount;
        }

        /// <summary>
        /// Looks up a smartphone app by its unique name; a missing app is reported on the alert,
        /// and null is returned for the caller to check.
        /// </summary>
        public static SmartphoneApp GetSmartphoneApp(string smartphoneAppName, GlobalDataManager globalDataManager, AlertMessageBase alert)
        {
            SmartphoneApp smartphoneApp = globalDataManager.SmartphoneAppsDataManager.GetSmartphoneAppByUniqueAppName(smartphoneAppName);

            if (smartphoneApp is null)
            {
                IError error = new Error(alert.MessageId, "Smartphone App", "SmartphoneApp " + smartphoneAppName + " Not Found");
                alert.AddError(error, true);
                Logger.LogError(error.FullMessage);
            }

            return smartphoneApp;
        }

        /// <summary>
        /// Follows the same pattern for social media apps, reporting a missing one under "Social
        /// Media".
        /// </summary>
        public static Cylerio.ASE.DataModel.SocialMedia.SocialMediaApp GetSocialMediaApp(string socialMediaAppName, GlobalDataManager globalDataManager, AlertMessageBase alert)
        {
            Cylerio.ASE.DataModel.SocialMedia.SocialMediaApp socialMediaApp = globalDataManager.SocialMediaAppsDataManager.GetSocialMediaAppByUniqueAppName(socialMediaAppName);

            if (socialMediaApp is null)
            {
                IError error = new Error(alert.MessageId, "Social Media", "Social Media App " + socialMediaAppName + " Not Found");
                alert.AddError(error, true);
                Logger.LogError(error.FullMessage);
            }

            return socialMediaApp;
        }

        /// <summary>
        /// Sends the list in consecutive runs of equal country and language, one job per run. The
        /// list should be sorted by those codes, as FillActiveOutputTable sorts it, or one pair
        /// yields several jobs: the codes DE/de, DE/de, FR/fr, DE/de give three runs of 2, 1 and 1.
        /// The parameter holds emails despite its name. It does nothing for a null or empty list or
        /// null servers, but an empty server list is passed on.
        /// </summary>
        public static void SendEmails(IList<Email> smsList, List<SmtpServer> smtpServerList, ConfigurationSettings configurationSettings,
                                        AlertMessageBase alert, MassEmailManager emailManager)
        {
            if (smsList == null || smsList.Count == 0 || smtpServerList == null)
            {
                return;
            }

            List<IEmail> emailList = new List<IEmail>();

            // The first entry seeds the current pair, so the first pass through the loop never
            // sends an empty batch.
            string countryCode = smsList[0].CountryCode;
            string languageCode = smsList[0].LanguageCode;
            for (int i = 0; i < smsList.Count; i++)
            {
                if (smsList[i].CountryCode != countryCode || smsList[i].LanguageCode != languageCode)
                {
                    // Runs are sent one at a time: SendEmailMessage waits for each job before
                    // returning, and the list is cleared and reused only after that.
                    SendEmailMessage(smtpServerList, countryCode, languageCode, alert, configurationSettings, emailList, emailManager);
                    emailList.Clear();
                    countryCode = smsList[i].CountryCode;
                    languageCode = smsList[i].LanguageCode;
                }

                emailList.Add(smsList[i]);
            }

            // The last run is never sent inside the loop, so it is sent here.
            if (emailList.Count > 0)
            {
                SendEmailMessage(smtpServerList, countryCode, languageCode, alert, configurationSettings, emailList, emailManager);
            }
        }

        /// <summary>
        /// Gets the mail for the pair, falling back to the default country and language when there
        /// is none, then queues one EmailJob on the alert and the manager and waits until it is
        /// done. An exception while fetching the text is logged and treated like a missing message,
        /// so the whole batch counts as failed.
        /// </summary>
        private static void SendEmailMessage(List<SmtpServer> smtpServerList, string countryCode, string languageCode, AlertMessageBase alert,
                                            ConfigurationSettings configurationSettings, List<IEmail> ismsList, MassEmailManager emailManager)
        {
            MailMessage emailMessage = null;
            try
            {
                emailMessage = alert.GetEmailMessage(countryCode, languageCode);
                if (emailMessage == null)
                {
                    // The fallback only happens when the first call returns null; a first call
                    // that throws skips it.
                    emailMessage = alert.GetEmailMessage(configurationSettings.LanguageSettings.DefaultCountryCode, configurationSettings.LanguageSettings.DefaultLanguageCode);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            if (emailMessage == null)
            {
                Error error = new Error(alert.MessageId, "Email", "No message found for country: " + countryCode + " and language: " + languageCode);
                alert.AddError(error, true);
                Logger.LogError(error.FullMessage);
                // Every recipient of the batch counts as failed, since no job is created for it.
                alert.AlertInfo.AllOutputs.CountOfEmails.Failed += ismsList.Count;
            }
            else
            {
                // The job gets a unique id from AlertDataManager and the configured maximum number
                // of tries.
                EmailJob emailJob = new EmailJob(emailMessage, AlertDataManager.GetUniqueJobId(), ismsList, configurationSettings.EmailConfigSettings.MaxNumOfTries);
                alert.AddEmailJob(emailJob);
                emailManager.AddEmailJob(emailJob, smtpServerList);

                // Polls every millisecond, so the calling thread is blocked for the whole send.
                while (!emailJob.IsJobDone)
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Batches SMS the same way as SendEmails, sending one SmsJob per run of equal country and
        /// language through the given account. Returns at once for a null or empty list or a null
        /// account.
        /// </summary>
        public static void SendSms(IList<Sms> smsList, SmsAccount smsAccount, ConfigurationSettings configurationSettings,
                                        AlertMessageBase alert, SmsManager smsManager)
        {
            if (smsList == null || smsList.Count == 0 || smsAccount == null)
            {
                return;
            }

            List<ISms> ismsList = new List<ISms>();

            string countryCode = smsList[0].CountryCode;
            string languageCode = smsList[0].LanguageCode;
            for (int i = 0; i < smsList.Count; i++)
            {
                if (smsList[i].CountryCode != countryCode || smsList[i].LanguageCode != languageCode)
                {
                    SendSmsMessage(smsAccount, countryCode, languageCode, alert, configurationSettings, ismsList, smsManager);
                    ismsList.Clear();
                    countryCode = smsList[i].CountryCode;
                    languageCode = smsList[i].LanguageCode;
                }

                ismsList.Add(smsList[i]);
            }

            if (ismsList.Count > 0)
            {
                SendSmsMessage(smsAccount, countryCode, languageCode, alert, configurationSettings, ismsList, smsManager);
            }

        }

        /// <summary>
        /// Works like SendEmailMessage, but treats an empty text as missing as well as null, so an
        /// empty string also triggers the default-language fallback and the failure path.
        /// </summary>
        private static void SendSmsMessage(SmsAccount smsAccount, string countryCode, string languageCode, AlertMessageBase alert,
                                            ConfigurationSettings configurationSettings, List<ISms> ismsList, SmsManager smsManager)
        {
            string message = null;
            try
            {
                message = alert.GetSmsMessage(countryCode, languageCode);
                if (string.IsNullOrEmpty(message))
                {
                    message = alert.GetSmsMessage(configurationSettings.LanguageSettings.DefaultCountryCode, configurationSettings.LanguageSettings.DefaultLanguageCode);
                }

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            if (string.IsNullOrEmpty(message))
            {
                Error error = new Error(alert.MessageId, "Sms", "No message found for country: " + countryCode + " and language: " + languageCode);
                alert.AddError(error, true);
                Logger.LogError(error.FullMessage);
                alert.AlertInfo.AllOutputs.CountOfSms.Failed += ismsList.Count;
            }
            else
            {
                // The job is added to the alert before it is handed to smsManager.
                SmsJob smsJob = new SmsJob(message, AlertDataManager.GetUniqueJobId(), ismsList, configurationSettings.SmsConfigSettings.MaxNumOfTries);
                alert.AddSmsJob(smsJob);
                smsManager.AddSmsJob(smsJob, smsAccount);

                while (!smsJob.IsJobDone)
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Batches smartphones like the other Send methods and returns the jobs it creates, one for
        /// each run that has a message. Unlike email and SMS, the jobs are not added to the alert
        /// here; FinishSmartphoneJob does that for each job. Returns null, not an empty list, for a
        /// null or empty list or a missing app.
        /// </summary>
        public static List<SmartphoneJob> SendSmartphones(List<Smartphone> smsList, SmartphoneApp smartphoneApp,
                                                            SmartphoneKind kind, ConfigurationSettings configurationSettings, SmartphoneManager smartphoneManager,
                                                            AlertMessageBase alert)
        {
            if (smsList == null || smsList.Count == 0 || smartphoneApp is null)
            {
                return null;
            }

            // Read once and passed to every job of this call.
            int maxNumOfTries = configurationSettings.SmartphoneConfigSettings.MaxNumOfTries;

            List<Smartphone> smartphoneList = new List<Smartphone>();

            List<SmartphoneJob> jobList = new List<SmartphoneJob>();

            string countryCode = smsList[0].CountryCode;
            string languageCode = smsList[0].LanguageCode;
            for (int i = 0; i < smsList.Count; i++)
            {
                if (smsList[i].CountryCode != countryCode || smsList[i].LanguageCode != languageCode)
                {
                    SendSmartphoneMessage(smartphoneApp, configurationSettings, countryCode, languageCode, alert, kind, smartphoneList, maxNumOfTries, smartphoneManager, jobList);
                    smartphoneList.Clear();
                    countryCode = smsList[i].CountryCode;
                    languageCode = smsList[i].LanguageCode;
                }

                smartphoneList.Add(smsList[i]);
            }

            if (smartphoneList.Count > 0)
            {
                SendSmartphoneMessage(smartphoneApp, configurationSettings, countryCode, languageCode, alert, kind, smartphoneList, maxNumOfTries, smartphoneManager, jobList);
            }

            return jobList;
        }

        /// <summary>
        /// Works like SendSmsMessage, with the text looked up for the platform; a missing text adds
        /// the batch size to that platform's failed count only.
        /// </summary>
        private static void SendSmartphoneMessage(SmartphoneApp smartphoneApp, ConfigurationSettings configurationSettings, string countryCode, string languageCode, AlertMessageBase alert,
            SmartphoneKind kind, List<Smartphone> ismsList, int maxNumOfTries, SmartphoneManager smartphoneManager, List<SmartphoneJob> jobList)
        {
            string message = null;
            try
            {
                message = alert.GetSmartphoneMessage(countryCode, languageCode, kind);
                if (string.IsNullOrEmpty(message))
                {
                    message = alert.GetSmartphoneMessage(configurationSettings.LanguageSettings.DefaultCountryCode, configurationSettings.LanguageSettings.DefaultLanguageCode, kind);
                }

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            if (string.IsNullOrEmpty(message))
            {
                Error error = new Error(alert.MessageId, "Smartphone", "No message found for country: " + countryCode + " and language: " + languageCode);
                alert.AddError(error, true);
                Logger.LogError(error.FullMessage);

                switch (kind)
                {
                    case SmartphoneKind.Iphone:
                        alert.AlertInfo.AllOutputs.CountOfIphones.Failed += ismsList.Count;
                        break;
                    case SmartphoneKind.Android:
                        alert.AlertInfo.AllOutputs.CountOfAndroids.Failed += ismsList.Count;
                        break;
                }
            }
            else
            {
                // The message is set before the job is handed to smartphoneManager, and the job
                // goes into jobList only after it has been queued.
                SmartphoneJob smartphoneJob = new SmartphoneJob(AlertDataManager.GetUniqueJobId(), ismsList, maxNumOfTries, kind);
                smartphoneJob.Message = message;
                smartphoneManager.AddSmartphoneJob(smartphoneJob, smartphoneApp);

                jobList.Add(smartphoneJob);

                while (!smartphoneJob.IsJobDone)
                {
                    Thread.Sleep(1);
                }
            }
        }

        /// <summary>
        /// Adds a finished smartphone job to the alert and writes its failed and successful phones
        /// back through SmartphoneDataManager, failed ones first.
        /// </summary>
        public static void FinishSmartphoneJob(AlertMessageBase alert, SmartphoneJob smartphoneJob, GlobalDataManager globalDataManager)
        {
            alert.AddSmartphoneJob(smartphoneJob);

            globalDataManager.SmartphoneDataManager.UpdateFailedItems(smartphoneJob.FailedItems);
            globalDataManager.SmartphoneDataManager.UpdateSuccesfulItems(smartphoneJob.SuccessfulItems);
        }

        /// <summary>
        /// Looks up the alert's domain by DomainId; a missing domain is reported on the alert and
        /// null is returned, which FillActiveOutputTable treats as no email or SMS.
        /// </summary>
        public static Domain GetDomain(GlobalDataManager globalDataManager, AlertMessageBase alert)
        {
            Domain currentDomain = globalDataManager.DomainDataManager.GetDomain(alert.DomainId);

            if (currentDomain is null)
            {
                IError error = new Error(alert.MessageId, "Domain", "Domain could not be found");
                alert.AddError(error, true);
                Logger.LogError(error.FullMessage);
            }

            return currentDomain;
        }

        /// <summary>
        /// Loads the domain's email settings and lets the alert build its email texts from them,
        /// with the domain's default settings id. A null domain does nothing and adds no error; any
        /// exception becomes an "Email Message" error that holds the exception text.
        /// </summary>
        public static void BuildEmailMessages(Domain currentDomain, AlertMessageBase alert, ConfigurationSettings configurationSettings, GlobalDataManager globalDataManager)
        {
            try
            {
                if (currentDomain != null)
                {
                    List<DomainEmailSettings> domainEmailSettingsList = globalDataManager.DomainEmailSettingsDataManager.GetDomainEmailSettingsByDomainId(currentDomain.Id);

                    alert.BuildEmailMessages(domainEmailSettingsList, currentDomain.DefaultDomainEmailSettingsId, configurationSettings);
                }
            }
            catch (Exception e)
            {
                IError error = new Error(alert.MessageId, "Email Message", "Message could not be created: " + e.Message);
                alert.AddError(error, true);
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Adds each job's done and error counts to the given counters without resetting them; two
        /// jobs with 3 done and 1 failed each raise Send by 6 and Failed by 2.
        /// </summary>
        public static void UpdateCountAndErrors(List<IJob> jobList, CountOfOutputs countOfOutputs)
        {
            foreach (IJob job in jobList)
            {
                countOfOutputs.Failed += job.DoneWithErrorListCount;
                countOfOutputs.Send += job.DoneListCount;
            }
        }
    }
}
