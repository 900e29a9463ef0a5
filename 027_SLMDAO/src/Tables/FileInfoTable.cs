/*
 * Names the FileInfo table, whose rows describe executables by name, size and four version parts,
 * plus user-set Title, Vendor and Version and flags such as Discovered. FileInfo_Idn is the name
 * other tables use to point at a file: ProductFile, FileInfoInstance and SLM_ProductUsageFile all
 * have a column with this name.
 */
using System;

namespace SLM.DAO.Tables
{
    public class FileInfoTable
    {
        public FileInfoTable() { }
        /// <summary>
        /// Used as the {n} table placeholder; the ProductFile queries join it on FileInfo_Idn.
        /// </summary>
        public static readonly string TableName = "FileInfo";
        /// <summary>
        /// The map queries compare this column with ProductFile.FileInfo_Idn to reach file names
        /// and sizes.
        /// </summary>
        public static readonly string FileInfo_Idn = "FileInfo_Idn";
        /// <summary>
        /// Name of the executable IE AraxRun.exe
        /// </summary>
        public static readonly string FileName = "FileName";
        /// <summary>
        /// Size of the executable in bytes
        /// </summary>
        public static readonly string FileSize = "FileSize";
        /// <summary>
        /// User defined title
        /// </summary>
        public static readonly string Title = "Title";
        /// <summary>
        /// User defined vendor
        /// </summary>
        public static readonly string Vendor = "Vendor";
        /// <summary>
        /// User defined version
        /// </summary>
        public static readonly string Version = "Version";
        /// <summary>
        /// Has the user looked at this file info before
        /// </summary>
        public static readonly string Discovered = "Discovered";
        /// <summary>
        /// Action, PatchAction, ScanMethod, UserEdit, Virtual and QuickCRC are further FileInfo
        /// columns, defined only by name here.
        /// </summary>
        public static readonly string Action = "Action";
        public static readonly string PatchAction = "PatchAction";
        public static readonly string ScanMethod = "ScanMethod";
        public static readonly string UserEdit = "UserEdit";
        public static readonly string Virtual = "Virtual";
        public static readonly string QuickCRC = "QuickCRC";
        /// <summary>
        /// For BDC this is the running time of the executable.
        /// </summary>
        public static readonly string TimeStamp = "TimeStamp";

        /// <summary>
        /// Major version of the executable
        /// </summary>
        public static readonly string VersionMajor = "VersionMajor";

        /// <summary>
        /// Minor version of the executable
        /// </summary>
        public static readonly string VersionMinor = "VersionMinor";

        /// <summary>
        /// Maintenance version of the executable
        /// </summary>
        public static readonly string VersionMaint = "VersionMaint";

        /// <summary>
        /// Build version of the executable
        /// </summary>
        public static readonly string VersionBuild = "VersionBuild";

        /// <summary>
        /// Original FileInfo_Idn, used for ESID App.
        /// </summary>
        public static readonly string OriginalID = "OriginalID";

    }
}
