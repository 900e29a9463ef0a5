/*
 * Wraps a Patch object and exposes its fields as XML-serializable properties, with every getter
 * and setter passing straight through to the single _patch instance. When LeanMode is set, several
 * getters return null, and XmlSerializer leaves null members out of the output. The custom
 * variables are also made lean as they are read. SaveToDB writes a new patch and then links it to
 * the products and platforms named in its ID lists, and TouchAssociatedProducts stamps those
 * product rows with the database server's current time. Compare ranks how far this patch differs
 * from an older version, checking scan-level differences first, then repair-level ones, then minor
 * ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	/// <summary>
	/// XML class for the Patch class.  The Patch class is the on that everyone
	/// should use for dealing with Patches.  PatchXML is a wrapper around the 
	/// Patch class and provides XML functionality for it.
	/// </summary>
	public class PatchXML
	{
        /// <summary>
        /// Read on every getter call, so it must be set before serialization starts. Compare reads
        /// the same getters, so on lean wrappers the hidden fields compare as null on both sides.
        /// </summary>
        [XmlIgnore]
        public bool LeanMode = false;
		#region Structures, Members, Properties, Constructors, Destructors, Static Fields, and Structures

		/// <summary>
		/// Every property reads and writes through this Patch, and both constructors set it. It is
		/// public so that Compare can reach the other wrapper's Patch directly.
		/// </summary>
		[XmlIgnore]
		public Patch _patch;
		/// <summary>
		/// Chooses which custom-variable comparison Compare uses; only this instance's flag counts,
		/// never oldPatch's.
		/// </summary>
		[XmlIgnore] public bool IsDownloadedContent;
		public string Name { get{return _patch.Name;} set{_patch.Name = value;} }

		[XmlIgnore]
		public int ID {get{return _patch.ID;} set{_patch.ID = value;}}

		/// <summary>
		/// The vulnerability that is currently associated with this patch.
		/// </summary>
		[XmlIgnore]
		public VulnerabilityXML AssociatedVulnerabilityXML {get{return _patch.AssociatedVulnerabilityXML;} set{_patch.AssociatedVulnerabilityXML = value;}}

		/// <summary>
		/// Advanced settings for the patch deployment.
		/// </summary>
		public ScriptXML Advanced {get{return _patch.Advanced;} set{_patch.Advanced = value;}}
		public string Comments
        {
            // Null in lean mode, so the Comments element is omitted from the XML.
            get { return LeanMode? null: _patch.Comments; }
            set { _patch.Comments = value; }
        }
		public string URL
        {
            get { return LeanMode ? null : _patch.URL; }
            set { _patch.URL = value; }
        }
		/// <summary>
		/// Helps determine if the patch can be manually or automatically downloaded.
		/// </summary>
		[XmlAttribute]
		public string Download
		{
			get
			{
                // ToString yields the enum member name, which the setter can parse back.
                return LeanMode? null : _patch.Download.ToString();
			}
			set
			{	
				try{
					// Enum.Parse throws on null, empty or unknown text, and the catch turns every
					// such case into DAuto, so reading this attribute never fails deserialization.
					_patch.Download = (DownloadEnum) Enum.Parse(typeof(DownloadEnum), value);
				}catch{
					_patch.Download = DownloadEnum.DAuto;
				}
			}
		}

		/// <summary>
		/// Is this patch silent?  If it isn't then the user will see a prompt to run it interactively.
		/// </summary>
		[XmlAttribute]
		public string Silent
		{
			get	{
				return LeanMode ? null : _patch.CanRunSilent.ToString();}
			set {
				try{
					// Same parse-or-fallback pattern: any text that does not parse sets
					// CRSUnknown.
					_patch.CanRunSilent = (CanRunSilentEnum) Enum.Parse(typeof(CanRunSilentEnum),value);
				}catch{
					_patch.CanRunSilent = CanRunSilentEnum.CRSUnknown;
				}
			}
		}

		/// <summary>
		/// Does the patch require a reboot, does it reboot, or does it not require one?
		/// </summary>
		[XmlAttribute]
		public string Reboot
		{
			get
			{
				// Unlike Download and Silent, Reboot stays in the output in lean mode.
				return _patch.Reboot.ToString();
			}
			set
			{
				try{
					// Text that does not parse sets RUnknown.
					_patch.Reboot = (RebootEnum) Enum.Parse(typeof(RebootEnum), value);
				}catch{
					_patch.Reboot = RebootEnum.RUnknown;
				}
			}
		}

		/// <summary>
		/// SaveToDB sets this before SaveNew; it is never written to the XML.
		/// </summary>
		[XmlIgnore]
		internal int Vulnerability_Idn{get{return _patch.Vulnerability_Idn;} set{_patch.Vulnerability_Idn = value;}}

		public string State
		{
            get { return LeanMode ? null : _patch.State.ToString(); }
			set
			{
				// There is no fallback here, so text that is not a Patch.States member raises
				// Enum.Parse's exception out of the setter and into the deserializer.
				_patch.State = (Patch.States)(Enum.Parse(typeof (Patch.States), value));
			}
		}

		/// <summary>
		/// Unique filename of the patch
		/// </summary>
		[XmlAttribute]
		public string UniqueFilename
		{
			get	{return _patch.UniqueFilename;}
			set	{_patch.UniqueFilename = value;}
		}

		/// <summary>
		/// This is the hash of the file(s) of the patch, not of the XML.
		/// </summary>
		[XmlAttribute]
		public string Hash 
		{
			get {return _patch.Hash;}
			set	{_patch.Hash = value;}
		}

		/// <summary>
		/// This is the size of the Patch's file or associated files on disk.
		/// </summary>
		[XmlAttribute]
		public long Size
		{
			// The getter reads the patch's _size field directly, while the setter goes through
			// Patch.Size.
			get {return _patch._size;}
            set { _patch.Size = value; }
		}

		public List<AdditionalFile> AdditionalFiles
        {
            // Null in lean mode; Compare treats a null list as an empty one.
            get { return LeanMode ? null : _patch.AdditionalFiles; }
            set { _patch.AdditionalFiles = value; }
        }

		/// <summary>
		/// Filter to be used for MBSA 2 scans that is unique to this Patch. This is a 3 line text file. Values are comma delimited
        /// Line 1: Hide options
        /// Line 2: Software classifications *(update, service packs, drivers...)
        /// Line 3: Product Categories *(windows xp, windows vista etc...)
        /// *Ref: IUpdateCategory documentation from msdn
		/// </summary>
		public string QueryFilter
        {
            get { return _patch.QueryFilter; }
            set { _patch.QueryFilter = value; }
        }

		/// <summary>
		/// The associated files of this patch.  All files that make this patch.
		/// </summary>
		[XmlArray("Files"),
		 XmlArrayItem("File", typeof(VA_FileXML))]
		public ArrayList AssociatedFiles
		{
            // Items are typed as VA_FileXML. Compare casts each one to that type and pairs items
            // by position, so the same files in a different order count as a scan difference.
            get { return _patch.AssociatedFileXMLs; }
			set	{_patch.AssociatedFileXMLs = value;}
		}

		/// <summary>
		/// The Registry Keys that are associated with this patch
		/// </summary>	
		[XmlArray("RegKeys"),
		 XmlArrayItem("Key", typeof(VA_RegistryXML))]
		public ArrayList AssociatedRegistryKeys
		{
			get{return _patch.AssociatedRegistryKeyXMLs;}
			set{_patch.AssociatedRegistryKeyXMLs = value;}
		}

		/// <summary>
		/// The list of products associated with this patch.  Each of them is represented as a string containing an Id.
		/// Each of these Ids (the strings in this list) needs to be represented by a patch product in the database.
		/// </summary>
		[XmlArray("Products"),
		 XmlArrayItem("ID", typeof(string))]
		public ArrayList AssociatedProducts
		{
			// SaveToDB looks up every ID here and stops with false at the first one that has no
			// product record.
			get{ return _patch.AssociatedProductIDs;}
			set{ _patch.AssociatedProductIDs = value;}
		}

		/// <summary>
		/// Associated platforms for this patch (Win2000, WinXP, etc...)
		/// This is a list of Prefixes from the PlatformSupportItem.carefully do not confuse
		/// this list with OSes or PreparedApplications from that structure.
		/// </summary>
		[XmlArray("Platforms"),
		 XmlArrayItem("ID", typeof(string))]
		public ArrayList AssociatedPlatforms
		{
			get{return _patch.AssociatedPlatformPrefixes;}
			set{_patch.AssociatedPlatformPrefixes = value;}
		}
		
		/// <summary>
		/// Uninstall information pertaining to this patch.
		/// </summary>
		public PatchUninstallXML UninstallInfo
		{
			get{return _patch.UninstallInfo;}
			set{_patch.UninstallInfo = value;}
		}

		/// <summary>
		/// This list defines all the variables that need to be customizable for any update or vulnerability using this Patch.
		/// </summary>
		[XmlArray("CustVars"),
		 XmlArrayItem("CV", typeof(CustomVariableXML))]
		public ArrayList CustomVariables
		{
			get
			{
                // MakeLean runs on each read while LeanMode is true, before the list is returned.
                // A null list is returned unchanged.
                if (LeanMode && _patch.CustomVariables != null)
                {
                    foreach(CustomVariableXML cv in _patch.CustomVariables)
                    {
                        cv.MakeLean();
                    }
                }
                return _patch.CustomVariables;
			}
            set { _patch.CustomVariables = value; }
		}
        /// <summary>
        /// Not serialized; it only passes CanRepair through to the patch.
        /// </summary>
        [XmlIgnore] public bool CanRepair
        {
            get { return _patch.CanRepair; }
            set { _patch.CanRepair = value; }
        }
		/// <summary>
		/// Patch Commands
		/// </summary>
		[XmlArray("Cmds"), XmlArrayItem("Cmd", typeof(PatchCommand))]
		public ArrayList Commands 
		{
            // Null in lean mode. Compare reads _patch.Commands instead of this property, so the
            // commands are still compared.
            get { return LeanMode ? null : _patch.Commands; }
            set { _patch.Commands = value; }
		}
        /// <summary>
        /// This method updates the LastSerialized date on the products that this patch is associated with (these are table fields)
        /// </summary>
        public bool TouchAssociatedProducts()
        {
            try
            {
                // Failures are reported through ProgressEvent and turned into a false result; no
                // exception leaves the method.
                CyviViaDatabase db = DB.db;
                // SYSDATE for Oracle and GETDATE() otherwise make the server supply the timestamp.
                // The patch ID is formatted into the text, so for ID 42 the subquery selects the
                // products linked with p.Patch_idn = 42. The join keeps only links whose
                // PatchProduct row exists.
                db.ExecuteNonQuery(string.Format(@"UPDATE PatchProduct 
												set LastSerialized = {0}
												WHERE PatchProduct_Idn in 
													(Select p.PatchProduct_Idn from 
													PatchToPatchProduct p, PatchProduct pp 
													WHERE p.Patch_idn = {1} AND p.PatchProduct_Idn = pp.PatchProduct_Idn)", 
                    db.IsOracle ? "SYSDATE" : "GETDATE()",
                    _patch.ID));
                return true;
            }
            catch (Exception exception)
            {
                ProgressEvent.TriggerEvent(ProgressEventTypes.Error,
                    string.Format(PatchResources.GetString("EventText.FailedToUpdateSerializedDateOnProduct"), Name, exception.Message));
            }
            return false;
        }

		/// <summary>
		/// This method attempts to save a new patch into the database.
		/// </summary>
		/// <returns>true if successful, false if it fails.</returns>
		public bool SaveToDB(int vulnerability_Idn)
		{
			// Set before SaveNew so that the stored patch carries the vulnerability link.
			Vulnerability_Idn = vulnerability_Idn;

			// If SaveNew fails, nothing is linked.
			if( !_patch.SaveNew()) return false;
			
			// Associate the patch with all the prroduct IDs
			foreach(string productID in AssociatedProducts)
			{
				PatchProduct product = PatchProduct.Find(productID);
				// Returns false without undoing SaveNew or the product links already made in this
				// loop.
				if(product == null)
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.Error, 
						string.Format(PatchResources.GetString("EventText.PatchHasNoProduct"),Name,productID));
					RollingLog.Log("Patch.SaveToDB failed to associate with product " + productID);
					return false;
			
				}
				// Uses the ID the patch holds after SaveNew.
				product.AssociateWithPatch(_patch.ID);
			}

			// associate with all of the platforms
			foreach(string platformPrefix in AssociatedPlatforms)
			{
				// Platforms are linked only after every product ID has been found.
				_patch.AssociateWithPlatform(platformPrefix);
			}
			return true;
		}

		/// <summary>
		/// Compares two PatchXMLs to each other to make sure they are the same.
		/// </summary>
		/// <param name="oldPatch">Patch to compare to, same as in the Vulnerability.</param>
		/// <returns>Difference enum constant, NoDifference if they are the same.</returns>
		public Difference Compare(PatchXML oldPatch)
		{
			#region File and Scan Differences
			// The first mismatch decides the result, and checks run from scan through repair to
			// minor, so a scan difference outranks any later one.
			if (AssociatedFiles.Count != oldPatch.AssociatedFiles.Count)
				return Difference.ScanDifference;

			for (int i=0;i<AssociatedFiles.Count;i++)
				if (((VA_FileXML)AssociatedFiles[i]).Compare((VA_FileXML)oldPatch.AssociatedFiles[i]) != 0)
					return Difference.ScanDifference;

			// Platforms are compared as sets. Example: with old {A,B} and new {A,B,C}, the counts
			// differ and every old prefix is present, so a minor difference is noted and the
			// later checks still run. With old {A,B,C} and new {A,B}, C is missing, so the
			// result is ScanDifference.
			bool platformsAdded = false;
			if(AssociatedPlatforms.Count !=  oldPatch.AssociatedPlatforms.Count)
			{
				bool differenceFound = false;
				foreach(string platformPrefixId in oldPatch.AssociatedPlatforms)
				{
					if(!AssociatedPlatforms.Contains(platformPrefixId))
					{
						differenceFound = true;
						break;
					}
				}
				if(differenceFound)
				{
					return Difference.ScanDifference;
				}
				else
				{
					// The counts are different but every old platform is still present.
					platformsAdded = true;
				}
			}
			else
			{
				// With equal counts, each new prefix must appear in the old list.
				foreach(string idString in AssociatedPlatforms)
				{
					if(!oldPatch.AssociatedPlatforms.Contains(idString))
						return Difference.ScanDifference;
				}
			}

			// Products must match in count, and each new ID must appear in the old list, in any
			// order.
			if (AssociatedProducts.Count != oldPatch.AssociatedProducts.Count)
				return Difference.ScanDifference;

			for (int i=0;i<AssociatedProducts.Count;i++)
				if (!oldPatch.AssociatedProducts.Contains((string)AssociatedProducts[i]))
					return Difference.ScanDifference;

			if (AssociatedRegistryKeys.Count != oldPatch.AssociatedRegistryKeys.Count)
				return Difference.ScanDifference;

			// Registry keys are paired by position, like files.
			for (int i=0;i<AssociatedRegistryKeys.Count;i++)
				if (((VA_RegistryXML)AssociatedRegistryKeys[i]).Compare((VA_RegistryXML)oldPatch.AssociatedRegistryKeys[i]) != 0)
					return Difference.ScanDifference;

			if (UniqueFilename != oldPatch.UniqueFilename)
				return Difference.ScanDifference;

			// Advanced.Compare is called again below to detect a minor difference; here only a
			// scan result counts.
			if (Difference.ScanDifference == Advanced.Compare(oldPatch.Advanced))
				return Difference.ScanDifference;
			#endregion
			
			#region Custom Variable Comparing
			
			Difference custVarsDiff;
			// The result is kept for later: a minor custom-variable difference is reported only
			// after all repair checks have passed.
			if (IsDownloadedContent)
			{
				custVarsDiff = CustomVariableXML.CompareToDownloadedContent(oldPatch.CustomVariables, CustomVariables);
			}
			else
			{
				custVarsDiff = CustomVariableXML.CompareToUserEdited(oldPatch.CustomVariables, CustomVariables);
			}
			
			if (custVarsDiff == Difference.ScanDifference)
			{
				// If it's a scan difference, fix the enums on the old XMLs with prompted or
				// hidden to correctly represent them.
				CustomVariableXML.FixEnums(oldPatch.CustomVariables, CustomVariables);

				return Difference.ScanDifference;
			}

			#endregion

			#region Repair Differences
			// The filter is compared as an ordinal string and counts as a scan difference, even
			// though it sits among the repair checks.
			if (QueryFilter != oldPatch.QueryFilter)
				return Difference.ScanDifference;

			// Both patches call GetBlobData before their Commands are turned into bytes.
			_patch.GetBlobData();
			oldPatch._patch.GetBlobData();

			byte[] cmdBytes1 = Patch.GetCommandsAsBytes(_patch.Commands);
			byte[] cmdBytes2 = Patch.GetCommandsAsBytes(oldPatch._patch.Commands);

			// The command byte arrays must match in length and in every byte.
			if (cmdBytes1.Length != cmdBytes2.Length) return Difference.RepairDifference;

			for (int i = 0; i < cmdBytes1.Length; i++)
				if (cmdBytes1[i] != cmdBytes2[i])
					return Difference.RepairDifference;

			if (Hash != oldPatch.Hash)
				return Difference.RepairDifference;

			// A null list becomes empty, and both lists are sorted so that only their contents
			// matter, not their order.
			List<AdditionalFile> list1 = (oldPatch.AdditionalFiles != null) ? oldPatch.AdditionalFiles : new List<AdditionalFile>();
			List<AdditionalFile> list2 = (AdditionalFiles != null) ? AdditionalFiles : new List<AdditionalFile>();
			if(list1.Count != list2.Count) return Difference.RepairDifference;
			list1.Sort();
			list2.Sort();
			for (int i = 0; i < list1.Count; i++)
			{
				if (list2[i].CompareTo(list1[i]) != 0) return Difference.RepairDifference;
			}
			#endregion

			#region Minor Differences
			// if we have customvariable differences which are minor, then return that difference rating.
			if (custVarsDiff == Difference.MinorDifference)
				return custVarsDiff;

			if (platformsAdded)
				return Difference.MinorDifference;

			if (Size != oldPatch.Size)
				return Difference.MinorDifference;

			if (Name != oldPatch.Name)
				return Difference.MinorDifference;

			if (Silent != oldPatch.Silent)
				return Difference.MinorDifference;

			if (Reboot != oldPatch.Reboot)
				return Difference.MinorDifference;
        
			if (URL != oldPatch.URL)
				return Difference.MinorDifference;
        
			// Download is compared only when this patch has a non-empty URL. For example, two
			// patches with empty URLs and different Download values pass this check.
			if (URL != null && URL.Length > 0 && Download != oldPatch.Download)
				return Difference.MinorDifference;

			if (UninstallInfo.Compare(oldPatch.UninstallInfo) != 0)
				return Difference.MinorDifference;
        
			if (Comments != oldPatch.Comments)
				return Difference.MinorDifference;

			if (Difference.MinorDifference == Advanced.Compare(oldPatch.Advanced))
				return Difference.MinorDifference;
        
			// Checked last; it returns false when both SupercededBy values are null.
			if (SupercededByIsDifferent(oldPatch))
				return Difference.MinorDifference;
			#endregion

			return Difference.NoDifference;
		}

		/// <summary>
		/// Checks to see if this patches SupercededBy value is different from oldPatch's.
		/// </summary>
		internal bool SupercededByIsDifferent(PatchXML oldPatch)
		{
			// Both set: the VulId values decide. Exactly one set: different. Both null: same. In
			// lean mode the getter returns null, so two lean wrappers never differ here.
			if(SupercededBy != null && oldPatch.SupercededBy != null)
				if(SupercededBy.VulId != oldPatch.SupercededBy.VulId)
					return true;
			if(SupercededBy == null && oldPatch.SupercededBy != null)
				return true;
			if(SupercededBy != null && oldPatch.SupercededBy == null)
				return true;
			return false;
		}
        public SupercededByXML SupercededBy
        {
            get { return LeanMode ? null : _patch.SupercededBy; }
            set { _patch.SupercededBy = value; }
        }

		/// <summary>
		/// Empty constructor that creates a new underlying patch.
		/// </summary>
		public PatchXML()
		{
			// Gives the wrapper its own fresh Patch, so that deserialization has an object to
			// fill.
			_patch = new Patch();
		}

        public PatchXML(Patch p)
        {
            // Wraps the given Patch without copying it, so every property write changes p itself.
            _patch = p;
        }
		#endregion
	}
}
