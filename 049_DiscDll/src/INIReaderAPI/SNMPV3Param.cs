/*
 * Holds SNMP v3 settings: the user name, the authentication and privacy types with their
 * passwords, and the shared SNMP fields. These are packed into one buffer in a fixed order. The
 * authentication and privacy types are stored as strings taken from fixed tables. In each table,
 * index 2 holds "NONE", which is both the default and the fallback for strings not in the table.
 * Reset loads localized tables from resources that use the same index positions as the concrete
 * ones.
 */
namespace INIReaderAPI
{
	using System;
	using System.Text;
	using System.Reflection;
	public class SNMPV3Param:SNMPCommon
	{
		#region SNMP Default Setting
		/// <summary>
		/// The position of "NONE" in concreteAuthentication; it must stay in step with that array.
		/// </summary>
		public const int SNMP_AUTHENTYPE_NONE_INDEX = 2;
		
		public const int SNMP_PRIVTYPE_NONE_INDEX = 2;

		public string userName;

		public string authType;

		public string authPassword;


		public string privType;

		public string privPassword;

		//localized AuthenticateType and PrivacyType
		private const int nAuthentication = 3;		
		/// <summary>
		/// Filled by Reset from resources, in the same order as concreteAuthentication.
		/// </summary>
		public string[] localizedAuthentication = new string[nAuthentication];
		public string[] concreteAuthentication = {"MD5",
													 "SHA",
													 "NONE"};

		private const int nPrivacy = 3;
		/// <summary>
		/// Filled by Reset from resources, in the same order as concretePrivacy.
		/// </summary>
		public string[] localizedPrivacy = new string[nPrivacy];
		public string[] concretePrivacy = {"DES",
											  "AES128",
											  "NONE"};
	
		#endregion
		public SNMPV3Param()
		{
			Reset();
		}

		private void GetLocalizedAuthentication()
		{
			localizedAuthentication[0] = _DiscDll.Resources.GetString("SNMP.AUTHENTICATION.MD5");
			localizedAuthentication[1] = _DiscDll.Resources.GetString("SNMP.AUTHENTICATION.SHA");
			localizedAuthentication[2] = _DiscDll.Resources.GetString("SNMP.AUTHENTICATION.NONE");
		}

		private void GetLocalizedPrivacy()
		{
			localizedPrivacy[0] = _DiscDll.Resources.GetString("SNMP.PRIVACY.DES");
			localizedPrivacy[1] = _DiscDll.Resources.GetString("SNMP.PRIVACY.AES128");
			localizedPrivacy[2] = _DiscDll.Resources.GetString("SNMP.PRIVACY.NONE");		
		}

		public bool IsAuthenTypeNone(string strAuthenType)
		{
			// An exact, case-sensitive match, so "none" does not count as NONE.
			return strAuthenType == concreteAuthentication[SNMP_AUTHENTYPE_NONE_INDEX];			
		}
		
		public bool IsPrivacyTypeNone(string strPrivType)
		{
			return strPrivType == concretePrivacy[SNMP_PRIVTYPE_NONE_INDEX];
		}
		
		/// <summary>
		/// A string not in the table maps to the NONE index; for example, "SHA1" returns 2.
		/// </summary>
		public int GetConcreteAuthenticationIndex(string concrete)
		{
			int nAuthen = concreteAuthentication.Length;
			for(int i = 0; i < nAuthen; i++)
			{
				if(concrete == concreteAuthentication[i])
					return i;
			}
			return SNMP_AUTHENTYPE_NONE_INDEX;
		}

		public string GetConcreteAuthenticationString(int index)
		{
			try
			{
				// An out-of-range index throws, the exception is swallowed, and the method returns
				// ""; for example, index 3 gives "".
				return concreteAuthentication[index];
			}
			catch{}
			return "";
		}

		public string GetConcretePrivacyString(int index)
		{
			try
			{
				return concretePrivacy[index];
			}
			catch{}
			return "";
		}

		
		/// <summary>
		/// As with authentication, an unmatched string such as "AES256" falls back to index 2.
		/// </summary>
		public int GetConcretePrivacyIndex(string concrete)
		{
			int nPrivacy = concretePrivacy.Length;
			for(int i = 0; i < nPrivacy; i++)
			{
				if(concrete == concretePrivacy[i])
					return i;
			}
			return SNMP_PRIVTYPE_NONE_INDEX;
		}





		/// <summary>
		/// The field order is address, OID, user, authType, authPassword, privType, privPassword,
		/// port, timeout, retries; unFormatElement depends on it.
		/// </summary>
		public byte[] FormatElement()
		{
			byte[] paraSNMPADDRESS = EncodingASCIIGetBytes(this.ipAddress);
			byte[] paraSNMPOID = EncodingASCIIGetBytes(this.oid);
			byte[] paraSNMPUSERNAME = EncodingASCIIGetBytes(this.userName);
			byte[] paraSNMPAUTHTYPE = EncodingASCIIGetBytes(this.authType);
			byte[] paraSNMPAUTHPASSWORD = EncodingASCIIGetBytes(this.authPassword);
			byte[] paraSNMPPRIVTYPE = EncodingASCIIGetBytes(this.privType);
			byte[] paraSNMPPRIVPASSWORD = EncodingASCIIGetBytes(this.privPassword);
			byte[] paraSNMPPORT = EncodingASCIIGetBytes(this.port.ToString());
			byte[] paraSNMPTIMEOUT =  EncodingASCIIGetBytes(this.timeOut.ToString());
			byte[] paraSNMPRETRIES = EncodingASCIIGetBytes(this.retries.ToString());
												 


			int PacketSize = 
										paraSNMPADDRESS.Length + 
										paraSNMPOID.Length + 
										paraSNMPUSERNAME.Length +
										paraSNMPAUTHTYPE.Length +
										paraSNMPAUTHPASSWORD.Length +
										paraSNMPPRIVTYPE.Length +
										paraSNMPPRIVPASSWORD.Length +
										paraSNMPPORT.Length +
										paraSNMPTIMEOUT.Length +
										paraSNMPRETRIES.Length;


			byte[] ParamBuffer = new byte[PacketSize];


			int nOffset = 0;

			// generate one SNMP packet
            paraSNMPADDRESS.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPADDRESS.Length;
            paraSNMPOID.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPOID.Length;
			paraSNMPUSERNAME.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPUSERNAME.Length;
			paraSNMPAUTHTYPE.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPAUTHTYPE.Length;
			paraSNMPAUTHPASSWORD.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPAUTHPASSWORD.Length;
			paraSNMPPRIVTYPE.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPPRIVTYPE.Length;
			paraSNMPPRIVPASSWORD.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPPRIVPASSWORD.Length;
			paraSNMPPORT.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPPORT.Length;
			paraSNMPTIMEOUT.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPTIMEOUT.Length;
			paraSNMPRETRIES.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPRETRIES.Length;


		

			return ParamBuffer;
		}

		/// <summary>
		/// unformat the element from recv data
		/// </summary>
		public void unFormatElement(byte[] buf, ref int offset)
		{
            // Reads the fields in exactly the order FormatElement writes them.
            ipAddress = ConvertToString(buf, ref offset);
            oid = ConvertToString(buf, ref offset);
			userName = ConvertToString(buf, ref offset);
			authType  = ConvertToString(buf, ref offset);
			authPassword = ConvertToString(buf, ref offset);
			privType = ConvertToString(buf, ref offset);
			privPassword = ConvertToString(buf, ref offset);
			port  = Convert.ToInt32(ConvertToString(buf,ref offset));
			timeOut = Convert.ToInt32(ConvertToString(buf,ref offset));
			retries  =  Convert.ToInt32(ConvertToString(buf,ref offset));
		}

		/// <summary>
		/// to compare whether the this and the SNMPV3Param is the same.
		/// </summary>
		public bool isEqual(SNMPV3Param ParamTobeCompared)
		{
			// GetFields also returns the public table arrays, and an array's ToString is its type
			// name, so those arrays compare equal whatever their contents.
			Type threadType = Type.GetType("INIReaderAPI.SNMPV3Param");
			FieldInfo[] fields = threadType.GetFields();
			foreach (FieldInfo field in fields)
			{
				string filedValue = field.GetValue(this).ToString() ;
				string scanDataValue =  field.GetValue(ParamTobeCompared).ToString();
				if(filedValue != scanDataValue)
					return false;
			}

			return true;

		}



		/// <summary>
		/// Sets both types to NONE, clears the credentials, and reloads the localized tables from
		/// resources.
		/// </summary>
		public void Reset()
		{
            ipAddress = "";
            oid = "";
			port = SNMP_DEFAULT_PORT;
			timeOut = SNMP_DEFAULT_TIMEOUT;
			retries = SNMP_DEFAULT_RETRIES;

			userName = "";
			authType = concreteAuthentication[SNMP_AUTHENTYPE_NONE_INDEX];
			authPassword = "";
			privType = concretePrivacy[SNMP_PRIVTYPE_NONE_INDEX];
			privPassword = "";

			GetLocalizedAuthentication();
			GetLocalizedPrivacy();

		}




	}



	
}
