using System;
using System.Data;
using System.Text.RegularExpressions;
using Cylerio.CommonLibrary.Crypto;

namespace Cylerio.CommonLibrary.Extensions
{
    // Extensions must be defined in a static class
    public static class Extensions
    {
        /// <summary>
        /// This is the default secret for Encrypted and Decrypted; a string can only be decrypted
        /// with the same secret that encrypted it.
        /// </summary>
        private const string Secret = "<SECRET_PLACEHOLDER>";

        /// <summary>
        /// puts a string into the "length-box" based on the length specified
        /// </summary>
        /// <param name="originalString">the string to cut, originally typed public</param>
        /// <param name="cutOffLength">specify the size (length) in characters to "cut-off"</param>
        /// <returns>a new string which is bounded by the argument specified</returns>
        public static string CutOff(this string originalString, int cutOffLength)
        {
            // A negative length is rejected; zero returns an empty string.
            if (cutOffLength < 0)
            {
                // ArgumentOutOfRangeException would be a reasonable exception to throw
                throw new ArgumentOutOfRangeException("cutOffLength", 
                    cutOffLength,
                    "this is not a valid string length");
            }

            // null passes through unchanged; "abcdef".CutOff(3) gives "abc".
            if (originalString != null && originalString.Length > cutOffLength)
            {
                return originalString.Remove(cutOffLength);
            }

            return originalString;
        }

        /// <summary>
        /// Checks the string to be limited to a certain number of characters.
        /// </summary>
        /// <param name="stringToCheck">the string to be checked</param>
        /// <param name="maxLength">specify the maximum length of the allowed string</param>
        /// <returns>the checked string</returns>
        public static string WithMaxLength(this string stringToCheck, int maxLength)
        {
            // null and strings exactly maxLength long pass; anything longer throws
            // ConstraintException.
            if (stringToCheck != null && stringToCheck.Length > maxLength)
            {
                throw new ConstraintException("string exceeds maximum length");
            }

            return stringToCheck;
        }

        /// <summary>
        /// Checks if a string is null,empty or contains white spaces.
        /// </summary>
        /// <returns>boolean indicating the validity of the string</returns>
        public static bool IsNullOrBlanc(this string stringToCheck)
        {
            return string.IsNullOrWhiteSpace(stringToCheck);
        }

        /// <summary>
        /// Encrypts a string using AES256 encryption.
        /// </summary>
        /// <returns>the encrypted string</returns>
        public static string Encrypted(this string stringToEncrypt, string secret = Secret)
        {
            return Crypto.Crypto.EncryptStringAes(stringToEncrypt, secret);
        }

        /// <summary>
        /// Decrypts a string using AES256 encryption.
        /// </summary>
        /// <returns>the decrypted string</returns>
        public static string Decrypted(this string stringToDecrypt, string secret = Secret)
        {
            return Crypto.Crypto.DecryptStringAes(stringToDecrypt, secret);
        }

        /// <summary>
        /// Replaces a string regardless case sensitivity.
        /// </summary>
        /// <returns>the changed string</returns>
        public static string ReplaceCi(this string stringToChange, 
            string oldValue, string newValue)
        {
            // The escape makes oldValue match literally, and doubling "$" keeps "$1" in newValue
            // from being read as a group reference.
            return Regex.Replace(stringToChange,
                Regex.Escape(oldValue), newValue.Replace("$", "$$"),
                RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Tells if a string contains another string regardless case sensitivity.
        /// </summary>
        /// <returns>the boolean if contains or not contains</returns>
        public static bool ContainsCi(this string stringToSearchIn,
            string stringToSearchFor)
        {
            // Replacing each case-insensitive match with the search text itself turns it into an
            // exact match, which the ordinal Contains then finds. For example, "Hello World"
            // becomes "Hello WORLD" when searching for "WORLD".
            return ReplaceCi(stringToSearchIn, 
                stringToSearchFor, 
                stringToSearchFor).Contains( stringToSearchFor );
        }
    }
}
