using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Selmelin {
    public class StringEncryption {
        private static Byte[] Key;

        private static Byte[] Vector;

        private static ICryptoTransform EncryptorTransform, DecryptorTransform;
        private static UTF8Encoding UTFEncoder;

        static StringEncryption() {
            //This is our encryption key.
            Key = new byte[32] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
             0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
             0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
             0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            //Vector to use for encryption.
            Vector = new byte[16] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
             0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


            RijndaelManaged rj = new RijndaelManaged();

            EncryptorTransform = rj.CreateEncryptor(Key, Vector);
            DecryptorTransform = rj.CreateDecryptor(Key, Vector);

            //Used to translate bytes to text and vice versa
            UTFEncoder = new UTF8Encoding();
        }

        /// <summary>
        /// Encryption
        /// </summary>
        /// <param name="TextValue">Text to be encrypted</param>
        public static string Encrypt(string TextValue) {
            return Convert.ToBase64String(EncryptToBytes(TextValue));
        }

        /// <summary>
        /// Encrypt to bytes
        /// </summary>
        /// <param name="TextValue">Text to encrypt.</param>
        private static Byte[] EncryptToBytes(string TextValue) {
            //Translates our text value into a byte array.
            Byte[] bytes = UTFEncoder.GetBytes(TextValue);

            //Used to stream the data in and out of the CryptoStream.
            MemoryStream memoryStream = new MemoryStream();

            /*
             * We will have to write the unencrypted bytes to the stream,
             * then read the encrypted result back from the stream.
             */
            #region Write the decrypted value to the encryption stream
            CryptoStream cs;
            lock (EncryptorTransform) {
                cs = new CryptoStream(memoryStream, EncryptorTransform, CryptoStreamMode.Write);
                cs.Write(bytes, 0, bytes.Length);
                cs.FlushFinalBlock();
            }
            #endregion

            #region Read encrypted value back out of the stream
            memoryStream.Position = 0;
            byte[] encrypted = new byte[memoryStream.Length];
            memoryStream.Read(encrypted, 0, encrypted.Length);
            #endregion

            //Clean up.
            cs.Close();
            memoryStream.Close();

            return encrypted;
        }

        /// <summary>
        /// The other side: Decryption
        /// </summary>
        /// <param name="EncryptedString">Base64 String to Decrypt</param>
        public static string Decrypt(string EncryptedString) {
            return DecryptFromBytes(Convert.FromBase64String(EncryptedString));
        }

        /// <summary>
        /// Decrypts a byte array back into a string.
        /// </summary>
        /// <param name="EncryptedValue">Bytes to convert back into a string.</param>
        private static string DecryptFromBytes(Byte[] EncryptedValue) {
            #region Write the encrypted value to the decryption stream
            MemoryStream encryptedStream = new MemoryStream();
            lock (DecryptorTransform) {
                CryptoStream decryptStream = new CryptoStream(encryptedStream, DecryptorTransform, CryptoStreamMode.Write);
                decryptStream.Write(EncryptedValue, 0, EncryptedValue.Length);
                decryptStream.FlushFinalBlock();
            }
            #endregion

            #region Read the decrypted value from the stream.
            encryptedStream.Position = 0;
            Byte[] decryptedBytes = new Byte[encryptedStream.Length];
            encryptedStream.Read(decryptedBytes, 0, decryptedBytes.Length);
            encryptedStream.Close();
            #endregion
            return UTFEncoder.GetString(decryptedBytes);
        }
    }

}
