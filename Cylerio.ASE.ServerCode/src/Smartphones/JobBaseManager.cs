using System;
using System.Collections.Generic;
using System.Threading;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    /// <summary>
    /// Base of the smartphone and social media managers: a queue of jobs that one background worker
    /// drains by calling DoJob until each job is done, the way SmsAccount drains its SMS jobs.
    /// </summary>
    public abstract class JobBaseManager<T>
    {
        private readonly List<Job<T>> _jobList = new List<Job<T>>();
        private readonly object _syncObject = new object();
        private Thread _workerThread;
        private bool _stopThread;

        public int JobCount
        {
            get { lock (_syncObject) return _jobList.Count; }
        }

        /// <summary>
        /// Takes as many items of the job as one call handles and reports each as done, done with
        /// error or for retry.
        /// </summary>
        public abstract void DoJob(Job<T> job);

        public void AddJobToList(Job<T> job)
        {
            lock (_syncObject)
            {
                if (_jobList.Contains(job))
                {
                    return;
                }

                _jobList.Add(job);
                if (_workerThread == null || !_workerThread.IsAlive)
                {
                    _stopThread = false;
                    _workerThread = new Thread(DoJobs) { IsBackground = true, Name = GetType().Name };
                    _workerThread.Start();
                }
            }
        }

        /// <summary>
        /// Clears the queue and lets the worker leave its loop; the jobs still queued are ended.
        /// </summary>
        public virtual void Dispose()
        {
            lock (_syncObject)
            {
                _jobList.ForEach(job => job.ForceJobDone());
                _jobList.Clear();
                _stopThread = true;
            }
        }

        private void DoJobs()
        {
            while (!_stopThread)
            {
                Job<T>[] jobs;
                lock (_syncObject)
                {
                    jobs = _jobList.ToArray();
                }

                foreach (var job in jobs)
                {
                    try
                    {
                        DoJob(job);
                    }
                    catch (Exception exception)
                    {
                        Logger.LogException(exception);
                    }

                    if (job.IsJobDone)
                    {
                        lock (_syncObject)
                        {
                            _jobList.Remove(job);
                        }
                    }
                }

                Thread.Sleep(jobs.Length == 0 ? 10 : 1);
            }
        }
    }
}
