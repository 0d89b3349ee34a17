/*
 * Holds one message body entry: title, link, description, date and a list of images, exposed
 * through read-only properties over private fields. Values come in through the constructor,
 * AddImage or the streaming Deserialize. Serialize writes them out as child elements with no
 * wrapper. An image source can be written as an attribute or as CDATA text, and Deserialize
 * accepts both forms, so either output reads back into the same object.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class MessageBodyItem : IMessageBodyItem
    {
        private string title;
        private string link;
        private string description;
        /// <summary>
        /// Created in the parameterless constructor, which the full one chains to, so ImageList
        /// always exists; the property hands out this live list.
        /// </summary>
        private readonly List<AlertImage> imageList;
        private DateTime date;

        public string Title
        {
            get { return title; }
        }

        public string Link
        {
            get { return link; }
        }

        public string Description
        {
            get { return description; }
        }

        public List<AlertImage> ImageList
        {
            get { return imageList; }
        }

        public DateTime Date
        {
            get { return date; }
        }

        public MessageBodyItem()
        {
            imageList = new List<AlertImage>();
        }

        public MessageBodyItem(string title, string link, string description, DateTime date, AlertImage image) : this()
        {
            this.title = title;
            this.link = link;
            this.description = description;
            this.date = date;
            if (image != null)
                imageList.Add(image);
        }

        /// <summary>
        /// The source first goes through Convertor.TrimPhpDotNetUtf8. Then the first image with the
        /// same id gets the new source, or a new image is appended; true is returned in both cases.
        /// </summary>
        public bool AddImage(int id, string imageSource)
        {
            imageSource = Convertor.TrimPhpDotNetUtf8(imageSource);

            foreach (var item in ImageList)
            {
                if (item.Id != id) continue;

                item.Source = imageSource;
                return true;
            }

            ImageList.Add(new AlertImage(id, imageSource));
            return true;
        }



        /// <summary>
        /// Streams through the reader, remembering the name of the last element started, and
        /// assigns each text or CDATA node by that name. An element with no text, such as an empty
        /// Title, leaves its field null.
        /// </summary>
        public static MessageBodyItem Deserialize(XmlReader reader)
        {
            var messageBodyItem = new MessageBodyItem();

            string elementName = null;
            AlertImage currentMessageImage = null;

            while (reader.Read())
            {
                try
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        elementName = reader.Name;
                        if (reader.Name == "Image")
                        {
                            var id = 0;
                            string source = null;

                            if (reader.HasAttributes)
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "Id":
                                            id = reader.ReadContentAsInt();
                                            break;
                                        case "Source":
                                            source = reader.ReadContentAsString();
                                            break;
                                    }
                                }
                            }

                            // Only an id above zero creates an image; otherwise
                            // currentMessageImage is cleared so that text inside this Image
                            // element is ignored.
                            if (id > 0)
                            {
                                currentMessageImage = new AlertImage(id, source);
                                messageBodyItem.imageList.Add(currentMessageImage);
                            }
                            else
                            {
                                currentMessageImage = null;
                            }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.Text)
                    {
                        switch (elementName)
                        {
                            case "Title":
                                messageBodyItem.title = reader.Value;
                                break;
                            case "Link":
                                messageBodyItem.link = reader.Value;
                                break;
                            case "Description":
                                messageBodyItem.description = reader.Value;
                                break;
                            case "Date":
                                if (reader.Value != null)
                                {
                                    DateTime parsedDate;
                                    // If the text does not parse, TryParse leaves parsedDate at
                                    // DateTime.MinValue, and that value is still stored over any
                                    // earlier date.
                                    DateTime.TryParse(reader.Value, out parsedDate);
                                    messageBodyItem.date = parsedDate;
                                }
                                break;
                            case "Image":
                                // Text inside an Image element is the CDATA form written when
                                // isAlertImage is false; it overwrites any Source attribute read
                                // for this image.
                                if (currentMessageImage == null)
                                    continue;

                                currentMessageImage.Source = reader.Value;
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex);
                }
            }

            return messageBodyItem;
        }

        /// <summary>
        /// Writes into the element the caller has open. Title, link and description go into CDATA
        /// sections so their markup stays text, and the date is written in UTC form through
        /// XmlConvert.
        /// </summary>
        public void Serialize(ref XmlWriter writer, bool isAlertImage)
        {
            writer.WriteStartElement("Title");
            writer.WriteCData(title);
            writer.WriteEndElement();

            writer.WriteStartElement("Link");
            writer.WriteCData(link);
            writer.WriteEndElement();

            writer.WriteStartElement("Description");
            writer.WriteCData(description);
            writer.WriteEndElement();

            writer.WriteElementString("Date", XmlConvert.ToString(date, XmlDateTimeSerializationMode.Utc));
            writer.WriteStartElement("Images");
            foreach (var messageImage in imageList)
            {
                writer.WriteStartElement("Image");
                writer.WriteAttributeString("Id", messageImage.Id.ToString());
                // isAlertImage decides where the source goes: true puts it in a Source attribute,
                // false puts it in CDATA content of the Image element.
                if (isAlertImage)
                    writer.WriteAttributeString("Source", messageImage.Source);
                else
                    writer.WriteCData(messageImage.Source);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
