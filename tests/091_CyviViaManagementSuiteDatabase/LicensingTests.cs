using System;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.Database;
using Xunit;

namespace Tests.ManagementSuiteDatabase
{
    /// <summary>
    /// The licence checks through 091's LicenseManager as its callers build it. The factory's legacy
    /// manager answers from the AuthorizationFile table (empty here) and never asks the licence
    /// server. Needs the database of db/start-database.sh.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class LicensingTests
    {
        [Fact]
        public void FeatureChecksRefuseWithoutAStoredAuthorization()
        {
            using (LicenseManager lm = new LicenseManager())
            {
                Assert.False(lm.IsAuthorized);
                License license = lm.GetLicense(LicenseSettings.Features.TotalNodes, lm.CurrentProductVersion);
                Assert.False(license.IsPurchased);
                Assert.False(license.IsAuthorized);
                Assert.False(lm.IsLicenseAuthorized(LicenseSettings.Features.SWD));
                Assert.False(lm.IsSLMAuthorized());
                Assert.False(lm.TMCIsAuthorized());
                Assert.False(lm.WinConsoleIsAuthorized());
            }
        }

        [Fact]
        public void WithoutARecordTheLicenceIsDelinquentAndTheClockChecksFail()
        {
            LicenseManager lm = new LicenseManager("localhost");

            Assert.True(lm.IsDelinquent);
            Assert.Equal(DateTime.MinValue, lm.DelinquencyDate);
            Assert.False(lm.IsDelinquencyDateUnlimited);
            Assert.True(lm.DaysTillDelinquent < 0);
            Assert.True(lm.ClockIsBeforeLastReportedDate);
            Assert.True(lm.ClockIsBeforeFirstReportedDate);
            Assert.Null(lm.GetAuthorizationDocumentAsByteArray());
        }

        [Fact]
        public void ActivationAndUsageReportingDoNothing()
        {
            LicenseManager lm = new LicenseManager("localhost");
            string activationXml;

            Assert.Equal(ActivationUtility.ActivationError.Inconsistent, lm.CreateActivationFile("admin", "secret", out activationXml));
            Assert.Equal(string.Empty, activationXml);
            Assert.Equal(ActivationUtility.ActivationError.Inconsistent, lm.SendActivationFile("activation.xml"));
            Assert.Equal(string.Empty, lm.StoreAuthorization("AAAA"));
            // The legacy manager has no service to wait for: any number of tries is "available".
            Assert.True(lm.LicensingProxyAvailable(3));

            Assert.Equal(string.Empty, lm.ReportUsage("<usage/>"));
            string usage = Path.GetTempFileName(), encrypted = usage + ".out";
            try
            {
                // The usage file is encrypted by the maker's signed tool only; it is not here.
                Assert.False(Security.EncryptUsageFile(usage, encrypted));
                Assert.False(File.Exists(encrypted));
            }
            finally
            {
                File.Delete(usage);
            }
        }

        [Fact]
        public void AStoredRecordThatCannotBeValidatedGrantsNothing()
        {
            string record = "<authorization delinquencyDateTime=\"01/01/2099\" updateDateTime=\"01/01/2020\" firstReportedDateTime=\"01/01/2020\">" +
                "<products><product name=\"DALSALOR\" version=\"trial\" expirationDate=\"01/01/2099\"><features><feature name=\"SLM\"/></features></product></products></authorization>";
            CyviViaDatabase.OpenFromRegistry();
            int id;
            using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
                id = db.ExecuteInsertP("AuthorizationFile", new[] { "Contents" }, Encoding.UTF8.GetBytes(record));
            try
            {
                using (LicenseManager lm = new LicenseManager())
                {
                    // Only the row count is asked here; the record itself is not validated.
                    Assert.True(lm.IsAuthorized);

                    Assert.Throws<AuthValidationException>(() => lm.Validate(Path.GetTempFileName()));
                    Assert.Empty(lm.Products);
                    Assert.False(lm.IsTrial);
                    Assert.True(lm.IsDelinquent);
                    Assert.False(lm.GetLicense(LicenseSettings.Features.TotalNodes, lm.CurrentProductVersion).IsAuthorized);
                    Assert.False(lm.IsSLMAuthorized());
                }
            }
            finally
            {
                using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
                    db.ExecuteNonQueryP("delete from AuthorizationFile where AuthorizationFile_Idn = ?", id);
            }
        }

        [Fact]
        public void LdpgpRunsNoToolWhoseSignatureIsNotTheMakers()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ldpgp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string marker = Path.Combine(dir, "ran");
                File.WriteAllText(Path.Combine(dir, "ldpgp.exe"), "#!/bin/sh\ntouch \"" + marker + "\"\n");
                File.WriteAllBytes(Path.Combine(dir, "ldpgp.sig"), new byte[256]);
                string debug = string.Empty;

                Assert.False(Ldpgp.Run(dir, "validate", ref debug));
                Assert.Contains("VerifyExternalSignature return value = False", debug);
                Assert.False(File.Exists(marker));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
