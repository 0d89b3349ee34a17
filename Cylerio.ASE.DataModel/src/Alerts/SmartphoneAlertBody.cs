/*
 * Extends AlertBody with one payload string per smartphone kind, for iPhone and Android. Serialize
 * adds these payloads after the base content. DeserializeSmartphoneAlertBody rebuilds the object
 * from the ESource text, an optional ISource subtree and the two payload elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.ASE.DataModel.Smartphones;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class SmartphoneAlertBody : AlertBody
    {
        /// <summary>
        /// Keyed by SmartphoneKind, so a later payload for the same kind overwrites the earlier
        /// one.
        /// </summary>
        private readonly Dictionary<SmartphoneKind, string> _smartphonePayLoads = new Dictionary<SmartphoneKind, string>();

        public Dictionary<SmartphoneKind, string> SmartphonePayLoads
        {
            get { return _smartphonePayLoads; }
        }

        public SmartphoneAlertBody(string eSource, bool isISource, MessageBodyItem sourceMessageBodyItem) : base(eSource, isISource, sourceMessageBodyItem)
        {
        }

        public SmartphoneAlertBody(string source, MessageBodyItem sourceMessageBodyItem) : base(source, sourceMessageBodyItem)
        {
        }

        public SmartphoneAlertBody()
        {
        }

        public static SmartphoneAlertBody DeserializeSmartphoneAlertBody(XmlReader reader)
        {
            string elementName = null;
            var smartphoneAlertBody = new SmartphoneAlertBody();

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        elementName = reader.Name;
                        // An ISource element sets IsISource, and its subtree is read as the
                        // MessageBodyItem.
                        if (elementName == "ISource")
                        {
                            smartphoneAlertBody.IsISource = true;
                            smartphoneAlertBody.SourceMessageBodyItem = MessageBodyItem.Deserialize(reader.ReadSubtree());
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
                    {
                        // Text is assigned by the last element name started; text under any other
                        // element is skipped.
                        switch (elementName)
                        {
                            case "ESource":
                                smartphoneAlertBody.ESource = reader.Value;
                                break;
                            case "IphonePayload":
                                smartphoneAlertBody.SmartphonePayLoads[SmartphoneKind.Iphone] = reader.Value;
                                break;
                            case "AndroidPayload":
                                smartphoneAlertBody.SmartphonePayLoads[SmartphoneKind.Android] = reader.Value;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }

            return smartphoneAlertBody;
        }

        /// <summary>
        /// The base content is written first, then each payload only when it is non-empty, so a
        /// missing kind leaves no element.
        /// </summary>
        public override void Serialize(ref XmlWriter writer)
        {
            base.Serialize(ref writer);

            string payload;
            _smartphonePayLoads.TryGetValue(SmartphoneKind.Iphone, out payload);

            if (!string.IsNullOrEmpty(payload))
            {
                writer.WriteElementString("IphonePayload", payload);
            }

            // TryGetValue sets payload to null when Android is missing, so the iPhone value cannot
            // carry over into this check.
            _smartphonePayLoads.TryGetValue(SmartphoneKind.Android, out payload);

            if (!string.IsNullOrEmpty(payload))
            {
                writer.WriteElementString("AndroidPayload", payload);
            }
        }
    }
}
