/*
 * Stored passwords of the software distribution objects (preferred servers, source paths,
 * credential sets) as text: the shared secret's RC4 of the UTF-8 text (Data's Encrypterizer),
 * Base64-encoded, as the suite's behaviors store theirs.
 */
using System;
using System.Text;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public static class Encrypterizer
	{
		public static string EncryptString(string value)
		{
			return Convert.ToBase64String(CyviVia.ManagementSuite.Data.Encrypterizer.Crypt(CyviVia.ManagementSuite.Data.Encrypterizer.GetKey(), Encoding.UTF8.GetBytes(value ?? "")));
		}

		/// <summary>
		/// Text that is not Base64 throws a FormatException.
		/// </summary>
		public static string DecryptString(string value)
		{
			return Encoding.UTF8.GetString(CyviVia.ManagementSuite.Data.Encrypterizer.Crypt(CyviVia.ManagementSuite.Data.Encrypterizer.GetKey(), Convert.FromBase64String(value ?? "")));
		}
	}
}
