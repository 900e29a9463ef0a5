/*
 * Signs data with the core's signing certificates, so that a client can check that a policy reply
 * came from its core. The certificates are the PKCS#12 files (*.pfx, no password) in the folder
 * named by SigningCertificates under HKLM\SOFTWARE\CyviVia\ManagementSuite\Setup. SignData signs
 * with each of them (RSA, SHA-256, PKCS#1) and answers how many signatures it made; Hashes[i] is
 * the thumbprint of the certificate that made Signatures[i] (Base64).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.Information
{
	public class Signature : IDisposable
	{
		private readonly List<X509Certificate2> _certificates = new List<X509Certificate2>();

		public string[] Hashes { get; private set; }
		public string[] Signatures { get; private set; }

		public Signature()
		{
			Hashes = new string[0];
			Signatures = new string[0];
			string folder = null;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup"))
			{
				if (key != null)
					folder = key.GetValue("SigningCertificates") as string;
			}
			if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
				return;
			foreach (string file in Directory.GetFiles(folder, "*.pfx"))
				_certificates.Add(new X509Certificate2(file, "", X509KeyStorageFlags.Exportable));
		}

		public int SignData(byte[] data)
		{
			List<string> hashes = new List<string>();
			List<string> signatures = new List<string>();
			foreach (X509Certificate2 certificate in _certificates)
			{
				RSA key = certificate.GetRSAPrivateKey();
				if (key == null)
					continue;
				signatures.Add(Convert.ToBase64String(key.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)));
				hashes.Add(certificate.Thumbprint);
			}
			Hashes = hashes.ToArray();
			Signatures = signatures.ToArray();
			return Signatures.Length;
		}

		public void Dispose()
		{
			foreach (X509Certificate2 certificate in _certificates)
				certificate.Reset();
			_certificates.Clear();
		}
	}
}
