/*
 * Builds and parses the XML bodies of smartphone-related messages, pairing a Create method that
 * writes a request or answer with a Get method that reads the matching request back into out
 * parameters or objects. Hand-written builders all follow one order: open an XmlWriter over a
 * StringWriter, write the header with the message tag, write the body, close the header, close the
 * writer, then wrap the collected text in a Message. Hand-written parsers walk the reader node by
 * node, remember the name of the last element opened, and route each text node by that name;
 * nested Smartphone and location elements are handed to their own Deserialize methods. Push
 * notifications and the generic CreateMessage and GetMessageData pair use XmlSerializer instead.
 * Answers that return smartphones share one private builder that writes a standard answer header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Alerts;
using Cylerio.ASE.DataModel.Communication;
using Message = Cylerio.ASE.DataModel.Communication.Message;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public class SmartphoneMessageLibrary
    {
        /// <summary>
        /// Public tags name messages in the header and let other code match incoming messages;
        /// SmartphoneAppUniqueNameTag is also written and read as a body element name.
        /// </summary>
        public const string AddSmartphoneToGroupTag = "AddSmartphoneToGroup";
        public const string UpdateSmartphoneToSiteTag = "UpdateSmartphoneToSite";
        public const string AddSmartphoneListToGroupsTag = "AddSmartphoneListToGroups";
        public const string RemoveSmartphoneListFromGroupTag = "RemoveSmartphoneListFromGroup";
        public const string DeleteSmartphoneTag = "DeleteSmartphone";
        public const string UpdateSmartphoneGisInformationTag = "UpdateSmartphoneGISInformation";
        public const string UpdateSmartphoneTag = "UpdateSmartphone";
        public const string GetSmartphoneListByGroupIdListTag = "GetSmartphoneListByGroupIdList";
        public const string SmartphoneAppUniqueNameTag = "SmartphoneAppUniqueName";
        public const string CreateSmartphoneTag = "CreateSmartphone";
        public const string GetSmartphoneTag = "GetSmartphone";
        public const string AddSiteSmartphoneListTag = "AddSiteSmartphoneList";
        public const string AddGroupSmartphoneListTag = "AddGroupSmartphoneList";
        public const string SendPushNotificationTag = "SendPushNotification";
        public const string GetSmartphoneListBySmartphoneAppTag = "GetSmartphoneListBySmartphoneApp";
        public const string GetSmartphoneCountByAppTag = "GetSmartphoneCountByApp";
        public const string DeleteSmartphoneListTag = "DeleteSmartphoneList";
        /// <summary>
        /// These element names are used only inside this class, so builder and parser here must
        /// agree on them.
        /// </summary>
        private const string LocationsTag = "Locations";
        private const string SmartphoneSortTypeTag = "SmartphoneSortType";
        private const string IsAscendingTag = "IsAscending";

        public static Message CreateCreateSmartphoneAnswer(string serverId, string messageId, Smartphone smartphone)
        {
            // The single smartphone is wrapped in a one-item list so the shared list builder can
            // write it; a null smartphone is skipped there, which leaves an answer with a header
            // and no Smartphone element.
            return CreateReturnSmartphoneListAnswer(serverId, messageId, new List<Smartphone>(){smartphone}, CreateSmartphoneTag);
        }


        /// <summary>
        /// Writes the group ids inside a group-id-list element, then each non-null smartphone
        /// inside a SmartphoneList element, in that order. Both lists must be non-null, because
        /// each is enumerated without a check.
        /// </summary>
        public static Message CreateAddSmartphoneListToGroupsMessage(string serverId, string messageId, List<Smartphone> smartphoneList, List<int> groupIdList)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            // If no writer could be created, nothing is written, and the Message below is built
            // from the StringWriter's contents, which then hold no XML.
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, AddSmartphoneListToGroupsTag, ref xmlWriter);

                xmlWriter.WriteStartElement(TagLibrary.GroupIdListTag);
                foreach (var groupId in groupIdList)
                {
                    xmlWriter.WriteElementString("GroupId", groupId.ToString());
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("SmartphoneList");
                foreach (var smartphone in smartphoneList)
                {
                    if (smartphone != null)
                    {
                        smartphone.SerializeObject(xmlWriter);
                    }
                }
                xmlWriter.WriteEndElement();

                // Closing the header before closing the writer ends the open root elements, so the
                // text taken from the StringWriter is complete.
                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Both out lists are created before any reading, so callers get lists, possibly empty,
        /// even when parsing fails part way. Group ids are found by the GroupId element name alone,
        /// whatever wrapper surrounds them, so a GroupId at any depth outside a Smartphone is
        /// collected.
        /// </summary>
        public static void GetAddSmartphoneListToGroupsData(XmlReader xmlReader, out List<int> groupIdList, out List<Smartphone> smartphoneList)
        {
            smartphoneList = new List<Smartphone>();
            groupIdList = new List<int>();

            try
            {
                string lastTag = null;

                // The inner try logs a failure on one node and moves to the next, so a bad GroupId
                // such as "abc" is dropped while later ids are still read; the outer try only
                // catches failures of Read itself, which end the parse.
                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    // lastTag keeps this name until the next element starts; end
                                    // elements don't clear it, so text is always judged by the
                                    // most recently opened element.
                                    lastTag = xmlReader.Name;

                                    if (lastTag == "Smartphone")
                                    {
                                        // Smartphone.Deserialize reads the element through a
                                        // subtree reader, which moves this reader along with it,
                                        // so the Smartphone's own child elements are not routed
                                        // through this switch.
                                        var smartphone = Smartphone.Deserialize(xmlReader.ReadSubtree());
                                        if (smartphone != null)
                                        {
                                            smartphoneList.Add(smartphone);
                                        }
                                    }
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    if (lastTag == "GroupId")
                                    {
                                        // XmlConvert.ToInt32 accepts only the invariant integer
                                        // format; "12" gives 12, while "12.0" or an empty value
                                        // throws and is logged by the inner catch.
                                        var id = XmlConvert.ToInt32(xmlReader.Value);

                                        groupIdList.Add(id);
                                    }

                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Returns the given smartphones under this message's tag; nulls in the list are dropped by
        /// the shared builder.
        /// </summary>
        public static Message CreateAddSmartphoneListToGroupsAnswer(string serverId, string messageId, List<Smartphone> smartphones)
        {
            return CreateReturnSmartphoneListAnswer(serverId, messageId, smartphones, AddSmartphoneListToGroupsTag);
        }

        /// <summary>
        /// The smartphone and the app name are optional and are left out when null or empty; the
        /// group list is always written and so must be non-null. The group ids sit under
        /// GroupListTag, and the parser finds them by the GroupId element name, not by the wrapper.
        /// </summary>
        public static Message CreateAddSmartphoneToGroupMessage(string serverId, string messageId, Smartphone smartphone, string smartphoneUniqueAppName, List<int> groupIdList)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, AddSmartphoneToGroupTag, ref xmlWriter);

                if (smartphone != null)
                {
                    smartphone.SerializeObject(xmlWriter);
                }

                if (!string.IsNullOrEmpty(smartphoneUniqueAppName))
                {
                    xmlWriter.WriteElementString(SmartphoneAppUniqueNameTag, smartphoneUniqueAppName);
                }

                xmlWriter.WriteStartElement(TagLibrary.GroupListTag);
                foreach (var groupId in groupIdList)
                {
                    xmlWriter.WriteElementString("GroupId", groupId.ToString());
                }
                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Outputs start as null, null and an empty list, so any part missing from the message
        /// keeps that value. If more than one Smartphone element appears, the last one read wins.
        /// </summary>
        public static void GetAddSmartphoneToGroupData(XmlReader xmlReader, out Smartphone smartphone, out string smartphoneUniqueAppName, out List<int> groupIdList)
        {
            smartphone = null;
            smartphoneUniqueAppName = null;
            groupIdList = new List<int>();

            try
            {
                string lastTag = null;

                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    lastTag = xmlReader.Name;

                                    if (lastTag == "Smartphone")
                                    {
                                        smartphone = Smartphone.Deserialize(xmlReader.ReadSubtree());
                                    }
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    // The app name is compared before GroupId, but only one can
                                    // match since lastTag holds a single element name.
                                    if (lastTag == SmartphoneAppUniqueNameTag)
                                    {
                                        smartphoneUniqueAppName = xmlReader.Value;
                                    }
                                    else if (lastTag == "GroupId")
                                    {
                                        var id = XmlConvert.ToInt32(xmlReader.Value);

                                        groupIdList.Add(id);
                                    }
                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Same one-item wrapping as the create answer, under the AddSmartphoneToGroup tag.
        /// </summary>
        public static Message CreateAddSmartphoneToGroupAnswer(string serverId, string messageId, Smartphone smartphone)
        {
            return CreateReturnSmartphoneListAnswer(serverId, messageId, new List<Smartphone>() { smartphone }, AddSmartphoneToGroupTag);
        }

        /// <summary>
        /// Unlike the add-to-group builder, the app name element is written even when the name is
        /// null or empty. Each site is written as a Site element holding MSSiteId from the pair's
        /// key and ProgramType from the enum's ToString; msSiteIdList and its Sites must be
        /// non-null.
        /// </summary>
        public static Message CreateUpdateSmartphoneToSiteMessage(string serverId, string messageId, Smartphone smartphone, string smartphoneUniqueAppName, SiteList msSiteIdList)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, UpdateSmartphoneToSiteTag, ref xmlWriter);

                if (smartphone != null)
                {
                    smartphone.SerializeObject(xmlWriter);
                }

                xmlWriter.WriteElementString(SmartphoneAppUniqueNameTag, smartphoneUniqueAppName);

                xmlWriter.WriteStartElement("SiteList");
                foreach (var msSiteId in msSiteIdList.Sites)
                {
                    xmlWriter.WriteStartElement("Site");
                    xmlWriter.WriteElementString("MSSiteId", msSiteId.Key.ToString());
                    xmlWriter.WriteElementString("ProgramType", msSiteId.Value.ToString());
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Site values are gathered into two locals and committed as a pair when a Site end element
        /// is seen, so the pairing depends on that end element being reported.
        /// </summary>
        public static void GetUpdateSmartphoneToSiteData(XmlReader xmlReader, out Smartphone smartphone, out string smartphoneUniqueAppName, out SiteList msSiteIdList)
        {
            smartphone = null;
            smartphoneUniqueAppName = null;
            msSiteIdList = new SiteList();
            // These locals are not reset after each Site, so a later Site that lacks a field
            // reuses the earlier value: Site(5, A) followed by a Site with only MSSiteId 7 yields
            // pairs (5, A) and (7, A).
            var msSiteId = 0;
            // Zero is the enum's default value, used for a Site read before any ProgramType text
            // appears.
            ProgramType programType = 0;

            try
            {
                string lastTag = null;

                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    lastTag = xmlReader.Name;

                                    if (lastTag == "Smartphone")
                                    {
                                        smartphone = Smartphone.Deserialize(xmlReader.ReadSubtree());
                                    }
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    switch (lastTag)
                                    {
                                        case SmartphoneAppUniqueNameTag:
                                            smartphoneUniqueAppName = xmlReader.Value;
                                            break;
                                        case "MSSiteId":
                                            msSiteId = XmlConvert.ToInt32(xmlReader.Value);
                                            break;
                                        case "ProgramType":
                                            // The writer stores the enum's ToString form, so
                                            // ProgramTypeConvertor.ToEnum has to turn that form
                                            // back into the value for the pair to survive a round
                                            // trip.
                                            programType = ProgramTypeConvertor.ToEnum(xmlReader.Value);
                                            break;
                                    }

                                    break;
                                }
                            case XmlNodeType.EndElement:
                                {
                                    // An empty element written as <Site/> produces no EndElement
                                    // node in XmlReader, so such a site adds no pair.
                                    if (xmlReader.Name == "Site")
                                    {
                                        msSiteIdList.Sites.Add(new KeyValuePair<int, ProgramType>(msSiteId, programType));
                                    }

                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Wraps the single smartphone in a list for the shared answer builder under the
        /// UpdateSmartphoneToSite tag.
        /// </summary>
        public static Message CreateUpdateSmartphoneToSiteAnswer(string serverId, string messageId, Smartphone smartphone)
        {
            return CreateReturnSmartphoneListAnswer(serverId, messageId, new List<Smartphone>() { smartphone }, UpdateSmartphoneToSiteTag);
        }

        /// <summary>
        /// The body holds only the UniqueIdentifier element beneath the header.
        /// </summary>
        public static Message CreateDeleteSmartphoneMessage(string serverId, string messageId, string uniqueIdentifier)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, DeleteSmartphoneTag, ref xmlWriter);

                xmlWriter.WriteElementString("UniqueIdentifier", uniqueIdentifier);

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// uniqueIdentifier stays null if no UniqueIdentifier text is found; if several appear, the
        /// last one is kept.
        /// </summary>
        public static void GetDeleteSmartphoneData(XmlReader xmlReader, out string uniqueIdentifier)
        {
            uniqueIdentifier = null;

            try
            {
                string lastTag = null;

                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    lastTag = xmlReader.Name;
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    switch (lastTag)
                                    {
                                        case "UniqueIdentifier":
                                            uniqueIdentifier = xmlReader.Value;
                                            break;
                                    }

                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// GroupId is written directly under the header, and each smartphone id as a SmartphoneId
        /// element inside SmartphoneList; the id list must be non-null.
        /// </summary>
        public static Message CreateRemoveSmartphoneListFromGroupMessage(string serverId, string messageId, List<int> smartphoneIdList, int groupId)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, RemoveSmartphoneListFromGroupTag, ref xmlWriter);

                xmlWriter.WriteElementString("GroupId", groupId.ToString()); 

                xmlWriter.WriteStartElement("SmartphoneList");
                foreach (var smartphoneId in smartphoneIdList)
                {
                    xmlWriter.WriteElementString("SmartphoneId", smartphoneId.ToString());
                }
                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// groupId defaults to 0 when the message has no GroupId, so a caller can't tell a missing
        /// group from a group whose id is 0.
        /// </summary>
        public static void GetRemoveSmartphoneListFromGroupData(XmlReader xmlReader, out List<int> smartphoneIdList, out int groupId)
        {
            groupId = 0;
            smartphoneIdList = new List<int>();

            try
            {
                string lastTag = null;

                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    lastTag = xmlReader.Name;
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    // A null lastTag means text came before any element; the check
                                    // lets that text fall through without a match.
                                    if (lastTag != null)
                                        switch (lastTag)
                                        {
                                            case "SmartphoneId":
                                                var id = XmlConvert.ToInt32(xmlReader.Value);

                                                smartphoneIdList.Add(id);
                                                break;
                                            case "GroupId":
                                                groupId = XmlConvert.ToInt32(xmlReader.Value);
                                                break;
                                        }

                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Writes at most one smartphone, omitted when null, yet the parser below returns a list so
        /// it can accept any number.
        /// </summary>
        public static Message CreateUpdateSmartphoneMessage(string serverId, string messageId, Smartphone smartphone)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, UpdateSmartphoneTag, ref xmlWriter);

                if (smartphone != null)
                {
                    smartphone.SerializeObject(xmlWriter);
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Only Smartphone elements are looked at, so header text and other elements are skipped
        /// without tracking the last tag. For two Smartphone elements the list gets both, in
        /// document order, minus any that Deserialize returns as null.
        /// </summary>
        public static void GetUpdateSmartphoneData(XmlReader xmlReader, out List<Smartphone> smartphoneList)
        {
            smartphoneList = new List<Smartphone>();

            try
            {
                while (xmlReader.Read())
                {
                    try
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "Smartphone")
                        {
                            var smartphone = Smartphone.Deserialize(xmlReader.ReadSubtree());
                            if (smartphone != null)
                            {
                                smartphoneList.Add(smartphone);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Locations are written inside a Locations element after the identifier; locationList and
        /// its GisInformationObjects must be non-null.
        /// </summary>
        public static Message CreateUpdateSmartphoneGisInformationMessage(string serverId, string messageId, string uniqueIdentifier, LocationList locationList)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, UpdateSmartphoneGisInformationTag, ref xmlWriter);

                xmlWriter.WriteElementString("UniqueIdentifier", uniqueIdentifier);

                xmlWriter.WriteStartElement(LocationsTag);
                foreach (var information in locationList.GisInformationObjects)
                {
                    information.SerializeObject(xmlWriter);
                }
                xmlWriter.WriteEndElement();

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// The answer writes each location straight under the ordinary message header, with no
        /// Locations wrapper, and doesn't filter null entries.
        /// </summary>
        public static Message CreateUpdateSmartphoneGisInformationAnswer(string serverId, string messageId, List<GisInformationObject> gisInformationObjects)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, UpdateSmartphoneGisInformationTag, ref xmlWriter);

                foreach (var information in gisInformationObjects)
                {
                    information.SerializeObject(xmlWriter);
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Locations are matched by the GisInformation element name wherever it appears, so the
        /// parser reads both the wrapped request form and the unwrapped answer form. The out list
        /// starts empty, so it is never null for the caller.
        /// </summary>
        public static void GetUpdateSmartphoneGisInformationData(XmlReader xmlReader, out string uniqueIdentifier, out LocationList locationList)
        {
            uniqueIdentifier = null;
            locationList = new LocationList();

            try
            {
                string lastTag = null;

                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                {
                                    lastTag = xmlReader.Name;

                                    if (lastTag == TagLibrary.GisInformationTag)
                                    {
                                        // Every deserialized location is marked as Smartphone output,
                                        // whatever kind the sender had set.
                                        var gisInformationObject = GisInformationObject.Deserialize(xmlReader.ReadSubtree());
                                        // Kind is set without a null check; if Deserialize gives
                                        // no object, the exception is caught by the per-node
                                        // handler, logged, and that location is dropped.
                                        gisInformationObject.Kind = OutputType.Smartphone;
                                        locationList.GisInformationObjects.Add(gisInformationObject);
                                    }
                                    break;
                                }
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                {
                                    switch (lastTag)
                                    {
                                        case "UniqueIdentifier":
                                            uniqueIdentifier = xmlReader.Value;
                                            break;
                                    }

                                    break;
                                }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.LogException(e);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Group ids are written straight under the header with no wrapper, and a null list writes
        /// none. StartIndex and Count are written only when they have a value, letting the reader
        /// tell "not given" from 0; sort type and direction are always written.
        /// </summary>
        public static Message CreateGetSmartphoneListByGroupIdListMessage(string serverId, string messageId, IList<int> groupIdList, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, GetSmartphoneListByGroupIdListTag, ref xmlWriter);

                if (groupIdList != null)
                {
                    foreach (var groupId in groupIdList)
                    {
                        xmlWriter.WriteElementString("GroupId", groupId.ToString());
                    }
                }

                if (startIndex != null) xmlWriter.WriteElementString(TagLibrary.StartIndexTag, startIndex.ToString());
                if (count != null) xmlWriter.WriteElementString(TagLibrary.CountTag, count.ToString());
                // The sort type goes out as its enum name, which Enum.Parse in the reader turns
                // back into the value.
                xmlWriter.WriteElementString(SmartphoneSortTypeTag, smartphoneSortType.ToString());
                // XmlConvert writes "true" or "false", the form XmlConvert.ToBoolean expects on
                // the reading side.
                xmlWriter.WriteElementString(IsAscendingTag, XmlConvert.ToString(isAscending));

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Uses the answer header overload that carries the result and error list; a null
        /// smartphone list gives a header-only answer, but null items inside a non-null list are
        /// not skipped.
        /// </summary>
        public static Message CreateGetSmartphoneListByGroupIdListAnswer(string serverId, string messageId, AnswerResult answerResult, List<string> errorList, IList<Smartphone> smartphoneList)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetSmartphoneListByGroupIdListTag, answerResult, errorList, ref xmlWriter);

                if (smartphoneList != null)
                {
                    foreach (var smartphone in smartphoneList)
                    {
                        smartphone.SerializeObject(xmlWriter);
                    }
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Defaults match the case where a field is absent: no paging, sorting by LastTimeUpdated,
        /// ascending. For StartIndex "20" and no Count, startIndex becomes 20 and count stays null.
        /// </summary>
        public static void GetGetSmartphoneListByGroupIdListData(XmlReader reader, out List<int> groupIdList, out int? startIndex, out int? count, out SmartphoneSortType smartphoneSortType, out bool isAscending)
        {
            groupIdList = new List<int>();

            string lastTag = null;
            startIndex = null;
            count = null;
            smartphoneSortType = SmartphoneSortType.LastTimeUpdated;
            isAscending = true;

            // There is no outer try here, so an exception from Read itself reaches the caller
            // instead of being logged.
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        lastTag = reader.Name;
                    }
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        if (lastTag == "GroupId")
                        {
                            var id = XmlConvert.ToInt32(reader.Value);

                            groupIdList.Add(id);
                        }

                        if (lastTag == TagLibrary.StartIndexTag)
                        {
                            startIndex = XmlConvert.ToInt32(reader.Value);
                        }

                        if (lastTag == TagLibrary.CountTag)
                        {
                            count = XmlConvert.ToInt32(reader.Value);
                        }

                        if (lastTag == SmartphoneSortTypeTag)
                        {
                            // Enum.Parse is case-sensitive here and also accepts a numeric string;
                            // an unknown name throws, is logged, and leaves the default sort type.
                            smartphoneSortType = (SmartphoneSortType) Enum.Parse(typeof(SmartphoneSortType), reader.Value);
                        }

                        if (lastTag == IsAscendingTag)
                        {
                            isAscending = XmlConvert.ToBoolean(reader.Value);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                }
            }
        }

        /// <summary>
        /// Wraps the single updated smartphone for the shared builder under the UpdateSmartphone
        /// tag.
        /// </summary>
        public static Message CreateUpdateSmartphoneAnswer(string serverId, string messageId, Smartphone smartphone)
        {
            return CreateReturnSmartphoneListAnswer(serverId, messageId, new List<Smartphone>() { smartphone }, UpdateSmartphoneTag);
        }

        /// <summary>
        /// Passes the list straight to the shared builder, which needs it to be non-null and skips
        /// null entries.
        /// </summary>
        public static Message CreateGetSmartphoneAnswer(string serverId, string messageId, List<Smartphone> smartphoneList)
        {
            return CreateReturnSmartphoneListAnswer(serverId, messageId, smartphoneList, GetSmartphoneTag);
        }

        /// <summary>
        /// Builds a SendPushNotificationMessage object and lets XmlSerializer write it, rather than
        /// writing elements by hand as the other builders do.
        /// </summary>
        public static Message CreateSendPushNotificationMessage(string serverId, string messageId, string uniqueIdentifier, string payload, bool sendToProduction)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            namespaces.Add("", "");

            StringWriter stringWriter = new StringWriter();
            using (XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter))
            {
                SendPushNotification sendPushNotification = new SendPushNotification();
                sendPushNotification.UniqueIdentifier = uniqueIdentifier;
                sendPushNotification.Payload = payload;
                sendPushNotification.SendToProduction = sendToProduction;

                SendPushNotificationMessage sendPushNotificationMessage = new SendPushNotificationMessage();
                sendPushNotificationMessage.ServerId = serverId;
                sendPushNotificationMessage.MessageId = messageId;
                sendPushNotificationMessage.SendPushNotification = sendPushNotification;

                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendPushNotificationMessage));
                // The serializer writes the whole document, root element included, so no
                // CreateMessageHeader call is made here; the element layout comes from the
                // SendPushNotificationMessage type.
                xmlSerializer.Serialize(xmlWriter, sendPushNotificationMessage, namespaces);
                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Reads the entire document with XmlSerializer. Nothing here catches errors, so malformed
        /// XML throws InvalidOperationException to the caller, and a root of another type gives
        /// null through the as cast.
        /// </summary>
        public static SendPushNotificationMessage GetSendPushNotificationMessageData(XmlReader xmlReader)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SendPushNotificationMessage));
            return xmlSerializer.Deserialize(xmlReader) as SendPushNotificationMessage;
        }
        
        /// <summary>
        /// Serializes any IMessage type with the same empty-namespace setup as the push builder,
        /// and takes the Message's server and message ids from the object itself.
        /// </summary>
        public static Message CreateMessage<T>(T message) where T : IMessage
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");

            StringWriter stringWriter = new StringWriter();
            using (XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(xmlWriter, message, namespaces);
                xmlWriter.Close();
            }

            return new Message(message.ServerId, message.MessageId, stringWriter.ToString());
        }

        /// <summary>
        /// The class constraint allows the as cast, which yields null when the deserialized object
        /// is not a T; deserialization errors are not caught here.
        /// </summary>
        public static T GetMessageData<T>(XmlReader xmlReader) where T : class
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            return xmlSerializer.Deserialize(xmlReader) as T;
        }
        
        /// <summary>
        /// Shared by every smartphone answer above: writes the short form of the standard answer
        /// header with the given message name, then each non-null smartphone, then closes the
        /// header. The sequence itself must be non-null because it is enumerated directly.
        /// </summary>
        private static Message CreateReturnSmartphoneListAnswer(string serverId, string messageId, IEnumerable<Smartphone> smartphones, string messageName)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);

            if (xmlWriter != null)
            {

                // This overload takes no result or error list, unlike the one used for the
                // group-id-list answer.
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, messageName, ref xmlWriter);

                foreach (var smartphone in smartphones)
                {
                    // Null entries are skipped, so a one-item list holding null produces an answer
                    // with only the header.
                    if (smartphone != null)
                    {
                        smartphone.SerializeObject(xmlWriter);
                    }
                }

                Message.CloseMessageHeader(ref xmlWriter);

                xmlWriter.Close();
            }

            return new Message(serverId, messageId, stringWriter.ToString());
        }
    }
}
