using System;
using System.Net.Sockets;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Server {
  /// <summary>
  /// Class for BaseServerObject
  /// </summary>
  public class ServerObject {
    #region private Fields
    /// <summary>
    /// Server side Tcp client
    /// </summary>
    private TcpClient _tcpClient;

    /// <summary>
    /// MessageProccesor for Incomming and outgoing messages
    /// </summary>
    private readonly MessageProcessor _messageProcessor;

    /// <summary>
    /// Incomming messages BaseIncommingMessageServer
    /// </summary>
    private readonly BaseIncomingMessagesServer _baseIncomingMessagesServer;

    /// <summary>
    /// BaseOutgoingMessageServer
    /// </summary>
    private readonly BaseOutgoingMessagesServer _baseOutgoingMessagesServer;

    /// <summary>
    /// Networkstream
    /// </summary>
    private NetworkStream _networkStream;
    #endregion

    #region Public Properties
    /// <summary>
    /// Incoming handler sharing this object's processor.
    /// </summary>
    public BaseIncomingMessagesServer BaseIncomingMessagesServer {
      get { return _baseIncomingMessagesServer; }
    }

    public BaseOutgoingMessagesServer BaseOutgoingMessagesServer {
      get { return _baseOutgoingMessagesServer; }
    }

    /// <summary>
    /// Check if the net connection is still present
    /// </summary>
    public bool IsConnected {
      get {
        // The status request forces a write so Connected reflects the current socket state.
        _baseOutgoingMessagesServer.SendStatusRequestMessage();
        return _tcpClient.Connected;
      }
    }

    /// <summary>
    /// Requested TcpClient
    /// </summary>
    public TcpClient TcpClient {
      get { return _tcpClient; }
    }

    #endregion

    #region Constructor
    /// <summary>
    /// Constructor for ServerObject
    /// </summary>
    /// <param name="internalUse">Is the message for internal use</param>
    /// <param name="extended">Extended message</param>
    /// <param name="facade">Current facade</param>
    /// <param name="tcpClient">Current tcpClient</param>
    /// <param name="serverId">Requested Id</param>
    public ServerObject(bool internalUse, bool extended, Facade facade, TcpClient tcpClient, string serverId) {
      _tcpClient = tcpClient;
      _networkStream = tcpClient.GetStream();
      // Only internalUse is passed, so the other processor settings keep their defaults.
      _messageProcessor = new MessageProcessor(internalUse) { NetworkStream = _networkStream };
      _baseIncomingMessagesServer = new BaseIncomingMessagesServer(_messageProcessor, facade);
      _baseOutgoingMessagesServer = new BaseOutgoingMessagesServer(_messageProcessor, serverId);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Clean-up all the objects
    /// </summary>
    public void Dispose() {
      // Releases the message servers, then the processor, then the stream and socket. Any
      // exception is logged and not rethrown.
      try {
        _baseOutgoingMessagesServer.Dispose();
        _baseIncomingMessagesServer.Dispose();
        _messageProcessor.Dispose();

        if (_networkStream != null) {
          _networkStream.Close();
          _networkStream = null;
        }
        if (_tcpClient != null) {
          _tcpClient.Close();
          _tcpClient = null;
        }
      }
      catch (Exception ex) {
        Logger.LogException(ex);
      }
    }
    #endregion
  }
}
