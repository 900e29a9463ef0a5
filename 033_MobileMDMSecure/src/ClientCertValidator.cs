namespace Mobile.MDMSecure
{
    using System.IdentityModel.Selectors;
    using System.Security.Cryptography.X509Certificates;
    using System.Web;

    /// <summary>
    /// ClientCertValidator: certificate validator used in validating client certs
    /// </summary>
    public class ClientCertValidator : X509CertificateValidator
    {
        public override void Validate(X509Certificate2 certificate)
        {
            X509CertificateValidator.ChainTrust.Validate(certificate);
        }
    }
}
