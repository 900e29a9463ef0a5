/*
 * Holds the options for one discovery scan and packs them into a single byte buffer and back.
 * Format joins six blocks in a fixed order: the first eight flags, the subnets, the NT domains,
 * the LDAP entries, a counted block of four more flags, and the SNMP block. unFormat reads the
 * blocks back in that same order, so any change to one side must be mirrored on the other. The
 * boolean fields are written through their string mirrors, and each field is read back by the base
 * class's ConvertToString, which advances a shared offset. Format and unFormat report failure by
 * returning null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using IPUtil;


namespace INIReaderAPI
{
	/// <summary>
	/// Replace the SCANSetting class as part of Discovery Core/API Phase II.
	/// </summary>
	public class SCANSettings : Common
	{
		/// <summary>
		/// Flags from here through LDAPFILTERBYIP travel in FormatElement's block; IPMIDiscovery,
		/// CMMDiscovery, AMTDiscovery and VHDiscovery travel in FormatElement2's counted block;
		/// SNMPDiscovery travels in FormatElement3.
		/// </summary>
		public bool CBADiscovery;

		public bool IncludePDS2;

		public bool Networkscan;

		public bool TCPFingerprint;

		public bool LDAP;

		public bool DOMAIN;

		public bool DMFILTERBYIP;

		public bool LDAPFILTERBYIP;

		public bool IPMIDiscovery;

		public bool CMMDiscovery;

		public bool AMTDiscovery;

		public bool VHDiscovery;

		public bool SNMPDiscovery;

		public List<IPUtil.subnetInfo> subnetList = new List<IPUtil.subnetInfo>();

		public List<NTDomainSettings> ntdomainsettingList = new List<NTDomainSettings>();

		public List<LDAPSettings> ldapsettingList = new List<LDAPSettings>();

		public SNMPV2Param snmpv2param = new SNMPV2Param();

		public SNMPV3Param snmpv3param = new SNMPV3Param();

		/// <summary>
		/// These string mirrors hold "True" or "False" as produced by Convert.ToString(bool); they
		/// are the form actually written and read. Reset leaves them untouched.
		/// </summary>
		public string strCBADiscovery = "";

		public string strIncludePDS2 = "";

		public string strNetworkscan = "";

		public string strTCPFingerprint = "";

		public string strLDAP = "";

		public string strDOMAIN = "";

		public string strDMFILTERBYIP = "";

		public string strLDAPFILTERBYIP = "";

		public string strIPMIDiscovery = "";

		public string strCMMDiscovery = "";

		public string strAMTDiscovery = "";

		public string strSNMPDiscovery = "";

		public string strVHDiscovery = "";

		/// <summary>
		/// The schedule fields, TaskName and strListViewColOrder are not part of Format, so a
		/// Format/unFormat round trip drops them and isEqual ignores them.
		/// </summary>
		public DateTime dt;

		public bool bStartNow;

		public bool bStartLater;

		public bool bRetryEvery;

		public uint weekFlags;

		public uint dayFlags;

		public uint monthFlags;

		public string TaskName = "";

		public string strListViewColOrder = "";

		public int MAXBUF = 10240;

		/// <summary>
		/// unFormat calls this first so that the list readers append to empty lists. dt and the
		/// string mirrors are left as they are.
		/// </summary>
		public void Reset()
		{
			ntdomainsettingList.Clear();
			ldapsettingList.Clear();
			subnetList.Clear();
			snmpv2param.Reset();
			snmpv3param.Reset();
			CBADiscovery = false;
			IncludePDS2 = false;
			Networkscan = false;
			TCPFingerprint = false;
			LDAP = false;
			DOMAIN = false;
			DMFILTERBYIP = false;
			LDAPFILTERBYIP = false;
			IPMIDiscovery = false;
			CMMDiscovery = false;
			AMTDiscovery = false;
			SNMPDiscovery = false;
			VHDiscovery = false;
			bStartNow = false;
			bStartLater = false;
			bRetryEvery = false;
			weekFlags = 0;
			dayFlags = 0;
			monthFlags = 0;
			TaskName = "";
			strListViewColOrder = "";
		}

		/// <summary>
		/// Convert.ToBoolean throws FormatException on any text other than "True" or "False",
		/// including an empty string; unFormat catches that and returns false.
		/// </summary>
		public void ConvertToBoolean()
		{
			CBADiscovery = Convert.ToBoolean(strCBADiscovery);
			IncludePDS2 = Convert.ToBoolean(strIncludePDS2);
			Networkscan = Convert.ToBoolean(strNetworkscan);
			TCPFingerprint = Convert.ToBoolean(strTCPFingerprint);
			LDAP = Convert.ToBoolean(strLDAP);
			DOMAIN = Convert.ToBoolean(strDOMAIN);
			DMFILTERBYIP = Convert.ToBoolean(strDMFILTERBYIP);
			LDAPFILTERBYIP = Convert.ToBoolean(strLDAPFILTERBYIP);
		}

		public void ConvertToString()
		{
			strCBADiscovery = Convert.ToString(CBADiscovery);
			strIncludePDS2 = Convert.ToString(IncludePDS2);
			strNetworkscan = Convert.ToString(Networkscan);
			strTCPFingerprint = Convert.ToString(TCPFingerprint);
			strLDAP = Convert.ToString(LDAP);
			strDOMAIN = Convert.ToString(DOMAIN);
			strDMFILTERBYIP = Convert.ToString(DMFILTERBYIP);
			strLDAPFILTERBYIP = Convert.ToString(LDAPFILTERBYIP);
		}

		/// <summary>
		/// Writes the eight flags in a fixed order, one encoded field each; unFormatElement must
		/// read them in that exact order.
		/// </summary>
		public byte[] FormatElement()
		{
			ConvertToString();
			byte[] bytes = EncodingASCIIGetBytes(strCBADiscovery);
			byte[] bytes2 = EncodingASCIIGetBytes(strIncludePDS2);
			byte[] bytes3 = EncodingASCIIGetBytes(strNetworkscan);
			byte[] bytes4 = EncodingASCIIGetBytes(strTCPFingerprint);
			byte[] bytes5 = EncodingASCIIGetBytes(strLDAP);
			byte[] bytes6 = EncodingASCIIGetBytes(strDOMAIN);
			byte[] bytes7 = EncodingASCIIGetBytes(strDMFILTERBYIP);
			byte[] bytes8 = EncodingASCIIGetBytes(strLDAPFILTERBYIP);
			int num = bytes.Length + bytes2.Length + bytes3.Length + bytes4.Length + bytes5.Length + bytes6.Length + bytes7.Length + bytes8.Length;
			byte[] array = new byte[num];
			int num2 = 0;
			bytes.CopyTo(array, num2);
			num2 += bytes.Length;
			bytes2.CopyTo(array, num2);
			num2 += bytes2.Length;
			bytes3.CopyTo(array, num2);
			num2 += bytes3.Length;
			bytes4.CopyTo(array, num2);
			num2 += bytes4.Length;
			bytes5.CopyTo(array, num2);
			num2 += bytes5.Length;
			bytes6.CopyTo(array, num2);
			num2 += bytes6.Length;
			bytes7.CopyTo(array, num2);
			num2 += bytes7.Length;
			bytes8.CopyTo(array, num2);
			return array;
		}

		/// <summary>
		/// For example, IPMIDiscovery true and the rest false writes the fields "4", "True",
		/// "False", "False", "False".
		/// </summary>
		public byte[] FormatElement2()
		{
			strIPMIDiscovery = Convert.ToString(IPMIDiscovery);
			byte[] bytes = EncodingASCIIGetBytes(strIPMIDiscovery);
			strCMMDiscovery = Convert.ToString(CMMDiscovery);
			byte[] bytes2 = EncodingASCIIGetBytes(strCMMDiscovery);
			strAMTDiscovery = Convert.ToString(AMTDiscovery);
			byte[] bytes3 = EncodingASCIIGetBytes(strAMTDiscovery);
			strVHDiscovery = Convert.ToString(VHDiscovery);
			byte[] bytes4 = EncodingASCIIGetBytes(strVHDiscovery);
			// The leading count tells the reader how many flag fields follow, so a buffer may
			// carry fewer of them.
			string s = Convert.ToString(4);
			byte[] bytes5 = EncodingASCIIGetBytes(s);
			int num = 0;
			byte[] array = new byte[bytes5.Length + bytes.Length + bytes2.Length + bytes3.Length + bytes4.Length];
			bytes5.CopyTo(array, num);
			num += bytes5.Length;
			bytes.CopyTo(array, num);
			num += bytes.Length;
			bytes2.CopyTo(array, num);
			num += bytes2.Length;
			bytes3.CopyTo(array, num);
			num += bytes3.Length;
			bytes4.CopyTo(array, num);
			return array;
		}

		public void unFormatElement(byte[] buf, ref int offset)
		{
			strCBADiscovery = ConvertToString(buf, ref offset);
			strIncludePDS2 = ConvertToString(buf, ref offset);
			strNetworkscan = ConvertToString(buf, ref offset);
			strTCPFingerprint = ConvertToString(buf, ref offset);
			strLDAP = ConvertToString(buf, ref offset);
			strDOMAIN = ConvertToString(buf, ref offset);
			strDMFILTERBYIP = ConvertToString(buf, ref offset);
			strLDAPFILTERBYIP = ConvertToString(buf, ref offset);
			ConvertToBoolean();
		}

		/// <summary>
		/// Each mirror is first seeded from the current flag, so any flag that the buffer omits
		/// keeps its current value. Under unFormat that value is false, because Reset has already
		/// run.
		/// </summary>
		public void unFormatElement2(byte[] buf, ref int offset)
		{
			strIPMIDiscovery = Convert.ToString(IPMIDiscovery);
			strCMMDiscovery = Convert.ToString(CMMDiscovery);
			strAMTDiscovery = Convert.ToString(AMTDiscovery);
			strVHDiscovery = Convert.ToString(VHDiscovery);
			// If the buffer ends before this block, all four flags keep their seeded values and
			// the offset does not move.
			if (buf.Length <= offset)
			{
				return;
			}
			// A count of "2" reads IPMIDiscovery and CMMDiscovery from the buffer; AMTDiscovery
			// and VHDiscovery keep their seeded values.
			int num = Convert.ToInt32(ConvertToString(buf, ref offset));
			if (num >= 1)
			{
				strIPMIDiscovery = ConvertToString(buf, ref offset);
			}
			if (num >= 2)
			{
				strCMMDiscovery = ConvertToString(buf, ref offset);
			}
			if (num >= 3)
			{
				strAMTDiscovery = ConvertToString(buf, ref offset);
			}
			if (num >= 4)
			{
				strVHDiscovery = ConvertToString(buf, ref offset);
			}
			IPMIDiscovery = Convert.ToBoolean(strIPMIDiscovery);
			CMMDiscovery = Convert.ToBoolean(strCMMDiscovery);
			AMTDiscovery = Convert.ToBoolean(strAMTDiscovery);
			VHDiscovery = Convert.ToBoolean(strVHDiscovery);
		}

		/// <summary>
		/// The SNMP flag comes first, followed by the v2 and then the v3 parameter blocks;
		/// unFormatElement3 reads them in the same order.
		/// </summary>
		public byte[] FormatElement3()
		{
			strSNMPDiscovery = Convert.ToString(SNMPDiscovery);
			byte[] bytes = EncodingASCIIGetBytes(strSNMPDiscovery);
			byte[] bytes2 = snmpv2param.FormatElement();
			byte[] bytes3 = snmpv3param.FormatElement();
			byte[] array = new byte[bytes.Length + bytes2.Length + bytes3.Length];
			int num = 0;
			bytes.CopyTo(array, num);
			num += bytes.Length;
			bytes2.CopyTo(array, num);
			num += bytes2.Length;
			bytes3.CopyTo(array, num);
			return array;
		}

		public void unFormatElement3(byte[] buf, ref int offset)
		{
			strSNMPDiscovery = ConvertToString(buf, ref offset);
			SNMPDiscovery = Convert.ToBoolean(strSNMPDiscovery);
			snmpv2param.unFormatElement(buf, ref offset);
			snmpv3param.unFormatElement(buf, ref offset);
		}

		/// <summary>
		/// Sums the length of the count field and of every element's FormatElement output.
		/// FormatNTDomainsettingList makes the same calls, so the array it allocates from this
		/// length is filled exactly.
		/// </summary>
		private int GetNTDomainsettingListBufLen()
		{
			int num = EncodingASCIIGetBytes(ntdomainsettingList.Count.ToString()).Length;
			for (int i = 0; i < ntdomainsettingList.Count; i++)
			{
				num += ntdomainsettingList[i].FormatElement().Length;
			}
			return num;
		}

		private int GetLDAPListBufLen()
		{
			int num = EncodingASCIIGetBytes(ldapsettingList.Count.ToString()).Length;
			for (int i = 0; i < ldapsettingList.Count; i++)
			{
				num += ldapsettingList[i].FormatElement().Length;
			}
			return num;
		}

		/// <summary>
		/// Builds the count field followed by each subnet's element, gathers the pieces, then
		/// copies them into one array sized to their total length.
		/// </summary>
		private byte[] FormatSubnetList()
		{
			List<byte[]> list = new List<byte[]>();
			int num = 0;
			byte[] bytes = EncodingASCIIGetBytes(Convert.ToString(subnetList.Count));
			if (bytes != null)
			{
				list.Add(bytes);
				num += bytes.Length;
			}
			foreach (subnetInfo subnet in subnetList)
			{
				byte[] array = subnet.FormatElement();
				if (array != null)
				{
					list.Add(array);
					num += array.Length;
				}
			}
			int num2 = 0;
			byte[] array2 = new byte[num];
			foreach (byte[] item in list)
			{
				item.CopyTo(array2, num2);
				num2 += item.Length;
			}
			return array2;
		}

		/// <summary>
		/// dataLen must be the value returned by GetNTDomainsettingListBufLen. The count field goes
		/// at offset 0, and each element follows directly after the previous one.
		/// </summary>
		private byte[] FormatNTDomainsettingList(int dataLen)
		{
			int num = 0;
			byte[] array = new byte[dataLen];
			byte[] bytes = EncodingASCIIGetBytes(ntdomainsettingList.Count.ToString());
			Array.Copy(bytes, 0, array, 0, bytes.Length);
			num += bytes.Length;
			for (int i = 0; i < ntdomainsettingList.Count; i++)
			{
				NTDomainSettings nTDomainSettings = ntdomainsettingList[i];
				byte[] array2 = nTDomainSettings.FormatElement();
				Array.Copy(array2, 0, array, num, array2.Length);
				num += array2.Length;
			}
			return array;
		}

		/// <summary>
		/// dataLen must be the value returned by GetLDAPListBufLen; the layout is the same as the
		/// NT domain list.
		/// </summary>
		private byte[] FormatLDAPList(int dataLen)
		{
			int num = 0;
			byte[] array = new byte[dataLen];
			byte[] bytes = EncodingASCIIGetBytes(ldapsettingList.Count.ToString());
			Array.Copy(bytes, 0, array, num, bytes.Length);
			num += bytes.Length;
			for (int i = 0; i < ldapsettingList.Count; i++)
			{
				LDAPSettings lDAPSettings = ldapsettingList[i];
				byte[] array2 = lDAPSettings.FormatElement();
				Array.Copy(array2, 0, array, num, array2.Length);
				num += array2.Length;
			}
			return array;
		}

		/// <summary>
		/// The blocks are laid out as element 1, subnets, NT domains, LDAP, element 2, element 3.
		/// This differs from the method numbering, and unFormat depends on this layout.
		/// </summary>
		public byte[] Format()
		{
			try
			{
				byte[] array = FormatElement();
				byte[] array2 = FormatElement2();
				byte[] array3 = FormatElement3();
				byte[] array4 = FormatSubnetList();
				int num = GetNTDomainsettingListBufLen();
				int num2 = GetLDAPListBufLen();
				int num3 = array.Length;
				int num4 = array2.Length;
				int num5 = array3.Length;
				int num6 = array4.Length;
				// The total length is fixed before copying begins, so every block's length must be
				// known up front. The two list blocks are sized by the length helpers before they
				// are built.
				byte[] array5 = new byte[num6 + num + num2 + num3 + num4 + num5];
				int num7 = 0;
				array.CopyTo(array5, num7);
				num7 += array.Length;
				array4.CopyTo(array5, num7);
				num7 += array4.Length;
				byte[] array6 = FormatNTDomainsettingList(num);
				array6.CopyTo(array5, num7);
				num7 += array6.Length;
				byte[] array7 = FormatLDAPList(num2);
				array7.CopyTo(array5, num7);
				num7 += array7.Length;
				array2.CopyTo(array5, num7);
				num7 += array2.Length;
				array3.CopyTo(array5, num7);
				num7 += array3.Length;
				return array5;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Reads a count field and then that many elements. For example, "3" followed by three
		/// subnet elements appends three entries. The return value is the list size after
		/// appending.
		/// </summary>
		private int unFormatSubnetList(byte[] buf, ref int offset)
		{
			int num = Convert.ToInt32(ConvertToString(buf, ref offset));
			for (int i = 0; i < num; i++)
			{
				IPUtil.subnetInfo item = IPUtil.subnetInfo.unFormatElement(buf, ref offset);
				subnetList.Add(item);
			}
			return subnetList.Count;
		}

		private int unFormatNTDomainsettingList(byte[] buf, ref int offset)
		{
			int num = Convert.ToInt32(ConvertToString(buf, ref offset));
			for (int i = 0; i < num; i++)
			{
				NTDomainSettings nTDomainSettings = new NTDomainSettings();
				nTDomainSettings.unFormatElement(buf, ref offset);
				ntdomainsettingList.Add(nTDomainSettings);
			}
			return ntdomainsettingList.Count;
		}

		private int unFormatLDAPList(byte[] buf, ref int offset)
		{
			int num = Convert.ToInt32(ConvertToString(buf, ref offset));
			for (int i = 0; i < num; i++)
			{
				LDAPSettings lDAPSettings = new LDAPSettings();
				lDAPSettings.unFormatElement(buf, ref offset);
				ldapsettingList.Add(lDAPSettings);
			}
			return ldapsettingList.Count;
		}

		/// <summary>
		/// offset advances past everything read. On false the object may hold a partly filled
		/// state, because fields are assigned as each block is read.
		/// </summary>
		public bool unFormat(byte[] buf, ref int offset)
		{
			try
			{
				Reset();
				unFormatElement(buf, ref offset);
				unFormatSubnetList(buf, ref offset);
				unFormatNTDomainsettingList(buf, ref offset);
				unFormatLDAPList(buf, ref offset);
				unFormatElement2(buf, ref offset);
				unFormatElement3(buf, ref offset);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public bool unFormat(byte[] buf)
		{
			int offset = 0;
			return unFormat(buf, ref offset);
		}

		/// <summary>
		/// Two settings count as equal when their Format outputs match byte for byte, so the order
		/// of list entries matters and the schedule fields are ignored.
		/// </summary>
		public bool isEqual(SCANSettings scansettingToBeCompared)
		{
			byte[] array = Format();
			byte[] array2 = scansettingToBeCompared.Format();
			if (array2.Length != array.Length)
			{
				return false;
			}
			for (int i = 0; i < array.Length; i++)
			{
				if (array2[i] != array[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True only when Networkscan is set and all of the listed flags are clear. TCPFingerprint
		/// is not among the checked flags.
		/// </summary>
		public bool isSimplified()
		{
			if (Networkscan && !CBADiscovery && !IncludePDS2 && !SNMPDiscovery && !LDAP && !DOMAIN && !DMFILTERBYIP && !LDAPFILTERBYIP && !IPMIDiscovery && !CMMDiscovery && !AMTDiscovery)
			{
				return !VHDiscovery;
			}
			return false;
		}

		public SCANSettings()
		{
			Reset();
		}
	}
}
