/*
 * Describes one configurable setting of security content: its name, type, value, default, allowed
 * values and flags, in a shape XmlSerializer can read and write. Typed checks such as IsEnum and
 * ValueAsInt read the Type text. Enum and bool settings keep their value, and after
 * ConvertDefaultValueToIndexIfEnum also their default, as an index into PossibleValues. The
 * Encoded properties are what XML sees, while Value and the plain fields are what callers use;
 * Value encrypts and decrypts for the EncryptedString type. The static Compare methods walk two
 * setting lists in step and rate the change as NoDifference, MinorDifference or ScanDifference,
 * and FixEnums resets enum values that the new allowed values no longer cover.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Security.Cryptography;

using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	public class CustomVariableXML
	{
		
		/// <summary>
		/// Set only by MakeLean. While it is set, ReadOnlyAsString and HiddenAsString return null,
		/// so XmlSerializer writes no ReadOnly or Hidden element.
		/// </summary>
		private bool _leanMode;

		protected bool readOnly;
		protected bool hidden;
		public string DisplayName;
		public string Name;
		public string Type;

		protected ArrayList _possibleValues;

		[System.Xml.Serialization.XmlIgnore]
		public string DefaultValue;
		[System.Xml.Serialization.XmlIgnore]
		public string Description;

		/// <summary>
		/// Each Is* property calls ToLower on Type, so Type must be non-null when they are read;
		/// MakeLean sets Type to null. The match here ignores case, unlike the Value property,
		/// which tests for exactly "EncryptedString".
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool IsString
		{
			get
			{
				if(Type.ToLower() == "string" || Type.ToLower() == "encryptedstring")
					return true;
				return false;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool IsInt
		{
			get
			{
				if(Type.ToLower() == "int")
					return true;
				return false;
			}
		}
		
		/// <summary>
		/// Bool counts as an enum, so its value is likewise an index into PossibleValues.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool IsEnum
		{
			get
			{
				if(Type.ToLower() == "enum" || Type.ToLower() == "bool")
					return true;
				return false;
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public bool IsBool
		{
			get
			{
				return Type.ToLower() == "bool";
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public bool IsMultiString
		{
			get
			{
				if(Type.ToLower() == "multistring")
					return true;
				return false;
			}
		}


		[System.Xml.Serialization.XmlIgnore]
		public bool IsFirewallConfiguration
		{
			get
			{
				return Type.ToLower() == "firewall_sp2" || Type.ToLower() == "firewall_presp2";
			}
		}
		/// <summary>
		/// The setter uses Boolean.Parse, which accepts only true or false text in any case; any
		/// other text throws during deserialization.
		/// </summary>
		[System.Xml.Serialization.XmlElement("ReadOnly")]
		public string ReadOnlyAsString
		{
			get
			{
				if (_leanMode) return null;
				return readOnly.ToString();
			}
			set
			{
				readOnly = Boolean.Parse(value);
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public bool ReadOnly
		{
			get
			{
				return readOnly;
			}
		}
		[System.Xml.Serialization.XmlElement("Hidden")]
		public string HiddenAsString
		{
			get
			{
				if (_leanMode) return null;
				return hidden.ToString();
			}
			set
			{
				hidden = Boolean.Parse(value);
			}
		}
		[System.Xml.Serialization.XmlIgnore]
		public bool Hidden
		{
			get
			{
				return hidden;
			}
		}
	
		//Get value as displayable string...  does not modify it's actual bool value.
		[System.Xml.Serialization.XmlIgnore]
		public string DisplayValue
		{
			// DefaultValue is used only when Value is null; an empty Value is shown as it is. For
			// firewall types the computed text is replaced by a fixed prompt.
			get
			{
				string val = Value;
				if(val == null)
					val = DefaultValue;
				val = GetDisplayValue(val);
				if (IsFirewallConfiguration)
				{
					val = PatchResources.GetString("Message.ClickToEdit");
				}
				return val;
			}
		}

		
		/// <summary>
		/// Reads and writes _value directly instead of Value, so for EncryptedString the XML
		/// carries the stored encrypted form and no decryption happens during serialization.
		/// </summary>
		[System.Xml.Serialization.XmlElement("Value")]
		public string ValueEncoded
		{
			get
			{
				if (_value == null) return null;
				return RemoveWhitespace(_value);
			}
			set
			{
				if (value == null)
				{
					_value = null;
					return;
				}
				_value = RestoreWhitespace(value);
			}
		}
		[System.Xml.Serialization.XmlElement("DefaultValue")]
		public string DefaultValueEncoded
		{
			get  
			{ 
				if (DefaultValue == null) return null;
				return RemoveWhitespace(DefaultValue); 
			}
			set 
			{
				if (value == null)
				{
					DefaultValue = null;
					return;
				}
				DefaultValue = RestoreWhitespace(value); 
			}
		}
		[System.Xml.Serialization.XmlElement("Description")]
		public string DescriptionEncoded
		{
			get  
			{ 
				if (Description == null) return null;
				return RemoveWhitespace(Description);
			}
			set 
			{
				if (value == null)
				{
					Description = null;
					return;
				}
				Description = RestoreWhitespace(value);
			}
		}

		[System.Xml.Serialization.XmlArrayItem("PossibleValue", typeof(string))]
		[System.Xml.Serialization.XmlArray("PossibleValues")]
		public ArrayList PossibleValues
		{
			get  
			{ 
				return _possibleValues; 
			}
			set 
			{
				_possibleValues = value;
			}
		}
		
		[System.Xml.Serialization.XmlIgnore]
		public int ValueAsInt
		{
			get
			{
				// Convert.ToInt32 throws on non-numeric text and returns 0 for null.
				return System.Convert.ToInt32(Value);
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public string Value
		{
			get
			{
				if (Type == "EncryptedString")
				{
					return AgentBehaviors.AgentBehavior.DecryptString(_value);
				}
				return _value;
			}
			set
			{
				if (Type == "EncryptedString")
				{
					_value = AgentBehaviors.AgentBehavior.EncryptString(value);
					return;
				}
				_value = value;
			}
		}
		/// <summary>
		/// Starts as an empty string, so a variable built in code has a non-null value until
		/// something sets it to null.
		/// </summary>
		private string _value = "";

		/// <summary>
		/// Drops a trailing line break and joins the lines with commas. For example, "a\r\nb\r\n"
		/// becomes "a\r\nb" and then "a, b".
		/// </summary>
		public static string ConvertToOneLineDisplayFormat(string multistr)
		{
			string str = (multistr==null)?"":multistr;
			if (str != null && str.Length > 0)
			{
				if (str.EndsWith("\r\n", StringComparison.Ordinal))
				{
					str = str.TrimEnd(new Char[]{'\n'}).TrimEnd(new Char[]{'\r'});
				}
				str = str.Replace("\r\n", ", ");
			}
			return str;
		}

		/// <summary>
		/// The reverse of the one-line form, always ending with a line break. For example, "a, b,c"
		/// becomes "a\r\nb\r\nc\r\n". The ", " pair is replaced first so that its space is not left
		/// at a line start.
		/// </summary>
		public static string ConvertToMultiLineDisplayFormat(string str)
		{
			string res = "";
			if (str != null && str.Length > 0)
			{
				res = str.Replace(", ", "\r\n").Replace(",", "\r\n");	
				if (!str.EndsWith("\r\n", StringComparison.Ordinal))
				{
					res = res + "\r\n";
				}
			}
			return res;
		}

		/// <summary>
		/// For an enum, val is an index: with PossibleValues {"Off","On"}, "1" shows "On". An int
		/// that does not parse is shown as 0, while one that parses is shown unchanged. All other
		/// types are returned as given.
		/// </summary>
		public string GetDisplayValue(string val)
		{
			string displayResult = val;
			if(IsEnum)
			{
				displayResult = PossibleValues[System.Convert.ToInt32(val)].ToString();
			}
			else
				{
					if (IsMultiString)
					{
						displayResult = ConvertToOneLineDisplayFormat(val);
					}						
					else
					{
						if (IsInt)
						{
							int intVal = 0;
							bool wasInt = Int32.TryParse(val, out intVal);
							if (!wasInt) displayResult = intVal.ToString();
						}
					}
			}
			return displayResult;
		}

	
		public string RemoveWhitespace(string originalString)
		{
			return XmlHelper.EscapeText(originalString);
		}

		public string RestoreWhitespace(string originalString)
		{
			return XmlHelper.UnescapeText(originalString);
		}

		public CustomVariableXML()
		{			
		}

		/// <summary>
		/// Turns a textual default into its index as text. For example, with {"Low","High"}, a
		/// default of "high" matches case-insensitively and becomes "1", and an empty default first
		/// takes "Low" and becomes "0". Returns false and leaves DefaultValue unchanged when
		/// nothing matches; non-enums return true untouched.
		/// </summary>
		public bool ConvertDefaultValueToIndexIfEnum()
		{
			if (false == IsEnum) return true;

			if (String.IsNullOrEmpty(DefaultValue) && PossibleValues!=null && PossibleValues.Count > 0)
			{
				DefaultValue = PossibleValues[0] as string;
			}
			for(int i = 0; i < PossibleValues.Count; i++)
			{
				if (0 == String.Compare((string)PossibleValues[i], DefaultValue, true))
				{
					DefaultValue = i.ToString();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The match is exact and case-sensitive, whereas GetPossibleValueIndex ignores case and
		/// returns -1 when nothing matches.
		/// </summary>
		public bool ContainsPossibleValue(string possibleValue)
		{
			if (null == PossibleValues)
				return false;
			foreach(string str in PossibleValues)
			{
				if (possibleValue == str)
					return true;
			}
			return false;
		}
		public int GetPossibleValueIndex(string oldvalue)
		{
			int index = -1;
			for(int i=0;i<PossibleValues.Count ;i++)
			{
				string compValue = PossibleValues[i] as string;
				if (oldvalue.ToLower() == compValue.ToLower())
				{
					index = i;
					break;
				}
			}
			return index;
		}
		
		/// <summary>
		/// Type is copied before Value so that the Value setter sees EncryptedString and
		/// re-encrypts the decrypted text. The PossibleValues list is shared rather than copied,
		/// and the read-only, hidden and lean flags start as false in the copy.
		/// </summary>
		public CustomVariableXML Clone()
		{
			CustomVariableXML newvar = new CustomVariableXML();
			newvar.DisplayName = DisplayName;
			newvar.Name = Name;
			newvar.Type = Type;
			newvar.Value = Value;
			newvar.Description = Description;
			newvar.DefaultValue = DefaultValue;
			newvar.PossibleValues = PossibleValues;
			return newvar;
		}

		/// <summary>
		/// Keeps only Name and the stored value for compact XML output. Afterward Type is null, so
		/// the Is* properties cannot be read.
		/// </summary>
		public void MakeLean()
		{
			_leanMode = true;
			DefaultValue = null;
			Description = null;
			Type = null;
			DisplayName = null;
			PossibleValues = null;
		}
		
		/// <summary>
		/// Falls back to Name when DisplayName is null or empty, and wraps the result in a
		/// read-only format when ReadOnly is set.
		/// </summary>
		public string GetDisplayName()
		{
			string retName = DisplayName;
			if (retName == null || retName == "")
				retName = Name;
			if (ReadOnly)
				retName = String.Format(PatchResources.GetString("Format.CustomVariableReadOnly"), retName);
			return retName;
		}
		
		/// <summary>
		/// For downloaded content, only the defaults matter. An unchanged default keeps
		/// currentDiff. A changed default gives Minor, but gives Scan when the old value equaled
		/// the old default (for example old "5"/"5" and new default "7"). For user edits, a changed
		/// value gives Scan and a changed default alone gives Minor.
		/// </summary>
		private static Difference CompareCustomVariables(Difference currentDiff, string oldVarVal, string oldVarDefaultVal, string newVarVal, string newVarDefaultVal, bool isDownloadedContent)
		{
			if (isDownloadedContent)
			{
				//no value set for this, but the default changed
				if (oldVarVal == oldVarDefaultVal
					&& oldVarDefaultVal != newVarDefaultVal)
				{
					return Difference.ScanDifference;
				}
				else if (oldVarDefaultVal != newVarDefaultVal)
				{
					return Difference.MinorDifference;
				}
				return currentDiff;
			}
			else
			{
				if (oldVarVal == newVarVal)//custom variable values are the same
				{	//these are the same
					if (oldVarDefaultVal == newVarDefaultVal)
						return currentDiff;
					else //Minor difference otherwise.
						return Difference.MinorDifference;
				}
				else
					return Difference.ScanDifference;
			}
		}

		public static Difference CompareToDownloadedContent(ArrayList oldList, ArrayList downloadedVariables)
		{
			return Compare(oldList, downloadedVariables, true);
		}

		public static Difference CompareToUserEdited(ArrayList oldList, ArrayList newList)
		{
			return Compare(oldList, newList, false);
		}

		/// <summary>
		/// Old enums are indexed by Name, so with duplicate names the last one wins. If an old
		/// index no longer fits, for example value "3" when the new list has three entries, the new
		/// variable falls back to its default. Exceptions are swallowed per variable, so one bad
		/// entry does not stop the rest.
		/// </summary>
		public static void FixEnums(ArrayList oldVars, ArrayList newVars)
		{
			if (null == oldVars || null == newVars)
				return;
			Hashtable oldSet = new Hashtable();
			foreach(CustomVariableXML oldVar in oldVars)
			{
				try
				{
					if (oldVar.IsEnum)
						oldSet[oldVar.Name] = oldVar;
				}
				catch
				{
					
				}
			}
			foreach (CustomVariableXML newVar in newVars)
			{
				try
				{
					if (oldSet.ContainsKey(newVar.Name) && newVar.IsEnum)
					{
						CustomVariableXML oldVar = (oldSet[newVar.Name]) as CustomVariableXML;
						//this is an invalid old enum.
						if (oldVar.ValueAsInt >= newVar.PossibleValues.Count)
						{
							newVar.Value = newVar.DefaultValue;
						}
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Requires the same count and the same strings in the same order, compared
		/// case-sensitively.
		/// </summary>
		internal bool PossibleValuesMatch(CustomVariableXML otherGuy)
		{
			if (otherGuy.PossibleValues.Count != PossibleValues.Count)
				return false;
			for (int i = 0; i < otherGuy.PossibleValues.Count; i++)
			{
				if ((string)otherGuy.PossibleValues[i] != (string)PossibleValues[i])
					return false;
			}

			return true;
		}

		/// <summary>
		/// Null lists count as empty. Lists are compared by position, so reordered variables show
		/// as a Name mismatch and give ScanDifference.
		/// </summary>
		private static Difference Compare(ArrayList oldList, ArrayList newList, bool isDownloadedContent)
		{
			//Check for nulls.
			if (oldList == null)
				oldList = new ArrayList();
			if (newList == null)
				newList = new ArrayList();
			Difference difference = Difference.NoDifference;
			if (oldList == null && newList == null)
				return difference;
			
			if (oldList.Count != newList.Count)
				return Difference.ScanDifference;
			for (int index = 0; index < oldList.Count; index++)
			{
				CustomVariableXML oldCustVar = oldList[index] as CustomVariableXML;
				CustomVariableXML newCustVar = newList[index] as CustomVariableXML;

				//Name isn't the same - Scan
				if (oldCustVar.Name != newCustVar.Name)
					return Difference.ScanDifference;

				//Type isn't the same = Scan
				if (oldCustVar.Type != newCustVar.Type)
					return Difference.ScanDifference;

				//Description doesn't match - Minor
				if (oldCustVar.Description != newCustVar.Description)
					difference = Difference.MinorDifference;

				//DisplayName doesn't match - Minor
				if (oldCustVar.DisplayName != newCustVar.DisplayName)
					difference = Difference.MinorDifference;

				//check for a changed possible value list
								
				
				if (newCustVar.IsEnum)
				{
					// Enum values are compared by their text rather than their index. For example,
					// old {"Off","On"} with value "1" and new {"On","Off"} with value "0" both
					// mean "On", so the reordering rates only Minor. An old text missing from the
					// new list gives Scan.
					if (!newCustVar.PossibleValuesMatch(oldCustVar))
						difference = Difference.MinorDifference;

					//this is an enum type, we have to compare the actual enum values
					int oldIndex = System.Convert.ToInt32(oldCustVar.Value);
					int newIndex = System.Convert.ToInt32(newCustVar.Value);
					
					int oldDefaultIndex = System.Convert.ToInt32(oldCustVar.DefaultValue);
					int newDefaultIndex = System.Convert.ToInt32(newCustVar.DefaultValue);

					//The old value doesn't exist in the new container
					string oldVal = (string)oldCustVar.PossibleValues[oldIndex];
					if (!newCustVar.ContainsPossibleValue(oldVal))
					{
						return Difference.ScanDifference;
					}
					else
					{
						difference  = CompareCustomVariables(difference,
																						(string)oldCustVar.PossibleValues[oldIndex], 
																						(string)oldCustVar.PossibleValues[oldDefaultIndex],
																						(string)newCustVar.PossibleValues[newIndex], 
																						(string)newCustVar.PossibleValues[newDefaultIndex], 
																						isDownloadedContent);
					}
				}
				else
				{
					//type string or int or anything else
					difference = CompareCustomVariables(difference,
						oldCustVar.Value, 
						oldCustVar.DefaultValue,
						newCustVar.Value, 
						newCustVar.DefaultValue, 
						isDownloadedContent);
				}
				// ScanDifference is the strongest result, so the loop stops as soon as it is
				// reached.
				if (Difference.ScanDifference == difference)
					return difference;
			}

			return difference;
		}
	}
}
