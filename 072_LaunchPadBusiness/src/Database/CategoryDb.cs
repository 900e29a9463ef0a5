/*
 * Reads categories from LaunchPad_Category together with their two icons. It also follows the
 * LaunchPad_CategoryContents links in both directions: from a category to its content ids, and
 * from a set of content ids to the distinct categories they belong to. Each public reader opens
 * its own IDatabase and passes it down so that icon lookups share the connection. Icons are stored
 * as LaunchPad_Image ids in the Icon and SelectedIcon columns and are returned as the strings
 * produced by GetImage.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Database
{
    /// <summary>
    ///     This is the concrete implementation for database method using sql
    /// </summary>
    public class CategoryDb : ICategoryDb
    {
        #region Constants

        public const string TableName = "LaunchPad_Category";

        public const string TableIdn = "LP_Category_Idn";

        public static readonly string[] ColumnNames = new[] { "Name", "Icon", "SelectedIcon" };

        #endregion

        #region Constructor

        private readonly IGenericFactory _factory;

        public CategoryDb(IGenericFactory genericFactory)
        {
            _factory = genericFactory;
        }

        #endregion

        /// <summary>
        ///     Get a specific Category by its OID
        /// </summary>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public Category GetCategoryById(int categoryId)
        {
            // When no row matches, a new, empty Category is returned, not null.
            var category = new Category();
            var sql = string.Format("select * from LaunchPad_Category where LP_Category_Idn = {0}", categoryId);
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    category = GetCategoryFromDataRow(db, dataTable.Rows[0]);
                }
            }

            return category;
        }

        /// <summary>
        ///     Returns a list of all categories
        /// </summary>
        /// <returns></returns>
        public List<Category> GetAllCategories()
        {
            // Returns null, not an empty list, when the table is empty.
            List<Category> categories = null;
            var sql = string.Format("select * from LaunchPad_Category");
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    categories = new List<Category>();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var category = GetCategoryFromDataRow(db, row);
                        categories.Add(category);
                    }
                }
            }

            return categories;
        }

        /// <summary>
        ///     Generates a Category object from the specified datarow
        /// </summary>
        /// <param name="dataRow"></param>
        /// <returns></returns>
        public Category GetCategoryFromDataRow(IDatabase db, DataRow dataRow)
        {
            // The db must be open; each of the two icon ids costs one query on it.
            var category = new Category();
            var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataRow);
            category.ID = helper.GetInt(TableIdn);
            category.Name = helper.GetString("Name");
            int iconIdn = helper.GetInt("Icon");
            int selectedIconIdn = helper.GetInt("SelectedIcon");
            category.Icon = GetIcon(db, iconIdn);
            category.SelectedIcon = GetIcon(db, selectedIconIdn); ;
            return category;
        }

        /// <summary>
        ///     Gets the base64 encoded image based on the idn passed
        /// </summary>
        /// <param name="idn"></param>
        /// <returns></returns>
        private string GetIcon(IDatabase db, int idn)
        {
            // Returns null when no image row has this id, which covers a category stored without
            // one of its icons.
            var sql = string.Format("SELECT * FROM LaunchPad_Image WHERE LP_Image_Idn = {0}", idn);
            var dataTable = db.ExecuteDataTable(sql);
            if (dataTable.Rows.Count == 0)
                return null;
            var helper = _factory.Create<IDataRowHelper, DataRowHelper>(dataTable.Rows[0]);
            var imageString = helper.GetImage("Image");
            return imageString;
        }
        

        /// <summary>
        ///     Given a category return alls the ContentIDs associated with the category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public List<int> GetContentIdnsByCategory(Category category)
        {
            // Only category.ID is used; the list holds every content linked to the category and is
            // empty when there are none.
            List<int> contentIds = new List<int>();
            var sql = string.Format(@"SELECT Content_Idn 
						FROM LaunchPad_CategoryContents
						WHERE Category_Idn = {0}"
                , category.ID);

            //Now get the data from the database
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var helper = _factory.Create<IDataRowHelper, DataRowHelper>(row);
                        int contentId = helper.GetInt("Content_Idn");
                        contentIds.Add(contentId);
                    }
                }
            }
            return contentIds;
        }
        /// <summary>
        /// Based on the list of ContentIDs, this method returns all the categories associated with those contents
        /// </summary>
        /// <param name="contentIdns"></param>
        /// <returns></returns>
        public List<Category> GetCategoriesByContent(List<int> contentIdns)
        {
            // contentIdns must hold at least one id: with an empty list, the trimming Remove gets
            // a start of -1 and throws, so callers check first, as PackageCreator does.
            List<Category> categories = new List<Category>();
            //Build the IN clause of the SQL
            var inClause = new StringBuilder();
            foreach (var value in contentIdns)
            {
                // Example: [4, 9] builds "4,9,", and removing the trailing comma gives "4,9".
                inClause.Append(string.Format("{0},", value));
            }
            inClause.Remove(inClause.Length - 1, 1);

            // Each category appears once no matter how many of the contents it holds, because the
            // inner query is DISTINCT and the outer query selects from the category table.
            var sql = string.Format(@"SELECT * FROM LaunchPad_Category WHERE
						LP_Category_Idn IN (
						SELECT DISTINCT Category_Idn
						FROM LaunchPad_CategoryContents
						WHERE Content_Idn IN ({0}));"
                , inClause);

            //Now get the data from the database
            using (var db = _factory.Resolve<IDatabase>())
            {
                var dataTable = db.ExecuteDataTable(sql);
                if (dataTable.Rows.Count > 0)
                {
                    categories = new List<Category>();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var category = GetCategoryFromDataRow(db, row);
                        categories.Add(category);
                    }
                }
            }
            return categories;
        }
    }
}
