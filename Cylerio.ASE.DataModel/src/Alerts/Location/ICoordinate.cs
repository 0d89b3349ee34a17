/*
 * Mutable latitude and longitude pair, both doubles; missing-XML-comment warnings are suppressed
 * here.
 */
#pragma warning disable 1591
namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public interface ICoordinate
    {
        double Latitude { get; set; }

        double Longitude { get; set; }
    }
}
#pragma warning restore 1591
