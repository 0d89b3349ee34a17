/*
 * Provides the shared setup and teardown for alert managers that handle one alert each; subclasses
 * supply the start logic and CleanUp. The constructor logs the alert's message id, initializes the
 * database through a new Facade, loads all configuration, and builds a SmartphoneManager from its
 * smartphone and proxy settings. Errors the alert raises are stored as events through the global
 * data manager. Dispose undoes the error subscription, disposes the smartphone manager and calls
 * CleanUp without waiting for threads.
 */
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.ServerCode.DataManagers;
using Cylerio.ASE.ServerCode.Smartphones;
using Cylerio.ASE.ServerCode.Social_Media;
using Cylerio.CommonLibrary.Logging;
using System;

namespace Cylerio.ASE.ServerCode.Redundancy
{
    public abstract class AlertManagerBase : IAlertManager
    {
        protected AlertMessageBase _alert;
        protected ConfigurationSettings _configurationSettings;
        protected readonly GlobalDataManager _globalDataManager;
        protected readonly object _syncObject = new object();
        protected bool _isPrimaryTaskBusy;
        protected ASETask _primaryAseTask;
        protected Facade _facade;

        protected List<ExtendedAreaInfo> ExtendedGis;
        protected SocialMediaManager SocialMediaManager;
        protected SmartphoneManager SmartphoneManager;

        public event EventHandler AlertManagerIsFinished;

        public int AlertId => _alert.Id;

        public abstract void StartExistingAlert(ASETask aseTask, List<ExtendedAreaInfo> extendedAreaInfos);

        public abstract void StartBackupTask();

        public abstract void StartNewAlert();

        protected AlertManagerBase(AlertMessageBase alert, SocialMediaManager socialMediaManager)
        {
            Logger.LogInformation(alert.MessageId);
            _alert = alert;
            _facade = new Facade();
            // The database is initialized before the data manager is kept and configuration is
            // read through the same facade.
            _facade.GlobalDataManager.InitializeDb();
            _globalDataManager = _facade.GlobalDataManager;
            _configurationSettings = _facade.GetConfigurationSettings(ConfigurationType.All);

            SocialMediaManager = socialMediaManager;

            SmartphoneManager = new SmartphoneManager
            {
                SmartphoneConfigSettings = _configurationSettings.SmartphoneConfigSettings,
                ProxySettings = _configurationSettings.NetworkSettings.ProxySettings
            };

            // This handler keeps the alert referencing this manager until Dispose removes it.
            alert.ErrorEvent += OnErrorEvent;
        }


        public void Dispose()
        {
            Logger.LogInformation(_alert.MessageId);
            _alert.ErrorEvent -= OnErrorEvent;

            // Setting the field to null means a second Dispose skips this block, though CleanUp
            // still runs again.
            if (SmartphoneManager != null)
            {
                SmartphoneManager.Dispose();
                SmartphoneManager = null;
            }

            // Passes false, overriding CleanUp's default of true, so subclass cleanup is not asked
            // to wait for threads.
            CleanUp(false);
        }

        protected void OnAlertManagerIsFinished(EventArgs args)
        {
            AlertManagerIsFinished?.Invoke(this, args);
        }

        protected abstract void CleanUp(bool waitForThreads = true);

        private void OnErrorEvent(object sender, IErrorEventArgs e)
        {
            // Each error the alert reports is recorded as one event.
            _globalDataManager.EventDataManager.CreateEvent(e.Error);
        }
    }
}
