/*
 * Routes SMS jobs to one SmsAccount instance per account id and removes idle accounts. AddSmsJob
 * registers an account on first use and queues the job on it. SetRemovalFlag keeps a hold count,
 * and while it is above zero idle accounts stay registered. When the count drops to zero, and
 * whenever an account reports an empty queue while the count is zero, accounts without jobs are
 * unsubscribed and disposed, which stops their worker threads. Every list change happens under
 * syncObject.
 */
using System;
using System.Collections.Generic;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Sms
{
   public class SmsManager
   {
      private readonly IList<ISmsAccount> _smsAccountList = new List<ISmsAccount>();
      private readonly object syncObject = new object();
      private int _count;


      public void Dispose()
      {
      }

      public void AddSmsJob(SmsJob job, SmsAccount smsAccount)
      {
         try
         {
            if (job == null)
            {
               return;
            }

            if (smsAccount == null)
            {
               // Without an account the job cannot run, so it is marked done with an error instead
               // of being left pending.
               job.AddError(new Error(job.Id.ToString(), "Sms Account", "SmsAccount Not Found"), false);
               job.ForceJobDone();
               return;
            }

            lock (syncObject)
            {
               SmsAccount account = null;
               // Matching is by Id, so a job for an account already registered goes to the
               // registered instance and the settings of the passed object are not used.
               foreach (SmsAccount sa in _smsAccountList)
               {
                  if (sa.Id == smsAccount.Id)
                  {
                     account = sa;
                  }
               }
               if (account == null)
               {
                  AddSmsAccount(smsAccount);
                  account = smsAccount;
               }
               account.AddJobToList(job);
            }
         }
         catch (Exception exception)
         {
            Logger.LogException(exception);
         }
      }

      public void SetRemovalFlag(bool flag)
      {
         lock (syncObject)
         {
            try
            {
               if (flag)
               {
                  _count++;
               }
               else
               {
                  _count--;
                  // Only the step down to exactly zero triggers cleanup; removals are gathered
                  // first because the list cannot change while it is being enumerated.
                  if (_count == 0)
                  {
                     IList<ISmsAccount> removalList = new List<ISmsAccount>();
                     foreach (SmsAccount smsAccount in _smsAccountList)
                     {
                        if (smsAccount.JobCount == 0)
                        {
                           removalList.Add(smsAccount);
                        }
                     }
                     foreach (ISmsAccount smsAccount in removalList)
                     {
                        RemoveSmsAccount(smsAccount);
                     }
                  }
               }
            }
            catch (Exception exception)
            {
               Logger.LogException(exception);
            }
         }
      }

      private void AddSmsAccount(ISmsAccount smsAccount)
      {
         _smsAccountList.Add(smsAccount);
         smsAccount.SmsAccountFinishedEvent += HandleSmsAccountFinishedEvent;
      }

      private void RemoveSmsAccount(ISmsAccount smsAccount)
      {
         _smsAccountList.Remove(smsAccount);
         smsAccount.SmsAccountFinishedEvent -= HandleSmsAccountFinishedEvent;
         smsAccount.Dispose();
      }

      /// <summary>
      /// Runs on the account's worker thread; removal needs both no holds and an empty queue, since
      /// a job may have been queued after the event was raised.
      /// </summary>
      private void HandleSmsAccountFinishedEvent(object sender, ItemChangedEventArgs<ISmsAccount> e)
      {
         SmsAccount smsAccount = e.Item as SmsAccount;
         if (smsAccount == null)
         {
            return;
         }
         lock (syncObject)
         {
            if (_count == 0 && smsAccount.JobCount == 0)
            {
               RemoveSmsAccount(smsAccount);
            }
         }
      }
   }
}
