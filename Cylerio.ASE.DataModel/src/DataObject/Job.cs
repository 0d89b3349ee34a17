using System;
using System.Collections.Generic;
using System.Linq;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.DataObjects;

namespace Cylerio.ASE.DataModel.DataObject
{
    /// <summary>
    /// A list of items to send, shared by the workers that take them: each item ends as done or as
    /// done with error, an item handed back for retry is tried again until maxNumOfTries, and the
    /// job is done when every item has ended or the job is forced done.
    /// </summary>
    public class Job<T> : NotifyPropertyChangedObject, IJob
    {
        protected List<IError> errorList = new List<IError>();
        private readonly List<T> _itemsToDo;
        private readonly Dictionary<T, int> _tries = new Dictionary<T, int>();
        private readonly int _maxNumOfTries;
        private readonly object _syncObject = new object();
        private int _doneListCount;
        private int _doneWithErrorListCount;
        private bool _forcedDone;

        public Job(int id, IEnumerable<T> items, int maxNumOfTries)
        {
            Id = id;
            _itemsToDo = items?.ToList() ?? new List<T>();
            TotalNumberOfItems = _itemsToDo.Count;
            _maxNumOfTries = maxNumOfTries;
        }

        public event EventHandler<IErrorEventArgs> ErrorEvent;

        public int Id { get; }

        public int TotalNumberOfItems { get; }

        public bool IsJobDone
        {
            get
            {
                lock (_syncObject)
                {
                    return _forcedDone || _doneListCount + _doneWithErrorListCount >= TotalNumberOfItems;
                }
            }
        }

        public IList<IError> ErrorList
        {
            get
            {
                lock (_syncObject)
                {
                    return errorList.ToList();
                }
            }
        }

        public int DoneListCount
        {
            get { lock (_syncObject) return _doneListCount; }
        }

        public int DoneWithErrorListCount
        {
            get { lock (_syncObject) return _doneWithErrorListCount; }
        }

        /// <summary>
        /// Takes up to max items out of the list; they are the caller's until it reports them.
        /// </summary>
        public IList<T> GetItemsToDo(int max)
        {
            lock (_syncObject)
            {
                var count = Math.Min(Math.Max(max, 0), _itemsToDo.Count);
                var items = _itemsToDo.GetRange(0, count);
                _itemsToDo.RemoveRange(0, count);
                return items;
            }
        }

        public virtual void AddSuccessfulItems(IList<T> items)
        {
            IncreaseDoneListCount(items.Count);
        }

        /// <summary>
        /// Puts the items back for another try; an item that has had its tries ends with error.
        /// </summary>
        public void AddToRetryList(IList<T> items)
        {
            var failed = 0;
            lock (_syncObject)
            {
                foreach (var item in items)
                {
                    _tries.TryGetValue(item, out var tries);
                    _tries[item] = ++tries;
                    if (tries < _maxNumOfTries)
                    {
                        _itemsToDo.Add(item);
                    }
                    else
                    {
                        failed++;
                    }
                }
            }

            IncreaseDoneWithErrorListCount(failed);
        }

        public void IncreaseDoneListCount(int count)
        {
            lock (_syncObject)
            {
                _doneListCount += count;
            }

            NotifyPropertyChanged(nameof(DoneListCount));
        }

        public void IncreaseDoneWithErrorListCount(int count)
        {
            lock (_syncObject)
            {
                _doneWithErrorListCount += count;
            }

            NotifyPropertyChanged(nameof(DoneWithErrorListCount));
        }

        /// <summary>
        /// Keeps the error, merged into one of the same kind if there is one, and raises ErrorEvent
        /// when raiseEvent is true.
        /// </summary>
        public void AddError(IError error, bool raiseEvent)
        {
            lock (_syncObject)
            {
                var sameKind = errorList.FirstOrDefault(e => e.IsSameKind(error));
                if (sameKind != null)
                {
                    sameKind.MergeError(error);
                }
                else
                {
                    errorList.Add(error);
                }
            }

            if (raiseEvent)
            {
                ErrorEvent?.Invoke(this, new IErrorEventArgs(error));
            }
        }

        public void ForceJobDone()
        {
            lock (_syncObject)
            {
                _forcedDone = true;
                _itemsToDo.Clear();
            }

            NotifyPropertyChanged(nameof(IsJobDone));
        }
    }
}
