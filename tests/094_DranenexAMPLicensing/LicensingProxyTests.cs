using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Dranenex.AMP.Licensing;
using Xunit;

namespace Tests.DranenexAMPLicensing
{
    /// <summary>Starts the licence-server stand-in (https, certificate made at start) once for the class.</summary>
    public sealed class LicenseServerFixture : IDisposable
    {
        public readonly LicenseServer.LicenseServer Server = new LicenseServer.LicenseServer("https://localhost:0/");

        public LicenseServerFixture() { Server.Start(); }

        public string Url { get { return "https://localhost:" + Server.Port + "/"; } }

        public void Dispose() { Server.Stop(); }
    }

    public class LicensingProxyTests : IClassFixture<LicenseServerFixture>
    {
        private readonly LicensingProxy proxy;

        public LicensingProxyTests(LicenseServerFixture fixture)
        {
            proxy = new LicensingProxy();
            proxy.baseAmpHostURL = fixture.Url;
        }

        [Fact]
        public void Authenticate_RefusedByServer_ThrowsAuthenticationException()
        {
            AuthenticationException ex = Assert.Throws<AuthenticationException>(() => proxy.Authenticate("admin", "secret"));
            Assert.Contains("errcod.authn", ex.ErrorCode);
        }

        [Fact]
        public void AuthenticateCert_RefusedEveryRetry_GivesUpAsServiceNotAvailable()
        {
            Assert.Throws<ServiceNotAvailableException>(() => proxy.AuthenticateCert(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }

        [Fact]
        public void LicensingCalls_WithoutSession_AreRefusedAsSessionExpired()
        {
            Dictionary<string, Action> calls = new Dictionary<string, Action>
            {
                { "ActivateLicense", () => proxy.ActivateLicense("admin", "secret", "false") },
                { "ActivateNDALicense", () => proxy.ActivateNDALicense("auth.xml", "contact", "secret") },
                { "SendActivationFile", () => proxy.SendActivationFile("activation.xml") },
                { "processEmailAuthorizationFile", () => proxy.processEmailAuthorizationFile("AAAA") },
                { "GetLicenseInfo", () => proxy.GetLicenseInfo() },
                { "GetAuthorizationInfo", () => proxy.GetAuthorizationInfo() },
                { "GetAuthorizationDocumentAsByteArray", () => proxy.GetAuthorizationDocumentAsByteArray() },
                { "ReportUsageData", () => proxy.ReportUsageData("<usage/>") },
                { "GetUsageReport", () => proxy.GetUsageReport("2020-01-01", "2020-02-01") },
                { "RemoveUsageReport", () => proxy.RemoveUsageReport("2020-01-01", "2020-02-01") },
                { "SetProxyInfo", () => proxy.SetProxyInfo("proxy", "8080", "true", "false", "", "", "") },
                { "GetProxyInfo", () => proxy.GetProxyInfo() },
                { "GetConcurrentLicense", () => proxy.GetConcurrentLicense("DALSALOR", "9.0", "60", LicensingProxy.AllowOverAllocation) },
                { "RefreshConcurrentLicense", () => proxy.RefreshConcurrentLicense("handle") },
                { "ReleaseConcurrentLicense", () => proxy.ReleaseConcurrentLicense("handle") },
                { "GetRestrictions", () => proxy.GetRestrictions() },
                { "IsDelinquent", () => proxy.IsDelinquent() },
                { "DaysTillDelinquent", () => proxy.DaysTillDelinquent() },
                { "DaysTillUsageReportingDate", () => proxy.DaysTillUsageReportingDate() },
                { "DaysTillExpiration", () => proxy.DaysTillExpiration() },
                { "IsTrial", () => proxy.IsTrial() },
                { "TrialDaysTillExpiration", () => proxy.TrialDaysTillExpiration() },
                { "NonTrialDaysTillExpiration", () => proxy.NonTrialDaysTillExpiration() },
            };
            foreach (KeyValuePair<string, Action> call in calls)
            {
                Exception ex = Record.Exception(call.Value);
                Assert.True(ex is SessionExpiredException, call.Key + " gave " + (ex == null ? "an answer" : ex.ToString()));
            }
        }

        [Fact]
        public void IsFeatureLicensed_Refused_ReturnsFalse()
        {
            Assert.False(proxy.IsFeatureLicensed("DALSALOR", "9.0"));
        }

        [Fact]
        public void LicensingCall_AfterRefusedSignIn_SignsInAgainAndIsRefused()
        {
            Assert.Throws<AuthenticationException>(() => proxy.Authenticate("admin", "secret"));
            Assert.Throws<AuthenticationException>(() => proxy.IsTrial());
        }

        [Fact]
        public void IsAmpAvailable_TrueWhenServerUp_FalseWhenDown()
        {
            Assert.True(proxy.isAmpAvailable());

            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            LicensingProxy down = new LicensingProxy();
            down.baseAmpHostURL = "https://localhost:" + port + "/";
            Assert.False(down.isAmpAvailable());
        }
    }
}
