/*
 * Declares the contract for one registry value handled by client configuration. Names,
 * description, type, length limits and target key are read-only, and Value alone can be changed.
 * Implementers fill these from XML through Load and check the edited data with Validate, which
 * returns nothing, so it reports no result through a return value.
 */
namespace ClientRegSettings
{
	using System;
	using System.Xml;
	
	/// <summary>
	/// Client IRegValue.  Allows you to perform l.ightweight functions (attribute retrieval, verification)
	/// on class objects.  *WARNING*  This interface is the C# way of managed object access.  This 
	/// system is intended to be Managed objects.  When you retrieve an object via this interface, however,
	/// you no longer have *access to it.*  let me put it this way:  Say I
	/// have an object (a reg value) in a global list, and you want to change the property, well
	///  you can't change it here!  The reason is because we're forcing managed copies.  If this were
	///  another architecture, where some code had the objects (client stuff) and other code just had 
	/// copies (server stuff), this is the only difference in the interfaces between the two sets.
	/// </summary>
	public interface IRegValueClient
	{
		/// <summary>
		/// The Name as listed in the Agent Configuration UI (new only)
		/// </summary>
		string Name {get;}

		/// <summary>
		/// The Name as listed in the LDIS file
		/// </summary>
		string InternalName {get;}

		/// <summary>
		/// The Description as shown next to the Name in the Agent Configuration UI (new only)
		/// </summary>
		string Description {get;}

		/// <summary>
		/// The data stored at this reg value location (editable)
		/// (the current or default value, depending on the situation, 
		/// and if it has been edited this will give the edited value)
		/// The Value as edited in the LDISReg file
		/// (not the current value on the client) (new only)
		/// </summary>
		string Value {get; set;}

		/// <summary>
		/// The type of the data as determined by the ValueType attribute
		/// </summary>
		string Type {get;}

		/// <summary>
		/// The minimum data length
		/// </summary>
		int Min{get;}

		/// <summary>
		/// The maximum data length
		/// </summary>
		int Max{get;}

		/// <summary>
		/// The Key where the value is supposed to be placed in the registry
		/// </summary>
		string Key{get;}

		/// <summary>
		/// The only member that takes input: a node list and a single node from System.Xml. The
		/// read-only properties have no setters here, so Load is the interface's only way to fill
		/// them.
		/// </summary>
		void Load(XmlNodeList list, XmlNode node);
		/// <summary>
		/// Tests the data against this type for validity (new only)
		/// </summary>
		void Validate();
	}
}
