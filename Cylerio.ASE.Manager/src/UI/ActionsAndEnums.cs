/*
 * Lists the dialog kinds and context-menu actions; Unknown, listed first, is the zero default.
 */
namespace Cylerio.ASE.Manager.UI
{
	public enum DialogType
	{
		Email,
		Sms
	}

	public enum ContextMenuActionType
	{
		Unknown,
		Delete,
		AddSite,
		AddGroup,
		AddSmsAccount,
		AddSmtpServer,
		AddSmartphoneApp,
		AddSocialMediaApp,
		AddDomainEmailSettings
	}
}
