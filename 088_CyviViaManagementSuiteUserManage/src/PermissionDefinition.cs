/*
 * Stores and reads permission definitions through PermissionDefinitionAdapter, and keeps their
 * groups, right links and licence filtering consistent. Each static method builds a fresh adapter
 * around a container and lets it do the database work. The only shared state is two static licence
 * caches used by all callers. Adding a definition first finds or creates its group by name, then
 * inserts or updates by Id, then links any rights not yet linked. GetAllWithGroups loads
 * definitions in name order, fills in group and rights, and then filters by licensed feature and
 * after that by licence restriction.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
	/// <summary>
	/// All operations are static; the protected constructor only stores a container in _obj and can
	/// be reached only from subclasses.
	/// </summary>
	public class PermissionDefinition
	{
		Common.Containers.PermissionDefinition _obj;

		protected PermissionDefinition(Common.Containers.PermissionDefinition obj)
		{
			_obj = obj;
		}
        
        /// <summary>
        /// Plain insert: unlike the three-argument overload, it neither resolves a group nor checks
        /// whether a definition with the same Id already exists.
        /// </summary>
        public static Common.Containers.PermissionDefinition Add(Common.Containers.PermissionDefinition obj)
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(obj);
            return adapter.Add<Common.Containers.PermissionDefinition>();
        }
        
        /// <summary>
        /// Order matters: the in-use check runs first, so nothing is removed while roles still hold
        /// permissions, and the right links go before the definition row, so no link is left
        /// pointing at a deleted Idn.
        /// </summary>
        public static void Delete(Common.Containers.PermissionDefinition obj)
        {
            List<Common.Containers.Permission> permissions = Permission.GetByDefinition(obj.Idn);
            // Any permission that refers to this Idn blocks the delete, and the UMException leaves
            // the definition and its right links untouched.
            if (permissions.Count > 0)
            {
                throw new UMException("Can not delete the definition: The definition is in use by one or more roles");
            }

            List<Common.Containers.PermissionDefinitionRight> permissionDefinitionRights = PermissionDefinitionRight.GetByDefinition(obj);
            foreach (Common.Containers.PermissionDefinitionRight permissionDefinitionRight in permissionDefinitionRights)
            {
                PermissionDefinitionRight.Delete(permissionDefinitionRight);
            }

            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(obj);
            adapter.Delete<Common.Containers.PermissionDefinition>(obj.Idn);
        }
        
        /// <summary>
        /// The lookup key passed to the adapter is obj.Idn.
        /// </summary>
        public static Common.Containers.PermissionDefinition Get(Common.Containers.PermissionDefinition obj)
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(obj);
            return adapter.Get<Common.Containers.PermissionDefinition>(obj.Idn);
        }
        
        public static List<Common.Containers.PermissionDefinition> GetAll()
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(new Common.Containers.PermissionDefinition());
            return adapter.GetAll<Common.Containers.PermissionDefinition>();
        }
        
        public static List<Common.Containers.PermissionDefinition> GetAllOrderByName()
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(new Common.Containers.PermissionDefinition());
            // Ordering is handed to the adapter by the column name "NAME".
            return adapter.GetAllOrderBy<Common.Containers.PermissionDefinition>("NAME");
        }
        
        /// <summary>
        /// The row updated is chosen by idn, not by obj.Idn, so the two can differ.
        /// </summary>
        public static void Update(int idn, Common.Containers.PermissionDefinition obj)
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(obj);
            adapter.Update<Common.Containers.PermissionDefinition>(idn);
        }

        /// <summary>
        /// Each definition gets its own group and rights lookups before licence filtering runs, and
        /// the filters can drop entries but keep the name order.
        /// </summary>
        public static List<Common.Containers.PermissionDefinition> GetAllWithGroups()
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(new Common.Containers.PermissionDefinition());
            List<Common.Containers.PermissionDefinition> allPermWithGroup = new List<Common.Containers.PermissionDefinition>();
            foreach (Common.Containers.PermissionDefinition permEntry in GetAllOrderByName())
            {
                // Group and AvailableRights are written onto the returned containers themselves.
                permEntry.Group = PermissionGroup.GetByPermissionDefinition(permEntry);
                permEntry.AvailableRights = GetRights(permEntry);
                allPermWithGroup.Add(permEntry);
            }

            allPermWithGroup = FilterByLicense(allPermWithGroup);
            return allPermWithGroup;
        }
        
        public static Common.Containers.PermissionDefinition Add(Common.Containers.PermissionDefinition obj, Common.Containers.PermissionGroup grp)
        {
            return Add(obj, grp, null);
        }
        
        /// <summary>
        /// Upserts a definition, for example: with grp.Name "Reports" stored under Idn 7 and obj.Id
        /// 12 not yet stored, obj gets PermissionGroupIdn 7 and is inserted, and each given right
        /// not yet linked gets a new PermissionDefinitionRight row.
        /// </summary>
        public static Common.Containers.PermissionDefinition Add(Common.Containers.PermissionDefinition obj, Common.Containers.PermissionGroup grp, List<Common.Containers.LDRight> rights)
        {
            // An empty group name skips group handling and leaves obj.PermissionGroupIdn as the
            // caller set it; grp and grp.Name must be non-null, since Length is read.
            if (grp.Name.Length > 0)
            {
                Common.Containers.PermissionGroup grpAlreadyExists = PermissionGroup.GetByName(grp.Name);
                // A missing group, or one with a non-positive Idn, counts as absent and is added;
                // otherwise the stored group and its Idn are reused.
                if (grpAlreadyExists == null || grpAlreadyExists.Idn <= 0)
                {
                    grp = PermissionGroup.Add(grp);
                }
                else
                {
                    grp = grpAlreadyExists;
                }
                obj.PermissionGroupIdn = grp.Idn;
            }

            //Check if permission id already exists
            Common.Containers.PermissionDefinition pdAlreadyExists = PermissionDefinition.GetByID(obj.Id);
            // Existence is keyed on the caller-facing Id, not the database Idn, and a found row
            // with Idn <= 0 counts as absent.
            if (pdAlreadyExists == null || pdAlreadyExists.Idn <= 0)
            {
                PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(obj);
                obj = adapter.Add<Common.Containers.PermissionDefinition>();
            }
            //Already present: update the existing definition instead
            else
            {
                // Copying the stored Idn onto obj makes the update hit the existing row and gives
                // the rights loop the Idn to link to.
                obj.Idn = pdAlreadyExists.Idn;
                PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(obj);
                adapter.Update<Common.Containers.PermissionDefinition>(obj.Idn);
            }

            // Null or empty rights leave existing links as they are; this method only adds links
            // and never removes them.
            if (rights != null && rights.Count > 0)
            {
                foreach (Common.Containers.LDRight r in rights)
                {
                    // Each incoming right is resolved by its Id to the stored LDRight, so that the
                    // stored Idn is used in the link.
                    Common.Containers.LDRight rightDef = LDRight.GetByRightID(r.Id);
                    Common.Containers.PermissionDefinitionRight pdr = PermissionDefinitionRight.GetByDefinitionAndRight(obj, rightDef);
                    // Only a missing link is added, so repeating the call with the same rights
                    // creates no duplicate links.
                    if (pdr == null)
                    {
                        pdr = new Common.Containers.PermissionDefinitionRight();
                        pdr.LDRightIdn = rightDef.Idn;
                        pdr.PermissionDefinitionIdn = obj.Idn;

                        PermissionDefinitionRight.Add(pdr);
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Pull PD by name
        /// </summary>
        /// <param name="name">Name of the permissionDefinition</param>
        /// <returns>PermissionDefinition if it exists</returns>
        public static Common.Containers.PermissionDefinition GetByName(string name)
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(new Common.Containers.PermissionDefinition());
            return adapter.GetByName(name);
        }

        /// <summary>
        /// Pulls PD by the ID that it is given
        /// </summary>
        /// <param name="id">Given Id for the permission</param>
        /// <returns></returns>
        public static Common.Containers.PermissionDefinition GetByID(int id)
        {
            PermissionDefinitionAdapter adapter = new PermissionDefinitionAdapter(new Common.Containers.PermissionDefinition());
            return adapter.GetByID(id);
        }

        /// <summary>
        /// Get rights associated with the permission definition
        /// </summary>
        /// <param name="def"></param>
        /// <returns></returns>
        public static List<Common.Containers.LDRight> GetRights(Common.Containers.PermissionDefinition def)
        {
            // Follows each link row to its LDRight by Idn; links whose right does not resolve
            // (null, or Idn <= 0) are skipped rather than causing a failure.
            List<Common.Containers.LDRight> rights = new List<Common.Containers.LDRight>();
            foreach (Common.Containers.PermissionDefinitionRight pdr in PermissionDefinitionRight.GetByDefinition(def))
            {
                Common.Containers.LDRight r = LDRight.GetByIdn(pdr.LDRightIdn);
                if (r != null && r.Idn > 0)
                {
                    rights.Add(r);
                }
            }
            return rights;
        }

        /// <summary>
        /// Convenience method that allows you to pass in permissionDefinitionIdn for deleting
        /// </summary>
        /// <param name="permissionDefinitionIdn">Idn of permission definition to delete</param>
        public static void Delete(int permissionDefinitionIdn)
        {
            // Fetching the row first turns an unknown Idn into a UMException before any delete
            // step is attempted.
            CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition pd = new CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition();
            pd.Idn = permissionDefinitionIdn;
            pd = CyviVia.ManagementSuite.UserManagement.Business.PermissionDefinition.Get(pd);
            if (pd == null)
            {
                throw new CyviVia.ManagementSuite.UserManagement.Common.UMException("Failed to get permission definition from idn " + permissionDefinitionIdn);
            }

            Delete(pd);
        }

        #region License Filtering Functions
        /// <summary>
        /// Locally cached dictionary of whether a licensed feature is enabled.
        /// </summary>
		/// <remarks>Additions to this dictionary are made under a lock.</remarks>
        private static Dictionary<string, bool> licenseFeatureCache = new Dictionary<string, bool>();
        
        /// <summary>
		/// Returns true if license with specified name.
		/// </summary>
        private static bool IsLicenseAuthorized(string feature)
        {
			// Each feature name is asked of the licence manager once; later calls answer from the
			// cache, which this class never clears, so licence changes are not seen while the
			// process runs.
			lock (licenseFeatureCache)
            {
				if (licenseFeatureCache == null)
				{
					licenseFeatureCache = new Dictionary<string, bool>();
				}
				// Lookup and insert share one lock, so two threads asking about a new feature do
				// not both Add it and hit a duplicate-key exception.
				if (!licenseFeatureCache.ContainsKey(feature))
				{
					licenseFeatureCache.Add(feature, LicenseFactory.GetLicenseManagerInstance().IsLicenseAuthorized(feature));
				}
			}
            return licenseFeatureCache[feature];
        }
        
        
        /// <summary>
        /// Filter the permission definitions by licensed feature.
        /// </summary>
        private static List<Common.Containers.PermissionDefinition> FilterByLicenseFeature(List<Common.Containers.PermissionDefinition> defs)
        {
            // A definition stays if it has no licensed-feature links, or if at least one linked
            // feature is authorised; with links to A (restricted) and B (authorised) it stays, and
            // with a link only to A it is dropped.
            List<Common.Containers.PermissionDefinition> filteredList = new List<Common.Containers.PermissionDefinition>();
            foreach (Common.Containers.PermissionDefinition def in defs)
            {
                List<Common.Containers.RequiredLicensedFeature> linkedFeatures = RequiredLicensedFeature.GetByPermissionDef(def);

                //Restricted permission definitions are hidden so that the
                //activity of features being hidden/restricted is not available.
                //
                //If no feature mapping is defined, then it is available anytime.
                if (linkedFeatures == null || linkedFeatures.Count == 0)
                {
                    filteredList.Add(def);
                }
                else
                {
                    foreach (Common.Containers.RequiredLicensedFeature rlf in linkedFeatures)
                    {
                        Common.Containers.LicensedFeature licensedFeature = new Common.Containers.LicensedFeature();
                        licensedFeature.Idn = rlf.LicensedFeatureIdn;
                        // The link holds only LicensedFeatureIdn, so the feature row is loaded to
                        // get the Name that the licence manager is queried with.
                        licensedFeature =  LicensedFeature.Get(licensedFeature);
                        if (IsLicenseAuthorized(licensedFeature.Name))
                        {
                            RollingLog.LogDebug("Feature " + licensedFeature.Name + " is authorized by license");
                            filteredList.Add(def);
                            //One enabled feature is enough, so we leave the for loop.
                            break;
                        }
                        else
                        {
                            RollingLog.LogDebug("Feature " + licensedFeature.Name + " is restricted by license");
                        }
                    }
                }
            }

            return filteredList;
        }

        /// <summary>
        /// Holds the licence manager's Restrictions string after the first read; while it is null
        /// (not yet read, or the manager returned null) each call asks again, but an empty string
        /// is cached.
        /// </summary>
        private static string licenseRestrictionsCache = null;
        public static string GetLicenseRestrictions()
        {
			ILicenseManager ilm = LicenseFactory.GetLicenseManagerInstance();
            if (licenseRestrictionsCache == null)
            {
                licenseRestrictionsCache = ilm.Restrictions;
                if (!string.IsNullOrEmpty(licenseRestrictionsCache))
                {
                    RollingLog.LogDebug("License Restrictions in effect: " + licenseRestrictionsCache);
                }
            }
            if (!string.IsNullOrEmpty(licenseRestrictionsCache))
            {
                RollingLog.LogDebug("License Restrictions in effect: " + licenseRestrictionsCache);
            }
            else
            {
                RollingLog.LogDebug("No License Restrictions in effect");
            }
            return licenseRestrictionsCache;
        }

        /// <summary>
        /// Filter the permission definitions by license restriction.
        /// </summary>
        /// <param name="defs">All PermissionDefinitions in UM DB.</param>
        /// <returns>PermissionDefinitions filtered by license feature restriction.</returns>
        private static List<Common.Containers.PermissionDefinition> FilterByLicenseRestriction(List<Common.Containers.PermissionDefinition> defs)
        {
            // No restriction name, or a name with no stored Licenserestriction row, means no
            // filtering, and the input list itself is returned rather than a copy.
            if (string.IsNullOrEmpty(GetLicenseRestrictions()))
            {
                return defs;
            }

            List<Common.Containers.PermissionDefinition> filteredList = new List<Common.Containers.PermissionDefinition>();

            Common.Containers.Licenserestriction licenseRestriction = Licenserestriction.GetByName(GetLicenseRestrictions());
            if (licenseRestriction == null)
            {
                return defs;
            }

            // Every definition Idn listed against the active restriction is removed; with entries
            // for Idns 3 and 9, definitions 3 and 9 are dropped and the rest keep their order.
            List<Common.Containers.Requiredlicrestriction> requiredLicRestrictions = Requiredlicrestriction.GetByLicenseRestriction(licenseRestriction);

            foreach (Common.Containers.PermissionDefinition def in defs)
            {
                bool restricted = false;
                foreach (Common.Containers.Requiredlicrestriction req in requiredLicRestrictions)
                {
                    // Entries with a null PermissiondefinitionIdn never match, so they restrict
                    // nothing.
                    if (req.PermissiondefinitionIdn == def.Idn && req.PermissiondefinitionIdn != null)
                    {
                        restricted = true;
                        break;
                    }
                }

                if (!restricted)
                {
                    filteredList.Add(def);
                }
            }

            return filteredList;
        }

        /// <summary>
        /// Filter the permission definitions by licensed feature.
        /// </summary>
        /// <param name="defs">All PermissionDefinitions in UM DB.</param>
        /// <returns>PermissionDefinitions filtered by license feature and restriction.</returns>
        /// <remarks>The idea is that there are mappings from permission definitions that indicate the 
        /// permission definition is to be enabled if licensed feature is enabled.</remarks>
        public static List<Common.Containers.PermissionDefinition> FilterByLicense(List<Common.Containers.PermissionDefinition> defs)
        {
            // Feature filtering runs first and restriction filtering second, so a definition must
            // pass both to remain.
            List<Common.Containers.PermissionDefinition> filteredDefinitions = FilterByLicenseFeature(defs);
            return FilterByLicenseRestriction(filteredDefinitions);
        }
        #endregion
    }
}
