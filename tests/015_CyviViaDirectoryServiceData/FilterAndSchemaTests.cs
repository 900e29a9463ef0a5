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

        [Fact]
        public void AnEntryIdKeepsItsDnThroughXmlAndUrlsAndItsFilterFollowsTheEntry()
        {
            DSEntryId alice = new DSEntryId("cn=alice,ou=People,dc=suite,dc=test", DSEntryType.ENTRY_UNKNOWN, "suite.test", DSNamespaceType.AD_TREE_BY_DNS_NAME);
            DSEntryId read = new DSEntryId();

            Assert.True(read.FromXml(alice.ToXML(new System.Xml.XmlDocument())));
            Assert.Equal(DSEntryType.GENERIC_DN, read.entryIdType);
            Assert.Equal("LDAP://suite.test/cn=alice,ou=People,dc=suite,dc=test", read.AsUrl(null));
            Assert.Equal("LDAP://127.0.0.1/cn=alice,ou=People,dc=suite,dc=test", alice.AsUrl("LDAP://127.0.0.1"));
            Assert.Equal("(distinguishedName=cn=alice,ou=People,dc=suite,dc=test)", alice.AsFilter);
            alice.EntryId = "cn=bob,ou=People,dc=suite,dc=test";
            Assert.Equal("(distinguishedName=cn=bob,ou=People,dc=suite,dc=test)", alice.AsFilter);
            Assert.False(new DSEntryId("", DSEntryType.GENERIC_DN, "suite.test", DSNamespaceType.AD_TREE_BY_DNS_NAME).Valid);
            Assert.False(DSEntryId.ActiveDirectoryTemplate.Valid);
            Assert.Equal("", DSEntryId.NewFromUrl("LDAP://suite.test/").EntryId);
        }
    }
}
