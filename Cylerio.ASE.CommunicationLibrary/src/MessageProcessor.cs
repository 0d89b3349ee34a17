/*
 * Exchanges XML messages over a shared NetworkStream using two background threads. A reader thread
 * polls the stream, decodes the bytes as UTF-8 into a text buffer, cuts out each complete <XML
 * ...> element while skipping tags inside CDATA sections, and queues its text. A worker thread
 * dequeues each text, builds a Message, stores it by MessageId and raises MessageReceived. Senders
 * write through WriteToPipe, optionally with a small binary header, and SendAndWaitForAnswer polls
 * the stored messages for one with its own MessageId. One lock guards the stream reference, the
 * text queue and the stored messages, and a second lock keeps writes apart.
 */
using Cylerio.ASE.DataModel.Communication;
using Cylerio.CommonLibrary.EventArgsCollection;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary
{
    /// <summary>
    /// Pairs an arbitrary parameter with a MethodType value and only stores the two as given.
    /// </summary>
    public class MethodObject
    {
        public object parameter;
        public MethodType type;

        public MethodObject(object parameter, MethodType type)
        {
            this.parameter = parameter;
            this.type = type;
        }
    }

    /// <summary>
    /// Carries two integers in public fields, set by the constructor.
    /// </summary>
    public class IntContainer
    {
        public int int1;
        public int int2;

        public IntContainer(int int1, int int2)
        {
            this.int1 = int1;
            this.int2 = int2;
        }
    }

    /// <summary>
    /// Carries one integer and two strings in public fields, as passed to the constructor.
    /// </summary>
    public class IntStringContainer
    {
        public int    int1;
        public string string1;
        public string string2;

        public IntStringContainer(int int1, string string1, string string2)
        {
            this.int1    = int1;
            this.string1 = string1;
            this.string2 = string2;
        }
    }

    /// <summary>
    /// Wraps a list of objects; the constructor keeps the given list reference rather than copying
    /// the list.
    /// </summary>
    public class ObjectContainer
    {
        public List<Object> objectList;

        public ObjectContainer(List<Object> objectList)
        {
            this.objectList = objectList;
        }
    }

    /// <summary>
    /// The constructor starts the reader thread, so a stream can be attached afterwards through
    /// NetworkStream. Until one is attached, the reader idles and sends return false.
    /// </summary>
    public class MessageProcessor
	{
		/// <summary>
		/// Raised on the worker thread, outside the lock, for each message whose MessageId is not
		/// already stored. A slow handler delays the next dequeue while it runs.
		/// </summary>
		public event EventHandler<ItemEventArgs<Message>> MessageReceived;

        /// <summary>
        /// Holds a received message together with the tick count at which the worker stored it; the
        /// worker purges the entry by this time once it is older than cacheTime.
        /// </summary>
        private class IncomingMessage
        {
            public Message message;
            public readonly int incomingTime;

            public IncomingMessage(Message message, int incomingTime)
            {
                this.message      = message;
                this.incomingTime = incomingTime;
            }

            /// <summary>
            /// Only drops the message reference. The class does not implement IDisposable, and
            /// MessageProcessor.Dispose calls this for each stored entry.
            /// </summary>
            public void Dispose()
            {
                message = null;
            }
        }

        /// <summary>
        /// Values under 1000 ms fall back to cacheTime, so TimeOut = 500 gives 60000 while 5000
        /// stays 5000. The value bounds both SendAndWaitForAnswer and how long the reader keeps an
        /// unfinished message.
        /// </summary>
        public int TimeOut
        {
            set { lock (syncObject) timeOutAnswer = value < 1000 ? cacheTime : value; }
        }

        private readonly Thread _tcpReaderThread;
        private readonly Thread _messageWorkerThread;

        protected               NetworkStream         _networkStream;
                        /// <summary>
                        /// Taken around every access to _networkStream and the two message
                        /// collections after construction. No stream I/O happens while it is held.
                        /// </summary>
                        private readonly object               syncObject;
                        /// <summary>
                        /// Writes hold only this lock, so a write in progress does not block the
                        /// reader or worker, which use syncObject.
                        /// </summary>
                        private readonly object               writeSyncObject = new object();
                        /// <summary>
                        /// Raw XML texts cut out by the reader, in arrival order, waiting for the
                        /// worker thread.
                        /// </summary>
                        private readonly Queue<string>               _incomingXmlMessageList;
                        /// <summary>
                        /// Received messages keyed by MessageId. An entry leaves when
                        /// SendAndWaitForAnswer claims it or when it is older than cacheTime.
                        /// </summary>
                        private readonly Dictionary<string, IncomingMessage> _incomingMessageList;

        /// <summary>
        /// Both loops read this at each pass; once it is true, each thread leaves after its current
        /// pass.
        /// </summary>
        protected bool stopThread;
        /// <summary>
        /// Starts true and is set false by the reader as it begins, so Dispose waits only while the
        /// reader loop is running.
        /// </summary>
        private   bool threadStopped = true;
        /// <summary>
        /// When true, WriteToPipe puts an eight-byte header in front of each body.
        /// </summary>
        private readonly bool internalUse = true;
        private          int  timeOutAnswer = cacheTime;
        /// <summary>
        /// Serves both as the default answer timeout and as the age, in milliseconds, after which
        /// stored messages are purged.
        /// </summary>
        private          const    int cacheTime = 60000;

        /// <summary>
        /// A replacement stream takes effect at the next read pass or send, because both take a
        /// snapshot under syncObject. Setting null makes sends fail and leaves the reader idle.
        /// </summary>
        public NetworkStream NetworkStream
        {
	        get { NetworkStream stream;
				lock (syncObject) stream = _networkStream;
		        return stream; }
	        set { lock (syncObject)
				{
					if (_networkStream != value) _networkStream = value;
				}}
        }

		public MessageProcessor(bool internalUse) : this(internalUse, cacheTime)
		{}

		public MessageProcessor(bool internalUse, int timeOutAnswer) : this(internalUse, timeOutAnswer, true)
		{ }

		/// <summary>
		/// Both threads are background threads, so neither keeps the process alive. The reader
		/// always starts here, but the worker starts only when startProcessing is true.
		/// </summary>
		public MessageProcessor(bool internalUse, int timeOutAnswer, bool startProcessing)
		{
			this.timeOutAnswer = timeOutAnswer < 1000 ? cacheTime : timeOutAnswer;
			_incomingXmlMessageList = new Queue<string>();
			_incomingMessageList = new Dictionary<string, IncomingMessage>();
			syncObject = new object();
			_messageWorkerThread = new Thread(ProcessMessages) {IsBackground = true, Name = "MessageWorkerThread"};
			if (startProcessing) _messageWorkerThread.Start();
			this.internalUse = internalUse;
			_tcpReaderThread = new Thread(ReadFromStream) {IsBackground = true, Name = "TcpReaderThread"};
			_tcpReaderThread.Start();
		}

	    /// <summary>
	    /// Valid only for an instance built with startProcessing false, because starting the same
	    /// Thread a second time throws ThreadStateException. Until it runs, texts pile up in the
	    /// queue, no event is raised and waits for answers time out.
	    /// </summary>
	    public void StartProcessing()
        {
	        _messageWorkerThread.Start();
        }

	    /// <summary>
	    /// Stops both loops and waits for the reader only, since the worker leaves at its next
	    /// pass. It then drops every stored message and queued text and forgets the stream
	    /// reference without closing the stream, which stays with its owner.
	    /// </summary>
	    public virtual void Dispose()
        {
            try
            {
                // Setting stopThread first lets the reader leave its loop; threadStopped becomes
                // true when it does or when the reader is aborted.
                stopThread = true;
                while (!threadStopped)
                {
                    Thread.Sleep(1);
                }
                lock (syncObject)
                {              
                    foreach (KeyValuePair<string, IncomingMessage> keyValuePair in _incomingMessageList)
                    {
                        keyValuePair.Value.Dispose();
                    }
                    _incomingMessageList.Clear();
                    _incomingXmlMessageList.Clear();
                    _networkStream = null;
                }
            }
            catch (Exception exc)
            {
                Logger.LogException(exc);
            }
        }

		/// <summary>
		/// Returns false when no stream is set or the write throws. True means the bytes were
		/// written and flushed, not that an answer came back.
		/// </summary>
		public bool Send(Message message)
		{
			if (Constants.LogXmlMessages)
			{
				Logger.LogInformation(message.XmlMessage);
			}
			return (WriteToPipe(message.XmlMessage));
		}

	    /// <summary>
	    /// The answer must carry the same MessageId as the request. This polls every millisecond
	    /// until the worker has stored such a message or timeOutAnswer ms pass, then removes the
	    /// entry so no later wait sees it; MessageReceived is still raised for the answer. Returns
	    /// null when the write fails or the wait times out.
	    /// </summary>
	    public Message SendAndWaitForAnswer(Message message)
        {
            IncomingMessage returnMessage = null;
            int startTime         = Environment.TickCount;
            if (Constants.LogXmlMessages)
            {
                Logger.LogInformation(message.XmlMessage);
            }
           
            if (WriteToPipe(message.XmlMessage))
            {
                while (true)
                {
                    // The timeout is judged before the lookup, so an answer found on the final
                    // pass is still returned even though the timeout is logged.
                    var isTimedOut = Math.Abs(Environment.TickCount - startTime) > timeOutAnswer;
                    lock (syncObject)
                    {
                        _incomingMessageList.TryGetValue(message.MessageId, out returnMessage);
                        if (returnMessage != null)
                        {
                            _incomingMessageList.Remove(message.MessageId);
                        }
                    }
                    if (returnMessage != null || isTimedOut)
                    {
                        if (!isTimedOut)
                        {
                            break;
                        }
                        Logger.LogInformation("Answer Timed Out " + message.MessageId + message.XmlMessage);
                        break;
                    }
                    Thread.Sleep(1);
                }
            }
            if(returnMessage != null)
                return returnMessage.message;
            return null;
        }
        
        private void OnMessageReceived(ItemEventArgs<Message> args)
		{
			if (MessageReceived != null)
			{
				MessageReceived(this, args);
			}
		}

        /// <summary>
        /// Encodes the text as UTF-8. The stream reference is read under syncObject, but the write
        /// happens after that lock is released.
        /// </summary>
        private bool WriteToPipe(string message)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            NetworkStream stream;
            lock (syncObject) stream = _networkStream;

            try
            {
                if (stream != null)
                {
                    Byte[] encodedMessage = encoding.GetBytes(message);
                    // One sender's header and body are written whole before another sender's.
                    lock (writeSyncObject)
                    {
                        // The header is the char 'N' and the char 'P' as two bytes each from
                        // BitConverter, then the UTF-8 byte count as a four-byte int, all in the
                        // machine's byte order. For a 10-byte body, 8 header bytes go out before
                        // the 10 body bytes.
                        if (internalUse)
                        {
                            int messageLength = encodedMessage.Length;
                            byte[] identifier = BitConverter.GetBytes('N');
                            stream.Write(identifier, 0, identifier.Length);
                            identifier = BitConverter.GetBytes('P');
                            stream.Write(identifier, 0, identifier.Length);
                            byte[] length = BitConverter.GetBytes(messageLength);
                            stream.Write(length, 0, length.Length);
                        }
                        stream.Write(encodedMessage, 0, encodedMessage.Length);
                        stream.Flush();
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception from encoding or writing, such as a closed stream, becomes a false
                // result without being logged.
                return false;
            }
            return true;
        }

        private void ReadFromStream()
        {
            threadStopped = false;
            try
            {
                ReadUntilStopped();
            }
            finally
            {
                // An aborted reader, as when its AppDomain unloads, has stopped too, so Dispose
                // does not wait for it forever.
                threadStopped = true;
            }
        }

        /// <summary>
        /// Accumulates decoded text in strBuffer across passes and extracts at most one message per
        /// pass. waitForNewMessages is false when new bytes arrived or a message was just cut out,
        /// which means the buffer is worth parsing again. The reader looks only for &lt;XML text,
        /// so anything before a start tag, such as a header, is dropped when a message is cut out
        /// or the buffer is cleared.
        /// </summary>
        private void ReadUntilStopped()
        {
            string strBuffer = null;
            // One decoder for the whole stream keeps a UTF-8 character that is split across two
            // reads whole.
            Decoder decoder = new UTF8Encoding().GetDecoder();
            byte[] buffer = new byte[4096];
            char[] chars = new char[4096 + 1];
            bool waitForNewMessages = true;
            int timeWaitedForMessages = 0;

            while (!stopThread)
            {
                try
                {
                    NetworkStream stream;
                    lock (syncObject) stream = _networkStream;
                    // Checking DataAvailable keeps Read from blocking, so an idle reader notices
                    // stopThread within about a millisecond.
                    if (stream != null && stream.DataAvailable)
                    {
                        // Records when data last arrived; the stale-buffer check below measures
                        // from this tick.
                        timeWaitedForMessages = Environment.TickCount;
                        waitForNewMessages = false;

                        for (int i = 0; i < 4096; ++i) buffer[i] = 0;
                        int bytesRead = stream.Read(buffer, 0, buffer.Length);
                        strBuffer += new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));

                        // Drains everything already received, so a message split over several
                        // reads is usually parsed whole. Parsing still copes with a partial
                        // message by waiting for more data.
                        while (stream.DataAvailable)
                        {
                            bytesRead = stream.Read(buffer, 0, buffer.Length);
                            if (bytesRead > 0)
                            {
                                strBuffer += new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(strBuffer))
                    {
                        // Setting the flag first means a pass that extracts nothing leaves the
                        // buffer alone until new bytes arrive.
                        if (!waitForNewMessages)
                        {
                            waitForNewMessages = true;
                            try
                            {
                                // Does not support messages starting with tags different than XML, for example
                                // If a file containing out of the box response messages is loaded, and it does not begin with XML tag, will be discarded
                                bool msgComplete = false;
                                int iSearchStart = 0;
                                int xmlBegin = -1;
                                int xmlEnd = -1;
                                while (!msgComplete)
                                {
                                    msgComplete = true;
                                    xmlBegin = strBuffer.IndexOf("<XML", iSearchStart);
                                    if (xmlBegin < 0)
                                    {
                                        // With no start tag left, nothing in the buffer can begin
                                        // a message, so stray text after the last message is
                                        // discarded.
                                        strBuffer = "";
                                        break;
                                    }
                                    xmlEnd = strBuffer.IndexOf(">", xmlBegin);
                                    if (xmlEnd >= 0)
                                    {
                                        // Only CDATA sections that begin between the search start
                                        // and the tag are checked. A result of 0 means the tag is
                                        // real, -1 means it sits in a CDATA section that closes
                                        // later, and -2 means a CDATA section opened before it has
                                        // not closed yet.
                                        int result = CheckIfTagIsInCDataBlock(strBuffer, iSearchStart, xmlBegin);
                                        if (result == 0)
                                        {
                                            // Its a valid tag, check if it's a self-closing tag
                                            if (strBuffer[xmlEnd - 1] == '/')
                                            {
                                                // Example: for 'ab<XML/>cd' the tag spans 2 to 7,
                                                // the text '<XML/>' is queued and 'cd' is kept. On
                                                // the next pass no start tag is found in 'cd', so it
                                                // is cleared.
                                                strBuffer = CreateMessage(strBuffer, xmlBegin, xmlEnd + 1);
                                                waitForNewMessages = false;
                                                xmlBegin = -1; // invalidate yet processed tag, so it won't execute the following piece of code
                                            }
                                        }
                                        else if (result == -1)
                                        {
                                            // It's a valid tag, but appears inside a CDATA
                                            iSearchStart = xmlEnd + 1;
                                            msgComplete = false;
                                        }
                                        else
                                        {
                                            // It's a broken structure, wait for next startXml tag
                                            xmlBegin = -1;
                                        }
                                    }
                                }
                                // Reached with an ordinary start tag. The message runs to the
                                // first </XML> after it that lies outside every CDATA section, so
                                // a nested XML element ends the message at its own closing tag.
                                if (xmlBegin >= 0)
                                {
                                    msgComplete = false;
                                    int closingTagPosition = -1;
                                    iSearchStart = xmlEnd + 1;
                                    while (!msgComplete)
                                    {
                                        msgComplete = true;
                                        closingTagPosition = strBuffer.IndexOf("</XML>", iSearchStart);
                                        if (closingTagPosition >= 0)
                                        {
                                            // CDATA sections are checked from the start tag on, so a
                                            // later closing tag inside the same section counts as inside.
                                            int result = CheckIfTagIsInCDataBlock(strBuffer, xmlEnd + 1, closingTagPosition);
                                            if (result != 0)
                                            {
                                                if (result == -1)
                                                {
                                                    // Keeps looking past a closing tag that is CDATA
                                                    // content.
                                                    iSearchStart = closingTagPosition + 1;
                                                    msgComplete = false;
                                                }
                                                else
                                                {
                                                    // An unclosed CDATA section leaves the message
                                                    // unfinished; the buffer is kept until more data
                                                    // arrives or it goes stale.
                                                    xmlBegin = -1;
                                                    closingTagPosition = -1;
                                                }
                                            }
                                        }
                                    }
                                    // When no closing tag is found, the buffer is left whole and
                                    // parsed again once more bytes arrive.
                                    if (closingTagPosition >= 0)
                                    {
                                        // Six is the length of </XML>, so the cut ends just after
                                        // that tag. For '<XML>x</XML>' the closing tag is at 6 and
                                        // the cut ends at 12.
                                        strBuffer = CreateMessage(strBuffer, xmlBegin, closingTagPosition + 6);
                                        waitForNewMessages = false;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // A failed parse drops the whole buffer rather than retrying the
                                // same text on every pass.
                                strBuffer = "";
                                Logger.LogException(exc);
                            }
                        }
                        else
                        {
                            // There is no new data and nothing to extract here. A partial message
                            // that has seen no data for more than timeOutAnswer ms is thrown away,
                            // so the reader can start again at the next start tag.
                            if ((Environment.TickCount - timeWaitedForMessages) > timeOutAnswer)
                            {
                                strBuffer = "";
                            }
                        }
                    }
                    Thread.Sleep(1);
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc);
                    // The one-second pause after an error keeps a stream that keeps failing from
                    // spinning the loop and flooding the log.
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Walks the CDATA sections that open at or after startIndex and before the target tag,
        /// skipping each one that closes before the tag. Returns 0 when no section covers the tag,
        /// -1 when one closes after it and -2 when one never closes. For '&lt;![CDATA[ &lt;XML
        /// ]]&gt;' with the tag at 10, the section opens at 0 and closes at 15, giving -1.
        /// </summary>
        private static int CheckIfTagIsInCDataBlock(string strBuffer, int startIndex, int endTagFirstChar)
        {
            const int valid = 0;
            const int horizontalBrokenCDataBlock = -1;
            const int verticalBrokenCDataBlock = -2;
            var result = valid;

            var continueCheckingForCdataTags = true;
            while (continueCheckingForCdataTags)
            {
                continueCheckingForCdataTags = false;
                int iCDataBegin = strBuffer.IndexOf("<![CDATA[", startIndex);
                if (iCDataBegin >= 0 && iCDataBegin < endTagFirstChar)
                {
                    int iCdataEnd = strBuffer.IndexOf("]]>", iCDataBegin);
                    if (iCdataEnd > 0)
                    {
                        if (iCdataEnd < endTagFirstChar)
                        {
                            //  CDATA block closes properly and between the target tag, keep checking just in case there is another CDATA block before the target tag
                            startIndex = iCdataEnd + 1;
                            continueCheckingForCdataTags = true;
                        }
                        else
                        {
                            //  CDATA block closes after the target tag, so the tag lies inside it
                            startIndex = iCdataEnd + 1;
                            result = horizontalBrokenCDataBlock;
                        }
                    }
                    else
                    {
                        // CDATA block never closed
                        result = verticalBrokenCDataBlock;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Queues the text from xmlBegin up to xmlEnd (exclusive), prefixed with the buffer's first
        /// &lt;?xml ... ?&gt; declaration when it starts before the message and ends before xmlEnd.
        /// Returns the buffer with everything up to xmlEnd removed, so that declaration and any
        /// stray text before the message go with it.
        /// </summary>
        private string CreateMessage(string strBuffer, int xmlBegin, int xmlEnd)
        {
            string xmlTag = null;
            int xmlTagBegin = strBuffer.IndexOf("<?xml");
            int xmlTagEnd = strBuffer.IndexOf("?>");
            if (xmlTagEnd >= 0)
            {
                xmlTagEnd += 2;
            }

            if (xmlTagBegin >= 0 && xmlTagBegin < xmlBegin && xmlTagEnd < xmlEnd && xmlTagBegin < xmlTagEnd)
            {
                xmlTag = strBuffer.Substring(xmlTagBegin, xmlTagEnd - xmlTagBegin);
            }

            string tempBuffer = null;
            if (xmlBegin < xmlEnd)
            {
                tempBuffer = strBuffer.Substring(xmlBegin, xmlEnd - xmlBegin);
            }
            tempBuffer = xmlTag + tempBuffer;

            if (!string.IsNullOrEmpty(tempBuffer))
            {
                lock (syncObject)
                {
                    _incomingXmlMessageList.Enqueue(tempBuffer);
                }
            }
            if(xmlEnd > 0)
                return strBuffer.Remove(0, xmlEnd);
            return strBuffer;
        }

        /// <summary>
        /// Handles at most one queued text per pass, then purges stored messages older than
        /// cacheTime.
        /// </summary>
        private void ProcessMessages()
        {
            List<string> removeList = new List<string>();
            while (!stopThread)
            {
                try
                {
                    string newMessageFromStream = null;
                    lock (syncObject)
                    {
                        if (_incomingXmlMessageList.Count > 0)
                        {
                            newMessageFromStream = _incomingXmlMessageList.Dequeue();
                        }
                    }
                    if (!string.IsNullOrEmpty(newMessageFromStream))
                    {
                        // MessageId of the built Message is the key for both duplicate detection
                        // and answer matching.
                        Message newMessage = new Message(newMessageFromStream);

                        if (Constants.LogXmlMessages)
                        {
                            Logger.LogInformation(newMessage.XmlMessage);
                        }

                        IncomingMessage oldMessageWithSameId;
                        lock (syncObject)
                        {
                            _incomingMessageList.TryGetValue(newMessage.MessageId, out oldMessageWithSameId);
                        }

                        // A message whose MessageId is still stored is dropped with no event and
                        // no replacement. Once a waiter claims that entry or it is purged, the
                        // same id is treated as new again.
                        if (oldMessageWithSameId == null)
                        {
                            lock (syncObject)
                            {
                                _incomingMessageList[newMessage.MessageId] = new IncomingMessage(newMessage, Environment.TickCount);
                            }
                            OnMessageReceived(new ItemEventArgs<Message>(newMessage));
                        }
                    }

                    // Keys are collected first because removing from a Dictionary while
                    // enumerating it throws InvalidOperationException.
                    removeList.Clear();
                    lock (syncObject)
                    {
                        foreach (KeyValuePair<string, IncomingMessage> keyValuePair in _incomingMessageList)
                        {
                            // An entry stored at tick 1000 is removed once the tick count passes
                            // 61000.
                            if ((keyValuePair.Value != null) && (Math.Abs(Environment.TickCount - keyValuePair.Value.incomingTime) > cacheTime))
                            {
                                removeList.Add(keyValuePair.Key);
                            }
                        }
                        foreach (string key in removeList)
                        {
                            _incomingMessageList.Remove(key);
                        }
                    }
                    Thread.Sleep(1);
                }
                catch (Exception exc)
                {
                    Logger.LogException(exc);
                    Thread.Sleep(1000);
                }
            }
        }
    }
}
