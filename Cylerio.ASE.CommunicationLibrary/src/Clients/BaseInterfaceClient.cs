/*
 * Keeps a single TCP connection that tries a list of endpoints in order and uses the first one
 * that accepts. Initialize must run first: it stores the endpoints and builds the MessageProcessor
 * and the BaseOutgoingMessagesClient that shares it. TimeOut, the NetworkStream setter and Connect
 * all reach through that processor. Connect drops any earlier connection before each attempt,
 * hands the new stream to the processor and raises ConnectedToClient. Disconnect undoes this and
 * reports false. Failures are logged and surfaced through ErrorMessage and its change event.
 */
using Cylerio.ASE.CommunicationLibrary.Outgoing;
using Cylerio.CommonLibrary.EventArgsCollection;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Cylerio.ASE.CommunicationLibrary.Clients
{
    public class BaseInterfaceClient
    {
        private IPEndPoint[] _ipEndPoints;
        protected TcpClient _tcpClient;
        protected MessageProcessor _messageProcessor;

        protected NetworkStream networkStream;

        /// <summary>
        /// This property is write-only and forwards straight to the processor, so it needs
        /// Initialize to have run.
        /// </summary>
        public int TimeOut { set { _messageProcessor.TimeOut = value; } }

        private BaseOutgoingMessagesClient _baseOutgoingMessagesClient;
        public BaseOutgoingMessagesClient BaseOutgoingMessagesClient { get { return _baseOutgoingMessagesClient; } }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                // Only a real change raises ErrorMessageChanged, so setting null again after a
                // connect stays silent.
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnErrorMessageChanged(new ItemEventArgs<string>(_errorMessage));
                }
            }
        }

        public NetworkStream NetworkStream
        {
            get
            {
                return networkStream;
            }

            set
            {
                // Reassigning the current stream does nothing. Otherwise the old stream is closed
                // and disposed, and the processor is pointed at the new one.
                if (networkStream != value)
                {
                    if (networkStream != null)
                    {
                        networkStream.Close();
                        networkStream.Dispose();
                    }
                    networkStream = value;
                    _messageProcessor.NetworkStream = value;
                }
            }
        }

        public IPEndPoint[] IPEndPoints { get { lock (this) { return _ipEndPoints; } } set { lock (this) { _ipEndPoints = value; } } }

        public event EventHandler<ItemEventArgs<bool>> ConnectedToClient;

        public event EventHandler<ItemEventArgs<string>> ErrorMessageChanged;
        private void OnErrorMessageChanged(ItemEventArgs<string> args) { if (ErrorMessageChanged != null) ErrorMessageChanged(this, args); }

        public void Initialize(IPEndPoint[] ipEndPoints, bool internalUse, string serverId, int timeOut, bool onlyOutgoingMessages)
        {
            this._ipEndPoints = ipEndPoints;

            _messageProcessor = new MessageProcessor(internalUse, timeOut);
            _baseOutgoingMessagesClient = new BaseOutgoingMessagesClient(_messageProcessor, serverId);
        }

        public virtual void Dispose()
        {
            // The processor is disposed before the connection is closed.
            if (_messageProcessor != null)
                _messageProcessor.Dispose();

            this.Disconnect();
        }


        public bool Connect()
        {
            Logger.LogInformation("Begin connecting");

            if (_ipEndPoints != null && _ipEndPoints.Length > 0)
            {
                // Null entries are skipped, and endpoints are tried in array order. For [A, B]
                // where A refuses, A's exception message lands in ErrorMessage, and then B
                // connects and clears it.
                foreach (var ipEndPoint in _ipEndPoints.Where(ipEndPoint => ipEndPoint != null))
                {
                    try
                    {
                        // Clears whatever a previous attempt or connection left behind, and raises
                        // ConnectedToClient with false each time.
                        Disconnect();

                        _tcpClient = new TcpClient();
                        _tcpClient.Connect(ipEndPoint);

                        if (_tcpClient.Connected)
                        {
                            Logger.LogInformation("Connection With ASE Server " + ipEndPoint);
                            NetworkStream = _tcpClient.GetStream();

                            ErrorMessage = null;

                            OnConnectedToClient(new ItemEventArgs<bool>(true));

                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorMessage = ex.Message;
                        Logger.LogException(ex, false);
                    }
                }
            }

            // This is reached with no endpoints, with only null endpoints, or when every attempt
            // threw. ErrorMessage then holds the last failure's message.
            return false;
        }


        public void Disconnect()
        {
            try
            {
                if (networkStream != null)
                {
                    Logger.LogInformation("Connection With ASE Server " + _tcpClient.Client.RemoteEndPoint + " Closed");
                    OnConnectedToClient(new ItemEventArgs<bool>(false));

                    networkStream.Close();

                    // The assignment goes through the property so the processor's stream is
                    // cleared too.
                    NetworkStream = null;
                }

                if (_tcpClient != null)
                {
                    _tcpClient.Close();
                    _tcpClient = null;
                }

                // This is raised even when nothing was open, so every call reports false at least
                // once.
                OnConnectedToClient(new ItemEventArgs<bool>(false));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        public bool IsConnected
        {
            get
            {
                // All three must hold, so a client whose stream has been dropped counts as
                // disconnected.
                return _tcpClient != null && _tcpClient.Connected && networkStream != null;
            }
            set
            {
                // Setting true does nothing, and only false disconnects.
                if (!value) Disconnect();
            }
        }

        private void OnConnectedToClient(ItemEventArgs<bool> args) { if (ConnectedToClient != null) ConnectedToClient(this, args); }

    }
}
