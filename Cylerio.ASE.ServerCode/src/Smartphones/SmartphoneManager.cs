/*
 * Routes each smartphone job to a push manager keyed by the job's kind and the app's id, creating
 * and configuring that manager on first use so later jobs for the same pair share its queue and
 * worker thread. The dictionary and the user count are touched only under one lock, so creating,
 * enqueueing and cleanup never interleave. Settings are copied into a manager only when it is
 * created, so changing SmartphoneConfigSettings later affects only managers made afterwards.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    /// <summary>
    /// Keeps one push manager per smartphone kind and app, as SocialMediaManager does for social
    /// media: Android, and iPhone apps that use FCM, go through Firebase; other iPhone apps through
    /// the HTTP/2 helper when Http2Enabled, else the binary APNs interface.
    /// </summary>
    public class SmartphoneManager
    {
        /// <summary>
        /// The key pairs kind with app id, so two apps of the same kind get separate managers and
        /// queues, e.g. (Android, 3) and (Android, 7).
        /// </summary>
        private readonly Dictionary<KeyValuePair<SmartphoneKind, int>, SmartphoneBaseManager> _managers =
            new Dictionary<KeyValuePair<SmartphoneKind, int>, SmartphoneBaseManager>();
        private readonly object _syncObject = new object();
        /// <summary>
        /// Number of SetRemovalFlag(true) calls not yet matched by a false.
        /// </summary>
        private int _count;

        public SmartphoneConfigSettings SmartphoneConfigSettings { get; set; }

        public ProxySettings ProxySettings { get; set; }

        public void AddSmartphoneJob(SmartphoneJob job, SmartphoneApp smartphoneApp)
        {
            // A null job is dropped without logging anything.
            if (job == null)
            {
                return;
            }

            if (smartphoneApp == null)
            {
                // Without an app no manager can be chosen, so the job is ended at once with an
                // error instead of being queued.
                job.AddError(new Error(job.Id.ToString(), "SmartphoneApp", "SmartphoneApp Not Found"), false);
                job.ForceJobDone();
                return;
            }

            lock (_syncObject)
            {
                try
                {
                    var key = new KeyValuePair<SmartphoneKind, int>(job.Kind, smartphoneApp.Id);
                    if (!_managers.TryGetValue(key, out var manager))
                    {
                        // If creation throws, nothing is stored for the key, so the next job for
                        // the same pair tries again.
                        manager = CreateManager(job.Kind, smartphoneApp);
                        manager.SmartphoneApp = smartphoneApp;
                        // Setting this also resets the manager's sleep time from InitialSleepTime.
                        manager.SmartphoneConfigSettings = SmartphoneConfigSettings;
                        _managers[key] = manager;
                    }

                    // AddJobToList ignores a job that is already queued and starts a worker thread
                    // when none is alive.
                    manager.AddJobToList(job);
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                    // The job is marked failed and done so that whoever waits on it is not left
                    // waiting.
                    job.AddError(new Error(job.Id.ToString(), "Smartphone", exception), false);
                    job.ForceJobDone();
                }
            }
        }

        /// <summary>
        /// Reference count of users: when a false brings it back to 0, the managers are disposed.
        /// </summary>
        public void SetRemovalFlag(bool flag)
        {
            lock (_syncObject)
            {
                // Cleanup runs only when the count lands exactly on 0: true, true, false leaves 1
                // and keeps the managers; a second false gives 0 and disposes them.
                _count += flag ? 1 : -1;
                if (_count == 0)
                {
                    CleanUp();
                }
            }
        }

        public void Dispose()
        {
            lock (_syncObject)
            {
                CleanUp();
            }
        }

        private SmartphoneBaseManager CreateManager(SmartphoneKind kind, SmartphoneApp smartphoneApp)
        {
            // Android always goes to Firebase, and so do iPhone apps with UseFcmIos, whatever
            // Http2Enabled says.
            if (kind == SmartphoneKind.Android || smartphoneApp.UseFcmIos)
            {
                return new FirebaseManager();
            }

            // Null settings fall through to the binary interface.
            if (SmartphoneConfigSettings != null && SmartphoneConfigSettings.Http2Enabled)
            {
                return new IphoneHttp2ViaGoManager();
            }

            return new IphoneManager();
        }

        private void CleanUp()
        {
            // Disposing a manager ends its queued jobs and lets its worker leave its loop;
            // clearing the dictionary makes the next job for any key build a fresh manager.
            foreach (var manager in _managers.Values)
            {
                manager.Dispose();
            }

            _managers.Clear();
        }
    }
}
