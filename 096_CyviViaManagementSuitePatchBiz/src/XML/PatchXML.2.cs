/*
 * Keeps vulnerability definitions as lean XML blobs in the Vulnerability table and turns table
 * rows back into objects for scanners. VulnerabilityLeanXML wraps a Vulnerability and exposes its
 * fields as XML attributes and elements. SerializeToDB loads the patch list, serializes, and
 * stores the bytes together with a fresh LastSerialized time. The static query methods select rows
 * by platform prefix, language (with INTL as fallback), date, compliance, alert or custom group.
 * They then rebuild objects, letting database columns override the XML and keeping one entry per
 * Vul_ID. VulnerabilityStatusesXML exports and imports just the four per-vulnerability settings.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    /// <summary>
    /// Every serialized property reads or writes through _v, so the wrapper holds no copy of the
    /// data except the patch and dependency lists.
    /// </summary>
    [XmlRoot("Vulnerability")]
    public class VulnerabilityLeanXML
	{
		#region fields
		[XmlIgnore]
		public Vulnerability _v;
		/// <summary>
		/// Filled lazily by SerializeToMemory from the database, or by the XML reader on
		/// deserialization.
		/// </summary>
		protected ArrayList _associatedEnabledPatches;
		protected ArrayList _dependsOn;
		#endregion

		#region primary public XML attributes
		[XmlAttribute]
		public string Lang { get { return _v.Lang; } set { _v.Lang = value; } }
		/// <summary>
		/// A false value returns null, which XmlSerializer leaves out, so only true appears in the
		/// XML; on read, any text other than exactly "true" sets false.
		/// </summary>
		[XmlAttribute]
		public string Alert { get { return _v.Alert ? "true" : null; } set { _v.Alert = (value == "true") ? true : false;} }
		[XmlAttribute("C")]
		public string Compliance { get { return _v.Compliance ? "true" : null;} set { _v.Compliance = (value == "true") ? true : false;} }
		/// <summary>
		/// Written as a child element using the enum member name, not as an attribute.
		/// </summary>
		public Vulnerability.Statuses Status { get { return _v.Status; } set { _v.Status = value; } } // not a string
		/// <summary>
		/// Emitted only for Spyware entries whose AutoFix is true; for every other type the element
		/// is left out.
		/// </summary>
		public string AutoFix { get { if (_v.Type != Vulnerability.VulnerabilityType.Spyware) { return null; } return _v.AutoFix ? "true" : null; } set { _v.AutoFix = (value=="true") ? true : false; } }
		#endregion

		/// <summary>
		/// Returns false without touching the database when the ID is below 1, since the update is
		/// keyed by that ID.
		/// </summary>
		public bool SerializeToDB()
		{
			if (_v.ID < 1) 
			{
				Database.RollingLog.Log("VulnerabilityLeanXML.UpdateVulnerabilityLeanXMLInDB:  ID is invalid.");
				return false;
			}
			try 
			{
				// Serializing first means a failure stops the method before LastSerialized is
				// changed in memory or in the row.
				byte[] byteArray = SerializeToMemory();
				if (byteArray == null)
				{
					Database.RollingLog.Log("Vulnerability.UpdateVulnerabilityLeanXML failed: serialization returned no data.");
					return false;
				}
				CyviViaDatabase db = Data.DB.db;
				// The timestamp comes from the database clock, and the same value goes into the
				// column and into _v, so the Date attribute of later serializations matches the
				// row.
				_v.LastSerialized = db.GetDate();
				db.ExecuteUpdateP("Vulnerability", new string[]{ "LastSerialized", "VulnerabilityLeanXML" }, new object[]{ _v.LastSerialized, byteArray }, _v.ID);
				return true;
			}
			catch(Exception e) 
			{
				Database.RollingLog.Log("Vulnerability.UpdateVulnerabilityLeanXML failed: " + e.Message);
				return false;
			}
		}
		/// <summary>
		/// Replaces characters that cannot appear in file names; for example, vul_id "AB/12?" with
		/// language "ENU" gives "V_ENU_ABSlash12Hook.xml".
		/// </summary>
		public static string GetFilename(string vul_id, string language)
		{
			string id = vul_id.Replace("\\", "Backslash").Replace("/", "Slash").Replace("?", "Hook");
			return "V_" + language + "_" + id + ".xml";
		}
		/// <summary>
		/// Read once per instance when it is created, and once when _leanColumnsToGet is built, so
		/// changing it later affects only new objects, not the column list.
		/// </summary>
		[XmlIgnore]
		public static bool SerializeTitleAndDescription = true;

		#region from Vulnerability
		[XmlAttribute]	public string	Vul_ID{ get { return _v.Vul_ID; } set { _v.Vul_ID = value; } }	
		[XmlAttribute]	public string	CVE_ID{ get { return _v.CVE_ID; } set { _v.CVE_ID = value; } }	
		[XmlAttribute]	public string	CVSS{ get { return _v.CVSS; } set { _v.CVSS = value; } }
		/// <summary>
		/// LastSerialized as a time_t integer; any negative result is written as 0, and a value the
		/// conversion rejects is read back as DateTime.MinValue.
		/// </summary>
		[XmlAttribute]	public int		Date{ 
			get { return Math.Max(0, Database.Database.DateTimeToTimeT(_v.LastSerialized)); } 
			set 
			{ 
				try
				{
					_v.LastSerialized = Database.Database.TimeTToDateTime(value); 
				} catch 
				{
					_v.LastSerialized = DateTime.MinValue;
				}
			} 
		}
		[XmlAttribute]  public int      T{ get { return Convert.ToInt32(_v.Type); } set { _v.Type = (Vulnerability.VulnerabilityType)value; } }

		/// <summary>
		/// Line breaks in titles become spaces so the title stays on one line.
		/// </summary>
		[XmlIgnore] public string Title { get { return _v.Title; } set { _v.Title = (value == null) ? null : value.Replace("\r\n", " "); } }
		[XmlElement("Title")] public string TitleForSerializing 
		{
			// Serialize turns the instance flag off, so lean XML carries no title unless the
			// runtime type is VulnerabilityXML.
			get { return (GetType() == typeof(VulnerabilityXML) || _serializeTitleAndDescription) ? _v.Title : null; }
			set { _v.Title = value.Replace("\r\n", " "); }
		}

		[XmlIgnore] public string Description { get { return _v.Description; } set { _v.Description = value; } }
		/// <summary>
		/// Copied from the static setting at construction; Serialize changes it for the duration of
		/// a write.
		/// </summary>
		private bool _serializeTitleAndDescription = SerializeTitleAndDescription;
		[XmlElement("Description")] public string DescriptionForSerializing 
		{
			// The description is escaped on write and unescaped on read, so both sides go through
			// XmlHelper in matching directions.
			get { return (GetType() == typeof(VulnerabilityXML) || _serializeTitleAndDescription) ? XmlHelper.EscapeText(_v.Description): null; }
			set { _v.Description = XmlHelper.UnescapeText(value); }
		}
		#endregion

		public VulnerabilityLeanXML(Vulnerability v)
		{
			_v = v;
		}

		/// <summary>
		/// Used by XmlSerializer, which needs a parameterless constructor, and gives the property
		/// setters a fresh Vulnerability to fill.
		/// </summary>
		public VulnerabilityLeanXML()
		{
			_v = new Vulnerability();
		}

		/// <summary>
		/// Writes this object's runtime type, so a subclass instance adds its own members. Any
		/// failure is written to the console and reported as false.
		/// </summary>
		public bool Serialize(Stream writer)
		{
			try 
			{
				bool wasSerializingTitleAndDescription = _serializeTitleAndDescription;
				// Forces title and description out of lean XML; the previous value is put back
				// once writing succeeds.
				_serializeTitleAndDescription = false;
				XmlSerializer s = new XmlSerializer(this.GetType());
				s.Serialize(writer, this);
				_serializeTitleAndDescription = wasSerializingTitleAndDescription;
				return true;
			} catch(Exception e) 
			{
				Console.WriteLine("VulnerabilityLeanXML.Serialize failed: " + e.ToString());
				return false;
			}
		}
		/// <summary>
		/// Returns null if serialization fails.
		/// </summary>
		public byte[] SerializeToMemory()
		{
			try 
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					// Patches are loaded only once per object; if the vulnerability has none, the
					// field stays null and is queried again on the next call.
					if (_associatedEnabledPatches == null)
					{
						_associatedEnabledPatches = GetAssociatedPatches();
					}
					if (!Serialize(memoryStream))
					{
						return null;
					}
					// The stream is rewound and copied into an array of its exact length, so the
					// blob holds only the XML bytes.
					byte[] byteArray = new byte[memoryStream.Length];
					memoryStream.Seek(0, SeekOrigin.Begin);
					memoryStream.Read(byteArray, 0, (int)memoryStream.Length);
					return byteArray;
				}
			} 
			catch(Exception e) 
			{
				Console.WriteLine("VulnerabilityLeanXML.Serialize failed: " + e.ToString());
				return null;
			}
		}

		/// <summary>
		/// Returns null when no row matches or reading fails. The XML holds no database ID, so the
		/// ID is set from the argument.
		/// </summary>
		public static VulnerabilityLeanXML Deserialize(int vulnerability_Idn)
		{
			try
			{
				CyviViaDatabase db = Data.DB.db;
				DataRow row = db.ExecuteRow("SELECT VulnerabilityLeanXML from Vulnerability WHERE Vulnerability_Idn = " + vulnerability_Idn);
				if (row == null) {
					return null;
				}
				byte[] xmlbytes = row["VulnerabilityLeanXML"] as byte[];
				VulnerabilityLeanXML v = Deserialize(xmlbytes);
				if (v != null)
				{
					v._v.ID = vulnerability_Idn;
				}
				return v;
			}
			catch(Exception e) 
			{
				Database.RollingLog.Log("VulnerabilityLeanXML.Deserialize with id failed: " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// A null array makes the MemoryStream constructor throw, which is logged and gives null.
		/// </summary>
		public static VulnerabilityLeanXML Deserialize(byte[] bytes)
		{
			try 
			{
				MemoryStream memoryStream = new MemoryStream(bytes);
				return Deserialize(memoryStream);
			} 
			catch (Exception e)
			{
				Database.RollingLog.Log(e.ToString());
				return null;
			}
		}
		/// <summary>
		/// Always reads as the base lean type, and any read error becomes null without logging.
		/// </summary>
		public static VulnerabilityLeanXML Deserialize(Stream reader)
		{
			try 
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(VulnerabilityLeanXML));
				VulnerabilityLeanXML v = xmlSerializer.Deserialize(reader) as VulnerabilityLeanXML;
				return v;
			} 
			catch(Exception) 
			{
				return null;
			}

		}
		/// <summary>
		/// The stream is closed before returning, on success or failure.
		/// </summary>
		public static VulnerabilityLeanXML Deserialize(string path)
		{
			try 
			{
				using (Stream s = StreamHelper.GetStreamForPath(path))
				{
					return Deserialize(s);
				}
			} 
			catch(Exception) 
			{
				return null;
			}
		}
		/// <summary>
		/// Builds the same file name as GetFilename, so files written under that name can be found
		/// again.
		/// </summary>
		public static VulnerabilityLeanXML Deserialize(string directory, string vul_id, string language)
		{
			string filename = GetFilename(vul_id, language);
			string path = StreamHelper.AddSlash(directory) + filename;
			return Deserialize(path);
		}


		#region helpers

		/// <summary>
		/// Returns null, not an empty list, when the object has no ID yet or no patches, so the
		/// Patches element is then left out. Each Patch is wrapped in a PatchXML for serialization.
		/// </summary>
		protected ArrayList GetAssociatedPatches()
		{
			// First, get all patches for that vulnerability
			ArrayList allPatches = null;
			ArrayList associatedEnabledPatchesXML = null;
			if (_v.ID > 0) 
			{
				allPatches = _v.GetAssociatedPatches(false);
				if (allPatches.Count > 0) 
				{
					associatedEnabledPatchesXML = new ArrayList();
					foreach(Patch p in allPatches) 
					{
						PatchXML px = new PatchXML(p);
						associatedEnabledPatchesXML.Add(px);
					}
				}
			}
			return associatedEnabledPatchesXML;
		}
		#endregion

		#region others from Vulnerability
		/// <summary>
		/// Serialized as a Patches element with one Patch child per entry, each read back as a
		/// PatchXML.
		/// </summary>
		[XmlArray("Patches")]
		[XmlArrayItem("Patch", typeof(PatchXML))]
		public virtual ArrayList AssociatedEnabledPatches
		{
			get { return _associatedEnabledPatches; }
			set { _associatedEnabledPatches = value; }
		}
		/// <summary>
		/// Serialized as a DependsOn element holding ID strings.
		/// </summary>
		[XmlArray("DependsOn")]
		[XmlArrayItem("ID", typeof(string))]
		public virtual ArrayList DependsOn
		{
			get { return _dependsOn; }
			set { _dependsOn = value; }
		}
		#endregion

		#region static methods

		/// <summary>
		/// Passes time_t 0 as the cutoff, so entries are not filtered by date and only compliance
		/// ones are kept.
		/// </summary>
		public static ArrayList GetComplianceVulnerabilitiesOrSpyware(Vulnerability.VulnerabilityType[] types, string langPrefix, string platformPrefix)	
		{
			return GetVulnerabilitiesOrSpywareInternal(types, langPrefix, platformPrefix, Database.Database.TimeTToDateTime(0), true);
		}
		/// <summary>
		/// Returns only entries whose LastSerialized is at or after lastUpdated, which lets callers
		/// fetch changes since an earlier time.
		/// </summary>
		public static ArrayList GetVulnerabilitiesOrSpyware(Vulnerability.VulnerabilityType[] types, string langPrefix, string platformPrefix, DateTime lastUpdated)
		{
			return GetVulnerabilitiesOrSpywareInternal(types, langPrefix, platformPrefix, lastUpdated, false);
		}

		// Type is Vulnerability or Spyware
		// The other filter is based on whether the compliance scan should only return compliance vulnerabilities or not.
		private static ArrayList GetVulnerabilitiesOrSpywareInternal(Vulnerability.VulnerabilityType[] types, string langPrefix, string platformPrefix, DateTime lastUpdated, bool bComplianceOnly)
		{
			// Returns null on any error, and also when the query itself gives no table.
			try
			{
				CyviViaDatabase db = Data.DB.db;
				// The outer query lists each vulnerability once however many patches and platforms
				// match. Sorting by UPPER(Vul_ID) puts language and INTL rows for the same ID next
				// to each other, which the duplicate check after the query depends on.
				string q = string.Format(@"Select " + _leanColumnsToGet + @" from vulnerability v where v.Vulnerability_Idn in 
					(select distinct v.vulnerability_Idn
					FROM Vulnerability v, Patch p, Platform plat, PatchToPlatform p2p
					WHERE p.Vulnerability_Idn = v.Vulnerability_Idn
					AND v.lastSerialized >= {0}
					AND v.Type in ({1})
					AND p.Patch_Idn = p2p.Patch_Idn AND p2p.Platform_Idn = plat.Platform_Idn AND LOWER(plat.FilePrefix) = LOWER(?)
					{2}
					AND (UPPER(v.Lang) = UPPER(?) OR v.Lang = ?)) order by UPPER(v.Vul_ID)"
					, db.PrepToString(lastUpdated) // 0
					, Vulnerability.CommaDelimitTypes(types) // 1
					, bComplianceOnly ? "AND v.Compliance > 0" : ""); // 2

				// Parameters are positional, so they must follow the order of the question marks:
				// platform prefix, language, then "INTL".
				ArrayList parameters = new ArrayList();
				parameters.Add(platformPrefix);
				parameters.Add(langPrefix);
				parameters.Add("INTL");
				DataTable table = db.ExecuteDataTableParameters(q, parameters);
				return GetVulnerabilitiesFromTable(table);
			}
			catch (Exception e)
			{
				Database.RollingLog.Log("GetVulnerabilitiesForLanguageAndPlatform failed: " + e.ToString());
				return null;
			}
		}

		// Need this because the Vulnerability that comes back from vulscan uses row.Vulnerability_Idn to come back.  But the adapter is configured to use Vulnerability_Idn.
		// Without really getting too deep with this, I couldn't find an easier (reasonable) way to do it with one method.
		internal static ArrayList GetVulnerabilitiesFromDataRowCollection(DataRowCollection rows)
		{
			// Database columns overwrite the values read from the XML, so the blob supplies the
			// detail and the row supplies the current settings. Rows whose XML cannot be read are
			// logged and skipped.
			if (rows == null) 
			{
				return null;
			}
			ArrayList vulnerabilitiesList = new ArrayList();
			// Only the previous Vul_ID is remembered, so duplicates are caught only when they are
			// adjacent, as the ORDER BY arranges.
			string lastVulnerability = "";
			foreach(DataRow row in rows) 
			{
				VulnerabilityLeanXML x = Deserialize(row["VulnerabilityLeanXML"] as byte[]);
				if (x == null) 
				{
					Database.RollingLog.Log("Failed to deserialize vulnerability ID: {0}", row["Vulnerability_Idn"]);
					continue;
				}
				// A NULL LastSerialized leaves the date that came from the XML Date attribute.
				if (row["LastSerialized"] != DBNull.Value) {
					x._v.LastSerialized = Convert.ToDateTime(row["LastSerialized"]);
				}
				x._v.ID = Convert.ToInt32(row["Vulnerability_Idn"]);
				x._v.Type = (Vulnerability.VulnerabilityType)Convert.ToInt32(row["Type"]);
				x._v.AutoFix = Convert.ToBoolean(row["AutoFix"]);
				x._v.Compliance = Convert.ToBoolean(row["Compliance"]);
				x._v.Alert = Convert.ToBoolean(row["Alert"]);
				x._v.Status = (Vulnerability.Statuses) Convert.ToInt32(row["Status"]);
				if (row.Table.Columns.Contains("Title"))
				{
					x._v.Title = row["Title"].ToString().Trim();
				}
				if (row.Table.Columns.Contains("Description"))
				{
					x._v.Description = row["Description"].ToString().Trim();
				}

				// Disabled entries carry no patch list to the scanner.
				if (x._v.Status != Vulnerability.Statuses.Enabled) 
				{
					x.AssociatedEnabledPatches = null;
				}

				// Even though we're using LeanXML and we don't include the dependsOn in LeanXML, the database
				// query returns an empty ArrayList for DependsOn and we must adjust for that. :(
				if (x.DependsOn != null && x.DependsOn.Count == 0) 
				{
					x.DependsOn = null;
				}

				// Entries with an empty Vul_ID are dropped.
				if (x != null && x.Vul_ID.Length > 0) 
				{
					// Avoid duplicates with INTL and another language...
					if (x.Vul_ID == lastVulnerability) 
					{
						if (x.Lang == "INTL") 
						{
							continue;
						}
						else
						{
							vulnerabilitiesList.RemoveAt(vulnerabilitiesList.Count - 1);
						}
					}
					else
					{
						lastVulnerability = x.Vul_ID;
					}
					// Trimming happens after the duplicate check, so only entries that will be
					// returned are changed.
					x.PrepForVulscan();
					vulnerabilitiesList.Add(x);
				}
			}
			return vulnerabilitiesList;
		}

		internal static ArrayList GetVulnerabilitiesFromTable(DataTable table)
		{
			if (table == null) 
			{
				return null;
			}

			return GetVulnerabilitiesFromDataRowCollection(table.Rows);
		}

		/// <summary>
		/// A groupInClause starting with "-" selects by flag instead of by group: "-1" means alert
		/// entries and any other negative value means compliance entries. Otherwise it must be a
		/// comma-separated list of group IDs. Returns null on any failure.
		/// </summary>
		public static ArrayList GetVulnerabilitiesByGroup(string groupInClause, string language, string platform)
		{
			try
			{
				CyviViaDatabase db = Data.DB.db;
				string q;
				ArrayList parameters = new ArrayList();
				if (groupInClause.StartsWith("-"))
				{
					string alertOrCompliance = "v.Compliance > 0";
					if (groupInClause == "-1")
					{
						alertOrCompliance = "v.Alert > 0";
					}
					q = string.Format(@"Select " + _leanColumnsToGet + @" from vulnerability v where v.Vulnerability_Idn in 
						(SELECT distinct v.vulnerability_Idn
						FROM Vulnerability v, Patch p, Platform plat, PatchToPlatform p2p
						WHERE p.Vulnerability_Idn = v.Vulnerability_Idn
						AND p.Patch_Idn = p2p.Patch_Idn AND p2p.Platform_Idn = plat.Platform_Idn AND LOWER(plat.FilePrefix) = LOWER(?)
						AND v.Status = 1 AND v.Type not in (1)
						AND {0}
						AND (v.Lang = ? OR v.Lang = ?)) order by UPPER(v.Vul_ID)"
						, alertOrCompliance);
					parameters.Add(platform); 
					parameters.Add(language); 
					parameters.Add("INTL"); 
				}
				else
				{
					// Each ID is parsed as an int and written back, so " 3, 7" becomes "3,7".
					// Anything that is not a number throws, and the method returns null.
					string[] groupIds = groupInClause.Split(',');
					for (int index = 0; index < groupIds.Length; index++)
					{
						groupIds[index] = int.Parse(groupIds[index].Trim()).ToString();
					}
					q = string.Format(@"Select " + _leanColumnsToGet + @" from vulnerability v where v.Vulnerability_Idn in 
						(SELECT distinct v.vulnerability_Idn
						FROM Vulnerability v, Patch p, Platform plat, PatchToPlatform p2p, CustomGroupVuln cgv
						WHERE p.Vulnerability_Idn = v.Vulnerability_Idn
						AND cgv.Member_Idn = v.Vulnerability_Idn
						AND cgv.CustomGroup_Idn in ({0})
						AND p.Patch_Idn = p2p.Patch_Idn AND p2p.Platform_Idn = plat.Platform_Idn AND LOWER(plat.FilePrefix) = LOWER(?)
						AND v.Status = 1 AND v.Type not in (1)
						AND (v.Lang = ? OR v.Lang = ?)) order by UPPER(v.Vul_ID)"
						, string.Join(",", groupIds));
					parameters.Add(platform); 
					parameters.Add(language); 
					parameters.Add("INTL"); 
				}
				DataTable table = db.ExecuteDataTableParameters(q, parameters);
				ArrayList vulnerabilitiesList = GetVulnerabilitiesFromTable(table);
				return vulnerabilitiesList;
			}
			catch (Exception e)
			{
				Database.RollingLog.Log("GetVulnerabilitiesByGroup failed: " + e.ToString());
				return null;
			}
		}

		/// <summary>
		/// Built once when the type is initialized; Title and Description are fetched only if the
		/// static flag was true then.
		/// </summary>
		static string _leanColumnsToGet = @"v.Vulnerability_Idn, v.VulnerabilityLeanXML, v.LastSerialized, v.Type, v.AutoFix, v.Compliance, v.Status, v.Alert" + (SerializeTitleAndDescription ? ", v.Title, v.Description" : "");

		/// <summary>
		/// Cuts an entry down to what a scan needs. A disabled entry keeps only identity and
		/// settings; an enabled one keeps only its enabled patches, in lean form.
		/// </summary>
		public void PrepForVulscan()
		{
			if (Status != Vulnerability.Statuses.Enabled)
			{
				AssociatedEnabledPatches = null;
				Description = null;
				CVE_ID = null;
				CVSS = null;
				Title = null;
				DependsOn = null;
			}
			else 
			{
				// Patches that are not in the Enabled state are dropped, even though the list was
				// built from every patch of the vulnerability.
				ArrayList filteredPatches = new ArrayList();
				if (AssociatedEnabledPatches != null)
				{
					foreach(PatchXML px in AssociatedEnabledPatches) 
					{
						if (px._patch.State == Patch.States.Enabled) 
						{
							filteredPatches.Add(px);
							px.LeanMode = true;
							// Spyware patches lose uninstall, advanced and platform data entirely.
							if (_v.Type == Vulnerability.VulnerabilityType.Spyware)
							{
								px.UninstallInfo = null;
								px.Advanced = null;
								px.AssociatedPlatforms = null;
							}
							else 
							{
								// Basically we don't need uninstall info or detect script, but we need the platform list for vuln scans
								px.UninstallInfo.Commands = null;
								px.Advanced.DetectScriptDescription = null;
							}
						}
					}
					// An empty result is stored as null so no empty Patches element is written.
					if (filteredPatches.Count > 0)
					{
						AssociatedEnabledPatches = filteredPatches;
					} 
					else 
					{
						AssociatedEnabledPatches = null;
					}
				}
			}
		}
		#endregion
	}

    /// <summary>
    /// Root of the settings export file: a Statuses list of S elements, one per vulnerability and
    /// language.
    /// </summary>
    public class VulnerabilityStatusesXML
    {
        [XmlArray("Statuses")]
        [XmlArrayItem("S", typeof(VulnerabilityStatusXML))]
        public ArrayList Statuses = new ArrayList();

        /// <summary>
        /// Applies each imported entry to the vulnerability with the same Vul_ID and language,
        /// saving only when at least one of the four settings differs. Entries that match nothing
        /// are reported and skipped. Progress goes out through events, and any exception ends the
        /// import with false.
        /// </summary>
        public static bool Import(string path)
        {
            try
            {
                CyviVia.ManagementSuite.Data.ProgressEvent.TriggerEvent(Data.ProgressEventTypes.GeneralStatus, string.Format(PatchResources.GetString("ProgressEvent.ImportingStatusInfo"), path));
                using (Stream s = StreamHelper.GetStreamForPath(path))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(VulnerabilityStatusesXML));
                    VulnerabilityStatusesXML vsx = xmlSerializer.Deserialize(s) as VulnerabilityStatusesXML;

                    int i = 0;
                    int percentage;
                    foreach (VulnerabilityStatusXML vx in vsx.Statuses)
                    {
                        i++;
                        // Integer percentage of entries processed; for example, entry 3 of 8 gives
                        // 300 / 8 = 37. An empty list never enters the loop, so there is no
                        // division by zero.
                        percentage = (i * 100) / vsx.Statuses.Count;
                        CyviVia.ManagementSuite.Data.ProgressEvent.TriggerEvent(Data.ProgressEventTypes.SubTaskPercentComplete, percentage.ToString());

                        bool needsUpdate = false;
                        Vulnerability v = Vulnerability.Find(vx.Vul_ID, vx.Lang);
                        if (v != null)
                        {
                            if (v.Status != vx.Status)
                            {
                                needsUpdate = true;
                                v.Status = vx.Status;
                            }
                            if (v.Alert != vx.Alert)
                            {
                                needsUpdate = true;
                                v.Alert = vx.Alert;
                            }
                            if (v.Compliance != vx.Compliance)
                            {
                                needsUpdate = true;
                                v.Compliance = vx.Compliance;
                            }
                            if (v.AutoFix != vx.AutoFix)
                            {
                                needsUpdate = true;
                                v.AutoFix = vx.AutoFix;
                            }
                            // Saving goes through VulnerabilityXML rather than the lean wrapper,
                            // and only for changed entries.
                            if (needsUpdate)
                            {
                                VulnerabilityXML vz = new VulnerabilityXML(v);
                                CyviVia.ManagementSuite.Data.ProgressEvent.TriggerEvent(Data.ProgressEventTypes.Information, string.Format(PatchResources.GetString("ProgressEvent.ImportingStatusFor"), vx.Vul_ID, vx.Lang));
                                vz.SaveToDB();
                            }
                            else
                            {
                                CyviVia.ManagementSuite.Data.ProgressEvent.TriggerEvent(Data.ProgressEventTypes.Information, string.Format(PatchResources.GetString("ProgressEvent.ImportingStatus_UpToDate"), vx.Vul_ID, vx.Lang));
                            }
                        }
                        else
                        {
                            CyviVia.ManagementSuite.Data.ProgressEvent.TriggerEvent(Data.ProgressEventTypes.Information, string.Format(PatchResources.GetString("ProgressEvent.ImportingStatus_NotFound"), vx.Vul_ID, vx.Lang));
                        }
                    }
                }
                CyviVia.ManagementSuite.Data.ProgressEvent.TriggerEvent(Data.ProgressEventTypes.TaskComplete, PatchResources.GetString("EventText.UpdateComplete"));
                return true;
            }
            catch (Exception e)
            {
                CyviVia.ManagementSuite.Data.ProgressEvent.TriggerEvent(Data.ProgressEventTypes.Exception, e.Message);
                Database.RollingLog.Log("VulnerabilityStatusesXML.Import: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces any list already held with the current settings of every vulnerability before
        /// writing.
        /// </summary>
        public bool Export(string path)
        {
            try
            {
                Statuses = VulnerabilityStatusXML.GetVulnerabilityStatuses();
                return Serialize(path);
            }
            catch (Exception e)
            {
                Console.WriteLine("VulnerabilityStatusXML.Serialize failed: " + e.ToString());
                return false;
            }
        }
        public bool Serialize(string path)
        {
            try
            {
                // FileMode.Create overwrites an existing file.
                using (FileStream writer = new FileStream(path, FileMode.Create))
                {
                    XmlSerializer s = new XmlSerializer(this.GetType());
                    s.Serialize(writer, this);
                    return true;
                }
            }
            catch (Exception e)
            {
                Database.RollingLog.Log(e.ToString());
                return false;
            }
        }
    }
    /// <summary>
    /// One exported entry; every field is an XML attribute, and Vul_ID plus Lang identify the
    /// vulnerability on import.
    /// </summary>
    public class VulnerabilityStatusXML
    {
        [XmlAttribute]
        public string Vul_ID;
        [XmlAttribute]
        public string Lang;
        [XmlAttribute]
        public bool Alert;
        [XmlAttribute]
        public bool AutoFix;
        [XmlAttribute]
        public bool Compliance;
        [XmlAttribute]
        public Vulnerability.Statuses Status;

        public VulnerabilityStatusXML()		{}
        /// <summary>
        /// Flag columns are converted with Convert.ToBoolean, so numeric database values become
        /// true when they are nonzero.
        /// </summary>
        public VulnerabilityStatusXML(DataRow row)
        {
            Vul_ID = row["Vul_ID"].ToString();
            Lang = row["Lang"].ToString();
            AutoFix = Convert.ToBoolean(row["AutoFix"]);
            Compliance = Convert.ToBoolean(row["Compliance"]);
            Alert = Convert.ToBoolean(row["Alert"]);
            Status = (Vulnerability.Statuses)Convert.ToInt32(row["Status"]);
        }
        public static ArrayList GetVulnerabilityStatuses()
        {
            CyviViaDatabase db = Data.DB.db;
            ArrayList vulnerabilitiesList = new ArrayList();
            // No filter is applied, so every vulnerability in every language is exported.
            string q = @"SELECT v.Vul_ID, v.Lang, v.AutoFix, v.Alert, v.Compliance, v.Status from vulnerability v";
            DataTable table = db.ExecuteDataTable(q);
            VulnerabilityStatusXML vx;
            foreach (DataRow row in table.Rows)
            {
                vx = new VulnerabilityStatusXML(row);
                vulnerabilitiesList.Add(vx);
            }
            return vulnerabilitiesList;
        }
	}
}
