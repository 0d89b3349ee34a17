/*
 * List contract that accepts one message per call and reports success as a bool.
 */
namespace Cylerio.ASE.DataModel.Alerts
{
    public interface IMessageList
    {
        bool AddMessage(IMessage newIMessage);
    }
}
