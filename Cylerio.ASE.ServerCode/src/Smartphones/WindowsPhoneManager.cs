/*
 * Sends a job's message to Windows Phone push URIs over HTTP, one device at a time. DoJob takes a
 * batch of devices, drops those with invalid push ids, and calls PushMessage for each. Transport
 * failures go to ProcessWebException, which picks retry or failure from the HTTP status. The
 * retries share the _sleepTime backoff field, and DoJob resets it after each device. A status
 * header reporting a full queue or suppression surfaces as PushNotificationException and is
 * recorded as an error without retry.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary;
using Cylerio.CommonLibrary.Logging;
using Cylerio.ASE.CommonLibrary;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    public class WindowsPhoneManager : SmartphoneBaseManager
    {
        /// <summary>
        /// Upper bound on how many devices one DoJob call takes from the job, passed to
        /// GetItemsToDo.
        /// </summary>
        private const int MaximumNumberOfSmartphones = 1000;

        public WindowsPhoneManager()
        {
            // Label passed into every AddressError this manager creates.
            _kind = "Windows Phone";
        }

        public override void DoJob(Job<Smartphone> job)
        {
            var itemsToDo = job.GetItemsToDo(MaximumNumberOfSmartphones);
            try
            {
                // The SmartphoneJob view supplies Message and the failed-item list, while the base
                // job still records successes and errors.
                var smartphoneJob = job as SmartphoneJob;

                RemoveInvalidPushIds(smartphoneJob, ref itemsToDo);

                // Returning here leaves the error counters untouched when every device was
                // filtered out.
                if (itemsToDo.Count < 1) return;

                var sPayload = smartphoneJob.Message;

                // Loop sending to each item to do.
                foreach (var itemToDo in itemsToDo)
                {
                    // Each device gets its own retry loop and try counter, so one device's
                    // failures don't use up another's attempts.
                    var doRetry = true;
                    var numberOfTries = 0;
                    try
                    {
                        while (doRetry)
                        {
                            // The flag is cleared before each attempt, so only a WebException
                            // judged retryable by ProcessWebException causes another pass.
                            doRetry = false;
                            try
                            {
                                // A false result (no HttpWebRequest created, or a non-OK status
                                // returned without an exception) records neither success nor error
                                // for this device.
                                var isSent = PushMessage(itemToDo.PushId, sPayload);
                                if (isSent)
                                    job.AddSuccessfulItems(
                                        new List<Smartphone>
                                            {
                                                itemToDo
                                            });
                            }
                            catch (WebException webException)
                            {
                                doRetry = ProcessWebException(smartphoneJob, itemToDo, webException, numberOfTries);
                            }
                            catch (PushNotificationException pushNotificationException)
                            {
                                // QueueFull or Suppressed reported by the push service ends this
                                // device's attempts immediately, because doRetry stays false.
                                var addressError = new AddressError(job.Id.ToString(), pushNotificationException.Message, _kind);
                                addressError.AddressList.Add(itemToDo.UniqueIdentifier);
                                job.IncreaseDoneWithErrorListCount(1);
                                job.AddError(addressError, false);
                            }
                            // Counts the attempt just made, so ProcessWebException sees 0 on the
                            // first failure.
                            numberOfTries++;
                        }
                        // Resets the backoff so the next device starts at the initial delay rather
                        // than the doubled one.
                        _sleepTime = _smartphoneConfigSettings.InitialSleepTime;
                    }
                    catch (Exception exception)
                    {
                        var addressError = new AddressError(job.Id.ToString(), exception, _kind);
                        addressError.AddressList.Add(itemToDo.UniqueIdentifier);
                        job.AddError(addressError, false);
                        job.IncreaseDoneWithErrorListCount(1);
                        Logger.LogException(exception);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only if something outside the per-device handling throws. The error is
                // then attributed to every device in the batch, including any already marked
                // successful.
                var addressError = new AddressError(job.Id.ToString(), ex, _kind);
                foreach (var itemTodo in itemsToDo)
                {
                    addressError.AddressList.Add(itemTodo.UniqueIdentifier);
                }
                job.AddError(addressError, false);
                job.IncreaseDoneWithErrorListCount(itemsToDo.Count);
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Returns true when the caller should try again, after sleeping here. Otherwise it logs an
        /// AddressError for the device and counts it as done with error.
        /// </summary>
        private bool ProcessWebException(SmartphoneJob smartphoneJob, Smartphone smartphone, WebException webException, int numberOfTries)
        {
            var canRetry = false;
            // Without a response (for example a timeout or DNS failure), canRetry stays false and
            // the error is recorded without retry.
            if (webException.Response != null)
            {
                var statusCode = ((HttpWebResponse)webException.Response).StatusCode;
                Logger.LogInformation(((int)statusCode).ToString());

                const int badRequest = 400;
                const int serviceUnavailable = 503;
                // Only 4xx codes and 503 reach the switch; other 5xx codes fall through as
                // non-retryable.
                if (((int)statusCode >= badRequest && (int)statusCode < 500) ||
                     ((int)statusCode == serviceUnavailable))
                {
                    switch (statusCode)
                    {
                        case HttpStatusCode.BadRequest:
                        case HttpStatusCode.Unauthorized:
                        case HttpStatusCode.PaymentRequired:
                        case HttpStatusCode.Forbidden:
                        case HttpStatusCode.MethodNotAllowed:
                            break;
                        // The device is reported as failed here, and the else branch below still
                        // records an AddressError for it, so a 404 appears in both lists.
                        case HttpStatusCode.NotFound:   // Invalid subscription URI, not found or no channel.
                            smartphoneJob.AddFailedItems(
                                new List<Smartphone>
                                    {
                                        smartphone
                                    });
                            break;
                        case HttpStatusCode.NotAcceptable:
                        case HttpStatusCode.PreconditionFailed:
                        case HttpStatusCode.ServiceUnavailable:
                            canRetry = true;
                            break;
                    }
                }

                var notificationStatus = webException.Response.Headers["X-NotificationStatus"];
                var subscriptionStatus = webException.Response.Headers["X-SubscriptionStatus"];
                var deviceConnectionStatus = webException.Response.Headers["X-DeviceConnectionStatus"];
                Logger.LogError(notificationStatus + "; " + subscriptionStatus + "; " + deviceConnectionStatus);
            }
            // With MaxNumOfTries = 3, tries 0 and 1 may retry but try 2 may not, giving at most
            // three attempts.
            if (canRetry && numberOfTries < (_smartphoneConfigSettings.MaxNumOfTries - 1))
            {
                Thread.Sleep(_sleepTime);
                // Exponential backoff capped at MaxSleepTime. With an initial 1000 and a max of
                // 5000, the delays run 1000, 2000, 4000, then 5000.
                _sleepTime = _sleepTime * 2;
                if (_sleepTime > _smartphoneConfigSettings.MaxSleepTime)
                    _sleepTime = _smartphoneConfigSettings.MaxSleepTime;
            }
            else
            {
                canRetry = false;
                var addressError = new AddressError(smartphoneJob.Id.ToString(), webException.Message,
                                                    _kind);
                addressError.AddressList.Add(smartphone.UniqueIdentifier);

                smartphoneJob.IncreaseDoneWithErrorListCount(1);
                smartphoneJob.AddError(addressError, false);
            }
            return canRetry;
        }

        /// <summary>
        /// Pushes a message to the Windows Phone
        /// </summary>
        public bool PushMessage(string uri, string message, string type = "raw")
        {
            // In simulation mode, every send counts as successful without any network call.
            if (Constants.SimulateSmartphoneSending)
            {
                Logger.LogInformation("Simulating sending Windows Phone Push Notifications.");
                return true;
            }

            // A URI whose scheme doesn't yield an HttpWebRequest makes the method return false.
            var request = WebRequest.Create(uri) as HttpWebRequest;
            if (request != null)
            {
                request.Method = "POST";
                request.ContentType = "text/xml";
                // The target header is sent only for non-raw types; the default "raw" omits it.
                if (type != "raw")
                {
                    request.Headers.Add("X-WindowsPhone-Target", type);
                }
                request.Headers.Add("X-NotificationClass", "2");

                // The message is encoded with the platform default encoding, and ContentLength
                // must match that byte count.
                var notificationMessage = System.Text.Encoding.Default.GetBytes(message);
                request.ContentLength = notificationMessage.Length;

                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(notificationMessage, 0, notificationMessage.Length);
                }

                // GetResponse throws WebException for error statuses, which DoJob routes to
                // ProcessWebException.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var notificationStatus = response.Headers["X-NotificationStatus"];
                        var notificationChannelStatus = response.Headers["X-SubscriptionStatus"];
                        var deviceConnectionStatus = response.Headers["X-DeviceConnectionStatus"];
                        Logger.LogInformation("notificationStatus: " + notificationStatus + "; notificationChannelStatus: " + notificationChannelStatus + "; deviceConnectionStatus: " + deviceConnectionStatus);
                        // An HTTP 200 can still carry a rejection in the status header, and these
                        // two values are turned into an exception so DoJob records an error.
                        if (notificationStatus == "QueueFull" ||
                            notificationStatus == "Suppressed")
                        {
                            throw new PushNotificationException(
                                "Failed to send push notification: " + notificationStatus);
                        }
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Private exception type that lets DoJob tell status-header rejections apart from
        /// transport WebExceptions.
        /// </summary>
        private class PushNotificationException : Exception
        {
            public PushNotificationException(string message) : base(message)
            {
            }
        }
    }
}
