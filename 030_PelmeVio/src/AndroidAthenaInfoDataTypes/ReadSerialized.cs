/*
 * Loads one device's enrolment record from the VistaDB Device table and rebuilds its inventory
 * from XML stored in the same row. ReadFileInfo opens a connection using
 * Exporting.GetDBConnectionString and runs a parameterised SELECT by DeviceID. It copies the row
 * into an AndroidAthenaDeviceRecord by column position and passes the inventory column to
 * LoadInventory. Neither method lets exceptions propagate: each hands the exception to
 * Exporting.LogiOSException and returns null. A finally block closes the reader, command and
 * connection on every path. A failed inventory parse does not fail the whole read; the record
 * comes back with InventoryData null.
 */
using System;
using System.Text;
using System.Xml;

using VistaDB;
using VistaDB.Diagnostic;
using VistaDB.Provider;
using PelmeVio.AndroidAthenaInfoDataTypes;

namespace PelmeVio.AndroidAthenaInfoDataTypes
{
    /// <summary>
    /// Holds no fields, so calls share no state. Each ReadFileInfo call opens and closes its own
    /// connection.
    /// </summary>
    public static class ReadSerialized
    {
        /// <summary>
        /// Returns an AndroidAthenaDeviceRecord typed as Object, or null in these cases: deviceid
        /// is null or empty, the connection string is null, no row matches, or an exception is
        /// caught. Callers must cast the result and check it for null.
        /// </summary>
        public static Object ReadFileInfo(string deviceid)
        {
            // Stays null unless a row is actually read, so every early exit path returns null.
            AndroidAthenaDeviceRecord deviceRecord = null;

            try
            {
                string SampleFileName = String.Empty;
                
                string vistaDBConnectionString = null;
                
                VistaDBConnection cnDatabase = null;
                VistaDBCommand cmCommand = null;
                VistaDBDataReader drReader = null;
                
                    
                // A null or empty ID skips the database entirely and falls through to return null
                // without logging anything.
                if (!String.IsNullOrEmpty(deviceid))
                {
                    vistaDBConnectionString = Exporting.GetDBConnectionString();
                    if (vistaDBConnectionString != null)
                    {
                        try
                        {
                            cnDatabase = new VistaDBConnection(vistaDBConnectionString);
                            cnDatabase.Open();
                            cmCommand = new VistaDBCommand();
                            cmCommand.Connection = cnDatabase;
                            // The order of this column list defines the ordinals used below, with
                            // Email last at index 12. Adding or reordering columns means updating
                            // every GetString, GetInt32 and GetBoolean index.
                            cmCommand.CommandText = "SELECT DeviceID, UDID, UserID, Domain, PlatformType, ManagementServer, Enrolled, Managed, Registered, AgentToken, AuthToken, InventoryData, Email FROM Device WHERE DeviceID=@DeviceID";
                            // The device ID is bound as a parameter rather than concatenated into
                            // the SQL text, so its contents cannot alter the statement.
                            cmCommand.Parameters.Add("@DeviceID", VistaDBType.NVarChar, 100);
                            cmCommand.Parameters["@DeviceID"].Value = deviceid;
                            drReader = cmCommand.ExecuteReader();

                            // Only the first matching row is read. If several rows shared a
                            // DeviceID, the rest would be ignored.
                            if (drReader.HasRows && drReader.Read())
                            {
                                deviceRecord = new AndroidAthenaDeviceRecord();

                                deviceRecord.DeviceID = drReader.GetString(0);
                                deviceRecord.UDID = drReader.GetString(1);
                                deviceRecord.UserID = drReader.GetString(2);
                                deviceRecord.Domain = drReader.GetString(3);
                                deviceRecord.PlatformType = drReader.GetInt32(4);
                                deviceRecord.ManagementServer = drReader.GetString(5);
                                // Enrolled, AgentToken, AuthToken, InventoryData and Email are the
                                // only columns checked for DBNull here. The other columns are read
                                // directly.
                                if (drReader.IsDBNull(6))
                                {
                                    deviceRecord.Enrolled = 0;
                                }
                                else
                                {
                                    deviceRecord.Enrolled = drReader.GetInt32(6);
                                }
                                deviceRecord.Managed = drReader.GetBoolean(7);
                                deviceRecord.Registered = drReader.GetBoolean(8);
                                if (drReader.IsDBNull(9))
                                {
                                    deviceRecord.AgentToken = "";
                                }
                                else
                                {
                                    deviceRecord.AgentToken = drReader.GetString(9);
                                }

                                if (drReader.IsDBNull(10))
                                {
                                    deviceRecord.AuthToken = "";
                                }
                                else
                                {
                                    deviceRecord.AuthToken = drReader.GetString(10);
                                }
                                
                                // LoadInventory returns null when parsing fails. That leaves
                                // InventoryData null while the rest of the record is still filled
                                // and returned.
                                deviceRecord.InventoryData = drReader.IsDBNull(11) ? null : LoadInventory(drReader.GetString(11));
                                deviceRecord.Email = drReader.IsDBNull(12) ? null : drReader.GetString(12);
                            }
                        }
                        catch (VistaDBDataTableException sex)
                        {
                            // The VistaDB table exception is caught before the general Exception
                            // because the more specific catch must come first. Both branches log
                            // with deviceid and return null, and the finally block still runs
                            // before the return completes.
                            Exporting.LogiOSException(sex, deviceid, "Error", "102", "AndroidAthenaInfo-ReadFileInfo() DBException", deviceid, deviceid, "ANDROIDINFO", deviceid);
                            return null;
                        }
                        catch (Exception ex)
                        {
                            Exporting.LogiOSException(ex, deviceid, "Error", "102", "AndroidAthenaInfo-ReadFileInfo() Exception", deviceid, deviceid, "ANDROIDINFO", deviceid);
                            return null;
                        }
                        finally
                        {
                            // Cleanup runs in reverse order of creation (reader, command,
                            // connection), so the reader is closed before its connection. Each
                            // object is null-checked because an earlier step may have thrown. For
                            // example, if Open() throws, only cnDatabase exists, so only it is
                            // closed.
                            if (drReader != null)
                            {
                                drReader.Close();
                                drReader.Dispose();
                                drReader = null;
                            }

                            if (cmCommand != null)
                            {
                                cmCommand.Dispose();
                                cmCommand = null;
                            }
                            
                            if (cnDatabase != null)
                            {
                                cnDatabase.Close();
                                cnDatabase.Dispose();
                                cnDatabase = null;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as those from
                // GetDBConnectionString. It logs with fixed placeholder identifiers instead of
                // deviceid.
                Exporting.LogiOSException(ex, "Device", "Error", "102", "iOS Info Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "ANDROIDINFO", "UNKNOWN");
                return null;
            }

            return deviceRecord;
        }
        
        /// <summary>
        /// Builds a new AndroidAthenaInventory from the stored XML. It returns null if the XML is
        /// malformed or any value fails to convert. When no androiddevice element exists, it
        /// returns an instance with every field at its default.
        /// </summary>
        private static AndroidAthenaInventory LoadInventory(string invData)
        {
            AndroidAthenaInventory inventory = new AndroidAthenaInventory();

            try
            {
                
                XmlDocument xmlInventory = new XmlDocument();
                // A null XmlResolver stops LoadXml from resolving external resources, such as DTDs
                // or external entities, referenced by the stored text.
                xmlInventory.XmlResolver = null;
                // Null or malformed invData throws here, which lands in the outer catch and
                // returns null.
                xmlInventory.LoadXml(invData);

                try
                {
                    XmlNodeList androiddevices = xmlInventory.GetElementsByTagName(@"androiddevice");

                    // androiddevice acts only as a gate. The lookups below search the whole
                    // document, not just inside that element, and always take the first match in
                    // document order. For example, if two device_id elements exist, the first
                    // one's text is used.
                    if (androiddevices.Count > 0)
                    {
                        XmlNodeList jailbreakFlag = xmlInventory.GetElementsByTagName("jailbreakFlag");
                        if (jailbreakFlag.Count > 0)
                        {
                            // Convert.ToBoolean accepts only "True" or "False", in any letter
                            // case, after trimming. "1" or "yes" throws FormatException, and the
                            // inner catch then returns null, discarding every field already set.
                            inventory.jailbreakFlag = Convert.ToBoolean(jailbreakFlag.Item(0).InnerText.Trim());
                        }
                        XmlNodeList eulaFlag = xmlInventory.GetElementsByTagName("eulaFlag");
                        if (eulaFlag.Count > 0)
                        {
                            inventory.eulaFlag = Convert.ToBoolean(eulaFlag.Item(0).InnerText.Trim());
                        }
                        XmlNodeList validDevice = xmlInventory.GetElementsByTagName("validDevice");
                        if (validDevice.Count > 0)
                        {
                            inventory.validDevice = Convert.ToBoolean(validDevice.Item(0).InnerText.Trim());
                        }
                        XmlNodeList validOS = xmlInventory.GetElementsByTagName("validOS");
                        if (validOS.Count > 0)
                        {
                            inventory.validOS = Convert.ToBoolean(validOS.Item(0).InnerText.Trim());
                        }
                        XmlNodeList validUser = xmlInventory.GetElementsByTagName("validUser");
                        if (validUser.Count > 0)
                        {
                            inventory.validUser = Convert.ToBoolean(validUser.Item(0).InnerText.Trim());
                        }
                        XmlNodeList agentStatus = xmlInventory.GetElementsByTagName("agentStatus");
                        if (agentStatus.Count > 0)
                        {
                            // Parsed as Int16 and widened to int. "40000" throws OverflowException
                            // and "abc" throws FormatException; either makes the whole method
                            // return null.
                            inventory.agentStatus = Convert.ToInt16(agentStatus.Item(0).InnerText.Trim());
                        }
                        XmlNodeList managed = xmlInventory.GetElementsByTagName("managed");
                        if (managed.Count > 0)
                        {
                            inventory.isManaged = Convert.ToBoolean(managed.Item(0).InnerText.Trim());
                        }
                        XmlNodeList registered = xmlInventory.GetElementsByTagName("registered");
                        if (registered.Count > 0)
                        {
                            inventory.isRegistered = Convert.ToBoolean(registered.Item(0).InnerText.Trim());
                        }

                        // String fields are trimmed and copied without conversion, so they cannot
                        // throw. An element that is present but empty yields "" rather than null.
                        XmlNodeList app_name = xmlInventory.GetElementsByTagName("app_name");
                        if (app_name.Count > 0)
                        {
                            inventory.app_name = app_name.Item(0).InnerText.Trim();
                        }
                        XmlNodeList app_version = xmlInventory.GetElementsByTagName("app_version");
                        if (app_version.Count > 0)
                        {
                            inventory.app_version = app_version.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_id = xmlInventory.GetElementsByTagName("device_id");
                        if (device_id.Count > 0)
                        {
                            inventory.device_id = device_id.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_phone = xmlInventory.GetElementsByTagName("device_phone");
                        if (device_phone.Count > 0)
                        {
                            inventory.device_phone = device_phone.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_serial = xmlInventory.GetElementsByTagName("device_serial");
                        if (device_serial.Count > 0)
                        {
                            inventory.device_serial = device_serial.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_cpu = xmlInventory.GetElementsByTagName("device_cpu");
                        if (device_cpu.Count > 0)
                        {
                            inventory.device_cpu = device_cpu.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_build = xmlInventory.GetElementsByTagName("device_build");
                        if (device_build.Count > 0)
                        {
                            inventory.device_build = device_build.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_level = xmlInventory.GetElementsByTagName("device_level");
                        if (device_level.Count > 0)
                        {
                            inventory.device_level = device_level.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_model = xmlInventory.GetElementsByTagName("device_model");
                        if (device_model.Count > 0)
                        {
                            inventory.device_model = device_model.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_version = xmlInventory.GetElementsByTagName("device_version");
                        if (device_version.Count > 0)
                        {
                            inventory.device_version = device_version.Item(0).InnerText.Trim();
                        }
                        XmlNodeList device_flags = xmlInventory.GetElementsByTagName("device_flags");
                        if (device_flags.Count > 0)
                        {
                            inventory.device_flags = device_flags.Item(0).InnerText.Trim();
                        }
                        XmlNodeList android_id = xmlInventory.GetElementsByTagName("android_id");
                        if (android_id.Count > 0)
                        {
                            inventory.android_id = android_id.Item(0).InnerText.Trim();
                        }
                        XmlNodeList user_locale = xmlInventory.GetElementsByTagName("user_locale");
                        if (user_locale.Count > 0)
                        {
                            inventory.user_locale = user_locale.Item(0).InnerText.Trim();
                        }
                        XmlNodeList user_email = xmlInventory.GetElementsByTagName("user_email");
                        if (user_email.Count > 0)
                        {
                            inventory.user_email = user_email.Item(0).InnerText.Trim();
                        }
                        XmlNodeList inet_addresses = xmlInventory.GetElementsByTagName("inet_addresses");
                        if (inet_addresses.Count > 0)
                        {
                            inventory.inet_addresses = inet_addresses.Item(0).InnerText.Trim();
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Reached only when the XML loaded but a value failed to convert. The result
                    // is the same null as a parse failure, so callers cannot tell the two apart.
                    Exporting.LogiOSException(ex, "Device", "Error", "102", "iOS Info Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "ANDROIDINFO", "UNKNOWN");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Catches LoadXml failures. It logs with empty identifiers because no device ID is
                // passed into this method.
                Exporting.LogiOSException(ex, "", "Error", "102", "AndroidAthenaInfo-LoadInventory() Exception", "", "", "ANDROIDINFO", "");
                return null;
            }

            // Also reached when no androiddevice element is found, returning the instance with
            // default values rather than null.
            return inventory;
        }
    }
}
