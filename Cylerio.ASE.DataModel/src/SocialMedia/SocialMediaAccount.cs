/*
 * Describes one Twitter or Facebook account on top of the OutputBaseObject fields. Its platform
 * data is stored once, as a JSON string in PostInformation. TwitterInformation and
 * FacebookInformation are typed views: each is parsed from that JSON the first time it is read and
 * cached, and setting one writes new JSON back. SerializeObject and Deserialize convert to and
 * from XML elements named after the properties. Clone and Sync copy values between instances and
 * reset the typed caches so they are parsed again.
 */
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;
using Newtonsoft.Json;
using System;
using System.Xml;

namespace Cylerio.ASE.DataModel.SocialMedia
{
    public class SocialMediaAccount : OutputBaseObject
    {
        private SocialMediaKind _kind;
        /// <summary>
        /// PostInformation is the only stored form of the platform data; the two typed fields below
        /// only cache it.
        /// </summary>
        private string _postInformation;
        private DateTime _creationDateTime;
        private string _socialMediaAppName;
        private string _uniqueIdentifier;
        private TwitterInformation _twitterInformation;
        private FacebookInformation _facebookInformation;

        public SocialMediaKind Kind
        {
            get { return _kind; }
            set
            {
                _kind = value;
            }
        }

        public string PostInformation
        {
            get { return _postInformation; }
            set
            {
                _postInformation = value;
            }
        }

        public DateTime CreationDateTime
        {
            get { return _creationDateTime; }
            set
            {
                _creationDateTime = value;
            }
        }

        public string SocialMediaAppName
        {
            get { return _socialMediaAppName; }
            set
            {
                _socialMediaAppName = value;

            }
        }

        public string UniqueIdentifier
        {
            get
            {
                return _uniqueIdentifier;
            }
            set
            {
                _uniqueIdentifier = value;
            }
        }

        public TwitterInformation TwitterInformation
        {
            // Parses PostInformation on the first read and caches the result. Setting
            // PostInformation directly does not reset this cache, which is why Sync clears it
            // explicitly.
            get { return _twitterInformation ?? (_twitterInformation = JsonConvert.DeserializeObject<TwitterInformation>(PostInformation)); }
            set
            {
                // Setting null clears the cache but leaves PostInformation unchanged, so the next
                // read parses the old JSON again. A non-null value replaces PostInformation with
                // its JSON.
                _twitterInformation = value;
                if (_twitterInformation != null)
                {
                    PostInformation = JsonConvert.SerializeObject(_twitterInformation);
                }
            }
        }

        public FacebookInformation FacebookInformation
        {
            get { return _facebookInformation ?? (_facebookInformation = JsonConvert.DeserializeObject<FacebookInformation>(PostInformation)); }
            set
            {
                _facebookInformation = value;
                if (_facebookInformation != null)
                {
                    PostInformation = JsonConvert.SerializeObject(_facebookInformation);
                }
            }
        }

        /// <summary>
        /// Returns the unique identifier and nothing else.
        /// </summary>
        public string Text
        {
            get
            {
                return _uniqueIdentifier;
            }
        }

        public SocialMediaAccount()
        { }

        public SocialMediaAccount(int id, string uniqueIdentifier, double? latitude, double? longitude, double? radius, string description, string countryCode, string languageCode,
            SocialMediaKind kind, string postInformation, DateTime creationDateTime, string socialMediaAppName, string edpr)
            : base(id, latitude, longitude, radius, description, countryCode, languageCode, edpr)
        {
            _uniqueIdentifier = uniqueIdentifier;
            _kind = kind;
            _postInformation = postInformation;
            _creationDateTime = creationDateTime;
            _socialMediaAppName = socialMediaAppName;
        }

        #region Serialization

        /// <summary>
        /// Writes one SocialMediaAccount element: first the base properties, then five child
        /// elements, with CreationDateTime in UTC XML format. Any exception is logged and
        /// swallowed, and the writer may be left with an element still open.
        /// </summary>
        public void SerializeObject(XmlWriter xmlWriter)
        {
            try
            {
                xmlWriter.WriteStartElement("SocialMediaAccount");
                WriteXmlOutputBaseObjectProperties(xmlWriter, true);
                xmlWriter.WriteElementString("UniqueIdentifier", _uniqueIdentifier);
                xmlWriter.WriteElementString("Kind", SocialMediaKindConvertor.ToString(_kind));
                xmlWriter.WriteElementString("PostInformation", _postInformation);
                xmlWriter.WriteElementString("SocialMediaAppName", _socialMediaAppName);
                xmlWriter.WriteElementString("CreationDateTime", XmlConvert.ToString(_creationDateTime, XmlDateTimeSerializationMode.Utc));

                xmlWriter.WriteEndElement();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        /// <summary>
        /// Reads until the reader reaches its end, not only to the end of one element. It remembers
        /// the last element name and assigns each text or CDATA value to the property with that
        /// name. An error on one node is logged and the loop goes on, so an unknown Kind simply
        /// leaves Kind at its default.
        /// </summary>
        public static SocialMediaAccount Deserialize(XmlReader xmlReader)
        {
            SocialMediaAccount socialMediaAccount = new SocialMediaAccount();

            try
            {
                string key = null;
                while (xmlReader.Read())
                {
                    try
                    {
                        switch (xmlReader.NodeType)
                        {
                            case XmlNodeType.Element:
                                key = xmlReader.Name;
                                break;
                            case XmlNodeType.Text:
                            case XmlNodeType.CDATA:

                                // Each text value goes to the base reader first and then to the
                                // switch below, so base and own elements can share one stream.
                                ReadXmlOutputBaseObjectProperties(xmlReader, key, socialMediaAccount);

                                switch (key)
                                {
                                    case "Kind":
                                        // Matching ignores case, so a text of "twitter" gives
                                        // SocialMediaKind.Twitter.
                                        socialMediaAccount.Kind = SocialMediaKindConvertor.ToEnum(xmlReader.Value);
                                        break;
                                    case "PostInformation":
                                        socialMediaAccount.PostInformation = xmlReader.Value;
                                        break;
                                    case "SocialMediaAppName":
                                        socialMediaAccount.SocialMediaAppName = xmlReader.Value;
                                        break;
                                    case "CreationDateTime":
                                        socialMediaAccount.CreationDateTime = XmlConvert.ToDateTime(xmlReader.Value, XmlDateTimeSerializationMode.Utc);
                                        break;
                                    case "UniqueIdentifier":
                                        socialMediaAccount.UniqueIdentifier = xmlReader.Value;
                                        break;
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Cylerio.CommonLibrary.Logging.Logger.LogException(e);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }

            return socialMediaAccount;
        }

        #endregion                        

        public override OutputBaseObject Clone()
        {
            return CloneAsSocialMediaAccount();
        }

        public SocialMediaAccount CloneAsSocialMediaAccount()
        {
            // Radius is passed as null, so the clone does not keep it. The typed caches are not
            // copied and are parsed again when needed.
            return new SocialMediaAccount(Id, UniqueIdentifier, Latitude, Longitude, null, Description, CountryCode, LanguageCode,
                Kind, PostInformation, CreationDateTime, SocialMediaAppName, Edpr);
        }

        /// <summary>
        /// Does nothing unless idObject is a SocialMediaAccount. Kind is left as it is. The caches
        /// are cleared after PostInformation changes so the typed views come from the new JSON.
        /// </summary>
        public override void Sync(IId_Object idObject)
        {
            SocialMediaAccount socialMediaAccount = idObject as SocialMediaAccount;
            if (socialMediaAccount == null)
            {
                return;
            }

            SyncOutputBaseObject(socialMediaAccount);

            UniqueIdentifier = socialMediaAccount.UniqueIdentifier;
            PostInformation = socialMediaAccount.PostInformation;
            _twitterInformation = null;
            _facebookInformation = null;
            CreationDateTime = socialMediaAccount.CreationDateTime;
            SocialMediaAppName = socialMediaAccount.SocialMediaAppName;
        }
    }
}
