/*
 * Keeps the catalogue of operating system platforms and loads, saves and looks up Platform rows in
 * the database. It also answers which vulnerabilities, patches and patch products are linked to
 * one platform through the PatchToPlatform table. A built-in list of file prefixes is the source
 * for the static Windows, Mac and Linux lists. The same list is used by
 * EnsurePredefinedPlatformsExist, which creates any missing rows through Find and Save. Instances
 * are filled from DataRows, and ID is the key for every linked query. FilePrefix is always held in
 * lowercase, so lookups by prefix ignore case on both the C# and SQL side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class Platform
	{
        /// <summary>
        /// Predefined platform file prefixes in their display casing. GetPlatformsStartingWith
        /// matches against this list and EnsurePredefinedPlatformsExist walks it. Entries keep
        /// mixed case here, but become lowercase once assigned through the FilePrefix setter.
        /// </summary>
        private static readonly String[] prefixes = new String[] { "AIX", "aix51", "aix52", "aix53"
                                            , "centos5_x86_64"
                                            , "HPUX" ,"HP-UX11.11:S700" ,"HP-UX11.11:S800"
                                            ,"HP-UX11.00:S700" ,"HP-UX11.00:S800"
                                            ,"HP-UX11.04:S700" ,"HP-UX11.04:S800"
                                            ,"HP-UX11.10:S700" ,"HP-UX11.10:S800"
                                            ,"HP-UX11.20:S700" ,"HP-UX11.20:S800"
                                            ,"HP-UX11.22:S700" ,"HP-UX11.22:S800"
                                            ,"HP-UX11.23:S700" ,"HP-UX11.23:S800"
                                            ,"HP-UX11.23:IA" ,"HP-UX11.31:S700" ,"HP-UX11.31:S800"
                                            ,"HP-UX11.31:IA"
                                            ,"ldmga" ,"MacOSX" ,"MacOSXServer"
                                            ,"rhas3" ,"rhes3" ,"rhws3" ,"rhas4" ,"rhes4" ,"rhws4"
                                            ,"rhas4_x86_64" ,"rhws4_x86_64" ,"rhes4_x86_64"
                                            ,"rhas3_x86_64" ,"rhes3_x86_64" ,"rhel5"
                                            ,"rhel5_x86_64"
                                            ,"rhel5client" ,"rhel5client_x86_64"
                                            ,"sles9" ,"sles10" ,"sles9_x86_64" ,"sles10_x86_64"
                                            ,"sled10" ,"sled10_x86_64"
                                            ,"solaris7" ,"solaris8"
                                            ,"solaris9" ,"solaris10_sparc" ,"solaris10_x86_64"
                                            ,"suse91" ,"suse93" ,"suse93_x86_64" ,"suse10"
                                            ,"opensuse102" ,"opensuse102_x86_64"
                                            ,"Ubuntu6.06LTS" ,"Ubuntu6.10"
                                            ,"winnt" ,"winxp" ,"win2k3" ,"win9x"
                                            ,"win2k" ,"winxp-x64"
                                            ,"win2k3-x64" ,"winvista" ,"winvista-x64"
                                            ,"win2008" ,"win2008-x64" ,"win2008r2-x64" ,"win7" ,"win7-x64" };

        public int           ID;
        public String        Text;
        private System.Type  _contentType = null;
        private String       _filePrefix  = null;

        /// <summary>
        /// Scans the predefined list with a case-insensitive prefix test and returns the matches in
        /// list order, in their original casing. For example, "win" returns winnt, winxp, win2k3,
        /// win9x, win2k and the rest of the "win" entries. A prefix that matches nothing gives an
        /// empty list, not null.
        /// </summary>
        static List<String> GetPlatformsStartingWith(String prefix)
        {
			List<String> retList = new List<String>();
            foreach (String s in prefixes)
            {
				if (s.ToLower().StartsWith(prefix.ToLower()))
					retList.Add(s);
            }
			return retList;
        }


        /// <summary>
        /// A new list is built on every read, so callers may change the returned list without
        /// affecting later reads.
        /// </summary>
        public static List<String> AllWindowsPlatforms
        {
            get
            {
                return GetPlatformsStartingWith("win");
            }
        }
        public static List<String> AllMacPlatforms
        {
            get
            {
                return GetPlatformsStartingWith("mac");
            }
        }
        /// <summary>
        /// Joins the matches for "rh", "sle", "suse", "opensuse" and "Ubuntu" in that order. "sle"
        /// picks up both the sles and sled entries, while "suse" and "opensuse" do not overlap.
        /// Entries such as "centos5_x86_64" and "ldmga" match none of these prefixes, so they are
        /// left out.
        /// </summary>
        public static List<String> AllLinuxPlatforms
        {
            get
            {
				List<String> retList = GetPlatformsStartingWith("rh");
				retList.AddRange(GetPlatformsStartingWith("sle"));
				retList.AddRange(GetPlatformsStartingWith("suse"));
				retList.AddRange(GetPlatformsStartingWith("opensuse"));
                retList.AddRange(GetPlatformsStartingWith("Ubuntu"));
			    return retList;
            }
        }

		#region public properties
		public String Name
		{
			get
			{
				return Text;
			}
			set
			{
				Text = value;
			}
		}

		/// <summary>
		/// Holds a Type supplied by the caller. Clone copies it, but Fill and Save never read or
		/// write it.
		/// </summary>
		public System.Type SetListViewType
		{
			get
			{
				return _contentType;
			}
			set
			{
				_contentType = value;
			}
		}

		/// <summary>
		/// The getter returns null on an instance built with the parameterless constructor until a
		/// value is assigned.
		/// </summary>
		public String FilePrefix
		{
			get
			{
				return _filePrefix;
			}
			set
			{
				// A null value throws a NullReferenceException here. For example, "MacOSX" is
				// stored as "macosx".
				_filePrefix = value.ToLower(); // Always store in lowercase.
			}
		}


		#endregion
		#region contructors
        public Platform()
		{
			// Always call Initialize() at the end of a constructor.
			Initialize();
		}
        /// <summary>
        /// A row that Fill cannot read makes construction throw, rather than producing a
        /// half-filled object. GetPlatforms relies on this, and the exception passes out of it
        /// uncaught.
        /// </summary>
        public Platform(DataRow row)
		{
			if (!Fill(row)) throw new System.Exception("Platform constructor failed to fill from DataRow");
			Initialize();
		}
        /// <summary>
        /// Passing the prefix through the FilePrefix setter lowercases it. The ID stays 0, so a
        /// later Save looks the row up by prefix.
        /// </summary>
        public Platform(String name, String filePrefix)
        {
            Name = name;
            FilePrefix = filePrefix;
            Initialize();
        }
		#endregion
		#region protected/private properties


		#endregion
		#region increment/decrement operators

		#endregion
		#region public methods
		protected void Initialize()
		{
		}

        /// <summary>
        /// Fills this instance with the contents of a DataRow.
        /// </summary>
        /// <param name="row">The data row that contains data with which to fill the object.</param>
        /// <returns>true if successful, false (and logs error) if not</returns>
		public bool Fill(DataRow row)
		{
			// Fields are assigned in order, so a failure part way leaves the earlier ones set. For
			// example, if Platform_Idn cannot be converted, Name has already changed. A DBNull
			// FilePrefix becomes an empty string through ToString, and that empty string makes a
			// later Save throw.
			try
			{
				Name          = row["Name"].ToString().Trim();
				ID            = Convert.ToInt32(row["Platform_Idn"]);
                FilePrefix    = row["FilePrefix"].ToString();
			}
			catch (Exception e)
			{
				RollingLog.Log("Platform.Fill failed: " + e.Message);
				return false;
			}
			return true;
		}

        /// <summary>
        /// Returns a string rep of this object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Removes Non-Used Platforms from the DB
        /// </summary>
        /// <returns>true</returns>
        public static bool RemoveUnusedPlatforms()
        {
            // Deletes every Platform row whose Platform_Idn appears in neither PatchToPlatform nor
            // CVResults. Any exception gives false without being logged.
            try
            {
                using (CyviViaDatabase db = DB.GetFresh())
                {
                    db.ExecuteNonQuery("DELETE FROM Platform WHERE Platform_Idn not in (SELECT DISTINCT Platform_Idn from PatchToPlatform) AND Platform_Idn not in (SELECT DISTINCT Platform_Idn from CVResults)");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

		/// <summary>
		/// Save this Platform.  If exists, will update.  Otherwise, insert.  If ID is supplied,
		/// the lookup is done based on the ID.  else, it looks up based on Platform FilePrefix.
		/// </summary>
		public bool Save()
		{
            // Exceptions, including the one thrown for an empty prefix, are caught below, logged,
            // and turned into a false return.
            try
            {
                if (FilePrefix == null || FilePrefix.Length == 0)
                    throw new System.Exception("No FilePrefix specified during Platform.Save");

                // Uses the shared DB.db connection rather than a fresh disposable one, which is
                // the same connection Find(String) uses.
                CyviViaDatabase db = DB.db;
                Platform searchRow;
                // With no positive ID the match is made by prefix, ignoring case, and the found ID
                // is adopted. For example, saving a new Platform for "winxp" when the row already
                // exists with ID 7 sets ID to 7 and updates that row instead of inserting a
                // duplicate.
                if (ID <= 0)
                {
                    searchRow = Find(FilePrefix);
                    if (searchRow != null)
                        ID = searchRow.ID;
                }
                else
                    searchRow = Find(ID);

                // A positive ID with no matching row also ends here, and the ID is replaced by the
                // one the insert returns.
                if (searchRow == null)
                {
                    ID = db.ExecuteInsertP("Platform", new string[] {"Name", "FilePrefix" }, Name, FilePrefix );
                }
                else
                {
 					// The update is issued only when Name or FilePrefix differs from the stored
 					// row, so saving an unchanged platform does not touch the database.
 					if ((Name != searchRow.Name) || (FilePrefix != searchRow.FilePrefix))
                    {
						db.ExecuteUpdateP("Platform", new string[] { "Name", "FilePrefix" }, new object[] { Name, FilePrefix }, ID);
                    }
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("Platform.Save: " + ex.ToString());
				return false;
            }
			return true;
		}

		// Find using id
		public static Platform Find(int id)
		{
            // Returns null when no row has that ID, when the row cannot be filled, or when any
            // exception occurs. The last two cases are logged.
            try
            {
                Platform ret = new Platform();
                using (CyviViaDatabase db = DB.GetFresh())
                {
                    DataRow row = db.ExecuteRow("Platform", id);
                    if (row == null) return null;
                    if (!ret.Fill(row))
                    {
                        RollingLog.Log(String.Format("Platform.Find failed to fill row with record {0}", id));
                        return null;
                    }
                    return ret;
                }
            }
			catch (Exception e)
			{
				RollingLog.Log(String.Format("Find by ID {0} failed. {1}", id, e.Message));
				return null;
			}
		}

		// Find using FilePrefix
        public static Platform Find(String FilePrefix)
        {
            Platform ret = new Platform();
            CyviViaDatabase db = DB.db;
            // LOWER is applied on both sides, so "MacOSX" and "macosx" find the same row. When
            // more than one row matches, ExecuteRowP decides which one is returned. Unlike
            // Find(int), exceptions here are not caught and reach the caller.
            DataRow row = db.ExecuteRowP("Select * from Platform WHERE LOWER(FilePrefix) = LOWER(?)", FilePrefix);
            if (row == null) return null;
            if (!ret.Fill(row))
            {
                RollingLog.Log(String.Format("Platform.Find failed to fill row with record {0}", FilePrefix));
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Every element must be a Platform, because the foreach cast throws otherwise. The
        /// comparison ignores case on both sides.
        /// </summary>
        public static bool ContainsPlatform(ArrayList platforms, String filePrefix)
        {
            foreach (Platform p in platforms) if (p.FilePrefix.ToLower() == filePrefix.ToLower()) return true;
            return false;
        }

		// Gets a list of platforms (no filter).    
		public static ArrayList GetPlatforms()
		{
			return GetPlatforms(String.Empty);
		}

		// Gets a list of platforms, filtered by platform name
		// (if the name contains a '*', then will filter using the wildcard)
		public static ArrayList GetPlatforms(String strFilter)
		{
			// If no filter is passed in, show all platforms
			String sqlStatement = String.Empty;
			String searchString = String.Empty;

			// Only String.Empty selects the unfiltered query. A null filter takes the filtered
			// branch.
			if (strFilter == String.Empty)
			{
				sqlStatement = "Select * from Platform ORDER BY Platform.Name";
			}
			else
			{
				//Replace wildcard with SQL wildcard
				searchString = strFilter.Replace('*', '%');
				sqlStatement = "Select * from Platform where Platform.Name like ? ORDER BY Platform.Name";
			}

			ArrayList ret = new ArrayList();
			using (CyviViaDatabase db = DB.GetFresh())
			{
				// The unfiltered query gets a null parameter argument. The filtered one binds the
				// wildcard form, for example "Win*" becomes "Win%" and matches every name starting
				// with Win.
				DataTable table = db.ExecuteDataTableP(sqlStatement, strFilter == String.Empty ? null : searchString);

				if (table == null)
					return ret;

				// The rows come back ordered by Name, and the result keeps that order.
				foreach (DataRow row in table.Rows)
				{
					Platform report = new Platform(row);
					ret.Add(report);
				}
			}
			return ret;
		}

        /// <summary>
        /// If the table query fails, its null result becomes an empty list here. A null return
        /// comes only from an exception while building Vulnerability objects.
        /// </summary>
        public ArrayList GetAssociatedVulnerabilitiesByLanguage(bool bEnabledOnly, String lang)
        {
            ArrayList ret = new ArrayList();
            DataTable table;

            try
            {
                table = GetAssociatedVulnerabilitiesByLanguageDataTable(bEnabledOnly, lang);
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        Vulnerability report = new Vulnerability(row);
                        ret.Add(report);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return ret;
        }

        public DataTable GetAssociatedVulnerabilitiesByLanguageDataTable(bool bEnabledOnly, String lang)
        {
            return GetAssociatedVulnerabilitiesByLanguageAndTypeDataTable(bEnabledOnly, lang, null);
        }


        /// <summary>
        /// Get all Vulnerabilities for this platform, filtered by given language and type
        /// </summary>
        /// <param name="lang">language filter for vulnerabilities</param>
        /// <param name="types">semicolon delimited string of the vulnerability types to filter by.</param>
        /// <returns>ArrayList of Vulnerability</returns>
        public ArrayList GetAssociatedVulnerabilitiesByLanguageAndType(String lang, String types)
        {
            ArrayList ret = new ArrayList();
            DataTable table;

            try
            {
                // The enabled-only filter is always off on this path, so disabled vulnerabilities
                // are included.
                table = GetAssociatedVulnerabilitiesByLanguageAndTypeDataTable(false, lang, types);
                if (table != null)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        Vulnerability report = new Vulnerability(row);
                        ret.Add(report);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return ret;
        }

        /// <summary>
        /// Builds the query for vulnerabilities that reach this platform through patch and
        /// PatchToPlatform, with optional status, language and type conditions. sqlFilter and
        /// orderBy are inserted into the SQL text as given. Any exception, or an ID of -1, gives
        /// null.
        /// </summary>
        public DataTable GetAssociatedVulnerabilitiesByLanguageAndTypeDataTable(bool bEnabledOnly, String lang, String types, String sqlFilter, String orderBy)
        {
            if (ID == -1)
                return null;

            try
            {
                using (CyviViaDatabase db = DB.GetFresh())
                {
                    // The ? placeholders are positional, so values must be added in the same order
                    // the conditions are appended to this clause: language first, then each type.
                    // The clause sits before sqlFilter in the SQL text.
                    String optionalClause = "";
                    ArrayList values = new ArrayList();

                    if (bEnabledOnly)
                        optionalClause = "AND v.Status = 1 ";

                    if (lang != null && lang.Length > 0)
                    {
                        optionalClause += "AND v.Lang = ? ";
                        values.Add(lang);
                    }

                    // For example, types "'1'; 3,abc" produce the values 1, 3 and "abc" and the
                    // clause "AND v.Type in (?, ?, ?)". Numeric text is bound as an integer and
                    // anything else as a string.
                    if (types != null && types.Length > 0)
                    {
                        List<String> placeholders = new List<String>();
                        foreach (String t in types.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Surrounding spaces and single quotes are stripped, so an entry made
                            // only of quotes becomes empty and is skipped. If every entry is
                            // skipped, no type condition is added at all.
                            String typeValue = t.Trim().Trim('\'').Trim();
                            if (typeValue.Length == 0)
                                continue;
                            int typeNumber;
                            if (Int32.TryParse(typeValue, out typeNumber))
                                values.Add(typeNumber);
                            else
                                values.Add(typeValue);
                            placeholders.Add("?");
                        }
                        if (placeholders.Count > 0)
                            optionalClause += String.Format("AND v.Type in ({0}) ", String.Join(", ", placeholders));
                    }

                    DataTable table = null;
                    // The Oracle form first picks distinct vulnerability IDs in a subquery and
                    // then selects the columns. The other form applies DISTINCT to the selected
                    // columns and uses nolock hints on the three tables.
                    if (db.IsOracle)
                    {
                        String tempSQL =
                            @"SELECT " + Vulnerability.ColumnsToGet + @" FROM Vulnerability v WHERE v.VULNERABILITY_IDN in 
                                          ( 
                                              SELECT DISTINCT v.VULNERABILITY_IDN 
                                              FROM Vulnerability v, patchtoplatform ptop, patch
											                  WHERE v.vulnerability_Idn = patch.vulnerability_idn
											                  AND ptop.Patch_Idn = patch.Patch_Idn
											                  AND ptop.Platform_Idn = {1}
											                  {0} {2}
                                          )
											              ORDER by {3}";

                        // Slots: {0} is the optional conditions, {1} is this platform's ID, {2} is
                        // the caller's extra filter and {3} is the ORDER BY expression.
                        String strSQL = String.Format(tempSQL, optionalClause, ID, sqlFilter, orderBy);

                        // The parameterized call is used only when at least one ? was generated.
                        if (values.Count > 0)
                            table = db.ExecuteDataTableP(strSQL, values.ToArray());
                        else
                            table = db.ExecuteDataTable(strSQL);

                    }
                    else
                    {
                        String tempSQL =
                            @"SELECT DISTINCT " + Vulnerability.ColumnsToGet + @" FROM Vulnerability v (nolock), patchtoplatform ptop (nolock), patch (nolock)
											WHERE v.vulnerability_Idn = patch.vulnerability_idn
											AND ptop.Patch_Idn = patch.Patch_Idn
											AND ptop.Platform_Idn = {1}
											{0} {2}
											ORDER by {3}";

                        // Uses the same slot layout as the Oracle branch.
                        String strSQL = String.Format(tempSQL, optionalClause, ID, sqlFilter, orderBy);

                        if (values.Count > 0)
                            table = db.ExecuteDataTableP(strSQL, values.ToArray());
                        else
                            table = db.ExecuteDataTable(strSQL);
                    }
                    return table;
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Platform.GetAssociatedVulnerabilitiesByLanguageAndTypeDataTable failed: " + e.Message);
                return null;
            }
        }


        public DataTable GetAssociatedVulnerabilitiesByLanguageAndTypeDataTable(bool bEnabledOnly, String lang, String types)
        {
            // Default filter is empty and the default order is by v.Vul_ID.
            return GetAssociatedVulnerabilitiesByLanguageAndTypeDataTable(bEnabledOnly, lang, types, String.Empty, "v.Vul_ID");
        }

        /// <summary>
        /// Gets all the Vulnerabilities associated with this platform in TZ
        /// </summary>
        /// <param name="bEnabledOnly">Only returns enabled vulnerabilities</param>
        /// <returns>null if error, or no items</returns>
        public ArrayList GetAssociatedVulnerabilities(bool bEnabledOnly)
        {
            // A null language skips the language condition, so every language is returned.
            return GetAssociatedVulnerabilitiesByLanguage(bEnabledOnly, null);
        }

        public DataTable GetAssociatedVulnerabilitiesDataTable(bool bEnabledOnly)
        {
            return GetAssociatedVulnerabilitiesByLanguageDataTable(bEnabledOnly, null);
        }

		/// <summary>
		/// Gets all the Patches associated with this platform in TZ.
		/// </summary>
        /// <param name="bEnabledOnly">Only returns 'enabled' patches</param>
		/// <returns>null if error, or no items</returns>
		public ArrayList GetAssociatedPatches (bool bEnabledOnly)
		{
			// Unlike the vulnerability lists, a null table gives null here rather than an empty
			// list. Exceptions are swallowed without logging.
			if (ID == -1)
				return null;

			try
			{
				ArrayList ret = new ArrayList();
                using (CyviViaDatabase db = DB.GetFresh())
                {

                    String optionalClause = "";

                    // The enabled-only case keeps only patches whose Ignore column is 0.
                    if (bEnabledOnly)
                        optionalClause = "AND patch.Ignore = 0";

                    DataTable table = db.ExecuteDataTable(String.Format(
                                @"SELECT distinct 
									patch.Patch_Idn, patch.Vulnerability_Idn, patch.UniqueFilename, patch.URL, patch.Name, patch.Ignore, patch.Hash, patch.CanRunSilent,
									v.Vul_ID, v.Vulnerability_idn, v.Lang
									FROM PatchToPlatform ptop, vulnerability v, patch
									WHERE patch.patch_idn = ptop.patch_idn
									AND patch.Vulnerability_idn = v.Vulnerability_idn
									AND ptop.Platform_Idn = {0} {1}", ID, optionalClause));
				    if (table == null)
					    return null;

				    foreach (DataRow row in table.Rows)
				    {
					    Patch report = new Patch(row);
					    ret.Add(report);
					}
                    return ret;
                }
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Gets all the Product associated with this platform in TZ
		/// </summary>
		/// <returns>null if none found, arraylist of PatchProduct if found</returns>
		public ArrayList GetAssociatedProducts()
		{
			// Rejects any non-positive ID, which includes the default 0 of a platform that was
			// never saved or loaded.
			if (ID <= 0)
				return null;

			try
			{
				ArrayList ret = new ArrayList();
                using (CyviViaDatabase db = DB.GetFresh())
                {
                    // Walks from platform to patch, through PatchToPatchProduct to PatchProduct.
                    // DISTINCT keeps each product once even when several patches link it, and
                    // results are ordered by Prod_ID.
                    DataTable table = db.ExecuteDataTable(String.Format(@"Select DISTINCT " + PatchProduct.ColumnsToGet + @" from PatchToPlatform ptop, PatchToPatchProduct ptopp, PatchProduct pp  
																WHERE ptop.Platform_idn = {0} AND ptop.Patch_Idn = ptopp.Patch_Idn
																AND ptopp.PatchProduct_Idn = pp.PatchProduct_Idn ORDER BY pp.Prod_ID", ID));
                    if (table == null)
                        return null;
                    foreach (DataRow row in table.Rows)
                    {
                        PatchProduct prodConfig = new PatchProduct(row);
                        ret.Add(prodConfig);
                    }
                    return ret;
                }
			}
			catch (Exception e)
			{
				RollingLog.Log("Platform.GetAssociatedProducts failed: " + e.Message);
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Fields are copied one by one. Assigning FilePrefix goes through its setter, so cloning a
		/// platform whose prefix is null throws.
		/// </summary>
		public object Clone()
		{
			Platform theCopy = new Platform();
			theCopy._contentType = _contentType;
			theCopy.FilePrefix = FilePrefix;
			theCopy.ID = ID;
			theCopy.Name = Name;
			return theCopy;
		}

        /// <summary>
        /// The last two members take the next implicit values, so Mixed is 2 and Unknown is 3.
        /// </summary>
        public enum PlatformTypeRet :int {NotWindows=0, IsWindows=1, Mixed, Unknown};

		//Returns true if the first of the given platforms can be repaired by our scan / repair agents.
		static public bool PlatformsAreRepairable(ArrayList platforms)
		{
			// Decides from the first element alone: the loop returns on its first pass. For
			// example, ["rhel5", "aix53"] gives true and ["aix53", "winxp"] gives false. An empty
			// list gives false. Platform elements are judged by FilePrefix and any other object by
			// ToString.
			foreach (var o in platforms)
			{
				String name;
				if (o is Platform)
					name = ((Platform)o).FilePrefix;
				else
					name = o.ToString();

				if (name.ToLower().StartsWith("win")) return true;
				if (name.ToLower().StartsWith("mac")) return true;
				if (name.ToLower().StartsWith("rh")) return true;
				if (name.ToLower().StartsWith("suse")) return true;
				if (name.ToLower().StartsWith("sles")) return true;
				return false;
			}
			return false;
		}
		/// <summary>
		/// Folds the elements into one verdict: Unknown for an empty list, IsWindows or NotWindows
		/// when all agree, and Mixed otherwise. For example, ["winxp", "rhel5"] goes Unknown, then
		/// IsWindows, then Mixed.
		/// </summary>
		static public PlatformTypeRet PlatformsAreWindows(ArrayList platforms)			
		{
            PlatformTypeRet ret = PlatformTypeRet.Unknown;

			foreach (var o in platforms)
			{
				String name;
				if (o is Platform)
					name = ((Platform)o).FilePrefix;
				else
					name = o.ToString();

                if (name.ToLower().StartsWith("win"))
				{
					// A state with no case here stays as it is, so once Mixed is reached it never
					// changes.
					switch (ret)
					{
						case PlatformTypeRet.NotWindows: ret = PlatformTypeRet.Mixed;
							break;
						case PlatformTypeRet.Unknown:  ret = PlatformTypeRet.IsWindows;
							break;
					}
				}

				else
				{
					switch (ret)
					{
						case PlatformTypeRet.IsWindows: ret = PlatformTypeRet.Mixed;
							break;
						case PlatformTypeRet.Unknown:  ret = PlatformTypeRet.NotWindows;
							break;
					}
                }
			}
            return ret;
		}

        /// <summary>
        /// Makes sure that all predefined platforms exist in the DB for this user.
        /// </summary>
        public static void EnsurePredefinedPlatformsExist()
        {
            // Each lookup by prefix ignores case, so a mixed-case entry such as "MacOSX" matches a
            // stored "macosx" row.
            foreach (string s in prefixes)
            {
                Platform p = Find(s);

                // create it
                if (p == Find(s))
                {
                    // The display name comes from the resource key "PlatformName." plus the
                    // prefix, for example "PlatformName.winxp". Save stores the prefix in
                    // lowercase.
                    p = new Platform(PatchResources.GetStringNoMessage("PlatformName." + s), s);
                    p.Save();
                }
                // not a null-op, make sure the text is up to date
                else if (p.Name.StartsWith("PlatformName."))
                {
                    // A stored name that still begins with "PlatformName." is replaced only when
                    // the lookup now yields text that does not begin with that key prefix.
                    string test = PatchResources.GetStringNoMessage("PlatformName." + s);
                    if (!test.StartsWith("PlatformName."))
                    {
                        p.Name = test;
                        p.Save();
                    }
                }

            }
        }
	}
}
