/*
 * Declares a contract that turns a SecureString into an encrypted plain string and back again.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Security;

namespace Mobile.Public
{
    public interface ISecurityProvider
    {
        string EncryptSecureString( SecureString plainText );
        SecureString DecryptString( string encryptedText );
    }
}
