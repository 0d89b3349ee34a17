#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Emails
{
    /// <summary>
    /// Values follow declaration order, 0 to 4; reordering changes any stored numbers.
    /// </summary>
    public enum EmailStatus
    {
        ToDo,
        InQueue,
        Send,
        Error,
        FatalError
    }
}
#pragma warning restore 1591
