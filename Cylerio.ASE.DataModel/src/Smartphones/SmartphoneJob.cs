/*
 * Tracks a job over smartphones, keeping its own lists of successful and failed items alongside
 * the base job.
 */
using System.Collections.Generic;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class SmartphoneJob : Job<Smartphone>
    {
        public string Message { get; set; }
        public SmartphoneKind Kind { get; set; }

        private readonly List<Smartphone> _successfulItems = new List<Smartphone>();
        public List<Smartphone> SuccessfulItems => _successfulItems;
        private readonly List<Smartphone> _failedItems = new List<Smartphone>();
        public List<Smartphone> FailedItems => _failedItems;

        public SmartphoneJob(int id, IEnumerable<Smartphone> list, int maxNumOfTries, SmartphoneKind kind)
            : base(id, list, maxNumOfTries)
        {
            Kind = kind;
        }

        /// <summary>
        /// Passes the items to the base first and then also records them here. AddFailedItems
        /// records only here, with no base call, and neither method removes duplicates.
        /// </summary>
        public override void AddSuccessfulItems(IList<Smartphone> items)
        {
            base.AddSuccessfulItems(items);
            _successfulItems.AddRange(items);
        }
        public void AddFailedItems(IList<Smartphone> items)
        {
            _failedItems.AddRange(items);
        }
    }
}
