/*
 * Any object with a read-only integer Id and a Sync method that takes another such object.
 */
namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IId_Object
    {
        int Id { get; }
        void Sync(IId_Object idObject);
    }
}
