using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using Mobile.SecureRESTClient;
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

        [Fact]
        public void AddClientCertToStoreImportsThePfxIntoTheMobilityStore()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests012-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            X509Store store = new X509Store("CyviVia Mobility", StoreLocation.LocalMachine);
            try
            {
                File.WriteAllBytes(Path.Combine(dir, "client.p12"), ClientPfx);
                File.WriteAllText(Path.Combine(dir, "pass.txt"), "secret");
                new SecureRESTClient().AddClientCertToStore(Path.Combine(dir, "client.p12"), Path.Combine(dir, "pass.txt"));

                store.Open(OpenFlags.ReadWrite);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, Client.Thumbprint, false);
                store.Remove(Assert.Single(found.Cast<X509Certificate2>()));
            }
            finally { store.Close(); Directory.Delete(dir, true); }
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
