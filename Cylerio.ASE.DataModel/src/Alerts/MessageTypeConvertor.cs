/*
 * Maps MessageType values to lowercase text tags and back; Message uses these tags for its
 * serialized Kind element.
 */
using System;
using Cylerio.ASE.DataModel.Alerts.Content;

namespace Cylerio.ASE.DataModel.Alerts
{
    public class MessageTypeConvertor
    {
        /// <summary>
        /// Email is written as "e-mail" with a hyphen, and an enum value without a case returns
        /// null.
        /// </summary>
        public static string ToString(MessageType type)
        {
            switch (type)
            {

                case MessageType.Email:
                    return "e-mail";
                case MessageType.EmailWithBody:
                    return "emailwithbody";
                case MessageType.Newsletter:
                    return "newsletter";
                case MessageType.Smartphone:
                    return "smartphone";
                case MessageType.Sms:
                    return "sms";
                case MessageType.SocialMedia:
                    return "socialmedia";
            }
            return null;
        }

        public static MessageType ToEnum(string type)
        {
            // Input is lowercased first, so "E-Mail" maps to Email, but a null input throws
            // NullReferenceException at ToLower. An unknown tag throws ArgumentException naming
            // the type parameter.
            switch (type.ToLower())
            {

                case "sms":
                    return MessageType.Sms;
                case "newsletter":
                    return MessageType.Newsletter;
                case "e-mail":
                    return MessageType.Email;
                case "emailwithbody":
                    return MessageType.EmailWithBody;
                case "smartphone":
                    return MessageType.Smartphone;
                case "socialmedia":
                    return MessageType.SocialMedia;
            }
            throw new ArgumentException(string.Format("Type is invalid: {0}", type), "type");
        }
    }
}
