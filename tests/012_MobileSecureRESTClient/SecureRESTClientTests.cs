using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using Mobile.SecureRESTClient;
using Tests.MobileWcfServicePart;
using Xunit;

namespace Tests.SecureRESTClientPart
{
    /// <summary>Runs against the LocalMachine stores and the Mobility registry key; every test removes what it adds.</summary>
    public class SecureRESTClientTests
    {
        // Self-signed "CN=Tests012 CA", self-signed "CN=Tests012 Other", and "CN=Tests012 Client" issued by the CA (PFX, password "secret").
        static readonly X509Certificate2 Ca = new X509Certificate2(Convert.FromBase64String(
            "MIICCjCCAXOgAwIBAgIUfZ8iqFqDdABvHzl/gO9lRBaGvDIwDQYJKoZIhvcNAQELBQAwFjEUMBIGA1UEAwwLVGVzdHMwMTIgQ0Ew"
            + "IBcNMjYxMjE4MDMxNDMyWhgPMjEyNjExMjQwMzE0MzJaMBYxFDASBgNVBAMMC1Rlc3RzMDEyIENBMIGfMA0GCSqGSIb3DQEBAQUA"
            + "A4GNADCBiQKBgQC6Lpo96fIWAsENVrCPdtIkcn4jjWGlJEsukfJJGa90E1JvwY3E5oOQCUtBsHidH0pxIoa5W/35293Xlqnpr2ak"
            + "Gyme7GnPmC17y1w9HxshqlunIJGLQ11u92j5swbHEqNUzHpWW0DUW4uAFU+OawQ+X4lj2PyCeHAiQHvbRySKEQIDAQABo1MwUTAd"
            + "BgNVHQ4EFgQU8Co4P1JkJYP2Om59HNJAH9FTkNcwHwYDVR0jBBgwFoAU8Co4P1JkJYP2Om59HNJAH9FTkNcwDwYDVR0TAQH/BAUw"
            + "AwEB/zANBgkqhkiG9w0BAQsFAAOBgQCNEubv3EAtYhXe1eC1AIsqmi9P0fDHsc1xgufwnjudEXQsGsHx2WRgLX0LZWaM9GF/hA5u"
            + "Mo5H5m+Mw58nmO1YuuW9ZNNiJLtb0K2q3U1FJOBB6h6p3orRHz7VBsWDlYHPIgceIwyacOVw5YqXVbJYuvBKuKTl8DBitz+w5oRc"
            + "dA=="));
        static readonly X509Certificate2 Other = new X509Certificate2(Convert.FromBase64String(
            "MIICEDCCAXmgAwIBAgIUWcXevuIiJfaQhSbYJ4bTmVtvIK4wDQYJKoZIhvcNAQELBQAwGTEXMBUGA1UEAwwOVGVzdHMwMTIgT3Ro"
            + "ZXIwIBcNMjYxMjE4MDMxNDMyWhgPMjEyNjExMjQwMzE0MzJaMBkxFzAVBgNVBAMMDlRlc3RzMDEyIE90aGVyMIGfMA0GCSqGSIb3"
            + "DQEBAQUAA4GNADCBiQKBgQD3V2XMPpp1ailhfSLxf8OGzzTdzRn3XqksDp/AcvJJllclgYcuQ6HRlbG6HnPmn9U52u3vDPUWnu8J"
            + "9EXxAb6NLEfm89mRMYeraCzUV+VuZkSJzIQaytpxhxPceAJNyVGp41zWNe9Q42ufUWvh9MBi3pDNdpur4Siy2YZ5JJpSUQIDAQAB"
            + "o1MwUTAdBgNVHQ4EFgQUL5r19xuiI4c8b1ws7yM5Vq1J2rcwHwYDVR0jBBgwFoAUL5r19xuiI4c8b1ws7yM5Vq1J2rcwDwYDVR0T"
            + "AQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQAijWqfmuHE6uZ1UoyOHxOS3qvyv/kkba5KOorNpW4J8DqLSKMoJGaucpDJ0g/1"
            + "IXpe+6tAlOTEPrPK/+6LgmPByROpo/sQT1SgBlGDeXgqNHb8u6ZnMMgcpCTqka8685bvbAMtWe1z0XjStHqLt23+LIsugQRIjD6+"
            + "BxEycIR6dg=="));
        static readonly byte[] ClientPfx = Convert.FromBase64String(
            "MIIFsQIBAzCCBXcGCSqGSIb3DQEHAaCCBWgEggVkMIIFYDCCAl8GCSqGSIb3DQEHBqCCAlAwggJMAgEAMIICRQYJKoZIhvcNAQcB"
            + "MBwGCiqGSIb3DQEMAQMwDgQI8AsxAnCrRaECAggAgIICGDYU5eYcDMSHhyc3o8qbncEjQWhJz6HOwc1KfjboKODWrcVhEIBNiUz/"
            + "8H09bzPj9QFGw13UTsL1rG/jSOI6vay6T1KU+ewBeLCN1cSSQXzyNkcbAXJ2IGrDqtcH00HXrcQgI1kFg5oaQX+aSxPodglxx1d+"
            + "sFu25z3Q/vBxPRcGM9HgSH2MKaf/ebOOc3HZ8ExgD7AP0IYTJHhvR0iovZiq4zfOzfdMhrvO4FTrr2rQ4wNwenbggm0mWG2+OA7/"
            + "kLYEAnSAS3hQsup4VQdN2BMEyghu8GJaa+GyPcgxxk7A3jMpn6gxJCsj64I177RcTVLkZF0nmTWdYN0vki5kJWCVre2ElZwxMwEC"
            + "tePoTnf2Ryo/UqN652Fxs2FVB80GKhnHoVo5hYO/wHDFi2hLA9t32U23xmp1saI0TjY3Qi5YHklfDAmTQjpfftH8qMSeEDIL/ztr"
            + "yHuhiwmq+HR8JI++PwuRg6WBPXajCDG8lOA/V5H2DzigiZ7r32hPjnF+wNkqu5bh9J6Db0RfeL4hw2fi4vbshYNUijLWQnzuQvtT"
            + "qNa7zUCT40g8tR+W7gcn9m4t+u6h7+sp4PfjU3t8vmvSJ+HRTJpQooi5fad+tEYhdcKqaqz05eM7p4G4K5yHPlF7+jZXAQ5/iK09"
            + "KLnOaDt+h9Iij8WHTAPIcdRt4LYCuWzlijkdcWPJPX5/Jz5oZ5wfBEKJMVygMIIC+QYJKoZIhvcNAQcBoIIC6gSCAuYwggLiMIIC"
            + "3gYLKoZIhvcNAQwKAQKgggKmMIICojAcBgoqhkiG9w0BDAEDMA4ECFuXYDQKKX5vAgIIAASCAoA6eotxuTl1vKqI5YraD3xmC6IA"
            + "drvtImPn+kFtJhzLWGs/su66N9UprPbvQX3dfTtJypAckkIecr76PiKqGrrti+mcebfczrOLWnNPBdr1qkMUTHe+OEzPURmW4SiA"
            + "U1yI91CJ6VnMccoxvz9QUJK2eQHAqBSAf6K+k6SBlwhbWBuwjVI4NjzojsrO2aq5caYmi9DAbeLaYCgkLQeSpyvSyH5J3qTMqU1k"
            + "TRBC3S+lk/gt3mm19NMSnSvZEb2yP6l04RTckHXGmhZmAUwxGXuYptMSdIca1msPYyvRZYtU70h1kQlSISPCiyWrv5dHN1XFEyMf"
            + "TIKjHC+WwiQeI1yaZ0TnJY/HCGjx4ET8ai29uv7qjUv1o33DWN3V/6vuZxftxADTRstf5gIWbIGg0qXD1fzf2sYqVhBwo75vZexn"
            + "3hlb7OcLjfdjBduq2Z3Hq2zeAhrNcmHitj8cGlSyXm17lnqDjLfc2QuBhYyfsd0wIKSMgY+jmIXllkZLuMzVUq70z+cZWCoUIglK"
            + "tNeCurXKSIV1bSqM7DuUDIdm+QzqjWdt/Jk+kZTTcooFSBjqu5s2iJA0L7SW5cL0yYzirfL2crdTBQC/x6NUMwp8KVcMtMEWrq0N"
            + "KbVf3y6Gc0rNDrLjtA2lIno+mFUJUpKhZ3ZJmmL8PlegRFUDceWS8w7ImfOLehOBqlc8tgmpCxFy/mWe4PkCXOuatUOYBF8OsjQH"
            + "JtQ3F/7AZObnwA6tmDXzG84jbFEqhxCdtCl3PsERFn8WMaSpSq/8ry/AiOfkabGAPbaw0f+7f7SVEdv/fi+vLmG3DmgQ97ZDRHdP"
            + "yWxrn0R2+W2MOa/xPXYbJXc1+ZoyMSUwIwYJKoZIhvcNAQkVMRYEFCTk9tnh7khVeGAOOPjlZyN41EpDMDEwITAJBgUrDgMCGgUA"
            + "BBQyFUJghH5fhOjhV8xIli3GPewK3QQIeIXx4v1TswICAggA");
        static readonly X509Certificate2 Client = new X509Certificate2(ClientPfx, "secret");

        const string MobilityKey = @"SOFTWARE\CyviVia\Mobility";

        static void InStore(StoreName name, X509Certificate2[] certs, Action body)
        {
            X509Store store = new X509Store(name, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            foreach (X509Certificate2 c in certs) store.Add(c);
            try { body(); }
            finally { foreach (X509Certificate2 c in certs) store.Remove(c); store.Close(); }
        }

        static void SetIssuer(string issuer)
        {
            using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(MobilityKey))
            {
                if (issuer == null) rk.DeleteValue("MDMClientCert", false);
                else rk.SetValue("MDMClientCert", issuer);
            }
        }

        [Fact]
        public void ValidateCertTrustsOnlyCertsInLocalMachineTrustStores()
        {
            InStore(StoreName.TrustedPeople, new[] { Ca }, () =>
            {
                Assert.True(SecureRESTClient.ValidateCert(null, Ca, null, SslPolicyErrors.None));
                Assert.False(SecureRESTClient.ValidateCert(null, Other, null, SslPolicyErrors.None));
            });
        }

        [Fact]
        public void ClientCertsAreThoseOfTheConfiguredIssuerOrAllWhenNoneIsSet()
        {
            X509Certificate2 clientPublic = new X509Certificate2(Client.RawData);
            InStore(StoreName.My, new[] { Other, clientPublic }, () =>
            {
                object before = Registry.LocalMachine.CreateSubKey(MobilityKey).GetValue("MDMClientCert");
                try
                {
                    SetIssuer("Tests012 CA");
                    X509CertificateCollection picked = ClientCertContainer.GetNewContainer().GetClientCerts();
                    Assert.Equal(Client.GetCertHashString(), Assert.Single(picked.Cast<X509Certificate>()).GetCertHashString());

                    SetIssuer(null);
                    X509CertificateCollection all = ClientCertContainer.GetNewContainer().GetClientCerts();
                    Assert.Contains(all.Cast<X509Certificate>(), c => c.GetCertHashString() == Other.GetCertHashString());
                    Assert.Contains(all.Cast<X509Certificate>(), c => c.GetCertHashString() == Client.GetCertHashString());
                }
                finally { SetIssuer((string)before); }
            });
        }

        /// <summary>
        /// A client certificate of the run's test CA (mobility/start-mobility.sh), imported into the
        /// "CyviVia Mobility" store, keeps its key there: from the store it authenticates to the MDM
        /// secure service (033) on the HTTPS front, which requires a client certificate.
        /// </summary>
        [Fact]
        public void AddClientCertToStoreImportsThePfxWithTheKeyThatAuthenticatesToTheMdmService()
        {
            MobilityHost.EnsureRunning();
            string dir = Path.Combine(Path.GetTempPath(), "tests012-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            X509Store store = new X509Store("CyviVia Mobility", StoreLocation.LocalMachine);
            X509Certificate2 imported = null;
            try
            {
                string certs = Path.Combine(MobilityHost.Root, "mobility", "run", "certs");
                Bash(dir, ". '" + Path.Combine(MobilityHost.Root, "mobility", "short-key-part.sh") + "'; "
                    + "until openssl req -newkey rsa:2048 -nodes -subj /CN=tests012-import -keyout k.pem -out c.csr 2>/dev/null && ! short_key_part k.pem; do :; done; "
                    + "printf 'extendedKeyUsage=clientAuth\\n' > c.ext; "
                    + "openssl x509 -req -in c.csr -CA '" + certs + "/ca.crt' -CAkey '" + certs + "/ca.key' -set_serial 0x" + Guid.NewGuid().ToString("N") + " -days 2 -extfile c.ext -out c.crt 2>/dev/null; "
                    + "openssl pkcs12 -export -legacy -in c.crt -inkey k.pem -out client.p12 -passout pass:secret; printf secret > pass.txt");
                string thumbprint = new X509Certificate2(Path.Combine(dir, "client.p12"), "secret").Thumbprint;

                new SecureRESTClient().AddClientCertToStore(Path.Combine(dir, "client.p12"), Path.Combine(dir, "pass.txt"));

                store.Open(OpenFlags.ReadWrite);
                imported = Assert.Single(store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).Cast<X509Certificate2>());
                var request = (HttpWebRequest)WebRequest.Create(MobilityHost.Https + "/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/DeviceHasEnrolledIdn?ComputerIdn=0");
                request.ConnectionGroupName = thumbprint;
                request.ServerCertificateValidationCallback = SecureRESTClient.ValidateCert;
                request.ClientCertificates.Add(imported);
                using (var response = (HttpWebResponse)request.GetResponse())
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            }
            finally
            {
                if (imported != null)
                {
                    store.Remove(imported);
                    DropKey(imported);
                }
                store.Close();
                Directory.Delete(dir, true);
            }
        }

        static void Bash(string dir, string script)
        {
            File.WriteAllText(Path.Combine(dir, "make.sh"), script);
            using (Process p = Process.Start(new ProcessStartInfo("bash", "make.sh") { WorkingDirectory = dir, UseShellExecute = false }))
                p.WaitForExit();
        }

        /// <summary>Drops the key Mono keeps apart for a machine store's certificate, in the container named by its hash.</summary>
        static void DropKey(X509Certificate2 cert)
        {
            Assembly security = Assembly.Load("Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            object monoCert = Activator.CreateInstance(security.GetType("Mono.Security.X509.X509Certificate"), cert.RawData);
            byte[] hash = (byte[])monoCert.GetType().GetProperty("Hash").GetValue(monoCert, null);
            var container = new CspParameters { KeyContainerName = BitConverter.ToString(hash).Replace("-", ""), Flags = CspProviderFlags.UseMachineKeyStore };
            using (var key = new RSACryptoServiceProvider(container))
                key.PersistKeyInCsp = false;
        }

        /// <summary>A password file saved as a text line, ending in a line break, gives the password without it.</summary>
        [Fact]
        public void AddClientCertToStoreReadsAPasswordFileEndingInALineBreak()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests012-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            X509Store store = new X509Store("CyviVia Mobility", StoreLocation.LocalMachine);
            try
            {
                File.WriteAllBytes(Path.Combine(dir, "client.p12"), ClientPfx);
                File.WriteAllText(Path.Combine(dir, "pass.txt"), "secret\n");
                new SecureRESTClient().AddClientCertToStore(Path.Combine(dir, "client.p12"), Path.Combine(dir, "pass.txt"));
                store.Open(OpenFlags.ReadWrite);
                Assert.Single(store.Certificates.Find(X509FindType.FindByThumbprint, Client.Thumbprint, false));
            }
            finally
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(Client);
                DropKey(Client);
                store.Close();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AddClientCertToStoreRefusesAMissingPasswordFile()
        {
            Exception e = Assert.Throws<Exception>(() =>
                new SecureRESTClient().AddClientCertToStore("client.p12", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt")));
            Assert.Contains("password file", e.Message);
        }
    }
}
