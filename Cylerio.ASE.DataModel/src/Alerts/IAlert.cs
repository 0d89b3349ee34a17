/*
 * Alert view that raises property-change notifications. It exposes identifiers, kind, source XML,
 * the rendered SMS and email output and its site list, and builds an email from a template and
 * subject prefix.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Mail;

namespace Cylerio.ASE.DataModel.Alerts
{
    public interface IAlert : INotifyPropertyChanged
    { 
        int Id { get; }

        int DomainId { get; set; }

        string MessageId { get; set; }

        string Kind { get; set; }

        string XmlSource { get; }

        string OutputSms { get; set; }

        string OutputEmail { get; set; }
        
        IList<AlertSite> AlertSiteList { get; }

        MailMessage GetEmailMessage(string emailTemplate, string subjectPrefix);
    }
}
