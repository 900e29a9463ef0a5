// The Exchange stand-in's organization: mailboxes with their ActiveSync settings and device
// partnerships, the management cmdlets that the mobility handlers (077, 018) and an administrator
// run on them, and the ActiveSync endpoint through which devices sync.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace MobilityServers
{
    public partial class ExchangePowerShellServer
    {
        private const string Organization = "suite.test";
        private readonly List<Mailbox> mailboxes = new List<Mailbox>();

        private class Mailbox
        {
            public string Name, DisplayName, PrimarySmtpAddress, FirstName, LastName;
            public Guid Guid = Guid.NewGuid();
            public bool ActiveSyncEnabled = true;
            public List<string> AllowedDeviceIDs = new List<string>(), BlockedDeviceIDs = new List<string>();
            public List<Partnership> Devices = new List<Partnership>();

            public string Identity { get { return Organization + "/Users/" + Name; } }
        }

        private class Partnership
        {
            public Mailbox Owner;
            public string DeviceID, DeviceType, UserAgent, Model, OS, FriendlyName, Imei, PhoneNumber, OSLanguage;
            public DateTime? FirstSyncTime, LastSuccessSync, LastSyncAttemptTime, WipeRequestTime, WipeSentTime, WipeAckTime;
            public uint LastPingHeartbeat;

            public string Identity { get { return Owner.Identity + "/ExchangeActiveSyncDevices/" + DeviceType + "\u00a7" + DeviceID; } }
        }

        /// <summary>A terminating error: the pipeline stops and Invoke throws.</summary>
        private class TerminatingException : Exception
        {
            public TerminatingException(string message) : base(message) { }
        }

        /// <summary>
        /// Runs the commands of a pipeline one after the other; the objects the last one writes are
        /// the result. A command's own failure is a non-terminating error (the pipeline goes on); an
        /// unknown command or a script ends it.
        /// </summary>
        private XElement RunPipeline(XElement pipeline)
        {
            var results = new XElement("Results");
            var output = new List<List<KeyValuePair<string, object>>>();
            try
            {
                foreach (XElement command in pipeline.Elements("Command"))
                {
                    if ((bool)command.Attribute("Script"))
                        throw new TerminatingException("The syntax is not supported by this runspace. This might be because it is in no-language mode.");
                    var parameters = command.Elements("Parameter").ToDictionary(p => (string)p.Attribute("Name"), p => FromValue(p.Element("V")), StringComparer.OrdinalIgnoreCase);
                    output = new List<List<KeyValuePair<string, object>>>();
                    try
                    {
                        Run((string)command.Attribute("Name"), parameters, output);
                    }
                    catch (ArgumentException e)
                    {
                        results.Add(new XElement("Error", e.Message));
                    }
                }
            }
            catch (TerminatingException e)
            {
                results.Add(new XElement("Terminating", e.Message));
            }
            foreach (var obj in output)
                results.Add(new XElement("Object", obj.Select(p => new XElement("Property", new XAttribute("Name", p.Key), ToValue(p.Value)))));
            return results;
        }

        private void Run(string name, Dictionary<string, object> parameters, List<List<KeyValuePair<string, object>>> output)
        {
            switch (name.ToLowerInvariant())
            {
                case "new-mailbox":
                    string mailboxName = Text(parameters, "Name");
                    if (mailboxes.Any(m => string.Equals(m.Name, mailboxName, StringComparison.OrdinalIgnoreCase)))
                        throw new ArgumentException("The name '" + mailboxName + "' is already being used.");
                    var mailbox = new Mailbox
                    {
                        Name = mailboxName,
                        DisplayName = Text(parameters, "DisplayName") ?? mailboxName,
                        PrimarySmtpAddress = Text(parameters, "PrimarySmtpAddress") ?? mailboxName + "@" + Organization,
                        FirstName = Text(parameters, "FirstName") ?? "",
                        LastName = Text(parameters, "LastName") ?? "",
                    };
                    mailboxes.Add(mailbox);
                    output.Add(CasMailbox(mailbox));
                    break;
                case "remove-mailbox":
                    mailboxes.Remove(FindMailbox(Text(parameters, "Identity")));
                    break;
                case "get-casmailbox":
                    IEnumerable<Mailbox> found = parameters.ContainsKey("Identity") ? new[] { FindMailbox(Text(parameters, "Identity")) } : mailboxes.ToArray();
                    string filter = Text(parameters, "Filter");
                    foreach (Mailbox m in found.ToList())
                        if (filter == null || Matches(CasMailbox(m), filter))
                            output.Add(CasMailbox(m));
                    break;
                case "set-casmailbox":
                    Mailbox target = FindMailbox(Text(parameters, "Identity"));
                    if (parameters.ContainsKey("ActiveSyncEnabled"))
                        target.ActiveSyncEnabled = (bool)parameters["ActiveSyncEnabled"];
                    if (parameters.ContainsKey("ActiveSyncAllowedDeviceIDs"))
                        target.AllowedDeviceIDs = List(parameters["ActiveSyncAllowedDeviceIDs"]);
                    if (parameters.ContainsKey("ActiveSyncBlockedDeviceIDs"))
                        target.BlockedDeviceIDs = List(parameters["ActiveSyncBlockedDeviceIDs"]);
                    break;
                case "get-user":
                    foreach (Mailbox m in mailboxes)
                        output.Add(Properties("Identity", m.Identity, "Guid", m.Guid.ToString(), "Name", m.Name, "DisplayName", m.DisplayName,
                            "DistinguishedName", DistinguishedName(m), "FirstName", m.FirstName, "LastName", m.LastName,
                            "WindowsEmailAddress", m.PrimarySmtpAddress));
                    break;
                case "get-activesyncdevicestatistics":
                    foreach (Partnership d in FindMailbox(Text(parameters, "Mailbox")).Devices)
                        output.Add(Properties("Identity", d.Identity, "DeviceID", d.DeviceID, "DeviceType", d.DeviceType,
                            "DeviceUserAgent", d.UserAgent, "DeviceModel", d.Model, "DeviceOS", d.OS, "DeviceFriendlyName", d.FriendlyName,
                            "DeviceImei", d.Imei, "DevicePhoneNumber", d.PhoneNumber, "DeviceOSLanguage", d.OSLanguage,
                            "FirstSyncTime", d.FirstSyncTime, "LastSuccessSync", d.LastSuccessSync, "LastSyncAttemptTime", d.LastSyncAttemptTime,
                            "LastPingHeartbeat", d.LastPingHeartbeat, "DeviceWipeRequestTime", d.WipeRequestTime,
                            "DeviceWipeSentTime", d.WipeSentTime, "DeviceWipeAckTime", d.WipeAckTime));
                    break;
                case "clear-activesyncdevice":
                    // A wipe is requested of the device at its next sync; -Cancel withdraws one not yet sent.
                    Partnership wiped = FindDevice(Text(parameters, "Identity"));
                    if (parameters.ContainsKey("Cancel") && (bool)parameters["Cancel"])
                        wiped.WipeRequestTime = wiped.WipeSentTime = null;
                    else
                        wiped.WipeRequestTime = DateTime.UtcNow;
                    break;
                case "remove-activesyncdevice":
                    Partnership removed = FindDevice(Text(parameters, "Identity"));
                    removed.Owner.Devices.Remove(removed);
                    break;
                default:
                    throw new TerminatingException("The term '" + name + "' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            }
        }

        /// <summary>
        /// A device's ActiveSync request (User, DeviceId, DeviceType and the device's details as
        /// query values, its user agent as the header): the first one makes the mailbox's partnership
        /// with the device, each one is a successful sync; a device whose wipe is requested is told
        /// to wipe itself (449) instead.
        /// </summary>
        private void SyncDevice(HttpListenerRequest request, HttpListenerResponse response)
        {
            string user = request.QueryString["User"], id = request.QueryString["DeviceId"];
            Mailbox mailbox = mailboxes.FirstOrDefault(m => string.Equals(m.Name, user, StringComparison.OrdinalIgnoreCase)
                || string.Equals(m.PrimarySmtpAddress, user, StringComparison.OrdinalIgnoreCase));
            if (mailbox == null || string.IsNullOrEmpty(id))
            {
                Reply(response, 403, "text/plain", "No mailbox");
                return;
            }
            Partnership device = mailbox.Devices.FirstOrDefault(d => d.DeviceID == id);
            DateTime now = DateTime.UtcNow;
            if (device == null)
            {
                device = new Partnership { Owner = mailbox, DeviceID = id, DeviceType = request.QueryString["DeviceType"], FirstSyncTime = now };
                mailbox.Devices.Add(device);
            }
            device.UserAgent = request.UserAgent;
            device.Model = request.QueryString["Model"];
            device.OS = request.QueryString["OS"];
            device.FriendlyName = request.QueryString["FriendlyName"];
            device.Imei = request.QueryString["IMEI"];
            device.PhoneNumber = request.QueryString["PhoneNumber"];
            device.OSLanguage = request.QueryString["OSLanguage"];
            device.LastSyncAttemptTime = now;
            if (device.WipeRequestTime.HasValue)
            {
                device.WipeSentTime = now;
                Reply(response, 449, "text/plain", "RemoteWipe");
                return;
            }
            device.LastSuccessSync = now;
            Reply(response, 200, "text/plain", "OK");
        }

        private List<KeyValuePair<string, object>> CasMailbox(Mailbox m)
        {
            return Properties("Identity", m.Identity, "Name", m.Name, "DisplayName", m.DisplayName, "PrimarySmtpAddress", m.PrimarySmtpAddress,
                "ActiveSyncEnabled", m.ActiveSyncEnabled, "ActiveSyncAllowedDeviceIDs", m.AllowedDeviceIDs.ToList(),
                "ActiveSyncBlockedDeviceIDs", m.BlockedDeviceIDs.ToList(), "HasActiveSyncDevicePartnership", m.Devices.Count > 0);
        }

        private static string DistinguishedName(Mailbox m)
        {
            return "CN=" + m.Name + ",CN=Users," + string.Join(",", Organization.Split('.').Select(p => "DC=" + p));
        }

        private Mailbox FindMailbox(string identity)
        {
            Mailbox found = mailboxes.FirstOrDefault(m => new[] { m.Identity, m.Name, m.PrimarySmtpAddress, m.DisplayName }
                .Any(n => string.Equals(n, identity, StringComparison.OrdinalIgnoreCase)));
            if (found == null)
                throw new ArgumentException("The operation couldn't be performed because object '" + identity + "' couldn't be found on '" + Organization + "'.");
            return found;
        }

        private Partnership FindDevice(string identity)
        {
            Partnership found = mailboxes.SelectMany(m => m.Devices).FirstOrDefault(d => string.Equals(d.Identity, identity, StringComparison.OrdinalIgnoreCase));
            if (found == null)
                throw new ArgumentException("The ActiveSyncDevice " + identity + " cannot be found.");
            return found;
        }

        /// <summary>
        /// An OPATH filter of the form [-not] Property -eq|-ne|-like Value [-and ...], where a value
        /// is $true, $false or a quoted string (a -like pattern takes * for any characters).
        /// </summary>
        private static bool Matches(List<KeyValuePair<string, object>> properties, string filter)
        {
            foreach (string clause in Regex.Split(filter, @"\s+-and\s+", RegexOptions.IgnoreCase))
            {
                Match m = Regex.Match(clause.Trim(), @"^(-not\s+)?(\w+)\s+-(eq|ne|like)\s+(.+)$", RegexOptions.IgnoreCase);
                if (!m.Success)
                    throw new ArgumentException("Cannot bind parameter 'Filter' to the target: invalid filter '" + filter + "'.");
                object actual = properties.FirstOrDefault(p => string.Equals(p.Key, m.Groups[2].Value, StringComparison.OrdinalIgnoreCase)).Value;
                string value = m.Groups[4].Value.Trim().Trim('"', '\'');
                string text = actual is bool ? ((bool)actual ? "$true" : "$false") : Convert.ToString(actual);
                bool result;
                switch (m.Groups[3].Value.ToLowerInvariant())
                {
                    case "like":
                        result = Regex.IsMatch(text, "^" + Regex.Escape(value).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
                        break;
                    case "ne":
                        result = !string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
                        break;
                    default:
                        result = string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
                        break;
                }
                if (result == m.Groups[1].Success)
                    return false;
            }
            return true;
        }

        private static List<KeyValuePair<string, object>> Properties(params object[] namesAndValues)
        {
            var list = new List<KeyValuePair<string, object>>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
                list.Add(new KeyValuePair<string, object>((string)namesAndValues[i], namesAndValues[i + 1]));
            return list;
        }

        private static string Text(Dictionary<string, object> parameters, string name)
        {
            object value;
            return parameters.TryGetValue(name, out value) && value != null ? value.ToString() : null;
        }

        private static List<string> List(object value)
        {
            return value is List<object> ? ((List<object>)value).Select(Convert.ToString).ToList() : new List<string>();
        }

        // Values as stubs/SystemManagementAutomation sends and reads them: <V T=type>text</V>, lists nested.
        private static object FromValue(XElement v)
        {
            switch ((string)v.Attribute("T"))
            {
                case "null": return null;
                case "bool": return (bool)v;
                case "datetime": return (DateTime)v;
                case "list": return v.Elements("V").Select(FromValue).ToList();
                default: return v.Value;
            }
        }

        private static XElement ToValue(object value)
        {
            if (value == null)
                return new XElement("V", new XAttribute("T", "null"));
            if (value is bool)
                return new XElement("V", new XAttribute("T", "bool"), value);
            if (value is DateTime)
                return new XElement("V", new XAttribute("T", "datetime"), value);
            if (value is uint)
                return new XElement("V", new XAttribute("T", "UInt32"), value);
            if (value is List<string>)
                return new XElement("V", new XAttribute("T", "list"), ((List<string>)value).Select(ToValue));
            return new XElement("V", new XAttribute("T", "string"), value);
        }
    }
}
