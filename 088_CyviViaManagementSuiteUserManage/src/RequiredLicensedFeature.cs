/*
 * Reads and writes the links between a permission definition and a licensed feature through
 * RequiredLicensedFeatureAdapter, with a fresh adapter for each call and no shared state.
 * GetByPermissionDef supplies the links that permission-definition licence filtering reads, and
 * AddifNotPresent keeps one link for each definition and feature pair.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
	/// <summary>
	/// All operations are static; the protected constructor only stores a container in _obj.
	/// </summary>
	public class RequiredLicensedFeature
	{
		Common.Containers.RequiredLicensedFeature _obj;
		protected RequiredLicensedFeature(Common.Containers.RequiredLicensedFeature obj)
		{
			_obj = obj;
		}

        public static Common.Containers.RequiredLicensedFeature Add(Common.Containers.RequiredLicensedFeature obj)
        {
            RequiredLicensedFeatureAdapter adapter = new RequiredLicensedFeatureAdapter(obj);
            return adapter.Add<Common.Containers.RequiredLicensedFeature>();
        }

        public static void Delete(Common.Containers.RequiredLicensedFeature obj)
        {
            RequiredLicensedFeatureAdapter adapter = new RequiredLicensedFeatureAdapter(obj);
            adapter.Delete<Common.Containers.RequiredLicensedFeature>(obj.Idn);
        }
        
        public static Common.Containers.RequiredLicensedFeature Get(Common.Containers.RequiredLicensedFeature obj)
        {
            RequiredLicensedFeatureAdapter adapter = new RequiredLicensedFeatureAdapter(obj);
            return adapter.Get<Common.Containers.RequiredLicensedFeature>(obj.Idn);
        }
        
        public static List<Common.Containers.RequiredLicensedFeature> GetAll()
        {
            RequiredLicensedFeatureAdapter adapter = new RequiredLicensedFeatureAdapter(new Common.Containers.RequiredLicensedFeature());
            return adapter.GetAll<Common.Containers.RequiredLicensedFeature>();
        }
        
        /// <summary>
        /// The row updated is chosen by idn, and obj supplies the new values.
        /// </summary>
        public static void Update(int idn, Common.Containers.RequiredLicensedFeature obj)
        {
            RequiredLicensedFeatureAdapter adapter = new RequiredLicensedFeatureAdapter(obj);
            adapter.Update<Common.Containers.RequiredLicensedFeature>(idn);
        }

        public static List<Common.Containers.RequiredLicensedFeature> GetByPermissionDef(Common.Containers.PermissionDefinition def)
        {
            RequiredLicensedFeatureAdapter adapter = new RequiredLicensedFeatureAdapter(new Common.Containers.RequiredLicensedFeature());
            return adapter.GetByPermissionDef(def);
        }

        /// <summary>
        /// Returns the stored link when the definition already has one with the same
        /// LicensedFeatureIdn, otherwise inserts obj; if definition 5 is linked to feature 2,
        /// asking for 2 returns that link and asking for 3 adds a row.
        /// </summary>
        public static Common.Containers.RequiredLicensedFeature AddifNotPresent(Common.Containers.RequiredLicensedFeature obj)
        {
            RequiredLicensedFeatureAdapter adapter = new RequiredLicensedFeatureAdapter(obj);
            // PermissionDefinitionIdn must have a value, since .Value is read, and this uses the
            // adapter's int-keyed lookup rather than the container one used by GetByPermissionDef.
            List<Common.Containers.RequiredLicensedFeature> sameDef = adapter.GetByPermissionDef(obj.PermissionDefinitionIdn.Value);
            foreach (Common.Containers.RequiredLicensedFeature existingFeature in sameDef)
            {
                if (existingFeature.LicensedFeatureIdn == obj.LicensedFeatureIdn)
                {
                    return existingFeature;
                }
            }
            return adapter.Add<Common.Containers.RequiredLicensedFeature>();
        }
	}
}
