using System;
using System.Net.Sockets;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.DAL;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Server {
  /// <summary>
  /// Class for MainServer
  /// </summary>
  public class BaseInterfaceServer {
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

    /// <summary>
    /// Application facade
    /// </summary>
    private Facade _facade;

    #endregion

    #region Public Properties
    /// <summary>
    /// Current BaseIncommingMessageServer
    /// </summary>
    public BaseIncomingMessagesServer BaseIncomingMessagesServer {
      get { return _baseIncomingMessagesServer; }
    }

    /// <summary>
    /// Current BaseOutgoingMessageServer
    /// </summary>
    public BaseOutgoingMessagesServer BaseOutgoingMessagesServer {
      get { return _baseOutgoingMessagesServer; }
    }

    /// <summary>
    /// Check if the net connection is still present
    /// </summary>
    public bool IsConnected {
      get {
        // Writing first makes a dead socket show up. TcpClient.Connected only reflects the last
        // I/O operation, so without the send a dropped peer could still read as connected.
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

    /// <summary>
    /// Requested Facade
    /// </summary>
    public Facade Facade {
      get { return _facade; }
    }
    #endregion

    #region Constructor
    /// <summary>
    /// constructor for BaseInterfaceServer
    /// </summary>
    /// <param name="internalUse">Is the message used internally</param>
    /// <param name="extended">Is it extended</param>
    /// <param name="tcpClient">Current tcpClient</param>
    /// <param name="serverId">Requested Id</param> 
    /// <param name="facade">Current facade</param>
    public BaseInterfaceServer(bool internalUse, bool extended, TcpClient tcpClient, string serverId, Facade facade) {
      _tcpClient = tcpClient;
      _networkStream = tcpClient.GetStream();
      _facade = facade;
      // 60000 is passed as the answer timeout, the same argument MainClient fills from
      // timeOutAnswer. The stream is set before either message server is built, so both wrap a
      // ready processor.
      _messageProcessor = new MessageProcessor(internalUse, 60000, false) { NetworkStream = _networkStream };
      _baseIncomingMessagesServer = new BaseIncomingMessagesServer(_messageProcessor, _facade);
      _baseOutgoingMessagesServer = new BaseOutgoingMessagesServer(_messageProcessor, serverId);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Start message processing
    /// </summary>
    public void StartProcessing() {
      _messageProcessor.StartProcessing();
    }


    /// <summary>
    /// Clean-up all the objects
    /// </summary>
    public void Dispose() {
      try {
        // The message servers release the processor first, then the processor is disposed, and
        // only then are the stream and socket it used closed.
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

        // The whole sequence is in one try. An exception is logged and not rethrown.
        _facade = null;
      }
      catch (Exception ex) {
        Logger.LogException(ex);
      }
    }
    #endregion
  }
}
