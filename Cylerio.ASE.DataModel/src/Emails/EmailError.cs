/*
 * Supplies e-mail constructors for an address error, each forwarding to an AddressError base
 * constructor.
 */
using System;
using System.Xml;
using Cylerio.ASE.DataModel.Errors;

namespace Cylerio.ASE.DataModel.Emails
{
    public class EmailError : AddressError
    {
        public EmailError(string id, Exception exception, string kind)
            : base(id, exception, kind)
        {
        }

        /// <summary>
        /// Replaces the base message with the given text followed by the formatted exception.
        /// </summary>
        public EmailError(string id, string message, Exception exception, string kind)
            : base(id, exception, kind)
        {
            this.message = message;
            this.message += Error.FormatException(exception);
        }

        public EmailError(string id, string message, string kind)
            : base(id, kind, message)
        { }

        /// <summary>
        /// Rebuilds an error from its XML element.
        /// </summary>
        public EmailError(XmlElement element, string kind) : base(element, kind) { }
    }
}
