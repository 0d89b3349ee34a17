/*
 * Builds the XML request and answer messages for fetching events and for deleting all events. Each
 * builder starts from Message.CreateMessageElement, appends children to that element inside its
 * owner document, and wraps the whole document's InnerXml in a new Message with the same server
 * and message ids. A GetEvents request lists the wanted ids as Id attributes on event elements.
 * Its answer carries an Ok result and then each event serialized by the event itself. The
 * DeleteAllEvents request and answer carry nothing beyond the header.
 */
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Communication;
using Message = Cylerio.ASE.DataModel.Communication.Message;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
	public static class EventMessageLibrary
	{
		public const string GetEventsTag = "GetEvents";
		public const string DeleteAllEventsTag = "DeleteAllEvents";

		public static Message CreateGetEventsMessage(string serverId, string messageId, IList<int> eventIdList)
		{
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, GetEventsTag);
			// ReSharper disable once PossibleNullReferenceException - No.. Note same document
			XmlDocument document = messageElement.OwnerDocument;

			// A null id list gives a request with no event elements; an empty list gives the same
			// XML.
			if (eventIdList != null)
			{
				foreach (var eventId in eventIdList)
				{
					XmlElement eventElement = document.CreateElement(TagLibrary.EventTag);
					// The id goes in an attribute named Id, not in element text as the group
					// messages do.
					eventElement.SetAttribute("Id", eventId.ToString());
					// ReSharper disable once PossibleNullReferenceException - Not null
					messageElement.AppendChild(eventElement);
				}
			}
			// InnerXml of the owner document is used, so the body is the full message XML rather
			// than just this element.
			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateGetEventsAnswer(string serverId, string messageId, List<Event> events)
		{
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, GetEventsTag);
			// ReSharper disable once PossibleNullReferenceException - No.. Note same document
			XmlDocument document = messageElement.OwnerDocument;

			// This answer reports Ok; no failure result is written here.
			StandardAnswerMessage.AddErrorInfo(messageElement, AnswerResult.Ok, null);
			if (events != null)
			{
				foreach (Event single in events)
				{
					XmlElement eventElement = single.SerializeObject(document);

					// An event whose serialization returns null is left out rather than failing
					// the whole answer.
					if (eventElement != null)
					{
						messageElement.AppendChild(eventElement);
					}
				}
			}
			return new Message(serverId, messageId, document.InnerXml);
		}


		public static Message CreateDeleteAllEventsMessage(string serverId, string messageId)
		{
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, DeleteAllEventsTag);
			// ReSharper disable once PossibleNullReferenceException - No. (We just created)
			XmlDocument document = messageElement.OwnerDocument;

			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateDeleteAllEventsAnswer(string serverId, string messageId)
		{
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, DeleteAllEventsTag);
			// ReSharper disable once PossibleNullReferenceException - No. (We just created)
			XmlDocument document = messageElement.OwnerDocument;

			return new Message(serverId, messageId, document.InnerXml);
		}
	}
}
