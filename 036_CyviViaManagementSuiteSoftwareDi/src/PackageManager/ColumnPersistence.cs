/*
 * Keeps a list of named column widths and saves or loads them as integer key-value pairs under an
 * application key, using the database connection string. Callers fill the list with ColumnInfo
 * entries, set Application or pass it to Persist or Load, then read widths back by column name.
 * The class is its own enumerator: GetEnumerator resets and returns the same object, so only one
 * enumeration can run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	public class ColumnInfo
	{
		public String Name {get; set;}
		public Int32 Width {get; set;}

		public static ColumnInfo GetInstance()
		{
			return new ColumnInfo();
		}
	}

	public class ColumnPersistence : IEnumerable, IEnumerator
	{
		/// <summary>
		/// Enumeration cursor; -1 means before the first item, which is where Reset puts it.
		/// </summary>
		private Int32 _iPosition = -1;
		private String _application = string.Empty;

		public Type _type;

		private CyviViaDatabase _db;

		// Declare the list.
		private List<ColumnInfo> _columnCollection;

		/// <summary>
		/// Private; instances come from GetInstance.
		/// </summary>
		private ColumnPersistence()
		{
		}

		#region Member Accessors
		public Int32 Count
		{
			get { return ColumnCollection.Count; }
		}

		public Object Current
		{
			// Valid only after MoveNext returned true; at -1 the list indexer throws.
			get { return ColumnCollection[_iPosition]; }
		}

		protected CyviViaDatabase DB
		{
			get
			{
				// The database is fetched on first use and kept for later calls.
				if (_db == null) _db = CyviViaDatabase.GetFresh();
				return _db;
			}
			set { _db = value; }
		}

		public List<ColumnInfo> ColumnCollection
		{
			get
			{
				// Created on first access, so after Clear the next access yields a new empty list.
				if (_columnCollection == null)
				{
					_columnCollection = new List<ColumnInfo>();
				}
				return _columnCollection;
			}
			set { _columnCollection = value; }
        }

		public String Application
		{
			get { return _application; }
			set { _application = value; }
		}
		#endregion Member Accessor

		public static ColumnPersistence GetInstance()
		{
			return new ColumnPersistence();
		}

		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
			Reset();
			return this;
		}
		#endregion IEnumerable Members

		#region IEnumerator Members
		public bool MoveNext()
		{
			// Advances while another item exists; with 3 columns, for example, it moves to
			// positions 0, 1 and 2, then returns false.
			if (_iPosition < (ColumnCollection.Count - 1))
			{
				_iPosition++;
				return true;
			}
			return false;
		}

		public void Reset()
		{
			_iPosition = -1;
		}
		#endregion IEnumerator Members

		#region "Public Method"
		public Boolean AddColumn(ColumnInfo col)
		{
			if (col == null) return false;
			ColumnCollection.Add(col);
			return true;
		}

		public Boolean AddRange(ColumnInfo[] columns)
		{
			if (columns == null) return false;
			foreach (ColumnInfo c in columns)
			{
				AddColumn(c);
			}
			return true;
		}

		public Boolean AddRange(ArrayList list)
		{
			if (list == null) return false;

			// Items that are not ColumnInfo become null through the cast and AddColumn skips them,
			// yet the method still returns true.
			foreach (object o in list)
			{
				AddColumn((o as ColumnInfo));
			}
			return true;
		}

		public void Persist()
		{
			// Without an application key nothing is saved.
			if (ColumnCollection == null || String.IsNullOrEmpty(Application))
			{
				return;
			}

			foreach (ColumnInfo col in ColumnCollection)
			{
				// Each column is saved on its own, keyed by application and column name, so a Name
				// column of width 200 stores 200 under Name; a failure is swallowed and later
				// columns are still written.
				try
				{
					Utilities.SaveKeyValuePair(DB.ConnectionString, Application, col.Name, col.Width);
				}
				catch
				{
				}
			}
		}

		public void Persist(String application)
		{
			Application = application;
			Persist();
		}

		public void Load()
		{
			if (ColumnCollection == null || String.IsNullOrEmpty(Application))
			{
				return;
			}

			foreach (ColumnInfo col in ColumnCollection)
			{
				// A failed read is swallowed, and that column keeps the width it already had.
				try
				{
					Int32 colWidth = Utilities.GetIntKeyValuePair(DB.ConnectionString, Application, col.Name);

					// if the colWidth is -1 it was not found in the database so don't set the value in the ColumnInfo object.
					if (colWidth != -1)
					{
						col.Width = colWidth;
					}
				}
				catch
				{
				}
			}
		}

		public void Load(String application)
		{
			Application = application;
			Load();
		}

		public void Clear()
		{
			ColumnCollection = null;
		}

		public Int32 GetValue(ColumnInfo col)
		{
			Int32 width = -1;
			if (col == null)
			{
				return width;
			}

			foreach (ColumnInfo colInfo in ColumnCollection)
			{
				// The name match is exact and case-sensitive; the first match wins, and -1 means
				// no such column.
				if (colInfo.Name == col.Name)
				{
					width = colInfo.Width;
					break;
				}
			}
			return width;
		}

		public Int32 GetValue(string name)
		{
			Int32 width = -1;
			if (String.IsNullOrEmpty(name))
			{
				return width;
			}

			foreach (ColumnInfo colInfo in ColumnCollection)
			{
				if (colInfo.Name == name)
				{
					width = colInfo.Width;
					break;
				}
			}
			return width;
		}
		#endregion Public Methods
	}
}
