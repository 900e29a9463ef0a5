/*
 * The name the console's task e-mail settings encrypt and decrypt the SMTP password by: the
 * stored-password encryption of Encrypterizer.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public static class EncryptionHelper
	{
		public static string Encrypt(string value)
		{
			return Encrypterizer.EncryptString(value);
		}

		public static string Decrypt(string value)
		{
			return Encrypterizer.DecryptString(value);
		}
	}
}
