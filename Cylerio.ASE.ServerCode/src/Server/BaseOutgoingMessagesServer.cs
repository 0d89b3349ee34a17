// using definitions
using System;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;
using Message = Cylerio.ASE.DataModel.Communication.Message;

namespace Cylerio.ASE.ServerCode.Server {
  /// <summary>
  /// Class for sending outgoing messages to a Client
  /// </summary>
  public class BaseOutgoingMessagesServer {
    #region Private fields

    /// <summary>
    /// MessageProcessor for sending messages
    /// </summary>
    private MessageProcessor _messageProcessor;

    /// <summary>
    /// Id of the server
    /// </summary>
    private readonly string _serverId;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor for BaseOutgoingMessagesServer
    /// </summary>
    /// <param name="messageProcessor">Current messageProcessor</param>
    /// <param name="serverId">REquested serverId</param>
    public BaseOutgoingMessagesServer(MessageProcessor messageProcessor, string serverId) {
      // The processor is shared with the incoming side and the owning connection. This class only
      // sends through it.
      _messageProcessor = messageProcessor;
      _serverId = serverId;
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Clean-up of all objects
    /// </summary>
    public void Dispose() {
      // Only drops the reference; the owner disposes the processor itself. A send after this
      // throws inside the try and is only logged.
      _messageProcessor = null;
    }
    #endregion

    #region Public Sendmessage methods


    /// <summary>
    /// Sends a message to check net connection
    /// </summary>
    public void SendStatusRequestMessage() {
      try {
        // A processor without a stream has no connection, so nothing is sent and no error is
        // raised.
        if (_messageProcessor.NetworkStream == null) return;

        var messageId = Message.GenerateMessageId();
        var message = MainServerBackupMessageLibrary.CreateStatusRequestMessage(_serverId, messageId);
        _messageProcessor.Send(message);
      }
      catch (Exception ex) {
        // Send failures are logged and swallowed, so callers such as IsConnected never see them.
        Logger.LogException(ex);
      }
    }

    /// <summary>
    /// Sends a message to the client with the IMM sites
    /// </summary>
    /// <param name="includeDomain">Are the domains to be included</param>
    public void SendGetAsSitesMessage(bool includeDomain) {
      try {
        if (_messageProcessor.NetworkStream == null) return;

        var messageId = Message.GenerateMessageId();
        var message = SiteMessageLibrary.CreateGetASSitesMessage(_serverId, messageId, includeDomain);
        _messageProcessor.Send(message);
      }
      catch (Exception ex) {
        Logger.LogException(ex);
      }
    }

    /// <summary>
    /// Sends a message to the client with the IMM sites
    /// </summary>
    /// <param name="includeDomain">Are the domains to be included</param>
    /// <returns>Message with the IMM sites</returns>
    public Message GetAsSites(bool includeDomain) {
      try {
        // Null means either no stream or a failure, and callers cannot tell which.
        if (_messageProcessor.NetworkStream == null) return null;

        var messageId = Message.GenerateMessageId();
        var message = SiteMessageLibrary.CreateGetASSitesMessage(_serverId, messageId, includeDomain);
        // Blocks until the answer arrives or the processor's answer timeout runs out.
        return _messageProcessor.SendAndWaitForAnswer(message);
      }
      catch (Exception ex) {
        Logger.LogException(ex);
      }
      return null;
    }
    #endregion
  }
}
