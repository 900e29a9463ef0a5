/*
 * Moves device records between the UNMANAGEDNODES table and managed computer records.
 * TranslateUnManagedIds reads each unmanaged row through UnManagedRow.ToMachineData into a
 * MACHINE_DATA, finds or inserts the matching computer through TaskApi, then deletes the rows, all
 * inside one database transaction. ConvertToUnManagedDevice goes the other way: it loads a
 * computer's MACHINE_DATA and, unless a row with the same host name or MAC address already exists,
 * adds one through InsertUnmanagedDevice. Row conversion failures are wrapped in the private
 * ConversionException so the batch loop can tell them apart from other errors.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	[ComVisible(true), 
	Guid("4BC852AA-4D69-4514-AEC9-3E2009A8A153")]
	[ClassInterface(ClassInterfaceType.None)]
	public class UnManagedApi : IUnManagedApi
	{
		/// <summary>
		/// Matches the two scan-type strings exactly and case-sensitively; they are the same text
		/// as the UnManagedRow constants. Null or any other text, such as "unmanaged device", gives
		/// false.
		/// </summary>
		public static bool IsUnmanagedMachine(string scanType)
		{
			if (scanType == null)
				return false;
			
			if (scanType.Equals("Unmanaged Device")) return true;
			if (scanType.Equals("Unmanaged Server")) return true;
			

			return false;
		}

		public class UnManagedRow
		{
            public const string UnmanagedNodeScanType = "Unmanaged Device";
			public const string UnmanagedServerScanType = "Unmanaged Server";

			public static MACHINE_DATA ToMachineData(int id)
			{
				return UnManagedApi.UnManagedRow.ToMachineData( CyviViaDatabase.Get(), id );
			}
			/// <summary>
			/// Builds a MACHINE_DATA from one UNMANAGEDNODES row. Every failure comes out as
			/// ConversionException, which TranslateUnManagedIds counts per id instead of aborting.
			/// A missing row is turned into a plain exception so it is wrapped the same way. Host
			/// name and NetBIOS name both take NODENAME, and empty columns become null through
			/// GetValue.
			/// </summary>
			public static MACHINE_DATA ToMachineData(CyviViaDatabase database, int id)
			{
				try
				{
					System.Data.DataRow row = database.ExecuteRow("UnManagedNodes", id);
					if (row == null) throw new Exception();
					MACHINE_DATA machineData = new MACHINE_DATA();
					machineData.szDeviceID = "Unassigned";
					machineData.szDisplayName = UnManagedApi.UnManagedRow.GetDisplayName(row);
					machineData.szHostName = GetValue(row, "NODENAME");
					machineData.szNetBIOSName = GetValue(row, "NODENAME");
					machineData.szIP = GetValue(row, "IPADDRESS");
					machineData.szIPSubnetMask = GetValue(row, "SUBNETMASK");
					machineData.szLoginName = GetValue(row, "CURRENTUSER");
					machineData.szMACAddress = GetValue(row, "PHYSADDRESS");
					// The scan type is always the node constant, whatever the row holds.
					machineData.szScanType = UnmanagedNodeScanType;
					return machineData;
				}
				catch(Exception e)
				{
					throw new ConversionException(e);
				}
			}
			/// <summary>
			/// Returns null for DBNull, for text that is empty after trimming, and for a column the
			/// row lacks, because the indexer's exception is caught. Callers therefore only test
			/// for null.
			/// </summary>
			private static string GetValue(System.Data.DataRow row, string columnName)
			{
				try
				{
					if (DBNull.Value == row[columnName]) return null;
					string s = row[columnName].ToString().Trim();
					if (s.Length == 0) return null;
					return s;
				}
				catch
				{
					return null;
				}
			}
			/// <summary>
			/// Picks the most specific identifier present, because each later non-null value
			/// overwrites the earlier one. NODENAME beats PHYSADDRESS, which beats the unpadded
			/// IPADDRESS. For example, with NODENAME null and both addresses set, the physical
			/// address is returned. With all three null the result is the empty string; null comes
			/// back only on an exception.
			/// </summary>
			protected static string GetDisplayName(System.Data.DataRow row)
			{
				try
				{
					string nodeName = "";
					if (GetValue(row, "IPADDRESS") != null) 
						nodeName = IpAddressString.Unpad(GetValue(row, "IPADDRESS"));
					if (GetValue(row, "PHYSADDRESS") != null) 
						nodeName = GetValue(row, "PHYSADDRESS");
					if (GetValue(row, "NODENAME") != null) 
						nodeName = GetValue(row, "NODENAME");

					return nodeName;
				}
				catch
				{
					return null;
				}
			}
			


		}

		private class ConversionException : Exception
		{
			public ConversionException(Exception innerException) : base ("", innerException)
			{
			}
		}
		/// <summary>
		/// Converts each unmanaged id to a computer id within one transaction. Successful ids are
		/// packed from the front in input order, so after a failure the trailing slots stay 0. For
		/// example, ids {4, 9, 12} with 9 failing give {c4, c12, 0}. Every input id is deleted from
		/// UNMANAGEDNODES whether it converted or not. Returns true only when no id failed; any
		/// exception other than ConversionException ends in rollback and false.
		/// </summary>
		public static bool TranslateUnManagedIds(CyviViaDatabase database, int[] unManagedIds, out int[] computerIds)
		{
			computerIds = null;
			try
			{
				database.BeginTransaction();
				UnManagedApi.UnManagedRow unManagedRow = new UnManagedApi.UnManagedRow();
				TaskApi taskApi = new TaskApi();
                computerIds = new int[unManagedIds.Length];
				int i = 0;
				int nErrors = 0;
				foreach (int id in unManagedIds)
				{
					try
					{
						MACHINE_DATA machineData = UnManagedRow.ToMachineData(database, id);

						int computerId;
						// An existing computer that matches the MAC address and display name is
						// reused. A new machine is inserted only when none is found, so converting
						// the same device twice doesn't create a second computer.
						if (!taskApi.FindObjidViaMACAddressAndName( database, machineData.szMACAddress, machineData.szDisplayName, out computerId ))
						 {
							 computerId = taskApi.InsertOrUpdateMachineInDb(database, machineData);
						 }
						computerIds[i++] = computerId;
					}
					catch(UnManagedApi.ConversionException ex)
					{
						// Only conversion failures are counted and skipped. Errors from the
						// TaskApi lookup or insert reach the outer catch and abort the whole
						// batch.
						RollingLog.Log("Failed to convert {0} to a computer node : {1}", id, ex.ToString());
						nErrors++;
					}
				}
				// Runs after the loop, so the delete and all the inserts commit or roll back
				// together.
				database.ExecuteDelete( "UNMANAGEDNODES", unManagedIds );
				database.CommitTransaction();
				return nErrors == 0;
			}
			catch(Exception e)
			{
				database.RollbackTransaction();
				RollingLog.Log("TranslateUnManagedIdts failed: " + e.Message);
				return false;
			}
		}
		/// <summary>
		/// COM entry point; it behaves the same way on the shared database.
		/// </summary>
		public bool TranslateUnManagedIds(int[] unManagedIds, out int[] computerIds)
		{
			return TranslateUnManagedIds( CyviViaDatabase.Get(), unManagedIds, out computerIds );
		}

		/// <summary>
		/// Inserts one UNMANAGEDNODES row and returns ExecuteInsertP's result. It returns 0 when
		/// the group id doesn't resolve or anything throws, and ConvertToUnManagedDevice treats a
		/// result above 0 as success.
		/// </summary>
		public int InsertUnmanagedDevice(string deviceGroupId, string nodeName, string ipAddress, string subnetMask,
			string physAddress, string osName, bool cbaPresent, string currentUser,
			string workGroup, DateTime firstScanTime, DateTime lastScanTime, int numTimesScanned)
		{
            try 
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                
                //get the right deviceGroup_idn
                int deviceGroup_idn = database.ExecuteScalarP("SELECT DEVICEGROUPINFO_IDN FROM DEVICEGROUPINFO WHERE GROUPID = ?", deviceGroupId);

                // A result of 0 or less means no DEVICEGROUPINFO row matched the group id, so
                // nothing is inserted.
                if (deviceGroup_idn <= 0)
                {
                    RollingLog.Log("GroupId {0} was missing - couldn't move a computer from computer to unmanagednodes", deviceGroupId);
                    return 0;
                }

                // Column names and values pair by position, marked A to L, so a new column needs
                // both entries at the same place. cbaPresent is stored as "Y" or "N".
                return database.ExecuteInsertP("UNMANAGEDNODES",
                                new string[] {
                                                        "NODENAME",                 // A
                                                        "DEVICEGROUPINFO_IDN",      // B
                                                        "IPADDRESS",                // C
                                                        "SUBNETMASK",               // D
                                                        "PHYSADDRESS",              // E
                                                        "OSNAME",                   // F
                                                        "CBAPRESENT",               // G
                                                        "CURRENTUSER",              // H
                                                        "WORKGROUP",                // I
                                                        "FIRSTSCANTIME",            // J
                                                        "LASTSCANTIME",             // K
                                                        "NUMBEROFSCAN",             // L
                                            },
                                new object[] {
                                                        nodeName,           // A
                                                        deviceGroup_idn,    // B
                                                        ipAddress,          // C
                                                        subnetMask,         // D
                                                        physAddress,        // E
                                                        osName,             // F
                                                        cbaPresent ? "Y" : "N", // G
                                                        currentUser,        // H
                                                        workGroup,          // I
                                                        firstScanTime,      // J
                                                        lastScanTime,       // K
                                                        numTimesScanned,    // L
                                            });
            
            }
            catch ( Exception ex )
            {
                Trace.WriteLine(string.Format("Exception in InsertUnmanagedDevice : {0}", ex));
                return 0;
            }
		}

		/// <summary>
		/// Returns true when the computer now has an unmanaged counterpart. Either a row already
		/// matches its host name or MAC address, or a new one is inserted under group id "000000"
		/// with today as first and last scan time and zero scans. Returns false when the computer's
		/// data can't be loaded, when the insert gives 0, or when anything throws (logged at debug
		/// level).
		/// </summary>
		public bool ConvertToUnManagedDevice(int computerIdn)
		{
            try
            {
                CyviViaDatabase database = CyviViaDatabase.Get();
                TaskApi taskapi = new TaskApi();
                MACHINE_DATA info = new MACHINE_DATA();
                ArrayList curSearchFields = new ArrayList(); 

                if (taskapi.GetMachineData(computerIdn, out info))
                {
                    System.Text.StringBuilder WhereClause = new System.Text.StringBuilder();
                    // Each non-empty identifier adds one OR-ed condition and its parameter in the
                    // same order, so the ? placeholders line up with curSearchFields. For example,
                    // with both host and MAC set the clause is "(NODENAME = ?) OR (PHYSADDRESS =
                    // ?)" with two parameters.
                    if ((info.szHostName != null) && (info.szHostName.Length > 0))
                    {
                        WhereClause.Append("(NODENAME = ?)");
                        curSearchFields.Add(info.szHostName);
                    }

                    if ((info.szMACAddress != null) && (info.szMACAddress.Length > 0))
                    {
                        if (WhereClause.Length > 0)							// do we need to add an OR?
						    WhereClause.Append(" OR ");
						
                        WhereClause.Append("(PHYSADDRESS = ?)");
                        curSearchFields.Add(info.szMACAddress);
                    }

                    string selectQuery = String.Format("SELECT COUNT(*) FROM UNMANAGEDNODES WHERE {0}", WhereClause.ToString());

                    if (database.ExecuteScalarP(selectQuery, curSearchFields.ToArray()) == 0)
                        return (InsertUnmanagedDevice("000000", info.szHostName, info.szIP, info.szIPSubnetMask, info.szMACAddress, "", false, "", "", DateTime.Today, DateTime.Today, 0) > 0);
                    else
                        return true;

                }
            }
            catch (Exception ex)
            {
                RollingLog.LogDebug("Exception in ConvertToUnManagedDevice : {0}", ex.ToString());
            }
            return false;
		}

		/// <summary>
		/// True when a row with this UNMANAGEDNODES_IDN exists in the shared database.
		/// </summary>
		public bool IsInDb(int unmanagedIdn )
		{
            string selectQuery = "SELECT COUNT(*) FROM UNMANAGEDNODES WHERE UNMANAGEDNODES_IDN = ?";
            int count = CyviViaDatabase.Get().ExecuteScalarP(selectQuery, unmanagedIdn);
			return count > 0;
		}
	}
}
