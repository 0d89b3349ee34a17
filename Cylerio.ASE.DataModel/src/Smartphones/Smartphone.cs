/*
 * Represents a smartphone on top of the shared output base object: its platform kind, device and
 * app data, push id, timestamps, a failure count and optional group ids. SerializeObject streams
 * it as a "Smartphone" element through an XmlWriter. Deserialize reads such XML back by
 * remembering the last element name and routing each text node to the matching property. Clone and
 * CloneAsSmartphone copy the scalar fields, and Sync overwrites this instance with most fields of
 * another smartphone.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Cylerio.ASE.DataModel.DataObject;

namespace Cylerio.ASE.DataModel.Smartphones
{
    /// <summary>
    /// A smartphone has a unique device id and a unique device name per app.
    /// </summary>
    public class Smartphone : OutputBaseObject
    {
        public SmartphoneKind Kind
        {
            get { return _kind; } 
            set { _kind = value; }
        }
        public string UniqueIdentifier
        {
            get { return _uniqueIdentifier; }
            set { _uniqueIdentifier = value; }
        }
        public string DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }
        public string AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }
        public string AppVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }
        public DateTime CreationDateTime
        {
            get { return _creationDateTime; }
            set { _creationDateTime = value; }
        }
        public DateTime LocationDateTime
        {
            get { return _locationDateTime; }
            set { _locationDateTime = value; }
        }
        public string PushId
        {
            get { return _pushId; }
            set { _pushId = value; }
        }
        public DateTime LastTimeUpdated
        {
            get { return _lastTimeUpdated; }
            set { _lastTimeUpdated = value; }
        }
        public int NumberOfFails
        {
            get { return _numberOfFails; }
            set { _numberOfFails = value; }
        }
        public string SmartphoneAppName
        {
            get { return _smartphoneAppName; }
            set { _smartphoneAppName = value; }
        }
        /// <summary>
        /// Null unless it is set or read from XML. SerializeObject skips it when it is null or
        /// empty, and neither clone copies it.
        /// </summary>
        public List<int> GroupIdList { get; set; }
        public string Text => _uniqueIdentifier;

        /// <summary>
        /// Used by Deserialize, which fills the fields through the setters.
        /// </summary>
        public Smartphone()
        {
        }

        /// <summary>
        /// Sets only kind, identifier, device and app data and creation time, building the base
        /// through its parameterless constructor. Push id, location time, last update, fail count
        /// and app name stay at their type defaults.
        /// </summary>
        public Smartphone(SmartphoneKind kind, string uniqueIdentifier, string deviceId, string deviceName,
            string appId, string appVersion, DateTime creationDateTime)
        {
            _kind = kind;
            _uniqueIdentifier = uniqueIdentifier;
            _deviceId = deviceId;
            _deviceName = deviceName;
            _appId = appId;
            _appVersion = appVersion;
            _creationDateTime = creationDateTime;
        }

        /// <summary>
        /// The first seven arguments and edpr go to the base constructor; the rest fill this
        /// class's fields.
        /// </summary>
        public Smartphone(int id, double? latitude, double? longitude, double? radius, string description,
            string countryCode, string languageCode, SmartphoneKind kind, string uniqueIdentifier, string deviceId,
            string deviceName, string appId, string appVersion, string pushId, DateTime creationDateTime,
            DateTime locationDateTime, DateTime lastTimeUpdated, int numberOfFails, string smartphoneAppName, string edpr)
            : base(id, latitude, longitude, radius, description, countryCode, languageCode, edpr)
        {
            _kind = kind;
            _uniqueIdentifier = uniqueIdentifier;
            _deviceId = deviceId;
            _deviceName = deviceName;
            _appId = appId;
            _appVersion = appVersion;
            _pushId = pushId;
            _creationDateTime = creationDateTime;
            _locationDateTime = locationDateTime;
            _lastTimeUpdated = lastTimeUpdated;
            _numberOfFails = numberOfFails;
            _smartphoneAppName = smartphoneAppName;
        }

        /// <summary>
        /// Backing fields for the properties above, which the constructors write directly.
        /// </summary>
        private SmartphoneKind _kind;
        private string _uniqueIdentifier;
        private string _deviceId;
        private string _deviceName;
        private string _appId;
        private string _appVersion;
        private string _pushId;
        private DateTime _creationDateTime;
        private DateTime _locationDateTime;
        private DateTime _lastTimeUpdated;
        private int _numberOfFails;
        private string _smartphoneAppName;

        /// <summary>
        /// Writes every local field in a fixed order after the base properties. Dates become UTC
        /// XML date strings and the kind becomes its enum name, so a kind other than Android or
        /// Iphone gives null text.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement("Smartphone");

                //Write the generic output object properties
                WriteXmlOutputBaseObjectProperties(xmlWriter, true);

                xmlWriter.WriteElementString("Kind", SmartphoneKindConvertor.ToString(_kind));
                xmlWriter.WriteElementString("DeviceId", _deviceId);
                xmlWriter.WriteElementString("DeviceName", _deviceName);
                xmlWriter.WriteElementString("AppId", _appId);
                xmlWriter.WriteElementString("AppVersion", _appVersion);
                xmlWriter.WriteElementString("NumberOfFails", _numberOfFails.ToString());
                xmlWriter.WriteElementString("PushId", _pushId);
                xmlWriter.WriteElementString("SmartphoneAppName", _smartphoneAppName);
                xmlWriter.WriteElementString("CreationDateTime", XmlConvert.ToString(_creationDateTime, XmlDateTimeSerializationMode.Utc));
                xmlWriter.WriteElementString("LocationDateTime", XmlConvert.ToString(_locationDateTime, XmlDateTimeSerializationMode.Utc));
                xmlWriter.WriteElementString("LastTimeUpdated", XmlConvert.ToString(_lastTimeUpdated, XmlDateTimeSerializationMode.Utc));
                xmlWriter.WriteElementString("UniqueIdentifier", _uniqueIdentifier);

                // Group ids go into one wrapper element with a GroupId child for each id, so two
                // ids give two GroupId children. A null or empty list writes no wrapper at all.
                if (GroupIdList != null && GroupIdList.Count > 0)
                {
                    xmlWriter.WriteStartElement(TagLibrary.GroupIdListTag);
                    foreach (var groupid in GroupIdList)
                    {
                        xmlWriter.WriteElementString("GroupId", groupid.ToString());
                    }
                    xmlWriter.WriteEndElement();
                }

                // Einde Smartphone element 
                xmlWriter.WriteEndElement();
            }
            catch (Exception e)
            {
                // Any exception is logged and not rethrown.
                Cylerio.CommonLibrary.Logging.Logger.LogException(e);
            }
        }

        /// <summary>
        /// Reads until XmlReader.Read returns false, so every text node left in the reader is
        /// applied to this one instance.
        /// </summary>
        public static Smartphone Deserialize(XmlReader xmlReader) {
            var smartphone = new Smartphone();

            try {
                // Holds the name of the most recent start element, and text nodes are matched
                // against it. This is how a GroupId value inside the wrapper is recognised.
                string nodeName = null;
                while (xmlReader.Read()) {
                    try {
                        switch (xmlReader.NodeType) 
                        {
                            case XmlNodeType.Element:
                                nodeName = xmlReader.Name;
                                break;
                            // An empty element produces no text node, so its property keeps its
                            // default.
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:
                                // Each text node is first passed to the base reader with the
                                // current element name, and then to the local switch.
                                ReadXmlOutputBaseObjectProperties(xmlReader, nodeName, smartphone);
        
                                switch (nodeName) {
                                    // ToEnum lowercases the text, so the name "Android" written by
                                    // SerializeObject reads back as Android.
                                    case "Kind":
                                        smartphone.Kind = SmartphoneKindConvertor.ToEnum(xmlReader.Value);
                                        break;
                                    case "DeviceId":
                                        smartphone.DeviceId = xmlReader.Value;
                                        break;
                                    case "DeviceName":
                                        smartphone.DeviceName = xmlReader.Value;
                                        break;
                                    case "AppId":
                                        smartphone.AppId = xmlReader.Value;
                                        break;
                                    case "AppVersion":
                                        smartphone.AppVersion = xmlReader.Value;
                                        break;
                                    case "CreationDateTime":
                                        // Dates are parsed in UTC mode, matching how
                                        // SerializeObject writes them. A malformed date throws and
                                        // is handled by the per-node catch.
                                        smartphone.CreationDateTime = XmlConvert.ToDateTime(xmlReader.Value, XmlDateTimeSerializationMode.Utc);
                                        break;
                                    case "LocationDateTime":
                                        smartphone.LocationDateTime = XmlConvert.ToDateTime(xmlReader.Value, XmlDateTimeSerializationMode.Utc);
                                        break;
                                    case "NumberOfFails":
                                        smartphone.NumberOfFails = XmlConvert.ToInt32(xmlReader.Value);
                                        break;
                                    case "LastTimeUpdated":
                                        smartphone.LastTimeUpdated = XmlConvert.ToDateTime(xmlReader.Value, XmlDateTimeSerializationMode.Utc);
                                        break;
                                    case "PushId":
                                        smartphone.PushId = xmlReader.Value;
                                        break;
                                    case "SmartphoneAppName":
                                        smartphone.SmartphoneAppName = xmlReader.Value;
                                        break;
                                        case "UniqueIdentifier":
                                        smartphone.UniqueIdentifier = xmlReader.Value;
                                        break;
                                        // The list is created on the first GroupId, so a
                                        // smartphone without ids keeps a null list. Values are
                                        // appended in document order, so 3 then 7 gives [3, 7].
                                        case "GroupId":
                                        if (smartphone.GroupIdList == null)
                                        {
                                            smartphone.GroupIdList = new List<int>();
                                        }
                                        smartphone.GroupIdList.Add(XmlConvert.ToInt32(xmlReader.Value));
                                        break;
                                }
                                break;
                        }
                    }
                    catch (Exception e) {
                        // A value that fails to convert is logged and skipped, and reading
                        // continues with the next node.
                        Cylerio.CommonLibrary.Logging.Logger.LogException(e);
                    }
                }
            }
            catch (Exception e) {
                // Reached when reading itself fails; the partly filled smartphone is still
                // returned.
                Cylerio.CommonLibrary.Logging.Logger.LogException(e);
            }

            return smartphone;
        }

        /// <summary>
        /// Copies the scalar fields through the full constructor. GroupIdList is not carried over,
        /// so the copy has a null list.
        /// </summary>
        public override OutputBaseObject Clone()
        {
            return new Smartphone(Id, Latitude, Longitude, Radius, Description, CountryCode, LanguageCode, Kind, UniqueIdentifier, DeviceId, DeviceName, AppId, AppVersion, PushId, CreationDateTime, LocationDateTime, LastTimeUpdated, NumberOfFails, SmartphoneAppName, Edpr);
        }

        /// <summary>
        /// Makes the same copy as Clone, typed as Smartphone.
        /// </summary>
        public Smartphone CloneAsSmartphone()
        {
            return new Smartphone(Id, Latitude, Longitude, Radius, Description, CountryCode, LanguageCode, Kind, UniqueIdentifier, DeviceId, DeviceName, AppId, AppVersion, PushId, CreationDateTime, LocationDateTime, LastTimeUpdated, NumberOfFails, SmartphoneAppName, Edpr);
        }

        /// <summary>
        /// Does nothing when the argument is not a Smartphone. After the base sync it copies the
        /// device, app, date, fail count, push id and app name fields. Kind, UniqueIdentifier and
        /// GroupIdList keep this instance's values.
        /// </summary>
        public override void Sync(Interfaces.IId_Object idObject)
        {
            var smartphone = idObject as Smartphone;

            if (smartphone == null)
                return;

            SyncOutputBaseObject(smartphone);

            DeviceId = smartphone.DeviceId;
            DeviceName = smartphone.DeviceName;
            AppId = smartphone.AppId;
            AppVersion = smartphone.AppVersion;
            CreationDateTime = smartphone.CreationDateTime;
            LocationDateTime = smartphone.LocationDateTime;
            NumberOfFails = smartphone.NumberOfFails;
            LastTimeUpdated = smartphone.LastTimeUpdated;
            PushId = smartphone.PushId;
            SmartphoneAppName = smartphone.SmartphoneAppName;
        }
    }
}
