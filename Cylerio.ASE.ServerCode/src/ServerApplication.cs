using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.ServerCode.Redundancy;
using Cylerio.ASE.ServerCode.Server;
using Cylerio.ASE.ServerCode.Smartphones;
using Cylerio.ASE.ServerCode.Social_Media;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode
{
    /// <summary>
    /// The service: connects to the database, stores its own ASE server row, listens for the
    /// manager, the alert servers, the website and the other ASE servers, resumes the alerts that
    /// were not finished and runs the periodic work (closed connections, the queue, maintenance,
    /// silent pushes).
    /// </summary>
    public class ServerApplication
    {
        private const int ConnectionCheckInterval = 60000;
        private const int QueueInterval = 10000;

        private readonly object _syncObject = new object();
        private readonly List<BaseInterfaceServerListener> _listeners = new List<BaseInterfaceServerListener>();
        private readonly List<IAlertManager> _alertManagers = new List<IAlertManager>();
        private readonly List<Timer> _timers = new List<Timer>();
        private Facade _facade;
        private SocialMediaManager _socialMediaManager;
        private SmartphoneManager _smartphoneManager;
        private QueueManager _queueManager;

        public Facade Facade => _facade;

        public void Start()
        {
            Logger.LogInformation("Starting the ASE service");
            _facade = new Facade();
            _facade.GlobalDataManager.InitializeDb();
            var settings = _facade.GetConfigurationSettings(ConfigurationType.All);
            // The service's own row, which its templates and MS servers are linked to and which
            // the other ASE servers take as their backup; kept as it is when the name is stored.
            _facade.GlobalDataManager.AseServerDataManager.CreateAseServer(new AseServer(0, settings.GlobalSettings.ServerName, settings.GlobalSettings.IpAddressString, settings.GlobalSettings.Port));
            _socialMediaManager = new SocialMediaManager { SocialMediaConfigSettings = settings.SocialMediaConfigSettings };
            _facade.SocialMediaManager = _socialMediaManager;
            _smartphoneManager = new SmartphoneManager
            {
                SmartphoneConfigSettings = settings.SmartphoneConfigSettings,
                ProxySettings = settings.NetworkSettings.ProxySettings
            };
            _queueManager = new QueueManager(_facade);

            StartListeners(settings.GlobalSettings);
            ResumeAlerts(settings.GlobalSettings.ServerName);

            _timers.Add(new Timer(state => CheckOpenTcpConnections(), null, ConnectionCheckInterval, ConnectionCheckInterval));
            _timers.Add(new Timer(state => Run(_queueManager.HandleMessagesFromQueue), null, 0, QueueInterval));
            var maintenance = (int)Math.Min(settings.GlobalSettings.MaintenanceTimeSpan.TotalMilliseconds, int.MaxValue);
            _timers.Add(new Timer(state => Run(DoMaintenance), null, maintenance, maintenance));
            if (settings.SmartphoneConfigSettings.SilentPushInterval > 0)
            {
                var silentPush = (int)Math.Min(TimeSpan.FromHours(settings.SmartphoneConfigSettings.SilentPushInterval).TotalMilliseconds, int.MaxValue);
                _timers.Add(new Timer(state => Run(SendSilentPushNotifications), null, silentPush, silentPush));
            }

            Logger.LogInformation("The ASE service is started");
        }

        /// <summary>
        /// Stops what Start started, in the reverse order.
        /// </summary>
        public void Stop()
        {
            Logger.LogInformation("Stopping the ASE service");
            _timers.ForEach(timer => timer.Dispose());
            _timers.Clear();
            StopListeners();
            // Taken out of the list first: Dispose raises the finished event, whose Finish would
            // otherwise remove each from the list while it is walked.
            List<AlertManagerBase> alertManagers;
            lock (_syncObject)
            {
                alertManagers = _alertManagers.OfType<AlertManagerBase>().ToList();
                _alertManagers.Clear();
            }

            alertManagers.ForEach(alertManager => alertManager.Dispose());

            _queueManager?.Disconnect();
            _smartphoneManager?.Dispose();
            _socialMediaManager?.Dispose();
            _facade?.Dispose();
            Logger.LogInformation("The ASE service is stopped");
        }

        /// <summary>
        /// One listener for the manager, the alert servers, the website and, for the backups, the
        /// other ASE servers; each gets the facade at once.
        /// </summary>
        private void StartListeners(GlobalSettings globalSettings)
        {
            lock (_syncObject)
            {
                var serverName = globalSettings.ServerName;
                var listeners = new List<BaseInterfaceServerListener>
                {
                    new GuiInterfaceServer(globalSettings.GuiIpEndPoint, serverName),
                    new ASInterfaceServer(globalSettings.AsIpEndPoint, serverName),
                    new ASPClientInterfaceServer(globalSettings.AspClientIpEndPoint, serverName),
                    new BaseInterfaceServerListener(globalSettings.IpEndPoint, false, true, "ASE Server", serverName)
                };
                foreach (var listener in listeners)
                {
                    listener.RegisterFacade2(_facade);
                }

                listeners[0].ReconnectToClient += (sender, e) => ThreadPool.QueueUserWorkItem(state => Run(RestartListeners));
                listeners[0].ReconnectToDatabase += (sender, e) => ThreadPool.QueueUserWorkItem(state => Run(_facade.GlobalDataManager.InitializeDb));
                _listeners.AddRange(listeners);
            }
        }

        private void StopListeners()
        {
            lock (_syncObject)
            {
                _listeners.ForEach(listener => listener.Dispose());
                _listeners.Clear();
            }
        }

        /// <summary>
        /// The endpoints changed: the listeners are made again on the new ones.
        /// </summary>
        private void RestartListeners()
        {
            StopListeners();
            StartListeners(_facade.GetConfigurationSettings(ConfigurationType.All).GlobalSettings);
        }

        private void CheckOpenTcpConnections()
        {
            List<BaseInterfaceServerListener> listeners;
            lock (_syncObject)
            {
                listeners = _listeners.ToList();
            }

            listeners.ForEach(listener => Run(listener.CheckOpenTcpConnections));
        }

        /// <summary>
        /// Starts again the tasks of this server that were not finished, and the alerts that got
        /// new areas, with those areas.
        /// </summary>
        private void ResumeAlerts(string serverName)
        {
            var globalDataManager = _facade.GlobalDataManager;
            var tasks = (globalDataManager.AseTaskDataManager.GetIncompleteTasks() ?? new List<ASETask>())
                .Where(task => string.Equals(task.ServerName, serverName, StringComparison.OrdinalIgnoreCase)).ToList();
            var alerts = globalDataManager.AlertDataManager.GetIncompleteAlerts() ?? new List<AlertMessageBase>();
            var areaInfos = globalDataManager.AlertDataManager.GetAllExtendedAreaInfos() ?? new List<ExtendedAreaInfo>();
            foreach (var alertId in areaInfos.Select(info => info.AlertId).Distinct().Where(id => tasks.All(task => task.AlertId != id)))
            {
                var task = globalDataManager.AseTaskDataManager.GetTask(alertId, serverName, TaskType.Primary);
                if (task != null)
                {
                    tasks.Add(task);
                }
            }

            foreach (var task in tasks)
            {
                var alert = alerts.FirstOrDefault(item => item.Id == task.AlertId) ?? globalDataManager.AlertDataManager.GetAlert(task.AlertId);
                if (alert == null)
                {
                    continue;
                }

                var areas = areaInfos.Where(info => info.AlertId == alert.Id).ToList();
                Logger.LogInformation("Resuming alert " + alert.MessageId);
                var alertManager = new AlertManager(alert, _socialMediaManager, null);
                lock (_syncObject)
                {
                    _alertManagers.Add(alertManager);
                }

                alertManager.AlertManagerIsFinished += (sender, e) => Finish(alertManager);
                alertManager.StartExistingAlert(task, areas.Count > 0 ? areas : null);
            }
        }

        /// <summary>
        /// Deletes what expired: old events, confirmations that were never confirmed, and the
        /// smartphones that failed too often or were not updated for too long.
        /// </summary>
        private void DoMaintenance()
        {
            var globalDataManager = _facade.GlobalDataManager;
            var settings = _facade.GetConfigurationSettings(ConfigurationType.All);
            var expired = DateTime.Now - settings.GlobalSettings.ExpirationTimeSpan;
            globalDataManager.EventDataManager.DeleteAllExpiredEvents();
            globalDataManager.EmailDataManager.DeleteEmailConfirmations(expired);
            globalDataManager.SmsDataManager.DeleteSmsConfirmations(expired);
            globalDataManager.SmartphoneDataManager.CleanupInvalidSmartphones(settings.SmartphoneConfigSettings.MaxNumberOfFails, settings.SmartphoneConfigSettings.ExpirationTime);
        }

        /// <summary>
        /// Sends the silent push to every smartphone, per kind and app, so the apps can check in.
        /// </summary>
        private void SendSilentPushNotifications()
        {
            var globalDataManager = _facade.GlobalDataManager;
            var maxNumOfTries = _facade.GetConfigurationSettings(ConfigurationType.All).SmartphoneConfigSettings.MaxNumOfTries;
            foreach (var kind in new[] { SmartphoneKind.Android, SmartphoneKind.Iphone })
            {
                var payload = kind == SmartphoneKind.Android ? Constants.SilentPushPayloadAndroid : Constants.SilentPushPayloadIOS;
                foreach (var appSmartphones in (globalDataManager.SmartphoneDataManager.GetSmartphoneListByKind(kind) ?? new List<Smartphone>()).GroupBy(s => s.SmartphoneAppName))
                {
                    var app = globalDataManager.SmartphoneAppsDataManager.GetSmartphoneAppByUniqueAppName(appSmartphones.Key);
                    var job = new SmartphoneJob(DataManagers.AlertDataManager.GetUniqueJobId(), appSmartphones, maxNumOfTries, kind) { Message = payload };
                    _smartphoneManager.AddSmartphoneJob(job, app);
                }
            }
        }

        /// <summary>
        /// Forgets a finished alert manager and disposes it, which ends its push managers; its
        /// Dispose raises the finished event again, which then finds nothing to do.
        /// </summary>
        private void Finish(AlertManagerBase alertManager)
        {
            bool removed;
            lock (_syncObject)
            {
                removed = _alertManagers.Remove(alertManager);
            }

            if (removed)
            {
                alertManager.Dispose();
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
        }
    }
}
