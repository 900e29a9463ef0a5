/*
 * Adds, reads, updates and deletes licensed feature records by handing each request to a
 * LicensedFeatureAdapter made for that call alone. Single records are addressed by the Idn of the
 * container passed in. The exception is GetByName, which looks a record up by name and returns one
 * container rather than a list.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;
using CyviVia.ManagementSuite.Data;
using System.Data.OleDb;
using System.Data.Common;
using LicensedFeatureContainer = CyviVia.ManagementSuite.UserManagement.Common.Containers.LicensedFeature;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class LicensedFeature
    {
        LicensedFeatureContainer _obj;

        /// <summary>
        /// Only keeps the container; callers use the static methods, which never go through an
        /// instance.
        /// </summary>
        protected LicensedFeature( LicensedFeatureContainer obj )
        {
            _obj = obj;
        }

        static public LicensedFeatureContainer Add( LicensedFeatureContainer obj )
        {
            LicensedFeatureAdapter adapter = new LicensedFeatureAdapter( obj );

            return adapter.Add<LicensedFeatureContainer>();
        }

        static public void Delete( LicensedFeatureContainer obj )
        {
            LicensedFeatureAdapter adapter = new LicensedFeatureAdapter( obj );
            
            // The adapter's delete takes a key array; a one-element array holding this record's
            // Idn targets just that record.
            adapter.Delete<LicensedFeatureContainer>( new int[] {obj.Idn} );
        }

        static public LicensedFeatureContainer Get( LicensedFeatureContainer obj )
        {
            LicensedFeatureAdapter adapter = new LicensedFeatureAdapter( obj );
            return adapter.Get<LicensedFeatureContainer>( obj.Idn );
        }

        static public List<LicensedFeatureContainer> GetAll()
        {
            LicensedFeatureAdapter adapter = new LicensedFeatureAdapter( new LicensedFeatureContainer() );

            return adapter.GetAll<LicensedFeatureContainer>();
        }

        static public LicensedFeatureContainer GetByName( string name )
        {
            LicensedFeatureAdapter adapter = new LicensedFeatureAdapter(new LicensedFeatureContainer());

            return adapter.GetByName(name);
        }

        public static void Update(int idn, LicensedFeatureContainer obj)
        {
            // The record to update is chosen by idn, not by obj.Idn, while obj is the container
            // the adapter is built around.
            LicensedFeatureAdapter adapter = new LicensedFeatureAdapter(obj);
            adapter.Update<LicensedFeatureContainer>( idn );
        }
    }
}
