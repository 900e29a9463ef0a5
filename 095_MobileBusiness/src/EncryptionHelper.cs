using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Mobile.Business
{
    /// <summary>
    /// Helper to encrypt and decrypt strings (as UTF-8) to and from Base64 text
    /// </summary>
    public class EncryptionHelper
    {
        private static byte[] key = Encoding.ASCII.GetBytes("KEY_HERE");
        private static byte[] vector = Encoding.ASCII.GetBytes("IV_HERE_");

        /// <summary>
        /// Encrypts the string and returns it as Base64 text
        /// </summary>
        /// <param name="original">The plain string</param>
        /// <returns>The encrypted string as Base64 text</returns>
        public static string Encrypt(string original)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] plainBytes = encoding.GetBytes(original);

            DES des = new DESCryptoServiceProvider();
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateEncryptor(key, vector), CryptoStreamMode.Write);

            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
            cryptoStream.FlushFinalBlock();

            byte[] encryptedBytes = memoryStream.ToArray();
            string encryptedString = Convert.ToBase64String(encryptedBytes);
            return encryptedString;
        }

        /// <summary>
        /// Decrypts Base64 text produced by Encrypt
        /// </summary>
        /// <param name="encryptedString">The encrypted Base64 text</param>
        /// <returns>The plain string</returns>
        public static string Decrypt(string encryptedString)
        {
            byte[] encryptedBytes = Convert.FromBase64String(encryptedString);

            DES des = new DESCryptoServiceProvider();
            MemoryStream memoryStream = new MemoryStream(encryptedBytes);
            CryptoStream cryptoStream = new CryptoStream(memoryStream, des.CreateDecryptor(key, vector), CryptoStreamMode.Read);

            byte[] plainBytes = new byte[encryptedBytes.Length];
            int total = 0, read;
            while ((read = cryptoStream.Read(plainBytes, total, plainBytes.Length - total)) > 0)
                total += read;

            return Encoding.UTF8.GetString(plainBytes, 0, total);
        }
    }
}
