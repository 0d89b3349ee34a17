/*
 * Enumerates four status values, which DbStatusEventArgs carries alongside error text.
 */
namespace Cylerio.ASE.CommonLibrary
{
    public enum DbStatus
    {
        NotConnected,
        Busy,
        Ready,
        Error
    }
}
