/*
 * Keeps a hierarchy of device groups in the DEVICEGROUPINFO table and mirrors it into a TreeView.
 * Each group ID is a string of three-digit segments, and a child's ID is its parent's ID plus one
 * more segment. Loading reads every group under the root prefix, builds the tree level by level,
 * and deletes rows that are duplicates or have no parent. Lookups, renames and deletions then work
 * from the selected node's tag. Device rows from UNMANAGEDNODES are fetched by joining to their
 * group, converted into objects in dgList, and announced through dboperoverEvent. Scan settings
 * are serialized into named task configurations under a registered snap-in, scheduled tasks are
 * created from them, and a list-view column order is kept in the registry.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Data;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Collections;
using System.Resources;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;

namespace _DiscDll
{
	/// <summary>
	/// Instances carry state between calls. selTn, unmanagedapi, unmanagednodes_data and
	/// TargetGroup must be set by the caller before the methods that read them. dgList, myDataTable
	/// and FindResultTable are overwritten by most queries, so their contents reflect only the most
	/// recent call.
	/// </summary>
	public class DeviceGroupInfo
	{
        /// <summary>
        /// Fetches the shared database object on every access. A null result is logged but still
        /// returned, so the calling method's own exception handling is what absorbs the failure.
        /// </summary>
        private CyviViaDatabase _database
        {
            get 
            {
                if (null == CyviViaDatabase.Get())
                {
                    RollingLog.Log("null == CyviVia.ManagementSuite.Database.CyviViaDatabase.Get()!");
                }
                return CyviViaDatabase.Get(); 
            }
        }

        /// <summary>
        /// Maps both null and empty strings to null and returns any non-empty string unchanged.
        /// </summary>
        private string IsValidData(string s)
        {
            if (s != null && s.Length>0)
            {
                return s;
            }
            else
            {
                return null;
            }
        }

        //variable
        private string _sLastException = null;

        /// <summary>
        /// Result codes returned by ModifyTaskConfiguration; CFGOPER_NOERR, which is 0, marks
        /// success there.
        /// </summary>
        private int CLIRECEXE_NOEXIST = 1;
        private int CFGINI_NOEXIST = 2;
        private int CFGINI_NAME_EXIST = 3;
        private int CGFINI_OTHERERR = 4;

 
        /* default info */
        private int CFGOPER_NOERR = 0;
        /// <summary>
        /// Insert column names for AddRecorder; their order must match the order of the values it
        /// builds: name, ID, comment, mask.
        /// </summary>
        private string[] TBCOLUMN;

        //groupmask
        public int lastSelectedGroupMask;

        /// <summary>
        /// Six-character IDs of fixed second-level groups under the UNMANAGED root.
        /// GetNodeImageIndex compares them by exact match or prefix, and OTHERID is exempted from
        /// deletion during tree loading.
        /// </summary>
        private string COMPID = "000000";
        private string PRNTID = "000001";
        private string NETGEAR = "000002";
        private string OTHERID = "000003";
        private string IPMIID = "000004";
        private string CMMID = "000005";
        private string AMTID = "000006";
        private string VHID = "000008";
        private string WAPID = "000009";

        /// <summary>
        /// Root group ID. As a LIKE prefix it matches every group ID, since all of them begin with
        /// it.
        /// </summary>
        private string UNMANAGED = "000";

        private string DEVICEGROUPINFO_TBNAME = "DEVICEGROUPINFO";
        private string MYSELECTSQL = "";
        private string UDD_EXE_NAME = "Unmanaged Device Discovery";
        private string CRECONCILIATION_JOB = "CReconciliation.exe";
        private string NO_TARGETS = "NO TARGETS";
        //the size of char
        public int GROUPNAMELEN = 255;
        public int GROUPIDLEN = 255;
        public int COMMENTLEN = 255;

        //DEVICEGROUPINFO_DATA
        public DEVICEGROUPINFO_DATA devicegroupinfo_data = new DEVICEGROUPINFO_DATA();
        public DEVICEGROUPINFO_DATA devicegroupinfoData = new DEVICEGROUPINFO_DATA();
        //DataTable
        public DataTable myDataTable = null;
        private DataTable FindResultTable = null;

        //treeview
        public TreeView myTreeView = null;

        /// <summary>
        /// Shared result list whose element type depends on the last method that filled it:
        /// DEVICEGROUPINFO_DATA after GetRowsFromDeviceGroup, UNMANAGEDNODES_DATA after
        /// GetRowsFromUnmanagedTable, and tag strings after GoThrougnTree. Readers must know which
        /// call ran last.
        /// </summary>
        public ArrayList dgList = new ArrayList();
        /// <summary>
        /// Filled in step with dgList by GoThrougnTree, holding at each index the TreeNode whose
        /// tag sits at the same index in dgList.
        /// </summary>
        public ArrayList dgNodeList = new ArrayList();

        public DGOPER_CONDITIONS dgoper;

        public DBOPER dboper;

        /// <summary>
        /// Depth is the number of three-character ID segments, so the root ID, with one segment, is
        /// depth 1.
        /// </summary>
        private int ROOTDEPTH = 1;
        /// <summary>
        /// GetRdmINT yields child segments in the range 11 to 999. The modulo keeps the value below
        /// MAX_CHILDNUM, and the loop rejects anything up to MIN_CHILDID.
        /// </summary>
        private int MAX_CHILDNUM = 1000;
        private int MIN_CHILDID = 10;


        //record selected tree node
        public TreeNode selTn = null;
        /// <summary>
        /// Passed to unmanagedapi as destGroup by DelSubTree and DelAllTree.
        /// </summary>
        public string TargetGroup = null;

        public DBOperOverEventHandler dboperoverEvent;

        /// <summary>
        /// Must be assigned before DelSubTree or DelAllTree. When it is null, those methods' catch
        /// blocks absorb the failure and they still return true.
        /// </summary>
        public UnManagedNodesApi unmanagedapi = null;
        public UNMANAGEDNODES_DATA unmanagednodes_data = null;

        public SEL_MODE sel_mode;

        /// <summary>
        /// Together these name the registry value under HKEY_LOCAL_MACHINE that Read and Write use
        /// for the list-view column order.
        /// </summary>
        private string rootKey = @"Software\CyviVia\ManagementSuite";
        private string subKey = @"\UDD";
        private string UDDVALUENAME = "LISTVIEW-COL-ORDER";

        /// <summary>
        /// autopoll
        /// </summary>
        /// <param name="tv"></param>
        public DeviceGroupInfo(TreeView tv)
		{
            // Every tree method below reads nodes from, or adds nodes to, this same control.
            myTreeView = tv;


            // Builds a comma-separated list of four DEVICEGROUPINFO columns into MYSELECTSQL.
            MYSELECTSQL += " DeviceGroupInfo_IDN, ";
            MYSELECTSQL += " GROUPNAME, ";
            MYSELECTSQL += " GROUPID, ";
            MYSELECTSQL += " DeviceGroupComment ";

            TBCOLUMN = new string[4]{"GROUPNAME","GROUPID","DeviceGroupComment","DEVICEGROUPINFO_MASK"};

		}

        /// <summary>
        /// modify group name
        /// </summary>
        /// <param name="tn"></param>
        public bool ModifyGroupName(TreeNode tn)
        {
            // The node's tag is taken as the group ID and its current text as the new name, so the
            // node must already show the edited name when this runs.
            DEVICEGROUPINFO_DATA dgInfo = new DEVICEGROUPINFO_DATA();
            dgInfo.szGROUPID = (string)tn.Tag;
            dgInfo.szGROUPNAME = tn.Text;


            try
            {
                //update devicegroupinfo set groupname = dgInfo.szGROUPNAME where groupid = dgInfo.szGROUPID 
                string sqlValue = string.Format("UPDATE DEVICEGROUPINFO SET GROUPNAME = ? WHERE (GROUPID = ?)");
                // The UPDATE runs through the data-table call with positional parameters in the
                // order name then ID. Any exception yields false, while an ID that matches no row
                // still returns true.
                _database.ExecuteDataTableP(sqlValue, new object[2] { dgInfo.szGROUPNAME, dgInfo.szGROUPID});
                return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// get one group information from table
        /// </summary>
        /// <param name="tn">the node info</param>
        /// <returns></returns>
        public bool GetMachineByGroup(TreeNode tn)
        {
            // Resolves the tree tag to the numeric DeviceGroupInfo_IDN. This call also overwrites
            // myDataTable and lastSelectedGroupMask, and yields -1 when no row matches; that -1 is
            // passed on to the query unchanged.
            int id = GroupExistGroupIDInTable((string)tn.Tag);

            ArrayList parameters = new ArrayList();
            // Builds the DEVICEGROUPINFO to UNMANAGEDNODES join restricted to that IDN, with the
            // IDN as its only parameter.
            string sqlValue = BuildSQL(id, ref parameters);
			if (string.IsNullOrEmpty(sqlValue))
            {
                return false;
            }

            // myDataTable is replaced a second time, now with device rows, before they are
            // converted into dgList.
            myDataTable = _database.ExecuteDataTableParameters(sqlValue, parameters);

            return GetRowsFromUnmanagedTable(myDataTable);
        }

        /// <summary>
        /// get search result by conditions
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool GetRowsFromUnmanagedTable(DataTable table)
        {
            try
            {
                UNMANAGEDNODES_DATA unmanagedData = null;
                // dgList is cleared before filling. A null table, whose exception is caught below,
                // or a table with no convertible rows leaves it empty and returns false.
                dgList.Clear();
                bool bRet = false;
                foreach(DataRow row in table.Rows)
                {
                    bRet = GetDataFromRow(row,out unmanagedData);
                    if (bRet)
                    {
                        dgList.Add(unmanagedData);
                    }
                }
                return (dgList.Count>0);

            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Copies one joined row into a new UNMANAGEDNODES_DATA; GROUPNAME comes from the alias in
        /// the join and lands in szDeviceTypeName. An exception from any column is logged through
        /// ProcessException, leaves the partly filled object in the out parameter, and returns
        /// false, so GetRowsFromUnmanagedTable skips that row.
        /// </summary>
        private bool GetDataFromRow(DataRow row,out UNMANAGEDNODES_DATA unmanagedData)
        {
            unmanagedData = null;
            if (row == null)
            {
                return false;
            }
            try
            {
                unmanagedData = new UNMANAGEDNODES_DATA();

                unmanagedData.id = Util.RowIntHelper(row, "unmanagednodes_IDN");

                unmanagedData.szDeviceTypeName = Util.RowStringHelper(row, "GROUPNAME");

                unmanagedData.szNodename = Util.RowStringHelper(row, "Nodename");

                unmanagedData.szIPAddress = Util.RowStringHelper(row, "IPAddress");

                unmanagedData.szPhysAddress = Util.RowStringHelper(row, "PhysAddress");

                unmanagedData.DeviceGroupInfo_IDN = Util.RowIntHelper(row, "DeviceGroupInfo_IDN");

                unmanagedData.szSubnetmask = Util.RowStringHelper(row, "Subnetmask");

                unmanagedData.szCBAPresent = Util.RowStringHelper(row, "CBAPresent");

                unmanagedData.szCurrentUser = Util.RowStringHelper(row, "CurrentUser");

                unmanagedData.szWorkGroup = Util.RowStringHelper(row, "WorkGroup");

                unmanagedData.szOSName = Util.RowStringHelper(row, "OSName");

                unmanagedData.iFirstScanTime = Util.RowTimeHelper(row, "FirstScanTime");

                unmanagedData.iLastScanTime = Util.RowTimeHelper(row, "LastScanTime");

                unmanagedData.iNumberofscan = Util.RowIntHelper(row, "Numberofscan");

                unmanagedData.bAmtEnabled = Util.RowBoolHelper(row, "AMT");

                unmanagedData.bArpDiscovered = Util.RowBoolHelper(row, "ARPDISCOVERED");

                unmanagedData.bXddException = Util.RowBoolHelper(row, "XDDEXCEPTION");

                unmanagedData.bWAPDiscovered = Util.RowBoolHelper(row, "WAPDISCOVERED");

                unmanagedData.bWAPException = Util.RowBoolHelper(row, "WAPEXCEPTION");

                unmanagedData.iSignalStrength = Util.RowIntHelper(row, "SIGNALSTRENGTH");

                unmanagedData.szManufacturer = Util.RowStringHelper(row, "MANUFACTURER");

                unmanagedData.szEncryptionLevel = Util.RowStringHelper(row, "ENCRYPTIONLEVEL");

                unmanagedData.szIPMIGUID = Util.RowStringHelper(row, "IPMIGUID");

                return true;
            }
            catch(System.Exception exp)
            {
                ProcessException(exp);
            }
            return false;
        }

        public bool GetTreeNodeFromTable()
        {
            // Sets the shared devicegroupinfo_data filter to the root ID. Combined with LIKE,
            // BuildSQL turns it into a prefix match on '000%', which every group ID satisfies.
            devicegroupinfo_data.szGROUPID = UNMANAGED;
            //first : get all information from deviceinfogroup talbe
            if( !GetTableByConditons(devicegroupinfo_data,SEL_MODE.LIKE) )
            {
                return false;
            }

            //second: get recoders
            if(!GetRowsFromDeviceGroup(myDataTable))
            {
                return false;
            }

            //third: add to treeview
            if(dgList.Count<=0)
            {
                return false;
            }

            // Each step reads what the previous one left: myDataTable from the query, then dgList
            // from the conversion, which AddNodeToTreeviewFromTable consumes.
            return AddNodeToTreeviewFromTable();
        }

		/// <summary>
		/// Finds the group rows whose GROUPID equals groupid exactly and hands each one, wrapped as
		/// a TreeNode carrying ID and name, to RemoveAllFromUnmanagedTable to delete its devices.
		/// Returns false only when the SQL is empty, the table is null or no row converts; an
		/// exception is absorbed and still returns true. The group rows themselves stay in place,
		/// and callers delete them separately with DelTableByConditons.
		/// </summary>
		public bool DelSubtreenodeDeviceFromTable(string groupid)
        {
			try
			{
				DEVICEGROUPINFO_DATA deldginfoData = new DEVICEGROUPINFO_DATA();
				deldginfoData.szGROUPID = groupid;
				ArrayList parameters = new ArrayList();
				string sqlString = BuildSQL(deldginfoData,0,SEL_MODE.WHERE,ref parameters);
				if (sqlString == "")
				{
					return false;
				}

				DataTable dt = _database.ExecuteDataTableP(sqlString, parameters.ToArray());

				if (dt == null)
				{
					return false;
				}

                ArrayList groupList = new ArrayList();

                foreach (DataRow dr in dt.Rows)
                {
                    DEVICEGROUPINFO_DATA dgdata;
                    // This call resolves to the DEVICEGROUPINFO_DATA overload because of dgdata's
                    // declared type.
                    bool b = GetDataFromRow(dr, out dgdata);
                    if (b)
                    {
                        TreeNode tn = new TreeNode();
                        tn.Tag = dgdata.szGROUPID;
                        tn.Text = dgdata.szGROUPNAME;

                        groupList.Add(tn);
                    }
                }

                if (groupList.Count <= 0)
                {
                    return false;
                }

                RemoveAllFromUnmanagedTable(groupList);
            }
			catch
			{

			}
			return true;
        }

        /// <summary>
        /// remove unmanaged
        /// </summary>
        /// <param name="delList"></param>
        public void RemoveAllFromUnmanagedTable(ArrayList delList)
        {
            // A fresh UnManagedNodesApi is used rather than the unmanagedapi field, so the field's
            // settings are not touched. The list holds TreeNodes whose Tag is a group ID and whose
            // Text is a group name.
            UnManagedNodesApi _unmanagedapi = new UnManagedNodesApi();
            _unmanagedapi.groupList = delList;
            _unmanagedapi.dboper = DBOPER.DELETE;

            _unmanagedapi.RemoveUnmanagedNodesByGroup(_unmanagedapi.groupList);
        }

        /// <summary>
        /// get node depth
        /// </summary>
        /// <param name="dgData"></param>
        /// <returns></returns>
        public int GetNodeDepth(DEVICEGROUPINFO_DATA dgData)
        {
            // Depth is the count of three-character segments; for example, '000001042' has length
            // 9 and depth 3. A length not divisible by three gives -1, which never equals a tree
            // level, so that group ends up in the cleanup loop of AddNodeToTreeviewFromTable.
            int nodelen = -1;
            if (dgData.szGROUPID.Length % 3 != 0)
            {
                return nodelen;
            }

            nodelen = dgData.szGROUPID.Length / 3;
            return nodelen;
        }
        
        /// <summary>
        /// add subtreenode from table
        /// </summary>
        /// <returns></returns>
        public bool AddNodeToTreeviewFromTable()
        {
            // Builds the tree breadth-first. Each pass of the outer loop handles one depth,
            // starting at 1, and removes handled entries from dgList, so parents are always placed
            // before their children. The loop stops when dgList is empty or when a pass finds no
            // entry at the current depth.
            bool bHasNoChild = false;
            int depth = ROOTDEPTH;//ID depth
            while (true)
            {
                if (dgList.Count == 0 )
                {
                    break;
                }

                bHasNoChild = true;
                
                for (int i = 0 ;i < dgList.Count ;i ++ )
                {
                    DEVICEGROUPINFO_DATA dgInfo = (DEVICEGROUPINFO_DATA)dgList[i];
                    int groupdepth = GetNodeDepth(dgInfo);

                    //Only certain node
                    if ( groupdepth == depth )
                    {
                        bHasNoChild = false;

                        //the first information is root directory
                        if ( depth == ROOTDEPTH )
                        {
                            //Add to rootNode
                            TreeNode tn = new TreeNode(dgInfo.szGROUPNAME,0,0) ;
                            tn.Tag = dgInfo.szGROUPID;
                            myTreeView.Nodes.Add(tn);
                            
                            // The root pass places only the first depth-one entry: the decrement
                            // keeps the index in step, and the break ends the pass. Any further
                            // depth-one entries remain in dgList, are never matched again because
                            // depth moves on, and are deleted by the cleanup loop below.
                            dgList.RemoveAt(i--);
                            bHasNoChild = false;
                            break;
                        }

                        // An ID already in the tree is treated as a duplicate: its devices and row
                        // are deleted instead of a second node being added.
                        if(!bNodeExist(dgInfo.szGROUPID,SRCH_CON.ID))
                        {
                            // The parent ID is the ID minus its last segment; for example,
                            // '000001042' gives '000001'. Shallower levels were placed in earlier
                            // passes, so a missing parent here means the row is orphaned.
                            string parentid = dgInfo.szGROUPID.Substring(0,dgInfo.szGROUPID.Length-3);
                            TreeNode parentnode = GetNodeByConditions(parentid,SRCH_CON.ID);
                            if (parentnode != null)
                            {
                                int imgindex = GetNodeImageIndex(dgInfo.szGROUPID);
                                TreeNode tn = new TreeNode(dgInfo.szGROUPNAME,imgindex,imgindex);
                                tn.Tag = dgInfo.szGROUPID;
                                parentnode.Nodes.Add(tn);
                            }
                            else
                            {
                                //have no parent node  Del it
                                DEVICEGROUPINFO_DATA dginfo_data = new DEVICEGROUPINFO_DATA();
                                dginfo_data.szGROUPID = dgInfo.szGROUPID;
                                
                                try
                                {
                                    // OTHERID is never deleted here, though it is still dropped
                                    // from dgList below.
                                    if ( dgInfo.szGROUPID != OTHERID)
                                    {
                                        DelSubtreenodeDeviceFromTable(dgInfo.szGROUPID);
                                        DelTableByConditons(dginfo_data,SEL_MODE.WHERE);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else //exist,del
                        {
                            DEVICEGROUPINFO_DATA dginfo_data = new DEVICEGROUPINFO_DATA();
                            dginfo_data.szGROUPID = dgInfo.szGROUPID;

                            try
                            {
                                if ( dgInfo.szGROUPID != OTHERID)
                                {
                                    _database.ExecuteNonQueryP("DELETE FROM UNMANAGEDNODES WHERE DEVICEGROUPINFO_IDN = ?", new object[1]{dgInfo.id});
                                    _database.ExecuteNonQueryP("DELETE FROM " + DEVICEGROUPINFO_TBNAME + " WHERE DEVICEGROUPINFO_IDN = ?", new object[1]{dgInfo.id});
                                }
                            }
                            catch
                            {
                            }
                        }
                        // Every matched entry leaves dgList whether it was added or deleted, and i
                        // is stepped back so that the next entry, now at index i, is still
                        // examined.
                        dgList.RemoveAt(i--);
                    }
                }

                if (bHasNoChild)
                {
                    break;
                }

                depth++;
            }


            //remove the node which not has root
            try
            {
                // Whatever is left never matched a level: entries with an invalid ID length,
                // entries below a depth where a pass found nothing, and extra root entries. Their
                // devices and rows are deleted, except for OTHERID, and the list ends empty. An
                // exception stops the loop and leaves the remaining entries in dgList.
                while(dgList.Count>0)
                {
                    DEVICEGROUPINFO_DATA dgInfo = (DEVICEGROUPINFO_DATA)dgList[0];
                    DEVICEGROUPINFO_DATA dginfo_data = new DEVICEGROUPINFO_DATA();
                    dginfo_data.szGROUPID = dgInfo.szGROUPID;

                    if ( dgInfo.szGROUPID != OTHERID)
                    {
                        DelSubtreenodeDeviceFromTable(dgInfo.szGROUPID);
                        DelTableByConditons(dginfo_data,SEL_MODE.WHERE);
                    }
                    dgList.RemoveAt(0);
                }
            }
            catch
            {
            }

            // Success means the tree has at least one top-level node, which also counts nodes that
            // were present before this call.
            return (myTreeView.Nodes.Count>0);
        }

		/// <summary>
		/// Chooses an image index from the tag: exact matches of the fixed group IDs come first,
		/// then prefix matches for descendants, then a fallback by length. For example, '000001042'
		/// is not an exact match, starts with PRNTID and gets 7, while '000004042' matches no
		/// listed prefix and, being nine characters long, gets 8. The prefix checks need a tag of
		/// at least six characters; AddNodeToTreeviewFromTable calls this only for depth 2 and
		/// deeper.
		/// </summary>
		public int GetNodeImageIndex(string nodetag)
		{
			if (nodetag == this.COMPID)
			{
				return 1;
			}
			else if (nodetag == this.NETGEAR)
			{
				return 2;
			}
			else if (nodetag == this.PRNTID)
			{
				return 3;
			}
			else if (nodetag == this.OTHERID)
			{
				return 4;
			}	
			else if (nodetag == this.IPMIID)
			{
				return 10;
			}
			else if (nodetag == this.CMMID)
			{
				return 11;
			}
			else if (nodetag == this.WAPID)
			{
				return 13;
			}
			else if (nodetag == this.AMTID)
			{
				return 14;
			}
			else
			{
				int iret = -1;
				// IndexOf with start 0 and a count equal to the ID length searches only the tag's
				// first six characters, so a result of 0 means the tag begins with that ID.
				iret = nodetag.IndexOf(this.COMPID,0,this.COMPID.Length);
				if (iret == 0)
				{
					return 5;
				}
				iret = nodetag.IndexOf(this.NETGEAR,0,this.NETGEAR.Length);
				if (iret == 0 )
				{
					return 6;
				}
				iret = nodetag.IndexOf(this.PRNTID,0,this.PRNTID.Length);
				if (iret == 0 )
				{
					return 7;
				}

				iret = nodetag.IndexOf(this.OTHERID,0,this.OTHERID.Length);
				if (iret == 0 )
				{
					return 8;
				}

				iret = nodetag.IndexOf(this.VHID,0,this.VHID.Length);
				if (iret == 0 )
				{
					return 14;
				}

				iret = nodetag.IndexOf(this.WAPID,0,this.WAPID.Length);
				if (iret == 0 )
				{
					return 12;
				}

				// A six-character tag that matched nothing above is a second-level group and
				// shares OTHERID's image; deeper unmatched tags share the image of OTHERID's
				// descendants.
				if (nodetag.Length/3==2)
				{
					return 4;
				}
				return 8;
			}
		}


		/// <summary>
		/// Searches the whole tree depth-first: it checks the first top-level node itself, then
		/// delegates to the recursive overload. ID mode compares the tag, and any other mode
		/// compares the text. The first match in pre-order is returned, so with duplicate names the
		/// earliest node wins. Null means no match, an empty tree, or an exception.
		/// </summary>
		public TreeNode GetNodeByConditions(string filter,SRCH_CON con)
		{
			try
			{
				TreeNode tn = GetRootNode();
				if (tn == null)
				{
					return null;
				}

				if ( con == SRCH_CON.ID )
				{
					if ( (string)tn.Tag == filter)
					{
						return tn;
					}
				}
				else
				{
					if ( tn.Text == filter)
					{
						return tn;
					}
				}

				return GetNodeByCondintons(tn,filter,con);
			}
			catch
			{
            }
			return null;
		}

		/// <summary>
		/// Visits tn's first child and recurses into it, which also covers that child's siblings
		/// through the NextNode step, then checks tn's next sibling the same way. Every sibling
		/// adds one level of recursion, so stack depth grows with the number of siblings as well as
		/// with tree height.
		/// </summary>
		public TreeNode GetNodeByCondintons(TreeNode tn,string filter,SRCH_CON con)
		{
			TreeNode childtn = tn.FirstNode;
			if ( childtn != null)
			{
				if ( con == SRCH_CON.ID )
				{
					if ( (string)childtn.Tag == filter)
					{
						return childtn;
					}
				}
				else
				{
					if ( childtn.Text == filter)
					{
						return childtn;
					}
				}

				TreeNode find = GetNodeByCondintons(childtn,filter,con);
				if (find != null)
				{
					return find;
				}
			}

			childtn = tn.NextNode;
			if (childtn != null)
			{
				if ( con == SRCH_CON.ID )
				{
					if ( (string)childtn.Tag == filter)
					{
						return childtn;
					}
				}
				else
				{
					if ( childtn.Text == filter)
					{
						return childtn;
					}
				}

				TreeNode find = GetNodeByCondintons(childtn,filter,con);
				if (find != null)
				{
					return find;
				}
			}
			return null;
		}

        /// <summary>
        /// get next node id
        /// </summary>
        /// <param name="tn"></param>
        /// <returns></returns>
        public string GetNextChildNodeId(TreeNode tn)
        {
            // Picks a random segment not used by any direct child. The do-while restarts whenever
            // the inner loop breaks on a match, and exits only when the loop ran all the way to
            // limit. Each child's tag must end in three decimal digits, or the conversion throws
            // out of this method.
            string groupid = (string)tn.Tag;

            //get all child group id
            int limit = tn.Nodes.Count;
            int nRdm = 0;
            int i=0;
            do
            {
                nRdm = GetRdmINT();
                i=0;
                for(i=0 ;i<limit;i++)
                {
                    string val = (string)tn.Nodes[i].Tag;

					//only last 3 char
					val = val.Substring(val.Length-3,3);
                    int id = Convert.ToInt32(val,10);

                    if (nRdm == id)
                    {
                        break;
                    }
                }

            }while(i<limit);

            // Left-pads the number to three digits and appends it to the parent ID. For example,
            // 42 gives '42', the prefix '000' is cut to '0', making '042', and a parent of
            // '000001' yields '000001042'. Values are at most 999, so s1 never exceeds three
            // characters.
            string s1 = Convert.ToString(nRdm,10);
            string s2 = "000";
            s2 = s2.Substring(0,s2.Length-s1.Length);
            s2+=s1;

            string tag = (string)tn.Tag;
            tag+=s2;

            return tag;
        }

		public int GetRdmINT()
		{
			// A new generator is seeded from the current clock ticks on each call. The loop
			// redraws until the value exceeds MIN_CHILDID, so results lie between 11 and 999.
			Random rd = new Random((int)DateTime.Now.Ticks);
			int n = 0;
			do
			{
				n = rd.Next()%MAX_CHILDNUM;
			}while(n<=MIN_CHILDID);

			return n;
		}

        /// <summary>
        /// convert the exception to message
        /// </summary>
        /// <param name="exp"></param>
		protected void ProcessException(System.Exception exp)
		{
			// Logs the full exception text and keeps only its message in _sLastException,
			// replacing any earlier one.
			RollingLog.Log("Exception: {0}\n", exp.ToString());
			_sLastException = exp.Message;
		}

        /// <summary>
        /// get mask
        /// </summary>
        /// <returns></returns>
        public string GetNextDeviceGroupMask()
        {
            // Every new group row is inserted with the mask value '0'.
            return "0";
        }

        /// <summary>
        /// add one devicegroup info to table
        /// </summary>
        /// <param name="dgInfoData">DEVICEGROUPINFO_DATA</param>
        /// <returns></returns>
        public int AddRecorder(DEVICEGROUPINFO_DATA dgInfoData)
        {
            try
            {
                dgInfoData.RemoveMoreLong();
                //sql 
                string[] ColumnNamesEx = TBCOLUMN;
                
                object[] columnparams = new object[4]{dgInfoData.szGROUPNAME,
                                                    dgInfoData.szGROUPID,
                                                    dgInfoData.szCOMMENT,
                                                    this.GetNextDeviceGroupMask()};

                // Returns the value from ExecuteInsert, which UpdateRowData treats as success when
                // positive, or -1 after a logged exception. The values follow TBCOLUMN's order.
                return _database.ExecuteInsert(DEVICEGROUPINFO_TBNAME,ColumnNamesEx,columnparams);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
            }

            return -1;
        }

        /// <summary>
        /// remove all from devicegroupinfo 
        /// </summary>
        /// <returns></returns>
        public bool RemoveAll()
        {
            try
            {
                // Deletes every row of DEVICEGROUPINFO with no WHERE clause; device rows in
                // UNMANAGEDNODES are not touched here.
                string sqlDel = "DELETE FROM " + DEVICEGROUPINFO_TBNAME;
                _database.ExecuteNonQuery(sqlDel);
                return true;
            }
            catch (System.Exception exp)
            {
                ProcessException(exp);
            }
            return false;
        }

        /// <summary>
        /// Appends one comparison and pushes its parameter, keeping the two in the same order.
        /// WHERE mode tests equality. Every other mode uses LIKE with '%' appended, which is a
        /// prefix match, so GROUPID '000001' also matches descendants such as '000001042'.
        /// partialPhrase must end with a space because the operator is appended directly.
        /// </summary>
        protected string BuildPartialWhere(string partialPhrase, SEL_MODE mode, string replacement2, ref ArrayList parameters)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            
            if (mode == SEL_MODE.WHERE)
            {
                result.Append(partialPhrase + "= ? ");
                parameters.Add(replacement2);
            }
            else
            {
                result.Append(partialPhrase + "LIKE ? ");
                parameters.Add(replacement2 + "%");
            }
            return result.ToString();                       
        }

        /// <summary>
        /// True only when exactly one row has this exact GROUPID; zero rows, duplicate rows or any
        /// exception give false. Overwrites myDataTable.
        /// </summary>
        public bool GroupExistInTable(string groupid)
        {
            try
            {
                DEVICEGROUPINFO_DATA dginfodata = new DEVICEGROUPINFO_DATA();
                dginfodata.szGROUPID = groupid;
                ArrayList parameters = new ArrayList();
                string sqlString = BuildSQL(dginfodata,0,SEL_MODE.WHERE,ref parameters);

                myDataTable = _database.ExecuteDataTableP(sqlString, parameters.ToArray());
                if (myDataTable != null)
                {
                    return (myDataTable.Rows.Count == 1);
                }
            }
            catch
            {
 
            }
            return false;
        }


        /// <summary>
        /// Returns the DeviceGroupInfo_IDN of the first convertible row with this exact GROUPID and
        /// records it in lastSelectedGroupMask. Returns -1 when none is found or on exception,
        /// leaving lastSelectedGroupMask as it was. Overwrites myDataTable.
        /// </summary>
        public int GroupExistGroupIDInTable(string groupid)
        {
            try
            {
                DEVICEGROUPINFO_DATA dginfodata = new DEVICEGROUPINFO_DATA();
                dginfodata.szGROUPID = groupid;
                ArrayList parameters = new ArrayList();
                string sqlString = BuildSQL(dginfodata, 0, SEL_MODE.WHERE, ref parameters);
                myDataTable = _database.ExecuteDataTableP(sqlString, parameters.ToArray());
                if (myDataTable != null)
                {
                    foreach (DataRow row in myDataTable.Rows)
                    {
                        DEVICEGROUPINFO_DATA _dginfoData;
                        bool b = GetDataFromRow(row, out _dginfoData);
                        if (b)
                        {
                            this.lastSelectedGroupMask = _dginfoData.id;
                            return _dginfoData.id;
                        }
                    }
                }
            }
            catch
            {
            }
            return -1;
        }

        /// <summary>
        /// get tableinfo by condition
        /// </summary>
        /// <param name="dginfoData"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool GetTableByConditons(DEVICEGROUPINFO_DATA dginfoData,SEL_MODE mode)
        {
            try
            {
				ArrayList parameters = new ArrayList();
				string sqlString = BuildSQL(dginfoData,0,mode, ref parameters);
				//select
				if (sqlString == "")
				{
					return false;
				}
                // Leaves the rows in myDataTable. True means the query ran, not that any row came
                // back.
                myDataTable = _database.ExecuteDataTableP(sqlString,parameters.ToArray());
                return true;
            }
            catch (System.Exception exp)
            {
                ProcessException(exp);
            }
            return false;
        }

        /// <summary>
        /// del table by the condition
        /// </summary>
        /// <param name="dginfoData"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool DelTableByConditons(DEVICEGROUPINFO_DATA dginfoData,SEL_MODE mode)
        {
            try
            {
				ArrayList parameters = new ArrayList();
				// Code 1 makes BuildSQL emit DELETE with the same WHERE clause. WHERE mode
				// therefore removes one exact ID, and LIKE mode removes that ID and every ID that
				// starts with it.
				string sqlString = BuildSQL(dginfoData,1,mode, ref parameters);
				//delete 
				if (sqlString != "")
				{
					_database.ExecuteNonQueryP(sqlString,parameters.ToArray());
					return true;
				}
            }
            catch (System.Exception exp)
            {
                ProcessException(exp);
            }
            return false;
        }

        /// <summary>
        /// referrto UpdateRowById
        /// </summary>
        /// <param name="dginfoData"></param>
        /// <returns></returns>
        public bool UpdateRowData(DEVICEGROUPINFO_DATA dginfoData,DGOPER_CONDITIONS con)
        {
            // GROUPID mode works as an upsert keyed on the group ID. An existing row, with an IDN
            // above 0, is renamed through ModifyGroupName, which changes only GROUPNAME; otherwise
            // a row is inserted. Any other condition always inserts, even if the ID already
            // exists.
            dginfoData.RemoveMoreLong();

            try
            {
                if ( con == DGOPER_CONDITIONS.GROUPID ) //may be modify or add
                {
                    DEVICEGROUPINFO_DATA dginfoDataEx = new DEVICEGROUPINFO_DATA();
                    dginfoDataEx.szGROUPID = dginfoData.szGROUPID;
                    int id = GroupExistGroupIDInTable(dginfoData.szGROUPID);


                    if (id>0)//groupid exist ,need modify TreeNode
                    {
                        TreeNode tn = new TreeNode();
                        tn.Text = dginfoData.szGROUPNAME;
                        tn.Tag = dginfoData.szGROUPID;
                        bool bModifyRet = ModifyGroupName(tn);

                        return bModifyRet;
                    }
                    else//add
                    {
                        int ret = AddRecorder(dginfoData);
                        return (ret>0);
                    }
                }
                else
                {
                    int ret = AddRecorder(dginfoData);
                    return (ret>0);
                }
            }
            catch
            {
            }

            return false;
        }


        /// <summary>
        /// get rows from the table , and remove unamanged
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool GetRowsFromDeviceGroup(DataTable table)
        {
            try
            {
                DEVICEGROUPINFO_DATA _dginfoData = null;
                // dgList is cleared and refilled with DEVICEGROUPINFO_DATA. Unlike
                // GetRowsFromUnmanagedTable, this returns true even when nothing was added, so
                // GetTreeNodeFromTable checks the count itself.
                dgList.Clear();
                bool bRet = false;

                foreach(DataRow row in table.Rows)
                {
                    bRet = GetDataFromRow(row, out _dginfoData);
                    if (bRet)
                    {
						// Only a CMMID row with mask 32 is skipped; CMMID rows with any other mask
						// are kept.
						if ((_dginfoData.szGROUPID == CMMID)&&(_dginfoData.mask == 32))// take off CMM /WIAN
						{
                        
						}
						else
						{
							dgList.Add(_dginfoData);
						}
                    }
                } 
                return true;

            }
            catch
            {
            }

            return false;
            
        }

        /// <summary>
        /// Always hands back a new object, even on failure, so callers must check the return value.
        /// Text columns are trimmed. A missing column, or a value Convert cannot handle, makes it
        /// return false.
        /// </summary>
        private bool GetDataFromRow(DataRow row,out DEVICEGROUPINFO_DATA dginfoData)
        {
            dginfoData = new DEVICEGROUPINFO_DATA();

            if (row != null)
            {
                try
                {
                    dginfoData.id = Convert.ToInt32(row["devicegroupinfo_IDN"]);
                    dginfoData.mask = Convert.ToInt32(row["devicegroupinfo_mask"]);
                    dginfoData.szGROUPNAME = Convert.ToString(row["GROUPNAME"]).Trim();
                    dginfoData.szGROUPID = Convert.ToString(row["GROUPID"]).Trim();
                    dginfoData.szCOMMENT = Convert.ToString(row["DeviceGroupComment"]).Trim();
                    
                    return true;
                }
                catch
                {
                }
            }
            return false;
        }


		/// <summary>
		/// Top-level nodes have no parent, so the loop returns Nodes[0] on its first check. The
		/// result is the first top-level node, or null for an empty tree.
		/// </summary>
		public TreeNode GetRootNode()
		{
			try
			{
				if ( myTreeView.Nodes.Count>0 )
				{
					TreeNode curnode = myTreeView.Nodes[0];
					while(true)
					{
						TreeNode parent = curnode.Parent;
						if(parent == null)
						{
							return curnode;
						}
						curnode = parent;
					}	
				}	
			}
			catch
			{
			}

			return null;
		}

		//check for node exists , 0--ID 1--name
		public bool bNodeExist(string name,SRCH_CON con)
		{
			// Same walk as GetNodeByConditions, but it answers only whether a match exists. NAME
			// compares text, ID compares the tag, and any other SRCH_CON value matches nothing.
			try
			{
				TreeNode tn = GetRootNode();
				if (tn == null)
				{
					return false;
				}

				if ( con == SRCH_CON.NAME )
				{
					if ( tn.Text == name)
					{
						return true;
					}
				}
				else if ( con == SRCH_CON.ID )
				{
					if ( (string)tn.Tag == name)
					{
						return true;
					}
				}

				return bNodeExist(tn,name,con);
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Recurses over the first child and then the next sibling, like GetNodeByCondintons, so it
		/// also covers the siblings of the node it starts from.
		/// </summary>
		public bool bNodeExist(TreeNode tn,string name,SRCH_CON con)
		{
			try
			{
				TreeNode childtn = tn.FirstNode;
				if ( childtn != null)
				{
					if ( con == SRCH_CON.NAME )
					{
						if ( childtn.Text == name)
						{
							return true;
						}
					}
					else if ( con == SRCH_CON.ID )
					{
						if ( (string)childtn.Tag == name)
						{
							return true;
						}
					}

					if ( bNodeExist(childtn,name,con) )
					{
						return true;
					}
				}

				childtn = tn.NextNode;
				if (childtn != null)
				{
					if ( con == SRCH_CON.NAME )
					{
						if ( childtn.Text == name)
						{
							return true;
						}
					}
					else if ( con == SRCH_CON.ID )
					{
						if ( (string)childtn.Tag == name)
						{
							return true;
						}
					}

					if ( bNodeExist(childtn,name,con) )
					{
						return true;
					}
				}
			}
			catch
			{
			}
			return false;
		}

        /// <summary>
        /// go throug the tree (Wait fo modyfy),when user drop the node to a another
        /// </summary>
        public void GoThrougnTree()
        {
            // Rebuilds dgList and dgNodeList from scratch in pre-order, starting at the first
            // top-level node and including all top-level siblings.
            try
            {
                dgList.Clear();
                dgNodeList.Clear();

                TreeNode tn = GetRootNode();
                if (tn != null)
                {
                    GoThrougnTree(tn);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds tn, then its subtree through the first child, then its following siblings. A node
        /// whose Tag is not a string raises an exception that is absorbed here, ending that branch.
        /// </summary>
        public void GoThrougnTree(TreeNode tn)
        {
            try
            {
                dgList.Add((string)tn.Tag);
                dgNodeList.Add(tn);

                TreeNode childtn = tn.FirstNode;
                if ( childtn != null)
                {
                    GoThrougnTree(childtn);
                }

                childtn = tn.NextNode;
                if (childtn != null)
                {
                    GoThrougnTree(childtn);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds tn and its descendants but not tn's own later siblings, since it never follows
        /// tn.NextNode. The children are walked by the full overload, which does follow their
        /// siblings. The lists are not cleared first.
        /// </summary>
        public void GoThrougnTree_(TreeNode tn)
        {
            try
            {
                dgList.Add((string)tn.Tag);
                dgNodeList.Add(tn);

                TreeNode childtn = tn.FirstNode;
                if ( childtn != null)
                {
                    GoThrougnTree(childtn);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises dboperoverEvent with an empty UNMANAGEDNODES_DATA; the results of the preceding
        /// query are in dgList, not in this argument.
        /// </summary>
        protected void FireDBOperOverEvent(UNMANAGEDNODES_DATA unmanaged)
		{
            if (null != dboperoverEvent)
            {
                dboperoverEvent(this, EventArgs.Empty,unmanaged);
            }
		}

        /// <summary>
        /// get macine
        /// </summary>
        public void GetMachine()
        {
            try
            {
                // The event fires only when the selected group has at least one device. With no
                // devices, or with selTn unset, listeners are not notified.
                dgList.Clear();
                //get machine according to groupinfo table
                if (GetMachineByGroup(selTn))
                {
                    UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();

                    FireDBOperOverEvent(unmanaged);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// modify the groupname
        /// </summary>
        public void ModifyGroupName()
        {
            try
            {
                // Renames the group from selTn's text, reloads its devices into dgList, then
                // notifies listeners. The event fires after a successful rename even if the reload
                // found no devices.
                dgList.Clear();
                if (ModifyGroupName(selTn))
                {
                    GetMachineByGroup(selTn);

                    UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();

                    FireDBOperOverEvent(unmanaged);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hands the current dgList to unmanagedapi with the DELETECHILDTREE operation and
        /// TargetGroup as destination. It then deletes the selected group and every descendant row,
        /// since GROUPID LIKE tag% covers all IDs built on that prefix. Returns true in every case,
        /// including failures.
        /// </summary>
        public bool DelSubTree()
        {
            try
            {
                DEVICEGROUPINFO_DATA dginfo = new DEVICEGROUPINFO_DATA();
                dginfo.szGROUPID = (string) this.selTn.Tag;

                unmanagedapi.dboper = DBOPER.DELETECHILDTREE;
                unmanagedapi.destGroup = this.TargetGroup;

                unmanagedapi.ChangeType((ArrayList)this.dgList);

                DelTableByConditons(dginfo,SEL_MODE.LIKE);

                try
                {
                    UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                    this.FireDBOperOverEvent(unmanaged);
                }
                catch
                {
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Same sequence as DelSubTree but with the root ID, so the LIKE delete removes every group
        /// row.
        /// </summary>
        public bool DelAllTree()
        {
            try
            {
                DEVICEGROUPINFO_DATA dginfo = new DEVICEGROUPINFO_DATA();
                dginfo.szGROUPID = UNMANAGED;

                unmanagedapi.dboper = DBOPER.DELETECHILDTREE;
                unmanagedapi.destGroup = this.TargetGroup;

                unmanagedapi.ChangeType((ArrayList)this.dgList);

                DelTableByConditons(dginfo,SEL_MODE.LIKE);

                try
                {
                    UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                    this.FireDBOperOverEvent(unmanaged);
                }
                catch
                {
                }
            }
            catch
            {
            }

            return true;
        }


        /// <summary>
        /// Produces a case-insensitive comparison by upper-casing both the column and the value.
        /// For LIKE the value is wrapped in '%', giving a substring match; for example, column
        /// Nodename with 'ab' gives UPPER(UNMANAGEDNODES.Nodename) LIKE ? and the parameter '%AB%'.
        /// The test on selmode ignores case, and a null colvalue throws.
        /// </summary>
        public string UPPER(string strCol, string colvalue, string selmode, ref ArrayList parameters)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            result.AppendFormat("UPPER({0}) {1} ?", strCol,selmode);

            string strValue;
            if (selmode.ToUpper().Equals("LIKE"))
            {
                strValue = string.Format("%{0}%", colvalue.ToUpper());
            }
            else
            {
                strValue = colvalue.ToUpper();
            }
            parameters.Add(strValue);

            return result.ToString();
        }

        /// <summary>
        /// Joins one condition per non-null field with AND, in the order name, ID, comment, which
        /// is also the order of the parameters. dboper 0 selects all columns and 1 deletes. With
        /// only GROUPID '000001' set in WHERE mode, the result is SELECT * FROM DEVICEGROUPINFO
        /// WHERE DEVICEGROUPINFO.GROUPID = ? with one parameter.
        /// </summary>
        public string BuildSQL(DEVICEGROUPINFO_DATA dginfoData,int dboper,SEL_MODE mode
            ,ref ArrayList parameters)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            if(dginfoData.szGROUPNAME!=null)
            {
                builder.Append(this.BuildPartialWhere(" DEVICEGROUPINFO.GROUPNAME ",mode,dginfoData.szGROUPNAME, ref parameters));
            }
            if (dginfoData.szGROUPID != null)
            {
                if(builder.Length > 0)
                {
                    builder.Append(" AND ");
                }
                builder.Append(this.BuildPartialWhere("DEVICEGROUPINFO.GROUPID ",mode,dginfoData.szGROUPID, ref parameters));
            }
            if (dginfoData.szCOMMENT != null)
            {
                if(builder.Length > 0)
                {
                    builder.Append(" AND ");
                }
                builder.Append(this.BuildPartialWhere("DEVICEGROUPINFO.DeviceGroupComment ",mode,dginfoData.szCOMMENT, ref parameters));
            }

            System.Text.StringBuilder sqlsel = new System.Text.StringBuilder();

            if ( dboper == 0)
            {
                sqlsel.Append("SELECT *");
            }
            else if (dboper == 1)
            {
                sqlsel.Append("DELETE");
            }

            sqlsel.AppendFormat(" FROM {0} WHERE {1}", this.DEVICEGROUPINFO_TBNAME, builder.ToString());

            return sqlsel.ToString();
        }

        /// <summary>
        /// build select * from as the unmanaged devices
        /// </summary>
        /// <returns></returns>
        public string BuildSQL()
        {
			// Base join used by every device query. Callers append further conditions with AND,
			// and its GROUPNAME alias is what GetDataFromRow reads into szDeviceTypeName.
			return "SELECT DEVICEGROUPINFO.GROUPNAME AS GROUPNAME, UNMANAGEDNODES.* FROM DEVICEGROUPINFO, UNMANAGEDNODES WHERE UNMANAGEDNODES.DEVICEGROUPINFO_IDN = DEVICEGROUPINFO.DEVICEGROUPINFO_IDN";
        }

        public string BuildSQL(int groupid, ref ArrayList parameters)
        {
            // The group IDN becomes the first parameter, so any conditions appended later must add
            // their parameters after it.
            parameters.Add(groupid);
            return string.Format("{0} AND DEVICEGROUPINFO.DEVICEGROUPINFO_IDN = ?", BuildSQL());
        }

        /// <summary>
        /// find the result by conditions
        /// </summary>
        /// <param name="unManagedNodesData"></param>
        /// <param name="mode"></param>
        /// <returns>sql string which exexut queries</returns>
        public string BuildSQL(UNMANAGEDNODES_DATA unManagedNodesData, SEL_MODE mode, ref ArrayList parameters)
        {
            // MYMODE matches szNodename as a substring against nine columns joined with OR, adding
            // nine identical parameters in clause order. Any other mode uses only the first
            // non-empty field in the order shown; for example, an empty node name with IP '10.1'
            // gives UPPER(UNMANAGEDNODES.IPAddress) LIKE ? with '%10.1%'.
            System.Text.StringBuilder builder = new System.Text.StringBuilder(BuildSQL());
            System.Text.StringBuilder subbuilder = new System.Text.StringBuilder();

            //UNMANAGEDNODES_DATA settingData : will be get from input button or text

            if (mode == SEL_MODE.MYMODE)
            {
                subbuilder.Append(UPPER("UNMANAGEDNODES.Nodename", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("UNMANAGEDNODES.IPAddress", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("UNMANAGEDNODES.Subnetmask", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("UNMANAGEDNODES.OSName", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("UNMANAGEDNODES.CBAPresent", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("UNMANAGEDNODES.WorkGroup", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("DEVICEGROUPINFO.GROUPNAME", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("UNMANAGEDNODES.CurrentUser", unManagedNodesData.szNodename, "LIKE", ref parameters));
                subbuilder.Append(" OR ");
                subbuilder.Append(UPPER("UNMANAGEDNODES.PhysAddress", unManagedNodesData.szNodename, "LIKE", ref parameters));
            }
            else
            {
                if(!string.IsNullOrEmpty(unManagedNodesData.szNodename))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.Nodename", unManagedNodesData.szNodename, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szIPAddress))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.IPAddress", unManagedNodesData.szIPAddress, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szSubnetmask))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.Subnetmask", unManagedNodesData.szSubnetmask, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szOSName))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.OSName", unManagedNodesData.szOSName, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szCBAPresent))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.CBAPresent", unManagedNodesData.szCBAPresent, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szCurrentUser))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.CurrentUser", unManagedNodesData.szCurrentUser, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szWorkGroup))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.WorkGroup", unManagedNodesData.szWorkGroup, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szDeviceTypeName))
                {
                    subbuilder.Append(UPPER("DEVICEGROUPINFO.GROUPNAME", unManagedNodesData.szDeviceTypeName, "LIKE", ref parameters));
                }
                else if(!string.IsNullOrEmpty(unManagedNodesData.szPhysAddress))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.PhysAddress", unManagedNodesData.szPhysAddress, "LIKE", ref parameters));
                }
            }
            // The OR group is parenthesized so it stays under the join's AND. With no usable field
            // nothing is appended, and the query returns every device in every group.
            if (subbuilder.Length > 0)
            {
                builder.AppendFormat(" AND ({0})",subbuilder.ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Like the BuildSQL search above, but limited to selTn's group, whose IDN is the first
        /// parameter. It adds an ESCAPE clause so the caller can mark literal wildcard characters
        /// in the search text with escapeChar. It also accepts Manufacturer and EncryptionLevel as
        /// the last fallbacks. In MYMODE an empty node name adds no condition, giving every device
        /// in the group.
        /// </summary>
        public string BuildSQLEx(UNMANAGEDNODES_DATA unManagedNodesData, SEL_MODE mode, char escapeChar, ref ArrayList parameters)
        {
            int id = GroupExistGroupIDInTable((string)this.selTn.Tag);
            System.Text.StringBuilder builder = new System.Text.StringBuilder(BuildSQL(id, ref parameters));
            string escapeString;
            // The escape literal is written as N'c' unless IsOracle is set, in which case it is a
            // plain quoted character. The character is placed in the SQL text itself, not passed
            // as a parameter.
            if (CyviViaDatabase.Get().IsOracle)
            {
                escapeString = string.Format(" ESCAPE '{0}'", escapeChar);
            }
            else
            {
                escapeString = string.Format(" ESCAPE N'{0}'", escapeChar);
            }

            System.Text.StringBuilder subbuilder = new System.Text.StringBuilder();

            if (mode == SEL_MODE.MYMODE)
            {
                if (!string.IsNullOrEmpty(unManagedNodesData.szNodename))
                {
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("UNMANAGEDNODES.Nodename", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("UNMANAGEDNODES.IPAddress", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("UNMANAGEDNODES.Subnetmask", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("UNMANAGEDNODES.OSName", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("UNMANAGEDNODES.CBAPresent", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("UNMANAGEDNODES.WorkGroup", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("DEVICEGROUPINFO.GROUPNAME", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1} OR ", UPPER("UNMANAGEDNODES.CurrentUser", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                    subbuilder.AppendFormat("{0}{1}", UPPER("UNMANAGEDNODES.PhysAddress", unManagedNodesData.szNodename, "LIKE", ref parameters), escapeString);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(unManagedNodesData.szNodename))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.Nodename", unManagedNodesData.szNodename, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szIPAddress))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.IPAddress", unManagedNodesData.szIPAddress, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szSubnetmask))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.Subnetmask", unManagedNodesData.szSubnetmask, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szOSName))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.OSName", unManagedNodesData.szOSName, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szCBAPresent))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.CBAPresent", unManagedNodesData.szCBAPresent, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szCurrentUser))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.CurrentUser", unManagedNodesData.szCurrentUser, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szWorkGroup))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.WorkGroup", unManagedNodesData.szWorkGroup, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szDeviceTypeName))
                {
                    subbuilder.Append(UPPER("DEVICEGROUPINFO.GROUPNAME", unManagedNodesData.szDeviceTypeName, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szPhysAddress))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.PhysAddress", unManagedNodesData.szPhysAddress, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szManufacturer))
                {
					subbuilder.Append(UPPER("UNMANAGEDNODES.Manufacturer", unManagedNodesData.szManufacturer, "LIKE", ref parameters));
                }
                else if (!string.IsNullOrEmpty(unManagedNodesData.szEncryptionLevel))
                {
                    subbuilder.Append(UPPER("UNMANAGEDNODES.EncryptionLevel", unManagedNodesData.szEncryptionLevel, "LIKE", ref parameters));
                }
                if (subbuilder.Length > 0)
                {
                    // Single-field mode has one LIKE, so one ESCAPE suffix is enough; in MYMODE
                    // each of the nine conditions carries its own.
                    subbuilder.Append(escapeString);
                }
            }
            if (subbuilder.Length > 0)
            {
                builder.AppendFormat(" AND ({0})", subbuilder.ToString());
            }

            return builder.ToString();
        }

        public void FindByConditions(SEL_MODE mode)
        {
            try
            {
                // Searches devices in all groups, using unmanagednodes_data as the criteria, and
                // replaces dgList with the results. The event fires unless an exception is thrown
                // first, in which case nothing is raised.
                ArrayList parameters = new ArrayList();
                //select all from TABLE(UNMANAGEDNODES,DEVICEGROUPINFO) where some condition
                string sqlString = BuildSQL(this.unmanagednodes_data, mode, ref parameters);

                FindResultTable = _database.ExecuteDataTableP(sqlString, parameters.ToArray());

                GetRowsFromUnmanagedTable(FindResultTable);

                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the two-character carriage-return, line-feed sequence.
        /// </summary>
        private string GetENTERString()
        {
            char a = Convert.ToChar(13);
            char b = Convert.ToChar(10);

            string ret ="";

            ret += a;
            ret += b;

            return ret;
        }


        /// <summary>
        /// get schedule exe id
        /// </summary>
        /// <returns></returns>
        public int GetEXEID()
        {
            // Looks up the snap-in by UDD_EXE_NAME; if it is absent, registers it with
            // CRECONCILIATION_JOB and NO_TARGETS and looks again. Returns its exe id, 0 when it
            // still cannot be found after registering, or -1 on exception. Callers treat any value
            // of 0 or less as failure.
            SNAPIN_DATA sninfo = new SNAPIN_DATA();

            try
            {
                TaskApi api = BuildTaskApiObject();
                bool bFind = api.FindSnapin(UDD_EXE_NAME ,out sninfo);
                if(!bFind)
                {                    
                    api.RegisterTaskSnapin(UDD_EXE_NAME, CRECONCILIATION_JOB, NO_TARGETS);
                    if(!api.FindSnapin(UDD_EXE_NAME,out sninfo))
                    {
                        return 0;
                    }
                }

                return sninfo.exeid;
            }
            catch
            {
                RollingLog.Log("GetEXEID exception!");
            }
            return -1;
        }

        /// <summary>
        /// Reads one LD_TASK_CONFIG row by its IDN. Returns false when no row comes back or on
        /// exception, which is logged. cfgData is always a new object.
        /// </summary>
        public bool FindTaskConfiguration(int cfgId,out TASK_CFG_DATA cfgData)
        {
            cfgData = new TASK_CFG_DATA();
            try
            {
                DataRow row = _database.ExecuteRowP("SELECT * FROM LD_TASK_CONFIG WHERE LD_TASK_CONFIG_IDN = ?",new object[1]{cfgId});
                return FillTaskConfigDataFromRow(row,ref cfgData);
            }
            catch (System.Exception e)
            {
                ProcessException(e);
                return false;
            }
        }

        private bool FillTaskConfigDataFromRow(DataRow row, ref TASK_CFG_DATA cfgData)
        {
            if(row == null)
            {
                return false;
            }

            cfgData.cfgid = Convert.ToInt32(row["LD_TASK_CONFIG_IDN"]);
            cfgData.exeid = Convert.ToInt32(row["LD_SCHEDULE_EXE_IDN"]);
            cfgData.szCfgName = Convert.ToString(row["CFG_NAME"]);
            // CFG_PARAMS is read as a byte array; a value of any other type, including database
            // null, gives null rather than an exception.
            cfgData.sParams = row["CFG_PARAMS"] as byte[];
            return true;
        }

        /// <summary>
        /// Appends to iniList, without clearing it, the name of each configuration stored under
        /// this snap-in's exe id. Only names that FindTaskConfigurationByName resolves to an id
        /// above 0 are kept. A new TaskApi object is created for each row.
        /// </summary>
        public bool GetCfgList(ArrayList iniList)
        {
            int exeId  = GetEXEID();
            if( exeId <= 0 )
            {
                return false;
            }

            string sql = "SELECT * FROM LD_TASK_CONFIG WHERE LD_TASK_CONFIG.LD_SCHEDULE_EXE_IDN = ?" ;
            try
            {
                DataTable dt = _database.ExecuteDataTableP(sql,new object[1]{exeId});
                foreach(DataRow row in dt.Rows)
                {
                    string ininame = Convert.ToString(row["CFG_NAME"]);
                    TaskApi api = BuildTaskApiObject();
                    int cfgid = api.FindTaskConfigurationByName(ininame,UDD_EXE_NAME);

                    if (cfgid > 0)
                    {
                        iniList.Add(ininame);
                    }
                }

                return true;
            }
            catch
            {
            }
            return false;
        }

        private TaskApi BuildTaskApiObject()
        {
            TaskApi api = new TaskApi();
            return api;
        }

        /// <summary>
        /// Resolves the configuration by name, loads its row, and deserializes the stored bytes
        /// into scansettings starting at offset 0. Returns false if any step finds nothing or an
        /// exception occurs.
        /// </summary>
        public bool GetTaskConfiguration(ref INIReaderAPI.SCANSettings scansettings,string ininame)
        {
            try
            {
                TaskApi api = BuildTaskApiObject();
                int id = api.FindTaskConfigurationByName(ininame,UDD_EXE_NAME);
                if(id <= 0 )
                {
                    return false;
                }

                TASK_CFG_DATA task_cfg_data;
                if( !FindTaskConfiguration(id,out task_cfg_data) )
                {
                    return false;
                }

                int position = 0;
                scansettings.unFormat( task_cfg_data.sParams,ref position );
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// get ini name
        /// </summary>
        /// <returns></returns>
        public string GetININame_new()
        {
            // Tries the resource base name first, then appends 0, 1, 2 and so on until
            // FindTaskConfigurationByName returns 0 or less. For example, with the base name and
            // base0 already taken, the result is base1. Each candidate is rebuilt from the base,
            // so suffixes never accumulate.
            string name = Resources.GetString("DEFININAME");
            int n = -1;

            TaskApi api = BuildTaskApiObject();
            while(true)
            {
                int id = api.FindTaskConfigurationByName(name,UDD_EXE_NAME);

                if ( id <= 0 )
                {
                    break;
                }
                n++;
                string sn = Convert.ToString(n);
                name = Resources.GetString("DEFININAME");
                name += sn;
            }

            return name;
        }

        /// <summary>
        /// delete task config  return 0 is success
        /// </summary>
        /// <param name="cfgname"></param>
        /// <returns></returns>
        public int DeleteTaskConfiguration(string cfgname)
        {
            // Returns 1 when no configuration has that name, and 2 when deletion reports failure
            // or the name still resolves afterwards. Returns 0 only when the second lookup
            // confirms the configuration is gone.
            TaskApi api = BuildTaskApiObject();
            int id = api.FindTaskConfigurationByName(cfgname, UDD_EXE_NAME);

            if (id <= 0)
            {
                return 1;
            }

            bool bret = api.DeleteTaskConfiguration(id);
            if(!bret)
            {
                return 2;
            }

            if (api.FindTaskConfigurationByName(cfgname,UDD_EXE_NAME)>0)
            {
                return 2;
            }

            return 0;
        }

        public bool AddTaskConfiguration(INIReaderAPI.SCANSettings scansettings,ref string ininame)
        {
            int exe_id = GetEXEID();
            if (exe_id <= 0)
            {
                RollingLog.Log("GetEXEID Failed!");
                return false;
            }
            try
            {
                // The incoming value of ininame is ignored and overwritten with a newly generated
                // unused name, which the caller reads back through the reference.
                ininame = GetININame_new();
                RollingLog.Log("ininame:" + ininame);
                TaskApi api = BuildTaskApiObject();
                TASK_CFG_DATA task_cfg_data = new TASK_CFG_DATA();
                task_cfg_data.cfgid = 0;
                task_cfg_data.exeid = exe_id;
                task_cfg_data.szCfgName = ininame;
                // Settings are serialized with Format, the counterpart of the unFormat call in
                // GetTaskConfiguration.
                task_cfg_data.sParams = scansettings.Format();

                task_cfg_data.cfgid = api.AddTaskConfiguration(task_cfg_data);
                RollingLog.Log("AddTaskConfiguration successfully!");
                return (task_cfg_data.cfgid>0);
            }
            catch
            {
                RollingLog.Log("AddTaskConfiguration exception!");
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order. A missing snap-in gives CLIRECEXE_NOEXIST, a rename onto a
        /// name already in use gives CFGINI_NAME_EXIST, a missing old name gives CFGINI_NOEXIST,
        /// and success gives CFGOPER_NOERR. A rejected update or an exception gives
        /// CGFINI_OTHERERR. The name comparison is case-sensitive, so a change of letter case alone
        /// counts as a rename and goes through the new-name check.
        /// </summary>
        public int ModifyTaskConfiguration(string oldininame,string newininame,INIReaderAPI.SCANSettings scansettings)
        {
            try
            {
                RollingLog.Log("Enter ModifyTaskConfiguration!");
                int exeid = GetEXEID();
                if (exeid <= 0)
                {
                    return CLIRECEXE_NOEXIST;
                }
                TaskApi api = BuildTaskApiObject();

                int id = 0;
                if ( oldininame != newininame )
                {
                    id = api.FindTaskConfigurationByName(newininame, UDD_EXE_NAME);
                    if (id > 0)
                    {
                        return CFGINI_NAME_EXIST;
                    }
                }

                id = api.FindTaskConfigurationByName(oldininame, UDD_EXE_NAME);

                if (id <= 0)
                {
                    return CFGINI_NOEXIST;
                }

                TASK_CFG_DATA task_cfg_data = new TASK_CFG_DATA();
                // The existing id is kept, so the update rewrites name and parameters in place.
                task_cfg_data.cfgid = id;
                task_cfg_data.exeid = exeid;
                task_cfg_data.szCfgName = newininame;
                task_cfg_data.sParams = scansettings.Format();
                bool bModifyRet = api.ModifyTaskConfiguration(task_cfg_data);
                if (bModifyRet)
                {
                    RollingLog.Log("ModifyTaskConfiguration successfully!");
                    return CFGOPER_NOERR;
                }
            }
            catch
            {
                RollingLog.Log("ModifyTaskConfiguration exception!");
            }
            RollingLog.Log("ModifyTaskConfiguration failed!");

            return CGFINI_OTHERERR;
        }

        /// <summary>
        /// Follows the task to its configuration id, then to the configuration name, and reloads by
        /// name through GetTaskConfiguration. The settings therefore come from whichever
        /// configuration currently holds that name.
        /// </summary>
        public bool GetTaskParas(int taskid,ref INIReaderAPI.SCANSettings scansettings)
        {
            try
            {
                TASK_DATA taskData = new TASK_DATA();
                TaskApi api = BuildTaskApiObject();
                bool bRet = api.FindTask(taskid,out taskData);
                if( !bRet )
                {
                    return false;
                }

                TASK_CFG_DATA cfgData = new TASK_CFG_DATA();
                bRet = FindTaskConfiguration(taskData.cfgid,out cfgData);
                if( !bRet )
                {
                    return false;
                }

                return GetTaskConfiguration(ref scansettings, cfgData.szCfgName);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// return /TASKID's TASKID
        /// </summary>
        /// <param name="cmdpara"></param>
        /// <returns></returns>
        public int UnformatCMDPARAM(string cmdpara)
        {
            try
            {
                // Upper-cases the command line, splits it on '=' and spaces, and reads the piece
                // after the first piece equal to '/TASKID'. The key must be an entire separated
                // piece, and the next piece must convert to an integer. So '/taskid=42' and
                // '/x=1 /taskid=42' both give 42, while any parse failure gives -1.
                cmdpara = cmdpara.ToUpper();
                string substring = "/TASKID";

                string [] cmdparaArray = cmdpara.Split(new char[] { '=', ' ' });
                for(int i=0;i<cmdparaArray.Length;i++)
                {
                    if (cmdparaArray[i] == substring && (i+1<cmdparaArray.Length) )
                    {
                        string tidval = cmdparaArray[i+1];
                        int taskidval = Convert.ToInt32( tidval,10);

                        return taskidval;
                    }
                }
            }
            catch
            {
                return -1;
            }
            return -1;
        }

        /// <summary>
        /// Requires the snap-in to be registered and the named configuration to exist. It then adds
        /// a Pending task with that name, owned by consoleUserIdn and due at the current time.
        /// taskid receives the new id, or -1 if Task.Add throws, and true is returned only for a
        /// positive id.
        /// </summary>
        public bool CreateTask(string ininame,ref int taskid,int consoleUserIdn)
        {
            try
            {
                int exe_id = GetEXEID();
                if (exe_id <= 0)
                {
                    return false;
                }

                TaskApi api2 = BuildTaskApiObject();
                int cfg_id = api2.FindTaskConfigurationByName(ininame,UDD_EXE_NAME);
                if( cfg_id <= 0 )
                {
                    return false;
                }

                TASK_DATA taskdata = new TASK_DATA();
                taskdata.taskName = ininame;
                taskdata.cfgid = cfg_id;
                taskdata.taskStatus = STATUS.Pending;
                taskdata.consoleuserid = consoleUserIdn;
                taskdata.timeNextStart = Database.DateTimeToTimeT(System.DateTime.Now);
                try
                {
                    taskid = Task.Add(this._database, taskdata);                    
                }
                catch (System.Exception)
                {
                    taskid = -1;
                    return false;
                }
                
                if (taskid <= 0)
                {
                    return false;
                }

                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// read from register
        /// </summary>
        /// <param name="columnorder"></param>
        /// <returns></returns>
        public bool Read(ref string columnorder)
        {
            try
            {
                // Opens the key read-only. Returns false when the key or value is missing or
                // empty. A non-string value throws InvalidCastException, which is caught and
                // traced.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKey+subKey);

                if (rk != null)
                {
                    columnorder = (string)rk.GetValue(UDDVALUENAME);
                    rk.Close();
                    if (columnorder == null)
                    {
                        return false;
                    }

                    if (columnorder == "")
                    {
                        return false;
                    }

                    return true;
                }
            }
            catch (System.Exception exp)
            {
                System.Diagnostics.Trace.WriteLine(exp);                
            }

            return false;
        }

        /// <summary>
        /// write
        /// </summary>
        /// <param name="columnorder"></param>
        /// <returns></returns>
        public bool Write(string columnorder)
        {
            try
            {
                // CreateSubKey opens the key if it exists and creates it otherwise, with write
                // access. If it returns null, a second attempt is made. Any exception yields
                // false.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(rootKey+subKey);
                if (rk == null)
                {
                    rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(rootKey+subKey);
                    if (rk == null)
                    {
                        return false;
                    }
                    rk.SetValue(UDDVALUENAME, columnorder);
                    rk.Close();
                    return true;
                }
                rk.SetValue(UDDVALUENAME,columnorder);
                rk.Close();
                return true;
            }
            catch
            {
            }
            
            return false;
        }

        public bool FindAMTEnabled(bool enabled)
        {
            try
            {
                // Limits the search to selTn's group and compares AMT case-insensitively with
                // 'TRUE' or 'FALSE'. The results replace dgList and the event fires. The method
                // returns true even if the query failed.
                int id = GroupExistGroupIDInTable((string)this.selTn.Tag);
                string sqlString = BuildSQL();
                // The placeholders are filled in order: first the group IDN, then the flag text.
                sqlString += " AND DEVICEGROUPINFO.DEVICEGROUPINFO_IDN = ? AND UPPER(AMT) = ?";

                FindResultTable = _database.ExecuteDataTableP(sqlString, new object[2] { id, enabled ? "TRUE" : "FALSE" });

                GetRowsFromUnmanagedTable(FindResultTable);

                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
            }
            catch
            {
            }
            return true;
        }

        public bool FindARPDiscovered(bool discovered)
        {
            try
            {
                // Same pattern as FindAMTEnabled, with ARPDISCOVERED compared to the text '1' or
                // '0'.
                int id = GroupExistGroupIDInTable((string)this.selTn.Tag);
                string sqlString = BuildSQL();
                sqlString += " AND DEVICEGROUPINFO.DEVICEGROUPINFO_IDN = ? AND ARPDISCOVERED = ?";

                FindResultTable = _database.ExecuteDataTableP(sqlString, new object[2] { id, discovered ? "1" : "0" });

                GetRowsFromUnmanagedTable(FindResultTable);

                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
            }
            catch
            {
            }
            return true;
        }

        public bool FindXDDExceptions(bool excepted)
        {
            try
            {
                // Same pattern, with XDDEXCEPTION compared to the text '1' or '0'.
                int id = GroupExistGroupIDInTable((string)this.selTn.Tag);
                string sqlString = BuildSQL();
                sqlString += " AND DEVICEGROUPINFO.DEVICEGROUPINFO_IDN = ? AND XDDEXCEPTION = ?";

                FindResultTable = _database.ExecuteDataTableP(sqlString, new object[2] { id, excepted ? "1" : "0" });

                GetRowsFromUnmanagedTable(FindResultTable);

                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
            }
            catch
            {
            }
            return true;
        }

        public bool FindWAPSignalStrength(int signalStr)
        {
            try
            {
                // Same pattern, with SIGNALSTRENGTH compared exactly to the integer given.
                int id = GroupExistGroupIDInTable((string)this.selTn.Tag);
                string sqlString = BuildSQL();
                sqlString += " AND DEVICEGROUPINFO.DEVICEGROUPINFO_IDN = ? AND SIGNALSTRENGTH = ?";

                FindResultTable = _database.ExecuteDataTableP(sqlString, new object[2] { id, signalStr });

                GetRowsFromUnmanagedTable(FindResultTable);

                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
            }
            catch
            {
            }
            return true;
        }

        public bool FindWAPStatus(bool discovered, bool exception)
        {
            try
            {
                // Both flags must match. The parameters follow the placeholders in order: IDN,
                // discovered, exception.
                int id = GroupExistGroupIDInTable((string)this.selTn.Tag);
                string sqlString = BuildSQL();
                sqlString += " AND DEVICEGROUPINFO.DEVICEGROUPINFO_IDN = ? AND WAPDISCOVERED = ? AND WAPEXCEPTION = ?";

                FindResultTable = _database.ExecuteDataTableP(sqlString, new object[3] { id, discovered ? "1" : "0", exception ? "1" : "0" });

                GetRowsFromUnmanagedTable(FindResultTable);

                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
            }
            catch
            {
            }
            return true;
        }
        
        public void FindByConditionsEx(SEL_MODE mode, char escapeChar)
        {
            try
            {
                // Unlike FindByConditions, this confines the search to selTn's group and adds the
                // ESCAPE clause for escapeChar. The results replace dgList, and the event is
                // raised unless an exception occurs first.
                ArrayList parameters = new ArrayList();
                //select all from TABLE(UNMANAGEDNODES,DEVICEGROUPINFO) where some condition
                string sqlString = BuildSQLEx(this.unmanagednodes_data, mode, escapeChar, ref parameters);

                FindResultTable = _database.ExecuteDataTableP(sqlString, parameters.ToArray());

                GetRowsFromUnmanagedTable(FindResultTable);

                UNMANAGEDNODES_DATA unmanaged = new UNMANAGEDNODES_DATA();
                FireDBOperOverEvent(unmanaged);
            }
            catch
            {
            }
        }
	}
}
