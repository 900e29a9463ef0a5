/*
 * Holds an NT domain rule: server name, user name, password and OS detection setting.
 * FormatElement packs them into one buffer in that order, and unFormatElement reads them back in
 * the same order. IsEqual matches on the server name alone, ignoring case. IsEqualEx also requires
 * the user name and password to match exactly. Neither method compares osdetection.
 */
using System;

namespace INIReaderAPI
{
	/// <summary>
	/// Managed model class of the rule: NT Domain.
	/// </summary>
	public class NTDomainSettings : Common
	{
		/// <summary>
		/// string property for server name.
		/// </summary>
		public string servername = "";
		/// <summary>
		/// string property for user name. 
		/// </summary>
		public string username = "";
		/// <summary>
		/// string property for password.
		/// </summary>
		public string password = "";
		/// <summary>
		/// string property for OS Detection type.
		/// </summary>
		public string osdetection = "";

		public bool IsEqual(NTDomainSettings settings)
		{
			// ToUpper uses the current culture; "Srv1" and "SRV1" compare equal.
			if(settings.servername.ToUpper() != servername.ToUpper())
				return false;
			return true;
		}
		public bool IsEqualEx(NTDomainSettings settings)
		{
			if(settings.servername.ToUpper() != servername.ToUpper())
				return false;
			// User names compare case-sensitively, unlike the server name.
			if(settings.username  != username)
				return false;
			if(settings.password != password)
				return false;
			return true;
		}

		public byte[] FormatElement()
		{
			byte[] paraNTServername = Common.EncodingASCIIGetBytes(this.servername);
			byte[] paraNTUsername = Common.EncodingASCIIGetBytes(this.username);
			byte[] paraNTPassword = Common.EncodingASCIIGetBytes(this.password);
			byte[] paraNTOSdetection = Common.EncodingASCIIGetBytes(this.osdetection);
			
			// The buffer is exactly the sum of the four encoded parts, with nothing added between
			// them.
			int PacketSize = paraNTServername.Length + paraNTUsername.Length + paraNTPassword.Length + paraNTOSdetection.Length;


			byte[] ParamBuffer = new byte[PacketSize];
			int nOffset = 0;
            paraNTServername.CopyTo(ParamBuffer, nOffset);
			nOffset += paraNTServername.Length;
            paraNTUsername.CopyTo(ParamBuffer, nOffset);
			nOffset += paraNTUsername.Length;
			paraNTPassword.CopyTo(ParamBuffer,nOffset);
			nOffset += paraNTPassword.Length;
			paraNTOSdetection.CopyTo(ParamBuffer,nOffset);
			nOffset += paraNTOSdetection.Length;
			return ParamBuffer;			
		}


		/// <summary>
		/// unformat the element from recv data
		/// </summary>
		public void unFormatElement(byte[] buf, ref int offset)
		{
			// Reads the four fields in the same order FormatElement wrote them, advancing the
			// shared offset past each.
			servername = Common.ConvertToString(buf,ref offset);
			username = Common.ConvertToString(buf,ref offset);
			password = Common.ConvertToString(buf,ref offset);
			osdetection = Common.ConvertToString(buf,ref offset);

		}



	}
}
