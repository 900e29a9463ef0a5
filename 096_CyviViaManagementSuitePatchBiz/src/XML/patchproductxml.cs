/*
 * Wraps a PatchProduct so its detection definition can be written to and read from XML, and
 * forwards every serialized property to the wrapped object. Definitions are read from streams,
 * files, fallback locations or the PatchProduct table's XML column. They are written to files or
 * back into that column together with a LastSerialized stamp. Saving an existing product first
 * compares the incoming definition with the stored one. A change in the detection children clears
 * scan status on the vulnerabilities whose patches use this product, and only then are the product
 * row and its XML written. Static queries list stored products by platform, by group or by
 * vulnerability.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Data;

using Microsoft.Win32;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    /// <summary>
    /// Holds no data of its own apart from _pp: every property reads and writes the wrapped
    /// PatchProduct, so two wrappers around the same instance see each other's changes.
    /// </summary>
    public class PatchProductXML
    {
        /// <summary>
        /// Prod_ID, Revision and Date are written as XML attributes, and the other public
        /// properties become elements unless they are marked XmlIgnore.
        /// </summary>
        [XmlAttribute]
        public string Prod_ID
        {
            get {return _pp.Prod_ID;}
            set {_pp.Prod_ID = value;}
        }

        public string Name
        {
            get {return _pp.Name;}
            set {_pp.Name = value;}
        }

        public string Vendor
        {
            get {return _pp.Vendor;}
            set {_pp.Vendor = value;}
        }

        public string Version
        {
            get {return _pp.Version;}
            set {_pp.Version = value;}
        }

        /// <summary>
        /// The name is built from the product ID alone, so "ABC" gives "P_ABC.xml";
        /// DeserializeWithHash and DeserializeLocalCopyWithHash build the same name by hand.
        /// </summary>
        public static string GetFilename(string prod_id)
        {
            return "P_" + prod_id + ".xml";
        }

        [XmlIgnore]
        public string Filename
        {
            get { return GetFilename(this.Prod_ID); }
        }

        [XmlIgnore]
        public string Hash
        {
            get {return _pp.Hash;}
            set {_pp.Hash = value;}
        }

        /// <summary>
        /// The database key is left out of the XML, so Deserialize(int) sets it again after reading
        /// from the table.
        /// </summary>
        [XmlIgnore]
        public int ID
        {
            get {return _pp.ID;}
            set {_pp.ID = value;}
        }

        [XmlAttribute]
        public int Revision
        {
            get {return _pp.Revision;}
            set {_pp.Revision = value;}
        }

        /// <summary>
        /// Carried as time_t seconds. The getter clamps anything before the epoch, such as
        /// DateTime.MinValue, to 0. The setter falls back to DateTime.MinValue when the conversion
        /// throws, so a bad attribute value does not abort deserialization.
        /// </summary>
        [XmlAttribute]
        public int Date
        {
            get
            {
                return Math.Max(0, CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT(_pp.LastSerialized));
            }
            set	
            {
                try
                {
                    _pp.LastSerialized = CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(value);
                }
                catch
                {
                    _pp.LastSerialized = DateTime.MinValue;
                }
            }
        }

        public bool Custom
        {
            get { return _pp.Custom; }
            set { _pp.Custom = value; }
        }

        /// <summary>
        /// Public so the static loaders can set ID and LastSerialized directly; it is excluded from
        /// the XML because the properties above already expose its content.
        /// </summary>
        [XmlIgnore]
        public PatchProduct _pp;

        /// <summary>
        /// The element type given in XmlArrayItem tells XmlSerializer what concrete type to write
        /// and create for the untyped ArrayList entries; each detection list below names its own
        /// type and element name.
        /// </summary>
        [XmlArray("DetectedByFiles"),XmlArrayItem("File", typeof(PatchProductFileXML))]
        public ArrayList DetectedByFiles
        {
            get {return _pp.DetectedByFileXMLs; }
            set	{	_pp.DetectedByFileXMLs = value;	}
        }

        [XmlArray("DetectedByRegs"), XmlArrayItem("Reg", typeof(PatchProductRegXML))]
        public ArrayList DetectedByRegkeys
        {
            get {return _pp.DetectedByRegKeyXMLs; }
            set	{	_pp.DetectedByRegKeyXMLs = value;	}
        }

        /// <summary>
        /// GetProductsFromDataTable clears DetectScriptDescription on this object for list queries,
        /// so products returned from those queries carry no detect script description.
        /// </summary>
        public ScriptXML Advanced
        {
            get { return _pp.Advanced; }
            set	{_pp.Advanced = value;	}
        }

        [XmlArray("DetectedByRPMs"), XmlArrayItem("RPM", typeof(PatchProductRPMXML))]
        public ArrayList DetectedByRpms
        {
            get { return _pp.DetectedByRpmXMLs; }
            set { _pp.DetectedByRpmXMLs = value; }
        }

        [XmlArray("DetectedByBundles"), XmlArrayItem("Bundle", typeof(PatchProductBundleXML))]
        public ArrayList DetectedByBundles
        {
            get { return _pp.DetectedByBundleXMLs; }
            set { _pp.DetectedByBundleXMLs = value; }
        }

        // check to see if this product instance has changed in a meaningful way
        public bool HasChanged(PatchProductXML pp)
        {
            // A null previous instance counts as changed and leaves Revision alone. Otherwise
            // Revision becomes one past the previous instance's value (4 becomes 5) before
            // anything is compared, so this object is bumped even when the method returns false.
            if (pp == null) return true;

            // track our serialization revision, so we can reserialize big patch files when we increment
            // this.
            Revision = pp.Revision+1;

            // product itself has changed
            if (Name != pp.Name) return true;
            // Unlike Compare, a change of Vendor alone is not treated as a change here.
            if (Version != pp.Version) return true;
            if (Prod_ID != pp.Prod_ID) return true;

            // count of children changed
            if (DetectedByFiles.Count != pp.DetectedByFiles.Count) return true;
            // A differing count is decided before the element loops run, which also keeps the
            // index-based loops below within the bounds of both lists.
            if (DetectedByRpms.Count != pp.DetectedByRpms.Count) return true;
            if (DetectedByBundles.Count != pp.DetectedByBundles.Count) return true;
            if (DetectedByRegkeys.Count != pp.DetectedByRegkeys.Count) return true;

            // Children are paired by position, so identical entries in a different order are
            // compared against different counterparts.
            for(int i=0; i<DetectedByFiles.Count; i++)
            {
                if( ((PatchProductFileXML)DetectedByFiles[i]).HasChanged((PatchProductFileXML)pp.DetectedByFiles[i]) ) return true;
            }

            for(int i=0; i<DetectedByRegkeys.Count; i++)
            {
                if( ((PatchProductRegXML)DetectedByRegkeys[i]).HasChanged((PatchProductRegXML)pp.DetectedByRegkeys[i]) ) return true;
            }

            for (int i = 0; i < DetectedByRpms.Count; i++)
            {
                if (((PatchProductRPMXML)DetectedByRpms[i]).HasChanged((PatchProductRPMXML)pp.DetectedByRpms[i])) return true;
            }

            for (int i = 0; i < DetectedByBundles.Count; i++)
            {
                if (((PatchProductBundleXML)DetectedByBundles[i]).HasChanged((PatchProductBundleXML)pp.DetectedByBundles[i])) return true;
            }

            return false;		
        }

        // There are three levels of "difference":  
        //		(highest) Scan - detection criteria has changed and we should cleanup patch dependencies
        //		Minor - something meaningful has changed, so we should commit to the archive
        //		(lowest)No changes, don't bother committing to the archive
        public Difference Compare(PatchProductXML pp)
        {
            // count of children changed
            if (DetectedByFiles.Count != pp.DetectedByFiles.Count) return Difference.ScanDifference;
            // The detection children are checked before the identity fields, so ScanDifference
            // wins. For example, a product with a new Name and one extra file returns
            // ScanDifference, not MinorDifference.
            if (DetectedByRpms.Count != pp.DetectedByRpms.Count) return Difference.ScanDifference;
            if (DetectedByBundles.Count != pp.DetectedByBundles.Count) return Difference.ScanDifference;
            if (DetectedByRegkeys.Count != pp.DetectedByRegkeys.Count) return Difference.ScanDifference;

            // As in HasChanged, the comparison is positional, and the first child whose HasChanged
            // reports true ends it.
            for(int i=0; i<DetectedByFiles.Count; i++)
            {
                if( ((PatchProductFileXML)DetectedByFiles[i]).HasChanged((PatchProductFileXML)pp.DetectedByFiles[i]) ) return Difference.ScanDifference;
            }

            for(int i=0; i<DetectedByRegkeys.Count; i++)
            {
                if( ((PatchProductRegXML)DetectedByRegkeys[i]).HasChanged((PatchProductRegXML)pp.DetectedByRegkeys[i]) ) return Difference.ScanDifference;
            }

            for (int i = 0; i < DetectedByRpms.Count; i++)
            {
                if (((PatchProductRPMXML)DetectedByRpms[i]).HasChanged((PatchProductRPMXML)pp.DetectedByRpms[i])) return Difference.ScanDifference;
            }

            for (int i = 0; i < DetectedByBundles.Count; i++)
            {
                if (((PatchProductBundleXML)DetectedByBundles[i]).HasChanged((PatchProductBundleXML)pp.DetectedByBundles[i])) return Difference.ScanDifference;
            }

            // everything below is a minor change, which means we'll commit to the archive, but not
            // reevaluate remediation state for the associated patches.  If there's a change in the
            // version, name or prod_id, maybe we'll need to adjust the display of this patch for
            // certain people, but it's not going to affect remediation status.
            
            // product itself has changed
            if (Name != pp.Name) return Difference.MinorDifference;
            // Vendor is part of the minor comparison here even though HasChanged ignores it.
            if (Vendor != pp.Vendor) return Difference.MinorDifference;
            if (Version != pp.Version) return Difference.MinorDifference;
            if (Prod_ID != pp.Prod_ID) return Difference.MinorDifference;
            
            // everything futher matches, so we'll return no difference
            return Difference.NoDifference;
        }


        public bool SerializeToDB()
        {
            // The UPDATE below is keyed by ID, so an ID that is zero or negative cannot address a
            // row and the method gives up before touching the database.
            if (ID < 1)
            {
                RollingLog.Log("PatchProductXML.SerializeToDB:  ID is invalid.");
                return false;
            }

            try
            {
                byte[] bytes = SerializeToMemory();
                CyviViaDatabase db = DB.db;
                // The stamp comes from the database clock. It is written together with the XML in
                // a single update, and the platform queries select on LastSerialized >
                // lastUpdated, so this stamp decides when the product appears in incremental
                // results.
                _pp.LastSerialized = db.GetDate();
                db.ExecuteUpdateP("PatchProduct",new string[] {"LastSerialized","PatchProductXML"}, new object[] {_pp.LastSerialized,bytes}, _pp.ID);
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchProductXML.SerializeToDB failed: " + e.Message);
                return false;
            }

            return true;
        }

        public bool Serialize(Stream writer)
        {
            try
            {
                // The serializer is built for the runtime type. Any failure is logged with its
                // full exception text and reported as false.
                XmlSerializer xmlser = new XmlSerializer(this.GetType());
                xmlser.Serialize(writer, this);
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchProductXML.Serialize failed: " + e.ToString());
                return false;
            }
        }

        public byte[] SerializeToMemory()
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Serialize(ms);
                    // ToArray copies only the written bytes, not the stream's unused capacity.
                    return ms.ToArray();
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchProductXML.SerializeToMemory failed: " + e.ToString());
                return null;
            }
        }

        public bool SaveToDB(int patchProduct_Idn)
        {
            // The ID is taken from the caller. A value of zero or below (SaveToDBWithPrompt passes
            // -1 for a new product) skips the comparison and goes straight to saving.
            _pp.ID = patchProduct_Idn;

            if (_pp.ID > 0 && _pp.HasAssociatedPatches())
            {
                // The stored definition is read and compared before _pp.Save runs, so the
                // comparison is made against what GetInstance returns for this ID before the save.
                PatchProductXML existing_pp = new PatchProductXML(PatchProduct.GetInstance(_pp.ID));
                if (Difference.ScanDifference == this.Compare(existing_pp))
                {
                    ArrayList vulnerabilities = _pp.GetAssociatedVulnerabilities(Vulnerability.VulnerabilityType.AllTypes, "");
                    foreach (Vulnerability vuln in vulnerabilities)
                    {
                        bool shouldSave = false;
                        ArrayList patches = vuln.GetAssociatedPatches();
                        foreach (Patch p in patches)
                        {
                            // Only patches that list this product ID have their scan status
                            // removed. Other patches under the same vulnerability keep theirs.
                            if (p.GetAssociatedProductIDs().Contains(this.Prod_ID))
                            {
                                if (vuln.RemoveScanStatusFromDB(true, p.UniqueFilename, p.Name))
                                    shouldSave = true;
                            }
                        }
                        // The vulnerability is saved only when at least one removal reported true,
                        // which avoids writing vulnerabilities that did not change.
                        if (shouldSave)
                            vuln.Save(true);
                    }
                }
            }

            // When the product row fails to save, the XML is not written. SerializeToDB then still
            // needs _pp to hold an ID of 1 or more.
            if (!_pp.Save())
                return false;

            return SerializeToDB();
        }

        public bool Serialize(string directory)
        {
            // Any trailing separator is trimmed before one is added, so "C:\x\" and "C:\x" both
            // give "C:\x\P_ABC.xml" for product ABC.
            string filename = directory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar + Filename;

            try
            {
                // Write out the file
                using (FileStream writer = new FileStream(filename, FileMode.Create))
                {
                    // FileMode.Create replaces any existing file, and the using block closes it
                    // once Serialize returns.
                    return Serialize(writer);
                }
            }
            catch (Exception)
            {
                // Failures in opening or writing the file are reported as false and are not
                // logged.
                return false;
            }
        }


        public static PatchProductXML Deserialize(Stream reader)
        {
            return DeserializeWithHash(reader, null);
        }

        public static PatchProductXML DeserializeWithHash(Stream reader, string sha256)
        {
            try
            {
                // Any exception from GlobalBiz.DeserializeObjectFromStream is logged and becomes a
                // null result, so callers see one outcome for every kind of read failure.
                object obj = GlobalBiz.DeserializeObjectFromStream(reader, typeof(PatchProductXML), sha256);
                return (PatchProductXML)obj;
            }
            catch (Exception e) { RollingLog.Log(e.ToString()); }
            return null;
        }

        public static PatchProductXML Deserialize(string path)
        {
            return DeserializeWithHash(path, null);
        }

        public static PatchProductXML DeserializeWithHash(string path, string sha256)
        {
            try
            {
                bool wasCached = false;

                // The loop retries with a rewritten path each time no stream can be opened for the
                // current one.
                while(true)
                {
                    using (Stream reader = StreamHelper.GetStreamForPath(path))
                    {
                        if (reader == null)
                        {
                            // FallBackDirectory rewrites path and reports through wasCached
                            // whether another location is worth trying. When it reports false the
                            // method gives up with null; otherwise the loop opens the new path.
                            path = StreamHelper.FallBackDirectory(path, ref wasCached);
                            if(!wasCached) return null; // in cache, 2xP_/CM_ file or ressource not available
                        }
                        else
                        {
                            // The source stream is read fully into a seekable memory copy, which
                            // is then used both for StreamHelper.CopyFile and for deserialization.
                            using (MemoryStream ms = StreamHelper.SuckIntoSeekableMemoryStream(reader))
                            {
                                StreamHelper.CopyFile(path, ms);
                                // Rewinds so deserialization starts at the first byte whatever
                                // position the previous steps left behind.
                                ms.Seek(0, SeekOrigin.Begin);
                                return DeserializeWithHash(ms, sha256);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            
            // Exceptions on this path are swallowed without logging, unlike the stream overload,
            // and end in null.
            return null;
        }
        public static PatchProductXML DeserializeLocalCopyWithHash(string directory, string prod_id, string sha256)
        {
            // Builds the same "P_<id>.xml" name as GetFilename and maps it through
            // StreamHelper.GetFileCopyLocation before reading.
            string path = StreamHelper.AddSlash(directory) + "P_" + prod_id + ".xml";
            path = StreamHelper.GetFileCopyLocation(path);
            return PatchProductXML.DeserializeWithHash(path, sha256);
        }

        public static PatchProductXML DeserializeWithHash(string directory, string prod_id, string sha256)
        {
            string filename = "P_" + prod_id + ".xml";
            string path = StreamHelper.AddSlash(directory) + filename;
            return DeserializeWithHash(path, sha256);
        }

        // read from the product archive table
        public static PatchProductXML Deserialize(int patchProduct_Idn)
        {
            try
            {
                CyviViaDatabase db = DB.db;
                // The integer key is formatted straight into the query text.
                DataRow row = db.ExecuteRow("SELECT PatchProductXML from PatchProduct WHERE PatchProduct_Idn = " + patchProduct_Idn);
                // No row means no product with that key, and the result is null.
                if ( row == null )
                {
                    return null;
                }

                // A NULL column gives null here. The MemoryStream constructor in
                // Deserialize(byte[]) then throws, and that exception is logged below and returned
                // as null.
                byte[] bytes = row["PatchProductXML"] as byte[];
                PatchProductXML pp = PatchProductXML.Deserialize(bytes);
                if (pp != null)
                {
                    // The ID is restored because the XML does not carry it.
                    pp._pp.ID = patchProduct_Idn;
                }
                return pp;
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchProductXML.Deserialize with id failed: " + e.Message);
                return null;
            }
        }

        public static PatchProductXML Deserialize(byte[] bytes)
        {
            // This overload does not catch the exception that MemoryStream throws for null bytes,
            // so callers must handle it.
            MemoryStream ms = new MemoryStream(bytes);
            return Deserialize(ms);
        }

        public static ArrayList GetComplianceProductsForPlatform(Vulnerability.VulnerabilityType[] types, string platformPrefix)
        {
            // Passing the epoch as lastUpdated returns every product stamped after time 0, limited
            // to vulnerabilities with Compliance > 0.
            return GetProductsForPlatformInternal(types, platformPrefix, CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(0), true);
        }

        public static ArrayList GetProductsForPlatform(Vulnerability.VulnerabilityType[] types, string platformPrefix, DateTime lastUpdated)
        {
            return GetProductsForPlatformInternal(types, platformPrefix, lastUpdated, false);
        }

        /// <summary>
        /// Returns null for a null table. Any row that fails to decode throws, and the calling
        /// query methods catch that and return null, so one bad row empties the whole result.
        /// </summary>
        private static ArrayList GetProductsFromDataTable(DataTable table)
        {
            ArrayList list = new ArrayList();
            if (table == null)
                return null;

            foreach (DataRow row in table.Rows)
            {
                string prod_id = RowHelper.GetString(row, "Prod_ID");
                // read from the table
                byte[] bytes = row["PatchProductXML"] as byte[];
                PatchProductXML pp = Deserialize(bytes);
                if (pp == null)
                    throw new Exception(string.Format("Failed to deserialize PatchProduct for product ID: {0}.  Bytes length: {1}", prod_id, (bytes==null?"(null)":bytes.Length.ToString())));
                
                // When the query supplies LastSerialized, the column value replaces the one that
                // was set from the XML Date attribute.
                if(row.Table.Columns.Contains("LastSerialized") && row["LastSerialized"] != DBNull.Value)
                {
                    pp._pp.LastSerialized = Convert.ToDateTime(row["LastSerialized"]);
                }
                // We don't need to deserialize the detect scripts for this.  They
                // can be downloaded during the scan
                if (pp.Advanced != null)
                    pp.Advanced.DetectScriptDescription = null;
                list.Add(pp);
            }

            return list;
        }


        private static ArrayList GetProductsForPlatformInternal(Vulnerability.VulnerabilityType[] types, string platformPrefix, DateTime lastUpdated, bool bCompliance)
        {
            try
            {
                CyviViaDatabase db = DB.db;

                // The vulnerability types are placed inline through CommaDelimitTypes. The
                // platform prefix and lastUpdated are bound to the two ? placeholders in that
                // order. The prefix match ignores case, and the strict > excludes a product
                // stamped exactly at lastUpdated. The DISTINCT subquery returns each product once,
                // even when several patches link to it.
                string query = String.Format(@"Select pp.Prod_ID, pp.patchproductXML, pp.LastSerialized from PatchProduct pp  
												WHERE pp.patchProduct_Idn in (
													select distinct pp.patchProduct_Idn from platform, PatchToPlatform ptop, PatchToPatchProduct ptopp, PatchProduct pp, Vulnerability v, Patch p
													WHERE ptop.Platform_idn = platform.platform_idn AND ptop.Patch_Idn = ptopp.Patch_Idn
													AND ptop.Patch_Idn = p.Patch_Idn AND p.Vulnerability_Idn = v.Vulnerability_Idn AND v.Type in ({0})
													AND LOWER(platform.filePrefix) = LOWER(?)
													AND pp.lastSerialized > ?
													{1}
													AND ptopp.PatchProduct_Idn = pp.PatchProduct_Idn) ORDER BY pp.Prod_ID",
                                                        Vulnerability.CommaDelimitTypes(types), bCompliance ? "AND v.Compliance > 0" : "");
                DataTable table = db.ExecuteDataTableP(query, platformPrefix, lastUpdated);
                return GetProductsFromDataTable(table);
            }
            catch (Exception e)
            {
                RollingLog.Log("Platform.GetAssociatedProducts failed: " + e.Message);
                return null;
            }
        }

        //===========================
        // Constructors
        //===========================

        public PatchProductXML()
        {
            // The parameterless constructor is what XmlSerializer uses when it creates instances.
            // It gives each one a fresh PatchProduct, so the property setters always have a
            // target.
            _pp = new PatchProduct();
        }



        public PatchProductXML(PatchProduct pp)
        {
            // Wraps the given instance as it is, so changes made through this wrapper are changes
            // to that PatchProduct.
            _pp = pp;
        }



        public object Clone()
        {
            // Copies only the identity scalars into a new PatchProduct. The detection lists,
            // Advanced, Hash, ID and the date are not carried over.
            PatchProductXML clone = new PatchProductXML();
            clone.Name = this.Name;
            clone.Prod_ID = this.Prod_ID;
            clone.Revision = this.Revision;
            clone.Vendor = this.Vendor;
            clone.Version = this.Version;
            clone.Custom = this.Custom;
            return clone;
        }


        
        /// <summary>
        /// Get all patch products associated with the given vulnerability group ids
        /// and the platform (language and platform don't apply to PC patches).
        /// </summary>
        /// <param name="groupInClause">IN clause to use when getting custom groups.
        /// or "-1" for All Patches.</param>
        /// <param name="platform">The file prefix of the desired platform.</param>
        /// <param name="language">The language of the desired platform.</param>
        /// <returns>All products in the group with product details</returns>
        public static ArrayList GetProductsByGroup(string groupInClause, string language, string platform)
        {
            try
            {
                CyviViaDatabase db = DB.db;
                string query;
                // A leading "-" selects a built-in group instead of custom groups: "-1" keeps
                // vulnerabilities with Alert > 0, and any other such value (for example "-2")
                // keeps those with Compliance > 0. No custom group table is joined.
                if(groupInClause.StartsWith("-"))
                {
                    string complianceClause = "v.Compliance > 0";
                    if(groupInClause == "-1") complianceClause = "v.Alert > 0";

                    query = string.Format(@"Select pp.Prod_ID, pp.patchproductXML, pp.LastSerialized from PatchProduct pp  where pp.PatchProduct_Idn in 
						(SELECT distinct pp.PatchProduct_Idn 
						FROM Vulnerability v, Patch p, Platform plat, PatchToPlatform p2p, PatchToPatchProduct p2pp, PatchProduct pp
						WHERE p.Vulnerability_Idn = v.Vulnerability_Idn
						AND p2pp.Patch_Idn = p.Patch_Idn AND p2pp.PatchProduct_Idn = pp.PatchProduct_Idn
						AND {0}
						AND p.Patch_Idn = p2p.Patch_Idn AND p2p.Platform_Idn = plat.Platform_Idn AND LOWER(plat.FilePrefix) = LOWER(?)
						AND v.Status = 1 AND v.Type not in (1,5)
						AND (v.Lang = ? OR v.Lang = ?)) ORDER BY UPPER(pp.Prod_ID)", complianceClause);
                }
                else
                {
                    // only a list of numeric group ids may go into the IN clause
                    string[] groupIds = groupInClause.Split(',');
                    // Each entry is parsed and written back in normalized form, so "12, 7" becomes
                    // "12,7". A single entry that is not an integer, such as "12,x", makes the
                    // method return null.
                    for (int i = 0; i < groupIds.Length; i++)
                    {
                        int groupId;
                        if (!int.TryParse(groupIds[i].Trim(), out groupId))
                        {
                            RollingLog.Log("GetProductsByGroup failed: invalid group list");
                            return null;
                        }
                        groupIds[i] = groupId.ToString();
                    }
                    groupInClause = string.Join(",", groupIds);

                    query = string.Format(@"Select pp.Prod_ID, pp.patchproductXML, pp.LastSerialized from PatchProduct pp  where pp.PatchProduct_Idn in 
						(SELECT distinct pp.PatchProduct_Idn 
						FROM Vulnerability v, Patch p, Platform plat, PatchToPlatform p2p, CustomGroupVuln cgv, PatchToPatchProduct p2pp, PatchProduct pp
						WHERE p.Vulnerability_Idn = v.Vulnerability_Idn
						AND p2pp.Patch_Idn = p.Patch_Idn AND p2pp.PatchProduct_Idn = pp.PatchProduct_Idn
						AND cgv.Member_Idn = v.Vulnerability_Idn
						AND cgv.CustomGroup_Idn in ({0})
						AND p.Patch_Idn = p2p.Patch_Idn AND p2p.Platform_Idn = plat.Platform_Idn AND LOWER(plat.FilePrefix) = LOWER(?)
						AND v.Status = 1 AND v.Type not in (1,5)
						AND (v.Lang = ? OR v.Lang = ?)) ORDER BY UPPER(pp.Prod_ID)", groupInClause);
                }

                // The order matches the three ? placeholders: the platform prefix, then the
                // language and "INTL" for the two Lang comparisons, so vulnerabilities marked INTL
                // are included for every language.
                ArrayList param = new ArrayList();
                param.Add(platform);
                param.Add(language);
                param.Add("INTL");
                DataTable table = db.ExecuteDataTableP(query, param.ToArray());
                return GetProductsFromDataTable(table);
            }
            catch(Exception e)
            {
                RollingLog.Log("GetProductsByGroup failed: " + e.ToString());
                return null;
            }
        }

        public static ArrayList GetProductsForVulnerability(int vulid)
        {
            try
            {
                CyviViaDatabase db = DB.db;
                // The integer ID is formatted into the query. There is no platform, language or
                // status filter here, unlike the group query.
                string query = string.Format(@"Select pp.Prod_ID, pp.patchproductXML, pp.LastSerialized from PatchProduct pp  where pp.PatchProduct_Idn in 
					(SELECT distinct pp.PatchProduct_Idn 
					FROM Vulnerability v, Patch p, PatchToPatchProduct p2pp, PatchProduct pp
					WHERE p.Vulnerability_Idn = v.Vulnerability_Idn
					AND p2pp.Patch_Idn = p.Patch_Idn AND p2pp.PatchProduct_Idn = pp.PatchProduct_Idn
					AND v.Vulnerability_Idn = {0})
					ORDER BY UPPER(pp.Prod_ID)", vulid);

                DataTable table = db.ExecuteDataTable(query);
                return GetProductsFromDataTable(table);
            }
            catch (Exception e)
            {
                RollingLog.Log("GetProductsForVulnerability (idn: {0}) failed: {1}", vulid, e.ToString());
                return null;
            }
        }

        internal bool SaveToDBWithPrompt(VulnerabilityXML.PromptCallback callback)
        {
            // An empty product ID raises an error event and stops before any lookup.
            if (string.IsNullOrEmpty(Prod_ID))
            {
                ProgressEvent.TriggerEvent(ProgressEventTypes.Error, "@@Product ID cannot be empty");
                return false;
            }

            // Looks the product up by its product ID. A new product keeps idn at -1, which makes
            // SaveToDB skip the comparison with a stored copy.
            PatchProduct copy = PatchProduct.Find(Prod_ID);
            int idn = -1;
            string progressText = String.Format(PatchResources.GetString("EventText.AddingProduct"), Name, Prod_ID);
            if (copy != null)
            {
                progressText = String.Format(PatchResources.GetString("EventText.UpdatingProduct"), Name, Prod_ID);
                idn = copy.ID;
                // The callback is asked only when the product already exists. Cancel returns
                // false. No skips this product but returns true. Any other result falls through
                // and saves.
                if (callback != null)
                {
                    VulnerabilityXML.PromptCallbackResult result = callback(Prod_ID);
                    switch (result)
                    {
                        case VulnerabilityXML.PromptCallbackResult.Cancel:
                            return false;

                        case VulnerabilityXML.PromptCallbackResult.No:
                            progressText = String.Format(PatchResources.GetString("EventText.SkippingProduct"), Name, Prod_ID);
                            ProgressEvent.TriggerEvent(ProgressEventTypes.Normal, progressText);
                            return true;
                    }
                }
            }
            ProgressEvent.TriggerEvent(ProgressEventTypes.Normal, progressText);
            return this.SaveToDB(idn);
        }

        public override string ToString()
        {
            // The resource string is used as a format pattern with the product ID as its only
            // argument.
            return String.Format(CyviVia.ManagementSuite.PatchBiz.PatchResources.GetString("Product.Description"), Prod_ID);
        }

    }
}
