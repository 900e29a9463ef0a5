/*
 * The console service (console.svc): the web console's REST calls, JSON in and out. Lists come
 * wrapped in an object named after the operation (GetAllCatalogsResult, ...), single records and
 * new ids come bare; operations without a template take the default one (the operation's name,
 * its arguments in the query).
 */
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Services
{
    [ServiceContract]
    public interface IConsoleService
    {
        [OperationContract]
        [WebGet(UriTemplate = "LaunchPad/AllCategoriesWithContents", BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        List<CategoryWithContents> GetAllCategoriesWithContents();

        [OperationContract]
        [WebGet(UriTemplate = "LaunchPad/catalog/{id}", ResponseFormat = WebMessageFormat.Json)]
        CatalogInfo GetCatalog(string id);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/catalog", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        int CreateCatalog(CatalogInfo catalog);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/catalogcontents", RequestFormat = WebMessageFormat.Json)]
        void SaveCatalogContents(Catalog catalog);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/cataloginfo/delete/library", RequestFormat = WebMessageFormat.Json)]
        void DeleteCatalogLibrary(CatalogInfo catalog);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/cataloginfo/delete/users", RequestFormat = WebMessageFormat.Json)]
        void DeleteCatalogUsers(CatalogInfo catalog);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/catalog/update/{id}", RequestFormat = WebMessageFormat.Json)]
        void UpdateCatalog(Catalog catalog, string id);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        List<ContentInDetailView> GetContentsByCatalogIdAndContentType(int catalogId, string contentType);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        List<User> GetCatalogUsers(int catalogId);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json)]
        void SaveCatalogUsers(CatalogInfo catalog);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/catalog/delete/{id}")]
        void DeleteCatalog(string id);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        List<Catalog> GetAllCatalogs();

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        List<Platform> GetAllPlatforms();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/SaveContent", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        int CreateContent(ContentWithCategoryList contentWithCategoryList);

        /// <summary>The icon's bytes are the request body.</summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "LaunchPad/content/{id}/icon", ResponseFormat = WebMessageFormat.Json)]
        string SaveContentIcon(string id, Stream icon);

        [OperationContract]
        [WebGet(UriTemplate = "LaunchPad/content?contentId={contentId}", BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        ContentWithCategoryList GetContent(int contentId);

        [OperationContract]
        [WebGet(UriTemplate = "LaunchPad/RemoveContent?contentId={contentId}")]
        void RemoveContent(int contentId);

        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.WrappedResponse, ResponseFormat = WebMessageFormat.Json)]
        List<User> SearchADUser(string username);
    }
}
