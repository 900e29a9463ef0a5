using System;
using System.IO;
using System.IO.Compression;
using System.Messaging;
using System.Net;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using AthenaAndroidDataTypes;
using Tests.BrateLin;
using Xunit;

namespace Tests.AthenaAndroidDataTypes
{
    /// <summary>The Android inventory service (026) over SOAP on the web host: stored samples and the queue message.</summary>
    public class AssetInventoryServiceTests
    {
        const string Service = "/LDAndroidWebService/AssetInventoryService.asmx";

        static T Sample<T>(string id) where T : new()
        {
            var s = new T();
            foreach (string f in new[] { "DeviceID", "DevicePhone", "DeviceSerial" })
                typeof(T).GetField(f).SetValue(s, f == "DeviceID" ? id : "x");
            typeof(T).GetField("SampleTime").SetValue(s, new DateTime(2024, 5, 1, 10, 0, 0));
            return s;
        }

        public static SystemInformationSample SystemInformation(string id)
        {
            var s = Sample<SystemInformationSample>(id);
            s.SampleData = new SystemInformation { DeviceCPU = "armv7", DeviceBuild = "GRJ22", BatteryLevel = 85, ExternalPower = "AC",
                InternalStorageTotal = 524288000, InternalStorageFree = 104857600, ExternalStorageTotal = 2147483648, ExternalStorageFree = 1073741824,
                WifiState = "ENABLED", WifiNetworkName = "corp", MobileEquipmentID = "IMEI-" + id };
            return s;
        }

        /// <summary>Calls one web method with the samples as logData; gzip-compressed request and reply when compress is set.</summary>
        public static XElement Record(string method, Array logData, bool compress = false)
        {
            DeviceServices.Ensure();
            var serializer = new XmlSerializer(logData.GetType(), new XmlRootAttribute("logData") { Namespace = "urn:Recorder" });
            var sb = new StringBuilder();
            using (var w = new StringWriter(sb)) serializer.Serialize(w, logData);
            string envelope = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method + " xmlns=\"urn:Recorder\">"
                + XElement.Parse(sb.ToString()) + "</" + method + "></soap:Body></soap:Envelope>";
            byte[] body = Encoding.UTF8.GetBytes(envelope);
            var headers = new WebHeaderCollection { { "SOAPAction", "\"urn:Recorder/" + method + "\"" } };
            if (compress)
            {
                var ms = new MemoryStream();
                using (var gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(body, 0, body.Length);
                body = ms.ToArray();
                headers.Add("Content-Encoding", "gzip");
                headers.Add("Accept-Encoding", "gzip");
            }
            var request = (HttpWebRequest)WebRequest.Create(DeviceServices.Web + Service);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add(headers);
            using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                Stream reply = response.GetResponseStream();
                if (compress)
                {
                    Assert.Equal("gzip", response.Headers["Content-Encoding"]);
                    reply = new GZipStream(reply, CompressionMode.Decompress);
                }
                return XElement.Load(reply);
            }
        }

        /// <summary>Sends the first kinds (of four: system information, policy status, app list, authenticators) of an Android inventory.</summary>
        public static void RecordAll(string id, int kinds = 4)
        {
            Record("RecordSystemInformation", new[] { SystemInformation(id) });
            var policy = Sample<PolicyStatusSample>(id);
            policy.SampleData = new PolicyStatus { IsAdminActive = true, EffectiveMinimumPasswordLength = 4, ActiveAdmins = new[] { "com.agent/.Admin" } };
            Record("RecordPolicyStatus", new[] { policy });
            var apps = Sample<AppListSample>(id);
            apps.SampleData = new[] { new AppInfo { PackageName = "com.example.mail", AppName = "Mail", VersionName = "1.2" } };
            Record("RecordAppList", new[] { apps });
            if (kinds < 4) return;
            var auth = Sample<AuthenticatorListSample>(id);
            auth.SampleData = new[] { new AuthenticatorInfo { Type = "com.google", Name = "Google", Accounts = new[] { "jdoe@example.com" } } };
            Record("RecordAuthenticatorList", new[] { auth });
        }

        static string Decompress(string stored)
        {
            byte[] data = Convert.FromBase64String(stored);
            Assert.Equal(BitConverter.ToInt32(data, 0), Encoding.UTF8.GetByteCount(Unzip(data)));
            return Unzip(data);
        }

        static string Unzip(byte[] data)
        {
            using (var gz = new GZipStream(new MemoryStream(data, 4, data.Length - 4), CompressionMode.Decompress))
            using (var r = new StreamReader(gz, Encoding.UTF8))
                return r.ReadToEnd();
        }

        static string NewDeviceId(string platform = "05")
        {
            return platform + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void System_information_is_stored_compressed_through_a_compressed_soap_call()
        {
            string id = NewDeviceId();
            XElement reply = Record("RecordSystemInformation", new[] { SystemInformation(id) }, true);
            Assert.Contains("RecordSystemInformationResponse", reply.ToString());
            var rows = DeviceServices.Query("SELECT InventoryType, InventoryData FROM Inventory WHERE DeviceID = @DeviceID", id, 2);
            Assert.Single(rows);
            Assert.Equal("RecordSystemInformation", rows[0][0]);
            var back = (SystemInformationSample[])new XmlSerializer(typeof(SystemInformationSample[])).Deserialize(new StringReader(Decompress(rows[0][1])));
            Assert.Equal("IMEI-" + id, back[0].SampleData.MobileEquipmentID);
            Assert.Equal(2147483648L, back[0].SampleData.ExternalStorageTotal);
        }

        [Fact]
        public void Full_inventory_queues_the_device_for_the_service()
        {
            string id = NewDeviceId();
            RecordAll(id);
            Message m = DeviceServices.Receive(DeviceServices.InboundQueue, id);
            Assert.NotNull(m);
            Assert.StartsWith("Android-" + id + ".", m.Label);
            m.Formatter = new XmlMessageFormatter(new[] { typeof(string) });
            Assert.Equal(id, (string)m.Body);
        }

        [Theory]
        [InlineData("05", 3)]
        [InlineData("07", 4)]
        public void Inventory_short_of_the_platform_count_is_not_queued(string platform, int kinds)
        {
            string id = NewDeviceId(platform);
            RecordAll(id, kinds);
            Assert.Null(DeviceServices.Receive(DeviceServices.InboundQueue, id));
        }

        [Fact]
        public void Sample_sent_again_replaces_the_stored_one()
        {
            string id = NewDeviceId();
            Record("RecordSystemInformation", new[] { SystemInformation(id) });
            SystemInformationSample second = SystemInformation(id);
            second.SampleData.DeviceCPU = "arm64";
            Record("RecordSystemInformation", new[] { second });
            var rows = DeviceServices.Query("SELECT InventoryData FROM Inventory WHERE DeviceID = @DeviceID", id, 1);
            Assert.Single(rows);
            Assert.Contains("<DeviceCPU>arm64</DeviceCPU>", Decompress(rows[0][0]));
        }

        [Fact]
        public void Call_without_samples_is_reported_by_mail_and_event_log()
        {
            DateTime since = DateTime.UtcNow;
            Record("RecordPolicyStatus", new PolicyStatusSample[0]);
            Assert.NotNull(DeviceServices.Mail("Device Data Missing -> RecordPolicyStatus() Exception", since));
            Assert.NotNull(DeviceServices.EventEntry("RecordPolicyStatus() Exception : Device Data Missing", since));
        }

        [Fact]
        public void Error_mail_goes_from_the_service_address_to_the_notify_address()
        {
            DateTime since = DateTime.UtcNow;
            Record("RecordAppList", new AppListSample[0]);
            string mail = DeviceServices.Mail("Device Data Missing -> RecordAppList() Exception", since);
            Assert.NotNull(mail);
            Assert.Contains("X-Envelope-From: <services@notifications.example>", mail);
            Assert.Contains("X-Envelope-To: <athena-admin@localhost>", mail);
        }
    }
}
