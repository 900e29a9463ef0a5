using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using CyviVia.ManagementSuite.Data;
using Microsoft.Win32;
using Xunit;

namespace Tests.ManagementSuiteData
{
    // A Scope row as 088's DBScope maps it.
    public class ScopeRecord : DBSaveable
    {
        [EColumn] public int ParentScope_Idn;
        [EColumn] public string Name;
        [EColumn] public string Description;
        [EColumn] public int ScopeType;
        [EColumn] public DateTime LastResolution;
        [EColumn("(select count(*) from scope s where s.scopetype = e.scopetype) as SameType", true)] public int SameType;
        int _id;
        public int ID { get { return _id; } set { _id = value; } }
        public string IDColumnName { get { return "Scope_Idn"; } }
        public string TableName { get { return "Scope"; } }
        public DBLoadSaveLevel Loaded;
        public void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad) { Loaded = whatToLoad; }
    }

    // A client manager configuration as 010's EClientManagerConfig maps it.
    public class ScopeExportable : Exportable
    {
        [EColumn] public string Description;
        public override string TableName { get { return "CM_CONFIG"; } }
    }

    [Collection("SuiteDatabase")]
    public class DataLayerTests
    {
        [Fact]
        public void RecordSavesLoadsUpdatesAndDeletesThroughItsColumns()
        {
            ScopeRecord scope = new ScopeRecord { Name = "data-test", Description = "first", ScopeType = 7, LastResolution = new DateTime(2020, 1, 2, 3, 4, 5) };
            int id = DB.Save(scope);
            Assert.True(id > 0);
            Assert.Equal(id, scope.ID);

            ScopeRecord loaded = DB.LoadWithID<ScopeRecord>(DBLoadSaveLevel.Properties, id);
            Assert.Equal("first", loaded.Description);
            Assert.Equal(7, loaded.ScopeType);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), loaded.LastResolution);
            Assert.Equal(DBLoadSaveLevel.Properties, loaded.Loaded);

            loaded.Description = "second";
            Assert.Equal(id, DB.Save(loaded));
            List<ScopeRecord> byName = DB.Load<ScopeRecord>("SELECT e.*, (select count(*) from scope s where s.scopetype = e.scopetype) as SameType FROM Scope e WHERE Name = ? AND Scope_Idn = ?", DBLoadSaveLevel.All, "data-test", id);
            Assert.Single(byName);
            Assert.Equal("second", byName[0].Description);
            Assert.True(byName[0].SameType >= 1);

            DB.Delete(loaded);
            Assert.Null(DB.LoadWithID<ScopeRecord>(DBLoadSaveLevel.Properties, id));
        }

        /// <summary>Web requests at once read through DB.db on the pool's threads, none handed a connection string.</summary>
        [Fact]
        public void StatementsOnSeveralThreadsAtOnceNeitherFailNorJoinAnotherThreadsTransaction()
        {
            string name = "data-test-" + Guid.NewGuid().ToString("N");
            const string count = "SELECT COUNT(*) FROM Scope WHERE Name = ?";
            var inserted = new ManualResetEventSlim();
            var errors = new ConcurrentBag<string>();
            var seen = new ConcurrentBag<int>();
            Thread[] threads = Enumerable.Range(0, 8).Select(n => new Thread(() =>
            {
                try
                {
                    if (n == 0)
                    {
                        DB.db.BeginTransaction();
                        DB.Save(new ScopeRecord { Name = name, ScopeType = 7 });
                        inserted.Set();
                        for (int i = 0; i < 20; i++)
                            Assert.Equal(1, DB.db.ExecuteScalarP(count, name));
                        DB.db.RollbackTransaction();
                    }
                    else
                    {
                        inserted.Wait(TimeSpan.FromSeconds(30));
                        for (int i = 0; i < 20; i++)
                            seen.Add(DB.db.ExecuteScalarP(count, name));
                    }
                }
                catch (Exception e) { errors.Add(e.Message); }
                finally { inserted.Set(); }
            })).ToArray();
            foreach (Thread t in threads) t.Start();
            foreach (Thread t in threads) t.Join();
            DB.db.ExecuteNonQueryP("DELETE FROM Scope WHERE Name = ?", name);

            Assert.Empty(errors);
            Assert.Equal(140, seen.Count);
            Assert.All(seen, c => Assert.Equal(0, c));
        }

        [Fact]
        public void ExportableFindsItsRowByGuidAndReusesTheIdOnSave()
        {
            ScopeExportable e = new ScopeExportable { Name = "exp-test", Description = "d" };
            string guid = e.SaveToDB();
            Assert.False(string.IsNullOrEmpty(guid));
            int id = e.ID;

            ScopeExportable byGuid = (ScopeExportable)Exportable.LoadFromDB(typeof(ScopeExportable), guid);
            Assert.Equal(id, byGuid.ID);
            Assert.Equal("d", byGuid.Description);

            ScopeExportable copy = new ScopeExportable { Name = "exp-test", Description = "changed", Guid = guid };
            copy.SaveToDB();
            Assert.Equal(id, copy.ID);
            Assert.Equal("changed", ((ScopeExportable)Exportable.LoadFromDB(typeof(ScopeExportable), id)).Description);
            copy.DeleteFromDB();
            Assert.Null(Exportable.LoadFromDB(typeof(ScopeExportable), guid));
        }

        [Fact]
        public void ContainerCarriesItsItemsTypesThroughXml()
        {
            ExportableContainer container = new ExportableContainer("bundle", 1, new string[] { "ScopeExportable" });
            container.Items.Add(new ScopeExportable { Name = "a", Guid = "g-a", Description = "x" });
            byte[] bytes = container.ExportToByteArray();

            ExportableContainer back = (ExportableContainer)Exportable.ImportFromByteArray(bytes, typeof(ExportableContainer));
            Assert.Equal("bundle", back.Name);
            Assert.Equal(1, back.OwnerID);
            ScopeExportable item = Assert.IsType<ScopeExportable>(Assert.Single(back.Items));
            Assert.Equal("g-a", item.Guid);
            Assert.Equal("x", item.Description);
        }

        [Fact]
        public void GetTypeFindsTypesByAssemblyNameOnly()
        {
            Assert.Equal(typeof(RowHelper), ExportableContainer.GetType("cyvivia.managementsuite.data", "CyviVia.ManagementSuite.Data.RowHelper"));
            Assert.Null(ExportableContainer.GetType("CyviVia.ManagementSuite.Data", "No.Such.Type"));
            Assert.Null(ExportableContainer.GetType("NoSuchAssembly", "CyviVia.ManagementSuite.Data.RowHelper"));
        }

        [Fact]
        public void InstallFoldersComeFromTheSetupKey()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ldmain-test") + Path.DirectorySeparatorChar;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup"))
            {
                object old = key.GetValue("LdmainPath");
                key.SetValue("LdmainPath", folder);
                try
                {
                    Assert.Equal(folder, DB.LDMainPath);
                    Assert.Equal(folder, DB.SetupPath);
                    Assert.Equal(Path.Combine(folder, "ldlogon"), DB.LDLogonPath);
                }
                finally
                {
                    if (old == null) key.DeleteValue("LdmainPath"); else key.SetValue("LdmainPath", old);
                }
            }
        }

        [Fact]
        public void RowHelperGivesDefaultsForMissingAndNullColumns()
        {
            DataTable table = new DataTable();
            table.Columns.Add("N", typeof(int));
            table.Columns.Add("S", typeof(string));
            table.Rows.Add(DBNull.Value, "1");
            DataRow row = table.Rows[0];
            Assert.Equal(-1, RowHelper.GetInt(row, "N", -1));
            Assert.Equal(-1, RowHelper.GetInt(row, "Missing", -1));
            Assert.Null(RowHelper.GetIntNullable(row, "N", null));
            Assert.True(RowHelper.GetBool(row, "S"));
            Assert.Equal(0, new RowHelper(row).GetInt("N"));
        }
    }
}
