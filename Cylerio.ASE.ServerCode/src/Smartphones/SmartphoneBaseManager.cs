using System.Collections.Generic;
using System.Linq;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Smartphones;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    /// <summary>
    /// Base of the managers that push to one kind of smartphone for one app.
    /// </summary>
    public abstract class SmartphoneBaseManager : JobBaseManager<Smartphone>
    {
        protected string _kind;
        protected SmartphoneApp _smartphoneApp;
        protected SmartphoneConfigSettings _smartphoneConfigSettings;
        protected int _sleepTime;

        public SmartphoneApp SmartphoneApp
        {
            get { return _smartphoneApp; }
            set { _smartphoneApp = value; }
        }

        public SmartphoneConfigSettings SmartphoneConfigSettings
        {
            get { return _smartphoneConfigSettings; }
            set
            {
                _smartphoneConfigSettings = value;
                _sleepTime = value?.InitialSleepTime ?? 0;
            }
        }

        /// <summary>
        /// Takes the smartphones without a push id out of the list: each is done with an error and
        /// counted as failed.
        /// </summary>
        protected virtual void RemoveInvalidPushIds(SmartphoneJob smartphoneJob, ref IList<Smartphone> smartphoneList)
        {
            var invalid = smartphoneList.Where(phone => string.IsNullOrEmpty(phone.PushId)).ToList();
            foreach (var phone in invalid)
            {
                smartphoneList.Remove(phone);
                var error = new AddressError(smartphoneJob.Id.ToString(), "Push Id is invalid", _kind);
                error.AddressList.Add(phone.UniqueIdentifier);
                smartphoneJob.AddError(error, false);
            }

            smartphoneJob.IncreaseDoneWithErrorListCount(invalid.Count);
            smartphoneJob.AddFailedItems(invalid);
        }
    }
}
