using Mobile.Public;
using Xunit;

namespace Tests.MobilePublicPart
{
    public class LDAPQuerierTests
    {
        [Fact]
        public void DistinguishedNameIsTakenFromLdapPaths()
        {
            Assert.Equal("CN=U1,OU=Sales,DC=corp,DC=local", LDAPQuerier.DistinguishedNameFromLDAPPath("LDAP://dc1.corp.local/CN=U1,OU=Sales,DC=corp,DC=local"));
            Assert.Equal("CN=U1,DC=corp", LDAPQuerier.DistinguishedNameFromLDAPPath("LDAP://CN=U1,DC=corp"));
            Assert.Equal(@"CN=A\/B,DC=corp", LDAPQuerier.DistinguishedNameFromLDAPPath(@"LDAP://CN=A\/B,DC=corp"));
            Assert.Equal("CN=U1,DC=corp", LDAPQuerier.DistinguishedNameFromLDAPPath("CN=U1,DC=corp"));
        }

        [Fact]
        public void DomainNameJoinsDomainComponents()
        {
            Assert.Equal("corp.local", LDAPQuerier.DomainNameFromDistinguishedName("CN=U1,OU=Sales,DC=corp,DC=local"));
            Assert.Null(LDAPQuerier.DomainNameFromDistinguishedName("CN=U1,OU=Sales"));
            Assert.Null(LDAPQuerier.DomainNameFromDistinguishedName("CN=U1,DC=corp,DC="));
        }

        [Fact]
        public void GroupsOfADomainRootAreEmptyWithoutABind()
        {
            Assert.Empty(LDAPQuerier.Groups("", "", "", "DC=corp,DC=local", true));
        }
    }
}
