using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using CyviVia.DirectoryService.Data;
using Xunit;
using static Tests.DirectoryServiceData.DirectoryManagerTests;

namespace Tests.DirectoryServiceData
{
    [Collection("SuiteDatabase")]
    public class DSSearchTests : IDisposable
    {
        public void Dispose() { DeleteAdded(); }

        private static SearchRequest People()
        {
            return new SearchParams("ou=People," + Base, "(objectClass=user)", new[] { "sAMAccountName", "objectSid" }, false, 0)
                .SetScopeOneLevel().GetSearchRequest();
        }

        [Fact]
        public void ACachedConnectionPerServerRunsPagedAndAsynchronousSearches()
        {
            DSSearch search = DSSearch.MakeInstance("127.0.0.1", Admin, AdminPassword);
            Assert.Same(search, DSSearch.MakeInstance("127.0.0.1", Admin, AdminPassword));
            Assert.Equal(new object[] { "LDAP://127.0.0.1", "127.0.0.1", -1 }, new object[] { search.LdapUrl, search.ServerDNS, search.DirectoryIdn });

            SearchRequest paged = People();
            PageResultRequestControl page = new PageResultRequestControl(2);
            paged.Controls.Add(page);
            List<string> names = new List<string>();
            int pages = 0;
            while (true)
            {
                SearchResponse response = search.SendSearchRequest(paged);
                pages++;
                foreach (SearchResultEntry e in response.Entries) names.Add((string)e.Attributes["sAMAccountName"][0]);
                PageResultResponseControl next = (PageResultResponseControl)Array.Find(response.Controls, c => c is PageResultResponseControl);
                if (next.Cookie.Length == 0) break;
                page.Cookie = next.Cookie;
            }
            Assert.Equal(new[] { "alice", "bob", "carol" }, names.ToArray());
            Assert.Equal(2, pages);

            IAsyncResult pending = search.BeginSearchRequest(People());
            Assert.Equal(3, search.EndSearchRequest(pending).Entries.Count);
            Assert.Equal("cn=alice,ou=People," + Base, search.SendSingleResultSearchRequest(People()).DistinguishedName);
        }

        [Fact]
        public void AServerGivenAsAnLdapUrlConnectsToItsHost()
        {
            DSSearch search = DSSearch.MakeInstance(Url, Admin, AdminPassword);

            Assert.Equal(new object[] { Url, "127.0.0.1" }, new object[] { search.LdapUrl, search.ServerDNS });
            Assert.Equal(3, search.SendSearchRequest(People()).Entries.Count);
        }

        [Fact]
        public void ADirectoryIdConnectsWithTheStoredServerAndItsDecryptedPassword()
        {
            int id = AddServer(Url);

            DSSearch search = DSSearch.MakeInstance(ConnectionString, id);

            Assert.Equal(new object[] { id, "127.0.0.1", Url }, new object[] { search.DirectoryIdn, search.ServerDNS, search.LdapUrl });
            Assert.Equal(3, search.SendSearchRequest(People()).Entries.Count);
            Assert.Same(search, DSSearch.MakeInstance(ConnectionString, id));
        }

        [Fact]
        public void FailedBindsAndMissingDirectoriesBecomeDataExceptionsAndAreNotCached()
        {
            Assert.Throws<DSDataException>(() => DSSearch.MakeInstance(ConnectionString, 0));
            DSDataException bad = Assert.Throws<DSDataException>(() => DSSearch.MakeInstance("localhost", Admin, "wrong"));
            Assert.IsAssignableFrom<DirectoryException>(bad.InnerException);
            Assert.Equal("Unable to connect to the specified directory.", bad.Message);
            Assert.Equal(3, DSSearch.MakeInstance("localhost", Admin, AdminPassword).SendSearchRequest(People()).Entries.Count);

            int wrong = AddServer(Url + "?" + Unique("wrong"), "wrong");
            Assert.Throws<DSDataException>(() => DSSearch.MakeInstance(ConnectionString, wrong));
        }

        [Fact]
        public void ACachedServerStillRefusesAnotherCallersWrongPassword()
        {
            DSSearch search = DSSearch.MakeInstance(Url, Admin, AdminPassword);

            Assert.Throws<DSDataException>(() => DSSearch.MakeInstance(Url, Admin, "wrong"));
            Assert.Same(search, DSSearch.MakeInstance(Url, Admin, AdminPassword));
        }

        [Fact]
        public void BinaryValuesConvertThroughTheSyntaxConverters()
        {
            SearchResultEntry alice = DSSearch.MakeInstance("127.0.0.1", Admin, AdminPassword).SendSingleResultSearchRequest(People());

            Assert.Equal("010500000000000515000000E8030000D0070000B80B00004D040000",
                DSSyntaxConverter.Converters.HexString.GetFirstSearchResultEntryValue("objectSid", alice));
            Assert.Null(new DSSyntaxConv().GetFirstSearchResultEntryValue("mail", alice));
            Assert.Equal(new[] { "alice" }, new DSSyntaxConv().GetSearchResultEntryValuesAsStringArray("sAMAccountName", alice));
            Assert.Equal("alice", new DSSyntaxConv().GetFirstSearchResultEntryValue("sAMAccountName", alice));
            Assert.Same(DSSyntaxConverter.Converters.HexString, DSSyntaxConverter.Converter["objectGuid"]);
            Assert.Same(DSSyntaxConverter.Converters.Dft, DSSyntaxConverter.Converter["objectGUID"]);
            Assert.Null(DSSyntaxConverter.Converters.HexString.GetAsByteArray("ABC"));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, DSSyntaxConverter.Converters.HexString.GetAsByteArray("0AFF"));
        }
    }
}
