/*
 * Stores and reads catalogs through an IDatabase that is resolved fresh from the factory for each
 * operation and disposed at its end, so no connection is shared between methods. Catalog rows live
 * in LaunchPad_Catalog, with link rows in LaunchPad_CatalogContents and LaunchPad_UserCatalogs
 * keyed by Catalog_Idn. Writes with several steps run in a transaction that is committed only
 * after every step succeeds; on any exception it is rolled back and the exception is rethrown.
 * Reads turn rows into contracts with one DataRowHelper per row, and full content details are
 * fetched one by one through the content store.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Linq;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Business.Database
{
    public class CatalogDb : ICatalogDb
    {
        public const string TableName = "LaunchPad_Catalog";
        public const string TableIdn = "LP_Catalog_Idn";
        /// <summary>
        /// The order must match the value arrays built as Name then Description in Update, Save and
        /// CreateCatalogLibraryAndUsers.
        /// </summary>
        public static readonly string[] ColumnNames = new string[] { "Name", "Description" };
        private readonly IGenericFactory _factory;
        /// <summary>
        /// Used only to load full content records by ID when a catalog's contents are listed.
        /// </summary>
        private readonly IContentDb _contentDb;

        public CatalogDb(IGenericFactory genericFactory, IContentDb contentDb)
        {
            _factory = genericFactory;
            _contentDb = contentDb;
        }

        /// <summary>
        /// Overwrites Name and Description of the row whose LP_Catalog_Idn equals catalog.ID. Links
        /// to contents and users are left untouched.
        /// </summary>
        public void Update( Common.DataContracts.Catalog catalog )
        {
            using ( IDatabase database = _factory.Resolve<IDatabase>() )
            {
                var values = new object[] { catalog.Name, catalog.Description };
                database.ExecuteUpdate( TableName, ColumnNames, values, catalog.ID, TableIdn );
            }
        }

        /// <summary>
        /// Inserts the catalog row and then one link row per content and per user, all in one
        /// transaction, so either every row is written or none is. The link rows use the ID that
        /// the catalog insert returns. Returns the value of the last ExecuteInsert performed; for example,
        /// with contents but no users it is the result of the last content insert.
        /// </summary>
        public int CreateCatalogLibraryAndUsers( LaunchPad.Common.DataContracts.CatalogInfo catalog )
        {
            int rows = -1;

            using ( IDatabase database = _factory.Resolve<IDatabase>() )
            {
                database.BeginTransaction();
                try
                {
                    var values = new object[] { catalog.Name, catalog.Description };
                    rows = database.ExecuteInsert( TableName, ColumnNames, values );
                    // A result of zero or less counts as failure, and the catch turns it into a
                    // rollback.
                    if ( rows <= 0 )
                    {
                        throw new ArgumentNullException( "Database insertion of a new catalog failed." );
                    }
                    int catalogId = rows;

                    if ( catalog.Contents != null && catalog.Contents.Count > 0 )
                    {
                        const string tableName = "LaunchPad_CatalogContents";
                        // This local array shadows the static ColumnNames and names the columns of
                        // the link table.
                        string[] ColumnNames = new string[] { "Catalog_Idn", "Content_Idn" };
                        foreach ( var content in catalog.Contents )
                        {
                            rows = database.ExecuteInsert( tableName, ColumnNames, new object[] { catalogId, content.ID } );
                            if ( rows <= 0 )
                            {
                                throw new ArgumentNullException( "Database insersion of table LaunchPad_CatalogContents failed." );
                            }
                        }
                    }
                    if ( catalog.Users != null && catalog.Users.Count > 0 )
                    {
                        const string tableName = "LaunchPad_UserCatalogs";
                        string[] ColumnNames = new[] { "Catalog_Idn", "DistinguishedName", "UserType" };
                        foreach ( var user in catalog.Users )
                        {
                            // IsUserGroup is written to the UserType column, which GetUsers later
                            // reads back as a UserType value.
                            rows = database.ExecuteInsert( tableName, ColumnNames, new object[] { catalogId, user.DistinguishedName, user.IsUserGroup } );
                            if ( rows <= 0 )
                            {
                                throw new ArgumentNullException( "Database insersion of table LaunchPad_UserCatalogs failed." );
                            }
                        }
                    }
                }
                catch ( Exception ex )
                {
                    // Undoes the catalog row and any link rows already inserted, then passes the
                    // exception on.
                    database.RollbackTransaction();
                    rows = -1;
                    throw ex;
                }
                // Reached only when every insert succeeded.
                database.CommitTransaction();
            }
            return rows;
        }

        /// <summary>
        /// Removes only the catalog-content links for the contents listed on the catalog; the
        /// content rows and the catalog itself stay. A pair with no matching row deletes nothing
        /// and raises no error. A null or empty list commits an empty transaction.
        /// </summary>
        public void DeleteCatalogLibrary( LaunchPad.Common.DataContracts.CatalogInfo catalog )
        {
            using ( IDatabase database = _factory.Resolve<IDatabase>() )
            {
                database.BeginTransaction();
                try
                {
                    if ( catalog.Contents != null && catalog.Contents.Count > 0 )
                    {
                        foreach ( Content content in catalog.Contents )
                        {
                            var parameterString = "delete from LaunchPad_CatalogContents where Catalog_Idn = ? and Content_Idn = ?";
                            database.ExecuteNonQuery( parameterString, new object[] { catalog.ID, content.ID } );
                        }
                    }
                }
                catch ( Exception ex )
                {
                    database.RollbackTransaction();
                    throw ex;
                }
                database.CommitTransaction();
            }
        }

        /// <summary>
        /// Removes only the user links named in catalog.Users, matched by catalog ID and
        /// DistinguishedName; UserType plays no part in the match. A name that is not linked
        /// deletes nothing.
        /// </summary>
        public void DeleteCatalogUsers( LaunchPad.Common.DataContracts.CatalogInfo catalog )
        {
            using ( IDatabase database = _factory.Resolve<IDatabase>() )
            {
                database.BeginTransaction();
                try
                {
                    if ( catalog.Users != null && catalog.Users.Count > 0 )
                    {
                        foreach ( User user in catalog.Users )
                        {
                            var parameterString = "delete from LaunchPad_UserCatalogs where Catalog_Idn = ? and DistinguishedName = ?";
                            var values = new object[] { catalog.ID, user.DistinguishedName };
                            database.ExecuteNonQuery( parameterString, values );
                        }
                    }
                }
                catch ( Exception ex )
                {
                    database.RollbackTransaction();
                    throw ex;
                }
                database.CommitTransaction();
            }
        }

        /// <summary>
        /// Removes a catalog completely: both link tables first, then the catalog row. All three
        /// deletes share one transaction, so a failure at any step restores all three tables. An
        /// idn with no rows deletes nothing.
        /// </summary>
        public void Delete( int idn )
        {
            using ( var database = _factory.Resolve<IDatabase>() )
            {
                database.BeginTransaction();
                try
                {
                    // Delete Catlog's All Contents
                    var parameterString = "Delete From LaunchPad_CatalogContents where Catalog_Idn = ?";
                    database.ExecuteNonQuery( parameterString, new object[] { idn } );

                    // Delete Catlog's All Users
                    parameterString = "Delete From LaunchPad_UserCatalogs where Catalog_Idn = ?";
                    database.ExecuteNonQuery( parameterString, new object[] { idn } );

                    //Delete Catlog itself
                    parameterString = "Delete From LaunchPad_Catalog where LP_Catalog_Idn = ?";
                    database.ExecuteNonQuery( parameterString, new object[] { idn } );
                }
                catch ( Exception ex )
                {
                    database.RollbackTransaction();
                    throw ex;
                }
                database.CommitTransaction();
            }
        }

        /// <summary>
        /// An ID above zero means the catalog already exists and is updated. Otherwise a new row is
        /// inserted and the value ExecuteInsert returns is stored as the catalog's ID, so the
        /// caller sees the new ID on the same object. No content or user links are written here.
        /// </summary>
        public void Save( Common.DataContracts.Catalog catalog )
        {
            if ( catalog.ID > 0 )
            {
                Update( catalog );
                return;
            }

            var rows = -1;
            using ( IDatabase database = _factory.Resolve<IDatabase>() )
            {
                var values = new object[] { catalog.Name, catalog.Description };
                rows = database.ExecuteInsert( TableName, ColumnNames, values );
            }
            // Zero or less counts as a failed insert; in that case catalog.ID is left unchanged.
            if ( rows <= 0 )
            {
                throw new ArgumentNullException( "Database save did not complete" );
            }
            catalog.ID = rows;
        }

        /// <summary>
        /// Adds links only for contents not yet linked. Links missing from catalog.Contents are
        /// kept, not removed. Example: contents 3, 5 and 7 with 5 already stored inserts 3 and 7. A
        /// negative ID, a null list or an empty list returns without touching the database.
        /// </summary>
        public void SaveCatalogContents( Common.DataContracts.Catalog catalog )
        {
            if ( catalog.ID < 0 || catalog.Contents == null || catalog.Contents.Count == 0 )
            {
                return;
            }

            var contents = catalog.Contents;
            var localContentIds = new int[contents.Count];

            for ( var i = 0; i < contents.Count; i++ )
            {
                localContentIds[i] = contents[i].ID;
            }
            // Read on its own connection before the transaction starts, so the comparison uses the
            // stored state at that moment.
            var catalogContentIds = GetContentIds( catalog.ID );
            // Duplicate IDs in catalog.Contents are not collapsed, so each copy is inserted.
            var newContentIds = localContentIds.Where( x => !catalogContentIds.Contains( x ) ).ToArray();

            // Disposed in the finally block rather than by a using statement, so it is released
            // whether the commit, the rollback or an insert throws.
            IDatabase database = _factory.Resolve<IDatabase>();
            try
            {
                database.BeginTransaction();
                try
                {
                    foreach ( var contentId in newContentIds )
                    {
                        var values = new object[] { catalog.ID, contentId };
                        int rows = database.ExecuteInsert( "LaunchPad_CatalogContents", new[] { "Catalog_Idn", "Content_Idn" }, values );
                        if ( rows <= 0 )
                        {
                            throw new ArgumentNullException( "Database save failed." );
                        }
                    }
                }
                catch ( Exception ex )
                {
                    database.RollbackTransaction();
                    throw ex;
                }
                database.CommitTransaction();
            }
            finally
            {
                if ( database != null )
                {
                    database.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the table has no rows, so callers must check for
        /// null. Contents and users are not loaded.
        /// </summary>
        public List<Common.DataContracts.Catalog> GetAllCatalogs()
        {
            List<Common.DataContracts.Catalog> catalogs = null;
            var parameterString = string.Format( "select * from LaunchPad_Catalog" );
            using (var database = _factory.Resolve<IDatabase>())
            {
                var catalogsDataTable = database.ExecuteDataTable( parameterString );
                if ( catalogsDataTable.Rows.Count > 0 )
                {
                    catalogs = new List<Common.DataContracts.Catalog>();
                    // Rows are enumerated as object, so each one is cast back to DataRow.
                    foreach ( var dataRow in catalogsDataTable.Rows )
                    {
                        var currentCatalog = GetCatalogByDataRow( dataRow as DataRow );
                        catalogs.Add( currentCatalog );
                    }
                }
            }
            return catalogs;
        }

        /// <summary>
        /// Never returns null: an unknown ID yields a CatalogInfo with default values and no
        /// contents or users. For a catalog that is found, all contents (empty type filter) and all
        /// users are loaded, each on its own database connection.
        /// </summary>
        public CatalogInfo GetCatalogById( int catalogId )
        {
            CatalogInfo currentCatalog = new CatalogInfo();
            using (var database = _factory.Resolve<IDatabase>())
            {
                var parameterString = "select * from LaunchPad_Catalog where LP_Catalog_Idn = ?";
                var catalogsDataTable = database.ExecuteDataTable( parameterString, new object[] { catalogId } );

                if ( catalogsDataTable.Rows.Count > 0 )
                {
                    var catalog = GetCatalogByDataRow( catalogsDataTable.Rows[0] as DataRow );
                    currentCatalog.ID = catalog.ID;
                    currentCatalog.Name = catalog.Name;
                    currentCatalog.Description = catalog.Description;
                    currentCatalog.Contents = GetContentsByCatalogIdAndContentType( catalog.ID, "" );
                    currentCatalog.Users = GetUsers( catalog.ID );
                }
            }
            return currentCatalog;
        }

        /// <summary>
        /// Maps one LaunchPad_Catalog row. A null Name or Description comes back as null and a null
        /// key as 0, following the DataRowHelper defaults.
        /// </summary>
        public Common.DataContracts.Catalog GetCatalogByDataRow( DataRow dataRow )
        {
            var currentCatalog = new Common.DataContracts.Catalog();
            var dataRowHelper = _factory.Create<IDataRowHelper, DataRowHelper>( dataRow );
            currentCatalog.ID = dataRowHelper.GetInt( TableIdn );
            currentCatalog.Name = dataRowHelper.GetString( "Name" );
            currentCatalog.Description = dataRowHelper.GetString( "Description" );
            return currentCatalog;
        }

        /// <summary>
        /// Returns an empty array when the catalog has no links or does not exist.
        /// </summary>
        public int[] GetContentIds( int catalogId )
        {
            List<int> contentIds = new List<int>();
            var parameterString = "select Content_Idn from LaunchPad_CatalogContents where Catalog_Idn = ?";
            using (var database = _factory.Resolve<IDatabase>())
            {
                var Table = database.ExecuteDataTable( parameterString, new object[] { catalogId } );
                foreach ( var row in Table.Rows )
                {
                    var dataRowHelper = _factory.Create<IDataRowHelper, DataRowHelper>( row as DataRow );
                    var value = dataRowHelper.GetInt( "Content_Idn" );
                    contentIds.Add( value );
                }
            }
            return contentIds.ToArray();
        }
        
        /// <summary>
        /// Loads every linked content by ID, one call per ID, and then filters. An empty
        /// contentType keeps everything; otherwise the string form of the content's GroupType must
        /// equal contentType exactly, with case counting. For example, a GroupType whose text is
        /// Web matches "Web" but not "web".
        /// </summary>
        public List<Common.DataContracts.Content> GetContentsByCatalogIdAndContentType( int catalogId, string contentType )
        {
            var contentIds = GetContentIds( catalogId );
            var catalogContents = new List<Content>();
            foreach ( var contentId in contentIds )
            {
                var content = _contentDb.GetContentById( contentId );
                if ( contentType.Length == 0 || ( contentType.Length > 0 && content.GroupType.ToString().Equals( contentType ) ) )
                {
                    catalogContents.Add( content );                    
                }
            }
            return catalogContents;
        }

        public List<User> GetUsers( int catalogId )
        {
            List<User> catalogUsers = new List<User>();
            var parameterString = "Select DistinguishedName, UserType from LaunchPad_UserCatalogs where Catalog_Idn = ?";
            using (var database = _factory.Resolve<IDatabase>())
            {
                var Table = database.ExecuteDataTable( parameterString, new object[] { catalogId } );
                foreach ( var row in Table.Rows )
                {
                    var dataRowHelper = _factory.Create<IDataRowHelper, DataRowHelper>( row as DataRow );
                    var distinguishedNameValue = dataRowHelper.GetString( "DistinguishedName" );
                    var userType = dataRowHelper.GetInt( "UserType" );
                    // The stored integer is cast straight to UserType; a null column reads as 0.
                    User currentUser = new User( distinguishedNameValue, (UserType) userType );
                    catalogUsers.Add( currentUser );
                }
            }
            return catalogUsers;
        }

        /// <summary>
        /// Finds every catalog linked to at least one of the given distinguished names, and
        /// DISTINCT lists a catalog once even when several names match it. An empty list returns an
        /// empty result without running a query.
        /// </summary>
        public List<int> GetCatalogIdnForDistinguishedName( List<string> distinguishedNames )
        {
            List<int> catalogIds = new List<int>();
            if ( distinguishedNames.Count == 0 )
            {
                return catalogIds;
            }
            var selectCatalogIdUserNames = new StringBuilder();
            foreach ( var name in distinguishedNames )
            {
                // Adds one placeholder per name; the names themselves go in as parameters, not
                // into the SQL text.
                selectCatalogIdUserNames.AppendFormat( " ? ," );
            }

            // Drops the trailing comma: for two names, " ? , ? ," becomes " ? , ? ".
            selectCatalogIdUserNames.Remove( selectCatalogIdUserNames.Length - 1, 1 );

            var parameter = string.Format( "SELECT DISTINCT Catalog_Idn FROM LaunchPad_UserCatalogs WHERE DistinguishedName IN ({0})", selectCatalogIdUserNames );

            using ( var database = _factory.Resolve<IDatabase>() )
            {
                Trace.WriteLine( "Here!" );
                // Parameter values are matched to the ? marks by position, in list order.
                var catalogTable = database.ExecuteDataTable( parameter, distinguishedNames.ToArray() );
                foreach ( DataRow dataRow in catalogTable.Rows )
                {
                    var rowHelper = _factory.Create<IDataRowHelper, DataRowHelper>( dataRow );
                    catalogIds.Add( rowHelper.GetInt( "Catalog_Idn" ) );
                }
            }
            return catalogIds;
        }

        /// <summary>
        /// Inserts or updates one LaunchPad_UserCatalogs row per user. Each user uses its own
        /// connection and no transaction, so users written before a failure stay saved. A null
        /// catalog, an ID of zero or less, or no users does nothing. Links for users not in the
        /// list are kept.
        /// </summary>
        public void SaveCatalogUsers( LaunchPad.Common.DataContracts.CatalogInfo catalog )
        {
            if ( catalog == null || catalog.ID <= 0 )
            {
                return;
            }

            if ( catalog.Users != null && catalog.Users.Count > 0 )
            {
                foreach ( var user in catalog.Users )
                {
                    using ( var database = _factory.Resolve<IDatabase>() )
                    {
                        var selectString = "Select * from LaunchPad_UserCatalogs where DistinguishedName = ? and Catalog_Idn = ? ";
                        var valueArray = new object[] { user.DistinguishedName, catalog.ID };
                        var userTable = database.ExecuteDataTable( selectString, valueArray );

                        // The value order matches the column order DistinguishedName, UserType,
                        // Catalog_Idn that both the insert and the update use.
                        valueArray = new object[] { user.DistinguishedName, user.IsUserGroup, catalog.ID };
                        if ( userTable.Rows.Count == 0 )
                        {
                            database.ExecuteInsert( "LaunchPad_UserCatalogs", new string[] { "DistinguishedName", "UserType", "Catalog_Idn" }, valueArray );
                        }
                        else
                        {
                            // An existing link row is found by name and catalog and rewritten in
                            // place through its own key, which in effect refreshes its UserType.
                            var rowHelper = _factory.Create<IDataRowHelper, DataRowHelper>( userTable.Rows[0] );
                            var id = rowHelper.GetInt( "LP_UserCatalogs_Idn" );
                            database.ExecuteUpdate( "LaunchPad_UserCatalogs", new string[] { "DistinguishedName", "UserType", "Catalog_Idn" }, valueArray, id, "LP_UserCatalogs_Idn" );
                        }
                    }
                }
            }
        }
    }
}
