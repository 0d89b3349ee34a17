/*
 * Names the create, read, update and delete operations; None is the zero default.
 */
namespace Cylerio.ASE.Manager.UI.SettingsForms
{
	public enum DbAction
	{
		None,
		Create,
		Read,
		Update,
		Delete
	}
}
