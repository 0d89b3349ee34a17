/*
 * Response formats json and xml; json is the zero default value.
 */
#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public enum ResponseType
    {
        json,
        xml
    }
}
#pragma warning restore 1591
