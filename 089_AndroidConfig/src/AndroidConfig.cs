/*
 * Answers an Android device's request for its management configuration with XML. Page_Load
 * requires a deviceid query value, then takes one of three paths. With update=1 it returns a small
 * update manifest that points back at this page. When the inventory database marks the device
 * Enrolled=2 it returns an empty config. Otherwise it returns the android-config.xml template with
 * service URLs from appSettings written in. For that full config, EvaluatePolicy calls
 * GetMergedAssignedConfigs, which gathers the device's passcode and device-option payloads from
 * its profiles, decodes each one, folds them into one of each type with the two Merge methods, and
 * then SetKey writes the values into the template.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using System.Configuration;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.Data.Common;
using VistaDB.Diagnostic;
using VistaDB;
using VistaDB.Provider;

using Mobile.Public;
using Mobile.MDMSecureClient;

using MasterEditor.Web;
using MasterEditor.Web.Services.Android;

namespace AndroidConfig
{
    /// <summary>
    /// Page whose whole output is built in Page_Load; each request is handled on its own, and the
    /// only per-instance state is the logger.
    /// </summary>
    public class AndroidConfig : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// Shared by all methods to trace each decision a request takes; nothing else is kept on
        /// the instance between calls.
        /// </summary>
        NLog.Logger m_logger = NLog.LogManager.GetCurrentClassLogger();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both query values start empty so that a failed read in the catch blocks below still
            // leaves a defined value to test.
            string deviceid = "";
            string updateID = "";

            m_logger.Trace("New AndroidConfig call");

            //Make sure the page output goes out clean.
            Response.Clear();
            // Every branch writes XML, so the content type is fixed up front. With output
            // buffered, nothing reaches the device until the Flush at the end, and the Clear above
            // drops anything already written to the response.
            Response.ContentType = "text/xml";
            Response.BufferOutput = true;
            Response.StatusCode = 200;

            //To get here we've had a call to the page... we now need to validate that call.
            try
            {
                // Any exception while reading the query string becomes an empty id, which the
                // check below then rejects.
                deviceid = Request.QueryString["deviceid"];
                m_logger.Debug("Device ID=" + deviceid);
            }
            catch (Exception ex)
            {
                m_logger.WarnException("Error getting deviceid query string", ex);
                deviceid = "";
            }
            // The QueryString indexer returns null when the parameter is absent, so both null and
            // empty are rejected; throwing here ends the request without writing any
            // configuration.
            if (deviceid == null || deviceid.Length <= 0)
            {//Need to validate the deviceid, particularly because it is in the file we produce.
                m_logger.Warn("Request made without device id parameter - throw exception.");
                throw new Exception("device id unknown, cannot deliver configuration");
            }


            //Get the updateid, which indicates if the device is wanting specific content, or needs an update first.
            try
            {
                updateID = Request.QueryString["update"];
            }
            catch (Exception ex)
            {
                m_logger.WarnException("Error getting update query string", ex);
                updateID = "";
            }

            // Only the exact string "1" selects the update manifest; a missing update parameter
            // gives null and falls through to delivering the configuration.
            if (updateID == "1")
            {//Indicates the device is asking for the update file.
                m_logger.Debug("Received UPDATE");
                // The manifest tells the device to fetch /config.xml from this same page with only
                // the deviceid, so the follow-up request takes the config branch. The id is
                // URL-escaped for the query, then the whole URL is XML-escaped because it sits in
                // an attribute; for example an id of a&b becomes a%26b and stays valid XML.
                string source = string.Format("{0}?deviceid={1}", "androidconfig.aspx", Uri.EscapeDataString(deviceid));//Updating the configuration will be called by the device.  
                Response.Write("<update>");
                Response.Write("<file name=\"/config.xml\" source=\"" + System.Security.SecurityElement.Escape(source) + "\" />");
                Response.Write("</update>");
            }
            else
            {//Normal state... no update... deliver a config.
                m_logger.Debug("Received config request.");

                //Support for removing a device from management.
                bool doreset = DeviceSetToReset(deviceid);
                // A device whose Enrolled column is 2 receives an XML declaration and an empty
                // config element instead of the template, so no server addresses or policy values
                // are sent; database errors count as not reset.
                if (doreset)
                {
                    m_logger.Debug("Received RESET");
                    Response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><config></config>");
                }
                else
                {
                    m_logger.Debug("Creating config");

                    XmlDocument doc = new XmlDocument();
                    // Clearing the resolver stops XmlDocument from fetching any external DTD or
                    // entity the template might reference while it loads.
                    doc.XmlResolver = null;
                    // The template is read from the application root on every request and never
                    // written back, so each device starts from the same unmodified settings.
                    string fn = Server.MapPath("~") + "\\android-config.xml";
                    m_logger.Debug("Using 'template' file: " + fn);
                    doc.Load(fn);

                    //Get some important values
                    string invUrl = "";
                    // The AppSettings indexer returns null for a missing key, so ToString throws
                    // and the request fails here before any config is written; all five settings
                    // must exist.
                    invUrl = ConfigurationManager.AppSettings["inventorywebservice"].ToString();
                    m_logger.Debug("Inventory Webservice URL: " + invUrl);
                    string cfgUrl = "";
                    cfgUrl = ConfigurationManager.AppSettings["configurationwebservice"].ToString();
                    m_logger.Debug("Configuration Webservice URL: " + cfgUrl);
                    string libUrl = "";
                    libUrl = ConfigurationManager.AppSettings["mobilelibraryurl"].ToString();
                    m_logger.Debug("Mobile Library URL: " + libUrl);
                    string regUrl = "";
                    regUrl = ConfigurationManager.AppSettings["c2dmregurl"].ToString();
                    m_logger.Debug("C2DM Reg URL: " + regUrl);
                    string email = "";
                    email = ConfigurationManager.AppSettings["c2dmemail"].ToString();
                    m_logger.Debug("C2DM email: " + email);
                    // These keys are written only if the template already contains them, because
                    // SetKey is called without addIfNotFound; a key missing from the template is
                    // skipped without notice.
                    SetKey(doc, "custom_collector_soap_server", invUrl);
                    SetKey(doc, "custom_updater_server_url", cfgUrl);
                    SetKey(doc, "custom_library_manifest_url", libUrl);
                    SetKey(doc, "custom_c2dm_register_url", regUrl);
                    SetKey(doc, "host_option_c2dm_sender_email", email);

                    //Evaluate policy - modifies specific configuration items based on the policy assigned to the device.
                    EvaluatePolicy(doc, deviceid);

                    //Return the final configuration to the caller.
                    Response.Write(doc.OuterXml);
                }
            }

            // Sends the buffered XML from whichever branch ran; the exception thrown for a missing
            // device id never reaches this line.
            Response.Flush();
        }

        //Utility function, replaces individual configuration setting values in the confix xml
        //Returns true if the configuration key identified was found and set.
        private bool SetKey(XmlDocument doc, string keyName, string value)
        { return SetKey(doc, keyName, value, false); }
        /// <summary>
        /// Looks up the first /config/add element whose key attribute equals keyName and replaces
        /// its text. With addIfNotFound, a missing key is appended as a new add element under
        /// /config, but the return value stays false because set is assigned only when an existing
        /// element was found. If the document has no /config root, nothing is added.
        /// </summary>
        private bool SetKey(XmlDocument doc, string keyName, string value, bool addIfNotFound)
        {
            bool set = false;
            XmlNode node = null;

            // keyName is placed directly inside the single-quoted XPath literal, so it must not
            // contain a single quote; every caller here passes a fixed key name.
            node = doc.SelectSingleNode("/config/add[@key='" + keyName + "']");
            if (node != null)
            {
                node.InnerText = value;
                set = true;
            }
            else if (addIfNotFound)
            {
                node = doc.SelectSingleNode("/config");
                if (node != null)
                {
                    XmlNode addNode = doc.CreateNode(XmlNodeType.Element, "add", "");
                    XmlAttribute kv = doc.CreateAttribute("key");
                    kv.Value = keyName;
                    addNode.Attributes.Append(kv);
                    addNode.InnerText = value;
                    node.AppendChild(addNode);
                }
            }
            return set;
        }

        //Handle a preset "Reset" of the device enrollment - clean out everything coming from the server and reset since it will no longer be in our control
        private bool DeviceSetToReset(string deviceid)
        {
            // Defaults to false, so a device with no Device row, an Enrolled value other than 2,
            // or any connection or query failure is treated as still managed.
            bool doreset = false;
            string connstr = null;
            VistaDBConnection conn = null;
            VistaDBCommand cmd = null;
            VistaDBDataReader rdr = null;
            try
            {
                connstr = ConfigurationManager.AppSettings["Inventory-SqlConnectionString"];
                m_logger.Debug("Connection string: " + (string.IsNullOrEmpty(connstr) ? "(not set)" : "(set)"));
                conn = new VistaDBConnection(connstr);
                conn.Open();
                cmd = new VistaDBCommand();
                cmd.Connection = conn;
                cmd.CommandText = "SELECT Enrolled FROM Device WHERE DeviceID = @deviceid";
                // The device id is bound as a parameter rather than joined into the SQL text.
                cmd.Parameters.AddWithValue("@deviceid", deviceid);
                rdr = cmd.ExecuteReader();
                if (rdr.Read())
                {
                    // Only the first matching row is read. GetInt32 expects Enrolled to be an
                    // integer; a null or other type throws, is caught below, and gives false.
                    int reg = rdr.GetInt32(0);
                    m_logger.Trace("Registered=" + reg.ToString());
                    if (reg == 2)
                    {//Unregistered State - reset
                        doreset = true;
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.ErrorException("Error determining Android Enrolled status for reset check.", ex);
            }
            finally
            {
                // Objects are disposed in reverse order of creation, and each is guarded because
                // an exception may have left the later ones unset.
                if (rdr != null)
                {
                    m_logger.Trace("Disposing reader");
                    rdr.Dispose(); rdr = null;
                }
                if (cmd != null)
                {
                    m_logger.Trace("Disposing command");
                    cmd.Dispose(); cmd = null;
                }
                if (conn != null)
                {
                    m_logger.Trace("Disposing connection");
                    conn.Dispose(); conn = null;
                }
            }
            return doreset;
        }

        //Handles merging of policy blobs and then passing the "merged" version of those values into 
        // the config xml object... essentially updates one node with the values from an Android Policy
        private void EvaluatePolicy(XmlDocument configDoc, string deviceid)
        {
            MasterEditor.Web.Services.Android.AndroidPasscodePayload passcodePayload = null;
            MasterEditor.Web.Services.Android.AndroidDeviceOptionsPayload deviceoptionsPayload = null;

            //Merge and process passcode policy.
            if (deviceid != null && deviceid.Length > 0)
            {
                // Either output comes back null when the device has no non-empty payload of that
                // type, or when decoding the first one failed; the template's values for that type
                // then stay as loaded.
                GetMergedAssignedConfigs(deviceid, out passcodePayload, out deviceoptionsPayload);
            }
            if (passcodePayload != null)
            {
                // The quality enum is written as its integer value and the other settings through
                // their Value members, so the config carries the same numbers the merge compared.
                SetKey(configDoc, "plugin_policy_option_minimum_password_quality", ((int)passcodePayload.MinPswdQuality.EnumVal).ToString());
                SetKey(configDoc, "plugin_policy_option_minimum_password_length", passcodePayload.MinLength.Value.ToString());
                SetKey(configDoc, "plugin_policy_option_maximum_inactivity_time", passcodePayload.MaxInactivity.Value.ToString());
                SetKey(configDoc, "plugin_policy_option_maximum_failed_passwords", passcodePayload.MaxFailedAttempts.Value.ToString());
                SetKey(configDoc, "plugin_policy_option_maximum_password_age", passcodePayload.MaxPINAgeInSeconds.Value.ToString());
                SetKey(configDoc, "plugin_policy_option_password_history_length", passcodePayload.PINHistory.Value.ToString());

                //Advanced settings
                SetKey(configDoc, "plugin_policy_option_minimum_password_letters", passcodePayload.MinPswdLetters.ToString());
                // The advanced counts are plain members rather than Value wrappers; like every key
                // here, each one overwrites its template entry only when that entry exists.
                SetKey(configDoc, "plugin_policy_option_minimum_password_numbers", passcodePayload.MinPswdNums.ToString());
                SetKey(configDoc, "plugin_policy_option_minimum_password_symbols", passcodePayload.MinPswdSymbols.ToString());
                SetKey(configDoc, "plugin_policy_option_minimum_password_nonletter", passcodePayload.MinPswdNonLetters.ToString());
                SetKey(configDoc, "plugin_policy_option_minimum_password_uppercase", passcodePayload.MinPswdUpperChars.ToString());
                SetKey(configDoc, "plugin_policy_option_minimum_password_lowercase", passcodePayload.MinPswdLowerChars.ToString());
            }

            //Merge and process deviceoptions policy
            if (deviceoptionsPayload != null)
            {
                // Runs only when at least one device-options payload was read; otherwise the
                // template's camera and encryption values are delivered unchanged.
                SetKey(configDoc, "plugin_policy_option_device_cameras_disabled", deviceoptionsPayload.DisableCamera.Value.ToString());
                SetKey(configDoc, "plugin_policy_option_storage_encryption_level", deviceoptionsPayload.EncryptionLevel.Value.ToString());
            }
        }

        /// <summary>
        /// Given a device... get all the policies, parse them, and then merge the most restrictive
        ///  settings into one unified policy per type for the device.
        /// </summary>
        /// <param name="deviceid">The device to get the policies for.</param>
        /// <param name="passcodePayload">The merged passcode policy for the device with the most restrictive settings applied</param>
        /// <param name="deviceoptionsPayload">The merged device options policy for the device with the most restrictive settings applied</param>
        private void GetMergedAssignedConfigs(string deviceid, 
            out MasterEditor.Web.Services.Android.AndroidPasscodePayload passcodePayload,
            out MasterEditor.Web.Services.Android.AndroidDeviceOptionsPayload deviceoptionsPayload)
        {
            // Outputs start null so the caller can tell that no payload of a type was found; each
            // becomes non-null only once a blob of that type has been decoded.
            passcodePayload = null;
            deviceoptionsPayload = null;

            List<String> passcodeConfigs = new List<String>();
            List<String> deviceoptionsConfigs = new List<String>();

            //Get all the profiles for the device
            try
            {
                m_logger.Debug("Get all policies for device.");
                m_logger.Trace("Getting MDMSecureClient Caller");
                // Profiles come from the MDMSecureClient caller. Any failure here is logged, and
                // the method goes on with whatever blobs were collected before the exception.
                Caller cp = Caller.GetCaller();
                m_logger.Trace("Retrieving Device Profiles");
                Mobile.Public.Profiles.GeneralDeviceProfiles profiles = cp.MDMDeviceProfiles(deviceid);
                m_logger.Debug("Number of profiles retrieved: " + profiles.ProfileList.Count);

                //For each profile assigned to the device, get all the configs
                foreach (Mobile.Public.Profiles.GeneralDeviceProfile profile in profiles.ProfileList)
                {
                    m_logger.Debug("Inspecting: " + profile.Name + "(" + profile.Description + ")");
                    //Only pull up those configs that are Android related...
                    foreach (Mobile.Public.Configurations.GeneralDeviceConfigInfo config in profile.GeneralPayloads)
                    {
                        // Payload types are matched as exact strings; only these two Android types
                        // are merged, and every other payload is only logged.
                        if (config.PayloadType == "com.android.passcode.managed")
                        {
                            m_logger.Trace("Found Android Passcode Config");
                            passcodeConfigs.Add(config.PayloadBlob);
                        }
                        else if (config.PayloadType == "com.android.deviceoptions")
                        {
                            m_logger.Trace("Found Android DeviceOptions Config");
                            deviceoptionsConfigs.Add(config.PayloadBlob);
                        }
                        else
                        {
                            //We do nothing for these items - except logging we see them so that we know they are still picked up in this routine.
                            m_logger.Trace("Found Non-Android Config: " + config.PayloadType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.ErrorException("Error with profile retrieval", ex);
            }



            //Start working on the merge process - this is handled by type
            // For the passcode settings. 
            try
            {
                m_logger.Debug("Merging " + passcodeConfigs.Count + " Passcode configs.");
                // Blobs are merged in the order profiles and their payloads were returned. The
                // first non-empty one becomes the base object, and later ones are merged into it;
                // empty blobs are skipped.
                foreach (String pcfg in passcodeConfigs)
                {
                    string xml = "";
                    if (pcfg.Length > 0)
                    {
                        // A blob that starts with <, ends with > and contains xmlns= is taken as
                        // plain serialized XML. Anything else is passed to
                        // Selmelin.StringEncryption.Decrypt, which must return the same kind of XML
                        // text.
                        if (pcfg.StartsWith("<") && pcfg.EndsWith(">") && pcfg.Contains("xmlns="))
                        {
                            xml = pcfg;//Not encrypted... ready to use.
                        }
                        else
                        {
                            xml = Selmelin.StringEncryption.Decrypt(pcfg);
                        }
                        // The text is written into a memory stream with the StreamWriter's default
                        // UTF-8 encoding, then rewound so DataContractSerializer reads it from the
                        // start; the XML must match the data contract of AndroidPasscodePayload.
                        MemoryStream stream = new MemoryStream();
                        StreamWriter sw = new StreamWriter(stream);
                        sw.Write(xml);
                        sw.Flush();
                        stream.Position = 0;
                        System.Runtime.Serialization.DataContractSerializer dcs = new System.Runtime.Serialization.DataContractSerializer(typeof(MasterEditor.Web.Services.Android.AndroidPasscodePayload));
                        // A decode or deserialize failure throws out of the loop, so the remaining
                        // passcode blobs are not merged, but the result merged so far is kept.
                        MasterEditor.Web.Services.Android.AndroidPasscodePayload tpayload = (MasterEditor.Web.Services.Android.AndroidPasscodePayload)dcs.ReadObject(stream);

                        if (passcodePayload == null)
                        {
                            //First pass... load it up
                            m_logger.Trace("First config: " + tpayload.PayloadDisplayName);
                            passcodePayload = tpayload;
                        }
                        else
                        {
                            //Second (or more) pass... merge them together
                            m_logger.Trace("Merge additional config: " + tpayload.PayloadDisplayName);
                            // MergeAndroidPasscodePayloads changes its first argument in place and
                            // returns it, so the running result stays the same object.
                            passcodePayload = MergeAndroidPasscodePayloads(passcodePayload, tpayload);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.ErrorException("Error with passcode config evaluation", ex);
            }

            // For the deviceoption settings
            try
            {
                m_logger.Debug("Merging " + deviceoptionsConfigs.Count + " Passcode configs.");
                // Follows the same decode and merge steps as the passcode loop. It has its own try
                // block, so a failure in one type leaves the other type's result intact.
                foreach (String dcfg in deviceoptionsConfigs)
                {
                    string xml = "";
                    if (dcfg.Length > 0)
                    {
                        if (dcfg.StartsWith("<") && dcfg.EndsWith(">") && dcfg.Contains("xmlns="))
                        {
                            xml = dcfg;//Not encrypted... ready to use.
                        }
                        else
                        {
                            xml = Selmelin.StringEncryption.Decrypt(dcfg);
                        }
                        MemoryStream stream = new MemoryStream();
                        StreamWriter sw = new StreamWriter(stream);
                        sw.Write(xml);
                        sw.Flush();
                        stream.Position = 0;
                        System.Runtime.Serialization.DataContractSerializer dcs = new System.Runtime.Serialization.DataContractSerializer(typeof(MasterEditor.Web.Services.Android.AndroidDeviceOptionsPayload));
                        MasterEditor.Web.Services.Android.AndroidDeviceOptionsPayload tpayload = (MasterEditor.Web.Services.Android.AndroidDeviceOptionsPayload)dcs.ReadObject(stream);

                        if (deviceoptionsPayload == null)
                        {
                            //First pass... load it up
                            m_logger.Trace("First config: " + tpayload.PayloadDisplayName);
                            deviceoptionsPayload = tpayload;
                        }
                        else
                        {
                            //Second (or more) pass... merge them together
                            m_logger.Trace("Merge additional config: " + tpayload.PayloadDisplayName);
                            // The return value is not needed because the merge writes into
                            // deviceoptionsPayload itself.
                            MergeAndroidDeviceOptionsPayloads(deviceoptionsPayload, tpayload);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.ErrorException("Error with deviceoptions config evaluation", ex);
            }
        }


        /// <summary>
        /// Folds two into one so that one ends up with the stricter value of each setting, and
        /// returns one. For the counted limits, 0 means unset: an unset one takes two's value, and
        /// otherwise a smaller non-zero value from two wins. For example, MaxFailedAttempts with
        /// one=10 and two=5 gives 5; one=10 and two=0 stays 10; one=0 and two=0 stays 0.
        /// </summary>
        private AndroidPasscodePayload MergeAndroidPasscodePayloads(AndroidPasscodePayload one, AndroidPasscodePayload two)
        {
            //Since we do not have a clear "merge" model for these items, I'm merging them by 
            // taking the more restrictive configuration values from the set... the passed in
            // one given priority.

            //MaxFailedAttempts
            // 0 indicates NOT SET -- overwrite
            if (one.MaxFailedAttempts.Value == 0)
            {
                one.MaxFailedAttempts.Value = two.MaxFailedAttempts.Value;
            }
            // Even with something set in the original, if the passed in value is less than that, we take it instead.
            else if (two.MaxFailedAttempts.Value > 0 && two.MaxFailedAttempts.Value < one.MaxFailedAttempts.Value)
            {
                one.MaxFailedAttempts.Value = two.MaxFailedAttempts.Value;
            }

            //MaxInactivity
            // 0 indicates NOT SET -- overwrite
            if (one.MaxInactivity.Value == 0)
            {
                one.MaxInactivity.Value = two.MaxInactivity.Value;
            }
            // Even with something set in the original, if the passed in value is less than that, we take it instead.
            else if (two.MaxInactivity.Value > 0 && two.MaxInactivity.Value < one.MaxInactivity.Value)
            {
                one.MaxInactivity.Value = two.MaxInactivity.Value;
            }


            //MaxPINAgeInSeconds
            // 0 indicates NOT SET -- overwrite
            if (one.MaxPINAgeInSeconds.Value == 0)
            {
                one.MaxPINAgeInSeconds.Value = two.MaxPINAgeInSeconds.Value;
            }
            // Even with something set in the original, if the passed in value is less than that, we take it instead.
            else if (two.MaxPINAgeInSeconds.Value > 0 && two.MaxPINAgeInSeconds.Value < one.MaxPINAgeInSeconds.Value)
            {
                one.MaxPINAgeInSeconds.Value = two.MaxPINAgeInSeconds.Value;
            }


            //MinLength
            // 0 indicates NOT SET -- overwrite
            if (one.MinLength.Value == 0)
            {
                one.MinLength.Value = two.MinLength.Value;
            }
            // Even with something set in the original, if the passed in value is GREATER  than that, we take it instead.
            else if (two.MinLength.Value > one.MinLength.Value)
            {
                // Unlike the limits above, a larger minimum length is stricter, so two wins when
                // it is greater; one=6 with two=8 gives 8, and two=4 leaves 6.
                one.MinLength.Value = two.MinLength.Value;
            }


            //MinPswdQuality
            // 0 = Unspecified/NOT SET
            // 65536 = Some - overwrite
            // 131072 = Numeric - overwrite with Numeric or INCREASE restriction with Alpha, Complex
            // 196608 = Numeric.Complex.Requested - overwrite with Numeric or INCREASE restriction with Alpha, Complex
            // 262144 = Alphabetic - overwrite with Alpha or INCREASE restriction with Complex
            // 327680 = Alphanumeric - overwrite with Alpha or INCREASE restriction with Complex
            // 458752 = Complex - accept
            if (one.MinPswdQuality.EnumVal == AndroidPasscodePayload.AndroidPasswordQuality.UNSPECIFIED)
            {
                one.MinPswdQuality.EnumVal = two.MinPswdQuality.EnumVal;
            }
            //if two is greater... generic "magnitude" for this enumeration, then take it instead...
            //  logic works for the set as defined, if we make changes to the options in the future, that magnitude will need to be reworked.
            else if ((int)two.MinPswdQuality.EnumVal > (int)one.MinPswdQuality.EnumVal)
            {
                // The comparison uses the enum's integer values, so strictness follows the
                // numbering listed above; for example, Numeric in one and Alphabetic in two ends
                // as Alphabetic.
                one.MinPswdQuality.EnumVal = two.MinPswdQuality.EnumVal;
            }


            //PINHistory
            // 0 indicates NOT SET -- overwrite
            if (one.PINHistory.Value == 0)
            {
                one.PINHistory.Value = two.PINHistory.Value;
            }
            // Even with something set in the original, if the passed in value is less than that, we take it instead.
            else if (two.PINHistory.Value > 0 && two.PINHistory.Value < one.PINHistory.Value)
            {
                one.PINHistory.Value = two.PINHistory.Value;
            }

            //Advanced settings
            // If the passed in value exceeds the set in the original
            if (two.MinPswdLetters > one.MinPswdLetters)
            {
                // The advanced counts have no unset marker, so the larger value always wins; one=0
                // with two=2 letters gives 2.
                one.MinPswdLetters = two.MinPswdLetters;
            }
            // If the passed in value exceeds the set in the original
            if (two.MinPswdNums > one.MinPswdNums)
            {
                one.MinPswdNums = two.MinPswdNums;
            }
            // If the passed in value exceeds the set in the original
            if (two.MinPswdSymbols > one.MinPswdSymbols)
            {
                one.MinPswdSymbols = two.MinPswdSymbols;
            }
            // If the passed in value exceeds the set in the original
            if (two.MinPswdNonLetters > one.MinPswdNonLetters)
            {
                one.MinPswdNonLetters = two.MinPswdNonLetters;
            }
            // If the passed in value exceeds the set in the original
            if (two.MinPswdUpperChars > one.MinPswdUpperChars)
            {
                one.MinPswdUpperChars = two.MinPswdUpperChars;
            }
            // If the passed in value exceeds the set in the original
            if (two.MinPswdLowerChars > one.MinPswdLowerChars)
            {
                one.MinPswdLowerChars = two.MinPswdLowerChars;
            }

            return one;
        }
        /// <summary>
        /// Also changes and returns one. EncryptionLevel takes the larger number. Camera disabling
        /// takes two's setting only when two is 1; otherwise one's value stays, whether it is 0, 1
        /// or 2.
        /// </summary>
        private AndroidDeviceOptionsPayload MergeAndroidDeviceOptionsPayloads(AndroidDeviceOptionsPayload one, AndroidDeviceOptionsPayload two)
        {
            //Since we do not have a clear "merge" model for these items, I'm merging them by 
            // taking the more restrictive configuration values from the set... the passed in
            // one given priority.

            //Encryption Level
            // 1 - None - one is first, two is previous, if two is greater we take that.
            // 2 - Internal
            // 3 - Service
            // 4 - External
            if (two.EncryptionLevel.Value > one.EncryptionLevel.Value)
            {
                // For example, one at 2 and two at 4 gives 4, while two at 1 leaves one unchanged.
                one.EncryptionLevel.Value = two.EncryptionLevel.Value;
            }

            //DisableCamera
            // 1 = YES, 2 = NO, 0 = NOT SET
            if (two.DisableCamera.Value == 1)
            {
                //TWO wants CameraDisable, so that goes through
                one.DisableCamera = two.DisableCamera;
            }
            return one;
        }

    }
}
