/*
 * Area contract: a circle from a centre and radius, a polygon built one coordinate at a time, or a
 * point.
 */
namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public interface IArea
    {
        bool SetCircle(double latitude, double longitude, double radius);

        bool AddPolygonCoordinate(double latitude, double longitude);

        bool SetPoint(double latitude, double longitude);
    }
}
