/*
 * Sends iOS push notifications for a batch of smartphones by driving a long-lived helper
 * executable through its standard streams. DoJob takes a batch from the job and trims it to the
 * configured queue size. It writes each push id to the helper's input, then "go", and polls a
 * shared flag until the helper reports completion or exits. Output and error lines arrive on event
 * threads and are parsed into per-device errors, failed items and retries, with shared state
 * guarded by one lock object. Initialize must run before anything is written, since it starts the
 * helper with the current message baked into its arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.ServerCode.Smartphones
{
    public class IphoneHttp2ViaGoManager : SmartphoneBaseManager
    {
        #region Fields

        /// <summary>
        /// Payload of the current job; compared with _processMessage to decide whether the running
        /// helper must be restarted.
        /// </summary>
        private string _message;
        private string _processMessage;
        private string _applicationName = "apns.exe";
        private Process _cmdProcess;
        /// <summary>
        /// Guards _isDone, _lastError, _smartphoneList and _failedSmartphones, which are read by
        /// DoJob and written by the output-event handlers on other threads.
        /// </summary>
        private readonly object _syncObject = new object();
        /// <summary>
        /// Set by the parser when the helper prints "Done sending"; DoJob resets it before each
        /// batch and waits on it.
        /// </summary>
        private bool _isDone;
        private SmartphoneJob smartphoneJob;
        private IList<Smartphone> _smartphoneList;
        private IList<Smartphone> _failedSmartphones;
        /// <summary>
        /// Markers searched for in helper output lines to cut out the device token, status code and
        /// error text of a failed push.
        /// </summary>
        private string _apnsPushingFailedTag = "Pushing failed: ";
        private string _apnsDeviceTokenTag = "DeviceToken: ";
        private string _apnsErrorTag = "Error: ";
        private string _apnsStatusCodeTag = "Statuscode: ";
        /// <summary>
        /// Set from certificate or argument errors, or by a parser exception; becomes the exception
        /// message if the helper exits mid-batch, and is cleared on restart.
        /// </summary>
        private string _lastError;
        private int _activeOutputQueueSizeIphone;

        #endregion

        #region Constructor

        public IphoneHttp2ViaGoManager()
        {
            _kind = "iOs";
            Logger.LogInformation("");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asks the helper to quit by writing "exit", waits up to one second, then kills it; each
        /// step catches and logs its own exception. The Process object itself is left in place;
        /// Initialize disposes and clears it after calling this.
        /// </summary>
        public override void Dispose()
        {
            if (_cmdProcess != null)
            {
                try
                {
                    _cmdProcess.StandardInput.WriteLine("exit");
                }
                catch (Exception Ex)
                {
                    Logger.LogException(Ex);
                }

                try
                {
                    if (!_cmdProcess.WaitForExit(1000))
                        _cmdProcess.Kill();

                    Logger.LogInformation("Process stopped.");
                }
                catch (Exception Ex)
                {
                    Logger.LogException(Ex);
                }
            }
        }

        public override void DoJob(Job<Smartphone> job)
        {
            int startTick = Environment.TickCount;

            // A fresh list per call, so failures from an earlier batch are not subtracted from
            // this batch's successes.
            _failedSmartphones = new List<Smartphone>();

            _smartphoneList = job.GetItemsToDo(_smartphoneConfigSettings.ActiveOutputQueueSizeIphone);

            smartphoneJob = job as SmartphoneJob;

            // Jobs of another type cannot be processed here, so every fetched item is counted as
            // done with error.
            if (smartphoneJob == null)
            {
                job.IncreaseDoneWithErrorListCount(_smartphoneList.Count);
                return;
            }

            // RemoveInvalidPushIds may shrink the list; an empty batch returns before the helper
            // is started.
            RemoveInvalidPushIds(smartphoneJob, ref _smartphoneList);
            if (_smartphoneList.Count < 1)
                return;

            try
            {


                _message = smartphoneJob.Message;



                Initialize();

                // If the batch exceeds the queue size, the tail goes to the retry list. Example:
                // size 100 and 130 items: items 100 to 129 (30) are retried and the first 100 are
                // sent.
                if (_smartphoneList.Count > _activeOutputQueueSizeIphone)
                {
                    Logger.LogInformation($"Smartphone list {_smartphoneList.Count} is greater than active output size {_activeOutputQueueSizeIphone}");
                    var smartphones = _smartphoneList.ToList();
                    var overflow = smartphones.GetRange(_activeOutputQueueSizeIphone, _smartphoneList.Count - _activeOutputQueueSizeIphone);
                    smartphoneJob.AddToRetryList(overflow);
                    smartphones.RemoveRange(_activeOutputQueueSizeIphone, _smartphoneList.Count - _activeOutputQueueSizeIphone);
                    _smartphoneList = smartphones;
                }

                if (!Constants.SimulateSmartphoneSending)
                {
                    lock (_syncObject)
                    {
                        // Reset before writing so a true left over from the previous batch does
                        // not end the wait at once.
                        _isDone = false;
                    }

                    var sw = _cmdProcess.StandardInput;
                    IEnumerable<string> pushIds = null;
                    lock (_syncObject)
                    {

                        pushIds = _smartphoneList.Select(s => s.PushId);

                    }
                    // Each push id goes on its own line; "go" then tells the helper to send to the
                    // ids it has received.
                    foreach (var pushId in pushIds)
                    {
                        sw.WriteLine(pushId);
                    }
                    sw.WriteLine("go");

                    bool isDone;
                    lock (_syncObject)
                    {
                        isDone = _isDone;
                    }

                    // Polls about every millisecond until the parser reports completion or the
                    // helper process ends.
                    while (!isDone && !_cmdProcess.HasExited)
                    {
                        Thread.Sleep(1);
                        lock (_syncObject)
                        {
                            isDone = _isDone;
                        }
                    }

                    // An exit before completion becomes an exception, carrying the helper's last
                    // reported error when there is one; the catch below then counts the whole
                    // batch as errors.
                    if (_cmdProcess.HasExited)
                    {
                        lock (_syncObject)
                        {
                            if (!string.IsNullOrWhiteSpace(_lastError))
                                throw new Exception(_lastError);
                            else
                                throw new Exception("Process apns.exe exited unexpectedly.");
                        }
                    }
                }
                lock (_syncObject)
                {
                    // Successes are the batch minus items the parser marked failed; those were
                    // already counted as errors there.
                    var successfulSmartphones = _smartphoneList.Except(_failedSmartphones).ToList();
                    job.AddSuccessfulItems(successfulSmartphones);
                }
            }
            catch (Exception Ex)
            {
                Logger.LogException(Ex);
                var error = new Error(job.Id.ToString(), _kind, Ex.Message);
                job.AddError(error, false);
                lock (_syncObject)
                {
                    job.IncreaseDoneWithErrorListCount(_smartphoneList.Count);
                }
            }

            int endTick = Environment.TickCount;
            Logger.LogInformation($"Time Total: {endTick - startTick};");
        }

        private void Initialize()
        {
            // Read here as well as passed to the helper as its count, so DoJob's trimming and the
            // helper use the same size.
            _activeOutputQueueSizeIphone = _smartphoneConfigSettings.ActiveOutputQueueSizeIphone;

            // The helper process is started once and reused by later jobs. Its payload and count
            // arguments are fixed at that point, so it is restarted when the message changes or
            // when it has exited.
            if (!Constants.SimulateSmartphoneSending && _cmdProcess != null &&
                (_cmdProcess.HasExited || _processMessage != _message))
            {
                Dispose();
                _cmdProcess.Dispose();
                _cmdProcess = null;
                lock (_syncObject)
                {
                    _lastError = null;
                }
            }

            if (!Constants.SimulateSmartphoneSending && _cmdProcess == null)
            {

                var pi = new ProcessStartInfo();

                // The certificate and message are base64-encoded, and the password and topic
                // quoted, so spaces or quotes in them cannot split the command line.
                var productionMode = _smartphoneApp.IPhoneIsProduction ? "production" : "development";
                var unSecurePassword = new EncryptionClass().DecryptString(_smartphoneApp.IPhonePassword);
                if (_smartphoneApp.IPhoneCertificate == null)
                    throw new Exception("No Certificate");
                var enc = Convert.ToBase64String(_smartphoneApp.IPhoneCertificate);
                var payload = Convert.ToBase64String(Encoding.UTF8.GetBytes(_message));
                pi.Arguments =
                    $"-password {QuoteArgument(unSecurePassword)} -topic {QuoteArgument(_smartphoneApp.IPhoneTopic)} -payload {payload} -cert {enc} -mode {productionMode} -count {_activeOutputQueueSizeIphone}";

                string applicationPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    _applicationName);

                pi.FileName = applicationPath;
                pi.RedirectStandardOutput = true;
                pi.RedirectStandardError = true;
                pi.RedirectStandardInput = true;
                pi.UseShellExecute = false;
                pi.CreateNoWindow = true;

                _cmdProcess = new Process { StartInfo = pi };

                _cmdProcess.ErrorDataReceived += cmd_Error;
                _cmdProcess.OutputDataReceived += cmd_DataReceived;
                _cmdProcess.EnableRaisingEvents = true;
                _cmdProcess.Start();
                // Remembers which message this process was started with, for the restart check
                // above.
                _processMessage = _message;

                // Asynchronous reading starts only after Start; from then on each line raises
                // cmd_DataReceived or cmd_Error on a background thread.
                _cmdProcess.BeginOutputReadLine();
                _cmdProcess.BeginErrorReadLine();
            }
        }

        /// <summary>
        /// Wraps a value in quotes following Windows command-line parsing rules: backslashes are
        /// doubled only when they precede a quote or the closing quote, and an embedded quote is
        /// escaped. Example: a\"b becomes "a\\\"b", c\ becomes "c\\", and an empty or null value
        /// becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "\"\"";

            var builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    builder.Append('\\', backslashes * 2 + 1);
                    builder.Append('"');
                }
                else
                {
                    builder.Append('\\', backslashes);
                    builder.Append(c);
                }
                backslashes = 0;
            }
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        private void cmd_DataReceived(object sender, DataReceivedEventArgs e)
        {
            ParseOutputFromApns(e.Data);
        }

        /// <summary>
        /// Error output is parsed exactly like standard output, so markers are recognized on either
        /// stream.
        /// </summary>
        private void cmd_Error(object sender, DataReceivedEventArgs e)
        {
            ParseOutputFromApns(e.Data);
        }

        /// <summary>
        /// A null line marks the end of a stream and is ignored.
        /// </summary>
        private void ParseOutputFromApns(string data)
        {
            try
            {
                if (data != null)
                {
                    if (data.Contains("Done sending"))
                    {
                        lock (_syncObject)
                        {
                            _isDone = true;
                        }
                    }
                    else if (data.Contains("Certificate Error:") || data.Contains("arguments"))
                    {
                        lock (_syncObject)
                        {
                            _lastError = data;
                        }
                    }
                    else if (data.Contains(_apnsPushingFailedTag))
                    {
                        Smartphone failedSmartphone = null;
                        // The token sits between "DeviceToken: " and "Statuscode: ", or "Error: "
                        // when no status is given. Example: "Pushing failed: DeviceToken: abc
                        // Statuscode: 410 Error: Unregistered" gives token abc, status 410 and
                        // message Unregistered.
                        int z1 = data.IndexOf(_apnsDeviceTokenTag);
                        if (z1 >= 0)
                        {
                            int z2 = data.IndexOf(_apnsStatusCodeTag, z1);
                            if (z2 < 0)
                                z2 = data.IndexOf(_apnsErrorTag, z1);
                            if (z2 >= 0)
                            {
                                z1 += _apnsDeviceTokenTag.Length;
                                var deviceToken = data.Substring(z1, z2 - z1).Trim();
                                lock (_syncObject)
                                {
                                    // The token is matched against the push ids of the current
                                    // batch; an unknown token leaves failedSmartphone null.
                                    failedSmartphone = _smartphoneList.FirstOrDefault(s => s.PushId == deviceToken);
                                }
                            }
                        }

                        string message = null;
                        // The message is everything after the first "Error: " marker, trimmed.
                        int z = data.IndexOf(_apnsErrorTag);
                        if (z >= 0)
                        {
                            message = data.Substring(z + _apnsErrorTag.Length).Trim();
                        }

                        string statusCode = null;
                        z = data.IndexOf(_apnsStatusCodeTag);
                        if (z >= 0)
                        {
                            var errorToken = data.IndexOf(_apnsErrorTag, z);
                            z += _apnsStatusCodeTag.Length;
                            statusCode = data.Substring(z, errorToken - z).Trim();
                        }

                        if (!string.IsNullOrWhiteSpace(message))
                        {
                            // An address error is recorded only when the line carries error text,
                            // and names the device only if it was matched.
                            var error = new AddressError(smartphoneJob.Id.ToString(), message, _kind);
                        
                            if (failedSmartphone != null)
                                error.AddressList.Add(failedSmartphone.UniqueIdentifier);

                            smartphoneJob.AddError(error, false);

                        }

                        // Every failure line counts one item as done with error, whatever its
                        // status.
                        smartphoneJob.IncreaseDoneWithErrorListCount(1);


                        //Permanent Issues
                        if (statusCode == "400" || statusCode == "403" || statusCode == "410")
                        {
                            if (message == "BadDeviceToken" ||
                                message == "DeviceTokenNotForTopic" ||
                                message == "Unregistered")
                            {
                                smartphoneJob.AddFailedItems(new List<Smartphone> { failedSmartphone });
                            }
                        }
                        else if (message == "Buffer is full")
                        {
                            smartphoneJob.AddToRetryList(new List<Smartphone>() { failedSmartphone });
                        }

                        lock (_syncObject)
                        {
                            // Recording the device here keeps DoJob from counting it as a success.
                            if (_failedSmartphones != null)
                                _failedSmartphones.Add(failedSmartphone);
                        }
                    }

                    // Every non-null line from the helper is logged, whatever its kind.
                    Logger.LogInformation(data);
                }
            }
            catch (Exception Ex)
            {
                lock (_syncObject)
                {
                    // Any parsing exception leaves a generic last error, which surfaces only if
                    // the helper then exits before completion.
                    _lastError = "Unknown exception";
                }

                Logger.LogException(Ex);
            }
        }

        #endregion
    }
}
