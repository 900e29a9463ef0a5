/*
 * Stores user public keys in MobileKeys, keyed by a hash of the key XML, with each key linked to a
 * user's LDAP name. SavePublicKeyForUser inserts a row, and GetInfoForHash reads it back as a
 * MobileKeyUserInfo. Both go through DB.db rather than through DBProvider.
 */
using System;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite;
/// <summary>
/// both the workstation and the server are using databases
/// The job of this interface/class is to forward any calls for the Mobile Pulicc key infrastructure
/// </summary>



namespace Mobile.Business.Database
{
    /// <summary>
    /// Result holder for GetInfoForHash: the key XML and the LDAP name read from its row.
    /// </summary>
    public class MobileKeyUserInfo
    {
        public string PublicKeyXml;
        public string DistinguishedName;

    }
    public class MobileKeyDb : IMobileKeyDb
    {

        /// <summary>
        /// The constructor is private, so this factory is the only way to get an instance.
        /// </summary>
        public static IMobileKeyDb Create()
        {
            return new MobileKeyDb();
        }

        private MobileKeyDb()
        {
        }
        /// <summary>
        /// Throws ArgumentException when the hash is unknown. Both columns are trimmed, and the
        /// LDAPName column fills DistinguishedName.
        /// </summary>
        public MobileKeyUserInfo GetInfoForHash(string publicKeyXmlHash)
        {
            // Pull public key from database and return it
            //  throw an exception if it doesn't exist
            System.Data.DataRow row = DB.db.ExecuteRowP("SELECT PublicKeyXml, LDAPName FROM MobileKeys WHERE PublicKeyHash = ?", new object[] { publicKeyXmlHash });
            if (row == null)
            {
                throw new ArgumentException(String.Format("No public key for hash {0}", publicKeyXmlHash));
            }

            return new MobileKeyUserInfo
            {
                PublicKeyXml = Convert.ToString(row["PublicKeyXml"]).Trim(),
                DistinguishedName = Convert.ToString(row["LDAPName"]).Trim()
            };
        }


        /// <summary>
        /// Inserts a new row every time, with no check for an existing hash.
        /// </summary>
        public void SavePublicKeyForUser(string publicKeyXmlHash, string publicKeyXml, String distinguishedUserName)
        {
            // Save public key and username to database
            DB.db.ExecuteNonQueryP("INSERT INTO MobileKeys (PublicKeyHash, PublicKeyXml, LDAPName) " +
                " VALUES (?,?,?)", new object[] { publicKeyXmlHash, publicKeyXml, distinguishedUserName });
        }
    }
}
