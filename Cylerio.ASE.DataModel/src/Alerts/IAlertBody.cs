/*
 * Alert body contract with one operation: attaching an image by number and source.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public interface IAlertBody
    {
        bool AddImage(int id, string imageSource);
    }
}
