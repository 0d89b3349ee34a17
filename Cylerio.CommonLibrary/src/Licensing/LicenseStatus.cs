/*
 * Flag bits recording which license checks passed, plus combined values.
 */
namespace Cylerio.CommonLibrary.Licensing
{
    using System;
    
    [Flags]
    public enum LicenseStatus
    {
        Unknown = 0,
        Validated = 1,
        ProductValid = 2,
        ExpirationValid = 4,
        OptionsValid = 8,
        HashValid = 16,
        /// <summary>
        /// 23 = 1+2+4+16, every bit except OptionsValid, while 31 sets all five.
        /// </summary>
        CompletelyValidWithoutOptions = 23,
        CompletelyValid = 31
    }

}
