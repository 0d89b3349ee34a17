/*
 * Builds and parses the XML messages for group operations: querying groups by group, domain or
 * site ids, finding available groups for a site, creating, updating and deleting groups, and
 * adding groups to or removing them from a site. Public builders mostly delegate to private ones
 * that start from Message.CreateMessageElement, append child elements and wrap the owner
 * document's InnerXml in a Message. Answers that return groups all go through
 * CreateGetGroupsAnswer with the shared GroupSerializer. Delete and site membership answers use
 * the standard answer. The matching Get...Data readers walk a received element's children and fall
 * back to defaults for anything absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Xml.Serialization.GeneratedAssembly;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Communication;
using Message = Cylerio.ASE.DataModel.Communication.Message;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
	public static class GroupMessageLibrary
	{
		/// <summary>
		/// Created once for the class; it reads Group elements in GetGroupData and writes group
		/// lists in every answer built by CreateGetGroupsAnswer.
		/// </summary>
		private static readonly GroupSerializer GroupSerializer = new GroupSerializer();

		public const string GetGroupsTag = "GetGroups";
		public const string GetGroupsByMsDomainIdsTag = "GetGroupsByMsDomainIds";
		public const string GetGroupsByMsSiteIdsTag = "GetGroupsByMsSiteIds";
		public const string CreateGroupTag = "CreateGroup";
		/// <summary>
		/// The string sent on the wire is the value here, which is not the same as the constant's
		/// name.
		/// </summary>
		public const string CreateAndAddGroupTag = "CreateGroupAndAddToSiteByMsSiteId";
		public const string UpdateGroupTag = "UpdateGroup";
		public const string DeleteGroupTag = "DeleteGroup";
		public const string GetAvailableGroupsTag = "GetAvailableGroups";
		public const string GetAvailableGroupsByMsSiteIdTag = "GetAvailableGroupsByMsSiteId";
		public const string AddGroupsToSiteTag = "AddGroupsToSite";
		public const string AddGroupsToSiteByMsSiteIdsTag = "AddGroupsToSiteByMsSiteIds";
		public const string RemoveGroupsFromSiteTag = "RemoveGroupsFromSite";
		public const string RemoveGroupsFromSiteByMsSiteIdsTag = "RemoveGroupsFromSiteByMsSiteIds";

		/// <summary>
		/// Reads until the reader is exhausted, passing each element named exactly Group to the
		/// shared serializer; the list is empty when none occur.
		/// </summary>
		public static void GetGroupData(XmlReader xmlReader, out List<Group> groups)
		{
			groups = new List<Group>();
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Group")
				{
					// ReadSubtree limits the serializer to this one Group element. A result that
					// is not a Group becomes null through the as cast and is still added.
					var newGroup = GroupSerializer.Deserialize(xmlReader.ReadSubtree()) as Group;

					groups.Add(newGroup);
				}
			}
		}

		/// <summary>
		/// With no list, the request holds only the ProgramType element, which is MS by default.
		/// </summary>
		public static Message CreateGetGroupsMessage(string serverId, string messageId, IList<int> groupIdList = null)
		{
			return CreateGetGroupsMessage(serverId, messageId, GetGroupsTag, "GroupId", groupIdList);
		}

		public static Message CreateGetGroupsByMsDomainIdsMessage(string serverId, string messageId, IList<int> msDomainIdList, ProgramType programType)
		{
			return CreateGetGroupsMessage(serverId, messageId, GetGroupsByMsDomainIdsTag, "MsDomainId", msDomainIdList, programType);
		}

		public static Message CreateGetGroupsByMsSiteIdsMessage(string serverId, string messageId, IList<int> msSiteIdList, ProgramType programType)
		{
			// The id tag is spelled MSSiteId here but MsDomainId above; GetGetGroupsData matches
			// these exact spellings.
			return CreateGetGroupsMessage(serverId, messageId, GetGroupsByMsSiteIdsTag, "MSSiteId", msSiteIdList, programType);
		}

		public static Message CreateGetGroupsAnswer(string serverId, string messageId, List<Group> groupList)
		{
			return CreateGetGroupsAnswer(serverId, messageId, groupList, GetGroupsTag);
		}

		public static Message CreateGetGroupsByMsDomainIdsAnswer(string serverId, string messageId, List<Group> groupList)
		{
			return CreateGetGroupsAnswer(serverId, messageId, groupList, GetGroupsByMsDomainIdsTag);
		}

		public static Message CreateGetGroupsByMsSiteIdsAnswer(string serverId, string messageId, List<Group> groupList)
		{
			return CreateGetGroupsAnswer(serverId, messageId, groupList, GetGroupsByMsSiteIdsTag);
		}

		/// <summary>
		/// Serves all three GetGroups variants, because the id tags GroupId, MsDomainId and
		/// MSSiteId all feed one list. Every child must be an element, since the foreach casts each
		/// child node to XmlElement.
		/// </summary>
		public static void GetGetGroupsData(XmlElement element, out List<int> idList, out ProgramType programType)
		{
			// MS is the default when no ProgramType element is present, matching the writer's
			// default.
			programType = ProgramType.MS;
			idList = new List<int>();
			foreach (XmlElement currentElement in element)
			{
				switch (currentElement.Name)
				{
					case "MSSiteId":
					case "MsDomainId":
					case "GroupId":
						int newId;
						// Text that is not an int, e.g. "abc" or an empty element, is skipped, and
						// continue moves on to the next child.
						if (!int.TryParse(currentElement.InnerText, out newId))
						{
							continue;
						}
						idList.Add(newId);
						break;
					case "ProgramType":
						// If ProgramType appears more than once, the last one wins.
						programType = ProgramTypeConvertor.ToEnum(currentElement.InnerText);
						break;
				}
			}
		}

		public static Message CreateCreateGroupMessage(string serverId, string messageId, Group group)
		{
			// A null site id means CreateCreateGroupMessage writes no MSSiteId element.
			return CreateCreateGroupMessage(serverId, messageId, CreateGroupTag, group, default(int?));
		}

		public static Message CreateCreateAndAddGroupMessage(string serverId, string messageId, Group group, int? msSiteId)
		{
			return CreateCreateGroupMessage(serverId, messageId, CreateAndAddGroupTag, group, msSiteId);
		}

		/// <summary>
		/// Creates the answer message for CreateGroup and CreateAndAddGroup
		/// </summary>
		public static Message CreateCreateGroupAnswer(string serverId, string messageId, List<Group> groupList)
		{
			// Shares the list-answer builder, so the XML has the same shape as a GetGroups answer
			// and differs only in its tag.
			return CreateGetGroupsAnswer(serverId, messageId, groupList, CreateGroupTag);
		}

		public static Message CreateCreateAndAddGroupAnswer(string serverId, string messageId, List<Group> groupList)
		{
			return CreateGetGroupsAnswer(serverId, messageId, groupList, CreateAndAddGroupTag);
		}

		/// <summary>
		/// Every Group child that deserializes is collected, and ones that give null are dropped.
		/// msSiteId stays null when MSSiteId is absent or unparsable; if it appears more than once,
		/// the last valid one wins.
		/// </summary>
		public static void GetCreateGroupData(XmlElement element, out List<Group> groupList, out int? msSiteId)
		{
			msSiteId = default(int?);
			groupList = new List<Group>();
			foreach (XmlElement currentElement in element)
			{
				switch (currentElement.Name)
				{
					case "Group":
						var group = Group.DeSerializeObject(currentElement);
						if (group != null)
						{
							groupList.Add(group);
						}
						break;
					case "MSSiteId":
						int msSiteIdValue;
						if (int.TryParse(currentElement.InnerText, out msSiteIdValue))
						{
							msSiteId = msSiteIdValue;
						}
						break;
				}
			}
		}

		public static Message CreateDeleteGroupMessage(string serverId, string messageId, IList<int> groupIdList)
		{
			// Writes one GroupId element per id, like CreateGetGroupsMessage but with no
			// ProgramType element.
			XmlElement stuffElement = Message.CreateMessageElement(serverId, messageId, DeleteGroupTag);
			// ReSharper disable once PossibleNullReferenceException !! OK. We just created Message...
			XmlDocument document = stuffElement.OwnerDocument;
			if (groupIdList != null)
			{
				foreach (var groupId in groupIdList)
				{
					XmlElement groupIdElement = document.CreateElement("GroupId");
					groupIdElement.InnerText = groupId.ToString();
					stuffElement.AppendChild(groupIdElement);
				}
			}

			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateDeleteGroupAnswer(string serverId, string messageId)
		{
			// Deleting sends back only the standard answer, with no group data.
			return Message.CreateStandardAnswer(serverId, messageId);
		}

		/// <summary>
		/// Children with other names and GroupId text that isn't an int are ignored, so malformed
		/// input yields a shorter or empty list rather than an error.
		/// </summary>
		public static void GetDeleteGroupData(XmlElement element, out List<int> groupIdList)
		{
			groupIdList = new List<int>();
			foreach (XmlElement currentElement in element)
			{
				int newId;
				if (currentElement.Name == "GroupId" && int.TryParse(currentElement.InnerText, out newId))
				{
					groupIdList.Add(newId);
				}
			}
		}

		public static Message CreateUpdateGroupMessage(string serverId, string messageId, Group group)
		{
			return CreateUpdateGroupMessage(serverId, messageId, UpdateGroupTag, group);
		}

		public static Message CreateUpdateGroupAnswer(string serverId, string messageId, List<Group> groupList)
		{
			return CreateGetGroupsAnswer(serverId, messageId, groupList, UpdateGroupTag);
		}

		public static void GetUpdateGroupData(XmlElement element, out List<Group> groupList)
		{
			groupList = new List<Group>();
			// The name match is case sensitive, and Cast throws if a child node is not an element.
			foreach (var groupElement in element.Cast<XmlElement>().Where(e => e.Name.Equals("Group")))
			{
				var group = Group.DeSerializeObject(groupElement);
				if (group != null)
				{
					groupList.Add(group);
				}
			}
		}

		public static Message CreateGetAvailableGroupsMessage(string serverId, string messageId, int siteId, ProgramType programType)
		{
			// The single site id is written as SiteId; the by-MS-site variant below writes
			// MSSiteId instead.
			return CreateGetGroupsMessage(serverId, messageId, GetAvailableGroupsTag, "SiteId", new List<int> { siteId }, programType);
		}

		public static Message CreateGetAvailableGroupsByMsSiteIdMessage(string serverId, string messageId, int msSiteId, ProgramType programType)
		{
			return CreateGetGroupsMessage(serverId, messageId, GetAvailableGroupsByMsSiteIdTag, "MSSiteId", new List<int> { msSiteId }, programType);
		}

		public static Message CreateGetAvailableGroupsAnswer(string serverId, string messageId, List<Group> groupList)
		{
			return CreateGetGroupsAnswer(serverId, messageId, groupList, GetAvailableGroupsTag);
		}

		public static Message CreateGetAvailableGroupsByMsSiteIdAnswer(string serverId, string messageId, List<Group> groupList)
		{
			return CreateGetGroupsAnswer(serverId, messageId, groupList, GetAvailableGroupsByMsSiteIdTag);
		}

		/// <summary>
		/// One reader serves both available-groups requests, since it accepts SiteId or MSSiteId.
		/// siteId stays 0 when no valid id is present, and if several appear, the last valid one
		/// wins.
		/// </summary>
		public static void GetGetAvailableGroupsData(XmlElement element, out int siteId, out ProgramType programType)
		{
			siteId = 0;
			programType = ProgramType.MS;
			foreach (XmlElement currentElement in element)
			{
				switch (currentElement.Name)
				{
					case "MSSiteId":
					case "SiteId":
						int newId;
						if (!int.TryParse(currentElement.InnerText, out newId))
						{
							continue;
						}
						siteId = newId;
						break;
					case "ProgramType":
						programType = ProgramTypeConvertor.ToEnum(currentElement.InnerText);
						break;
				}
			}
		}

		public static Message CreateAddGroupsToSiteMessage(string serverId, string messageId, int siteId, List<int> groupIds)
		{
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, AddGroupsToSiteTag);
			// ReSharper disable once PossibleNullReferenceException
			XmlDocument document = messageElement.OwnerDocument;
			// Passing false tags the id as SiteId; the ByMsSiteIds builders pass true to get
			// MSSiteId.
			CreateSiteGroupsData(messageElement, siteId, groupIds, false);
			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateAddGroupsToSiteByMsSiteIdsMessage(string serverId, string messageId, int msSiteId, List<int> groupIds)
		{
			// message replace intern site id to msSiteId because of caller needs it
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, AddGroupsToSiteByMsSiteIdsTag);
			// ReSharper disable once PossibleNullReferenceException
			XmlDocument document = messageElement.OwnerDocument;
			CreateSiteGroupsData(messageElement, msSiteId, groupIds, true);
			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateAddGroupsToSiteAnswer(string serverId, string messageId)
		{
			return Message.CreateStandardAnswer(serverId, messageId);
		}

		public static void GetAddGroupsToSiteData(XmlElement element, out int siteId, out List<int> groupIds)
		{
			// message fetch msSiteId instead of intern site id because of caller needs it
			GetSiteGroupsData(element, out siteId, out groupIds);
		}

		public static Message CreateRemoveGroupsFromSiteMessage(string serverId, string messageId, int siteId, List<int> groupIds)
		{
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, RemoveGroupsFromSiteTag);
			// ReSharper disable once PossibleNullReferenceException
			XmlDocument document = messageElement.OwnerDocument;
			CreateSiteGroupsData(messageElement, siteId, groupIds, false);
			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateRemoveGroupsFromSiteByMsSiteIdsMessage(string serverId, string messageId, int msSiteId, List<int> groupIds)
		{
			// message replace intern site id to msSiteId because of caller needs it
			XmlElement messageElement = Message.CreateMessageElement(serverId, messageId, RemoveGroupsFromSiteByMsSiteIdsTag);
			// ReSharper disable once PossibleNullReferenceException
			XmlDocument document = messageElement.OwnerDocument;
			CreateSiteGroupsData(messageElement, msSiteId, groupIds, true);
			return new Message(serverId, messageId, document.InnerXml);
		}

		public static Message CreateRemoveGroupsFromSiteAnswer(string serverId, string messageId)
		{
			return Message.CreateStandardAnswer(serverId, messageId);
		}

		public static void GetRemoveGroupsFromSiteData(XmlElement element, out int siteId, out List<int> groupIds)
		{
			// message fetch msSiteId instead of intern site id because of caller needs it
			GetSiteGroupsData(element, out siteId, out groupIds);
		}

		/// <summary>
		/// Writes the serialized group first and then, only when a site id is given, an MSSiteId
		/// element. A group whose serialization returns null leaves the message without a Group
		/// element.
		/// </summary>
		private static Message CreateCreateGroupMessage(string serverId, string messageId, string messageName, Group group, int? msSiteId)
		{
			XmlElement newsGroupElement = Message.CreateMessageElement(serverId, messageId, messageName);
			// ReSharper disable once PossibleNullReferenceException !! OK. We just created Message...
			XmlDocument document = newsGroupElement.OwnerDocument;
			XmlElement groupElement = group.SerializeObject(document);
			if (groupElement != null)
			{
				newsGroupElement.AppendChild(groupElement);
			}
			if (msSiteId.HasValue)
			{
				XmlElement msSiteIdElement = document.CreateElement("MSSiteId");
				msSiteIdElement.InnerText = msSiteId.Value.ToString();
				newsGroupElement.AppendChild(msSiteIdElement);
			}

			return new Message(serverId, messageId, document.InnerXml);
		}

		/// <summary>
		/// Each id becomes its own child named idName, followed by a ProgramType element that is
		/// always added. For example, ids {4, 7} with idName GroupId give
		/// &lt;GroupId&gt;4&lt;/GroupId&gt;&lt;GroupId&gt;7&lt;/GroupId&gt;&lt;ProgramType&gt;…&lt;/ProgramType&gt;.
		/// </summary>
		private static Message CreateGetGroupsMessage(string serverId, string messageId, string messageName, string idName, IEnumerable<int> groupIdList, ProgramType programType = ProgramType.MS)
		{
			XmlElement stuffElement = Message.CreateMessageElement(serverId, messageId, messageName);
			// ReSharper disable once PossibleNullReferenceException !! OK. We just created Message...
			XmlDocument document = stuffElement.OwnerDocument;
			if (groupIdList != null)
			{
				foreach (var groupId in groupIdList)
				{
					XmlElement groupIdElement = document.CreateElement(idName);
					groupIdElement.InnerText = groupId.ToString();
					stuffElement.AppendChild(groupIdElement);
				}
			}

			XmlElement programTypeElement = document.CreateElement("ProgramType");
			programTypeElement.InnerText = ProgramTypeConvertor.ToString(programType);
			stuffElement.AppendChild(programTypeElement);

			return new Message(serverId, messageId, document.InnerXml);
		}

		/// <summary>
		/// The same serializer used for reading is used for writing, so answers round-trip through
		/// GetGroupData.
		/// </summary>
		private static Message CreateGetGroupsAnswer(string serverId, string messageId, IList<Group> groupList, string messageName)
		{
			return MessageLibraryHelperClass.CreateItemListAnswer(serverId, messageId, groupList, messageName, GroupSerializer);
		}

		private static Message CreateUpdateGroupMessage(string serverId, string messageId, string messageName, Group group)
		{
			XmlElement stuffElement = Message.CreateMessageElement(serverId, messageId, messageName);
			// ReSharper disable once PossibleNullReferenceException !! OK. We just created Message...
			XmlDocument document = stuffElement.OwnerDocument;
			// A group whose serialization returns null leaves an update message with no Group
			// element, which GetUpdateGroupData reads as an empty list.
			XmlElement groupElement = group.SerializeObject(document);
			if (groupElement != null)
			{
				stuffElement.AppendChild(groupElement);
			}
			return new Message(serverId, messageId, document.InnerXml);
		}

		/// <summary>
		/// Writes the site id element first and then a GroupIdList wrapper holding one GroupId per
		/// id. A null groupIds omits the wrapper, while an empty list writes an empty wrapper;
		/// GetSiteGroupsData returns an empty list for both.
		/// </summary>
		private static void CreateSiteGroupsData(XmlNode commandElement, int siteId, IEnumerable<int> groupIds, bool isMsSiteId)
		{
			XmlDocument document = commandElement.OwnerDocument;
			// ReSharper disable once PossibleNullReferenceException
			var siteIdTag = isMsSiteId ? "MSSiteId" : "SiteId";
			XmlElement siteIdElement = document.CreateElement(siteIdTag);
			siteIdElement.InnerText = siteId.ToString();
			commandElement.AppendChild(siteIdElement);
			if (groupIds == null)
			{
				return;
			}

			XmlElement groupIdListElement = document.CreateElement(TagLibrary.GroupIdListTag);
			commandElement.AppendChild(groupIdListElement);
			foreach (int groupId in groupIds)
			{
				XmlElement groupIdElement = document.CreateElement("GroupId");
				groupIdElement.InnerText = groupId.ToString();
				groupIdListElement.AppendChild(groupIdElement);
			}
		}

		/// <summary>
		/// Shared by the add and remove readers and accepts either site id tag. It uses
		/// XmlConvert.ToInt32, which throws on non-numeric text, unlike the TryParse-based readers
		/// above.
		/// </summary>
		private static void GetSiteGroupsData(XmlElement element, out int siteId, out List<int> groupIds)
		{
			siteId = 0;
			groupIds = new List<int>();
			foreach (XmlElement currentElement in element)
			{
				if (currentElement.Name == "SiteId" || currentElement.Name == "MSSiteId")
				{
					int id = XmlConvert.ToInt32(currentElement.InnerText);
					// A negative site id is ignored, so siteId keeps 0 or an earlier valid value;
					// e.g. "-3" alone leaves 0.
					if (id >= 0)
					{
						siteId = id;
					}
				}
				if (currentElement.Name == TagLibrary.GroupIdListTag)
				{
					// Every element child of the list is parsed, whatever its name, and negative
					// ids are dropped; e.g. 5, -1, 9 gives [5, 9].
					groupIds.AddRange(currentElement.Cast<XmlElement>().Select(groupIdElement => XmlConvert.ToInt32(groupIdElement.InnerText)).Where(id => id >= 0));
				}
			}
		}
	}
}
