/*
 * Body item contract with one operation: adding an image by number and source.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public interface IMessageBodyItem
    {
        bool AddImage(int id, string imageSource);
    }
}
