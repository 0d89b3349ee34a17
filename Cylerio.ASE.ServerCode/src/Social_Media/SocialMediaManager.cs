/*
 * Routes social media jobs to per-app managers, keyed first by kind and then by SocialMediaApp Id,
 * and creates a manager the first time an app is seen. SetRemovalFlag acts as a reference count:
 * true increments it, false decrements it, and reaching zero disposes every manager.
 * AddSocialMediaJob and SetRemovalFlag both hold _syncObject while they read or change the
 * dictionaries and the count.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.ServerCode.Smartphones;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Social_Media
{
    public class SocialMediaManager
    {
        /// <summary>
        /// Number of SetRemovalFlag(true) calls not yet matched by a false call.
        /// </summary>
        private int _count;

        /// <summary>
        /// Must be set before the first new app arrives, because each new manager receives its
        /// Clone; otherwise Clone throws, the exception is logged, and the job is not queued.
        /// </summary>
        private SocialMediaConfigSettings _socialMediaConfigSettings;
        public SocialMediaConfigSettings SocialMediaConfigSettings
        {
            set { _socialMediaConfigSettings = value; }
            get { return _socialMediaConfigSettings; }
        }

        /// <summary>
        /// Only Twitter and Facebook get an inner map, and only in the constructor.
        /// </summary>
        private readonly Dictionary<SocialMediaKind, Dictionary<int, SocialMediaBaseManager>> _socialMediaManagerDictionary = new Dictionary<SocialMediaKind, Dictionary<int, SocialMediaBaseManager>>();
        private readonly object _syncObject = new object();

        public SocialMediaManager()
        {
            _socialMediaManagerDictionary[SocialMediaKind.Twitter] = new Dictionary<int, SocialMediaBaseManager>();
            _socialMediaManagerDictionary[SocialMediaKind.Facebook] = new Dictionary<int, SocialMediaBaseManager>();
        }

        #region PublicMethods

        /// <summary>
        /// Empties the outer map after cleanup, so every later AddSocialMediaJob throws on the kind
        /// lookup and only logs the exception.
        /// </summary>
        public void Dispose()
        {
            CleanUp();
            _socialMediaManagerDictionary.Clear();
        }

        public void SetRemovalFlag(bool flag)
        {
            lock (_syncObject)
            {
                try
                {
                    if (flag)
                    {
                        _count++;
                    }
                    else
                    {
                        // Cleanup runs only at exactly zero: true, true, false, false gives counts
                        // 1, 2, 1, 0 and disposes on the last call; an unmatched false makes the
                        // count negative and skips cleanup.
                        _count--;
                        if (_count == 0)
                        {
                            CleanUp();
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }

        public void AddSocialMediaJob(SocialMediaJob job, SocialMediaApp socialMediaApp)
        {
            if (job == null)
                return;

            // Without an app, the job is given an error and forced done instead of being queued.
            if (socialMediaApp == null)
            {
                job.AddError(new Error(job.Id.ToString(), "SocialMediaApp", "SocialMediaApps Not Found"), false);
                job.ForceJobDone();
                return;
            }

            lock (_syncObject)
            {
                try
                {

                    // A kind without an entry makes the indexer throw; the exception is logged
                    // below and the job is not queued.
                    var dictionary = _socialMediaManagerDictionary[job.Kind];
                    if (dictionary != null)
                    {
                        SocialMediaBaseManager manager;
                        // One manager per app id per kind, so later jobs for the same app are
                        // queued on the same manager.
                        if (dictionary.ContainsKey(socialMediaApp.Id))
                        {
                            manager = dictionary[socialMediaApp.Id];
                        }
                        else
                        {
                            manager = CreateSocialMediaBaseManager(job.Kind);
                            manager.SocialMediaApp = socialMediaApp;
                            manager.SocialMediaConfigSettings = _socialMediaConfigSettings.Clone();
                            dictionary[socialMediaApp.Id] = manager;
                        }
                        manager.AddJobToList(job);
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception);
                }
            }
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Returns null for other kinds, but those never get here because the kind lookup above
        /// throws first.
        /// </summary>
        private static SocialMediaBaseManager CreateSocialMediaBaseManager(SocialMediaKind kind)
        {
            switch (kind)
            {
                case SocialMediaKind.Twitter:
                    return new TwitterManager();
                case SocialMediaKind.Facebook:
                    return new FacebookManager();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Disposes every manager but keeps the two kind entries, so jobs that arrive after cleanup
        /// create fresh managers.
        /// </summary>
        private void CleanUp()
        {
            foreach (var pair in _socialMediaManagerDictionary)
            {
                foreach (var pair2 in pair.Value)
                {
                    pair2.Value.Dispose();
                }
                pair.Value.Clear();
            }
        }
        #endregion
    }
}
