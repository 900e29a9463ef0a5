/*
 * Turns a SecureString into a stored text of the form "length;ciphertext" and turns that text back
 * into a SecureString. Encryption copies the secret into a plain string, passes it to
 * EncryptionHelper.Encrypt and prefixes the original character count. Decryption splits at the
 * first semicolon, decrypts the rest with EncryptionHelper.Decrypt and appends that many
 * characters. The prefix format belongs to this class, so EncryptSecureString and
 * DecryptString(string) work as a pair.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Mobile.Public;

namespace Mobile.Business
{
    public class SecurityProvider : ISecurityProvider
    {
        /// <summary>
        /// Sets only the builder's starting capacity, which is 1023 plus three times the input
        /// length (a 10-character secret gives 1053); the builder grows if the result is longer.
        /// </summary>
        private const int MAX_ENCRYPT_LENGTH = 1023;
        [System.Security.SecurityCritical]
        private static String WrapEncryptString(SecureString plainText)
        {
            String encryptedText;
            StringBuilder builder = new StringBuilder(MAX_ENCRYPT_LENGTH + plainText.Length * 3);
            // The copy is disposed when the using ends, and the caller's SecureString is left
            // unchanged.
            using (SecureString copy = plainText.Copy())
                encryptedText = copy.ToUnsecureString();
            EncryptString(encryptedText, builder);
            encryptedText = builder.ToString();
            return encryptedText;
        }

        private static void EncryptString(string retString, StringBuilder encryptedStr)
        {
            encryptedStr.Append(EncryptionHelper.Encrypt(retString));
        }

        private static String WrapDecryptString(String encryptedText)
        {
            String retVal = String.Empty;
            StringBuilder decryptedStr = new StringBuilder(MAX_ENCRYPT_LENGTH + encryptedText.Length * 3);
            DecryptString(encryptedText, decryptedStr);
            retVal = decryptedStr.ToString();
            return retVal;
        }

        private static void DecryptString(String encryptedText, StringBuilder plainStr)
        {
            plainStr.Append(EncryptionHelper.Decrypt(encryptedText));
        }

        public string EncryptSecureString(SecureString plainText)
        {
            string retVal = WrapEncryptString(plainText);
            // For a 5-character secret with ciphertext X the stored text is "5;X"; an empty
            // ciphertext is stored as an empty string rather than "5;".
            String fullStorageText = String.Format("{0};{1}", plainText.Length, retVal);
            if (retVal.Length == 0)
            {
                fullStorageText = String.Empty;
            }
            return fullStorageText;
        }

        public SecureString DecryptString(string encryptedText)
        {
            SecureString secureStr = new SecureString();
            // A missing semicolon, or one at position 0, returns an empty SecureString. A
            // non-numeric prefix makes Convert.ToInt32 throw. For "5;X", lenIdx is 1, actualLength
            // is 5 and X is decrypted.
            Int32 lenIdx = encryptedText.IndexOf(';');
            if (lenIdx > 0)
            {
                String lenStr = encryptedText.Substring(0, lenIdx);
                int actualLength = Convert.ToInt32(lenStr);
                String encryptedStr = encryptedText.Substring(lenIdx + 1);
                String decryptedStr = WrapDecryptString(encryptedStr);

                if (decryptedStr.Length > 0)
                {
                    GCHandle handle = GCHandle.Alloc(decryptedStr, GCHandleType.Pinned);
                    try
                    {
                        for (int i = 0; i < actualLength; i++)
                        {
                            secureStr.AppendChar(decryptedStr[i]);
                        }
                    }
                    finally
                    {
                        IntPtr ptr = handle.AddrOfPinnedObject();
                        for (int i = 0; i < decryptedStr.Length; i++)
                        {
                            Marshal.WriteInt16(ptr, i * 2, 0);
                        }
                        handle.Free();
                    }
                }
            }
            return secureStr;
        }
    }
}
