using System;
using System.Security.Principal;
using System.Threading;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using LaunchPad.Business.Dependencies;
using LaunchPad.Dependencies;
using Tests.DirectoryServiceBusiness;
using Tests.LaunchPadServices;
using Tests.UserManagementBusiness;
using Xunit;

namespace Tests.LaunchPadDependencies
{
    /// <summary>057's database wrapper, directory lookup and console user, on the suite's database and slapd.</summary>
    [Collection("SuiteDatabase")]
    public class DependenciesTests
    {
        static T As<T>(string name, Func<T> call)
        {
            IPrincipal before = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(name), new string[0]);
            try { return call(); }
            finally { Thread.CurrentPrincipal = before; }
        }

        [Fact]
        public void TheMobileManagerLicenceIsRefused()
        {
            using (var db = new Database())
                Assert.False(db.IsLicenseAuthorized(db.CoreName));
        }

        [Fact]
        public void FindsTheSignedInUserAndEveryGroupAboveHim()
        {
            LDAPUser bob = As(@"SUITE\bob", () => new DirMan().GetUserInformation());
            Assert.Equal("cn=bob,ou=People," + DirectoryBusinessTests.Base, bob.DistinguishedName);
            Assert.Contains("cn=Helpdesk,ou=Groups," + DirectoryBusinessTests.Base, bob.Groups);
            Assert.Contains("cn=Console Admins,ou=Groups," + DirectoryBusinessTests.Base, bob.Groups);
            Assert.Contains("ou=People," + DirectoryBusinessTests.Base, bob.Groups);
            Assert.DoesNotContain("cn=Report Viewers,ou=Groups," + DirectoryBusinessTests.Base, bob.Groups);
            Assert.Null(As(@"SUITE\nobody", () => new DirMan().GetUserInformation()));
        }

        [Fact]
        public void ReadsTheConsoleUserOfTheSignedInAccount()
        {
            ConsoleUser user = UmData.NewUser("launchpad");
            var um = new UserManagement();
            Assert.Equal(user.Idn, As(user.Username, () => um.GetConsoleUserIdn()));
            Assert.Equal(new[] { 1, user.Idn }, As(user.Username, () => um.GetUserTeams()));
            Assert.False(As(user.Username, () => um.IsAdmin()));
            Assert.Throws<ArgumentNullException>(() => As(@"CORE\" + LaunchPadData.Unique("nobody"), () => um.GetConsoleUserIdn()));
        }
    }
}
