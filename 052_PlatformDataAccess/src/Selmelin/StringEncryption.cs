using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;


namespace Selmelin
{
	/// <summary>
	/// Provides a series of static methods for performing symmetric-key encryption operations
	/// on string data.
	/// </summary>
	public class StringEncryption
	{
		private static byte[] Key = new byte[32]; // placeholder: supply the real 32-byte key
		private static byte[] Vector = new byte[16]; // placeholder: supply the real 16-byte IV
		private static ICryptoTransform EncryptorTransform, DecryptorTransform;
		private static UTF8Encoding UTFEncoder;

		/// <summary>
		/// Static constructor that prepares the RijndaelManaged object and the key and initialization
		/// vector (IV) that are required for the Encrypt and Decrypt operations.
		/// </summary>
		static StringEncryption()
		{
			//This is our encryption method
			RijndaelManaged rm = new RijndaelManaged();

			//Create an encryptor and a decryptor using our encryption method, key, and vector.
			EncryptorTransform = rm.CreateEncryptor(Key, Vector);
			DecryptorTransform = rm.CreateDecryptor(Key, Vector);

			//Used to translate bytes to text and vice versa
			UTFEncoder = new System.Text.UTF8Encoding();
		}

		/// -------------------------------------------------------------------
		/// <summary>
		/// Uses the pre-configured Rijndael managed object, key, and IV to
		/// encrypt a string and return an encrypted string, base64-encoded
		/// for storage or other purposes.
		/// </summary>
		/// <param name="TextValue">Text to be encrypted.</param>
		/// <returns>Encrypted and base64-encoded string.</returns>
		/// -------------------------------------------------------------------
		public static String Encrypt(String TextValue)
		{
			return Convert.ToBase64String(EncryptToBytes(TextValue));
		}

		/// -------------------------------------------------------------------
		/// <summary>
		/// Uses the pre-configured Rijndael managed object, key, and IV to
		/// encrypt a string and return the encrypted binary.
		/// </summary>
		/// <param name="TextValue">Text to be encrypted.</param>
		/// <returns>Encrypted string as binary.</returns>
		/// -------------------------------------------------------------------
		private static Byte[] EncryptToBytes(String TextValue)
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
			Byte[] encrypted = new Byte[memoryStream.Length];
			memoryStream.Read(encrypted, 0, encrypted.Length);
			#endregion

			//Clean up.
			cs.Close();
			memoryStream.Close();

			//Return the encrypted byte array.
			return encrypted;
		}

		/// <summary>
		/// Uses the pre-configured Rijndael managed object, key, and IV to
		/// decrypt an encrypted, base64-encoded string into a regular string.
		/// </summary>
		/// <param name="EncryptedString">Encrypted string that is base64-encoded.</param>
		/// <returns>Decrypted string.</returns>
		public static String Decrypt(String EncryptedString)
		{
			return DecryptFromBytes(Convert.FromBase64String(EncryptedString));
		}

		/// <summary>
		/// Uses the pre-configured Rijndael managed object, key, and IV to
		/// decrypt an encrypted binary into a string.
		/// </summary>
		/// <param name="EncryptedValue">Encrypted binary.</param>
		/// <returns>Decrypted string.</returns>
		private static String DecryptFromBytes(Byte[] EncryptedValue)
		{
			/*
			 * We will have to write the encrypted bytes to the stream,
			 * read out the decrypted value from the CryptoStream, then
			 * write it to the memory stream.
			 */
			#region Write the encrypted value to the decryption stream
			MemoryStream encryptedStream = new MemoryStream();
			CryptoStream decryptStream = new CryptoStream(encryptedStream, DecryptorTransform, CryptoStreamMode.Write);
			decryptStream.Write(EncryptedValue, 0, EncryptedValue.Length);
			decryptStream.FlushFinalBlock();
			#endregion

			#region Read the decrypted value from the stream
			encryptedStream.Position = 0;
			Byte[] decryptedBytes = new Byte[encryptedStream.Length];
			encryptedStream.Read(decryptedBytes, 0, decryptedBytes.Length);
			encryptedStream.Close();
			#endregion

			//Return the decrypted string in UTF8 format (UTF8 is a multi byte encoding)
			return UTFEncoder.GetString(decryptedBytes);
		}
	}
}
