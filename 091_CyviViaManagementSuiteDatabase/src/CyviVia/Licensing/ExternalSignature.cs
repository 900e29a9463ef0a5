/*
 * Checks a detached RSA signature over the SHA-1 hash of a file, using a public key in the .NET
 * XML key format. The signature file is read and the data file hashed first. A cached
 * RSACryptoServiceProvider is then created once, from the current user's default key container or,
 * failing that, the machine key store. If neither can be opened, a nested helper rebuilds the key
 * as a CryptoAPI public key blob and checks the same hash through advapi32. Every step appends to
 * a caller-supplied debug string, and any exception yields false instead of propagating.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CyviVia.Licensing
{
	/// <summary>
	/// Tool that supports verification of license data which has already
	/// been signed with the ExternalSigned app
	/// </summary>
	internal class ExternalSignature
	{
		#region Properties

		/// <summary>
		/// These store flags are static and shared by all callers. They are read only while a
		/// provider is being created, so changing them has no effect once a provider is cached.
		/// </summary>
		protected static bool _bUseDefaultStore = true;
		/// <summary>Use the default store, this is the store of the current user</summary>
		public static bool UseDefaultStore 
		{
			get { return _bUseDefaultStore;}
			set { _bUseDefaultStore = value;}
		}
		protected static bool _bUseMachineStore = true;
		/// <summary>
		/// Use the machine store, this is a machine wide key store location.
		/// </summary>
		public static bool UseMachineStore 
		{
			get { return _bUseMachineStore;}
			set { _bUseMachineStore = value;}
		}

		/// <summary>
		/// Consulted only when neither key store produced a provider.
		/// </summary>
		protected static bool _bUseCryptoAPI = true;
		/// <summary>
		/// Use the low-level crypto api when the other methods fail.
		/// </summary>
		public static bool UseCryptoApi
		{
			get { return _bUseCryptoAPI; }
			set { _bUseCryptoAPI = value; }
		}
		/// <summary>
		/// Created by the first verification that can open a key store and reused afterwards. Each
		/// call loads its own public key into it.
		/// </summary>
		protected static RSACryptoServiceProvider _rsaProvider = null;


		#endregion  // Properties

		#region Methods

		/// <summary>Verify a signed file</summary>
		/// <param name="filepath">Path to the unsigned data</param>
		/// <param name="signaturefile">Path to signature file</param>
		/// <param name="xmlPublicKey">Public key in XML format</param>
		public static bool VerifyExternalSignature(string filepath, string signaturefile, string xmlPublicKey)
		{
			string debug = string.Empty;
			// Discards the diagnostic text by passing a throwaway local string.
			return VerifyExternalSignature(filepath, signaturefile, xmlPublicKey, ref debug);
		}

		/// <summary>Verify a signed file</summary>
		/// <param name="filepath">Path to the unsigned data</param>
		/// <param name="signaturefile">Path to signature file</param>
		/// <param name="xmlPublicKey">Public key in XML format</param>
		public static bool VerifyExternalSignature(string filepath, string signaturefile, string xmlPublicKey, ref string debug)
		{
			try 
			{
				// debug is only ever appended to, so a caller can pass an existing log and keep
				// its earlier content.
				debug += string.Format("\r\n VerifyExternalSignature filepath = {0}", filepath);
				
				// Get the signature
				FileStream fs = File.Open(signaturefile, FileMode.Open, FileAccess.Read, FileShare.Read);
				// The whole signature is read into one buffer sized to the signature file's
				// length.
				byte[] signature = new byte[fs.Length];
				fs.Read(signature, 0, (int)fs.Length);
				fs.Close();

				// Get the hash
				fs = File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.Read);
				SHA1Managed sha = new SHA1Managed();
				// ComputeHash reads the stream to its end, so the data file is hashed without
				// being loaded whole into memory.
				byte[] hash = sha.ComputeHash(fs);
				fs.Close();

				// If both key stores fail, the field stays null. Every later call then tries
				// creation again before falling back.
				if (_rsaProvider == null)
				{
					_rsaProvider = CreateRSAProvider(ref debug);
					if (_rsaProvider == null)
					{
						if (UseCryptoApi)
						{
							CryptoAPISignature capiSignature = new CryptoAPISignature();
							// The CryptoAPI path receives the already computed SHA-1 hash rather
							// than the file, so both paths check the same digest.
							return capiSignature.VerifySignature(hash, signature, xmlPublicKey, ref debug);
						}
						return false;
					}
				}

				// Loading the key on every call lets one cached provider check signatures made
				// with different public keys.
				_rsaProvider.FromXmlString(xmlPublicKey);

				// Verify hash and signature
				bool result = _rsaProvider.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), signature);
				debug += string.Format("\r\n VerifyExternalSignature return value = {0}", result.ToString());

				return result;
			}
			catch (Exception ex) 
			{
				// Missing files, malformed key XML and provider errors all end here as false, with
				// the full exception text added to debug.
				Trace.WriteLine("Exception when verifying signature : " + ex.Message);
				debug += string.Format("\r\n VerifyExternalSignature exception = {0}", ex.ToString());

				return false;
			}
		}

		/// <summary>
		/// Tries the current user's default container first, then a machine-store container. Each
		/// store is tried only if its flag is set, and a CryptographicException just moves on to
		/// the next. Returns null when both are skipped or fail.
		/// </summary>
		protected static RSACryptoServiceProvider CreateRSAProvider(ref string debug)
		{
			// Default store
			if (UseDefaultStore)
			{
				try
				{
					CspParameters cspParams = new CspParameters();
					cspParams.KeyContainerName = "CyviViaSignatureVerification";
					cspParams.Flags = CspProviderFlags.UseDefaultKeyContainer;

					return new RSACryptoServiceProvider(cspParams);
				}
				catch (CryptographicException ex)
				{
					debug += "\r\n Exception loading the default serivce provider, this is expected if running as a service.";
					debug += "\r\n  " + ex.ToString();
				}
			}

			// Machine store
			if (UseMachineStore)
			{
				try
				{
					CspParameters cspParams = new CspParameters();
					// The container name includes the user's domain name, so each domain uses its
					// own machine-level container.
					cspParams.KeyContainerName = "CyviViaSignatureVerification." + Environment.UserDomainName;
					cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
					RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParams);
					// With persistence off, the key loaded into this provider is not kept in the
					// machine container once the provider is released.
					rsaProvider.PersistKeyInCsp = false;

					return rsaProvider;
				}
				catch (CryptographicException ex)
				{
					debug += "\r\n Exception loading the machine key store.";
					debug += "\r\n This problem will occur when the user does not have access to the ‘\\Documents and Settings\\All Users\\Application Data\\Microsoft\\Crypto\\RSA\\MachineKeys' directory.";
					debug += "\r\n  " + ex.ToString();
				}
			}

			// Fail
			return null;
		}

		/// <summary>
		/// This class is used to verify a signature using the CryptoApi directly.
		/// </summary>
		protected class CryptoAPISignature 
		{
			/// <summary>
			/// CryptoAPI values passed to the advapi32 calls below. CRYPT_VERIFYCONTEXT opens a
			/// provider without a key container, which is enough for checking with an imported
			/// public key.
			/// </summary>
			protected uint ALG_TYPE_ANY = 0;
			protected uint ALG_CLASS_HASH = (4<<13);
			protected uint ALG_SID_SHA1 = 4;
			protected uint PROV_RSA_FULL = 1;
			protected uint CRYPT_VERIFYCONTEXT = 0xF0000000;
			protected IntPtr CERT_STORE_PROV_MEMORY = (IntPtr)2; //order should be 8 bytes
			protected uint X509_ASN_ENCODING = 0x00000001;
			/// <summary>
			/// Equals ALG_CLASS_HASH | ALG_TYPE_ANY | ALG_SID_SHA1: (4 &lt;&lt; 13) = 0x8000, then
			/// 0x8000 | 0 | 4 = 0x8004.
			/// </summary>
			protected uint CALG_SHA1 = 0x00008004;
			protected uint HP_HASHVAL = 0x0002;
			[DllImport("advapi32.dll", SetLastError=true, CharSet=CharSet.Auto)]
			public static extern bool CryptAcquireContext(ref IntPtr hProv,
				string pszContainer,
				string pszProvider,
				UInt32 dwProvType,
				UInt32 dwFlags);

			[DllImport("advapi32.dll", SetLastError=true)]
			public static extern bool CryptReleaseContext(IntPtr hProv, 
				UInt32 dwFlags);

			[DllImport("Advapi32.dll", SetLastError=true)]
			public static extern bool CryptImportKey(
				IntPtr hProv,
				byte[] pbKeyData,     //Blob data
				UInt32 dwDataLen,   //Length of blob
				IntPtr hPubKey,       //optional
				UInt32 dwFlags,       //flags
				ref IntPtr hKey);    //Key handle reference

			[DllImport("Advapi32.dll", SetLastError=true)]
			public static extern bool CryptDestroyKey(IntPtr hKey);

			[DllImport("advapi32.dll", SetLastError=true)]
			public static extern bool CryptCreateHash(
				IntPtr hProv,
				UInt32 Algid,
				IntPtr hKey,  //optional if we were doing MACing/HMACing
				UInt32 dwFlags,
				ref IntPtr phHash);                                  //handle of new hash object

			[DllImport("advapi32.dll", SetLastError=true, CharSet=CharSet.Auto)]
			public static extern bool CryptSetHashParam(
				IntPtr hHash,
				UInt32 dwParam,
				byte[] pbData,
				UInt32 dwFlags);

			[DllImport("advapi32.dll", SetLastError=true)]
			public static extern bool CryptDestroyHash(IntPtr hHash);

			/// <summary>
			/// The ANSI entry point is named explicitly; the description argument is always passed
			/// as null by this code.
			/// </summary>
			[DllImport("advapi32.dll", SetLastError=true, CharSet=CharSet.Auto)]
			public static extern bool CryptVerifySignatureA(
				IntPtr hHash,						//handle of signed hash object
				byte[] pbSignature,					//signature to be verified
				UInt32 dwSigLen,					//length of signature
				IntPtr hPubKey,						//handle of signer's public key
				string szDescription,				//string describing data (must be Null)
				UInt32 dwFlags);

			/// <summary>
			/// These Pack=1 layouts match the 8-byte header and 12-byte RSA fields at the start of
			/// a CryptoAPI public key blob. The blob itself is written field by field, not by
			/// marshalling these structs.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Pack=1)]  
			public struct BLOBHEADER 
			{
				public byte bType;
				public byte bVersion;
				public Int16 reserverd;
				public uint aiKeyAlg;
			}

			[StructLayout(LayoutKind.Sequential, Pack=1)]  
				public struct RSAPUBKEY 
			{
				public uint magic;
				public uint bitlen;
				public uint pubexp;
			}

			protected void WriteBytes(MemoryStream stream, byte[] data)
			{
				stream.Write(data, 0, data.Length);
			}

			/// <summary>
			/// Builds a public key blob from the Modulus and Exponent child elements of the key
			/// XML. Returns null if either element is missing or if the exponent is longer than
			/// four bytes, because pubexp is a 32-bit field.
			/// </summary>
			protected byte[] XmlToPublicKeyBlob(string xmlInfo)
			{
				byte[] bModulus = null;
				byte[] bExponent = null;

				XmlDocument xd = new XmlDocument();
				// With a null resolver, the parser does not fetch external resources referenced by
				// the XML.
				xd.XmlResolver = null;
				xd.LoadXml(xmlInfo);

				// Key elements are looked for only under the document's first child node, and
				// their names are matched without regard to case.
				XmlNode publicKeyNode = xd.ChildNodes[0];

				foreach (XmlNode node in publicKeyNode.ChildNodes)
				{
					string value = node.InnerText;
					if (value != null)
					{
						switch (node.Name.ToLower())
						{
							case "modulus":
								bModulus = Convert.FromBase64String(value);
								break;
							case "exponent":
								bExponent = Convert.FromBase64String(value);
								break;
						}
					}
				}

				if (bModulus == null || bExponent == null || bExponent.Length > 4)
				{
					return null;
				}
			
				// Blob header
				BLOBHEADER blobHeader;
				blobHeader.bType = 6; //Public Key
				blobHeader.bVersion = 2;
				blobHeader.reserverd = 0;
				blobHeader.aiKeyAlg = 0x0000A400; // RSA key exchange

				// RSA public key structure
				RSAPUBKEY rsaPubKey;
				rsaPubKey.magic = 0x31415352; // "RSA1"
				// The bit length follows from the modulus size: a 128-byte modulus gives 1024
				// bits.
				rsaPubKey.bitlen = (uint)(bModulus.Length*8);
				rsaPubKey.pubexp = 0;

				// Each exponent byte is placed eight bits above the previous one. For example,
				// bytes 01 00 01 give 0x01 | 0x00 << 8 | 0x01 << 16 = 0x10001 (65537).
				int offset = 0;
				foreach(byte b in bExponent)
				{
					rsaPubKey.pubexp |= ((uint)b) << offset;
					offset += 8;
				}

				// Create a memory stream
				int size = 12 + 8 + bModulus.Length;
				MemoryStream pubKeyBlob = new MemoryStream(size);
				pubKeyBlob.WriteByte(blobHeader.bType);
				pubKeyBlob.WriteByte(blobHeader.bVersion);
				WriteBytes(pubKeyBlob, BitConverter.GetBytes(blobHeader.reserverd));
				WriteBytes(pubKeyBlob, BitConverter.GetBytes(blobHeader.aiKeyAlg));
				WriteBytes(pubKeyBlob, BitConverter.GetBytes(rsaPubKey.magic));
				WriteBytes(pubKeyBlob, BitConverter.GetBytes(rsaPubKey.bitlen));
				WriteBytes(pubKeyBlob, BitConverter.GetBytes(rsaPubKey.pubexp));
				// The modulus is written in reverse because the blob stores it little-endian,
				// while the XML value is big-endian.
				pubKeyBlob.Write(ReverseBytes(bModulus), 0, bModulus.Length);

				// GetBuffer returns the stream's underlying array. Since the capacity equals the
				// exact number of bytes written, that array holds only the blob.
				return pubKeyBlob.GetBuffer();
			}

			/// <summary>Returns a reversed copy of the buffer.</summary>
			/// <param name="data"></param>
			protected byte[] ReverseBytes(byte[] data)
			{
				// Works on a new array, so the caller's buffer is left unchanged.
				byte[] result = new byte[data.Length];
				for (int i=0; i<data.Length; i++)
				{
					result[i] = data[data.Length - 1 - i];
				}

				return result;
			}

			/// <summary>
			/// Verify the signature directly with the Crypto API.  This should
			/// be a last resort once the other methods are explored and fail.
			/// </summary>
			public bool VerifySignature(byte[] hash, byte[] signature, string xmlPublicKey, ref string debug)
			{
				// CryptoAPI expects the signature little-endian, the reverse of the byte order the
				// .NET provider uses.
				signature = ReverseBytes(signature);

				// Acquire an RSA key context
				debug += string.Format("Attempting signature validation using CryptoAPI\r\n");
				IntPtr hProv = IntPtr.Zero;
				// CRYPT_VERIFYCONTEXT with a null container needs no stored key, so this call does
				// not depend on the key containers that failed earlier.
				if (!CryptAcquireContext(ref hProv,
					null,
					null,
					PROV_RSA_FULL,
					CRYPT_VERIFYCONTEXT ))
				{
					debug += string.Format("Failed to get provider, {0}\r\n", Marshal.GetLastWin32Error());
					return false;
				}

				// Stays false unless every step succeeds. Handles acquired below are released in
				// reverse order, first the hash, then the key, then the provider context, whatever
				// the outcome.
				bool bResult = false;

				// Import the public key into the CSP
				byte[] keyData = XmlToPublicKeyBlob(xmlPublicKey);
				if(keyData != null)
				{
					IntPtr hKey = IntPtr.Zero;
					if (CryptImportKey(hProv, keyData, (uint)keyData.Length, IntPtr.Zero, 0, ref hKey) )
					{
						// Create the hash object
						//  CALG_SHA1 (32772 - 0x00008004)
						IntPtr hHash = IntPtr.Zero;
						// The hash object starts empty and then receives the precomputed digest
						// through HP_HASHVAL, so no data is hashed here. The supplied digest has
						// to be a SHA-1 value.
						if (CryptCreateHash(hProv, CALG_SHA1, IntPtr.Zero, 0, ref hHash) )
						{
							// Set hash value on hash object
							if (CryptSetHashParam(hHash, HP_HASHVAL, hash, 0))
							{
								// A mismatched or malformed signature both make this call return
								// false, and the Win32 error code is then logged to debug.
								if (CryptVerifySignatureA( hHash,
									signature,
									(uint)signature.Length,
									hKey,
									null,  // Must be null
									0)
									)
								{
									bResult = true;
								}
								else
								{
									debug += string.Format("Failed to validate signature, {0}\r\n", Marshal.GetLastWin32Error());
								}
							}
							else
							{
								debug += string.Format("Failed to import the hash value, {0}\r\n", Marshal.GetLastWin32Error());
							}

							// Finally, release the hash object
							CryptDestroyHash(hHash);
						}
						else
						{
							debug += string.Format("Failed to create the hash, {0}\r\n", Marshal.GetLastWin32Error());
						}

						// Release the key object
						CryptDestroyKey(hKey);
					}
					else
					{
						debug += string.Format("Failed to import the public key, {0}\r\n", Marshal.GetLastWin32Error());
					}
				}
				else
				{
					debug += "Failed to get public key information.\r\n";
				}

				//Release the key container
				CryptReleaseContext(hProv, 0);

				return bResult;
			}
		}  // Verify-only Crypto API
		#endregion // Methods
	}
}
