/*
 * Builds the request that asks for GisInformationObjects of one OutputType, optionally narrowed to
 * a list of kind ids. It also builds the answer that carries the matching objects and parses the
 * request back on the receiving side. The request body holds an optional wrapper of <KindId>
 * elements followed by a <Kind> element whose text comes from OutputTypeConverter. The parser maps
 * those same names back to values.
 */
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel;
using Cylerio.ASE.DataModel.Communication;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries
{
    public class GisInformationObjectMessageLibrary
    {
        public const string GetGisInformationObjectListByKindTag = "GetGisInformationObjectListByKind";

        /// <summary>
        /// A null kindIds list leaves out the wrapper element entirely, while an empty list writes
        /// an empty wrapper; the parser treats both as no ids. Kind is written after the ids in
        /// every case.
        /// </summary>
        public static Message CreateGetGisInformationObjectListByKindMessage(string serverId, string messageId, OutputType kind, List<int> kindIds)
        {
            var stringWriter = new StringWriter();
            var xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                Message.CreateMessageHeader(serverId, messageId, GetGisInformationObjectListByKindTag, ref xmlWriter);
                if (kindIds != null)
                {
                    xmlWriter.WriteStartElement(TagLibrary.KindIdsTag);
                    foreach (var kindId in kindIds)
                    {
                        xmlWriter.WriteElementString("KindId", kindId.ToString());
                    }

                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteElementString("Kind", OutputTypeConverter.OutputTypeToString(kind));
                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }

        /// <summary>
        /// Uses the plain answer header, without result or error list; a null collection gives an
        /// answer with the header only.
        /// </summary>
        public static Message CreateGetGisInformationObjectListByKindAnswer(String serverId, String messageId, IList<GisInformationObject> gisInformationObjects)
        {
            StringWriter stringWriter = new StringWriter();
            XmlWriter xmlWriter = Message.CreateXmlWriter(stringWriter);
            if (xmlWriter != null)
            {
                StandardAnswerMessage.CreateAnswerHeader(serverId, messageId, GetGisInformationObjectListByKindTag, ref xmlWriter);
                if (gisInformationObjects != null)
                {
                    foreach (var gisInformationObject in gisInformationObjects)
                    {
                        gisInformationObject.SerializeObject(xmlWriter);
                    }
                }

                Message.CloseMessageHeader(ref xmlWriter);
                xmlWriter.Close();
            }


            return new Message(serverId, messageId, stringWriter.ToString());
        }


        /// <summary>
        /// Remembers the name of the latest start element and interprets the next text node by it.
        /// So &lt;KindId&gt;3&lt;/KindId&gt;&lt;KindId&gt;7&lt;/KindId&gt; yields [3, 7] whatever
        /// the wrapper is called. Without a Kind text, kind stays OutputType.Kommune; with several,
        /// the last wins. Only Text nodes are read, so values inside CDATA are ignored. A bad value
        /// is logged and skipped, but exceptions from Read itself are not caught and reach the
        /// caller.
        /// </summary>
        public static void GetGetGisInformationObjectListByKindData(XmlReader reader, out OutputType kind, out List<int> kindIds)
        {
            kindIds = new List<int>();
            kind = OutputType.Kommune;
            string element = null;

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        element = reader.Name;
                    }
                    else
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            if (element == "KindId")
                            {
                                var id = XmlConvert.ToInt32(reader.Value);
                                kindIds.Add(id);
                            }
                            if (element == "Kind")
                            {
                                kind = OutputTypeConverter.StringToOutputType(reader.Value);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }
        }
    }
}
