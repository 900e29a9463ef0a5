using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace Tests.CertPermsPart
{
    /// <summary>
    /// A self-signed certificate put into the LocalMachine\My store for one test, with or without its
    /// RSA key, through Mono.Security's store (the same path Mono's certmgr takes); removed on Dispose.
    /// </summary>
    internal sealed class TestCertificate : IDisposable
    {
        private static readonly Assembly MonoSecurity = Assembly.Load("Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
        private readonly object cert;
        private readonly object store;
        public readonly string Subject = "certperms-test-" + Guid.NewGuid().ToString("N");

        public TestCertificate(bool withKey)
        {
            // Mono's store leaves off a key with a part a byte short (a leading zero): such a key is made again.
            RSACryptoServiceProvider rsa;
            RSAParameters p;
            do { rsa = new RSACryptoServiceProvider(2048); p = rsa.ExportParameters(true); }
            while (new[] { p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ }.Any(part => part[0] == 0));
            Type builderType = MonoSecurity.GetType("Mono.Security.X509.X509CertificateBuilder");
            object builder = Activator.CreateInstance(builderType, (byte)3);
            Action<string, object> set = (name, value) => builderType.GetProperty(name).SetValue(builder, value);
            set("SerialNumber", Guid.NewGuid().ToByteArray());
            set("IssuerName", "CN=" + Subject);
            set("SubjectName", "CN=" + Subject);
            set("NotBefore", DateTime.UtcNow.AddDays(-1));
            set("NotAfter", DateTime.UtcNow.AddDays(1));
            set("SubjectPublicKey", rsa);
            set("Hash", "SHA256");
            byte[] raw = (byte[])builderType.GetMethod("Sign", new[] { typeof(AsymmetricAlgorithm) }).Invoke(builder, new object[] { rsa });

            cert = Activator.CreateInstance(MonoSecurity.GetType("Mono.Security.X509.X509Certificate"), raw);
            if (withKey)
                cert.GetType().GetProperty("RSA").SetValue(cert, rsa);
            object stores = MonoSecurity.GetType("Mono.Security.X509.X509StoreManager").GetProperty("LocalMachine").GetValue(null);
            store = stores.GetType().GetProperty("Personal").GetValue(stores);
            store.GetType().GetMethod("Import", new[] { cert.GetType() }).Invoke(store, new[] { cert });
        }

        public void Dispose()
        {
            store.GetType().GetMethod("Remove", new[] { cert.GetType() }).Invoke(store, new[] { cert });
            byte[] hash = (byte[])cert.GetType().GetProperty("Hash").GetValue(cert);
            CspParameters container = new CspParameters { KeyContainerName = BitConverter.ToString(hash).Replace("-", ""), Flags = CspProviderFlags.UseMachineKeyStore };
            using (RSACryptoServiceProvider key = new RSACryptoServiceProvider(container))
                key.PersistKeyInCsp = false;
        }
    }
}
