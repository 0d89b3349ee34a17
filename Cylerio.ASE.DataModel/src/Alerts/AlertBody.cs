/*
 * Models an alert body that carries either a plain external source string or an embedded message
 * body item, and round-trips it through XML. Deserialize rebuilds an instance from ISource and
 * ESource elements, and Serialize writes the same element names back. AddImage edits the embedded
 * item's image list, so it needs the embedded item to be present.
 */
using Cylerio.ASE.CommonLibrary;
using System;
using System.Xml;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class AlertBody : IAlertBody
    {
        public String ESource;

        public Boolean IsISource;

        public MessageBodyItem SourceMessageBodyItem;

        public AlertBody(String eSource, Boolean isISource, MessageBodyItem sourceMessageBodyItem)
        {
            this.ESource = eSource;
            this.IsISource = isISource;
            this.SourceMessageBodyItem = sourceMessageBodyItem;
        }

        /// <summary>
        /// Picks one form from the item: with a null item, only eSource is stored and the flag is
        /// false; otherwise eSource is ignored and the flag is true.
        /// </summary>
        public AlertBody(String eSource, MessageBodyItem sourceMessageBodyItem)
        {
            if (sourceMessageBodyItem == null)
            {
                this.ESource = eSource;
                this.IsISource = false;
            }
            else
            {
                this.IsISource = true;
                this.SourceMessageBodyItem = sourceMessageBodyItem;
            }
        }

        public AlertBody()
        {

        }

        /// <summary>
        /// Expects SourceMessageBodyItem to be set. The source is trimmed first, then an image with
        /// the same id has its source replaced, or a new image is appended; both paths return true.
        /// </summary>
        public bool AddImage(int id, string imageSource)
        {
            imageSource = Convertor.TrimPhpDotNetUtf8(imageSource);
            foreach (AlertImage image in SourceMessageBodyItem.ImageList)
            {
                if (image.Id == id)
                {
                    image.Source = imageSource;
                    return true;
                }
            }
            SourceMessageBodyItem.ImageList.Add(new AlertImage(id, imageSource));
            return true;
        }

        public static AlertBody Deserialize(XmlReader reader)
        {
            string _ESource = null;
            bool _IsISource = false;
            MessageBodyItem _SourceMessageBody = null;
            string _currentElement = null;
            // A failure while handling one node is logged and reading moves on to the next node,
            // so a bad entry leaves its field at the default instead of aborting.
            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        _currentElement = reader.Name;
                        switch (_currentElement)
                        {
                            case "ISource":
                                _IsISource = true;
                                // The subtree reader consumes the whole ISource element, so its
                                // nested text never reaches the ESource branch below.
                                _SourceMessageBody = MessageBodyItem.Deserialize(reader.ReadSubtree());
                                break;
                            default:
                                break;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
                    {
                        // Text is matched against the last element name seen, so only text
                        // directly under ESource is stored.
                        switch (_currentElement)
                        {
                            case "ESource":
                                _ESource = reader.Value;
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Cylerio.CommonLibrary.Logging.Logger.LogException(e);
                }
            }
            return new AlertBody(_ESource, _IsISource, _SourceMessageBody);
        }

        public virtual void Serialize(ref XmlWriter writer)
        {
            // ISource is written whenever an item exists, whatever IsISource holds; on reading,
            // the flag is derived from that element's presence.
            if (SourceMessageBodyItem != null)
            {
                writer.WriteStartElement("ISource");
                SourceMessageBodyItem.Serialize(ref writer, true);
                writer.WriteEndElement();
            }
            if (!String.IsNullOrEmpty(ESource))
            {
                writer.WriteElementString("ESource", this.ESource);
            }
        }
    }
}
