/*
 * Implements the console's web operations by turning each request into calls on the catalog,
 * category, content and platform stores passed to the constructor, and by querying every
 * configured directory server for users and groups. Almost every operation follows one pattern. It
 * does its work inside a try block, and on any exception it sets the HTTP status (400, or 500 for
 * icon uploads), logs the full exception text and returns null, -1 or an error string instead of
 * throwing. Read operations call SetResponseCache so that clients don't reuse old results. The
 * stores are held in read-only fields and shared by all operations on one instance.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Net;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Text;
using CyviVia.DirectoryService.Business;
using LaunchPad.Business.Database;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common.DataContracts;
using Interop.DRMANAPILib;


namespace LaunchPad.Services
{
    /// <summary>
    /// Required compatibility mode means the service can only be activated where the hosting
    /// configuration turns ASP.NET compatibility on.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class ConsoleService : IConsoleService
    {
        private readonly ICatalogDb _catalogDb;
        private readonly ICategoryDb _categoryDb;
        private readonly IContentDb _contentDb;
        private readonly IPlatformDb _platformDb;
        private readonly ILogging _log;

        /// <summary>
        /// Dependencies are stored as given and nothing is validated, so a null store fails only
        /// when an operation first uses it.
        /// </summary>
        public ConsoleService(ICatalogDb catalogDb, ICategoryDb categoryDb, IContentDb contentDb, IPlatformDb platformDb, ILogging logging)
        {
             _catalogDb = catalogDb;
            _categoryDb = categoryDb;
            _contentDb = contentDb;
             _platformDb = platformDb;
            _log = logging;
        }

        /// <summary>
        /// Adds no-cache headers for both HTTP/1.1 and HTTP/1.0 clients to the current web
        /// response. It reads WebOperationContext.Current, so it can only run inside a service
        /// call.
        /// </summary>
        protected void SetResponseCache(int cacheExpirationHint = 0)
        {
            var response = WebOperationContext.Current.OutgoingResponse;
            response.Headers.Add("Cache-Control", "no-cache");
            response.Headers.Add("Pragma", "no-cache");
        }

        /// <summary>
        /// Builds one entry per category, with its contents split into three GroupType buckets. A
        /// null category list gives an empty list rather than null.
        /// </summary>
        public List<CategoryWithContents> GetAllCategoriesWithContents()
        {
            try
            {
                var categories = _categoryDb.GetAllCategories();
                if (null == categories)
                {
                    return new List<CategoryWithContents>();
                }

                var categoriesWithContent = new List<CategoryWithContents>();
                foreach (var category in categories)
                {
                    var categoryWithContent = new CategoryWithContents();

                    categoryWithContent.ID = category.ID;
                    categoryWithContent.Name = category.Name;

                    // When the store returns null contents, ContentsByType is left unset for that
                    // category rather than holding empty buckets.
                    var contents = _contentDb.GetContentsByCategoryId(category.ID);
                    if (null != contents)
                    {
                        var contentsByType = new List<ContentsByType>();

                        var windowsContentsByType = new ContentsByType();
                        windowsContentsByType.GroupType = GroupType.Windows;

                        var signleAppContentsByType = new ContentsByType();
                        signleAppContentsByType.GroupType = GroupType.SingleApp;

                        var catalogContentsByType = new ContentsByType();
                        catalogContentsByType.GroupType = GroupType.Catalog;

                        // Each bucket's list is created on its first matching item, so a bucket
                        // with no items keeps Contents null.
                        foreach (var content in contents)
                        {
                            // Items whose GroupType is none of the three cases are dropped.
                            switch (content.GroupType)
                            {
                                case GroupType.Windows:
                                    if (null == windowsContentsByType.Contents)
                                    {
                                        windowsContentsByType.Contents = new List<Content>();
                                    }
                                    windowsContentsByType.Contents.Add(new Content { ID = content.ID, Name = content.Name, GroupType = GroupType.Windows, Version = content.Version });
                                    break;
                                case GroupType.SingleApp:
                                    if (null == signleAppContentsByType.Contents)
                                    {
                                        signleAppContentsByType.Contents = new List<Content>();
                                    }
                                    signleAppContentsByType.Contents.Add(new Content { ID = content.ID, Name = content.Name, GroupType = GroupType.SingleApp, Version = content.Version });
                                    break;
                                case GroupType.Catalog:
                                    if (null == catalogContentsByType.Contents)
                                    {
                                        catalogContentsByType.Contents = new List<Content>();
                                    }
                                    catalogContentsByType.Contents.Add(new Content { ID = content.ID, Name = content.Name, GroupType = GroupType.Catalog, Version = content.Version });
                                    break;
                            }
                        }
                        // The buckets are always added in the order Windows, SingleApp, Catalog,
                        // even when empty. For example, two Windows items and one Catalog item
                        // give three entries, and SingleApp's Contents is null.
                        contentsByType.Add(windowsContentsByType);
                        contentsByType.Add(signleAppContentsByType);
                        contentsByType.Add(catalogContentsByType);
                        categoryWithContent.ContentsByType = contentsByType;
                    }

                    categoriesWithContent.Add(categoryWithContent);
                }
                SetResponseCache();
                return categoriesWithContent;
            }
            catch (Exception ex)
            {
                // On failure the caller gets status 400 and a null body instead of an exception.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return null;
            }
        }

        public CatalogInfo GetCatalog(string id)
        {
            try
            {
                // Headers are set before the id is parsed, so a failed request still carries the
                // no-cache headers.
                SetResponseCache();
                // A non-numeric id throws FormatException, which the catch turns into a 400 and a
                // null result.
                int catalogId = int.Parse(id);
                return _catalogDb.GetCatalogById(catalogId);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return null;
            }
        }

        public int CreateCatalog(CatalogInfo catalog)
        {
            try
            {
                // Returns the id the store gives back. The -1 below is what callers see on an
                // exception.
                return _catalogDb.CreateCatalogLibraryAndUsers(catalog);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return -1;
            }
        }
       

        public void SaveCatalogContents(Catalog catalog)
        {
            try
            {
                _catalogDb.SaveCatalogContents(catalog);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
            }
        }

        public void DeleteCatalogLibrary(CatalogInfo catalog)
        {
            try
            {
                // An ID of zero or below returns without calling the store and without an error
                // status.
                if (catalog.ID <= 0)
                {
                    return;
                }
                _catalogDb.DeleteCatalogLibrary(catalog);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
            }
        }


        public void DeleteCatalogUsers(CatalogInfo catalog)
        {
            try
            {
                // Same guard as DeleteCatalogLibrary: IDs of zero or below are ignored without an
                // error.
                if (catalog.ID <= 0)
                {
                    return;
                }
                _catalogDb.DeleteCatalogUsers(catalog);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}", ex.ToString());
            }
        }

        public void UpdateCatalog(Catalog catalog,string id)
        {
            try
            {
                int catalogId = int.Parse(id);
                // The URL id must equal the body's ID. For example, id "7" with catalog.ID 8
                // updates nothing, and the reply still carries a success status.
                if (catalog.ID != catalogId)
                {
                    return;
                }
                _catalogDb.Update(catalog);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
            }
        }

        public List<ContentInDetailView> GetContentsByCatalogIdAndContentType(int catalogId,string contentType)
        {
            try
            {
                var contentsInDetailView = new List<ContentInDetailView>();

                // A null list from the store makes the foreach throw, which ends in a 400 and a
                // null result.
                var contents = _catalogDb.GetContentsByCatalogIdAndContentType(catalogId,contentType);
                foreach (var content in contents)
                {
                    // This is one extra store call per content item, so the cost grows with the
                    // number of items.
                    var categories = _contentDb.GetCategoriesByContentId(content.ID);

                    // Joins category names with commas and no spaces. For example, Office and
                    // Tools give "Office,Tools", and no categories give an empty string.
                    var sbCategories = new StringBuilder();
                    for (var i = 0; i < categories.Count; i++)
                    {
                        sbCategories.Append(categories[i].Name);
                        if (i < categories.Count - 1)
                        {
                            sbCategories.Append(",");
                        }
                    }
                    // Type is the enum name of the item's GroupType.
                    contentsInDetailView.Add(new ContentInDetailView{Name = content.Name,Type = content.GroupType.ToString(),CategoryName = sbCategories.ToString()});
                }
                SetResponseCache(0);
                return contentsInDetailView;
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return null;
            }
        }

        public List<User> GetCatalogUsers(int catalogId)
        {
            try
            {
                var users= _catalogDb.GetUsers(catalogId);
                SetResponseCache(0);
                return users;
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return null;
            }
        }

        public void SaveCatalogUsers(CatalogInfo catalog)
        {
            // There is no try block here. An exception from the store is not logged by this class
            // and reaches WCF's own error handling.
            _catalogDb.SaveCatalogUsers(catalog);
        }

        public void DeleteCatalog(string id)
        {
            try
            {
                // A non-numeric id ends in a 400 before the store is called.
                int catalogId = int.Parse(id);
                _catalogDb.Delete(catalogId);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());

            }
        }

        public List<Catalog> GetAllCatalogs()
        {
            try
            {
                SetResponseCache(0);
                return _catalogDb.GetAllCatalogs();
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return null;
            }
        }

        public List<Platform> GetAllPlatforms()
        {
            try
            {
                SetResponseCache(0);
                return _platformDb.GetAllPlatforms();
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return null;
            }
        }

        public int CreateContent(ContentWithCategoryList contentWithCategoryList)
        {
            try
            {
                var content = contentWithCategoryList.content;
                // The ID that content holds after Save decides whether its category links are
                // rewritten.
                _contentDb.Save(content);
           
                if (content.ID != -1)
                {//delete associated category-content records
                    // Deleting all links before inserting makes the result exactly the checked
                    // categories: unchecked ones drop out, and checked ones are not duplicated.
                    _contentDb.DeleteCategoryContents(content.ID);
                    //save these categories and associate them with the content
                    foreach (var category in contentWithCategoryList.categoryForBinding)
                    {
                        if (category.IsChecked)
                            _contentDb.InsertCategoryContents(category.ID, content.ID);
                    }
                }
                // This can return -1 when the ID is still -1 after Save. That is the same value
                // the catch returns.
                return content.ID;
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return -1;
            }
        }

        public string SaveContentIcon(string id, Stream icon)
        {
            try
            {
                int contentId = int.Parse(id);
                // If the store returns null, the ID check below throws NullReferenceException,
                // which the catch handles like a missing id.
                var content = _contentDb.GetContentById(contentId);

                if (content.ID != contentId)
                    throw new ArgumentException("Could not find specified content id");

                // Copies the upload into memory in 32 KB chunks, because the request stream's
                // length need not be known. The icon is then stored as Base64, about four
                // characters for every three bytes.
                using (var ms = new MemoryStream())
                {
                    byte[] chunk = new byte[32768];
                    int bytesRead;
                    while ((bytesRead = icon.Read(chunk, 0, chunk.Length)) > 0)
                    {
                        ms.Write(chunk, 0, bytesRead);
                    }
                    content.Icon = Convert.ToBase64String(ms.ToArray());
                }

                _contentDb.Update(content);
                // Null means success. The catch returns a message with status 500, unlike the 400
                // used by the other operations.
                return null;
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
                return "Could not save content icon.";
            }
        }

        /// <summary>
        /// Always returns an object. On failure it may hold the content but no category list, and
        /// the status is set to 400.
        /// </summary>
        public ContentWithCategoryList GetContent(int contentId)
        {
            var contentWithCategoryList=new ContentWithCategoryList();
            try
            {
                var content = _contentDb.GetContentById(contentId);
                contentWithCategoryList.content = content;


                // Lists every category and marks IsChecked on those linked to the content, which
                // is the shape CreateContent reads back. For example, categories 1, 2 and 3 with a
                // link only to 2 give only 2 checked.
                var categories = _categoryDb.GetAllCategories();
                var relatedCategories = _categoryDb.GetCategoriesByContent(new List<int> { contentId });

                var categoryForBindings = new List<CategoryForBinding>();
                foreach (var category in categories)
                {
                    var categoryForBinding = new CategoryForBinding();
                    categoryForBinding.ID = category.ID;
                    categoryForBinding.Name = category.Name;
                    categoryForBinding.IsChecked = false;
                    // This is a linear scan per category, stopping at the first match.
                    foreach (var relatedCategory in relatedCategories)
                    {
                        if (relatedCategory.ID == category.ID)
                        {
                            categoryForBinding.IsChecked = true;
                            break;
                        }
                    }
                    categoryForBindings.Add(categoryForBinding);
                }
                contentWithCategoryList.categoryForBinding = categoryForBindings;
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
            }
            // This runs after an exception too, so both outcomes get no-cache headers.
            SetResponseCache(0);
            return contentWithCategoryList;
        }

        public void RemoveContent(int contentId)
        {
            try
            {
                _contentDb.Delete(contentId);
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
            }
        }

        /// <summary>
        /// Maximum number of entries that we will attempt to pull back from AD.
        ///  There is a limit on response size, so this will prevent stack overflow
        ///  errors when XML serializing a crazy number of entries.
        /// </summary>
        public static int MaxNumberOfReturnedADUsers
        {
            // The value is read from app settings on every use. A missing key gives 0, so
            // SearchADUser stops before querying any server and returns an empty list. A
            // non-numeric value throws FormatException, which gives a 400 with an empty list.
            get
            {
                return Convert.ToInt32(
                    System.Configuration.ConfigurationSettings.AppSettings["MaxNumberOfReturnedADUsers"]);
            }
        }

        /// <summary>
        /// Escapes backslash, parentheses and NUL as hex codes so the value can sit inside an LDAP
        /// filter; for example, a(b becomes a\28b. Null or empty input is returned unchanged. An
        /// asterisk is not escaped, so it still acts as a wildcard in the search term.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var escaped = new StringBuilder();
            foreach (var character in value)
            {
                switch (character)
                {
                    case '\\':
                        escaped.Append("\\5c");
                        break;
                    case '(':
                        escaped.Append("\\28");
                        break;
                    case ')':
                        escaped.Append("\\29");
                        break;
                    case '\0':
                        escaped.Append("\\00");
                        break;
                    default:
                        escaped.Append(character);
                        break;
                }
            }
            return escaped.ToString();
        }
      
        /// <summary>
        /// Searches each configured directory server in turn and adds each match's distinguished
        /// name as a User or Group. The total number of results is capped at
        /// MaxNumberOfReturnedADUsers.
        /// </summary>
        public List<User> SearchADUser(string username)
        {
            _log.InfoFormat("SearchAdUser:{0}", username);
            var users = new List<User>();

            try
            {
                var pManager = new DirectoryManager();
                var sLdapServers = pManager.LoadLDAPServers();
                // With no configured servers the result is null rather than an empty list.
                if (sLdapServers.Count < 1)
                    return null;

                // True when the term is empty or made only of asterisks; in that case every person
                // and every group is matched. A null username throws here, which ends in a 400 and
                // an empty list.
                var fStarSearch = true;
                foreach (var formatCharacter in username)
                {
                    if (!formatCharacter.Equals('*'))
                    {
                        fStarSearch = false;
                        break;
                    }
                }

                foreach (DirectoryManager.LDAPServerInfo ldapServer in sLdapServers)
                {
                    // Checked before each server, so later servers are skipped once the cap is
                    // reached.
                    if (users.Count >= MaxNumberOfReturnedADUsers)
                        break;
                    try
                    {
                        string szUserName = ldapServer.userName;
                        var drmanapiclass = new drmanapiclassClass();
                        string szPassword = drmanapiclass.DecryptPassword(ldapServer.password);

                        using (var dirEntry = new DirectoryEntry(ldapServer.LDAPServer, szUserName, szPassword))
                        using (var searcher = new DirectorySearcher(dirEntry))
                        {

                        // The default filter matches person-category user objects and all groups.
                        string szSearch = "(|(&(objectClass=user)(objectCategory=person))(objectClass=group))";

                        if (false == fStarSearch)
                        {
                            var filterValue = EscapeLdapFilterValue(username);
                            // Users match when cn or sAMAccountName contains the escaped term, and
                            // groups when cn or dn contains it. For example, smi matches an entry
                            // whose cn is Smith.
                            szSearch =
                                "(|(&(objectClass=user)(objectCategory=person)(|(cn=*" + filterValue + "*)(sAMAccountName=*" + filterValue + "*))) (&(objectClass=group)(|(cn=*" + filterValue + "*)(dn=*" + filterValue + "*))))";
                        }

                        searcher.Filter = szSearch;
                        // SizeLimit also caps each server's own reply. A non-zero PageSize asks
                        // for a paged search.
                        searcher.SizeLimit = MaxNumberOfReturnedADUsers;
                        searcher.PageSize = int.MaxValue;

                        using (var searchResultCollection = searcher.FindAll())

                        if (null != searchResultCollection) 
                        {
                            foreach (SearchResult resultEntry in searchResultCollection)
                            {
                                // Checked for each entry as well, so the total across all servers
                                // never goes over the cap.
                                if (users.Count >= MaxNumberOfReturnedADUsers)
                                    break;
                                // An entry without a distinguished name throws here. The
                                // per-server catch then drops the rest of that server's results.
                                var userName = (string) resultEntry.Properties["distinguishedname"][0];
                                // The type defaults to User. The first objectclass value equal to
                                // user or group, ignoring case, decides it.
                                UserType type = UserType.User;
                                var objectClasses = resultEntry.Properties["objectclass"];
                                if (null != objectClasses && objectClasses.Count > 0)
                                {
                                    foreach (string objectClass in objectClasses)
                                    {
                                        if (objectClass.ToLower().Equals("user"))
                                        {
                                            type = UserType.User;
                                            break;
                                        }
                                        if (objectClass.ToLower().Equals("group"))
                                        {
                                            type = UserType.Group;
                                            break;
                                        }
                                    }
                                }   
                                var user = new User(userName, type);

                                users.Add(user);
                            }
                        }
                        }
                    }
                    catch (Exception)
                    {
                        // suppress exceptions for individual server search failures, we don't want one failure to prevent us from continuing
                    }
                }
            }
            catch (Exception ex)
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                _log.ErrorFormat("Exception caught:{0}",ex.ToString());
            }
            // Runs on both success and failure; the partial list gathered so far is returned
            // either way.
            SetResponseCache(0);
            return users;
        }
    }
}
