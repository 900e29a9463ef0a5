namespace Mobile.SecureRESTClient
    {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using Microsoft.Win32;

    /// <summary>
    /// This class provides access to the client's certificate
    /// using the Windows OS Certificate storage system.
    /// The class uses the Mobility client registry key
    /// to determine the correct client cert to use.
    /// </summary>
    public class ClientCertContainer
        {
        protected string _LDClientCertStore = "CyviVia Mobility";

        /// <summary>
        /// Constructor
        /// </summary>
        protected ClientCertContainer()
            {
            }

        /// <summary>
        /// returns a new ClientCertContainer object
        /// </summary>
        public static ClientCertContainer GetNewContainer()
            {
            return new ClientCertContainer();
            }

        /// <summary>
        /// returns the client issuer name if set
        /// </summary>
        /// <returns>client issuer name</returns>
        protected string GetClientCertIssuerName()
            {
            string sName = null;

            RegistryKey hklm = Registry.LocalMachine;
            RegistryKey rk = hklm.OpenSubKey(@"SOFTWARE\CyviVia\Mobility");
            if (rk != null)
                {
                sName = (string)rk.GetValue("MDMClientCert");

                rk.Close();
                }
            hklm.Close();

            return sName;
            }

        /// <summary>
        /// returns a list of valid client certificates
        /// </summary>
        /// <returns>X509CertificateCollection list of client certs</returns>
        public X509CertificateCollection GetClientCerts()
            {
            X509CertificateCollection certColl = new X509CertificateCollection();

            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);

            string sClientCertIssuer = GetClientCertIssuerName();

            foreach (X509Certificate cert in store.Certificates)
                {
                if (sClientCertIssuer == null)
                    {
                    certColl.Add(cert);
                    }
                else if (cert.Issuer.Contains(sClientCertIssuer))
                    {
                    certColl.Add(cert);
                    break;
                    }
                }

            store.Close();

            return certColl;
            }

        /// <summary>
        /// removes all certificates from the store specified
        /// </summary>
        protected void ClearCertStore(X509Store store)
            {
            List<X509Certificate2> certDelete = new List<X509Certificate2>();
            foreach (X509Certificate2 cert in store.Certificates)
                {
                certDelete.Add(cert);
                }
            for (int i = 0; i < certDelete.Count; i++)
                {
                store.Remove(certDelete[i]);
                }
            }

        /// <summary>
        /// reads the password file and returns the password
        /// </summary>
        /// <param name="passwordFile">path to password file</param>
        /// <returns>password string</returns>
        protected string GetPasswordFromFile(string passwordFile)
            {
            string sPass = "";

            try
                {
                StreamReader sr = new StreamReader(passwordFile);
                sPass = sr.ReadToEnd().TrimEnd('\r', '\n');
                sr.Close();
                }
            catch
                {
                }

            return sPass;
            }

        /// <summary>
        /// Asks for and returns a password from the command line
        /// </summary>
        /// <returns>password string</returns>
        protected string GetPasswordFromSTDIN()
            {
            string sPass = "";

            System.Console.Write("Password: ");
            sPass = System.Console.ReadLine();

            return sPass;
            }

        /// <summary>
        /// opens the Mobility client certificate store in the Windows OS
        /// cert storage and adds a client certificate to it
        /// </summary>
        /// <param name="filePath">path to PKCS12 certificate file (*.p12)</param>
        /// <param name="passwordFile">path to password file, if null prompts for
        /// the password string</param>
        public void AddToCertStore(string filePath, string passwordFile)
            {
            X509Store store = new X509Store(_LDClientCertStore, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);

            string sPass = null;
            if (String.IsNullOrEmpty(passwordFile))
                sPass = GetPasswordFromSTDIN();
            else
                sPass = GetPasswordFromFile(passwordFile);

            if (String.IsNullOrEmpty(sPass))
                {
                throw new Exception("Could not find password file or file is empty.");
                }

            X509Certificate2 cert2Add = new X509Certificate2(filePath, sPass, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
            store.Add(cert2Add);
            MonoMachineStore.KeepPrivateKey(_LDClientCertStore, cert2Add);

            store.Close();
            }
        }
    }
