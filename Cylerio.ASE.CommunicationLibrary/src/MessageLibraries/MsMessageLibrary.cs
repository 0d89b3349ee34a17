/*
 * Builds the SynchronizeWithMS request, which holds only the message header, and its answer, which
 * is the shared standard answer.
 */
using System.Xml;
using Cylerio.ASE.DataModel.Communication;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
	// ReSharper disable once InconsistentNaming
	public static class MsMessageLibrary
	{
		public const string SynchronizeWithMSTag = "SynchronizeWithMS";

		public static Message CreateSynchronizeWithMSMessage(string serverId, string messageId)
		{
			XmlElement stuffElement = Message.CreateMessageElement(serverId, messageId, SynchronizeWithMSTag);
			// ReSharper disable once PossibleNullReferenceException !! OK. We just created Message...
			XmlDocument document = stuffElement.OwnerDocument;

			// The owner document's whole InnerXml becomes the message body.
			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateSynchronizeWithMSAnswer(string serverId, string messageId)
		{
			return Message.CreateStandardAnswer(serverId, messageId);
		}
	}
}
