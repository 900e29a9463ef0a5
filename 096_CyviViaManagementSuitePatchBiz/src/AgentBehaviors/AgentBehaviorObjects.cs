/*
 * Defines a ulong flags set of file protection rights, a shared interface for behavior objects
 * kept together in one collection, and a kind of address condition. Rights are combined bit by
 * bit. Each behavior exposes a numeric ID, a unique ID, a name and a type, and renders itself as a
 * commandline string for the agent.
 */
using System;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
	/// <summary>
	/// None is implicitly 0 and every other member is one distinct bit, so rights combine with |
	/// and are tested with HasFlag. For example, AllowExecution | AllowNetConnect is 0x10 | 0x400 =
	/// 0x410 and prints as "AllowExecution, AllowNetConnect". Members are not listed in bit order,
	/// and bits 0x2, 0x4 and 0x8 have no name.
	/// </summary>
	[Flags()]
	public enum FileRights : ulong
	{
		/// <summary>
		/// None
		/// </summary>
		None,
		/// <summary>
		/// PROT_RIGHT_BYPASSALLPROTECTION
		/// </summary>
		BypassAllProtection = 0x02000,
		/// <summary>
		/// PROT_RIGHT_BYPASSBUFFALLOWOVERFLOW
		/// </summary>
		BypassBufferOverflow = 0x00020,
		/// <summary>
		/// PROT_RIGHT_CANMODIFYEXEFILES
		/// </summary>
		ModifyExeFiles = 0x00200,
		/// <summary>
		/// PROT_RIGHT_CANMODIFYPROTFILES
		/// </summary>
		ModifyProtFiles = 0x01000,
		/// <summary>
		/// PROT_RIGHT_CANMODIFYPROTREGKEYS
		/// </summary>
		ModifyProtRegKeys = 0x00040,
		/// <summary>
		/// PROT_RIGHT_CANMODIFYSTARTUP
		/// </summary>
		AddToSysStartup = 0x04000,
		/// <summary>
		/// PROT_RIGHT_EXECUTEALLOWED
		/// </summary>
		AllowExecution = 0x00010,
		/// <summary>
		/// PROT_RIGHT_FULLACCESS
		/// </summary>
		AuthorizedInstaller = 0x00001,
		/// <summary>
		/// PROT_RIGHT_PROTECTEDEXEINMEMORY
		/// </summary>
		ProtAppInMem = 0x00080,
		/// <summary>
		/// PROT_RIGHT_PROPAGATERIGHTSTOCHILDREN
		/// </summary>
		InheritToChildProc = 0x08000,
		/// <summary>
		/// PROT_RIGHT_SENDMAILALLOWED
		/// </summary>
		AllowSmtpOut = 0x40000,
		/// <summary>
		/// PROT_RIGHT_TRUSTEDNETWORKACCESS
		/// </summary>
		AllowTrustedNetConnect = 0x10000,
		/// <summary>
		/// PROT_RIGHT_TRUSTEDNETWORKASSERVER
		/// </summary>
		AllowTrustedNetListen = 0x20000,
		/// <summary>
		/// VIGRIGHT_ALLOW_NETWORK_CONNECT
		/// </summary>
		AllowNetConnect = 0x00400,
		/// <summary>
		/// VIGRIGHT_ALLOW_NETWORK_BIND
		/// </summary>
		AllowNetListen = 0x00800,
		/// <summary>
		/// PROT_RIGHT_TRUSTEDCONTENT
		/// </summary>
		CertifiedContent = 0x00100
	}

	/// <summary>
	/// This type is used to allow various agent behvior objects to be passed by reference
	/// within one structure (e.g. hashtable)
	/// </summary>
	public interface BehaviorType
	{
		/// <summary>
		/// Behavior id
		/// </summary>
		int ID
		{
			get;
			set;
		}

		/// <summary>
		/// Unique id
		/// </summary>
		string UniqueID
		{
			get;
			set;
		}

		/// <summary>
		/// Behavior name
		/// </summary>
		string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Behavior type
		/// </summary>
		CyviVia.ManagementSuite.Data.BehaviorTypeEnum BehaviorType
		{
			get;
			set;
		}

		/// <summary>
		/// Get a string representation of the behavior and it's options that can be
		/// passed to the agent via the commandline
		/// </summary>
		/// <returns>String of options</returns>
		string FormatAgentBehaviorForCommandline();
	}

	/// <summary>
	/// Gives the form of address a condition matches. Unknown is 3, so default(ConditionType) is
	/// IPAddress rather than Unknown.
	/// </summary>
	public enum ConditionType
	{
		IPAddress = 0,
		IPRange   = 1,
		Subnet    = 2,
		Unknown   = 3
	}
}
