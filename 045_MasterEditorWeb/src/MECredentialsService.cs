/*
 * Stores certificate credentials as encrypted, DataContract-serialized CredentialsPayload rows in
 * O_MobileProfileConfigItem and reads them back. The two list methods decode every credential row
 * the same way: decrypt the blob unless it is already plain XML, deserialize it, then open the
 * certificate with its stored password. They then split the results on whether a private key is
 * present. UpdatePayload classifies a certificate as pkcs12, root or pkcs1 and upserts its row in
 * one transaction. The GetCredDetails overloads turn a stored row, or raw bytes, into a
 * CertificateDetails. Most failures are logged and surface to WCF callers as FaultException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyviVia.DataServices;
using MasterPolicyEditorLib;
using System.Data;
using Selmelin;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Data.SqlClient;

namespace MasterEditor.Web
{
    public class MECredentialsService : MEBaseService<CredentialsPayload>, IMECredentialsService
    {
        /// <summary>
        /// Returns payload UUID to display name for every stored credential whose certificate opens
        /// with a private key. Keys and names come from the deserialized payload, not from the row
        /// columns. If any single row fails to decrypt, deserialize or open, or two rows
        /// deserialize to the same UUID so that Dictionary.Add throws, the whole call faults
        /// instead of skipping that row.
        /// </summary>
        public Dictionary<string, string> GetIdentityCertList()      
        {
            Dictionary<string, string> returnDict = new Dictionary<string, string>();
            try
            {
                LogToErrorFile("Trying to get DatabaseInstace", DebugLevel.Debug);
                IDatabase db = DBProvider.GetDatabaseInstance();
                LogToErrorFile("Success in getting DatabaseInstace",DebugLevel.Debug);

                // When no database instance is available, the failure is only logged and the
                // caller receives an empty dictionary.
                if (db != null)
                {
                    string sqlCmd = string.Empty;
                    try
                    {

                        // The parameter becomes a prefix match on CredentialsPayload's default
                        // PayloadType, so rows written by UpdatePayload are only listed if that
                        // prefix covers the pkcs12, root and pkcs1 types it assigns. The NOT LIKE
                        // has no wildcard, so it excludes only rows whose type is exactly the SCEP
                        // type.
                        sqlCmd = "SELECT PayloadUUID,PayloadDisplayName,PayloadBlob FROM O_MobileProfileConfigItem WHERE PayloadType LIKE ? AND PayloadType NOT LIKE 'com.apple.security.SCEP'";
                        // Created only to read its default PayloadType for the query parameter.
                        CredentialsPayload p = new CredentialsPayload();
                        DataTable dt = null;
                        try
                        {
                            LogToErrorFile("Trying execute command", DebugLevel.Debug);
                            // A query failure is written to the event log and rethrown, so the
                            // caller receives a fault rather than an empty dictionary.
                            dt = db.ExecuteDataTable(sqlCmd, p.PayloadType + "%");
                            LogToErrorFile("execute command succeeded", DebugLevel.Debug);
                        
                        }
                        catch (Exception ee)
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", "error:" + ee.Message);
                            throw;
                        }


                        if (dt != null && dt.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string payloadUUID = dt.Rows[i]["PayloadUUID"].ToString();
                                string payloadDisplayName = dt.Rows[i]["PayloadDisplayName"].ToString();
                                string payloadBlob = dt.Rows[i]["PayloadBlob"].ToString();
                                // A blob is treated as plain serialized XML only if it starts with
                                // '<', ends with '>' and contains "xmlns=". For example,
                                // "<CredentialsPayload xmlns=...>...</CredentialsPayload>" is used
                                // as-is, while anything failing one test goes through
                                // StringEncryption.Decrypt.
                                if ((!payloadBlob.StartsWith("<") || !payloadBlob.EndsWith(">") || !payloadBlob.Contains("xmlns=")))
                                {
                                    string decryptedBlob = StringEncryption.Decrypt(payloadBlob);
                                    payloadBlob = decryptedBlob;
                                }

                                DataContractSerializer deserializer = new DataContractSerializer(typeof(CredentialsPayload));
                                MemoryStream memStream = new MemoryStream();
                                // StreamWriter encodes as UTF-8. Flush and the rewind to position
                                // 0 are both needed, or ReadObject would find an empty or unread
                                // stream.
                                StreamWriter writer = new StreamWriter(memStream);
                                writer.Write(payloadBlob);
                                writer.Flush();
                                memStream.Position = 0;
                                CredentialsPayload toProcess = (CredentialsPayload)deserializer.ReadObject(memStream);
                                // Opening the certificate with its stored password is what makes
                                // HasPrivateKey available. A wrong password or bad data throws and
                                // ends the whole listing.
                                X509Certificate2 tempCert = new X509Certificate2(toProcess.Certificate, toProcess.Password);
                                // GetRootCertList applies the opposite test, so each row that
                                // parses lands in exactly one of the two lists.
                                if (tempCert.HasPrivateKey )                                
                                    returnDict.Add(toProcess.PayloadUUID, toProcess.PayloadDisplayName);                                
                                tempCert.Reset();
                            }
                        }
                    }

                    catch (Exception e)
                    {
                        LogToErrorFile("Exception getting list: " + e.Message);
                        LogToErrorFile("StackTrace: " + e.StackTrace.ToString());
                        // This FaultException is caught by the outer handler, which logs it again
                        // and throws a new FaultException built from it.
                        throw new FaultException(GetFormattedError(e));
                    }

                }
                else
                {
                    LogToErrorFile("Database is not open: ");
                }
            }
            catch (Exception ex)
            {
                LogToErrorFile("Exception getting list: " + ex.Message);
                throw new FaultException(GetFormattedError(ex));
            }
            return returnDict;
        }

        /// <summary>
        /// Same query and decoding as GetIdentityCertList. It keeps only certificates without a
        /// private key, so pkcs1 rows that are not self-signed also appear here, because the filter
        /// ignores PayloadType.
        /// </summary>
        public Dictionary<string, string> GetRootCertList()
        {
            Dictionary<string, string> returnDict = new Dictionary<string, string>();
            try
            {
                LogToErrorFile("Trying to get DatabaseInstace", DebugLevel.Debug);
                IDatabase db = DBProvider.GetDatabaseInstance();
                LogToErrorFile("Success in getting DatabaseInstace", DebugLevel.Debug);

                if (db != null)
                {
                    string sqlCmd = string.Empty;
                    try
                    {

                        sqlCmd = "SELECT PayloadUUID,PayloadDisplayName,PayloadBlob FROM O_MobileProfileConfigItem WHERE PayloadType LIKE ? AND PayloadType NOT LIKE 'com.apple.security.SCEP'";
                        CredentialsPayload p = new CredentialsPayload();
                        DataTable dt = null;
                        try
                        {
                            LogToErrorFile("Trying execute command", DebugLevel.Debug);
                            dt = db.ExecuteDataTable(sqlCmd, p.PayloadType + "%");
                            LogToErrorFile("execute command succeeded", DebugLevel.Debug);

                        }
                        catch (Exception ee)
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", "error:" + ee.Message);
                            throw;
                        }


                        if (dt != null && dt.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string payloadUUID = dt.Rows[i]["PayloadUUID"].ToString();
                                string payloadDisplayName = dt.Rows[i]["PayloadDisplayName"].ToString();
                                string payloadBlob = dt.Rows[i]["PayloadBlob"].ToString();
                                if ((!payloadBlob.StartsWith("<") || !payloadBlob.EndsWith(">") || !payloadBlob.Contains("xmlns=")))
                                {
                                    string decryptedBlob = StringEncryption.Decrypt(payloadBlob);
                                    payloadBlob = decryptedBlob;
                                }

                                DataContractSerializer deserializer = new DataContractSerializer(typeof(CredentialsPayload));
                                MemoryStream memStream = new MemoryStream();
                                StreamWriter writer = new StreamWriter(memStream);
                                writer.Write(payloadBlob);
                                writer.Flush();
                                memStream.Position = 0;
                                CredentialsPayload toProcess = (CredentialsPayload)deserializer.ReadObject(memStream);
                                X509Certificate2 tempCert = new X509Certificate2(toProcess.Certificate, toProcess.Password);
                                if (!tempCert.HasPrivateKey)
                                    returnDict.Add(toProcess.PayloadUUID, toProcess.PayloadDisplayName);
                                tempCert.Reset();
                            }
                        }
                    }

                    catch (Exception e)
                    {
                        LogToErrorFile("Exception getting list: " + e.Message);
                        LogToErrorFile("StackTrace: " + e.StackTrace.ToString());
                        throw new FaultException(GetFormattedError(e));
                    }

                }
                else
                {
                    LogToErrorFile("Database is not open: ");
                }
            }
            catch (Exception ex)
            {
                LogToErrorFile("Exception getting list: " + ex.Message);
                throw new FaultException(GetFormattedError(ex));
            }
            return returnDict;
        }

        /// <summary>
        /// Upserts one credential row. It returns ExecuteNonQuery's count on success, 0 when no
        /// database instance is available, and -100 when the certificate cannot be opened. Database
        /// and other errors roll back and throw a FaultException, so the -3, -2 and -1 values set
        /// in those handlers never reach the caller.
        /// </summary>
        public int UpdatePayload(CredentialsPayload bp)
        {
            int retVal = 0;
            IDatabase db = null;
            X509Certificate2 cert = null;
            bool transactionStarted = false;
            
            try
            {
                db = DBProvider.GetDatabaseInstance();
                // The certificate is opened before any transaction starts, so a bad password or
                // bad data reaches the CryptographicException handler with nothing to roll back.
                cert = new X509Certificate2(bp.Certificate, bp.Password, X509KeyStorageFlags.MachineKeySet);
                if (db != null)
                {
                    StringBuilder sqlCmd = new StringBuilder("UPDATE O_MobileProfileConfigItem SET PayloadIdentifier=?, PayloadDisplayName =?, ");
                    sqlCmd.Append("PayloadDescription=?, PayloadOrganization=?, PayloadType=?,PayloadVersion=?, PayloadBlob=?, ModifiedDateTime=? ");
                    sqlCmd.Append("where PayloadUUID=? ");
                    // A T-SQL batch: when the UPDATE matches no PayloadUUID, @@ROWCOUNT is 0 and
                    // the INSERT runs instead. The result is insert-or-update in a single round
                    // trip.
                    sqlCmd.Append("IF @@ROWCOUNT = 0 ");

                    sqlCmd.Append("INSERT INTO O_MobileProfileConfigItem (PayloadUUID, PayloadIdentifier, PayloadDisplayName, PayloadDescription, ");
                    sqlCmd.Append("PayloadOrganization, PayloadType, PayloadVersion,  PayloadBlob, ModifiedDateTime) ");
                    sqlCmd.Append("VALUES ");
                    sqlCmd.Append("( ?, ?, ?, ?, ");
                    sqlCmd.Append("?, ?, ?, ?, ? )");
                    // Every step after this point runs inside the transaction; the SqlException
                    // and general handlers roll it back.
                    db.BeginTransaction();
                    transactionStarted = true;
                    DateTime modifiedDate = DateTime.UtcNow;
                    // remove milliseconds to match database
                    modifiedDate = modifiedDate.AddMilliseconds(-modifiedDate.Millisecond);
                    // PayloadIdentifier takes PayloadType before the reclassification below. It
                    // can therefore carry the incoming type while the column and the blob carry
                    // the newly assigned one. Its shape is type+UUID+timestamp, with the timestamp
                    // in yyyy.MM.ddTHH:mm:ssZ form.
                    bp.PayloadIdentifier = string.Format("{0}+{1}+{2}", bp.PayloadType, bp.PayloadUUID, modifiedDate.ToString("yyyy.MM.ddTHH:mm:ssZ"));
                    
                    
                    // Classification: a private key makes the item pkcs12. Otherwise, a chain of
                    // exactly one element whose issuer name equals its subject name makes it root;
                    // for example, a self-signed CA certificate gives 1 element with matching
                    // names. Everything else, including a lone certificate whose issuer could not
                    // be found, becomes pkcs1.
                    if(cert.HasPrivateKey)
                    {
                        bp.PayloadType = "com.apple.security.pkcs12";
                    }
                    else
                    {
                        X509Chain chain = new X509Chain();
                        chain.Build(cert);
                        X500DistinguishedName issuerName = cert.IssuerName;
                        X500DistinguishedName subjectName = cert.SubjectName;
                        if (chain.ChainElements.Count == 1 && issuerName.Name.Equals(subjectName.Name))
                            bp.PayloadType = "com.apple.security.root";
                        else
                            bp.PayloadType = "com.apple.security.pkcs1";
                    }
                    // Serialization happens after PayloadType and PayloadIdentifier are updated,
                    // so the encrypted blob matches the columns written alongside it.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(CredentialsPayload));
                    MemoryStream memStream = new MemoryStream();
                    serializer.WriteObject(memStream, bp);
                    memStream.Position = 0;
                    StreamReader reader = new StreamReader(memStream);
                    string data = reader.ReadToEnd();
                    reader.Close();
                    memStream.Close();

                    // encrypt the blob
                    string encryptedData = StringEncryption.Encrypt(data);
  
                    // Arguments fill the ? placeholders in order: eight SET values and the WHERE
                    // UUID for the UPDATE, then nine values for the INSERT, which starts with the
                    // UUID.
                    retVal = db.ExecuteNonQuery(sqlCmd.ToString(), bp.PayloadIdentifier, bp.PayloadDisplayName, bp.PayloadDescription,
                        bp.PayloadOrganization, bp.PayloadType, bp.PayloadVersion, encryptedData, modifiedDate,
                        bp.PayloadUUID, 
                        bp.PayloadUUID, bp.PayloadIdentifier, bp.PayloadDisplayName, bp.PayloadDescription,
                        bp.PayloadOrganization, bp.PayloadType, bp.PayloadVersion, encryptedData, modifiedDate);

                    db.CommitTransaction();

                }
            }
            catch (CryptographicException ce)
            {
                retVal = -100;
                LogToErrorFile("UpdatePayload() CryptException caught: "+ce.Message);
            }
            catch (SqlException e)
            {
                if (transactionStarted)
                    db.RollbackTransaction();
                // A primary key clash is recognised by the text of the server message and gets -3;
                // any other SQL error gets -2 and is logged.
                if (e.Message.StartsWith("Violation of PRIMARY KEY constraint"))
                {
                    retVal = -3;
                }
                else
                {
                    retVal = -2;                    
                    LogToErrorFile("Update IosProfileConfig: ", e);

                }
                throw new FaultException(GetFormattedError(e));
            }
            catch (Exception e)
            {
                if (transactionStarted)
                    db.RollbackTransaction();
                retVal = -1;
                LogToErrorFile("Update IosProfileConfig: ", e);
                throw new FaultException(GetFormattedError(e));
            }
            finally
            {
                if (cert != null)
                    cert.Reset();
            }

            return retVal;
        }

        /// <summary>
        /// Reads the certificate stored under itemGuid and copies its properties into a
        /// CertificateDetails. When there is no database, the query fails, or the query returns
        /// zero rows or more than one row, an empty CertificateDetails is returned rather than a
        /// fault.
        /// </summary>
        public CertificateDetails GetCredDetails(string itemGuid)
        {
            CertificateDetails toDisplay = new CertificateDetails();
            IDatabase db = null;
            try
            {
                db = DBProvider.GetDatabaseInstance();
                if (db != null)
                {
                    string sqlCmd = string.Empty;
                    try
                    {

                        sqlCmd = "SELECT PayloadBlob FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?";
                        DataTable dt = null;
                        try
                        {
                            dt = db.ExecuteDataTable(sqlCmd, itemGuid);
                        }
                        catch (Exception ee)
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", "Error:" + ee.Message);
                        }


                        // Only an exact single match is used; two rows sharing a UUID give the
                        // same empty result as none.
                        if (dt != null && dt.Rows.Count == 1)
                        {
                            string payloadBlob = dt.Rows[0]["PayloadBlob"].ToString();
                            if ((!payloadBlob.StartsWith("<") || !payloadBlob.EndsWith(">") || !payloadBlob.Contains("xmlns=")))
                            {
                                string decryptedBlob = StringEncryption.Decrypt(payloadBlob);
                                payloadBlob = decryptedBlob;
                            }

                            DataContractSerializer deserializer = new DataContractSerializer(typeof(CredentialsPayload));
                            MemoryStream memStream = new MemoryStream();
                            StreamWriter writer = new StreamWriter(memStream);
                            writer.Write(payloadBlob);
                            writer.Flush();
                            memStream.Position = 0;
                            CredentialsPayload toProcess = (CredentialsPayload)deserializer.ReadObject(memStream);
                            // The logged value is True when deserialization returned null and
                            // False when a credential was read.
                            LogToErrorFile("GetCredDetails() Credential found: " + (toProcess == null).ToString(), DebugLevel.Debug);
                            X509Certificate2 tempCert = new X509Certificate2(toProcess.Certificate, toProcess.Password);
                            
                            //store certificate properties and send
                            toDisplay.FriendlyName = tempCert.FriendlyName;
                            toDisplay.HasPrivateKey = tempCert.HasPrivateKey;
                            toDisplay.IssuerName = tempCert.Issuer;
                            toDisplay.NotAfter = tempCert.NotAfter;
                            toDisplay.NotBefore = tempCert.NotBefore;
                            // Only the key exchange algorithm name is reported, not the key
                            // material.
                            toDisplay.PublicKey = tempCert.PublicKey.Key.KeyExchangeAlgorithm;
                            toDisplay.SerialNumber = tempCert.SerialNumber;
                            toDisplay.SignatureAlgorithm = tempCert.SignatureAlgorithm.FriendlyName;
                            toDisplay.SubjectName = tempCert.Subject;
                            toDisplay.Thumbprint = tempCert.Thumbprint;
                            toDisplay.Version = tempCert.Version;

                        }
                    }
                    catch (Exception e)
                    {
                        LogToErrorFile("GetCredDetails() Exception: " + e.Message);
                        throw new FaultException(GetFormattedError(e));
                    }

                }
            }
            catch (Exception ex)
            {
                LogToErrorFile("GetCredDetails() Exception: " + ex.Message);
                throw new FaultException(GetFormattedError(ex));
            }
            return toDisplay;
        }

        /// <summary>
        /// Reports the same properties from raw certificate bytes and a password, without touching
        /// the database. Bad data or a wrong password surfaces as a FaultException.
        /// </summary>
        public CertificateDetails GetCredDetails(byte[] rawCertData, string password)
        {
            LogToErrorFile("In GetCredDetails1", DebugLevel.Debug);
            CertificateDetails toDisplay = new CertificateDetails();
            LogToErrorFile("In GetCredDetails2", DebugLevel.Debug);
            
            try
            {
                X509Certificate2 tempCert = new X509Certificate2(rawCertData, password);

                //store certificate properties and send
                toDisplay.FriendlyName = tempCert.FriendlyName;
                toDisplay.HasPrivateKey = tempCert.HasPrivateKey;
                toDisplay.IssuerName = tempCert.Issuer;
                toDisplay.NotAfter = tempCert.NotAfter;
                toDisplay.NotBefore = tempCert.NotBefore;
                toDisplay.PublicKey = tempCert.PublicKey.Key.KeyExchangeAlgorithm;
                toDisplay.SerialNumber = tempCert.SerialNumber;
                toDisplay.SignatureAlgorithm = tempCert.SignatureAlgorithm.FriendlyName;
                toDisplay.SubjectName = tempCert.Subject;
                toDisplay.Thumbprint = tempCert.Thumbprint;
                toDisplay.Version = tempCert.Version;
            }
            catch (Exception e)
            {
                LogToErrorFile("GetCredDetails() Exception: " + e.Message);
                throw new FaultException(GetFormattedError(e));
            }
     
            return toDisplay;
        }
    }
}
