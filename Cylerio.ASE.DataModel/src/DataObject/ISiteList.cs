/*
 * Site list contract that adds a site from an integer and program-type text.
 */
namespace Cylerio.ASE.DataModel.DataObject
{
    public interface ISiteList
    {
        bool AddSite(int id, string programType);
    }
}
