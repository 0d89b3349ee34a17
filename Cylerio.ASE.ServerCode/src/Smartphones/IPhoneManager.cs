/*
 * Sends push notifications to iOS devices as binary frames over a TLS socket and reads failure
 * reports back. DoJob filters out bad tokens and connects. It then starts PushMessage on a
 * thread-pool thread, which chains one asynchronous write per device through WriteCallback and
 * advances the shared _currentIndex, while DoJob's loop watches that index for stalls. One pending
 * read started by Reader captures an error response (status and failed index) and stops sending;
 * DoJob then records the failure, disconnects and resumes after the failed item.
 * CheckFailedPushNotifications opens a second connection and decodes fixed-size token and time
 * records.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Configuration;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Errors;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Threading;

namespace Cylerio.ASE.ServerCode.Smartphones
{
  
  /// <summary>
  /// Per-job send state lives in fields shared between DoJob, the thread-pool thread running
  /// PushMessage, and the asynchronous write and read callbacks; DoJob resets most of it at the
  /// start of each connect pass.
  /// </summary>
  public class IphoneManager
      : SmartphoneBaseManager
  {
    /// <summary>
    /// Port for the sending connection; CheckFailedPushNotifications uses 2196 for its own
    /// connection instead.
    /// </summary>
    private const int TcpPort = 2195;
    private SslStream _sslStream;
    private TcpClient _tcpClient;
    private X509Certificate2 _certificate;
    /// <summary>
    /// Index into _smartphoneList taken from an error response read in Reader; null means no error
    /// response has arrived, and DoJob sets it back to null after handling it.
    /// </summary>
    private int? _failedIdentifier;
    /// <summary>
    /// Status byte from the same error response, turned into text by GetErrorMessage.
    /// </summary>
    private byte _status;
    /// <summary>
    /// Cleared by the write chain at end of list, by a failed write, and by the read callback when
    /// any read completes; DoJob's watchdog loop runs while it is true.
    /// </summary>
    private bool _keepSending = false;
    /// <summary>
    /// Number of passes CheckFailedPushNotifications makes over the feedback stream; sending does
    /// not use it.
    /// </summary>
    private int _numberOfTries = 3;
    private readonly AutoResetEvent _autoEvent = new AutoResetEvent(false);
    private List<Smartphone> _smartphoneList;
    /// <summary>
    /// Index of the next item to send; advanced after each write and polled by DoJob to detect
    /// stalls.
    /// </summary>
    private int _currentIndex;
    private string _message;
    /// <summary>
    /// Set when sending stopped without a failed identifier (timeout or exception), so DoJob
    /// reports it as an unknown failure.
    /// </summary>
    private bool _checkForFailures = false;
    private String _errorMessage;

    public IphoneManager()
    {
      _kind = "iOs";
    }

    /// <summary>
    /// Closes only the TCP client, if one exists.
    /// </summary>
    public override void Dispose()
    {
      if (_tcpClient != null)
        _tcpClient.Close();
    }
    /// <summary>
    /// Each outer loop pass connects, sends from start until an error or the end, then moves start
    /// past the handled items. Items before a failure index are reported successful, and whatever
    /// remains from start to the end after the loop is also reported successful, so fatal paths
    /// move start to Count.
    /// </summary>
    public override void DoJob(Job<Smartphone> job)
    {
      int minTime = System.Environment.TickCount;
      // Takes every remaining item at once, so one call handles the whole job.
      IList<Smartphone> smartphoneList = job.GetItemsToDo(job.TotalNumberOfItems);

      // Remove invalid Push Ids before we start sending
      SmartphoneJob smartphoneJob = job as SmartphoneJob;
      RemoveInvalidPushIds(smartphoneJob, ref smartphoneList);

      // An empty list after filtering finishes the job without connecting.
      if (smartphoneList.Count < 1)
      {
        job.ForceJobDone();
        return;
      }
        
      int i;
      int start = 0;
      int retryCounter = 0;
      try
      {
        // A copy indexed by position from other threads; failure identifiers refer to these
        // positions.
        _smartphoneList = new List<Smartphone>(smartphoneList);
        _message = smartphoneJob.Message;
        bool done = false;

        while (!done)
        {
          try
          {
            // Reset per pass so flags left by the previous connection do not cause a second
            // failure report.
            _checkForFailures = false;
            _currentIndex = start;
            _errorMessage = null;
            if (ConnectToApns())
            {
              try
              {
                Logger.LogInformation("Start sending at index: " + _currentIndex.ToString());
                _keepSending = true;
                // Sending runs on a pool thread; this thread only watches progress.
                ThreadPool.QueueUserWorkItem(new WaitCallback(PushMessage));
                Logger.LogInformation("Checking for timeout: ");
                int indexBefore = _currentIndex;
                int countTenSecs = 0;
                // Every 100 ms the index is compared with the last seen value; 11 checks in a row
                // without progress, about 1.1 seconds, count as a timeout, and any progress resets
                // the counter.
                while (_keepSending)
                {
                  System.Threading.Thread.Sleep(100);
                  if (indexBefore == _currentIndex)
                  {
                    Logger.LogInformation("Index is the same " + indexBefore.ToString());
                    countTenSecs = countTenSecs + 1;
                    if (countTenSecs > 10)
                    {
                      Logger.LogInformation("Timed out");
                      _checkForFailures = true;
                      _errorMessage = "Timed out";
                      break;
                    }
                  }
                  else
                  {
                    indexBefore = _currentIndex;
                    countTenSecs = 0;
                  }
                }
                Logger.LogInformation("Stopped sending at index: " + _currentIndex.ToString());
              }
              catch (Exception e)
              {
                _checkForFailures = true;
                _errorMessage = e.Message;
                Logger.LogException(e);
              }
              // A pass that got past connecting resets the socket retry count, so MaxNumOfTries
              // limits only consecutive failures.
              retryCounter = 0;
              // Waits up to about one second (10 × 100 ms) for an error response that may arrive
              // after sending stopped.
              for (int counting = 0; !_failedIdentifier.HasValue && counting < 10; counting++)
              {
                System.Threading.Thread.Sleep(100);
              }

              // Example: start 0 and failed identifier 5 report items 0 to 4 as successful, record
              // an address error for item 5, and resume at 6 on a new connection.
              if (_failedIdentifier.HasValue)
              {
                Logger.LogInformation("Failed Identifier: " + _failedIdentifier.Value.ToString());
                AddressError addressError = new AddressError(job.Id.ToString(), GetErrorMessage(_status), _kind);
                addressError.AddressList.Add(_smartphoneList[_failedIdentifier.Value].UniqueIdentifier);
                job.AddError(addressError, false);
                i = _failedIdentifier.Value - start;
                if (i > 0)
                  smartphoneJob.AddSuccessfulItems(_smartphoneList.GetRange(start, i));

                // Any status except 10 counts the item as done with error; only 8, 5 and 2
                // (invalid token, invalid token size, missing device token) also add it to the
                // failed items.
                if (_status != (byte)10)
                {
                  job.IncreaseDoneWithErrorListCount(1);
                  if (_status == (byte)8 || _status == (byte)5 || _status == (byte)2)
                  {
                    smartphoneJob.AddFailedItems(new List<Smartphone>() { _smartphoneList[_failedIdentifier.Value] });
                  }
                }
                start = _failedIdentifier.Value + 1;
                _currentIndex = start;
                Disconnect();
                _failedIdentifier = null;
              }
              else if (_checkForFailures)
              {
                // Without an identifier the failing item is unknown, so items from start up to the
                // current index count as done with error.
                Logger.LogInformation("Unknown failure");
                Error error = new Error(job.Id.ToString(), _kind, _errorMessage);
                job.AddError(error, false);
                // If nothing went out since start, one item is skipped so the next pass starts
                // past it.
                int currentIndexCheck = _currentIndex;
                if (currentIndexCheck == start)
                  currentIndexCheck = currentIndexCheck + 1;
                i = currentIndexCheck - start;
                if (i > 0)
                {
                  // At most 1000 items count as done with error and the rest as done; for example,
                  // start 0 and index 1500 give 500 done and 1000 done with error, and the next
                  // pass starts at 1500.
                  if (i > 1000)
                  {
                    int setDone = i - 1000;
                    job.IncreaseDoneListCount(setDone);
                    i = 1000;
                  }
                  job.IncreaseDoneWithErrorListCount(i);
                }
                start = currentIndexCheck;
                Disconnect();
                _failedIdentifier = null;
              }

              // The loop ends only once the index passes the last item; otherwise it reconnects
              // and continues from start.
              if (_currentIndex >= _smartphoneList.Count)
              {
                Logger.LogInformation("Done sending");
                done = true;
                break;
              }
            }
          }
          catch (SocketException e)
          {
            Logger.LogException(e);
            // Socket failures, including connect timeouts, retry after InitialSleepTime until they
            // exceed MaxNumOfTries in a row; then the whole list counts as done with error and
            // start moves to the end so nothing is reported successful.
            retryCounter++;
            Error error = new Error(job.Id.ToString(), _kind, e.Message);
            job.AddError(error, false);
            if (retryCounter > _smartphoneConfigSettings.MaxNumOfTries)
            {
              job.IncreaseDoneWithErrorListCount(_smartphoneList.Count);
              start = _smartphoneList.Count;
              done = true;
            }
            else
            {
              Thread.Sleep(_smartphoneConfigSettings.InitialSleepTime);
            }
          }
        }
      }
      catch (System.Security.Cryptography.CryptographicException e)
      {
        // Certificate errors count the whole list as done with error, whereas the general handler
        // below counts only the items from start onward.
        Logger.LogException(e);
        Error error = new Error(job.Id.ToString(), _kind, e.Message);
        job.AddError(error, false);
        job.IncreaseDoneWithErrorListCount(_smartphoneList.Count);
        start = _smartphoneList.Count;
      }
      catch (Exception e)
      {
        Logger.LogException(e);
        Error error = new Error(job.Id.ToString(), _kind, e.Message);
        job.AddError(error, false);
        job.IncreaseDoneWithErrorListCount(_smartphoneList.Count - start);
        start = _smartphoneList.Count;
      }

      // Items from start to the end were not reported as failed, so they are reported successful.
      i = _smartphoneList.Count - start;
      if (i > 0)
        smartphoneJob.AddSuccessfulItems(_smartphoneList.GetRange(start, i));

      int minTimeDone = Environment.TickCount;
      // Elapsed milliseconds as a TickCount difference.
      Logger.LogInformation(string.Format("Time Total: {0};", minTimeDone - minTime));
    }
    /// <summary>
    /// Reads 38-byte records, each holding a big-endian 4-byte count of seconds since the Unix
    /// epoch, two skipped bytes and a 32-byte token. Each token is returned as 64 lowercase hex
    /// characters with its UTC time. The stream is drained _numberOfTries times with 100 ms pauses,
    /// and a pass ends when a full record can no longer be read.
    /// </summary>
    public List<KeyValuePair<string, DateTime>> CheckFailedPushNotifications()
    {
      Logger.LogInformation("Begin");
      List<KeyValuePair<string, DateTime>> failedTokens = new List<KeyValuePair<string, DateTime>>();
      X509Certificate2Collection certificates = new X509Certificate2Collection();
      X509Certificate certificate = GetCertificate();
      certificates.Add(certificate);

      string feedHost;
      if (_smartphoneApp.IPhoneIsProduction)
        feedHost = Constants.ApsHost;
      else
        feedHost = Constants.ApsHostSandbox;

      // A local client, separate from the sending connection in the field.
      TcpClient _tcpClient = new TcpClient(feedHost, 2196);

      SslStream sslStreamFeedback = new SslStream(_tcpClient.GetStream())
      {
        ReadTimeout = 1000
      };
      // TLS 1.2 with the client certificate; the server certificate must match the host name, and
      // revocation is not checked.
      sslStreamFeedback.AuthenticateAsClient(feedHost, certificates, SslProtocols.Tls12, false);

      byte[] buffer = new byte[38];
      for (int numberOfTries = 0; numberOfTries < _numberOfTries; numberOfTries++)
      {
        int actuallyRead = ReadRecord(sslStreamFeedback, buffer);
        while (actuallyRead > 0)
        {
          try
          {
            byte[] timeArray = new byte[4];
            byte[] byteArray = new byte[32];
            Array.Copy(buffer, 0, timeArray, 0, 4);

            // Example: bytes 00 00 00 3C are reversed on little-endian hosts and read as 60, which
            // gives 60 seconds after the epoch.
            if (BitConverter.IsLittleEndian)
            {
              Array.Reverse(timeArray);
            }

            int timeVal = BitConverter.ToInt32(timeArray, 0);
            DateTime failureTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timeVal);

            // Offset 6 skips the time and the two bytes after it.
            Array.Copy(buffer, 6, byteArray, 0, 32);

            string token = BitConverter.ToString(byteArray).Replace("-", "").ToLower().Trim();
            if (token.Length == 64)
            {
              failedTokens.Add(new KeyValuePair<string, DateTime>(token, failureTime));
            }
          }
          catch (Exception e)
          {
            Logger.LogException(e);
          }
          Array.Clear(buffer, 0, buffer.Length);
          actuallyRead = ReadRecord(sslStreamFeedback, buffer);
        }

        System.Threading.Thread.Sleep(100);
      }
      sslStreamFeedback.Dispose();
      _tcpClient.Close();

      Logger.LogInformation("End");

      return failedTokens;
    }
    /// <summary>
    /// Issues as many reads as it takes to fill the buffer and returns its length only when the
    /// buffer is full, otherwise 0. For example, 20 bytes followed by end of stream return 0, which
    /// ends the caller's loop and drops the partial record.
    /// </summary>
    private static int ReadRecord(SslStream stream, byte[] buffer)
    {
      int total = 0;
      int read;
      while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
        total += read;
      return total == buffer.Length ? total : 0;
    }
    /// <summary>
    /// Items whose push id is not exactly 64 characters each count as done with error, get their
    /// own address error, and are then added to the job as failed items. They are collected first
    /// and removed afterwards, because removing from a list while enumerating it throws.
    /// </summary>
    protected override void RemoveInvalidPushIds(SmartphoneJob smartphoneJob, ref IList<Smartphone> smartphoneList)
    {
      List<Smartphone> invalidPushIdsToRemove = new List<Smartphone>();
      const int length = 64;

      foreach (Smartphone phone in smartphoneList)
      {
        if (String.IsNullOrEmpty(phone.PushId) || phone.PushId.Length != length)
        {
          invalidPushIdsToRemove.Add(phone);
          smartphoneJob.IncreaseDoneWithErrorListCount(1);
          AddressError error = new AddressError(smartphoneJob.Id.ToString(), "Push Id is invalid", _kind);
          error.AddressList.Add(phone.UniqueIdentifier);
          smartphoneJob.AddError(error, false);
        }
      }

      foreach (Smartphone removePhone in invalidPushIdsToRemove)
      {
        smartphoneList.Remove(removePhone);
      }

      smartphoneJob.AddFailedItems(invalidPushIdsToRemove);
    }
    /// <summary>
    /// Reuses the current connection when the socket is connected, passes a zero-wait write poll
    /// and the SSL stream can write; otherwise it builds a new one. In simulation mode nothing is
    /// opened.
    /// </summary>
    private bool ConnectToApns()
    {
      if (!Constants.SimulateSmartphoneSending)
      {
        bool connected = false;
        if (_tcpClient != null && _sslStream != null)
        {
          connected = _tcpClient.Connected && _tcpClient.Client.Poll(0, SelectMode.SelectWrite) && _sslStream.CanWrite;
        }

        if (!connected)
        {
          X509Certificate2Collection certificates = new X509Certificate2Collection();
          X509Certificate certificate = GetCertificate();
          certificates.Add(certificate);

          string feedHost;
          if (_smartphoneApp.IPhoneIsProduction)
            feedHost = Constants.ApsHost;
          else
            feedHost = Constants.ApsHostSandbox;

          Logger.LogInformation("Connecting to " + feedHost);

          _tcpClient = new TcpClient()
          {
            NoDelay = true,
            Client =
            {
              UseOnlyOverlappedIO = true
            }
          };

          try
          {
            System.Threading.AutoResetEvent connectDone = new System.Threading.AutoResetEvent(false);
            SocketException connectError = null;
            // The connect runs asynchronously so it can be bounded: the callback stores any error
            // and signals, and the caller waits at most 10 seconds.
            _tcpClient.BeginConnect(feedHost, TcpPort, ar =>
            {
              // Non-socket errors become a NotConnected SocketException so that DoJob's retry path
              // handles them.
              try { _tcpClient.EndConnect(ar); } catch (Exception ex) { Logger.LogException(ex); connectError = ex as SocketException ?? new SocketException((int)SocketError.NotConnected); }
              finally { connectDone.Set(); }
            }, _tcpClient);
            
            if (!connectDone.WaitOne(10000))
              throw new SocketException((int)SocketError.TimedOut);
            if (connectError != null)
              throw connectError;
          }
          catch (SocketException)
          {
            // Socket errors reach DoJob's retry logic unchanged, and any other error is wrapped.
            throw;
          }
          catch (Exception e)
          {
            throw new Exception("Connection to Host Failed", e);
          }

          _sslStream = new SslStream(_tcpClient.GetStream())
          {
            ReadTimeout = 1000,
            WriteTimeout = 1000
          };
          _sslStream.AuthenticateAsClient(feedHost, certificates, SslProtocols.Tls12, false);
          // Posts the single read for an error response before any write, so a response to any
          // frame on this connection is caught.
          Reader();
        }

      }
      return true;
    }

    /// <summary>
    /// Builds the frame for the item at _currentIndex and starts writing it; WriteCallback advances
    /// the index and calls this again, so items go out in order, one write at a time. The frame
    /// holds command byte 1, a 4-byte index, a 4-byte expiry one hour ahead, a 2-byte token length,
    /// the token, a 2-byte payload length and the UTF-8 payload, with integers big-endian. A
    /// 64-character token gives a 45-byte header.
    /// </summary>
    private void PushMessage(object state)
    {
      try
      {
        // Create payload
        int packetId = _currentIndex;
        string message = _message;
        // The list index doubles as the frame identifier, so an error response names the failing
        // position.
        string deviceToken = _smartphoneList[packetId].PushId;

        List<byte[]> bufferParts = new List<byte[]>();

        //Command byte = 1
        bufferParts.Add(new byte[] { 1 });

        //Unique package id
        byte[] firstPackageIdBinary = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(packetId));
        bufferParts.Add(firstPackageIdBinary);

        //Unix Time + 1 hour
        byte[] timeBinary = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(ToUnixTime(DateTime.UtcNow) + 3600));
        bufferParts.Add(timeBinary);

        //Apple Device Token lenght
        byte[] apsDeviceTokenBinary = HexToData(deviceToken);
        // Convert.ToInt16 throws OverflowException for lengths above 32767, which the catch below
        // handles.
        byte[] apsDeviceTokenLenghtBinary = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Convert.ToInt16(apsDeviceTokenBinary.Length)));
        bufferParts.Add(apsDeviceTokenLenghtBinary);

        //Apple Device Token
        bufferParts.Add(apsDeviceTokenBinary);

        //Apple Payload Text
        byte[] apsJson = System.Text.Encoding.UTF8.GetBytes(message);
        byte[] apsJsonLenghtBinary = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(Convert.ToInt16(apsJson.Length)));
        bufferParts.Add(apsJsonLenghtBinary);
        bufferParts.Add(apsJson);

        byte[] test = BuildBufferFrom(bufferParts);

        if (!Constants.SimulateSmartphoneSending)
        {
          if (_sslStream != null)
          {
            _sslStream.BeginWrite(test, 0, test.Length, WriteCallback, _sslStream);
            // Returns without clearing _keepSending, because the chain continues in WriteCallback.
            return;
          }
          Logger.LogInformation("SSLStream is null");
        }
        else
        {
          Logger.LogInformation("Simulating sending iPhone Push Notifications.");
          // In simulation the index advances with no I/O, and recursion covers the rest of the
          // list.
          _currentIndex++;
          if (_currentIndex < _smartphoneList.Count)
          {
            PushMessage(null);
          }
          return;
        }
      }
      catch (Exception e)
      {
        _errorMessage = e.Message;
        _checkForFailures = true;
        Logger.LogException(e);
      }
      // Reached after an exception or a missing stream; this ends DoJob's watchdog loop.
      _keepSending = false;
    }

    private void WriteCallback(IAsyncResult asyncResult)
    {
      try
      {
        SslStream sslStream = (SslStream)asyncResult.AsyncState;
        try
        {
          sslStream.EndWrite(asyncResult);
          _currentIndex++;
          if (_currentIndex < _smartphoneList.Count)
          {
            PushMessage(null);
          }
          else
          {
            Logger.LogInformation("End of list.");
            _keepSending = false;
          }
        }
        catch (ObjectDisposedException oex)
        {
          // A disposed stream means Disconnect closed it, so the failure flags are left untouched.
          Logger.LogException(oex);
          Logger.LogInformation("Stream has been closed by ase.");
        }
        catch (Exception e)
        {
          if (sslStream != _sslStream)
          {
            Logger.LogInformation("SSL Streams are different");
          }
          Logger.LogException(e);
          _errorMessage = e.Message;
          _checkForFailures = true;
          _keepSending = false;
        }
      }
      catch (Exception e)
      {
        Logger.LogException(e);
      }


    }
    /// <summary>
    /// Posts one read of up to 6 bytes on the current stream. A response stores status byte 1 in
    /// _status and the big-endian identifier in bytes 2 to 5 in _failedIdentifier. Whatever the
    /// outcome, completion clears _keepSending, which stops sending on this connection.
    /// </summary>
    private void Reader()
    {
      try
      {
        byte[] readBuffer = new byte[6];

        _sslStream.BeginRead(readBuffer, 0, 6, asyncResult =>
        {
          try
          {
            Logger.LogInformation("Read Completed.");
            SslStream sslStream = (SslStream)asyncResult.AsyncState;
            int numBytes;

            if ((numBytes = sslStream.EndRead(asyncResult)) > 0)
            {
              _status = readBuffer[1];
              _failedIdentifier = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(readBuffer, 2));

              string errorMsg = GetErrorMessage(_status);
              if (!String.IsNullOrEmpty(errorMsg))
              {
                Logger.LogError(errorMsg + "; Index: " + _failedIdentifier.Value.ToString());
              }
            }
          }
          catch (ObjectDisposedException oex)
          {
            Logger.LogException(oex);
            Logger.LogInformation("Stream has been closed by ase.");
          }
          catch (Exception e)
          {
            _errorMessage = e.Message;
            _checkForFailures = true;
            Logger.LogException(e, false);
          }
          finally
          {
            _keepSending = false;
          }

        }, _sslStream);
      }
      catch (Exception e)
      {
        Logger.LogException(e);
      }
    }

    /// <summary>
    /// Two characters per byte, with odd lengths padded by a leading zero: "abc" becomes "0abc" and
    /// then bytes 0x0A and 0xBC. Null returns null, and non-hex characters make Convert.ToByte
    /// throw FormatException.
    /// </summary>
    private static byte[] HexToData(String hexString)
    {
      if (hexString == null)
        return null;

      if (hexString.Length % 2 == 1)
        hexString = "0" + hexString;

      byte[] data = new byte[hexString.Length / 2];
      for (int i = 0; i < data.Length; i++)
        data[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);

      return data;
    }
    /// <summary>
    /// Loads the certificate once and caches it for later connections, decrypting the stored
    /// password with EncryptionClass when one is set.
    /// </summary>
    private X509Certificate2 GetCertificate()
    {
      if (_certificate == null)
      {
        if (!String.IsNullOrEmpty(_smartphoneApp.IPhonePassword))
        {
          EncryptionClass pwdecrypter = new EncryptionClass();
          String decryptedPassword = pwdecrypter.DecryptString(_smartphoneApp.IPhonePassword);
          _certificate = new X509Certificate2(_smartphoneApp.IPhoneCertificate, decryptedPassword);
        }
        else
        {
          _certificate = new X509Certificate2(_smartphoneApp.IPhoneCertificate);
        }
      }
      return _certificate;
    }
    /// <summary>
    /// Seconds since the Unix epoch, rounded to a whole number by Convert.ToInt32.
    /// </summary>
    private static int ToUnixTime(DateTime date)
    {
      DateTime sTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      return Convert.ToInt32((date - sTime).TotalSeconds);
    }
    /// <summary>
    /// Maps status bytes 1 to 8 to text; any other value gives null.
    /// </summary>
    private static string GetErrorMessage(byte status)
    {
      string msg = null;
      switch (status)
      {
        case ((byte)1):
          msg = "Processing error";
          break;
        case ((byte)2):
          msg = "Missing device token";
          break;
        case ((byte)3):
          msg = "Missing topic";
          break;
        case ((byte)4):
          msg = "Missing payload";
          break;
        case ((byte)5):
          msg = "Invalid token size";
          break;
        case ((byte)6):
          msg = "Invalid topic size";
          break;
        case ((byte)7):
          msg = "Invalid payload size";
          break;
        case ((byte)8):
          msg = "Invalid token";
          break;
        default:
          break;
      }
      return msg;
    }

    /// <summary>
    /// Each teardown step has its own catch so later steps still run; both fields end as null so
    /// the next ConnectToApns opens a new connection.
    /// </summary>
    private void Disconnect()
    {
      Logger.LogInformation("Disconnecting");
      try
      {
        _sslStream.Close(); //Graceful shutdown
      }
      catch
      {

      }
      try
      {
        _sslStream.Dispose();
      }
      catch
      {

      }
      try
      {
        _tcpClient.Client.Shutdown(SocketShutdown.Both);
      }
      catch
      {
      }
      try
      {
        _tcpClient.Client.Dispose();
      }
      catch
      {
      }
      try
      {
        _tcpClient.Close();
      }
      catch
      {
      }
      _tcpClient = null;
      _sslStream = null;
    }
    /// <summary>
    /// Sums the part lengths, allocates once and copies the parts in order; for a frame these are
    /// 1, 4, 4, 2, 32, 2 and then the payload bytes.
    /// </summary>
    private static byte[] BuildBufferFrom(IList<byte[]> bufferParts)
    {
      // Temporary buffer size
      int bufferSize = 0;

      for (int i = 0; i < bufferParts.Count; i++)
        bufferSize += bufferParts[i].Length;

      // Temporary buffer to stock all parts
      byte[] buffer = new byte[bufferSize];

      int dstOffset = 0;
      for (int i = 0; i < bufferParts.Count; i++)
      {
        byte[] part = bufferParts[i];
        Buffer.BlockCopy(bufferParts[i], 0, buffer, dstOffset, part.Length);
        dstOffset += part.Length;
      }
      return buffer;
    }
  }
}
