/*
 * Turns inventory attribute paths into display text. The nested Computer classes expose each
 * attribute's localized name as a static string. The data access layer fills each one once, on the
 * class's first use, from the ENU form into the language CyviViaDatabase reports as current. The
 * static helpers treat a path as '%'-separated segments: they take the leading class, the rest
 * after it, the last attribute, or everything before it, and they group paths by class or by
 * parent. ApplyMask, IsValidDisplayMask and GetDisplayMask share one mask syntax: an optional
 * *divisor* prefix, then a printf-like %[.n]f or %[.n]d item, which ApplyMask turns into a .NET
 * format string.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace CyviVia.ManagementSuite.Database
{
public class Bnf
{
	public Bnf()
	{
	}

	/// <summary>
	/// Every field below is set by a static initializer, so all TranslateBNF calls for a class run
	/// together on its first use. The results then stay fixed for the life of the process, and a
	/// later change of CurrentLanguage does not reach them. An exception from any call surfaces as
	/// a TypeInitializationException on every use of that class.
	/// </summary>
	public class Computer
	{
		public Computer()
		{
		}

		/// <summary>
		/// Declared before the other fields because static initializers run in textual order;
		/// placed after them, it would still be null when they pass it on. The nested classes read
		/// this same field, which initializes Computer first, so every level uses one language.
		/// </summary>
		private static string language = CyviViaDatabase.Get().CurrentLanguage;

		/// <summary>
		/// These paths quote each segment and join segments with '.', unlike the '%' form the
		/// helper methods below parse.
		/// </summary>
		public static string ID =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"ID\"", "ENU", language);

		public static string DisplayName =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Display Name\"", "ENU", language);

		public static string DeviceName =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Device Name\"", "ENU", language);

		public static string DeviceID =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Device ID\"", "ENU", language);

		public static string HWLastScanDate =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Last Hardware Scan Date\"", "ENU", language);
		
		public static string SWLastScanDate =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Last Software Scan Date\"", "ENU", language);

		public static string Type =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Type\"", "ENU", language);

		public static string LoginName =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Login Name\"", "ENU", language);

		public static string InventoryServer =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Inventory Server\"", "ENU", language);
		
		public static string DomainName =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Domain Name\"", "ENU", language);
	
		public static string ScanType =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Scan Type\"", "ENU", language);

			public static string HWMonitoringType =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Hardware Monitoring Type\"", "ENU", language);

		public static string PrimaryOwner =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Primary Owner\"", "ENU", language);

		public static string LDAPLocation =
			CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"LDAP Location\"", "ENU", language);
	
		/// <summary>
		/// Nested classes mirror the path segments: Computer.Bios.Date holds the name for
		/// "Computer"."BIOS"."Date", and each nested class initializes on its own first use.
		/// </summary>
		public class Bios
		{
			public Bios()
			{
			}

			public static string Date =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"BIOS\".\"Date\"", "ENU", language);
		}

		public class Bus
		{
			public Bus()
			{
			}

			public static string Type =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Bus\".\"Type\"", "ENU", language);
		}

		public class Memory
		{
			public Memory()
			{
			}

			public class Physical
			{
				public Physical()
				{
				}

				public static string BytesTotal =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Memory\".\"Physical\".\"Bytes Total\"", "ENU", language);
			}
		}

		public class Network
		{
			public Network()
			{
			}

			public static string NicAddress =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"NIC Address\"", "ENU", language);

			public class IPX
			{
				public IPX()
				{
				}

				public static string Address =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"IPX\".\"Address\"", "ENU", language);
			}

			public class TcpIp
			{
				public TcpIp()
				{
				}
				public static string Address =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"TCPIP\".\"Address\"", "ENU", language);

				public static string SubnetMask =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"TCPIP\".\"Subnet Mask\"", "ENU", language);

				public static string HostName =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"TCPIP\".\"Host Name\"", "ENU", language);

				public class BoundAdapter
				{
					public BoundAdapter()
					{
					}
					public static string Wins =
						CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"TCPIP\".\"Bound Adapter\".\"Primary WINS Server\"", "ENU", language);

					public static string IPAddress =
						CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"TCPIP\".\"Bound Adapter\".\"IP Address\"", "ENU", language);

					public static string SubnetMask =
						CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"TCPIP\".\"Bound Adapter\".\"Subnet Mask\"", "ENU", language);

					public static string PhysicalAddress =
						CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network\".\"TCPIP\".\"Bound Adapter\".\"Physical Address\"", "ENU", language);
				}
			}
		}

		public class NetworkAdapters
		{
			public NetworkAdapters()
			{

			}

			public class NetworkAdapter
			{
				public NetworkAdapter()
				{
				}

				public static string PhysicalAddress =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Network Adapters\".\"Network Adapter\".\"Physical Address\"", "ENU", language);

			}
		}

		public class OperatingSystem
		{
			public OperatingSystem()
			{
			}

			public static string Name =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"OS\".\"Name\"", "ENU", language);

			public static string Version =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"OS\".\"Version\"", "ENU", language);

			public class DriversAndServices
			{
				public DriversAndServices()
				{
				}

				public class Service
				{
					public Service()
					{
					}

					public static string Name =
						CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"OS\".\"Drivers and Services\".\"Service.Name\"", "ENU", language);
				}
			}
		}

		public class Processor
		{
			public Processor()
			{
			}

			public static string Speed =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Processor\".\"Speed\"", "ENU", language);
			
			public static string Type =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Processor\".\"Type\"", "ENU", language);
			
			public static string Count =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"Processor\".\"Processor Count\"", "ENU", language);

		}

		public class CyviViaManagement
		{
			public CyviViaManagement()
			{
			}

			public static string SubnetDomainRep =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Subnet Domain Rep\"", "ENU", language);

			public static string PxeStatus =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Status\"", "ENU", language);

			public static string DALSALORManaged =
				CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Managed by Management Suite\"", "ENU", language);

			public class PXEHoldingQueue
			{
				public PXEHoldingQueue()
				{
				}

				public static string ProxyHostName =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"CyviVia Management\".\"PXE Holding Queue\".\"Proxy Host Name\"", "ENU", language);
				
				public static string ProxyNicAddress =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"CyviVia Management\".\"PXE Holding Queue\".\"Proxy NIC Address\"", "ENU", language);

				public static string ProxyId =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"CyviVia Management\".\"PXE Holding Queue\".\"Proxy ID\"", "ENU", language);

				public static string Status =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"PXE Holding Queue\".\"Status\"", "ENU", language);
			}

			public class WUserAgent
			{
				public WUserAgent()
				{
				}

				public static string View =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Allow Remote Control\"", "ENU", language);

				public static string Chat =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Allow Chat\"", "ENU", language);

				public static string FileTransfer =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Allow File Transfer\"", "ENU", language);

				public static string Installed =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Installed\"", "ENU", language);

				public static string Reboot =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Allow Reboot\"", "ENU", language);

				public static string RemExec =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Allow Remote Execute\"", "ENU", language);

				public static string SecurityType =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Security Type\"", "ENU", language);

				public static string Status =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Status\"", "ENU", language);

				public static string PermissionRequired =
					CyviViaDatabase.Get().IDal.TranslateBNF(CyviViaDatabase.Get().ConnectionString, "\"Computer\".\"CyviVia Management\".\"Remote Control\".\"Permission Required\"", "ENU", language);
			}
		}
	}

	#region Bnf Utility Class Static Member Doc. Comments
	//-----------------------------------------------------------------------
	// <summary>
	// Pops the class from the BNF
	// </summary>
	// <param name="string">Bnf</param>
	// <returns>string</returns>
	//-----------------------------------------------------------------------
	#endregion
	public static string PopClass(string bnf)
	{
		// split on the '%' character
		string[] splitBnf = bnf.Split('%');

		// Yields the text before the first '%', or the whole string when there is none:
		// "COMPUTER%SCANDATE%TIMESTAMP" gives "COMPUTER", and "COMPUTER" gives "COMPUTER".
		if (splitBnf.Length > 0)
			return splitBnf[0];

		else return "";
	}

	#region Bnf Utility Class Static Member Doc. Comments
	//-----------------------------------------------------------------------
	// <summary>
	// Takes a collection of BNF Strings and returns an ArrayList of the
	// unique classes represented within the elements in the list.
	// </summary>
	// <param name="ArrayList">bnfs</param>
	// <returns>ArrayList</returns>
	//-----------------------------------------------------------------------
	#endregion
	public static ArrayList PopUniqueClasses(ArrayList bnfs)
	{
		// A null list yields an empty list rather than null, so callers can enumerate the result
		// directly.
		if(bnfs == null)
			return new ArrayList();

		// Keyed by class name so each class is stored once; the result follows the Hashtable's
		// enumeration order, not the order in bnfs.
		Hashtable uniqueClasses = new Hashtable();
		
		string strClass;

		foreach( string s in bnfs )
		{
			strClass = PopClass(s);

			// The check is needed because Hashtable.Add throws on a duplicate key; with it,
			// "COMPUTER%A" and "COMPUTER%B" give a single "COMPUTER".
			if(!uniqueClasses.ContainsKey(strClass))
				uniqueClasses.Add(strClass, strClass);
		}

		return new ArrayList(uniqueClasses.Values);
	}

	#region Bnf Utility Class Static Member Doc. Comments
	//-----------------------------------------------------------------------
	// <summary>
	// Pops 1 child(associated with class) from given bnf if bnf contains a child
	// </summary>
	// <param name="string">Bnf</param>
	// <returns>string</returns>
	//-----------------------------------------------------------------------
	#endregion
	public static string PopChild(string bnf)
	{
		// split on the '%' character
		string[] splitBnf = bnf.Split('%');

		// Only paths with a '%' have a child. Cutting past the first segment and its separator
		// keeps the rest intact, separators included: "COMPUTER%SCANDATE%TIMESTAMP" gives
		// "SCANDATE%TIMESTAMP", while "COMPUTER" and "COMPUTER%" both give "".
		if(splitBnf.Length > 1)
		{
			return bnf.Substring(splitBnf[0].Length + 1);
		}

		else return "";
	}

	#region Bnf Utility Class Static Member Doc. Comments
	//-----------------------------------------------------------------------
	// <summary>
	// This function will return the children of the specified parent class
	// given a collection of BNF strings.
	// </summary>
	// <param name="ArrayList">bnfs</param>
	// <param name="string">parent</param>
	// <returns>ArrayList</returns>
	// <example>If the ArrayList bnfs contains the following strings:
	// COMPUTER%SCANDATE%TIMESTAMP
	// COMPUTER%SCANDATE%MYSCANDATETIMESTAMP
	// COMPUTER%SOFTWARESCANDATE%TIMESTAMP
	// and parent was supplied "COMPUTER%SCANDATE", this function would return a
	// collection of strings containing two values, SCANDATE%TIMESTAMP and
	// SCANDATE%MYSCANDATETIMESTAMP (only the first class is removed)
	// </example>
	//-----------------------------------------------------------------------
	#endregion
	public static ArrayList PopChildren(ArrayList bnfs, string parent)
	{
		// The appended separator makes the prefix test match whole segments, so parent
		// "COMPUTER%SCANDATE" does not match "COMPUTER%SCANDATEX%Y".
		string parentBnf = parent + "%";
		ArrayList children = new ArrayList();
		string child;

		foreach(string s in bnfs)
		{
			// Skipping strings no longer than the prefix keeps the Substring below in range and
			// excludes a bare "parent%".
			if(s.Length <= parentBnf.Length)
				continue;

			// probably not the most efficient way to do this, but does the trick for now.
			if(s.Substring(0, parentBnf.Length) != parentBnf)
				continue;

			// PopChild removes only the first segment, not the whole parent, so only a one-segment
			// parent yields children relative to it; deeper parents leave their later segments on
			// the front.
			child = Bnf.PopChild(s);

			if(child != "")
				children.Add(child);
		}

		// Input order is kept, duplicates are not removed, and an empty list comes back when
		// nothing matches.
		return children;
	}

	#region Bnf Utility Class Static Member Doc. Comments
	//-----------------------------------------------------------------------
	// <summary>
	// This function will return the last attribute in a BNF string.
	// </summary>
	// <param name="string">bnf</param>
	// <returns>string</returns>
	//-----------------------------------------------------------------------
	#endregion
	public static string PopAttribute(string bnf)
	{
		// split on the '%' character
		string[] splitBnf = bnf.Split('%');

		// Takes the last segment: "COMPUTER%SCANDATE%TIMESTAMP" gives "TIMESTAMP", a path without
		// '%' comes back whole, and a trailing '%' gives "".
		if(splitBnf.Length > 0)
			return splitBnf[splitBnf.Length-1];

		else return "";
	}

	#region Bnf Utility Class Static Member Doc. Comments
	//-----------------------------------------------------------------------
	// <summary>
	// This function will return the parent class string given a bnf
	// </summary>
	// <param name="string">bnf</param>
	// <returns>string</returns>
	//-----------------------------------------------------------------------
	#endregion
	public static string PopParentClassString(string bnf)
	{
		try
		{
			// Cuts at the last '%', the counterpart of PopAttribute: "COMPUTER%SCANDATE%TIMESTAMP"
			// gives "COMPUTER%SCANDATE". With no '%', LastIndexOf returns -1 and Substring throws
			// ArgumentOutOfRangeException; a null bnf throws NullReferenceException.
			return bnf.Substring(0, bnf.LastIndexOf("%"));
		}
		catch(Exception ex)
		{
			// Either failure is logged with the input, and the caller gets an empty string instead
			// of an exception.
			RollingLog.Log("Bnf.PopParentClassString bnf: {0} error {1}", bnf, ex.ToString());
			return string.Empty;
		}
	}

	#region Bnf Utility Class Static Member Doc. Comments
	//-----------------------------------------------------------------------
	// <summary>
	// This function takes a string, scannedValue - and applies a mask
	// to it, and returns the string, maskedValue back
	// </summary>
	// <param name="string">scannedValue</param>
	// <param name="string">mask</param>
	// <returns>string</returns>
	//-----------------------------------------------------------------------
	#endregion
	public static string ApplyMask(string scannedValue, string mask)
	{
		// Null or empty input gives "" whatever the mask; a null or empty mask returns the scanned
		// text unformatted.
		if (scannedValue == null || scannedValue.Equals(string.Empty))
			return("");

		if (mask == null || mask.Equals(string.Empty))
			return scannedValue;

		// The value must parse as a number in the current culture, or Convert.ToDecimal throws
		// FormatException.
		decimal decScannedValue = Convert.ToDecimal(scannedValue);
		// The first *digits* pair is a divisor: with mask "*1024*%.2f MB" and value "2048", the
		// group is "1024" and the value becomes 2. "**" captures nothing and leaves the value
		// alone. The divisor must fit Int32, or OverflowException is thrown.
		Match match = System.Text.RegularExpressions.Regex.Match(mask, @"\*(\d*?)\*");
		if (match.Success && (match.Groups[1].Value.Length > 0))
			decScannedValue /= Convert.ToInt32(match.Groups[1].Value);

		string strFormat = "";
		// A '%' means printf-style syntax, which is rewritten into a composite format string.
		// Otherwise the format is everything from the first '{' on, so a leading divisor is
		// dropped from the text but still applied to the value.
		if (System.Text.RegularExpressions.Regex.IsMatch(mask, "%"))
		{
			// Finds a '%' followed by an optional dot, one optional precision digit and an f or d
			// type letter. the_rest is everything after the type letter and stays as literal
			// suffix text; text before the '%', the divisor included, is not part of the format.
			match = System.Text.RegularExpressions.Regex.Match(mask, @"%(?:\.?(?<num>\d))?(?<type>[fFdD])(?<the_rest>.*)");
			// If no '%' is followed by a usable type letter, the scanned text is returned
			// unchanged and undivided.
			if (match.Success)
			{
				// For "*1024*%.2f MB" this gives num "2", type "f" and the_rest " MB", so the
				// format is "{0:F2} MB" and 2048 prints as "2.00 MB". "%d items" has no precision
				// and no F, so it gives "{0} items".
				strFormat = "{0";
				if (match.Groups["type"].Value.ToUpper().Equals("F"))
					strFormat += ":F";

				if (!match.Groups["num"].Value.Equals(""))
					strFormat += match.Groups["num"].Value;

				strFormat += "}" + match.Groups["the_rest"].Value;
			}
			else
				return scannedValue;
		}
		else
			strFormat = mask.Substring(mask.IndexOf("{"));

		return(string.Format(strFormat, decScannedValue));
	}

	/// <summary>
	/// Accepts only the printf-like form, anchored at the start: an optional *digits* divisor with
	/// at least one digit, then '%' at once. "*1024*%.2f MB" and "%d" pass. "Size %d" fails because
	/// text comes before the '%', and "%.10f" fails because the precision is one digit. Masks in
	/// the '{' style are rejected too.
	/// </summary>
	public static bool IsValidDisplayMask(string mask)
	{
		if (mask == null || mask.Equals(string.Empty))
			return false;
		
		if (System.Text.RegularExpressions.Regex.IsMatch(mask, "%"))
		{
			Match match = System.Text.RegularExpressions.Regex.Match(mask, @"^(\*\d+?\*)?%(\.?(\d))?([fFdD])(.*)");
			return(match.Success);
		}
		return false;
	}

	public static string GetDisplayMask(int factor, string mask)
	{
		// Runs the same test as IsValidDisplayMask before looking at factor; any mask it rejects
		// throws an ArgumentException with no message.
		if (!IsValidDisplayMask(mask))
			throw new ArgumentException();

		// A positive factor becomes the mask's divisor: "%.2f" with 1024 gives "*1024*%.2f", and
		// "*10*%d" gives "*1024*%d", which replaces the old divisor instead of adding a second
		// one. Zero or a negative factor returns the mask unchanged, keeping any divisor it had.
		if (factor > 0)
		{
			if (mask.StartsWith("*"))
				return System.Text.RegularExpressions.Regex.Replace(mask, @"\*(\d*?)\*", "*" + factor.ToString() + "*");
			else
				return "*" + factor.ToString() + "*" + mask;
		}
		return mask;
	}
}
}
