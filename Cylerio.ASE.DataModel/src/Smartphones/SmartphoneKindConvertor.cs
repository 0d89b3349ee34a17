/*
 * Maps SmartphoneKind values to and from their names.
 */
using System;

namespace Cylerio.ASE.DataModel.Smartphones
{
    public class SmartphoneKindConvertor
    {
        /// <summary>
        /// Returns the enum name for Android and Iphone, and null for any other value.
        /// </summary>
        public static string ToString(SmartphoneKind kind)
        {
            switch (kind)
            {
                case SmartphoneKind.Android:
                    return SmartphoneKind.Android.ToString();
                case SmartphoneKind.Iphone:
                    return SmartphoneKind.Iphone.ToString();
            }

            return null;
        }

        /// <summary>
        /// The text is lowercased before matching, so "Android" gives Android. Unknown text throws
        /// ArgumentException, and null throws NullReferenceException.
        /// </summary>
        public static SmartphoneKind ToEnum(string kind)
        {
            var kindlower = kind.ToLower();
            switch (kindlower)
            {
                case "android":
                    return SmartphoneKind.Android;
                case "iphone":
                    return SmartphoneKind.Iphone;
            }

            throw new ArgumentException("Kind is invalid " + kind);
        }
    }
}
