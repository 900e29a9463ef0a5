/*
 * Builds placeholder lists for parameterised SQL IN clauses and maintains
 * MobilityADEntryExceptions, which maps a directory entry identity to a mailbox exception
 * identity. SetException works as an upsert: FindException chooses between update and insert, and
 * insert skips the default exception identity, so entries left on the default have no row.
 * Deleting an entry's row, singly or for every entry holding one exception, returns it to that
 * state.
 */
using System.Collections.Generic;
using System.Linq;
using CyviVia.DataServices;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using System.Data;
using Mobile.Public;
using System.Text;
using System;

namespace Mobile.Business.Database
{
	/// <summary>
	/// InClauseText holds one "?" per element of Parameters, in the same order, wrapped in
	/// parentheses.
	/// </summary>
	public class InClauseData
	{
		public string InClauseText;
		public object[] Parameters;
	}

	public static class InClauseHelper
	{
		public static InClauseData GetInClause<T>(T[] objects, Func<T, object> memberForInClause)
		{			
			// A chunk size of one million makes arrays up to that length fit in one clause; an
			// empty array yields no clause, so First throws InvalidOperationException.
			var inClauses = GetInClauses(objects, 1000000, memberForInClause);

			return inClauses.First(); // expect exactly one
		}
		public static IEnumerable<InClauseData> GetInClauses<T>(T[] objects, int numberOfObjectsPerClause, Func<T, object> memberForInClause)
		{		
			// Runs lazily when enumerated. For example, 5 objects with a chunk size of 2 give
			// skippy values 0, 2 and 4 and the clauses "(?,?)", "(?,?)" and "(?)".
			for(var skippy = 0; skippy < objects.Length; skippy += numberOfObjectsPerClause )
			{
				object[] submittedFilterFields = objects.Skip( skippy )
					.Take( numberOfObjectsPerClause ).Select( memberForInClause )
					.ToArray();

				var sb = new StringBuilder();

				for ( int i = 0; i < submittedFilterFields.Length; i++ )
				{
					if ( i==0 )
					{
						sb.Append("?");
					}
					else
					{
						sb.Append( ",?" );
					}
				}

				yield return new InClauseData {InClauseText = "(" + sb.ToString() + ")", Parameters = submittedFilterFields};
			}
		}		
	}

	public class ADEntryExceptionsDb : IADEntryExceptionsDb
	{
		public static IADEntryExceptionsDb GetInstance()
		{
			return new ADEntryExceptionsDb();
		}

		public int[] GetIdentitiesWithException( ADTypeFilter filter )
		{
			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				DataTable table = icoreDB.ExecuteDataTable(
					"SELECT mgp.MobilityADEntryData_Idn FROM MobilityADEntryExceptions mgp" );

				List<int> validIdentities = new List<int>();

				foreach(DataRow row in table.Rows)
				{
					var rowHelper = new DataRowHelper( row );

					var identity = rowHelper.GetInt( "MobilityADEntryData_Idn", 0 );

					// All adds every row without lookups; any other filter loads each directory
					// entry, one lookup per row.
					if(filter == ADTypeFilter.All)
					{
						validIdentities.Add( identity );
					}
					else
					{
						var ader = ADEntryDb.GetInstance();

						var candiate = ader.Get( identity );

						// Only an EntryType of exactly "user" counts as a user; every other type
						// is treated as a group. The flags are tested bitwise, so User combined
						// with Group accepts both.
						if(candiate.EntryType == "user")
						{
							if( (filter & ADTypeFilter.Users )!= 0 )
							{
								validIdentities.Add(identity);
							}
						}
						else if((filter & ADTypeFilter.Groups) != 0)
						{
							validIdentities.Add( identity );
						}
					}
				}

				return validIdentities.ToArray();
			}
		}

		public void SetException(Int32 identity, Int32 exceptionID )
		{
			Int32 entryExceptionIdentity = 0;

			// The exception identity found is not used; only whether a row exists matters here.
			if ( FindException( identity, ref entryExceptionIdentity ) )
			{
				OverwriteException( identity, exceptionID );
			}
			else
			{
				AddException( identity, exceptionID );
			}
		}
		void AddException(Int32 identity, Int32 exceptionID )
		{
			// The default exception is never inserted, so an entry without a row keeps the
			// default.
			if ( exceptionID != MailboxExceptionDb.GetInstance().GetDefaultExceptionIdentity() )
			{
				using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
				{
					var columnNames = new[] { "MobilityADEntryData_Idn", "MobileMailboxException_Idn" };
					object[] values = new object[] { identity, exceptionID };

					icoreDB.ExecuteInsert( "MobilityADEntryExceptions", columnNames, values );
				}
			}
		}
		void OverwriteException(Int32 identity, Int32 exceptionID )
		{
			string[] columnNames = new[] { "MobileMailboxException_Idn" };
			object[] values = new object[] { exceptionID };
			

			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				for (int i = 0; i < columnNames.Count(); i++)
				{
					// One parameterised UPDATE per listed column; the column name comes from the
					// constant array.
					string updateStatement = string.Format("UPDATE MobilityADEntryExceptions SET {0} = ? WHERE MobilityADEntryData_Idn = ?", columnNames[i]);
					icoreDB.ExecuteNonQuery(updateStatement, values[i], identity);
				}
			}
		}
		/// <summary>
		/// exceptionID is changed only when a row is found; otherwise the caller's value is left as
		/// it was.
		/// </summary>
		public bool FindException(Int32 identity, ref Int32 exceptionID)
		{
			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				System.Data.DataRow row = icoreDB.ExecuteRow( "select mgp.MobileMailboxException_Idn from MobilityADEntryExceptions mgp where mgp.MobilityADEntryData_Idn = ?", identity );
		
				if ( row == null )
				{
					return false;
				}

				var helpr = new DataRowHelper( row );
				exceptionID = helpr.GetInt( "MobileMailboxException_Idn", 0 );
				return true;
			}	
		}

		public void DeleteException(Int32 identity)
		{
			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				icoreDB.ExecuteNonQuery("DELETE FROM MobilityADEntryExceptions WHERE MobilityADEntryData_Idn = ?", identity);
			}
		}

		public void DeleteAllWithExceptionID(int exceptionID)
		{
			using(IDatabase icoreDB = DBProvider.GetDatabaseInstance())
			{
				DataTable table = icoreDB.ExecuteDataTable(
					"SELECT mgp.MobilityADEntryData_Idn FROM MobilityADEntryExceptions mgp WHERE mgp.MobileMailboxException_Idn = ?", exceptionID );

				// Collects every matching entry first, then deletes each one through
				// DeleteException, which opens its own database instance per call.
				List<int> validIdentities = new List<int>();

				foreach(DataRow row in table.Rows)
				{
					var rowHelper = new DataRowHelper( row );

					validIdentities.Add( rowHelper.GetInt( "MobilityADEntryData_Idn", 0 ) );
					
				}

				// now, assign the default exception ID to anybody
				// left over that had this exception
				foreach ( var identity in validIdentities )
				{
					DeleteException(identity);
				}		
			}
		}
	}
}
