/*
 * Declares catalog storage: writes take a Catalog or CatalogInfo, deletes take an integer key, and
 * reads return single CatalogInfo records or lists of catalogs, contents, users and integer keys.
 */
using System.Collections.Generic;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Database
{
    public interface ICatalogDb
    {
        void Save(Catalog catalog);
        void Update(Catalog catalog);
        void Delete(int idn);
        void SaveCatalogContents(Catalog catalog);
        int CreateCatalogLibraryAndUsers(CatalogInfo catalog);
        void DeleteCatalogLibrary(CatalogInfo catalog);
        void DeleteCatalogUsers(CatalogInfo catalog);

        List<Catalog> GetAllCatalogs();
        CatalogInfo GetCatalogById(int catalogId);
        List<Content> GetContentsByCatalogIdAndContentType(int catalogId, string contentType);
        List<User> GetUsers(int catalogId);
        /// <summary>
        /// Maps a list of distinguished-name strings to a flat list of integer keys, so the result
        /// does not pair each name with its key.
        /// </summary>
        List<int> GetCatalogIdnForDistinguishedName(List<string> distinguishedNames);

        void SaveCatalogUsers(CatalogInfo catalog);
    }
}
