namespace Mobile.SecureRESTClient
    {
    using System;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Under Mono, X509Store.Add stores a certificate without its private key: Mono's machine
    /// stores find a certificate's key apart from it, where Mono.Security's store import (the one
    /// Mono's certmgr uses) keeps it. The key of an added certificate is kept there too, so the
    /// stored copy has its key as on Windows; elsewhere nothing is done.
    /// </summary>
    internal static class MonoMachineStore
        {
        public static void KeepPrivateKey(string storeName, X509Certificate2 cert)
            {
            if (Type.GetType("Mono.Runtime") == null || !cert.HasPrivateKey)
                return;

            Assembly security = Assembly.Load("Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            object monoCert = Activator.CreateInstance(security.GetType("Mono.Security.X509.X509Certificate"), cert.RawData);
            monoCert.GetType().GetProperty("RSA").SetValue(monoCert, (RSA)cert.PrivateKey, null);
            object stores = security.GetType("Mono.Security.X509.X509StoreManager").GetProperty("LocalMachine").GetValue(null, null);
            object store = stores.GetType().GetMethod("Open").Invoke(stores, new object[] { storeName, true });
            store.GetType().GetMethod("Import", new[] { monoCert.GetType() }).Invoke(store, new[] { monoCert });
            }
        }
    }
