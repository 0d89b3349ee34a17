/*
 * Opens a TCP connection by trying each non-null endpoint in array order until one connects, then
 * keeps the stream in its own field and in the inherited NetworkStream property. ConnectedToClient
 * reports true after a successful connect and false from every Disconnect call. Disconnect is also
 * reached through Dispose, through setting IsConnected to false, and before each connection
 * attempt. Initialize only stores the endpoint list, so its other arguments have no effect here.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary.Clients
{
    public class ClientMessageProcessor : MessageProcessor
    {
        #region Event Declarations

        /// <summary>
        /// Occurs if the client is connected to the ase server.
        /// </summary>
        public event EventHandler<ItemEventArgs<bool>> ConnectedToClient;

        #endregion
        #region Member Variables
        // Ip-Adress der ASE, mit der verbunden werden soll.
        private IPEndPoint[] _ipEndPoints = null;

        // Tcp-Client, mit dem die Verbindung zur ASE aufgebaut wird.
        protected TcpClient _tcpClient = null;

        // <summary>
        // Die NetworkStream Instanz, die dem TcpClient zugeordnet ist.
        // </summary>
        protected NetworkStream networkStream = null;
        #endregion Member Variables

        #region Properties

        /// <summary>
        /// Reads and writes go through a lock on the instance, so a read never overlaps a write
        /// made through this property.
        /// </summary>
        public IPEndPoint[] IPEndPoints
        {
            get
            {
                lock (this)
                {
                    return _ipEndPoints;
                }
            }
            set
            {
                lock (this)
                {
                    _ipEndPoints = value;
                }
            }
        }

        /// <summary>
        /// <para>True: Verbindung besteht.</para>
        /// <para>False: Verbindung besteht nicht.</para>
        /// </summary>
        public bool IsConnected
        {
            // All three checks must hold. After a failed attempt, a client object can exist while
            // the stream is still null, and this then reports false.
            get { return _tcpClient != null && _tcpClient.Connected && networkStream != null; }
            set
            {
                // Setting true does nothing; a connection is only made by calling Connect.
                if (value == false)
                {
                    Disconnect();
                }
            }
        }

        #endregion Properties
        #region Construction and Destruction
        public ClientMessageProcessor(bool internalUse)
            : base(internalUse)
        {
        }

        public ClientMessageProcessor(bool internalUse, int timeOutAnswer)
            : base(internalUse, timeOutAnswer)
        {
        }

        public ClientMessageProcessor(bool internalUse, int timeOutAnswer, bool startProcessing)
            : base(internalUse, timeOutAnswer, startProcessing)
        {
        }

        /// <summary>
        /// Only the endpoint array is kept; the remaining parameters are accepted but unused in
        /// this method.
        /// </summary>
        public void Initialize(IPEndPoint[] ipEndPoints, bool internalUse, string serverId, int timeOut, bool onlyOutgoingMessages)
        {
            _ipEndPoints = ipEndPoints;
        }

        /// <summary>
        /// Releasing the processor closes the stream and client and raises ConnectedToClient with
        /// false.
        /// </summary>
        public override void Dispose()
        {
            Disconnect();
        }
        #endregion Construction and Destruction
        #region Public Methods

        /// <summary>
        /// Baut eine Tcp-Verbindung zum ASE-Server auf.
        /// </summary>
        public bool Connect()
        {
            // A null or empty endpoint array skips the loop and returns false without touching any
            // existing connection.
            if (_ipEndPoints != null && _ipEndPoints.Length > 0)
            {
                // Null entries are skipped. For example, with endpoints [null, A, B], A is tried
                // first and B is tried only if A throws or does not connect.
                foreach (var ipEndPoint in _ipEndPoints.Where(ipEndPoint => ipEndPoint != null))
                {
                    try
                    {
                        // Each attempt first tears down any earlier stream and client, so
                        // listeners get a false event before every try.
                        Disconnect();
                        _tcpClient = new TcpClient();
                        _tcpClient.Connect(ipEndPoint);
                        if (_tcpClient.Connected)
                        {
                            Logger.LogInformation("Connection With ASE Server " + ipEndPoint);
                            networkStream = _tcpClient.GetStream();
                            // The stream is stored twice: the local field drives IsConnected and
                            // Disconnect, and the inherited property is set for the base
                            // processor.
                            NetworkStream = networkStream;
                            OnConnectedToClient(new ItemEventArgs<bool>(true));
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed endpoint is only logged, and the loop moves on to the next
                        // endpoint.
                        Logger.LogException(ex, false);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Beendet die Tcp-Verbindung zum Partner.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // The stream is non-null only after a successful Connect, so this branch logs and
                // closes just real connections.
                if (networkStream != null)
                {
                    // The remote endpoint is read here because the client is still open; after
                    // Close it could no longer be logged.
                    Logger.LogInformation("Connection With ASE Server " + _tcpClient.Client.RemoteEndPoint + " Closed");
                    // When a stream existed, listeners get false here and again after the client
                    // is closed.
                    OnConnectedToClient(new ItemEventArgs<bool>(false));
                    networkStream.Close();
                    networkStream = null;
                    NetworkStream = null;
                }
                if (_tcpClient != null)
                {
                    _tcpClient.Close();
                    _tcpClient = null;
                }
                // Raised on every call, even when nothing was connected.
                OnConnectedToClient(new ItemEventArgs<bool>(false));
            }
            catch (Exception ex)
            {
                // Any failure while closing is logged and not rethrown, so callers such as Connect
                // and Dispose carry on.
                Logger.LogException(ex);
            }
        }

        #endregion
        #region Event Invocation

        /// <summary>
        /// This method raises the <see cref="ConnectedToClient"/> event.
        /// </summary>
        /// <param name="args">The event parameters.</param>
        private void OnConnectedToClient(ItemEventArgs<bool> args)
        {
            // With no subscribers the event field is null, so this check prevents a
            // NullReferenceException.
            if (ConnectedToClient != null)
                ConnectedToClient(this, args);
        }

        #endregion
    }
}
