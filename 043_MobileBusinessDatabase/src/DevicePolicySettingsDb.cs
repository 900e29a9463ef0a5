/*
 * Persists mobile device policies, their linked configurations, and the iOS profile and enrollment
 * settings in the database. Every public method opens its own IDatabase from DBProvider and closes
 * it before returning. Policies are ordered by PolicyRank, and the default policy is the row
 * ranked int.MaxValue, so it always sorts last. GetDevicePolicyIdentities creates the default
 * policy when the table is empty, and the add, shift and default-lookup paths depend on that. A
 * policy's ConfigurationIDs is a HashSet<object> that mixes integer config IDs with string payload
 * UUIDs, stored in MobilePolicyConfigAssoc. CheckupOnSelmelin removes policy, iOS settings and
 * enrollment links whose payload UUID is no longer in O_MobileProfileConfigItem.
 */
namespace Mobile.Business.Database
{
    using CyviVia.DataServices;
    using CyviVia.ManagementSuite.Database;
    using Mobile.Public;
    using Mobile.Public.Configurations;
    using Mobile.Public.IOSSettings;
    using Mobile.Public.Profiles;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    /// <summary>
    /// Keeps no database state between calls. The only instance state is the optional display name
    /// and description for the default policy, fixed at construction.
    /// </summary>
    public class DevicePolicySettingsDb : IDevicePolicySettingsDb
    {
        /// <summary>
        /// Name stored in the database for the default policy row. Readers swap it for
        /// _prettyNameForDefaultPolicy when one was supplied, so callers only see this marker when
        /// the pretty name is null.
        /// </summary>
        private const string _defaultPolicyName = "<<DEFAULT>>";
        /// <summary>
        /// Description written into the default row when GetDevicePolicyIdentities creates it.
        /// </summary>
        private const string _defaultPolicyDescription = "Default policy, cannot be renamed nor deleted";
        /// <summary>
        /// Display name for the default policy. When it is null, GetDevicePolicyName and
        /// GetDevicePolicy return the stored marker name, and AddDevicePolicy and
        /// OverwriteDevicePolicy (for non-default policies) throw. When it is set, no other policy
        /// may be given this name.
        /// </summary>
        private string _prettyNameForDefaultPolicy;
        private string _prettyDescriptionforDefaultPolicy;


        //Get one of these, not the raw class.
        public static IDevicePolicySettingsDb GetInstance()
        {
            // An instance from this overload has no pretty name, so it can read and reorder
            // policies, but AddDevicePolicy throws on it.
            return new DevicePolicySettingsDb(null, null);
        }

        public static IDevicePolicySettingsDb GetInstance(String prettyNameForDefaultPolicy, String prettyDescriptionForDefaultPolicy)
        {
            return new DevicePolicySettingsDb(prettyNameForDefaultPolicy, prettyDescriptionForDefaultPolicy);
        }

        /// <summary>
        /// Either argument may be null. A null pretty name turns off both the name substitution and
        /// the name check described on _prettyNameForDefaultPolicy.
        /// </summary>
        public DevicePolicySettingsDb(String prettyNameForDefaultPolicy, String prettyDescriptionForDefaultPolicy)
        {
            _prettyNameForDefaultPolicy = prettyNameForDefaultPolicy;
            _prettyDescriptionforDefaultPolicy = prettyDescriptionForDefaultPolicy;
        }



        /// <summary>
        /// Returns every policy ID. When orderByRank is true the IDs are sorted ascending by
        /// PolicyRank, so the default (rank int.MaxValue) comes last; otherwise no order is
        /// requested. GetDefaultPolicyID, AddDevicePolicy and ShiftPolicyRankStartingAt pass true
        /// and rely on the default being last.
        /// </summary>
        public int[] GetDevicePolicyIdentities(bool orderByRank)
        {
            List<int> policyIDs = new List<int>();

            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                String sql;
                if (orderByRank)
                    sql = "SELECT dps.MobileDevicePolicySettings_Idn FROM MobileDevicePolicySettings dps ORDER BY dps.PolicyRank";
                else
                    sql = "SELECT dps.MobileDevicePolicySettings_Idn FROM MobileDevicePolicySettings dps";

                DataTable policyIdsTable = db.ExecuteDataTable(sql);
                foreach (DataRow row in policyIdsTable.Rows)
                {
                    DataRowHelper dataRow = new DataRowHelper(row);
                    // A null ID column reads as 0.
                    policyIDs.Add(dataRow.GetInt("MobileDevicePolicySettings_Idn", 0));
                }
            }

            // With an empty table, the default policy is inserted and the query is run again. Its
            // rank of int.MaxValue is the value every other method tests to recognise it.
            if (policyIDs.Count == 0)  //Build default policy (if not yet specified.)
            {
                MobileDevicePolicy defaultPolicy = new MobileDevicePolicy()
                {
                    Name = _defaultPolicyName,
                    Description = _defaultPolicyDescription,
                    Rank = int.MaxValue,
                    LastModified = DateTime.Now
                };
                defaultPolicy.ID = AddDevicePolicyImpl(defaultPolicy);
                // The second call finds the new row, so this recursion goes only one level deep
                // once the insert has succeeded.
                return GetDevicePolicyIdentities(orderByRank);
            }

            return policyIDs.ToArray();
        }

        /// <summary>
        /// Removes a non-default policy, then closes the gap it leaves in the ranking. Example:
        /// with ranks 0, 1, 2 and the default, deleting the rank-1 policy leaves 0, 2 and the
        /// default. ShiftPolicyRankStartingAt(1, -1) then moves the rank-2 policy to 1.
        /// </summary>
        public void DeleteDevicePolicy(int identity)
        {
            // GetDevicePolicyRanking throws for an unknown ID, so nothing is deleted in that case.
            int rank = GetDevicePolicyRanking(identity);
            if (rank == int.MaxValue)
            {
                throw new Exception("Default policy may not be deleted.");
            }
            // The AD entry links for this policy are removed through ADEntryPoliciesDb before the
            // policy row itself is deleted.
            ADEntryPoliciesDb.GetInstance().DeleteAllWithPolicyID(identity);  //Will reassign these devices back to the default policy.
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                //This table is a master table so no need to manually delete values here.
                db.ExecuteNonQuery("DELETE FROM MobileDevicePolicySettings WHERE MobileDevicePolicySettings_Idn = ?", identity);
            }

            // The rank has to be read before the delete, because the row is gone afterwards. The
            // default at int.MaxValue is never shifted.
            ShiftPolicyRankStartingAt(rank, -1);  //Shift our ranking up, adjusting for the deleted item.
        }

        /// <summary>
        /// Returns the stored name, except that the default's marker name is replaced by the pretty
        /// name when one was given. An unknown ID throws rather than returning null.
        /// </summary>
        public String GetDevicePolicyName(int identity)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow policyRow = db.ExecuteRow("select dps.PolicyName from MobileDevicePolicySettings dps where dps.MobileDevicePolicySettings_Idn = ?", identity);
                if (policyRow == null) { throw new Exception(String.Format("Identity {0} not found in database.", identity)); }

                DataRowHelper dataRow = new DataRowHelper(policyRow);
                String value = dataRow.GetString("PolicyName", null);
                if (value == _defaultPolicyName && _prettyNameForDefaultPolicy != null)
                {
                    value = _prettyNameForDefaultPolicy;
                }
                return value;
            }
        }

        /// <summary>
        /// Rank lookup behind every ordering and default-policy check. int.MaxValue identifies the
        /// default policy, and a null rank column reads as 0.
        /// </summary>
        public int GetDevicePolicyRanking(int identity)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow policyRow = db.ExecuteRow("select dps.PolicyRank from MobileDevicePolicySettings dps where dps.MobileDevicePolicySettings_Idn = ?", identity);
                if (policyRow == null) { throw new Exception(String.Format("Identity {0} not found in database.", identity)); }

                DataRowHelper dataRow = new DataRowHelper(policyRow);
                return dataRow.GetInt("PolicyRank", 0);
            }
        }
        /// <summary>
        /// Narrows a mixed set of IDs to one device type. Integer IDs are kept only when their
        /// MobileDeviceConfigSettings row has a DeviceConfigType equal to the filter. String
        /// payload UUIDs are kept whenever they exist in O_MobileProfileConfigItem, whatever the
        /// filter. The All filter returns the same set object unchanged, and items of any other
        /// type are dropped.
        /// </summary>
        private HashSet<object> FilterConfigurations(HashSet<object> configurations, DeviceConfigInfo.PayloadSource.TargetDevice deviceTypeFilter)
        {
            if (deviceTypeFilter.Equals(DeviceConfigInfo.PayloadSource.TargetDevice.All))
                return configurations;

            HashSet<object> filteredConfigurations = new HashSet<object>();
            foreach (object item in configurations)
            {
                // One connection and one count query are used per item, so the cost grows with the
                // number of configurations.
                using (IDatabase db = DBProvider.GetDatabaseInstance())
                {
                    if (item is int)
                    {
                        int type = (int)db.ExecuteScalar("Select COUNT(*) FROM MobileDeviceConfigSettings WHERE MobileDeviceConfigSettings_Idn = ? AND DeviceConfigType = ?", item, (int)deviceTypeFilter);
                        if (type != 0)
                        {
                            filteredConfigurations.Add(item);
                        }
                    }
                    else if (item is string)
                    {
                        int type = (int)db.ExecuteScalar("SELECT COUNT(*) FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", item);
                        if (type != 0)
                        {
                            filteredConfigurations.Add(item);
                        }
                    } 
                }
            }
            return filteredConfigurations;
        }
        /// <summary>
        /// Builds a policy from its settings row plus its MobilePolicyConfigAssoc rows, then
        /// filters the configuration set by device type. An unknown ID throws.
        /// </summary>
        public MobileDevicePolicy GetDevicePolicy(int identity, DeviceConfigInfo.PayloadSource.TargetDevice deviceTypeFilter)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow policyRow = db.ExecuteRow("select dps.* from MobileDevicePolicySettings dps where dps.MobileDevicePolicySettings_Idn = ?", identity);
                if (policyRow == null) { throw new Exception(String.Format("Identity {0} not found in database.", identity)); }

                DataRowHelper dataRow = new DataRowHelper(policyRow);
                MobileDevicePolicy policy = new MobileDevicePolicy();
                policy.Name = dataRow.GetString("PolicyName", null);
                if (policy.Name == _defaultPolicyName && _prettyNameForDefaultPolicy != null)
                {
                    policy.Name = _prettyNameForDefaultPolicy;
                }
                policy.Rank = dataRow.GetInt("PolicyRank", 0);
                policy.Description = dataRow.GetString("PolicyDescription", null);
                policy.LastModified = dataRow.GetDateTime("LastModified");
                policy.ID = identity;

                HashSet<Object> configIDs = new HashSet<Object>();

                DataTable configIDTable = db.ExecuteDataTable("SELECT * FROM MobilePolicyConfigAssoc WHERE MobileDevicePolicySettings_Idn = ?", identity);
                foreach (DataRow row in configIDTable.Rows)
                {
                    dataRow = new DataRowHelper(row);
                    String iosID = dataRow.GetString("MobileDeviceGeneralPayload_ID", null);
                    // Each association row carries either a payload UUID or an integer config ID.
                    // A non-empty UUID wins; otherwise the integer ID is added, or 0 if that
                    // column is null too.
                    if (String.IsNullOrEmpty(iosID))
                    {
                        configIDs.Add(dataRow.GetInt("MobileDeviceConfigSettings_Idn", 0));
                    }
                    else
                    {
                        configIDs.Add(iosID);
                    }
                }
                // The filter is applied after loading, so a caller asking for one device type sees
                // fewer IDs than are stored. Writing that set back through OverwriteDevicePolicy
                // would replace the stored links with the filtered set.
                policy.ConfigurationIDs = FilterConfigurations(configIDs, deviceTypeFilter);
                return policy;
            }
        }

        /// <summary>
        /// Only stops a non-default policy from taking the default's display name. It checks
        /// nothing else, such as duplicates among other policies, and does nothing when no pretty
        /// name was given.
        /// </summary>
        private void ValidateDevicePolicyName(String name)
        {
            if (_prettyNameForDefaultPolicy != null && name == _prettyNameForDefaultPolicy)
            {
                throw new Exception("Default policy already exists");
            }
        }

        /// <summary>
        /// Inserts the policy row plus one association row per configuration, and returns the new
        /// ID. It applies no validation or rank shifting; callers must do those first. LastModified
        /// is set to the current time regardless of policy.LastModified. ConfigurationIDs must be a
        /// HashSet&lt;object&gt;, since it is cast directly.
        /// </summary>
        private int AddDevicePolicyImpl(MobileDevicePolicy policy)
        {
            int insertedID = -1;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                string[] columns = new string[] { "PolicyName", "PolicyRank", "PolicyDescription", "LastModified" };
                object[] values = new object[] { policy.Name, policy.Rank, policy.Description, DateTime.Now };

                insertedID = db.ExecuteInsert("MobileDevicePolicySettings", columns, values);

                columns = new string[] { "MobileDevicePolicySettings_Idn", "MobileDeviceConfigSettings_Idn", "MobileDeviceGeneralPayload_ID" };
                foreach (object item in (HashSet<object>)policy.ConfigurationIDs)
                {
                    // Each association row fills exactly one of the two link columns and leaves
                    // the other null, which is how GetDevicePolicy tells them apart when reading
                    // back. Items that are neither int nor string are skipped.
                    if (item is int)
                    {
                        values = new object[] { insertedID, (int)item, null };
                    }
                    else if (item is string)
                    {
                        values = new object[] { insertedID, null, (string)item };
                    }
                    else continue;

                    db.ExecuteInsert("MobilePolicyConfigAssoc", columns, values);
                }
            }
            return insertedID;
        }

        /// <summary>
        /// Throws when the set would put two configurations of one kind into a policy. Integer IDs
        /// are keyed by their ConfigType and may repeat only when
        /// MultipleOfThisTypeAllowedPerPolicy is true. String IDs are keyed by the PayloadUUID that
        /// GetGeneralDeviceConfigInfo returns, and both kinds share one key set. Example: for two
        /// integer configs of a type that disallows multiples, the first Add succeeds and the
        /// second returns false and throws.
        /// </summary>
        private void ValidateConfigurations(HashSet<object> configIDs)
        {
            IDeviceConfigSettingsDb configDB = DeviceConfigSettingsDb.GetInstance();
            HashSet<String> configTypes = new HashSet<string>();
            foreach (object item in configIDs)
            {
                if (item is int)
                {
                    EvritraDeviceConfigInfo configInfo = configDB.GetEvritraDeviceConfigInfo((int)item);
                    // Add runs before the flag is checked, so the type is recorded even when
                    // multiples are allowed.
                    if (!configTypes.Add(configInfo.ConfigType) && !configInfo.MultipleOfThisTypeAllowedPerPolicy)
                    {
                        throw new Exception(String.Format("Multiple configurations of type {0} are not allowed in a single policy", configInfo.ConfigType));
                    }
                }
                else if (item is string)
                {
                    GeneralDeviceConfigInfo configInfo = configDB.GetGeneralDeviceConfigInfo((string)item);
                    if (!configTypes.Add(configInfo.PayloadUUID))
                    {
                        throw new Exception(String.Format("Multiple configurations of type {0} are not allowed in a single policy", configInfo.PayloadType));
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any stale link was removed or cleared. Each step counts the stored
        /// payload UUID in O_MobileProfileConfigItem and treats a count of zero as gone.
        /// </summary>
        public bool CheckupOnSelmelin()
        {
            bool didChange = false;
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                // Check the Payloads Profiles, remove ones, which do not have a specific profile on Selmelin.
                DataTable dt = db.ExecuteDataTable("SELECT * FROM MobilePolicyConfigAssoc WHERE MobileDeviceGeneralPayload_ID IS NOT NULL");
                // Policy associations that point at a missing payload are deleted one by one,
                // using each row's association ID.
                foreach (DataRow row in dt.Rows)
                {
                    if (Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", row["MobileDeviceGeneralPayload_ID"].ToString())) == 0)
                    {
                        db.ExecuteNonQuery("DELETE FROM MobilePolicyConfigAssoc WHERE MobilePolicyConfigAssoc_Idn = ?", Convert.ToInt32(row["MobilePolicyConfigAssoc_Idn"]));
                        didChange = true;
                    }
                }

                // Check iOS Settings and remove cert-links from Settings profile, if the certificates are gone on Selmelin.
                bool didChangeIOSSetting = false;
                // With identity 0, the joined lookup in GetIOSSettings falls back to the global
                // row whose Name is null whenever it finds nothing.
                iOSSettings iosSettings = this.GetIOSSettings(0);
                if (iosSettings.RootCertUUID != null)
                {
                    if (Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", iosSettings.RootCertUUID)) == 0)
                    {
                        iosSettings.RootCertUUID = null;
                        didChangeIOSSetting = true;
                    }
                }
                // A missing signing certificate also clears the encryption certificate and turns
                // off both signing and encryption. Because this runs before the encryption check,
                // that check is then skipped, since its UUID is already null.
                if (iosSettings.SigningCertUUID != null)
                {
                    if (Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", iosSettings.SigningCertUUID)) == 0)
                    {
                        iosSettings.SigningCertUUID = null;
                        iosSettings.EncryptionCertUUID = null;
                        iosSettings.DoSign = false;
                        iosSettings.DoEncrypt = false;
                        didChangeIOSSetting = true;
                    }
                }
                if (iosSettings.EncryptionCertUUID != null)
                {
                    if (Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", iosSettings.EncryptionCertUUID)) == 0)
                    {
                        iosSettings.EncryptionCertUUID = null;
                        iosSettings.DoEncrypt = false;
                        didChangeIOSSetting = true;
                    }
                }
                // All iOS settings changes are written in a single UpdateIOSSettings call, which
                // opens its own connection and passes its exceptions on.
                if (didChangeIOSSetting)
                {
                    UpdateIOSSettings(iosSettings);
                    didChangeIOSSetting = false;
                    didChange = true;
                }

                //Check the enrollment crypto cert.
                DataRow enrRow = db.ExecuteRow("SELECT * FROM MobileIOSEnrollment");
                // A missing crypto credential is cleared and saved through
                // UpdateIOSEnrollmentSettings, which matches the row by the ID read here. Every
                // other column is copied from the row so the update leaves them as they were.
                if (enrRow != null)
                {
                    DataRowHelper dataRow = new DataRowHelper(enrRow);
                    iOSEnrollmentSettings enrSettings = new iOSEnrollmentSettings()
                    {
                        ID = dataRow.GetInt("MobileIOSEnrollment_Idn", 0),
                        Name = dataRow.GetString("Name", null),
                        Description = dataRow.GetString("Description", null),
                        Organization = dataRow.GetString("Organization", null),
                        PushCertSubject = dataRow.GetString("PushCertSubject", null),
                        UseDevAPNS = dataRow.GetBool("UseDevAPNS"),
                        CryptoCredentialUUID = dataRow.GetString("CryptoCredentialUUID", null),
                        Payloads = new List<GeneralDeviceConfigInfo>()
                    };
                    if (!String.IsNullOrEmpty(enrSettings.CryptoCredentialUUID))
                    {
                        if (Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", enrSettings.CryptoCredentialUUID)) == 0)
                        {
                            enrSettings.CryptoCredentialUUID = null;
                            UpdateIOSEnrollmentSettings(enrSettings);
                            didChange = true;
                        }
                    }
                }
                // Enrollment payload links belonging to the enrollment row's ID are deleted when
                // their payload no longer exists.
                DataTable enrollAssoc = db.ExecuteDataTable("SELECT * FROM MobileEnrollConfigAssoc WHERE MobileIOSEnrollment_Idn = ?", Convert.ToInt32(db.ExecuteScalar("SELECT MobileIOSEnrollment_Idn FROM MobileIOSEnrollment")));
                foreach (DataRow row in enrollAssoc.Rows)
                {
                    if (Convert.ToInt32(db.ExecuteScalar("SELECT COUNT(*) FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", row["MobileDeviceGeneralPayload_ID"].ToString())) == 0)
                    {
                        db.ExecuteNonQuery("DELETE FROM MobileEnrollConfigAssoc WHERE MobileEnrollConfigAssoc_Idn = ?", Convert.ToInt32(row["MobileEnrollConfigAssoc_Idn"]));
                        didChange = true;
                    }
                }
            }
            return didChange;
        }

        /// <summary>
        /// Adds a user policy and returns its new ID. The call to GetDevicePolicyIdentities creates
        /// the default policy if needed, so the rank-ordered list always ends with the default. A
        /// negative Rank appends after the last user policy. Any other Rank first pushes that rank
        /// and every later one down by one.
        /// </summary>
        public int AddDevicePolicy(MobileDevicePolicy policy)
        {
            // Without a pretty name, the default-name check cannot run, so adding is refused
            // outright.
            if (_prettyNameForDefaultPolicy == null)
            {
                throw new Exception("Pretty name was not specified for default policy");
            }
            int[] allowableIDs = GetDevicePolicyIdentities(true);  //Special processing handled by code we're invoking.
            if (allowableIDs.Count() > 0)
            {
                ValidateDevicePolicyName(policy.Name);  //This is already done for any prior policies.
            }
            // The name and duplicate-type checks run before any rank is shifted, so a rejected
            // policy leaves the existing ranks unchanged.
            ValidateConfigurations((HashSet<object>)policy.ConfigurationIDs);  //Run this regardless.


            if (policy.Rank < 0)  //Indicates append to end of list.
            {
                if (allowableIDs.Count() == 1)  //Only default - user not aware index 0 already exists.
                {
                    // Example: when only the default exists, the new policy gets rank 0.
                    policy.Rank = 0;
                }
                else
                {
                    // The second-to-last ID is the highest-ranked user policy, because the default
                    // sorts last. Example: user ranks 0 and 1 plus the default give the new policy
                    // rank 2.
                    policy.Rank = GetDevicePolicyRanking(allowableIDs[allowableIDs.Count() - 2]) + 1;  //Get rank of lowest non-default policy and add 1.
                }
            }
            else  //Indicates rank was specified.
            {
                // Example: with ranks 0, 1, 2 and a new policy at rank 1, the policies at 1 and 2
                // move to 2 and 3, and the new one is inserted at 1. The default is never moved.
                ShiftPolicyRankStartingAt(policy.Rank, +1);  //We can now insert at the specified spot.
            }
            return AddDevicePolicyImpl(policy);
        }

        /// <summary>
        /// Replaces a policy's name, description and full configuration set while keeping its ID
        /// and rank. The default policy (rank int.MaxValue) keeps its stored name and only its
        /// description changes. Other policies need a pretty name to be set and must not take it as
        /// their name.
        /// </summary>
        public void OverwriteDevicePolicy(int identity, MobileDevicePolicy policy)
        {
            ValidateConfigurations((HashSet<object>)policy.ConfigurationIDs);

            int rank = GetDevicePolicyRanking(identity);
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                if (rank != int.MaxValue)
                {
                    if (_prettyNameForDefaultPolicy == null)
                    {
                        throw new Exception("Pretty name was not specified for default policy");
                    }
                    ValidateDevicePolicyName(policy.Name);
                    // Both branches set ConfigIDsSetXml to null and stamp LastModified with the
                    // current time. An unknown ID has already thrown in GetDevicePolicyRanking.
                    db.ExecuteNonQuery("UPDATE MobileDevicePolicySettings SET PolicyName = ?, ConfigIDsSetXml = null, PolicyDescription = ?, LastModified = ? WHERE MobileDevicePolicySettings_Idn = ?", policy.Name, policy.Description, DateTime.Now, identity);
                }
                else
                {
                    db.ExecuteNonQuery("UPDATE MobileDevicePolicySettings SET ConfigIDsSetXML = null, PolicyDescription = ?, LastModified = ? WHERE MobileDevicePolicySettings_Idn = ?", policy.Description, DateTime.Now, identity);
                }

                // All existing links are deleted before the new set is inserted, so an empty set
                // leaves the policy with no configurations.
                db.ExecuteNonQuery("DELETE FROM MobilePolicyConfigAssoc WHERE MobileDevicePolicySettings_Idn = ?", identity);
                string[] columns = new string[] { "MobileDevicePolicySettings_Idn", "MobileDeviceConfigSettings_Idn", "MobileDeviceGeneralPayload_ID" };
                foreach (object item in (HashSet<object>)policy.ConfigurationIDs)
                {
                    object[] values;
                    if (item is int)
                    {
                        values = new object[] { identity, (int)item, null };
                    }
                    else if (item is string)
                    {
                        values = new object[] { identity, null, (string)item };
                    }
                    else continue;

                    db.ExecuteInsert("MobilePolicyConfigAssoc", columns, values);
                }
            }
        }

        //We have two API calls for renaming.  One will adjust rank as a side-effect, this one
        //  does nothing but rename.
        public void RenamePolicy(int identity, String newName, String newDescription)
        {
            // The default policy is refused by its rank before any name check. Without a pretty
            // name, ValidateDevicePolicyName lets any name through. Rank and configurations are
            // left as they are.
            if (GetDevicePolicyRanking(identity) == int.MaxValue)
            {
                throw new Exception("Cannot change name of default policy");
            }
            ValidateDevicePolicyName(newName);
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                db.ExecuteNonQuery("UPDATE MobileDevicePolicySettings SET PolicyName = ?, PolicyDescription = ?, LastModified = ? WHERE MobileDevicePolicySettings_Idn = ?", newName, newDescription, DateTime.Now, identity);
            }
        }

        /// <summary>
        /// Exchanges the ranks of two user policies with two separate updates. Passing the same ID
        /// twice writes its rank back unchanged. Both IDs must exist, since GetDevicePolicyRanking
        /// throws otherwise.
        /// </summary>
        public void SwapRank(int firstId, int secondId)
        {
            int firstRank = GetDevicePolicyRanking(firstId);
            int secondRank = GetDevicePolicyRanking(secondId);

            if (firstRank == int.MaxValue || secondRank == int.MaxValue)
            {
                throw new Exception("Cannot adjust rank of default policy");
            }

            SetPolicyRank(secondId, firstRank);
            SetPolicyRank(firstId, secondRank);
        }

        /// <summary>
        /// The default sorts last in the rank-ordered list because its rank is int.MaxValue. This
        /// call also creates the default when no policy exists.
        /// </summary>
        public int GetDefaultPolicyID()
        {
            int[] IDs = GetDevicePolicyIdentities(true);
            return IDs[IDs.Count() - 1];
        }

        /// <summary>
        /// Adds shiftBy to the rank of every user policy whose rank is at least startAtRank. The
        /// IDs arrive in rank order, so the first match marks where shifting begins. The loop stops
        /// one short of the end to leave the default's int.MaxValue untouched, which also keeps a
        /// +1 shift from overflowing it. Example: ranks 0, 2, 3 and the default with (2, -1) become
        /// 0, 1, 2.
        /// </summary>
        private void ShiftPolicyRankStartingAt(int startAtRank, int shiftBy)
        {
            // A zero shift returns before any query runs.
            if (shiftBy == 0) { return; }

            int[] IDs = GetDevicePolicyIdentities(true);
            int tabOrderStart = -1;
            for (int i = 0; i < IDs.Count(); i++)
            {
                // Each rank is read with its own query, one per policy examined.
                int rank = GetDevicePolicyRanking(IDs[i]);
                if (rank >= startAtRank)
                {
                    tabOrderStart = i;
                    break;
                }
            }
            if (tabOrderStart == -1) { return; }  //Because default policy will always exist, this should never happen.  At the very least, it'll be setting itself.
            for (int i = tabOrderStart; i < IDs.Count() - 1; i++)
            {
                ShiftPolicyRank(IDs[i], shiftBy);
            }
        }

        /// <summary>
        /// Reads the current rank and writes the shifted value in two separate calls.
        /// </summary>
        private void ShiftPolicyRank(int identity, int shiftBy)
        {
            int rank = GetDevicePolicyRanking(identity);
            SetPolicyRank(identity, rank + shiftBy);
        }

        /// <summary>
        /// Writes the rank directly, with no range or uniqueness check. Callers are responsible for
        /// keeping ranks ordered.
        /// </summary>
        private void SetPolicyRank(int identity, int rank)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                db.ExecuteNonQuery("UPDATE MobileDevicePolicySettings SET PolicyRank = ? WHERE MobileDevicePolicySettings_Idn = ?", rank, identity);
            }
        }

        /// <summary>
        /// Returns the iOS profile settings joined to the given ID, falling back to the global row
        /// whose Name is null. When neither row exists, a default-constructed iOSSettings is
        /// returned, never null.
        /// </summary>
        public iOSSettings GetIOSSettings(int identity)
        {
            iOSSettings settings = new iOSSettings();
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                // The JOIN requires a MobilePolicyIOSAssoc row, so a settings row with no
                // association falls through to the global row.
                String cmd = @"SELECT * FROM MobileIOSSettings
								JOIN MobilePolicyIOSAssoc ON MobilePolicyIOSAssoc.MobileIOSSettings_Idn = MobileIOSSettings.MobileIOSSettings_Idn
								WHERE MobileIOSSettings.MobileIOSSettings_Idn = ?";
                DataRow row = db.ExecuteRow(cmd, identity);

                if (row == null)
                {
                    cmd = @"SELECT * FROM MobileIOSSettings WHERE MobileIOSSettings.Name IS NULL";
                    row = db.ExecuteRow(cmd);
                }

                if (row != null)
                {
                    DataRowHelper dataRow = new DataRowHelper(row);
                    // Column names differ from property names: SignProfile maps to DoSign,
                    // EncryptProfile to DoEncrypt, UserCanRemoveProfile to UserRemovable, and
                    // SignCertUUID and EncryptCertUUID to the certificate UUIDs.
                    settings = new iOSSettings()
                    {
                        DoEncrypt = dataRow.GetBool("EncryptProfile"),
                        DoSign = dataRow.GetBool("SignProfile"),
                        Password = dataRow.GetString("Password", null),
                        RequirePassword = dataRow.GetBool("RequirePassword"),
                        UserRemovable = dataRow.GetBool("UserCanRemoveProfile"),
                        Name = dataRow.GetString("Name", null),
                        RootCertUUID = dataRow.GetString("RootCertUUID", null),
                        SigningCertUUID = dataRow.GetString("SignCertUUID", null),
                        EncryptionCertUUID = dataRow.GetString("EncryptCertUUID", null)
                    };
                }
            }
            return settings;
        }

        /// <summary>
        /// Upserts settings by Name. A null or empty Name targets the global row (Name IS NULL),
        /// and any other name targets the row with that name. An ID above 0 is updated; otherwise a
        /// new row is inserted. Any exception is passed on to the caller, so a normal return means
        /// the write happened.
        /// </summary>
        public void UpdateIOSSettings(iOSSettings settings)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                try
                {
                    string cmd;
                    int id;
                    if (String.IsNullOrEmpty(settings.Name))  // global
                    {
                        cmd = "SELECT MobileIOSSettings_Idn FROM MobileIOSSettings WHERE Name IS NULL";
                        // Convert.ToInt32 maps a null scalar to 0, which selects the insert branch
                        // below.
                        id = Convert.ToInt32(db.ExecuteScalar(cmd));
                    }
                    else
                    {
                        cmd = "SELECT MobileIOSSettings_Idn FROM MobileIOSSettings WHERE Name = ?";
                        id = Convert.ToInt32(db.ExecuteScalar(cmd, settings.Name));
                    }

                    if (id > 0)
                    {
                        cmd = @"UPDATE MobileIOSSettings SET SignProfile = ?, EncryptProfile = ?,
																UserCanRemoveProfile = ?, RequirePassword = ?, [Password] = ?,
																RootCertUUID = ?, SignCertUUID = ?, EncryptCertUUID = ?
																WHERE MobileIOSSettings_Idn = ?";
                        // Parameters are positional, so their order must match the placeholders.
                        // The row's Name is not updated.
                        db.ExecuteNonQuery(cmd, settings.DoSign, settings.DoEncrypt, settings.UserRemovable, settings.RequirePassword, settings.Password,
                                           settings.RootCertUUID, settings.SigningCertUUID, settings.EncryptionCertUUID, id);
                    }
                    else
                    {
                        cmd = @"INSERT INTO MobileIOSSettings (Name, SignProfile, EncryptProfile, UserCanRemoveProfile, RequirePassword, [Password],
																 RootCertUUID, SignCertUUID, EncryptCertUUID)
														   VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)";
                        db.ExecuteNonQuery(cmd, settings.Name, settings.DoSign, settings.DoEncrypt, settings.UserRemovable, settings.RequirePassword, settings.Password,
                                           settings.RootCertUUID, settings.SigningCertUUID, settings.EncryptionCertUUID);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Loads the enrollment settings for an ID, or the first row of the table when the ID is 0
        /// or less or not found. It then fills in the crypto credential payload and the linked
        /// payloads. With no enrollment row at all, a default-constructed object is returned.
        /// </summary>
        public iOSEnrollmentSettings GetIOSEnrollmentSettings(int identity)
        {
            iOSEnrollmentSettings settings = new iOSEnrollmentSettings();
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow row = null;
                string cmd;
                if (identity > 0)
                {
                    cmd = "SELECT * FROM MobileIOSEnrollment WHERE MobileIOSEnrollment_Idn = ?";
                    row = db.ExecuteRow(cmd, identity);
                }

                if (row == null)
                {
                    cmd = @"SELECT * FROM MobileIOSEnrollment";
                    try
                    {
                        // Rows[0] throws on an empty table; the catch leaves row null, so the
                        // default object is returned.
                        row = db.ExecuteDataTable(cmd, null).Rows[0]; //we want the one and only global entry, use it
                    }
                    catch
                    {}
                }

                if (row != null)
                {
                    DataRowHelper dataRow = new DataRowHelper(row);
                    settings = new iOSEnrollmentSettings()
                    {
                        ID = dataRow.GetInt("MobileIOSEnrollment_Idn", 0),
                        Name = dataRow.GetString("Name", null),
                        Description = dataRow.GetString("Description", null),
                        Organization = dataRow.GetString("Organization", null),
                        PushCertSubject = dataRow.GetString("PushCertSubject", null),
                        UseDevAPNS = dataRow.GetBool("UseDevAPNS"),
                        CryptoCredentialUUID = dataRow.GetString("CryptoCredentialUUID", null),
                        Payloads = new List<GeneralDeviceConfigInfo>()  //fills in below
                    };

                    // The credential payload is attached only when its row exists. A missing one
                    // clears CryptoCredentialUUID on the returned object but not in the database,
                    // which CheckupOnSelmelin handles.
                    if (!String.IsNullOrEmpty(settings.CryptoCredentialUUID))
                    {
                        cmd = "SELECT * FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?";
                        row = db.ExecuteRow(cmd, settings.CryptoCredentialUUID);
                        if (row != null)
                        {
                            dataRow = new DataRowHelper(row);
                            settings.CryptoCredentialPayload = new GeneralDeviceConfigInfo()
                            {
                                PayloadUUID = dataRow.GetString("PayloadUUID", null),
                                PayloadDisplayName = dataRow.GetString("PayloadDisplayName", null),
                                PayloadDescription = dataRow.GetString("PayloadDescription", null),
                                PayloadIdentifier = dataRow.GetString("PayloadIdentifier", null),
                                PayloadOrganization = dataRow.GetString("PayloadOrganization", null),
                                PayloadType = dataRow.GetString("PayloadType", null),
                                PayloadVersion = dataRow.GetInt("PayloadVersion", 0),
                                PayloadBlob = dataRow.GetString("PayloadBlob", null),
                                ModifiedDateTime = dataRow.GetDateTime("ModifiedDateTime"),
                            };
                        }
                        else
                            settings.CryptoCredentialUUID = null;
                    }

                    var payloadUUIDs = GetEnrollmentPayloads(settings.ID);
                    foreach (var uuid in payloadUUIDs)
                    {
                        GeneralDeviceConfigInfo payload = GetGeneralPayload(uuid);
                        // GetGeneralPayload returns an empty object for a UUID with no payload
                        // row. Results whose PayloadUUID is null or empty are skipped instead of
                        // being added blank.
                        if (!String.IsNullOrEmpty(payload.PayloadUUID))
                        {
                            settings.Payloads.Add(payload);
                        }
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Upserts the enrollment row. ID 0 targets whichever row the unfiltered query returns
        /// first, and any other ID targets that row if it still exists. When no row matches, a new
        /// one is inserted. Exceptions are passed on to the caller, as in UpdateIOSSettings.
        /// </summary>
        public void UpdateIOSEnrollmentSettings(iOSEnrollmentSettings settings)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                try
                {
                    string cmd;
                    int id;
                    if (settings.ID == 0)  // global
                    {
                        cmd = "SELECT MobileIOSEnrollment_Idn FROM MobileIOSEnrollment";
                        id = Convert.ToInt32(db.ExecuteScalar(cmd));
                    }
                    else
                    {
                        cmd = "SELECT MobileIOSEnrollment_Idn FROM MobileIOSEnrollment WHERE MobileIOSEnrollment_Idn = ?";
                        id = Convert.ToInt32(db.ExecuteScalar(cmd, settings.ID));
                    }

                    if (id > 0)
                    {
                        cmd = @"UPDATE MobileIOSEnrollment SET Name = ?, Description = ?, Organization = ?, PushCertSubject = ?, UseDevAPNS = ?, CryptoCredentialUUID = ?
									WHERE MobileIOSEnrollment_Idn = ?";
                        // Every column is overwritten, so callers must pass the complete settings,
                        // not just the fields they changed.
                        db.ExecuteNonQuery(cmd, settings.Name, settings.Description, settings.Organization, settings.PushCertSubject, settings.UseDevAPNS,
                                           settings.CryptoCredentialUUID, id);
                    }
                    else
                    {
                        cmd = @"INSERT INTO MobileIOSEnrollment (Name, Description, Organization, PushCertSubject, UseDevAPNS, CryptoCredentialUUID) VALUES (?, ?, ?, ?, ?, ?)";
                        db.ExecuteNonQuery(cmd, settings.Name, settings.Description, settings.Organization, settings.PushCertSubject, settings.UseDevAPNS,
                                           settings.CryptoCredentialUUID);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the payloads of the iOS certificate types matching the requested kind, ordered
        /// by display name. None returns an empty list without querying.
        /// </summary>
        public List<GeneralDeviceConfigInfo> GetCertificatePayloads(CertificatePayloadTypes.PayloadType type)
        {
            List<GeneralDeviceConfigInfo> payloads = new List<GeneralDeviceConfigInfo>();
            if (!type.Equals(CertificatePayloadTypes.PayloadType.NONE))
            {
                string cmd = @"SELECT * FROM O_MobileProfileConfigItem WHERE ";
                List<string> typeValues= new List<string>();

                // Each branch appends as many placeholders as values it adds, and the values are
                // passed in that order. Adding a new type means extending both together.
                if (type.Equals(CertificatePayloadTypes.PayloadType.ROOT))
                {
                    cmd += "PayloadType = ?";
                    typeValues.Add("com.apple.security.root");
                }
                else if (type.Equals(CertificatePayloadTypes.PayloadType.PKCS1))
                {
                    cmd += "PayloadType = ?";
                    typeValues.Add("com.apple.security.pkcs1");
                }
                else if (type.Equals(CertificatePayloadTypes.PayloadType.PKCS12))
                {
                    cmd += "PayloadType = ?";
                    typeValues.Add("com.apple.security.pkcs12");
                }
                else if (type.Equals(CertificatePayloadTypes.PayloadType.SCEP))
                {
                    cmd += "PayloadType = ?";
                    typeValues.Add("com.apple.security.scep");
                }
                else if (type.Equals(CertificatePayloadTypes.PayloadType.ENROLLMENT))
                {
                    // ENROLLMENT covers the SCEP and PKCS#12 types. ALL
                    // covers those plus the root and PKCS#1 types.
                    cmd += "PayloadType = ? OR PayloadType = ?";
                    typeValues.Add("com.apple.security.scep");
                    typeValues.Add("com.apple.security.pkcs12");
                }
                else if (type.Equals(CertificatePayloadTypes.PayloadType.ALL))
                {
                    cmd += "PayloadType = ? OR PayloadType = ? OR PayloadType = ? OR PayloadType = ?";
                    typeValues.Add("com.apple.security.root");
                    typeValues.Add("com.apple.security.scep");
                    typeValues.Add("com.apple.security.pkcs1");
                    typeValues.Add("com.apple.security.pkcs12");
                }


                cmd += " ORDER BY PayloadDisplayName";


                using (IDatabase db = DBProvider.GetDatabaseInstance())
                {
                    try
                    {
                        // Exceptions are caught, so a failed query yields an empty list and a
                        // failure while mapping rows yields the rows read so far.
                        DataTable dt = db.ExecuteDataTable(cmd, typeValues.ToArray());
                        foreach (DataRow row in dt.Rows)
                        {
                            DataRowHelper rowData = new DataRowHelper(row);
                            payloads.Add(new GeneralDeviceConfigInfo()
                            {
                                PayloadUUID = rowData.GetString("PayloadUUID", null),
                                PayloadIdentifier = rowData.GetString("PayloadIdentifier", null),
                                PayloadType = rowData.GetString("PayloadType", null),
                                PayloadDisplayName = rowData.GetString("PayloadDisplayName", null),
                                PayloadDescription = rowData.GetString("PayloadDescription", null),
                                PayloadOrganization = rowData.GetString("PayloadOrganization", null),
                                PayloadVersion = rowData.GetInt("PayloadVersion", 0),
                                ModifiedDateTime = rowData.GetDateTime("ModifiedDateTime"),
                                PayloadBlob = rowData.GetString("PayloadBlob", null)
                            });
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return payloads;
        }
        /// <summary>
        /// Lists every payload whose type starts with com.apple, ordered by display name. When
        /// filtered is true, the profile provisioning type is left out. Errors yield an empty or
        /// partial list.
        /// </summary>
        public List<GeneralDeviceConfigInfo> GetiOSPayloads(bool filtered)
        {
            List<GeneralDeviceConfigInfo> payloads = new List<GeneralDeviceConfigInfo>();

            string cmd = @"SELECT * FROM O_MobileProfileConfigItem WHERE PayloadType LIKE 'com.apple%'";
            if (filtered)
            {
                // NOT LIKE with no wildcard excludes only that exact type string.
                cmd += " AND PayloadType NOT LIKE 'com.apple.profile.provision'";
            }
            cmd += " ORDER BY PayloadDisplayName";

            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                try
                {
                    DataTable dt = db.ExecuteDataTable(cmd);
                    foreach (DataRow row in dt.Rows)
                    {
                        DataRowHelper rowData = new DataRowHelper(row);
                        payloads.Add(new GeneralDeviceConfigInfo()
                        {
                            PayloadUUID = rowData.GetString("PayloadUUID", null),
                            PayloadIdentifier = rowData.GetString("PayloadIdentifier", null),
                            PayloadType = rowData.GetString("PayloadType", null),
                            PayloadDisplayName = rowData.GetString("PayloadDisplayName", null),
                            PayloadDescription = rowData.GetString("PayloadDescription", null),
                            PayloadOrganization = rowData.GetString("PayloadOrganization", null),
                            PayloadVersion = rowData.GetInt("PayloadVersion", 0),
                            ModifiedDateTime = rowData.GetDateTime("ModifiedDateTime"),
                            PayloadBlob = rowData.GetString("PayloadBlob", null)
                        });
                    }
                }
                catch
                {
                }
            }
            return payloads;
        }

        /// <summary>
        /// Returns the payload UUIDs linked to an enrollment ID. Errors yield an empty or partial
        /// list, and a null UUID column adds a null entry.
        /// </summary>
        public List<String> GetEnrollmentPayloads(int identity)
        {
            List<String> payloads = new List<String>();
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                try
                {
                    string cmd = "SELECT * FROM MobileEnrollConfigAssoc WHERE MobileIOSEnrollment_Idn = ?";
                    DataTable dt = db.ExecuteDataTable(cmd, identity);
                    foreach (DataRow row in dt.Rows)
                    {
                        DataRowHelper rowData = new DataRowHelper(row);
                        payloads.Add(rowData.GetString("MobileDeviceGeneralPayload_ID", null));
                    }
                }
                catch
                {
                }
            }
            return payloads;
        }
        /// <summary>
        /// Replaces all payload links of the global enrollment row with the given UUIDs. Existing
        /// links are deleted first, then one row is inserted per UUID. Exceptions are not caught
        /// here.
        /// </summary>
        public void UpdateEnrollmentPayloads(List<String> payloads)
        {
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                string cmd;

                cmd = "SELECT MobileIOSEnrollment_Idn FROM MobileIOSEnrollment";
                // The first ID from the unfiltered query is treated as the global enrollment,
                // matching the fallback in GetIOSEnrollmentSettings.
                int global = Convert.ToInt32(db.ExecuteScalar(cmd));

                cmd = "DELETE FROM MobileEnrollConfigAssoc WHERE MobileIOSEnrollment_Idn = ?";
                db.ExecuteNonQuery(cmd, global);

                foreach (var uuid in payloads)
                {
                    string[] cols = new string[] { "MobileIOSEnrollment_Idn", "MobileDeviceGeneralPayload_ID"};
                    object[] vals = new object[] { global, uuid};
                    db.ExecuteInsert("MobileEnrollConfigAssoc", cols, vals);
                }
            }
        }

        /// <summary>
        /// Returns the payload with the given UUID, or a fresh GeneralDeviceConfigInfo (never null)
        /// when no row matches. GetIOSEnrollmentSettings tells the two apart by checking
        /// PayloadUUID.
        /// </summary>
        public GeneralDeviceConfigInfo GetGeneralPayload(string payloadIdentity)
        {
            GeneralDeviceConfigInfo info = new GeneralDeviceConfigInfo();
            using (IDatabase db = DBProvider.GetDatabaseInstance())
            {
                DataRow row = db.ExecuteRow("SELECT * FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", payloadIdentity);
                if (row != null)
                {
                    DataRowHelper dataRow = new DataRowHelper(row);
                    info = new GeneralDeviceConfigInfo()
                    {
                        PayloadUUID = dataRow.GetString("PayloadUUID", null),
                        PayloadIdentifier = dataRow.GetString("PayloadIdentifier", null),
                        PayloadDisplayName = dataRow.GetString("PayloadDisplayName", null),
                        PayloadDescription = dataRow.GetString("PayloadDescription", null),
                        PayloadOrganization = dataRow.GetString("PayloadOrganization", null),
                        PayloadType = dataRow.GetString("PayloadType", null),
                        PayloadVersion = dataRow.GetInt("PayloadVersion", 0),
                        PayloadBlob = dataRow.GetString("PayloadBlob", null),
                        ModifiedDateTime = dataRow.GetDateTime("ModifiedDateTime")
                    };
                }
            }
            return info;
        }
    }
}
