/*
 * Lists four alert states; Unknown is first, so it is the zero default.
 */
namespace Cylerio.ASE.DataModel
{
    public enum AlertStatus
    {
        Unknown,
        Running,
        Completed,
        Failed
    }
}
