/*
 * Holds SNMP v2 request settings and packs them into one byte buffer. The field order is address,
 * OID, community, port, timeout, retries. unFormatElement reads the fields back in that same
 * order, so the two methods must change together. Numbers travel as their decimal text.
 */
namespace INIReaderAPI
{
	using System;
	using System.Reflection;

	public class SNMPV2Param:SNMPCommon
	{
		#region SNMP Default Setting

		public string community;

		#endregion
	
		public SNMPV2Param()
		{
			Reset();
		}

		public byte[] FormatElement()
		{
			// FormatElement adds nothing between fields; whatever EncodingASCIIGetBytes writes is
			// what separates them.
			byte[] paraSNMPADDRESS = EncodingASCIIGetBytes(this.ipAddress);
			byte[] paraSNMPOID = EncodingASCIIGetBytes(this.oid);
			byte[] paraSNMPCOMMUNITY = EncodingASCIIGetBytes(this.community);
			byte[] paraSNMPPORT = EncodingASCIIGetBytes(this.port.ToString());
			byte[] paraSNMPTIMEOUT =  EncodingASCIIGetBytes(this.timeOut.ToString());
			byte[] paraSNMPRETRIES = EncodingASCIIGetBytes(this.retries.ToString());
												 


			int PacketSize = 
										paraSNMPADDRESS.Length + 
										paraSNMPOID.Length + 
										paraSNMPCOMMUNITY.Length +
										paraSNMPPORT.Length +
										paraSNMPTIMEOUT.Length +
										paraSNMPRETRIES.Length;


			byte[] ParamBuffer = new byte[PacketSize];


			// The offset advances by each part's length, so the parts sit back to back in the
			// order listed.
			int nOffset = 0;

			// generate one SNMP packet
            paraSNMPADDRESS.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPADDRESS.Length;
            paraSNMPOID.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPOID.Length;
			paraSNMPCOMMUNITY.CopyTo(ParamBuffer,nOffset);
			nOffset += paraSNMPCOMMUNITY.Length;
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
            // The shared offset moves past each field, leaving it at the next element for the
            // caller.
            ipAddress = ConvertToString(buf, ref offset);
            oid = ConvertToString(buf, ref offset);
			community = ConvertToString(buf, ref offset);
			
			// Convert.ToInt32 throws FormatException when the text is not a number.
			port  = Convert.ToInt32(ConvertToString(buf,ref offset));
			timeOut = Convert.ToInt32(ConvertToString(buf,ref offset));
			retries  =  Convert.ToInt32(ConvertToString(buf,ref offset));
			
		}

		/// <summary>
		/// to compare whether the this and the SNMPV2Param is the same.
		/// </summary>
		public bool isEqual(SNMPV2Param ParamTobeCompared)
		{
			// Compares every public field of the type, inherited ones included, by its ToString
			// text, and the comparison is case-sensitive.
			Type threadType = Type.GetType("INIReaderAPI.SNMPV2Param");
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


		public void Reset()
		{
            ipAddress = "";
            oid = "";
			// The default community string is "public".
			community = "public";
			port = SNMP_DEFAULT_PORT;
			timeOut = SNMP_DEFAULT_TIMEOUT;
			retries = SNMP_DEFAULT_RETRIES;
		}


	}
}
