using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Database;
using Microsoft.Win32;
using Xunit;

namespace Tests.ManagementSuiteDatabase
{
    /// <summary>Needs the database of db/start-database.sh and its registry settings.</summary>
    [Collection("SuiteDatabase")]
    public class DatabaseTests
    {
        internal static string Unique(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>A device with the network rows the task machine queries join.</summary>
        internal static int NewDevice(CyviViaDatabase db, string name, string scanType)
        {
            int id = db.ExecuteInsertP("Computer", new[] { "DEVICENAME", "DISPLAYNAME", "DEVICEID", "TYPE", "SCANTYPE" }, name, name, "{" + name + "}", "Workstation", scanType);
            int nic = db.ExecuteInsertP("NetworkSoftware", new[] { "COMPUTER_IDN", "NICADDRESS" }, id, "00AA00BB00CC");
            db.ExecuteInsertP("TCP", new[] { "COMPUTER_IDN", "NETWORKSOFTWARE_IDN", "ADDRESS", "HOSTNAME" }, id, nic, "010.000.000.001", name);
            return id;
        }

        [Fact]
        public void OpensTheCoreDatabaseFromTheRegistrySettings()
        {
            CyviViaDatabase.Close();

            Assert.True(CyviViaDatabase.OpenFromRegistry());
            CyviViaDatabase db = CyviViaDatabase.Get();
            Assert.True(db.CanAccess);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\CyviVia\ManagementSuite"))
                Assert.Equal(key.GetValue("CoreServer").ToString(), db.CoreName);

            using (CyviViaDatabase fresh = CyviViaDatabase.GetFresh())
            {
                Assert.NotSame(db, fresh);
                Assert.Equal(db.ConnectionString, fresh.ConnectionString);
                Assert.Equal(1, fresh.ExecuteScalar("select 1"));
            }
        }

        [Fact]
        public void CoreSettingsRoundTripAndASecondWriteReplacesTheFirst()
        {
            string name = Unique("Tests091.Setting");
            CoreConfiguration.SetStringConfiguration(name, "first");
            CoreConfiguration.SetStringConfiguration(name, "second");

            Assert.Equal("second", CoreConfiguration.GetStringConfiguration(name, "default"));
            Assert.Equal(1, CyviViaDatabase.Get().ExecuteScalarP("select count(*) from CoreConfiguration where ConfigurationName = ?", name));
        }

        [Fact]
        public void TypedCoreSettingsReadBackAndFallBackOnlyWhenMissing()
        {
            string flag = Unique("Tests091.Flag"), number = Unique("Tests091.Number");
            CoreConfiguration.SetBoolConfiguration(flag, true);
            CoreConfiguration.SetIntConfiguration(number, -42);

            Assert.True(CoreConfiguration.GetBoolConfiguration(flag, false));
            Assert.Equal(-42, CoreConfiguration.GetIntConfiguration(number, 7));
            Assert.Equal(7, CoreConfiguration.GetIntConfiguration(Unique("Tests091.Missing"), 7));
            Assert.True(CoreConfiguration.GetBoolConfiguration(Unique("Tests091.Missing"), true));

            CoreConfiguration.SetBoolConfiguration(flag, false);
            Assert.False(CoreConfiguration.GetBoolConfiguration(flag, true));

            // Text that is no number is an error, not the default.
            CoreConfiguration.SetStringConfiguration(flag, "true");
            Assert.Throws<FormatException>(() => CoreConfiguration.GetBoolConfiguration(flag, false));
        }

        [Fact]
        public void ResolvingScopesListsTheDevicesOfEachScopeQuery()
        {
            CyviViaDatabase db = CyviViaDatabase.Get();
            string name = Unique("SCOPEPC");
            int inScope = NewDevice(db, name, "Network");
            int outOfScope = NewDevice(db, Unique("OTHERPC"), "Network");
            int byQuery = db.ExecuteInsertP("Scope", new[] { "NAME", "SCOPETYPE", "BNF" }, Unique("query scope"), 2, "\"Computer\".\"Device Name\" = \"" + name + "\"");
            int all = db.ExecuteInsertP("Scope", new[] { "NAME", "SCOPETYPE" }, Unique("all scope"), 1);
            int none = db.ExecuteInsertP("Scope", new[] { "NAME", "SCOPETYPE" }, Unique("empty scope"), 0);
            db.ExecuteNonQueryP("insert into ScopeComputer (Scope_Idn, Computer_Idn) values (?, ?)", byQuery, outOfScope);
            try
            {
                ScopeApi api = new ScopeApi();
                Assert.True(api.ResolveAllScopes());
                int[] ids;
                Assert.True(api.GetAllScopes(out ids));
                Assert.Contains(byQuery, ids);

                Assert.True(api.IsMachineInScope(byQuery, inScope));
                Assert.False(api.IsMachineInScope(byQuery, outOfScope));
                Assert.True(api.IsMachineInScope(all, outOfScope));
                Assert.False(api.IsMachineInScope(none, inScope));
            }
            finally
            {
                db.ExecuteNonQueryP("delete from ScopeComputer where Scope_Idn in (?, ?, ?)", byQuery, all, none);
                db.ExecuteNonQueryP("delete from Scope where Scope_Idn in (?, ?, ?)", byQuery, all, none);
            }
        }
    }
}
