/*
 * Sends every request this client can make to the server as one synchronous round trip. Each
 * method asks a static message library to build an outgoing Message carrying the stored server id
 * and a new message id. It hands that Message to the shared MessageProcessor and returns the raw
 * answer, its XmlMessage string, a success flag, or objects read from the answer. Most methods
 * catch exceptions, log them and return null, false or -1. Methods without a try block let
 * exceptions reach the caller. Only the status request skips waiting for an answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.CommonLibrary.Database;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.Alerts.Location;
using Message = Cylerio.ASE.DataModel.Communication.Message;
using Email = Cylerio.ASE.DataModel.Emails.Email;


namespace Cylerio.ASE.CommunicationLibrary.Outgoing
{
    /// <summary>
    /// Holds no state besides the two constructor arguments, so one instance serves every region
    /// below. Callers get null in two cases that look the same: the processor returned no answer,
    /// or an exception was caught and logged. Methods returning bool never look inside the answer,
    /// so true only means some answer object came back.
    /// </summary>
    public class BaseOutgoingMessagesClient
    {
        /// <summary>
        /// Passed as the first argument to every message builder and set on the object-initialized
        /// smartphone messages, so every request from this instance carries the same server id for
        /// its whole lifetime.
        /// </summary>
        private readonly string _serverId;
        /// <summary>
        /// The only channel to the server: every method sends through it, so its connection state
        /// decides whether any call here gets an answer.
        /// </summary>
        private readonly MessageProcessor _messageProcessor;


        /// <summary>
        /// Stores both arguments without checking them. A null processor only shows up as a
        /// NullReferenceException at the first call; the try-wrapped methods log it and turn it
        /// into null or false, and the others throw it to the caller.
        /// </summary>
        public BaseOutgoingMessagesClient(MessageProcessor messageProcessor, string serverId)
        {
            _messageProcessor = messageProcessor;
            _serverId = serverId;
        }

        #region Domain
        /// <summary>
        /// Has no try block, so a failure while building or sending reaches the caller instead of
        /// being logged. The answer is returned as received, including null.
        /// </summary>
        public Message UpdateDomain(Domain domain)
        {
            // A new id is generated on every call, so sending the same domain twice still produces
            // two distinct messages.
            string messageId = Message.GenerateMessageId();
            Message messageToSend = DomainMessageLibrary.CreateUpdateDomainMessage(_serverId, messageId, domain);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Returns the domain list that DomainMessageLibrary.GetGetDomainsAnswerData reads from the
        /// answer. Null means either no answer or a logged exception, and the caller cannot tell
        /// the two apart.
        /// </summary>
        public List<Domain> GetDomains(IList<int> list)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DomainMessageLibrary.CreateGetDomainsMessage(_serverId, messageId, list);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    // The answer is read as a stream through GetXmlReader rather than through
                    // GetMessageElement, which the list-returning methods further down use.
                    return DomainMessageLibrary.GetGetDomainsAnswerData(answerMessage.GetXmlReader());
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// The null check around the answer only decides the return path. A non-null answer is
        /// returned, and a null one falls through to the same null that a caught exception
        /// produces.
        /// </summary>
        public Message DomainListChanged(DomainListChangedObject domainListChangedObject)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DomainMessageLibrary.CreateAsDomainListChangedMessage(_serverId, messageId, domainListChangedObject);
                var answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if(answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Passes the domain id, GIS shape and program type to the builder unchanged. No count is
        /// computed here, so the caller must read the number from the returned answer.
        /// </summary>
        public Message GetNumberOfDevicesByGisInformation(int msDomainId, Gis gisInformation, ProgramType programType)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DomainMessageLibrary.CreateGetNumberOfDevicesByGisInformationMessage(_serverId, messageId, msDomainId, gisInformation, programType);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }     

            return null;
        }
        #endregion

        #region Site

        /// <summary>
        /// Returns the raw answer so the caller does its own deserialization, unlike
        /// GetAvailableSites, which returns parsed Site objects.
        /// </summary>
        public Message GetSitesBySiteIds(IList<int> siteIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SiteMessageLibrary.CreateGetSitesBySiteIdsMessage(_serverId, messageId, siteIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Starts from an empty list, so a missing answer or an answer without a message element
        /// yields an empty list rather than null. Null is returned only after an exception was
        /// caught and logged.
        /// </summary>
        public List<Site> GetAvailableSites(int id)
        {
            try
            {
                List<Site> siteList = new List<Site>();

                string messageId = Message.GenerateMessageId();
                Message messageToSend = SiteMessageLibrary.CreateGetAvailableSitesMessage(_serverId, messageId, id);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        // Casts each child of the message element to XmlElement and deserializes
                        // it. Children for which Site.DeSerializeObject returns null are dropped,
                        // so three children with one unreadable give a two-item list. A child that
                        // is not an element makes Cast throw, which ends in the catch and returns
                        // null.
                        siteList.AddRange(
                                messageElement.Cast<XmlElement>().Select(Site.DeSerializeObject).Where(
                                        site => site != null));
                    }
                }

                return siteList;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Shares CreateGetSitesMessage with GetSitesByMsSiteIds. The only difference between the
        /// two calls is the final boolean: false here, true there. Passing the wrong flag would
        /// send domain ids where site ids are expected, or the reverse.
        /// </summary>
        public Message GetSitesByMsDomainIds(IList<int> domainIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SiteMessageLibrary.CreateGetSitesMessage(_serverId, messageId, domainIdList, false);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Same builder as GetSitesByMsDomainIds with the flag set to true, so the ids in
        /// msSiteIdList are treated as site ids rather than domain ids.
        /// </summary>
        public Message GetSitesByMsSiteIds(IList<int> msSiteIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SiteMessageLibrary.CreateGetSitesMessage(_serverId, messageId, msSiteIdList, true);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns true for any non-null answer without reading it, so an answer that reports a
        /// failed update still gives true. A logged exception gives false.
        /// </summary>
        public bool UpdateSite(Site site)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SiteMessageLibrary.CreateUpdateSiteMessage(_serverId, messageId, site);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Like DomainListChanged, returns the answer when one arrived and null otherwise. The
        /// change object is passed to the builder as is.
        /// </summary>
        public Message SiteListChanged(SiteListChangedObject siteListChangedObject)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SiteMessageLibrary.CreateAsSiteListChangedMessage(_serverId, messageId, siteListChangedObject);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        #endregion        
        #region Group

        /// <summary>
        /// Calls the same builder as the overload below but with a null id list. The answer is
        /// returned without any check, including null.
        /// </summary>
        public Message GetGroups()
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateGetGroupsMessage(_serverId, messageId, null);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                return answerMessage;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Returns the answer directly, so a null from the processor and a caught exception both
        /// reach the caller as null.
        /// </summary>
        public Message GetGroups(IList<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateGetGroupsMessage(_serverId, messageId, groupIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                return answerMessage;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// programType goes into the request together with the domain ids; nothing in this method
        /// reads it.
        /// </summary>
        public Message GetGroupsByMsDomainIds(IList<int> msDomainIdList, ProgramType programType)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateGetGroupsByMsDomainIdsMessage(_serverId, messageId, msDomainIdList, programType);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                return answerMessage;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Mirrors GetGroupsByMsDomainIds but sends MS site ids to a separate builder. A null
        /// answer and a logged exception both return null.
        /// </summary>
        public Message GetGroupsByMsSiteIds(IList<int> msSiteIdList, ProgramType programType)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateGetGroupsByMsSiteIdsMessage(
                        _serverId,
                        messageId,
                        msSiteIdList,
                        programType);

                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// This overload and DeleteGroups(List&lt;int&gt;) differ in return type and error
        /// handling. C# overload resolution sends an argument whose static type is List&lt;int&gt;
        /// to the other overload, which returns the Message and lets exceptions escape. Only an
        /// argument typed IList&lt;int&gt;, or an int array, reaches this one. It returns true for
        /// any non-null answer and false after a logged exception.
        /// </summary>
        public bool DeleteGroups(IList<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateDeleteGroupMessage(_serverId, messageId, groupIdList);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Not wrapped in try, unlike the overload taking msSiteId. That overload calls a different
        /// builder, CreateCreateAndAddGroupMessage, so the two send different requests rather than
        /// one filling in a default for the other.
        /// </summary>
        public Message CreateGroup(Group group)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = GroupMessageLibrary.CreateCreateGroupMessage(_serverId, messageId, group);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// msSiteId is nullable and forwarded unchanged; this method does not decide what a null
        /// site id means. Exceptions are logged and give null.
        /// </summary>
        public Message CreateGroup(Group group, int? msSiteId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateCreateAndAddGroupMessage(_serverId, messageId, group, msSiteId);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Builds the same request as UpdateAndReturnGroup, but returns the whole Message and lets
        /// exceptions escape. UpdateAndReturnGroup returns only the answer's XmlMessage string and
        /// logs exceptions.
        /// </summary>
        public Message UpdateGroup(Group group)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = GroupMessageLibrary.CreateUpdateGroupMessage(_serverId, messageId, group);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Returns the answer as its XmlMessage string, so callers that want XML text need not
        /// touch the Message type. Null covers both no answer and a logged exception.
        /// </summary>
        public string UpdateAndReturnGroup(Group group)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateUpdateGroupMessage(_serverId, messageId, group);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
                        
            return null;
        }

        /// <summary>
        /// Picked over the IList&lt;int&gt; overload whenever the argument's static type is
        /// List&lt;int&gt;. It has no try block, so exceptions reach the caller, and the answer is
        /// returned unchecked.
        /// </summary>
        public Message DeleteGroups(List<int> idList)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = GroupMessageLibrary.CreateDeleteGroupMessage(_serverId, messageId, idList);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Follows the same rule as GetAvailableSites: an empty list when no answer or no message
        /// element came back, and null only after a logged exception.
        /// </summary>
        public List<Group> GetAvailableGroups(int id, ProgramType programType)
        {
            try
            {
                List<Group> groupList = new List<Group>();

                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateGetAvailableGroupsMessage(_serverId, messageId, id, programType);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        // Drops children for which Group.DeSerializeObject returns null. The @ in
                        // @group is only identifier escaping and refers to the lambda parameter
                        // group.
                        groupList.AddRange(messageElement.Cast<XmlElement>().Select(Group.DeSerializeObject).Where(group => @group != null));
                    }
                }

                return groupList;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Returns the raw answer from inside the try. The program type is forwarded with the MS
        /// site id and not used locally.
        /// </summary>
        public Message GetAvailableGroupsByMsSiteId(int msSiteId, ProgramType programType)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateGetAvailableGroupsByMsSiteIdMessage(
                        _serverId,
                        messageId,
                        msSiteId,
                        programType);

                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                return answerMessage;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Wraps the single groupId in a one-element list because the builder takes a list. For
        /// example, siteId 5 and groupId 12 send an add request for the list [12] on site 5.
        /// </summary>
        public bool AddGroupToSite(int siteId, int groupId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateAddGroupsToSiteMessage(_serverId, messageId, siteId, new List<int> { groupId });
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Counterpart of AddGroupToSite: the single group id becomes a one-element list for the
        /// remove builder, and any non-null answer counts as success.
        /// </summary>
        public bool RemoveGroupFromSite(int siteId, int groupId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateRemoveGroupsFromSiteMessage(_serverId, messageId, siteId, new List<int> { groupId });
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Casts the IList&lt;int&gt; to List&lt;int&gt; for the builder. Any other
        /// IList&lt;int&gt; implementation, such as an int array, throws InvalidCastException
        /// inside the try; it is logged and the method returns null. A null list casts to null
        /// without throwing and goes to the builder as null.
        /// </summary>
        public string AddGroupsToSiteByMsSiteId(int msSiteId, IList<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateAddGroupsToSiteByMsSiteIdsMessage(
                        _serverId,
                        messageId,
                        msSiteId,
                        (List<int>)groupIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Has the same List&lt;int&gt; cast as AddGroupsToSiteByMsSiteId, so an array or other
        /// IList&lt;int&gt; ends in a logged InvalidCastException and a null result.
        /// </summary>
        public string RemoveGroupsFromSiteByMsSiteId(int msSiteId, IList<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GroupMessageLibrary.CreateRemoveGroupsFromSiteByMsSiteIdsMessage(_serverId, messageId, msSiteId, (List<int>)groupIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        #endregion
        #region SmtpServer

        /// <summary>
        /// None of the SmtpServer methods catch exceptions. A failure in building or sending goes
        /// straight to the caller, and the answer Message is returned unchecked, including null.
        /// </summary>
        public Message GetSmtpServers(IList<int> smtpServerIdList)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateGetSmtpServersMessage(_serverId, Message.GenerateMessageId(), smtpServerIdList);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// Sends a single MS domain id rather than a list. The SMTP servers must be read from the
        /// returned answer by the caller.
        /// </summary>
        public Message GetSmtpServersByMsDomainId(int msDomainId)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateGetSmtpServersByMsDomainIdMessage(_serverId, Message.GenerateMessageId(), msDomainId);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// Passes the SmtpServer object to the plain create builder. CreateSmtpServerWithDomain
        /// differs only in calling the with-domain builder.
        /// </summary>
        public Message CreateSmtpServer(SmtpServer smtpServer)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateCreateSmtpServerMessage(_serverId, Message.GenerateMessageId(), smtpServer);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// Differs from CreateSmtpServer only in which builder it calls; the SmtpServer object is
        /// passed to both the same way.
        /// </summary>
        public Message CreateSmtpServerWithDomain(SmtpServer smtpServer)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateCreateSmtpServerWithDomainMessage(_serverId, Message.GenerateMessageId(), smtpServer);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        public Message UpdateSmtpServer(SmtpServer smtpServer)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateUpdateSmtpServerMessage(_serverId, Message.GenerateMessageId(), smtpServer);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// Update counterpart of CreateSmtpServerWithDomain; it likewise differs from
        /// UpdateSmtpServer only in the builder it calls.
        /// </summary>
        public Message UpdateSmtpServerWithDomain(SmtpServer smtpServer)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateUpdateSmtpServerWithDomainMessage(_serverId, Message.GenerateMessageId(), smtpServer);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// Sends all ids in one delete request, and the answer comes back without inspection.
        /// </summary>
        public Message DeleteSmtpServer(List<int> idList)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateDeleteSmtpServerMessage(_serverId, Message.GenerateMessageId(), idList);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// The single int id is forwarded as is; what it identifies is decided by the builder.
        /// </summary>
        public Message GetAvailableSmtpServers(int id)
        {
            Message messageToSend = SmtpServerMessageLibrary.CreateGetAvailableSmtpServersMessage(_serverId, Message.GenerateMessageId(), id);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// Both domainId and msDomainId are nullable and forwarded together. This method does not
        /// require either to be set and leaves that rule to the builder and server.
        /// </summary>
        public Message AddSmtpServerToDomain(int smtpServerId, int? domainId, int? msDomainId)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmtpServerMessageLibrary.CreateAddSmtpServerToDomainMessage(_serverId, messageId, smtpServerId, domainId, msDomainId);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        /// <summary>
        /// Mirror of AddSmtpServerToDomain with the same nullable pair of domain ids and no local
        /// validation.
        /// </summary>
        public Message RemoveSmtpServerFromDomain(int smtpServerId, int? domainId, int? msDomainId)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmtpServerMessageLibrary.CreateRemoveSmtpServerFromDomainMessage(_serverId, messageId, smtpServerId, domainId, msDomainId);
            Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
            return answerMessage;
        }

        #endregion
        #region Email

        /// <summary>
        /// Passes alias, email, smtpServerAlias and templateId to the builder in that order. Three
        /// of these are int, so swapping them still compiles; argument order must be checked by
        /// hand. True means some answer arrived, and a logged exception gives false.
        /// </summary>
        public bool AddEmailToConfirm(int alias, Email email, int smtpServerAlias, int templateId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateAddEmailToConfirmMessage(_serverId, messageId, alias, email, smtpServerAlias, templateId);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Identifies the pending e-mail only by its Guid. True means some answer came back, and
        /// its content is not read.
        /// </summary>
        public bool ConfirmEmail(Guid emailGuid)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateConfirmEmailMessage(_serverId, messageId, emailGuid);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Adds by group alias and returns a bool, while AddEmailToGroup(Email) uses a different
        /// builder and returns the answer XML.
        /// </summary>
        public bool AddEmailToGroupByAlias(int alias, Email email)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateAddEmailToGroupByAliasMessage(_serverId, messageId, alias, email);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns the answer's XmlMessage string so the caller can parse the server's reply. Null
        /// covers both no answer and a logged exception.
        /// </summary>
        public string AddEmailToGroup(Email email)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateAddEmailToGroupMessage(_serverId, messageId, email);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// The answer is returned directly from inside the try. A null from the processor and a
        /// caught exception both become null.
        /// </summary>
        public Message AddEmailListToGroup(int groupId, List<Email> emailList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateAddEmailListToGroupMessage(_serverId, messageId, groupId, emailList);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Uses the delete-e-mails builder with only the e-mail ids; no group id is sent, so the
        /// ids alone select what is removed.
        /// </summary>
        public string RemoveEmailsFromGroup(List<int> emailIdList)
        {
            try
            {

                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateDeleteEmailsMessage(_serverId, messageId, emailIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Passes aliases first, then the address, matching this method's parameter order.
        /// DeleteEmailsByEmailAddressAndGroupId takes the address first but still passes group ids
        /// before the address to its builder.
        /// </summary>
        public bool DeleteEmailByGroupAliasAndEmailAddress(List<int> groupAliases, string emailAddress)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateDeleteEmailByGroupAliasAndEmailAddressMessage(_serverId, messageId, groupAliases, emailAddress);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// The parameters are reordered on the way to the builder, with group ids first and the
        /// address second. The result is the answer XML, or null.
        /// </summary>
        public string DeleteEmailsByEmailAddressAndGroupId(string emailAddress, List<int> groupIds)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateDeleteEmailByGroupIdsAndEmailAddressMessage(_serverId, messageId, groupIds, emailAddress);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Builds the same update request as UpdateAndReturnEmail and returns the same answer
        /// XmlMessage string. Both methods log exceptions and return null.
        /// </summary>
        public string UpdateEmail(Email email)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateUpdateEmailMessage(_serverId, messageId, email);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        public string UpdateAndReturnEmail(Email email)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateUpdateEmailMessage(_serverId, messageId, email);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Sends only the MS site id. Parsing follows the same rule as GetAvailableSites: an empty
        /// list when no answer or no message element came back, and null only after a logged
        /// exception.
        /// </summary>
        public List<Email> GetEmailListFromDefaultGroupByMsSiteId(int msSiteId)
        {
            try
            {
                List<Email> emailList = new List<Email>();

                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateGetEmailsFromSiteMessage(_serverId, messageId, msSiteId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        // Children for which Email.DeSerializeObject returns null are dropped, and
                        // a non-element child makes Cast throw into the catch.
                        emailList.AddRange(
                                messageElement.Cast<XmlElement>().Select(Email.DeSerializeObject).Where(
                                        email => email != null));
                    }
                }

                return emailList;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// startIndex and count are nullable and passed through unchanged, so paging is defined
        /// entirely by the builder and server. No bounds are checked here, and a negative count
        /// reaches the request as is.
        /// </summary>
        public Message GetEmailsByGroupIds(List<int> groupListId, int? startIndex, int? count)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateGetEmailListByGroupIdListMessage(_serverId, messageId, groupListId, startIndex, count);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Returns the raw answer for the given e-mail ids; the caller deserializes it.
        /// </summary>
        public Message GetEmailList(List<int> emailIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateGetEmailListMessage(_serverId, messageId, emailIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// This method takes the address, then the description, then the site id, but the builder
        /// receives the site id first. Callers must follow this method's order, not the builder's.
        /// </summary>
        public bool AddEmailToSite(string emailAddress, string description, int msSiteId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateAddEmailToSiteMessage(_serverId, messageId, msSiteId, emailAddress, description);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Like AddEmailToSite, reorders arguments so the site id goes to the builder before the
        /// address. Any non-null answer counts as success.
        /// </summary>
        public bool DeleteEmailBySiteId(string emailAddress, int msSiteId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = EmailMessageLibrary.CreateDeleteEmailFromSiteMessage(_serverId, messageId, msSiteId, emailAddress);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion
        #region Sms

        /// <summary>
        /// Forwards urlInfo, keyword, smsAccountAlias and templateId untouched, after alias and
        /// sms. The signature has three int parameters and three string-like values, so an order
        /// mistake compiles silently.
        /// </summary>
        public bool AddSmsToConfirm(int alias, Sms sms, string urlInfo, string keyword, int smsAccountAlias, int templateId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateAddSmsToConfirmMessage(_serverId, messageId, alias, sms, urlInfo, keyword, smsAccountAlias, templateId);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Unlike ConfirmEmail, which needs only a Guid, the SMS confirmation names the entry by
        /// phone number plus keyword. It also carries urlInfo, account alias and template id. True
        /// means an answer arrived.
        /// </summary>
        public bool ConfirmSms(string phoneNumber, string keyword, string urlInfo, int smsAccountAlias, int templateId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateConfirmSmsMessage(_serverId, messageId, phoneNumber, keyword, urlInfo, smsAccountAlias, templateId);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Overload of AddSmsToGroup(Sms). This one targets a group alias, returns a bool and uses
        /// CreateAddSmsToGroupByAliasMessage. The other returns the answer XML and uses
        /// CreateAddSmsToGroupMessage.
        /// </summary>
        public bool AddSmsToGroup(int alias, Sms sms, string urlInfo, int smsAccountAlias, int templateId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateAddSmsToGroupByAliasMessage(_serverId, messageId, alias, sms, urlInfo, smsAccountAlias, templateId);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Removes by group aliases and phone number, and also sends urlInfo, account alias and
        /// template id with the request. True means an answer arrived.
        /// </summary>
        public bool DeleteSmsByGroupAliasAndPhoneNumber(List<int> groupAliases, string phoneNumber, string urlInfo, int smsAccountAlias, int templateId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateDeleteSmsByGroupAliasesAndPhoneNumberMessage(
                        _serverId,
                        messageId,
                        groupAliases, phoneNumber, urlInfo, smsAccountAlias, templateId);

                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns the answer's XmlMessage string, or null when no answer came back or an exception
        /// was logged.
        /// </summary>
        public string AddSmsToGroup(Sms sms)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateAddSmsToGroupMessage(_serverId, messageId, sms);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// The answer is returned from inside the try. A null answer and a caught exception both
        /// give null.
        /// </summary>
        public Message AddSmsListToGroup(int groupId, List<Sms> smsList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateAddSmsListToGroupMessage(_serverId, messageId, groupId, smsList);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);
                
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Deletes by SMS ids in one request and returns the answer XML string.
        /// </summary>
        public string DeleteSmsList(List<int> smsIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateDeleteSmsListMessage(_serverId, messageId, smsIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Returns the answer Message from inside the try. Exceptions are logged and become null,
        /// so null does not show whether the request was ever sent.
        /// </summary>
        public Message UpdateSms(Sms sms)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateUpdateSmsMessage(_serverId, messageId, sms);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Sends the whole list as one request. This method neither splits it nor reports which
        /// entries the server matched.
        /// </summary>
        public Message UpdateSmsListByGroupIdAndPhoneNumber(List<Sms> smsList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateUpdateSmsListByGroupIdAndPhoneNumberMessage(_serverId, messageId, smsList);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Takes the phone number first, but the builder receives the site id first, the same
        /// reordering as AddEmailToSite.
        /// </summary>
        public bool AddSmsToSite(string phoneNumber, string description, int msSiteId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateAddSmsToSiteMessage(_serverId, messageId, msSiteId, phoneNumber, description);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Reorders arguments so the site id reaches the builder before the phone number. Any
        /// non-null answer gives true.
        /// </summary>
        public bool DeleteSmsBySiteId(string phoneNumber, int msSiteId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateDeleteSmsFromSiteMessage(_serverId, messageId, msSiteId, phoneNumber);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Sends the whole list as one delete request and returns the answer, or null after a
        /// logged exception.
        /// </summary>
        public Message DeleteSmsListByGroupIdAndPhoneNumber(List<Sms> smsList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateDeleteSmsListByGroupIdAndPhoneNumberMessage(_serverId, messageId, smsList);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Follows the same parsing rule as the e-mail variant: an empty list for a missing answer
        /// or element, null only after a logged exception. Entries for which Sms.DeSerializeObject
        /// returns null are dropped.
        /// </summary>
        public List<Sms> GetSmsListFromDefaultGroupByMsSiteId(int msSiteId)
        {
            try
            {
                List<Sms> smsList = new List<Sms>();

                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateGetSmsListFromSiteMessage(_serverId, messageId, msSiteId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        smsList.AddRange(
                                messageElement.Cast<XmlElement>().Select(Sms.DeSerializeObject).Where(
                                        sms => sms != null));
                    }
                }

                return smsList;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// startIndex and count are nullable and forwarded unchanged. Paging is left to the builder
        /// and server.
        /// </summary>
        public Message GetSmsByGroupIdList(List<int> groupIdList, int? startIndex, int? count)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateGetSmsListByGroupIdListMessage(_serverId, messageId, groupIdList, startIndex, count);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the raw answer for the given SMS ids.
        /// </summary>
        public Message GetSmsList(List<int> smsIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmsMessageLibrary.CreateGetSmsListMessage(_serverId, messageId, smsIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        #endregion
        #region SmsAccount

        /// <summary>
        /// None of the SmsAccount methods catch exceptions, and each returns the answer Message
        /// unchecked, so callers must handle both exceptions and a null result.
        /// </summary>
        public Message GetSmsAccounts(IList<int> smsAccountIdList)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateGetSmsAccountsMessage(_serverId, messageId, smsAccountIdList);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message GetSmsAccountsByMsDomainId(int msDomainId)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateGetSmsAccountsByMsDomainIdMessage(_serverId, messageId, msDomainId);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message CreateSmsAccount(SmsAccount smsAccount)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateCreateSmsAccountMessage(_serverId, messageId, smsAccount);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Differs from CreateSmsAccount only in calling the with-domain builder.
        /// </summary>
        public Message CreateSmsAccountWithDomain(SmsAccount smsAccount)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateCreateSmsAccountWithDomainMessage(_serverId, messageId, smsAccount);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message UpdateSmsAccount(SmsAccount smsAccount)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateUpdateSmsAccountMessage(_serverId, messageId, smsAccount);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Update counterpart of CreateSmsAccountWithDomain, using the with-domain update builder.
        /// </summary>
        public Message UpdateSmsAccountWithDomain(SmsAccount smsAccount)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateUpdateSmsAccountWithDomainMessage(_serverId, messageId, smsAccount);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message DeleteSmsAccount(List<int> idList)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateDeleteSmsAccountMessage(_serverId, messageId, idList);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Deletes by name instead of ids. Both overloads call a builder named
        /// CreateDeleteSmsAccountMessage, and the builder overload is picked by the argument type.
        /// </summary>
        public Message DeleteSmsAccount(string name)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateDeleteSmsAccountMessage(_serverId, messageId, name);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message GetSmsAccount(string name)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateGetSmsAccountMessage(_serverId, messageId, name);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// The account is bound using both ids. RemoveSmsAccountFromDomain takes only the domain
        /// id, so no account id is needed to undo the binding.
        /// </summary>
        public Message SetSmsAccountToDomain(int smsAccountId, int msDomainId)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateSetSmsAccountToDomainMessage(_serverId, messageId, smsAccountId, msDomainId);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Sends only the MS domain id, so the request names the domain rather than a specific
        /// account.
        /// </summary>
        public Message RemoveSmsAccountFromDomain(int msDomainId)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmsAccountMessageLibrary.CreateRemoveSmsAccountToDomainMessage(_serverId, messageId, msDomainId);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        #endregion

        #region DB

        /// <summary>
        /// No try block: exceptions reach the caller, while a null answer gives false.
        /// </summary>
        public bool CreateDatabase()
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = DbMessageLibrary.CreateCreateDbMessage(_serverId, messageId);
            if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gives both out values defaults before the try, so callers always see defined values.
        /// Unless an answer of type GetDbStatus is parsed, dbStatus stays DbStatus.Error and
        /// errorInfo stays null.
        /// </summary>
        public bool GetDbStatus(out DbStatus dbStatus, out string errorInfo)
        {
            errorInfo = null;
            dbStatus = DbStatus.Error;

            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DbMessageLibrary.CreateGetDbStatusMessage(_serverId, messageId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    // The return value only says that an answer arrived. An answer of any other
                    // MessageType still returns true, but dbStatus stays Error and errorInfo stays
                    // null, giving (true, Error, null).
                    if (answerMessage.MessageType == "GetDbStatus")
                    {
                        // Both outs are passed by reference into the parser. If the parser throws
                        // after assigning one of them, that value remains when the catch returns
                        // false.
                        DbMessageLibrary.GetGetDbStatusData(answerMessage.GetMessageElement(), out dbStatus, out errorInfo);
                    }
                    return true;
                }

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return false;
        }

        #endregion
        #region Import and Export

        /// <summary>
        /// Returns the whole answer Message; the exported content must be read from it by the
        /// caller. No try block.
        /// </summary>
        public Message ExportDatabase()
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = DbMessageLibrary.CreateExportDbMessage(_serverId, messageId);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Passes data as one string into the request builder, which defines its format. No try
        /// block.
        /// </summary>
        public Message ImportDatabase(string data)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = DbMessageLibrary.CreateImportDbMessage(_serverId, messageId, data);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        #endregion

        #region Configuration

        /// <summary>
        /// No try block. The configuration type selects which settings the request asks for, and
        /// the answer is returned unchecked.
        /// </summary>
        public Message GetConfigurationSettings(ConfigurationType configurationType)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = ConfigurationMessageLibrary.CreateGetConfigurationSettingsMessage(_serverId, messageId, configurationType);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// True for any non-null answer, without reading it. False after a logged exception or when
        /// no answer came back.
        /// </summary>
        public bool UpdateConfigurationSettings(ConfigurationSettings configurationSettings)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = ConfigurationMessageLibrary.CreateUpdateConfigurationSettingsMessage(_serverId, messageId, configurationSettings);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Returns the full answer XML rather than a bare version string; callers must extract the
        /// version themselves.
        /// </summary>
        public string GetAseVersion()
        {
            try
            {
                Message messageToSend = ConfigurationMessageLibrary.CreateGetAseVersionMessage(_serverId, Message.GenerateMessageId());
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Returns the raw answer, or null when none came back or an exception was logged.
        /// </summary>
        public Message GetAseStatuses()
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = ConfigurationMessageLibrary.CreateGetAseStatusesMessage(_serverId, messageId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Returns null in three cases that look the same to the caller: no answer, an answer whose
        /// MessageType is not GetDatabaseConnectionSettings, and a logged exception.
        /// </summary>
        public DatabaseConnectionSettings GetDatabaseConnectionSettings()
        {
            DatabaseConnectionSettings databaseConnectionSettings = null;

            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = ConfigurationMessageLibrary.CreateGetDatabaseConnectionSettingsMessage(_serverId, messageId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    // The type check keeps the settings parser from being fed an answer of another
                    // kind; such an answer leaves the settings null.
                    if (answerMessage.MessageType == "GetDatabaseConnectionSettings")
                    {
                        ConfigurationMessageLibrary.GetGetDatabaseConnectionSettingsData(
                                        answerMessage.GetXmlReader(),
                                        out databaseConnectionSettings);
                    }
                }

                return databaseConnectionSettings;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        public bool UpdateDatabaseConnectionSettings(DatabaseConnectionSettings databaseConnectionSettings)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = ConfigurationMessageLibrary.CreateUpdateDatabaseConnectionSettingsMessage(_serverId, messageId, databaseConnectionSettings);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return false;
        }

        /// <summary>
        /// Follows the same pattern as GetDatabaseConnectionSettings. Null comes back for no
        /// answer, a MessageType other than GetGisSettings, or a logged exception.
        /// </summary>
        public GisSettings GetGisSettings()
        {
            GisSettings gisSettings = null;

            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = ConfigurationMessageLibrary.CreateGetGisSettingsMessage(_serverId, messageId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    if (answerMessage.MessageType == "GetGisSettings")
                    {
                        ConfigurationMessageLibrary.GetGetGisSettingsData(
                                        answerMessage.GetXmlReader(),
                                        out gisSettings);
                    }
                }

                return gisSettings;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Any non-null answer counts as success; a logged exception gives false.
        /// </summary>
        public bool UpdateGisSettings(GisSettings gisSettings)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = ConfigurationMessageLibrary.CreateUpdateGisSettingsMessage(_serverId, messageId, gisSettings);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion
        #region MS

        /// <summary>
        /// Sends a request with no payload beyond the two ids. No try block, so exceptions reach
        /// the caller.
        /// </summary>
        public Message SynchronizeWithMs()
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = MsMessageLibrary.CreateSynchronizeWithMSMessage(_serverId, messageId);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        #endregion
        #region Alerts

        #region Event

        /// <summary>
        /// No try block. The event ids go into one request, and the answer is returned unchecked.
        /// </summary>
        public Message GetEvents(IList<int> eventIdList)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = EventMessageLibrary.CreateGetEventsMessage(_serverId, messageId, eventIdList);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Sends a request with no arguments beyond the server and message ids. No try block.
        /// </summary>
        public Message DeleteAllEvents()
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = EventMessageLibrary.CreateDeleteAllEventsMessage(_serverId, messageId);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        #endregion

        /// <summary>
        /// The as-cast turns any IAlertExternal that is not an Alert into null before the builder
        /// sees it. An Alert instance is passed through as the same object.
        /// </summary>
        public string SetAlert(IAlertExternal alert)
        {
            try
            {
                Message messageToSend = AlertMessageLibrary.CreateAlertMessage(_serverId, Message.GenerateMessageId(), alert as Alert);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Sends only non-empty lists. A null list or an empty MessageList1 returns a locally built
        /// NOk answer with the text No messages defined, so for zero messages the caller gets
        /// answer XML without any network traffic.
        /// </summary>
        public string SetMessage(MessageList messageList)
        {
            try
            {
                // The null check on messageList comes first and short-circuits, so a null list
                // never reaches the Count read. A non-null list whose MessageList1 is null throws
                // here, and the method returns null after logging.
                if (messageList != null && messageList.MessageList1.Count > 0)
                {
                    Message messageToSend = AlertMessageLibrary.CreateMessageMessage(_serverId, Message.GenerateMessageId(), messageList);
                    Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                    if (answerMessage != null)
                    {
                        return answerMessage.XmlMessage;
                    }
                }
                else
                {
                    // A local answer is built with NOk, so callers parse the same
                    // answer XML format whether or not the server was contacted. Its message id is
                    // newly generated and not tied to any request.
                    return AlertMessageLibrary.CreateMessageAnswer(_serverId, Message.GenerateMessageId(), null, AnswerResult.NOk,
                            new List<string>
                            {
                                    "No messages defined"
                            }).XmlMessage;
                }
                
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the answer XML, or null when no answer came back or an exception was logged.
        /// </summary>
        public string SetEmailMessage(EmailMessage emailMessage)
        {
            try
            {
                Message messageToSend = AlertMessageLibrary.CreateEmailMessageMessage(_serverId, Message.GenerateMessageId(), emailMessage);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// No try block; the answer is returned unchecked.
        /// </summary>
        public Message DeleteAllAlerts()
        {
            Message messageToSend = AlertMessageLibrary.CreateDeleteAllAlertsMessage(_serverId, Message.GenerateMessageId());
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// The string id is forwarded unchanged. The status must be read from the returned answer
        /// XML.
        /// </summary>
        public string GetAlertStatus(string id)
        {
            try
            {
                Message messageToSend = AlertMessageLibrary.CreateGetStatusMessage(_serverId, Message.GenerateMessageId(), id);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Matches the kind string exactly and case-sensitively: e-mail maps to OutputType.Email
        /// and sms to OutputType.Sms. Anything else, including E-mail, email or null, throws
        /// ArgumentException inside the try. The catch logs it, so the caller just receives null.
        /// </summary>
        public string GetMessage(string messageId, string kind)
        {
            try
            {
                OutputType outputType;
                switch (kind)
                {
                    case "e-mail":
                        outputType = OutputType.Email;
                        break;
                    case "sms":
                        outputType = OutputType.Sms;
                        break;
                    default:
                        throw new ArgumentException(string.Format("Kind is invalid: {0}", kind));
                }

                // messageId here is the caller's id of the stored message. It is separate from the
                // newly generated id of the request itself.
                Message messageToSend = AlertMessageLibrary.CreateGetMessageMessage(_serverId, Message.GenerateMessageId(), messageId, outputType);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Wraps one message in a new MessageList and sends it through the same builder as
        /// SetMessage, so the server sees an ordinary message request.
        /// </summary>
        public string GetPreview(DataModel.Alerts.Message message)
        {
            try
            {
                // The next statement overwrites the caller's message MessageId with preview, and
                // that change stays on the object after the call. A message not derived from
                // AlertMessageBase makes the cast throw; it is logged and the method returns null.
                MessageList messageList = new MessageList();
                ((AlertMessageBase)message).MessageId = "preview";

                messageList.AddMessage(message);

                // Calls CreateMessageMessage directly instead of SetMessage, so SetMessage's
                // empty-list check and local NOk answer are not used. The list here always holds
                // exactly one message.
                Message messageToSend = AlertMessageLibrary.CreateMessageMessage(_serverId, Message.GenerateMessageId(), messageList );
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// An IGis that is not a Gis becomes null through the as-cast before it reaches the
        /// builder.
        /// </summary>
        public string AddGisInformationToAlert(string alertId, IGis gisInformation)
        {
            try
            {
                Message messageToSend = AlertMessageLibrary.CreateAddGisInformationToAlertMessage(_serverId, Message.GenerateMessageId(), alertId, gisInformation as Gis);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage.XmlMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        #endregion

        #region Backup server operations

        /// <summary>
        /// Uses Send rather than SendAndWaitForAnswer, so nothing is returned and no reply is
        /// awaited here.
        /// </summary>
        public void SendStatusRequestMessage()
        {
            try
            {
                // Returns silently when the processor has no network stream, so calling this
                // before a connection exists does nothing instead of throwing.
                if (_messageProcessor.NetworkStream == null)
                {
                    return;
                }

                string id = Message.GenerateMessageId();
                Message messageToSend = MainServerBackupMessageLibrary.CreateStatusRequestMessage(_serverId, id);
                _messageProcessor.Send(messageToSend);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        #endregion

        #region AseServer

       /// <summary>
       /// Sends all servers in one update request. True means any answer arrived, and false follows
       /// a logged exception.
       /// </summary>
       public bool UpdateAseServers(IList<AseServer> aseServers)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = AseServerMessageLibrary.CreateUpdateAseServersMessage(_serverId, messageId, aseServers);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }

            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Unlike GetAvailableSites, returns null rather than an empty list when the answer is
        /// missing or has no message element. An empty list comes back only when the element exists
        /// but yields no non-null servers.
        /// </summary>
        public List<AseServer> GetAseServers(IList<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = AseServerMessageLibrary.CreateGetAseServersMessage(_serverId, messageId, idList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        // ToList forces the deserialization to run inside the try. Returning the
                        // lazy query would delay any cast or deserialization exception to the
                        // caller's enumeration, outside this catch.
                        return
                                messageElement.Cast<XmlElement>()
                                        .Select(AseServer.DeSerializeObject)
                                        .Where(aseServer => aseServer != null)
                                        .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Hands the dictionary to the builder unchanged. Being a dictionary, it cannot carry the
        /// same key twice in one request.
        /// </summary>
        public bool AddMsServersToAseServer(int serverNameId, IDictionary<int, int> msServerList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = AseServerMessageLibrary.CreateAddMsServersToAseServerMessage(_serverId, messageId, serverNameId, msServerList);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Takes a list of key-value pairs rather than a dictionary, so unlike
        /// AddMsServersToAseServer the same key may appear several times in one request.
        /// </summary>
        public bool RemoveMsServersFromAseServers(IList<KeyValuePair<int, int>> serverIdList)
        {
			try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = AseServerMessageLibrary.CreateRemoveMsServersFromAseServersMessage(
                        _serverId,
                        messageId,
                        serverIdList);

                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
			catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Removes links selected by ASE server name ids. RemoveAseMsServersByMsServer selects them
        /// from the MS server side instead.
        /// </summary>
        public bool RemoveAseMsServersByAseServers(IList<int> serverNameIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();

                Message messageToSend = AseServerMessageLibrary.CreateRemoveAseMsServersByAseServersMessage(
                        _serverId,
                        messageId,
                        serverNameIdList);

                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Counterpart of RemoveAseMsServersByAseServers, keyed by MS server ids.
        /// </summary>
        public bool RemoveAseMsServersByMsServer(IList<int> msServerIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = AseServerMessageLibrary.CreateRemoveAseMsServersByMsServersMessage(_serverId, messageId, msServerIdList);

                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Sends the index dictionary for one serverNameId unchanged. Any non-null answer counts as
        /// success.
        /// </summary>
        public bool UpdateAseMsServerIndexes(int serverNameId, IDictionary<int, int> msServerIndexList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = AseServerMessageLibrary.CreateUpdateAseMsServersIndexesMessage(
                        _serverId,
                        messageId,
                        serverNameId,
                        msServerIndexList);

                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        #endregion
        #region MsServer

        /// <summary>
        /// Returns the answer, which the caller reads to learn the result of the create, or null.
        /// </summary>
        public Message CreateMsServer(MsServer msServer)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = MsServerMessageLibrary.CreateCreateMsServerMessage(_serverId, messageId, msServer);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Deletes all listed ids in one request. True for any non-null answer.
        /// </summary>
        public bool DeleteMsServers(IList<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = MsServerMessageLibrary.CreateDeleteMsServersMessage(_serverId, messageId, idList);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// True for any non-null answer, false after a logged exception.
        /// </summary>
        public bool UpdateMsServer(MsServer msServer)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = MsServerMessageLibrary.CreateUpdateMsServerMessage(_serverId, messageId, msServer);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Uses the same null-versus-empty rule as GetAseServers, and ToList keeps deserialization
        /// errors inside the try.
        /// </summary>
        public List<MsServer> GetMsServers(IList<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = MsServerMessageLibrary.CreateGetMsServersMessage(_serverId, messageId, idList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        return
                                messageElement.Cast<XmlElement>()
                                        .Select(MsServer.DeSerializeObject)
                                        .Where(msServer => msServer != null)
                                        .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Parses the answer exactly like GetMsServers; null when no answer or element came back.
        /// </summary>
        public List<MsServer> GetAvailableMsServers(IList<int> serverNameIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = MsServerMessageLibrary.CreateGetAvailableMsServersMessage(_serverId, messageId, serverNameIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        return
                                messageElement.Cast<XmlElement>()
                                        .Select(MsServer.DeSerializeObject)
                                        .Where(msServer => msServer != null)
                                        .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Parses the answer exactly like GetMsServers, filtered by the given ASE server name ids.
        /// </summary>
        public List<MsServer> GetMsServersByAseServers(IList<int> serverNameIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = MsServerMessageLibrary.CreateGetMsServersByAseServersMessage(_serverId, messageId, serverNameIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        return
                                messageElement.Cast<XmlElement>()
                                        .Select(MsServer.DeSerializeObject)
                                        .Where(msServer => msServer != null)
                                        .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        #endregion
        #region Template

        /// <summary>
        /// Returns the new template id read from the first child element named Id. When the answer
        /// or its element is missing, or an exception was logged, the result is -1.
        /// </summary>
        public int CreateTemplate(Template template)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = TemplateMessageLibrary.CreateCreateTemplateMessage(_serverId, messageId, template);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        // -1 stays the result when no child is named Id.
                        int id = -1;
                        foreach (XmlElement element in
                                messageElement.Cast<XmlElement>().Where(e => e.Name == "Id"))
                        {
                            // Parses only the first Id child, then the loop stops. int.TryParse
                            // sets id to 0 on failure, so Id 42 gives 42, a non-numeric Id gives
                            // 0, and no Id child gives -1.
                            int.TryParse(element.InnerText, out id);
                            break;
                        }

                        return id;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return -1;
        }

        /// <summary>
        /// Deletes all ids in one request. True for any non-null answer.
        /// </summary>
        public bool DeleteTemplates(IList<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = TemplateMessageLibrary.CreateDeleteTemplatesMessage(_serverId, messageId, idList);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return false;
        }

        /// <summary>
        /// True means some answer came back; its content is not read.
        /// </summary>
        public bool UpdateTemplate(Template template)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = TemplateMessageLibrary.CreateUpdateTemplateMessage(_serverId, messageId, template);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return false;
        }

        /// <summary>
        /// Uses the same null-versus-empty rule as GetAseServers: null for a missing answer or
        /// element, and entries for which Template.DeSerializeObject returns null are dropped.
        /// </summary>
        public List<Template> GetTemplates(IList<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = TemplateMessageLibrary.CreateGetTemplatesMessage(_serverId, messageId, idList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        return
                                messageElement.Cast<XmlElement>()
                                        .Select(Template.DeSerializeObject)
                                        .Where(template => template != null)
                                        .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Parses the answer like GetTemplates.
        /// </summary>
        public List<Template> GetAvailableTemplates(IList<int> serverNameIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = TemplateMessageLibrary.CreateGetAvailableTemplatesMessage(_serverId, messageId, serverNameIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        return
                                messageElement.Cast<XmlElement>()
                                        .Select(Template.DeSerializeObject)
                                        .Where(template => template != null)
                                        .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Parses the answer like GetTemplates, for the given ASE server name ids.
        /// </summary>
        public List<Template> GetTemplatesByAseServers(IList<int> serverNameIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = TemplateMessageLibrary.CreateGetTemplatesByAseServersMessage(_serverId, messageId, serverNameIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlElement messageElement = answerMessage.GetMessageElement();
                    if (messageElement != null)
                    {
                        return
                                messageElement.Cast<XmlElement>()
                                        .Select(Template.DeSerializeObject)
                                        .Where(template => template != null)
                                        .ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        #endregion

        #region Smartphones

        /// <summary>
        /// Sends the smartphone list and the group id list together in a single request.
        /// </summary>
        public Message AddSmartphoneListToGroups(List<Smartphone> smartphone, List<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateAddSmartphoneListToGroupsMessage(
                        _serverId,
                        messageId,
                        smartphone,
                        groupIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// smartphoneUniqueAppName is sent alongside the smartphone; this method does not check it
        /// against the smartphone's own data.
        /// </summary>
        public Message AddSmartphoneToGroup(Smartphone smartphone, string smartphoneUniqueAppName, List<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateAddSmartphoneToGroupMessage(_serverId, messageId, smartphone, smartphoneUniqueAppName, groupIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Identifies the smartphone by its string unique identifier rather than a numeric id.
        /// </summary>
        public Message DeleteSmartphone(string uniqueIdentifier)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateDeleteSmartphoneMessage(_serverId, messageId, uniqueIdentifier);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Removes many smartphones from one group in one request.
        /// </summary>
        public Message RemoveSmartphoneListFromGroup(List<int> smartphoneIdList, int groupId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateRemoveSmartphoneListFromGroupMessage(_serverId, messageId, smartphoneIdList, groupId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// The location list is sent with the unique identifier unchanged.
        /// </summary>
        public Message UpdateSmartphoneGisInformation(string uniqueIdentifier, LocationList locationList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateUpdateSmartphoneGisInformationMessage(_serverId, messageId, uniqueIdentifier, locationList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Sends the smartphone, app name and site list together, and returns the answer or null.
        /// </summary>
        public Message UpdateSmartphoneToSite(Smartphone smartphone, string smartphoneUniqueAppName, SiteList siteList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateUpdateSmartphoneToSiteMessage(_serverId, messageId, smartphone, smartphoneUniqueAppName, siteList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// startIndex and count are nullable and forwarded with the sort type and direction
        /// unchanged. No paging or sorting happens locally.
        /// </summary>
        public Message GetSmartphoneListByGroupIdList(IList<int> idList, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateGetSmartphoneListByGroupIdListMessage(_serverId, messageId, idList, startIndex, count, smartphoneSortType, isAscending);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns the answer or null. A logged exception and a missing answer look the same.
        /// </summary>
        public Message UpdateSmartphone(Smartphone smartphone)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SmartphoneMessageLibrary.CreateUpdateSmartphoneMessage(_serverId, messageId, smartphone);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// No try block. The payload is forwarded as an opaque string, and sendToProduction is
        /// passed to the builder.
        /// </summary>
        public Message SendPushNotification(string uniqueIdentifier, string payload, bool sendToProduction)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmartphoneMessageLibrary.CreateSendPushNotificationMessage(_serverId, messageId, uniqueIdentifier, payload, sendToProduction);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Unlike most methods, builds a typed message object with an object initializer and lets
        /// SmartphoneMessageLibrary.CreateMessage turn it into a Message. MessageId and ServerId
        /// must be set here because no builder parameter supplies them.
        /// </summary>
        public Message GetSmartphoneListBySmartphoneApp(GetSmartphoneListBySmartphoneApp getSmartphoneListBySmartphoneApp)
        {
            Message messageToSend = SmartphoneMessageLibrary.CreateMessage(
                            new GetSmartphoneListBySmartphoneAppMessage
                                {
                                        MessageId = Message.GenerateMessageId(),
                                        ServerId = _serverId,
                                        GetSmartphoneListBySmartphoneApp = getSmartphoneListBySmartphoneApp
                                });

            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Built the same way as GetSmartphoneListBySmartphoneApp, with both ids set in the
        /// initializer. No try block.
        /// </summary>
        public Message GetSmartphoneCountByApp(GetSmartphoneCountByApp getSmartphoneCountByApp)
        {
            Message messageToSend = SmartphoneMessageLibrary.CreateMessage(
                            new GetSmartphoneCountByAppMessage
                                {
                                        MessageId = Message.GenerateMessageId(),
                                        ServerId = _serverId,
                                        GetSmartphoneCountByApp = getSmartphoneCountByApp
                                });

            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }


        /// <summary>
        /// Also built through the typed-object path. Leaving out MessageId or ServerId in the
        /// initializer would send the request without them.
        /// </summary>
        public Message DeleteSmartphoneList(DeleteSmartphoneList deleteSmartphoneList)
        {
            Message messageToSend = SmartphoneMessageLibrary.CreateMessage(
                            new DeleteSmartphoneListMessage
                                {
                                        MessageId = Message.GenerateMessageId(),
                                        ServerId = _serverId,
                                        DeleteSmartphoneList = deleteSmartphoneList
                                });

            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        #endregion

        #region SmartphoneApp

        /// <summary>
        /// None of the SmartphoneApp methods catch exceptions, and all of them hand the answer back
        /// unchecked except DeleteSmartphoneApp(List&lt;int&gt;).
        /// </summary>
        public Message GetSmartphoneApps(List<int> smartphoneAppIdList)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmartphoneAppMessageLibrary.CreateGetSmartphoneAppListMessage(_serverId, messageId, smartphoneAppIdList);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message CreateSmartphoneApp(SmartphoneApp smartphoneApp)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmartphoneAppMessageLibrary.CreateCreateSmartphoneAppMessage(_serverId, messageId, smartphoneApp);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message UpdateSmartphoneApp(SmartphoneApp smartphoneApp)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmartphoneAppMessageLibrary.CreateUpdateSmartphoneAppMessage(_serverId, messageId, smartphoneApp);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Returns a bool, unlike the name-based overload, yet has no try block, so exceptions
        /// still reach the caller.
        /// </summary>
        public bool DeleteSmartphoneApp(List<int> idList)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmartphoneAppMessageLibrary.CreateDeleteSmartphoneAppsMessage(_serverId, messageId, idList);
            if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes by unique app name and returns the answer Message.
        /// </summary>
        public Message DeleteSmartphoneApp(string uniqueAppName)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmartphoneAppMessageLibrary.CreateDeleteSmartphoneAppMessage(_serverId, messageId, uniqueAppName);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message GetSmartphoneApp(string uniqueAppName)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SmartphoneAppMessageLibrary.CreateGetSmartphoneAppMessage(_serverId, messageId, uniqueAppName);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        #endregion

        /// <summary>
        /// Reads the answer with a forward-only XmlReader instead of GetMessageElement, and
        /// collects every element named SocialMediaAppTag at any depth. Results of
        /// SocialMediaApp.Deserialize are added without the null filter the other list methods use.
        /// An empty list means no matching elements or no answer; null means a logged exception.
        /// </summary>
        public List<SocialMediaApp> GetSocialMediaApps(List<int> socialMediaAppIdList)
        {
            try
            {
                List<SocialMediaApp> socialMediaApps = new List<SocialMediaApp>();
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAppMessageLibrary.CreateGetSocialMediaAppListMessage(_serverId, messageId, socialMediaAppIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);

                if (answerMessage != null)
                {
                    XmlReader reader = answerMessage.GetXmlReader();
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == DataModel.TagLibrary.SocialMediaAppTag)
                        {
                            // ReadSubtree gives Deserialize a reader limited to this element and
                            // its descendants.
                            SocialMediaApp app = SocialMediaApp.Deserialize(reader.ReadSubtree());
                            socialMediaApps.Add(app);
                        }
                    }
                }

                return socialMediaApps;
            }
            catch (Exception ex)
            {
                Logger.LogException( ex);
            }
            return null;
        }

        /// <summary>
        /// No try block; the answer is returned unchecked.
        /// </summary>
        public Message CreateSocialMediaApp(SocialMediaApp socialMediaApp)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SocialMediaAppMessageLibrary.CreateCreateSocialMediaAppMessage(_serverId, messageId, socialMediaApp);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Returns the answer from inside the try; a logged exception gives null.
        /// </summary>
        public Message UpdateSocialMediaApp(SocialMediaApp socialMediaApp)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAppMessageLibrary.CreateUpdateSocialMediaAppMessage(_serverId, messageId, socialMediaApp);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Unlike DeleteSmartphoneApp(List&lt;int&gt;), catches and logs exceptions and returns
        /// false for them.
        /// </summary>
        public bool DeleteSocialMediaApp(List<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAppMessageLibrary.CreateDeleteSocialMediaAppsMessage(_serverId, messageId, idList);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// No try block. Deletes by unique app name and returns the answer.
        /// </summary>
        public Message DeleteSocialMediaApp(string uniqueAppName)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SocialMediaAppMessageLibrary.CreateDeleteSocialMediaAppMessage(_serverId, messageId, uniqueAppName);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        public Message GetSocialMediaApp(string uniqueAppName)
        {
            string messageId = Message.GenerateMessageId();
            Message messageToSend = SocialMediaAppMessageLibrary.CreateGetSocialMediaAppMessage(_serverId, messageId, uniqueAppName);
            return _messageProcessor.SendAndWaitForAnswer(messageToSend);
        }

        /// <summary>
        /// Sends the accounts and the group id list in a single request.
        /// </summary>
        public Message AddSocialMediaAccountListToGroups(List<SocialMediaAccount> socialMediaAccounts, List<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAccountMessageLibrary.CreateAddSocialMediaAccountListToGroupsMessage(
                        _serverId,
                        messageId,
                        socialMediaAccounts,
                        groupIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// The unique app name travels alongside the account and is not checked here.
        /// </summary>
        public Message AddSocialMediaAccountToGroup(SocialMediaAccount socialMediaAccount, string socialMediaAccountUniqueAppName, List<int> groupIdList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAccountMessageLibrary.CreateAddSocialMediaAccountToGroupMessage(_serverId, messageId, socialMediaAccount, socialMediaAccountUniqueAppName, groupIdList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Removes many accounts from one group in one request, and returns the answer or null.
        /// </summary>
        public Message RemoveSocialMediaAccountListFromGroup(List<int> socialMediaAccountIdList, int groupId)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAccountMessageLibrary.CreateRemoveSocialMediaAccountListFromGroupMessage(_serverId, messageId, socialMediaAccountIdList, groupId);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// Sends the account and its site list together.
        /// </summary>
        public Message UpdateSocialMediaAccountToSite(SocialMediaAccount socialMediaAccount, SiteList siteList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAccountMessageLibrary.CreateUpdateSocialMediaAccountToSiteMessage(_serverId, messageId, socialMediaAccount, siteList);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Forwards paging values unchanged; unlike the smartphone variant, no sort type or
        /// direction is sent.
        /// </summary>
        public Message GetSocialMediaAccountListByGroupIdList(IList<int> idList, int? startIndex, int? count)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAccountMessageLibrary.CreateGetSocialMediaAccountListByGroupIdListMessage(_serverId, messageId, idList, startIndex, count);
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Takes a whole list despite the singular name and sends it as one request.
        /// </summary>
        public Message UpdateSocialMediaAccount(List<SocialMediaAccount> socialMediaAccounts)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = SocialMediaAccountMessageLibrary.CreateUpdateSocialMediaAccountMessage(_serverId, messageId, socialMediaAccounts);
                Message answerMessage = _messageProcessor.SendAndWaitForAnswer(messageToSend);
                if (answerMessage != null)
                {
                    return answerMessage;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            return null;
        }

        /// <summary>
        /// kind and kindIds go into one request, so the ids are read according to the chosen output
        /// type.
        /// </summary>
        public Message GetGisInformationObjectByKindList(OutputType kind, List<int> kindIds)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = GisInformationObjectMessageLibrary.CreateGetGisInformationObjectListByKindMessage(_serverId, messageId, kind, kindIds);
                
                return _messageProcessor.SendAndWaitForAnswer(messageToSend);
                

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }
        #region DomainEmailSettings

        /// <summary>
        /// Does not null-check the answer. If SendAndWaitForAnswer returns null, calling
        /// GetXmlReader on it throws a NullReferenceException, which the catch logs, and the method
        /// returns null.
        /// </summary>
        public List<DomainEmailSettings> GetDomainEmailSettingsList(List<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DomainEmailSettingsMessageLibrary.CreateGetDomainEmailSettingsListMessage(
                        _serverId,
                        messageId,
                        idList);

                List<DomainEmailSettings> domainEmailSettingsList;
                // Parsed with GetUpdateDomainEmailSettingsData, the same parser used for the
                // create and update answers below.
                DomainEmailSettingsMessageLibrary.GetUpdateDomainEmailSettingsData(
                        _messageProcessor.SendAndWaitForAnswer(messageToSend).GetXmlReader(),
                        out domainEmailSettingsList);

                return domainEmailSettingsList;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Wraps the single settings object in a one-element list for the list-based builder, and
        /// returns the first parsed entry. An answer that parses to null or an empty list yields
        /// null.
        /// </summary>
        public DomainEmailSettings CreateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DomainEmailSettingsMessageLibrary.CreateCreateDomainEmailSettingsMessage(
                        _serverId,
                        messageId,
                        new List<DomainEmailSettings> { domainEmailSettings });

                List<DomainEmailSettings> domainEmailSettingsList;
                DomainEmailSettingsMessageLibrary.GetUpdateDomainEmailSettingsData(
                        _messageProcessor.SendAndWaitForAnswer(messageToSend).GetXmlReader(),
                        out domainEmailSettingsList);

                // Returns the first entry only, so any extra entries in the answer are ignored.
                if (domainEmailSettingsList != null && domainEmailSettingsList.Count > 0)
                {
                    return domainEmailSettingsList[0];
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Same shape as CreateDomainEmailSettings: one-element list out, first parsed entry back,
        /// null when nothing parsed. A null answer throws at GetXmlReader and is logged.
        /// </summary>
        public DomainEmailSettings UpdateDomainEmailSettings(DomainEmailSettings domainEmailSettings)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DomainEmailSettingsMessageLibrary.CreateUpdateDomainEmailSettingsMessage(
                        _serverId,
                        messageId,
                        new List<DomainEmailSettings> { domainEmailSettings });

                List<DomainEmailSettings> domainEmailSettingsList;
                DomainEmailSettingsMessageLibrary.GetUpdateDomainEmailSettingsData(
                        _messageProcessor.SendAndWaitForAnswer(messageToSend).GetXmlReader(),
                        out domainEmailSettingsList);
                if (domainEmailSettingsList != null && domainEmailSettingsList.Count > 0)
                {
                    return domainEmailSettingsList[0];
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return null;
        }

        /// <summary>
        /// Deletes all ids in one request. True for any non-null answer, false after a logged
        /// exception.
        /// </summary>
        public bool DeleteDomainEmailSettings(List<int> idList)
        {
            try
            {
                string messageId = Message.GenerateMessageId();
                Message messageToSend = DomainEmailSettingsMessageLibrary.CreateDeleteDomainEmailSettingsListMessage(_serverId, messageId, idList);
                if (_messageProcessor.SendAndWaitForAnswer(messageToSend) != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return false;            
        }

        #endregion 
    }
}
