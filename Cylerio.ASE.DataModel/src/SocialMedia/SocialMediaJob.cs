/*
 * Extends Job over SocialMediaAccount items with a message and a platform kind, and keeps its own
 * lists of accounts that succeeded or failed.
 */
using System.Collections.Generic;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.SocialMedia
{
    public class SocialMediaJob : Job<SocialMediaAccount>
    {
        public string Message { get; set; }
        public SocialMediaKind Kind { get; set; }

        private readonly List<SocialMediaAccount> _successfulItems = new List<SocialMediaAccount>();
        public List<SocialMediaAccount> SuccessfulItems
        {
            get { return _successfulItems; }
        }

        private readonly List<SocialMediaAccount> _failedItems = new List<SocialMediaAccount>();
        public List<SocialMediaAccount> FailedItems
        {
            get { return _failedItems; }
        }

        public SocialMediaJob(int id, IEnumerable<SocialMediaAccount> list, int maxNumOfTries, SocialMediaKind kind)
            : base(id, list, maxNumOfTries)
        {
            Kind = kind;
        }

        /// <summary>
        /// Passes the items to the base job and also adds them to this class's own SuccessfulItems
        /// list.
        /// </summary>
        public override void AddSuccessfulItems(IList<SocialMediaAccount> items)
        {
            base.AddSuccessfulItems(items);
            _successfulItems.AddRange(items);
        }

        /// <summary>
        /// Only records the items locally; the base job is not told about them.
        /// </summary>
        public void AddFailedItems(IList<SocialMediaAccount> items)
        {
            _failedItems.AddRange(items);
        }
    }
}
