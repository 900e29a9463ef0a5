/*
 * Names the FileInfoInstance table, whose rows tie a FileInfo_Idn to a Computer_Idn and carry the
 * path, attributes, version resource strings and SCM session counters. Because both keys are
 * columns here, a join through this table connects computers to files.
 */
namespace SLM.DAO.Tables
{
    public class FileInfoInstanceTable
    {
        public FileInfoInstanceTable() { }

        public static readonly string TableName = "FileInfoInstance";

        /// <summary>
        /// Computer_Idn matches the Computer table column of the same name.
        /// </summary>
        public static readonly string Computer_Idn = "Computer_Idn";

        public static readonly string FileInfoInstance_Idn = "FileInfoInstance_Idn";

        // 0 = Unknown
        // 1 = Executable
        // 2 = Document
        // 3 = Virtual Platform
        public static readonly string SoftwareType = "SoftwareType";

        /// <summary>
        /// ExeName, Path and DOSName are stored per instance, apart from FileInfo.FileName.
        /// </summary>
        public static readonly string ExeName = "ExeName";
        
        /// <summary>
        /// The version of the executable
        /// </summary>
        public static readonly string FileDate = "FileDate";
        
        /// <summary>
        /// full path where the exe is
        /// IE c:\\ldclient
        /// </summary>
        public static readonly string Path = "Path";
        
        /// <summary>
        /// AttRead, AttSystem and AttHidden are three separate attribute columns rather than one
        /// bit mask; AccessMask is its own column.
        /// </summary>
        public static readonly string AttRead = "AttRead";

        public static readonly string AttSystem = "AttSystem";

        public static readonly string AttHidden = "AttHidden";

        /// <summary>
        /// Do we notify this computer about changes taking place on this file
        /// </summary>
        public static readonly string Notify_On_Change = "Notify_On_Change";

        public static readonly string AccessMask = "AccessMask";

        public static readonly string DOSName = "DOSName";

        /// <summary>
        /// The Orig columns and CompanyName to CreatorID hold text from the file's version
        /// resource, kept per instance.
        /// </summary>
        public static readonly string OrigFilename = "OrigFilename";

        public static readonly string OrigVendor = "OrigVendor";

        public static readonly string OrigName = "OrigName";

        public static readonly string OrigVersion = "OrigVersion";

        public static readonly string CompanyName = "CompanyName";

        public static readonly string FileDesc = "FileDesc";

        public static readonly string IntName = "IntName";

        public static readonly string Copyright = "Copyright";

        public static readonly string Trademark = "Trademark";

        public static readonly string ProdName = "ProdName";

        public static readonly string ProdVers = "ProdVers";

        public static readonly string Comments = "Comments";

        public static readonly string PrivateBld = "PrivateBld";

        public static readonly string CreatorID = "CreatorID";

        /// <summary>
        /// AssocRecs is one more per-instance column, defined only by name here.
        /// </summary>
        public static readonly string AssocRecs = "AssocRecs";

        /// <summary>
        /// FileInfo_Idn links this instance to the shared FileInfo row.
        /// </summary>
        public static readonly string FileInfo_Idn = "FileInfo_Idn";

        /// <summary>
        /// The SCM_ columns hold session time, counts, denied sessions, last user, last session and
        /// discovery date for this file on this computer.
        /// </summary>
        public static readonly string SCM_TotalSessionTime = "SCM_TotalSessionTime";

        public static readonly string SCM_SessionCount = "SCM_SessionCount";

        public static readonly string SCM_SessionsDenied = "SCM_SessionsDenied";

        public static readonly string SCM_LastUser = "SCM_LastUser";

        public static readonly string SCM_LastSessionStart = "SCM_LastSessionStart";

        public static readonly string SCM_LastSessionTime = "SCM_LastSessionTime";

        public static readonly string SCM_DateDiscovered = "SCM_DateDiscovered";
    }
}
