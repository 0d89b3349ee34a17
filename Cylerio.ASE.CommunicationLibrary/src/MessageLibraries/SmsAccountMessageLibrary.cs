/*
 * Builds and parses the XML messages for SMS account operations: create, update, fetch, delete,
 * and linking an account to or unlinking it from a domain. Each operation has a tag constant, and
 * its request builder and answer builder pass that same tag to MessageLibraryHelperClass together
 * with the payload. Whole accounts and account lists go through one shared SmsAccount serializer,
 * while id lists, single ints and names go through the helper's typed builders and readers under
 * fixed element names. The two domain-link messages are written here directly with an XmlWriter
 * and read back with a forward-only loop that tracks the current element.
 */
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.DataModel.Sms;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.CommonLibrary.Logging;
using System.IO;
using Cylerio.CommonLibrary;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
	public static class SmsAccountMessageLibrary
	{
		#region Serializer
		/// <summary>
		/// One serializer instance, shared by every method that writes or reads a whole SmsAccount,
		/// whether as a single item or as part of a list.
		/// </summary>
		private static readonly Microsoft.Xml.Serialization.GeneratedAssembly.SmsAccountSerializer SmsAccountSerializer = new Microsoft.Xml.Serialization.GeneratedAssembly.SmsAccountSerializer();
		#endregion
		
		#region Constants
		/// <summary>
		/// Each tag is passed to the message builders as the operation name. The readers in this
		/// class never check it.
		/// </summary>
		public const string GetSmsAccountsTag = "GetSmsAccounts";
		public const string CreateSmsAccountTag = "CreateSmsAccount";
		public const string CreateSmsAccountWithDomainTag = "CreateSmsAccountWithDomain";
		public const string DeleteSmsAccountTag = "DeleteSmsAccount";
		public const string UpdateSmsAccountTag = "UpdateSmsAccount";
		public const string UpdateSmsAccountWithDomainTag = "UpdateSmsAccountWithDomain";
		public const string GetSmsAccountTag = "GetSmsAccount";
		public const string DeleteSmsAccountByNameTag = "DeleteSmsAccountByName";
		public const string GetSmsAccountsByMsDomainIdTag = "GetSmsAccountsByMsDomainId";
		public const string SetSmsAccountToDomainTag = "SetSmsAccountToDomain";
		public const string RemoveSmsAccountFromDomainTag = "RemoveSmsAccountFromDomain";
		#endregion

		//*****************************GetSmsAccount********************************//

		#region GetSmsAccounts
        public static void GetSmsAccountData(XmlReader xmlReader, out List<SmsAccount> smsAccounts)
		{
			// The list starts empty, so input with no SmsAccount elements yields an empty list,
			// not null.
			smsAccounts = new List<SmsAccount>();
            while (xmlReader.Read())
			{
                // Matches SmsAccount elements at any depth by name alone. ReadSubtree limits the
                // serializer to that element and its children.
                if (xmlReader.NodeType == XmlNodeType.Element)
                    if (xmlReader.Name == "SmsAccount")
                    {
                        // The as cast turns a result of another type into null, and that null is
                        // still added to the list.
                        SmsAccount smsAccount = SmsAccountSerializer.Deserialize(xmlReader.ReadSubtree()) as SmsAccount;
                        smsAccounts.Add(smsAccount);
                    }
			}
		}
		#endregion
		#region CreateSmsAccountWithDomain
		public static Message CreateCreateSmsAccountWithDomainMessage(string serverId, string messageId, SmsAccount smsAccount)
		{
			return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smsAccount, CreateSmsAccountWithDomainTag, SmsAccountSerializer);
		}

		public static Message CreateCreateSmsAccountWithDomainAnswer(string serverId, string messageId, SmsAccount smsAccount)
		{
			return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smsAccount, CreateSmsAccountWithDomainTag, SmsAccountSerializer);
		}
		#endregion
		#region CreateSmsAccount
		public static Message CreateCreateSmsAccountMessage(string serverId, string messageId, SmsAccount smsAccount)
		{
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smsAccount, CreateSmsAccountTag, SmsAccountSerializer);
		}

        public static Message CreateCreateSmsAccountAnswer(string serverId, string messageId, SmsAccount smsAccount)
		{
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smsAccount, CreateSmsAccountTag, SmsAccountSerializer);
		}
		#endregion
		#region DeleteSmsAccount
		/// <summary>
		/// The ids are written under the element name SmsAccount, which is the name
		/// GetDeleteSmsAccountData uses to read them back.
		/// </summary>
		public static Message CreateDeleteSmsAccountMessage(string serverId, string messageId, List<int> smsAccountIdList)
		{
			return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, smsAccountIdList, DeleteSmsAccountTag, "SmsAccount");
		}

        /// <summary>
        /// This overloads the by-name reader further down. The type of the out parameter decides
        /// which one runs.
        /// </summary>
        public static void GetDeleteSmsAccountData(XmlReader xmlReader, out List<int> smsAccountIdList)
		{
			MessageLibraryHelperClass.GetIntListData(xmlReader, "SmsAccount", out smsAccountIdList);
		}
		#endregion
		#region UpdateSmsAccount

        public static Message CreateUpdateSmsAccountMessage(string serverId, string messageId, SmsAccount smsAccount)
		{
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smsAccount, UpdateSmsAccountTag, SmsAccountSerializer);
		}

        public static Message CreateUpdateSmsAccountAnswer(string serverId, string messageId, SmsAccount smsAccount)
		{
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smsAccount, UpdateSmsAccountTag, SmsAccountSerializer);
		}
		#endregion
		#region UpdateSmsAccountWithDomain

        public static Message CreateUpdateSmsAccountWithDomainMessage(string serverId, string messageId, SmsAccount smsAccount)
		{
            return MessageLibraryHelperClass.CreateItemMessage(serverId, messageId, smsAccount, UpdateSmsAccountWithDomainTag, SmsAccountSerializer);
		}

        public static Message CreateUpdateSmsAccountWithDomainAnswer(string serverId, string messageId, SmsAccount smsAccount)
		{
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smsAccount, UpdateSmsAccountWithDomainTag, SmsAccountSerializer);
		}
		#endregion

		#region GetSmsAccounts
		/// <summary>
		/// This takes an IList, while the delete request takes a List. Both send the ids under
		/// SmsAccount, which GetGetSmsAccountListData reads back.
		/// </summary>
		public static Message CreateGetSmsAccountsMessage(string serverId, string messageId, IList<int> smsAccountIdList)
		{
			return MessageLibraryHelperClass.CreateIntListMessage(serverId, messageId, smsAccountIdList, GetSmsAccountsTag, "SmsAccount");
		}

        public static Message CreateGetSmsAccountsAnswer(string serverId, string messageId, List<SmsAccount> smsAccounts)
		{
            return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, smsAccounts, GetSmsAccountsTag, SmsAccountSerializer);
		}

        public static void GetGetSmsAccountListData(XmlReader reader, out List<int> idList)
		{
			MessageLibraryHelperClass.GetIntListData(reader, "SmsAccount", out idList);
		}
		#endregion

		#region GetSmsAccountsByMsDomainId

        /// <summary>
        /// Sends one domain id under MsDomainId, the same name that
        /// GetGetSmsAccountsByMsDomainIdData reads.
        /// </summary>
        public static Message CreateGetSmsAccountsByMsDomainIdMessage(string serverId, string messageId, int domainId)
        {
            return MessageLibraryHelperClass.CreateIntMessage(serverId, messageId, domainId, GetSmsAccountsByMsDomainIdTag, "MsDomainId");
        }

        public static Message CreateGetSmsAccountsByMsDomainIdAnswer(string serverId, string messageId, List<SmsAccount> smsAccounts)
        {
			return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, smsAccounts, GetSmsAccountsByMsDomainIdTag, SmsAccountSerializer);
        }

		public static void GetGetSmsAccountsByMsDomainIdData(XmlReader reader, out int domainId)
		{
			MessageLibraryHelperClass.GetIntData(reader, "MsDomainId", out domainId);
		}
		#endregion

		#region GetSmsAccount
        /// <summary>
        /// Looks an account up by name. The request carries only the Name value, and the answer
        /// carries the serialized account.
        /// </summary>
        public static Message CreateGetSmsAccountMessage(string serverId, string messageId, string name)
        {
            return MessageLibraryHelperClass.CreateStringMessage(serverId, messageId, GetSmsAccountTag, "Name", name);
        }

        public static Message CreateGetSmsAccountAnswer(string serverId, string messageId, SmsAccount smsAccount)
		{
            return MessageLibraryHelperClass.CreateItemAnswer(serverId, messageId, smsAccount, GetSmsAccountTag, SmsAccountSerializer);
		}

        public static void GetGetSmsAccountData(XmlReader reader, out string name)
        {
            MessageLibraryHelperClass.GetStringData(reader, "Name", out name);
        }
		#endregion

		#region DeleteSmsAccountByName

        /// <summary>
        /// Shares its name with the id-list delete builder but writes the DeleteSmsAccountByName
        /// tag. Passing a string argument selects this overload.
        /// </summary>
        public static Message CreateDeleteSmsAccountMessage(string serverId, string messageId, string name)
        {
            return MessageLibraryHelperClass.CreateStringMessage(serverId, messageId, DeleteSmsAccountByNameTag, "Name", name);
        }

        public static void GetDeleteSmsAccountData(XmlReader reader, out string name)
        {
            MessageLibraryHelperClass.GetStringData(reader, "Name", out name);
        }
		#endregion

        #region SetSmsAccountToDomain
		public static Message CreateSetSmsAccountToDomainMessage(string serverId, string messageId, int smsAccountId, int msDomainId)
		{
            // The message body is collected in this StringWriter. If no XmlWriter is created, the
            // Message is built from the still empty StringWriter.
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);
			if (xmlWriter != null)
			{
                Message.CreateMessageHeader(serverId, messageId, SetSmsAccountToDomainTag, ref xmlWriter);
                // Both ids are written in this order, between opening and closing the header.
                xmlWriter.WriteElementString("SmsAccountId", smsAccountId.ToString());
				xmlWriter.WriteElementString("MsDomainId", msDomainId.ToString());
                Message.CloseMessageHeader(ref xmlWriter);

				// Closing the writer before reading the StringWriter flushes any buffered XML, so
				// the Message text is complete.
				xmlWriter.Close();
			}

            return new Message(serverId, messageId, stringWriter.ToString());
		}

		public static void GetSetSmsAccountToDomainData(XmlReader xmlReader, out int smsAccountId, out int msDomainId)
		{
            // Zero is the result for an id whose element is missing, or whose text fails to parse
            // before any valid value has been read.
            smsAccountId = 0;
            msDomainId = 0;
			try
			{
                string currentElement = null;
				while (xmlReader.Read())
				{
					try
					{
						switch (xmlReader.NodeType)
						{
				            case XmlNodeType.Element:
                                // Remembers the latest element name, and text nodes are credited
                                // to it. For example,
                                // <SmsAccountId>12</SmsAccountId><MsDomainId>3</MsDomainId> sets
                                // the outputs to 12 and 3. If an element repeats, its last value
                                // wins.
                                currentElement = xmlReader.Name;
								break;
				            case XmlNodeType.Text:
				            case XmlNodeType.CDATA:
                                if (currentElement == "SmsAccountId")
					            {
                                    // XmlConvert.ToInt32 throws on text that is not numeric or is
                                    // out of Int32 range. The inner catch logs the error and
                                    // reading goes on with the next node.
                                    smsAccountId = XmlConvert.ToInt32(xmlReader.Value);
					            }
							    if (currentElement == "MsDomainId")
							    {
                                    msDomainId = XmlConvert.ToInt32(xmlReader.Value);
							    }
								break;
						}
					}
					catch (System.Exception ex)
					{
						Logger.LogException(ex);
					}
				}
			}
			catch (System.Exception ex)
			{
				// Reached when the reader itself throws, for example on malformed XML. Any ids
				// parsed before that point are kept.
				Logger.LogException(ex);
			}
		}

		/// <summary>
		/// Writes the RemoveSmsAccountFromDomain tag with only the domain id. No account id is
		/// sent.
		/// </summary>
		public static Message CreateRemoveSmsAccountToDomainMessage(string serverId, string messageId, int msDomainId)
		{
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);
			if (xmlWriter != null)
			{
                Message.CreateMessageHeader(serverId, messageId, RemoveSmsAccountFromDomainTag, ref xmlWriter);
                // The domain id is the only payload element, written between opening and closing
                // the header.
                xmlWriter.WriteElementString("MsDomainId", msDomainId.ToString()); 
                Message.CloseMessageHeader(ref xmlWriter);

				xmlWriter.Close();
			}

            return new Message(serverId, messageId, stringWriter.ToString());
		}

		/// <summary>
		/// Uses the same element-tracking loop as GetSetSmsAccountToDomainData but reads only
		/// MsDomainId. The value stays 0 if the element is absent or unparsable, and a parse
		/// failure is logged without stopping the loop.
		/// </summary>
		public static void GetRemoveSmsAccountToDomainData(XmlReader xmlReader, out int msDomainId)
		{
            msDomainId = 0;
			try
			{
                string currentElement = null;
				while (xmlReader.Read())
				{
					try
					{
						switch (xmlReader.NodeType)
						{
				            case XmlNodeType.Element:
                                currentElement = xmlReader.Name;
								break;
				            case XmlNodeType.Text:
				            case XmlNodeType.CDATA:
							    if (currentElement == "MsDomainId")
							    {
                                    // If MsDomainId appears more than once, each parsed value
                                    // overwrites the last, so the final one is returned.
                                    msDomainId = XmlConvert.ToInt32(xmlReader.Value);
							    }
								break;
						}
					}
					catch (System.Exception ex)
					{
						Logger.LogException(ex);
					}
				}
			}
			catch (System.Exception ex)
			{
				// A reader failure ends the loop here, and any domain id parsed before it is kept.
				Logger.LogException(ex);
			}
		}
		#endregion
	}
}
