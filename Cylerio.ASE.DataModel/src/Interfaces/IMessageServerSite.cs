/*
 * Exposes a read-only integer SiteId and a read-only Name.
 */
namespace Cylerio.ASE.DataModel.Interfaces
{
    public interface IMessageServerSite
    {
        int SiteId { get; }
        string Name { get; }

    }
}
