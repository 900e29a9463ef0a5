/*
 * An inventory query run on the core database: a stored query (by its id) or one made of a filter and
 * the attributes to show. The inventory data layer (IDAL) turns the filter and attributes into SQL;
 * DoQuery runs it and leaves the rows in Items.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Queries
{
    public enum QueryType
    {
        Computer = 0
    }

    public class Query
    {
        private readonly string _connectionString;
        private readonly ArrayList _fields;
        private IDALLib.IDALRecordsetClass _idal;

        /// <summary>The stored query queryID of the core database db.</summary>
        public Query(CyviViaDatabase db, int queryID)
        {
            _connectionString = db.ConnectionString;
            _idal = db.IDal;
            Array stored = Idal.OpenQuery(_connectionString, queryID);
            if (stored == null)
                throw new ArgumentException("No query " + queryID + " is stored.");
            for (int i = 0; i < stored.GetLength(1); i++)
                if ("Filter".Equals(stored.GetValue(0, i)))
                    Bnf = Convert.ToString(stored.GetValue(1, i));
            _fields = new ArrayList();
        }

        /// <summary>A query of the given type: the devices that the filter bnf finds, with the display fields.</summary>
        public Query(string connectionString, string bnf, int userID, ArrayList sortFields, ArrayList displayFields,
            ArrayList displayNames, string name, string description, bool distinct, QueryType queryType)
        {
            _connectionString = connectionString;
            Bnf = bnf ?? string.Empty;
            UserID = userID;
            _fields = displayFields ?? new ArrayList();
        }

        /// <summary>The query's filter.</summary>
        public string Bnf { get; private set; }

        public int UserID { get; private set; }

        public IDALLib.IDALRecordsetClass Idal
        {
            get { return _idal ?? (_idal = new IDALLib.IDALRecordsetClass()); }
        }

        /// <summary>The rows the last DoQuery found, one table.</summary>
        public DataSet Items { get; private set; }

        public void DoQuery(int userID)
        {
            DoQuery(userID, (string[])_fields.ToArray(typeof(string)));
        }

        /// <summary>Runs the query for the console user userID with the attributes fields as its columns.</summary>
        public void DoQuery(int userID, string[] fields)
        {
            UserID = userID;
            object sort = null;
            object types = null;
            object columns = fields;
            string sql = Idal.GetSQL(_connectionString, Bnf, ref sort, ref types, ref columns, 0);
            using (CyviViaDatabase db = CyviViaDatabase.NewOpen(_connectionString))
            {
                Items = db.ExecuteDataSet(sql);
            }
        }
    }
}
