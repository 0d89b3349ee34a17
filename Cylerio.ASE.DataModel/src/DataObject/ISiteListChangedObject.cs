/*
 * Contract that adds a site from its own integer, its domainId and a name.
 */
namespace Cylerio.ASE.DataModel.DataObject
{
    public interface ISiteListChangedObject
    {
        bool AddSite(int id, int domainId, string name);
    }
}
