/*
 * Records which scopes each console user is granted, each record pairing a console user's Idn with
 * a scope's Idn. Every static method builds a fresh ConsoleUserScopeAdapter around a container and
 * makes one call on it, so no state is shared between calls. The list form of Update is built from
 * the others: it reads the user's current records, deletes them one at a time, then adds one
 * record per given scope.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.UserManagement.Data.Containers;
using CyviVia.ManagementSuite.UserManagement.Data;
using CyviVia.ManagementSuite.Data;
using System.Data.OleDb;
using System.Data.Common;
using ConsoleUserScopeContainer = CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUserScope;
using ScopeContainer = CyviVia.ManagementSuite.UserManagement.Common.Containers.Scope;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public class ConsoleUserScope
    {
        ConsoleUserScopeContainer _obj;

        /// <summary>
        /// Only stores the container; the public operations are all static and each works on the
        /// container passed to it, not on an instance.
        /// </summary>
        protected ConsoleUserScope( ConsoleUserScopeContainer obj )
        {
            _obj = obj;
        }

        static public ConsoleUserScopeContainer Add( ConsoleUserScopeContainer obj )
        {
            ConsoleUserScopeAdapter adapter = new ConsoleUserScopeAdapter( obj );

            return adapter.Add<ConsoleUserScopeContainer>();
        }

        static public void Delete( ConsoleUserScopeContainer obj )
        {
            ConsoleUserScopeAdapter adapter = new ConsoleUserScopeAdapter( obj );
            
            // The adapter's delete takes an array of keys; only this container's Idn is passed, so
            // each call removes by a single key.
            adapter.Delete<ConsoleUserScopeContainer>( new int[] {obj.Idn} );
        }

        static public ConsoleUserScopeContainer Get( ConsoleUserScopeContainer obj )
        {
            ConsoleUserScopeAdapter adapter = new ConsoleUserScopeAdapter( obj );
            return adapter.Get<ConsoleUserScopeContainer>( obj.Idn );
        }

        static public List<ConsoleUserScopeContainer> GetAll()
        {
            // Lookups that don't depend on one record's fields still need a container to build the
            // adapter, so an empty one is used.
            ConsoleUserScopeAdapter adapter = new ConsoleUserScopeAdapter( new ConsoleUserScopeContainer() );

            return adapter.GetAll<ConsoleUserScopeContainer>();
        }

        static public List<ConsoleUserScopeContainer> GetNonDefaults()
        {
            ConsoleUserScopeAdapter adapter = new ConsoleUserScopeAdapter(new ConsoleUserScopeContainer());
            return adapter.GetNonDefaults<ConsoleUserScopeContainer>();
        }

        public static void Update(int idn, ConsoleUserScopeContainer obj)
        {
            ConsoleUserScopeAdapter adapter = new ConsoleUserScopeAdapter(obj);
            adapter.Update<ConsoleUserScopeContainer>( idn );
        }

        static public List<ConsoleUserScopeContainer> GetByConsoleUserIdn(int ConsoleUserIdn)
        {
            ConsoleUserScopeAdapter adapter = new ConsoleUserScopeAdapter(new ConsoleUserScopeContainer());
            return adapter.GetByConsoleUserIdn(ConsoleUserIdn);
        }

        /// <summary>
        /// Replaces rather than merges: updating a user who holds scopes 3 and 5 to the list [5, 7]
        /// deletes both old records and adds new ones for 5 and 7, so even the kept scope 5 gets a
        /// fresh record. An empty list leaves the user with no scope records, and a scope listed
        /// twice is added twice.
        /// </summary>
        static public void Update(int ConsoleUserIdn, List<ScopeContainer> scopes)
        {
            // Delete all the existing scopes and add in the new list
            List<ConsoleUserScopeContainer> currentScopes = GetByConsoleUserIdn(ConsoleUserIdn);
            // All deletes finish before any add begins, and the list being deleted was read before
            // any new record exists, so none of the new records are removed.
            foreach (ConsoleUserScopeContainer scope in currentScopes)
            {
                Delete(scope);
            }

            // Add all the new scopes
            foreach (ScopeContainer scope in scopes)
            {
                ConsoleUserScopeContainer newConsScope = new ConsoleUserScopeContainer();
                newConsScope.ConsoleUserIdn = ConsoleUserIdn;
                newConsScope.ScopeIdn = scope.Idn;

                Add(newConsScope);
            }
        }


    }
}
