/*
 * Lookup kinds address, latlng and components; address is the zero default.
 */
#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public enum LookupType
    {
        address,
        latlng,
        components
    }
}
#pragma warning restore 1591
