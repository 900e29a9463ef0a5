/*
 * Supplies IncrementingDataTable cursors through ThreadObject: GetNewObject creates a fresh empty
 * cursor whenever the base class asks for one, and Get casts what GetObject returns. Each cursor
 * walks a DataTable's rows forward once.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Database
{
	public class ThreadTable : ThreadObject
	{
		public class IncrementingDataTable
		{
			private int index;
			private DataTable _table;

			internal IncrementingDataTable()
			{
				Init();
			}

			public DataTable Table
			{
				// Assigning a table resets the position to the first row.
				set
				{
					Init();
					this._table = value;
				}
			}

			public bool IsEnd
			{
				get
				{
					if ( _table == null || _table.Rows == null || _table.Rows.Count == 0 )
						return true;
					else
						return (index >= _table.Rows.Count);
				}
			}

			/// <summary>
			/// Returns the row at the cursor and advances. Past the end it logs, clears the table
			/// so Valid turns false, and returns null, so callers check IsEnd first.
			/// </summary>
			public DataRow GetNextRow()
			{
				try 
				{
					return _table.Rows[index++];
				}
				catch (Exception ex)
				{
					RollingLog.Log(ex.ToString());
					Cleanup();
				}

				return null;
			}

			public bool Valid
			{
				get
				{
					return (this._table != null);
				}
			}

			private void Init()
			{
				index = 0;
				_table = null;
			}

			private void Cleanup()
			{
				_table = null;
			}

		}

		protected override object GetNewObject()
		{
			return new IncrementingDataTable();
		}

		public IncrementingDataTable Get()
		{
			return (IncrementingDataTable) this.GetObject();
		}

	}
}
