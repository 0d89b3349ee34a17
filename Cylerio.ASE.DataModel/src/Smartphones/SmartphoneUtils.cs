/*
 * Lists the smartphone platforms and the fields a smartphone list can be sorted by, with NoSort as
 * zero.
 */
namespace Cylerio.ASE.DataModel.Smartphones
{
    public enum SmartphoneKind
    {
        Iphone,
        Android
    }

    public enum SmartphoneSortType
    {
        NoSort = 0,
        UniqueIdentifier,
        Kind,
        DeviceName,
        AppVersion,
        CreationDateTime,
        LastTimeUpdated,
        NumberOfFails,
        PushId
    }
}
