using System;
using System.Xml.Serialization;
using CyviVia.ManagementSuite;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	/// <summary>
	/// Ugly, but it is how the java extractors specify the type of custom variable
	/// </summary>
	public enum CustVarType
	{
		/// <summary>
		/// String
		/// </summary>
		String,
		/// <summary>
		/// EncryptedString
		/// </summary>
		EncryptedString,
		/// <summary>
		/// Multistring
		/// </summary>
		Multistring,
		/// <summary>
		/// Int
		/// </summary>
		Int,
		/// <summary>
		/// Enum
		/// </summary>
		Enum,
		/// <summary>
		/// Bool
		/// </summary>
		Bool
	}
}
