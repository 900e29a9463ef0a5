/*
 * Declares content storage: save, update, delete and fetch a Content, plus reads and writes of its
 * links to categories, catalogs and platforms, with each link addressed by integer keys.
 */
using System.Collections.Generic;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Database
{
    public interface IContentDb
    {
        void Save(Content content);
        void Update(Content content);
        void Delete(int contentId);
        Content GetContentById(int contentId);

        List<Category> GetCategoriesByContentId(int contentId);
        List<Content> GetContentsByCategoryId(int categoryId);
        List<Content> GetContentsByCatalogAndPlatform(List<int> catalogIdns, Platform platform);

        /// <summary>
        /// Each of the three link deletes takes only a content key, and never a category, catalog
        /// or platform key.
        /// </summary>
        void DeleteCategoryContents(int contentId);
        void DeleteCatalogContents(int contentId);
        void DeletePlatformContents(int contentId);
        void InsertCategoryContents(int categoryId, int contentId);
        void SavePlatformContents(int platformId, int contentId);
    }
}
