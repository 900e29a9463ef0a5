/*
 * Turns patch rows from the database into XML-serializable descriptions that a client uses to
 * fetch and apply a patch. GetCompliancePatches queries rows and hands them to GetPatches, which
 * builds one instance per row through the DataRow constructor and drops case-mismatched and
 * repeated filenames; on Oracle, GetPatches fills in commands from a second query run by
 * ReGetPatchTableForOracle. Download paths are built from a patches URL that is cached in static
 * state shared by all instances, refreshed at most every two minutes, and falls back to an address
 * built from the core server name. NewEmpty and CreateDummy produce placeholder entries marked by
 * a leading asterisk in the filename.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml.Serialization;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
/// Express patch format
/// </summary>
public class WebPatch
{
    /// <summary>
    /// Set by the CoreName setter and cleared by GetPatchesURL. While it is set, the next URL
    /// refresh builds the address from the core name even when a PatchesURL setting exists.
    /// </summary>
    protected static bool coreNameChanged = false;
    private static string _corename = null;
    /// <summary>
    /// If set, ensures that request for Patches URL will use this
    /// instead of what is in the database.  Useful for debugging
    /// </summary>
    public static string overridePatchesUrl = null;
    /// <summary>
    /// The cached patches URL and the time it was last read are both static, so every instance
    /// shares one cache.
    /// </summary>
    private static string _patchesURL = null;
    private static DateTime _lastUpdateTime = DateTime.MinValue;

    /// <summary>
    /// Holds null rather than an empty array when there are no commands, so the serializer leaves
    /// the element out.
    /// </summary>
    public WebPatchCommand[] Commands;
    public string UniqueFilename;
    /// <summary>
    /// The bare filename and the Patch column value are private so they are not serialized;
    /// UniqueFilenameCaseDiffers compares the two.
    /// </summary>
    private string uniqueFilenameNoPath;
    private string patch;
    public string Hash;

    /// <summary>
    /// Fields marked XmlIgnore stay available to server code but are left out of the XML.
    /// </summary>
    [XmlIgnore]
    public string Vendor;

    [XmlIgnore]
    public string Lang;

    public string Title;

    [XmlIgnore]
    public int ID;

    [XmlIgnore]
    public string Vul_ID;

    private ArrayList _customVariables = null;

    /// <summary>
    /// Set/Get custom variables
    /// </summary>
    [XmlArrayItem("CV", typeof(CustomVariableXML))]
    [XmlArray("CustVars")]
    public ArrayList CustomVariables
    {
        get { return _customVariables; }
        // An empty list is stored as null so no empty CustVars element is written. Each remaining
        // item is cast to CustomVariableXML, so the list must hold only that type.
        set 
        { 
            _customVariables = value; 
            if (_customVariables != null)
            {
                if (_customVariables.Count == 0)
                    _customVariables = null;
                else
                {
                    foreach (CustomVariableXML cv in _customVariables)
                    {
                        cv.MakeLean();
                    }
                }
            }
        }
    }

    private List<AdditionalFile> _additionalFiles = null;
    public List<AdditionalFile> AdditionalFiles
    {
        get { return _additionalFiles; }
        // Follows the same rule as CustomVariables: an empty list becomes null so the element is
        // omitted.
        set
        {
            _additionalFiles = value;
            if (_additionalFiles != null && _additionalFiles.Count == 0)
                _additionalFiles = null;
        }
    }

    /// <summary>
    /// Get the core server name
    /// </summary>
    public static string CoreName
    {
        get
        {
            // The name is fetched once on first use and then kept for the process; only the setter
            // replaces it.
            if (_corename == null)
            {
                TaskApi taskApi = new TaskApi();
                taskApi.GetCoreServerName(out _corename);
            }
            return _corename;
        }
        set
        {
            // Setting the name does not touch the cached URL. The change appears at the next
            // refresh, up to two minutes later, and never while overridePatchesUrl is set.
            _corename = value;
            coreNameChanged = true;
        }
    }
    private static string GetPatchesURL()
    {
        // The override wins on every call and bypasses the timer. Otherwise the setting is re-read
        // when nothing is cached or more than two minutes have passed: a call 90 seconds after the
        // last read returns the cached value, while one at 121 seconds reads the setting again.
        if (overridePatchesUrl != null)
        {
            _patchesURL = overridePatchesUrl;
        }
        else if (_patchesURL == null || DateTime.Now - _lastUpdateTime > new TimeSpan(0, 0, 2, 0))
        {
            _lastUpdateTime = DateTime.Now;
            _patchesURL = PatchSettings.GetStringValue("PatchesURL");
            // This is rare case - only if PatchesURL is unset
            if ((_patchesURL == null) || coreNameChanged)
            {
                // Clearing the flag means the following refresh goes back to the stored setting if
                // one exists.
                coreNameChanged = false;
                _patchesURL = String.Format("http://{0}/LDLogon/Patch/", CoreName);
            }
        }
                
        return _patchesURL;
    }
    private string PatchesURL
    {
        get
        {
            return GetPatchesURL();
        }
    }

    /// <summary>
    /// See enum VulnerabilityVulInfo.Types
    /// </summary>
    public int Type = -1;

    /// <summary>
    /// ctor
    /// </summary>
    public WebPatch()
    {
        
    }

    /// <summary>
    /// Returns null, not an empty array, for a null or empty list. Each element is cast to
    /// PatchCommand, so any other type in the list throws InvalidCastException.
    /// </summary>
    public static WebPatchCommand[] GetWebPatchCommandsFromPatchCommands( ArrayList commands )
    {
        WebPatchCommand[] webpatchCommands = null;
        if (null != commands && commands.Count > 0)
        {
            webpatchCommands = new WebPatchCommand[commands.Count];
            int index=0;
            foreach(PatchCommand pc in commands)
            {
                webpatchCommands[index++] = new WebPatchCommand(pc);
            }
        }
        return webpatchCommands;
    }
    /// <summary>
    /// CommandsToGet enum
    /// </summary>
    public enum CommandsToGet 
    { 
        /// <summary>
        /// DontGetCommands leaves Commands, CustomVariables and AdditionalFiles unset, and
        /// UniqueFilename and Hash are kept.
        /// </summary>
        DontGetCommands, 
        InstallCommands, 
        UninstallCommands,
        // 093's names.
        InstallOnly = InstallCommands,
        UninstallOnly = UninstallCommands
    }

    /// <summary>
    /// Creates a WebPatch from a DataRow of PatchLog table
    /// </summary>
    /// <param name="row">The row from the table</param>
    /// <param name="commandsToGet">Whether to get the Install commands, Uninstall commands, or neither </param>
    public WebPatch(DataRow row, CommandsToGet commandsToGet)
    {
	RowHelper rh = new RowHelper(row);
        // Any exception, including one from a missing column, is logged and swallowed, so the
        // caller gets an object filled only up to the failing step.
        try
        {
            if (row == null)
                return;

            // pull from table
            Type = Convert.ToInt32(row["Type"]);
            // Get rid of empty strings.  We don't want to write "" in elements in xml - schema doesn't like it
            Title = rh.GetString("Title");
            Vul_ID = rh.GetString("Vul_ID");
            Vendor = rh.GetString("Vendor");
            Lang = rh.GetString("Lang");

            // A row with no title shows its Vul_ID instead.
            if (string.IsNullOrEmpty(Title))
                Title = this.Vul_ID;

            //
            // For OOB scans, we don't have all this info, so just supply the filename
            //
            uniqueFilenameNoPath = rh.GetString("UniqueFilename");
            patch = rh.GetString("Patch");

            // OOB rows carry only the bare filename. All other rows get a full path built by
            // Patch.BuildFullPath from the patches URL, Lang, Vendor and the bare name.
            if (Type == (int)VulnerabilityCacheEntry.Types.eOOB)
            {
                UniqueFilename = uniqueFilenameNoPath;
            }
            else
            {
                UniqueFilename = Patch.BuildFullPath(PatchesURL, Lang, Vendor, uniqueFilenameNoPath, PatchSources.Sources.GroupPatchesByLangVendor);
            }

            ID = rh.GetInt("Patch_Idn");
            Hash = rh.GetString("Hash");

            // Get the commands from the blob
            if (commandsToGet != CommandsToGet.DontGetCommands)
            {
                // Commands, custom variables and extra files come from the row's blob, so the row
                // must carry the Commands column.
                Patch p = new Patch();
                p.GetBlobDataFromRow(row);

                Commands = GetWebPatchCommandsFromPatchCommands(commandsToGet == CommandsToGet.InstallCommands ? p.Commands : p.UninstallInfo.Commands);
                CustomVariables = p.CustomVariables;
                this.AdditionalFiles = p.AdditionalFiles;
                // An uninstall that does not need the original patch has no file to download, so
                // filename and hash are cleared; null fields are left out of the XML.
                if (commandsToGet == CommandsToGet.UninstallCommands && !p.UninstallInfo.requiresOriginalPatch)
                {
                    UniqueFilename = null;
                    Hash = null;
                }

            }

        }
        catch (System.Exception e)
        {
            RollingLog.Log("WebPatch constructor failed: " + e.ToString());
        }
    }

    /// <summary>
    /// Joins the Patch_Idn values into a comma list for an SQL IN clause: rows with IDs 12, 15 and
    /// 20 give "12,15,20". A null table gives an empty string.
    /// </summary>
    protected static string CreateInClauseWithPatchIDs(DataTable patches)
    {
        string patchIDs = "";
        if (patches == null)
            return patchIDs;
        
        foreach (DataRow patchrow in patches.Rows)
	    {
            patchIDs += patchrow["Patch_Idn"].ToString() + ",";
        }
        // The loop leaves a comma after the last ID, and TrimEnd removes it.
        patchIDs = patchIDs.TrimEnd(new char[]{','});
        return patchIDs;
    }

    /// <summary>
    /// Oracle enforces the 64K limit.  Re-get the patches here.  Warning:
    ///  this could be pretty slow for a large number of patches
    /// </summary>
    /// <param name="patches">List of patches</param>
    /// <returns>Dictionary of patches: ID, Patch.  Returns null on error</returns>
    public static Hashtable ReGetPatchTableForOracle(DataTable patches, CommandsToGet commandsToGet)
    {
        // Returns null for a null or empty table or a failed query, and GetPatches treats null as
        // "no lookup". The method opens its own connection, which the using block disposes.
        if (patches == null || patches.Rows.Count == 0)
            return null;
        using (CyviViaDatabase db = DB.GetFresh())
        {
            string inClause = CreateInClauseWithPatchIDs(patches);

            string query = string.Format(
                    "SELECT p.Patch_Idn, p.Commands FROM Patch p WHERE p.Patch_Idn in ({0})"
                    , inClause);

            DataTable patchTable = db.ExecuteDataTable(query);
            if (patchTable == null)
                return null;

            // Int patch IDs map to Patch objects. For uninstalls, a second string key holds the
            // requiresOriginalPatch bool, so ID 42 also gets the key "42_requiresOriginalPatch".
            // Only the first row for each ID is used.
            Hashtable ht = new Hashtable();

            foreach (DataRow row in patchTable.Rows)
            {
                Patch p = new Patch();
                int patchID = Convert.ToInt32(row["Patch_Idn"]);
                if (!ht.ContainsKey(patchID))
                {
                    p.GetBlobDataFromRow(row);
                    ht[patchID] = p;

                    //if we are uninstalling and the patch doesn't require the uninstallpatch('original'),
                    //this will get cleared if we need it.  otherwise, we also need
                    //this bool so IDAL4.GlobalForwarder can send an okay.  sb177493.
                    if (commandsToGet == CommandsToGet.UninstallCommands && null != p.UninstallInfo)
                        ht[patchID + "_requiresOriginalPatch"] = p.UninstallInfo.requiresOriginalPatch;

                }
            }

            return ht;
        }
    }

    /// <summary>
    /// True only when both names exist and match ignoring case but not exactly, such as "KB1.exe"
    /// against "kb1.exe"; GetPatches skips such rows.
    /// </summary>
    private bool UniqueFilenameCaseDiffers
    {
        get
        {
            if (uniqueFilenameNoPath == null || patch == null)
                return false;
            
            if (uniqueFilenameNoPath == patch )
                return false;
            
            if (uniqueFilenameNoPath.ToLower() != patch.ToLower())
                return false;
            
            return true;
        }
    }

    public static List<WebPatch> GetPatches(DataTable tablePatches, CommandsToGet commandsToGet)
    {
        // SB 47781 - if we are Oracle, we need to get the commands separately
        bool isOracle = false;                    
        // Stays an empty table on non-Oracle databases, so the lookup below never matches. It
        // becomes null when ReGetPatchTableForOracle returns null.
        Hashtable htOracleCommands = new Hashtable();

        try
        {
            CyviViaDatabase db = DB.db;
            isOracle = db.IsOracle;
            // On Oracle the blob is read by a separate query, so each row is built with
            // DontGetCommands and its commands are attached from htOracleCommands below.
            if (isOracle)
            {
                htOracleCommands = ReGetPatchTableForOracle(tablePatches, commandsToGet);
            }                  

        }
        catch (System.Exception e)
        {
            RollingLog.Log("GetPatches failed to get Oracle info: " + e.Message);
            // Returns null, not an empty list, when the database or the Oracle lookup throws.
            return null;
        }


        // this takes care of a case in fixing package presentation, 38096
        Hashtable pachTable = new Hashtable();

        List<WebPatch> retVal = new List<WebPatch>();
        foreach (DataRow row in tablePatches.Rows)
        {
            WebPatch webPatch = new WebPatch(row, isOracle ? WebPatch.CommandsToGet.DontGetCommands : commandsToGet);
            if (webPatch.UniqueFilenameCaseDiffers)
            {
                 continue;
            }
            if (webPatch.UniqueFilename != null)
            {
                if (pachTable.ContainsKey(webPatch.UniqueFilename))
                    continue;
                pachTable[webPatch.UniqueFilename] = 1;
            }


            // Mirrors the blob handling in the constructor. Rows whose ID is absent from the
            // lookup keep no commands.
            if (htOracleCommands != null && htOracleCommands.ContainsKey(webPatch.ID))
            {
                Patch p = htOracleCommands[webPatch.ID] as Patch;

                webPatch.Commands = GetWebPatchCommandsFromPatchCommands(commandsToGet == CommandsToGet.InstallCommands ? p.Commands : p.UninstallInfo.Commands);
                webPatch.CustomVariables = p.CustomVariables;
                webPatch.AdditionalFiles = p.AdditionalFiles;
                if (commandsToGet == CommandsToGet.UninstallCommands)
                {
                    // As in the constructor, filename and hash are cleared unless the uninstall
                    // needs the original patch.
                    if (p.UninstallInfo == null || !p.UninstallInfo.requiresOriginalPatch)
                    {
                        webPatch.UniqueFilename = null;
                        webPatch.Hash = null;
                    }
                }
            }

            retVal.Add(webPatch);
        }

        return retVal;
    }

    /// <summary>
    /// Get a list of WebPatch from select vulnerable
    /// </summary>
    /// <returns></returns>
    public static List<WebPatch> GetCompliancePatches()
    {
        // Selects patches not marked Ignore whose vulnerability has Compliance above zero, oldest
        // publish date first, so the earliest-published row survives filename deduplication in
        // GetPatches.
        try
        {
            CyviViaDatabase db = DB.db;
            DataTable tablePatches = null;

            // They may not want us to complain if no patch found.  Add a column to the Vulnerability table: "Compliance"
            string query = @"SELECT p.UniqueFilename, p.Hash, p.Commands, p.Patch_Idn, v.Vendor, v.Lang, v.Type, v.Title, v.Vul_ID from Vulnerability v, Patch p WHERE 
											p.Vulnerability_Idn = v.Vulnerability_Idn AND
											p.Ignore = 0 AND
											v.Compliance > 0
											ORDER BY v.PublishDate";

            tablePatches = db.ExecuteDataTable(query);

            // A null result from GetPatches is passed on unchanged. Any exception thrown there
            // lands in the catch below, which also returns null.
            return GetPatches(tablePatches, WebPatch.CommandsToGet.InstallCommands);
        }
        catch (System.Exception e)
        {
            RollingLog.Log("Failed to GetCompliancePatches : {0}", e.ToString());
            return null;
        }
    }

    /// <summary>
    /// Return an empty WebPatch
    /// </summary>
    /// <returns></returns>
    public static WebPatch NewEmpty()
    {
        // Filename and hash are empty strings rather than null, so unlike cleared uninstall
        // entries both elements are still written.
        WebPatch wp = new WebPatch();
        wp.Commands = null;
        wp.UniqueFilename = "";
        wp.Hash = "";
        return wp;
    }
    /// <summary>
    /// Builds a placeholder for a vulnerability with no usable patch. Type always carries the
    /// NotInstalledOnMachine flag, ORed onto the entry's own type when there is one. The filename
    /// is "*" followed by the Vul_ID, or "*" alone when no entry is given.
    /// </summary>
    public static WebPatch CreateDummy(VulnerabilityCacheEntry ve)
    {
        WebPatch wp = NewEmpty();
        if (ve == null)
        {
            wp.Title = PatchResources.GetString("DummyPatchTitle.NoneScannedYet");
            wp.Type = (int)VulnerabilityCacheEntry.Vuln_Flags.NotInstalledOnMachine;
            wp.UniqueFilename = "*";
        }
        else if (ve.Type >= VulnerabilityCacheEntry.Types.eInstalledInfo )
        {
            wp.Title = string.Format(PatchResources.GetString("DummyPatchTitle.NotFound"), ve.Vul_ID);
            wp.Type = (int)ve.Type | (int)VulnerabilityCacheEntry.Vuln_Flags.NotInstalledOnMachine;
            wp.UniqueFilename = "*" + ve.Vul_ID;
        }
        else
        {
            wp.Title = string.Format(PatchResources.GetString("DummyPatchTitle.NotScannedYet"), ve.Vul_ID, ve.Lang);
            wp.Type = (int)ve.Type | (int)VulnerabilityCacheEntry.Vuln_Flags.NotInstalledOnMachine;
            wp.UniqueFilename = "*" + ve.Vul_ID;

        }

        // This is the name we'll display to the user
        wp.patch = wp.Title;

        return wp;
    }
	}

}
