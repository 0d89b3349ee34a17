/*
 * Declares subscription operations that find groups by alias rather than by id. Every SMS member
 * takes urlInfo, an SMS account alias and a template id. AddEmailToConfirm takes an SMTP server
 * alias and a template id, but confirming an email is keyed only by a Guid. Adding a recipient for
 * confirmation and confirming it are separate members: SMS confirmation matches a phone number and
 * keyword.
 */
using Cylerio.ASE.DataModel.Emails;
using Cylerio.ASE.DataModel.Sms;
using System;
using System.Collections.Generic;

namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface ISubscriptionFacade
    {
        #region Sms
        bool AddSmsToGroup(int groupAlias, Sms.Sms sms, string urlInfo, int smsAccountAlias, int templateId);

        bool AddSmsToConfirm(int groupAlias, Sms.Sms sms, string urlInfo, string keyword, int smsAccountAlias, int templateId);

        bool ConfirmSms(string phoneNumber, string keyword, string urlInfo, int smsAccountAlias, int templateId);

        bool DeleteSmsByGroupAliasAndPhoneNumber(List<int> groupAliases, string phoneNumber, string urlInfo, int smsAccountAlias, int templateId);
        #endregion

        #region Email
        bool AddEmailToGroupByAlias(int groupAlias, Email email);
        bool AddEmailToConfirm(int groupAlias, Email email, int smtpServerAlias, int templateId);

        bool ConfirmEmail(Guid emailGuid);

        bool DeleteEmailByGroupAliasAndEmailAddress(List<int> groupAliases, string emailAddress);
        #endregion
    }
}
