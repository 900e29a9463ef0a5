/*
 * Links permission definitions to the license restrictions they need, through a
 * RequiredlicrestrictionAdapter created afresh for each call. Add, Get, Update and Delete each
 * work on one record addressed by Idn. The two lookups search from the other side of the link. One
 * returns every record tied to a given license restriction, and the other returns the single
 * record for a permission and restriction pair.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;
using CyviVia.ManagementSuite.Data;
using System.Data.OleDb;
using System.Data.Common;
using RequiredlicrestrictionContainer = CyviVia.ManagementSuite.UserManagement.Common.Containers.Requiredlicrestriction;
using LicenserestrictionContainer = CyviVia.ManagementSuite.UserManagement.Common.Containers.Licenserestriction;
using PermissionDefinitionContainer = CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class Requiredlicrestriction
    {
        RequiredlicrestrictionContainer _obj;

        /// <summary>
        /// Only stores the container; every operation is static and works on its argument instead
        /// of an instance.
        /// </summary>
        protected Requiredlicrestriction( RequiredlicrestrictionContainer obj )
        {
            _obj = obj;
        }

        static public RequiredlicrestrictionContainer Add( RequiredlicrestrictionContainer obj )
        {
            RequiredlicrestrictionAdapter adapter = new RequiredlicrestrictionAdapter( obj );

            return adapter.Add<RequiredlicrestrictionContainer>();
        }

        static public void Delete( RequiredlicrestrictionContainer obj )
        {
            RequiredlicrestrictionAdapter adapter = new RequiredlicrestrictionAdapter( obj );
            
            // A one-element key array, so only this record's Idn is passed for deletion.
            adapter.Delete<RequiredlicrestrictionContainer>( new int[] {obj.Idn} );
        }

        static public RequiredlicrestrictionContainer Get( RequiredlicrestrictionContainer obj )
        {
            RequiredlicrestrictionAdapter adapter = new RequiredlicrestrictionAdapter( obj );
            return adapter.Get<RequiredlicrestrictionContainer>( obj.Idn );
        }

        static public List<RequiredlicrestrictionContainer> GetAll()
        {
            RequiredlicrestrictionAdapter adapter = new RequiredlicrestrictionAdapter( new RequiredlicrestrictionContainer() );

            return adapter.GetAll<RequiredlicrestrictionContainer>();
        }

        public static void Update(int idn, RequiredlicrestrictionContainer obj)
        {
            // idn chooses the record to overwrite, while obj is the container the adapter is built
            // around.
            RequiredlicrestrictionAdapter adapter = new RequiredlicrestrictionAdapter(obj);
            adapter.Update<RequiredlicrestrictionContainer>( idn );
        }
        
        /// <summary>
        /// The whole restriction container is passed on rather than just its Idn, so the adapter
        /// decides which of its fields to match on.
        /// </summary>
        static public List<RequiredlicrestrictionContainer> GetByLicenseRestriction( LicenserestrictionContainer res )
        {
            RequiredlicrestrictionAdapter adapter = new RequiredlicrestrictionAdapter( new RequiredlicrestrictionContainer() );
            return adapter.GetByLicenseRestriction( res );
        }

        static public RequiredlicrestrictionContainer GetByPermAndLic(PermissionDefinitionContainer permDef, LicenserestrictionContainer licRes)
        {
            RequiredlicrestrictionAdapter adapter = new RequiredlicrestrictionAdapter(new RequiredlicrestrictionContainer());
            // Both Idns are read here, so neither permDef nor licRes may be null; a null argument
            // throws before the adapter is reached.
            return adapter.GetByPermAndLic(permDef.Idn, licRes.Idn);
        }
    }
}
