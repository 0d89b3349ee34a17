/*
 * Listens to a MessageProcessor, replies to incoming messages and turns template-list
 * notifications into a .NET event. The constructor subscribes to the processor's MessageReceived
 * event and Dispose unsubscribes, so messages reach ProcessMessage only between those two calls.
 * ProcessMessage switches on the message type: a template-list notification is acknowledged,
 * parsed and raised as TemplateListChanged; a fixed set of other types, and a null type, is
 * dropped silently; any other type gets an unknown-message answer. The same processor both
 * delivers requests and carries every answer back, stamped with this client's server id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;
using Group = Cylerio.ASE.DataModel.DataObject.Group;

namespace Cylerio.ASE.CommunicationLibrary.Incoming
{
    /// <summary>
    /// Not sealed, and the processor field is protected, so a derived class can reach the same
    /// processor that delivers messages and sends answers.
    /// </summary>
    public class BaseIncomingMessagesClient : IIncomingMethodsFacade
    {
        /// <summary>
        /// Set once in the constructor and passed as the sender id into every answer this client
        /// builds, both the template acknowledgement and the unknown-message answer.
        /// </summary>
        private readonly string _serverId;
        /// <summary>
        /// Used both as the source of incoming messages, through its MessageReceived event, and as
        /// the channel for outgoing answers through Send.
        /// </summary>
        protected MessageProcessor _messageProcessor;

        #region events

        #region events GroupChanged

        public event EventHandler<DataModel.EventArgs.ListChangedEventArgs<Group>> GroupListChanged;

        #endregion

        #region events TemplateListChanged

        /// <summary>
        /// Raised once for each template-list notification, after its acknowledgement has been
        /// sent, with the parsed template list and change kind.
        /// </summary>
        public event EventHandler<DataModel.EventArgs.ListChangedEventArgs<Template>> TemplateListChanged;

        #endregion

        #endregion


        #region Constructors

        /// <summary>
        /// Subscribing here means the processor holds a reference to this client until Dispose is
        /// called. A null messageProcessor makes the subscription throw NullReferenceException, so
        /// no client is built.
        /// </summary>
        public BaseIncomingMessagesClient(MessageProcessor messageProcessor, string serverId)
        {
            _messageProcessor = messageProcessor;
            _serverId = serverId;
            _messageProcessor.MessageReceived += TcpClient_MessageReceived;
        }

        #endregion

        #region Public

        #region public dispose

        /// <summary>
        /// Only detaches the handler and leaves the processor itself open. Calling it twice does no
        /// harm, since removing a handler that is no longer attached leaves the event unchanged.
        /// </summary>
        public void Dispose()
        {
            _messageProcessor.MessageReceived -= TcpClient_MessageReceived;
        }

        #endregion

        #endregion

        #region Private

        #region private ProcessMessage

        /// <summary>
        /// The null check skips the call when nothing is subscribed. Handlers run synchronously on
        /// the thread that raised MessageReceived, and an exception from a handler is caught and
        /// logged by ProcessMessage.
        /// </summary>
        private void OnTemplateListChanged(DataModel.EventArgs.ListChangedEventArgs<Template> args)
        {
            if (TemplateListChanged != null)
                TemplateListChanged(this, args);
        }

        #region private ProcessMessage

        /// <summary>
        /// Adapts the processor's event signature to ProcessMessage and ignores the sender
        /// argument.
        /// </summary>
        private void TcpClient_MessageReceived(object sender, ItemEventArgs<Message> e1)
        {
            ProcessMessage(e1.Item);
        }

        /// <summary>
        /// All work sits inside one try block, so a failure while reading, parsing, sending or in a
        /// subscriber is logged and swallowed and never reaches the code that raised
        /// MessageReceived. A null message fails on its first property read and is only logged.
        /// </summary>
        private void ProcessMessage(Message message)
        {
            try
            {
                // Read once up front because each answer echoes this id, which lets the sender
                // pair the reply with its request.
                string messageId = message.MessageId;
                switch (message.MessageType)
                {
                    #region Group

                    #region TemplateListChanged

                    case TemplateMessageLibrary.TemplateListChangedTag:
                        {
                            // The acknowledgement goes out before the payload is parsed, so the
                            // sender still receives it even when parsing or a subscriber throws
                            // afterwards.
                            Message answer = TemplateMessageLibrary.CreateTemplateListChangedAnswer(_serverId, messageId);
                            _messageProcessor.Send(answer);
                            List<Template> list;
                            ListChangedType listChangedType;
                            // Fills the list and the change kind from the message element through
                            // out parameters, and the event arguments are built from these two
                            // values.
                            TemplateMessageLibrary.GetTemplateListChangedData(message.GetMessageElement(), out list, out listChangedType);
                            OnTemplateListChanged(new DataModel.EventArgs.ListChangedEventArgs<Template>(list, listChangedType));
                            break;
                        }
                    #endregion

                    #endregion

                    #region Ignored

                    // A null type lands here and is dropped without reply, not in default, so a
                    // message missing its type never gets an unknown-message answer.
                    case null:
                    // Every type listed here is accepted without any action or reply. Removing a
                    // type from this list makes it fall through to default, which then sends the
                    // sender an unknown-message answer. TemplateMessageLibrary.TemplateListChangedTag must stay
                    // distinct from these strings, because duplicate case labels do not compile.
                    case "StatusRequest":
                    case "Alert":
                    case "GetStatus":
                    case "ASSiteListChanged":
                    case "SynchronizeWithMS":
                    case "DeleteAllAlerts":
                    case "AddGisInformationToAlert":
                    case "UpdateDomain":
                    case "GetDomains":
                    case "GetSites":
                    case "GetSitesBySiteIds":
                    case "UpdateSite":
                    case "GetAvailableSites":
                    case "GetGroups":
                    case "GetGroupsByMsDomainIds":
                    case "GetGroupsByMsSiteIds":
                    case "CreateGroup":
                    case "CreateGroupAndAddToSiteByMsSiteId":
                    case "UpdateGroup":
                    case "DeleteGroup":
                    case "GetAvailableGroups":
                    case "GetAvailableGroupsByMsSiteId":
                    case "AddGroupsToSite":
                    case "AddGroupsToSiteByMsSiteIds":
                    case "RemoveGroupsFromSite":
                    case "RemoveGroupsFromSiteByMsSiteIds":
                    case "GetSmtpServers":
                    case "CreateSmtpServer":
                    case "UpdateSmtpServer":
                    case "DeleteSmtpServer":
                    case "GetAvailableSmtpServers":
                    case "AddSmtpServerToDomain":
                    case "RemoveSmtpServerFromDomain":
                    case "ConfirmEmail":
                    case "AddEmailToConfirm":
                    case "AddEmailToGroupByAliasTag":
                    case "AddEmailListToGroup":
                    case "AddEmailToSite":
                    case "DeleteEmails":
                    case "DeleteEmailByGroupAliasesAndEmailAddress":
                    case "DeleteEmailBySiteId":
                    case "DeleteEmailByGroupIdsAndEmailAddress":
                    case "UpdateEmail":
                    case "GetEmailsFromSite":
                    case "GetEmailListByGroupIdList":
                    case "ConfirmSms":
                    case "AddSmsToConfirm":
                    case "AddSmsToGroupByAlias":
                    case "AddSmsListToGroup":
                    case "AddSmsToSite":
                    case "DeleteSmsByGroupAliasAndPhoneNumber":
                    case "DeleteSmsList":
                    case "DeleteSmsBySiteId":
                    case "UpdateSms":
                    case "DeleteSmsListByGroupIdAndPhoneNumber":
                    case "UpdateSmsListByGroupIdAndPhoneNumber":
                    case "GetSmsListFromSite":
                    case "GetSmsListByGroupIdList":
                    case "GetSmsAccounts":
                    case "GetSmsAccountsByMsDomainId":
                    case "GetSmsAccount":
                    case "CreateSmsAccount":
                    case "UpdateSmsAccount":
                    case "DeleteSmsAccount":
                    case "DeleteSmsAccountByName":
                    case "SetSmsAccountToDomain":
                    case "RemoveSmsAccountFromDomain":
                    case "UpdateASEServers":
                    case "GetASEServers":
                    case "AddMSServersToASEServer":
                    case "RemoveMSServersFromASEServers":
                    case "RemoveMSServersFromASEServersByASEServers":
                    case "RemoveMSServersFromASEServersByMSServer":
                    case "UpdateASEServersMSServersIndexes":
                    case "AddTemplatesToASEServer":
                    case "RemoveTemplatesFromASEServers":
                    case "RemoveTemplatesFromASEServersByASEServers":
                    case "RemoveTemplatesFromASEServersByMSServers":
                    case "CreateMSServer":
                    case "DeleteMSServers":
                    case "UpdateMSServer":
                    case "GetMSServers":
                    case "GetAvailableMSServers":
                    case "GetMSServersByASEServers":
                    case "CreateTemplate":
                    case "DeleteTemplates":
                    case "UpdateTemplate":
                    case "GetTemplates":
                    case "GetAvailableTemplatesTag":
                    case "GetTemplatesByASEServersTag":
                    case "GetEvents":
                    case "DeleteAllEvents":
                    case "CreateDb":
                    case "GetDbStatus":
                    case "GetConfigurationSettings":
                    case "UpdateConfigurationSettings":
                    case "GetDatabaseConnectionSettings":
                    case "UpdateDatabaseConnectionSettings":
                    case "GetGisSettings":
                    case "UpdateGisSettings":
                    case "GetASEVersion":
                    case "GetAseStatuses":
                    case "AddSmartphoneListToGroups":
                    case "AddSmartphoneToGroup":
                    case "UpdateSmartphoneToSite":
                    case "RemoveSmartphoneListFromGroup":
                    case "DeleteSmartphone":
                    case "GetSmartphoneListByGroupIdList":
                    case "UpdateSmartphoneGISInformation":
                    case "UpdateSmartphone":
                    case "CreateSmartphoneApp":
                    case "DeleteSmartphoneApps":
                    case "GetSmartphoneAppList":
                    case "UpdateSmartphoneApp":
                    case "GetSmartphoneApp":
                    case "DeleteSmartphoneApp":
                    case "CreateSocialMediaApp":
                    case "DeleteSocialMediaApps":
                    case "GetSocialMediaAppList":
                    case "UpdateSocialMediaApp":
                    case "AddSocialMediaAccountListToGroups":
                    case "GetSocialMediaAccountListByGroupIdList":
                    case "RemoveSocialMediaAccountListFromGroup":
                    case "UpdateSocialMediaAccount":
                    case "UpdateSocialMediaAccountToSite":
                    case "GetGisInformationObjectListByKind":
                    case "CreateDomainEmailSettings":
                    case "DeleteDomainEmailSettingsList":
                    case "GetDomainEmailSettingsList":
                    case "UpdateDomainEmailSettings":
                        break;

                    #endregion

                    #region Other

                    // Catches every type not listed above. For example, a message of type "Foo"
                    // with id "42" gets an unknown-message answer built from this client's server
                    // id and id "42".
                    default:
                        {
                            Message answer = Message.CreateUnknownMessageAnswer(_serverId, messageId);
                            // If Send throws, the catch below logs the error and no answer reaches
                            // the sender.
                            _messageProcessor.Send(answer);  
                            break;
                        }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // Logs and carries on. Any answer already sent for this message stays sent, and no
                // error reply follows it.
                Logger.LogException(ex);
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
