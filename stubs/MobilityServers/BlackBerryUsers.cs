// The BlackBerry stand-in's users and their handhelds: a handheld activates (POST /activation with
// the user's email address and display name and the handheld's PIN, model and phone number; DELETE
// /activation?pin= takes it off), and the core endpoint finds users, a user's device, and sends,
// polls and cancels a device kill (remote wipe).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace MobilityServers
{
    public partial class BlackBerryAdminServer
    {
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace Dto = "http://www.rim.com/com.rim.bes.bas.dto";
        private readonly List<BlackBerryUser> users = new List<BlackBerryUser>();
        private int lastId;

        private class BlackBerryUser
        {
            public int UserId, DeviceId;
            public string DisplayName, Email, Pin, Model, PhoneNumber;
            public bool KillPending;
            public DateTime LastContact;
        }

        private void Activate(HttpListenerRequest request, HttpListenerResponse response)
        {
            string pin = request.QueryString["pin"];
            BlackBerryUser user = users.FirstOrDefault(u => u.Pin == pin);
            if (string.IsNullOrEmpty(pin))
                Reply(response, 400, "text/plain", "pin required");
            else if (request.HttpMethod == "DELETE")
            {
                users.Remove(user);
                Reply(response, 200, "text/plain", "OK");
            }
            else
            {
                if (user == null)
                    users.Add(user = new BlackBerryUser { UserId = ++lastId, DeviceId = ++lastId, Pin = pin });
                user.Email = request.QueryString["email"];
                user.DisplayName = request.QueryString["displayName"] ?? user.Email;
                user.Model = request.QueryString["model"];
                user.PhoneNumber = request.QueryString["phone"];
                user.LastContact = DateTime.UtcNow;
                Reply(response, 200, "text/plain", user.KillPending ? "KillHandheld" : "OK");
            }
        }

        /// <summary>Answers the user and device calls of the core endpoint; false for any other call.</summary>
        private bool AnswerUserCall(XElement call, HttpListenerResponse response)
        {
            BlackBerryUser device = users.FirstOrDefault(u => u.DeviceId == (int?)call.Element("deviceId"));
            switch (call.Name.LocalName)
            {
                case "findUsers":
                    Answer(response, new XElement("findUsersResponse", new XElement("returnValue",
                        Status("findUsersReturnStatus", "SUCCESS"), FindUsers(call).Select(UserResult))));
                    return true;
                case "findDeviceForUser":
                    BlackBerryUser owner = users.FirstOrDefault(u => u.UserId == (int)call.Element("userId"));
                    Answer(response, new XElement("findDeviceForUserResponse", new XElement("returnValue", owner == null ? null :
                        new XElement("device", new XElement("hardwareId", owner.DeviceId), new XElement("PIN", owner.Pin),
                            new XElement("blackBerryModel", owner.Model), new XElement("phoneNumber", owner.PhoneNumber)))));
                    return true;
                case "killHandheld":
                    if (device != null)
                        device.KillPending = true;
                    Answer(response, new XElement("killHandheldResponse", new XElement("returnValue",
                        Status("killHandheldReturnStatus", device != null ? "SUCCESS" : "INVALID_VALUE"))));
                    return true;
                case "isKillHandheldPending":
                    Answer(response, new XElement("isKillHandheldPendingResponse", new XElement("returnValue",
                        Status("isKillHandheldPendingReturnStatus", device != null ? "SUCCESS" : "INVALID_VALUE"),
                        new XElement("killHandheldPending", device != null && device.KillPending))));
                    return true;
                case "cancelKillHandheld":
                    string code = device == null ? "INVALID_VALUE" : device.KillPending ? "SUCCESS" : "FAILURE";
                    if (device != null)
                        device.KillPending = false;
                    Answer(response, new XElement("cancelKillHandheldResponse", new XElement("returnValue",
                        Status("cancelKillHandheldReturnStatus", code))));
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The users whose display name contains the criteria's (all for an empty one) or whose
        /// handheld has its PIN, by display name, one page after the last result given.
        /// </summary>
        private IEnumerable<BlackBerryUser> FindUsers(XElement call)
        {
            XElement criteria = call.Descendants("userSearchCriteriaServiceAttributes").FirstOrDefault();
            string name = criteria == null ? null : (string)criteria.Element("displayName");
            string pin = criteria == null ? null : (string)criteria.Element("devicePIN");
            XElement last = call.Element("lastResultElement");
            int lastUserId = last == null ? 0 : (int?)last.Descendants("userId").FirstOrDefault() ?? 0;
            var found = users.Where(u => (string.IsNullOrEmpty(name) || (u.DisplayName ?? "").IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                && (string.IsNullOrEmpty(pin) || u.Pin == pin))
                .OrderBy(u => u.DisplayName, StringComparer.OrdinalIgnoreCase).ThenBy(u => u.UserId).ToList();
            if ((string)call.Element("sortAscendingOrder") == "false")
                found.Reverse();
            int start = last == null ? 0 : found.FindIndex(u => u.UserId == lastUserId) + 1;
            int pageSize = (int?)call.Element("pageSize") ?? 0;
            return found.Skip(start).Take(pageSize > 0 ? pageSize : found.Count);
        }

        private static XElement UserResult(BlackBerryUser u)
        {
            return new XElement("userSearchResult",
                new XElement("userSearchResultServiceAttributes", new XAttribute(XNamespace.Xmlns + "dto", Dto),
                    new XAttribute(Xsi + "type", "dto:BASUserSearchResultServiceAttributes"),
                    new XElement("userId", u.UserId), new XElement("basUserId", u.UserId), new XElement("displayName", u.DisplayName),
                    new XElement("deviceId", u.DeviceId), new XElement("devicePIN", u.Pin), new XElement("deviceModel", u.Model),
                    new XElement("phoneNumber", u.PhoneNumber)),
                new XElement("userSearchResultServiceAttributes", new XAttribute(XNamespace.Xmlns + "dto", Dto),
                    new XAttribute(Xsi + "type", "dto:EmailExchangeUserSearchResultServiceAttributes"),
                    new XElement("userEmailAddress", u.Email), new XElement("lastContactDate", u.LastContact)));
        }

        private static XElement Status(string name, string code)
        {
            return new XElement(name, new XElement("code", code));
        }
    }
}
