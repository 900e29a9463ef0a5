/*
 * The netapi32 structures the remote control security page reads (NET_DISPLAY_USER and
 * NET_DISPLAY_GROUP of NetQueryDisplayInformation, WKSTA_INFO_102 of NetWkstaGetInfo and
 * DS_DOMAIN_TRUSTS of DsEnumerateDomainTrusts), laid out as Windows' lmaccess.h, lmwksta.h and
 * dsgetdc.h declare them.
 */
using System;
using System.Runtime.InteropServices;

namespace ClientConfig
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct NET_DISPLAY_USER
	{
		public string usri1_name;
		public string usri1_comment;
		public uint usri1_flags;
		public string usri1_full_name;
		public uint usri1_user_id;
		public uint usri1_next_index;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct NET_DISPLAY_GROUP
	{
		public string grpi3_name;
		public string grpi3_comment;
		public uint grpi3_group_id;
		public uint grpi3_attributes;
		public uint grpi3_next_index;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct WKSTA_INFO_102
	{
		public uint wki102_platform_id;
		public string wki102_computername;
		public string wki102_langroup;
		public uint wki102_ver_major;
		public uint wki102_ver_minor;
		public string wki102_lanroot;
		public uint wki102_logged_on_users;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct PDS_DOMAIN_TRUSTS
	{
		public string netbiosDomainName;
		public string dnsDomainName;
		public uint flags;
		public uint parentIndex;
		public uint trustType;
		public uint trustAttributes;
		public IntPtr domainSid;
		public Guid domainGuid;
	}
}
