/*
 * Output records carry a settable integer Id and a Description; this Id is settable, unlike the
 * read-only Id of IId_Object.
 */
namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IOutputBaseObject
    {
        int Id { get; set; }
        string Description { get; set; }
    }
}
