/*
 * A server entry with a settable Name and Url, identified by the Id from IId_Object.
 */
namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IMsServer : IId_Object
    {
        string Name { get; set; }
        string Url { get; set; }
    }
}
