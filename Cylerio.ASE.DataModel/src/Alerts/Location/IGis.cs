/*
 * GIS contract: create an area from a description and add areas.
 */
namespace Cylerio.ASE.DataModel.Alerts.Location
{
    public interface IGis
    {
        IArea CreateArea(string description);
        bool AddArea(IArea area);
    }
}
