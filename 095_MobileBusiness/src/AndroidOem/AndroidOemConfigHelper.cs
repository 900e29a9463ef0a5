/*
 * Builds encrypted configuration packages for Android OEM devices in two stages. On first contact,
 * GetFirstTimeConfig derives an AES key from the user's pin and generates a fresh RSA key pair. It
 * sends the whole private key plus the policy XML inside an AES-encrypted JSON blob, and records
 * the public key XML in the key database under its SHA-1 hex hash. Later, GetSubsequentConfig
 * takes that hash, loads the stored public key, and wraps a one-off AES key and IV with it so only
 * the holder of the private key can read the new config. Both paths get the policy from
 * GetConfigForUser and share SetAesParams and the SHA-1 helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Mobile.Business.AndroidOem.Config;
using Mobile.Business.Database;

namespace Mobile.Business.AndroidOem
{
    /// <summary>
    /// Outer first-time envelope: IV is sent unencrypted, Hash is the SHA-1 of the plaintext JSON
    /// blob, and ConfigBlob is that JSON encrypted with AES-CBC under the pin-derived key.
    /// </summary>
    public class JSONFirstTimeConfig
    {
        public byte[] IV;
        public byte[] Hash;
        public byte[] ConfigBlob;
    }

    /// <summary>
    /// Plaintext carried inside JSONFirstTimeConfig.ConfigBlob: the RSA private key split into its
    /// parameters, each decoded from the base64 text of the key XML, plus the hex hash of the
    /// public key XML that the device later sends to GetSubsequentConfig, and the policy as XML.
    /// </summary>
    public class JSONFirstTimeConfigBlob
    {
        public byte[] PrimeP;
        public byte[] PrimeQ;
        public byte[] PrimeExponentP;
        public byte[] PrimeExponentQ;
        public byte[] CrtCoefficient;
        public byte[] PublicExponent;
        public byte[] PrivateExponent;
        public byte[] Modulus;
        public string PublicKeyHash;
        public string Config;
    }

    /// <summary>
    /// Reply for later requests: EncKey and EncIV are the AES key and IV encrypted with the
    /// device's stored RSA public key, Hash is the SHA-1 of the plaintext config XML bytes, and
    /// ConfigBlob is that XML encrypted with AES-CBC.
    /// </summary>
    public class JSONSubsequentConfig
    {
        public byte[] EncKey;
        public byte[] EncIV;
        public byte[] Hash;
        public byte[] ConfigBlob;
    }

    public class ConfigHelper
    {
        private IMobilePinDb _pinDb;
        private IMobileKeyDb _keyDb;

        /// <summary>
        /// Uses the database factories; the other constructor lets callers supply their own
        /// implementations.
        /// </summary>
        public ConfigHelper()
            : this(MobilePinDb.Create(), MobileKeyDb.Create())
        {
        }

        public ConfigHelper(IMobilePinDb pinDb, IMobileKeyDb keyDb)
        {
            this._pinDb = pinDb;
            this._keyDb = keyDb;
        }

        public string GetFirstTimeConfig(string user)
        {
            // Pins older than one day are purged before the lookup, so a pin issued more than a
            // day ago is no longer found here.
            _pinDb.DeletePinsOlderThanDate(DateTime.UtcNow - TimeSpan.FromDays(1));
            var userInfo = _pinDb.GetDataForUser(user);
            string policyName;
            List<ConfigData> configurationData;
            GetConfigForUser(userInfo.DistinguishedName, out policyName, out configurationData);
            // SHA-1 yields 20 bytes; the loop keeps the first 16 as an AES-128 key, so the device
            // can derive the same key from the same pin.
            byte[] hashedPin = this.HashString(userInfo.Pin);
            byte[] key = new byte[16];
            for (int i = 0; i < key.Length; i++)
            {
                key[i] = hashedPin[i];
            }

            string rsaPublicKey = null;
            var retVal = CreateFirstTimeConnectPackage(key, policyName, configurationData, out rsaPublicKey);

            // The key is stored under the uppercase hex SHA-1 of the public key XML, the same
            // 40-character value placed in the blob as PublicKeyHash, which is what lets
            // GetSubsequentConfig find it again.
            string hashedKey = this.HashStringToString(rsaPublicKey);
            this._keyDb.SavePublicKeyForUser(hashedKey, rsaPublicKey, userInfo.DistinguishedName);

            return retVal;
        }

        public string GetSubsequentConfig(string publicKeyXmlHash)
        {
            // Looks up the user and public key by the hash recorded during GetFirstTimeConfig.
            MobileKeyUserInfo userInfo = this._keyDb.GetInfoForHash(publicKeyXmlHash);
            string policyName;
            List<ConfigData> configurationData;
            GetConfigForUser(userInfo.DistinguishedName, out policyName, out configurationData);

            var evritraConfig = new EvritraConfig(policyName, configurationData);

            // FromXmlString replaces whatever key the provider would hold with the stored public
            // key, which is all Encrypt needs.
            using (var rsaProvider = new RSACryptoServiceProvider(2048))
            {
                rsaProvider.FromXmlString(userInfo.PublicKeyXml);

                using (var aesProvider = Aes.Create())
                {
                    // SetAesParams must run before GenerateKey because setting KeySize discards
                    // any key already set; the 128-bit size gives a 16-byte key and IV, small
                    // enough for one RSA block each.
                    this.SetAesParams(aesProvider);
                    aesProvider.GenerateKey();
                    aesProvider.GenerateIV();

                    var json = new JSONSubsequentConfig();
                    // false selects PKCS#1 v1.5 padding rather than OAEP, so the device must
                    // decrypt with the matching scheme.
                    json.EncKey = rsaProvider.Encrypt(aesProvider.Key, false);
                    json.EncIV = rsaProvider.Encrypt(aesProvider.IV, false);

                    // Get encrypted config
                    byte[] configData = System.Text.Encoding.UTF8.GetBytes(evritraConfig.TranslateToXml());
                    // The hash covers the plaintext, letting the device check the config after
                    // decrypting it.
                    json.Hash = this.HashBytes(configData);
                    using (ICryptoTransform config_encryptor = aesProvider.CreateEncryptor())
                    {
                        json.ConfigBlob = config_encryptor.TransformFinalBlock(configData, 0, configData.Length);
                    }

                    var jsonSerializer = new JavaScriptSerializer();
                    return jsonSerializer.Serialize(json);
                }
            }

        }

        /// <summary>
        /// If the user-specific lookup reports failure, falls back to the default device policy and
        /// its configurations, so both out values are set either way.
        /// </summary>
        protected virtual void GetConfigForUser(string distinguishedName, out string policyName, out List<ConfigData> configurationData)
        {
            IUserPolicyLookup userPolicyLookup = UserPolicyLookup.GetInstance();
            if (!userPolicyLookup.GetConfigurations(distinguishedName, out policyName, out configurationData, null, Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate))
            {
                var devicePolicyDb = DevicePolicySettingsDb.GetInstance();
                int policyID = devicePolicyDb.GetDefaultPolicyID();
                policyName = devicePolicyDb.GetDevicePolicyName(policyID);
                configurationData = userPolicyLookup.GetConfigurations(policyID, null, Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate);
            }
        }

        public virtual void GenerateKeyPair(out string privateXml, out string publicXml)
        {
            var keyGenSettings = new CspParameters();
            // A random suffix gives each call its own container, and PersistKeyInCsp false keeps
            // the key from remaining in the machine store after disposal, so every call yields a
            // new pair.
            keyGenSettings.KeyContainerName = "MobilityKeyContainerName" + Guid.NewGuid().ToString("N");
            keyGenSettings.Flags = CspProviderFlags.UseMachineKeyStore;
            using (var rsaProvider = new RSACryptoServiceProvider(2048, keyGenSettings))
            {
                rsaProvider.PersistKeyInCsp = false;
                rsaProvider.KeySize = 2048;
                // true includes the private parameters (P, Q, DP, DQ, InverseQ, D); false gives
                // only Modulus and Exponent.
                privateXml = rsaProvider.ToXmlString(true);
                publicXml = rsaProvider.ToXmlString(false);
            }
        }

        private byte[] HashString(string data)
        {
            using (var hashProvider = SHA1.Create())
            {
                var inBytes = System.Text.Encoding.UTF8.GetBytes(data);
                return hashProvider.ComputeHash(inBytes);
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-1 and writes each byte as two uppercase hex digits, e.g.
        /// 0x0A becomes 0A, giving 40 characters.
        /// </summary>
        public string HashStringToString(string data)
        {
            byte[] bytes = HashString(data);

            var builder = new System.Text.StringBuilder();
            foreach (var b in bytes)
            {
                builder.AppendFormat("{0:X2}", b);
            }

            return builder.ToString();
        }

        private byte[] HashBytes(byte[] bytes)
        {
            using (var hashProvider = SHA1.Create())
            {
                return hashProvider.ComputeHash(bytes);
            }
        }

        private byte[] Base64ToByteArray(string base64Data)
        {
            var data = Convert.FromBase64String(base64Data);
            return data.ToArray();
        }

        /// <summary>
        /// Same formatting as HashStringToString, so both produce identical text for identical
        /// hashes.
        /// </summary>
        private string ToHexString(byte[] bytes)
        {
            var builder = new System.Text.StringBuilder();
            foreach (var b in bytes)
            {
                builder.AppendFormat("{0:X2}", b);
            }
            return builder.ToString();
        }

        private string CreateFirstTimeConnectPackage(byte[] key, string policyName, List<ConfigData> configData, 
            out string rsaPublicKey)
        {
            using (var aesProvider = Aes.Create())
            {
                // Parameters go first because changing KeySize would drop a key assigned before
                // it; the key must be 16 bytes to match.
                this.SetAesParams(aesProvider);
                aesProvider.Key = key;
                aesProvider.GenerateIV();
                string privateKey;
                string publicKey;
                // Each first-time package gets its own key pair; the private half travels only
                // inside the encrypted blob.
                this.GenerateKeyPair(out privateKey, out publicKey);
                rsaPublicKey = publicKey;

                var json = new JSONFirstTimeConfig();
                json.IV = aesProvider.IV;

                var jsonBlob = new JSONFirstTimeConfigBlob();
                // The RSA key XML holds every parameter as base64 text; each is decoded to bytes
                // for the JSON.
                XDocument xml_doc = XDocument.Parse(privateKey);
                var rsa_key = xml_doc.Element("RSAKeyValue");
                jsonBlob.PrimeP = this.Base64ToByteArray(rsa_key.Element("P").Value);
                jsonBlob.PrimeQ = this.Base64ToByteArray(rsa_key.Element("Q").Value);
                jsonBlob.PrimeExponentP = this.Base64ToByteArray(rsa_key.Element("DP").Value);
                jsonBlob.PrimeExponentQ = this.Base64ToByteArray(rsa_key.Element("DQ").Value);
                jsonBlob.CrtCoefficient = this.Base64ToByteArray(rsa_key.Element("InverseQ").Value);
                jsonBlob.PublicExponent = this.Base64ToByteArray(rsa_key.Element("Exponent").Value);
                jsonBlob.PrivateExponent = this.Base64ToByteArray(rsa_key.Element("D").Value);
                jsonBlob.Modulus = this.Base64ToByteArray(rsa_key.Element("Modulus").Value);
                // Equals the hashedKey stored by GetFirstTimeConfig, since both are the uppercase
                // hex SHA-1 of the UTF-8 public key XML.
                jsonBlob.PublicKeyHash = this.ToHexString(this.HashBytes(System.Text.Encoding.UTF8.GetBytes(publicKey)));

                var evritraConfig = new EvritraConfig(policyName, configData);
                jsonBlob.Config = evritraConfig.TranslateToXml();

                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                using (var config_encryptor = aesProvider.CreateEncryptor())
                {
                    var jsonString = jsonSerializer.Serialize(jsonBlob);
                    var bytesToSerialize = System.Text.Encoding.UTF8.GetBytes(jsonString);
                    // Hash and ciphertext come from the same byte array, so the device can verify
                    // the JSON after decrypting.
                    json.Hash = this.HashBytes(bytesToSerialize);
                    json.ConfigBlob = config_encryptor.TransformFinalBlock(bytesToSerialize, 0, bytesToSerialize.Length);
                }

                // Only the IV, hash and ciphertext leave here; the AES key itself is not part of
                // the output.
                return jsonSerializer.Serialize(json);
            }
        }

        /// <summary>
        /// Padding is left at the Aes default.
        /// </summary>
        private void SetAesParams(Aes aes)
        {
            aes.Mode = CipherMode.CBC;
            aes.KeySize = 128;
        }
    }
}
