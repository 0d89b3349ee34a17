/*
 * Sends Android push notifications through Firebase Cloud Messaging for a smartphone job. DoJob
 * repeatedly takes batches of devices from the job and starts one SendMulticastMessage task per
 * batch, then blocks until all of them finish. Each task passes its batch through
 * RemoveInvalidPushIds, which can replace the list by ref, and builds the token list from what
 * remains. It then sends the job's message as a multicast and records success or failure for each
 * device on the job. The FirebaseApp is created on first use from the app's encrypted config,
 * shared by later batches, and deleted in Dispose.
 */
using System;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Smartphones;
using FirebaseAdmin;
using FirebaseAdmin.Messaging;
using Google.Apis.Auth.OAuth2;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    public class FirebaseManager : SmartphoneBaseManager
    {
        /// <summary>
        /// Count requested from GetItemsToDo for each multicast batch.
        /// </summary>
        private const int MaximumNumberOfSmartphones = 100;

        /// <summary>
        /// Built on the first send from the decrypted FirebaseConfig, reused afterwards, and
        /// deleted in Dispose.
        /// </summary>
        private FirebaseApp _firebaseApp;

        public FirebaseManager()
        {
            _kind = "Android";
        }

        public override void Dispose()
        {
            base.Dispose();
            _firebaseApp?.Delete();
        }

        public override void DoJob(Job<Smartphone> job)
        {
            var smartphoneJob = job as SmartphoneJob;

            var smartphoneList = smartphoneJob.GetItemsToDo(MaximumNumberOfSmartphones);

            var taskList = new List<Task>();
            var counter = 1;
            // Batches are drained until GetItemsToDo returns an empty list; if each call yields up
            // to 100 items, 250 pending devices give batches of 100, 100 and 50, run as three
            // concurrent tasks.
            while (smartphoneList.Count > 0)
            {
                taskList.Add(SendMulticastMessage(smartphoneJob, smartphoneList, counter));
                counter++;
                smartphoneList = smartphoneJob.GetItemsToDo(MaximumNumberOfSmartphones);
            }

            // Blocks until every batch task has finished; exceptions thrown inside the try block
            // of SendMulticastMessage are recorded on the job there rather than surfacing here.
            Task.WaitAll(taskList.ToArray());
        }

        private async Task SendMulticastMessage(SmartphoneJob smartphoneJob, IList<Smartphone> smartphoneList, int index)
        {
            // Runs before the try block and may replace smartphoneList through ref, so all later
            // bookkeeping uses the filtered list; it returns null when no device remains.
            var registrationTokens = AddRegistrationIdsToPayload(smartphoneJob, ref smartphoneList);

            try
            {
                if (_firebaseApp == null)
                {
                    var crypto = new EncryptionClass();
                    var decryptedString = crypto.DecryptString(_smartphoneApp.FirebaseConfig);
                    _firebaseApp = FirebaseApp.Create(new AppOptions
                    {
                        Credential = GoogleCredential.FromJson(decryptedString)
                    });
                }

                // The job message is JSON for a whole MulticastMessage; its Tokens are overwritten
                // with this batch's push ids.
                var message = JsonConvert.DeserializeObject<MulticastMessage>(smartphoneJob.Message);
                message.Tokens = registrationTokens;

                // With simulation on, no request is sent and the whole batch is recorded as
                // successful.
                if (Cylerio.ASE.CommonLibrary.Constants.SimulateSmartphoneSending == false)
                {
                    var result = await FirebaseMessaging.DefaultInstance.SendMulticastAsync(message);

                    // When no send failed, the batch is added in one call; otherwise each response
                    // is paired by position with registrationTokens[i].
                    if (result.FailureCount > 0)
                    {
                        var sa = new List<Smartphone>(smartphoneList);

                        for (var i = 0; i < result.Responses.Count; i++)
                        {
                            // Finds the device by push id; if two devices share a push id, both
                            // responses resolve to the first one.
                            var smartphone = sa.Find(s => s.PushId == registrationTokens[i]);

                            var sendResponse = result.Responses[i];
                            if (sendResponse.IsSuccess == false)
                            {
                                var error = new AddressError(smartphoneJob.Id.ToString(), sendResponse.Exception, _kind);
                                error.AddressList.Add(smartphone.UniqueIdentifier);
                                smartphoneJob.AddError(error, false);
                                smartphoneJob.IncreaseDoneWithErrorListCount(1);

                                // Only SenderIdMismatch and Unregistered mark the device as
                                // failed; any other error is recorded as an error, but the device
                                // is added to neither the failed nor the successful list.
                                if (sendResponse.Exception.MessagingErrorCode == MessagingErrorCode.SenderIdMismatch ||
                                    sendResponse.Exception.MessagingErrorCode == MessagingErrorCode.Unregistered)
                                {
                                    smartphoneJob.AddFailedItems(new List<Smartphone>() { smartphone });
                                }

                            }
                            else
                            {
                                smartphoneJob.AddSuccessfulItems(new List<Smartphone>() { smartphone });
                            }
                        }
                    }
                    else
                    {
                        smartphoneJob.AddSuccessfulItems(smartphoneList);
                    }
                }
                else
                {
                    Logger.LogInformation("Simulating sending Android Push Notifications.");
                    smartphoneJob.AddSuccessfulItems(smartphoneList);
                }
            }
            catch (Exception exception)
            {
                // A failure in config decryption, app creation, deserialization or sending counts
                // every device in the batch as done with errors, under one AddressError that lists
                // each of them.
                smartphoneJob.IncreaseDoneWithErrorListCount(smartphoneList.Count);
                var error = new AddressError(smartphoneJob.Id.ToString(), exception, _kind);
                foreach (var smartphone in smartphoneList)
                {
                    error.AddressList.Add(smartphone.UniqueIdentifier);
                }
                smartphoneJob.AddError(error, false);
                Logger.LogException(exception);
            }
        }

        /// <summary>
        /// Returns push ids in the same order as the filtered list, and SendMulticastMessage relies
        /// on that order to pair responses with devices.
        /// </summary>
        private List<string> AddRegistrationIdsToPayload(SmartphoneJob smartphoneJob,
            ref IList<Smartphone> smartphoneList)
        {
            RemoveInvalidPushIds(smartphoneJob: smartphoneJob, smartphoneList: ref smartphoneList);

            if (smartphoneList.Count < 1)
                return null;

            var registrationIdList = new List<string>();

            for (var index = 0; index < smartphoneList.Count; index++)
            {
                var smartphone = smartphoneList[index];
                registrationIdList.Add(smartphone.PushId);
            }

            return registrationIdList;
        }
    }
}
