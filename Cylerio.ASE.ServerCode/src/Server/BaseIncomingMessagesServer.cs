/*
 * Receives decoded messages from a message processor and answers them. Each incoming message is
 * dispatched on its type string. Most cases parse the payload with a message library, call the
 * facade, and wrap the facade's result in an answer that carries this server's name and the
 * incoming message id. The handler is attached in the constructor and detached in Dispose, which
 * also clears both collaborator fields. After the switch a reply is sent unless the type was null
 * or SiteListChanged; cases that built no answer get a standard answer with the accumulated result
 * and texts. Exceptions inside the switch are logged and reported as NOk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;
using Message = Cylerio.ASE.DataModel.Communication.Message;
using Email = Cylerio.ASE.DataModel.Emails.Email;

namespace Cylerio.ASE.ServerCode.Server
{
    /// <summary>
    /// Answers requests arriving through a MessageProcessor by calling into a Facade. Its state is
    /// the two collaborators and the server name read once at construction.
    /// </summary>
    public class BaseIncomingMessagesServer
    {
        /// <summary>
        /// Server name from the global configuration settings, read once in the constructor and
        /// passed as the sender id to every answer builder here. A later configuration change does
        /// not update it.
        /// </summary>
        private readonly string _serverId;
        /// <summary>
        /// Target of the data and business calls made by the message cases; cleared by Dispose.
        /// </summary>
        private Facade _facade;
        /// <summary>
        /// Delivers incoming messages through its MessageReceived event and carries replies back
        /// through Send at the end of ProcessMessage.
        /// </summary>
        private MessageProcessor _messageProcessor;

        #region Constructor/Destructor

        /// <summary>
        /// The server name is read before the handler is attached, so _serverId is already set when
        /// the first message is dispatched. From the subscription on, the processor raises
        /// MessageReceived into this instance until Dispose detaches it.
        /// </summary>
        public BaseIncomingMessagesServer(MessageProcessor messageProcessor, Facade facade)
        {
            _facade = facade;
            // Requests the full configuration (ConfigurationType.All) but keeps only
            // GlobalSettings.ServerName.
            _serverId = facade.GetConfigurationSettings(ConfigurationType.All).GlobalSettings.ServerName;

            _messageProcessor = messageProcessor;
            // Attaching the handler last means both fields are assigned before any message can
            // reach ProcessMessage.
            _messageProcessor.MessageReceived += TcpServer_MessageReceived;
        }

        /// <summary>
        /// Reverses the constructor. Detaching the handler first stops further deliveries before
        /// the references are dropped.
        /// </summary>
        public void Dispose()
        {
            // Has to run before _messageProcessor is cleared, because the unsubscription goes
            // through that field.
            _messageProcessor.MessageReceived -= TcpServer_MessageReceived;
            _messageProcessor = null;
            _facade = null;
        }

        #endregion

        #region Private Function

        #region Incoming Connections

        /// <summary>
        /// Adapts the processor's event signature to ProcessMessage. The decoded message arrives as
        /// the event args' Item, and the sender is not used.
        /// </summary>
        private void TcpServer_MessageReceived(object sender, ItemEventArgs<Message> e)
        {
            ProcessMessage(e.Item);
        }

        #endregion Incoming Connections

        #region Message Processing

        /// <summary>
        /// Handles one message and sends at most one reply. State shared by the cases:
        /// outgoingMessage holds a case-specific answer, answerResult starts at Ok and is lowered
        /// by failures, answerText gathers failure texts, and reconfigureServer decides whether the
        /// reply step runs. The effects are the facade calls, the reply and the closing
        /// SendIpEndPointsChanged call.
        /// </summary>
        private void ProcessMessage(Message incomingMessage)
        {
            // Copied once so that the answers built below echo the incoming message id.
            var incomingMessageId = incomingMessage.MessageId;
            Message outgoingMessage = null;
            // Decides whether the block after the switch sends a reply. Only the null case and the
            // SiteListChanged case clear it.
            var reconfigureServer = true;
            // Cases lower it to NOk on a failed lookup, and the catch does the same. Nothing sets
            // it back to Ok, so one failure inside a batch marks the whole answer NOk.
            var answerResult = AnswerResult.Ok;
            // Stays null until a case needs texts, so the standard answer carries null when no
            // case created the list. The catch creates it when needed before adding the exception
            // text.
            List<string> answerText = null;

            // Only the switch is inside the try. Building the fallback answer, Send and
            // SendIpEndPointsChanged run outside it.
            try
            {
                // Case labels are compared with exact, case-sensitive string equality. A type that
                // matches no label falls to default.
                switch (incomingMessage.MessageType)
                {
                    // A message without a type gets no reply at all, because clearing the flag
                    // skips the send step. SendIpEndPointsChanged still runs afterwards.
                    case null:
                        reconfigureServer = false;
                        break;

                    // These notification types need no work here. The three stacked labels share
                    // one empty body, so no answer is built and the standard Ok answer is sent
                    // back.
                    case "MSServerListChanged":
                    case "TemplateListChanged":
                    case "StatusRequest":
                        break;

                    // Reads an alert id and status, starts a backup task for that alert through
                    // the facade, and answers with a monitor alert message that echoes the same id
                    // and status.
                    case "AlertStatusChanged":
                        {
                            string alertId;
                            string status;
                            MainServerBackupMessageLibrary.GetMonitorAlertData(incomingMessage.GetMessageElement(), out alertId, out status);
                            _facade.StartBackupTask(alertId);
                            outgoingMessage = MainServerBackupMessageLibrary.CreateMonitorAlertMessage(_serverId, incomingMessageId, alertId, status);
                        }
                        break;



                    #region Messages

                    // One message can carry several alerts. For each alert the local domain id is
                    // resolved and then the alert is triggered. Alerts whose domain cannot be
                    // resolved are logged and reported in answerText, but they do not stop the
                    // remaining alerts.
                    case "Alert":
                        // Created up front so that the Alert answer receives an empty list rather
                        // than null when every alert succeeds.
                        answerText = new List<string>();

                        List<Alert> alerts;
                        AlertMessageLibrary.GetCreateAlertData(
                            incomingMessage.GetXmlReader(),
                            out alerts);

                        foreach (var alert in alerts)
                        {
                            // With MsDomainId 0 the domain is derived from the alert's sites;
                            // otherwise it is looked up directly from the MS domain id.
                            if (alert.MsDomainId == 0)
                            {
                                // Each alert site id is looked up as an MS site id. The inner
                                // break keeps only the first returned site's DomainId, but the
                                // outer loop goes on, so a later site with a match overwrites an
                                // earlier one. Example: sites 4 and 9 resolving to domains 2 and 3
                                // leave DomainId at 3.
                                foreach (AlertSite site in alert.AlertSiteList)
                                {
                                    var foundSite = _facade.GetSiteListByMsSiteIdList(new List<int> { site.ID });
                                    // A null result, or an empty list, leaves DomainId unchanged
                                    // for this site.
                                    if (foundSite != null)
                                    {
                                        foreach (Site s in foundSite)
                                        {
                                            alert.DomainId = s.DomainId;
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Maps the MS domain id to the local domain. When none is found,
                                // DomainId keeps the value the parser gave it, and the check below
                                // treats 0 as unresolved.
                                var domain = _facade.GetDomainByMsDomainId(alert.MsDomainId);
                                if (domain != null)
                                {
                                    alert.DomainId = domain.Id;
                                }
                            }

                            // A DomainId of 0 marks the domain as unresolved on both lookup paths.
                            // Such an alert is logged and reported but not triggered.
                            if (alert.DomainId == 0)
                            {
                                // Once set to NOk the result stays NOk for the rest of the batch,
                                // so the answer reports a failure from any alert, not only from
                                // the last one.
                                answerResult = AnswerResult.NOk;
                                answerText.Add($"Could not find domain for alert {alert.Id}");
                                Logger.LogError($"Could not find domain for alert {alert.Id}");
                            }
                            else
                            {
                                // Only alerts with a resolved local domain reach the facade.
                                _facade.TriggerAlertMessageBase(alert);
                            }

                            // Built inside the loop, so the answer is rebuilt after each alert;
                            // the last build carries the cumulative result and all texts. With an
                            // empty alert list nothing is built here, and the standard answer is
                            // sent instead.
                            outgoingMessage = AlertMessageLibrary.CreateAlertAnswer(_serverId, incomingMessageId, answerResult, answerText);
                        }
                        break;

                    // Like Alert, this handles a batch, but it resolves domains only through
                    // MsDomainId. Preview messages only create a preview through the facade, and
                    // the other messages are triggered.
                    case "Message":
                        {
                            answerText = new List<string>();
                            var doPreview = false;
                            // Collects the MessageId of every message in the batch, including
                            // those whose domain lookup fails. The non-preview answer returns all
                            // of them.
                            var guids = new List<string>();
                            // Holds the url of the most recent preview. With several previews in
                            // one message, earlier urls are overwritten.
                            string url = null;

                            List<Cylerio.ASE.DataModel.Alerts.Message> messages;
                            AlertMessageLibrary.GetCreateMessageData(
                                incomingMessage.GetXmlReader(),
                                out messages);

                            foreach (var message in messages)
                            {
                                guids.Add(message.MessageId);

                                var domain = _facade.GetDomainByMsDomainId(message.MsDomainId);
                                if (domain != null)
                                {
                                    message.DomainId = domain.Id;
                                    // A preview is never triggered; its only result is the url
                                    // returned by CreatePreview.
                                    if (message.IsPreview)
                                    {
                                        doPreview = true;

                                        url = _facade.CreatePreview(message);
                                    }
                                    else
                                    {
                                        _facade.TriggerAlertMessageBase(message);
                                    }
                                }
                                else
                                {
                                    // An unknown domain skips both the preview and the trigger for
                                    // this message, and it turns the whole answer NOk.
                                    answerResult = AnswerResult.NOk;
                                    answerText.Add($"Could not find domain for MsDomainId {message.MsDomainId}");
                                    Logger.LogError($"Could not find domain for MsDomainId {message.MsDomainId}");
                                }
                            }

                            // A single preview in the batch switches the whole answer to the
                            // get-message form, with the id "preview" and the last url. The
                            // collected guids are then not sent.
                            if (doPreview)
                            {
                                // we have to answer differently to the provider server.
                                outgoingMessage = AlertMessageLibrary.CreateGetMessageAnswer(_serverId, incomingMessageId, answerResult, answerText, "preview", url);
                            }
                            else
                            {
                                outgoingMessage = AlertMessageLibrary.CreateMessageAnswer(_serverId, incomingMessageId, guids, answerResult, answerText);
                            }
                            break;
                        }
                    // Handles a single email message with the same two-way domain resolution as
                    // Alert: through the site when MsDomainId is 0, otherwise through the MS
                    // domain id. No answer is built here, so the standard answer carries the
                    // result and any text.
                    case "EmailMessage":
                        {
                            answerText = new List<string>();

                            EmailMessage emailMessage;
                            AlertMessageLibrary.GetCreateEmailMessageData(
                                incomingMessage.GetXmlReader(),
                                out emailMessage);

                            if (emailMessage.MsDomainId == 0)
                            {
                                // Because of the break, only the first returned site supplies the
                                // domain. A null or empty result leaves DomainId unchanged.
                                var foundSite = _facade.GetSiteListByMsSiteIdList(new List<int> { emailMessage.SiteId });
                                if (foundSite != null)
                                {
                                    foreach (var s in foundSite)
                                    {
                                        emailMessage.DomainId = s.DomainId;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                var domain = _facade.GetDomainByMsDomainId(emailMessage.MsDomainId);
                                if (domain != null)
                                {
                                    emailMessage.DomainId = domain.Id;
                                }
                            }


                            // As with alerts, a DomainId of 0 blocks triggering. The result is a
                            // NOk standard answer with the reason in answerText.
                            if (emailMessage.DomainId == 0)
                            {
                                answerResult = AnswerResult.NOk;
                                answerText.Add($"Could not find domain for alert {emailMessage.Id}");
                                Logger.LogError($"Could not find domain for alert {emailMessage.Id}");
                            }
                            else
                            {
                                _facade.TriggerAlertMessageBase(emailMessage);
                            }
                            break;

                        }
                    // Looks up the alert by the guid taken from the message and returns it in a
                    // status answer. Nothing in this case lowers answerResult, so it is Ok unless
                    // something throws.
                    case "GetStatus":
                        {
                            answerText = new List<string>();

                            string guid;
                            AlertMessageLibrary.GetGetStatusData(
                                incomingMessage.GetMessageElement(),
                                out guid);

                            var alert = _facade.GetAlert(guid);

                            outgoingMessage = AlertMessageLibrary.CreateGetStatusAnswer(_serverId, incomingMessageId, answerResult, answerText, alert);
                        }
                        break;

                    // Resolves the message id and output type to a url through the facade and
                    // returns both. The answer builder is the same one the Message case uses for
                    // previews.
                    case "GetMessage":
                        {
                            answerText = new List<string>();

                            string messageId;
                            OutputType type;
                            AlertMessageLibrary.GetGetMessageData(
                                incomingMessage.GetMessageElement(),
                                out messageId,
                                out type);

                            var url = _facade.GetMessageInfo(messageId, type);

                            outgoingMessage = AlertMessageLibrary.CreateGetMessageAnswer(_serverId, incomingMessageId, answerResult, answerText, messageId, url);
                        }
                        break;

                    // Parses three site lists (added, deleted, updated) and hands them to the
                    // facade in one call. The parser's out order is add, delete, update, which
                    // differs from the order of the local declarations, so the variables have to
                    // be matched by name and not by position.
                    case "ASSiteListChanged":
                        {
                            List<Site> addSites;
                            List<Site> updateSites;
                            List<Site> deleteSites;
                            SiteMessageLibrary.GetASSiteListChangedData(
                                incomingMessage.GetMessageElement(),
                                out addSites,
                                out deleteSites,
                                out updateSites);

                            _facade.HandleAsSiteListChanged(addSites, deleteSites, updateSites);
                        }
                        break;

                    // No payload is read. The facade runs the synchronization and the standard
                    // answer follows.
                    case "SynchronizeWithMS":
                        {
                            _facade.SynchronizeWithMs();
                        }
                        break;

                    // Removes all alerts through the facade without reading a payload; only the
                    // standard answer goes back.
                    case "DeleteAllAlerts":
                        {
                            _facade.DeleteAllAlerts();
                        }
                        break;

                    // Links a GIS entry to an alert. Both are identified by guid strings read from
                    // the message.
                    case "AddGisInformationToAlert":
                        {
                            string alertGuid;
                            string gisGuid;

                            AlertMessageLibrary.GetCreateAddGisInformationToAlertData(
                                incomingMessage.GetXmlReader(),
                                out alertGuid,
                                out gisGuid);

                            _facade.AddGisInformationToAlert(alertGuid, gisGuid);
                        }
                        break;

                    // Returns the domains for the requested ids in a domains answer.
                    case "GetDomains":
                        {
                            List<int> domainIds;
                            DomainMessageLibrary.GetGetDomainsMessageData(
                                incomingMessage.GetMessageElement(),
                                out domainIds);

                            var domains = _facade.GetDomains(domainIds);

                            outgoingMessage = DomainMessageLibrary.CreateGetDomainsAnswer(_serverId, incomingMessageId, domains);
                        }
                        break;

                    // The parser returns the domain directly rather than through an out parameter.
                    // The answer carries the copy returned by the facade, not the parsed one.
                    case "UpdateDomain":
                        {
                            var domain = DomainMessageLibrary.GetUpdateDomainData(
                                incomingMessage.GetXmlReader());

                            var updatedDomain = _facade.UpdateDomain(domain);

                            outgoingMessage = DomainMessageLibrary.CreateUpdateDomainMessage(_serverId, incomingMessageId, updatedDomain);
                        }
                        break;

                    // Uses the same add/delete/update pattern as ASSiteListChanged, applied to
                    // domains. Again the parser's out order differs from the order of the local
                    // declarations.
                    case "DomainListChanged":
                        {
                            List<Domain> deleteDomains;
                            List<Domain> updateDomains;
                            List<Domain> addDomains;
                            DomainMessageLibrary.GetAsDomainListChangedData(
                                incomingMessage.GetMessageElement(),
                                out addDomains,
                                out deleteDomains,
                                out updateDomains);

                            _facade.HandleAsDomainListChanged(addDomains, deleteDomains, updateDomains);
                        }
                        break;

                    // The answer is fixed at Ok and its text list stays empty. A failure inside
                    // the facade call goes through the catch instead.
                    case "GetNumberOfDevicesByGisInformation":
                        {
                            answerText = new List<string>();
                            int domainId;
                            Gis gis;
                            ProgramType programType;
                            DomainMessageLibrary.GetGetNumberOfDevicesByGisInformationData(
                                incomingMessage.GetMessageElement(),
                                out domainId,
                                out gis,
                                out programType);

                            var siteDeviceCounts = _facade.GetNumberOfDevicesByGisInformation(domainId, gis, programType);

                            outgoingMessage = DomainMessageLibrary.CreateGetNumberOfDevicesByGisInformationAnswer(_serverId, incomingMessageId, AnswerResult.Ok, answerText, siteDeviceCounts);
                        }
                        break;

                    // Fetches sites by the ids read from the message and returns them.
                    case "GetSitesBySiteIds":
                        {
                            List<int> ids;
                            SiteMessageLibrary.GetGetSitesBySiteIdsData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var sites = _facade.GetSites(ids);

                            outgoingMessage = SiteMessageLibrary.CreateGetSitesBySiteIdsAnswer(_serverId, incomingMessageId, sites);
                        }
                        break;

                    // Builds one capability summary (SiteInfo) per reported site. Sites are
                    // selected by MS domain ids when any are given, and otherwise by MS site ids.
                    // Only sites with an MSSiteId are reported, since that id keys each entry.
                    case "GetSites":
                        {
                            List<int> domainIds;
                            List<int> msSiteIds;
                            // The parser delivers MS site ids first and domain ids second, the
                            // reverse of the local declaration order.
                            SiteMessageLibrary.GetGetSitesData(
                                incomingMessage.GetMessageElement(),
                                out msSiteIds,
                                out domainIds);


                            var siteInfo = new List<SiteInfo>();
                            // A non-empty domain id list takes precedence, and the MS site ids are
                            // then ignored entirely.
                            if (domainIds.Count > 0)
                            {
                                // The ids in this list are MS domain ids. Each is mapped to a
                                // local domain before that domain's sites are listed.
                                foreach (var msDomainId in domainIds)
                                {
                                    var domain = _facade.GetDomainByMsDomainId(msDomainId);
                                    var sites = _facade.GetSiteListByDomainId(domain.Id);

                                    foreach (var site in sites)
                                    {
                                        if (site.MSSiteId != null)
                                        {
                                            // Smartphone and social media are reported as
                                            // available for each listed site. Only SMS and the
                                            // three email flags depend on the domain's settings.
                                            var info = new SiteInfo
                                            {
                                                MsSiteId = (int)site.MSSiteId,
                                                HasSmartphone = true,
                                                HasSocialMedia = true
                                            };

                                            // In this branch a site is added only when its
                                            // DomainId equals the domain's Id, and a site that
                                            // fails the check is dropped. The MS site id branch
                                            // below adds sites even when no domain matches.
                                            if (domain.Id == site.DomainId)
                                            {
                                                // SMS is reported as available when the domain has
                                                // an SMS account assigned.
                                                info.HasSms = domain.SmsAccountId != null;

                                                // Only the domain's default email settings are
                                                // consulted. Without them, all three email flags
                                                // keep their default values.
                                                if (domain.DefaultDomainEmailSettingsId != null)
                                                {
                                                    var settings = _facade.GetDomainEmailSettingsList(new List<int>
                                                    {
                                                        (int) domain.DefaultDomainEmailSettingsId
                                                    });
                                                    // Only the first returned settings entry is used,
                                                    // and each flag is set when its template is
                                                    // non-empty. Example: alert template set, mail
                                                    // template empty and newsletter template set give
                                                    // HasEmail and HasMSNewsletter but not HasMSEmail.
                                                    if (settings != null && settings.Count > 0)
                                                    {
                                                        //AG27-40 Changing to ensure that mail server server settings can only be set if email template also set
                                                        if (!string.IsNullOrEmpty(settings[0].AlertEmailSettings.Template))
                                                        {
                                                            info.HasEmail = true;
                                                        }
                                                        if (!string.IsNullOrEmpty(settings[0].MailEmailSettings.Template))
                                                        {
                                                            info.HasMSEmail = true;
                                                        }
                                                        if (!string.IsNullOrEmpty(settings[0].NewsletterEmailSettings.Template))
                                                        {
                                                            info.HasMSNewsletter = true;
                                                        }
                                                    }
                                                }
                                                siteInfo.Add(info);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // In this branch the sites are fetched by MS site id, and all
                                // their domains are then loaded with one GetDomains call instead
                                // of one lookup per site.
                                var sites = _facade.GetSiteListByMsSiteIdList(msSiteIds);
                                // Produces one domain id per site, in site order. Sites that share
                                // a domain contribute the same id more than once.
                                domainIds = sites.Select(site => site.DomainId).ToList();
                                var domains = _facade.GetDomains(domainIds);

                                foreach (var site in sites)
                                {
                                    if (site.MSSiteId != null)
                                    {
                                        var info = new SiteInfo
                                        {
                                            MsSiteId = (int)site.MSSiteId,
                                            HasSmartphone = true,
                                            HasSocialMedia = true
                                        };
                                        // Searches the fetched domains linearly for the site's
                                        // domain. The flags are set only from a domain whose Id
                                        // matches.
                                        foreach (var domain in domains)
                                        {
                                            if (domain.Id == site.DomainId)
                                            {
                                                info.HasSms = domain.SmsAccountId != null;

                                                if (domain.DefaultDomainEmailSettingsId != null)
                                                {
                                                    var settings = _facade.GetDomainEmailSettingsList(new List<int>
                                                    {
                                                        (int) domain.DefaultDomainEmailSettingsId
                                                    });
                                                    if (settings != null && settings.Count > 0)
                                                    {
                                                        //AG27-40 Changing to ensure that mail server server settings can only be set if email template also set
                                                        if (!string.IsNullOrEmpty(settings[0].AlertEmailSettings.Template))
                                                        {
                                                            info.HasEmail = true;
                                                        }
                                                        if (!string.IsNullOrEmpty(settings[0].MailEmailSettings.Template))
                                                        {
                                                            info.HasMSEmail = true;
                                                        }
                                                        if (!string.IsNullOrEmpty(settings[0].NewsletterEmailSettings.Template))
                                                        {
                                                            info.HasMSNewsletter = true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Added even when no domain matched. In that case only the
                                        // smartphone and social media flags are true.
                                        siteInfo.Add(info);
                                    }
                                }
                            }

                            // The answer lists the SiteInfo entries in the order in which the
                            // sites were visited.
                            outgoingMessage = SiteMessageLibrary.CreateGetSitesAnswer(_serverId, incomingMessageId, siteInfo);
                        }
                        break;

                    // Updates the parsed sites one at a time. If an update throws, the loop stops;
                    // the sites before it have already been passed to the facade, and the catch
                    // reports NOk.
                    case "UpdateSite":
                        {
                            List<Site> sites;
                            SiteMessageLibrary.GetUpdateSiteData(
                                incomingMessage.GetMessageElement(),
                                out sites);

                            foreach (var site in sites)
                            {
                                _facade.UpdateSite(site);
                            }
                        }
                        break;

                    // Returns the sites available for the single id read from the message.
                    case "GetAvailableSites":
                        {
                            int id;
                            SiteMessageLibrary.GetSiteListAvailableSitesData(
                                incomingMessage.GetMessageElement(),
                                out id);

                            var sites = _facade.GetAvailableSites(id);

                            outgoingMessage = SiteMessageLibrary.CreateGetAvailableSitesAnswer(_serverId, incomingMessageId, sites);
                        }
                        break;

                    // Like the null case, this clears the flag, so no reply is sent for this
                    // notification.
                    case "SiteListChanged":
                        {
                            reconfigureServer = false;
                        }
                        break;

                    // Returns the groups with the requested ids.
                    case "GetGroups":
                        {
                            List<int> ids;
                            ProgramType programType;
                            GroupMessageLibrary.GetGetGroupsData(
                                incomingMessage.GetMessageElement(),
                                out ids,
                                out programType);

                            var groups = _facade.GetGroups(ids);

                            outgoingMessage = GroupMessageLibrary.CreateGetGroupsAnswer(_serverId, incomingMessageId, groups);
                        }
                        break;

                    // Reuses the GetGroups parser. Its id list is taken as MS domain ids here and
                    // is passed together with the program type.
                    case "GetGroupsByMsDomainIds":
                        {
                            List<int> msDomainIds;
                            ProgramType programType;
                            GroupMessageLibrary.GetGetGroupsData(
                                incomingMessage.GetMessageElement(),
                                out msDomainIds,
                                out programType);

                            var groups = _facade.GetGroupsByMsDomainIds(msDomainIds, programType);

                            outgoingMessage = GroupMessageLibrary.CreateGetGroupsByMsDomainIdsAnswer(_serverId, incomingMessageId, groups);
                        }
                        break;

                    // Same parser again, with its id list taken as MS site ids.
                    case "GetGroupsByMsSiteIds":
                        {
                            List<int> msSiteIds;
                            ProgramType programType;
                            GroupMessageLibrary.GetGetGroupsData(
                                incomingMessage.GetMessageElement(),
                                out msSiteIds,
                                out programType);

                            var groups = _facade.GetGroupsByMsSiteIds(msSiteIds, programType);

                            outgoingMessage = GroupMessageLibrary.CreateGetGroupsByMsSiteIdsAnswer(_serverId, incomingMessageId, groups);
                        }
                        break;

                    // Creates each parsed group through the one-argument CreateGroup and answers
                    // with the results in parse order.
                    case "CreateGroup":
                        {
                            List<Group> groups;
                            int? siteId;
                            GroupMessageLibrary.GetCreateGroupData(
                                incomingMessage.GetMessageElement(),
                                out groups,
                                out siteId);

                            var createdGroups = new List<Group>();

                            foreach (var item in groups)
                            {
                                createdGroups.Add(_facade.CreateGroup(item));
                            }

                            outgoingMessage = GroupMessageLibrary.CreateCreateGroupAnswer(_serverId, incomingMessageId, createdGroups);
                        }
                        break;

                    // Skips null entries in the parsed list and passes the parsed site id to each
                    // creation. Creations that return null are left out of the answer, so the
                    // answer can list fewer groups than were sent.
                    case "CreateGroupAndAddToSiteByMsSiteId":
                        {
                            List<Group> groups;
                            int? siteId;
                            GroupMessageLibrary.GetCreateGroupData(
                                incomingMessage.GetMessageElement(),
                                out groups,
                                out siteId);

                            var createdGroups = new List<Group>();

                            foreach (var item in groups.Where(g => g != null))
                            {
                                var created = _facade.CreateGroup(item, siteId);

                                if (created != null)
                                {
                                    createdGroups.Add(created);
                                }
                            }

                            outgoingMessage = GroupMessageLibrary.CreateCreateAndAddGroupAnswer(_serverId, incomingMessageId, createdGroups);
                        }
                        break;

                    // Filters like the create-and-add case: null input groups are skipped, and
                    // null results from UpdateAndReturnGroup are left out of the answer.
                    case "UpdateGroup":
                        {
                            List<Group> groups;
                            GroupMessageLibrary.GetUpdateGroupData(
                                incomingMessage.GetMessageElement(),
                                out groups);

                            var updatedGroups = new List<Group>();

                            foreach (var group in groups.Where(group => group != null))
                            {
                                var updated = _facade.UpdateAndReturnGroup(group);
                                if (updated != null)
                                {
                                    updatedGroups.Add(updated);
                                }
                            }

                            outgoingMessage = GroupMessageLibrary.CreateUpdateGroupAnswer(_serverId, incomingMessageId, updatedGroups);
                        }
                        break;

                    // Deletes the groups named by id in one facade call; only the standard answer
                    // returns.
                    case "DeleteGroup":
                        {
                            List<int> ids;
                            GroupMessageLibrary.GetDeleteGroupData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            _facade.DeleteGroups(ids);
                        }
                        break;

                    // Returns the groups available for the given id and program type.
                    case "GetAvailableGroups":
                        {
                            int id;
                            ProgramType programType;
                            GroupMessageLibrary.GetGetAvailableGroupsData(
                                incomingMessage.GetMessageElement(),
                                out id,
                                out programType);

                            var groups = _facade.GetAvailableGroups(id, programType);

                            outgoingMessage = GroupMessageLibrary.CreateGetAvailableGroupsAnswer(_serverId, incomingMessageId, groups);
                        }
                        break;

                    // Same parser as GetAvailableGroups, with its id taken as an MS site id.
                    case "GetAvailableGroupsByMsSiteId":
                        {
                            int id;
                            ProgramType programType;
                            GroupMessageLibrary.GetGetAvailableGroupsData(
                                incomingMessage.GetMessageElement(),
                                out id,
                                out programType);

                            var groups = _facade.GetAvailableGroupsByMsSiteId(id, programType);

                            outgoingMessage = GroupMessageLibrary.CreateGetAvailableGroupsByMsSiteIdAnswer(_serverId, incomingMessageId, groups);
                        }
                        break;

                    // Adds the groups to the site one at a time. If one call throws, the earlier
                    // additions have already been made and the catch reports NOk.
                    case "AddGroupsToSite":
                        {
                            int siteId;
                            List<int> groupIds;
                            GroupMessageLibrary.GetAddGroupsToSiteData(
                                incomingMessage.GetMessageElement(),
                                out siteId,
                                out groupIds);

                            foreach (var groupId in groupIds)
                            {
                                _facade.AddGroupToSite(siteId, groupId);
                            }
                        }
                        break;

                    // Reuses the AddGroupsToSite parser, with its site id taken as an MS site id.
                    case "AddGroupsToSiteByMsSiteIds":
                        {
                            int msSiteId;
                            List<int> groupIds;
                            GroupMessageLibrary.GetAddGroupsToSiteData(
                                incomingMessage.GetMessageElement(),
                                out msSiteId,
                                out groupIds);

                            foreach (var groupId in groupIds)
                            {
                                _facade.AddGroupToSiteByMsSiteId(msSiteId, groupId);
                            }
                        }
                        break;

                    // Mirrors the add case, with one removal call per group id.
                    case "RemoveGroupsFromSite":
                        {
                            int siteId;
                            List<int> groupIds;
                            GroupMessageLibrary.GetRemoveGroupsFromSiteData(
                                incomingMessage.GetMessageElement(),
                                out siteId,
                                out groupIds);

                            foreach (var groupId in groupIds)
                            {
                                _facade.RemoveGroupFromSite(siteId, groupId);
                            }
                        }
                        break;

                    // Same as the previous case, but the site is addressed by its MS site id.
                    case "RemoveGroupsFromSiteByMsSiteIds":
                        {
                            int msSiteId;
                            List<int> groupIds;
                            GroupMessageLibrary.GetRemoveGroupsFromSiteData(
                                incomingMessage.GetMessageElement(),
                                out msSiteId,
                                out groupIds);

                            foreach (var groupId in groupIds)
                            {
                                _facade.RemoveGroupFromSiteByMsSiteId(msSiteId, groupId);
                            }
                        }
                        break;

                    // Returns the SMTP servers for the ids read through the XML reader.
                    case "GetSmtpServers":
                        {
                            List<int> ids;
                            SmtpServerMessageLibrary.GetGetSmtpServersData(
                                incomingMessage.GetXmlReader(),
                                out ids);

                            var smtpServerList = _facade.GetSmtpServers(ids);

                            outgoingMessage = SmtpServerMessageLibrary.CreateGetSmtpServersAnswer(_serverId, incomingMessageId, smtpServerList);
                        }
                        break;

                    // Returns the SMTP servers attached to the domain with the given MS domain id.
                    case "GetSmtpServersByMsDomainId":
                        {
                            int id;
                            SmtpServerMessageLibrary.GetGetSmtpServersByMsDomainIdData(
                                incomingMessage.GetXmlReader(),
                                out id);

                            var smtpServerList = _facade.GetSmtpServersByMsDomainId(id);

                            outgoingMessage = SmtpServerMessageLibrary.CreateGetSmtpServersByMsDomainIdAnswer(_serverId, incomingMessageId, smtpServerList);
                        }
                        break;

                    // An absent or empty list ends the case with break, which leaves the whole
                    // switch. No answer is built, so the standard Ok answer is sent. Only the
                    // first parsed server is created, and any further entries are ignored.
                    case "CreateSmtpServer":
                        {
                            List<SmtpServer> smtpServerList;
                            SmtpServerMessageLibrary.GetSmtpServerData(incomingMessage.GetXmlReader(), out smtpServerList);

                            if (smtpServerList == null || smtpServerList.Count <= 0) { break; }
                            var smtpServer = _facade.CreateSmtpServer(smtpServerList[0]);

                            outgoingMessage = SmtpServerMessageLibrary.CreateCreateSmtpServerAnswer(_serverId, incomingMessageId, smtpServer);
                        }
                        break;

                    // Applies the same guard and first-entry rule as CreateSmtpServer, through the
                    // facade's domain-aware create.
                    case "CreateSmtpServerWithDomain":
                        {
                            List<SmtpServer> smtpServerList;
                            SmtpServerMessageLibrary.GetSmtpServerData(incomingMessage.GetXmlReader(), out smtpServerList);

                            if (smtpServerList == null || smtpServerList.Count <= 0) { break; }
                            var smtpServer = _facade.CreateSmtpServerWithDomain(smtpServerList[0]);

                            outgoingMessage = SmtpServerMessageLibrary.CreateCreateSmtpServerWithDomainAnswer(_serverId, incomingMessageId, smtpServer);
                        }
                        break;

                    // Takes the first parsed server by index. An empty list makes the index throw,
                    // and the catch turns that into a NOk answer carrying the exception text.
                    case "UpdateSmtpServer":
                        {
                            List<SmtpServer> smtpServerList;
                            SmtpServerMessageLibrary.GetSmtpServerData(incomingMessage.GetXmlReader(), out smtpServerList);

                            var smtpServer = _facade.UpdateSmtpServer(smtpServerList[0]);

                            outgoingMessage = SmtpServerMessageLibrary.CreateUpdateSmtpServerAnswer(_serverId, incomingMessageId, smtpServer);
                        }
                        break;

                    // Same first-entry handling as UpdateSmtpServer, through the domain-aware
                    // update.
                    case "UpdateSmtpServerWithDomain":
                        {
                            List<SmtpServer> smtpServerList;
                            SmtpServerMessageLibrary.GetSmtpServerData(incomingMessage.GetXmlReader(), out smtpServerList);

                            var smtpServer = _facade.UpdateSmtpServerWithDomain(smtpServerList[0]);

                            outgoingMessage = SmtpServerMessageLibrary.CreateUpdateSmtpServerWithDomainAnswer(_serverId, incomingMessageId, smtpServer);
                        }
                        break;

                    // Deletes SMTP servers by id; no answer beyond the standard one.
                    case "DeleteSmtpServer":
                        {
                            List<int> ids;
                            SmtpServerMessageLibrary.GetDeleteSmtpServerData(incomingMessage.GetXmlReader(), out ids);

                            _facade.DeleteSmtpServer(ids);
                        }
                        break;

                    // Parses the payload here instead of in a library. Each child element named
                    // Site yields an id, and the last non-negative id wins, with 0 when none
                    // qualifies. Example: Site ids 3, -1 and 7 give 7; no Site element gives 0.
                    case "GetAvailableSmtpServers":
                        {
                            var id = 0;
                            foreach (XmlElement element in incomingMessage.GetMessageElement())
                            {
                                if (element.Name == "Site")
                                {
                                    var currentId = MessageLibrary.GetId(element);
                                    if (currentId >= 0)
                                    {
                                        id = currentId;
                                    }
                                }
                            }

                            var smtpServerList = _facade.GetAvailableSmtpServers(id);

                            outgoingMessage = SmtpServerMessageLibrary.CreateGetAvailableSmtpServersAnswer(_serverId, incomingMessageId, smtpServerList);
                        }
                        break;

                    // The initializer is overwritten, because the parser must assign its out
                    // parameters. The facade receives the domain id with an optional port and
                    // priority.
                    case "AddSmtpServerToDomain":
                        {
                            var domainId = 0;
                            int? port;
                            int? priority;
                            SmtpServerMessageLibrary.GetAddSmtpServerToDomainData(incomingMessage.GetXmlReader(), out domainId, out port, out priority);

                            _facade.AddSmtpServerToDomain(domainId, port, priority);
                        }
                        break;

                    // Mirrors AddSmtpServerToDomain, using the remove parser and the remove facade
                    // call.
                    case "RemoveSmtpServerFromDomain":
                        {
                            var domainId = 0;
                            int? port;
                            int? priority;
                            SmtpServerMessageLibrary.GetRemoveSmtpServerFromDomainData(incomingMessage.GetXmlReader(), out domainId, out port, out priority);

                            _facade.RemoveSmtpServerFromDomain(domainId, port, priority);
                        }
                        break;

                    // Confirms a pending email by its confirmation guid. Guid.Empty is only the
                    // initial value, replaced by the out parameter.
                    case "ConfirmEmail":
                        {
                            var confirmationGuid = Guid.Empty;
                            EmailMessageLibrary.GetConfirmEmailData(incomingMessage.GetMessageElement(), out confirmationGuid);

                            _facade.ConfirmEmail(confirmationGuid);
                        }
                        break;

                    // Registers an email for confirmation in a group. The email and SMS double
                    // opt-in values are passed as integers here, while the SMS counterpart below
                    // passes them as strings.
                    case "AddEmailToConfirm":
                        {
                            var groupId = 0;
                            Email email = null;
                            var emailDoubleOptIn = 0;
                            var smsDoubleOptIn = 0;
                            EmailMessageLibrary.GetAddEmailToConfirmData(
                                incomingMessage.GetMessageElement(),
                                out groupId,
                                out email,
                                out emailDoubleOptIn,
                                out smsDoubleOptIn);

                            _facade.AddEmailToConfirm(groupId, email, emailDoubleOptIn, smsDoubleOptIn);
                        }
                        break;

                    // Adds the parsed email to the group with the parsed id through the facade's
                    // alias-based method; only the standard answer follows.
                    case "AddEmailToGroupByAliasTag":
                        {
                            var groupId = 0;
                            Email email;
                            EmailMessageLibrary.GetAddEmailToGroupByAliasData(
                                incomingMessage.GetMessageElement(),
                                out groupId,
                                out email);

                            _facade.AddEmailToGroupByAlias(groupId, email);
                        }
                        break;

                    // Adds one email and answers with the entry returned by the facade.
                    case "AddEmailToGroupTag":
                        {
                            Email email;
                            EmailMessageLibrary.GetAddEmailToGroupData(
                                incomingMessage.GetMessageElement(),
                                out email);

                            var createdEmail = _facade.AddEmailToGroup(email);

                            outgoingMessage = EmailMessageLibrary.CreateAddEmailToGroupAnswer(_serverId, incomingMessageId, createdEmail);
                        }
                        break;

                    // Adds a list of emails to one group and returns the created entries.
                    case "AddEmailListToGroup":
                        {
                            var groupId = 0;
                            List<Email> emails;
                            EmailMessageLibrary.GetAddEmailListToGroupData(
                                incomingMessage.GetMessageElement(),
                                out groupId,
                                out emails);

                            var createdEmails = _facade.AddEmailListToGroup(groupId, emails);

                            outgoingMessage = EmailMessageLibrary.CreateAddEmailListToGroupAnswer(_serverId, incomingMessageId, createdEmails);
                        }
                        break;

                    // The parser yields id, email and source, while AddEmailToSite takes email,
                    // source and id, so the arguments are reordered in the call.
                    case "AddEmailToSite":
                        {
                            var id = 0;
                            string email;
                            string source;
                            EmailMessageLibrary.GetAddEmailToSiteData(
                                incomingMessage.GetMessageElement(),
                                out id,
                                out email,
                                out source);

                            _facade.AddEmailToSite(email, source, id);
                        }
                        break;

                    // Passes the parsed ids to RemoveEmailsFromGroup; no answer beyond the
                    // standard one.
                    case "DeleteEmails":
                        {
                            List<int> ids;
                            EmailMessageLibrary.GetDeleteEmailsData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            _facade.RemoveEmailsFromGroup(ids);
                        }
                        break;

                    // The parsed group ids and address go to the alias-based delete.
                    case "DeleteEmailByGroupAliasesAndEmailAddress":
                        {
                            List<int> groupIds;
                            string email;
                            EmailMessageLibrary.GetDeleteEmailByGroupIdAndEmailAddressData(
                                incomingMessage.GetMessageElement(),
                                out groupIds,
                                out email);

                            _facade.DeleteEmailByGroupAliasAndEmailAddress(groupIds, email);
                        }
                        break;

                    // The parser returns the id before the address, and the facade takes the
                    // address before the id.
                    case "DeleteEmailBySiteId":
                        {
                            string emailAddress;
                            int id;
                            EmailMessageLibrary.GetDeleteEmailFromSiteData(
                                incomingMessage.GetMessageElement(),
                                out id,
                                out emailAddress);

                            _facade.DeleteEmailBySiteId(emailAddress, id);
                        }
                        break;

                    // Same shape as the alias variant, using the group-id-based parser and delete.
                    case "DeleteEmailByGroupIdsAndEmailAddress":
                        {
                            List<int> groupIds;
                            string email;
                            EmailMessageLibrary.GetDeleteEmailByGroupIdsAndEmailAddressData(
                                incomingMessage.GetMessageElement(),
                                out groupIds,
                                out email);

                            _facade.DeleteEmailByGroupIdsAndEmailAddress(groupIds, email);
                        }
                        break;


                    // Answers with the email returned by UpdateAndReturnEmail.
                    case "UpdateEmail":
                        {
                            Email email;
                            EmailMessageLibrary.GetUpdateEmailData(
                                incomingMessage.GetMessageElement(),
                                out email);

                            var updatedEmail = _facade.UpdateAndReturnEmail(email);

                            outgoingMessage = EmailMessageLibrary.CreateUpdateEmailAnswer(_serverId, incomingMessageId, updatedEmail);
                        }
                        break;

                    // Reads the email list of the default group for the given MS site id.
                    case "GetEmailsFromSite":
                        {
                            int id;
                            EmailMessageLibrary.GetGetEmailsFromSiteData(
                                incomingMessage.GetMessageElement(),
                                out id);

                            var emails = _facade.GetEmailListFromDefaultGroupByMsSiteId(id);

                            outgoingMessage = EmailMessageLibrary.CreateGetEmailsFromSiteAnswer(_serverId, incomingMessageId, emails, false);
                        }
                        break;

                    // limit and offset are nullable and passed through unchanged, so paging is
                    // left to the facade.
                    case "GetEmailListByGroupIdList":
                        {
                            List<int> groupIds;
                            int? limit,
                                offset;
                            EmailMessageLibrary.GetGetEmailListByGroupIdListData(
                                incomingMessage.GetMessageElement(),
                                out groupIds,
                                out limit,
                                out offset);

                            var emails = _facade.GetEmailListByGroupIdList(groupIds, limit, offset);

                            outgoingMessage = EmailMessageLibrary.CreateGetEmailListByGroupIdListAnswer(_serverId, incomingMessageId, emails);
                        }
                        break;

                    // Returns the emails with the requested ids.
                    case "GetEmailList":
                        {
                            List<int> ids;
                            EmailMessageLibrary.GetGetEmailListData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var emails = _facade.GetEmailList(ids);

                            outgoingMessage = EmailMessageLibrary.CreateGetEmailListAnswer(_serverId, incomingMessageId, emails);
                        }
                        break;

                    // Confirms an SMS subscription by guid, phone number, source and the MS group
                    // and site ids. The string.Empty initializers are replaced by the out
                    // parameters.
                    case "ConfirmSms":
                        {
                            var confirmationGuid = string.Empty;
                            var phoneNumber = string.Empty;
                            var source = string.Empty;
                            int msGroupId,
                                msSiteId;

                            SmsMessageLibrary.GetConfirmSmsData(incomingMessage.GetMessageElement(), out confirmationGuid, out phoneNumber, out source, out msGroupId, out msSiteId);
                            _facade.ConfirmSms(confirmationGuid, phoneNumber, source, msGroupId, msSiteId);
                        }
                        break;

                    // SMS counterpart of AddEmailToConfirm. Here the double opt-in values are
                    // strings, and two further integers, the no-kickout time and the
                    // email-not-editable value, are passed on.
                    case "AddSmsToConfirm":
                        {
                            var id = 0;
                            Sms sms = null;
                            var emailDoubleOptIn = string.Empty;
                            var smsDoubleOptIn = string.Empty;
                            int noKickoutTime,
                                emailNotEditable;
                            SmsMessageLibrary.GetAddSmsToConfirmData(incomingMessage.GetMessageElement(), out id, out sms, out emailDoubleOptIn, out smsDoubleOptIn, out noKickoutTime, out emailNotEditable);

                            _facade.AddSmsToConfirm(id, sms, emailDoubleOptIn, smsDoubleOptIn, noKickoutTime, emailNotEditable);
                        }
                        break;

                    // Calls the five-argument AddSmsToGroup overload, unlike the one-argument
                    // overload in the AddSmsToGroup case, and sends only the standard answer.
                    case "AddSmsToGroupByAlias":
                        {
                            var id = 0;
                            Sms sms;
                            var source = string.Empty;
                            int noKickoutTime;
                            int emailNotEditable;
                            SmsMessageLibrary.GetAddSmsToGroupByAliasData(incomingMessage.GetMessageElement(), out id, out sms, out source, out noKickoutTime, out emailNotEditable);

                            _facade.AddSmsToGroup(id, sms, source, noKickoutTime, emailNotEditable);
                        }
                        break;

                    // Uses the one-argument overload and returns its result in the answer.
                    case "AddSmsToGroup":
                        {
                            Sms sms;
                            SmsMessageLibrary.GetAddSmsToGroupData(incomingMessage.GetMessageElement(), out sms);

                            var addedSms = _facade.AddSmsToGroup(sms);

                            outgoingMessage = SmsMessageLibrary.CreateAddSmsToGroupAnswer(_serverId, incomingMessageId, addedSms);
                        }
                        break;

                    // Adds SMS entries to the group with the given id and returns what the facade
                    // reports as added.
                    case "AddSmsListToGroup":
                        {
                            var id = 0;
                            List<Sms> smsList;
                            SmsMessageLibrary.GetAddSmsListToGroupData(incomingMessage.GetMessageElement(), out id, out smsList);

                            var smsAdded = _facade.AddSmsListToGroup(id, smsList);

                            outgoingMessage = SmsMessageLibrary.CreateAddSmsListToGroupAnswer(_serverId, incomingMessageId, smsAdded);
                        }
                        break;

                    // The parser order (phone number, source, id) matches the facade's parameter
                    // order.
                    case "AddSmsToSite":
                        {
                            var phoneNumber = string.Empty;
                            var source = string.Empty;
                            var id = 0;
                            SmsMessageLibrary.GetAddSmsToSiteData(incomingMessage.GetMessageElement(), out phoneNumber, out source, out id);

                            _facade.AddSmsToSite(phoneNumber, source, id);
                        }
                        break;

                    // Passes the group ids, phone number, source and the two integer values to the
                    // alias-based delete.
                    case "DeleteSmsByGroupAliasAndPhoneNumber":
                        {
                            List<int> groupIds;
                            var phoneNumber = string.Empty;
                            var source = string.Empty;
                            int noKickoutTime;
                            int emailNotEditable;
                            SmsMessageLibrary.GetDeleteSmsFromGroupByPhoneNumberData(incomingMessage.GetMessageElement(), out groupIds, out phoneNumber, out source, out noKickoutTime, out emailNotEditable);

                            _facade.DeleteSmsByGroupAliasAndPhoneNumber(groupIds, phoneNumber, source, noKickoutTime, emailNotEditable);
                        }
                        break;

                    // Deletes SMS entries by id.
                    case "DeleteSmsList":
                        {
                            List<int> ids;
                            SmsMessageLibrary.GetDeleteSmsListData(incomingMessage.GetMessageElement(), out ids);

                            _facade.DeleteSmsList(ids);
                        }
                        break;

                    // Removes an SMS entry from a site by phone number and id, in the same order
                    // the parser returns them.
                    case "DeleteSmsBySiteId":
                        {
                            var phoneNumber = string.Empty;
                            var id = 0;
                            SmsMessageLibrary.GetDeleteSmsFromSiteData(incomingMessage.GetMessageElement(), out phoneNumber, out id);

                            _facade.DeleteSmsBySiteId(phoneNumber, id);
                        }
                        break;

                    // The parsed entries are handed over as one list in a single facade call.
                    case "DeleteSmsListByGroupIdAndPhoneNumber":
                        {
                            List<Sms> smsList;
                            SmsMessageLibrary.GetDeleteSmsListByGroupIdAndPhoneNumberData(incomingMessage.GetMessageElement(), out smsList);

                            _facade.DeleteSmsListByGroupIdAndPhoneNumber(smsList);
                        }
                        break;

                    // Answers with the SMS returned by the update.
                    case "UpdateSms":
                        {
                            Sms sms;
                            SmsMessageLibrary.GetUpdateSmsData(incomingMessage.GetMessageElement(), out sms);

                            var updatedSms = _facade.UpdateSms(sms);

                            outgoingMessage = SmsMessageLibrary.CreateUpdateSmsAnswer(_serverId, incomingMessageId, updatedSms);
                        }
                        break;

                    // Batch update; the answer carries the result list returned by the facade.
                    case "UpdateSmsListByGroupIdAndPhoneNumber":
                        {
                            List<Sms> smsList;
                            SmsMessageLibrary.GetUpdateSmsListByGroupIdAndPhoneNumberData(incomingMessage.GetMessageElement(), out smsList);

                            var updatedSms = _facade.UpdateSmsListByGroupIdAndPhoneNumber(smsList);

                            outgoingMessage = SmsMessageLibrary.CreateUpdateSmsListByGroupIdAndPhoneNumberAnswer(_serverId, incomingMessageId, updatedSms);
                        }
                        break;

                    // Reads the SMS list of the default group for the given MS site id, mirroring
                    // GetEmailsFromSite.
                    case "GetSmsListFromSite":
                        {
                            int id;
                            SmsMessageLibrary.GetSmsListFromSiteData(
                                incomingMessage.GetMessageElement(),
                                out id);

                            var smsList = _facade.GetSmsListFromDefaultGroupByMsSiteId(id);

                            outgoingMessage = SmsMessageLibrary.CreateGetSmsListFromSiteAnswer(_serverId, incomingMessageId, smsList, false);
                        }
                        break;

                    // Passes nullable limit and offset through unchanged, as in the email variant.
                    case "GetSmsListByGroupIdList":
                        {
                            List<int> groupIds;
                            int? limit,
                                offset;
                            SmsMessageLibrary.GetGetSmsListByGroupIdListData(
                                incomingMessage.GetMessageElement(),
                                out groupIds,
                                out limit,
                                out offset);

                            var smsList = _facade.GetSmsListByGroupIdList(groupIds, limit, offset);

                            outgoingMessage = SmsMessageLibrary.CreateGetSmsListByGroupIdListAnswer(_serverId, incomingMessageId, smsList);
                        }
                        break;

                    case "GetSmsList":
                        {
                            List<int> ids;
                            SmsMessageLibrary.GetGetSmsListData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var smsList = _facade.GetSmsList(ids);

                            outgoingMessage = SmsMessageLibrary.CreateGetSmsListAnswer(_serverId, incomingMessageId, smsList);
                        }
                        break;

                    // Returns the SMS accounts for the ids read from the message.
                    case "GetSmsAccounts":
                        {
                            List<int> ids;
                            SmsAccountMessageLibrary.GetGetSmsAccountListData(incomingMessage.GetXmlReader(), out ids);

                            var smsAccounts = _facade.GetSmsAccounts(ids);

                            outgoingMessage = SmsAccountMessageLibrary.CreateGetSmsAccountsAnswer(_serverId, incomingMessageId, smsAccounts);
                        }
                        break;

                    // Returns the SMS accounts of the domain with the given MS domain id.
                    case "GetSmsAccountsByMsDomainId":
                        {
                            int id;
                            SmsAccountMessageLibrary.GetGetSmsAccountsByMsDomainIdData(incomingMessage.GetXmlReader(), out id);

                            var sms = _facade.GetSmsAccountsByMsDomainId(id);

                            outgoingMessage = SmsAccountMessageLibrary.CreateGetSmsAccountsByMsDomainIdAnswer(_serverId, incomingMessageId, sms);
                        }
                        break;

                    // Applies the same empty-list guard and first-entry rule as CreateSmtpServer.
                    case "CreateSmsAccount":
                        {
                            List<SmsAccount> smsAccountistList;
                            SmsAccountMessageLibrary.GetSmsAccountData(incomingMessage.GetXmlReader(), out smsAccountistList);

                            if (smsAccountistList == null || smsAccountistList.Count <= 0) { break; }
                            var smsAccount = _facade.CreateSmsAccount(smsAccountistList[0]);

                            outgoingMessage = SmsAccountMessageLibrary.CreateCreateSmsAccountAnswer(_serverId, incomingMessageId, smsAccount);
                        }
                        break;

                    // Guarded the same way, through the domain-aware create.
                    case "CreateSmsAccountWithDomain":
                        {
                            List<SmsAccount> smsAccountistList;
                            SmsAccountMessageLibrary.GetSmsAccountData(incomingMessage.GetXmlReader(), out smsAccountistList);

                            if (smsAccountistList == null || smsAccountistList.Count <= 0) { break; }
                            var smsAccount = _facade.CreateSmsAccountWithDomain(smsAccountistList[0]);

                            outgoingMessage = SmsAccountMessageLibrary.CreateCreateSmsAccountWithDomainAnswer(_serverId, incomingMessageId, smsAccount);
                        }
                        break;

                    // Takes the first entry by index, as in UpdateSmtpServer; an empty list throws
                    // and is answered NOk.
                    case "UpdateSmsAccount":
                        {
                            List<SmsAccount> smsAccountistList;
                            SmsAccountMessageLibrary.GetSmsAccountData(incomingMessage.GetXmlReader(), out smsAccountistList);

                            var smsAccount = _facade.UpdateSmsAccount(smsAccountistList[0]);

                            outgoingMessage = SmsAccountMessageLibrary.CreateUpdateSmsAccountAnswer(_serverId, incomingMessageId, smsAccount);
                        }
                        break;

                    // Same first-entry handling, through the domain-aware update.
                    case "UpdateSmsAccountWithDomain":
                        {
                            List<SmsAccount> smsAccountistList;
                            SmsAccountMessageLibrary.GetSmsAccountData(incomingMessage.GetXmlReader(), out smsAccountistList);
                            var smsAccount = _facade.UpdateSmsAccountWithDomain(smsAccountistList[0]);
                            outgoingMessage = SmsAccountMessageLibrary.CreateUpdateSmsAccountWithDomainAnswer(_serverId, incomingMessageId, smsAccount);
                        }
                        break;

                    // Deletes SMS accounts by id.
                    case "DeleteSmsAccount":
                        {
                            List<int> ids;
                            SmsAccountMessageLibrary.GetDeleteSmsAccountData(incomingMessage.GetXmlReader(), out ids);

                            _facade.DeleteSmsAccount(ids);
                        }
                        break;

                    // Looks up one SMS account by name and returns it.
                    case "GetSmsAccount":
                        {
                            string smsAccountName;
                            SmsAccountMessageLibrary.GetGetSmsAccountData(incomingMessage.GetXmlReader(), out smsAccountName);

                            var sms = _facade.GetSmsAccountByName(smsAccountName);

                            outgoingMessage = SmsAccountMessageLibrary.CreateGetSmsAccountAnswer(_serverId, incomingMessageId, sms);
                        }
                        break;

                    // The same parser method name as in DeleteSmsAccount resolves here to the
                    // overload whose out parameter is a string name.
                    case "DeleteSmsAccountByName":
                        {
                            string smsAccountName;
                            SmsAccountMessageLibrary.GetDeleteSmsAccountData(incomingMessage.GetXmlReader(), out smsAccountName);

                            _facade.DeleteSmsAccountByName(smsAccountName);
                        }
                        break;

                    // Assigns the parsed SMS account to the parsed domain.
                    case "SetSmsAccountToDomain":
                        {
                            int smsAccountId,
                                domainId;
                            SmsAccountMessageLibrary.GetSetSmsAccountToDomainData(incomingMessage.GetXmlReader(), out smsAccountId, out domainId);

                            _facade.SetSmsAccountToDomain(smsAccountId, domainId);
                        }
                        break;

                    // Detaches the SMS account from the domain with the given id.
                    case "RemoveSmsAccountFromDomain":
                        {
                            int domainId;
                            SmsAccountMessageLibrary.GetRemoveSmsAccountToDomainData(incomingMessage.GetXmlReader(), out domainId);

                            _facade.RemoveSmsAccountFromDomain(domainId);
                        }
                        break;

                    // Creates the database without reading a payload. The standard answer reports
                    // Ok or the caught error.
                    case "CreateDb":
                        _facade.CreateDatabase();
                        break;

                    // Status and info text come back through out parameters and go into the
                    // answer.
                    case "GetDbStatus":
                        {
                            DbStatus status;
                            string statusInfo;
                            _facade.GetDbStatus(out status, out statusInfo);

                            outgoingMessage = DbMessageLibrary.CreateGetDbStatusAnswer(_serverId, incomingMessageId, status, statusInfo);
                        }
                        break;

                    // Built in a single expression; a facade failure is caught like any other.
                    case "GetDatabaseConnectionSettings":
                        outgoingMessage = ConfigurationMessageLibrary.CreateGetDatabaseConnectionSettingsAnswer(_serverId, incomingMessageId, _facade.GetDatabaseConnectionSettings());
                        break;

                    // Stores the parsed connection settings; no answer beyond the standard one.
                    case "UpdateDatabaseConnectionSettings":
                        {
                            DatabaseConnectionSettings databaseConnectionSettings;
                            ConfigurationMessageLibrary.GetUpdateDatabaseConnectionSettingsData(
                                incomingMessage.GetXmlReader(),
                                out databaseConnectionSettings);

                            _facade.UpdateDatabaseConnectionSettings(databaseConnectionSettings);
                        }
                        break;

                    // Answers with the file name returned by the export.
                    case "ExportDb":
                        {
                            var exportedDatabaseFileName = _facade.ExportDatabase();

                            outgoingMessage = DbMessageLibrary.CreateExportDbAnswer(_serverId, incomingMessageId, exportedDatabaseFileName);
                        }
                        break;

                    // The parser returns the import file name directly, and it is passed to the
                    // facade unchanged.
                    case "ImportDb":
                        {
                            var importFileName = DbMessageLibrary.GetImportDbData(
                                incomingMessage.GetXmlReader());

                            _facade.ImportDatabase(importFileName);
                        }
                        break;

                    // Collects event ids here: child elements whose name equals the event tag are
                    // read with GetId, and negative ids are discarded. Example: ids 5, -1 and 8
                    // give [5, 8]. An empty list still reaches GetEvents.
                    case "GetEvents":
                        {
                            var ids = incomingMessage
                                .GetMessageElement()
                                .Cast<XmlElement>()
                                .Where(xmlElement => xmlElement.Name == TagLibrary.EventTag)
                                .Select(xmlElement => MessageLibrary.GetId(xmlElement))
                                .Where(id => id >= 0)
                                .ToList();

                            var events = _facade.GetEvents(ids);

                            outgoingMessage = EventMessageLibrary.CreateGetEventsAnswer(_serverId, incomingMessageId, events);
                        }
                        break;

                    // Removes all events without reading a payload.
                    case "DeleteAllEvents":
                        {
                            _facade.DeleteAllEvents();
                        }
                        break;

                    // Answers with the configuration settings of the requested type.
                    case "GetConfigurationSettings":
                        {
                            ConfigurationType type;
                            ConfigurationMessageLibrary.GetGetConfigurationSettingsData(
                                incomingMessage.GetXmlReader(),
                                out type);

                            outgoingMessage = ConfigurationMessageLibrary.CreateGetConfigurationSettingsAnswer(_serverId, incomingMessageId, _facade.GetConfigurationSettings(type));
                        }
                        break;

                    // Stores the parsed configuration settings. _serverId keeps the name read at
                    // construction.
                    case "UpdateConfigurationSettings":
                        {
                            ConfigurationSettings configurationSettings;
                            ConfigurationMessageLibrary.GetUpdateConfigurationSettingsData(incomingMessage.GetXmlReader(), out configurationSettings);
                            _facade.UpdateConfigurationSettings(configurationSettings);
                        }
                        break;

                    // Answers with the current GIS settings, built inline.
                    case "GetGisSettings":
                        outgoingMessage = ConfigurationMessageLibrary.CreateGetGisSettingsAnswer(_serverId, incomingMessageId, _facade.GetGisSettings());
                        break;

                    // Stores the parsed GIS settings; only the standard answer follows.
                    case "UpdateGisSettings":
                        {
                            GisSettings gisSettings;

                            ConfigurationMessageLibrary.GetUpdateGisSettingsData(
                                incomingMessage.GetXmlReader(), out gisSettings);

                            _facade.UpdateGisSettings(gisSettings);
                        }
                        break;

                    // The version is reported only when the configuration, GlobalSettings and
                    // Version are all present. Otherwise no answer is built, and the standard Ok
                    // answer goes back without a version.
                    case "GetASEVersion":
                        {
                            var configuration = _facade.GetConfigurationSettings(ConfigurationType.All);

                            if (configuration != null && configuration.GlobalSettings != null &&
                                configuration.GlobalSettings.Version != null)
                            {
                                outgoingMessage = ConfigurationMessageLibrary.CreateGetAseVersionAnswer(
                                    _serverId,
                                    incomingMessageId,
                                    configuration.GlobalSettings.Version.ToString());
                            }
                        }
                        break;

                    // Passes true to GetAseStatus and answers Ok with no texts.
                    case "GetAseStatuses":
                        {
                            var statusInfo = _facade.GetAseStatus(true);
                            outgoingMessage = ConfigurationMessageLibrary.CreateGetAseStatusesAnswer(_serverId, incomingMessageId, AnswerResult.Ok, null, statusInfo);
                        }
                        break;

                    // Passes the parsed ASE servers to the facade.
                    case "UpdateASEServers":
                        {
                            List<AseServer> aseServers;
                            AseServerMessageLibrary.GetUpdateAseServersData(
                                incomingMessage.GetMessageElement(),
                                out aseServers);

                            _facade.UpdateAseServers(aseServers);
                        }
                        break;

                    // Returns the ASE servers for the requested ids.
                    case "GetASEServers":
                        {
                            IList<int> ids;
                            AseServerMessageLibrary.GetGetAseServersData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var aseServerList = _facade.GetAseServers(ids);

                            outgoingMessage = AseServerMessageLibrary.CreateGetAseServersAnswer(_serverId, incomingMessageId, aseServerList);
                        }
                        break;


                    // Passes the int-to-int dictionary from the parser to the facade unchanged.
                    case "AddMSServersToASEServer":
                        {
                            int aseServerId;
                            IDictionary<int, int> aseMsServers;
                            AseServerMessageLibrary.GetAddMsServersToAseServerData(
                                incomingMessage.GetMessageElement(),
                                out aseServerId,
                                out aseMsServers);

                            _facade.AddMsServersToAseServer(aseServerId, aseMsServers);
                        }
                        break;

                    // The ids arrive as a list of key-value pairs, so the same key can appear more
                    // than once, unlike the dictionary in the add case.
                    case "RemoveMSServersFromASEServers":
                        {
                            IList<KeyValuePair<int, int>> ids;
                            AseServerMessageLibrary.GetRemoveMsServersFromAseServersData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            _facade.RemoveMsServersFromAseServers(ids);
                        }
                        break;

                    // Removes the links for the given ASE server ids.
                    case "RemoveMSServersFromASEServersByASEServers":
                        {
                            IList<int> ids;
                            AseServerMessageLibrary.GetRemoveAseMsServersByAseServersData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            _facade.RemoveAseMsServersByAseServers(ids);
                        }
                        break;

                    // Removes the links for the given MS server ids.
                    case "RemoveMSServersFromASEServersByMSServer":
                        {
                            IList<int> ids;
                            AseServerMessageLibrary.GetRemoveAseMsServersByMsServersData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            _facade.RemoveAseMsServersByMsServers(ids);
                        }
                        break;

                    // Index updates for one ASE server, given as an int-to-int dictionary.
                    case "UpdateASEServersMSServersIndexes":
                        {
                            int aseServerId;
                            IDictionary<int, int> aseMsServerIndexes;
                            AseServerMessageLibrary.GetUpdateAseMsServersIndexesData(incomingMessage.GetMessageElement(), out aseServerId, out aseMsServerIndexes);

                            _facade.UpdateAseMsServersIndexes(aseServerId, aseMsServerIndexes);
                        }
                        break;

                    // Creates only the first parsed server. First throws on an empty list, and the
                    // catch answers NOk.
                    case "CreateMSServer":
                        {
                            List<MsServer> msServers;
                            MsServerMessageLibrary.GetCreateMsServersData(
                                incomingMessage.GetMessageElement(),
                                out msServers);


                            MsServer msServer = msServers.First();
                            var newMsServer = _facade.CreateMsServer(msServer);

                            outgoingMessage = MsServerMessageLibrary.CreateCreateMsServerAnswer(_serverId, incomingMessageId, newMsServer);
                        }
                        break;

                    // An empty id list ends the case with break before the facade call, which
                    // leaves the standard Ok answer.
                    case "DeleteMSServers":
                        {
                            IList<int> ids;
                            MsServerMessageLibrary.GetDeleteMsServersData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            if (ids.Count <= 0) { break; }

                            _facade.DeleteMsServers(ids);
                        }
                        break;

                    // Updates each parsed server separately; no answer beyond the standard one.
                    case "UpdateMSServer":
                        {
                            List<MsServer> msServerList;

                            MsServerMessageLibrary.GetUpdateMsServersData(incomingMessage.GetMessageElement(),
                                                                                   out msServerList);
                            foreach (MsServer msServer in msServerList)
                            {
                                _facade.UpdateMsServer(msServer);
                            }
                        }
                        break;

                    // Returns the MS servers for the requested ids.
                    case "GetMSServers":
                        {
                            IList<int> ids;
                            MsServerMessageLibrary.GetGetMsServersData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var msServerList = _facade.GetMsServers(ids);

                            outgoingMessage = MsServerMessageLibrary.CreateGetMsServersAnswer(_serverId, incomingMessageId, msServerList);
                        }
                        break;

                    // Returns the available MS servers for the given ids.
                    case "GetAvailableMSServers":
                        {
                            IList<int> ids;
                            MsServerMessageLibrary.GetGetAvailableMsServersData(incomingMessage.GetMessageElement(),
                                                                                         out ids);

                            var msServerList = _facade.GetAvailableMsServers(ids);

                            outgoingMessage = MsServerMessageLibrary.CreateGetAvailableMsServersAnswer(_serverId, incomingMessageId, msServerList);
                        }
                        break;

                    // Returns the MS servers assigned to the given ASE servers.
                    case "GetMSServersByASEServers":
                        {
                            IList<int> ids;
                            MsServerMessageLibrary.GetGetMsServersByAseServersData(incomingMessage.GetMessageElement(),
                                                                                            out ids);

                            var msServerList = _facade.GetMsServersByAseServers(ids);

                            outgoingMessage = MsServerMessageLibrary.CreateGetMsServersByAseServersAnswer(_serverId, incomingMessageId, msServerList);
                        }
                        break;

                    // Creates the first parsed template and answers with the id returned by the
                    // facade. An empty list makes First throw, which is answered NOk.
                    case "CreateTemplate":
                        {
                            List<Template> templates;
                            TemplateMessageLibrary.GetCreateTemplatesData(incomingMessage.GetMessageElement(), out templates);

                            Template template = templates.First();
                            var id = _facade.CreateTemplate(template);

                            outgoingMessage = TemplateMessageLibrary.CreateCreateTemplateAnswer(_serverId, incomingMessageId, id);
                        }
                        break;

                    // Same empty-list guard as DeleteMSServers.
                    case "DeleteTemplates":
                        {
                            IList<int> ids;
                            TemplateMessageLibrary.GetDeleteTemplatesData(incomingMessage.GetMessageElement(), out ids);

                            if (ids.Count <= 0) { break; }

                            _facade.DeleteTemplates(ids);
                        }
                        break;

                    // Updates each parsed template in turn; only the standard answer follows.
                    case "UpdateTemplate":
                        {
                            List<Template> templates;
                            TemplateMessageLibrary.GetUpdateTemplatesData(incomingMessage.GetMessageElement(), out templates);

                            foreach (Template template in templates)
                            {
                                _facade.UpdateTemplate(template);
                            }
                        }
                        break;

                    // Returns the templates for the requested ids.
                    case "GetTemplates":
                        {
                            IList<int> ids;
                            TemplateMessageLibrary.GetGetTemplatesData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var templateList = _facade.GetTemplates(ids);

                            outgoingMessage = TemplateMessageLibrary.CreateGetTemplatesAnswer(_serverId, incomingMessageId, templateList);
                        }
                        break;

                    // Returns the available templates for the given ids.
                    case "GetAvailableTemplatesTag":
                        {
                            IList<int> ids;
                            TemplateMessageLibrary.GetGetAvailableTemplatesData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var templateList = _facade.GetAvailableTemplates(ids);

                            outgoingMessage = TemplateMessageLibrary.CreateGetAvailableTemplatesAnswer(_serverId, incomingMessageId, templateList);
                        }
                        break;

                    // Returns the templates assigned to the given ASE servers.
                    case "GetTemplatesByASEServersTag":
                        {
                            IList<int> ids;
                            TemplateMessageLibrary.GetGetTemplatesByAseServersData(
                                incomingMessage.GetMessageElement(),
                                out ids);

                            var templateList = _facade.GetTemplatesByAseServers(ids);

                            outgoingMessage = TemplateMessageLibrary.CreateGetTemplatesByAseServersAnswer(_serverId, incomingMessageId, templateList);
                        }
                        break;

                    // Smartphone
                    case "UpdateSmartphone":
                        {
                            // The smartphones are read through the XML reader and each one is
                            // updated in turn.
                            List<Smartphone> smartphoneList;
                            SmartphoneMessageLibrary.GetUpdateSmartphoneData(incomingMessage.GetXmlReader(), out smartphoneList);

                            foreach (var smartphone in smartphoneList)
                            {
                                _facade.UpdateSmartphone(smartphone);
                            }
                        }
                        break;

                    case "AddSmartphoneToGroup":
                        {
                            Smartphone smartphone;
                            string phoneNumber;
                            List<int> ids;
                            SmartphoneMessageLibrary.GetAddSmartphoneToGroupData(
                                incomingMessage.GetXmlReader(),
                                out smartphone,
                                out phoneNumber,
                                out ids);

                            // The facade's result replaces the parsed smartphone, so the answer
                            // carries what the facade returned.
                            smartphone = _facade.AddSmartphoneToGroups(
                                    smartphone,
                                    phoneNumber,
                                    ids);

                            outgoingMessage = SmartphoneMessageLibrary.CreateAddSmartphoneToGroupAnswer(_serverId, incomingMessageId, smartphone);
                        }
                        break;

                    // Same replace-with-result pattern, with a site list instead of group ids.
                    case "UpdateSmartphoneToSite":
                        {
                            Smartphone smartphone;
                            string phoneNumber;
                            SiteList sites;
                            SmartphoneMessageLibrary.GetUpdateSmartphoneToSiteData(
                                incomingMessage.GetXmlReader(),
                                out smartphone,
                                out phoneNumber,
                                out sites);

                            smartphone = _facade.UpdateSmartphoneToSites(
                                smartphone,
                                phoneNumber,
                                sites);

                            outgoingMessage = SmartphoneMessageLibrary.CreateUpdateSmartphoneToSiteAnswer(_serverId, incomingMessageId, smartphone);
                        }
                        break;

                    case "AddSmartphoneListToGroups":
                        {
                            List<Smartphone> smartphones;
                            List<int> groupIds;
                            // The parser yields the group ids before the smartphone list, and the
                            // facade takes them in the other order.
                            SmartphoneMessageLibrary.GetAddSmartphoneListToGroupsData(
                                incomingMessage.GetXmlReader(),
                                out groupIds,
                                out smartphones);

                            smartphones = _facade.AddSmartphoneListToGroups(smartphones, groupIds);

                            outgoingMessage = SmartphoneMessageLibrary.CreateAddSmartphoneListToGroupsAnswer(_serverId, incomingMessageId, smartphones);
                        }
                        break;

                    case "DeleteSmartphone":
                        {
                            string phoneNumber;
                            SmartphoneMessageLibrary.GetDeleteSmartphoneData(
                                incomingMessage.GetXmlReader(),
                                out phoneNumber);

                            // Deletes the smartphone identified by its phone number.
                            _facade.DeleteSmartphone(phoneNumber);
                        }
                        break;

                    // Removes the listed smartphones from one group.
                    case "RemoveSmartphoneListFromGroup":
                        {
                            List<int> ids;
                            int groupId;
                            SmartphoneMessageLibrary.GetRemoveSmartphoneListFromGroupData(
                                incomingMessage.GetXmlReader(),
                                out ids,
                                out groupId);

                            _facade.RemoveSmartphoneListFromGroup(
                                ids,
                                groupId);
                        }
                        break;

                    // Answers with the location the facade reports as added.
                    case "UpdateSmartphoneGISInformation":
                        {
                            string phoneNumber;
                            LocationList locationList;
                            SmartphoneMessageLibrary.GetUpdateSmartphoneGisInformationData(
                                incomingMessage.GetXmlReader(),
                                out phoneNumber,
                                out locationList);

                            var addedLocation = _facade.UpdateSmartphoneGisInformation(
                                phoneNumber,
                                locationList);

                            outgoingMessage = SmartphoneMessageLibrary.CreateUpdateSmartphoneGisInformationAnswer(_serverId, incomingMessageId, addedLocation);
                        }
                        break;

                    // Paging and sorting options (sort type and ascending flag) go straight to the
                    // facade. The answer is fixed at Ok with null texts.
                    case "GetSmartphoneListByGroupIdList":
                        {
                            List<int> ids;
                            int? limit,
                                offset;
                            SmartphoneSortType smartphoneSortType;
                            bool isAscending;
                            SmartphoneMessageLibrary.GetGetSmartphoneListByGroupIdListData(
                                incomingMessage.GetXmlReader(),
                                out ids,
                                out limit,
                                out offset,
                                out smartphoneSortType,
                                out isAscending);

                            var smartphoneList = _facade.GetSmartphoneListByGroupIdList(
                                ids,
                                limit,
                                offset,
                                smartphoneSortType,
                                isAscending);
                            outgoingMessage = SmartphoneMessageLibrary.CreateGetSmartphoneListByGroupIdListAnswer(
                                _serverId,
                                incomingMessageId,
                                AnswerResult.Ok,
                                null,
                                smartphoneList);
                        }
                        break;

                    // The parser returns a typed message whose SendPushNotification part supplies
                    // the identifier, the payload and the production flag.
                    case "SendPushNotification":
                        {
                            var message = SmartphoneMessageLibrary.GetSendPushNotificationMessageData(incomingMessage.GetXmlReader());

                            _facade.SendPushNotification(
                                message.SendPushNotification.UniqueIdentifier,
                                message.SendPushNotification.Payload,
                                message.SendPushNotification.SendToProduction);
                        }
                        break;

                    // Uses the generic GetMessageData to deserialize the payload into a typed
                    // message. The answer is a typed object passed to CreateMessage, with
                    // MessageId and ServerId set here rather than by a library builder.
                    case "GetSmartphoneListBySmartphoneApp":
                        {
                            var message =
                                SmartphoneMessageLibrary
                                    .GetMessageData<GetSmartphoneListBySmartphoneAppMessage>(
                                        incomingMessage.GetXmlReader());

                            var smartphoneList = _facade.GetSmartphoneListBySmartphoneApp(
                                message.GetSmartphoneListBySmartphoneApp.SmartphoneAppName,
                                message.GetSmartphoneListBySmartphoneApp.StartIndex,
                                message.GetSmartphoneListBySmartphoneApp.Count,
                                message.GetSmartphoneListBySmartphoneApp.SmartphoneSortType,
                                message.GetSmartphoneListBySmartphoneApp.IsAscending);

                            outgoingMessage = SmartphoneMessageLibrary
                                .CreateMessage(
                                    new GetSmartphoneListBySmartphoneAppAnswer()
                                    {
                                        MessageId = incomingMessageId,
                                        ServerId = _serverId,
                                        SmartphoneList = smartphoneList
                                    });
                        }
                        break;
                    // Same typed-message pattern; the count is wrapped in a data object inside the
                    // answer.
                    case "GetSmartphoneCountByApp":
                        {
                            var message =
                                SmartphoneMessageLibrary
                                    .GetMessageData<GetSmartphoneCountByAppMessage>(
                                        incomingMessage.GetXmlReader());

                            var count = _facade.GetSmartphoneCountByApp(
                                message.GetSmartphoneCountByApp.SmartphoneAppName);

                            outgoingMessage = SmartphoneMessageLibrary
                                .CreateMessage(
                                    new GetSmartphoneCountByAppAnswer()
                                    {
                                        MessageId = incomingMessageId,
                                        ServerId = _serverId,
                                        GetSmartphoneCountByApp = new GetSmartphoneCountByAppData()
                                        {
                                            Count = count
                                        }
                                    });
                        }
                        break;
                    // Typed message again. Only the id list is passed on, and the standard answer
                    // follows.
                    case "DeleteSmartphoneList":
                        {
                            var message =
                                SmartphoneMessageLibrary
                                    .GetMessageData<DeleteSmartphoneListMessage>(
                                        incomingMessage.GetXmlReader());

                            _facade.DeleteSmartphoneList(message.DeleteSmartphoneList.SmartphoneIdList);
                        }
                        break;

                    // SmartphoneApp
                    case "CreateSmartphoneApp":
                    {
                        List<SmartphoneApp> smartphoneAppList;
                        SmartphoneAppMessageLibrary.GetSmartphoneAppData(
                            incomingMessage.GetXmlReader(), out smartphoneAppList);

                        // Guarded like the SMTP creates, but with an if instead of break. An
                        // absent or empty list builds no answer, and the standard Ok answer
                        // follows.
                        if (smartphoneAppList != null && smartphoneAppList.Count > 0)
                        {
                            var smartphoneApp = _facade.CreateSmartphoneApp(smartphoneAppList[0]);

                            outgoingMessage = SmartphoneAppMessageLibrary.CreateCreateSmartphoneAppMessage(_serverId,
                                incomingMessageId, smartphoneApp);
                        }
                    }
                    break;

                    // Deletes smartphone apps by id.
                    case "DeleteSmartphoneApps":
                    {
                        List<int> ids;
                        SmartphoneAppMessageLibrary.GetDeleteSmartphoneAppsData(
                            incomingMessage.GetXmlReader(), out ids);

                        _facade.DeleteSmartphoneApp(
                            ids);
                    }
                    break;

                    // Returns the smartphone apps for the requested ids with a fixed Ok result.
                    case "GetSmartphoneAppList":
                    {
                        List<int> ids;
                        SmartphoneAppMessageLibrary.GetGetSmartphoneAppListData(incomingMessage.GetXmlReader(),
                            out ids);

                        var smartphoneApps = _facade.GetSmartphoneApps(ids);

                        outgoingMessage = SmartphoneAppMessageLibrary.CreateGetSmartphoneAppListAnswer(
                            _serverId, incomingMessageId, AnswerResult.Ok, null, smartphoneApps);
                    }
                    break;

                    case "UpdateSmartphoneApp":
                    {
                        List<SmartphoneApp> smartphoneAppList;
                        SmartphoneAppMessageLibrary.GetSmartphoneAppData(incomingMessage.GetXmlReader(),
                            out smartphoneAppList);

                        // ToList forces each update to run here. Without it, Select would be
                        // deferred and the updates would run only when the answer builder
                        // enumerated the sequence.
                        var smartphoneAppListResult = smartphoneAppList.Select(app => _facade.UpdateSmartphoneApp(app)).ToList();

                        outgoingMessage = SmartphoneAppMessageLibrary.CreateUpdateSmartphoneAppListAnswer(
                            _serverId, incomingMessageId, smartphoneAppListResult);
                    }
                    break;

                    // Looks up one smartphone app by its unique name.
                    case "GetSmartphoneApp":
                    {
                        string smartphoneAppName;
                        SmartphoneAppMessageLibrary.GetGetSmartphoneAppData(
                            incomingMessage.GetXmlReader(), out smartphoneAppName);

                        var smartphoneApp = _facade.GetSmartphoneAppByUniqueAppName(smartphoneAppName);

                        outgoingMessage = SmartphoneAppMessageLibrary.CreateGetSmartphoneAppAnswer(
                            _serverId, incomingMessageId, smartphoneApp);
                    }
                    break;

                    // Deletes by unique app name and answers with an explicit delete answer rather
                    // than the standard one.
                    case "DeleteSmartphoneApp":
                    {
                        string smartphoneAppName;
                        SmartphoneAppMessageLibrary.GetDeleteSmartphoneAppData(incomingMessage.GetXmlReader(),
                            out smartphoneAppName);

                        _facade.DeleteSmartphoneAppByUniqueAppName(smartphoneAppName);

                        outgoingMessage = SmartphoneAppMessageLibrary.CreateDeleteSmartphoneAppAnswer(
                            _serverId, incomingMessageId);
                    }
                    break;

                    // SocialMediaApp
                    case "CreateSocialMediaApp":
                    {
                        List<SocialMediaApp> socialMediaAppList;
                        SocialMediaAppMessageLibrary.GetSocialMediaAppData(
                            incomingMessage.GetXmlReader(), out socialMediaAppList);

                        // Takes the first entry by index, unlike the guarded CreateSmartphoneApp;
                        // an empty list throws and is answered NOk.
                        var socialMediaApp = _facade.CreateSocialMediaApp(socialMediaAppList[0]);

                        outgoingMessage = SocialMediaAppMessageLibrary.CreateCreateSocialMediaAppMessage(_serverId,
                            incomingMessageId, socialMediaApp);
                    }
                    break;

                    // Deletes social media apps by id.
                    case "DeleteSocialMediaApps":
                    {
                        List<int> ids;
                        SocialMediaAppMessageLibrary.GetDeleteSocialMediaAppsData(
                            incomingMessage.GetXmlReader(), out ids);

                        _facade.DeleteSocialMediaApp(
                            ids);
                    }
                    break;


                    // Returns the social media apps for the requested ids.
                    case "GetSocialMediaAppList":
                    {
                        List<int> ids;
                        SocialMediaAppMessageLibrary.GetGetSocialMediaAppListData(incomingMessage.GetXmlReader(),
                            out ids);

                        var socialMediaApps = _facade.GetSocialMediaApps(ids);

                        outgoingMessage = SocialMediaAppMessageLibrary.CreateGetSocialMediaAppListAnswer(
                            _serverId, incomingMessageId, socialMediaApps);
                    }
                    break;

                    // Loop form of the Select used for smartphone apps; the results keep input
                    // order.
                    case "UpdateSocialMediaApp":
                    {
                        List<SocialMediaApp> socialMediaAppList;
                        SocialMediaAppMessageLibrary.GetSocialMediaAppData(incomingMessage.GetXmlReader(),
                            out socialMediaAppList);

                        var socialMediaAppAnswerList = new List<SocialMediaApp>();
                        foreach (var socialMediaApp in socialMediaAppList)
                        {
                            socialMediaAppAnswerList.Add(_facade.UpdateSocialMediaApp(socialMediaApp));
                        }

                        outgoingMessage = SocialMediaAppMessageLibrary.CreateUpdateSocialMediaAppAnswer(
                            _serverId, incomingMessageId, socialMediaAppAnswerList);
                    }
                    break;

                    // Looks up one social media app by its unique name.
                    case "GetSocialMediaApp":
                    {
                        string socialMediaAppName;
                        SocialMediaAppMessageLibrary.GetGetSocialMediaAppData(
                            incomingMessage.GetXmlReader(), out socialMediaAppName);

                        var socialMediaApp = _facade.GetSocialMediaAppByUniqueAppName(socialMediaAppName);

                        outgoingMessage = SocialMediaAppMessageLibrary.CreateGetSocialMediaAppAnswer(
                            _serverId, incomingMessageId, socialMediaApp);
                    }
                    break;

                    // Deletes by unique name and answers with an explicit delete answer.
                    case "DeleteSocialMediaApp":
                    {
                        string socialMediaAppName;
                        SocialMediaAppMessageLibrary.GetDeleteSocialMediaAppData(incomingMessage.GetXmlReader(),
                            out socialMediaAppName);

                        _facade.DeleteSocialMediaAppByUniqueAppName(socialMediaAppName);

                        outgoingMessage = SocialMediaAppMessageLibrary.CreateDeleteSocialMediaAppAnswer(
                            _serverId, incomingMessageId);
                    }
                    break;

                    //SocialMediaAccount

                    case "AddSocialMediaAccountListToGroups":
                    {
                        List<SocialMediaAccount> socialMediaAccounts;
                        List<int> groupIds;
                        // The parser yields group ids before accounts. The facade's result
                        // replaces the parsed list before the answer is built.
                        SocialMediaAccountMessageLibrary.GetAddSocialMediaAccountListToGroupsData(
                            incomingMessage.GetXmlReader(),
                            out groupIds,
                            out socialMediaAccounts);

                        socialMediaAccounts = _facade.AddSocialMediaAccountListToGroups(socialMediaAccounts, groupIds);

                        outgoingMessage =
                            SocialMediaAccountMessageLibrary.CreateAddSocialMediaAccountListToGroupsAnswer(
                                _serverId,
                                incomingMessageId, socialMediaAccounts);
                    }
                    break;

                    // Removes the listed accounts from one group.
                    case "RemoveSocialMediaAccountListFromGroup":
                    {
                        List<int> ids;
                        int groupId;
                        SocialMediaAccountMessageLibrary.GetRemoveSocialMediaAccountListFromGroupData(
                            incomingMessage.GetXmlReader(),
                            out ids,
                            out groupId);

                        _facade.RemoveSocialMediaAccountListFromGroup(
                            ids,
                            groupId);
                    }
                    break;

                    // Same paging passthrough as for the email lists; the answer is fixed at Ok
                    // with null texts.
                    case "GetSocialMediaAccountListByGroupIdList":
                    {
                        List<int> ids;
                        int? limit,
                            offset;
                        SocialMediaAccountMessageLibrary.GetGetSocialMediaAccountListByGroupIdListData(
                            incomingMessage.GetXmlReader(),
                            out ids,
                            out limit,
                            out offset);

                        var socialMediaAccounts = _facade.GetSocialMediaAccountListByGroupIdList(ids, limit, offset);
                        outgoingMessage =
                            SocialMediaAccountMessageLibrary.CreateGetSocialMediaAccountListByGroupIdListAnswer(
                                _serverId,
                                incomingMessageId,
                                AnswerResult.Ok,
                                null,
                                socialMediaAccounts);
                    }
                    break;

                    // Hands the batch update to the facade in a single call.
                    case "UpdateSocialMediaAccount":
                    {
                        List<SocialMediaAccount> updatedAccounts;
                        SocialMediaAccountMessageLibrary.GetUpdateSocialMediaAccountData(
                            incomingMessage.GetXmlReader(), out updatedAccounts);

                        var updatedLists = _facade.UpdateSocialMediaAccounts(updatedAccounts);

                        outgoingMessage = SocialMediaAccountMessageLibrary.CreateUpdateSocialMediaAccountMessage(
                            _serverId, incomingMessageId, updatedLists);
                    }
                    break;

                    // The facade's result replaces the parsed account before the answer is built.
                    case "UpdateSocialMediaAccountToSite":
                    {
                        SocialMediaAccount socialMediaAccount;
                        SiteList sites;
                        SocialMediaAccountMessageLibrary.GetUpdateSocialMediaAccountToSiteData(
                            incomingMessage.GetXmlReader(),
                            out socialMediaAccount,
                            out sites);

                        socialMediaAccount = _facade.UpdateSocialMediaAccountToSites(
                            socialMediaAccount,
                            sites);

                        outgoingMessage = SocialMediaAccountMessageLibrary.CreateUpdateSocialMediaAccountToSiteAnswer(
                            _serverId,
                            incomingMessageId, socialMediaAccount);
                    }
                    break;

                    // GisInformationObject
                    case "GetGisInformationObjectListByKind":
                        // These locals are declared without a brace block, so they belong to the
                        // scope of the whole switch block; no other case section can declare the
                        // same names.
                        OutputType gisInformationObjectKind;
                        List<int> gisInformationObjectIds;
                        GisInformationObjectMessageLibrary.GetGetGisInformationObjectListByKindData(
                            incomingMessage.GetXmlReader(),
                            out gisInformationObjectKind,
                            out gisInformationObjectIds);

                        var gisInformationObjectList = _facade.GetGisInformationObjectListByKind(
                            gisInformationObjectKind,
                            gisInformationObjectIds);

                        outgoingMessage = GisInformationObjectMessageLibrary.CreateGetGisInformationObjectListByKindAnswer(
                            _serverId, incomingMessageId, gisInformationObjectList);
                        break;

                    //DomainEmailSettings
                    case "CreateDomainEmailSettings":
                    {
                        // The single created settings object is wrapped in a one-element list for
                        // the answer builder.
                        DomainEmailSettings domainEmailSettings;
                        DomainEmailSettingsMessageLibrary.GetCreateDomainEmailSettingsData(
                            incomingMessage.GetXmlReader(), out domainEmailSettings);

                        domainEmailSettings = _facade.CreateDomainEmailSettings(domainEmailSettings);

                        outgoingMessage =
                            DomainEmailSettingsMessageLibrary.CreateCreateDomainEmailSettingsMessage(
                                _serverId, incomingMessageId, new List<DomainEmailSettings> { domainEmailSettings });
                    }
                    break;

                    // Deletes domain email settings by id.
                    case "DeleteDomainEmailSettingsList":
                    {
                        List<int> ids;
                        DomainEmailSettingsMessageLibrary.GetDeleteDomainEmailSettingssData(incomingMessage.GetXmlReader(),
                            out ids);

                        _facade.DeleteDomainEmailSettingsList(ids);
                    }
                    break;

                    // Returns the settings for the requested ids with a fixed Ok result.
                    case "GetDomainEmailSettingsList":
                    {
                        List<int> ids;
                        DomainEmailSettingsMessageLibrary.GetGetDomainEmailSettingsListData(
                            incomingMessage.GetXmlReader(), out ids);

                        var emailSettingsList = _facade.GetDomainEmailSettingsList(ids);

                        outgoingMessage =
                            DomainEmailSettingsMessageLibrary.CreateGetDomainEmailSettingsListAnswer(
                                _serverId, incomingMessageId, AnswerResult.Ok, null, emailSettingsList);
                    }
                    break;

                    // Updates each entry separately and answers with the returned objects in input
                    // order.
                    case "UpdateDomainEmailSettings":
                    {
                        List<DomainEmailSettings> domainEmailSettings;
                        DomainEmailSettingsMessageLibrary.GetUpdateDomainEmailSettingsData(
                            incomingMessage.GetXmlReader(), out domainEmailSettings);

                        var domainEmailSettingsAnswerList = new List<DomainEmailSettings>();
                        foreach (var domainEmailSetting in domainEmailSettings)
                        {
                            domainEmailSettingsAnswerList.Add(
                                _facade.UpdateDomainEmailSettings(domainEmailSetting));
                        }

                        outgoingMessage =
                            DomainEmailSettingsMessageLibrary.CreateUpdateDomainEmailSettingsAnswer(
                                _serverId, incomingMessageId, domainEmailSettingsAnswerList);
                    }
                    break;

                    #endregion Messages

                    // An unmatched type gets an unknown-message answer. Since outgoingMessage is
                    // then non-null, that answer is sent instead of the standard one.
                    default:
                        outgoingMessage = Message.CreateUnknownMessageAnswer(
                            _serverId,
                            incomingMessageId);
                        break;
                }
            }
            catch (Exception e)
            {
                // An answer built before the failure, as for an earlier alert of the message, is
                // not sent; the failure is.
                outgoingMessage = null;
                // The failure overrides any Ok result. The exception message joins texts gathered
                // before it, so an Alert batch can report both a domain miss and the exception.
                answerResult = AnswerResult.NOk;

                if (answerText == null)
                {
                    answerText = new List<string>();
                }
                answerText.Add(e.Message);

                // The full exception is logged, while the reply carries only e.Message.
                Logger.LogException(e);
            }

            // Skipped for the null type and for SiteListChanged, the two cases that clear the
            // flag.
            if (reconfigureServer)
            {
                if (outgoingMessage == null)
                {
                    // Fallback for cases that built no answer and for failures. It repeats the
                    // incoming type and carries the accumulated result and texts. Example:
                    // EmailMessage with an unresolved domain yields NOk with one text.
                    outgoingMessage = new StandardAnswerMessage(_serverId, incomingMessageId, incomingMessage.MessageType, answerResult, answerText);
                }

                // The reply goes out through the same processor that delivered the message.
                _messageProcessor.Send(outgoingMessage);
            }

            // Runs after the reply step, also when no reply was sent. It sits outside the try, so
            // an exception here or from Send propagates to whoever raised MessageReceived.
            _facade.SendIpEndPointsChanged();
        }

        #endregion Message Processing

        #endregion Private Function

    }
}
