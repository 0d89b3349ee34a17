#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Alerts.Location
{
    /// <summary>
    /// Members are lowercase with underscores, so ToString yields these exact spellings.
    /// </summary>
    public enum ComponentType
    {
        route,
        locality,
        administrative_area,
        postal_code,
        country
    }
}
#pragma warning restore 1591
