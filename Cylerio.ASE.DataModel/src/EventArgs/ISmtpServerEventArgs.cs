/*
 * Event data carrying a single SMTP server instance, exposed read-only through the Server
 * property.
 */
using System;
using Cylerio.ASE.DataModel.Emails;

namespace Cylerio.ASE.DataModel.EventArgs
{
   public class ISmtpServerEventArgs : System.EventArgs
   {
      private readonly ISmtpServer server;

      public ISmtpServerEventArgs(ISmtpServer server)
      {
         this.server = server;
      }

      public ISmtpServer Server
      {
        get { return (server); }
      }
   }
}
