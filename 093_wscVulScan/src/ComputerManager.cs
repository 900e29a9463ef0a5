/*
 * Resolves a reporting device to a COMPUTER row, keeps that row's name, NIC, TCP address and
 * behavior details in step with what the device sends, and answers patch and compliance questions
 * for the resolved computer. ResolveDeviceID(DeviceIDDataEx) drives matching in stages: a cached
 * or queried device ID, then NIC and hostname lookups limited to unassigned or agentless records,
 * then the duplicate rules loaded by ReadDupSwitchesFromReg, and a new record only when a debugger
 * is attached. Matched or created records go through UpdateComputerRecord, which compares first
 * and writes only what changed, inside one transaction. Static flags and two Hashtable caches are
 * shared by every request, and ReadDupSwitchesFromReg resets both, so until it runs the duplicate
 * rules are all off. The patch queries join CVDetected, Vulnerability and Patch, drop the nolock
 * hint on Oracle, and return null when they fail.
 */
namespace CyviVia.ManagementSuite.WSVulnerabilityCore
{
	using System;
	using System.Text;
	using System.Data;
	using System.Collections;
	using System.Collections.Generic;
	using CyviVia.ManagementSuite.Database;

	public class ComputerManager
	{
		/// <summary>
		/// Duplicate-matching switches, set by ReadDupSwitchesFromReg and read by
		/// ResolveDeviceIDex; all start false, which makes that matching stage return -1 until the
		/// settings are read.
		/// </summary>
		protected static bool bMacAddr = false; 
		protected static bool bDeviceName = false; 
		/// <summary>
		/// When set, a match needs both device name and MAC on the same computer, and the other two
		/// switches are not consulted.
		/// </summary>
		protected static bool bANDThem = false; 
		/// <summary>
		/// Set from the "Use Connection Address" setting and reset to false when that read fails;
		/// nothing in this class reads it.
		/// </summary>
		public static bool bUseConnectionAddress = false; 

		// we need to cache some stuff since WS's can't save state
		protected static Hashtable _hipsSettingsCache = new Hashtable();
		/// <summary>
		/// Maps a device ID string to its computer idn; only positive idns are stored, and
		/// ReadDupSwitchesFromReg empties it together with the HIPS settings cache.
		/// </summary>
		protected static Hashtable _DeviceIDCache = new Hashtable();

		public ComputerManager()
		{
		}

		/// <summary>
		/// Inserts a COMPUTER row for a device that matched nothing, fills in its network and
		/// behavior data through UpdateComputerRecord, and returns the new idn or -1 on any
		/// failure.
		/// </summary>
		internal static int CreateNewComputerRec(DeviceIDDataEx did)
		{
			int rval = -1;
			ArrayList parameters = new ArrayList();

			RollingLog.Log("Creating computer record for {0} - {1}", did.deviceName, did.deviceID);
			CyviViaDatabase db = CyviViaDatabase.GetFresh();

			try
			{
				// Make sure we have a valid device name
				string deviceName;
				// The display name falls back from device name to hostname to MAC to device ID, so
				// with an empty device name and hostname "host1" DisplayName is "host1" while
				// DeviceName stays empty.
				if (did.deviceName.Length > 0)
					deviceName = did.deviceName.ToString();
				else if (did.hostname.Length > 0)
					deviceName = did.hostname.ToString();
				else if (did.macAddress.Length > 0)
					deviceName = did.macAddress.ToString();
				else
					deviceName = did.deviceID.ToString();

				// Order must match the four positional placeholders in the INSERT below.
				parameters.Add(did.deviceID);
				parameters.Add("Vulscan");
				parameters.Add(deviceName);
				parameters.Add(did.deviceName);

				db.ExecuteNonQueryStringParameters("INSERT INTO COMPUTER(DeviceId, ScanType, DisplayName, DeviceName) " +
					"VALUES(?, ?, ?, ?)", parameters);
				// Reads back the idn just generated, the sequence's current value on Oracle and
				// @@identity elsewhere; both are tied to the connection that ran the INSERT, so
				// the same db object must be used.
				if (db.IsOracle)
					rval = db.ExecuteScalar("SELECT ComputerSEQ.CURRVAL FROM DUAL");
				else
					rval = db.ExecuteScalar("SELECT @@identity");

				// More network info
				if (rval > 0)
				{
					// UpdateComputerRecord opens its own connection and transaction, so the INSERT
					// above is outside it, and a failed update is undone here by deleting the new
					// row.
					if (!UpdateComputerRecord(rval, did))
					{
						// remove this computer record since updating the computer information failed and
						// we want the database to be in a consistent state.
						parameters.Clear();
						parameters.Add(rval.ToString());
						db.ExecuteNonQueryStringParameters("DELETE FROM COMPUTER WHERE COMPUTER_IDN = ?", parameters);
						rval = -1;
					}
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("CreateComputerRec failed : " + ex.ToString());
				// A row inserted before the exception is deleted so no half-filled computer record
				// remains, and -1 is returned either way.
				if (rval > 0)
				{
					parameters.Clear();
					parameters.Add(rval.ToString());
					db.ExecuteNonQueryStringParameters("DELETE FROM COMPUTER WHERE COMPUTER_IDN = ?", parameters);
				}
				rval = -1;
			}
			finally
			{
				if (db != null)
					db.Dispose();
			}
			return rval;
		}

		internal static string PadIPAddress(string ip)
		{
			if (ip == null)
				return null;
			StringBuilder buf = new StringBuilder();
			foreach(string val in ip.Split('.'))
			{
				buf.AppendFormat("{0}.", val.PadLeft(3, '0'));
			}
			// get rid of last period
			buf.Remove(buf.Length-1, 1);
			return buf.ToString();
		}

		/// <summary>
		/// Reports whether a stored column differs from an incoming value, ignoring case and
		/// trimming only the stored side; a NULL column counts as different only when the incoming
		/// value is non-empty. For example, a stored "PC01  " against "pc01" is the same. val must
		/// not be null, since ToUpper is called on it.
		/// </summary>
		internal static bool RowStringIsDifferent(object rowString, string val)
		{
			if (rowString is System.DBNull)
			{
				return (val.Length > 0);
			}
			if (val.ToUpper().CompareTo(rowString.ToString().Trim().ToUpper()) != 0)
				return true;
			return false;
		}

		/// <summary>
		/// A NULL column stands for -1, so NULL against -1 is unchanged while NULL against 0 is a
		/// change.
		/// </summary>
		internal static bool RowIntegerIsDifferent(object rowInteger, int val)
		{
			if (rowInteger is System.DBNull)
				return (val != -1);
			return (System.Convert.ToInt32(rowInteger) != val);
		}

		/// <summary>
		/// Lets UpdateComputerRecord skip all writes when nothing reported differs from the joined
		/// row. It checks the COMPUTER, NIC and TCP columns, then, for each behavior instance, the
		/// three BehaviorInfo columns named from its Prefix; a Prefix of "Foo" reads Foo, FooID and
		/// FooRevision. The row must come from the UpdateComputerRecord query, whose d.* supplies
		/// those columns.
		/// </summary>
		internal static bool HasDataChanged(DataRow row, DeviceIDDataEx did)
		{
			if (RowStringIsDifferent(row["DEVICENAME"], did.deviceName))
				return true;
			if (RowStringIsDifferent(row["DEVICEID"], did.deviceID))
				return true;
			if (RowStringIsDifferent(row["NICADDRESS"], did.macAddress))
				return true;
			if (RowStringIsDifferent(row["HOSTNAME"], did.hostname))
				return true;
			if (RowStringIsDifferent(row["ADDRESS"], did.ipAddress))
				return true;
			foreach(BehaviorInstance kk in did.behaviorInstances)
			{
				if (RowStringIsDifferent(row[kk.Prefix + ""], kk.Name))
					return true;
				object val = row[kk.Prefix + "ID"];

				// this is ugly, but if the behavior entry has a guid, it gets checked
				// as a guid.  If not, it gets checked as an integer.
				string strid;
				// Mirrors how UpdateComputerRecord writes the ID column, so a stored guid is
				// compared with a guid and a numeric ID with its decimal text.
				if (!String.IsNullOrEmpty(kk.Guid))
				{
					strid = kk.Guid;
				}
				else
				{
					strid = kk.ID.ToString();
				}
				if (RowStringIsDifferent(val, strid))
					return true;
				if (RowIntegerIsDifferent(row[kk.Prefix + "Revision"], kk.Revision))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Stores the Guid of the first behavior instance whose Prefix is "hipssettings", in any
		/// case, under the computer idn; when no instance has that prefix the cache is left
		/// untouched.
		/// </summary>
		public static void CacheHipsSettingsIdn(int computerIdn, DeviceIDDataEx did)
		{
			foreach(BehaviorInstance bi in did.behaviorInstances)
			{
				if (bi.Prefix.ToLower().CompareTo("hipssettings") == 0)
				{
					lock(_hipsSettingsCache)
					{
						_hipsSettingsCache[computerIdn] = bi.Guid;
					}
					return;
				}
			}
		}

		/// <summary>
		/// Cache-miss path for GetHipsSettingsGuid: it reads HipsSettingsId from BehaviorInfo and
		/// caches the trimmed text. No row or a thrown exception returns null and caches nothing.
		/// </summary>
		private static string LookupHipsSettingsGuid(int computerIdn)
		{
			try
			{
#pragma warning disable 168
				using ( CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.GetFresh() )
#pragma warning restore 168
				{
					DataRow row = db.ExecuteRowP("select HipsSettingsId from BehaviorInfo where Computer_Idn = ?", -1, computerIdn);
					if (row == null)
						return null;
					string hipsSettingsIdn = row["HipsSettingsId"].ToString().Trim();

					RollingLog.Log("LookupHipsSettingsIdn for computer {0} returned {1}", computerIdn, hipsSettingsIdn);

					// Cache the value for future updates.
					_hipsSettingsCache[computerIdn] = hipsSettingsIdn;
					return hipsSettingsIdn;
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// Serves the HIPS settings guid from the cache, or from the database on a miss. The lock
		/// is held across the database lookup, so concurrent misses run one at a time, and the
		/// cache write inside LookupHipsSettingsGuid happens under this lock. A key stored with a
		/// null value counts as cached and returns null without a query.
		/// </summary>
		public static string GetHipsSettingsGuid(int computerIdn)
		{
			try
			{
				lock(_hipsSettingsCache)
				{
					if (!_hipsSettingsCache.ContainsKey(computerIdn))
						return LookupHipsSettingsGuid(computerIdn);
					return (string)_hipsSettingsCache[computerIdn];
				}
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Brings the COMPUTER, NETWORKSOFTWARE, TCP and BehaviorInfo rows for idn in line with the
		/// reported data, and returns true on success or when nothing changed. It reads one joined
		/// row; if HasDataChanged finds no difference it only refreshes LastContactDate. Otherwise
		/// it writes each changed table inside one transaction that an exception rolls back.
		/// </summary>
		internal static bool UpdateComputerRecord(int idn, DeviceIDDataEx did)
		{
			bool retVal = false;

			// Comes in as ldvul
			RollingLog.Log("UpdateComputerRecord {2} network info: hostname={0}.  ip address={1}", did.hostname, did.ipAddress, idn);

			CyviViaDatabase db;

			// IP must be 15 chars long
			if (did.ipAddress != null && did.ipAddress.Length > 0)
			{
				// Padding must come before the comparisons below, because both the loopback test
				// and RowStringIsDifferent work on the padded form.
				did.ipAddress = PadIPAddress(did.ipAddress);
			}

			// in HIPS we need to know the computer idn.
			CacheHipsSettingsIdn(idn, did);

#pragma warning disable 168
			db = CyviViaDatabase.GetFresh();
#pragma warning restore 168

			try
			{
				// The current-time function differs by database and is spliced into the statements
				// as SQL text, not passed as a parameter.
				string getdate = db.IsOracle ? "sysdate" : "getdate()";
				int nic_id = 0;
				DataTable rows = null;
				ArrayList parms = new ArrayList();
				// Here the idn is bound as a typed integer parameter, while the later statements
				// pass it as a string.
				OleDbParameter parmID = new OleDbParameter("ID", OleDbType.Integer);

				parmID.Value = idn;
				parms.Add(parmID);
				// Do a query that will give us all the info we want;

				string sql;
				// Outer joins keep the COMPUTER row even when the computer has no NIC, TCP,
				// behavior or OS rows yet, leaving those columns NULL. When a computer has several
				// NIC or TCP rows, only the first joined row is examined below.
				if (db.IsOracle)
				{
					sql = "SELECT a.COMPUTER_IDN, a.DEVICENAME, a.DISPLAYNAME, a.DEVICEID, " + 
						"b.NICADDRESS, b.NETWORKSOFTWARE_IDN, c.ADDRESS, c.HOSTNAME, d.*, o.OSTYPE " +
						"FROM COMPUTER a, NETWORKSOFTWARE b, TCP c, BehaviorInfo d, operating_system o " +
						"WHERE a.COMPUTER_IDN = ? AND a.COMPUTER_IDN = b.COMPUTER_IDN(+) AND " +
						"a.COMPUTER_IDN = c.COMPUTER_IDN(+) AND a.COMPUTER_IDN = d.COMPUTER_IDN(+) AND a.COMPUTER_IDN = o.COMPUTER_IDN(+)";
				}
				else
				{
					sql = @"SELECT a.COMPUTER_IDN, a.DEVICENAME, a.DISPLAYNAME, a.DEVICEID, b.NICADDRESS, b.NETWORKSOFTWARE_IDN, c.ADDRESS, c.HOSTNAME,
									d.*,
									o.OSTYPE
									from COMPUTER a left outer join NETWORKSOFTWARE b on a.COMPUTER_IDN = b.COMPUTER_IDN left outer join TCP c on a.COMPUTER_IDN = c.COMPUTER_IDN 
									left outer join BehaviorInfo d on a.COMPUTER_IDN = d.COMPUTER_IDN left outer join operating_system o on a.COMPUTER_IDN = o.COMPUTER_IDN
									where a.COMPUTER_IDN = ?";
				}

				rows = db.ExecuteDataTableWithOleDBParameters(sql, parms);
				if (rows == null)
				{
					RollingLog.Log("UpdateComputerRecord: table was null: {0}", sql);
				}
				else if (rows.Rows == null)
				{
					RollingLog.Log("UpdateComputerRecord: Rows was null: {0}", sql);
				}
				else if (rows.Rows.Count == 0)
				{
					RollingLog.Log("UpdateComputerRecord: Rows.Count was 0: {0}", sql);
				}
				if (rows == null || rows.Rows == null || rows.Rows.Count == 0)
					return false;

				// Does our data match what's in the db?  If so, don't bother updating, just set the last
				// contact date and return.

				if (!HasDataChanged(rows.Rows[0], did))
				{
					parms.Clear();
					parms.Add(idn.ToString());

					// Even an unchanged device gets its contact time refreshed; this write runs
					// without a transaction.
					db.ExecuteNonQueryStringParameters("Update BehaviorInfo set LastContactDate = " + getdate +
						" WHERE Computer_Idn = ?",
						parms);

					return true;
				}

				// Everything from here to CommitTransaction is one unit, so a failure in any write
				// rolls back the name, NIC, address and behavior changes together.
				db.BeginTransaction();

				if (RowStringIsDifferent(rows.Rows[0]["DEVICENAME"], did.deviceName) || 
					RowStringIsDifferent(rows.Rows[0]["DEVICEID"], did.deviceID))
				{
					string displayName;
					// Same fallback as CreateNewComputerRec, so the display name follows the first
					// identifier the device actually reported.
					if (did.deviceName.Length > 0)
						displayName = did.deviceName;
					else if (did.hostname.Length > 0)
						displayName = did.hostname;
					else if (did.macAddress.Length > 0)
						displayName = did.macAddress;
					else
						displayName = did.deviceID;
					parms.Clear();
					parms.Add(did.deviceName);
					parms.Add(displayName);
					parms.Add(did.deviceID);
					parms.Add(idn.ToString());

					RollingLog.Log("Updating device name '{0}' and device id '{1}'", did.deviceName, did.deviceID);
					db.ExecuteNonQueryStringParameters("UPDATE COMPUTER SET DeviceName=?,DisplayName=?, DeviceID=? WHERE Computer_Idn=?", parms);
				}

				// A missing NETWORKSOFTWARE row leaves nic_id at 0, which selects the insert
				// branch below.
				if (!rows.Rows[0].IsNull("NETWORKSOFTWARE_IDN"))
				{
					nic_id = System.Convert.ToInt32(rows.Rows[0]["NETWORKSOFTWARE_IDN"].ToString());
				}

				// Do the "networksoftware" update
				if (nic_id > 0)
				{
					if (RowStringIsDifferent(rows.Rows[0]["NICADDRESS"], did.macAddress))
					{
						parms.Clear();
						parms.Add(did.macAddress);
						parms.Add(idn.ToString());
						RollingLog.Log("Updating NIC address: '{0}'", did.macAddress);
						db.ExecuteNonQueryStringParameters("UPDATE NETWORKSOFTWARE SET NICAddress=? WHERE Computer_Idn=?", parms);
					}
				}
				else
				{
					// Parameter order follows the column list: computer idn first, then MAC.
					parms.Clear();
					parms.Add(idn.ToString());
					parms.Add(did.macAddress);
					RollingLog.Log("Inserting NIC address: '{0}'", did.macAddress);
					db.ExecuteNonQueryStringParameters("INSERT INTO NETWORKSOFTWARE (Computer_Idn, NICAddress) VALUES(?, ?)", parms);
					// Try to get the newly created NIC_ID...also don't bother if the ldmac doesn't send back
					// any mac addresses
					if (db.IsOracle)
						nic_id = db.ExecuteScalar("SELECT ComputerSEQ.CURRVAL FROM DUAL");
					else
						nic_id = db.ExecuteScalar("SELECT @@identity");
				}

				if (did.ipAddress.CompareTo("127.000.000.001") == 0)
				{
					RollingLog.Log("Ignoring loopback address.");
				}
				else if (nic_id > 0)
				{
					int chkIdn;

					// Address rows are touched only when the stored hostname or IP differs from
					// the reported one.
					if (RowStringIsDifferent(rows.Rows[0]["HOSTNAME"], did.hostname) ||
						RowStringIsDifferent(rows.Rows[0]["ADDRESS"], did.ipAddress))
					{
						// See if this combination already exists...make sure it's the right computer.
						parms.Clear();
						parms.Add(nic_id.ToString());
						// A result equal to idn means this NIC's TCP row already belongs to this
						// computer and is updated in place; any other result leads to the insert
						// branch.
						chkIdn = db.ExecuteScalarStringParameters("SELECT Computer_Idn FROM TCP WHERE NetworkSoftware_Idn = ?", 0, parms);
						// If it already exists, just update the existing record
						if (chkIdn == idn)
						{
							parms.Clear();
							parms.Add(did.ipAddress);
							parms.Add(did.hostname);
							parms.Add(nic_id.ToString());
							parms.Add(idn.ToString());
							RollingLog.Log("Updating address information: {0}, {1}", did.hostname, did.ipAddress);
							db.ExecuteNonQueryStringParameters("UPDATE TCP SET Address=?, HostName=? where NetworkSoftware_idn=? and Computer_idn=?", parms);
						}
						// Otherwise, we need to insert a new record.  Don't add a record that is empty (for both
						// fields).  This can happen if the agent only sends us one entry (see LRG #2210).
						else if (0 < did.hostname.Length || 0 < did.ipAddress.Length)
						{
							parms.Clear();
							parms.Add(idn.ToString());
							parms.Add(nic_id.ToString());
							parms.Add(did.ipAddress);
							parms.Add(did.hostname);
							RollingLog.Log("Inserting address information: {0}, {1}", did.hostname, did.ipAddress);
							db.ExecuteNonQueryStringParameters("INSERT INTO TCP(Computer_idn, NetworkSoftware_idn, Address, HostName) VALUES(?, ?, ? , ?)", parms);
						}
					}
				}

				// Now the Behavior...
				int behavior_id = -1;

				// BehaviorInfo_Idn comes from the d.* columns; NULL means the computer has no
				// behavior row yet, so one is inserted.
				if (!rows.Rows[0].IsNull("BehaviorInfo_Idn"))
				{
					behavior_id = System.Convert.ToInt32(rows.Rows[0]["BehaviorInfo_Idn"]);
				}

				// The computer idn is always the first positional parameter, matching
				// "Computer_Idn = ?" in the UPDATE and the first value in the INSERT.
				parms.Clear();
				parms.Add(idn.ToString());

				// Each instance adds its Prefix, PrefixID and PrefixRevision columns and three
				// parameters in that same order, and behavior_id goes last for the WHERE clause.
				// With two instances the UPDATE binds eight values: idn, three per instance, then
				// behavior_id.
				if (behavior_id > 0)
				{
					sql = "UPDATE BehaviorInfo SET Computer_Idn = ?, LastContactDate = " + getdate;

					foreach(BehaviorInstance inst in did.behaviorInstances)
					{					
						sql += ", " + inst.Prefix + "=?";
						sql += ", " + inst.Prefix + "ID=?";
						sql += ", " + inst.Prefix + "Revision=?";
						parms.Add(inst.Name);

						// prefer guids just as they are, integers become strings...
						parms.Add(!string.IsNullOrEmpty(inst.Guid) ? inst.Guid : inst.ID.ToString());

						parms.Add(inst.Revision.ToString());
					}

					sql += " WHERE BehaviorInfo_Idn=?";
					parms.Add(behavior_id.ToString());
				}
				else
				{
					// The column list and the VALUES list are built side by side, so each ",?,?,?"
					// lines up with the three columns added for the same instance. With one
					// instance on SQL Server the values part reads "VALUES(?, getdate(),?,?,?)".
					sql = "INSERT INTO BehaviorInfo (Computer_Idn, LastContactDate";

					string valStr = ") VALUES(?, " + getdate;

					foreach(BehaviorInstance inst in did.behaviorInstances)
					{
						sql += ", " + inst.Prefix;
						sql += ", " + inst.Prefix + "ID";
						sql += ", " + inst.Prefix + "Revision";
						valStr += ",?,?,?";
						parms.Add(inst.Name);
						parms.Add(!string.IsNullOrEmpty(inst.Guid) ? inst.Guid : inst.ID.ToString());
						parms.Add(inst.Revision.ToString());
					}

					valStr += ")";
					sql += valStr;
				}

				db.ExecuteNonQueryStringParameters( sql, parms);

				db.CommitTransaction();
				retVal = true;
			}
			catch (Exception ex)
			{
				// The rollback covers only writes made after BeginTransaction; the unchanged-data
				// path returned earlier without opening one.
				db.RollbackTransaction();
				RollingLog.Log("UpdateComputerRec failed : " + ex.ToString());
			}
			finally
			{
				if (db != null)
					db.Dispose();
			}

			return retVal;
		}

		/// <summary>
		/// Clears the caches and reads the duplicate device settings.
		/// </summary>	
		public static bool ReadDupSwitchesFromReg()
		{
			try
			{
				lock(_DeviceIDCache)
				{
					_DeviceIDCache.Clear();
				}
				lock(_hipsSettingsCache)
				{
					_hipsSettingsCache.Clear();
				}

				CyviVia.ManagementSuite.KeyValue.KeyValue keyValue = new CyviVia.ManagementSuite.KeyValue.KeyValue();
				if (keyValue != null)
				{
					try
					{
						// Each setting is read in its own try, so one missing or unreadable value
						// does not stop the others. A failed read leaves that flag at its earlier
						// value, except bUseConnectionAddress, which is reset to false. Any
						// nonzero integer counts as on.
						bMacAddr = System.Convert.ToInt32(keyValue.GetIntValue(CyviViaDatabase.Get().ConnectionString, "LDINV32", "Remove Duplicates On MAC Address")) != 0;
					}
					catch {}
					try
					{
						bDeviceName = System.Convert.ToInt32(keyValue.GetIntValue(CyviViaDatabase.Get().ConnectionString, "LDINV32", "Remove Duplicates On Device Name")) != 0;
					}
					catch {}
					try
					{
						bANDThem = System.Convert.ToInt32(keyValue.GetIntValue(CyviViaDatabase.Get().ConnectionString, "LDINV32", "Remove Duplicates AND Together")) != 0;
					}
					catch {}
					try
					{
						bUseConnectionAddress = System.Convert.ToInt32(keyValue.GetIntValue(CyviViaDatabase.Get().ConnectionString, "LDINV32", "Use Connection Address")) != 0;
					}
					catch
					{
						bUseConnectionAddress = false;
					}

					RollingLog.Log("Remove Duplicates on MAC Address: {0}", bMacAddr);
					RollingLog.Log("Remove Duplicates On Device Name: {0}", bDeviceName);
					RollingLog.Log("Remove Duplicates AND Together:   {0}", bANDThem);
					RollingLog.Log("Use connection Address:           {0}", bUseConnectionAddress);
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				// False is returned only when clearing the caches or creating the reader throws;
				// failures of individual reads still return true.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Case-insensitive match needing the device name and the NIC address on the same computer.
		/// Returns -1 when either input is empty or the query throws; with several matches the idn
		/// is whichever one the scalar query yields.
		/// </summary>
		public static int FindDupeOnDevNameAndMAC(string deviceName, string macAddress)
		{
			int id = -1;
			if (0 < deviceName.Length && 0 < macAddress.Length)
			{
				try
				{
					using ( CyviViaDatabase db = CyviViaDatabase.GetFresh() )
					{
						ArrayList parms = new ArrayList();
						parms.Add(deviceName.ToUpper());
						parms.Add(macAddress.ToUpper());
						id = db.ExecuteScalarStringParameters("SELECT a.COMPUTER_IDN FROM COMPUTER a, NETWORKSOFTWARE b WHERE a.computer_idn = b.computer_idn "
							+ "AND UPPER(a.DEVICENAME) = ? AND UPPER(b.NICADDRESS) = ?", -1, parms);
					}
				}
				catch (Exception ex)
				{
					RollingLog.Log("FindDupeOnDevNameAndMAC failed : " + ex.ToString());
				}
			}
			return id;
		}

		/// <summary>
		/// Matches on device name alone, case-insensitively; -1 for an empty name or a failed
		/// query.
		/// </summary>
		public static int FindDupeOnDeviceName(string deviceName)
		{
			int id = -1;
			if (0 < deviceName.Length)
			{
				try
				{
					using ( CyviViaDatabase db = CyviViaDatabase.GetFresh() )
					{
						ArrayList parms = new ArrayList();
						parms.Add(deviceName.ToUpper());
						id = db.ExecuteScalarStringParameters("SELECT COMPUTER_IDN FROM COMPUTER WHERE UPPER(COMPUTER.DEVICENAME) = ?", -1, parms);
					}
				}
				catch (Exception ex)
				{
					RollingLog.Log("FindDupeOnDeviceName failed : " + ex.ToString());
				}
			}
			return id;
		}

		/// <summary>
		/// Matches on NETWORKSOFTWARE NIC addresses alone, case-insensitively; -1 for an empty
		/// address or a failed query.
		/// </summary>
		public static int FindDupeOnNicAddress(string macAddress)
		{
			int id = -1;
			if (0 < macAddress.Length)
			{
				try
				{
					using ( CyviViaDatabase db = CyviViaDatabase.GetFresh() )
					{
						ArrayList parms = new ArrayList();
						parms.Add(macAddress.ToUpper());
						id = db.ExecuteScalarStringParameters("SELECT a.COMPUTER_IDN FROM COMPUTER a, NETWORKSOFTWARE b WHERE a.COMPUTER_IDN = b.COMPUTER_IDN "
							+ "AND UPPER(b.NICADDRESS) = ?", -1, parms);
					}
				}
				catch (Exception ex)
				{
					RollingLog.Log("FindDupeOnNicAddress failed : " + ex.ToString());
				}
			}
			return id;
		}

		/// <summary>
		/// Matches either identifier, but the inner join drops computers without a NETWORKSOFTWARE
		/// row, even for a device-name match. ResolveDeviceIDex calls it only when both values are
		/// non-empty.
		/// </summary>
		public static int FindDupeOnNicAddressOrDeviceName(string macAddress, string deviceName)
		{
			int id = -1;
			if (0 < macAddress.Length || 0 < deviceName.Length)
			{
				try
				{
					using ( CyviViaDatabase db = CyviViaDatabase.GetFresh() )
					{
						ArrayList parms = new ArrayList();
						parms.Add(macAddress.ToUpper());
						parms.Add(deviceName.ToUpper());
						id = db.ExecuteScalarStringParameters("SELECT a.COMPUTER_IDN FROM COMPUTER a, NETWORKSOFTWARE b WHERE a.COMPUTER_IDN = b.COMPUTER_IDN "
							+ "AND (UPPER(b.NICADDRESS) = ? "
							+ "OR UPPER(a.DeviceName) = ?)", -1, parms);
					}
				}
				catch (Exception ex)
				{
					RollingLog.Log("FindDupeOnNicAddressOrDeviceName failed : " + ex.ToString());
				}
			}
			return id;
		}

		// does matching with the ldvul style data
		// There are potentially three stages to matching:
		// 1) Match by deviceId
		// 2) Match by unique information we know (using RESOLVEDLDBYNIC and RESOLVEDLDBYHOSTNAME) and use what we
		//    know (NIC addresses and hostnames).  If we find a match, we also assign the deviceid we read.  (typically
		//    this might be an agentless or blank deviceid)
		// 3) Look for lesser exact matches - first look on the device name, then the NIC.  Here we may also ignore the
		//    device name setting used by LDIscan.  The idea is to match anything if the ID and # of NICs is the same.
		//
		// Before doing 2) or 3) we must look to see if it's not stopped due to the deviceid being assigned.
		//
		public static int ResolveDeviceIDStage2(DeviceIDDataEx did)
		{
			// Finds a computer by MAC in NETWORKSOFTWARE or BOUNDADAPTER, or by TCP hostname, and
			// accepts it only when its stored DeviceID is UNASSIGNED or AGENTLESS, so a record
			// owned by another device ID is never claimed. Returns -1 in that case, when nothing
			// matches, when neither MAC nor hostname was sent, or on error.
			int id = -1;
			try
			{
				using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
				{
					// The lock hint is added only for non-Oracle databases, where it lets these
					// lookups read without waiting on locks.
					string nolock = !db.IsOracle ? " (nolock)" : "";
					string sql = "";
					ArrayList parms = new ArrayList();

					// Looking at the mac address requires we look at a few tables.
					if (0 < did.macAddress.Length)
					{
						// The MAC is added twice because it fills one placeholder in each half of
						// the UNION, and the hostname follows them, so the parameter order matches
						// the SQL text.
						parms.Add(did.macAddress);
						parms.Add(did.macAddress);
						sql = "SELECT COMPUTER_IDN FROM NETWORKSOFTWARE" + nolock + " where UPPER(NICADDRESS) = UPPER(?)"
							+ " UNION ALL "
							+ "SELECT COMPUTER_IDN FROM BOUNDADAPTER" + nolock + " WHERE UPPER(PHYSADDRESS) = UPPER(?)";
					}

					// Now grab the hostname
					if (0 < did.hostname.Length)
					{
						parms.Add(did.hostname);
						if (0 < sql.Length)
							sql += " UNION ALL ";
						sql += "SELECT COMPUTER_IDN FROM TCP" + nolock + " WHERE UPPER(HOSTNAME) = UPPER(?)";
					}

					if (sql.Length == 0)
						return id;

					// See if we have a matching computer idn.
					id = db.ExecuteScalarStringParameters(sql, 0, parms);
					// Only the first idn from the union is checked; if that computer has a real
					// device ID, other candidates in the result are not tried.
					if (id > 0)
					{
						DataTable table = null;

						// Grab the DeviceID associated with this computer.
						parms.Clear();
						parms.Add(id.ToString());
						sql = "SELECT DEVICEID FROM COMPUTER" + nolock + " WHERE COMPUTER_IDN = (?)";

						table = db.ExecuteDataTableParameters(sql, parms);
						// Trailing spaces are removed so the case-insensitive comparison below can
						// match the two marker values exactly.
						string deviceID = table.Rows[0]["DEVICEID"].ToString().TrimEnd();

						// See if the deviceid is "unassigned" or "agentless"...if so, this is a match, return the
						// computer idn.  Otherwise, we skip this part.  This is done in two different parts instead
						// of the way LDIscan does it because the SQL is more complicated than is directly translatable
						// to our ExecuteStringParameters functions.
						if (deviceID.ToUpper().CompareTo("UNASSIGNED") == 0 || deviceID.ToUpper().CompareTo("AGENTLESS") == 0)
						{
							// it's a match.  Just return the idn.
							return id;
						}
						else
						{
							id = -1;
						}
					}
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("ResolveDeviceIDStage2 failed : " + ex.ToString());
			}
			return -1;
		}

		/// <summary>
		/// Applies the configured duplicate rules. With bANDThem set, only the combined
		/// name-and-MAC match is tried. Otherwise it tries an either-or match when both rules and
		/// both values are present, then MAC alone, then device name alone, each only while id is
		/// still -1. For example, with only bMacAddr set and a MAC reported, FindDupeOnNicAddress
		/// decides the result; with no rule set it returns -1 at once.
		/// </summary>
		public static int ResolveDeviceIDex(DeviceIDDataEx did)
		{
			int id = -1;
			if (!bMacAddr && !bDeviceName && !bANDThem)
				return id;

			// dev name AND mac
			if (bANDThem)
				id = FindDupeOnDevNameAndMAC(did.deviceName, did.macAddress);
			else
			{
				// mac OR dev name
				if (bMacAddr && bDeviceName && 0 < did.deviceName.Length && 0 < did.macAddress.Length)
					id = FindDupeOnNicAddressOrDeviceName(did.macAddress, did.deviceName);
				// mac
				if (id == -1 && bMacAddr && 0 < did.macAddress.Length)
					id = FindDupeOnNicAddress(did.macAddress);
				// dev name
				if (id == -1 && bDeviceName && 0 < did.deviceName.Length)
					id = FindDupeOnDeviceName(did.deviceName);

			}
			return id;
		}

		/// <summary>
		/// Each stage runs only when the one before returned an idn at or below zero: device ID,
		/// then stage two, then the duplicate rules. Without a debugger attached an unmatched
		/// device returns that non-positive value, so callers must treat it as no match. Any
		/// matched computer is refreshed through UpdateComputerRecord, whose result is not checked;
		/// a created one skips that call because CreateNewComputerRec already made it.
		/// </summary>
		public static int ResolveDeviceID(DeviceIDDataEx did)
		{
			bool update = true;

			int id = ResolveDeviceID(did.deviceID);

			// Stage two - go through more channels before potentially creating a duplicate.  Only do
			// if we didn't find any matches.
			if (id <= 0)
			{
				id = ResolveDeviceIDStage2(did);
				if (id <= 0)
				{
					id = ResolveDeviceIDex(did);
					if (id <= 0)
					{
						// PERFORMANCE ISSUE
						// 
						// Only create new records if the debugger is attached. This attempts to fix
						// perf issues when a lot of agentless devices call ldvul but we don't know
						// much about them since ldiscan hasn't completed.
						if (!System.Diagnostics.Debugger.IsAttached)
							return id;
						id = CreateNewComputerRec(did);
						update = false;
					}
				}
			}					

			if (update)
				UpdateComputerRecord(id, did);
					
			return id;
		}

		/// <summary>
		/// Looks up the computer idn by device ID, first in the cache and then with a
		/// case-insensitive query. A missing key makes the Hashtable return null, and the cast to
		/// int then throws, which the empty catch treats as a miss. Misses are never cached, so an
		/// unknown ID is queried on every call; -1 means not found or error.
		/// </summary>
		public static int ResolveDeviceID(string DeviceID)
		{
			int id = -1;

			// check the cache first
			lock(_DeviceIDCache)
			{
				try
				{
					id = (int)_DeviceIDCache[DeviceID];
					if (id > 0)
						return id;
				}
				catch {}
			}

			try
			{
				CyviViaDatabase db = CyviViaDatabase.GetFresh();
				try
				{
					ArrayList parms = new ArrayList();
					parms.Add(DeviceID);

					string nolock = !db.IsOracle ? " (nolock)" : "";
					string sql = "SELECT Computer_Idn from Computer" + nolock + " where UPPER(DeviceId) = UPPER(?)";

					id = db.ExecuteScalarStringParameters(sql, 0, parms);
					if (id > 0)
					{
						// cache positive results only;
						lock(_DeviceIDCache)
						{
							// Stored under the caller's exact string, so the same ID in different
							// casing gets its own cache entry.
							_DeviceIDCache[DeviceID] = id;
						}

						return id;
					}

				}
				finally
				{
					if (db != null)
						db.Dispose();
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("ResolveDeviceID failed : " + ex.ToString());
			}
			return -1;
		}

		/// <summary>
		/// Turns a string of single-character type codes into a comma list for an SQL IN clause:
		/// '1' becomes 9999, other digits are kept, and any other character is logged and skipped.
		/// For example, "1a35" gives "9999,3,5". Null, empty or all-invalid input gives "", which
		/// callers treat as no type filter.
		/// </summary>
		private static string FormatTypesStringAsInClause(string types)
		{
			if (types == null || types.Length == 0)
				return "";
			// Added 9999 as Mac OS X
			string clause = "";
			foreach (char t in types)
			{
				if (t == '1') 
				{
					clause += "9999,";
					continue; 
				}
				try
				{
					System.Convert.ToInt32(t.ToString());
					clause += t + ",";
				}
				catch
				{
					RollingLog.Log("FormatTypesAsInClause found invalid type {0} specified in types list {1}", t, types);
				}
			}

			clause = clause.Trim( ',' );

			if (clause.Length == 0)
				RollingLog.Log("FormatTypesAsInClause found no valid types in list {0}", types);

			return clause;
		}

		/// <summary>
		/// Returns install commands for patches detected on the computer that are not ignored,
		/// belong to auto-fix vulnerabilities and have not installed successfully, ordered by
		/// publish date and then patch name. With types "13" the filter reads "v.Type in (9999,3)
		/// AND "; an empty filter allows all types. Null on failure is distinct from an empty list.
		/// </summary>
		public static List<CyviVia.ManagementSuite.PatchBiz.WebPatch> GetAllPatches(int Computer_Idn, string types)
		{
			try
			{
				using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
				{
					DataTable dt = null;

					string typesInClause = FormatTypesStringAsInClause(types);
					string typesWhere = "";
					if (typesInClause.Length > 0)
						typesWhere = string.Format("v.Type in ({0}) AND ", typesInClause);

					ArrayList parms = new ArrayList();
					OleDbParameter parmID = new OleDbParameter("ID", OleDbType.Integer);

					parmID.Value = Computer_Idn;
					parms.Add(parmID);
							
					string sql = String.Format(@"SELECT p.UniqueFilename, p.Hash, p.Commands, p.Patch_Idn, v.Vendor, v.Lang, v.Type, v.PublishDate, v.Title, v.Vul_ID, cv.Patch " +
						"from CVDetected cv (nolock), Vulnerability v (nolock), Patch p (nolock) where " +
						@"p.UniqueFileName = cv.Patch AND p.Vulnerability_Idn = v.Vulnerability_Idn AND
							cv.Vulnerability_Idn = v.Vulnerability_Idn AND
							p.Ignore = 0 AND
							v.AutoFix = 1 AND
							{0}
							cv.Computer_Idn= ? AND
							cv.PatchInstallSucceeded = 0
							ORDER BY v.PublishDate, p.Name", typesWhere);

					// The lock hint is not valid Oracle syntax, so it is removed from the SQL text
					// before the query runs.
					if (db.IsOracle)
						sql = sql.Replace("(nolock)", "");

					dt = db.ExecuteDataTableWithOleDBParameters(sql, parms);

					return CyviVia.ManagementSuite.PatchBiz.WebPatch.GetPatches(dt, CyviVia.ManagementSuite.PatchBiz.WebPatch.CommandsToGet.InstallOnly);													
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Failed to GetAllPatches : {0}", ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// Returns the uninstall commands for a named patch only when the computer's CV results
		/// show that patch as detected; the name comparison is case-sensitive. No results, no
		/// matching entry or no patch row give an empty WebPatch, while an exception gives null.
		/// </summary>
		public static CyviVia.ManagementSuite.PatchBiz.WebPatch GetPatchUninstallInfo(int computer_Idn, string patchName)
		{
			try
			{
				// Uses the shared DB.db instance instead of a fresh connection.
				CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;

				DataTable dt = null;

					
				// Traverse the CV entries to see if this one is already detected.
				CyviVia.ManagementSuite.PatchBiz.CVResults cvResults = CyviVia.ManagementSuite.PatchBiz.CVResults.Find(computer_Idn);
				if (cvResults == null)
				{
					return CyviVia.ManagementSuite.PatchBiz.WebPatch.NewEmpty();
				}
				else
				{
					foreach (CyviVia.ManagementSuite.PatchBiz.CVResult entry in cvResults.EntriesTable.Values)
					{
						if (entry.PatchDetected == CyviVia.ManagementSuite.PatchBiz.Vulnerability.PatchDetectedEnum.Detected &&
							patchName.CompareTo(entry.Patch) == 0)
						{
							// If all is well, we know the patch is still installed on the machine.  Go ahead and query the database.	

							ArrayList parms = new ArrayList();
							OleDbParameter parm;

							parm = new OleDbParameter("Name", OleDbType.VarWChar);
							parm.Value = patchName;
							parms.Add(parm);
							parm = new OleDbParameter("Vulnerability_Idn", OleDbType.Integer);
							// The vulnerability idn is looked up from the entry's Vul_ID and
							// language, so the patch row must belong to that exact vulnerability.
							parm.Value = CyviVia.ManagementSuite.PatchBiz.VulnerabilityCache.LookupIdn(entry.Vul_ID, entry.Lang);
							parms.Add(parm);
							string sql = "SELECT p.UniqueFilename, p.Hash, p.Commands, p.Patch_Idn, v.Vendor, v.Lang, v.Type, v.Title from Vulnerability v (nolock), Patch p (nolock) where " +
								@"p.Vulnerability_Idn = v.Vulnerability_Idn AND
							p.UniqueFilename = ? AND v.Vulnerability_Idn = ?";

							if (db.IsOracle)
								sql = sql.Replace("(nolock)", "");

							dt = db.ExecuteDataTableWithOleDBParameters(sql, parms);
							List<CyviVia.ManagementSuite.PatchBiz.WebPatch> list = CyviVia.ManagementSuite.PatchBiz.WebPatch.GetPatches(dt, 
								CyviVia.ManagementSuite.PatchBiz.WebPatch.CommandsToGet.UninstallOnly);
							if (list.Count == 0)
								return CyviVia.ManagementSuite.PatchBiz.WebPatch.NewEmpty();
							return list[0];
						}
					}
					return CyviVia.ManagementSuite.PatchBiz.WebPatch.NewEmpty();
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Failed to GetPatchUninstallInfo : {0}", ex.ToString());
				return null;
			}
		}


		/// <summary>
		/// Adds groupIdn and all of its descendants, depth first and as strings, in the order the
		/// query returns children; group 5 with children 7 and 8, where 7 has child 9, gives
		/// "5","7","9","8". A negative idn is added but not expanded, which carries the special -1
		/// and -2 ids through to GetAllPatchesForGroup. A failed query is logged and ends only that
		/// branch.
		/// </summary>
		private static void RecurseGroups(int groupIdn, ref ArrayList groupIdnList)
		{
			groupIdnList.Add(groupIdn.ToString());
			if (groupIdn < 0)
			{
				return;
			}

			RollingLog.Log("RecurseGroups, adding {0}", groupIdn);

			try
			{
				DataTable dt = null;
				
				using ( CyviViaDatabase db = CyviViaDatabase.GetFresh() )
				{
					ArrayList parms = new ArrayList();
					OleDbParameter parm = new OleDbParameter("ID", OleDbType.Integer);

					parm.Value = groupIdn;
					parms.Add(parm);
					// Note - we don't insert groups here - we depend on migration that put them into the database
					dt = db.ExecuteDataTableWithOleDBParameters("SELECT cg.CustomGroup_Idn\r\n" +
						"\t\t\t\t\t\t\t\tFROM CustomGroup cg\r\n" +
						"\t\t\t\t\t\t\t\tWHERE cg.ParentCustomGroup_Idn = ?", parms);
				}

				// Recursion starts after the connection is disposed, so only one connection is
				// open at a time however deep the tree is.
				foreach (DataRow row in dt.Rows)
				{
					RecurseGroups(System.Convert.ToInt32(row["CustomGroup_Idn"]), ref groupIdnList);
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Failed in RecurseGroups : {0}", ex.ToString());
			}
		}

		/// <summary>
		/// Resolves the group given as a guid or an idn, expands it to its whole subtree, and asks
		/// for patches in any of those groups; a negative resolved id is passed on alone.
		/// </summary>
		public static List<CyviVia.ManagementSuite.PatchBiz.WebPatch> GetPatchesForGroup(int Computer_Idn, string sGroupID, bool autofixOnly)
		{ 				
			// Get a list of group idn's
			ArrayList groupIdnList = new ArrayList();
			int Group_Idn = CyviVia.ManagementSuite.Data.ECustomGroup.GetGroupIdnFromPossibleGuid(sGroupID);

			RecurseGroups(Group_Idn, ref groupIdnList);
			string tmpGroupIdns = "";
			foreach (string idn in groupIdnList)
			{
				tmpGroupIdns += idn + ",";
			}
			tmpGroupIdns = tmpGroupIdns.TrimEnd(',');
			List<CyviVia.ManagementSuite.PatchBiz.WebPatch> wp = GetAllPatchesForGroup(Computer_Idn, tmpGroupIdns, autofixOnly);
			return wp;
		}



		/// <summary>
		/// GroupID is either a comma list of group idns or one special id: "-1" limits to alert
		/// vulnerabilities and "-2" to compliance ones, while any other negative value throws and
		/// the catch turns that into null. An empty string returns null at once. autofixOnly adds
		/// the auto-fix filter.
		/// </summary>
		private static List<CyviVia.ManagementSuite.PatchBiz.WebPatch> GetAllPatchesForGroup(int Computer_Idn, string GroupID, bool autofixOnly)
		{
			if (GroupID.Length == 0)
				return null;

			try
			{
				using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
				{
					DataTable dt = null;

					ArrayList parms = new ArrayList();
					OleDbParameter parm = new OleDbParameter("ComputerID", OleDbType.Integer);

					parm.Value = Computer_Idn;
					parms.Add(parm);
					string group_sql = "";
					string group_id_sql = "";

					if (GroupID.StartsWith("-"))
					{
						if (GroupID == "-1")
						{
							group_id_sql = "AND v.Alert = 1";
						}
						else if (GroupID == "-2")
						{
							group_id_sql = "AND v.Compliance = 1";
						}
						else
						{
							throw new Exception(string.Format("Unknown special group id in GetAllPatchesForGroup: {0}", GroupID));
						}
					}
					else
					{
						// The group idns go into the SQL as text rather than as parameters, so the
						// computer idn remains the only positional parameter.
						group_sql = ", CustomGroupVuln cgv";
						// Add a clause for the group id
						group_id_sql = string.Format("AND cgv.Member_Idn = v.Vulnerability_Idn AND cgv.CustomGroup_Idn in ({0})", GroupID);
					}
					
					// We have some weirdness here...this query is painfully slow on the second iteration through it
					// for some reason (if you take the suspect table joins out, it's instaneous).  So, we'll help
					// VistaDB a little bit and put a NOLOCK in there...this is done throughout the CVScanner and K-script
					// interfaces.
					string sql = string.Format(@"SELECT p.UniqueFilename, p.Hash, p.Commands, p.Patch_Idn, v.Vendor, v.Lang, v.Type, v.PublishDate, v.Title, v.Vul_ID, cv.Patch
					FROM CVDetected cv (nolock), Vulnerability v (nolock), Patch p (nolock) {0}
					WHERE p.UniqueFileName = cv.Patch AND p.Vulnerability_Idn = v.Vulnerability_Idn
					{1}
					AND cv.Vulnerability_Idn = v.Vulnerability_Idn
					AND p.Ignore = 0
					AND cv.Computer_Idn= ?
					{2}
					ORDER by v.PublishDate, p.Name", group_sql, group_id_sql, autofixOnly ? "AND v.Autofix = 1" : "");

					if (db.IsOracle)
						sql = sql.Replace("(nolock)", "");

					dt = db.ExecuteDataTableWithOleDBParameters(sql, parms);

					return CyviVia.ManagementSuite.PatchBiz.WebPatch.GetPatches(dt, CyviVia.ManagementSuite.PatchBiz.WebPatch.CommandsToGet.InstallOnly);
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Failed in GetPatchesForGroup : {0}", ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// VulnerabilityIDs is either "all", in any case, for every detected patch, or a list split
		/// on ';' or ','. Each entry is bound as its own parameter after the computer idn, matching
		/// placeholder order. For "V1;V2" the filter is "AND v.Vul_Id in (?,?)" with parameters
		/// computer idn, "V1", "V2"; an empty entry from a trailing separator becomes an
		/// empty-string parameter.
		/// </summary>
		public static List<CyviVia.ManagementSuite.PatchBiz.WebPatch> GetPatchesForVulnerability(int Computer_Idn, string VulnerabilityIDs)
		{
			try
			{

				using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
				{
					DataTable dt = null;

					ArrayList parms = new ArrayList();
					OleDbParameter parm = new OleDbParameter("ComputerID", OleDbType.Integer);
					parm.Value = System.Convert.ToInt32(Computer_Idn);
					parms.Add(parm);

					string vulnerability_sql = "";
					string[] valEntries = VulnerabilityIDs.Split( ';', ',' );
					if ("all" != VulnerabilityIDs.ToLower())
					{						
						string wString = "";
						foreach (string s in valEntries)
						{
							parm = new OleDbParameter("VulID", OleDbType.VarWChar);
							parm.Value = s;
							parms.Add(parm);
							if (wString.Length > 0)
								wString += ",";
							wString += "?";
						}
						vulnerability_sql = string.Format("AND v.Vul_Id in ({0})", wString);
					}

					string sql = string.Format(@"SELECT p.UniqueFilename, p.Hash, p.Commands, p.Patch_Idn, v.Vendor, v.Lang, v.Type, v.Title, v.Vul_ID, v.PublishDate, cv.Patch from CVDetected cv (nolock), Vulnerability v (nolock), Patch p (nolock) where 
						p.UniqueFileName = cv.Patch AND p.Vulnerability_Idn = v.Vulnerability_Idn AND
						p.Ignore = 0 AND
						cv.Vulnerability_Idn = v.Vulnerability_Idn AND 
						cv.Computer_Idn= ?
						{0}
						ORDER by v.PublishDate, p.Name",
						vulnerability_sql);
					
					if (db.IsOracle)
						sql = sql.Replace("(nolock)", "");

					dt = db.ExecuteDataTableWithOleDBParameters(sql, parms);
					RollingLog.Log("GetPatchesForVulnerability for computer idn {0} had sql '{1}'", Computer_Idn, sql);
					RollingLog.Log("Parameter: {0}", parms[0]);
					RollingLog.Log("Number of rows in results: {0}", dt.Rows.Count);

					List<CyviVia.ManagementSuite.PatchBiz.WebPatch> returnPatches = CyviVia.ManagementSuite.PatchBiz.WebPatch.GetPatches(dt, CyviVia.ManagementSuite.PatchBiz.WebPatch.CommandsToGet.InstallOnly);
					return returnPatches;
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Failed to GetPatchesForVulnerability : {0}", ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// A computer counts as compliant when none of its detected vulnerabilities is flagged
		/// Compliance, that is, when the count is zero. Any error returns false, so a failure reads
		/// as non-compliant.
		/// </summary>
		public static bool IsCompliant(int computerIdn)
		{
			try
			{
				ArrayList parms = new ArrayList();
				parms.Add(computerIdn.ToString());

				using ( CyviViaDatabase db = CyviViaDatabase.GetFresh() )
				{
					string sql = @"select count(v.vulnerability_Idn) from vulnerability v (nolock), CVDetected cv (nolock)
								WHERE v.Compliance = 1 AND cv.Computer_Idn = ? AND v.Vulnerability_Idn = cv.Vulnerability_Idn";
					if (db.IsOracle)
						sql = sql.Replace("(nolock)", "");
					int val = db.ExecuteScalarStringParameters(sql, 0, parms);
					return ( 0 >= val );
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				return false;
			}
		}
	}
}
