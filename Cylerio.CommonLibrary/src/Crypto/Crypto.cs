/*
 * Turns UTF-8 text into a self-contained Base64 package and back: the salt and IV travel in front
 * of the cipher text, so decryption needs only that package and the secret to rebuild the same
 * key. Both directions build their cipher through CreateAes, which keeps the key size and
 * derivation identical on each side.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Cylerio.CommonLibrary.Crypto
{
    /// <summary>
    /// AES-256 encryption of strings. The key is derived from the secret with PBKDF2 and a random
    /// salt; the result is Base64 of salt, IV and cipher text, so only the same secret decrypts it.
    /// </summary>
    public static class Crypto
    {
        /// <summary>
        /// Encryption writes exactly this many salt bytes first, and decryption reads exactly this
        /// many back.
        /// </summary>
        private const int SaltSize = 16;
        /// <summary>
        /// Must be the same for both methods; changing it makes existing cipher texts undecryptable
        /// with the same secret.
        /// </summary>
        private const int Iterations = 10000;

        public static string EncryptStringAes(string plainText, string secret)
        {
            if (plainText == null) throw new ArgumentNullException("plainText");
            if (string.IsNullOrEmpty(secret)) throw new ArgumentNullException("secret");

            // Given a salt size, the derivation makes a random salt, so encrypting the same text
            // twice gives different output.
            using (var keyDerivation = new Rfc2898DeriveBytes(secret, SaltSize, Iterations))
            using (var aes = CreateAes(keyDerivation))
            using (var stream = new MemoryStream())
            {
                aes.GenerateIV();
                // Layout is salt (16), IV (16, one AES block), cipher text: a 5-byte text pads to
                // one 16-byte block, 48 bytes in all, 64 Base64 characters.
                stream.Write(keyDerivation.Salt, 0, SaltSize);
                stream.Write(aes.IV, 0, aes.IV.Length);
                using (var cryptoStream = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var bytes = Encoding.UTF8.GetBytes(plainText);
                    cryptoStream.Write(bytes, 0, bytes.Length);
                }

                // Read only after the CryptoStream's block ends, because disposing it writes the
                // final padded block.
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static string DecryptStringAes(string cipherText, string secret)
        {
            if (string.IsNullOrEmpty(cipherText)) throw new ArgumentNullException("cipherText");
            if (string.IsNullOrEmpty(secret)) throw new ArgumentNullException("secret");

            var data = Convert.FromBase64String(cipherText);
            var salt = new byte[SaltSize];
            Array.Copy(data, salt, SaltSize);

            using (var keyDerivation = new Rfc2898DeriveBytes(secret, salt, Iterations))
            using (var aes = CreateAes(keyDerivation))
            {
                // AES's block is 128 bits, so 16 IV bytes follow the salt and the cipher text
                // starts at offset 32.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, SaltSize, iv, 0, iv.Length);
                aes.IV = iv;
                var offset = SaltSize + iv.Length;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var bytes = decryptor.TransformFinalBlock(data, offset, data.Length - offset);
                    return Encoding.UTF8.GetString(bytes);
                }
            }
        }

        private static Aes CreateAes(DeriveBytes keyDerivation)
        {
            var aes = Aes.Create();
            aes.KeySize = 256;
            // 32 bytes make the 256-bit key; taken first from a fresh derivation, so the same
            // secret and salt give the same key in both methods.
            aes.Key = keyDerivation.GetBytes(32);
            return aes;
        }
    }
}
