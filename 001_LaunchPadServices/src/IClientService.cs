/*
 * The device service (client.svc): a device asks for its package at
 * platform/{os}/{version}/{type}, the address 065's relay forwards to (os ios or android, type
 * iphone, ipad, phone or tablet); the package comes back as JSON.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.Services
{
    [ServiceContract]
    public interface IClientService
    {
        [OperationContract]
        [WebGet(UriTemplate = "platform/ios/{version}/iphone", ResponseFormat = WebMessageFormat.Json)]
        Package GetContentForiOSiPhone(string version);

        [OperationContract]
        [WebGet(UriTemplate = "platform/ios/{version}/ipad", ResponseFormat = WebMessageFormat.Json)]
        Package GetContentForiOSiPad(string version);

        [OperationContract]
        [WebGet(UriTemplate = "platform/android/{version}/phone", ResponseFormat = WebMessageFormat.Json)]
        Package GetContentForAndroidPhone(string version);

        [OperationContract]
        [WebGet(UriTemplate = "platform/android/{version}/tablet", ResponseFormat = WebMessageFormat.Json)]
        Package GetContentForAndroidTablet(string version);
    }
}
