/*
 * Keeps saved LDAP queries in the console database and describes directory entries for lookups.
 * LdapSavedQueryData wraps a standard query record and adds two extension columns in
 * APM_POLICY_QUERY, flags and a link attribute. Its static factories load it, DbAdd, DbUpdate and
 * DbDelete write it back, and a query id of -1 marks a record not yet stored. DSEntryId holds an
 * entry id (a DN or GUID hex) with the namespace it belongs to, and converts it to and from LDAP
 * URLs, search filters and an XML element read through XmlNodeHandle. DSLinkAttrDesc pairs a link
 * attribute name with a display name and a multiplicity flag.
 */
using System;

namespace CyviVia.DirectoryService.Data
{
	/*------------------------------------------------------------------------
							LdapSavedQueryData
	  Encapsulates ldap saved query data
	------------------------------------------------------------------------*/
	public class LdapSavedQueryData
	{
		/// <summary>
		/// The standard query record that every property below reads and writes directly; its
		/// queryid stays -1 until the record is stored.
		/// </summary>
		private CyviVia.ManagementSuite.Database.QUERY_APM_DATA m_queryApmData;
		/// <summary>
		/// Extension values kept in the QUERYFLAGS and QUERYATTR columns rather than in the
		/// standard record; only DbUpdateExtensions writes them and only NewFromStdQueryData reads
		/// them.
		/// </summary>
		private LdapSavedQueryFlags	m_queryFlags;
		private string				m_linkAttr;
		
		/// <summary>
		/// Created by the first DbAdd, DbDelete or DbUpdate call from that call's database and
		/// reused afterwards, so later calls with a different database still go through the first
		/// one.
		/// </summary>
		private CyviVia.ManagementSuite.Database.APMAPI apmapi = null; // lazy init :-(
		
		// accessors
		//   underlying data object
		public CyviVia.ManagementSuite.Database.QUERY_APM_DATA QueryApmData
			{
			get {return( m_queryApmData );}
			set {m_queryApmData = value;}
			}
			
		//   ldap server id
		public int LdapServerId
			{
			// ValidateAsLdapQuery accepts only values above zero here.
			get {return( m_queryApmData.ldap_server_id );}
			set {m_queryApmData.ldap_server_id = value;}
			}
			
		//   query name
		public string QueryName
			{
			get {return( m_queryApmData.query_name );}
			set {m_queryApmData.query_name = value;}
			}
			
		//   query type (should be APM_QUERY_TYPE.LDAP)
		public CyviVia.ManagementSuite.Database.APM_QUERY_TYPE QueryType
			{
			// Stored as an int in the record; the cast lets any int through, so an unmatched
			// number reads back as that raw value.
			get {return( (CyviVia.ManagementSuite.Database.APM_QUERY_TYPE) (m_queryApmData.query_type));}
			set {m_queryApmData.query_type = (int) value;}
			}
			
		//   query data
		public string QueryData
			{
			get {return( m_queryApmData.queryData );}
			set {m_queryApmData.queryData = value;}
			}
			
		//   query id (what we use to reference this in the database)
		public int QueryId
			{
			// -1 means not stored yet; DbAdd, DbDelete and DbUpdate each branch on this value.
			get {return( m_queryApmData.queryid );}
			set {m_queryApmData.queryid = value;}
			}
			
		//	 ldap url representing root of ldap query objects ("ldap://server.company.com/dn_root")
		//       or (..in this implemenmtation set the root dn only)
		//   - cannot be empty, but should be pushed into LDAP format before invocation
		public string RootObject
			{
			get {return ( m_queryApmData.queryRootData );}
			set {m_queryApmData.queryRootData = value;}
			}
			
		// As above, but creates the url from components
		public void SetRootObject( string server, string dn )
			{
			m_queryApmData.queryRootData = ServerDnToUrl( server, dn );
			}
			
		// Just the dn part (see RootObject)
		public string RootDN
			{
			// Derived on every read rather than stored; see UrlToDn for how the DN is cut out of
			// the URL.
			get {return (UrlToDn( m_queryApmData.queryRootData));}
			}

		//   query flags
		public LdapSavedQueryFlags QueryFlags
			{
			// Treated as a bit set; ValidateAttributeScopedQuery and the list factories test
			// individual bits with &.
			get {return ( m_queryFlags );}
			set {m_queryFlags = value;}
			}
		
		//   linking attribute name
		public string LinkAttr
			{
			get {return ( m_linkAttr );}
			set {m_linkAttr = value;}
			}
			

		//  instance methods
		//   add current query data to cyvivia console db (may update with query id)
		public bool DbAdd( CyviVia.ManagementSuite.Database.CyviViaDatabase db )
			{
			// Returns true only when both the query row and its extension columns were written.
			bool retval = false;
			
			CyviVia.ManagementSuite.Database.QUERY_APM_DATA apmdata = default(CyviVia.ManagementSuite.Database.QUERY_APM_DATA);

			// Only a not-yet-added query (id -1) is inserted; any other id returns false without
			// touching the database.
			if (m_queryApmData.queryid == -1)
				{
				if (apmapi == null)
					{
					apmapi = new CyviVia.ManagementSuite.Database.APMAPI( db );
					}
				// check conflick
				if (!(apmapi.GetQueryByName( m_queryApmData.query_name, out apmdata )))
					{	// no conflict
					// Reached only when no stored query has this name; apmdata only receives that
					// lookup and is not used further.
					int qid = apmapi.AddQuery( m_queryApmData );
					
					if (qid > 0)
						{
						// The new id must be stored before DbUpdateExtensions runs, because that
						// method addresses the row by m_queryApmData.queryid.
						m_queryApmData.queryid = qid;
						// If writing the flags and link attribute fails, the row just added is
						// deleted, so no stored query is left without its extension values.
						retval = DbUpdateExtensions(db);
						if (!retval)
							{
							// backout transaction
							apmapi.DeleteQuery( qid );
							m_queryApmData.queryid = -1;
							}
						}
					}
				}
				
			return( retval );
			}


		//   delete current query data from cyvivia console db (preserves query id)
		public bool DbDelete( CyviVia.ManagementSuite.Database.CyviViaDatabase db )
			{
			bool retval = false;

			// A stored query is deleted by id and its id returned to -1, so the same object can be
			// added again later with DbAdd.
			if ( m_queryApmData.queryid != -1)
				{
				if (apmapi == null)
					{
					apmapi = new CyviVia.ManagementSuite.Database.APMAPI( db );
					}
				retval = apmapi.DeleteQuery( m_queryApmData.queryid );
				if (retval)
					m_queryApmData.queryid = -1;
				}
			else
				{	// delete unadded query by name
				// For an object that was never added, a stored query with the same name is removed
				// instead.
				retval = DeleteFromDatabase( db, m_queryApmData.query_name );
				}
				
			return( retval );
			}
			
		//   update current query data from cyvivia console db
		public bool DbUpdate( CyviVia.ManagementSuite.Database.CyviViaDatabase db )
			{
			bool retval = false;
			CyviVia.ManagementSuite.Database.QUERY_APM_DATA apmdata = default(CyviVia.ManagementSuite.Database.QUERY_APM_DATA);

			// Only ids above zero are updated; -1 (never added) and 0 both return false.
			if (m_queryApmData.queryid > 0)
				{
				// ...assume valid query id for now

				if (apmapi == null)
					{
					apmapi = new CyviVia.ManagementSuite.Database.APMAPI( db );
					}
				// check that id is valid
				if (apmapi.GetQuery( m_queryApmData.queryid, out apmdata))
					{
					// valid id
					bool modSuccess = apmapi.ModifyQuery( m_queryApmData );
					// The extension columns are written only after the standard record was
					// modified; a failure in either step returns false.
					if (modSuccess)
						retval = DbUpdateExtensions(db);
					}
				}
				
			return( retval );
			}

		// for supporting additional information...
		// procedural details...(!)
		private bool DbUpdateExtensions( CyviVia.ManagementSuite.Database.CyviViaDatabase db )
			{
			// Writes the current flags, as an int, and the link attribute into the
			// APM_POLICY_QUERY row keyed by the query id, so queryid must already hold the stored
			// id; any exception is logged and returned as false.
			bool retval = false;
			try
				{
				db.ExecuteUpdate( "APM_POLICY_QUERY",
							new string[] {	"QUERYFLAGS",
											"QUERYATTR"},
							new object[] {	(int)m_queryFlags,
											m_linkAttr }, 
							m_queryApmData.queryid);
				retval = true;	
				}
			catch( System.Exception e )
				{
				CyviVia.ManagementSuite.Database.RollingLog.Log("LdapSavedQueryData error while updating database - {0}", e.Message);
				}
			return( retval );
			}

			
		// validate query structure
		public bool ValidateAsLdapQuery( bool queryIdValid )
			{
			// Every condition must hold: LDAP type, a non-empty name, a non-empty root, a server
			// id above zero, and the link attribute rule. With queryIdValid true the id must be
			// above zero; with false, -1 is also accepted. Example: a new object with id -1, name
			// "Sales", a root and server 3 passes with false but fails with true.
			if( m_queryApmData.query_type == (int)CyviVia.ManagementSuite.Database.APM_QUERY_TYPE.LDAP
				&& m_queryApmData.query_name != null
				&& m_queryApmData.query_name.Length > 0
				&& ((!queryIdValid && m_queryApmData.queryid == -1 ) || // not added id
					 m_queryApmData.queryid > 0)  && // previously added query id
				StringNotEmpty( m_queryApmData.queryRootData )
				&& m_queryApmData.ldap_server_id > 0
				&& ValidateAttributeScopedQuery()
				)
				{
				return( true );
				}
			return( false );
			}

		private bool ValidateAttributeScopedQuery()
			{
			// A query without the AttributeScopedQuery bit always passes; with it, only a non-null
			// link attribute is required, so an empty string still passes.
			return( ((m_queryFlags & LdapSavedQueryFlags.AttributeScopedQuery) == 0) || // not attr-scoped
					(m_linkAttr != null) );
			}

		// utilities

		// valid string and non-empty
		private bool StringNotEmpty( string s )
			{
			return( s != null && s.Length > 0 );
			}
			

		// collation support
		public int CompareTo( LdapSavedQueryData queryData )
			{
			// -1 is returned whenever the argument or either name is null, so those cases always
			// report this instance as lower.
			int order = -1;
			
			if (queryData != null && 
				queryData.m_queryApmData.query_name != null &&
				m_queryApmData.query_name != null)
				{
				// Names are compared ignoring case under the invariant culture: "alpha" against
				// "ALPHA" gives 0, and "alpha" against "beta" gives a negative number.
				order = String.Compare(
												m_queryApmData.query_name,
												queryData.m_queryApmData.query_name,
												System.StringComparison.InvariantCultureIgnoreCase);
				}

			return( order );
			}
			
		private static string UrlToDn( string url )
			{
			string dnPart = null;
			if (url != null && url.Length > 0)
				{
				// Treats url as ldap://server/dn?query...
				string [] urlParts = url.Split( '/' );
				if (urlParts.Length >= 4)
					{
					string [] dnParts = urlParts[3].Split( '?' ); // just get dn component for now
					dnPart = dnParts[0];
					}
				else if (urlParts.Length == 3)
					{
					// special case, ...e.g. LDAP://server169?dn
					string [] dnParts = urlParts[2].Split( '?' ); // just get dn component for now
					dnPart = dnParts[0];
					}
				}
			return (dnPart);
			}
			
		private static string ServerDnToUrl( string server, string dn )
			{
			string url = null;
			if (server != null && server.Length > 0 && dn != null && dn.Length > 0 )
				{
				// checks if server already qualified
				if (server.StartsWith( "LDAP://", System.StringComparison.InvariantCultureIgnoreCase))
				    {  // feel free to do other sanity checks in future
					url = String.Format("{0}/{1}", server, dn);
					}
				else 
					{
					url = String.Format( "LDAP://{0}/{1}", server, dn );
					}
				}
			return( url );
			}


		//----- static methods
		//   remove saved ldap query from cyvivia console db
		//   supports deleting un-added queries by name
		public static bool DeleteFromDatabase( CyviVia.ManagementSuite.Database.CyviViaDatabase database, string queryName  )
			{
			bool retval = false;

			// A null or empty name deletes nothing and returns false; otherwise the query is found
			// by name and deleted by its id, and any exception is logged and returned as false.
			if (queryName != null && queryName.Length > 0)
				{
				try
					{
					CyviVia.ManagementSuite.Database.APMAPI qry = new CyviVia.ManagementSuite.Database.APMAPI( database);
					CyviVia.ManagementSuite.Database.QUERY_APM_DATA qryData = default(CyviVia.ManagementSuite.Database.QUERY_APM_DATA);
					// get query by name...
					bool success = qry.GetQueryByName( queryName, out qryData );
					if (success)
						{
						retval = qry.DeleteQuery( qryData.queryid );
						}
					}
				catch (System.Exception e)
					{
					CyviVia.ManagementSuite.Database.RollingLog.Log("LdapSavedQueryData could not delete query {0} - {1}", queryName, e.Message );
					}
				}

			return( retval );
			}

		//   rename (db only) ldap query (include renaming in config op in calling code) supports un-added queries
		private static bool CheckNonEmptyString( ref string str, string onNull, string onEmpty )
			{
			// Returns true only for a non-empty string; otherwise it replaces the caller's
			// variable with a placeholder so log messages can show the bad value, e.g. null
			// becomes "<null>".
			if (str != null)
				{
				if (str.Length != 0 )
					{
					return true;
					}
				else
					{
					str = onEmpty;
					}
				}
			else
				{
				str = onNull;
				}
			return ( false );
			}
		private static bool CheckNonEmptyString( ref string str )
			{
			return( CheckNonEmptyString ( ref str, "<null>", "<empty>" ) );
			}
		
		public static bool RenameInDatabase( CyviVia.ManagementSuite.Database.CyviViaDatabase database, string oldQueryName, string newQueryName )
			{
			bool retval = false;
			System.Exception failException = null;
			// Both names are passed by ref so that a null or empty one becomes its placeholder
			// before the failure log below prints it; only the local parameters change.
			if (CheckNonEmptyString( ref oldQueryName) && 
				CheckNonEmptyString( ref newQueryName ))
				{
				try
					{
					CyviVia.ManagementSuite.Database.APMAPI qry = new CyviVia.ManagementSuite.Database.APMAPI( database);
					CyviVia.ManagementSuite.Database.QUERY_APM_DATA qryData = default(CyviVia.ManagementSuite.Database.QUERY_APM_DATA);
					// get query by name...
					bool success = qry.GetQueryByName( oldQueryName, out qryData );
					if (success)
						{
						// The record found under the old name keeps its id, so ModifyQuery renames
						// that same query; an unknown old name leaves retval false.
						qryData.query_name = newQueryName;
						retval = qry.ModifyQuery( qryData );
						}
					}
				catch (System.Exception e)
					{
					failException = e;
					}
				}
			// Every failure ends in one log line: bad names, a query not found, a false modify or
			// an exception. The exception text is appended only when one was caught.
			if (!retval)
				{
				string exceptionMessage = "";
				if (failException != null)
					{
					exceptionMessage = String.Format( " - {0}", failException.Message );
					}
				CyviVia.ManagementSuite.Database.RollingLog.Log("LdapSavedQueryData could not rename query '{0}' to '{1}'{2}", 
																					oldQueryName, newQueryName, exceptionMessage );
				}

			return( retval );
			}


		// constructors
		// initializes everything to 'invalid' (this is new object, no query added) state
		private LdapSavedQueryData()
			{
			// Flags start at zero and the link attribute at null, so a new object fails
			// ValidateAsLdapQuery until its name, root and server are set.
			m_queryApmData.queryid = -1; // fixes SR 4476 (blank query id getting written)
			// required (see client code)
			m_queryApmData.queryData = "()";
			}

		// generators
		// supports creating from string denotation
		// no - string types are a bad idea...

		// empty new object (for new additions)
		public static LdapSavedQueryData NewEmptyQueryData()
			{
			// Returns the not-yet-added state set by the private constructor; callers fill in the
			// properties and then call DbAdd.
			return ( new LdapSavedQueryData() );
			}


		// new object from standard query data
		public static LdapSavedQueryData NewFromStdQueryData( CyviVia.ManagementSuite.Database.CyviViaDatabase db,
																					CyviVia.ManagementSuite.Database.QUERY_APM_DATA stdQueryData )
			{
			LdapSavedQueryData newQueryInfo = null;
			// A record of any other query type gives null.
			if (stdQueryData.query_type == (int)CyviVia.ManagementSuite.Database.APM_QUERY_TYPE.LDAP)
				{
				try
					{
					// get extended query stuff
					newQueryInfo = new LdapSavedQueryData();
					// The standard record replaces the constructor's defaults, including the -1
					// id, before the extension columns are read.
					newQueryInfo.m_queryApmData = stdQueryData;
					// Reads the extension row for this id; a NULL column leaves its default, zero
					// flags or a null link attribute.
					System.Data.DataRow extendedInfo = db.ExecuteRowP("SELECT QUERYFLAGS, QUERYATTR FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?", stdQueryData.queryid);
					object val;
					val = extendedInfo["QUERYFLAGS"];
					if (val != null && val != System.DBNull.Value)
						{
						newQueryInfo.m_queryFlags = (LdapSavedQueryFlags)(Convert.ToInt32( val ));
						}
					val = extendedInfo["QUERYATTR"];
					if (val != null && val != System.DBNull.Value)
						{
						newQueryInfo.m_linkAttr = Convert.ToString( val );
						}
					}
				catch (System.Exception e)
					{
					// After an exception the error is logged, but the partly filled object, which
					// already holds the standard record, is still returned.
					CyviVia.ManagementSuite.Database.RollingLog.Log("LdapSavedQueryData error loading extended query information for {0}: {1}", stdQueryData.queryid, e.Message);
					}
				}

			return( newQueryInfo );
			}


		// new object from unique query id
		public static LdapSavedQueryData NewFromQueryId( CyviVia.ManagementSuite.Database.CyviViaDatabase db, int queryId )
			{
			CyviVia.ManagementSuite.Database.QUERY_APM_DATA stdQueryData = default(CyviVia.ManagementSuite.Database.QUERY_APM_DATA);
			LdapSavedQueryData newQueryData = null;
			CyviVia.ManagementSuite.Database.APMAPI qapi = new CyviVia.ManagementSuite.Database.APMAPI( db );
			CyviVia.ManagementSuite.Database.LDAP_SERVER_DATA server = default(CyviVia.ManagementSuite.Database.LDAP_SERVER_DATA);
			// All four checks must pass: the query exists with a positive id, and its LDAP server
			// record exists with a positive id. Otherwise null is returned and no extension
			// columns are read.
			if (	qapi.GetQuery( queryId, out stdQueryData ) &&
					stdQueryData.queryid > 0 &&
					qapi.GetLdapServer( stdQueryData.ldap_server_id, out server) &&
					server.ldap_server_id > 0 )
				{ // server is still in cyvivia console database, we can do fast query
				// timeout if this IS a really long operation...
					newQueryData = NewFromStdQueryData( db, stdQueryData );
				}
				// else erroneous query id or server does not exit in cyvivia console database
			return( newQueryData );
			}

		// new object from unique query id + connection string
		public static LdapSavedQueryData NewFromQueryId( string connectionString, int queryId )
			{
			LdapSavedQueryData newQueryData = null;

			// A new provider is built from the connection string on each call; a null Database
			// leaves the result null.
			CyviVia.ManagementSuite.Data.DatabaseProvider db = new CyviVia.ManagementSuite.Data.DatabaseProvider( connectionString );
			if (db != null && 
				db.Database != null)
				{
				newQueryData = NewFromQueryId( db.Database, queryId );
				}

			return( (newQueryData));
			}

		// ...from query name
		public static LdapSavedQueryData NewFromQueryName( CyviVia.ManagementSuite.Database.CyviViaDatabase db, string queryName )
			{
			CyviVia.ManagementSuite.Database.QUERY_APM_DATA stdQueryData = default(CyviVia.ManagementSuite.Database.QUERY_APM_DATA);
			LdapSavedQueryData newQueryData = null;
			CyviVia.ManagementSuite.Database.APMAPI qapi = new CyviVia.ManagementSuite.Database.APMAPI( db );

			// std queries allow only one name of a given type (thank you)
			if (qapi.GetQueryByName (queryName, out stdQueryData))
				{
				// Unlike NewFromQueryId, this path does not check the LDAP server record; a name
				// not found gives null.
				newQueryData = NewFromStdQueryData( db, stdQueryData );
				}


			return( newQueryData );
			}

		// ...for ldap queries on cyvivia console database
		public static System.Collections.Generic.List<LdapSavedQueryData> NewExtendedQueryList(
				CyviVia.ManagementSuite.Database.CyviViaDatabase db, LdapSavedQueryFlags requiredFlags )
			{
			System.Collections.Generic.List<LdapSavedQueryData> qList =
				new System.Collections.Generic.List<LdapSavedQueryData>();

			try
				{
				// All rows are read, then filtered in memory by their flags.
				System.Data.DataTable qIds = db.ExecuteDataTable("SELECT APM_POLICY_QUERY_IDN, QUERYFLAGS FROM APM_POLICY_QUERY");


				foreach( System.Data.DataRow r  in qIds.Rows)
					{
					object val;
					val = r["QUERYFLAGS"];
					if (val != null && val != System.DBNull.Value)
						{
						LdapSavedQueryFlags flags = (LdapSavedQueryFlags)(Convert.ToInt32( val ));
						// A row is kept only when every required bit is set in its flags. Example:
						// requiring AttributeScopedQuery matches stored flags holding that bit
						// plus any others; requiring zero matches every row. Rows with NULL flags
						// are always skipped.
						if (( flags & requiredFlags) == requiredFlags )
							{
							// this is was as fast as i could come up with w/o more digging...
							// the level of search filtering is completely reasonable (since
							// its at a database level)
							val = r["APM_POLICY_QUERY_IDN"];
							if (val != null && val != System.DBNull.Value)
								{
								// Each match is reloaded through NewFromQueryId, which gives null
								// for a missing query or server, and that null is added to the
								// list as is.
								LdapSavedQueryData newQ = NewFromQueryId( db, Convert.ToInt32( val ));
								qList.Add( newQ );
								}
							}
						}
					}
				}
			catch (System.Exception)
				{
				// An exception stops the scan; the error is logged and the entries collected so
				// far are returned.
				CyviVia.ManagementSuite.Database.RollingLog.Log("LdapSavedQueryData error generating extended query list");
				}

			return( qList );
			}
			
		// like NewExtendedQueryList(...) but returns a list of just the names of the appropriate queries...
		// ...for ldap queries on cyvivia console database
		public static System.Collections.Generic.List<string> NewExtendedQueryNameList(
				CyviVia.ManagementSuite.Database.CyviViaDatabase db, LdapSavedQueryFlags requiredFlags )
			{
			System.Collections.Generic.List<string> qList =
				new System.Collections.Generic.List<string>();

			try
				{
                // Uses the same flag filter as NewExtendedQueryList, but returns names straight
                // from the rows without reloading each query or checking its server.
                System.Data.DataTable qIds = db.ExecuteDataTable("SELECT QUERY_NAME, QUERYFLAGS FROM APM_POLICY_QUERY");
				foreach( System.Data.DataRow r  in qIds.Rows)
					{
					object val;
					val = r["QUERYFLAGS"];
					if (val != null && val != System.DBNull.Value)
						{
						LdapSavedQueryFlags flags = (LdapSavedQueryFlags)(Convert.ToInt32( val ));
						if (( flags & requiredFlags) == requiredFlags )
							{
							val = r["QUERY_NAME"];
							if (val != null && val != System.DBNull.Value)
								{
								string newQ = Convert.ToString( val );
								qList.Add( newQ );
								}
							}
						}
					}
				}
			catch (System.Exception)
				{
				CyviVia.ManagementSuite.Database.RollingLog.Log("LdapSavedQueryData error generating extended query list");
				}

			return( qList );
			}

		// check if a query exists
		public static bool CheckQueryNameExists( CyviVia.ManagementSuite.Database.CyviViaDatabase db, string queryName )
			{
			// Counts rows whose QUERY_NAME equals the argument, passed as a query parameter; the
			// database's own collation decides the match.
			int matches = db.ExecuteScalarP( "SELECT COUNT(*) from APM_POLICY_QUERY WHERE QUERY_NAME = ?", queryName);
			return( matches > 0 );
			}

		// get query name from query ID
		public static string GetQueryNameFromQueryID( CyviVia.ManagementSuite.Database.CyviViaDatabase db, int queryID)
			{
			// Returns the QUERY_NAME value of the row with this id as text.
			return db.ExecuteRowP("SELECT QUERY_NAME from APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?", queryID)["QUERY_NAME"].ToString();
			}
		
		}
		
/*------------------------------------------------------------------------
							DSEntryId
  Encapsulates a DS-method-specific identifier for an object (e.g. ldap dn or AD object guid)
  along with information defining the namespace in which the identifier is valid.
------------------------------------------------------------------------*/
	public class DSEntryId
		{
		/// <summary>
		/// Either a DN or a 32-character hex GUID, as _entryIdType tells.
		/// </summary>
		private string _entryId;
		private DSEntryType _entryIdType;
		/// <summary>
		/// The namespace identifier, taken as a tree's DNS name when _nsIdType is
		/// AD_TREE_BY_DNS_NAME.
		/// </summary>
		private string _nsId;
		private DSNamespaceType _nsIdType;

		//   entry object value
		public string EntryId 
			{ 
				get {return ( _entryId );}
				
				set
					{
					// Assigning null stores nothing: it resets all four fields to the blank state,
					// so the types and the namespace are lost as well.
					m_filter = null;
					if (value != null)
						_entryId = value;
					else
						Reset();
					}
			}
			
		//   entry type
		public DSEntryType entryIdType
			{	
				get {return( _entryIdType );}
				
				set
					{
					// Assigning ENTRY_UNKNOWN likewise clears the whole id, not just the type.
					if (value != DSEntryType.ENTRY_UNKNOWN)
						{
						_entryIdType = value;
						}
					else
						{
						Reset();
						}
					}
			}
		
		//   namespace root representation
		public string nsId 
			{ 
				get { return( _nsId);}
				
				set
					{
					// Assigning null here also resets all four fields.
					if (value != null)
						_nsId = value;
					else
						Reset();
					}
			}
		
		//   namsepace representation type
		public DSNamespaceType nsIdType 
			{ 	
				get { return ( _nsIdType); }
				
				set
					{
					// Assigning NAMESPACE_UNKNOWN also resets all four fields.
					if (value != DSNamespaceType.NAMESPACE_UNKNOWN)
						{
						_nsIdType = value;
						}
					else
						{
						Reset();
						}
					}
			}
		
		public bool Valid
			{
			get
				{ return( _entryId != null && _entryId.Length > 0 && _entryIdType != DSEntryType.ENTRY_UNKNOWN &&
					    ((_nsId != null && _nsId.Length > 0) || _nsIdType != DSNamespaceType.NAMESPACE_UNKNOWN) );
				}
			}
		
		// conversions
		public string AsFilter
			{
			get
				{
				// The filter is built on the first read and stored in m_filter; later reads return
				// that stored string.
				if (m_filter == null)
					{
					if (EntryId != null )
						{
						// An '=' marks a DN: "cn=x,dc=y" gives "(distinguishedName=cn=x,dc=y)".
						// Anything else is treated as GUID hex and escaped, and hex that is not
						// exactly 32 characters gives "(objectGuid=)".
						if (EntryId.Contains( "=" ))
							// must want a distinguished name entry
							m_filter = String.Format("(distinguishedName={0})", EntryId );
						else
							m_filter = String.Format("(objectGuid={0})", GetLdapFilterMatchingString( EntryId ) );
						}
					else
						{
						// A null EntryId, possible through the four-argument constructor, gives an
						// empty string and stores nothing.
						return (String.Empty);
						}
					}
				return (m_filter);
				}
			}
		
		private string m_filter;
		
		//   in the form LDAP://[server/][<GUID=<guid_str>>|<dn>]
		//   where
		//     [...] is optional
		//     <guid_str is a 32 char hex string>
		//     <dn> is ldap-style portion of full dn e.g. "ou=sub,ou=parent,ou=child"
		//     server is an fqdn
		// optServerAddress - in the form "[LDAP://]<fqdn>", forces the address part of the 
		// URL to be this string- if there is an inconsistency. Note that it can be an empty string, and the
		// LDAP prefix is optional.
		public string AsUrl( string optServerAddress )
			{
			string server = null;
			string id = null;
			
			if (optServerAddress != null && 
				optServerAddress.Length > 0)
				{
				if (optServerAddress.StartsWith( "LDAP://", System.StringComparison.InvariantCultureIgnoreCase ))
					{
					optServerAddress = optServerAddress.Substring( "LDAP://".Length );
					}
				server = String.Format("{0}/", optServerAddress);
				}
			else if (nsId != null && nsIdType == DSNamespaceType.AD_TREE_BY_DNS_NAME)
				{
				server = String.Format("{0}/", nsId );
				}
			else
				{
				server = String.Empty; // no server information
				}
				
			// Only GUID and DN types are converted; ENTRY_UNKNOWN leaves id null, and the method
			// returns an empty string.
			switch (entryIdType)
				{
				case DSEntryType.AD_OBJECT_GUID:
					id = String.Format("<GUID={0}>", EntryId );
					break;
				case DSEntryType.GENERIC_DN:
					id = EntryId;
					break;
				}
				
			if (id != null)
				{
				return (String.Format( "LDAP://{0}{1}", server, id ));
				}
			else // unimplemented conversion type
				return( String.Empty );
			}
			
		// (static utility methods)
		// Deals with ldapv3 special requirements regarding non-intuitive 'filter encoding' of guids.
		public static string GetLdapFilterMatchingString( string hex)
			{
			// Null input, or input that is not exactly 32 characters, gives an empty string; the
			// characters are not checked for being hex.
			if (hex != null && hex.Length == 32 )
				{
				System.Text.StringBuilder escapedHex = new System.Text.StringBuilder( (32 * 3) / 2 );
				// Each of the 16 character pairs gets a leading backslash, so
				// "00112233445566778899aabbccddeeff" becomes "\00\11\22…", 48 characters, the
				// capacity reserved above.
				for (int i = 0; i < 32; i+=2 )
					{
					escapedHex.Append('\\');
					escapedHex.Append(hex.Substring( i, 2 ));
					}
				return( escapedHex.ToString() );
				}
			else 
				return( String.Empty );
			}
		
		
		// constructors
		public DSEntryId( String objectEntryId, DSEntryType objectEntryIdType, String containingNamespaceId, DSNamespaceType containingNamespaceIdType )
			{
			_entryId	= objectEntryId;	
			_entryIdType= objectEntryIdType;

			// When no type is given it is guessed from the id; the namespace fields are taken as
			// given, even null.
			if (_entryIdType == DSEntryType.ENTRY_UNKNOWN)
				{
				_entryIdType = GuessEntryIdType( _entryId );
				}
			_nsId		= containingNamespaceId;	
			_nsIdType	= containingNamespaceIdType;
			} 
			
		private static DSEntryType GuessEntryIdType( string entryId )
			{
			if (entryId != null && entryId.Length > 0)
				{
				// Any '=' means a DN; every other non-empty string is taken as a GUID without its
				// form being checked. Null or empty gives ENTRY_UNKNOWN.
				if (entryId.Contains("="))
					{
					return( DSEntryType.GENERIC_DN );
					}
				else
					{
					return( DSEntryType.AD_OBJECT_GUID );
					}
				}
			return( DSEntryType.ENTRY_UNKNOWN );
			}
			
		// initial state is 'blank / unknowns'
		public DSEntryId()
			{
			Reset();
			}
			
		public void Reset()
			{
			// The blank state uses empty strings rather than null, so Length checks on a reset
			// object do not throw.
			_entryId = String.Empty;
			_entryIdType = DSEntryType.ENTRY_UNKNOWN;
			_nsId = String.Empty;
			_nsIdType = DSNamespaceType.NAMESPACE_UNKNOWN;
			}



		// additional constructors, 'from' constructors for various Microsoft/dotNET types

		// from directory entry with hints
		public static DSEntryId NewFromDirectoryEntry( System.DirectoryServices.DirectoryEntry directoryEntry, DSEntryType objectEntryIdType, string containingNamespaceId, DSNamespaceType containingNamespaceIdType )
			{
			DSEntryId entryId = null;
			if (directoryEntry != null)
				{
				entryId = new DSEntryId();
				// this probably won't work for new (unsubmmited) parents and other situations...(e.g.
				// virtual OUs) - reacts to the 'hint' rather than any intrinsic properties of the entry.
				switch (objectEntryIdType)
					{
					case DSEntryType.AD_OBJECT_GUID:
						entryId._entryId = directoryEntry.NativeGuid.ToString();
						break;

					case DSEntryType.ENTRY_UNKNOWN:
					case DSEntryType.GENERIC_DN:
						// defaults to (short) generic dn type on unknown queries
						{
						System.DirectoryServices.PropertyValueCollection dnCollection = directoryEntry.Properties["distinguishedName"];
						if (dnCollection != null && dnCollection.Count > 0)
							{
							entryId._entryId = dnCollection[0].ToString();
							}
						}
						break;

					default: // no conversion
						break;
					}
			
				// was conversion successful?
				if (entryId._entryId != null && entryId._entryId.Length > 0)
					{
					// On success the hint itself becomes the type, so an ENTRY_UNKNOWN hint gives
					// an entry whose type stays unknown even though a DN was read.
					entryId._entryIdType = objectEntryIdType;
					entryId._nsId = containingNamespaceId;
					entryId._nsIdType = containingNamespaceIdType;
					}
				else
					{ // reject entries we can't find ids for w/ current hint
					// When no id was found the result is null, not a blank object.
					entryId = null;
					}
				}
			return ( entryId );
			}
			
		// from directory entry by template
		public static DSEntryId NewFromDirectoryEntry( System.DirectoryServices.DirectoryEntry directoryEntry, DSEntryId templateEntryId )
			{
			// The template supplies only its types and namespace; its own entry id is ignored. A
			// null template throws when its properties are read.
			return ( NewFromDirectoryEntry( directoryEntry, templateEntryId.entryIdType,
										 templateEntryId.nsId, templateEntryId.nsIdType ));
			}
		// from directory entry by self template! (practically, never changing this thru )
		public DSEntryId NewFromDirectoryEntry( System.DirectoryServices.DirectoryEntry directoryEntry)
			{
			// Reuses this object's types and namespace for another entry; this object is not
			// changed.
			return( NewFromDirectoryEntry( directoryEntry, this ));
			}

		// from search result entry with hints
		public static DSEntryId NewFromSearchResultEntry( System.DirectoryServices.Protocols.SearchResultEntry searchResultEntry, DSEntryType objectEntryIdType, string containingNamespaceId, DSNamespaceType containingNamespaceIdType )
			{
			DSEntryId entryId = null;
			if (searchResultEntry != null)
				{
				entryId = new DSEntryId();
				// note: dn retrievals are case insensitive
				// guid retrievals appear to be quasi-case insensitive  (unverified)
				switch (objectEntryIdType)
					{
					case DSEntryType.AD_OBJECT_GUID:
						entryId._entryId = null;
						// handle byte-typed guid str
						// very possible to be empty
						try
							{
							// The objectGuid attribute arrives as bytes and is turned into text by
							// the hex-string converter; a NullReferenceException while reading it
							// leaves the id null, so null is returned below.
							entryId._entryId = DSSyntaxConverter.Converters.HexString.GetAsString( (byte [])(searchResultEntry.Attributes["objectGuid"][0]) );
							}
						catch (System.NullReferenceException)
							{
							// we don't care, just failed to get account guid !
							}

						break;

					case DSEntryType.ENTRY_UNKNOWN:
					case DSEntryType.GENERIC_DN:
						// For DN or unknown hints, the entry's DistinguishedName is used directly.
						entryId._entryId = searchResultEntry.DistinguishedName;
						break;

					default:
						break; // no conversion
					}
			
				// was conversion successful?
				if (entryId._entryId != null && entryId._entryId.Length > 0)
					{
					entryId._entryIdType = objectEntryIdType;
					entryId._nsId = containingNamespaceId;
					entryId._nsIdType = containingNamespaceIdType;
					}
				else
					{
					entryId = null;
					}
				}
			return ( entryId );
			}
			
		// from search result entry by template
		public static DSEntryId NewFromSearchResultEntry( System.DirectoryServices.Protocols.SearchResultEntry searchResultEntry, DSEntryId templateEntryId )
			{
			return ( NewFromSearchResultEntry( searchResultEntry, templateEntryId.entryIdType,
										 templateEntryId.nsId, templateEntryId.nsIdType ));
			}
		
		// from search result entry by self template!
		public DSEntryId NewFromSearchResultEntry( System.DirectoryServices.Protocols.SearchResultEntry searchResultEntry)
			{
			return( NewFromSearchResultEntry( searchResultEntry, this ));
			}
		
		// supports generated from url 
		public static DSEntryId NewFromUrl( string url )
			{
			DSEntryId entryId = null;
			if (url != null)
				{
				url = url.Trim();
				// temp, client will depend on protocol in future
				if (url.StartsWith( "LDAP://", System.StringComparison.InvariantCultureIgnoreCase ))
					{
					url = url.Substring( "LDAP://".Length );
					// url should be in form "[ds: fqdns (etc.) and /]<s*unknown thingit>
					// where <s*unknown thingit> is
					// * 'GUID=<32 hex digits>' for ActiveDirectory guid types
					// * everything to the end of the remainder of the string for DNs

					string[] urlParts = url.Split( '/' );
					string dsName = null;
					string refName = null;

					entryId = new DSEntryId();
					if (urlParts.Length == 1)
						{ // no dsName
						refName = urlParts[0];
						entryId._nsId = String.Empty;
						entryId._nsIdType = DSNamespaceType.NAMESPACE_UNKNOWN;
						}
					else
						{// with dsName
						refName = urlParts[1];
						entryId._nsId = urlParts[0];
						entryId._nsIdType = DSNamespaceType.AD_TREE_BY_DNS_NAME;
						}

					// parse left off  query portion for now
					refName = refName.Split('?')[0];
					// check for special <str>-encapsulated case...
					if (refName.Length == (32 + 2) && refName[0] == '<' && refName[refName.Length - 1] == '>' )
						{
						// Only a 34-character value wrapped in '<' and '>' counts as a GUID, and
						// the 32 characters inside become the id. Any other value, once its '?'
						// part is dropped, is kept whole as a DN.
						entryId._entryId = refName.Substring( 1, 32 );
						entryId.entryIdType = DSEntryType.AD_OBJECT_GUID;
						}
					// ...otherwise, send dn straight thru
					else
						{
						entryId._entryId = refName;
						entryId.entryIdType = DSEntryType.GENERIC_DN; // ignore everything upto dn now...
						}
					}
				}
			return( entryId );
			}
		
		// static methods 
		// either params null is a potential failure
		public static bool ValueEquals( Object lhs, Object rhs )
			{
			// True only when both are DSEntryId and all four fields match; strings are compared by
			// ordinal value, so DNs that differ only in case are unequal.
			if (lhs != null && rhs != null && lhs is DSEntryId && rhs is DSEntryId )
				{
				DSEntryId l = (DSEntryId)lhs;
				DSEntryId r = (DSEntryId)rhs;
				return( l._entryId == r._entryId && l._entryIdType == r._entryIdType 
						&& l._nsId == r._nsId && l._nsIdType == r._nsIdType );
				}
			return( false );
			}

		// ordinary comparison...
		public bool ValueEquals( Object rhs )
			{
			return( ValueEquals( this, rhs ));
			}

		public static System.Xml.XmlNode ToXML( DSEntryId entryId, System.Xml.XmlDocument parentDoc )
			{
			// Null is returned for a null id, a null document, or an id whose Valid is false. The
			// element built is not attached to parentDoc, so the caller must append it.
			if (entryId != null && entryId.Valid && parentDoc != null)
				{
				// Produces <ds-entry-id><entry-ref type=…>id</entry-ref><ns-ref
				// type=…>namespace</ns-ref></ds-entry-id>, the shape FromXml reads back.
				System.Xml.XmlElement dsEntry = parentDoc.CreateElement( "ds-entry-id" );

				System.Xml.XmlElement e = parentDoc.CreateElement( "entry-ref" );
				e.SetAttribute("type", GetEntryTypeAsString( entryId._entryIdType ) );
				e.AppendChild( parentDoc.CreateTextNode( entryId._entryId ));
				dsEntry.AppendChild( e );

				System.Xml.XmlElement ns = parentDoc.CreateElement( "ns-ref" );
				ns.SetAttribute("type", "ad-tree" ); // hard-coded
				ns.AppendChild ( parentDoc.CreateTextNode( entryId._nsId ));
				dsEntry.AppendChild( ns );		

				return( dsEntry );
				}
			return( null );
			}
			
		public System.Xml.XmlNode ToXML( System.Xml.XmlDocument parentDoc )
			{
			return ( ToXML( this, parentDoc ) );
			}

		public bool FromXml( System.Xml.XmlNode entryNode )
			{
			return ( FromXml( new XmlNodeHandle( entryNode ) ) );
			}

		public bool FromXml( XmlNodeHandle entryNode)
			{
			// A node with any other local name leaves the object untouched and returns false.
			if (entryNode.LocalName == "ds-entry-id")
				{
				// Missing children or attributes read as empty strings, and unrecognised type
				// strings map to the unknown types; all four fields are overwritten before Valid
				// decides the result.
				_entryId = entryNode.SelectSingleNodeValue("entry-ref/text()");
				// no need for entertryNode to do the child nodes ourselves, since they're
				// qualified in the xpath...
				String typeAttribStr = entryNode.SelectSingleNodeValue("entry-ref/@type");
				_entryIdType = GetEntryTypeFromString( typeAttribStr );
				
				_nsId = entryNode.SelectSingleNodeValue("ns-ref/text()");
				// no need for entertryNode to do the child nodes ourselves, since they're
				// qualified in the xpath...
				typeAttribStr = entryNode.SelectSingleNodeValue("ns-ref/@type");
				_nsIdType = GetNsTypeFromString( typeAttribStr );

				return (Valid);
				}

			return ( false );
			}


		// XML - string conversions

		//#referred to in XmlParser.cs, XmlGenerator.cs
		public static string GetEntryTypeAsString( DSEntryType type )
			{
			// These strings must match GetEntryTypeFromString so that a written type reads back as
			// the same value.
			switch (type)
				{
				case DSEntryType.AD_OBJECT_GUID:
					return( "ad-guid" ); //hard-coded #referred to in XmlParser.cs, XmlGenerator.cs
				case DSEntryType.GENERIC_DN:
					return( "dn" );
				default:
					return( "unknown" );
				}
			}
			
		//#referred to in XmlParser.cs, XmlGenerator.cs
		public string GetEntryTypeAsString()
			{
			return( GetEntryTypeAsString( this._entryIdType ));
			}

		//#referred to in XmlParser.cs, XmlGenerator.cs
		public static DSEntryType GetEntryTypeFromString( string str )
			{
			if (str != null)
				{
				// Matching is exact and case-sensitive, so "AD-GUID" gives ENTRY_UNKNOWN.
				switch (str)
					{
					case "ad-guid": //hard-coded
						return( DSEntryType.AD_OBJECT_GUID );
					case "dn":
						return( DSEntryType.GENERIC_DN );
					}
				}
			return( DSEntryType.ENTRY_UNKNOWN );
			}
			
		//#referred to in XmlParser.cs
		public void SetDSEntryTypeFromString( string str )
			{
			this._entryIdType = GetEntryTypeFromString( str );
			}

		//#singleplace
		public static string GetNsTypeAsString( DSNamespaceType type )
			{
			switch (type)
				{
				case DSNamespaceType.AD_TREE_BY_DNS_NAME:
					return( "ad-tree" ); //#singleplace
				default:
					return( "unknown" );
				}
			}
			
		//#singleplace
		public string GetNsTypeAsString()
			{
			return( GetNsTypeAsString( this._nsIdType ));
			}

		//#singleplace
		public static DSNamespaceType GetNsTypeFromString( string str )
			{
			if (str != null)
				{
				// Only "ad-tree" is recognised; every other string, including "unknown", gives
				// NAMESPACE_UNKNOWN.
				switch (str)
					{
					case "ad-tree":
						return( DSNamespaceType.AD_TREE_BY_DNS_NAME );
					}
				}
			return( DSNamespaceType.NAMESPACE_UNKNOWN );
			}
			
		//##referred to in XmlParser.cs
		public void SetDSNsTypeFromString( string str )
			{
			this._nsIdType = GetNsTypeFromString( str );
			}

		//#singleplace
		// well known ds entry templates
		public static DSEntryId ActiveDirectoryTemplate =
			new DSEntryId( null, DSEntryType.AD_OBJECT_GUID, null, DSNamespaceType.AD_TREE_BY_DNS_NAME ); //#singleplace
		}

	public class XmlNodeHandle
	{
		/// <summary>
		/// May be null; each member checks Valid and returns a default rather than throwing.
		/// </summary>
		public System.Xml.XmlNode node;

		public XmlNodeHandle()
		{}
		public XmlNodeHandle(System.Xml.XmlNode containedXmlNode)
		{
			node = containedXmlNode;
		}

		public bool Valid { get { return ( node != null );} }

		public string SelectSingleNodeValue( string xpath, string defaultVal )
		{
			string retVal = defaultVal;
			if (Valid)
			{
				// XmlNode.Value holds content only for text and attribute nodes, so the xpath
				// should end in text() or @name; a matched element returns null rather than the
				// default.
				System.Xml.XmlNode prop = node.SelectSingleNode( xpath );
				if (prop != null)
				{
					retVal = prop.Value;
				}
			}
			return( retVal );
		}

		public string SelectSingleNodeValue( string xpath )
		{
			// A missing node gives String.Empty rather than null.
			return ( this.SelectSingleNodeValue( xpath, String.Empty ));
		}

		/// <summary>
		/// Static form of the same lookup, for a bare XmlNode that may be null.
		/// </summary>
		public static string SelectSingleNodeValue( System.Xml.XmlNode xmlNode, string xpath, string defaultVal )
		{
			string retVal = defaultVal;
			if (xmlNode != null)
			{
				System.Xml.XmlNode prop = xmlNode.SelectSingleNode( xpath );
				if (prop != null)
				{
					retVal = prop.Value;
				}
			}
			return( retVal );
		}

		public string Name
		{
			get
			{
				if (Valid)
				{
					return ( node.Name );
				}
				return( String.Empty );
			}
		}
		public string LocalName
		{
			get
			{
				if (Valid)
				{
					return ( node.LocalName );
				}
				return( String.Empty );
			}
		}
	}

	/*------------------------------------------------------------------------
							DSLinkAttributeDesc
	  Encapsulates Link Attribute specification for DS entities
	------------------------------------------------------------------------*/
	public class DSLinkAttrDesc
	{
		public string	LinkAttr;
		public string	DisplayName;
		public bool		Multiple;

		/// <summary>
		/// Shared instance built by the static constructor with an empty name and display name, so
		/// its Valid is false.
		/// </summary>
		public static DSLinkAttrDesc dft;		

		public DSLinkAttrDesc( string linkAttr, bool multiple)
		{
			LinkAttr = linkAttr;
			// The display name comes from DSLinkAttrSpec.GetResourceString for the attribute name;
			// if that returns null or empty, the descriptor is not Valid.
			DisplayName = DSLinkAttrSpec.GetResourceString( linkAttr );
			Multiple = multiple;
		}
		
		public DSLinkAttrDesc()
		{
			LinkAttr = String.Empty;
			DisplayName = String.Empty;
			Multiple = false;
		}

		static DSLinkAttrDesc()
		{
			dft = new DSLinkAttrDesc(); 
		}

		public bool MyValueEquals( DSLinkAttrDesc rhs )
		{
			// DisplayName is not compared, so two descriptors with the same attribute name and
			// multiplicity are equal whatever their display names.
			return( rhs != null && 
				(LinkAttr == rhs.LinkAttr) &&
				(Multiple == rhs.Multiple));
		}

		public bool Valid
		{
			get
			{
				return ( LinkAttr != null &&
						LinkAttr.Length > 0 &&
						DisplayName != null &&
						DisplayName.Length > 0);
			}
		}

	}
}
