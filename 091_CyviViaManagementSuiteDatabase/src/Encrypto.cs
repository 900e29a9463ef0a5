/*
 * Encrypts licensing log text with the maker's RSA public key (the key Ldpgp checks signatures
 * with), so only the holder of the private key can read what the licence managers log. The UTF-8
 * text is cut into blocks that fit the key with PKCS#1 v1.5 padding; each encrypted block is
 * written in Base64, blocks separated by a space.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CyviVia.ManagementSuite.Database
{
    public class Encrypto
    {
        public static string EncryptRSA(string text)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(Ldpgp.CyviviaPublicKey);
                byte[] data = Encoding.UTF8.GetBytes(text);
                int block = rsa.KeySize / 8 - 11;
                StringBuilder result = new StringBuilder();
                for (int offset = 0; offset < data.Length; offset += block)
                {
                    byte[] part = new byte[Math.Min(block, data.Length - offset)];
                    Array.Copy(data, offset, part, 0, part.Length);
                    if (result.Length > 0)
                    {
                        result.Append(' ');
                    }
                    result.Append(Convert.ToBase64String(rsa.Encrypt(part, false)));
                }
                return result.ToString();
            }
        }
    }
}
