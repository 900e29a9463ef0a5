/*
 * Builds the package a user sees for one device platform. The user's directory groups plus their
 * own distinguished name select catalogs, the catalogs and the platform select contents, and the
 * contents select categories. Each category then gets the full list of its content ids attached.
 * The lookups must run in this order, since each step needs the ids produced by the one before it.
 */
using LaunchPad.Business.Database;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common.Data_Contracts;
using LaunchPad.Common.DataContracts;
using System.Collections.Generic;
using System.Linq;

namespace LaunchPad.Business.Client
{
    /// <summary>
    ///     Generates a package
    /// </summary>
    public class PackageCreator : IPackageCreator
    {
        #region Constructor

        private readonly ICatalogDb _catalogDb;
        private readonly ICategoryDb _categoryDb;
        private readonly IContentDb _contentDb;
        private readonly IDirMan _dirMan;

        public PackageCreator(IDirMan dirMan, ICatalogDb catalogDb, ICategoryDb categoryDb, IContentDb contentDb)
        {
            _dirMan = dirMan;
            _catalogDb = catalogDb;
            _categoryDb = categoryDb;
            _contentDb = contentDb;
        }

        #endregion

        /// <summary>
        /// Based on the user and platform returns a package with the contents
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        public Package GetPackageForPlatform(Platform platform)
        {
            // Lang is fixed here, and it is the only value set when the user lookup returns
            // nothing.
            var package = new Package{Lang = "en-us"};

            //Get the user data first - all the catalogs he is in
            var userInfo = _dirMan.GetUserInformation();
            if (userInfo == null)
                return package; //Nothing is mapped to the user as of yet

            var distinguishedNames = userInfo.Groups;
            // The user's own distinguished name is added so that catalogs assigned directly to the
            // user match along with group catalogs; since the list is the same object as
            // userInfo.Groups, the name is appended to that list, which must not be null.
            distinguishedNames.Add(userInfo.DistinguishedName);

            var catalogIdns = _catalogDb.GetCatalogIdnForDistinguishedName(distinguishedNames);

            //Get the contents that match this catalog and platform
            package.Contents=_contentDb.GetContentsByCatalogAndPlatform(catalogIdns, platform);
            
            //Get the categories and categoryContents that correspond to these contents
            if (package.Contents.Count != 0)
            {
                // Only reached with at least one content, which GetCategoriesByContent needs to
                // build its IN list.
                var idns = package.Contents.Select(content => content.ID).ToList();
                package.Categories=_categoryDb.GetCategoriesByContent(idns);

                //populate the categoryContents now
                var categoryContents = new List<CategoryContents>();
                foreach (Category category in package.Categories)
                {
                    // The ids from all links of the category are narrowed to the contents in
                    // package.Contents for this user and platform.
                    List<int> contentIds = _categoryDb.GetContentIdnsByCategory(category).Where(id => idns.Contains(id)).ToList();
                    var categoryContent = new CategoryContents() { CategoryID = category.ID, ContentIDs = contentIds };
                    categoryContents.Add(categoryContent);
                }
                package.CategoryContents = categoryContents;
            }
            else
            {
                package.Categories = new List<Category>();
            }

            // When no content matched, CategoryContents is never assigned and keeps the value
            // Package gives it.
            return package;
        }
    }
}
