/*
 * Builds and reads the AlertStatusChanged message, which puts the alert id in an Id attribute and
 * the status as the element's text. It also builds a StatusRequest with no payload, whose answer
 * is the standard answer.
 */
using System.Xml;
using Cylerio.ASE.DataModel.Communication;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
	// ReSharper disable once InconsistentNaming
	public static class MainServerBackupMessageLibrary
	{
		public const string AlertStatusChangedTag = "AlertStatusChanged";
		public const string StatusRequestTag = "StatusRequest";

		public static Message CreateMonitorAlertMessage(string serverId, string messageId, string alertId, string status)
		{
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, AlertStatusChangedTag);
			// ReSharper disable once PossibleNullReferenceException
			messageElement.SetAttribute("Id", alertId);
			XmlDocument xmlDocument = messageElement.OwnerDocument;
			// ReSharper disable once PossibleNullReferenceException
			messageElement.InnerText = status;
			return new Message(serverId, messageId, xmlDocument.InnerXml);
		}

		public static void GetMonitorAlertData(XmlElement element, out string alertId, out string status)
		{
			// GetAttribute returns an empty string, not null, when Id is missing; status is
			// likewise empty for an element with no text.
			alertId = element.GetAttribute("Id");
			status = element.InnerText;
		}

		public static Message CreateStatusRequestMessage(string serverId, string messageId)
		{
			XmlElement element = Message.CreateMessageElement(serverId, messageId, StatusRequestTag);
			// ReSharper disable once PossibleNullReferenceException
			XmlDocument xmlDocument = element.OwnerDocument;
			return new Message(serverId, messageId, xmlDocument.InnerXml);
		}
		public static Message CreateStatusRequestAnswer(string serverId, string messageId)
		{
			return Message.CreateStandardAnswer(serverId, messageId);
		}
	}
}
