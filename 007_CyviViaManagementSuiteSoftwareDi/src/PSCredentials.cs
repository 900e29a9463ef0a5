/*
 * Packs parallel arrays of domains, users and passwords into one string and unpacks them again.
 * Encrypt joins each triple with '|' separators, passes the text through Encrypterizer and puts
 * the fixed Prefix marker in front. IsRC4Encrypted and Decrypt look for that marker to tell this
 * format apart, and Decrypt hands any string without the marker to UserInfo.GetUsers.
 */
using System;
using CyviVia.Shared.RAXfer;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class PSCredentials
	{
		private static String Prefix
		{
			get
			{
				return ":90bsp22112:PS:DM:";
			}
		}
		
		public static bool IsRC4Encrypted(String creds)
		{
			if (String.IsNullOrEmpty(creds))
				return false;
			
			return creds.Contains(Prefix);
		}
		
		public static bool Decrypt(String encryptedString, out String[] domains, out String[] users, out String[] passwords)
		{
			domains = null;
			users = null;
			passwords = null;
			
			if (String.IsNullOrEmpty(encryptedString))
				return false;
				
			if (encryptedString.Contains(Prefix))
			{
				// Strips the marker on the assumption that it sits at the start of the string,
				// where Encrypt puts it.
				String sub = encryptedString.Substring(Prefix.Length);
				String decrypt = Encrypterizer.DecryptString(sub);
				if (decrypt == null)
					return false;
				
				if (decrypt.Contains("|") == false)
					return false;
				
				String [] temp = decrypt.Split('|');
				if (temp.Length < 3)
					return false;
				
				// Encrypt ends every triple with '|', so two entries split into seven pieces with
				// the last one empty; 7 / 3 = 2 entries, and any leftover pieces are dropped.
				int users_count = temp.Length / 3;
				
				domains = new String[users_count];
				users = new String[users_count];
				passwords = new String[users_count];
				for (int i = 0; i < users_count; ++i)
				{
					int index = i * 3;
					domains[i] = temp[index];
					users[i] = temp[index + 1];
					passwords[i] = temp[index + 2];
				}
				
				return true;
			}
			else
			{
				return CyviVia.Shared.RAXfer.UserInfo.GetUsers(encryptedString, out domains, out users, out passwords);
			}
		}
		
		public static String Encrypt(String[] domains, String[] users, String[] passwords)
		{
			if (domains == null || users == null || passwords == null)
				return String.Empty;
			
			String encrypt = String.Empty;
			// The loop count comes from users; domains and passwords are read with the same index
			// i.
			int count = users.Length;
			for (int i = 0; i < count; ++i)
			{
				encrypt += domains[i];
				encrypt += "|";
				encrypt += users[i];
				encrypt += "|";
				encrypt += passwords[i];
				encrypt += "|";
			}
			
			encrypt = Encrypterizer.EncryptString(encrypt);
			return String.Format("{0}{1}", Prefix, encrypt);
		}
	}
}
