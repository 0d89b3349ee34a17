/*
 * Models an e-mail output target on top of the shared output base object, adding an address and a
 * unique identifier that raise change notifications. SerializeObject writes the base properties
 * and then these two fields as children of an "E-mail" element. DeSerializeObject walks an
 * element's children to rebuild an instance through the property setters. Both XML paths log and
 * swallow exceptions and return null on failure instead of throwing.
 */
using System;
using System.Xml;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Emails
{
    public class Email : OutputBaseObjectExt, IEmail, IComparable<Email>
    {
        /// <summary>
        /// Group and user ids go only to the base constructor. The address and identifier are
        /// written to their fields directly, so no change notification fires during construction.
        /// </summary>
        public Email(int id, double? latitude, double? longitude, double? radius, string description, string countryCode, string languageCode, int groupId, int? userId, string emailAddress, string uniqueIdentifier, string edpr)
            : base(id, latitude, longitude, radius, description, countryCode, languageCode, groupId, userId, edpr)
        {
            _emailAddress = emailAddress;
            _uniqueIdentifier = uniqueIdentifier;
        }

        /// <summary>
        /// Used by DeSerializeObject, which creates the instance first and then fills it through
        /// the setters.
        /// </summary>
        public Email()
        {
        }

        private string _emailAddress;

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                // Assigning the value already held raises no notification.
                if (_emailAddress != value)
                {
                    _emailAddress = value;
                    NotifyPropertyChanged("EmailAddress");
                }
            }
        }

        public string UniqueIdentifier
        {
            get { return _uniqueIdentifier; }
            set
            {
                if (_uniqueIdentifier != value)
                {
                    _uniqueIdentifier = value;
                    NotifyPropertyChanged("UniqueIdentifier");
                }
            }
        }

        private string _uniqueIdentifier;

        /// <summary>
        /// Orders by Id only; a null other throws NullReferenceException.
        /// </summary>
        public int CompareTo(Email other)
        {
            return Id.CompareTo(other.Id);
        }

        public XmlElement SerializeObject(XmlDocument document, bool complete = true)
        {
            try
            {
                // Any failure below is logged and the method returns null, so callers must check
                // the result.
                var xmlEmailElement = document.CreateElement("E-mail");

                //Write the generic output object properties
                WriteXmlOutputBaseObjectProperties(xmlEmailElement, complete);

                // Each field becomes a child element only when it is non-empty, so an instance
                // with a null identifier yields the base children plus EmailAddress alone.
                XmlElement prop;
                if (!string.IsNullOrEmpty(EmailAddress))
                {
                    prop = document.CreateElement("EmailAddress");
                    prop.InnerText = EmailAddress;
                    xmlEmailElement.AppendChild(prop);
                }
                if (!string.IsNullOrEmpty(UniqueIdentifier))
                {
                    prop = document.CreateElement("UniqueIdentifier");
                    prop.InnerText = UniqueIdentifier;
                    xmlEmailElement.AppendChild(prop);
                }
                return xmlEmailElement;
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return null;
        }

        public IEmail CloneAsEmail()
        {
            return new Email(Id, Latitude, Longitude, Radius, Description, CountryCode, LanguageCode, GroupId, UserId, _emailAddress, UniqueIdentifier, Edpr);
        }

        public static Email DeSerializeObject(XmlElement element)
        {
            return DeSerializeObject(element, true);
        }

        /// <summary>
        /// Returns null for a null element, and also for any element not named "E-mail" when
        /// checkElementName is true. Each child goes first to the base reader and then to the two
        /// local name checks. A child that throws is logged and skipped, so one bad value leaves
        /// that property unset while the remaining children are still read.
        /// </summary>
        public static Email DeSerializeObject(XmlElement element, bool checkElementName)
        {
            try
            {
                if (element != null)
                {
                    if (checkElementName && element.Name != "E-mail")
                        return null;

                    var email = new Email();

                    foreach (XmlElement childElement in element)
                    {
                        try
                        {
                            ReadXmlOutputBaseObjectExtProperties(childElement, email);

                            if (childElement.Name == "EmailAddress")
                            {
                                email.EmailAddress = childElement.InnerText;
                            }

                            if (childElement.Name == "UniqueIdentifier")
                            {
                                email.UniqueIdentifier = childElement.InnerText;
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.LogException(e);
                        }
                    }

                    return email;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return null;
        }

        /// <summary>
        /// Builds the same copy as CloneAsEmail, typed as the base class.
        /// </summary>
        public override OutputBaseObject Clone()
        {
            return new Email(Id, Latitude, Longitude, Radius, Description, CountryCode, LanguageCode, GroupId, UserId, _emailAddress, UniqueIdentifier, Edpr);
        }
    }
}
