/*
 * Lists the ways packages can be delivered, loads the saved delivery methods of each way from the
 * agent behavior store, and upgrades methods kept in the old method table. Callers get
 * DeliveryMethodTypes objects from the static GetTypes family. Setting Filter or ConsoleUserIdn
 * marks the object for reload. GetMethods then runs LoadIfNeeded, which picks one of the
 * LoadMethodsFromAgentBehaviorTable overloads. Each loaded dictionary is wrapped in a
 * DeliveryMethod built with the connection string held by _methodTable. UpgradeMethodsToBehaviors
 * is a separate one-off pass that rewrites old records and repoints LD_TASK rows to the new method
 * IDs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SoftwareDistributionData = CyviVia.ManagementSuite.SoftwareDistribution.Data;
using SoftwareDistributionData_Exportable = CyviVia.ManagementSuite.Data.Exportable;
using CyviVia.ManagementSuite.Data;

using SoftwareDistributionBusiness = CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

using System.Data;
using System.Collections.Specialized;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// One delivery way, such as push or multicast, plus the owner filter used to list its saved
	/// methods; sorting compares the localized display names.
	/// </summary>
	public class DeliveryMethodTypes : IComparable
	{
		/// <summary>
		/// Starts true so the first GetMethods call loads; it is cleared only after a load that
		/// matched a known filter.
		/// </summary>
		private bool _bReload = true;
		private DELIVERY_METHODS _type;
		private VIEW_FILTERS _filter;
		private int _consoleUserIdn;
		/// <summary>
		/// Cached result of the last load, one dictionary per delivery method, or null when no load
		/// has succeeded.
		/// </summary>
		private List<HybridDictionary> _methods;

		private CyviVia.ManagementSuite.SoftwareDistribution.Data.MethodTable _methodTable;

        public int CompareTo(object obj)
        {
            // The sort order follows the localized Name, so it can differ between UI languages.
            if (obj is DeliveryMethodTypes)
            {
                DeliveryMethodTypes dmt = (DeliveryMethodTypes)obj;
                return Name.CompareTo(dmt.Name);
            }
            // ArrayList.Sort in GetTypes only ever compares objects of this class, so this is
            // reached only by other callers.
            throw new ArgumentException("object is not a DeliveryMethodTypes class");
        }
		
		/// <summary>
		/// This returns an END USER Friendly name, so I don't want to be calling this for comparison, queries, const strings, etc......
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string MethodTypeName( DELIVERY_METHODS type )
		{
			switch(type)
			{
				case DELIVERY_METHODS.MULTICAST:
					return L10n.GetString( "DeliveryMethods.Multicast" );
				case DELIVERY_METHODS.PUSH_AND_PULL:
					return L10n.GetString( "DeliveryMethods.PushAndPull" );
				case DELIVERY_METHODS.PUSH:
					return L10n.GetString( "DeliveryMethods.Push" );
				case DELIVERY_METHODS.PULL:
					return L10n.GetString( "DeliveryMethods.Pull" );
			}
			// Any value not handled above gets an empty name.
			return "";
		}

		public static string DeliveryMethodXMLFile( DELIVERY_METHODS type )
		{
			switch(type)
			{
				case DELIVERY_METHODS.MULTICAST:
					return "SWD.Method.Multicast.xml";
				case DELIVERY_METHODS.PUSH_AND_PULL:
					return "SWD.Method.PushPull.xml";
				case DELIVERY_METHODS.PUSH:
					return "SWD.Method.Push.xml";
				case DELIVERY_METHODS.PULL:
					return "SWD.Method.Pull.xml";
			}
			// Any value not handled above gets an empty file name.
			return "";
		}
		

		public string Name { get { return MethodTypeName( _type ); } }
		public DELIVERY_METHODS Type { get { return _type; } }
		/// <summary>
		/// Changing the filter forces the next GetMethods call to query again.
		/// </summary>
		public VIEW_FILTERS Filter { get { return _filter; } set { _filter=value; _bReload = true; } }

		/// <summary>
		/// Changing the user also forces a reload, because the My and User filters query by this
		/// ID.
		/// </summary>
		public int ConsoleUserIdn { get { return _consoleUserIdn; } set { _consoleUserIdn = value; _bReload = true; } }

		/// <summary>
		/// The server manager set holds only PUSH; otherwise all four management suite ways are
		/// returned, in the order of _managementSuiteDeliveryMethods unless sorted.
		/// </summary>
		protected static DeliveryMethodTypes[] GetTypes(string connectionString, bool serverManager, bool sorted)
		{
			DELIVERY_METHODS[] methods = _managementSuiteDeliveryMethods;
			if ( serverManager )
			{
				methods = _serverManagerDeliveryMethods;
			}

			return GetTypes( connectionString, methods, sorted );
		}

		/// <summary>
		/// One object is built per listed way, each with its own MethodTable on the same connection
		/// string.
		/// </summary>
		protected static DeliveryMethodTypes[] GetTypes( string connectionString, DELIVERY_METHODS[] supportedMethods, bool sorted )
		{
			ArrayList types = new ArrayList();
			foreach( DELIVERY_METHODS method in supportedMethods)
			{
				types.Add( new DeliveryMethodTypes( connectionString, method ) );
			}
			if ( sorted )
			{
				types.Sort();
			}
			return (DeliveryMethodTypes[])types.ToArray( typeof(DeliveryMethodTypes) );
		}

		public static DeliveryMethodTypes[] GetTypes( string connectionString, bool serverManager )
		{
			return GetTypes( connectionString, serverManager, false );
		}

		public static DeliveryMethodTypes[] GetTypes( string connectionString )
		{
			return GetTypes( connectionString, false, false );
		}

		public static DeliveryMethodTypes[] GetTypesSorted( string connectionString, bool serverManager )
		{
			return GetTypes( connectionString, serverManager, true );
		}

		public static DeliveryMethodTypes[] GetTypesSorted( string connectionString )
		{
			return GetTypes( connectionString, false, true );
		}

		/// <summary>
		/// Policies only offer the pull-based ways, and they are always sorted by display name.
		/// </summary>
		public static DeliveryMethodTypes[] GetPolicyTypes( string connectionString )
		{
			return GetTypes( connectionString, _policyTypes, true );
		}

		public static string MethodPropertySheetTitle( DELIVERY_METHODS type )
		{
			// The localized format string receives the display name as its first argument.
			return string.Format( L10n.GetString( "Method.Properties.TitleFormat" ), MethodTypeName( type ) );
		}

		public DeliveryMethodTypes(string connectionString, DELIVERY_METHODS type)
		{
			CommonConstructor(connectionString, type);
		}

		protected void CommonConstructor(string connectionString, DELIVERY_METHODS type)
		{
			this._methodTable = new CyviVia.ManagementSuite.SoftwareDistribution.Data.MethodTable(connectionString);
			this._type = type;
		}

        /// <summary>
        /// Each old method is copied into an EDeliveryMethod. It takes the Guid of an existing
        /// behavior with the same name and owner if one is found, and is saved. Tasks are then
        /// repointed to the new ID, the old rows are deleted and the previous owner is restored.
        /// </summary>
        public static void UpgradeMethodsToBehaviors()
        {
            CyviVia.ManagementSuite.Database.RollingLog.Log("UpgradeMethodsToBehaviors() called, perfoming upgrade...");
            //Load all the old table methods--our old db system, this would return them in a HybridDic
            List<HybridDictionary> oldMethods = SoftwareDistributionData.MethodTable.LoadMethodsFromOldMethodTable();
            foreach (HybridDictionary item in oldMethods)
            {
                //Deserialize the item into a deliverymethod object
                EDeliveryMethod oldDeliveryMethod = new EDeliveryMethod();
                oldDeliveryMethod.FromDictionary(item);
                
                //Find out the old methodid
                int oldDeliveryMethodID = oldDeliveryMethod.GetIntValue("DeliveryMethod_Idn", -1);
                int oldMulticastOptionsID = oldDeliveryMethod.GetIntValue("MulticastOptions_Idn", -1);
                // Any multicast options ID other than -1 or 0, including other negative values,
                // turns multicast on.
                if (oldMulticastOptionsID == -1 || oldMulticastOptionsID == 0)
                {
                    oldDeliveryMethod.SetPair("UseMulticast", false);
                }
                else
                {
                    oldDeliveryMethod.SetPair("UseMulticast", true);
                }

                //Get the values of the oldconsoleuser--we'll need to update this when we make a new del method
                int oldConsoleUser_Idn = oldDeliveryMethod.GetIntValue("ConsoleUser_Idn", -1);
                RollingLog.Log("Previous owner id for deliverymethod {0} was {1}",
                    oldDeliveryMethod.Name,
                    oldConsoleUser_Idn);
                //Need to lookup the new method id--use the name of this object
                EDeliveryMethod foundMethod = (EDeliveryMethod)EDeliveryMethod.LoadFromDBByNameAndOwner(
                    typeof(EDeliveryMethod), oldDeliveryMethod.Name, oldDeliveryMethod.OwnerIDAsInt);

                // When a record with this name and owner already exists, the saved record carries
                // its Guid.
                if (foundMethod != null)
                {
                    oldDeliveryMethod.Guid = foundMethod.Guid;
                }
    					
				//Save the new item
                oldDeliveryMethod.SaveToDB(false, DBLoadSaveLevel.JustMe);
                
                //Update the ld_task table to use the new method value
                using (CyviViaDatabase ldb = CyviViaDatabase.GetFresh())
                {
                    //Change the id's to negative so we can update the records w/o errors
                    RollingLog.Log("Updating ld_task new method id {0} old method id {1}",
                        oldDeliveryMethod.ID,
                        oldDeliveryMethodID);
                    // The negation keeps rewritten rows apart from old IDs that are still waiting.
                    // For example, old 5 moving to new 7 writes -7, so a later pass that moves old
                    // 7 to 9 does not also catch them.
                    ldb.ExecuteNonQueryP("Update LD_TASK set DeliveryMethod_Idn = ? WHERE DeliveryMethod_Idn = ?", -1, -1 * oldDeliveryMethod.ID, oldDeliveryMethodID);
                    
                    //Now cleanup the old records
                    if (oldMulticastOptionsID > 0)
                    {
                        ldb.ExecuteDelete("MulticastOptions", oldMulticastOptionsID);
                    }
                    if (oldDeliveryMethodID > 0)
                    {
                        ldb.ExecuteDelete("DeliveryMethod", oldDeliveryMethodID);
                    }

                    //Now update the agentbehavior table with the previous owner of the record
                    RollingLog.Log("Updating the agentbehavior_idn {0} to be the previous owner {1} for method {2}...",
                        oldDeliveryMethod.ID,
                        oldConsoleUser_Idn,
                        oldDeliveryMethod.Name
                        );
                    ldb.ExecuteNonQueryP("Update AgentBehavior set ConsoleUser_Idn = ? where AgentBehavior_Idn = ?",
                        oldConsoleUser_Idn, oldDeliveryMethod.ID);
                }


            }


            // After all methods are done, every negative ID is flipped back, so -7 becomes 7.
            using (CyviViaDatabase ldb = CyviViaDatabase.GetFresh())
            {
                ldb.ExecuteNonQuery("Update LD_TASK set DeliveryMethod_Idn = -DeliveryMethod_Idn WHERE DeliveryMethod_Idn < 0");
            }
        }

		/// <summary>
		/// Loads only when flagged. An unknown filter leaves _methods null and the flag set, so the
		/// next call tries again.
		/// </summary>
		private void LoadIfNeeded()
		{
			if (!_bReload)
				return;

			_methods = null;

			try
			{
				switch (Filter)
				{
					case VIEW_FILTERS.Unfiltered:
						_methods = LoadMethodsFromAgentBehaviorTable( Type );
						_bReload = false;
						break;
					case VIEW_FILTERS.My:
					case VIEW_FILTERS.User:
						_methods = LoadMethodsFromAgentBehaviorTable( ConsoleUserIdn, Type );
						_bReload = false;
						break;
					case VIEW_FILTERS.Public:
						// The Public view is the methods owned by console user ID 1.
						_methods = LoadMethodsFromAgentBehaviorTable( 1, Type );
						_bReload = false;
						break;
					case VIEW_FILTERS.All:
						// -1 is the overload's marker for all owners.
						_methods = LoadMethodsFromAgentBehaviorTable( -1, Type );
						_bReload = false;
						break;
				}
			}
			catch ( Exception e )
			{
				// Every load failure is handed to FriendlyExceptionThrower instead of being thrown
				// as is.
				FriendlyExceptionThrower.Throw( e );
			}
		}

	    /// <summary>
	    /// Builds one placeholder per user ID. For example, IDs {3, 8} give "in (?,?)" with args 3
	    /// and 8. Results whose stored "type" differs from the requested way are then dropped.
	    /// </summary>
	    public List<HybridDictionary> LoadMethodsFromAgentBehaviorTable( int[] userIdns, DELIVERY_METHODS type )
		{
			List<HybridDictionary> methods = new List<HybridDictionary>();

            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                EDeliveryMethod dm = new EDeliveryMethod(type);
                string sql = dm.SelectPrefix 
                            + "WHERE e.ConsoleUser_Idn in (";
                for (int i = 0; i < userIdns.Length; i++)
                {
                    sql += "?,";
                }
                sql = sql.TrimEnd(new char[] { ',' }) + ")" + dm.And_EnumerateFilter;

                object[] args = new object[userIdns.Length];
                for (int i = 0; i < userIdns.Length; i++)
                    args[i] = userIdns[i];


                
                List<Exportable> eDeliveryMethods = EDeliveryMethod.LoadFromDBWithSQL(typeof(EDeliveryMethod),
                                    sql,
									args);
                foreach (EDeliveryMethod eDeliveryMethod in eDeliveryMethods)
				    if( eDeliveryMethod.GetIntValue( "type", 0 ) == (int)type )
				    {
					    methods.Add( eDeliveryMethod.ToDictionary() );
				    }
			}//using
			return methods;
		}


        public List<HybridDictionary> LoadMethodsFromAgentBehaviorTable( int userIdn, DELIVERY_METHODS type )
        {
            List<HybridDictionary> methods = new List<HybridDictionary>();

            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
				EDeliveryMethod dm = new EDeliveryMethod(type);
                string sql;
                // With -1 the query has no owner clause, so it covers every owner.
                if( userIdn==-1 )
                    sql = dm.SelectPrefix + dm.Where_EnumerateFilter;
                else
                    sql = dm.SelectPrefix + "WHERE e.consoleUser_Idn = ?" + dm.And_EnumerateFilter;
                
                List<Exportable> eDeliveryMethods = EDeliveryMethod.LoadFromDBWithSQL(typeof(EDeliveryMethod),
					sql, 
					userIdn);
				// For zero or negative IDs, a caller who fails the rights check keeps only what
				// DBConsoleUser.GetMineAndPublic returns.
				if( userIdn <= 0 )
				{
					DALSALORRights[] rights = new DALSALORRights[1];
					if( !ResolutionFactory.CheckRights( rights ) )
					{
						eDeliveryMethods = DBConsoleUser.GetMineAndPublic(eDeliveryMethods);
					}
				}
                // The type check runs again on the results, so methods of other ways never reach
                // the list.
                foreach (EDeliveryMethod eDeliveryMethod in eDeliveryMethods)
				    if (eDeliveryMethod.GetIntValue("type", 0) == (int)type)
				    {
					    methods.Add(eDeliveryMethod.ToDictionary());
				    }
			}//using
            return methods;
        }

		/// <summary>
		/// Unfiltered listing: enumerates every stored method of this type through EDeliveryMethod
		/// and keeps only those whose "type" matches.
		/// </summary>
		public List<HybridDictionary> LoadMethodsFromAgentBehaviorTable( DELIVERY_METHODS type )
		{
            List<HybridDictionary> methods = new List<HybridDictionary>();

			EDeliveryMethod dm = new EDeliveryMethod(type);
            List<Exportable> eDeliveryMethods = dm.EnumerateInDB(); 

                foreach (EDeliveryMethod eDeliveryMethod in eDeliveryMethods)
				    if( eDeliveryMethod.GetIntValue( "type", 0 ) == (int)type )
				    {
					    methods.Add( eDeliveryMethod.ToDictionary() );
				    }
			return methods;
		}

		/// <summary>
		/// Returns a new list on every call. It is empty when nothing could be loaded, and each
		/// entry is a DeliveryMethod built from a cached dictionary.
		/// </summary>
		public ArrayList GetMethods()
		{
			ArrayList methods = new ArrayList();
			LoadIfNeeded();
			if ( _methods != null )
			{
				foreach( HybridDictionary dic in _methods )
				{
					methods.Add( new DeliveryMethod( _methodTable.ConnectionString, dic ) );
				}
			}
			return methods;
		}

		/// <summary>
		/// Only sets the flag; the query runs on the next GetMethods call.
		/// </summary>
		public void Refresh() 
		{
			_bReload = true;
		}

		protected static DELIVERY_METHODS[] _managementSuiteDeliveryMethods = new DELIVERY_METHODS[]{DELIVERY_METHODS.PUSH_AND_PULL,
																										DELIVERY_METHODS.PUSH, 
																										DELIVERY_METHODS.PULL, 
																										DELIVERY_METHODS.MULTICAST};
		protected static DELIVERY_METHODS[] _serverManagerDeliveryMethods = new DELIVERY_METHODS[]{DELIVERY_METHODS.PUSH};
		protected static DELIVERY_METHODS[] _policyTypes = new DELIVERY_METHODS[]{DELIVERY_METHODS.PULL, DELIVERY_METHODS.PUSH_AND_PULL };
	}
}
