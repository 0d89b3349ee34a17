using System;
using System.Net.Sockets;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.CommonLibrary.EventArgsCollection;

namespace Cylerio.ASE.ServerCode.Server {
  /// <summary>
  /// Class for MainClient
  /// </summary>
	public class MainClient {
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
    /// Networkstream
    /// </summary>
    private NetworkStream _networkStream;
    #endregion

    #region Events
    /// <summary>
    /// MessageReceived event for the MessageProccessor
    /// </summary>
    public event EventHandler<ItemEventArgs<Message>> MessageReceived {
      // Handlers attach straight to the processor, so removal must also go through this accessor
      // to find them.
      add { if (_messageProcessor != null) _messageProcessor.MessageReceived += value; }
      remove { if (_messageProcessor != null) _messageProcessor.MessageReceived -= value; }
    }


    #endregion

    #region Public Properties
    /// <summary>
    /// Requested TcpClient
    /// </summary>
    public TcpClient TcpClient {
      get { return _tcpClient; }
    }

    /// <summary>
    /// Check if the net connection is still present
    /// </summary>
    public bool IsConnected {
      get {
        // A message with no ids and an empty XML body only forces a write, so Connected reflects
        // the current socket state.
        var dummyMessage = new Message(null, null, "<XML/>");
        _messageProcessor.Send(dummyMessage);
        return _tcpClient.Connected;
      }
    }

    #endregion

    #region Constructor
    /// <summary>
    /// Constructor for MainClient
    /// </summary> 
    /// <param name="tcpClient">Requested tcpClient</param>
    /// <param name="timeOutAnswer">Time to wait for an answer</param>
    public MainClient(TcpClient tcpClient, int timeOutAnswer) {
      _tcpClient = tcpClient;
      _networkStream = tcpClient.GetStream();
      // The stream is set at creation, so the client can send at once. Processing is not started
      // here.
      _messageProcessor = new MessageProcessor(true, timeOutAnswer) { NetworkStream = _networkStream };
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Clean-up all the objects
    /// </summary>
    public void Dispose() {
      // The processor goes first so it stops using the stream before the stream and socket are
      // closed.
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
    #endregion

    
  }
}
