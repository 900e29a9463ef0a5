/*
 * Holds an LDAP rule: server, user name, password and orgainzeunit. FormatElement packs them into
 * one buffer in that order, and unFormatElement reads them back in the same order. IsEqual returns
 * true for any argument. IsEqualEx compares the server and orgainzeunit ignoring case, and the
 * user name and password exactly.
 */
using System;

namespace INIReaderAPI
{
	/// <summary>
	/// Setting class for discovery network rule tree view node with LDAP type.
	/// </summary>
	public class LDAPSettings : Common
	{
		/// <summary>
		/// The string property for server name.
		/// </summary>
		public string servername = "";
		/// <summary>
		/// The string property for user name.
		/// </summary>
		public string username = "";
		
		public string password = "";

		/// <summary>
		/// Written last in the packed buffer and compared ignoring case.
		/// </summary>
		public string orgainzeunit = "";

		public bool IsEqual(LDAPSettings settings)
		{
			return true;
		}
		public bool IsEqualEx(LDAPSettings settings)
		{
			if(servername.ToUpper() != settings.servername.ToUpper())
				return false;
			if(username != settings.username)
				return false;
			if(password != settings.password)
				return false;
			// With ToUpper, "OU=Sales" and "ou=sales" count as equal.
			if(orgainzeunit.ToUpper() != settings.orgainzeunit.ToUpper())
				return false;
			return true;
		}

		/// <summary>
		/// format the LDAP element to byte array for network connection.
		/// </summary>
		public byte[] FormatElement()
		{
			byte[] paraLDAPServername = Common.EncodingASCIIGetBytes(this.servername);
			byte[] paraLDAPUsername = Common.EncodingASCIIGetBytes(this.username);
			byte[] paraLDAPPassword = Common.EncodingASCIIGetBytes(this.password );
			byte[] paraLDAPOrganizeunit = Common.EncodingASCIIGetBytes(this.orgainzeunit);
			
			// The buffer holds the four encoded parts back to back, with no extra separators.
			int PacketSize = paraLDAPServername.Length + paraLDAPUsername.Length + paraLDAPPassword.Length  + paraLDAPOrganizeunit.Length;
			byte[] ParamBuffer = new byte[PacketSize];
			int nOffset = 0;
			paraLDAPServername.CopyTo(ParamBuffer,nOffset);			
			nOffset += paraLDAPServername.Length;

			paraLDAPUsername.CopyTo(ParamBuffer,nOffset);			
			nOffset += paraLDAPUsername.Length;

			paraLDAPPassword.CopyTo(ParamBuffer,nOffset);			
			nOffset += paraLDAPPassword.Length;
			
			paraLDAPOrganizeunit.CopyTo(ParamBuffer,nOffset);
			nOffset += paraLDAPOrganizeunit.Length;
			return ParamBuffer;			
		}

		/// <summary>
		/// unformat the element from recv data
		/// </summary>
		public void unFormatElement(byte[] buf, ref int offset)
		{
			// The field order must match FormatElement; the shared offset ends just past
			// orgainzeunit.
			servername = Common.ConvertToString(buf,ref offset);
			username = Common.ConvertToString(buf,ref offset);
			password = Common.ConvertToString(buf,ref offset);
			orgainzeunit = Common.ConvertToString(buf, ref offset);
		}


	}
}
