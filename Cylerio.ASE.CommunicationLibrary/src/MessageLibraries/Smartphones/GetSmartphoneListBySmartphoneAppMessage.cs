/*
 * Request under an XML root for the smartphones of a named app, with paging and sort settings in
 * one GetSmartphoneListBySmartphoneApp child. The values are copied unchanged from the
 * constructor, and the parameterless constructor exists for XmlSerializer.
 */
using System.Xml.Serialization;
using Cylerio.ASE.DataModel.Smartphones;

namespace Cylerio.ASE.CommunicationLibrary.MessageLibraries.Smartphones
{
    [XmlRoot(ElementName = "XML")]
    public class GetSmartphoneListBySmartphoneAppMessage : IMessage
    {
        [XmlAttribute]
        public string ServerId { get; set; }

        [XmlAttribute]
        public string MessageId { get; set; }

        public GetSmartphoneListBySmartphoneApp GetSmartphoneListBySmartphoneApp { get; set; }
    }

    public class GetSmartphoneListBySmartphoneApp
    {
        public string SmartphoneAppName { get; set; }
        /// <summary>
        /// These are nullable. When null, XmlSerializer still writes the element but marks it with
        /// xsi:nil="true" instead of a number.
        /// </summary>
        public int? StartIndex { get; set; }
        public int? Count { get; set; }
        /// <summary>
        /// The enum is serialized by member name. IsAscending is written as the text true or false.
        /// </summary>
        public SmartphoneSortType SmartphoneSortType { get; set; }
        public bool IsAscending { get; set; }

        public GetSmartphoneListBySmartphoneApp()
        {
        }

        public GetSmartphoneListBySmartphoneApp(string smartphoneAppName, int? startIndex, int? count, SmartphoneSortType smartphoneSortType, bool isAscending)
        {
            SmartphoneAppName = smartphoneAppName;
            StartIndex = startIndex;
            Count = count;
            SmartphoneSortType = smartphoneSortType;
            IsAscending = isAscending;
        }
    }
}
