/*
 * Checks over a MainServer connection whether a backup server (or, from the backup side, the
 * primary) answers, and alerts the configured recipients by email and SMS when a backup does not.
 * Each check connects the MainServer if needed, then sends a status or monitor-alert request
 * through its MessageProcessor and waits for one reply. A reply of type StatusRequest, or a
 * monitor reply that echoes both the message id and the alert id, counts as online. Retry counts
 * and intervals come from the facade's redundancy settings, and NotifyUser queues jobs on the
 * facade's email and SMS managers. Both CheckIsBackupServerOnline overloads and NotifyUser log
 * exceptions instead of throwing; the other two checks do not catch.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.ServerCode.DataManagers;
using Cylerio.CommonLibrary.Logging;
using Email = Cylerio.ASE.DataModel.Emails.Email;
using Message = Cylerio.ASE.DataModel.Communication.Message;

namespace Cylerio.ASE.ServerCode.Redundancy
{
    public class BackupServerManager
    {
        /// <summary>
        /// Source of configuration, data managers and the email and SMS managers; every instance
        /// method reads it directly or through NotifyUser.
        /// </summary>
        private Facade _facade;

        public BackupServerManager(Facade facade)
        {
            _facade = facade;
        }
        /// <summary>
        /// After this, CheckIsBackupServerStillOnline throws when it reads settings, while the
        /// catching methods only log the failure.
        /// </summary>
        public void Dispose()
        {
            _facade = null;
        }
        /// <summary>
        /// Probes the backup in a retry loop, then reports the outcome through the ref parameter:
        /// it stays set when the backup answered and is cleared when it did not.
        /// </summary>
        public void CheckIsBackupServerOnline(ref AseServer aseBackupServer, Server.MainServer mainServer)
        {            
            Logger.LogInformation(string.Empty);
            // With no connection object nothing can be probed, so the caller's backup reference is
            // left exactly as passed.
            if (mainServer == null)
            {
                return;
            }
            int counting = 0;
            bool isBackupServerOnline = false;
            bool doRun = true;
            string errorMessage = string.Empty;
            try
            { 
                var settings = _facade.ConfigurationSettings;
                var mainServerName = settings.GlobalSettings.ServerName;
                var maxNumberOfTries = settings.RedundancySettings.MaxNumberOfTriesCheckBackupResponse;
                // A null reference means no backup is chosen yet, so the backup that settings mark
                // active is taken and the connection is aimed at its endpoint; the connection is
                // retargeted only in this case.
                if (aseBackupServer == null)
                {
                    aseBackupServer = settings.RedundancySettings.GetCurrentActiveBackupServer();
                    if (aseBackupServer != null)
                    {
                        mainServer.IpEndPoint = aseBackupServer.IPEndPoint;
                    }
                }
                // Attempts run back to back with no pause, stopping at the first online answer or
                // after the retry limit.
                while (doRun)
                {
                    
                    errorMessage = string.Empty;
                    // Connect returns an error text, empty on success; it is kept in errorMessage
                    // so a failed connect is explained in the notification.
                    if (!mainServer.IsConnected)
                    {
                        errorMessage = mainServer.Connect();
                        if(string.IsNullOrEmpty(errorMessage))
                        {
                            Logger.LogInformation("Connection With ASE Server: " + aseBackupServer.IPEndPoint);
                        }
                        else
                        {
                            Logger.LogInformation("No Connection With ASE Server: " + aseBackupServer.IPEndPoint);
                        }
                    }
                    // This is checked again rather than placed in an else, so a connect that just
                    // succeeded is used in the same pass.
                    if (mainServer.IsConnected)
                    {
                        var messageId = Message.GenerateMessageId();
                        var statusRequestMessage = MainServerBackupMessageLibrary.CreateStatusRequestMessage(mainServerName, messageId);
                        var receivedMessage = mainServer.MessageProcessor.SendAndWaitForAnswer(statusRequestMessage);
                        if (receivedMessage != null)
                        {
                            // The backup answers with the request type; any other type is recorded
                            // as a wrong response, and the loop still retries.
                            if (receivedMessage.MessageType == "StatusRequest")
                            {
                                isBackupServerOnline = true;
                            }
                            else
                            {
                                errorMessage = "Connected but wrong response: " + receivedMessage.MessageType;
                            }
                        }
                        else
                        {
                            errorMessage = "Connected but no response";
                        }
                    }
                    if (isBackupServerOnline)
                    {
                        doRun = false;
                    }
                    else
                    {
                        // With a limit of 3, counting runs 0, 1, 2, 3, so four attempts are made
                        // before the loop gives up.
                        if (counting >= maxNumberOfTries)
                        {
                            doRun = false;
                        }
                        else
                        {
                            counting++;
                        }


                    }
                }
                // After a failed run the user is notified, settings mark the backup inactive and
                // the caller's reference is cleared, so the next call picks the active backup
                // again.
                if (!isBackupServerOnline)
                {
                    NotifyUser("Backup " + aseBackupServer.ServerName + " is offline: " + errorMessage);
                    settings.RedundancySettings.SetInactiveBackupServer();
                    aseBackupServer = null;
                }
            }
            catch (Exception exc)
            {
                // Errors from settings, the connection or NotifyUser are logged, not rethrown; the
                // ref parameter keeps whatever value it had when the exception occurred.
                Logger.LogException(exc);
            }
        }
        /// <summary>
        /// Makes a single attempt to send the alert's id and current status to the backup, and
        /// returns true only when the backup echoes them. On failure it notifies the user, but
        /// unlike the other overload it leaves the redundancy settings unchanged.
        /// </summary>
        public bool CheckIsBackupServerOnline(AseTaskStatus currentStatus, string alertId, System.Net.IPEndPoint ipEndPoint, string backupServerName, Server.MainServer mainServer, string serverName)
        {
            bool isBackupServerOnline = false;
            string errorMessage = string.Empty;
            try
            {               
                if (mainServer != null)
                {
                    if (!mainServer.IsConnected)
                    {
                        errorMessage = mainServer.Connect();
                        if(string.IsNullOrEmpty(errorMessage))
                        {
                            errorMessage = "Could not connect: " + errorMessage;
                            Logger.LogInformation("Connect to backup server: " + ipEndPoint);
                        }
                    }
                    if (mainServer.IsConnected)
                    {
                        var messageId = Message.GenerateMessageId();
                        // The task status travels as text, produced by AseTaskStatusConvertor.
                        var monitorAlertMessage = MainServerBackupMessageLibrary.CreateMonitorAlertMessage(serverName, messageId, alertId, AseTaskStatusConvertor.ToString(currentStatus));
                        var receivedMessage = mainServer.MessageProcessor.SendAndWaitForAnswer(monitorAlertMessage);
                        var idReceived = string.Empty;
                        if (receivedMessage != null)
                        {
                            // The echoed ids are read from the reply's message element; without
                            // that element they cannot be read, and the check below fails.
                            var xmlElement = receivedMessage.GetMessageElement();
                            if (xmlElement != null)
                            {
                                string alertIdReceived;
                                MainServerBackupMessageLibrary.GetMonitorAlertData(xmlElement, out idReceived, out alertIdReceived);
                            }
                            else
                            {
                                errorMessage = "Connected but wrong response";
                            }
                            // Both the message id generated above and the alert id must match, so
                            // a reply that carries another request's id is rejected.
                            if(receivedMessage.MessageId == messageId && idReceived == alertId)
                            {
                                isBackupServerOnline = true;
                            }
                            else
                            {
                                errorMessage = "Connected but wrong response";
                            }
                        }
                        else
                        {
                            errorMessage = "Connected but no response";
                        }
                    }
                }
                // This branch is also reached when mainServer is null, so a missing connection is
                // reported without any reason text.
                if (!isBackupServerOnline)
                {
                    NotifyUser("Backup " + backupServerName + " is offline: " + errorMessage);
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
            }
            return isBackupServerOnline;
        }
        /// <summary>
        /// Used to confirm that a backup is still reachable, retrying with a pause between
        /// attempts. It returns false once the retry limit is exhausted and sends no notification.
        /// </summary>
        public bool CheckIsBackupServerStillOnline(Server.MainServer mainServer)
        {
            int counting = 0;
            bool doRun = true;
            // Settings are read via GetConfigurationSettings(All) here, while the first overload
            // uses the ConfigurationSettings property.
            var configSettings = _facade.GetConfigurationSettings(ConfigurationType.All);
            var serverId = configSettings.GlobalSettings.ServerName;
            var maxNumberOfTries = configSettings.RedundancySettings.MaxNumberOfTriesCheckBackupResponse;
            var timeIntervalCheckBackupResponse = configSettings.RedundancySettings.TimeIntervalCheckBackupResponse;
            while (doRun)
            {
                var isBackupServerOnline = false;
                if (mainServer != null)
                {
                    if (!mainServer.IsConnected)
                    {
                        // The result of Connect is ignored; only IsConnected decides whether a
                        // request is sent.
                        mainServer.Connect();
                    }
                    if (mainServer.IsConnected)
                    {
                        var messageId = Message.GenerateMessageId();
                        var statusRequestMessage = MainServerBackupMessageLibrary.CreateStatusRequestMessage(serverId, messageId);
                        var receivedMessage = mainServer.MessageProcessor.SendAndWaitForAnswer(statusRequestMessage);                        
                        if (receivedMessage != null)
                        {
                            if (receivedMessage.MessageType == "StatusRequest")
                            {
                                isBackupServerOnline = true;
                            }
                        }
                    }
                }
                if (isBackupServerOnline)
                {
                    doRun = false;
                }
                else
                {
                    // With a limit of 3, four attempts are made with three sleeps between them;
                    // the final failure returns at once without sleeping.
                    if (counting >= maxNumberOfTries)
                    {
                        return false;
                    }
                    else
                    {
                        counting++;
                    }
                    // The interval is passed straight to Thread.Sleep, so it is in milliseconds
                    // and blocks the calling thread.
                    Thread.Sleep(timeIntervalCheckBackupResponse);
                }
            }
            return true;
        }
        /// <summary>
        /// Makes a single status request with serverId as the sender name. It sends no notification
        /// and does not catch, so errors from Connect or SendAndWaitForAnswer reach the caller.
        /// </summary>
        public static bool CheckIsPrimaryServerOnline(Server.MainServer mainServer, string serverId)
        {
            var isPrimaryServerOnline = false;
            if (mainServer != null)
            {
                if (!mainServer.IsConnected)
                {
                    mainServer.Connect();
                }
                if (mainServer.IsConnected)
                {
                    var messageId = Message.GenerateMessageId();
                    var statusRequestMessage = MainServerBackupMessageLibrary.CreateStatusRequestMessage(serverId, messageId);
                    var receivedMessage = mainServer.MessageProcessor.SendAndWaitForAnswer(statusRequestMessage);
                    if (receivedMessage != null)
                    {
                        if (receivedMessage.MessageType == "StatusRequest")
                        {
                            isPrimaryServerOnline = true;
                        }
                    }
                }
            }
            return isPrimaryServerOnline;
        }
        /// <summary>
        /// Queues one email and one SMS carrying the message text, each only when its address,
        /// alias and stored account all exist; each missing piece logs a warning instead.
        /// </summary>
        private void NotifyUser(string message)
        {
            try
            {
                var smtpServerDataManager = _facade.GlobalDataManager.SmtpServerDataManager;
                var smsAccountDataManager = _facade.GlobalDataManager.SmsAccountDataManager;
                var allSettings = _facade.GetConfigurationSettings(ConfigurationType.All);
                var redunancySettings = allSettings.RedundancySettings;
                var emailConfigurationSettings = allSettings.EmailConfigSettings;
                var smsConfigurationSettings = allSettings.SmsConfigSettings;
                if (!string.IsNullOrEmpty(redunancySettings.EmailAddress))
                {
                    // The alias is nullable, and only its Value is used for the lookup.
                    if (redunancySettings.SmtpServerAlias != null)
                    {
                        var smtpServer = smtpServerDataManager.GetSmtpServerByAlias(redunancySettings.SmtpServerAlias.Value);
                        if (smtpServer != null)
                        {
                            // The email limits from configuration are applied to the stored server
                            // before it is handed to the email manager.
                            smtpServer.Set(emailConfigurationSettings.MaxNumOfRecipients, emailConfigurationSettings.MaxNumOfRecipientsInQueue, emailConfigurationSettings.InitialSleepTime, emailConfigurationSettings.MaxSleepTime, emailConfigurationSettings.MaxNumOfSmtpExceptions);
                            var smtpServers = new List<SmtpServer> { smtpServer };
                            var mailMessage = new MailMessage
                            {
                                Subject = "Backup Error",
                                Body = message,
                            };
                            // The recipient is built on the spot with only the address filled in.
                            var recipients = new List<IEmail>
                            {
                                new Email(0, null,null,null,null,null,null,0,null,redunancySettings.EmailAddress,null,null)
                            };
                            // Each job gets a fresh id from AlertDataManager and the retry limit
                            // from the email settings.
                            var job = new EmailJob(mailMessage, AlertDataManager.GetUniqueJobId(), recipients, emailConfigurationSettings.MaxNumOfTries);
                            _facade.EmailManager.AddEmailJob(job, smtpServers);
                        }
                        else
                        {
                            Logger.LogWarning("No smtp server found");
                        }
                    }
                    else
                    {
                        Logger.LogWarning("No smtp server alias set");
                    }
                }
                else
                {
                    Logger.LogWarning("No email address found");
                }
                // This is checked separately from the email branch, so an SMS is still sent when
                // email settings are missing, although an exception in the email branch skips it.
                if (!string.IsNullOrEmpty(redunancySettings.PhoneNumber))
                {
                    if (redunancySettings.SmsAccountAlias != null)
                    {
                        var smsAccount = smsAccountDataManager.GetSmsAccountByAlias(redunancySettings.SmsAccountAlias.Value);
                        if (smsAccount != null)
                        {
                            // The SMS limits and network settings are applied to the stored
                            // account before it is queued.
                            smsAccount.Set(smsConfigurationSettings.InitialSleepTime, smsConfigurationSettings.MaxSleepTime, smsConfigurationSettings.MaxCharsOfSmsMessage, allSettings.NetworkSettings);
                            var smsses = new List<ISms>
                            {
                                new Sms(0,null,null,null,null,null,null,0,null,redunancySettings.PhoneNumber,null,null)
                            };
                            var job = new SmsJob(message, AlertDataManager.GetUniqueJobId(), smsses, smsConfigurationSettings.MaxNumOfTries);
                            _facade.SmsManager.AddSmsJob(job, smsAccount);
                        }
                        else
                        {
                            Logger.LogWarning("No sms account found");
                        }
                    }
                    else
                    {
                        Logger.LogWarning("No sms account alias set");
                    }
                }
                else
                {
                    Logger.LogWarning("No mobile number found");
                }
            }
            catch (Exception exc)
            {
                // Failures while building or queuing jobs are logged only, so the calling check
                // finishes normally.
                Logger.LogException(exc);
            }
        }
    }
}
