/*
 * Disposable SMTP server settings: host, port, optional authentication with user name and
 * password, sender address, default flag and name. StartThread starts its processing, and
 * SmtpServerFinishedEvent carries ItemChangedEventArgs for an ISmtpServer.
 */
using System;
using Cylerio.ASE.DataModel.EventArgs;
using Cylerio.ASE.DataModel.Interfaces;

namespace Cylerio.ASE.DataModel.Emails
{
    public interface ISmtpServer : IDisposable, IId_Alias_Object
    {
        string Host { get; set; }
        int Port { get; set; }
        bool AuthenticationEnabled { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string MailFrom { get; set; }
        bool IsDefault { get; set; }
        string Name { get; set; }
        event EventHandler<ItemChangedEventArgs<ISmtpServer>> SmtpServerFinishedEvent;
        void StartThread();
    }
}
