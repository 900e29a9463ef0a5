/*
 * Generic base for the payload services: each subclass fixes T to one payload class and inherits
 * list, load, save and delete operations on the O_MobileProfileConfigItem table. Every operation
 * gets a database instance from DBProvider and runs SQL with positional ? parameters. Failures
 * become FaultException messages built by GetFormattedError, so they reach service callers.
 * UpdatePayload serializes T to XML and encrypts it into PayloadBlob, and GetPayload reverses
 * that, also accepting blobs still held as plain XML. All diagnostics go through LogToErrorFile,
 * which filters by the MEDebugLevel app setting.
 */
using CyviVia.DataServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;

namespace MasterEditor.Web
{
    /// <summary>
    /// T must have a public parameterless constructor, since GetPayloadList creates one just to
    /// read its PayloadType.
    /// </summary>
    public abstract class MEBaseService<T> where T : BasicPayload
    {
        /// <summary>
        /// Returns a map from PayloadUUID to PayloadDisplayName for each row whose PayloadType
        /// matches that of a new T. An empty map means no rows, no database instance, or a query
        /// that failed and was only logged.
        /// </summary>
        public Dictionary <string, string> GetPayloadList()
        {
            Dictionary <string, string> payloadList = new Dictionary <string, string>();

            System.Data.SqlClient.SqlConnection conn = null;

            LogToErrorFile("Starting GetPayloadList!", DebugLevel.Debug);            
            try
            {
                LogToErrorFile("Trying to get DatabaseInstace", DebugLevel.Debug);
                IDatabase o_db = DBProvider.GetDatabaseInstance();
                LogToErrorFile("Success in getting DatabaseInstace", DebugLevel.Debug);
                if (o_db != null)
                {
                    string szSQLSelect = string.Empty;
                    try
                    {
                        // The instance is never saved; it exists only so the PayloadType a new T
                        // reports can serve as the query parameter.
                        T payload = (T)Activator.CreateInstance(Type.GetType(typeof(T).ToString()));
                        szSQLSelect = "SELECT PayloadUUID,PayloadDisplayName FROM O_MobileProfileConfigItem WHERE PayloadType = ?";
                        // Credential payloads match by prefix: the parameter gets a trailing %
                        // below, so a type X.Y also matches X.Y.Z, while rows of the literal type
                        // in the NOT LIKE are left out.
                        if (payload is CredentialsPayload)
                        {
                            szSQLSelect = "SELECT PayloadUUID,PayloadDisplayName FROM O_MobileProfileConfigItem WHERE PayloadType LIKE ? AND PayloadType NOT LIKE 'com.apple.security.SCEP'";
                        }

                        DataTable dt = null;
                        try
                        {
                            LogToErrorFile("Trying execute command", DebugLevel.Debug);
                            dt = o_db.ExecuteDataTable(szSQLSelect, payload.PayloadType + ((payload is CredentialsPayload) ? "%" : ""));
                            LogToErrorFile("execute command succeeded", DebugLevel.Debug);
                        } catch (Exception ex)
                        {
                            // A query failure stops here with dt still null, so an empty list is
                            // returned instead of a fault.
                            LogToErrorFile("error:" + ex.Message);

                        }

                        if (dt != null && dt.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string sUUID = dt.Rows[i]["PayloadUUID"].ToString();
                                string sName = dt.Rows[i]["PayloadDisplayName"].ToString();

                                // Add throws on a repeated UUID, and the outer catch turns that
                                // into a FaultException for the whole call.
                                payloadList.Add(sUUID, sName);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogToErrorFile("Exception getting list: " + ex.Message);
                        LogToErrorFile("StackTrace: " + ex.StackTrace.ToString());
                        throw new FaultException(GetFormattedError(ex));
                    }
                }
                else
                {
                    LogToErrorFile("Did not connect to the Database.");
                }
            }
            catch (Exception ex)
            {
                LogToErrorFile("Exception getting list (2): " + ex.Message);
                LogToErrorFile("StackTrace: " + ex.StackTrace.ToString());
                throw new FaultException(GetFormattedError(ex));
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
            return (payloadList);
        }

        /// <summary>
        /// Loads the row whose PayloadUUID equals itemGuid and deserializes its blob into T.
        /// Returns null when no row or more than one row matches, when there is no database
        /// instance, or when the query failed and was only logged.
        /// </summary>
        public T GetPayload(string itemGuid)
        {
            T payload = default(T);
            try
            {
                IDatabase o_db = DBProvider.GetDatabaseInstance();
                if (o_db != null)
                {
                    string szSQLSelect = string.Empty;
                    try
                    {
                        szSQLSelect = "SELECT PayloadBlob FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?";

                        DataTable dt = null;
                        try
                        {
                            dt = o_db.ExecuteDataTable(szSQLSelect, itemGuid);
                        }
                        catch (Exception ex)
                        {
                            LogToErrorFile("Error:" + ex.Message);
                        }

                        if (dt != null && dt.Rows.Count == 1)
                        {
                            string szXMLBlob = dt.Rows[0]["PayloadBlob"].ToString();

                            //Blobs that are not plain serialized XML are stored encrypted and are decrypted first.
                            if (!(szXMLBlob.StartsWith("<") && szXMLBlob.EndsWith(">") && szXMLBlob.Contains("xmlns=")))
                            {
                                // Anything failing the plain-XML test goes through Decrypt,
                                // including the encrypted blobs UpdatePayload writes.
                                String szCryptData = Selmelin.StringEncryption.Decrypt(szXMLBlob);
                                szXMLBlob = szCryptData;
                            }

                            LogToErrorFile("Got Blob data", DebugLevel.Debug);
                            DataContractSerializer ser = new DataContractSerializer(typeof(T));
                            LogToErrorFile("Serializer created", DebugLevel.Debug);

                            MemoryStream stream = new MemoryStream();
                            StreamWriter writer = new StreamWriter(stream);
                            writer.Write(szXMLBlob);
                            writer.Flush();
                            LogToErrorFile("Written to stream", DebugLevel.Debug);
                            
                            // Rewind before reading; the writer left the position at the end,
                            // where ReadObject would find no XML.
                            stream.Position = 0;

                            LogToErrorFile("attempting to read serialized obj ...", DebugLevel.Debug);
                            payload = (T)ser.ReadObject(stream);

                            LogToErrorFile("serialized object read completed:  " + payload.PayloadDisplayName, DebugLevel.Debug);

                            LogToErrorFile(payload.PayloadDisplayName, DebugLevel.Debug);

                        }
                    }
                    catch (Exception ex)
                    {
                        LogToErrorFile("Exception getting list: " + ex.Message);
                        LogToErrorFile("StackTrace: " + ex.StackTrace.ToString());
                        throw new FaultException(GetFormattedError(ex));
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

            return (payload);
        }

        /// <summary>
        /// Upserts bp by PayloadUUID in one SQL batch and returns the count ExecuteNonQuery
        /// reports. A failing statement is logged at Debug level and ends in a FaultException. bp itself is
        /// changed: its PayloadIdentifier is overwritten before saving.
        /// </summary>
        public int UpdatePayload(T bp)
        {
            int updateCount = 0;
            IDatabase o_db = null;

            try
            {
                o_db = DBProvider.GetDatabaseInstance();
                if (o_db != null)
                {
                    StringBuilder szSQL = new StringBuilder("UPDATE O_MobileProfileConfigItem SET PayloadIdentifier=?, PayloadDisplayName =?, ");
                    szSQL.Append("PayloadDescription=?, PayloadOrganization=?, PayloadType=?,PayloadVersion=?, PayloadBlob=?, ModifiedDateTime=? ");
                    szSQL.Append("where PayloadUUID=? ");
                    // @@ROWCOUNT refers to the UPDATE just before it, so the INSERT runs only for
                    // a UUID not yet stored.
                    szSQL.Append("IF @@ROWCOUNT = 0 ");
                    szSQL.Append("INSERT INTO O_MobileProfileConfigItem (PayloadUUID, PayloadIdentifier, PayloadDisplayName, PayloadDescription, ");
                    szSQL.Append("PayloadOrganization, PayloadType, PayloadVersion,  PayloadBlob, ModifiedDateTime) ");
                    szSQL.Append("VALUES ");
                    szSQL.Append("( ?, ?, ?, ?, ");
                    szSQL.Append("?, ?, ?, ?, ?)");

                    //Precision to milliseconds is too high for the Payload Identifier, remove anything past seconds.
                    DateTime dt = DateTime.UtcNow;
                    // Subtracting the millisecond part leaves a whole second, e.g. 12:30:45.678
                    // becomes 12:30:45.000. The same value is stored as ModifiedDateTime, so it
                    // agrees with the identifier's timestamp.
                    dt = dt.AddMilliseconds(-dt.Millisecond);
                    // T and Z are not custom format specifiers and are copied literally, while ':'
                    // follows the current culture's time separator. So type A and UUID B at
                    // 12:30:45 give A+B+yyyy.MM.ddT12:30:45Z, with the date filled in.
                    bp.PayloadIdentifier = string.Format("{0}+{1}+{2}", bp.PayloadType, bp.PayloadUUID, dt.ToString("yyyy.MM.ddTHH:mm:ssZ"));

                    DataContractSerializer ser = new DataContractSerializer(typeof(T));
                    MemoryStream stream = new MemoryStream();
                    ser.WriteObject(stream, bp);
                    stream.Position = 0;
                    StreamReader reader = new StreamReader(stream);
                    string asXml = reader.ReadToEnd();
                    reader.Close();
                    stream.Close();

                    string compressStr = Selmelin.StringEncryption.Encrypt(asXml);


                    try
                    {
                        LogToErrorFile("Attempting to update", DebugLevel.Debug);
                        // Arguments bind to the ? markers strictly by position: nine for the
                        // UPDATE (eight SET values, then the WHERE UUID) and nine for the INSERT
                        // in its column order. Reordering either the SQL or this list shifts every
                        // value.
                        updateCount = o_db.ExecuteNonQuery(szSQL.ToString(),
                        bp.PayloadIdentifier, bp.PayloadDisplayName, bp.PayloadDescription, bp.PayloadOrganization, bp.PayloadType, bp.PayloadVersion, compressStr, dt,  //Update
                        bp.PayloadUUID, bp.PayloadUUID, bp.PayloadIdentifier, bp.PayloadDisplayName, bp.PayloadDescription, bp.PayloadOrganization, //Insert
                        bp.PayloadType, bp.PayloadVersion, compressStr, dt);
                        LogToErrorFile("update succeeded", DebugLevel.Debug);
                    }
                    catch (Exception ex)
                    {
                        LogToErrorFile("Error:" + ex.Message, DebugLevel.Debug);
                        throw;
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                if (o_db != null)
                    o_db.RollbackTransaction();
                // Key violations get a fixed message asking for a unique name; other SQL errors
                // pass through GetFormattedError.
                if (ex.Message.StartsWith("Violation of PRIMARY KEY constraint") || ex.Message.StartsWith("Violation of UNIQUE KEY constraint"))
                {
                    updateCount = -3;
                    throw new FaultException("Violation of Primary Key!  Ensure Name is unique.");
                }
                else
                {
                    updateCount = -2;
                    LogToErrorFile("Update IosProfileConfig: ", ex);
                    throw new FaultException(GetFormattedError(ex));
                }
            }
            catch (Exception ex)
            {
                if (o_db != null)
                    o_db.RollbackTransaction();
                updateCount = -1;
                LogToErrorFile("Update IosProfileConfig: ", ex);
                throw new FaultException(GetFormattedError(ex));
            }
            return updateCount;
        }

        /// <summary>
        /// Deletes the row whose PayloadUUID is itemGuid inside a transaction and returns the
        /// affected count, 0 when nothing matched. On failure it rolls back and throws a
        /// FaultException.
        /// </summary>
        public Int32 RemovePayload(string itemGuid)
        {
            int updateCount = 0;
            string szSQL = string.Empty;
            IDatabase o_db = null;

            try
            {
                o_db = DBProvider.GetDatabaseInstance();
                if (o_db != null)
                {
                    szSQL = "DELETE O_MobileProfileConfigItem WHERE PayloadUUID=?";
                    o_db.BeginTransaction();
                    updateCount = o_db.ExecuteNonQuery(szSQL, itemGuid);
                    o_db.CommitTransaction();
                }
            }
            catch (Exception ex)
            {
                if (o_db != null)
                    o_db.RollbackTransaction();
                updateCount = -1;
                LogToErrorFile("Error in Delete: ", ex);
                throw new FaultException(GetFormattedError(ex));
            }
            return updateCount;
        }

        /// <summary>
        /// All LogToErrorFile overloads funnel into the (string, DebugLevel) one. Those without a
        /// level use Error, and those taking an exception append only its Message, not its stack
        /// trace.
        /// </summary>
        protected void LogToErrorFile(string sLog, Exception ex, DebugLevel dbgLvl)
        {
            LogToErrorFile(sLog + " ::: Exception: " + ex.Message, dbgLvl);
        }
        protected void LogToErrorFile(string sLog)
        {
            LogToErrorFile(sLog, DebugLevel.Error);
        }

        protected void LogToErrorFile(string sLog, Exception ex)
        {
            LogToErrorFile(sLog + " ::: Exception: " + ex.Message, DebugLevel.Error);
        }

        /// <summary>
        /// Writes sLog to the event log under source "Application" when dbgLvl is at or below the
        /// level parsed from MEDebugLevel. If the setting is missing, empty or unparseable, the
        /// threshold falls back to Warning.
        /// </summary>
        protected void LogToErrorFile(string sLog, DebugLevel dbgLvl)
        {
            string dbgLevStr = System.Configuration.ConfigurationManager.AppSettings["MEDebugLevel"];
            if (!string.IsNullOrEmpty(dbgLevStr))
            {
                try
                {
                    if (dbgLvl <= (DebugLevel)Enum.Parse(typeof(DebugLevel), dbgLevStr))
                        EventLog.WriteEntry("Application", sLog);
                }
                catch (Exception)
                {
                    if (dbgLvl <= DebugLevel.Warning)
                        EventLog.WriteEntry("Application", sLog);
                }
            }
            else if (dbgLvl <= DebugLevel.Warning)
                EventLog.WriteEntry("Application", sLog);
        }

        /// <summary>
        /// Uses only the immediate inner exception: "A" with inner "B" gives "A.  &lt;Inner
        /// Details&gt;: B.  ", and "A" alone gives "A.  ".
        /// </summary>
        protected string GetFormattedError(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ex.Message);
            if (ex.InnerException != null)
            {
                sb.Append(".  <Inner Details>: ");
                sb.Append(ex.InnerException.Message);
            }
            sb.Append(".  ");

            return (sb.ToString());
        }

    }
}
