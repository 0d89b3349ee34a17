/*
 * Wraps one SMTP server's settings together with a queue of EmailJob objects that AddJobToList
 * fills, starting the background worker when needed. DoEmailJobs loops over a snapshot of the
 * queue, drops finished jobs and raises SmtpServerFinishedEvent when the queue runs empty.
 * DoEmailJob takes recipients from a job and cuts them into batches for Send. Every outcome goes
 * back through the job: AddSuccessfulItems, IncreaseDoneWithErrorListCount through AddFailed, or
 * AddToRetryList after a server fault. _jobList is guarded by _syncObject because callers and the
 * worker both use it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Emails
{
    /// <summary>
    /// One SMTP server with its own background worker that drains a queue of e-mail jobs: each
    /// pass takes recipients from a job and sends its mail to them in blind copy, a few at a time.
    /// The e-mail twin of SmsAccount. A job is always finished: failed recipients are retried until
    /// the job's tries run out, and after too many SMTP errors in a row the rest fail.
    /// </summary>
    public class SmtpServer : Id_Alias_Object, ISmtpServer, IIsXmlSerializable
    {
        /// <summary>
        /// Raised from the worker thread, so handlers run on that thread.
        /// </summary>
        public event EventHandler<ItemChangedEventArgs<ISmtpServer>> SmtpServerFinishedEvent;

        private readonly List<EmailJob> _jobList = new List<EmailJob>();
        private readonly object _syncObject = new object();
        private Thread _workerThread;
        private bool _stopThread;
        private bool _smtpServerFinished;
        /// <summary>
        /// Recipients put in blind copy of one message; the defaults here hold until Set is called.
        /// </summary>
        private int _maxNumOfRecipients = 50;
        /// <summary>
        /// Recipients taken from one job on each pass of the worker.
        /// </summary>
        private int _maxNumOfRecipientsInQueue = 500;
        private int _initialSleepTime = 1000;
        private int _maxSleepTime = 60000;
        /// <summary>
        /// Server faults in a row, counted within one DoEmailJob call, after which the remaining
        /// batches fail without sending.
        /// </summary>
        private int _maxNumOfSmtpExceptions = 10;
        /// <summary>
        /// Current pause after a fault; it doubles on each fault and returns to the initial time
        /// after a successful send.
        /// </summary>
        private int _sleepTime = 1000;

        public SmtpServer()
        {
        }

        public SmtpServer(int id)
            : base(id, null, null)
        {
        }

        public SmtpServer(string host, int port, bool authenticationEnabled, string userName, string password,
            string mailFrom, bool isDefault, int id, int? alias, string name, bool enableSSL = false)
            : base(id, alias, name)
        {
            Host = host;
            Port = port;
            AuthenticationEnabled = authenticationEnabled;
            UserName = userName;
            Password = password;
            MailFrom = mailFrom;
            IsDefault = isDefault;
            EnableSSL = enableSSL;
        }

        public string Host { get; set; }

        public int Port { get; set; }

        public bool AuthenticationEnabled { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string MailFrom { get; set; }

        public bool IsDefault { get; set; }

        public bool EnableSSL { get; set; }

        /// <summary>
        /// Left out of the XML form; Sync gives each server its own copy of the list.
        /// </summary>
        [XmlIgnore]
        public List<int> MsDomainIdList { get; set; } = new List<int>();

        [XmlIgnore]
        public int JobCount
        {
            get
            {
                lock (_syncObject)
                {
                    return _jobList.Count;
                }
            }
        }

        /// <summary>
        /// Null when the server can send; otherwise the error that says why not.
        /// </summary>
        [XmlIgnore]
        public Error IsValid
        {
            // The checks run in order and only the first problem is reported: a Port of 0 gives
            // "Port 0 is invalid".
            get
            {
                string message = null;
                if (string.IsNullOrEmpty(Host))
                    message = "Host is empty";
                else if (Port <= 0 || Port > 65535)
                    message = "Port " + Port + " is invalid";
                else
                {
                    try
                    {
                        // Built only to test the address; a null or malformed MailFrom throws and
                        // is caught below.
                        new MailAddress(MailFrom);
                    }
                    catch (Exception)
                    {
                        message = "MailFrom '" + MailFrom + "' is invalid";
                    }
                }

                return message == null ? null : new Error(Id.ToString(), "SmtpServer", "SmtpServer " + Name + ": " + message);
            }
        }

        public void Set(int maxNumOfRecipients, int maxNumOfRecipientsInQueue, int initialSleepTime, int maxSleepTime, int maxNumOfSmtpExceptions)
        {
            // Raised to at least 1, because a batch size of 0 would never advance the index in
            // DoEmailJob and the loop would never end.
            _maxNumOfRecipients = Math.Max(1, maxNumOfRecipients);
            _maxNumOfRecipientsInQueue = Math.Max(1, maxNumOfRecipientsInQueue);
            // The sleep times are taken as given, and setting them also restarts the current pause
            // from the initial time.
            _initialSleepTime = initialSleepTime;
            _sleepTime = initialSleepTime;
            _maxSleepTime = maxSleepTime;
            _maxNumOfSmtpExceptions = Math.Max(1, maxNumOfSmtpExceptions);
        }

        /// <summary>
        /// Starts a worker only when none is running.
        /// </summary>
        public void StartThread()
        {
            // IsAlive lets a worker that left its loop after Dispose be replaced; _stopThread is
            // cleared first so the new one keeps running.
            if (_workerThread == null || !_workerThread.IsAlive)
            {
                _stopThread = false;
                _workerThread = new Thread(DoEmailJobs) { IsBackground = true, Name = "SmtpServerThread" };
                _workerThread.Start();
            }
        }

        public void AddJobToList(EmailJob job)
        {
            lock (_syncObject)
            {
                // Contains keeps a job that is added twice from being queued twice.
                if (!_jobList.Contains(job))
                {
                    _jobList.Add(job);
                    StartThread();
                }
            }
        }

        /// <summary>
        /// Clears the queue and lets the worker leave its loop.
        /// </summary>
        public void Dispose()
        {
            lock (_syncObject)
            {
                _jobList.Clear();
            }

            // The worker sees the flag only at the top of its loop, so it finishes the pass in
            // progress; the thread is not waited for.
            _stopThread = true;
        }

        public override void Sync(Interfaces.IId_Object idObject)
        {
            // Any other type is ignored.
            var smtpServer = idObject as SmtpServer;
            if (smtpServer == null)
            {
                return;
            }

            base.Sync(smtpServer);
            Host = smtpServer.Host;
            Port = smtpServer.Port;
            AuthenticationEnabled = smtpServer.AuthenticationEnabled;
            UserName = smtpServer.UserName;
            Password = smtpServer.Password;
            MailFrom = smtpServer.MailFrom;
            IsDefault = smtpServer.IsDefault;
            EnableSSL = smtpServer.EnableSSL;
            MsDomainIdList = new List<int>(smtpServer.MsDomainIdList);
        }

        public override string ToString()
        {
            return Name;
        }

        public static SmtpServer Deserialize(System.Xml.XmlReader xmlReader)
        {
            // Returns null when the XML does not yield a SmtpServer.
            return new XmlSerializer(typeof(SmtpServer)).Deserialize(xmlReader) as SmtpServer;
        }

        public void SerializeObject(System.Xml.XmlWriter xmlWriter)
        {
            try
            {
                new XmlSerializer(typeof(SmtpServer)).Serialize(xmlWriter, this);
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller carries on.
                Logger.LogException(ex);
            }
        }

        private void DoEmailJobs()
        {
            while (!_stopThread)
            {
                try
                {
                    EmailJob[] jobArray;
                    lock (_syncObject)
                    {
                        // Works on a copy so jobs can be added or removed while the worker sends,
                        // without holding the lock during SMTP calls.
                        jobArray = _jobList.ToArray();
                    }

                    if (jobArray.Length > 0)
                    {
                        // Cleared so that the next time the queue runs empty the event is raised
                        // again.
                        _smtpServerFinished = false;
                        foreach (var job in jobArray)
                        {
                            DoEmailJob(job);
                            // An unfinished job stays queued, and the next pass takes more of its
                            // items, retried ones included.
                            if (job.IsJobDone)
                            {
                                lock (_syncObject)
                                {
                                    _jobList.Remove(job);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!_smtpServerFinished)
                        {
                            _smtpServerFinished = true;
                            SmtpServerFinishedEvent?.Invoke(this, new ItemChangedEventArgs<ISmtpServer>(this));
                        }

                        // The 1 ms sleep keeps the idle loop from spinning at full speed while
                        // still picking up new jobs quickly.
                        Thread.Sleep(1);
                    }
                }
                catch (Exception exception)
                {
                    // Any exception is logged and the loop goes on, so one bad job does not stop
                    // the worker.
                    Logger.LogException(exception);
                }
            }
        }

        private void DoEmailJob(EmailJob job)
        {
            // The items taken belong to this call; each ends through AddSuccessfulItems, AddFailed
            // or AddToRetryList.
            var emailList = job.GetItemsToDo(_maxNumOfRecipientsInQueue);
            var smtpExceptions = 0;
            var index = 0;
            while (index < emailList.Count)
            {
                // With 120 recipients and 50 per message, the batches are 50, 50 and 20.
                var count = Math.Min(_maxNumOfRecipients, emailList.Count - index);
                var batch = new List<IEmail>();
                for (var i = index; i < index + count; i++)
                {
                    batch.Add(emailList[i]);
                }

                index += count;
                // Only a successful send resets the counter; with a limit of 10, ten faults in a
                // row make every later batch of this call fail.
                if (smtpExceptions >= _maxNumOfSmtpExceptions)
                {
                    AddFailed(job, batch, "Too many SMTP errors on " + Name);
                    continue;
                }

                try
                {
                    Send(job, batch);
                    smtpExceptions = 0;
                    _sleepTime = _initialSleepTime;
                }
                catch (SmtpFailedRecipientsException exception)
                {
                    var failed = new List<IEmail>();
                    foreach (var innerException in exception.InnerExceptions)
                    {
                        // The reported address is stripped of angle brackets and compared ignoring
                        // case.
                        failed.AddRange(batch.FindAll(email => string.Equals(email.EmailAddress, innerException.FailedRecipient.Trim('<', '>'), StringComparison.OrdinalIgnoreCase)));
                    }

                    AddFailed(job, failed, Error.FormatException(exception));
                    // Send has already removed and failed the invalid addresses from batch, so
                    // they are not counted twice here.
                    job.AddSuccessfulItems(batch.FindAll(email => !failed.Contains(email)));
                }
                catch (SmtpFailedRecipientException exception)
                {
                    // Reached only for the single-recipient form, because the plural exception
                    // derives from this one and is caught above. The whole batch fails here
                    // without a retry and without adding to smtpExceptions.
                    AddFailed(job, batch, Error.FormatException(exception));
                }
                catch (Exception exception)
                {
                    // A server or network fault: the recipients are tried again later, after a
                    // pause that doubles up to the maximum.
                    smtpExceptions++;
                    Logger.LogException(exception);
                    // The error is recorded without raising ErrorEvent.
                    var error = new EmailError(job.Id.ToString(), exception, "E-mail");
                    batch.ForEach(email => error.AddressList.Add(email.EmailAddress));
                    job.AddError(error, false);
                    // The job counts the tries per recipient, and a recipient whose tries have run
                    // out ends with error instead of being queued again.
                    job.AddToRetryList(batch);
                    // The pause blocks the worker, so every other job of this server waits too.
                    Thread.Sleep(_sleepTime);
                    // With an initial 1000 and a maximum of 60000, the pauses are 1000, 2000, 4000
                    // … 32000, then 60000.
                    _sleepTime = Math.Min(_sleepTime * 2, _maxSleepTime);
                }
            }
        }

        /// <summary>
        /// Sends the job's mail once to the batch in blind copy; an address that is not valid fails
        /// on its own.
        /// </summary>
        private void Send(EmailJob job, List<IEmail> batch)
        {
            using (var mailMessage = new MailMessage())
            {
                // MailFrom is parsed on each send; if it is not valid the exception reaches the
                // general catch in DoEmailJob and the batch is retried.
                mailMessage.From = new MailAddress(MailFrom);
                mailMessage.Subject = job.MailMessage.Subject;
                mailMessage.Body = job.MailMessage.Body;
                mailMessage.IsBodyHtml = job.MailMessage.IsBodyHtml;
                mailMessage.SubjectEncoding = Encoding.UTF8;
                mailMessage.BodyEncoding = Encoding.UTF8;
                var invalid = new List<IEmail>();
                foreach (var email in batch)
                {
                    try
                    {
                        mailMessage.Bcc.Add(new MailAddress(email.EmailAddress));
                    }
                    catch (Exception)
                    {
                        invalid.Add(email);
                    }
                }

                // This changes the caller's list, which the catch in DoEmailJob relies on.
                batch.RemoveAll(invalid.Contains);
                AddFailed(job, invalid, "E-mail address is invalid");
                // When every address is invalid, no connection is made.
                if (batch.Count == 0)
                {
                    return;
                }

                using (var smtpClient = new SmtpClient(Host, Port))
                {
                    smtpClient.EnableSsl = EnableSSL;
                    // Timeout in milliseconds: 30 seconds.
                    smtpClient.Timeout = 30000;
                    if (AuthenticationEnabled)
                    {
                        smtpClient.Credentials = new NetworkCredential(UserName, Password);
                    }

                    // A failure throws here, so the line below is skipped and the batch is
                    // reported only by the caller's catch.
                    smtpClient.Send(mailMessage);
                }

                job.AddSuccessfulItems(batch);
            }
        }

        private static void AddFailed(EmailJob job, List<IEmail> emails, string message)
        {
            // Skipped when the list is empty, so no empty error is recorded.
            if (emails.Count == 0)
            {
                return;
            }

            var error = new EmailError(job.Id.ToString(), "E-mail", message);
            emails.ForEach(email => error.AddressList.Add(email.EmailAddress));
            job.AddError(error, false);
            // These recipients count toward the job's finished items, with error.
            job.IncreaseDoneWithErrorListCount(emails.Count);
        }
    }
}
