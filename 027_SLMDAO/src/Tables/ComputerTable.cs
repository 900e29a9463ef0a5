/*
 * Names the Computer inventory table and its columns as static readonly strings, so queries can
 * insert them into SQL text with string.Format. Because these are readonly fields and not const,
 * callers read the values at run time, and changing a string here changes every query that formats
 * it without recompiling those callers. The class holds no instance state; the empty constructor
 * only allows new ComputerTable(), which no member needs.
 */
using System;

namespace SLM.DAO.Tables
{
    public class ComputerTable
    {
        public ComputerTable() { }

        /// <summary>
        /// Used as the {n} table placeholder wherever a query reads computers.
        /// </summary>
        public static readonly string TableName = "Computer";
        /// <summary>
        /// The same text, Computer_Idn, is the column name in Operating_System, FileInfoInstance,
        /// ProductComputer, ProductUsageResult and ScopeComputer, so joins to those tables compare
        /// columns with this name.
        /// </summary>
        public static readonly string Computer_Idn = "Computer_Idn";
        public static readonly string DeviceId = "DeviceId";
        public static readonly string Type = "Type";
        public static readonly string NTDomainController = "NTDomainController";
        /// <summary>
        /// DeviceName is separate from Description and DisplayName; each is its own column, and
        /// queries must pick the one they need.
        /// </summary>
        public static readonly string DeviceName = "DeviceName";

        /// <summary>
        /// the device name in console "Active Directory Service Interfaces (ADSI)"
        /// </summary>
        public static readonly string Description = "Description";

        /// <summary>
        /// This is the username that appears when you click the User tab in the 
        /// system detail window in the DALSALOR console. It is the first part of a 
        /// Windows NT login name.
        /// </summary>
        public static readonly string LoginName = "LoginName";

        public static readonly string FullName = "FullName";

        public static readonly string DisplayName = "DisplayName";

        /// <summary>
        /// SWNumFiles holds the name of a column that sits beside the scan date columns in the same
        /// row.
        /// </summary>
        public static readonly string SWNumFiles = "SWNumFiles";
        /// <summary>
        /// This is the last time the device was scanned. It definitely gets 
        /// updated when and only when a scan happens, so it is a reliable bet. 
        /// It is displayed on the Hardware tab in the details window.
        /// </summary>
        public static readonly string HWLastScanDate = "HWLastScanDate";
        /// <summary>
        /// This is the last time a software diff scan returned any change. 
        /// It's not in any console UI but could be useful for compliance 
        /// queries to find out which devices need to be rescanned. 
        /// Or you could query for devices that haven't been scanned in a 
        /// while and include this column in the query.
        /// </summary>
        public static readonly string SWLastScanDate = "SWLastScanDate";
        /// <summary>
        /// Each of the following LastScanDate names is its own column, one per kind of scan, so a
        /// query about one scan type reads only its own date.
        /// </summary>
        public static readonly string VALastScanDate = "VALastScanDate";
        public static readonly string SpywareLastScanDate = "SpywareLastScanDate";
        public static readonly string SecurityLastScanDate = "SecurityLastScanDate";
        public static readonly string UpdateLastScanDate = "UpdateLastScanDate";
        public static readonly string UserDefinedLastScanDate = "UserDefinedLastScanDate";
        public static readonly string BlockedLastScanDate = "BlockedLastScanDate";
        public static readonly string PatchSWLastScanDate = "PatchSWLastScanDate";
        public static readonly string PatchDriversLastScanDate = "PatchDriversLastScanDate";
        public static readonly string PatchAVLastScanDate = "PatchAVLastScanDate";
        public static readonly string ComplianceLastScanDate = "ComplianceLastScanDate";

        /// <summary>
        /// This is the Core where the device's Hardware inventory is stored.
        /// </summary>
        public static readonly string InventoryServer = "InventoryServer";
        /// <summary>
        /// The same Notify_On_Change text is also a column name in FileInfoInstance, so a query
        /// joining both tables must qualify it with the table name.
        /// </summary>
        public static readonly string Notify_On_Change = "Notify_On_Change";
        public static readonly string PrimaryOwner = "PrimaryOwner";
        public static readonly string LastUpdInvSvr = "LastUpdInvSvr";
        public static readonly string ScanType = "ScanType";
        public static readonly string DomainName = "DomainName";
        public static readonly string Model = "Model";
        public static readonly string Manufacturer = "Manufacturer";
        public static readonly string Workgroup = "Workgroup";
        public static readonly string ModelNum = "ModelNum";
        public static readonly string FlpyDrvCnt = "FlpyDrvCnt";
        public static readonly string RAMCache = "RAMCache";
        public static readonly string OS2Comment = "OS2Comment";
        public static readonly string NetwareAddr = "NetwareAddr";
        public static readonly string NumMultiMedFiles = "NumMultiMedFiles";
        public static readonly string MultiMedSize = "MultiMedSize";
        public static readonly string MultiMedExt = "MultiMedExt";
        /// <summary>
        /// ComputerExistsTime and RecordDate are separate columns from the scan dates above.
        /// </summary>
        public static readonly string ComputerExistsTime = "ComputerExistsTime";
        public static readonly string LastDeployedOSImage = "LastDeployedOSImage";
        public static readonly string Coprocessor = "Coprocessor";
        public static readonly string PMMU = "PMMU";
        public static readonly string ComputerLocation = "ComputerLocation";
        public static readonly string LDAPLocation = "LDAPLocation";
        public static readonly string OwnerPhone = "OwnerPhone";
        public static readonly string OwnerEmail = "OwnerEmail";
        public static readonly string CompanyName = "CompanyName";
        /// <summary>
        /// IpmiGuid and AMTGuid are two separate identifier columns, distinct from DeviceId.
        /// </summary>
        public static readonly string IpmiGuid = "IpmiGuid";
        public static readonly string AMTGuid = "AMTGuid";
        public static readonly string ServerType = "ServerType";
        public static readonly string HWMonitoringType = "HWMonitoringType";
        public static readonly string MainBoardOEM_Name = "MainBoardOEM_Name";
        public static readonly string SystemOEM_Name = "SystemOEM_Name";
        public static readonly string WorkflowStatusId = "WorkflowStatusId";
        public static readonly string DSViewPort = "DSViewPort";
        /// <summary>
        /// RecordDate is the last column name defined here; columns not listed need literal names
        /// in queries.
        /// </summary>
        public static readonly string RecordDate = "RecordDate";
    }
}
