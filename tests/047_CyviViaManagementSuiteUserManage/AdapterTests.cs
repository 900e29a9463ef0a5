using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;
using Xunit;

namespace Tests.UserManagementData
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class AdapterTests
    {
        private static string Unique(string name)
        {
            return name + "-" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        [Fact]
        public void AScopeRowIsAddedReadUpdatedAndDeletedThroughItsAdapter()
        {
            Scope scope = new Scope { Name = Unique("Scope047"), Description = "first", Scopetype = 2, Bnf = "\"Computer\".\"Type\" = \"Server\"", Lastresolution = "2024-03-01T10:00:00" };
            ScopeAdapter adapter = new ScopeAdapter(scope);

            Scope added = adapter.Add<Scope>();
            Assert.Equal(scope.Idn, added.Idn);
            Assert.Equal(scope.Bnf, added.Bnf);

            scope.Description = "second";
            adapter.Update<Scope>(scope.Idn);
            Assert.Equal("second", adapter.Get<Scope>(scope.Idn).Description);
            Assert.Contains(scope.Name, adapter.GetAllOrderBy<Scope>("NAME DESC").Select(s => s.Name));
            Assert.Throws<ArgumentException>(() => adapter.GetAllOrderBy<Scope>("NAME; drop table Scope"));

            adapter.Delete<Scope>(scope.Idn);
            Assert.Null(adapter.Get<Scope>(scope.Idn));
        }

        [Fact]
        public void UsersAreFoundBySidInBatchesOfAThousand()
        {
            ConsoleUserAdapter adapter = new ConsoleUserAdapter(new ConsoleUser());
            List<string> sids = Enumerable.Range(0, 1500).Select(i => "S-1-5-21-47-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "-" + i).ToList();
            ConsoleUser first = new ConsoleUserAdapter(new ConsoleUser { Username = Unique("first"), Objectsid = sids[3] }).Add<ConsoleUser>();
            ConsoleUser last = new ConsoleUserAdapter(new ConsoleUser { Username = Unique("last"), Objectsid = sids[1400] }).Add<ConsoleUser>();

            List<ConsoleUser> found = adapter.GetBySids(sids);

            Assert.Equal(new[] { first.Idn, last.Idn }, found.Select(u => u.Idn).ToArray());
            Assert.Equal(last.Idn, adapter.GetBySid(sids[1400]).Idn);
            Assert.Empty(adapter.GetBySids(new List<string>()));
        }
    }
}
