using CyviVia.DirectoryService.Data;
using Xunit;

namespace Tests.DirectoryServiceData
{
    public class FilterAndSchemaTests
    {
        [Fact]
        public void BuildsNestedFiltersInTheOrderTheClausesWereAdded()
        {
            DSFilterBuilder or = DSFilterBuilder.NewOrBlock().MatchAnyAttributeValues("cn", new[] { "alice", "bob" }).MatchAttributeValue("sn", "Cole");
            DSFilterBuilder and = DSFilterBuilder.NewAndBlock()
                .MatchAttributeValue("objectClass", "user")
                .InsertSubFilter(or)
                .InsertSubFilter(DSFilterBuilder.NewOrBlock())
                .MatchAttributeNotPresent("mail")
                .MatchAllAttributeValues("ou", new[] { "People" });

            Assert.Equal("(&(objectClass=user)(|(|(cn=alice)(cn=bob))(sn=Cole))(!(mail=*))(ou=People))", and.Filter);
            Assert.Equal("", DSFilterBuilder.NewAndBlock().MatchAnyAttributeValues("cn", new string[0]).InsertSubFilter("(&)").Filter);
            Assert.True(DSFilterBuilder.NewAndBlock().Empty);
        }

        [Fact]
        public void SchemaMapResolvesBothWaysIgnoringCaseAndPassesUnmappedNamesOnlyWhenAsked()
        {
            DSSchemaMap map = new DSSchemaMap(true);
            map.Add("workstation", new[] { "computer", "device" });

            Assert.Equal("user", map.GetAbstractName("PERSON"));
            Assert.Equal("computer", map.GetConcreteName("Workstation"));
            Assert.Equal("workstation", map.GetAbstractName("computer"));
            Assert.Equal("computer", map.GetConcreteName("computer"));
            Assert.Null(map.GetConcreteName("group"));
            Assert.Equal("group", map.GetConcreteName("group", true));
            Assert.Null(new DSSchemaMap().GetAbstractName("user"));
        }
    }
}
