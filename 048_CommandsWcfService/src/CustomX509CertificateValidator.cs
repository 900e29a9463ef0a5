/*
 * Accepts a client certificate only when its thumbprint equals that of a certificate in the local
 * machine's personal store whose subject name matches CertificateName. Validate rebuilds that
 * thumbprint list on every call, and both a mismatch and an empty list surface as
 * SecurityTokenValidationException.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;

namespace Commands.WcfService
{
    public class CustomX509CertificateValidator : X509CertificateValidator
    {
        private const string CertificateName = "CyviVia_CommandsWS";

        public override void Validate(X509Certificate2 certificate)
        {
            // The store is read on every validation, so adding or removing a certificate takes
            // effect on the next connection without a restart.
            var trustedThumbprints = GetTrustedThumbprints();
            if (!IsTrusted(certificate, trustedThumbprints))
            {
                throw new SecurityTokenValidationException("Client certificate is not trusted");
            }
        }

        static bool IsTrusted(X509Chain chain, List<string> trustedThumbprints)
        {
            int index = 0;
            foreach (X509ChainElement element in chain.ChainElements)
            {
                index++;
                if (index == 1)
                {
                    continue;
                }

                if (IsTrusted(element.Certificate, trustedThumbprints))
                {
                    return true;
                }
            }

            return false;
        }

        static List<string> GetTrustedThumbprints()
        {
            var thumbprints = new List<string>();
            // StoreName.My is the local machine's personal store, the one the error message below
            // refers to.
            var x509LocalMachineTrustedPeopleStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                x509LocalMachineTrustedPeopleStore.Open(OpenFlags.ReadOnly);
                // validOnly is false, so expired or otherwise invalid certificates still
                // contribute thumbprints.
                var certificates = x509LocalMachineTrustedPeopleStore.Certificates.Find(X509FindType.FindBySubjectName,
                                                                                       CertificateName, false);

                foreach (X509Certificate2 certificate in certificates)
                {
                    thumbprints.Add(certificate.Thumbprint);
                }

                // An empty result rejects every client, with a message naming the missing
                // certificate.
                if (thumbprints.Count == 0)
                {
                    string message = string.Format("Certificate with subject [CN={0}] and issuer [L=DALSALOR Core Server] not found in the personal folder of the local machine", CertificateName);

                    throw new SecurityTokenValidationException(message);
                }
            }
            finally
            {
                // Runs even when the throw above fires, so the store is closed on both paths.
                x509LocalMachineTrustedPeopleStore.Close();
            }
            return thumbprints;
        }

        static bool IsTrusted(X509Certificate2 certificate, IEnumerable<string> trustedThumbprints)
        {
            foreach (var thumbprint in trustedThumbprints)
            {
                // Thumbprints are hex strings, so case is ignored, and matching any single entry
                // is enough.
                if (certificate.Thumbprint.Equals(thumbprint, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
