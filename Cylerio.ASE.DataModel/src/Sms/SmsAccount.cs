/*
 * Runs one SMS provider account: it holds the account's settings, queues SmsJob instances and
 * sends their items on a background worker thread through a provider-specific Gateway.
 * AddJobToList queues a job and starts the worker if it is not running; the worker repeatedly
 * snapshots the queue, sends each job's next batch and drops jobs that report done. Only the job
 * list is guarded by _syncObject; the worker reads the other fields without locking. Set supplies
 * the back-off times, rebuilds the gateway with the message length limit and hands it the network
 * settings, so it belongs before the first job.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Threading;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Sms.Gateways;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Sms
{
   public class SmsAccount : Id_Alias_Object, IDisposable, ISmsAccount
   {
      /// <summary>
      /// Raised on the worker thread the first time the worker finds the queue empty and again each
      /// time the queue empties after having had jobs.
      /// </summary>
      public event EventHandler<ItemChangedEventArgs<ISmsAccount>> SmsAccountFinishedEvent;

      private ProviderType _provider;
      /// <summary>
      /// The 500 default applies only to the parameterless constructor; SmsAccount(id) and
      /// SmsAccount(id, name, from) chain to the full constructor with 0.
      /// </summary>
      private int _maximumNumberOfSms = 500;
      private Gateway _gateway;
      private string _userName;
      private string _password;
      private string _from;
      private int _initialSleepTime = 0;
      private int _maxSleepTime = 0;
      private string _parameters;
      private int _maxCharsOfSmsMessage = 0;
      private readonly List<SmsJob> _jobList;
      private Thread _workerThread;
      private readonly object _syncObject;
      private bool _stopThread;
      /// <summary>
      /// Current back-off delay in milliseconds; doubled after each unexpected exception up to
      /// _maxSleepTime and reset to _initialSleepTime whenever a gateway call returns.
      /// </summary>
      protected int SleepTime;
      /// <summary>
      /// Makes the finished event fire once per idle period rather than on every 1 ms idle poll.
      /// </summary>
      private bool _smsAccountFinished;


      /// <summary>
      /// Leaves _gateway null; a gateway appears only once Provider changes, BProvider is set to a
      /// different value, or Set is called.
      /// </summary>
      public SmsAccount()
         : base()
      {
         _jobList = new List<SmsJob>();
         _syncObject = new object();
      }

      public SmsAccount(int id)
         : this(id, null, null)
      {
      }

      public SmsAccount(int id, string name, string from)
         : this(id, name, ProviderType.CM, "", "", "", from, 0, null, null)
      {
      }

      public SmsAccount(int id, string name, ProviderType provider, string parameters, string userName,
         string password, string from, int maximumNumberOfSms, int? alias = null, int? domainId = null)
         : base(id, alias, name)
      {
         _provider = provider;
         _parameters = parameters;
         _userName = userName;
         _password = password;
         _from = from;
         _maximumNumberOfSms = maximumNumberOfSms;
         DomainId = domainId;
         _jobList = new List<SmsJob>();
         _syncObject = new object();
         SetGateway();
      }

      [XmlIgnore]
      public ProviderType Provider
      {
         get { return (_provider); }
         set
         {
            if (_provider != value)
            {
               _provider = value;
               SetGateway();
            }
         }
      }

      /// <summary>
      /// XmlSerializer writes the provider under the Provider element as its byte value; setting it
      /// goes through Provider, so a changed value rebuilds the gateway.
      /// </summary>
      [XmlElement(ElementName = "Provider")]
      public byte BProvider
      {
         get { return ((byte)_provider); }
         set { Provider = (ProviderType)value; }
      }

      public string Parameters
      {
         get { return (_parameters); }
         set
         {
            if (_parameters != value)
            {
               _parameters = value;
               if (_gateway != null)
               {
                  _gateway.Parameters = _parameters;
               }
            }
         }
      }

      public string Password
      {
         get { return (_password); }
         set { _password = value; }
      }

      public string UserName
      {
         get { return (_userName); }
         set { _userName = value; }
      }

      public string From
      {
         get { return (_from); }
         set { _from = value; }
      }

      public int MaximumNumberOfSms
      {
         get { return (_maximumNumberOfSms); }
         set { _maximumNumberOfSms = value; }
      }

      [XmlIgnore]
      public int JobCount
      {
         get
         {
            int result;
            lock (_syncObject)
            {
               result = (_jobList.Count);
            }
            return (result);
         }
      }

      public int? DomainId { get; set; }

      public int? MsDomainId { get; set; }

      public bool IsDomainDefault { get; set; }

      #region IDisposable Members

      /// <summary>
      /// Clears the queue and asks the worker to stop; the worker only checks the flag at the top
      /// of its loop, so a pass already under way runs to the end of its snapshot.
      /// </summary>
      public void Dispose()
      {
         _jobList.Clear();
         _stopThread = true;
      }

      #endregion

      /// <summary>
      /// Resets SleepTime to the initial delay and replaces the gateway; Parameters survive because
      /// SetGateway copies them, but a gateway built later by the Provider setter gets no network
      /// settings until Set runs again.
      /// </summary>
      public void Set(int initialSleepTime, int maxSleepTime, int maxCharsOfSmsMessage,
         NetworkSettings networkSettings)
      {
         _initialSleepTime = initialSleepTime;
         SleepTime = initialSleepTime;
         _maxSleepTime = maxSleepTime;
         _maxCharsOfSmsMessage = maxCharsOfSmsMessage;
         SetGateway();
         if (_gateway != null)
         {
            _gateway.NetworkSettings = networkSettings;
         }
      }

      public void StartThread()
      {
         // A new thread is made only when none exists or the previous one has ended, so repeated
         // calls from AddJobToList start no duplicates; IsBackground lets the process exit while
         // the worker is still looping.
         if (_workerThread == null || !_workerThread.IsAlive)
         {
            _stopThread = false;
            _workerThread = new Thread(DoSmsJobs) {IsBackground = true, Name = "SmsAccountThread"};
            _workerThread.Start();
         }
      }

      public void AddJobToList(SmsJob job)
      {
         try
         {
            lock (_syncObject)
            {
               // A job already in the list, by its Equals, is not added twice.
               if (!_jobList.Contains(job))
               {
                  _jobList.Add(job);
                  StartThread();
               }
            }
         }
         catch (Exception exception)
         {
            Logger.LogException(exception);
         }
      }

      public void RemoveJob(SmsJob job)
      {
         lock (_syncObject)
         {
            if (job != null)
            {
               _jobList.Remove(job);
            }
         }
      }

      public override string ToString()
      {
         return Name;
      }

      public static SmsAccount Deserialize(System.Xml.XmlReader xmlReader)
      {
         System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(SmsAccount));
         return serializer.Deserialize(xmlReader) as SmsAccount;
      }

      public void SerializeObject(System.Xml.XmlWriter xmlWriter)
      {
         try
         {
            System.Xml.Serialization.XmlSerializer serializer =
               new System.Xml.Serialization.XmlSerializer(typeof(SmsAccount));
            serializer.Serialize(xmlWriter, this);
         }
         catch (Exception ex)
         {
            Logger.LogException(ex);
         }
      }

      /// <summary>
      /// Copies the configuration fields from another SmsAccount and ignores any other type.
      /// Provider and parameters go straight into the fields, so the existing gateway is neither
      /// rebuilt nor given the new parameters; the queue, the worker, MsDomainId and
      /// IsDomainDefault are left as they are.
      /// </summary>
      public override void Sync(Interfaces.IId_Object idObject)
      {
         SmsAccount account = idObject as SmsAccount;
         if (account == null)
         {
            return;
         }
         base.Name = account.Name;
         _userName = account.UserName;
         _password = account.Password;
         _from = account.From;
         _provider = account._provider;
         _maximumNumberOfSms = account._maximumNumberOfSms;
         base.Alias = account.Alias;
         _parameters = account._parameters;
         DomainId = account.DomainId;
      }

      private void DoSmsJobs()
      {
         while (!_stopThread)
         {
            try
            {
               SmsJob[] jobArray = null;
               // Only the snapshot is taken under the lock, so sending, which may sleep or block,
               // never holds up AddJobToList or RemoveJob.
               lock (_syncObject)
               {
                  if (_jobList.Count > 0)
                  {
                     jobArray = _jobList.ToArray();
                  }
               }
               if (jobArray != null && jobArray.Length > 0)
               {
                  _smsAccountFinished = false;
                  foreach (SmsJob job in jobArray)
                  {
                     DoSmsJob(job);
                     if (job.IsJobDone)
                     {
                        RemoveJob(job);
                     }
                  }
               }
               else
               {
                  if (!_smsAccountFinished)
                  {
                     // SmsManager's handler may dispose this account during this call, which sets
                     // _stopThread and ends the loop.
                     OnSmsAccountFinishedEvent(new ItemChangedEventArgs<ISmsAccount>(this));
                     _smsAccountFinished = true;
                  }
                  Thread.Sleep(1);
               }
            }
            catch (Exception exception)
            {
               Logger.LogException(exception);
            }
         }
      }

      private void DoSmsJob(SmsJob job)
      {
         // Takes at most _maximumNumberOfSms items; the list is then edited in place, losing
         // invalid numbers and, after a recipient fault, each item as it is sent on its own.
         IList<ISms> smsList = job.GetItemsToDo(_maximumNumberOfSms);
         if (smsList.Count < 1)
         {
            return;
         }
         string errorMessage = null;
         bool noResult = false;
         bool retry = false;
         bool removedOnFault = false;
         try
         {
            List<ISms> invalidPhoneList = new List<ISms>();
            foreach (ISms sms in smsList)
            {
               bool validPhoneNumber = true;
               // A valid number has 9 to 18 characters, all digits or '+', with '+' allowed
               // anywhere: "+1234567890" passes, "123-4567890" fails on the '-', and "12345678" is
               // too short.
               if (string.IsNullOrEmpty(sms.PhoneNumber))
               {
                  validPhoneNumber = false;
               }
               else if (sms.PhoneNumber.Length < 9 || sms.PhoneNumber.Length > 18)
               {
                  validPhoneNumber = false;
               }
               else if (sms.PhoneNumber.Any(c => !char.IsDigit(c) && c != '+'))
               {
                  validPhoneNumber = false;
               }
               if (!validPhoneNumber)
               {
                  // Invalid numbers are reported and counted as done with error, then dropped from
                  // the batch so they never reach the gateway.
                  SmsError smsError = new SmsError(job.Id.ToString(), "Sms", "Phone number is invalid");
                  smsError.AddressList.Add(sms.PhoneNumber);
                  job.AddError(smsError, false);
                  job.IncreaseDoneWithErrorListCount(1);
                  invalidPhoneList.Add(sms);
               }
            }

            foreach (ISms sms in invalidPhoneList)
            {
               smsList.Remove(sms);
            }
            if (smsList.Count == 0)
            {
               return;
            }

            // The sender is cut to its first 11 characters and the shortened value stays in _from
            // for later jobs; a 15-character sender becomes 11.
            if (_from.Length > 11)
            {
               _from = _from.Remove(11);
            }

            // Until a recipient fault, tempSmsList is the same list object as smsList, so clearing
            // it after a send also empties smsList and ends the loop.
            IList<ISms> tempSmsList = smsList;
            while (smsList.Count > 0)
            {
               // After a batch failed with Wrong_Recipients, items are sent one per call by moving
               // the first remaining item into its own list.
               if (removedOnFault)
               {
                  tempSmsList = new List<ISms>() { smsList[0] };
                  smsList.RemoveAt(0);
               }
               else
               {
                  tempSmsList = smsList;
               }
               try
               {
                  errorMessage = _gateway.DoSmsJob(job, tempSmsList, _userName, _password, _from);
                  if (string.IsNullOrEmpty(errorMessage))
                  {
                     job.AddSuccessfulItems(tempSmsList);
                     tempSmsList.Clear();
                  }
                  else
                  {
                     noResult = false;
                     retry = true;
                  }
                  // Any call that returns, with or without an error message, restarts the back-off
                  // from the initial delay.
                  SleepTime = _initialSleepTime;
               }
               catch (SmsException smsException)
               {
                  // A recipient fault on a batch of more than one only switches to one-by-one
                  // sending and keeps the batch for it; on a single item it is recorded as an
                  // error and removedOnFault is cleared, so the remaining items go out as one
                  // batch again.
                  if (smsException.SmsErrorCode == SmsErrorCode.Wrong_Recipients)
                  {
                     if (tempSmsList.Count > 1)
                     {
                        removedOnFault = true;
                     }
                     else
                     {
                        removedOnFault = false;
                        retry = true;
                        noResult = false;
                        errorMessage = Errors.Error.FormatException(smsException);
                     }
                  }
                  else
                  {
                     // Other SmsException codes are final for this batch: its items are counted as
                     // done with error, not retried.
                     retry = true;
                     noResult = false;
                     errorMessage = Errors.Error.FormatException(smsException);
                  }
                  Logger.LogException(smsException);
               }
               catch (Exception exception)
               {
                  // An unexpected exception puts the batch on the job's retry list and sleeps
                  // before doubling the delay; with initial 1000 and maximum 8000, successive
                  // failures sleep 1000, 2000, 4000, 8000, 8000 ms, and an initial delay of 0
                  // never grows.
                  retry = true;
                  errorMessage = Errors.Error.FormatException(exception);
                  noResult = true;
                  Thread.Sleep(SleepTime);
                  SleepTime *= 2;
                  if (SleepTime > _maxSleepTime)
                  {
                     SleepTime = _maxSleepTime;
                  }
                  Logger.LogException(exception);
               }

               if (retry)
               {
                  SmsError smsError = new SmsError(job.Id.ToString(), "Sms", errorMessage);
                  foreach (ISms sms in tempSmsList)
                  {
                     smsError.AddressList.Add(sms.PhoneNumber);
                  }
                  job.AddError(smsError, false);
                  if (noResult)
                  {
                     job.AddToRetryList(tempSmsList);
                  }
                  else
                  {
                     job.IncreaseDoneWithErrorListCount(tempSmsList.Count);
                  }
                  if (!removedOnFault)
                  {
                     tempSmsList.Clear();
                  }
               }
            }
         }
         catch (Exception exception)
         {
            Logger.LogException(exception);
         }
      }

      private void SetGateway()
      {
         switch (_provider)
         {
            case ProviderType.Mollie:
               _gateway = new MollieGateway(_maxCharsOfSmsMessage);
               break;
            case ProviderType.CM:
               _gateway = new CMGateway(_maxCharsOfSmsMessage);
               break;
            case ProviderType.CSoft:
               _gateway = new CSoftGateway(_maxCharsOfSmsMessage);
               break;
            case ProviderType.MessageBird:
               _gateway = new MessageBirdGateway(_maxCharsOfSmsMessage);
               break;
         }
         if (_gateway != null)
         {
            _gateway.Parameters = _parameters;
         }
      }

      private void OnSmsAccountFinishedEvent(ItemChangedEventArgs<ISmsAccount> args)
      {
         if (SmsAccountFinishedEvent != null)
            SmsAccountFinishedEvent(this, args);
      }
   }
}
