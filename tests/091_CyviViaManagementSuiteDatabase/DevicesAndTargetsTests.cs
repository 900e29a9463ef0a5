using System;
using CyviVia.ManagementSuite.Database;
using Xunit;

namespace Tests.ManagementSuiteDatabase
{
    /// <summary>PXE representatives, unmanaged devices and policy targets; needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class DevicesAndTargetsTests
    {
        [Fact]
        public void TheCurrentPxeRepresentativesAreTheDevicesLastSet()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            string name = DatabaseTests.Unique("PXEREP");
            int rep = DatabaseTests.NewDevice(db, name, "Network");
            DbApi api = new DbApi();
            PxeHoldingQueueServer found;

            Assert.True(api.SetCurrentPxeReps(new[] { rep }));

            Assert.True(api.FindFirstCurrentPxeRep(out found));
            Assert.Equal(new object[] { rep, name }, new object[] { found.objId, found.serverName });
            Assert.False(api.FindNextCurrentPxeRep(out found));
        }

        [Fact]
        public void TheAvailablePxeRepresentativesAreTheDevicesWithThePxeService()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            string name = DatabaseTests.Unique("PXESVC");
            int rep = DatabaseTests.NewDevice(db, name, "Network");
            int other = DatabaseTests.NewDevice(db, DatabaseTests.Unique("NOPXE"), "Network");
            db.ExecuteInsertP("Services", new[] { "COMPUTER_IDN", "NAME" }, rep, "CyviVia(R) PXE Service");
            db.ExecuteInsertP("Services", new[] { "COMPUTER_IDN", "NAME" }, other, "Spooler");
            DbApi api = new DbApi();
            var found = new System.Collections.Generic.Dictionary<int, string>();
            PxeHoldingQueueServer hq;

            for (bool more = api.FindFirstAvailablePxeRep(out hq); more; more = api.FindNextAvailablePxeRep(out hq))
                found[hq.objId] = hq.serverName;

            Assert.Equal(name, found[rep]);
            Assert.False(found.ContainsKey(other));
        }

        [Fact]
        public void AnUnmanagedDeviceIsStoredAndThenMadeAManagedComputer()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            string name = DatabaseTests.Unique("NODE");
            UnManagedApi api = new UnManagedApi();
            int node = api.InsertUnmanagedDevice("000000", name, "010.000.000.009", "255.255.255.000", "00AA00BB00DD", "Linux", true, "ann", "WORK",
                DateTime.Today, DateTime.Today, 1);

            Assert.True(node > 0);
            Assert.True(api.IsInDb(node));
            Assert.Equal(0, api.InsertUnmanagedDevice("no such group", name, "", "", "", "", false, "", "", DateTime.Today, DateTime.Today, 0));

            int[] computers;
            Assert.True(UnManagedApi.TranslateUnManagedIds(db, new[] { node }, out computers));
            Assert.False(api.IsInDb(node));
            Assert.Equal(name, db.ExecuteRowP("select DisplayName from Computer where Computer_Idn = ?", new object[] { computers[0] })["DISPLAYNAME"]);
        }

        [Fact]
        public void APolicyTargetIsAddedWithItsUsers()
        {
            APMAPI api = new APMAPI(CyviViaDatabase.Get());
            string name = DatabaseTests.Unique("target");
            int target = api.AddTarget(new POLICY_TARGET_DATA { polcfgid = 7, szPolName = name, poldatecreated = Database.DateTimeToTimeT(DateTime.Today), poltype = 2 });
            int user = api.AddUser(DatabaseTests.Unique("CN=ann,OU=People,DC=suite,DC=test"));

            Assert.True(target > 0);
            Assert.True(api.AddTargetUser(target, user));

            POLICY_TARGET_DATA stored;
            Assert.True(api.GetTarget(target, out stored));
            Assert.Equal(new object[] { name, 7, 2, DateTime.Today }, new object[] { stored.szPolName, stored.polcfgid, stored.poltype, Database.TimeTToDateTime(stored.poldatecreated) });
            USER_APM_DATA linked;
            Assert.True(api.FindFirstTgUser(target, out linked));
            Assert.Equal(user, linked.user_dbid);
            Assert.True(api.DeletePolTarget(target));
        }
    }
}
