/*
 * Symmetric scrambling of stored secrets (behavior passwords and the like): Crypt is RC4, so the
 * same call with the same key both encrypts and decrypts. GetKey is the key all parts share.
 */
using System.Text;

namespace CyviVia.ManagementSuite.Data
{
	public static class Encrypterizer
	{
		public static byte[] GetKey()
		{
			return Encoding.ASCII.GetBytes("CyviVia.ManagementSuite.SharedSecret");
		}

		public static byte[] Crypt(byte[] key, byte[] data)
		{
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++)
				s[i] = (byte)i;
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + s[i] + key[i % key.Length]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
			}
			byte[] result = new byte[data.Length];
			for (int n = 0, i = 0, j = 0; n < data.Length; n++)
			{
				i = (i + 1) & 0xFF;
				j = (j + s[i]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
				result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
			}
			return result;
		}
	}
}
