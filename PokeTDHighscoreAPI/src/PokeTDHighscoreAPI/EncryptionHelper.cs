/*
 * Encrypt and Decrypt are inverses. They use DES with the static key bytes as both key and IV, and
 * carry the ciphertext as Base64. Encrypt writes the string through a CryptoStream into memory. It
 * flushes the final padded block and Base64-encodes only the bytes written. Decrypt reverses these
 * steps, so both sides must share the same key.
 */
namespace PokeTDHighscoreAPI
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    class EncryptionHelper
    {
        /// <summary>
        /// DES requires exactly 8 bytes, so this string must stay 8 ASCII characters or creating
        /// the encryptor throws.
        /// </summary>
        private static byte[] key = ASCIIEncoding.ASCII.GetBytes("CHANGEME");

        public static string Encrypt(string originalString)
        {
            if (String.IsNullOrEmpty(originalString))
            {
                throw new ArgumentNullException("The string which needs to be encrypted can not be null.");
            }
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateEncryptor(key, key), CryptoStreamMode.Write);
            StreamWriter writer = new StreamWriter(cryptoStream);
            writer.Write(originalString);
            writer.Flush();
            // Writes the last padded block. Without it, the trailing bytes would be missing from
            // memoryStream.
            cryptoStream.FlushFinalBlock();
            writer.Flush();
            // GetBuffer can be longer than the data written, so Length bounds the encoded range.
            return Convert.ToBase64String(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);

        }

        public static string Decrypt(string cryptedString)
        {
            if (String.IsNullOrEmpty(cryptedString))
            {
                throw new ArgumentNullException("The string which needs to be decrypted can not be null.");
            }
            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            // Input that is not valid Base64 throws FormatException. A wrong key or altered data
            // usually fails on padding when read.
            MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(cryptedString));
            CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoProvider.CreateDecryptor(key, key), CryptoStreamMode.Read);
            StreamReader reader = new StreamReader(cryptoStream);
            return reader.ReadToEnd();
        }
    }
}
