/*
 * Lists the operation kinds: create, update, delete and add/remove operations on the configured
 * items, plus matching "Changed" notifications.
 */
namespace Cylerio.ASE.CommunicationLibrary
{
    /// <summary>
    /// Members carry implicit values counting up from zero in declaration order. Inserting or
    /// reordering members shifts the numbers of every member after that point, while appending at
    /// the end keeps existing numbers.
    /// </summary>
    public enum MethodType
    {
        UpdateSite,
        SiteListChanged,
        CreateGroup,
        DeleteGroups,
        UpdateGroup,
        AddGroupToSite,
        RemoveGroupFromSite,
        GroupListChanged,
        CreateSmtpServer,
        UpdateSmtpServer,
        DeleteSmtpServer,
        AddSmtpServerToSite,
        RemoveSmtpServerFromSite,
        SmtpServerListChanged,
        AddEmailToGroup,
        RemoveEmailsFromGroup,
        UpdateEmail,
        AddSmsToGroup,
        RemoveSmsListFromGroup,
        RemoveSmsListFromGroupByPhoneNumber,
        UpdateSms,
        CreateDb,
        SynchronizeWithMS,
        DeleteAllEvents,
        TriggerAlert,
        DeleteAllAlerts,
        UpdateProxySettings,
        ProxySettingsChanged,
        UpdateAuthenticationSettings,
        AuthenticationSettingsChanged,
        CreateAseServer,
        DeleteAseServers,
        UpdateAseServer,
        AseServerListChanged,
        CreateMsServer,
        DeleteMsServers,
        UpdateMsServer,
        MsServerListChanged,
        CreateTemplate,
        DeleteTemplates,
        UpdateTemplate,
        TemplateListChanged,
    }
}
