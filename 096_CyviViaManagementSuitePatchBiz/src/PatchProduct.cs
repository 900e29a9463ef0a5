/*
 * Represents one patch product: its scalar columns from the PatchProduct table, plus an XML blob
 * of detection rules (file, registry, RPM and bundle lists and a script). Fill copies columns from
 * a DataRow. The blob-backed properties call GetBlobData on first read, which queries
 * PatchProductXML by ID and deserializes it through BlobDataContainer. Save serializes those
 * properties back into the blob and inserts or updates the row, matching on Prod_ID when ID is
 * unset. The static helpers build SELECT text that joins PatchProduct (alias pp) with link tables
 * to patches, vulnerabilities and platforms, and wrap each result row in an object.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using System.IO;
using System.Xml.Serialization;
using System.Text;

using CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class PatchProduct
	{
		/// <summary>
		/// Set once a blob load has been attempted, or on a clone, so GetBlobData queries at most
		/// once per instance. It stays true even when the load fails or finds no blob.
		/// </summary>
		private bool _gotBlobData = false;
		/// <summary>
		/// Any ID &lt;= 0 is treated as not yet stored by Save, GetBlobData and the association
		/// queries.
		/// </summary>
		public int ID = -1;
		public string Text;//name
		public string Hash;
		public string ApprovedHash;
		public string Vendor;
		public string Version;
		public string Prod_ID;
		public int Revision;
		/// <summary>
		/// Save writes null to the column when this value's date equals MinValue's date.
		/// </summary>
		public DateTime LastSerialized = DateTime.MinValue;
		/// <summary>
		/// Fill overwrites this from a "Type" column. ColumnsToGet has no such column;
		/// GetPatchProducts adds it as a constant when filtering by type.
		/// </summary>
		public Vulnerability.VulnerabilityType Type = Vulnerability.VulnerabilityType.AllTypes;
		
		private bool _custom = false;
		private ArrayList _detectedByFileXMLs;
		private ArrayList _detectedByRegKeyXMLs;
		private ArrayList _detectedByRpmXMLs;
		private ArrayList _detectedByBundleXMLs;
		private ScriptXML _advanced;

		//Added to make a unification of the classes Product and PatchProduct
		public string Name { get { return Text; } set { Text = value; }}
		/// <summary>
		/// On a stored instance, the first read of any blob property replaces all blob fields with
		/// the stored values. Read one of them before setting these, or the values you set may be
		/// overwritten.
		/// </summary>
		public bool Custom
		{
			get
			{
				GetBlobData();
				return _custom;
			}
			set{ _custom = value; }
		}
		/// <summary>
		/// Never returns null. A list left null by the setter or by a blob without this element is
		/// replaced by an empty list on read.
		/// </summary>
		public ArrayList DetectedByFileXMLs 
		{ 
			get 
			{ 
				GetBlobData();
				if(_detectedByFileXMLs==null) _detectedByFileXMLs = new System.Collections.ArrayList();
				return _detectedByFileXMLs; 
			} 
			set{ _detectedByFileXMLs = value;}
		}
		public ArrayList DetectedByRegKeyXMLs 
		{ 
			get
			{
				GetBlobData();
				if(_detectedByRegKeyXMLs==null) _detectedByRegKeyXMLs = new System.Collections.ArrayList();
				return _detectedByRegKeyXMLs; 
			}
			set { _detectedByRegKeyXMLs = value; }
		}
		public ArrayList DetectedByRpmXMLs
		{ 
			get
			{
				GetBlobData();
				if(_detectedByRpmXMLs==null) _detectedByRpmXMLs = new System.Collections.ArrayList();
				return _detectedByRpmXMLs; 
			}
			set { _detectedByRpmXMLs = value; }
		}

		public ArrayList DetectedByBundleXMLs
		{ 
			get
			{
				GetBlobData();
				if(_detectedByBundleXMLs==null) _detectedByBundleXMLs = new System.Collections.ArrayList();
				return _detectedByBundleXMLs; 
			}
			set { _detectedByBundleXMLs = value; }
		}

		/// <summary>
		/// Like the lists, a missing script is replaced by an empty ScriptXML on read, so callers
		/// can use the result without a null check.
		/// </summary>
		public ScriptXML Advanced 
		{ 
			get
			{
				GetBlobData();
				if(_advanced==null) _advanced = new ScriptXML();
				return _advanced; 
			}
			set{ _advanced = value;}
		}
		
		/// <summary>
		/// default constructor for PatchProduct
		/// </summary>
		public PatchProduct()
		{
			Initialize();
		}

		/// <summary>
		/// constructor that will fill the info from a database row
		/// </summary>
		/// <param name="row">a DataRow from a query that retrieved ColumnsToGet</param>
		public PatchProduct(DataRow row)
		{
			// Only the scalar columns are filled here; the blob stays unloaded until a blob
			// property is read.
			if (!Fill(row))
			{
				throw new Exception("PatchProduct constructor failed to fill from DataRow");
			}
			Initialize();
		}
			
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="prod_id"></param>
		/// <param name="name"></param>
		/// <param name="vendor"></param>
		/// <param name="version"></param>
		public PatchProduct(string prod_id, string name, string vendor, string version)
		{
			Prod_ID = prod_id;
			Name = name;
			Vendor = vendor;
			Version = version;

			Initialize();
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="id"></param>
		public PatchProduct(int id)
		{
			// Fill reports failure instead of throwing, so a row that cannot be filled becomes an
			// exception naming the id.
			using (CyviViaDatabase db = DB.GetFresh())
			{
				DataRow row = db.ExecuteRow("PatchProduct", id);
				if (!Fill(row))
				{
					throw new Exception("PatchProduct constructor cannot find record for id " + id);
				}
			}
			
			Initialize();
		}

		public static PatchProduct GetInstance()
		{
			return new PatchProduct();
		}

		public static PatchProduct GetInstance(int id)
		{
			return new PatchProduct(id);
		}

		
		/// <summary>
		/// Called last in every constructor; its body is empty.
		/// </summary>
		protected void Initialize()
		{
		}		

		/// <summary>
		/// Every query here that uses this list must alias PatchProduct as pp. PatchProductXML is
		/// left out, so rows from these queries leave the blob to the lazy load.
		/// </summary>
		public static string ColumnsToGet
		{
			get
			{
				return "pp.PatchProduct_Idn, pp.PROD_ID, pp.Name, pp.Vendor, pp.Version, pp.Revision, pp.LastSerialized,pp.Hash,pp.ApprovedHash";
			}
		}
		/// <summary>
		/// Any exception, such as a missing column, is logged and turned into false. Fields
		/// assigned before the failure keep their new values. The blob flag is neither read nor
		/// reset.
		/// </summary>
		public virtual bool Fill(DataRow row)
		{
			try
			{
				RowHelper rowHelper = new RowHelper(row);

				Name = rowHelper.GetString("Name");
				Prod_ID = rowHelper.GetString("Prod_ID");
				Vendor = rowHelper.GetString("Vendor");
				Version = rowHelper.GetString("Version");
				ID = rowHelper.GetInt("PatchProduct_Idn");
				Revision = rowHelper.GetInt("Revision");
				LastSerialized = rowHelper.GetDateTime("LastSerialized");
				Type = (Vulnerability.VulnerabilityType)rowHelper.GetInt("Type",100);
				
				Hash = rowHelper.GetString("Hash");
				ApprovedHash = rowHelper.GetString("ApprovedHash");

				return true;
			}
			catch (Exception e)
			{				
				RollingLog.Log("PatchProduct.Fill failed: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns the name, or null if none was set.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}

		/// <summary>
		/// we need to construct a blob field to hold the serialized object info
		///		because PROD_ID is the unique identifier when syncing with PRC or from PRC<-->db
		///		we make that a field that can be used to lookup and update/insert		
		/// </summary>
		[XmlRoot("PatchProductXML")]
		public struct BlobDataContainer
		{			
			/// <summary>
			/// Defines the XML shape of the blob and maps each list's element type to its element
			/// name. A list that is null when serialized gets no element, and deserializes back as
			/// null.
			/// </summary>
			public bool Custom;
			[XmlArray("DetectedByFiles"), XmlArrayItem("File", typeof (PatchProductFileXML))]
			public ArrayList DetectedByFileXMLs;
			[XmlArray("DetectedByRegs"), XmlArrayItem("Reg", typeof (PatchProductRegXML))]
			public ArrayList DetectedByRegKeyXMLs;
			[XmlArray("DetectedByRPMs"), XmlArrayItem("RPM", typeof (PatchProductRPMXML))]
			public ArrayList DetectedByRpmXMLs;
			[XmlArray("DetectedByBundles"), XmlArrayItem("Bundle", typeof (PatchProductBundleXML))]
			public ArrayList DetectedByBundleXMLs;
			public ScriptXML Advanced;
		}

		public bool Save()
		{

			try
			{
				// A null Prod_ID throws here, and the catch below turns that into false as well.
				if (Prod_ID.Length == 0)
				{
					// can't do much without prod_id.
					RollingLog.Log("PatchProduct.Save failure: Prod_ID cannot be empty");
					return false;
				}

				using (CyviViaDatabase db = DB.GetFresh())
				{
					// Serializing reads every blob property, so a stored product whose blob was
					// never loaded is loaded first and its rules are written back, not blanked.
					byte[] product_xml = GetBlobDataAsBytes();
					object pLastSerialized = null;
					// Only dates are compared, so any time on MinValue's date also counts as
					// unset.
					if (LastSerialized.Date != DateTime.MinValue.Date)
					{
						pLastSerialized = LastSerialized;
					}

					// Without an ID the row is found by Prod_ID. If none matches, a new row is
					// inserted and ID takes the value ExecuteInsertP returns.
					if (ID <= 0)
					{
						// this is new - key off PROD_ID
						PatchProduct prod = PatchProduct.Find(Prod_ID);
						if (prod == null)
						{
							ID = db.ExecuteInsertP(
								"PatchProduct",
								new string[] 
							{
								"Name",
								"Prod_ID",
								"Vendor",
								"Version",
								"Revision",
								"LastSerialized",
								"PatchProductXML", //handle the blob
								"Hash",
								"ApprovedHash",
							},
								new object[] 
							{
								Name, 
								Prod_ID, 
								Vendor,
								Version,
								Revision,
								pLastSerialized,
								product_xml,//handle the blob 
								Hash,
								ApprovedHash,
							});
							return true;

						}
						else
						{
							// Taking over the existing row's ID makes the update below overwrite
							// that row, so a new object with a known Prod_ID replaces its stored
							// data.
							ID = prod.ID;
						}

					}
				
					// if we get here, either ID > 0 (data was passed in) or we found 
					// the PROD_ID on an insert
					db.ExecuteUpdateP(
						"PatchProduct",
						new string[] 
						{
							"Name",
							"Prod_ID",
							"Vendor",
							"Version",
							"Revision",
							"LastSerialized",
							"PatchProductXML",
							"Hash",
							"ApprovedHash"
						},
						new object[] 
						{
							Name, 
							Prod_ID, 
							Vendor,
							Version,
							Revision,
							pLastSerialized,
							product_xml,//handle the blob
							Hash,
							ApprovedHash
						},
						ID);
					return true;
				} // using (CyviViaDatabase db = DB.GetFresh())
			}//try
			catch (Exception e)
			{
				// Any database or serialization failure is logged in full and reported as false.
				RollingLog.Log("PatchProduct.Save: " + e.ToString());
				return false;
			}
		}//Save 

		/// <summary>
		/// Remove from DB
		/// </summary>
		public bool RemoveFromDB()
		{
			try
			{
				CyviViaDatabase db = DB.db;
				
				// Link rows are deleted first, so no PatchToPatchProduct rows are left pointing at
				// the deleted product.
				db.ExecuteNonQueryP("DELETE from PatchToPatchProduct WHERE PatchProduct_Idn = ?", -1, ID);

				db.ExecuteNonQueryP("DELETE from PatchProduct  WHERE PatchProduct_Idn = ?", -1, ID);

				return true;
			}
			catch (Exception e)
			{
				RollingLog.Log("RemoveFromDB exception: " + e.Message);
				return false;
			}
		}
		/// <summary>
		/// Uses this instance's ID, so the product must be saved first. The existence check means
		/// repeated calls insert at most one link row per pair.
		/// </summary>
		public bool AssociateWithPatch(int patchID)
		{
			try
			{
				CyviViaDatabase db = DB.db;
				if (db.ExecuteRowP("SELECT Patch_Idn from PatchToPatchProduct WHERE Patch_Idn = ? AND PatchProduct_Idn = ?", 
					 new object[] {patchID, ID}) == null)
				{					
					db.ExecuteInsertP("PatchToPatchProduct", new string[]{"Patch_Idn","PatchProduct_Idn"}, 
						new object[]{patchID, ID});
				}

				return true;
			}
			catch (Exception e)
			{
				RollingLog.Log("AssociateWithPatch: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Reading the properties triggers the lazy load and turns nulls into empty lists. Empty
		/// lists are then set to null in the container only, so their elements are left out of the
		/// XML while this object keeps its own lists.
		/// </summary>
		public byte[] GetBlobDataAsBytes()
		{
			using (MemoryStream ms = new MemoryStream())
			{				
				BlobDataContainer pData=new BlobDataContainer();
				pData.Custom = Custom;
				pData.DetectedByFileXMLs = DetectedByFileXMLs;
				if(pData.DetectedByFileXMLs!=null && pData.DetectedByFileXMLs.Count==0)pData.DetectedByFileXMLs = null;
				pData.DetectedByRegKeyXMLs = DetectedByRegKeyXMLs;
				if(pData.DetectedByRegKeyXMLs!=null && pData.DetectedByRegKeyXMLs.Count==0)pData.DetectedByRegKeyXMLs = null;
				pData.DetectedByRpmXMLs = DetectedByRpmXMLs;
				if(pData.DetectedByRpmXMLs!=null && pData.DetectedByRpmXMLs.Count==0)pData.DetectedByRpmXMLs = null;
				pData.DetectedByBundleXMLs = DetectedByBundleXMLs;
				if(pData.DetectedByBundleXMLs!=null && pData.DetectedByBundleXMLs.Count==0)pData.DetectedByBundleXMLs = null;
				pData.Advanced = Advanced;

				XmlSerializer xSer = new XmlSerializer(typeof(BlobDataContainer));
				xSer.Serialize(ms,pData);

				// XmlSerializer writes to a stream as UTF-8 by default, which is why the failure
				// path below decodes the blob with UTF-8.
				byte[] vuln_xml = ms.ToArray();
				return vuln_xml;
			}
		}//GetBlobAsBytes()

		/// <summary>
		/// Returns without setting the flag when the column is absent or null. Otherwise the flag
		/// is set before deserializing, so a bad blob is not retried.
		/// </summary>
		public void GetBlobDataFromRow(DataRow row)
		{
			try
			{
				if (!row.Table.Columns.Contains("PatchProductXML")
					|| row["PatchProductXML"] == DBNull.Value
					|| row["PatchProductXML"] == null)
				{
					return;
				}
				_gotBlobData = true;

				// Found an XML colum, lets deserialize it
				byte[] byteArray = row["PatchProductXML"] as Byte[];
				using (MemoryStream ms = new MemoryStream(byteArray))
				{
					XmlSerializer xSer = new XmlSerializer(typeof(BlobDataContainer));
					try
					{
						// Deserialization failure leaves every field unchanged and logs the error
						// with the blob's text. Null lists from the blob go through the setters
						// and read back as empty lists.
						BlobDataContainer b = (BlobDataContainer)xSer.Deserialize(ms);
					
						Custom = b.Custom;
						DetectedByFileXMLs = b.DetectedByFileXMLs;
						DetectedByRegKeyXMLs = b.DetectedByRegKeyXMLs;
						DetectedByRpmXMLs = b.DetectedByRpmXMLs;
						DetectedByBundleXMLs = b.DetectedByBundleXMLs;
						Advanced = b.Advanced;
					}
					catch (Exception e)
					{
						RollingLog.Log(e.ToString());
						string data = UTF8Encoding.UTF8.GetString(byteArray);
						RollingLog.Log("{0}", data);
					}
				}
			}
			catch(Exception e)
			{				
				RollingLog.Log("GetPatchProductXMLFromRow failed: " + e.ToString());
			}
		}


		/// <summary>
		/// Returns null when no row matches or Fill fails. The result has only scalar fields
		/// loaded; its blob loads on first access.
		/// </summary>
		public static PatchProduct Find(string prod_ID)
		{
			PatchProduct prod = new PatchProduct();
			
			//We need to force this as we dont want to reuse connections in a pool.
			CyviViaDatabase db = DB.db;

			DataRow row = db.ExecuteRowP("Select " + PatchProduct.ColumnsToGet + " from PatchProduct pp WHERE Prod_ID = ?", prod_ID);
			if (row == null)
			{
				return null;
			}

			if (!prod.Fill(row))
			{
				RollingLog.Log(string.Format("PatchProduct.Find failed to fill row with record {0}", prod_ID));
				return null;
			}
			return prod;
		}

		/// <summary>
		/// Same as the Prod_ID lookup but by primary key, with the same null results.
		/// </summary>
		public static PatchProduct Find(int id)
		{
			PatchProduct prod = new PatchProduct();

			DataRow row = DB.db.ExecuteRow("PatchProduct", id);
			if (row == null)
			{
				return null;
			}

			if (!prod.Fill(row))
			{
				RollingLog.Log(string.Format("PatchProduct.Find failed to fill row with record {0}", id));
				return null;
			}
			return prod;
		}


		/// <summary>
		/// Fill the blob data fields
		/// </summary>
		public void GetBlobData()
		{
			if (_gotBlobData) return;
			_gotBlobData = true;

			if (ID <= 0)
				return;

			try
			{
				CyviViaDatabase db = DB.db;
				DataRow row = db.ExecuteRow(string.Format("SELECT pp.PatchProductXML FROM PatchProduct pp WHERE pp.PatchProduct_Idn = ({0})", ID));
			
				if (row != null)
				{
					GetBlobDataFromRow(row);
				}
			}
			catch (Exception e)
			{
				RollingLog.Log("Get PatchProductXML failed " + e.ToString());
			}
		}

		/// <summary>
		/// Walks product to PatchToPatchProduct to PatchToPlatform to Platform. DISTINCT keeps one
		/// row per platform when several patches share it. Returns null when unsaved, when the
		/// table is null or on any exception, and an empty list when nothing matches.
		/// </summary>
		public ArrayList GetAssociatedPlatforms()
		{
			if (ID <= 0) return null;

			try
			{
				ArrayList platforms = new ArrayList();
				using (CyviViaDatabase db = DB.GetFresh())
				{
					DataTable pTbl = db.ExecuteDataTable(
						string.Format(@"Select distinct f.* from PatchToPlatform ppp, PatchToPatchProduct ptp, Platform f 
													WHERE ptp.PatchProduct_idn = {0} 
													AND ptp.Patch_Idn = ppp.Patch_Idn AND ppp.Platform_Idn = f.Platform_Idn", ID));

					if (pTbl == null)
						return null;

					foreach (DataRow row in pTbl.Rows)
					{
						Platform platform = new Platform(row);
						platforms.Add(platform);
					}
					return platforms;
				}
			}			
			catch
			{
				return null;
			}
		}//GetAssociatedPlatforms

		public static ArrayList GetAllPatchProducts(string uiFilter)
		{
			return GetPatchProducts(Vulnerability.VulnerabilityType.AllTypes,uiFilter,null,false);			
		}

		/// <summary>
		/// Builds the text placed after "from PatchProduct pp". uiFilter must not be null. It is
		/// appended after a WHERE clause, so it must start with a connector such as AND and supply
		/// its own platform join conditions. bAssociatedWithVulnerabilitiesOnly only matters when
		/// type is AllTypes and uiFilter is empty; with no filter and the flag false, every product
		/// is returned.
		/// </summary>
		public static ArrayList GetPatchProducts(Vulnerability.VulnerabilityType type, string uiFilter, ArrayList uiFilterParameters, bool bAssociatedWithVulnerabilitiesOnly)
		{
			string tablesForFilters = "";
			string colTableTotalFilter = "";
			
			//Lets add the proper tables if we need to filter by platform.
			if(uiFilter.Length>0 && uiFilter.Contains(" platform."))
				tablesForFilters +=", PatchToPlatform p2p, platform ";

			if (type != Vulnerability.VulnerabilityType.AllTypes)
			{
				tablesForFilters += string.Format(", PatchToPatchProduct p2pp, Patch p, Vulnerability v WHERE v.Type = {0} AND v.Vulnerability_Idn = p.Vulnerability_Idn AND p2pp.Patch_Idn = p.Patch_Idn AND p2pp.PatchProduct_Idn = pp.PatchProduct_Idn", Convert.ToInt32(type));
				if (uiFilter.Length>0)
					tablesForFilters += uiFilter;
				// Adds the filter type as a constant Type column, so Fill gives each result that
				// type.
				colTableTotalFilter = string.Format(", {0} as Type", Convert.ToInt32(type));
			}
			else if(uiFilter.Length>0)
			{
				tablesForFilters +=string.Format(@", PatchToPatchProduct p2pp, Patch p, Vulnerability v WHERE pp.PatchProduct_Idn = p2pp.PatchProduct_Idn AND p2pp.Patch_Idn = p.Patch_Idn AND p.Vulnerability_Idn = v.Vulnerability_Idn " + uiFilter);
			}
			else if(bAssociatedWithVulnerabilitiesOnly)
			{
				//Include all product associated with vulnerabilities.
				tablesForFilters +=@", PatchToPatchProduct p2pp, Patch p WHERE pp.PatchProduct_Idn = p2pp.PatchProduct_Idn AND p2pp.Patch_Idn = p.Patch_Idn";
			}
			return GetPatchProducts(colTableTotalFilter,tablesForFilters,uiFilterParameters);
		}

		/// <summary>
		/// Only products with at least one patch link are returned; the DISTINCT in
		/// GetPatchProducts collapses products with several links.
		/// </summary>
		public static ArrayList GetReferencedPatchProducts()
		{				
			return GetPatchProducts("", ", PatchToPatchProduct p2p WHERE pp.PatchProduct_Idn = p2p.PatchProduct_Idn ");
		}

		/// <summary>
		/// A null filter throws on Replace. '*' becomes the SQL wildcard and the pattern is passed
		/// as a parameter: "Win*" becomes "Win%".
		/// </summary>
		public static ArrayList GetReferencedPatchProducts(string filter)
		{
			if (filter == string.Empty)
			{
				return GetReferencedPatchProducts();
			}

			string filter1 = filter.Replace('*', '%');
			string filter2 = ", PatchToPatchProduct p2p WHERE pp.PatchProduct_Idn = p2p.PatchProduct_Idn and pp.Name like ?";
			ArrayList args = new ArrayList();
			args.Add(filter1);
			return GetPatchProducts("", filter2, args);
		}

		public static ArrayList GetPatchProducts(string moreColumns, string filter)
		{
			return GetPatchProducts(moreColumns, filter, null);
		}

		/// <summary>
		/// filter is placed at {0} after the alias and moreColumns at {1} after ColumnsToGet.
		/// Parameters are used only when there are any. A null table gives an empty list. A row
		/// that Fill cannot handle throws from the constructor and aborts the whole call.
		/// </summary>
		public static ArrayList GetPatchProducts(string moreColumns, string filter, ArrayList filterParameters)
		{
			ArrayList a = new ArrayList();

			//We need to force this as we dont want to reuse connections in a pool.
			CyviViaDatabase db = DB.db;
			string query = string.Format("Select DISTINCT " + PatchProduct.ColumnsToGet + "{1} from PatchProduct pp {0} ORDER by pp.Name", filter, moreColumns);
			DataTable tbl;
			if (filterParameters != null && filterParameters.Count > 0)
			{
				tbl = db.ExecuteDataTableP(query, filterParameters.ToArray());
			}
			else
			{
				tbl = db.ExecuteDataTable(query);
			}

			if (tbl == null)
			{
				return a;
			}

			foreach (DataRow row in tbl.Rows)
			{
				PatchProduct prod = new PatchProduct(row);
				a.Add(prod);
			}

			return a;
		}

		/// <summary>
		/// Returns false on error as well, so a failure looks the same as having no patches.
		/// </summary>
		public bool HasAssociatedPatches()
		{
			try
			{
				int count = DB.db.ExecuteScalar("SELECT count(*) from PatchToPatchProduct where PatchProduct_Idn = " + ID);
				return(count > 0);				
			}
			catch (Exception e)
			{
				RollingLog.Log("HasAssociatedPatches failed: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// currentFilterSQL goes after the product condition and must start with a connector. When
		/// it is non-empty, the platform tables are added after the outer join. The left join
		/// brings in the superseding vulnerability's Autofix and Status, matched on Vul_ID and
		/// either the patch vulnerability's Lang or 'INTL'. Returns null when unsaved or on any
		/// failure.
		/// </summary>
		public ArrayList GetAssociatedPatches(string currentFilterSQL)
		{
			if (ID <= 0) return null;
			try
			{
				ArrayList patches = new ArrayList();
				CyviViaDatabase db = CyviViaDatabase.Get();
				string tableName = "";
				if(!string.IsNullOrEmpty(currentFilterSQL)) tableName = ", platform, PatchToPlatform p2p";
				string query = string.Format(
					@"SELECT distinct
									p.Patch_Idn, p.Vulnerability_Idn, p.UniqueFilename, p.URL, p.Name, p.Ignore, p.Hash, p.FileSize, p.CanRunSilent, p.Download, p.Reboot, p.SupercededByVulID, 
									v.Vul_ID, v.Vulnerability_idn, v.Lang,
									v2.Autofix as SupercedingVulAutoFix, v2.Status as SupercedingVulStatus
									FROM patchproduct prod, patchtopatchproduct ptop, vulnerability v, patch p
									left outer join Vulnerability v2 on v2.Vul_ID = p.SupercededByVulID And (v2.Lang in (Select Lang from vulnerability where vulnerability_idn = p.Vulnerability_Idn) OR v2.Lang = 'INTL') {2} WHERE prod.patchproduct_idn = ptop.patchproduct_idn
									AND p.patch_idn = ptop.patch_idn
									AND p.Vulnerability_idn = v.Vulnerability_idn
									AND prod.PatchProduct_Idn = {0} {1}"
					, ID,
					currentFilterSQL,
					tableName);

					DataTable tbl = db.ExecuteDataTable(query);
					if (tbl == null)
						return null;

					foreach (DataRow row in tbl.Rows)
					{
						Patch p = new Patch(row);
						patches.Add(p);
					}
					return patches;
			}
			catch
			{
				return null;
			}
		}//GetAssociatedPatches

		
		/// <summary>
		/// Get the associate vulnerabilities
		/// </summary>
		/// <returns></returns>
		public ArrayList GetAssociatedVulnerabilities(Vulnerability.VulnerabilityType type,string currentFilterSQL)
		{			
			// Returns null when the product is unsaved, when the table is null or when building
			// any Vulnerability throws; otherwise one object per row.
			try
			{
				DataTable tbl = GetAssociatedVulnerabilitiesDataTable(type,currentFilterSQL);
				if (tbl != null)
				{
					ArrayList newTbl = new ArrayList( );
					foreach (DataRow row in tbl.Rows)
					{
						Vulnerability vuln = new Vulnerability(row);
						newTbl.Add(vuln);
					}
					return newTbl;
				}
				else
				{
					return null;
				}

			}
			catch (Exception)
			{
				return null;
			}
		}//GetAssociatedVulnerabilities

		/// <summary>
		/// Get the associate vulnerabilities
		/// </summary>
		/// <returns></returns>
		public DataTable GetAssociatedVulnerabilitiesDataTable(Vulnerability.VulnerabilityType type, string currentFilterSQL)
		{
			// Orders by v.Vul_ID when no order is given.
			return GetAssociatedVulnerabilitiesDataTable(type, currentFilterSQL, "v.Vul_ID");
		}

		/// <summary>
		/// Get the associate vulnerabilities
		/// </summary>
		/// <returns></returns>
		public DataTable GetAssociatedVulnerabilitiesDataTable(Vulnerability.VulnerabilityType type, string currentFilterSQL, string orderBy)
		{			
			// The subquery selects distinct Idn values and the outer query fetches full columns
			// for them, so each vulnerability appears once. Platform tables are added when the
			// filter contains "platform.", checked without regard to case. The placeholders take
			// ID, the type clause, the filter and the raw orderBy.
			if (ID <= 0) return null;

			using (CyviViaDatabase db = DB.GetFresh())
			{
				string inClause = "";
				if (type != Vulnerability.VulnerabilityType.AllTypes)
				{
					inClause = string.Format("AND v.Type = {0}", Convert.ToInt32(type));
				}

				string inClauseTableForFilters = "";
				if(!string.IsNullOrEmpty(currentFilterSQL) && currentFilterSQL.ToLower().IndexOf("platform.")>=0)
					inClauseTableForFilters = ", platform (nolock), PatchToPlatform p2p (nolock) ";				
				string query = 
					@"SELECT " + Vulnerability.ColumnsToGet + @" from Vulnerability v where v.Vulnerability_Idn in (Select DISTINCT v.Vulnerability_Idn  from Vulnerability v (nolock), patch p (nolock), patchtopatchproduct ptop (nolock) " + inClauseTableForFilters + @"
								WHERE  
								p.patch_idn = ptop.patch_idn AND 
								p.vulnerability_idn = v.vulnerability_idn AND
								ptop.PatchProduct_Idn = {0} {1} {2})
								ORDER BY {3}
								";
				// The table hints are written for SQL Server and removed from the text for Oracle.
				if(db.IsOracle)
				{
					//SQLServer treats (nolock) in joins as an ANSI nonCompliant syntax.
					//We need to remove it in Oracle.
					query = query.Replace("(nolock)",string.Empty);
				}				
				DataTable tbl = db.ExecuteDataTable(string.Format(query, ID, inClause, currentFilterSQL, orderBy));
				return tbl;
			}
		}//GetAssociatedVulnerabilities
		
		/// <summary>
		/// The copy's flag is set so it never loads from the database. Reading this object's
		/// properties loads its blob first. Each list, empty ones included, is copied element by
		/// element with Clone. Hash, ApprovedHash, LastSerialized and Type are not copied. Any
		/// exception, such as a list element of another type, returns null.
		/// </summary>
		public object Clone()
		{
			PatchProduct newProd = new PatchProduct();
			newProd.ID = ID;
			newProd._gotBlobData = true;

			try
			{
				newProd.Name = Name;
				newProd.Prod_ID = Prod_ID;
				newProd.Revision = Revision;
				newProd.Vendor = Vendor;
				newProd.Version = Version;
				newProd.Custom = Custom;
				
				if(DetectedByFileXMLs!=null)
				{
					newProd.DetectedByFileXMLs = new ArrayList();
					foreach(PatchProductFileXML detectedXML in DetectedByFileXMLs)
						newProd.DetectedByFileXMLs.Add(detectedXML.Clone());
				}

				if(DetectedByRegKeyXMLs!=null)
				{
					newProd.DetectedByRegKeyXMLs = new ArrayList();
					foreach (PatchProductRegXML detectedXML in DetectedByRegKeyXMLs)
						newProd.DetectedByRegKeyXMLs.Add(detectedXML.Clone());				
				}

				if (DetectedByRpmXMLs != null)
				{
					newProd.DetectedByRpmXMLs = new ArrayList();
					foreach (PatchProductRPMXML detectedXML in DetectedByRpmXMLs)
						newProd.DetectedByRpmXMLs.Add(detectedXML.Clone());
				}
				
				if (DetectedByBundleXMLs != null)
				{
					newProd.DetectedByBundleXMLs = new ArrayList();
					foreach (PatchProductBundleXML detectedXML in DetectedByBundleXMLs)
						newProd.DetectedByBundleXMLs.Add(detectedXML.Clone());
				}

				newProd.Advanced = (ScriptXML)Advanced.Clone();
			}
			catch (System.Exception)
			{			
				return null;
			}
			return newProd;
		}//Clone()

		/// <summary>
		/// Sets Revision to 0 on every row; errors are logged and swallowed.
		/// </summary>
		public static void TouchProductsSoTheyWillDownloadAgain()
		{
			try
			{
				using (CyviViaDatabase db = DB.GetFresh())
				{
					db.ExecuteNonQuery(@"update PatchProduct set revision = 0");
				}
			}
			catch (System.Exception e)
			{
				RollingLog.Log(e.ToString());
			}
		}

		/// <summary>
		/// Returns the highest PatchProduct_Idn plus one (41 gives 42), or 0 after a logged error.
		/// </summary>
		public static int GetNextID()
		{
			try
			{				
				using (CyviViaDatabase db = DB.GetFresh())
				{
					return 1 + db.ExecuteScalar("select max(PatchProduct_Idn) from PatchProduct");
				}
			}			
			catch(Exception e)
			{
				RollingLog.Log(e.ToString());
			}
			return 0;
		}

		/// <summary>
		/// Returns 0 after a logged error as well as for an empty table.
		/// </summary>
		public static int GetCount()
		{
			try
			{
				using (CyviViaDatabase db = DB.GetFresh())
				{
					return db.ExecuteScalar("select count(PatchProduct_Idn) from PatchProduct");
				}
			}
			catch (Exception e)
			{
				RollingLog.Log(e.ToString());
			}
			return 0;
		}
		/// <summary>
		/// The product is not saved and keeps ID -1. With a highest Idn of 41 the Prod_ID is
		/// "CP-42", so two calls without a Save in between give the same Prod_ID, and saving both
		/// updates one row.
		/// </summary>
		public static PatchProduct CreateCustomProduct()
		{
			PatchProduct prod = new PatchProduct();
			prod.Custom = true;
			prod.Prod_ID = string.Format("CP-{0}",GetNextID());
			prod.Name = string.Format(PatchResources.GetString("RandomProductName"), GetCount() + 1);
			return prod;
		}
		
		/// <summary>
		/// Get the list of products given the set of Product IDs
		/// </summary>
		/// <param name="productIDs"></param>
		/// <returns></returns>
		internal static ArrayList GetPatchProducts(ICollection productIDs)
		{
			string filter = "WHERE pp.Prod_ID in (";
			foreach (string id in productIDs)
			{
				filter += "?,";
			}
			filter = filter.TrimEnd(',') + ")";

			ArrayList parms = new ArrayList(productIDs);
			return PatchProduct.GetPatchProducts("", filter, parms);
		}
	}//class
}
