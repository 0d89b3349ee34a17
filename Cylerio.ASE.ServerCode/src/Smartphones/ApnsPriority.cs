/*
 * Push priority levels, with explicit values 5 and 10 as APNs expects.
 */
namespace Cylerio.ASE.ServerCode.Smartphones
{
    
    public enum ApnsPriority
    {
        Low = 5,
        High = 10,
    }
}
