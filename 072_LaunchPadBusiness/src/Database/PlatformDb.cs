/*
 * Links content items to rows of LaunchPad_Platform through the LaunchPad_PlatformContents table,
 * and reads platforms back. Save turns a content's OS, Version and Target into a platform id.
 * UpdatePlatformContents then inserts a link, repoints the existing one, or leaves it alone. Every
 * helper opens its own IDatabase. Platforms are read into Platform objects by casting the stored
 * ints to the OS, Version and Target enums.
 */
using System.Collections.Generic;
using System.Data;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Database
{
    /// <summary>
    ///     This is the concrete implementation for database method using sql
    /// </summary>
    public class PlatformDb : IPlatformDb
    {
        #region Constants

        public const string TableName = "LaunchPad_PlatformContents";

        public const string TableIdn = "LP_PlatformContents_Idn";

        /// <summary>
        /// UpdatePlatformContents passes its values in this order on both paths: platform id first,
        /// then content id.
        /// </summary>
        public static readonly string[] ColumnNames = new[] { "Platform_Idn", "Content_Idn" };
        

        #endregion

        #region Constructor

        private readonly IGenericFactory _factory;

        public PlatformDb(IGenericFactory genericFactory)
        {
            _factory = genericFactory;
        }

        #endregion

        /// <summary>
        ///     Given a Content Idenity and its platform, this method Inserts or Modifies the PlantformContent Table
        /// </summary>
        /// <param name="content"></param>
        public void Save(Content content)
        {
            // If no platform row has this exact OS, Version and Target, the id is -1 and nothing
            // is written, with no error raised.
            int platformIdn = GetPlatformIdentityByPlatform(content.platform);
            if(platformIdn != -1)                
                UpdatePlatformContents(platformIdn, content.ID);    //Update platform contents here
        }

        public void UpdatePlatformContents(int platformIdn, int contentIdn)
        {            
            using (var db = _factory.Resolve<IDatabase>())
            {
                // Each content is treated as having at most one link: only the first row's
                // Platform_Idn is read, and -1 means there is none.
                int platformContentIdn = GetPlatformIdByContentIdn(contentIdn);
                // Three cases: with no link, one is inserted; a link to a different platform is
                // repointed; a link to the same platform is left as it is. Example: content 5
                // linked to platform 2 and saved with platform 4 has its (2, 5) row updated to (4,
                // 5).
                if (platformContentIdn == -1)
                {
                    db.ExecuteInsert(TableName, ColumnNames, new object[2] { platformIdn, contentIdn });
                }
                else if (platformContentIdn != platformIdn)
                {
                    //Update PlatformContents
                    int platformContentsIdn = GetPlatformContentsId(platformContentIdn, contentIdn);
                    // The update targets the link row's own key, found from the old pair, not the
                    // content id.
                    db.ExecuteUpdate(TableName, ColumnNames, new object[2] { platformIdn, contentIdn }, platformContentsIdn, TableIdn);
                }
            }
        }

        /// <summary>
        ///     Get the Platform Identity from the database given the specific platform
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        private int GetPlatformIdentityByPlatform(Platform platform)
        {
            // Stays -1 when no platform row matches all three values; if several rows match, only
            // the first is used.
            int platformIdn = -1;
            var sql = string.Format("select LP_Platform_Idn from LaunchPad_Platform where OS={0} and Version={1} and Target={2}", (int)platform.OS, (int)platform.Version, (int)platform.Target);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataTable.Rows[0]);
                    platformIdn = helper.GetInt("LP_Platform_Idn");
                }
            }
            return platformIdn;
        }

        /// <summary>
        /// Returns the platform id from the content's first link row, or -1 when the content has no
        /// link.
        /// </summary>
        private int GetPlatformIdByContentIdn(int contentIdn)
        {
            int platformIdn = -1;
            var sql = string.Format("select Platform_Idn from LaunchPad_PlatformContents where Content_Idn={0}", contentIdn);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataTable.Rows[0]);
                    platformIdn = helper.GetInt("Platform_Idn");
                }
            }
            return platformIdn;
        }

        /// <summary>
        /// Returns the key of the link row holding exactly this platform and content pair, or -1 if
        /// there is none.
        /// </summary>
        private int GetPlatformContentsId(int platformIdn, int contentIdn)
        {
            int contentIdn2 = -1;
            var sql = string.Format("select LP_PlatformContents_Idn from LaunchPad_PlatformContents where Platform_Idn={0} and Content_Idn={1}", platformIdn, contentIdn);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataTable.Rows[0]);
                    contentIdn2 = helper.GetInt("LP_PlatformContents_Idn");
                }
            }
            return contentIdn2;
        }

        /// <summary>
        ///     Gets the Platform data from the PlatformContents table for a corresponding content
        /// </summary>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public Platform GetPlatformByContentId(int contentId)
        {
            // Returned unchanged, as a new Platform, when the content has no link, so the caller
            // never receives null.
            var platform = new Platform();

            // Joins the link and platform tables; if several links exist, only the first row is
            // mapped.
            var sql = string.Format("select a.LP_Platform_Idn, a.OS, a.Version, a.Target from LaunchPad_Platform a, LaunchPad_PlatformContents b where a.LP_Platform_Idn = b.Platform_Idn and b.Content_Idn = {0}", contentId);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    platform = GetPlatformFromDataRow(dataTable.Rows[0]);
                }
            }
            return platform;
        }

        /// <summary>
        ///     Gets a list of all Platforms
        /// </summary>
        /// <returns></returns>
        public List<Platform> GetAllPlatforms()
        {
            // The list is empty, not null, when the table has no rows.
            List<Platform> platforms = new List<Platform>();
            var sql = string.Format("select * from LaunchPad_Platform");
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                foreach (DataRow row in dataTable.Rows)
                {
                    var platform = GetPlatformFromDataRow(row);
                    platforms.Add(platform);
                }
            }
            return platforms;
        }

        /// <summary>
        ///     Given the platform datarow, generates a platform
        /// </summary>
        /// <param name="dataRow"></param>
        /// <returns></returns>
        private Platform GetPlatformFromDataRow(DataRow dataRow)
        {
            var platform = new Platform();
            var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataRow);
            platform.ID = helper.GetInt("LP_Platform_Idn");
            // These are plain casts with no range check, so a stored int outside an enum's named
            // values still becomes that numeric enum value.
            platform.OS = (OS)helper.GetInt("OS");
            platform.Version = (Version)helper.GetInt("Version");
            platform.Target = (Target)helper.GetInt("Target");
            return platform;
        }
    }
}
