/*
 * Supplies two client-side certificate operations: importing a client certificate through
 * ClientCertContainer, and a static callback that accepts a server certificate only when an
 * identical certificate, matched by thumbprint, is already installed in one of several
 * LocalMachine stores.
 */
namespace Mobile.SecureRESTClient
    {
    using System;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    public class SecureRESTClient
        {
        public void AddClientCertToStore(string filePath, string passwordfile)
            {
            ClientCertContainer.GetNewContainer().AddToCertStore(filePath, passwordfile);
            }

        public static bool ValidateCert(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
            {
            bool retVal = false;
            // Stores are searched in this order, and the outer loop stops at the first store that
            // yields a match.
            int[] certStores = new int[] { (int)StoreName.CertificateAuthority, (int)StoreName.TrustedPeople, (int)StoreName.TrustedPublisher, (int)StoreName.Root, (int)StoreName.AuthRoot, };
            X509Certificate2 cert2check = new X509Certificate2(certificate);

            for (int i = 0; (i < certStores.Length) && (!retVal); i++)
                {
                X509Store xStore = new X509Store((StoreName)certStores[i], StoreLocation.LocalMachine);
                xStore.Open(OpenFlags.ReadOnly);

                X509Certificate2Collection certs = xStore.Certificates;
                foreach (X509Certificate2 cert in certs)
                    {
                    // Lowercasing both thumbprints makes the hex comparison case-insensitive.
                    if (cert2check.Thumbprint.ToLower() == cert.Thumbprint.ToLower())
                        {
                        retVal = true;
                        break;
                        }
                    }
                xStore.Close();
                }

            // Stays false when no listed store holds a certificate with the same thumbprint.
            return retVal;
            }
        }
    }
