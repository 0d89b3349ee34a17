/*
 * Adds a nullable integer Alias to an object that has an Id.
 */
namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IId_Alias_Object : IId_Object
    {
        int? Alias { get; set; }
    }
}
