/*
 * Holds file-protection rules and moves them between objects and XML. FileWall.ReadFromStream
 * loads a document, takes the root's Version attribute and passes each Rule element to
 * FileWallRule.InstantiateFromXmlElement. That method fills a new rule field by field and returns
 * null if any value fails to parse, so bad rules are dropped. Writing runs the other way:
 * WriteToStream builds a FileWallRules root and appends each rule's WriteToXmlElement output.
 * Failures are logged through RollingLog and turned into false or null returns.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Collections;

using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
	/// <summary>
	/// FileWallRule is the serializable class to hold the data for one file lock rule.
	/// The only way to build this class in the current application is to read it from
	/// an Xml document. To do that, simply call the function ReadFromXmlElement
	/// </summary>
	public class FileWallRule
	{
		public bool Enabled = true;
		public string Version = "11.0101";
		/// <summary>
		/// XmlSerializer skips the flag fields and uses the integer properties below instead, so
		/// the flags serialize as plain numbers.
		/// </summary>
		[XmlIgnore]
		public ProtectionTypeFlags ProtectionType;
		public string ProcessName = "*";
		[XmlIgnore]
		public SourceProcessFlagsFlags SourceProcessFlags;
		public int TargetType;
		public string TargetName = "*";
		public int TargetFlags;

		[Flags]
		public enum TargetTypeFlags
		{
			AlwaysSet = 1,
			Recursive = 2
		}
		/// <summary>
		/// Raw rule flags; bit 0x2 is recomputed from ProtectionType whenever RulesFlags is read.
		/// </summary>
		private int _rulesFlags;
		public string Description;

		// Just an unique ID
		public string UID;

		public string Exceptions;

		[Flags]
		public enum ProtectionTypeFlags
		{
			DenyNone = 0,
			DenyAccess = 1,
			DenyModification = 2,
			DenyExecution = 4,
			DenyCreation = 8,
			DenyRegistryWrite = 16
		}
  
		[XmlElement("ProtectionType")]
		public int ProtectionTypeAsInt
		{
			get
			{
				return Convert.ToInt32(ProtectionType);
			}
			set
			{
				ProtectionType = (ProtectionTypeFlags)value;
			}
		}
  
		[XmlElement("SourceProcessFlags")]
		public int SourceProcessFlagsAsInt
		{
			get
			{
				return Convert.ToInt32(SourceProcessFlags);
			}
			set
			{
				SourceProcessFlags = (SourceProcessFlagsFlags)value;
			}
		}
  
		/// <summary>
		/// Reading this property also changes the stored value. With ProtectionType DenyNone a
		/// stored 5 becomes 7; otherwise bit 0x2 is cleared, so 7 becomes 5. A value set from XML
		/// is therefore corrected at the next write.
		/// </summary>
		public int RulesFlags
		{
			get
			{
				if ( ProtectionType == ProtectionTypeFlags.DenyNone )
				{
					_rulesFlags |= 0x0002;
				}
				else
				{
					_rulesFlags &= ~(0x0002);
				}
				return this._rulesFlags;
			}
			set
			{
				_rulesFlags = value;
			}
	
		}
	
	
		[Flags]
		public enum SourceProcessFlagsFlags
		{
			AlwaysSet = 0x1,
			DoNotUse = 0x2,
			ModifyProtectedFiles = 0x4
		}

		public XmlElement WriteToXmlElement(XmlDocument doc)
		{
			XmlElement rule = doc.CreateElement("Rule");

			XmlElement version = doc.CreateElement("Version");
			// A null or empty string produces an empty element instead of omitting it, so every
			// rule always has the same set of children.
			if ( Version != null && Version != "" )
				version.InnerText = Version;

			rule.AppendChild ( version);

			XmlElement enabled = doc.CreateElement("Enabled");
			enabled.InnerText = Enabled ? "True" : "False";
			rule.AppendChild( enabled );

			version = doc.CreateElement("ProtectionType");
			version.InnerText = Convert.ToInt32(this.ProtectionType).ToString();
			rule.AppendChild( version );

			version = doc.CreateElement("ProcessName");
			if ( ProcessName != null && ProcessName != "" )
				version.InnerText = ProcessName;
			rule.AppendChild( version );

			version = doc.CreateElement("SourceProcessFlags");
			version.InnerText = Convert.ToInt32(this.SourceProcessFlags).ToString();
			rule.AppendChild( version );

			version = doc.CreateElement("TargetType");
			version.InnerText = TargetType.ToString();
			rule.AppendChild( version );
			
			version = doc.CreateElement("TargetName");
			if ( TargetName != null && TargetName != "" )
				version.InnerText = TargetName;
			rule.AppendChild ( version );

			version = doc.CreateElement("TargetFlags");
			version.InnerText = TargetFlags.ToString();
			rule.AppendChild( version );

			version = doc.CreateElement("RulesFlags");
			version.InnerText = RulesFlags.ToString();
			rule.AppendChild( version );

			version = doc.CreateElement("UID");
			if ( UID != null && UID != "" )
				version.InnerText = UID;
			rule.AppendChild( version );

			version = doc.CreateElement("Exceptions");
			if ( Exceptions != null && Exceptions != "" )
				version.InnerText = Exceptions;
			rule.AppendChild( version );

			version = doc.CreateElement("Desc");
			rule.AppendChild( version );

			// The description element is named after the current culture's two-letter language
			// code, for example en, and the reader accepts it under any name.
			XmlElement en_US = doc.CreateElement(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
			en_US.InnerText = Description;
			version.AppendChild( en_US );

			return rule;
		}

		public bool ReadFromXmlElement(XmlElement rule)
		{
			// Unknown elements are ignored, and missing ones keep the field defaults.
			foreach ( XmlNode n in rule)
			{
				try
				{
					if ( n.Name == "Version" )
					{
						this.Version = n.InnerText;
					}
					else if ( n.Name == "Enabled" )
					{
						// Only the exact text True enables the rule; any other text, including
						// true, disables it.
						this.Enabled = (n.InnerText == "True") ? true : false;
					}
					else if ( n.Name == "ProtectionType" )
					{
						// Convert.ToInt32 throws on empty or non-numeric text, which ends the read
						// with false; fields already assigned keep their new values.
						this.ProtectionType = (ProtectionTypeFlags)Convert.ToInt32(n.InnerText);
					}
					else if ( n.Name == "ProcessName" )
					{
						this.ProcessName = n.InnerText;
					}
					else if ( n.Name == "SourceProcessFlags" )
					{
						this.SourceProcessFlags = (SourceProcessFlagsFlags)Convert.ToInt32(n.InnerText);
					}
					else if ( n.Name == "TargetType" )
					{
						this.TargetType = Convert.ToInt32(n.InnerText);
					}
					else if ( n.Name == "TargetName" )
					{
						this.TargetName = n.InnerText;
					}
					else if ( n.Name == "TargetFlags" )
					{
						this.TargetFlags = Convert.ToInt32(n.InnerText);
					}
					else if ( n.Name == "RulesFlags" )
					{
						this.RulesFlags = Convert.ToInt32(n.InnerText);
					}
					else if ( n.Name == "UID" )
					{
						this.UID = n.InnerText;
					}
					else if ( n.Name == "Exceptions" )
					{
						this.Exceptions = n.InnerText;
					}
					else if( n.Name == "Desc" && n.ChildNodes.Count > 0 )
					{
						XmlNode text = n.FirstChild;
						this.Description = text.InnerText;
					}
				}
				catch(Exception e)
				{
					// write to our log and return false
					RollingLog.Log(e.ToString());
					return false;
				}
			}

			return true;
		}

		public static FileWallRule InstantiateFromXmlElement(XmlElement rule)
		{
			FileWallRule newern = new FileWallRule();

			// A rule that fails to parse yields null rather than a partly filled object.
			if (!newern.ReadFromXmlElement(rule))
				return null;

			return newern;
		}
	}

	public class FileWall
	{
		public string Version;
		[XmlArray("Rules")]
		[XmlArrayItem("Rule", typeof(FileWallRule))]
		public ArrayList Rules;
		public FileWall()
		{
		}
		/// <summary>
		/// The result of ReadFromStream is not checked, so a load failure still returns an object
		/// whose Rules may be empty.
		/// </summary>
		public static FileWall InstantiateFromStream(StreamReader sr)
		{
			FileWall newone = new FileWall();

			newone.ReadFromStream(sr);

			return newone;
		}

		public bool ReadFromStream(StreamReader sr)
		{
			try
			{
				// Rules is reset before loading, so a reused FileWall never keeps its old rules,
				// even when the load fails.
				Rules = new ArrayList();
				XmlDocument doc = new XmlDocument();

				doc.Load(sr);

				XmlElement root = doc.DocumentElement;

				// Obtain the version so we know which parser to use
				Version = root.GetAttribute("Version");

				//Obtain the rules
				XmlNodeList files = root.GetElementsByTagName("Rule");
				foreach (XmlElement file in files)
				{
					FileWallRule r = FileWallRule.InstantiateFromXmlElement( file );
					if ( null != r )
						Rules.Add( r );
				}
			}
			catch(Exception e)
			{
				RollingLog.Log(e.ToString());
				return false;
			}
			return true;
		}

		public static FileWall InstantiateFromFile(string filename)
		{
			try
			{
				// The file is read as UTF-8; a failure to open it is logged and returns null.
				using( StreamReader sr = new StreamReader( File.OpenRead( filename ), System.Text.Encoding.UTF8 ) )
				{
					return InstantiateFromStream(sr);
				}
			}
			catch(Exception e)
			{
				RollingLog.Log(e.ToString());
				return null;
			}
		}

		public bool WriteToStream( Stream stream )
		{
			try
			{
				// Save our current version
				XmlDocument doc = new XmlDocument();

				XmlElement root = doc.CreateElement("FileWallRules");
				XmlAttribute version = doc.CreateAttribute("Version");
				version.InnerText = Version;
				root.Attributes.Append(version);

				doc.AppendChild( root );

				// Every item in Rules must be a FileWallRule; a null Rules or any other item type
				// throws, and the method returns false.
				foreach ( FileWallRule r in Rules )
				{
					root.AppendChild( r.WriteToXmlElement( doc ) );
				}

				doc.Save( stream );
			}
			catch (Exception e)
			{
				RollingLog.Log(e.ToString());
				return false;
			}
			return true;
		}

		public bool WriteToFile( string strPath )
		{
			bool bRet = false;

			try
			{
				// File.Create truncates an existing file. The method returns WriteToStream's
				// result, and returns false when creating or writing the file fails.
				using ( FileStream fs = File.Create ( strPath ) )
				{
					return WriteToStream( fs );
				}
			}
			catch ( Exception ex )
			{
				//Pretend nothing happened.
				RollingLog.Log(ex.ToString());
			}
			return bRet;
		}
	}
}
