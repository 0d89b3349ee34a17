/*
 * Contract that takes domains one call at a time, each as an int and a name.
 */
namespace Cylerio.ASE.DataModel.DataObject
{
    public interface IDomainListChangedObject
    {
        bool AddDomain(int id, string name);
    }
}
