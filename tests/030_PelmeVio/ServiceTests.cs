using System;
using System.Diagnostics;
using System.IO;
using System.Messaging;
using System.Net;
using System.Text;
using Mobile.Business.Database;
using Mobile.MDMSecureClient;
using Mobile.Public;
using PelmeVio;
using Tests.AthenaAndroidDataTypes;
using Selmelin.CommandClassLibrary;
using Tests.BrateLin;
using Tests.MobileWcfServicePart;
using Tests.SelmelinCommandWS;
using Xunit;

namespace Tests.PelmeVio
{
    /// <summary>
    /// The mobile management service (030) taking messages from the real inbound queue through
    /// Service1.ProcessMessage, and from its own test queue through its started loop, reading the
    /// device rows the pages stored and posting scans to the collector stand-in; its event log
    /// entries and mail.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>Inbound queue of the service the tests start: Create points its settings there, away from the shared queues.</summary>
        const string ServiceInbound = @".\Private$\PelmeVioTests";
        static readonly StartableService service = Create();

        /// <summary>The service with the start and stop mono-service calls.</summary>
        class StartableService : Service1
        {
            public void Start() { OnStart(new string[0]); }
            public void End() { OnStop(); }
        }

        /// <summary>
        /// Builds the service as mono-service does, with its settings. Under mono-service the README
        /// sets MONO_IOMAP=all, so the Windows paths the service builds (folder + "\ServiceSettings.config",
        /// "\iOSDeviceType.txt") find its files; here the files are laid down under those very names.
        /// Event log entries go to Mono's local event log, as for the running service.
        /// </summary>
        static StartableService Create()
        {
            DeviceServices.Ensure();
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local");
            string bin = Path.GetDirectoryName(typeof(Service1).Assembly.Location);
            string dir = Path.Combine(Path.GetTempPath(), "PelmeVioTests");
            Directory.CreateDirectory(dir);
            string settings = File.ReadAllText(Path.Combine(bin, "ServiceSettings.config")).Replace(@"Private$\CyviVia", @"Private$\PelmeVioTests");
            File.WriteAllText(dir + @"\ServiceSettings.config", settings);
            File.WriteAllText(Path.Combine(dir, "ServiceSettings.config"), settings); // XmlDocument.Load reads the name as a URI
            File.Copy(Path.Combine(bin, "iOSDeviceType.txt"), bin + @"\iOSDeviceType.txt", true);
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try { return new StartableService(); }
            finally { Directory.SetCurrentDirectory(cwd); }
        }

        static void Send(string label, string deviceId)
        {
            using (var q = new MessageQueue(DeviceServices.InboundQueue, QueueAccessMode.SendAndReceive))
                q.Send(new Message { Formatter = new XmlMessageFormatter(new[] { typeof(string) }), Label = label, Body = deviceId, AppSpecific = 0 });
        }

        /// <summary>Takes the device's message off the inbound queue and has the service process it; returns the scan posted.</summary>
        static string Process(string deviceId)
        {
            DateTime since = DateTime.UtcNow;
            Message m = DeviceServices.Receive(DeviceServices.InboundQueue, deviceId);
            Assert.NotNull(m);
            service.ProcessMessage(m);
            return DeviceServices.Scan("Device ID = " + deviceId + "\r\n", since);
        }

        [Fact]
        public void Android_inventory_from_the_queue_is_posted_as_one_scan()
        {
            string id = "05" + Guid.NewGuid().ToString("N").Substring(0, 10);
            RegisterDeviceTests.Enrol(id);
            AssetInventoryServiceTests.RecordAll(id);
            string scan = Process(id);
            Assert.NotNull(scan);
            Assert.Contains("Primary Owner = jdoe\r\n", scan);
            Assert.Contains("Mobile Identification - Serial Number = SER-" + id + "\r\n", scan);
            Assert.Contains("Mobile Identification - Agent Status = Enrolled\r\n", scan);
            Assert.Contains("Processor - Type = armv7\r\n", scan);
            Assert.Contains("Battery - Percent Available = 85%\r\n", scan);
            Assert.Contains("Memory - Storage Total = 2048\r\n", scan);
            Assert.DoesNotContain("Owner Email", scan);
        }

        /// <summary>An Android version with letters is posted as the version left once they are taken out.</summary>
        [Fact]
        public void Android_os_version_is_posted_without_its_letters()
        {
            string id = "05" + Guid.NewGuid().ToString("N").Substring(0, 10);
            RegisterDeviceTests.Enrol(id, "2.3R");
            AssetInventoryServiceTests.RecordAll(id);
            string scan = Process(id);
            Assert.NotNull(scan);
            Assert.Contains("OS - Version = 2.3\r\n", scan);
        }

        /// <summary>A device row whose Email is NULL is still read, and its scan posted.</summary>
        [Fact]
        public void Ios_device_row_without_email_is_posted()
        {
            string id = "04" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Tests.SelraRia.RegisterDeviceTests.Enrol(id);
            DeviceServices.Query("UPDATE Device SET Email = NULL WHERE DeviceID = @DeviceID", id, 0);
            string scan = Process(id);
            Assert.NotNull(scan);
            Assert.Contains("Model = iPhone 4\r\n", scan);
        }

        /// <summary>The message 019 queued, moved to the started service's own inbound queue, is taken by its loop.</summary>
        [Fact]
        public void Ios_enrolment_queued_for_the_started_service_is_posted_with_owner_and_computed_enrolment()
        {
            string id = "04" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Tests.SelraRia.RegisterDeviceTests.Enrol(id);
            Message queued = DeviceServices.Receive(DeviceServices.InboundQueue, id);
            DateTime since = DateTime.UtcNow;
            using (var q = new MessageQueue(ServiceInbound, QueueAccessMode.SendAndReceive))
                q.Send(queued);
            service.Start();
            string scan;
            try { scan = DeviceServices.Scan("Device ID = " + id + "\r\n", since) ?? DeviceServices.Scan("Device ID = " + id + "\r\n", since); }
            finally { service.End(); }
            Assert.NotNull(scan);
            Assert.Contains("Owner Email = jsmith@example.com\r\n", scan);
            Assert.Contains("Model = iPhone 4\r\n", scan);
            Assert.Contains("Mobile Identification - Enrolled = 1\r\n", scan);
            Assert.Contains("Mobile Identification - Agent Status = Enrolled\r\n", scan);
            Assert.Contains("Memory - Storage Total = 15259\r\n", scan);
            Assert.Contains("Battery - Percent Available = 85.00%\r\n", scan);
        }

        /// <summary>
        /// The collector enters the scan of a device 019 enrolled into the core database, where 095's
        /// policy lookup finds the device's user (043's GetUserForDevice) and 046 the device's identity.
        /// </summary>
        [Fact]
        public void Ios_enrolment_reaches_the_core_inventory_as_its_readers_read_it()
        {
            string id = "04" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Tests.SelraRia.RegisterDeviceTests.Enrol(id);
            Assert.NotNull(Process(id));
            string owner, domain;
            Assert.True(new ComputersDb().GetUserForDevice(id, out owner, out domain));
            Assert.Equal(new[] { "jsmith", "CYVIVIA" }, new[] { owner, domain });
            MdmWeb.EnsureHost("/SyvoNix/LDData.asmx");
            string device = MdmWeb.Call("/SyvoNix/LDData.asmx", "http://tempuri.org/", "GetDeviceByDeviceId", "<deviceId>" + id + "</deviceId>").ToString();
            Assert.Contains("UDID-" + id, device);
        }

        /// <summary>
        /// The README's check-in step after 030 took 019's enrolment (the values on the device's row, its
        /// IOSTOKENUPDATE message): 030 carries them into the core's inventory, where 025 shows the
        /// device's menu and sends its lock to the device's push token.
        /// </summary>
        [Fact]
        public void Ios_check_in_values_reach_the_core_inventory_for_the_command_menu()
        {
            string id = "04" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Tests.SelraRia.RegisterDeviceTests.Enrol(id);
            Assert.NotNull(Process(id));
            DeviceServices.Query("UPDATE Device SET Registered = 1, MDMToken = 'ptok-' || @DeviceID, MDMMagic = 'magic-' || @DeviceID WHERE DeviceID = @DeviceID", id, 0);
            Send("IOSTOKENUPDATE." + id, id);
            Assert.NotNull(Process(id));

            const string Svc = "/MobileCommandService/MobileCommandService.svc/";
            MdmWeb.EnsureHost(Svc + "GetRightClickMenu?deviceId=none");
            Assert.Contains("ContextMenu_Lock", new WebClient().DownloadString(MdmWeb.BaseUrl + Svc + "GetRightClickMenu?deviceId=" + id));
            MdmWeb.Drain(@".\Private$\DemandCommand");
            var client = new WebClient();
            client.Headers["Content-type"] = "application/text";
            client.UploadString(MdmWeb.BaseUrl + Svc + "ExecuteRightClickMenu", "{\"operationId\":2,\"deviceId\":\"" + id + "\"}");
            using (Message m = MdmWeb.Receive(@".\Private$\DemandCommand", typeof(DemandCommand), typeof(DemandCommand_2)))
            {
                var command = Assert.IsType<DemandCommand>(Assert.IsType<Message>(m).Body);
                Assert.Equal(new[] { "ptok-" + id, "magic-" + id, "Lock" }, new[] { command.Token, command.Magic, command.CommandSubType });
            }
        }

        /// <summary>
        /// A device enrolled through 005 and 035, once 030 carried it into the core's inventory, is
        /// found by 033's DeviceHasEnrolled by its ActiveSync id, through 004's Caller as 035 calls it.
        /// </summary>
        [Fact]
        public void Android_enrolment_reaches_the_core_inventory_where_DeviceHasEnrolled_finds_it()
        {
            string id = "05" + Guid.NewGuid().ToString("N").Substring(0, 10);
            RegisterDeviceTests.Enrol(id);
            HttpStatusCode status;
            DeviceServices.Post("/LDC2DMRegister/RegisterDevice.aspx?device_id=" + id, "application/x-www-form-urlencoded", Encoding.ASCII.GetBytes("registration_id=reg-" + id), out status);
            Assert.NotNull(Process(id));

            MobilityHost.EnsureRunning();
            IConnectionRuleDb rules = ConnectionRuleDb.GetInstance();
            string blockType = rules.GetBlockType();
            rules.SetBlockType(EnumBlockType.AllowSelected.ToString());
            try
            {
                Assert.True(Caller.GetCaller().DeviceHasEnrolled("A-" + id));
                Assert.False(Caller.GetCaller().DeviceHasEnrolled("unknown-device"));
            }
            finally { rules.SetBlockType(blockType); }
        }

        [Theory]
        [InlineData("IosEnroll-WELVAVEX.", true, "0")]
        [InlineData("iOS-", false, "1")]
        public void Jailbroken_device_is_flagged_and_only_an_enrolment_label_recomputes_enrolled(string label, bool ownerEmail, string enrolled)
        {
            string id = "04" + Guid.NewGuid().ToString("N").Substring(0, 10);
            System.Net.HttpStatusCode status;
            Tests.SelraRia.RegisterDeviceTests.Post(Tests.SelraRia.RegisterDeviceTests.Asset(id, jailbreak: "yes"), out status);
            DeviceServices.Receive(DeviceServices.InboundQueue, id);
            Send(label + id, id);
            string scan = Process(id);
            Assert.NotNull(scan);
            Assert.Equal(ownerEmail, scan.Contains("Owner Email = "));
            Assert.Contains("Mobile Identification - Enrolled = " + enrolled + "\r\n", scan);
            Assert.Contains("Mobile Identification - Agent Status = ** JAILBROKEN **\r\n", scan);
        }

        [Theory]
        [InlineData("Unknown-", "Failed processing: Unknown-")]
        [InlineData("Android-", "Failure to process file - Android-")]
        public void Message_that_cannot_be_exported_is_logged_as_failed(string label, string entry)
        {
            DateTime since = DateTime.UtcNow;
            string id = "05" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Send(label + id, id);
            Assert.Null(Process(id));
            Assert.NotNull(DeviceServices.EventEntry(entry + id, since));
        }

        [Fact]
        public void Exporting_logs_an_error_to_the_event_log_and_mails_it()
        {
            DateTime since = DateTime.UtcNow;
            string id = Guid.NewGuid().ToString("N");
            Exporting.LogException(new Exception("scan refused"), id, "Error", "102", "PostCGI: Request error", "John's phone", "10.0.0.5", "ANDROIDINFO");
            string entry = DeviceServices.EventEntry("Device: " + id, since);
            Assert.NotNull(entry);
            Assert.Contains("EntryType: " + (int)EventLogEntryType.Error, entry);
            Assert.Contains("Module: ANDROIDINFO", entry);
            Assert.Contains("PostCGI: Request error : scan refused", entry);
            string mail = DeviceServices.Mail(id, since);
            Assert.NotNull(mail);
            Assert.Contains("X-Envelope-To: <services@vendor.example>", mail);
            Assert.Contains("scan refused -> PostCGI: Request error", mail);
        }

        /// <summary>An error on the iOS path goes to the collector as the device's status event, keyed by its ids, and is mailed.</summary>
        [Fact]
        public void Ios_error_is_posted_to_the_collector_as_the_devices_status_and_mailed()
        {
            Assert.NotNull(service);
            DateTime since = DateTime.UtcNow;
            string id = Guid.NewGuid().ToString("N");
            Exporting.LogiOSException(new Exception("no row"), id, "Error", "102", "iOSAthenaInfo-ReadFileInfo() Exception", id, id, "iOSINFO", "alt-" + id);
            string status = DeviceServices.Scan("<key name=\"mobile.iosid\" value=\"alt-" + id + "\" />", since);
            Assert.NotNull(status);
            Assert.Contains("<key name=\"mobile.deviceid\" value=\"" + id + "\" />", status);
            Assert.Contains("<status type=\"Error\" eventId=\"102\" module=\"iOSINFO\"", status);
            Assert.Contains(">iOSAthenaInfo-ReadFileInfo() Exception-no row</status>", status);
            Assert.NotNull(DeviceServices.Mail(id, since));
        }

        /// <summary>Each profile's entry in the restrictions scan carries that profile's own restrictions, not the global ones.</summary>
        [Fact]
        public void Ios_profile_restrictions_are_posted_with_their_own_values()
        {
            Assert.NotNull(service);
            DateTime since = DateTime.UtcNow;
            string id = Guid.NewGuid().ToString("N");
            var report = new EvdeVio.Response.RestrictionsResponse("<plist version=\"1.0\"><dict><key>CommandUUID</key><string>c-1</string><key>Status</key><string>Acknowledged</string>" +
                "<key>UDID</key><string>" + id + "</string><key>GlobalRestrictions</key><dict><key>restrictedBool</key><dict><key>allowCamera</key><dict><key>value</key><true/></dict></dict>" +
                "<key>restrictedValue</key><dict><key>maxFailedAttempts</key><dict><key>value</key><integer>10</integer></dict></dict></dict>" +
                "<key>ProfileRestrictions</key><dict><key>com.example." + id + "</key><dict><key>restrictedBool</key><dict><key>allowCamera</key><dict><key>value</key><false/></dict></dict>" +
                "<key>restrictedValue</key><dict><key>maxFailedAttempts</key><dict><key>value</key><integer>4</integer></dict></dict></dict></dict></dict></plist>");
            global::PelmeVio.iOSMDMInfoDataTypes.ExportToLMM.LogRestrictionInfo(report);
            string scan = DeviceServices.Scan("Mobile iOS Restrictions - Payload Identifier = com.example." + id + "\r\n", since);
            Assert.NotNull(scan);
            Assert.Contains("Mobile iOS Restrictions - Allow Camera = 0\r\n", scan);
            Assert.Contains("Mobile iOS Restrictions - Max Failed Attempts = 4\r\n", scan);
        }

        /// <summary>An install that finds no registry entry of the service to describe fails, so the installer rolls it back.</summary>
        [Fact]
        public void Install_without_the_services_registry_entry_fails()
        {
            Assert.ThrowsAny<Exception>(() => new global::PelmeVio.ProjectInstaller().Install(new System.Collections.Hashtable()));
        }

        [Fact]
        public void Adapter_export_without_adapter_results_is_logged_and_rethrown()
        {
            Assert.NotNull(service);
            DateTime since = DateTime.UtcNow;
            string id = Guid.NewGuid().ToString("N");
            var sample = new global::PelmeVio.AdapterInfoDataTypes.Sample { DeviceID = id, GetAdapters = new global::PelmeVio.AdapterInfoDataTypes.GetAdaptersMethod() };
            Assert.Throws<NullReferenceException>(() => global::PelmeVio.AdapterInfoDataTypes.ExportToLMM.LogAdapterInfo(new[] { sample }));
            Assert.Contains("Log Data Missing AdapterInfo", DeviceServices.EventEntry("Device: " + id, since));
        }
    }
}
