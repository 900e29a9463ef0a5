/*
 * Saves named inventory queries and their field and sort rows for COM and .NET callers, and makes
 * sure related table rows exist, using language-aware lookups. A save runs from the public Save
 * methods into SaveQueryEx. SaveQueryEx opens an IDatabase, resolves the query id by name and asks
 * IDAL to build the SQL. ProcessQuery then writes the QUERY row and rewrites its QUERYFIELDS and
 * QUERYSORT rows through DoBNFArrays and InsSingleLongText. UserID, QueryType and Qualifiers reach
 * that path through instance fields, so one Query instance should not run two saves at once.
 * TableValue walks a tree of rows, finding each row by its column values (accepting translated
 * alternatives from an XML file) or inserting it, and passes each row's identity down to its
 * children as their foreign key.
 */
namespace CyviVia.DataServices.Database
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Diagnostics.Contracts;
	using System.Collections.Generic;
	using System.Text;
	using System.Xml;


	using IDALLib;


	/// <summary>
	/// Query is the COM-visible class that any client code ( probably in VB )
	/// uses to save and retrieve information to/from the database. It implements
	/// some interfaces that are meant to assist the developer in finding precisely
	/// the methods they need. The "Query" class does NOT inherit from either of
	/// the interfaces, because the method set to which the developer must be exposed
	/// is different for most of the other classes. In the vast majority of cases,
	/// this interface is the interface to which any code is compiled when using
	/// late binding.
	/// <para/>
	/// Whenever a new version of this code is compiled, it should be compiled with
	/// <c>ComVisible(true)</c> so that an appropriate interface and TLB file can be
	/// generated. Since the version of the TLB and the version of the assembly must
	/// be the same or VB6 code will throw interesting errors, the <c>AssemblyVersion</c>
	/// attribute (in AssemblyInfo.cs) must be incremented here. If this procedure is
	/// not followed correctly, clients will have troubles with automation errors
	/// attempting to access methods that are really there.
	/// </summary>
	/// <remarks>
	/// This class contains the ability to write and query metadata into the database.
	/// This need <b>NOT</b> be the CyviVia.ManagementSuite.Asset.AssetClass!
	/// <para/>
	/// All query/metadata methods can raise exceptions ( because they are COM-visible
	/// and all of those exceptions will have a nice managed->COM translation.
	/// <para/>
	/// There are a few notes of general interest about the functionality
	/// inside of this particular class. Common formats are for arrays of
	/// objects to be passed in for display names and (at times) qualifier
	/// lists. In many cases there are common patterns in the database with
	/// objects made from multiple tables being treated displayed as having
	/// singular format. The qualifier array is applied as textual BNF queries
	/// on <b>ALL</b> of the bound attributes. Thus, that would have to be
	/// specified as many times as there are tables if multiple tables are
	/// specified in the query.
	/// <para/>
	/// Display name arrays permit the multiple table attributes to have
	/// not-so-cryptic names as they are ouput in csv export files.
	/// <para/>
	/// A specific note on schema. Or rather on its timeliness. Security is
	/// not implemented in sufficient detail in this class and probably should
	/// not be fixed here. The class should be used to manage queries and
	/// metadata, rather than attempting any granularity in <c>UserID</c>.
	/// </remarks>
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
	[System.Runtime.InteropServices.Guid("B15CE6A4-4069-40e4-8AE9-C2F3F4184C8F")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public class Query : IQuery, IDisposable, IQueryCom
	{
		/// <summary>
		/// User id written to CONSOLEUSER_IDN and used in the name lookup; -1 makes IsQryNameUnique
		/// match on the name alone. SaveUserQuery sets it and leaves it at that value afterwards,
		/// while SaveQuery sets it to 1 only for its own call.
		/// </summary>
		private long UserID = 0;
		/// <summary>
		/// Query type written to the QUERYTYPE column by ProcessQuery; SaveUserQuery sets it and
		/// SaveQuery resets it to 0.
		/// </summary>
		private long QueryType = 0;
		private bool CheckLicensing = false;
		/// <summary>
		/// Per-field qualifier texts, matched by index to the field list in DoBNFArrays, so a
		/// non-null list needs at least as many entries as there are fields. It is non-null only
		/// while SaveUserQualifiedQuery runs.
		/// </summary>
		private ArrayList Qualifiers = null;

		/// <summary>
		/// When false, saving with query id -1 under a name that already exists throws inside
		/// SaveQueryEx instead of turning the save into an update of the existing query.
		/// </summary>
		private bool OverwriteQuery = true;
		/// <summary>
		/// Lets SaveQueryEx retry itself once after a failure; it is cleared during the retry so a
		/// second failure does not recurse again, and set back to true afterwards.
		/// </summary>
		private bool Retry = true;

		/// <summary>
		/// Create an instance of the data services class that can be addressed via COM.
		/// Therefore, this is the class that most non-.NET clients of the functionality
		/// will instantiate in order to conduct their business.
		/// <para/>
		/// This constructor creates a C++-based IDALLib.IDALRecordsetClass that will be wrapped
		/// and configured properly in just a moment when GetConnectionString() is called.
		/// </summary>
		/// <remarks>
		/// Nothing more complicated than that occurs, validation is performed after an
		/// optional call to <b>GetConnectionString()</b> method is called.
		/// </remarks>
		public Query()
		{
			// IDAL supplies the language and the translation and SQL-building calls used by every
			// save path, so it must exist before any of them runs.
			IDAL = new IDALRecordsetClass();
		}

		private void Dispose( bool disposing )
		{
			lock ( this )
			{
			}	
		}
		

		/// <summary>
		/// Close the query object down and start collecting the garbage.
		/// The assumption being that disposal implicitly means releasing
		/// the COM collateral it holds onto as well.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize( this );
			Dispose( true );
		}

		~Query()
		{
			Dispose( false );
		}

		#region Private Methods

		#region Used by SetMetadata

		/// <summary>
		/// Updates the passed in metadata row, or creates it if necessary with the passed in
		/// parameters. Uses a private inner function to prepare all the parameters and depending
		/// upon the passed type of the parameters, converts them appropriately to make an OleDbCommand
		/// that looks like an update or an insert with its parameterized query.
		/// </summary>
		/// <param name="strSQL">The first query string is to perform the update or the insert statement</param>
		/// <param name="parameterList">All of the parameters that will be applied to the strSQL command to be safely managed.</param>
		/// <param name="strIdentitySQL">The SQL required to return the identity of the last command executed on the server.</param>
		/// <returns></returns>
		private int Do2LongText(string strSQL, ArrayList parameterList, string strIdentitySQL)
		{
			// Stays 0 when no identity SQL is given, so 0 is the result for an update; a failed
			// statement or identity read throws to the caller.
			int retVal = 0;
			try
			{
				// The statement runs first so the identity query that follows reads the key this
				// insert just generated through the same IDatabase.
				this.Database.ExecuteNonQuery(strSQL, parameterList.ToArray());
				if (!string.IsNullOrEmpty(strIdentitySQL))
				{
					// The identity function returns an Int32 value. In SQL if the call to identity is successful the result 
					// will never be null regardless of the information returned by the provider. In Oracle if the call to
					// identity is not successful it can return a null value, so we have to check the returned value.
					object identity = this.Database.ExecuteScalar(strIdentitySQL, null);
					// The database answers a null value with 0, so 0 means no identity was read too.
					if (null == identity || DBNull.Value == identity || 0 == Convert.ToInt32(identity))
					{
						throw new InvalidOperationException("The identity of the inserted row could not be read.");
					}
					retVal = Convert.ToInt32(identity);
				}
			}
			catch (Exception e)
			{
				// Any exception from the statement or the identity read is passed on to the
				// caller, so no identity is returned for a failed insert.
				string s = e.Message;
				throw;
			}
			return retVal;
		}

		#endregion

		#region Datamodel Support

		/// <summary>
		/// Locates a query by name, can also be used to determine if the query is unique.
		/// </summary>
		/// <remarks>lUserID is new, and can be safely ignored by the caller ( and is ) because the UserID
		/// data member was recently added and shields clients from unnecessary complexity.</remarks>
		/// <param name="strName">Look for this name in the database</param>
		/// <param name="lUserID">The ID for who performs the SQL query.</param>
		/// <param name="lQueryID">By reference: if findable, the ID of the Query.</param>
		/// <returns>
		/// The logic is twisted (like other parts of IDAL) because if you wanted to know if
		/// the query existed, you have to call IsQryNameUnique() and if it returns false, then
		/// the proper code knows that another query with the same nome already is in the
		/// query table.
		/// </returns>
		private bool IsQryNameUnique(string strName, long lUserID, ref long lQueryID)
		{
			string strSQL		= string.Empty;
			ArrayList parameters = new ArrayList();
			bool retVal			= true;

			// If the UserID is not set (workaround to support UserID "AMI Admin", otherwise generate parameterized
			// options for the existing process in the IF relative to the UserID being zero. The ELSE will get both.
			if( -1 == lUserID )
			{
				// Don't pass the UserID optional argument into the method, apparently. select SOME fields
				// based on the name given in order to make sure this is unique ( to be ensured later ).
				strSQL	= "SELECT Query_Idn FROM Query WHERE Name = ?";
				parameters.Add(strName);
			}
			else
			{
				// Otherwise, append the UserID and search also on that as well. Note that the NAME portion of the
				// WHERE clause is put in so that the logic can determine that the query has been found.
				strSQL	= "SELECT Query_Idn FROM Query WHERE ConsoleUser_Idn = ? AND Name = ?";
				// Parameters are positional, so the user id is added before the name to match the
				// placeholder order in the statement above.
				parameters.Add(lUserID);
				parameters.Add(strName);
			}

			// These two lines essentially: should this query be unique create it, otherwise update the existing one.
			DataTable GetQueryId = Database.ExecuteDataTable( strSQL, parameters.ToArray() );

			// Note that the logic here is turned back around relative to the original code. In order to improve the
			// correctness of checking for duplicates found in the database, GetQueryID has its own procedure,
			// rather than being lumped in with IsQryNameUnique() logic.

			if( null != GetQueryId && 0 < GetQueryId.Rows.Count )
			{
				// Only the first matching row is used, and its id goes back to the caller through
				// the ref parameter; false then means a query with this name already exists.
				lQueryID = Convert.ToInt32( GetQueryId.Rows[0][0] );
				retVal = false;
			}

			// True means no row matched, and in that case lQueryID is left as the caller passed
			// it.
			return retVal;
		}

		/// <summary>
		/// DoBNFArrays(...) is a helper method to place proper BNF arrays into the database.
		/// It has slightly different behavior than its VB6 predecessor because it does the
		/// object handling more thoroughly.
		/// </summary>
		/// <param name="array">The array of data that contains the source data.</param>
		/// <param name="strSQL">The SQL INSERT query to perform.</param>
		/// <param name="q_id">The query ID that will be applied.</param>
		/// <param name="i_id">The ID of the insert ( usually 1, 2, 3, 4, but if 0, then not used ).</param>
		/// <param name="DispNames">The display names that are applied.</param>
		/// <param name="bSortArray">Flag that tells us whether we are applying an array of sorts or an array of parameters.</param>
		private void DoBNFArrays(ArrayList array, string strSQL, long q_id, long i_id, ArrayList DispNames, bool bSortArray)
		{
			string strOutput = string.Empty;
			string strDisplay = string.Empty;
			string strQualifier = string.Empty;
			// Counts the display names used; it only grows while x is below DispNames.Count, so it
			// always equals x and entry x of DispNames goes with entry x of the array.
			int nDispNamesCount = 0;

			/***
			 * We loop through the array of query conditions, translate each of them
			 * and if i_id is > 0, we also change i_id after each------>
			 */
			
			for( int x = 0; x <= array.Count - 1; ++x )
			{
				// Each entry is turned to text and translated into its stored form for IDAL's
				// current language; an empty result skips the insert below but still advances
				// i_id.
				strOutput = IDAL.TranslateBNF( ConnectionString , array[ x ].ToString() , IDAL.language , "DEF" );

				// When DispNames is null or shorter than the array, strDisplay is not assigned for
				// those entries and keeps its previous value, which starts empty.
				if( ( null != DispNames ) && ( x < DispNames.Count ))
				{
					strDisplay = IDAL.TranslateDisplayName( ConnectionString , DispNames[ nDispNamesCount ].ToString() , IDAL.language , "DEF" );
					nDispNamesCount++;
				}

				// Sort rows have no qualifier column, so qualifiers are translated only for field
				// rows, using the qualifier at the same index as the field.
				if( ( ! bSortArray ) && ( null != Qualifiers ) )
				{
					strQualifier = IDAL.TranslateQueryFilter( ConnectionString , Qualifiers[ x ].ToString() , IDAL.language , "DEF" );
				}

				// Example: a field list of two entries with DispNames {"Name","Size"} writes two
				// rows, each pairing field x with display name x and qualifier x.
				if( strOutput.Length > 0 )
				{
					//------<Also note , i_id is passed here to the InsSingleLongText, yet
					//for our purposes, the 2 out of the 4 cases, there is always an array in
					//place.
					InsSingleLongText( strSQL, strOutput , q_id , i_id , strDisplay , strQualifier , bSortArray);
				}

				// An i_id of 0 means the insert has no leading id column; a positive start such as
				// 1 numbers the rows 1, 2, 3 in order.
				if( i_id > 0 )
				{
					i_id += 1;  //---->Here
				}
			}
		}
		
		/// <summary>
		/// Inserts into the database the array that contains the BNF ( queries ).
		/// Used by the DoBNFArrays() method to do all of the work.
		/// </summary>
		/// <remarks>
		/// These can throw under OleDb exceptions, but that would mean something has
		/// gone dreadfully wrong.
		/// </remarks>
		/// <param name="strSQL">The SQL to perform at the OleDatabase</param>
		/// <param name="strBNF">The query syntax ( restrictive where ) that is being set into the database</param>
		/// <param name="q_id">The query id for which this bnf data item exists</param>
		/// <param name="i_id">A tracker ( primary key ) id that indicates which of four allowed BNF items we are on.</param>
		/// <param name="strDispName">The display name that the client has associated to this query.</param>
		/// <param name="strQualifier">The text-based qualification to restrict the where going forward.</param>
		/// <param name="bSortArray">set to 1 when we are dealing with a sort array.</param>
		private void InsSingleLongText( string strSQL, string strBNF, long q_id, long i_id, string strDispName, string strQualifier, bool bSortArray)
		{
			ArrayList parameterList = new ArrayList();
	
			// The leading id parameter is added only for a positive i_id, and the statement must
			// then begin with an extra placeholder. ProcessQuery passes 0, which leaves four
			// placeholders for fields and two for sorts.
			if( i_id > 0 )
			{
				OleDbParameter strIdn = new OleDbParameter();
				strIdn.Value = i_id;
				parameterList.Add( strIdn );
			}

			// Parameters are positional, so they are added in the column order of the INSERT:
			// optional id, query id, BNF text, then display name and qualifier.
			OleDbParameter q_idParm   = new OleDbParameter();
			q_idParm.Value			  = q_id;
			parameterList.Add(q_idParm);
			
			OleDbParameter strBNFParm = new OleDbParameter();
			strBNFParm.Value          = strBNF;
			parameterList.Add(strBNFParm);
			
			// Sort rows carry only the query id and the BNF text, matching the two-placeholder
			// QUERYSORT insert.
			if( !(bSortArray) )
			{
				OleDbParameter strDispNameParm = new OleDbParameter();
				strDispNameParm.Value          = strDispName;
				parameterList.Add(strDispNameParm);

				OleDbParameter strQualifierParm = new OleDbParameter();
				strQualifierParm.Value			= strQualifier;
				parameterList.Add(strQualifierParm);
			}
			// Uses the Database that SaveQueryEx sets, so this runs only inside a save that has
			// opened one; failures propagate to ProcessQuery.
			Database.ExecuteNonQuery(strSQL, parameterList.ToArray() );
		}

		private bool IsOracle
		{
			get
			{
				// Decides which identity query ProcessQuery uses after an insert; reading it
				// requires Database to be set.
				return Database.IsOracle;
			}
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Returns the connection string to the calling code so that the caller
		/// can go directly to the database and work with it themselves. This method
		/// is <b>not</b> COM visible to VB6 through the interface set forth here,
		/// and instead uses a <c>Type Library Export Custom Attribute</c> that
		/// can be passed into the TLBEXP utility to make sure the attribute is
		/// applied properly.
		/// </summary>
		public string ConnectionString
		{
			set
			{
				_connectionString = value;
			}
			get
			{
				// The value comes from IDAL, and it is the connection string passed to every IDAL
				// translation call in this class.
				return IDAL.ConnectionString;
			}
		}

		private string _connectionString = string.Empty;

		private string _lang = string.Empty;

		private string CurrentLanguage
		{
			get
			{
				return _lang;
			}
		}

		private IDALRecordsetClass _idal;

		private IDALRecordsetClass IDAL
		{
			get
			{
				return _idal;
			}
			set
			{
				_idal = value;
			}
		}

		/// <summary>
		/// SaveQueryEx sets this at the start of each save and disposes it in its finally block, so
		/// the helper methods that read it must only run inside that window.
		/// </summary>
		private IDatabase _database;

		/// <summary>
		/// Gets and sets the IDatabase. This is used primarily with the Parameterized Query changes.
		/// </summary>
		private IDatabase Database
		{
			get
			{
				return _database;
			}
			set
			{
				_database = value;
			}
		}

		#endregion

		#region Public Methods

		#region Methods That Reference An Advanced Query Database

		/// <summary>
		/// Saves a user query. Whereas the old VB6 code had a fixed user ID that was applied
		/// to the database queries, there is a newer add(ed)/deprecated method to permit this
		/// against other users besides AMI Admin.
		/// </summary>
		/// <remarks>
		/// Note that the method defaults to using the fixed 1 <c>UserID</c> data member, because to implement
		/// more progress in this class would require changing the interfaces as passed into the method, which
		/// would break backward compatibility with support for data/export.dll which is based heavily on IDALLib
		/// and the save methods defined therein.
		/// <para/>
		/// What is obvious is the complexity involves an evolution: the user of this class might well do
		/// a query, assert some changes, then save query in place or as a new query maintaining a reference back
		/// to the originating query.
		/// </remarks>
		/// <param name="DispNames">An array of display names for the field names specified in FieldNames</param>
		/// <param name="query_id">The ID of the query to update</param>
		/// <param name="queryName">The name to assign to this query</param>
		/// <param name="strFilter">Query syntax as BNF where clause stands on its own without the "where" key phrase.</param>
		/// <param name="FieldNames">The attributes to select from the result set.</param>
		/// <param name="SortList">sortable attributes to specify in the result-set.</param>
		/// <param name="conStr">The connection string to use</param>
		/// <param name="lUserID">The user ID to apply to the updated schema if not current admin.</param>
		/// <param name="lQueryType">The type of query being conducted against the system.</param>
		/// <returns>Completion Indicator: count of success noises</returns>
		public int SaveUserQuery( string conStr, long query_id, string queryName, string strFilter, ArrayList FieldNames, ArrayList SortList, ArrayList DispNames, long lUserID, long lQueryType)
		{
			int nRetVal = 0;
			// UserID and QueryType reach ProcessQuery through these fields and are not restored
			// after the call, so they also apply to later saves made through SaveQueryEx on this
			// instance.
			UserID = lUserID;
			QueryType = lQueryType;
			CheckLicensing = false;

			try
			{
				// SaveQueryEx handles its own errors and returns -1 or the saved id, so this catch
				// only sees what escapes it; an exception here leaves the result at 0.
				nRetVal = SaveQueryEx(conStr, query_id, queryName, strFilter, FieldNames, SortList, DispNames);

			}
			catch(Exception e)
			{
				string s = e.Message;
			}

			if (CheckLicensing == false)
			{
				CheckLicensing = true;
			}
			
			// The id of the saved query, or -1 when the filter or name is null or the save
			// failed.
			return nRetVal;
		}

		/// <summary>
		/// Ordinarily SaveQuery(...) is used to conduct an update of some sort on the query passed in.
		/// Properly designed clients will looking for an new query number should this be returned from
		/// the query, and allow the user to attempt to save the query as new since the initial query
		/// has not been permanently modified through a Save event.
		/// </summary>
		/// <param name="conStr">The connection string to use.</param>
		/// <param name="query_id">This query will be updated when action is invoked in the database.</param>
		/// <param name="queryName">The name to give to this query</param>
		/// <param name="strFilter">The GrpFilter stored from advanced query UI that correpsonsds to the BNF pass in the where.</param>
		/// <param name="FieldNames">The attributes to select in the result file.</param>
		/// <param name="SortList">Sortable attributes specified in the query file based on the grammar from the FilterGrp class.</param>
		/// <returns></returns>
		public int SaveQuery( string conStr, long query_id, string queryName, string strFilter, ArrayList FieldNames, ArrayList SortList)
		{
			int nRetVal = 0;
			// The caller's UserID is kept so the fixed user id 1 applies only to this save;
			// QueryType is set to 0 and is not restored.
			long lOldUser = UserID;

			UserID = 1;
			QueryType = 0;

			// No display names are passed, so every field row is stored with an empty display
			// name.
			nRetVal = SaveQueryEx(conStr, query_id, queryName, strFilter, FieldNames, SortList, null);
			UserID = lOldUser;
			return nRetVal;
		}

		/// <summary>
		/// Attempts to save user query with an extra element in the arguments: the qualifier list.
		/// This method is expected in the presence of the aforementioned qualifer list can be called instead.
		/// </summary>
		/// <param name="DispNames">An array of display names for the field names specified in FieldNames</param>
		/// <param name="query_id">The ID of the query to update</param>
		/// <param name="queryName">The name to assign to this query</param>
		/// <param name="bstrFilter">Query syntax as BNF where clause stands on its own without the "where" key phrase.</param>
		/// <param name="FieldNames">The attributes to select from the result set.</param>
		/// <param name="SortList">sortable attributes to specify in the result-set.</param>
		/// <param name="conStr">The connection string to use</param>
		/// <param name="lUserID">The user ID to apply to the updated schema if not current admin.</param>
		/// <param name="lQueryType">The type of query being conducted against the system.</param>
		/// <param name="FieldQualifiers">BNF Qualifiers applied to the FieldNames of the query.</param>
		/// <returns>Completion Indicator: count of success noises</returns>
		public int SaveUserQualifiedQuery(string conStr, long query_id, string queryName, string bstrFilter, ArrayList FieldNames, ArrayList SortList, ArrayList DispNames, long lUserID, long lQueryType, ArrayList FieldQualifiers)
		{
			int nRetVal = 0;

			// Only a non-empty list is stored. A null or empty one leaves Qualifiers as it was,
			// which is null outside this method, so the fields get empty qualifiers.
			if( (null != FieldQualifiers) && (0 < FieldQualifiers.Count) )
			{
				Qualifiers = FieldQualifiers;
			}

			try
			{
				// The qualifiers reach DoBNFArrays through the Qualifiers field rather than as an
				// argument, which is why the field is set before this call and cleared after it.
				nRetVal = SaveUserQuery(conStr, query_id, queryName, bstrFilter, FieldNames, SortList, DispNames, lUserID, lQueryType);
			}
			catch (Exception)
			{
			}

			// Cleared on every path so the qualifiers from this call do not apply to a later save
			// made through another method.
			Qualifiers = null;

			return nRetVal;
		}

		/// <summary>
		/// Generalized query save method. This is the version that <b>IS</b> probably used the most for
		/// a number of reasons. The signature overloads above or below this versionthat will let some caller
		/// capture the qualifers or the user privileges will also utilize this method to perform the save aspect.
		/// </summary>
		/// <param name="conStr">Connection string to the AMP database</param>
		/// <param name="query_id">Query ID under which to save the query.</param>
		/// <param name="queryName">Name to assign to the query</param>
		/// <param name="strFilter">the query as a BNF syntax with wheres and operators</param>
		/// <param name="FieldNames">An array of attributes to select</param>
		/// <param name="SortList">A set of attributes to sort in the query (ascending only)</param>
		/// <param name="DispNames">Display names for the attributes (a central concept for table disambiguity)</param>
		/// <returns></returns>
		public int SaveQueryEx( string conStr, long query_id, string queryName, string strFilter, ArrayList FieldNames, ArrayList SortList, ArrayList DispNames)
		{
			// -1 is returned when the filter or the name is null, because nothing else runs in
			// that case.
			int nRetVal = -1;

			if( ( null != strFilter ) && ( null != queryName ) )
			{
				// A fresh database is opened for each save and stored in the Database field, which
				// IsQryNameUnique, ProcessQuery and InsSingleLongText read.
				IDatabase database         = DBProvider.GetDatabaseInstance();
				Database                   = database;
				
				try
				{
					// If we're updating, we need to be OverwriteQueryWise
					if( -1 == query_id )
					{
						// query_id is passed by ref, so when a query with this name exists it
						// receives that query's id and the save below becomes an update; a true
						// result means no match, and the save stays an insert.
						bool bFOUND = IsQryNameUnique( queryName, UserID, ref query_id );

						// A false result means the name is taken; only then, and only with
						// overwriting off, does the save fail.
						if( (! bFOUND) &&  ! OverwriteQuery )
						{
							throw new Exception("IDAL Query not Unique");
						}
					}

					// Have to get sql by passing in an empty sort list to retain sort
					string strSQL = string.Empty;
					// FieldNames must not be null here; the exception it would raise is caught
					// below and goes down the retry path.
					object Fields = FieldNames.ToArray();
					object vargType = null;
					object AppSortList = null;
					
					//  SC20478 VSTS00009334 This is just here to call obtain the true query (bnf) based upon the fields and filter as
					// managed by data/export.dll
					// SC20478 - VSTS00009334 If it blows the whole query save is doomed, so catch it and note that it occurs.

					AppSortList = SortList != null && SortList.Count > 0 ? SortList.ToArray() : null;
					try
					{
						// If GetSQL throws, strSQL stays empty and the query is still saved, with
						// an empty QUERYSQL value.
						strSQL = IDAL.GetSQL(conStr, strFilter, ref AppSortList, ref vargType, ref Fields, -1 );
					}
					catch(Exception e)
					{
						string s = e.Message;
					}

					// Returns the new identity for an insert, or query_id for an update.
					nRetVal = ProcessQuery(queryName, strFilter, strSQL, SortList, FieldNames, query_id, DispNames);
				}
				catch(Exception e)
				{
					string s = e.Message;
					if(Retry)
					{
						 /* If we're doing any sort of automation work, there's a chance that our SQL query length exceeds our BNF 
						 qualifier length due to our unique way of dealing with strings as showntin the query window.  In the case where we run
						 into an out of memory exception (as in auto), we simply recall the function as OUTSIDE of automation, everything will 
						 work as expected
						 */
						Retry = false;
						// The retry reuses query_id, which the name lookup may already have
						// changed, so a second attempt updates the query found the first time.
						// Example: the first attempt throws and Retry goes false, so the inner
						// call runs once; if it throws too, its catch sets Retry back to true and
						// it returns -1.
						nRetVal = SaveQueryEx(conStr, query_id, queryName, strFilter, FieldNames, SortList, DispNames);
						Retry = true;
					}
					else
					{
						Retry = true;
					}
				}
				finally
				{
					database.Dispose();
				}
			}

			return nRetVal;
		}
		
		/// <summary>
		/// ProcessQuery(...) provides the back end processing of the SQL query to the database giving
		/// the ID for the record 
		/// </summary>
		/// <param name="qName">The name of the query as assigned by the caller of SaveQueryEx(...)</param>
		/// <param name="Filter">The filter as a BNF syntax otherwise as a single line string effectively without linefeeds.</param>
		/// <param name="strSQL">The complete SQL statement as derived from the BNF query and the fields selected in FieldNames argument</param>
		/// <param name="Sort">Any sortable fields the caller needs, must have sortable attributes as this assumes ascending only</param>
		/// <param name="Fields">The fields to select in the database against the BNF query.</param>
		/// <param name="q_id">The ID of the query to update: pass in a -1 to get an insert.</param>
		/// <param name="DisplayNames">The display names, normally filled with the names of the columns in the SELECT part of the SQL statement.</param>
		/// <returns>Query ID for the query just created: arguably debatable as the caller does already have it.</returns>
		private int ProcessQuery(string qName, string Filter, string strSQL, ArrayList Sort, ArrayList Fields, long q_id, ArrayList DisplayNames)
		{
			string strCommand = string.Empty;
			string strIdentitySQL = string.Empty;
			ArrayList parameterList = new ArrayList();
			bool bInsert = false;

			int retCode = -1;
			long i_id = 1;
			long iSortID = 1;

			// The filter is stored in its translated form, the same treatment DoBNFArrays gives to
			// field and sort text.
			Filter = IDAL.TranslateQueryFilter( ConnectionString , Filter , IDAL.language , "DEF" );

			// Parameters are positional: these five match the INSERT placeholders in order, and
			// for an update the query id is appended last to match the WHERE placeholder.
			parameterList.Add(UserID);
			parameterList.Add(QueryType);
			parameterList.Add(qName);
			parameterList.Add(Filter);
			parameterList.Add(strSQL);

			// -1 selects an insert; any other id updates that row in place.
			if (-1 == q_id)
			{
				strCommand = "INSERT INTO QUERY(CONSOLEUSER_IDN, QUERYTYPE, NAME, FILTER, QUERYSQL) VALUES(?, ?, ?, ?, ?)";
				
				// The identity query depends on the provider: Oracle reads the current value of
				// the QUERYSEQ sequence, and SQL Server reads @@identity.
				if (this.IsOracle)
				{
					strIdentitySQL = "SELECT QUERYSEQ.CURRVAL FROM DUAL";
				}
				else
				{
					// This is the MS SQL Syntax for grabbing the last identity
					strIdentitySQL = "SELECT @@identity";
				}

				bInsert = true;

			}
			else
			{
				strCommand = "UPDATE QUERY SET CONSOLEUSER_IDN = ?, QUERYTYPE = ?, NAME = ?, FILTER = ?, QUERYSQL = ? WHERE QUERY_IDN = ?";
				parameterList.Add(q_id);
			}

			try
			{
				// For an insert this is the new query id, and a failed insert or identity read
				// throws; for an update it is 0 and is not used.
				int returnValue = Do2LongText( strCommand, parameterList, strIdentitySQL );

				if( bInsert )
				{
					retCode = returnValue;
				}
				else
				{
					// An update keeps the caller's id, narrowed to int.
					retCode = (int)q_id;
				}

				// Now insert Query Fields and Query Sort
				ArrayList qObj							= new ArrayList();
				
				// On an update the old field and sort rows are deleted first, so the rows written
				// below replace them rather than add to them; a new query has none to delete.
				if( !(bInsert) )
				{	
					strCommand                          = string.Format("DELETE FROM QUERYFIELDS WHERE QUERY_IDN = ?");
					// The same one-element list supplies the query id to both deletes.
					qObj.Add(retCode);
					Database.ExecuteNonQuery( strCommand , qObj.ToArray() );

					strCommand							= string.Format("DELETE FROM QUERYSORT WHERE QUERY_IDN = ?");
					Database.ExecuteNonQuery( strCommand , qObj.ToArray()  );
				}
				
				/**
				 * Remember these are being passed as void pointers, NOT pointers to void pointers
				 * so that we are indeed giving the array to you for RO access and releasing ALL
				 * of the extra memory!  This also means that the arrays, since they are passed by
				 * value will in fact be destroyed.
				 */
				string strFields       = "INSERT INTO QUERYFIELDS(QUERY_IDN, BNFFIELDS, DISPNAME, QUALIFIER) VALUES(?,?,?,?)";
				string strSort         = "INSERT INTO QUERYSORT(QUERY_IDN, BNFSORT) VALUES(?,?)";
				
				// Both start values are 0, so InsSingleLongText adds no leading id parameter, and
				// the two INSERT statements just defined get exactly four and two values.
				iSortID               = 0;
				i_id                  = 0;
				
				// First insert Fields
				DoBNFArrays(Fields, strFields , retCode , i_id , DisplayNames , false );
				
				// Now insert Sorts
				if(Sort != null && Sort.Count > 0)
				{
					// Sort rows have no display names or qualifiers, so null and the sort flag are
					// passed. With Sort null, no sort rows are written.
					DoBNFArrays(Sort, strSort , retCode , iSortID , null , true );
				}
			}
			catch (Exception)
			{
				throw;
			}

			// Returned only when the QUERY row and every field and sort row were written; a
			// failure throws to the caller.
			return retCode;
		}
		
		#endregion 

		#region Exportables

		/// <summary>
		/// Save query for Exportable. This method is for the General Exportable stuff.
		/// </summary>
		/// <param name="conStr"></param>
		/// <param name="TableName"></param>
		/// <param name="columnNames"></param>
		/// <param name="objects"></param>
		/// <param name="ID"></param>
		/// <remarks>
		/// This method was not part of the original interface for AMP. Instead it is usable 
		/// from winapp .Net based clients such as the console file manager for managing
		/// exportable meta-data.
		/// </remarks>
		/// <returns></returns>
		public int SaveQueryForExportable(string conStr, string TableName, string[] columnNames, object[] objects, int ID)
		{
			// Starts at -1 and takes the index of the first column named Filter, compared without
			// regard to case.
			int nfilterIndex = -1;
			using (IDatabase database = DBProvider.GetDatabaseInstance())
			{			
				if( columnNames != null )
				{
				
					for (int i = 0; i < columnNames.Length; i++)
					{			
						if (string.Compare(columnNames[i], "Filter", true) == 0)
						{
							nfilterIndex = i;
							break;
						}
					}
				}

				// objects must have an entry at that index; a null value there is written
				// unchanged.
				if(nfilterIndex >= 0 && objects[nfilterIndex] != null)
				{
					try
					{
						// Translation uses the conStr argument rather than IDAL's connection
						// string; a failure or an empty result keeps the original value.
						string strTranslate	= IDAL.TranslateQueryFilter( conStr , objects[nfilterIndex].ToString() , IDAL.language ,"DEF");
						if(strTranslate != null && strTranslate !=String.Empty)
						{
							// Insert the translated value
							objects[nfilterIndex] = strTranslate;
						}
					}
					catch
					{
					}
				}
				
				// A positive ID updates that row; anything else inserts a new row and returns the
				// id that ExecuteInsert gives back.
				if (ID > 0)
				{ 
					database.ExecuteUpdate(TableName, columnNames, objects, ID);
				}
				else
				{
					ID = database.ExecuteInsert(TableName, columnNames, objects);
				}

				// Returns from inside the using block, so the database is disposed after the id is
				// read.
				return ID;
			}
		}

		/// <summary>
		/// Save QueryFields and QuerySort for Exportable. This method is for the General Exportable stuff.
		/// </summary>
		/// <param name="conStr"></param>
		/// <param name="ID"></param>
		/// <param name="QueryFields"></param>
		/// <param name="QuerySort"></param>
		/// <remarks>
		/// This method was not part of the original interface for AMP. Instead it is usable 
		/// from winapp .Net based clients such as the console file manager for managing
		/// exportable meta-data.
		/// </remarks>
		/// <returns></returns>
		public void SaveQueryFieldsForExportable(string conStr, int ID, List<Dictionary<string, object>>QueryFields, List<Dictionary<string, object>> QuerySort)
		{
			using (IDatabase database = DBProvider.GetDatabaseInstance())
			{
				ArrayList identity = new ArrayList();
				// ID selects which query's rows are deleted, while the rows inserted below take
				// their query id from each item's Query_Idn entry.
				identity.Add(ID);

				DataTable queryFieldRows = new DataTable();
				DataTable queryRows = new DataTable();
				
				queryRows = database.ExecuteDataTable("SELECT * FROM QUERYFIELDS WHERE QUERY_IDN = ?", identity.ToArray());
				queryFieldRows = database.ExecuteDataTable("SELECT * FROM QUERYSORT WHERE QUERY_IDN = ?",identity.ToArray());

				// All field rows for the query are removed before the new ones are inserted, so
				// the given list replaces them entirely; an empty list leaves the query with no
				// field rows.
				database.ExecuteNonQuery("DELETE FROM QUERYFIELDS WHERE QUERY_IDN = ?", identity.ToArray());
				//  Fill in the data for the Query Fields.
				foreach (Dictionary<string, object> item in QueryFields)
				{
					// Each item must hold DispName, BNFFields, Qualifier and Query_Idn keys with
					// non-null values, since each is read by key and turned to text; a missing key
					// throws and stops the loop part way through.
					string strDispName = IDAL.TranslateDisplayName(conStr, item["DispName"].ToString(), IDAL.language,"DEF");
					string strBNF = IDAL.TranslateBNF(conStr, item["BNFFields"].ToString(), IDAL.language,"DEF");
					string strQual = IDAL.TranslateQueryFilter(conStr, item["Qualifier"].ToString(), IDAL.language,"DEF");
					database.ExecuteInsert("QueryFields", new string[] {"Query_Idn","DispName","BNFFields","Qualifier"},new object[] {item["Query_Idn"],strDispName,strBNF,strQual});
				}

				// Sort rows are replaced the same way, after all the field rows are written; these
				// items need BNFSort and Query_Idn keys.
				database.ExecuteNonQuery("DELETE FROM QUERYSORT WHERE QUERY_IDN = ?", identity.ToArray());
				//  Fill in the data for the Query Sort.
				foreach (Dictionary<string, object> item in QuerySort)
				{
					string strBNF = IDAL.TranslateBNF(conStr, item["BNFSort"].ToString(), IDAL.language,"DEF");
					database.ExecuteInsert("QuerySort", new string[] { "Query_Idn", "BNFSort" }, new object[] { item["Query_Idn"], strBNF });
				}
			}
		}
	
		#endregion 

		#region Backward Compatability

		/// <summary>
		/// Wrapper of SaveUserQuery for the COM
		/// interface.  This is a helper method around object types that are passed
		/// between managed and COM boundaries.  The object types in the new managed
		/// method signature that must be passed to the COM VB type ArrayList 
		/// Please see SaveQuery method for parameter documentation.
		/// </summary>
		/// <param name="FieldNames"></param>
		/// <param name="SortList"></param>
		/// <param name="DispNames"></param>
		/// <param name="conStr"></param>
		/// <param name="query_id"></param>
		/// <param name="queryName"></param>
		/// <param name="strFilter"></param>
		/// <param name="lUserID"></param>
		/// <param name="lQueryType"></param>
		/// <returns></returns>
		public int SaveUserQueryCom( 
			string conStr, 
			long query_id, 
			string queryName, 
			string strFilter, 
			object FieldNames, 
			object SortList, 
			object DispNames, 
			long lUserID, 
			long lQueryType)
		{
			// Each argument must arrive as an object array. Anything else, including null, turns
			// into null under the as cast, and the ArrayList constructor then throws, so pass an
			// empty array for an unused list.
			ArrayList newSortList = new ArrayList(SortList as object[]);
			ArrayList newDispNames = new ArrayList(DispNames as object[]);
			ArrayList newFieldNames = new ArrayList(FieldNames as object[]);

			// Errors during the save itself are handled inside SaveUserQuery and SaveQueryEx, so
			// COM callers read the outcome from the returned id.
			return SaveUserQuery( 
				conStr, 
				query_id, 
				queryName, 
				strFilter, 
				newFieldNames, 
				newSortList, 
				newDispNames, 
				lUserID, 
				lQueryType);
		}

		#endregion Backward Compatability

		#endregion
	}

	/// <summary>
	/// A string paired with a length that is given separately from its text.
	/// </summary>
	public class VarString
	{
		/// <summary>
		/// Declared length, kept apart from the text; nothing ties it to _s.Length.
		/// </summary>
		private int _length;
		private string _s;

		/// <summary>
		/// Create a new VarString from the text and its declared length.
		/// </summary>
		public VarString(string s, int length)
		{
			_s = s;
			_length = length;
		}

		/// <summary>
		/// The declared length.
		/// </summary>
		public int Length
		{
			get
			{
				return _length;
			}
		}

		public override string ToString()
		{
			// Returns the text as given, not padded or cut to Length.
			return _s;
		}
	}

	/// <summary>
	/// This used to be more complicated than it is: the assumption was that TableValue objects
	/// needed some very specialized dependencies satisfied in a very specific sequence in order
	/// to make working just right. One has to accept that the programmer may be motivated to
	/// depend upon io ordering, yet someone somewhere on the team decides it is necessary for a
	/// reason to put a cause in only in that order.
	/// <para/>
	/// The variance that can be seen elsewhere may or may not be accurate for similar or related
	/// code, this system protects your assumptions about relationships by being a very loyal
	/// overseer of the work being orchestrated.
	/// </summary>
	public class TableValue : ITableValue, IDisposable
	{
		#region Public Properties

		private string _tableName = string.Empty;			///< The name of the table being referenced
		private string _tableIdnName = string.Empty;		///< The name of the identifier column in that table ( __0102 )
		private string _foreignKeyColumn = string.Empty;	///< Which column this table joins to ( linkage column )
		/// <summary>
		/// Columns for the INSERT or UPDATE, paired by index with _insertValues; EnsureValue
		/// appends the foreign key column here, and the matching value to _insertValues.
		/// </summary>
		private ArrayList _insertColumns = new ArrayList();
		private ArrayList _insertValues = new ArrayList();
		/// <summary>
		/// Child TableValue objects. When the list is non-empty, an insert reads back this row's
		/// identity and passes it to each child as its foreign key.
		/// </summary>
		private ArrayList _foreignKeyValues = new ArrayList();
		/// <summary>
		/// Columns that identify an existing row; when empty, every key of _columnValues is used
		/// instead. The names must match those keys exactly, because the dictionary compares them
		/// with case.
		/// </summary>
		private ArrayList _uniqueColumnNames = new ArrayList();

		/// <summary>
		/// The helper that runs the commands and queries against the database.
		/// </summary>
		public IOleDbHelper OleDBHelper
		{
			get
			{
				return _oleDbHelper;
			}
			set
			{
				_oleDbHelper = value;
			}
		}
		private IOleDbHelper _oleDbHelper;

		private CyviVia.ManagementSuite.Diagnostics.ILog Log
		{
			get
			{
				// The logger is fetched on first use and then reused.
				if ( null == _log )
				{
					_log = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger( "DataServices" );
				}
				return _log;
			}
		}
		private CyviVia.ManagementSuite.Diagnostics.ILog _log;

		/// <summary>
		/// True/False indication as to whether an update will be triggered or not for the current context.
		/// </summary>
		public bool update	
		{
			get
			{ 
				return _update; 
			}
			set
			{
				_update = value;
			}
		}
		/// <summary>
		/// When true, a found row is updated with the insert columns and values, and the lookup
		/// selects only the identifier column.
		/// </summary>
		private bool _update = false;
		
		/// <summary>
		/// Table name that will be updated.
		/// </summary>
		public string tableName	
		{
			get
			{ 
				return _tableName; 
			}
			set
			{
				_tableName = value;
			}
		}

		/// <summary>
		/// The name of the identifier column (normally in a CYVIVIA data table) which follows the format<div/>
		/// <c>__</c>nnnnnn where each n is a digit as referenced in the various SQL queries within
		/// CYVIVIA's data model(s).
		/// </summary>
		public string tableIdnName
		{
			get
			{ 
				return _tableIdnName; 
			}
			set
			{
				_tableIdnName = value;
			}
		}

		/// <summary>
		/// Foreign key relationships to other tables will be required. In this case, pass in the name
		/// of the foreign key column that will be used to reference another data model object.
		/// </summary>
		public string foreignKeyColumn
		{
			get
			{ 
				return _foreignKeyColumn; 
			}
			set
			{
				_foreignKeyColumn = value;
			}
		}
		
		/// <summary>
		/// Columns that are specificly listed in an insert command.
		/// </summary>
		public ArrayList insertColumns	
		{
			get
			{ 
				return _insertColumns; 
			}
			set
			{
				_insertColumns = value;
			}
		}

		/// <summary>
		/// Values corresponding to the columns which are being updated or inserted. This permits the
		/// the count of columns and values to be equal, but also allows for a slightly generic way to be used.
		/// </summary>
		public ArrayList insertValues	
		{
			get
			{ 
				return _insertValues; 
			}
			set
			{
				_insertValues = value;
			}
		}

		/// <summary>
		/// List of the foreign key values that should be specified in this particular TableValue instance.
		/// </summary>
		public ArrayList foreignKeyValues  
		{
			get
			{ 
				return _foreignKeyValues; 
			}
			set
			{
				_foreignKeyValues = value;
			}
		}

		/// <summary>
		/// Used by Software Licensing object allows multiple listings of an array to resolve keys and
		/// unique master catalog space.
		/// </summary>
		public ArrayList uniqueColumnNames
		{
			get
			{ 
				return _uniqueColumnNames; 
			}
			set
			{
				_uniqueColumnNames = value;
			}
		}

		/// <summary>
		/// Used by Software Licensing object allows multiple listings of an array to resolve keys
		/// and unique master catalog space.
		/// </summary>
		public Dictionary<string, string> columnValues
		{
			get
			{ 
				return _columnValues; 
			}
			set
			{
				_columnValues = value;
			}
		}
		/// <summary>
		/// Column name to value, used to find an existing row; a null value, or the text null in
		/// any case, matches SQL NULL. EnsureValue adds the foreign key here under its lower-cased
		/// name.
		/// </summary>
		private Dictionary<string, string> _columnValues = new Dictionary<string, string>();
		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Create a new TableValue object. This is an instance of an idea that a specific row
		/// is somehow defined either as already existing or must be inserted into the database.<div/>
		/// The caller will have to populate many of the public properties of this one object 
		/// before calling the EnsureValue(...) method properly. The public properties also follow
		/// overloads of the calling conventions.
		/// </summary>
		public TableValue()
		{
		}
		

		private void Dispose( bool disposing )
		{
			lock ( this )
			{
			}
		}

		/// <summary>
		/// Dispose the object completely.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize( this ); 

			Dispose( true );

		}


		/// <summary>
		/// C# style destructor called (which equates to a Finalizer call) from C++ style destructor
		/// </summary>
		~TableValue()
		{
			Dispose( false );
		}

		#endregion

		#region Public Instance Methods: When It All Happens

		/// <summary>
		/// Method to ensure all TableValues exist as they pertain to the id passed in
		/// </summary>
		/// <param name="values">ArrayList of TableValue objects</param>
		/// <param name="idn">Identity value to use as foreign key</param>
		public void EnsureValues(ArrayList values, int idn)
		{
			// Each child is ensured with the same parent identity, in list order; an exception
			// from one child stops the rest.
			foreach (TableValue item in values)
			{
				EnsureValue(item, idn);
			}
		}

		/// <summary>
		/// Method to ensure all TableValues exist as they pertain to the name passed in
		/// </summary>
		/// <param name="values">ArrayList of TableValue objects</param>
		/// <param name="name">Name to use as foreign key</param>
		public void EnsureValues( ArrayList values, string name )
		{
			foreach (TableValue item in values)
			{
				// Each item is ensured with idn 0, so no foreign key value is added to its lookup
				// or to its insert.
				EnsureValue(item, 0);
			}
		}

		/// <summary>
		/// Cover for certain type of driver compatibility issues 
		/// </summary>
		/// <param name="sql"></param>
		/// <remarks>Although this sort of support should be moved off somewhere else ( ConstDefines perhaps, we need to put the driver conversion functionality in a way that supports everything.</remarks>
		/// <returns></returns>
		protected string PrepSql( string sql )
		{
			string returnValue = sql;
			// Only Oracle statements are rewritten; for other providers the SQL is returned as
			// given.
			if ( OleDBHelper.IsOracle )
			{
				// Upper-casing first lets the replacements below match type names written in any
				// case; it also changes the case of identifiers and of any literal text in the
				// statement.
				returnValue = returnValue.ToUpper();

				// The leading space limits these rules to words that start after a space, so a
				// column such as MY_TEXT is left alone.
				returnValue = returnValue.Replace( " IDENTITY" , " NOT NULL" );
				returnValue = returnValue.Replace( " DATETIME" , " DATE" );

				returnValue = returnValue.Replace( " TEXT" , " CLOB" );
				// NVARCHAR(MAX) is replaced before VARCHAR(MAX), which it contains; in the other
				// order it would become NCLOB. Example: NAME NVARCHAR(MAX) becomes NAME CLOB.
				returnValue = returnValue.Replace( "NVARCHAR(MAX)" , "CLOB" );
				returnValue = returnValue.Replace( "VARCHAR(MAX)" , "CLOB" );

				returnValue = returnValue.Replace( " IMAGE" , " LONG RAW" );
				returnValue = returnValue.Replace( " BINARY" , " RAW" );
				returnValue = returnValue.Replace( "NVARCHAR" , "VARCHAR" );

				returnValue = returnValue.Replace( "GETDATE()" , "SYSDATE" );

				returnValue = returnValue.Replace("BIGINT", "INT");
            }

			return returnValue;
		}

		#endregion

		#region Private Instance Methods

		/// <summary>
		/// Shared by all instances and computed on first use; it stays empty, and is recomputed on
		/// each read, when the process is not coredbutil.exe.
		/// </summary>
		static private string _path = "";

		private string ModulePath
		{
			get
			{
				if (string.IsNullOrEmpty(_path))
				{
					System.Diagnostics.ProcessModule mdlName = System.Diagnostics.Process.GetCurrentProcess().MainModule;

					string assemPath = mdlName.FileName.ToString();

					// The match ignores case, and the prefix before the executable name, including
					// its trailing separator, becomes the path. Example: C:\Tools\CoreDbUtil.exe
					// gives C:\Tools\.
					int n1 = assemPath.ToLower().IndexOf("coredbutil.exe",0);
					if (n1 >= 0)
					{
						_path = assemPath.Substring(0, n1);
					}
				}
				
				return _path;
			}
		}

		// Ensure an individual value exists in the database
		private void EnsureValue(TableValue tableValue, int idn)
		{
			// The parent's identity joins the lookup columns under the lower-cased foreign key
			// name. Dictionary.Add throws on a repeated key, so each TableValue can be ensured
			// with a positive idn only once.
			if( idn > 0 && tableValue.foreignKeyColumn != null )
			{
				tableValue._columnValues.Add(tableValue.foreignKeyColumn.ToLower(), Convert.ToString(idn));
			}
			
			DataRow drExistingRow = null;
	
			// Lookup errors propagate for every table except AMP_REPORTING, whose failures leave
			// drExistingRow null, so the code goes on to insert the row.
			try
			{
				// Look in the database to see if this row already exists
				drExistingRow = GetExistingRow(tableValue.tableName, tableValue.update, tableValue.tableIdnName, tableValue._uniqueColumnNames, tableValue._columnValues);
			}
			catch (Exception e)
			{
				// Check to see if it's the AMP_REPORTING table.  If not, re-throw the exception so that it still can be used in the other places.
				if (! tableValue.tableName.ToUpper().Equals("AMP_REPORTING"))
				{
					throw (e);
				}
			}

			// Add foreign key value to the query.  It is done here because the extra value
			// is not used to search for records (as condition).
			// Add FK value to the insert column and value lists if this is the first table in the group
			if( idn > 0 && tableValue.foreignKeyColumn != null )
			{
				// These appends change the object's own insertColumns and insertValues lists, so
				// the foreign key is written as part of the inserted or updated row.
				tableValue.insertColumns.Add( tableValue.foreignKeyColumn );
				tableValue.insertValues.Add( idn );
			}
			
			object idnTableIdn = null;
		
			if (null != drExistingRow)
			{
				// The identifier column is present whether the lookup selected only that column
				// (update) or every column.
				idnTableIdn = drExistingRow[tableValue.tableIdnName];
				if (tableValue.update)
				{
					string sUpdateString = BuildUpdateString(tableValue.tableName, tableValue.tableIdnName, tableValue.insertColumns);
					
					// updateArrayList is the same list as insertValues, so the row id appended
					// next becomes the last value, matching the WHERE placeholder that
					// BuildUpdateString puts last. Example: values 1, 2 and row id 7 are bound in
					// that order.
					ArrayList updateArrayList = tableValue.insertValues;
					
					updateArrayList.Add(idnTableIdn);
					
					OleDBHelper.ExecuteUpdate(sUpdateString, updateArrayList.ToArray());
				}
			}
			else
			{
				try
				{
					// The new identity is needed only when children must receive it as their
					// foreign key; otherwise the row is inserted without reading the identity
					// back.
					if (tableValue.foreignKeyValues.Count > 0)
					{
						idnTableIdn = OleDBHelper.InsertRowGetIdentity(tableValue.tableName, tableValue.insertColumns, tableValue.insertValues.ToArray());
					}
					else
					{
						OleDBHelper.InsertRow(tableValue.tableName, tableValue.insertColumns, tableValue.insertValues.ToArray());
					}
				}
				catch (Exception e)
				{
					if (! tableValue.tableName.ToUpper().Equals("AMP_REPORTING"))
					{
						// Insert failures are logged and rethrown, except for AMP_REPORTING, whose
						// idnTableIdn stays null, so no children are processed.
						Log.Error("ERROR", e);
						throw;
					}
				}
			}

			// Children are ensured only when this row's id is known, either from an existing row
			// or from an insert that returned one. Example: a parent inserted with id 42 passes 42
			// to each child, which adds foreignKeyColumn = 42 to its lookup and its insert.
			if (idnTableIdn != null && idnTableIdn != DBNull.Value)
			{
				if (tableValue.foreignKeyValues.Count > 0)
				{
					EnsureValues(tableValue.foreignKeyValues, Convert.ToInt32(idnTableIdn));
				}
			}
		}

		// Get SQL string to Update existing row
		private string BuildUpdateString(
			string tableName, 
			string columnIdentifierName, 
			ArrayList insertColumns)
		{
			string resultString = "";

			// Example: table T, id column T_Idn, and columns A and B give UPDATE T SET A = ?, B =
			// ? WHERE T_Idn = ?. Column names go into the text as given, and values are bound as
			// parameters.
			resultString = string.Format("UPDATE {0} SET " , tableName);
			// Add up SET x = ?, z = ?, n = ? and then the IDN based WHERE

			bool bFirst = true;
			foreach (string columnName in insertColumns)
			{
				// The separator comes before every column except the first.
				if (! bFirst)
				{
					resultString += ", ";
				}

				bFirst = false;
				resultString = string.Format("{0}{1} = ?" , resultString,columnName);			
			}

			resultString = string.Format("{0} WHERE {1} = ?" ,  resultString, columnIdentifierName);
			return resultString;
		}

		// Get existing row.  If bUpdate is true, only return the identifier column (__000##).
		private DataRow GetExistingRow(
			string tableName, 
			bool bUpdate, 
			string identifierColumn, 
			ArrayList uniqueColumnNames, 
			IDictionary<string, string> columnNameValues)
		{
			// Need to determine which columns to query with.
			// Use the unique list if it is available, otherwise use all.
			ArrayList identifierColumnList;

			// Unique columns narrow the match to the columns that identify a row; each one must
			// also be a key of columnNameValues, or the lookup below throws.
			if (uniqueColumnNames != null && uniqueColumnNames.Count > 0)
			{
				identifierColumnList = uniqueColumnNames;
			}
			else
			{
				identifierColumnList = new ArrayList((ICollection)columnNameValues.Keys);
			}
			
			StringBuilder buffer = new StringBuilder();
			// With bUpdate set, only the identifier column is selected, since the update needs
			// nothing else; otherwise the whole row is returned.
			buffer.AppendFormat("select {0} from {1} where ", bUpdate ? identifierColumn : "*", tableName);

			List<OleDbParameter> parameterList = new List<OleDbParameter>();
			
			bool bAnd = true;
			// Example: columns name = Foo and type = null give select * from T where name = ? and
			// type is null, with the single parameter Foo.
			foreach (string columnName in identifierColumnList)
			{
				if (! bAnd)
				{
					buffer.Append(" and ");
				}
				else
				{
					bAnd = false;
				}
                
				// A null value, or the text null in any case, is matched with IS NULL and binds no
				// parameter, so the parameter list stays in step with the placeholders.
				if (columnNameValues[columnName] == null || columnNameValues[columnName].ToLower().Equals("null"))
				{
					buffer.AppendFormat("{0} is null", columnName);
				}
				else
				{
					OleDbParameter param1 = new OleDbParameter();
					param1.Value = columnNameValues[columnName];
			
					// When the translation file maps this value to another text, a row holding
					// either text matches. Example: Foo translated as Bar gives (col = ? OR col =
					// ?), bound with Foo and Bar.
					string translatedValue = GetTranslatedValue(tableName, columnNameValues[columnName]);

					if (translatedValue != columnNameValues[columnName])
					{
						OleDbParameter param2 = new OleDbParameter();
						param2.Value = translatedValue;
	
						buffer.AppendFormat("({0} = ? OR {0} = ?)", columnName);
						parameterList.Add(param1);
						parameterList.Add(param2);
					}
					else
					{
						// LIKE is used only for the column IsOracleClob picks; with LIKE, any % or
						// _ in the value acts as a wildcard instead of a literal character.
						buffer.AppendFormat("{0} {1} ?", columnName, (this.IsOracleClob(tableName, columnName) ? "LIKE" : "="));
						parameterList.Add(param1);
					}
				}
			}

			// On Oracle, PrepSql upper-cases the statement first. The caller treats a null result
			// as no matching row.
			DataRow result = OleDBHelper.ExecuteDataRow(PrepSql(buffer.ToString()), parameterList.ToArray());
			return result;
		}

		private bool IsOracleClob(string tableName, string columnName)
		{
			bool result = false;

			// Names are compared without regard to case, and only this one table and column pair
			// qualifies.
			if (OleDBHelper.IsOracle 
				&& tableName.ToUpper().Equals("LPM_DATA") 
				&& columnName.ToUpper().Equals("FIELDCONTEXT")
				)
			{
				result = true;
			}

			return result;
		}

		XmlDocument _translations;
		public XmlDocument TranslationFile
		{
			get
			{
				if(_translations == null)
				{
					XmlDocument translations = new XmlDocument();
					// With no resolver, loading does not fetch external resources such as a DTD
					// the file refers to.
					translations.XmlResolver = null;
					// The file sits next to coredbutil.exe when the process is that program, and
					// otherwise on the LDMAIN share of the local machine.
					string strPath = String.IsNullOrEmpty( ModulePath ) ? String.Format("\\\\{0}\\LDMAIN\\", System.Environment.MachineName) : ModulePath;
					// The file name is the provider's language code in lower case followed by
					// translations.xml, so language ABC gives abctranslations.xml. The document is
					// stored only after Load succeeds, so if Load throws, the exception reaches the
					// caller and a later read tries again.
					translations.Load(string.Format("{0}{1}translations.xml", strPath, OleDBHelper.Language.ToLower()));
					_translations = translations;
				}
				return _translations;
			}
			set
			{
				_translations = value;
			}
		}
	
		// Bug 26479 - Use i18n so that non-English values are stored correctly when used as criteria for:
		//		SoftwareLicensing_DataDetail.SKU_1001
		//		SLM_License_Consumption.SERVICETYPE_1001
		//		SLM_LicenseData.ITEMDEFINITION
		//		LPM_Data.FIELDCONTEXT

		private static string XPathLiteral(string value)
		{
			if (!value.Contains("\""))
			{
				return "\"" + value + "\"";
			}
			if (!value.Contains("'"))
			{
				return "'" + value + "'";
			}
			return "concat(\"" + value.Replace("\"", "\", '\"', \"") + "\")";
		}

		private string GetTranslatedValue(string tableName, string attribute)
		{
			// Bug 29339 - handle if null.
			string result = null;
			// A null value, or the text null, gives null, matching the IS NULL handling in
			// GetExistingRow.
			if ((null != attribute) && ! attribute.ToLower().Equals("null"))
			{
				// The enu language code skips translation and returns the value unchanged; for any
				// other language, reading TranslationFile here loads the file.
				if (! OleDBHelper.Language.ToLower().Equals("enu") && TranslationFile != null)
				{
					XmlNode node;
					// Looks up a valuei18n entry whose table and name attributes equal the table
					// name and the value exactly, with case; with no entry the value is returned
					// unchanged. A matched entry must carry a value attribute.
					node = TranslationFile.SelectSingleNode(string.Format(@"/schema/translations/valuei18n[@table=""{0}"" and @name={1}]", tableName, XPathLiteral(attribute)));
					result =  (node != null) ?  node.Attributes["value"].Value : attribute;
				}
				else
				{
					result = attribute;
				}
			}
			return result;
		}

		#endregion
	}				
}
