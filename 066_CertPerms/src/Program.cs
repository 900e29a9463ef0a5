/*
 * Finds the first local machine certificate whose subject matches the first argument and adds an
 * allow rule for an account to the file that holds its RSA private key. Main passes its arguments
 * to LoadCertificate and then to AddAccessToCertificate, which asks FindKeyLocation for the folder
 * holding the key container file. If no certificate matches, nothing is changed.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Security.Cryptography;

namespace CertPerms {
    class Program {
        static void Main(string[] args) {
            // Fewer than three arguments throws here or on the next two lines, before any lookup.
            var subjectName = args[0];
            var identity = args[1]; // userdomain\username or "Network Service"
            var access = args[2];   // "FullControl" or "Read"

            var cert = LoadCertificate(StoreName.My, StoreLocation.LocalMachine, subjectName, X509FindType.FindBySubjectName);

            if (null != cert) {
                AddAccessToCertificate(cert, identity, access);
            }
        }

        private static X509Certificate2 LoadCertificate(StoreName storeName, StoreLocation storeLocation, string key, X509FindType findType) {
            X509Store store = new X509Store(storeName, storeLocation);
            store.Open(OpenFlags.ReadOnly);
            try {
                // Passing false keeps expired or untrusted certificates in the result, and only
                // the first match is used.
                X509Certificate2Collection certificates = store.Certificates.Find(findType, key, false);
                return certificates.Count == 0 ? null : certificates[0];
            }
            finally {
                store.Close();
            }
        }

        private static void AddAccessToCertificate(X509Certificate2 cert, string user, string access) {
            // A missing private key, or one not backed by this provider type, gives null, and the
            // method then changes nothing.
            RSACryptoServiceProvider rsa = cert.PrivateKey as RSACryptoServiceProvider;

            if (rsa != null) {
                FileSystemRights right = FileSystemRights.FullControl;
                // Matching ignores case, so "READ" grants Read, while any other word, such as
                // "Write", keeps FullControl.
                access = access.ToLower();
                if (access == "read") {
                    right = FileSystemRights.Read;
                }

                string keyloc = FindKeyLocation(rsa.CspKeyContainerInfo.UniqueKeyContainerName);
                if (keyloc == null) {
                    Console.WriteLine("Private key exists but is not accessible");
                    return;
                }

                FileInfo fi = new FileInfo(keyloc + "\\" + rsa.CspKeyContainerInfo.UniqueKeyContainerName);
                FileSecurity fileSecurity = fi.GetAccessControl();

                if (user == "Network Service") {
                    // NS is the SDDL alias for the network service account.
                    var identity = new SecurityIdentifier("NS");
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(identity, right, AccessControlType.Allow));
                }
                else {
                    var identity = new NTAccount(user);
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(identity, right, AccessControlType.Allow));
                }

                // The new rule is added alongside the existing entries and takes effect only once
                // it is written back here.
                fi.SetAccessControl(fileSecurity);
            }
        }
        private static string FindKeyLocation(string keyFileName) {
            var machineKeyLoc = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var programDataPath = $"{machineKeyLoc}\\Microsoft\\Crypto\\RSA\\MachineKeys";
            var files = Directory.GetFiles(programDataPath, keyFileName);

            if (files.Length > 0)
                return programDataPath;

            // Otherwise each subdirectory of the current user's roaming RSA folder is searched,
            // and the first one containing the file is returned.
            var appDataLoc = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var appDataPath = $"{appDataLoc}\\Microsoft\\Crypto\\RSA\\";

            files = Directory.Exists(appDataPath) ? Directory.GetDirectories(appDataPath) : new string[0];

            if (files.Length > 0) {
                foreach (var file in files) {
                    files = Directory.GetFiles(file, keyFileName);
                    if (files.Length > 0)
                        return file;
                }
            }

            return null;
        }
    }
}
