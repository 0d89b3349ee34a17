/*
 * Converts a digit string from one base to another, each between 2 and 36, using the symbols 0-9
 * then a-z. A BigInteger holds the value, so inputs of any length fit. Input is lowercased, so
 * 'FF' and 'ff' are equal, and the bases and every character are checked before any arithmetic.
 * The value is built from the rightmost digit, then re-emitted by repeated division by the output
 * base.
 */
using System;
using System.Linq;
using System.Numerics;

namespace Cylerio.CommonLibrary.BaseConversion
{
    public static class BaseConverter
    {


        public static string Base2Base(string inString, int inBase, int outBase)
        {
            // i don't want lower or upper case characters
            inString = inString.ToLower();

            // define the range of valid characters
            string chars = "0123456789abcdefghijklmnopqrstuvwxyz";

            // check for arguments out of range
            if (inBase < 2 || inBase > chars.Length) throw new ArgumentOutOfRangeException("inBase", inBase, "values must be in the range from 2 to 36");
            if (outBase < 2 || outBase > chars.Length) throw new ArgumentOutOfRangeException("outBase", outBase, "values must be in the range from 2 to 36");

            // check if inString has valid characters
            foreach (char c in inString.ToCharArray())
            {
                // Only the first inBase symbols are digits of that base, so 'g' fails for base 16,
                // as does a sign, point or space.
                if (chars.Substring(0, inBase).IndexOf(c) == -1)
                {
                    throw new ArgumentException("this argument contains invalid characters for base-" + inBase, "inString");
                }
            }

            try
            {
                // convert from input base to base 10 decimal
                BigInteger decimalValue = 0;
                BigInteger digitMultiplier = 1;
                // Going right to left with a multiplier that grows by inBase, '1a' in base 16
                // gives 10*1 + 1*16 = 26.
                for (int i = inString.Length - 1; i >= 0; i--)
                {
                    char c = inString[i];
                    BigInteger digitValue = chars.IndexOf(c);
                    digitValue *= digitMultiplier;
                    decimalValue += digitValue;
                    digitMultiplier *= inBase;
                }


                // convert from decimal to output base
                string result = "";
                BigInteger quotient = decimalValue, remainder = 0;
                while (quotient > 0)
                {
                    quotient = BigInteger.DivRem(quotient, outBase, out remainder);
                    // Remainders come out lowest digit first, so each one is prepended; 26 in base
                    // 2 yields 11010.
                    result = chars[(int)remainder] + result;
                }

                // A zero value, from '000' or an empty string, skips the loop, and leading zeros
                // are never kept.
                if (String.IsNullOrWhiteSpace(result))
                {
                    result = "0";
                }

                return result;
            }
            catch (InsufficientMemoryException)
            {
                throw new ArgumentOutOfRangeException("inString", inString, "this value is too big and can not be converted");
            }

        }

    }
}
