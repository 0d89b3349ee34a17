/*
 * Accepts TCP connections on a background thread and wraps each one in a BaseInterfaceServer that
 * starts processing at once. Connections are tracked in ServerList, and every access to that list
 * goes through _syncObject. A facade set through RegisterFacade2 is handed to each new connection,
 * and its events are relayed through this listener's own events. CheckOpenTcpConnections prunes
 * dead connections, and Dispose stops the loop and closes everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.ServerCode.Server
{
  public class BaseInterfaceServerListener
  {
    #region Event declaration

    public event EventHandler ConnectedToClient;
    public event EventHandler ReconnectToClient;
    public event EventHandler ReconnectToDatabase;
    #endregion



    protected readonly string ServerId;

    #region Properties

    public IPEndPoint IPEndPoint
    {
      get
      {
        lock (_syncObject)
        {
          return _ipEndPoint;
        }
      }

    }

    public int OpenTcpConnectionsCount
    {
      get
      {
        lock (_syncObject)
        {
          
          return ServerList.Count;
        }
      }
    }

    #endregion

    #region Private Variables

    private readonly Thread _tcpListenThread;
    private readonly string _tcpClientName;
    /// <summary>
    /// Holds the open connections. It is shared between the accept thread and callers, so callers
    /// lock _syncObject while using it.
    /// </summary>
    protected List<BaseInterfaceServer> ServerList = new List<BaseInterfaceServer>();
    private Facade _facade;
    private readonly bool _extended;
    private readonly bool _internalUse;
    private TcpListener _tcpListener;
    private readonly IPEndPoint _ipEndPoint;
    private readonly object _syncObject;
    private bool _stopThread;

    #endregion

    public BaseInterfaceServerListener(IPEndPoint ipEndPoint, bool extended, bool internalUse,
      string tcpClientName, string serverId, bool registerEvents)
      : this(ipEndPoint, extended, internalUse, tcpClientName, serverId)
    {
     
    }

    #region Constructor

    public BaseInterfaceServerListener(IPEndPoint ipEndPoint, bool extended, bool internalUse, string tcpClientName, string serverId)
    {
      _ipEndPoint = ipEndPoint;
      _tcpClientName = tcpClientName;
      _extended = extended;
      _internalUse = internalUse;
      ServerId = serverId;
      _syncObject = new object();
      // The thread starts in the constructor, so listening begins as soon as the object exists. As
      // a background thread, it does not keep the process alive.
      _tcpListenThread = new Thread(TcpListen);
      _tcpListenThread.IsBackground = true;
      _tcpListenThread.Start();
    }

    #endregion

    #region Methods
    public void Dispose()
    {
      // The flag is set before the listener stops. Stop makes the blocking accept throw, the inner
      // catch sleeps one second, and then the loop sees the flag and exits.
      _stopThread = true;
      if (_tcpListener != null)
        _tcpListener.Stop();
      if (_facade != null)
        UnRegisterFacade(_facade);
      _facade = null;
      foreach (BaseInterfaceServer serverObject in ServerList)
        serverObject.Dispose();
      ServerList.Clear();
    }

    /// <summary>
    /// Call this before clients connect. A connection accepted earlier keeps the null facade it was
    /// built with.
    /// </summary>
    public void RegisterFacade2(Facade facade)
    {
      _facade = facade;
      RegisterFacade(_facade);
    }
    public void CheckOpenTcpConnections()
    {
      List<BaseInterfaceServer> workingList = new List<BaseInterfaceServer>();
      lock (_syncObject)
      {
        // The list is copied under the lock so that IsConnected, which sends a status request on
        // each connection, runs without holding the lock and does not block the accept thread.
        workingList.AddRange(ServerList);
      }
      if (workingList.Count <= 0) return;
      List<BaseInterfaceServer> listOfConnectionsClosedAlready =
          workingList.Where(serverObject => serverObject.IsConnected == false).ToList();
      lock (_syncObject)
      {
        foreach (BaseInterfaceServer serverObject in listOfConnectionsClosedAlready)
        {
          Logger.LogInformation("Removing closed Tcp connections");
          ServerList.Remove(serverObject);
          // The remote end point is logged before Dispose, because Dispose clears the connection's
          // TcpClient.
          Logger.LogInformation("Connection With " + _tcpClientName + " " + serverObject.TcpClient.Client.RemoteEndPoint + " Closed");
          serverObject.Dispose();
        }
      }
    }

    /// <summary>
    /// Passes the facade's event on to this listener's subscribers, keeping the original sender.
    /// </summary>
    protected internal void Facade_ReconnectToDatabase(object sender, EventArgs e)
    {
      if (ReconnectToDatabase != null)
        ReconnectToDatabase(sender, e);
    }

    protected internal void FacadeIpEndPointsChanged(object sender, EventArgs e)
    {
      if (ReconnectToClient != null)
        ReconnectToClient(sender, e);
    }

    private void UnRegisterFacade(Facade facade)
    {
      facade.ReconnectToDatabase -= Facade_ReconnectToDatabase;
      facade.IpEndPointsChanged -= FacadeIpEndPointsChanged;
    }

    private void RegisterFacade(Facade facade)
    {
      facade.ReconnectToDatabase += Facade_ReconnectToDatabase;
      facade.IpEndPointsChanged += FacadeIpEndPointsChanged;
    }

    private void TcpListen()
    {
      Logger.LogInformation("Thread Started:Accept Tcp Connections From " + _tcpClientName);
      try
      {
        // If the end point is null, no listener is created, so Start throws and the outer catch
        // ends the thread.
        if (_ipEndPoint != null)
          _tcpListener = new TcpListener(_ipEndPoint); //Creates the TCP Listener

        _tcpListener.Start(); //Starts the TCP listener

        while (!_stopThread)
        {
          try
          {
            TcpClient tcpClientConnection = _tcpListener.AcceptTcpClient();
            Logger.LogInformation("Connection With " + _tcpClientName + " " + tcpClientConnection.Client.RemoteEndPoint);
            // Each connection gets the facade that is current at the moment it is accepted.
            BaseInterfaceServer tcpInterfaceConnection = new BaseInterfaceServer(_internalUse, _extended,
                                                                                 tcpClientConnection, ServerId, _facade);
            tcpInterfaceConnection.StartProcessing();
            lock (_syncObject)
            {
              ServerList.Add(tcpInterfaceConnection);
            }
            OnConnectedToClient();
          }
          catch (Exception ex)
          {
            // Any failure in accepting or setting up a single connection is logged, and the loop
            // pauses one second before the next try.
            Logger.LogException(ex, false);
            Thread.Sleep(1000);
          }
        }
      }
      catch (Exception ex)
      {
        Logger.LogException(ex);
      }
      Logger.LogInformation("Thread Stopped");
    }

    private void OnConnectedToClient()
    {
      if (ConnectedToClient != null)
        ConnectedToClient(this, EventArgs.Empty);
    }

    #endregion

  }
}
