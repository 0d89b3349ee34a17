/*
 * Flags enum of 31 option bits, Option1 to Option31, each a distinct power of two from 1 up to
 * 2^30. Options combine with bitwise OR, and None is the empty set. The ulong backing type leaves
 * the upper 33 bits without names.
 */
namespace Cylerio.CommonLibrary.Licensing
{
    using System;

    [Flags]
    public enum LicenseOptions : ulong
    {
        None = 0,
        Option1 = 1,
        Option2 = 2,
        Option3 = 4,
        Option4 = 8,
        Option5 = 16,
        Option6 = 32,
        Option7 = 64,
        Option8 = 128,
        Option9 = 256,
        Option10 = 512,
        Option11 = 1024,
        Option12 = 2048,
        Option13 = 4096,
        Option14 = 8192,
        Option15 = 16384,
        Option16 = 32768,
        Option17 = 65536,
        Option18 = 131072,
        Option19 = 262144,
        Option20 = 524288,
        Option21 = 1048576,
        Option22 = 2097152,
        Option23 = 4194304,
        Option24 = 8388608,
        Option25 = 16777216,
        Option26 = 33554432,
        Option27 = 67108864,
        Option28 = 134217728,
        Option29 = 268435456,
        Option30 = 536870912,
        Option31 = 1073741824
    }
}
