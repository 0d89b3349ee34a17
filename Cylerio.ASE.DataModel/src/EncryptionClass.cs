/*
 * Encrypts and decrypts text with Rijndael using the Key and IV fields below, either to and from a
 * file of raw cipher bytes or to and from a Base64 string. Each method builds a new
 * RijndaelManaged and puts a StreamWriter or StreamReader on a CryptoStream over a file or memory
 * stream, so text is encoded as UTF-8 before encryption. What EncryptToFile writes is what
 * DecryptFromFile reads, and what EncryptString returns is what DecryptString takes, as long as
 * Key and IV stay the same. Only DecryptFromFile catches errors, logging them and returning null;
 * the other methods let exceptions reach the caller.
 */
using Cylerio.CommonLibrary.Logging;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Cylerio.ASE.DataModel
{
    /// <summary>
    /// Key and IV are instance fields used by all four methods. The IV must stay 16 bytes to match
    /// Rijndael's default 128-bit block, or creating the transform fails.
    /// </summary>
    public class EncryptionClass
    {
        //16 bytes required for Rijndael > 24 for 192, 32 for 256
        byte[] Key = new byte[16] /* KEY_PLACEHOLDER */;

        //Change on renewal
        byte[] IV = new byte[16] /* IV_PLACEHOLDER */;

        /// <summary>
        /// Creates the file, or truncates it if it exists because of FileMode.Create, then writes
        /// the encrypted bytes of input with no Base64 step. Errors are not caught here.
        /// </summary>
        public void EncryptToFile(string fileName, string input)
        {
            // Create a new instance of the RijndaelManaged 
            // class.  This generates a new key and initialization  
            // vector (IV). 
            RijndaelManaged myRijndael = new RijndaelManaged();

            // The using blocks stack the streams as text writer, then CryptoStream, then file, so
            // writes pass through encryption before they reach the disk.
            using (FileStream fStream = File.Open(fileName, FileMode.Create, FileAccess.Write))
            using (CryptoStream cStream = new CryptoStream(fStream, myRijndael.CreateEncryptor(Key, IV), CryptoStreamMode.Write))
            using (StreamWriter sWriter = new StreamWriter(cStream))
            {
                sWriter.Write(input);
                // Closing the writer first pushes its buffered text into the CryptoStream, which
                // then writes the final padded block before the file is closed.
                sWriter.Close();
                cStream.Close();
                fStream.Close();
            }
        }

        /// <summary>
        /// A successful read always returns a string, possibly empty, so null means something
        /// failed, for example a missing file or a wrong Key or IV.
        /// </summary>
        public string DecryptFromFile(string fileName)
        {
            try
            {
                RijndaelManaged myRijndael = new RijndaelManaged();

                using (FileStream fStream = File.Open(fileName, FileMode.Open, FileAccess.Read))
                using (CryptoStream cStream = new CryptoStream(fStream, myRijndael.CreateDecryptor(Key, IV), CryptoStreamMode.Read))
                using (StreamReader sReader = new StreamReader(cStream))
                {
                    // ReadToEnd runs the decryption to the end of the file. Padding is checked on
                    // the last block, so a wrong key usually fails here.
                    string output = sReader.ReadToEnd();
                    sReader.Close();
                    cStream.Close();
                    fStream.Close();
                    return output;
                }
            }
            catch (Exception ex) { Logger.LogException(ex); }
            return null;
        }

        public string EncryptString(string input)
        {
            // Null or empty input is returned as it is, and DecryptString does the same, so ""
            // round-trips to "".
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            string cipherText = null;

            ICryptoTransform encryptor = new RijndaelManaged().CreateEncryptor(Key, IV);
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                using (StreamWriter writer = new StreamWriter(cs))
                {
                    // The writer's using block has to end before ToArray, because disposing it
                    // flushes the CryptoStream's final padded block into ms.
                    writer.Write(input);
                }

                // Example with the default CBC mode and PKCS7 padding: "hello" becomes 5 UTF-8
                // bytes, is padded to one 16-byte block, and that block is 24 Base64 characters.
                cipherText = Convert.ToBase64String(ms.ToArray());
            }

            return cipherText;
        }

        public string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }

            RijndaelManaged myRijndael = null;
            string plaintext = null;
            try
            {
                // FromBase64String throws FormatException on input that is not Base64. Nothing
                // catches it here, and myRijndael has not been created yet at that point.
                using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    myRijndael = new RijndaelManaged();
                    myRijndael.Key = Key;
                    myRijndael.IV = IV;

                    // This is the same as passing Key and IV directly, because the properties were
                    // just set from those fields.
                    ICryptoTransform decryptor = myRijndael.CreateDecryptor(myRijndael.Key, myRijndael.IV);

                    using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    using (StreamReader reader = new StreamReader(cs))
                    {

                        plaintext = reader.ReadToEnd();
                    }
                }
            }
            finally
            {
                // The null check covers the case where decoding threw before myRijndael was
                // assigned. Clear runs whether decryption succeeded or threw.
                if (myRijndael != null)
                {
                    myRijndael.Clear();
                }
            }
            return plaintext;
        }
    }
}
