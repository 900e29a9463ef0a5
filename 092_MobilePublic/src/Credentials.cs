/*
 * Carries a server name, domain, user name and password, keeping the password in a SecureString
 * and turning it into plain text only through the Password property.
 */
using System;
using System.Xml.Serialization;
using System.Security;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [XmlRoot(ElementName = "Credentials", IsNullable = false)]
    [DataContract]
    public class Credentials
    {
        private SecureString _password;

        [Obsolete("Used only for serialization - use the proper constructor")]
        public Credentials()
        {
        }

        /// <summary>
        /// Two credentials are equal when server, domain, user name, combined name and plain-text
        /// passwords all match; comparing passwords converts both through the Password getter.
        /// </summary>
        public override bool Equals(Object _obj)
        {
            Credentials rhs = _obj as Credentials;
            if (rhs == null)
            {
                return false;
            }
            return (
                rhs.ServerName == ServerName &&
                rhs.CombinedUserName == CombinedUserName &&
                rhs.Domain == Domain &&
                rhs.Password == Password &&
                rhs.UserName == UserName);
        }

        public override Int32 GetHashCode()
        {
            unchecked
            {
                Int32 hash = 17;
                hash = hash * 31 + (ServerName == null ? 0 : ServerName.GetHashCode());
                hash = hash * 31 + (Domain == null ? 0 : Domain.GetHashCode());
                hash = hash * 31 + (UserName == null ? 0 : UserName.GetHashCode());
                return hash;
            }
        }

        public Credentials(string serverName, string domain, string userName, SecureString password)
        {
            ServerName = serverName;
            Domain = domain;
            UserName = userName;
            _password = password;
        }

        /// <summary>
        /// Only the user name is checked, so an empty domain or password still passes.
        /// </summary>
        public Boolean AreValid()
        {
            return (UserName != null && UserName.Length > 0);
        }

        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [XmlIgnore]
        public string CombinedUserName
        {
            get
            {
                return string.IsNullOrEmpty(Domain) ? UserName : string.Join(@"\", Domain, UserName);
            }
        }

        /// <summary>
        /// The data contract and XML serializers carry the password through this property, which
        /// converts to and from the SecureString in _password by means of ToUnsecureString and
        /// ToSecureString.
        /// </summary>
        [DataMember]
        public string Password
        {
            get
            {
                return _password.ToUnsecureString();
            }
            set
            {
                _password = value.ToSecureString();
            }
        }

        [XmlIgnore]
        public SecureString SecurePassword
        {
            get { return _password; }
            set { _password = value; }
        }
    }
}
