/*
 * Contract for finding which device policy applies to a directory entry and which configurations
 * that policy carries. One lookup goes from a distinguished name to a policy id and the place it
 * was inherited from. Another goes from a policy id to its ConfigData list, filtered by target
 * device. The name-based GetConfigurations combines the two and also returns the policy's display
 * name. Overloads that take a domain, user name and password carry directory credentials for the
 * lookup, and the device-keyed methods return the profiles or profile ids for one device id.
 */
using System.Collections.Generic;
using System.Linq;
using Mobile.Public;
using Mobile.Public.Profiles;

namespace Mobile.Business
{
    /// <summary>
    /// The GetConfigurations and LookupPolicy overloads come in pairs that differ only by the
    /// leading domain, adUserName and adPassword strings. The bool-returning lookups report through
    /// their result whether a policy was found. Because C# assigns out parameters in every case,
    /// callers should rely on that result and not on the out values alone.
    /// </summary>
    public interface IUserPolicyLookup
    {
        /// <summary>.
        /// Given a device and an AUUser DN acquire the one policy settings that applies for a targeted device.
        /// </summary>
        ///
        /// The device policy to be returned is the one 
        /// that is applicable to the user (the 'AllUsers' policy - policyId 1 - is used if none are 
        /// explicitly assigned to the user, either directly or by inheritance). 
        /// </summary>
        /// <param name="distinguishedName">The AD DistinguishedName of an ADEntry of user or otherwise.</param>
        /// <param name="policyName">The pretty name of the policy.</param>
        /// <param name="configsAndTypes">A List of ConfigData objects, one for each config assigned to the policy returned.</param>
        /// <param name="securityProvider">The current SecurityProvider of the Application.</param>
        /// <returns>Whether a policy was found for the user.</returns>
        /// 
        bool GetConfigurations(string distinguishedName, out string policyName, out List<ConfigData> configsAndTypes, ISecurityProvider securityProvider, Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter);

        /// <summary>.
        /// Given a device and an AUUser DN acquire the one policy settings that applies for a targeted device.
        /// </summary>
        /// All users have a single "ActualUserPolicy" assigned to them in the other tables assuring that the
        /// user gets all the settings assigned to that group. 
        ///
        /// The device policy to be returned is the one 
        /// that is applicable to the user (the 'AllUsers' policy - policyId 1 - is used if none are 
        /// explicitly assigned to the user, either directly or by inheritance). 
        /// </summary>
        /// <param name="distinguishedName">The AD DistinguishedName of an ADEntry of user or otherwise.</param>
        /// <param name="policyName">The pretty name of the policy.</param>
        /// <param name="configurationData">A List of ConfigData objects, one for each config assigned to the policy returned.</param>
        /// <param name="securityProvider">The current SecurityProvider of the Application.</param>
        /// <returns>Whether a policy was found for the user.</returns>

        bool GetConfigurations(string domain, string adUserName, string adPassword, string distinguishedName, out string policyName, out List<ConfigData> configurationData, ISecurityProvider securityProvider, Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter);

        
        /// <summary>.
        /// Given an AUUser DN acquire the one policyId that applies and a well as whether or not it was inherited.
        /// Does not return Configuration data.
        /// </summary>
        /// All users have a single "ActualUserPolicy" assigned to them in the other tables assuring that the
        /// user gets all the settings assigned to that group. 
        ///
        /// The device policy to be returned is the one 
        /// that is applicable to the user (the 'AllUsers' policy - policyId 1 - is used if none are 
        /// explicitly assigned to the user, either directly or by inheritance). 
        /// </summary>
        /// <param name="distinguishedName">The AD DistinguishedName of an ADEntry of user or otherwise.</param>
        /// <param name="policyID">The id of the policy that applies.</param>
        /// <param name="inheritedFrom">Where the policy was inherited from.</param>
        /// <returns>Whether a policy was found for the user.</returns>
        bool LookupPolicy(string distinguishedName, out int policyID, out string inheritedFrom);

        /// <summary>.
        /// Given an AUUser DN acquire the one policyId that applies and a well as whether or not it was inherited.
        /// Does not return Configuration data.
        /// </summary>
        /// All users have a single "ActualUserPolicy" assigned to them in the other tables assuring that the
        /// user gets all the settings assigned to that group. 
        ///
        /// The device policy to be returned is the one 
        /// that is applicable to the user (the 'AllUsers' policy - policyId 1 - is used if none are 
        /// explicitly assigned to the user, either directly or by inheritance). 
        /// </summary>
        /// <param name="distinguishedName">The AD DistinguishedName of an ADEntry of user or otherwise.</param>
        /// <param name="policyID">The id of the policy that applies.</param>
        /// <param name="inheritedFrom">Where the policy was inherited from.</param>
        /// <returns>Whether a policy was found for the user.</returns>
        bool LookupPolicy(string domain, string adUserName, string adPassword, string distinguishedName, out int policyID, out string inheritedFrom);
        

        /// <summary>
        /// Returns a map from distinguished name to policy id, which can be fetched once and passed
        /// to the LookupPolicy overload that takes a map.
        /// </summary>
        Dictionary<string, int> GetDistinguishedNameToPolicyMap();

        /// <summary>
        /// Performs the same lookup as the other credentialed LookupPolicy overload but takes a map
        /// already built by GetDistinguishedNameToPolicyMap. This lets callers resolving many
        /// entries build the map once and reuse it.
        /// </summary>
        bool LookupPolicy(string domain, string adUserName, string adPassword, string distinguishedName, Dictionary<string, int> distinguishedNameToPolicyMap, out int policyID, out string inheritedFrom);

        /// <summary>
        /// Looks up by device id instead of by user, and returns the profile objects.
        /// </summary>
        GeneralDeviceProfiles LookupPoliciesByDevice(string deviceID);

        /// <summary>
        /// Performs the same device-keyed lookup as LookupPoliciesByDevice but returns only the
        /// profile ids.
        /// </summary>
        GeneralDeviceProfileIDs LookupPolicyIDsByDevice(string deviceID);

        /// <summary>
        /// Reads the iOS enrollment settings for one enrollment identity number.
        /// </summary>
        iOSEnrollmentSettings GetEnrollmentProfileSettings(int enrollmentIdentity);

        /// <summary>.
        /// Given a policy id acquire the configurations that apply for a targeted device.
        /// </summary>
        /// <param name="policyID">The id of the policy.</param>
        /// <param name="securityProvider">The current SecurityProvider of the Application.</param>
        /// <returns>A List of ConfigData objects, one for each config assigned to the policy.</returns>
        List<ConfigData> GetConfigurations(int policyID, ISecurityProvider securityProvider, Mobile.Public.Configurations.DeviceConfigInfo.PayloadSource.TargetDevice targetDeviceFilter);

    }
}
