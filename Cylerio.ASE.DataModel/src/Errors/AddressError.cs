/*
 * Represents an error that carries a list of affected addresses next to its message, and
 * round-trips both through a small XML description. The XmlElement constructor reads the Info
 * child into the message and collects non-empty Address entries from the address-list child.
 * CreateMessage writes the same shape back out, so FullMessage output can be parsed by that
 * constructor. MergeError folds another AddressError's addresses into this one without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Errors
{
   public class AddressError : Error
   {
      /// <summary>
      /// Starts empty for every constructor, so the exception and message constructors give an
      /// error with no addresses until callers add them.
      /// </summary>
      private IList<string> addressList = new List<string>();

      public AddressError(string id, Exception exception, string kind)
         : base(id, kind, exception)
      {
      }

      public AddressError(string id, string message, string kind)
         : base(id, kind, message)
      {
      }

      public AddressError(XmlElement element, string kind)
         : base(element, kind)
      {
         // The base constructor has already set message to the element's whole inner text; an Info
         // child below replaces it, otherwise that concatenated text remains.
         if (element.Name == "Description")
         {
            foreach (XmlElement e in element)
            {
               if (e.Name == TagLibrary.InfoTag)
               {
                  message = e.InnerText;
               }
               if (e.Name == TagLibrary.AddressListTag)
               {
                  foreach (XmlElement inner in e)
                  {
                     if (inner.Name == "Address")
                     {
                        string s = inner.InnerText;
                        // Empty address text is skipped here, although CreateMessage writes every
                        // list entry, including empty ones.
                        if (!string.IsNullOrEmpty(s))
                        {
                           addressList.Add(s);
                        }
                     }
                  }
               }
            }
         }
      }

      public IList<string> AddressList
      {
         get { return (addressList); }
         set { addressList = value; }
      }

      public override void MergeError(IError error)
      {
         base.MergeError(error);
         AddressError addressError = error as AddressError;
         if (addressError != null)
         {
            foreach (string address in addressError.AddressList)
            {
               // Addresses are compared as exact strings, so entries that differ only in case or
               // spacing are both kept.
               if (!addressList.Contains(address))
               {
                  addressList.Add(address);
               }
            }
         }
      }

      protected override string CreateMessage()
      {
         try
         {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Description"));
            XmlElement root = doc.DocumentElement;
            if (root != null)
            {
               XmlElement infoElement = doc.CreateElement(TagLibrary.InfoTag);
               infoElement.InnerText = message;
               root.AppendChild(infoElement);
               XmlElement addressListElement = doc.CreateElement(TagLibrary.AddressListTag);
               foreach (string eMailAddress in AddressList)
               {
                  XmlElement addressElement = doc.CreateElement("Address");
                  addressElement.InnerText = eMailAddress;
                  addressListElement.AppendChild(addressElement);
               }
               root.AppendChild(addressListElement);
            }
            return (doc.InnerXml);
         }
         catch (Exception exception)
         {
            Logger.LogException(exception);
         }
         return (null);
      }
   }
}
