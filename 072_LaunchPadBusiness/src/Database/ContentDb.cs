/*
 * Stores content items in LaunchPad_Content with their icons in LaunchPad_Image, and reads them
 * back as Content objects. Each public method resolves its own IDatabase from the factory and
 * disposes it when done. Rows are read through GetContentByDataRow, which fetches the icon on the
 * same connection and gets the platform through IPlatformDb. Save either inserts a new row or
 * hands off to Update, and then always passes the content to IPlatformDb so the platform link
 * follows the saved ID. Icons travel on Content as base64 strings, are stored as bytes, and the
 * content row's Icon column holds the image id.
 */
using System.Data;
using System.Text;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common.DataContracts;
using System;

using System.Collections.Generic;

namespace LaunchPad.Business.Database
{
    /// <summary>
    ///     This is the concrete implementation for database method using sql
    /// </summary>
    public class ContentDb : IContentDb
    {
        #region Constants

        public const string TableName = "LaunchPad_Content";

        public const string TableIdn = "LP_Content_Idn";

        /// <summary>
        /// Order matters: Update and Save build their value arrays in exactly this order, with the
        /// image id in the Icon slot, so a column added or moved here must be mirrored in both
        /// arrays.
        /// </summary>
        public static readonly string[] ColumnNames = new[] { "Name", "Description", "GroupType", "ResourceType", "Url", "Identifier", "Icon", "Version", "Publisher" };

        #endregion

        #region Constructor

        private readonly IGenericFactory _factory;
        /// <summary>
        /// Turns category ids into full Category objects in GetCategoriesByContentId.
        /// </summary>
        private readonly ICategoryDb _categoryDb;
        /// <summary>
        /// Supplies each content's platform when rows are read, and stores the platform link after
        /// Save.
        /// </summary>
        private readonly IPlatformDb _platformDb;

        public ContentDb(IGenericFactory genericFactory, ICategoryDb categoryDb, IPlatformDb platformDb)
        {
            _factory = genericFactory;
            _categoryDb = categoryDb;
            _platformDb = platformDb;
        }

        #endregion

        /// <summary>
        ///     Edit the details of a content
        /// </summary>
        /// <param name="content"></param>
        public void Update(Content content)
        {
            // Read before the connection below is opened, since GetImageIdn resolves its own
            // IDatabase; the content row must already exist, because GetImageIdn reads Rows[0]
            // without checking the count.
            var origImageIdn = GetImageIdn(content.ID);

            // One connection serves the image write, the content update and the image delete, and
            // no transaction surrounds them.
            using (var db = _factory.Resolve<IDatabase>())
            {
                // Stays null when the content has no icon, which writes null into the Icon column
                // and detaches any earlier image.
                int? imageIdn = null;

                // use create new image before update if the Icon is not null
                if (!string.IsNullOrEmpty(content.Icon))
                {
                    // convert the base64 image to byte array first
                    var imageData = Convert.FromBase64String(content.Icon);
                    // An Icon id of zero or less counts as no stored image, so a new image row is
                    // inserted and its id is used; otherwise the existing image row is overwritten
                    // in place and keeps its id.
                    if (origImageIdn <= 0)
                    {
                        imageIdn = db.ExecuteInsert("LaunchPad_Image", new[] { "Image" }, new object[] { imageData });
                    }
                    else
                    {
                        // update the image
                        db.ExecuteUpdate("LaunchPad_Image", new[] { "Image" }, new object[] { imageData }, origImageIdn, "LP_Image_Idn");
                        imageIdn = origImageIdn;
                    }
                }

                // Same order as ColumnNames, with imageIdn filling the Icon column.
                var o = new object[] { content.Name, content.Description, content.GroupType, content.ResourceType, content.Url, content.Identifier, imageIdn, content.Version, content.Publisher};

                // The last argument names the key column, so the row updated is the one whose
                // LP_Content_Idn equals content.ID.
                db.ExecuteUpdate(TableName, ColumnNames, o, content.ID, TableIdn);

                //Delete record in the image table to, since no icon is selected anymore
                if (string.IsNullOrEmpty(content.Icon) && origImageIdn > 0)
                {
                    // The content row was already set to a null Icon above, so the image is
                    // removed only after nothing in the row points to it. Example: origImageIdn 12
                    // with an empty Icon sets Icon to null, then deletes image 12.
                    string imageSQL = string.Format("Delete From LaunchPad_Image where LP_Image_Idn={0}", origImageIdn);
                    db.ExecuteNonQuery(imageSQL);                    
                }
            }
        }

        /// <summary>
        ///     Save a new content to the database
        /// </summary>
        /// <param name="content"></param>
        public void Save(Content content)
        {
            // An ID above zero is treated as an existing row; zero or a negative value means new
            // content.
            if(content.ID > 0)
            {
                Update(content);    //Just update the record if the content id is greater than 0
            }
            else
            {
                // Stays -1 unless the content insert returns an id, and it is checked after the
                // connection has been disposed.
                var savedIdn = -1;
                using (var db = _factory.Resolve<IDatabase>())
                {
                    int? imageIdn = null;
                    if (!string.IsNullOrEmpty(content.Icon))
                    {
                        var imageData = Convert.FromBase64String(content.Icon);
                        // The image is inserted first so that its new id can go into the content
                        // row's Icon column.
                        imageIdn = db.ExecuteInsert("LaunchPad_Image", new[] { "Image" }, new object[] { imageData });
                    }
                    var o = new object[] { content.Name, content.Description, content.GroupType, content.ResourceType, content.Url, content.Identifier, imageIdn, content.Version, content.Publisher};

                    // The id returned by this insert becomes the content's new ID below.
                    savedIdn = db.ExecuteInsert(TableName, ColumnNames, o);
                }

                // A value of -1 means no id came back; throwing here also skips the platform save,
                // because there is no row to link to.
                if(savedIdn == -1)
                {
                    throw new ArgumentNullException("Database save did not complete");
                }

                // Written back onto the caller's object so that _platformDb.Save below, and the
                // caller, both see the new key.
                content.ID = savedIdn;
            }


            // Runs for both new and existing content, always after content.ID holds a real key.
            _platformDb.Save(content);  //Update the platform contents
        }

        /// <summary>
        ///     Delete specific content from the database;
        /// </summary>
        /// <param name="contentId">Unique Content Idn</param>
        public void Delete(int contentId)
        {
            using (var db = _factory.Resolve<IDatabase>())
            {
                // Read before any delete, because the content row that holds the image id is
                // removed inside the transaction; this call uses its own connection and needs the
                // row to exist.
                var origImageIdn = GetImageIdn(contentId); //Need to delete the image too

                // The link rows, the content row and its image are removed as one unit: any
                // failure rolls everything back and rethrows, and the commit runs only when every
                // statement has succeeded.
                db.BeginTransaction();
                try
                {
                    // The category, catalog and platform link tables are cleared before the
                    // content row itself, so no link row is left pointing at content that no
                    // longer exists.
                    string deleteSQL = string.Format("Delete From LaunchPad_CategoryContents where Content_Idn={0}", contentId);
                    db.ExecuteNonQuery(deleteSQL);

                    deleteSQL = string.Format("Delete From LaunchPad_CatalogContents where Content_Idn={0}", contentId);
                    db.ExecuteNonQuery(deleteSQL);

                    deleteSQL = string.Format("Delete From LaunchPad_PlatformContents where Content_Idn={0}", contentId);
                    db.ExecuteNonQuery(deleteSQL);

                    deleteSQL = string.Format("Delete From LaunchPad_Content where LP_Content_Idn={0}", contentId);
                    db.ExecuteNonQuery(deleteSQL);

                    // Content without an icon has no image row to remove.
                    if (origImageIdn > 0)
                    {
                        deleteSQL = string.Format("DELETE FROM LaunchPad_Image WHERE LP_Image_Idn = {0}", origImageIdn);
                        db.ExecuteNonQuery(deleteSQL);
                    }
                }
                catch (Exception ex)
                {
                    db.RollbackTransaction();
                    throw ex;
                }
                db.CommitTransaction();
            }
        }

        /// <summary>
        ///     Query an image image idn corresponding to a contentId
        /// </summary>
        /// <param name="contentId"></param>
        /// <returns>Image Idn which can search the image from database</returns>
        private int GetImageIdn(int contentId)
        {
            // Returns the content row's Icon column, the id of its LaunchPad_Image row. The row
            // must exist: Rows[0] is read without checking the count, so a missing row throws
            // instead of returning a value.
            using (var db = _factory.Resolve<IDatabase>())
            {
                var sql = string.Format("SELECT * FROM LaunchPad_Content WHERE LP_Content_Idn = {0}", contentId);
                var dataTable = db.ExecuteDataTable(sql);

                // create a helper from the datatable
                var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataTable.Rows[0]);
                var iconIdn = helper.GetInt("Icon");
                return iconIdn;
            }                       
        }

        /// <summary>
        ///     Get the specified Content details from the DB
        /// </summary>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public Content GetContentById(int contentId)
        {
            // When no row matches the id, this new, empty Content is returned, so the result is
            // never null.
            var content = new Content();
            var sql = string.Format("select * from LaunchPad_Content where LP_Content_Idn = {0}", contentId);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    // The open db is passed on so that the icon is fetched on this same
                    // connection.
                    content = GetContentByDataRow(db, dataTable.Rows[0]);
                }
            }

            return content;
        }

        /// <summary>
        ///     Get the list of categories assigned to this content
        /// </summary>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public List<Category> GetCategoriesByContentId(int contentId)
        {
            // Each linked category costs one more query through _categoryDb, which opens its own
            // connection; the list is empty, not null, when the content has no categories.
            List<Category> categories = new List<Category>();
            var sql = string.Format("select Category_Idn from LaunchPad_CategoryContents where Content_Idn = {0}", contentId);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                foreach (DataRow row in dataTable.Rows)
                {
                    var helper = _factory.Create<IDataRowHelper, DataRowHelper>(row);
                    int categoryId = helper.GetInt("Category_Idn");
                    categories.Add(_categoryDb.GetCategoryById(categoryId));
                }
            }

            return categories;
        }

        /// <summary>
        ///     Get all the Contents under this category
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public List<Content> GetContentsByCategoryId(int categoryId)
        {
            // Unlike the other readers, this returns null rather than an empty list when the
            // category has no contents, so callers must check for null.
            List<Content> contents = null;
            // Joins the link table to the content table, so only content linked to the category
            // comes back, one row per link row.
            var sql = string.Format("select lpc.* from LaunchPad_CategoryContents lpcc, LaunchPad_Content lpc where lpcc.Content_Idn = lpc.LP_Content_Idn and lpcc.Category_Idn = {0}", categoryId);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    contents = new List<Content>();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var content = GetContentByDataRow(db, row);
                        contents.Add(content);
                    }
                }
            }

            return contents;
        }

        /// <summary>
        ///     Generates a Content object from the specified datarow
        /// </summary>
        /// <param name="dataRow"></param>
        /// <returns></returns>
        public Content GetContentByDataRow(IDatabase db, DataRow dataRow)
        {
            // Maps one LaunchPad_Content row onto a Content. The db must be open, because the icon
            // is read on it, while the platform comes from _platformDb on a separate connection.
            var content = new Content();
            var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataRow);
            content.ID = helper.GetInt(TableIdn);
            content.Name = helper.GetString("Name");
            content.Description = helper.GetString("Description");
            // Unspecified is passed to GetEnum as the default for this column.
            content.GroupType = helper.GetEnum<int, GroupType>("GroupType",GroupType.Unspecified);
            content.ResourceType = helper.GetEnum<int, ResourceType>("ResourceType",ResourceType.Unspecified);
            content.Url = helper.GetString("Url");
            content.Identifier = helper.GetString("Identifier");
            // Version is read as a DateTime, not as a number.
            content.Version = helper.GetDateTime("Version");
            content.Publisher = helper.GetString("Publisher");
            
            // With the PlatformDb shown, content that has no platform link gets a new, empty
            // Platform here.
            content.platform = _platformDb.GetPlatformByContentId(content.ID);

            //Get the image too
            int imageIdn = helper.GetInt("Icon");
            // GetIcon returns null when no image row has this id, so content without a stored
            // image ends up with a null Icon.
            content.Icon = GetIcon(db, imageIdn);

            return content;
        }

        /// <summary>
        ///     Gets the base64 encoded image based on the idn passed
        /// </summary>
        /// <param name="idn"></param>
        /// <returns></returns>
        private string GetIcon(IDatabase db, int idn)
        {
            // The result is null when no image row matches; otherwise it is the first row's Image
            // column as returned by GetImage.
            string imageString = null;
            var sql = string.Format("SELECT * FROM LaunchPad_Image WHERE LP_Image_Idn = {0}", idn);
            var dataTable = db.ExecuteDataTable(sql);
            if (dataTable.Rows.Count > 0)
            {
                var row = dataTable.Rows[0];
                var helper = _factory.Create<IDataRowHelper, DataRowHelper>(row);
                imageString = helper.GetImage("Image");
            }
            return imageString;
        }

        /// <summary>
        ///     Gets a list of contents based on the catalog and platform passed
        /// </summary>
        /// <param name="catalogIdns"></param>
        /// <returns></returns>
        public List<Content> GetContentsByCatalogAndPlatform(List<int> catalogIdns, Platform platform)
        {
            // This empty list is returned as it is when there are no catalogs or no matching rows,
            // so callers never see null.
            var contents = new List<Content>();
            // This check also protects the comma trimming below, which needs at least one id.
            if (catalogIdns.Count == 0)
            {
                return contents;
            }

            //Build the IN clause of the SQL
            var inClause = new StringBuilder();
            foreach (var catalogIdn in catalogIdns)
            {
                // Example: catalogIdns [3, 7] gives "3,7,", and the Remove below drops the final
                // comma, leaving "3,7".
                inClause.Append(string.Format("{0},", catalogIdn));
            }
            inClause.Remove(inClause.Length - 1, 1);

            // Content qualifies only if it appears in both subqueries: it must be linked to a
            // platform row matching one of the five OS/Version/Target combinations, and linked to
            // at least one of the catalogs. Placeholders 0 to 2 take the fixed value 1, and 3 to 5
            // take the caller's platform. The first combination uses only the fixed values; the
            // other four pair the caller's OS with either the caller's or the fixed Version and
            // Target.
            var sql = string.Format(@"SELECT * FROM LaunchPad_Content WHERE 
						LP_Content_Idn IN (
							SELECT DISTINCT PC.Content_Idn FROM LaunchPad_Platform P
							LEFT JOIN LaunchPad_PlatformContents PC ON P.LP_Platform_Idn = PC.Platform_Idn
							WHERE 
							(OS = {0} AND Version = {1} AND Target = {2}) OR
							(OS = {3} AND Version = {1} AND Target = {2}) OR
							(OS = {3} AND Version = {1} AND Target = {5}) OR
							(OS = {3} AND Version = {4} AND Target = {2}) OR
							(OS = {3} AND Version = {4} AND Target = {5})
						) AND 
						LP_Content_Idn IN (
							SELECT DISTINCT Content_Idn FROM LaunchPad_CatalogContents
							WHERE Catalog_Idn IN ({6})
						);"
                , 1, 1, 1, (int)platform.OS, (int)platform.Version, (int)platform.Target
                , inClause);

            //Now get the data from the database
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    // The empty list is replaced only when rows come back; each row then gets its
                    // icon and platform through GetContentByDataRow.
                    contents = new List<Content>();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var content = GetContentByDataRow(db, row);
                        contents.Add(content);
                    }
                }
            }
            return contents;
        }

        /// <summary>
        ///     Deletes the content's data in the CategoryContents table
        /// </summary>
        /// <param name="contentId"></param>
        /// <returns></returns>
        public void DeleteCategoryContents(int contentId)
        {
            // Clears every category link of the content in one statement on its own connection,
            // outside any transaction; the category rows themselves are kept.
            using (var db = _factory.Resolve<IDatabase>())
            {
                string deleteSQL = string.Format("Delete From LaunchPad_CategoryContents where Content_Idn={0}", contentId);
                db.ExecuteNonQuery(deleteSQL);
            }
        }

        /// <summary>
        ///     Deletes the content's data in the CatalogContent table
        /// </summary>
        /// <param name="contentId"></param>
        public void DeleteCatalogContents(int contentId)
        {
            // Removes all catalog links of the content in a single statement, with no transaction.
            using (var db = _factory.Resolve<IDatabase>())
            {
                string deleteSQL = string.Format("Delete From LaunchPad_CatalogContents where Content_Idn={0}", contentId);
                db.ExecuteNonQuery(deleteSQL);
            }
        }

        /// <summary>
        ///     Deletes the content's data in the PlatformContents table
        /// </summary>
        /// <param name="contentId"></param>
        public void DeletePlatformContents(int contentId)
        {
            // Removes all platform links of the content; the content row and the platform rows
            // stay.
            using (var db = _factory.Resolve<IDatabase>())
            {
                string deleteSQL = string.Format("Delete From LaunchPad_PlatformContents where Content_Idn={0}", contentId);
                db.ExecuteNonQuery(deleteSQL);
            }
        }

        /// <summary>
        ///     Insert a record in the CategoryContents table
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="contentId"></param>
        public void InsertCategoryContents(int categoryId, int contentId)
        {
            // No check for an existing pair is made, so calling this twice with the same ids
            // attempts a second, identical link row.
            string[] categoryContentColumns = new string[] { "Category_Idn", "Content_Idn" };
            var categoryContentValues = new object[2];
            categoryContentValues[0] = categoryId;
            categoryContentValues[1] = contentId;

            using (var db = _factory.Resolve<IDatabase>())
            {
                db.ExecuteInsert("LaunchPad_CategoryContents", categoryContentColumns, categoryContentValues);
            }
        }

        /// <summary>
        ///     Save the Content platform data to the PlatformContents table
        /// </summary>
        /// <param name="platformId"></param>
        /// <param name="contentId"></param>
        public void SavePlatformContents(int platformId, int contentId)
        {
            using (var db = _factory.Resolve<IDatabase>())
            {
                // The delete and the insert run in one transaction, so the content ends up with
                // exactly one platform link, to platformId, or keeps its old links if either step
                // fails.
                db.BeginTransaction();
                try
                {
                    //Insert the content into platform contents
                    string deleteSQL = string.Format("Delete From LaunchPad_PlatformContents where Content_Idn={0}", contentId);
                    db.ExecuteNonQuery(deleteSQL);

                    string[] platformContentColumns = new string[] { "Platform_Idn", "Content_Idn" };
                    var platformContentValues = new object[2];
                    platformContentValues[0] = platformId;
                    platformContentValues[1] = contentId;

                    db.ExecuteInsert("LaunchPad_PlatformContents", platformContentColumns, platformContentValues);
                }
                catch (Exception ex)
                {
                    db.RollbackTransaction();
                    throw ex;
                }
                db.CommitTransaction();
            }
        }
    }
}
