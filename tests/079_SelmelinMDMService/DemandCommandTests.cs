using System;
using System.Collections.Generic;
using System.Linq;
using System.Messaging;
using System.Threading;
using PlatformDataAccess;
using Selmelin.CommandClassLibrary;
using Selmelin.MDM.Service;
using Tests.PlatformDataAccess002;
using Tests.SelmelinMDMService;
using Xunit;

namespace Tests.SelmelinMDMService079
{
    [Collection("MDM stores")]
    public class DemandCommandTests
    {
        /// <summary>Runs one on-demand request through the service's worker, as its manager does.</summary>
        static void RunWorker(object request, Type store = null)
        {
            // The type 002's loader finds beside the library (test runs shadow-copy each assembly apart).
            PlatformDataAccessClass.PlatformDataAccessType = store ?? typeof(MimeRix);
            Type worker = typeof(InventoryThreadManager).Assembly.GetType("Selmelin.MDM.Service.DemandCommandWorkerThread");
            var done = new AutoResetEvent(false);
            object w = Activator.CreateInstance(worker, 1, done, request, "");
            Assert.True((bool)worker.GetMethod("Start").Invoke(w, new[] { request }));
            Assert.True(done.WaitOne(20000));
        }

        /// <summary>
        /// The service's demand-command loop on queues of the test's own: a numbered Android lock
        /// (DemandCommand_2, as 060's Command queues it) goes out as the device's C2DM push, and the
        /// iOS lock after it (DemandCommand) is queued for the device, both off the one queue.
        /// </summary>
        [Fact]
        public void Manager_takes_both_request_types_off_the_demand_queue()
        {
            const string demand = @".\Private$\DemandCommandTest079", c2dm = @".\Private$\C2dmQueueTest079";
            var settings = (System.Configuration.SettingsBase)typeof(InventoryThreadManager).Assembly
                .GetType("Selmelin.MDM.Service.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["DemandCommandQueue"] = demand;
            settings["C2DMQueue"] = c2dm;
            using (var stores = new MdmStores())
            using (var requests = new MessageQueue(demand, QueueAccessMode.SendAndReceive))
            using (var pushes = new MessageQueue(c2dm, QueueAccessMode.SendAndReceive))
            {
                foreach (MessageQueue q in new[] { requests, pushes })
                    try { while (true) q.Receive(TimeSpan.FromMilliseconds(300)).Dispose(); }
                    catch (MessageQueueException) { }
                PlatformDataAccessClass.PlatformDataAccessType = typeof(MimeRix);
                PlatformDataAccessClass.Instance = new MimeRix();
                stores.AddDevice("and-1", "udid-and", 5, 1);
                requests.Send(new DemandCommand_2(5, "and-1", 2, null));
                requests.Send(new DemandCommand("udid-1", "tok", "magic", "RealTime", "Lock"));
                var manager = new DemandCommandThreadManager();
                manager.Start();
                C2dmCommand push;
                try
                {
                    pushes.Formatter = new XmlMessageFormatter(new[] { typeof(C2dmCommand) });
                    push = (C2dmCommand)pushes.Receive(TimeSpan.FromSeconds(20)).Body;
                    Assert.True(MdmStores.WaitFor(() => stores.Commands().Count > 0));
                }
                finally
                {
                    manager.Stop();
                    manager.Stopped();
                }
                Assert.Equal(new[] { "and-1", "agent-and-1", "policy_lock", "policy lock" }, new[] { push.DeviceId, push.DeviceRegistrationId, push.CollapseKey, push.Payload });
                Assert.Equal(new[] { "udid-1|REALTIME|LOCK|20|QUEUED" }, stores.Commands());
            }
        }

        [Fact]
        public void RealtimeLock_ReplacesQueuedLock_AndPushesTheDevice()
        {
            using (var stores = new MdmStores())
            {
                RunWorker(new DemandCommand("udid-1", "tok", "magic", "RealTime", "Lock"));
                RunWorker(new DemandCommand("udid-1", "tok", "magic", "RealTime", "Lock"));

                Assert.Equal(new[] { "udid-1|REALTIME|LOCK|20|QUEUED" }, stores.Commands());
                Assert.Equal(2, stores.PushBodies().Count);
                Assert.Contains("<Udid>udid-1</Udid>", stores.PushBodies()[0]);
                Assert.Contains("<Magic>magic</Magic>", stores.PushBodies()[0]);
            }
        }

        [Fact]
        public void DeleteAll_EmptiesTheDevicesQueue_WithoutPush()
        {
            using (var stores = new MdmStores())
            {
                RunWorker(new DemandCommand("udid-1", "tok", "magic", "INVENTORY", ""));
                RunWorker(new DemandCommand("udid-2", "tok", "magic", "REALTIME", "WIPE"));
                Assert.Equal(8, stores.Commands().Count);

                RunWorker(new DemandCommand("udid-1", "tok", "magic", "DELETEALL", ""));

                Assert.Equal(new[] { "udid-2|REALTIME|WIPE|10|QUEUED" }, stores.Commands());
                Assert.Equal(2, stores.PushBodies().Count);
            }
        }

        /// <summary>A store whose one iOS device still has a profile its configuration no longer wants.</summary>
        public class UnwantedProfileStore : FakeDeviceStore
        {
            public UnwantedProfileStore()
            {
                Devices.Add(new DeviceInfo { DeviceId = "ios-1", Udid = "udid-1", MdmToken = "tok", MdmMagic = "magic" });
                Installed.Add(Profile("old", "Athena+LD+++old+1+0+t", false));
            }
        }

        [Fact]
        public void NumberedPolicyRequest_QueuesTheRemoval_AndPushesTheDevice()
        {
            PlatformDataAccessClass previous = PlatformDataAccessClass.Instance;
            using (var stores = new MdmStores())
            {
                try
                {
                    PlatformDataAccessClass.Instance = new UnwantedProfileStore();
                    RunWorker(new DemandCommand_2(4, "ios-1", 5, null), typeof(UnwantedProfileStore));
                }
                finally
                {
                    PlatformDataAccessClass.Instance = previous;
                }

                Assert.Contains("udid-1|POLICY|REMOVEPROFILE|50|QUEUED", stores.Commands());
                Assert.Single(stores.PushBodies());
            }
        }

        [Fact]
        public void AndroidPoke_SendsTheAgentAnUpdaterPoll()
        {
            using (var stores = new MdmStores())
            using (var pushes = new MessageQueue(@".\Private$\C2dmPokeTest079", QueueAccessMode.SendAndReceive))
            {
                try { while (true) pushes.Receive(TimeSpan.FromMilliseconds(300)).Dispose(); }
                catch (MessageQueueException) { }
                PlatformDataAccessClass.Instance = new MimeRix();
                stores.AddDevice("and-1", "udid-and", 5, 1);
                typeof(DemandCommandThreadManager).GetField("_mq_C2dmCommand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, pushes);

                RunWorker(new DemandCommand_2(5, "and-1", 9, null));

                pushes.Formatter = new XmlMessageFormatter(new[] { typeof(C2dmCommand) });
                var push = (C2dmCommand)pushes.Receive(TimeSpan.FromSeconds(20)).Body;
                Assert.Equal(new[] { "updater", "updater poll" }, new[] { push.CollapseKey, push.Payload });
            }
        }

        [Fact]
        public void ProfileEvaluation_RemovesAProvisioningProfileNoLongerWanted()
        {
            var store = new FakeDeviceStore();
            store.InstalledProvisioning.Add("prov-old");
            Type type = typeof(InventoryThreadManager).Assembly.GetType("Selmelin.MDM.Service.ProfileEvaluation");
            object evaluation = Activator.CreateInstance(type, new object[] { null });
            type.GetProperty("DataAccess").SetValue(evaluation, store);

            var commands = (List<CommandQueueAccess.iOSCommand>)type.GetMethod("CreateProfileCommandsForDevice", new[] { typeof(DeviceInfo) })
                .Invoke(evaluation, new object[] { new DeviceInfo { DeviceId = "d1", Udid = "udid-1" } });

            Assert.Contains(commands, c => c.CommandSubType == "REMOVEPROVISIONPROFILE" && c.Command.Contains("prov-old"));
        }

        [Fact]
        public void ProfileEvaluation_RemovesUnwantedProfile_ThenAsksForInventory()
        {
            var store = new FakeDeviceStore();
            store.Installed.Add(FakeDeviceStore.Profile("old", "Athena+LD+++old+1+0+t", false));
            Type type = typeof(InventoryThreadManager).Assembly.GetType("Selmelin.MDM.Service.ProfileEvaluation");
            object evaluation = Activator.CreateInstance(type, new object[] { null });
            type.GetProperty("DataAccess").SetValue(evaluation, store);

            var commands = (List<CommandQueueAccess.iOSCommand>)type.GetMethod("CreateProfileCommandsForDevice", new[] { typeof(DeviceInfo) })
                .Invoke(evaluation, new object[] { new DeviceInfo { DeviceId = "d1", Udid = "udid-1" } });

            Assert.Equal("POLICY|REMOVEPROFILE|50", commands[0].CommandType + "|" + commands[0].CommandSubType + "|" + commands[0].Priority);
            Assert.Contains("<string>old</string>", commands[0].Command);
            Assert.Contains(commands.Skip(1), c => c.CommandType == "POSTPOLICYINVENTORY" && c.CommandSubType == "PROFILELIST");
        }
    }
}
