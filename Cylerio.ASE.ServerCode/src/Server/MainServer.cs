// using definitions
using System;
using System.Net;
using System.Net.Sockets;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Server
{
  /// <summary>
  /// Base MainServer for a server to server conncetion
  /// </summary>
  public class MainServer
  {
    #region Private fields
    /// <summary>
    /// IpEndPoint of the requested server
    /// </summary>
    private IPEndPoint _ipEndPoint;

    /// <summary>
    /// ServerName of the current server
    /// </summary>
    private readonly string _serverName;

    /// <summary>
    /// Name of the server to connect to
    /// </summary>
    private readonly string _serverToConnect;
    #endregion

    #region Protected Fields
    /// <summary>
    /// Current TcpClient
    /// </summary>
    protected TcpClient TcpClient;

    /// <summary>
    /// Message Processor of the current server
    /// </summary>
    protected readonly MessageProcessor _messageProcessor;

    /// <summary>
    /// Networkstream for sending data over the net
    /// </summary>
    protected NetworkStream networkStream;
    #endregion

    #region Private fields
    /// <summary>
    /// Current last message received over the net
    /// </summary>
    private Message _lastMessageReceived;
    #endregion

    #region Events
    /// <summary>
    /// Event for connection to client
    /// </summary>
    public event EventHandler ConnectedToClient;
    #endregion

    #region Public Properties

    /// <summary>
    /// The networkstream used to send messages
    /// </summary>
    public NetworkStream NetworkStream
    {
      get { return networkStream; }
      set
      {
        // Assigning the same stream again does nothing. Any other assignment closes the previous
        // stream first, so a replaced stream is not left open.
        if (networkStream != value)
        {

          if (networkStream != null) {
            networkStream.Close();
            networkStream.Dispose();
          }

          networkStream = value;
          // Keeps the processor on the same stream as this object. Setting null detaches it.
          _messageProcessor.NetworkStream = value;
        }
      }
    }

    /// <summary>
    /// Check if client is connected
    /// </summary>
    /// <returns>true if client is connected</returns>
    public bool IsConnected
    {
      get
      {
        // The stream is also required, since Connect sets it only after the socket reports
        // connected.
        return TcpClient != null && TcpClient.Connected && networkStream != null;
      }
    }

    /// <summary>
    /// The MessageProcessor
    /// </summary>
    public MessageProcessor MessageProcessor
    {
      get { return _messageProcessor; }
    }

    /// <summary>
    /// Current endpoint used for connecting
    /// </summary>
    public IPEndPoint IpEndPoint
    {
      get { return _ipEndPoint; }
      set
      {
        // A changed endpoint drops the current connection, and Connect must be called again.
        // Setting an equal endpoint keeps it.
        if (_ipEndPoint == null || !_ipEndPoint.Equals(value))
        {
          _ipEndPoint = value;
          Disconnect();
        }
      }
    }

    /// <summary>
    /// The last message that was received
    /// </summary>
    public Message LastMessageReceived
    {
      get { return _lastMessageReceived; }
    }

    /// <summary>
    /// Requested name of the server to connect to
    /// </summary>
    public string ServerToConnect {
      get { return _serverToConnect; }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Constructor for MainServer
    /// </summary>
    /// <param name="serverName">The name of the current server</param>
    /// <param name="timeOutAnswer">Maximum time to wait for an answer</param>
    /// <param name="serverToConnect">The name of the server to connect to</param>
    public MainServer(string serverName, int timeOutAnswer, string serverToConnect) {
      Logger.LogInformation("");
      _serverName = serverName;
      _serverToConnect = serverToConnect;
      // The processor lives as long as this object. Only the socket and stream are replaced across
      // reconnects.
      _messageProcessor = new MessageProcessor(true, timeOutAnswer);
      _messageProcessor.MessageReceived += MessageProcessorMessageReceived;
    }
    /// <summary>
    /// Contstructor for MainServer
    /// </summary>
    /// <param name="ipEndPoint">Curreent IpEndPoint</param>
    /// <param name="serverName">Name of the current server</param>
    /// <param name="timeOutAnswer">Maximum time to wait for an answer</param>
    /// <param name="serverToConnect">The name of the server to connect to</param>
    public MainServer(IPEndPoint ipEndPoint, string serverName, int timeOutAnswer, string serverToConnect) : this(serverName, timeOutAnswer, serverToConnect) {
      _ipEndPoint = ipEndPoint;
    }

    #endregion

    #region Public Methods


    /// <summary>
    /// Clean-up listener objecgts after use
    /// </summary>
    public virtual void Dispose() {
      Logger.LogInformation("");
      // Unsubscribes before disposing so the handler does not run against a disposed processor.
      _messageProcessor.MessageReceived -= MessageProcessorMessageReceived;
      _messageProcessor.Dispose();
      Disconnect();
    }

    /// <summary>
    /// Executes the connection
    /// </summary>
    /// <returns>Error message, or null when no error occurred</returns>
    public string Connect() {
      // Stays null when no endpoint is set, and no connection is tried then.
      string retVal = null;
      try {
        if (_ipEndPoint != null) {
          // Always starts from a new client, because a closed TcpClient cannot be connected again.
          Disconnect();
          TcpClient = new TcpClient();

          // Blocking connect. A failure lands in the catch and is returned as the exception text.
          TcpClient.Connect(_ipEndPoint);

          if (TcpClient.Connected) {
            NetworkStream = TcpClient.GetStream();
            OnConnectedToClient();
          }
        }

      }
      catch (Exception ex) {
        retVal = ex.Message;
        Logger.LogException(ex, false);
      }
      return retVal;
    }

    /// <summary>
    /// Close the connection
    /// </summary>
    public void Disconnect() {
      // The setter closes the stream and clears it on the processor before the socket is closed.
      NetworkStream = null;
      if (TcpClient != null) {
        TcpClient.Close();
        TcpClient = null;
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Invoke event that is connected to the client
    /// </summary>
    private void OnConnectedToClient() {
      if (ConnectedToClient != null) //Are there any subscribers
        ConnectedToClient(this, EventArgs.Empty);
    }

    #endregion

    #region EventHandlers

    /// <summary>
    /// Eventhandler for received messages
    /// </summary>
    private void MessageProcessorMessageReceived(object sender, ItemEventArgs<Message> e) {
      try {
        _lastMessageReceived = e.Item;
        var messageId = e.Item.MessageId;

        // A status request is answered with a standard answer that reuses the incoming id so the
        // peer can pair them. Other types are only stored as the last message.
        if (e.Item.MessageType == "StatusRequest") {
          var message = MainServerBackupMessageLibrary.CreateStatusRequestAnswer(_serverName, messageId);
          _messageProcessor.Send(message);
        }
      }
      catch (Exception ex) {
        Logger.LogException(ex);
      }
    }
    #endregion
  }
}
