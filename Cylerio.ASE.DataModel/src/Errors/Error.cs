/*
 * Base error type holding an id, a kind and a message text, with FullMessage wrapping the message
 * in a Description XML element through the overridable CreateMessage. Subclasses extend that XML
 * and override MergeError, which does nothing here.
 */
using System;
using System.Xml;
using Cylerio.CommonLibrary;
using Cylerio.CommonLibrary.Logging;

namespace Cylerio.ASE.DataModel.Errors
{
   public class Error : IError
   {
      private readonly string kind;
      protected string message;

      public Error(string id, string kind, string message)
      {
         Id = id;
         this.kind = kind;
         this.message = message;
      }

      public Error(string id, string kind, Exception exception)
         : this(id, kind)
      {
         message = FormatException(exception);
      }

      public Error(string id, string kind)
         : this(id, kind, "")
      {
      }

      /// <summary>
      /// Id stays null with this constructor, and message stays null unless the node itself is
      /// named Description.
      /// </summary>
      public Error(XmlNode element, string kind)
      {
         this.kind = kind;
         if (element.Name == "Description")
         {
            message = element.InnerText;
         }
      }

      public string Id { get; set; }
      public string Kind
      {
         get { return (kind); }
      }

      public string Message
      {
         get { return (message); }
      }

      public string FullMessage
      {
         get { return (CreateMessage()); }
      }

      public virtual bool IsSameKind(IError error)
      {
         // Two errors match only when both kind and message are equal as ordinal strings; ids are
         // ignored.
         if (error.Kind == Kind && error.Message == Message)
         {
            return (true);
         }
         return (false);
      }

      public virtual void MergeError(IError error)
      {
      }

      /// <summary>
      /// Joins the messages of the exception and its inner exceptions with single spaces, outermost
      /// first; an outer "A" wrapping an inner "B" gives "A B", and a null exception gives null.
      /// </summary>
      public static string FormatException(Exception exception)
      {
         string result = null;
         Exception e = exception;
         bool first = true;
         while (e != null)
         {
            if (first)
            {
               first = false;
            }
            else
            {
               result += " ";
            }
            result += e.Message;
            e = e.InnerException;
         }
         return (result);
      }

      protected virtual string CreateMessage()
      {
         try
         {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Description"));
            XmlElement root = doc.DocumentElement;
            if (root != null)
            {
               // Setting InnerText escapes markup characters, so the message is stored as text
               // rather than parsed as XML.
               root.InnerText = message;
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
