#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Alerts
{
    /// <summary>
    /// Initiate has value 0, so an unset status reads as Initiate.
    /// </summary>
    public enum AseTaskStatus
    {
        Initiate,
        InitiateExtend,
        Running,
        Complete
    }
}
#pragma warning restore 1591
