/*
 * Names the SLM_EsidVersionInfo table, which stores a version as four separate number columns for
 * each Component, with a short Description and a Recver id.
 */
namespace SLM.DAO.Tables
{
    public class EsidVersionInfo
    {
        public EsidVersionInfo() { }

        public static readonly string TableName = "SLM_EsidVersionInfo";
        /// <summary>
        /// 0 EsidCollecting
        /// 1 ESIDApp
        /// </summary>
        public static readonly string Component = "Component";
        /// <summary>
        /// The version is split into major, minor, maint and build columns, so comparing versions
        /// means comparing the four columns in that order.
        /// </summary>
        public static readonly string VersionMajor = "VersionMajor";
        public static readonly string VersionMinor = "VersionMinor";
        public static readonly string VersionMaint = "VersionMaint";
        public static readonly string VersionBuild = "VersionBuild";
        /// <summary>
        /// Short description of the release on 80 char limit
        /// </summary>
        public static readonly string Description = "Description";
        /// <summary>
        /// ID of person or service change version comes from
        /// </summary>
        public static readonly string Recver = "Recver";          
    }
}
