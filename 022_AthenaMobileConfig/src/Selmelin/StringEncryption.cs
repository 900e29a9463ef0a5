using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Selmelin
{
	public class StringEncryption
	{

		//This key happens to be 32 bytes long, which works with the implementation of the Rijndael algorithm that we are using.  
		//If you make it longer, it won't work (the Rijndael implementation uses the first 32 bytes of this array as the key).
		private static byte[] Key = new byte[]
        {
          0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
           0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
           0x00, 0x00, 0x00, 0x00, 0x00, 0x00
        };

		//this vector happens to me 16 bytes long - same as above.
		private static byte[] Vector = new byte[] { 0xa3, 0x51, 0xaf, 0x0e, 0x1d, 0x07, 0xb6, 0x63, 0x11, 0xe7, 0x65, 0x4e, 0x1d, 0x2f, 0x65, 0x81 };

		private static ICryptoTransform EncryptorTransform, DecryptorTransform;
		private static System.Text.UTF8Encoding UTFEncoder;

		static StringEncryption()
		{

			//Set up the encryption objects
			RijndaelManaged RM = new RijndaelManaged();
			EncryptorTransform = RM.CreateEncryptor(Key, Vector);
			DecryptorTransform = RM.CreateDecryptor(Key, Vector);
			UTFEncoder = new System.Text.UTF8Encoding();

		}

		/// <summary>
		/// Encrypts the TextValue passed to it to this instances key.
		/// </summary>
		/// <param name="TextValue"></param>
		/// <returns></returns>
		public static string Encrypt(string TextValue)
		{

			return Convert.ToBase64String(EncryptToBytes(TextValue));

		}

		/// <summary>
		/// Encrypts the TextValue passed to it to this instances key.
		/// </summary>
		/// <param name="TextValue"></param>
		/// <returns></returns>
		private static byte[] EncryptToBytes(string TextValue)
		{

			//Translates our text value into a byte array.
			Byte[] bytes = UTFEncoder.GetBytes(TextValue);

			//Used to stream the data in and out of the CryptoStream.
			MemoryStream memoryStream = new MemoryStream();

			/*
			 * We will have to write the unencrypted bytes to the stream,
			 * then read the encrypted result back from the stream.
			 */
			#region Write the decrypted value to the encryption stream
			CryptoStream cs = new CryptoStream(memoryStream, EncryptorTransform, CryptoStreamMode.Write);
			cs.Write(bytes, 0, bytes.Length);
			cs.FlushFinalBlock();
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
		/// The other side: Decryption methods
		/// </summary>
		/// <param name="EncryptedString"></param>
		/// <returns></returns>
		public static string Decrypt(string EncryptedString)
		{
			return DecryptFromBytes(Convert.FromBase64String(EncryptedString));

		}

		/// <summary>
		/// Decryption when working with byte arrays.    
		/// </summary>
		/// <param name="EncryptedValue"></param>
		/// <returns></returns>
		private static string DecryptFromBytes(byte[] EncryptedValue)
		{

			#region Write the encrypted value to the decryption stream
			MemoryStream encryptedStream = new MemoryStream();
			CryptoStream decryptStream = new CryptoStream(encryptedStream, DecryptorTransform, CryptoStreamMode.Write);
			decryptStream.Write(EncryptedValue, 0, EncryptedValue.Length);
			decryptStream.FlushFinalBlock();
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
