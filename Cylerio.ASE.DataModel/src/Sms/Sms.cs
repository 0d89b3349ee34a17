/*
 * Holds one outgoing SMS recipient record, adding a phone number and a unique identifier to the
 * output-object fields of its base class. SerializeObject writes the base fields and then these
 * two as child elements of an Sms element, omitting empty ones. DeSerializeObject reads them back,
 * handing every child to the base reader first and then checking it for the two local names. Clone
 * builds a fresh instance from all current values, and CompareTo orders by Id.
 */
using System;
using System.Xml;
using Cylerio.ASE.DataModel.DataObject;
using Cylerio.ASE.DataModel.Interfaces;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Sms
{
   public class Sms : OutputBaseObjectExt, ISms, IComparable<Sms>
   {
      private string _phoneNumber;
      private string _uniqueIdentifier;

      public Sms(int id, Double? latitude, Double? longitude, Double? radius, string description, string countryCode,
         string languageCode, int groupId, int? userId, string phoneNumber, string uniqueIdentifier, string edpr)
         : base(id, latitude, longitude, radius, description, countryCode, languageCode, groupId, userId,
            edpr)
      {
         _phoneNumber = phoneNumber;
         _uniqueIdentifier = uniqueIdentifier;
      }

      /// <summary>
      /// Used by DeSerializeObject, which fills the fields through the property setters afterwards.
      /// </summary>
      public Sms()
      {
      }

      public string PhoneNumber
      {
         get { return _phoneNumber; }
         set
         {
            // Change notification is raised only for an actual change, so assigning the same
            // number again stays silent.
            if (_phoneNumber != value)
            {
               _phoneNumber = value;
               NotifyPropertyChanged("PhoneNumber");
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

      public int CompareTo(Sms other)
      {
         return (Id.CompareTo(other.Id));
      }

      public XmlElement SerializeObject(XmlDocument document, bool complete = true)
      {
         try
         {
            XmlElement element = document.CreateElement("Sms");
            WriteXmlOutputBaseObjectProperties(element, complete);
            // Empty values are omitted rather than written as empty elements, so after a round
            // trip an empty phone number comes back as null.
            if (!string.IsNullOrEmpty(PhoneNumber))
            {
               XmlElement childElement = document.CreateElement("PhoneNumber");
               childElement.InnerText = PhoneNumber;
               element.AppendChild(childElement);
            }
            if (!string.IsNullOrEmpty(UniqueIdentifier))
            {
               XmlElement childElement = document.CreateElement("UniqueIdentifier");
               childElement.InnerText = UniqueIdentifier;
               element.AppendChild(childElement);
            }
            return (element);
         }
         catch (Exception exception)
         {
            Logger.LogException(exception);
         }
         return null;
      }

      public static Sms DeSerializeObject(XmlElement element)
      {
         return (DeSerializeObject(element, true));
      }

      public static Sms DeSerializeObject(XmlElement element, bool checkElementName)
      {
         try
         {
            if (element != null)
            {
               // Passing false accepts an element of any name, as long as its children use the
               // expected tags.
               if (checkElementName && element.Name != "Sms")
               {
                  return (null);
               }
               Sms sms = new Sms();
               foreach (XmlElement childElement in element)
               {
                  // A failure on one child is logged and reading goes on with the next, so a
                  // partly malformed element still yields an Sms with the fields that did parse.
                  try
                  {
                     ReadXmlOutputBaseObjectExtProperties(childElement, sms);
                     if (childElement.Name == "PhoneNumber")
                     {
                        sms.PhoneNumber = childElement.InnerText;
                     }
                     if (childElement.Name == "UniqueIdentifier")
                     {
                        sms.UniqueIdentifier = childElement.InnerText;
                     }
                  }
                  catch (Exception exception)
                  {
                     Logger.LogException(exception);
                  }
               }
               return (sms);
            }
         }
         catch (Exception exception)
         {
            Logger.LogException(exception);
         }
         // Null is returned for a null element, a name mismatch, or an exception outside the
         // per-child handler.
         return null;
      }

      public override OutputBaseObject Clone()
      {
         return new Sms(Id, Latitude, Longitude, Radius, Description, CountryCode, LanguageCode, GroupId, UserId,
            PhoneNumber, UniqueIdentifier, Edpr);
      }
   }
}
