/*
 * Task roles Primary and Backup; Primary is the zero default.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public enum TaskType
    {
        Primary,
        Backup
    }
}
