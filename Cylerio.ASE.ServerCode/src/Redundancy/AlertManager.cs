/*
 * Runs the delivery of one alert on a server that can act as either the primary or the backup of a
 * redundant pair. The public Start methods set a busy flag under _syncObject and hand the work to
 * the thread pool. InitiateAlert records a Primary ASETask, fills the active output table and
 * calls ExecuteRunningTask, which sends e-mail, SMS, smartphone and Twitter output in batches and
 * deletes each finished batch's active output rows. On a backup, DoBackupTask watches the primary
 * task's status and the number of active output rows, pings the main server, and after repeated
 * failed answers queues ChangeFromBackupToMain to take the alert over. The backup checks and the
 * worker paths meet in CleanUp, which waits for the checks, disposes the managers, nulls the
 * shared fields and raises the finished event.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Alerts.Location;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.ASE.DataModel.SocialMedia;
using Cylerio.ASE.ServerCode.DataManagers;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.CommonLibrary.Logging;
using System.Threading;
using System.Linq;
using System.Net;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.ServerCode.Server;

namespace Cylerio.ASE.ServerCode.Redundancy
{
    /// <summary>
    /// Fields and members not declared here, such as _syncObject, _alert, _globalDataManager,
    /// _configurationSettings, _facade, _primaryAseTask, _isPrimaryTaskBusy, ExtendedGis,
    /// SmartphoneManager and SocialMediaManager, come from AlertManagerBase. Every worker method
    /// copies them into locals under _syncObject before use.
    /// </summary>
    public class AlertManager : AlertManagerBase
    {
        /// <summary>
        /// Created in the constructor from _facade. It probes backup servers through
        /// CheckIsBackupServerOnline and CheckIsBackupServerStillOnline, and CleanUp disposes it
        /// and sets it to null.
        /// </summary>
        private BackupServerManager _backupServerManager;
        /// <summary>
        /// Its IpEndPoint is overwritten later, with the chosen backup's endpoint in
        /// GetActiveBackupServer or with the primary task's connection in DoBackupTask.
        /// CheckAseBackupStillAlive and DoBackupTask treat a null value as a manager that is being
        /// cleaned up.
        /// </summary>
        private MainServer _mainServer;
        /// <summary>
        /// Backup server stored by the last GetActiveBackupServer run. While it is null,
        /// GetActiveBackupServer picks a new one and CheckAseBackupStillAlive skips its probe.
        /// </summary>
        private AseServer _aseBackupServer;
        /// <summary>
        /// The Backup-type task row for this alert. GetActiveBackupServer creates or updates it,
        /// and CompleteAlert marks it Complete or creates it already Complete.
        /// </summary>
        private ASETask _backupAseTask;

        /// <summary>
        /// Alert related managers
        /// </summary>
        private MassEmailManager _emailManager;
        /// <summary>
        /// Like _emailManager, it is taken from the facade. ExecuteRunningTask turns its removal
        /// flag on for the batch loop and off after the last batch.
        /// </summary>
        private SmsManager _smsManager;

        /// <summary>
        /// Flags if the backup task is busy
        /// </summary>
        private bool _isBackupTaskBusy;

        /// <summary>
        /// Inidcates if the aseBackupServer is being checked
        /// </summary>
        private bool _isCheckBackupBusy;

        /// <summary>
        /// Keeps track of urgent GetActiveBackupServer threads (waiting for the message to be sent)
        /// If this flag is set the _isCheckBackupBusy can't be set to false
        /// </summary>
        private int _setCheckBackupBusyFlag;

        /// <summary>
        /// Creates a new instance of a <see cref="AlertManager"/>
        /// </summary>
        /// <param name="alert"></param>
        /// <param name="socialMediaManager">The social media manager</param>
        /// <param name="smartphoneManager"></param>
        public AlertManager(AlertMessageBase alert, Social_Media.SocialMediaManager socialMediaManager, Smartphones.SmartphoneManager smartphoneManager)
            : base(alert, socialMediaManager)
        {
            // _facade and _configurationSettings are inherited fields. CleanUp later disposes the
            // objects created or fetched here, or sets them to null.
            _backupServerManager = new BackupServerManager(_facade);
            // No endpoint is known at this point. Before a probe, GetActiveBackupServer or
            // DoBackupTask assigns mainServer.IpEndPoint.
            _mainServer = new MainServer(_configurationSettings.GlobalSettings.ServerName, _configurationSettings.RedundancySettings.AnswerTimeOut, null);            
            _emailManager = _facade.EmailManager;
            _smsManager = _facade.SmsManager;
        }

        #region Methods

        /// <summary>
        /// Starts a new Alert
        /// </summary>
        /// <remarks>
        /// Make sure no BackupTask is running
        /// </remarks>
        public override void StartNewAlert()
        {
            // The test and the set happen inside one lock, so two callers cannot both pass the
            // test and queue two alerts. A call made while either task is busy is dropped without
            // notice.
            lock (_syncObject)
            {
                // Check if a backup task is running, if it wouldn't be able to keep running cause of the major work of the alert
                if (_isBackupTaskBusy || _isPrimaryTaskBusy)
                {
                    return;
                }

                _isPrimaryTaskBusy = true;
            }

            // Queued outside the lock. InitiateAlert clears _isPrimaryTaskBusy and calls CleanUp
            // in its finally block.
            ThreadPool.QueueUserWorkItem(InitiateAlert);
        }

        /// <summary>
        /// Starts an existing Alert if this is the main server.
        /// </summary>
        public override void StartExistingAlert(ASETask aseTask, List<ExtendedAreaInfo> extendedAreaInfos)
        {
            // Applies the same refusal rule as StartNewAlert: nothing starts while a primary or
            // backup task holds this manager.
            lock (_syncObject)
            {
                // Check if a backup task is running, if it wouldn't be able to keep running cause of the major work of the alert
                if (_isBackupTaskBusy || _isPrimaryTaskBusy)
                {
                    return;
                }

                // Only flag the alert to be busy if this is from the main server. Otherwise a normal alert would be blocked till the prior alert is done (could be minutes)
                if (aseTask.Task == TaskType.Primary)
                {
                    _isPrimaryTaskBusy = true;
                }
                // A Backup task sets the other flag, so StartNewAlert and StartBackupTask on this
                // instance are refused until DoBackupTask's finally block clears it.
                if (aseTask.Task == TaskType.Backup)
                {
                    _isBackupTaskBusy = true;
                }

                // Stored under the same lock. InitiateAlert treats a non-null ExtendedGis as an
                // extension run of an existing task.
                ExtendedGis = extendedAreaInfos;
            }
            
            // The task is passed as state to the private StartExistingAlert(object) overload,
            // which chooses the primary or backup path from its TaskType.
            ThreadPool.QueueUserWorkItem(StartExistingAlert, aseTask);
        }

        /// <summary>
        /// Start a running backup task manually
        /// </summary>
        public override void StartBackupTask()
        {
            // Same refusal rule as the other Start methods. Once the backup task is running, it
            // also blocks normal alerts on this manager.
            lock (_syncObject)
            {
                // Check if a alert is running, if it wouldn't be able to keep running cause of the major work of the backup task
                if (_isBackupTaskBusy || _isPrimaryTaskBusy)
                {
                    return;
                }

                _isBackupTaskBusy = true;
            }

            // DoBackupTask(object) only forwards to DoBackupTask(), whose finally block clears
            // _isBackupTaskBusy.
            ThreadPool.QueueUserWorkItem(DoBackupTask);
        }

        /// <summary>
        /// Clean up all resources in the class
        /// </summary>
        /// <param name="waitForThreads"></param>        
        protected override void CleanUp(bool waitForThreads = true)
        {
            // Any exception is logged and swallowed, so the pool thread that calls this is not
            // brought down. If the exception happens before the last step,
            // OnAlertManagerIsFinished is not raised.
            try
            {
                Logger.LogInformation(_alert.MessageId);

                // Wait till all asynchronous threads are finished before disposing everything. Otherwise, an exception would be thrown
                if (waitForThreads)
                {
                    // Polls the flag every 10 ms without taking the lock. The flag goes false once
                    // the queued GetActiveBackupServer calls and any CheckAseBackupStillAlive
                    // probe are done. Passing false skips the wait.
                    while (_isCheckBackupBusy)
                    {
                        // Short sleep to allow all asynchronous threads to complete
                        Thread.Sleep(10);
                    }
                }

                // Disposal and nulling happen under _syncObject, so methods that copy fields under
                // the same lock see either live objects or nulls. After this, CheckAseBackupsExist
                // returns false because _configurationSettings is null.
                lock (_syncObject)
                {
                    if (_mainServer != null)
                    {
                        // _mainServer is disposed here but set to null only further down, together
                        // with the other fields.
                        _mainServer.Dispose();
                    }

                    if (_backupServerManager != null)
                    {
                        _backupServerManager.Dispose();
                        _backupServerManager = null;
                    }

                    if (_facade != null)
                    {
                        _facade.Dispose();
                        _facade = null;
                    }

                    _emailManager = null;
                    _smsManager = null;
                    _configurationSettings = null;
                    _aseBackupServer = null;
                    _mainServer = null;
                    _primaryAseTask = null;
                    _backupAseTask = null;
                }

                // Raised outside the lock, after every field has been cleared.
                OnAlertManagerIsFinished(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
        
        /// <summary>
        /// Starts an existing alert when this server is a backupserver
        /// </summary>
        /// <param name="state"></param>        
        private void StartExistingAlert(object state)
        {           
            // Copied under the lock, as in the other worker methods. Only the local is used from
            // here on.
            GlobalDataManager globalDataManager;
            lock (_syncObject)
            {
                globalDataManager = _globalDataManager;
            }

            Logger.LogInformation(_alert.MessageId);

            try
            {
                // If the state is not an ASETask, the method returns early and skips the CleanUp
                // call at the end.
                var aseTask = state as ASETask;                
                if (aseTask == null)
                {
                    return;
                }

                // Keep track of both alert and startTime
                if (aseTask.Task == TaskType.Primary)
                {
                    // The Backup row is loaded as well, so CompleteAlert updates the existing row
                    // instead of creating a second one.
                    var backupAseTask = globalDataManager.AseTaskDataManager.GetTask(_alert.Id, TaskType.Backup);
                    lock (_syncObject)
                    {
                        _primaryAseTask = aseTask;
                        _backupAseTask = backupAseTask;
                    }
                   
                    // Initiate or InitiateExtend means the output table may be only partly built.
                    // Active outputs left for the alert are deleted and InitiateAlert rebuilds
                    // them from scratch.
                    if (aseTask.Status == AseTaskStatus.InitiateExtend || aseTask.Status == AseTaskStatus.Initiate)
                    {
                        globalDataManager.ActiveOutputDataManager.DeleteActiveOutputsByAlertId(_alert.Id);
                        InitiateAlert();
                    }
                    else if (aseTask.Status == AseTaskStatus.Running)
                    {
                        // Running means the output table was already filled, so delivery resumes
                        // from the rows that remain. Any other status, such as Complete, does
                        // nothing and falls through to CleanUp.
                        ExecuteRunningTask();
                    }
                }
                else
                {
                    // DoBackupTask calls CleanUp itself unless a takeover now owns the manager.
                    DoBackupTask();
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception is both logged and stored as a "Global Exception" event for the
                // alert's message id.
                Logger.LogException(ex);
                globalDataManager.EventDataManager.CreateEvent(
                    new Event(0, _alert.MessageId, "Global Exception", ex.Message));
            }

            // Reached after the primary path or after an exception. The Backup path has already
            // returned above.
            CleanUp();
        }        

        /// <summary>
        /// Initiate a new alert
        /// </summary>
        /// <param name="state"></param>
        private void InitiateAlert(object state)
        {            
            // Thread-pool entry point for StartNewAlert. The state argument is ignored.
            Logger.LogInformation(_alert.MessageId);
            InitiateAlert();
        }

        /// <summary>
        /// Initiate a new alert
        /// </summary>
        private void InitiateAlert()
        {
            // Clone globalDataManager, _configurationSettings & Alert to be thread save
            GlobalDataManager globalDataManager;
            // The locals are copied under one lock so that the whole run works on a consistent
            // set, even if another thread replaces a field.
            ConfigurationSettings configurationSettings;
            ASETask primaryAseTask;
            AlertMessageBase alert;
            List<ExtendedAreaInfo> extendedAreaInfos;
            lock (_syncObject)
            {
                alert = _alert;
                globalDataManager = _globalDataManager;
                configurationSettings = _configurationSettings;
                primaryAseTask = _primaryAseTask;
                extendedAreaInfos = ExtendedGis;
            }

            // finalizeAlert stays true only when a primary task already existed. A first-time run
            // that fails is not completed, so its task row keeps the Initiate status, which
            // StartExistingAlert and DoBackupTask treat as not yet built.
            var finalizeAlert = true;

            try
            {
                if (alert == null)
                {
                    // A return inside the try still runs the finally block, which clears the busy
                    // flag and calls CleanUp.
                    return;
                }

                if (primaryAseTask == null)
                {
                    // Create an task
                    primaryAseTask =
                        globalDataManager.AseTaskDataManager.CreateAseTask(
                                new ASETask(0, alert.Id, configurationSettings.GlobalSettings.ServerName,
                                    GetConnection(), TaskType.Primary, AseTaskStatus.Initiate));
                    finalizeAlert = false;

                    // Written back so that ExecuteRunningTask and CompleteAlert, which read
                    // _primaryAseTask, work on this same row.
                    lock (_syncObject)
                    {
                        _primaryAseTask = primaryAseTask;
                    }
                }
                else
                {
                    // A non-null ExtendedGis marks an extension run. The task is reset to
                    // InitiateExtend and the alert's status is saved as Completed before output
                    // for the extended areas is built.
                    if (extendedAreaInfos != null)
                    {
                        // Reset the status of the task
                        primaryAseTask.Status = AseTaskStatus.InitiateExtend;

                        alert.Status = AlertStatus.Completed;
                        globalDataManager.AlertDataManager.UpdateStatusQuery(alert);
                    }

                    // The existing task is saved on both branches, which also stores an
                    // InitiateExtend reset.
                    globalDataManager.AseTaskDataManager.UpdateAseTask(primaryAseTask);
                }

                // If CreateAseTask gives no row, the alert stops here and the finally block cleans
                // up.
                if (primaryAseTask == null)
                {
                    return;
                }

                // Each queued backup check raises _setCheckBackupBusyFlag under the lock.
                // GetActiveBackupServer with setIsBusyFlag true lowers it again and clears
                // _isCheckBackupBusy only at zero, so CleanUp waits for every such check.
                if (CheckAseBackupsExist())
                {
                    lock (_syncObject)
                    {
                        _isCheckBackupBusy = true;
                        _setCheckBackupBusyFlag++;
                    }

                    // The status is passed as boxed state, so the Backup task row records the same
                    // state as the Primary one.
                    ThreadPool.QueueUserWorkItem(DoGetActiveBackupServer, primaryAseTask.Status);
                }

                // The data manager decides from the alert's Primary task whether this server's
                // name owns it. A server that is not main stops after registering the backup.
                var isMainServer = IsMainServer();
                if (!isMainServer)
                {
                    return;
                }                

                // Create a batch of output
                AlertHelper.FillActiveOutputTable(globalDataManager, alert, configurationSettings, extendedAreaInfos, primaryAseTask);

                // Runs on this same thread, so the finally block below runs only after the whole
                // delivery, including any extension runs started from ExecuteRunningTask.
                ExecuteRunningTask();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                globalDataManager.EventDataManager.CreateEvent(
                    new Event(0, _alert.MessageId, "Global Exception", ex.Message));

                // Only an alert whose task already existed is completed after a failure, so a
                // failed first run can still be retried.
                if (finalizeAlert)
                {
                    try
                    {
                        CompleteAlert();
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                        globalDataManager.EventDataManager.CreateEvent(
                            new Event(0, _alert.MessageId, "Global Exception", exception.Message));
                    }
                }
            }
            finally
            {
                lock (_syncObject)
                {
                    _isPrimaryTaskBusy = false;
                }
                CleanUp();
            }
        }

        /// <summary>
        /// immediately triggered when an alert should start or when this server is becoming the mainconnection and the backup is running
        /// </summary>
        private void ExecuteRunningTask()
        {
            // Copied under the lock. The loop below keeps using these locals, while queries still
            // pass _alert.Id from the field.
            GlobalDataManager globalDataManager;
            ConfigurationSettings configurationSettings;
            AlertMessageBase alert;
            ASETask primaryAseTask;
            lock (_syncObject)
            {
                globalDataManager = _globalDataManager;
                configurationSettings = _configurationSettings;
                alert = _alert;
                primaryAseTask = _primaryAseTask;
            }

            try
            {
                Logger.LogInformation(_alert.MessageId);

                // The primary task is saved as Running before any output is sent. From then on, a
                // backup's DoBackupTask judges progress by the active output row count instead of
                // the status.
                primaryAseTask.Status = AseTaskStatus.Running;
                globalDataManager.AseTaskDataManager.UpdateAseTask(primaryAseTask);

                // Registers with a backup again, now with Running status, using the same counter
                // rule as in InitiateAlert.
                if (CheckAseBackupsExist())
                {
                    lock (_syncObject)
                    {
                        _isCheckBackupBusy = true;
                        _setCheckBackupBusyFlag++;
                    }

                    ThreadPool.QueueUserWorkItem(DoGetActiveBackupServer, primaryAseTask.Status);
                }

                // A server that is not main for this alert returns here. The finally block clears
                // only the busy flag.
                var isMainServer = IsMainServer();
                if (!isMainServer)
                {
                    return;
                }

                // Find the corresponding domain
                var domain = AlertHelper.GetDomain(globalDataManager, alert);

                // Get all queues
                var emailQueue = globalDataManager.EmailDataManager.GetEmailListByActiveOutputIdList(_alert.Id);
                // servers stays null when there are no e-mails. SendEmails is still called later
                // with that null and an empty batch.
                List<SmtpServer> servers = null;
                // A failure while building messages is recorded on the alert and logged, but the
                // SMTP server lookup and the rest of delivery still go ahead.
                if (emailQueue.Count > 0)
                {
                    // Build all emailMessages
                    try
                    {
                        AlertHelper.BuildEmailMessages(domain, alert, configurationSettings, globalDataManager);
                    }
                    catch (Exception exception)
                    {
                        alert.AddError(new Error(alert.MessageId, "E-mail", exception), true);
                        Logger.LogException(exception);
                    }

                    // Get the smtpserver for the email queue
                    servers = AlertHelper.GetSmtpServers(domain, globalDataManager.SmtpServerDataManager,
                        configurationSettings.EmailConfigSettings, alert);
                }


                // Handled like e-mail: a build error is recorded, and the account lookup happens
                // only when SMS rows exist, otherwise smsAccount stays null.
                var smsQueue = globalDataManager.SmsDataManager.GetSmsListByActiveOutputIdList(_alert.Id);
                SmsAccount smsAccount = null;
                if (smsQueue.Count > 0)
                {
                    // Build all smsMessages
                    try
                    {
                        alert.BuildSmsMessages();
                    }
                    catch (Exception exception)
                    {
                        alert.AddError(new Error(alert.MessageId, "Sms", exception), true);
                        Logger.LogException(exception);
                    }

                    // Get the sms account for the sms queue
                    smsAccount = AlertHelper.GetSmsAccount(domain, globalDataManager,configurationSettings, alert);
                }


                // Android and iPhone rows are read separately because each platform's batches go
                // through their own CreateSmartphoneJob call.
                var androidList = globalDataManager.SmartphoneDataManager.GetSmartphoneListByActiveOutputIdList(_alert.Id, OutputType.Android);
                var iphoneQueue = globalDataManager.SmartphoneDataManager.GetSmartphoneListByActiveOutputIdList(_alert.Id, OutputType.Iphone);

                if (androidList.Count > 0 || iphoneQueue.Count > 0)
                {
                    alert.BuildSmartphoneMessages(configurationSettings.SmartphoneConfigSettings);
                }

                // Only Twitter-type social media rows are queued for this alert.
                var socialMediaAccountQueue = globalDataManager.SocialMediaAccountsDataManager.GetSocialMediaAccountListByActiveOutputIdList(_alert.Id, OutputType.Twitter);

                // Activate removal
                lock (_syncObject)
                {
                    // Set for all four managers under one lock before the first batch. The
                    // matching reset follows the loop.
                    _smsManager.SetRemovalFlag(true);
                    _emailManager.SetRemovalFlag(true);
                    SmartphoneManager.SetRemovalFlag(true);
                    SocialMediaManager.SetRemovalFlag(true);
                }

                // Sum of all five queues. Zero skips the loop and goes straight to CompleteAlert.
                var areQueuesFinished = (emailQueue.Count + smsQueue.Count + socialMediaAccountQueue.Count + androidList.Count + iphoneQueue.Count) == 0;
                while (!areQueuesFinished)
                {
                    // Take a batch of the queue
                    var numberOfEmailJobs = Math.Min(emailQueue.Count, configurationSettings.RedundancySettings.ActiveOutputQueueSize);
                    var queueEmail = emailQueue.GetRange(0, numberOfEmailJobs);
                    emailQueue.RemoveRange(0, numberOfEmailJobs);

                    // Execute that single batch of jobs
                    AlertHelper.SendEmails(queueEmail, servers, configurationSettings, alert, _emailManager);

                    // Take a batch of the queue
                    numberOfEmailJobs = Math.Min(smsQueue.Count, configurationSettings.RedundancySettings.ActiveOutputQueueSize);
                    // The e-mail count variable is reused for the SMS batch size, with the same
                    // Min rule.
                    var queueSms = smsQueue.GetRange(0, numberOfEmailJobs);
                    smsQueue.RemoveRange(0, numberOfEmailJobs);

                    // Execute that single batch of jobs
                    AlertHelper.SendSms(queueSms, smsAccount, configurationSettings, alert, _smsManager);

                    var androidJobs = new List<SmartphoneJob>();
                    var iphoneJobs = new List<SmartphoneJob>();
                    List<Smartphone> androidBatch;
                    List<Smartphone> iphoneBatch;

                    // Android
                    var androidJobList = CreateSmartphoneJob(androidList, configurationSettings, globalDataManager, alert, SmartphoneKind.Android, out androidBatch);
                    if (androidJobList != null)
                    {
                        androidJobs.AddRange(androidJobList);
                    }

                    // iPhone
                    var iphoneJobList = CreateSmartphoneJob(iphoneQueue, configurationSettings, globalDataManager, alert, SmartphoneKind.Iphone, out iphoneBatch);
                    if (iphoneJobList != null)
                    {
                        iphoneJobs.AddRange(iphoneJobList);
                    }

                    // SocialMedia
                    numberOfEmailJobs = Math.Min(socialMediaAccountQueue.Count, configurationSettings.RedundancySettings.ActiveOutputQueueSize);
                    var socialMediaAccounts = new List<SocialMediaAccount>();
                    var socialMediaAccountJobs = new List<SocialMediaJob>();
                    if (socialMediaAccountQueue.Count > 0)
                    {
                        var socialMediaAppName = socialMediaAccountQueue[0].SocialMediaAppName;
                        var numberOfAccountsWithSameSocialMediaApp = numberOfEmailJobs;
                        for (var i = 0; i < numberOfEmailJobs; i++)
                        {
                            var socialMediaAccount = socialMediaAccountQueue[i];
                            if (socialMediaAccount.SocialMediaAppName == socialMediaAppName)
                            {
                                // Only Twitter-kind accounts are sent and later deleted as active
                                // outputs. Accounts of another kind within the run are still
                                // removed from the queue.
                                if (socialMediaAccount.Kind == SocialMediaKind.Twitter)
                                {
                                    socialMediaAccounts.Add(socialMediaAccount);
                                }                                
                            }
                            else
                            {
                                numberOfAccountsWithSameSocialMediaApp = i;
                                break;
                            }
                        }

                        socialMediaAccountQueue.RemoveRange(0, numberOfAccountsWithSameSocialMediaApp);
                        // The app record is looked up once per round by the shared app name and is
                        // used for every account in the batch.
                        var socialMediaApp = AlertHelper.GetSocialMediaApp(socialMediaAppName, globalDataManager, alert);
                        var socialMediaJobList = SocialMediaHelper.SendSocialMedia(socialMediaAccounts, socialMediaApp, SocialMediaKind.Twitter, configurationSettings, SocialMediaManager, alert);
                        if (socialMediaJobList != null)
                        {
                            socialMediaAccountJobs.AddRange(socialMediaJobList);
                        }
                    }

                    // Checks whether every smartphone and social media job of this round is done.
                    // E-mail and SMS completion is tracked on the alert itself through
                    // AreEmailJobsFinished and AreSmsJobsFinished.
                    var areSmartphoneAndSocialMediaJobsFinished = true;
                    areSmartphoneAndSocialMediaJobsFinished &= GetAreSmartphoneJobsDone(androidJobs);
                    areSmartphoneAndSocialMediaJobsFinished &= GetAreSmartphoneJobsDone(iphoneJobs);
                    foreach (var socialMediaAccountJob in socialMediaAccountJobs)
                    {
                        if (!socialMediaAccountJob.IsJobDone)
                        {
                            areSmartphoneAndSocialMediaJobsFinished = false;
                            break;
                        }
                    }

                    // Polls every 10 ms until all four kinds of jobs in this round report done.
                    // The loop has no time limit.
                    while (!alert.AreEmailJobsFinished || !alert.AreSmsJobsFinished || !areSmartphoneAndSocialMediaJobsFinished)
                    {
                        // Short sleep to allow SMTP threads to complete
                        Thread.Sleep(10);

                        areSmartphoneAndSocialMediaJobsFinished = true;
                        areSmartphoneAndSocialMediaJobsFinished &= GetAreSmartphoneJobsDone(androidJobs);
                        areSmartphoneAndSocialMediaJobsFinished &= GetAreSmartphoneJobsDone(iphoneJobs);
                        foreach (var socialMediaAccountJob in socialMediaAccountJobs)
                        {
                            if (!socialMediaAccountJob.IsJobDone)
                            {
                                areSmartphoneAndSocialMediaJobsFinished = false;
                                break;
                            }
                        }                        
                    }

                    // all jobs are finished for this round, delete all the finished jobs
                    foreach (var androidJob in androidJobs)
                    {
                        // Each finished smartphone job goes to AlertHelper.FinishSmartphoneJob.
                        // Social media jobs are only added to the alert.
                        AlertHelper.FinishSmartphoneJob(alert, androidJob, globalDataManager);
                    }
                    foreach (var iphoneJob in iphoneJobs)
                    {
                        AlertHelper.FinishSmartphoneJob(alert, iphoneJob, globalDataManager);
                    }
                    foreach (var socialMediaAccountJob in socialMediaAccountJobs)
                    {
                        alert.AddSocialMediaJob(socialMediaAccountJob);
                    }

                    // Update the counters
                    alert.UpdateCountAndErrorsEmails();
                    alert.UpdateCountAndErrorsSmses();
                    // The jobs are cast to IJob so one AlertHelper.UpdateCountAndErrors overload
                    // serves all three kinds, each paired with its own output counter.
                    AlertHelper.UpdateCountAndErrors(androidJobs.Cast<IJob>().ToList(), alert.AlertInfo.AllOutputs.CountOfAndroids);
                    AlertHelper.UpdateCountAndErrors(iphoneJobs.Cast<IJob>().ToList(), alert.AlertInfo.AllOutputs.CountOfIphones);
                    AlertHelper.UpdateCountAndErrors(socialMediaAccountJobs.Cast<IJob>().ToList(), alert.AlertInfo.AllOutputs.CountOfTwitter);
                    // The alert is saved after every round, so the counts are stored before that
                    // round's active output rows are deleted.
                    globalDataManager.AlertDataManager.UpdateAlert(alert);

                    // Delete the active output from the batch
                    var activeOutputIds = queueEmail.Select(email => email.Id).ToList();
                    globalDataManager.ActiveOutputDataManager.DeleteActiveOutputs(_alert.Id, OutputType.Email, activeOutputIds);
                    activeOutputIds.Clear();

                    activeOutputIds = queueSms.Select(sms => sms.Id).ToList();
                    globalDataManager.ActiveOutputDataManager.DeleteActiveOutputs(_alert.Id, OutputType.Sms, activeOutputIds);
                    activeOutputIds.Clear();

                    activeOutputIds = androidBatch.Select(smartphone => smartphone.Id).ToList();
                    globalDataManager.ActiveOutputDataManager.DeleteActiveOutputs(_alert.Id, OutputType.Android, activeOutputIds);
                    activeOutputIds.Clear();

                    activeOutputIds = iphoneBatch.Select(smartphone => smartphone.Id).ToList();
                    globalDataManager.ActiveOutputDataManager.DeleteActiveOutputs(_alert.Id, OutputType.Iphone, activeOutputIds);
                    activeOutputIds.Clear();

                    activeOutputIds = socialMediaAccounts.Select(socialMediaAccount => socialMediaAccount.Id).ToList();
                    globalDataManager.ActiveOutputDataManager.DeleteActiveOutputs(_alert.Id, OutputType.Twitter, activeOutputIds);
                    activeOutputIds.Clear();

                    areQueuesFinished = (emailQueue.Count + smsQueue.Count + androidList.Count + iphoneQueue.Count + socialMediaAccountQueue.Count) == 0;
                    if (!areQueuesFinished)
                    {
                        // Checked between rounds. If this server is no longer main for the alert,
                        // it returns without completing the alert, the removal flags stay on, and
                        // the finally block clears only the busy flag.
                        isMainServer = IsMainServer();
                        if (!isMainServer)
                        {
                            return;
                        }
                        // Unlike the GetActiveBackupServer calls queued above, this liveness probe
                        // does not touch _setCheckBackupBusyFlag, and it is skipped while any
                        // check is still running.
                        if (CheckAseBackupsExist())
                        {
                            lock (_syncObject)
                            {
                                if (!_isCheckBackupBusy)
                                {
                                    _isCheckBackupBusy = true;
                                    ThreadPool.QueueUserWorkItem(CheckAseBackupStillAlive);
                                }
                            }
                        }
                    }
                }
                
                // Reset removal
                lock (_syncObject)
                {
                    _smsManager.SetRemovalFlag(false);
                    _emailManager.SetRemovalFlag(false);
                    SmartphoneManager.SetRemovalFlag(false);
                    SocialMediaManager.SetRemovalFlag(false);
                }
                
                // Marks the alert finished and both task rows Complete, creating the Backup row if
                // none exists.
                CompleteAlert();
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                // Errors are attached to the local alert, using the message id read from the
                // field.
                if (alert != null)
                {
                    var error = new Error(_alert.MessageId, "General Exception", exception);
                    alert.AddError(error, true);
                }
            }
            finally
            {
                // Cleared even on early return or failure. The extension check below runs only
                // when the try block ended without returning.
                lock (_syncObject)
                {                    
                    _isPrimaryTaskBusy = false;
                }
            }

            // After the run, the database is asked again for extended area info. A non-null answer
            // starts another InitiateAlert on this thread, which resets the task to InitiateExtend
            // and sends output for the extended areas.
            ExtendedGis = globalDataManager.AlertDataManager.GetExtendedAreaInfo(alert.Id);
            if (ExtendedGis != null)
            {                
                lock (_syncObject)
                {
                    // Set again because the finally block above cleared it. The nested
                    // InitiateAlert clears it in its own finally block and then calls CleanUp.
                    _isPrimaryTaskBusy = true;
                }

                InitiateAlert();
            }           
        }

        /// <summary>
        /// Checks if the allWindowsPhoneJobs are done
        /// </summary>
        /// <param name="allWindowsPhoneJobs"></param>
        /// <returns></returns>
        private static bool GetAreSmartphoneJobsDone(IEnumerable<SmartphoneJob> allWindowsPhoneJobs)
        {
            // Empty input counts as done, so a round without smartphone jobs never holds up the
            // wait loop.
            var areSmartphoneJobsDone = true;
            foreach (var windowsPhoneJob in allWindowsPhoneJobs)
            {
                if (!windowsPhoneJob.IsJobDone)
                {
                    areSmartphoneJobsDone = false;
                    break;
                }
            }

            return areSmartphoneJobsDone;
        }

        /// <summary>
        /// Creates a smartphone job.
        /// This method basically checks if all the necessary smartphones in the queue
        /// to fill the job has been take out otherwise the delivered list from parameter
        /// windows is enhanced by the queue.
        /// </summary>
        /// <param name="siteIdAndroidList">queue of smartphones</param>
        /// <param name="configurationSettings">current configuration settings (connection)</param>
        /// <param name="globalDataManager">global data manager, necessary for updating job</param>
        /// <param name="alert">alert for creating jon</param>
        /// <param name="smartphoneKind">kind of which platform is used</param>
        /// <param name="androidQueue">batch of smartphones taken from the queue</param>
        /// <returns>the created smartphone jobs</returns>
        private List<SmartphoneJob> CreateSmartphoneJob(List<Smartphone> siteIdAndroidList, ConfigurationSettings configurationSettings, GlobalDataManager globalDataManager, AlertMessageBase alert, SmartphoneKind smartphoneKind, out List<Smartphone> androidQueue)
        {
            // Uses the same batching rule as the social media round: at most ActiveOutputQueueSize
            // phones, all sharing the first phone's SmartphoneAppName. Example: with size 2 and
            // apps X, X, X, two phones go out this round and one stays.
            var numberOfAndroidJobs = Math.Min(siteIdAndroidList.Count, configurationSettings.RedundancySettings.ActiveOutputQueueSize);
            // Assigned before the empty check, so the caller always receives a list and never
            // null.
            androidQueue = new List<Smartphone>();
            if (siteIdAndroidList.Count > 0)
            {
                var smartphoneAppName = siteIdAndroidList[0].SmartphoneAppName;
                var numberOfMobilesWithSameSmartphoneApp = numberOfAndroidJobs;
                for (var i = 0; i < numberOfAndroidJobs; i++)
                {
                    var smartphone = siteIdAndroidList[i];
                    if (smartphone.SmartphoneAppName == smartphoneAppName)
                    {
                        androidQueue.Add(smartphone);
                    }
                    else
                    {
                        numberOfMobilesWithSameSmartphoneApp = i;
                        break;
                    }
                }

                // Removes exactly the rows that were added to androidQueue: everything before the
                // first app change, or the whole batch size.
                siteIdAndroidList.RemoveRange(0, numberOfMobilesWithSameSmartphoneApp);
                var smartphoneApp = AlertHelper.GetSmartphoneApp(smartphoneAppName, globalDataManager, alert);
                // The out list is kept by the caller so it can delete those active output rows
                // after the returned jobs finish.
                return AlertHelper.SendSmartphones(androidQueue, smartphoneApp, smartphoneKind, configurationSettings, SmartphoneManager, alert);
            }

            return null;
        }

        /// <summary>
        /// Check if the ase backupServer is still online
        /// </summary>
        /// <param name="state"></param>
        private void CheckAseBackupStillAlive(object state)
        {
            // The fields are copied under the lock, and the network probe runs outside it.
            BackupServerManager backupServerManager;
            MainServer mainServer;
            AseTaskStatus currentSate;

            try
            {
                lock (_syncObject)
                {
                    // Don't check it, something went wrong with the backup. Only if an error occures, the backup will be deleted
                    if (_aseBackupServer == null || _mainServer == null)
                    {
                        return;
                    }

                    mainServer = _mainServer;
                    backupServerManager = _backupServerManager;
                    // The current primary status is passed on, so a backup found through this path
                    // is registered with the state the alert has now.
                    currentSate = _primaryAseTask.Status;
                }

                // Check if the server is up
                if (!backupServerManager.CheckIsBackupServerStillOnline(mainServer))
                {
                    // Get Current Active Backup Server
                    GetActiveBackupServer(currentSate, false);
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            finally
            {
                lock (_syncObject)
                {
                    // The flag is cleared even when _setCheckBackupBusyFlag is above zero, unlike in
                    // GetActiveBackupServer, and when the check is aborted.
                    _isCheckBackupBusy = false;
                }
            }
        }

        /// <summary>
        /// Do <see cref="GetActiveBackupServer"/> for a task
        /// </summary>
        /// <param name="state"></param>
        private void DoGetActiveBackupServer(object state)
        {
            // Unboxes the status queued by InitiateAlert or ExecuteRunningTask. Passing true
            // balances the counter increment that was made before queueing.
            var currentStatus = (AseTaskStatus)state;
            GetActiveBackupServer(currentStatus, true);
        }

        /// <summary>
        /// Get the currently active <see cref="AseServer"/> if its another one it clears the activeOutput for this <see cref="Cylerio.ASE.DataModel.Alerts.ASETask"/>
        /// </summary>
        /// <param name="currentStatus"></param>
        /// <param name="setIsBusyFlag"></param>
        private void GetActiveBackupServer(AseTaskStatus currentStatus, bool setIsBusyFlag)
        {
            // Read once under the lock. The loop then works on these locals and stores the result
            // back only in the finally block.
            AseServer aseServer;
            MainServer mainServer;
            ASETask backupAseTask;
            ConfigurationSettings configurationSettings;
            BackupServerManager backupServerManager;
            lock (_syncObject)
            {
                aseServer = _aseBackupServer;
                mainServer = _mainServer;
                backupAseTask = _backupAseTask;
                configurationSettings = _configurationSettings;
                backupServerManager = _backupServerManager;
            }

            try
            {
                var isResponseOk = false;
                var aseBackupServerTried = 0;
                // Loops until a backup answers or every configured backup has failed once. Example
                // with three backups all down: failures 1, 2 and 3 each mark the current server
                // inactive, and at the third the loop breaks, keeping whatever
                // GetCurrentActiveBackupServer then returns.
                while (!isResponseOk)
                {
                    var redundancySettings = configurationSettings.RedundancySettings;
                    var globalSettings = configurationSettings.GlobalSettings;
                    // A null server means none was chosen yet or the last one failed. The
                    // redundancy settings choose the next one, and mainServer is pointed at its
                    // endpoint for the probes that follow.
                    if (aseServer == null)
                    {
                        // Get a new one
                        aseServer = redundancySettings.GetCurrentActiveBackupServer();

                        mainServer.IpEndPoint = aseServer.IPEndPoint;
                    }

                    // Register that this backupServer has received the alert
                    if (backupAseTask == null)
                    {
                        backupAseTask = _globalDataManager.AseTaskDataManager.
                            CreateAseTask(new ASETask(0, _alert.Id, aseServer.ServerName, "",
                                TaskType.Backup, currentStatus));

                        lock (_syncObject)
                        {
                            _backupAseTask = backupAseTask;
                        }
                    }
                    else
                    {
                        backupAseTask.ServerName = aseServer.ServerName;
                        backupAseTask.Status = currentStatus;
                        _globalDataManager.AseTaskDataManager.UpdateAseTask(backupAseTask);
                    }

                    // Sends the status and message id to the backup. A true answer ends the loop
                    // and keeps this server.
                    isResponseOk = backupServerManager.CheckIsBackupServerOnline(currentStatus,
                        _alert.MessageId, aseServer.IPEndPoint, aseServer.ServerName, mainServer,
                        globalSettings.ServerName);

                    if (!isResponseOk)
                    {
                        // Inactivate this server
                        redundancySettings.SetInactiveBackupServer();

                        // Get the next backup server if any
                        aseServer = null;
                        aseBackupServerTried++;
                        // aseBackupServerTried counts failures, so reaching the number of
                        // configured backups ends the search after one pass over them.
                        if (aseBackupServerTried >= redundancySettings.AseBackupServers.Count)
                        {
                            // No other backup available
                            aseServer = redundancySettings.GetCurrentActiveBackupServer();
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
            }
            finally
            {
                // The chosen server is stored under the lock even when an exception, or an abort as
                // the AppDomain unloads, ended the loop early, so CleanUp does not wait for ever.
                lock (_syncObject)
                {
                    // When every try failed, the stored server can be one that did not answer.
                    _aseBackupServer = aseServer;

                    if (setIsBusyFlag)
                    {
                        // Reset Busy Flag for the check threads originating from a StartTask or a UnetRequestTask
                        _setCheckBackupBusyFlag--;
                    
                        // Only if there aren't any other urgent GetActiveBackupServer threads running, the _isCheckBackupBusy flag can be reset
                        if (_setCheckBackupBusyFlag == 0)
                        {
                            _isCheckBackupBusy = false;
                        }
                    }                
                }
            }
        }

        /// <summary>
        /// Starts the backup task for a running alert
        /// </summary>
        /// <param name="state"></param>
        private void DoBackupTask(object state)
        {
            // Thread-pool entry point for StartBackupTask. The state argument is ignored.
            DoBackupTask();
        }

        /// <summary>
        /// Starts the backup task for a running alert
        /// </summary>
        private void DoBackupTask()
        {
            // numberOfTriesCheckTask counts status polls or unchanged row checks and is reset
            // whenever the main shows progress. numberOfTimesCheckMainResponse counts failed
            // direct pings and is never reset, so failures add up across rounds.
            var numberOfTriesCheckTask = 0;
            var numberOfTimesCheckMainResponse = 0;
            // checkCard becomes true when the database shows no progress, and the main server must
            // then be pinged directly.
            var checkCard = false;
            var isBackupTaskRunning = true;
            try
            {
                Logger.LogInformation("Begin " + _alert.MessageId);

                ASETaskDataManager aseTaskDataManager;
                ActiveOutputDataManager activeOutputDataManager;
                RedundancySettings redundancySettings;
                string serverName;
                // The data managers and settings are copied under the lock once for the whole
                // watch.
                lock (_syncObject)
                {
                    aseTaskDataManager = _globalDataManager.AseTaskDataManager;
                    activeOutputDataManager = _globalDataManager.ActiveOutputDataManager;
                    redundancySettings = _configurationSettings.RedundancySettings;
                    serverName = _configurationSettings.GlobalSettings.ServerName;
                }

                while (isBackupTaskRunning)
                {
                    // Check if the main runs
                    var isWhileCheckStatusRunning = true;
                    ASETask primaryAseTask = null;
                    while (isWhileCheckStatusRunning)
                    {
                        // The Primary row is read again on every pass because its status is what
                        // shows the main server's progress.
                        primaryAseTask = aseTaskDataManager.GetTask(_alert.Id, TaskType.Primary);
                        if (primaryAseTask != null)
                        {
                            // start check if the server runs and a card is shown
                            if (primaryAseTask.Status == AseTaskStatus.Initiate || primaryAseTask.Status == AseTaskStatus.InitiateExtend)
                            {
                                numberOfTriesCheckTask++;
                                if (numberOfTriesCheckTask >= redundancySettings.MaxNumberOfTriesCheckTaskStatus)
                                {
                                    // Email, Sms and Smartphone two servers fetching could be pretty dangerous
                                    isWhileCheckStatusRunning = false;
                                    checkCard = true;
                                }
                                else
                                {
                                    // Wait a little to give the main server a chance to run
                                    Thread.Sleep(redundancySettings.TimeIntervalCheckTaskStatus);                                    
                                }
                            }
                            else if (primaryAseTask.Status == AseTaskStatus.Running)
                            {
                                // A card is running, but no data is coming. Still trying for X times
                                var previousNumberOfOutputRows = activeOutputDataManager.GetNumberOfActiveOutputs(_alert.Id);
                                // IsBackupServer asks whether this server's name is on the alert's
                                // Backup task row.
                                if (IsBackupServer())
                                {
                                    var isWhileCheckRowsRunning = true;
                                    while (isWhileCheckRowsRunning)
                                    {
                                        // Wait a little to get clean info from the main connection
                                        Thread.Sleep(redundancySettings.TimeIntervalCheckRows);

                                        // Check if anything as been touched
                                        var currentNumberOfOutputRows = activeOutputDataManager.GetNumberOfActiveOutputs(_alert.Id);

                                        // As soon as one record is removed, the connection is active
                                        if (previousNumberOfOutputRows > currentNumberOfOutputRows)
                                        {
                                            // After progress, the row wait ends but the status
                                            // loop continues, reading the task again and taking a
                                            // new baseline.
                                            numberOfTriesCheckTask = 0;
                                            isWhileCheckRowsRunning = false;
                                        }
                                        // Still nothing touched, count until a certain number of tries
                                        else
                                        {
                                            // The count carries over from the status phase, since
                                            // it was not reset when the status turned Running.
                                            // Example from zero with MaxNumberOfTriesCheckRows 3:
                                            // the count goes 0 to 1 to 2 to 3 over three waits,
                                            // and the fourth wait sets checkCard.
                                            if (numberOfTriesCheckTask >= redundancySettings.MaxNumberOfTriesCheckRows)
                                            {
                                                checkCard = true;
                                                isWhileCheckStatusRunning = false;
                                                isWhileCheckRowsRunning = false;
                                            }
                                            else
                                            {
                                                numberOfTriesCheckTask++;
                                            }                                            
                                        }
                                    }                                                                        
                                }
                                // No backup, finish, all data is delivered
                                else
                                {
                                    // finish
                                    isWhileCheckStatusRunning = false;
                                    isBackupTaskRunning = false;
                                }
                            }
                            // Check if the alert has finished, and everything is ok
                            else if (primaryAseTask.Status == AseTaskStatus.Complete)
                            {
                                // finish
                                isWhileCheckStatusRunning = false;
                                isBackupTaskRunning = false;

                                // Set This Task as finished
                                var backupAseTask = aseTaskDataManager.GetTask(_alert.Id, TaskType.Backup);
                                backupAseTask.Status = AseTaskStatus.Complete;
                                _globalDataManager.AseTaskDataManager.UpdateAseTask(backupAseTask);
                            }
                        }
                        else
                        {
                            // No idee what is going on, finish
                            isWhileCheckStatusRunning = false;
                            isBackupTaskRunning = false;
                        }
                    }

                    // if the card is open and the backup must start, start all the tries with the sms message if you have to change main
                    while (checkCard)
                    {

                        // Grab the primaryAseTask its connection and replace the connection in MainServer. The connection (IpEndpoint) could be changed
                        IPEndPoint ipEndPoint = null;
                        // GetConnection writes this value as address:port. The last part is parsed
                        // as the port (an unparsable port gives 0), and all earlier parts are
                        // joined without separators and parsed as the address.
                        if (!string.IsNullOrEmpty(primaryAseTask.Connection))
                        {
                            var split = primaryAseTask.Connection.Split(':');
                            if (split.Length > 1)
                            {
                                var portString = split[split.Length - 1];
                                int port;
                                int.TryParse(portString, out port);

                                var ipString = "";
                                for (var i = 0; i < split.Length - 1; i++)
                                {
                                    ipString += split[i];
                                }

                                IPAddress address;
                                IPAddress.TryParse(ipString, out address);

                                ipEndPoint = new IPEndPoint(address, port);
                            }
                        }

                        MainServer mainServer;
                        lock (_syncObject)
                        {
                            if (_mainServer == null)
                            {
                                // Probably being disposed
                                isBackupTaskRunning = false;
                                break;
                            }
                            mainServer = _mainServer;
                        }

                        // The endpoint is replaced only when it differs, so a main that moved to a
                        // new connection is still reached.
                        if (ipEndPoint != null && !ipEndPoint.Equals(mainServer.IpEndPoint))
                        {
                            mainServer.IpEndPoint = ipEndPoint;
                        }

                        // A static BackupServerManager call pings the main server. Success returns
                        // to watching the database with a fresh try count.
                        var doCardWorked = BackupServerManager.CheckIsPrimaryServerOnline(mainServer, serverName);

                        if (doCardWorked)
                        {
                            // return back to the first Loop
                            numberOfTriesCheckTask = 0;
                            checkCard = false;
                        }
                        else
                        {
                            // card didn't work, try message backupServer
                            if (numberOfTimesCheckMainResponse >= redundancySettings.MaxNumberOfTriesCheckMainResponse)
                            {
                                // change mainConnection
                                lock (_syncObject)
                                {
                                    _isPrimaryTaskBusy = true; // To prevent normal alerts
                                }

                                // The takeover runs on another pool thread. Because
                                // _isPrimaryTaskBusy is now true, this method's finally block
                                // skips CleanUp and leaves it to ChangeFromBackupToMain.
                                ThreadPool.QueueUserWorkItem(ChangeFromBackupToMain);

                                checkCard = false;
                                isBackupTaskRunning = false;
                            }
                            else
                            {
                                numberOfTimesCheckMainResponse++;
                                Thread.Sleep(redundancySettings.TimeIntervalCheckMainResponse);
                            }                            
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                _globalDataManager.EventDataManager.CreateEvent(
                    new Event(0, _alert.MessageId, "Global Exception", exception.Message));
            }
            finally
            {
                // The flag is read in the same lock that clears _isBackupTaskBusy, so a takeover
                // queued just before is always seen.
                bool isPrimaryTaskBusy;
                lock (_syncObject)
                {
                    _isBackupTaskBusy = false;
                    isPrimaryTaskBusy = _isPrimaryTaskBusy;
                }

                if (!isPrimaryTaskBusy)
                {
                    CleanUp();
                }
            }

            // Logged after the finally block, which may already have run CleanUp. CleanUp leaves
            // _alert as it is.
            Logger.LogInformation("End " + _alert.MessageId);
        }

        /// <summary>
        /// Change to the main connection
        /// </summary>
        /// <param name="state"></param>
        private void ChangeFromBackupToMain(object state)
        {
            // Copied under the lock, and the field values are then used outside it.
            string mainServerName;
            GlobalDataManager globalDataManager;
            lock (_syncObject)
            {
                mainServerName = _configurationSettings.GlobalSettings.ServerName;
                globalDataManager = _globalDataManager;
            }

            try
            {
                Logger.LogInformation(_alert.MessageId + " " + mainServerName);

                // Both task rows are read again so that the in-memory fields match the stored rows
                // before this server resumes the alert.
                var primaryAseTask = globalDataManager.AseTaskDataManager.GetTask(_alert.Id, TaskType.Primary);
                if (primaryAseTask != null)
                {
                    var backupAseTask = globalDataManager.AseTaskDataManager.GetTask(_alert.Id, TaskType.Backup);

                    lock (_syncObject)
                    {
                        // The primary task is moved to this server in memory, with this server's
                        // connection and name. These reach the database when InitiateAlert or
                        // ExecuteRunningTask saves the task.
                        _primaryAseTask = primaryAseTask;
                        _primaryAseTask.Connection = GetConnection();
                        _primaryAseTask.ServerName = mainServerName;
                        _backupAseTask = backupAseTask;
                    }

                    // The alert is reloaded by message id, so delivery continues from its stored
                    // state and counts.
                    var alert = globalDataManager.AlertDataManager.GetAlertByMessageId(_alert.MessageId);
                    lock (_syncObject)
                    {
                        _alert = alert;
                    }

                    // Start or Continue The Alert
                    if (primaryAseTask.Status == AseTaskStatus.Initiate || primaryAseTask.Status == AseTaskStatus.InitiateExtend)
                    {
                        globalDataManager.ActiveOutputDataManager.DeleteActiveOutputsByAlertId(_alert.Id);
                        InitiateAlert();
                    }
                    else if (primaryAseTask.Status == AseTaskStatus.Running)
                    {
                        ExecuteRunningTask();
                    }                    
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                globalDataManager.EventDataManager.CreateEvent(
                    new Event(0, _alert.MessageId, "Global Exception", ex.Message));
            }

            CleanUp();
        }        

        /// <summary>
        /// Completes an alert by finishing it if there are no further jobs queued
        /// </summary>
        private void CompleteAlert()
        {
            // The fields are read under the lock. A null backup task leads to a new row being
            // created below.
            ASETask primaryAseTask, backupAseTask;
            AlertMessageBase alert;
            GlobalDataManager globalDataManager;
            lock (_syncObject)
            {
                alert = _alert;
                globalDataManager = _globalDataManager;
                primaryAseTask = _primaryAseTask;
                backupAseTask = _backupAseTask;
            }
            // The alert is finished in the database first, then a summary event with the output
            // counts is written.
            globalDataManager.AlertDataManager.FinishAlert(alert);

            var eventMessage = string.Format("Alert Finished: Emails: {0}  Sms: {1}  Smartphone: {2}  Social Media: {3}"
                , alert.AlertInfo.AllOutputs.CountOfEmails, alert.AlertInfo.AllOutputs.CountOfSms, alert.AlertInfo.AllOutputs.CountOfIphones, alert.AlertInfo.AllOutputs.CountOfTwitter);
            globalDataManager.EventDataManager.CreateEvent(new Event(0, alert.MessageId, "Global", eventMessage));            

            // Without a primary task only the Backup row is handled.
            if (primaryAseTask != null)
            {
                // Update the aseTask status to finished
                primaryAseTask.Status = AseTaskStatus.Complete;
                globalDataManager.AseTaskDataManager.UpdateAseTask(primaryAseTask);
            }

            // After this step a Backup row always exists: an existing row is marked Complete, or a
            // new one is created already Complete with an empty server name and connection.
            if (backupAseTask != null)
            {
                // Update the aseTask status to finished
                backupAseTask.Status = AseTaskStatus.Complete;
                globalDataManager.AseTaskDataManager.UpdateAseTask(backupAseTask);
            }
            else
            {
                // Create the aseTask as Finished
                backupAseTask = globalDataManager.AseTaskDataManager.CreateAseTask(
                    new ASETask(0, _alert.Id, "", "", TaskType.Backup, AseTaskStatus.Complete));
                lock (_syncObject)
                {
                    _backupAseTask = backupAseTask;
                }
            }
        }

        /// <summary>
        /// Indicates if the running server is the main server (Everthing runs centralized on this server)
        /// </summary>
        private bool IsMainServer()
        {
            // Only the server name is read under the lock. The data manager decides from the
            // alert's Primary row whether this name owns it.
            GlobalDataManager globalDataManager;
            string serverName;
            lock (_syncObject)
            {
                globalDataManager = _globalDataManager;
                serverName = _configurationSettings.GlobalSettings.ServerName;
            }

            return globalDataManager.AseTaskDataManager.IsMainServer(_alert.Id, serverName, TaskType.Primary);
        }

        /// <summary>
        /// Indicates if the running server is the backup server of the alert
        /// </summary>        
        private bool IsBackupServer()
        {
            // Same query as IsMainServer but with TaskType.Backup, so it checks this server
            // against the alert's Backup row.
            GlobalDataManager globalDataManager;
            string serverName;
            lock (_syncObject)
            {
                globalDataManager = _globalDataManager;
                serverName = _configurationSettings.GlobalSettings.ServerName;
            }

            return globalDataManager.AseTaskDataManager.IsMainServer(_alert.Id, serverName, TaskType.Backup);
        }

        /// <summary>
        /// Checks if the current server has one or more ASE Backup servers
        /// </summary>
        /// <returns></returns>
        public bool CheckAseBackupsExist()
        {
            // Returns false once CleanUp has set _configurationSettings to null, so late callers
            // queue no backup checks.
            bool hasBackups;
            lock (_syncObject)
            {
                hasBackups = _configurationSettings != null && _configurationSettings.RedundancySettings.HasBackupServers();
            }

            return hasBackups;
        }

        /// <summary>
        /// Builds address:port from the global settings under the lock. DoBackupTask splits that
        /// string on colons to rebuild the endpoint.
        /// </summary>
        private string GetConnection()
        {
            string connection;
            lock (_syncObject)
            {
                connection = _configurationSettings.GlobalSettings.IpAddressString + ":" + _configurationSettings.GlobalSettings.Port;
            }

            return connection;
        }

        #endregion
    }
}
