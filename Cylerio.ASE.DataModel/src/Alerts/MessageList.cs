/*
 * Keeps a list of Message objects, merged by MessageId, and writes them to XML one after another.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class MessageList : IMessageList
    {
        private readonly List<Message> _messageList = new List<Message>();

        public List<Message> MessageList1
        {
            get { return _messageList; }
        }

        /// <summary>
        /// An argument that is not a Message is ignored, and the method still returns true. For a
        /// repeated MessageId, only DomainId, SiteId and Kind are copied onto the stored message;
        /// its language items and other data stay as they were.
        /// </summary>
        public bool AddMessage(IMessage newIMessage)
        {
            var message = newIMessage as Message;

            if (message != null)
            {
                foreach (var storedItem in _messageList)
                {
                    if (storedItem.MessageId != message.MessageId)
                        continue;
                    storedItem.DomainId = message.DomainId;
                    storedItem.SiteId = message.SiteId;
                    storedItem.Kind = message.Kind;
                    return true;
                }
                _messageList.Add(message);
            }
            return true;
        }

        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                // Each message writes its own Message element in list order, with no wrapper
                // around them.
                foreach (Message message in _messageList)
                {
                    message.SerializeObject(xmlWriter);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
