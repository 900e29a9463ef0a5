/*
 * Builds and runs the SQL behind usage reporting: which computers ran which products, with last
 * user, launch count, summed session time and discovery date, plus stored usage results and their
 * parent/child tree. Most methods format a query from table and column name constants and pass
 * positional ? values to the shared _database wrapper, so each value array must follow the order
 * of the ? marks in the final text. The usage screen path takes a base query from the static
 * constructor, extends it through a chain of filter methods, adds table hints and then pages it.
 * Several of those steps rewrite the text by replacing alias fragments such as "c,".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using CyviVia.DataServices;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Queries;

using SLM.Interface;
using SLM.Interface.SharedType;
using SLM.DAO.Tables;


namespace SLM.DAO
{
	/// <summary>
	/// Every query goes through the _database wrapper from BaseDAO. The only per-instance state is
	/// the cached hint text behind WithNoLockSql, so one instance can serve many calls.
	/// </summary>
	public class ProductUsageDAO : BaseDAO
	{
		#region Queries
		/// <summary>
		/// Pairs of child and parent result ids from the usage tree, joined through each child's
		/// result row to its product (alias p). The text ends in a where clause, so callers append
		/// "and p.&lt;column&gt; = ?" conditions that filter on the child's product.
		/// </summary>
		private static string UsageTreeSQL4ChildResult;
		/// <summary>
		/// Parent result ids from the usage tree, joined through the parent's own result row to its
		/// product. Conditions appended on p therefore filter on the parent's product, not the
		/// child's.
		/// </summary>
		private static string UsageTreeSQL4ParentResult;
		/// <summary>
		/// Full usage result rows joined to product, computer and manufacturer. The text ends
		/// inside a where clause of join conditions, so GetUsageResultBy* methods can append "and
		/// ..." filters directly.
		/// </summary>
		private static string UsageResultSQL;
		/// <summary>
		/// The usage screen's row query. It must keep the exact text "&lt;computer table&gt; c,"
		/// and the " pur,", " p,", " c," and " m " fragments, because the device, scope and table
		/// hint rewrites find those strings by plain replacement.
		/// </summary>
		private static string UsageUIResultSQL;
		/// <summary>
		/// Row count for the same joins as UsageUIResultSQL. The from and where text must match it
		/// so that the same filters produce a count that agrees with the rows.
		/// </summary>
		private static string UsageUIResultCountSQL;

		/// <summary>
		/// Runs once per AppDomain before first use of the class, so the constant-based templates
		/// are built once and then only read.
		/// </summary>
		static ProductUsageDAO()
		{
			// Index map: {0},{1} are the tree's child and parent id columns, {2}-{4} the tree,
			// result and product tables, {5}-{8} the two join pairs (tree child id to result id,
			// result product to product id).
			UsageTreeSQL4ChildResult = string.Format("select put.{0}, put.{1} from {2} put, {3} pur, {4} p\r\n" +
			                                         "              where put.{5} = pur.{6} and pur.{7} = p.{8} " , 
			                                         ProductUsageTreeTable.Result_Idn,
			                                         ProductUsageTreeTable.ParentResult_Idn,
			                                         ProductUsageTreeTable.TableName,
			                                         ProductUsageResultTable.TableName,
			                                         ProductTable.TableName,
			                                         ProductUsageTreeTable.Result_Idn,
			                                         ProductUsageResultTable.ProductUsageResult_Idn,
			                                         ProductUsageResultTable.Product_Idn,
			                                         ProductTable.Product_Idn);

			// Here {4}={5} joins the tree's parent id to a result row, unlike the child query,
			// which joins on the child id.
			UsageTreeSQL4ParentResult = string.Format("select put.{0} from {1} put, {2} pur, {3} p\r\n" +
			                                          "                      where put.{4} = pur.{5} and pur.{6} = p.{7} " , 
			                                          ProductUsageTreeTable.ParentResult_Idn,
			                                          ProductUsageTreeTable.TableName,
			                                          ProductUsageResultTable.TableName,
			                                          ProductTable.TableName,
			                                          ProductUsageTreeTable.ParentResult_Idn,
			                                          ProductUsageResultTable.ProductUsageResult_Idn,
			                                          ProductUsageResultTable.Product_Idn,
			                                          ProductTable.Product_Idn);

			// Index {30}, the usage result type, is the last argument but is read in the first
			// select line; the joins use {24}-{29} and the tables {20}-{23}.
			UsageResultSQL  = string.Format("select pur.{0}, pur.{1}, pur.{2}, pur.{3}, pur.{4}, pur.{5}, pur.{6}, pur.{30},\r\n" +
			                                "                 p.{7}, p.{8}, p.{9}, p.{10}, p.{11}, p.{12}, p.{13}, p.{14},\r\n" +
			                                "                 c.{15}, c.{16}, c.{17},\r\n" +
						                    "                 m.{18}, m.{19} \r\n" +
			                                "          from {20} pur, {21} p, {22} c, {23} m\r\n" +
			                                "          where \r\n" +
			                                "                pur.{24} = p.{25} and \r\n" +
			                                "                pur.{26} = c.{27} and \r\n" +
			                                "                p.{28} = m.{29} ",
			                                ProductUsageResultTable.ProductUsageResult_Idn,
			                                ProductUsageResultTable.Product_Idn,
			                                ProductUsageResultTable.Computer_Idn,
			                                ProductUsageResultTable.LaunchCount,
			                                ProductUsageResultTable.MinutesUsed,
			                                ProductUsageResultTable.LastUsed,
			                                ProductUsageResultTable.TimeStamp,
			                                ProductTable.Product_Idn,
			                                ProductTable.Title,
			                                ProductTable.Action,
			                                ProductTable.DataSourceType,
			                                ProductTable.DALSALORProduct,
			                                ProductTable.MainExe,
			                                ProductTable.Manufacturer_Idn,
			                                ProductTable.Version,
			                                ComputerTable.DisplayName,
			                                ComputerTable.Type,
			                                ComputerTable.PrimaryOwner,
			                                ManufacturerTable.Name,
			                                ManufacturerTable.Manufacturer_Idn,
			                                ProductUsageResultTable.TableName,
			                                ProductTable.TableName,
			                                ComputerTable.TableName,
			                                ManufacturerTable.TableName,
			                                ProductUsageResultTable.Product_Idn,
			                                ProductTable.Product_Idn,
			                                ProductUsageResultTable.Computer_Idn,
			                                ComputerTable.Computer_Idn,
			                                ProductTable.Manufacturer_Idn,
			                                ManufacturerTable.Manufacturer_Idn,
											ProductUsageResultTable.UsageResultType);

			// This argument list places UsageResultType at index 8, which shifts every later index
			// by one compared with UsageResultSQL. The template reads title {9}, version {15},
			// display name {16}, primary owner {18}, manufacturer name {19}, tables {21}-{24} and
			// joins {25}-{30}.
			UsageUIResultSQL = string.Format("select pur.{0}, pur.{1}, pur.{2}, pur.{3}, pur.{4}, pur.{5}, pur.{8},\r\n" +
											 "                 p.{9}, p.{15},\r\n" +
											 "                 c.{16}, c.{18},\r\n" +
											 "                 m.{19}\r\n" +
											 "          from {21} pur, {22} p, {23} c, {24} m \r\n" +
											 "          where \r\n" +
											 "                pur.{25} = p.{26} and \r\n" +
											 "                pur.{27} = c.{28} and \r\n" +
											 "                p.{29} = m.{30} ",
											ProductUsageResultTable.ProductUsageResult_Idn,
											ProductUsageResultTable.Product_Idn,
											ProductUsageResultTable.Computer_Idn,
											ProductUsageResultTable.LaunchCount,
											ProductUsageResultTable.MinutesUsed,
											ProductUsageResultTable.LastUsed,
											ProductUsageResultTable.TimeStamp,
											ProductTable.Product_Idn,
											ProductUsageResultTable.UsageResultType,
											ProductTable.Title,
											ProductTable.Action,
											ProductTable.DataSourceType,
											ProductTable.DALSALORProduct,
											ProductTable.MainExe,
											ProductTable.Manufacturer_Idn,
											ProductTable.Version,
											ComputerTable.DisplayName,
											ComputerTable.Type,
											ComputerTable.PrimaryOwner,
											ManufacturerTable.Name,
											ManufacturerTable.Manufacturer_Idn,
											ProductUsageResultTable.TableName,
											ProductTable.TableName,
											ComputerTable.TableName,
											ManufacturerTable.TableName,
											ProductUsageResultTable.Product_Idn,
											ProductTable.Product_Idn,
											ProductUsageResultTable.Computer_Idn,
											ComputerTable.Computer_Idn,
											ProductTable.Manufacturer_Idn,
											ManufacturerTable.Manufacturer_Idn);

			// The template reads indices 20 to 29, which in this argument list, laid out as in
			// UsageResultSQL, are the four table names and the three join pairs.
			UsageUIResultCountSQL = string.Format("select count(*)\r\n" +
			                                      "          from {20} pur, {21} p, {22} c, {23} m \r\n" +
			                                      "          where \r\n" +
			                                      "                pur.{24} = p.{25} and \r\n" +
			                                      "                pur.{26} = c.{27} and \r\n" +
			                                      "                p.{28} = m.{29} ",
			                                      ProductUsageResultTable.ProductUsageResult_Idn,
			                                      ProductUsageResultTable.Product_Idn,
			                                      ProductUsageResultTable.Computer_Idn,
			                                      ProductUsageResultTable.LaunchCount,
			                                      ProductUsageResultTable.MinutesUsed,
			                                      ProductUsageResultTable.LastUsed,
			                                      ProductUsageResultTable.TimeStamp,
			                                      ProductTable.Product_Idn,
			                                      ProductTable.Title,
			                                      ProductTable.Action,
			                                      ProductTable.DataSourceType,
			                                      ProductTable.DALSALORProduct,
			                                      ProductTable.MainExe,
			                                      ProductTable.Manufacturer_Idn,
			                                      ProductTable.Version,
			                                      ComputerTable.DisplayName,
			                                      ComputerTable.Type,
			                                      ComputerTable.PrimaryOwner,
			                                      ManufacturerTable.Name,
			                                      ManufacturerTable.Manufacturer_Idn,
			                                      ProductUsageResultTable.TableName,
			                                      ProductTable.TableName,
			                                      ComputerTable.TableName,
			                                      ManufacturerTable.TableName,
			                                      ProductUsageResultTable.Product_Idn,
			                                      ProductTable.Product_Idn,
			                                      ProductUsageResultTable.Computer_Idn,
			                                      ComputerTable.Computer_Idn,
			                                      ProductTable.Manufacturer_Idn,
			                                      ManufacturerTable.Manufacturer_Idn);
		}
		#endregion

		#region ESID Products/Tools/Utilities
		/// <summary>
		/// Builds the select/from part of the single product usage query
		/// </summary>
		private string GetSingleProductUsageSQLSelectFrom()
		{
			// Aggregates one computer's file instance rows: most recent last user, latest session
			// start, total session count, summed session time and latest discovery. The case
			// expression turns a null sum, when no instance has a count, into 0. Duration is cast
			// to decimal before summing so that large totals are not added in the column's
			// original type. The text ends at "fi, c " so a caller can append ", <table> alias
			// WHERE ...".
			string sql = "SELECT c.{0}, c.{1}, c.{2}, c.{3}, c.{4} as ComputerName, " +
										 "\r\n\t\t\t\t\t                               max(fi.{5}) as LastUser, " +
										 "\r\n\t\t\t\t\t                               max(fi.{6}) as LastUsed, " +
										 "\r\n\t\t\t\t\t                               case " +
										 "\r\n\t\t\t\t\t\t                                when sum(fi.{7}) is null then 0" +
										 "\r\n\t\t\t\t\t\t                                else sum(fi.{7})" +
												 "\r\n\t\t\t\t\t                               end as NumExecutions, " +
										 "\r\n\t\t\t\t\t                               sum(cast(fi.{8} as decimal)) as Duration," +
										 "\r\n\t\t\t\t\t                               max(fi.{9}) as DateDiscovered" +
										 "\r\n                                                   FROM" +
										 "\r\n\t\t\t\t                                   {10} fi, {11} c ";
			// Display name fills both {1} and {4}; the second copy is exposed under the
			// ComputerName alias.
			sql = String.Format(sql,
												ComputerTable.Computer_Idn,
												ComputerTable.DisplayName,
												ComputerTable.Type,
												ComputerTable.DeviceId,
												ComputerTable.DisplayName,
												FileInfoInstanceTable.SCM_LastUser,
												FileInfoInstanceTable.SCM_LastSessionStart,
												FileInfoInstanceTable.SCM_SessionCount,
												FileInfoInstanceTable.SCM_TotalSessionTime,
												FileInfoInstanceTable.SCM_DateDiscovered,
												FileInfoInstanceTable.TableName,
												ComputerTable.TableName);
			return sql;
		}
		/// <summary>
		/// Groups on exactly the computer columns selected without an aggregate, which the SQL
		/// group by rule requires, and sorts by display name.
		/// </summary>
		private string GetSingleProductUsageSQLGroupBy()
		{
			string sqlGrp = " GROUP BY c.{0}, c.{1}, c.{2}, c.{3} ORDER BY c.{1}";
			sqlGrp = String.Format(sqlGrp, ComputerTable.Computer_Idn, ComputerTable.DisplayName, ComputerTable.Type, ComputerTable.DeviceId);
			return sqlGrp;
		}
		/// <summary>
		/// Gets the computers that use the specified single product using user defined usage files
		/// </summary>
		public DataTable GetComputersByUserDefinedUsageFiles4SingleProduct(int productIdn)
		{
			// All three single product methods share the same select and group by text and differ
			// only in the file table they join and its filter.
			string sqlStart = GetSingleProductUsageSQLSelectFrom();
			string sqlGroupBy = GetSingleProductUsageSQLGroupBy();

			// The leading comma adds the user-defined usage file table as a third source; its file
			// id ties each instance to the product given by the one ? value.
			string sql = " ,{0} puf WHERE fi.{1} = c.{2} AND puf.{3} = fi.{4} AND puf.{5} = ?";
			sql = String.Format(sql, ProductUsageFileTable.TableName, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductUsageFileTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductUsageFileTable.Product_Idn);

			// Order matters: select/from, then the extra table and where clause, then group by;
			// the middle fragment begins with " ," so it must follow the trailing "c " of the
			// select/from text.
			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{productIdn});
		}

		/// <summary>
		/// Gets the computers that use the specified single product using default usage files
		/// </summary>
		public DataTable GetComputersByDefaultUsageFiles4SingleProduct(int productIdn)
		{
			string sqlStart = GetSingleProductUsageSQLSelectFrom();
			string sqlGroupBy = GetSingleProductUsageSQLGroupBy();

			// Same join as the user-defined variant, but against the product's default file table.
			string sql = " ,{0} pf WHERE fi.{1} = c.{2} AND pf.{3} = fi.{4} AND pf.{5} = ?";
			sql = String.Format(sql, ProductFileTable.TableName, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductFileTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductFileTable.Product_Idn);

			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{productIdn});
		}

		/// <summary>
		/// Gets the computers that use the specified single product using main exe
		/// </summary>
		public DataTable GetComputersByMainExeUsageFile4SingleProduct(int productIdn)
		{
			string sqlStart = GetSingleProductUsageSQLSelectFrom();
			string sqlGroupBy = GetSingleProductUsageSQLGroupBy();

			// The second ? restricts to file rows flagged as the main executable; the call passes
			// 1 for it.
			string sql = " ,{0} pf WHERE fi.{1} = c.{2} AND pf.{3} = fi.{4} AND pf.{5} = ? and pf.{6} = ? ";
			sql = String.Format(sql, ProductFileTable.TableName, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductFileTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductFileTable.Product_Idn,
				ProductFileTable.IsMainExe);

			string fullsql = sqlStart + sql + sqlGroupBy;
			// Values follow the ? order: product id first, then the main executable flag.
			return _database.ExecuteDataTable(fullsql, new object[]{productIdn, 1});
		}
		#endregion

		#region WithNolock/WithoutNolock
		/// <summary>
		/// Starts null so the first read of WithNoLockSql decides the hint; it is then reused for
		/// the life of this instance.
		/// </summary>
		private string _withNoLockSql = null;
		/// <summary>
		/// Resolved lazily so the database type is read only when a query first needs the hint.
		/// </summary>
		private string WithNoLockSql
		{
			get
			{
				if (_withNoLockSql == null)
				{
					// On SQL Server the "(nolock)" table hint reads without taking shared locks;
					// Oracle has no such hint, so an empty string keeps the text valid there.
					_withNoLockSql = _database.IsOracle == true ? "" : "(nolock)";
				}
				return _withNoLockSql;
			}
		}
		#endregion

		#region Products

		/// <summary>
		/// Returns every product whose action differs from the given value, so passing one action
		/// value excludes just that group.
		/// </summary>
		public DataTable GetProducts(int actionPredefine)
		{
			string sql = string.Format("select * from {0} where {1} <> ?", 
				                          ProductTable.TableName, 
				                          ProductTable.Action);
			return _database.ExecuteDataTable(sql, new object[]{actionPredefine});
		}

		/// <summary>
		/// The opposite filter to GetProducts: only products with exactly the given action.
		/// </summary>
		public DataTable GetProductsByAction(int action)
		{
			string sql = string.Format("select * from {0} where {1} = ?", 
				                          ProductTable.TableName, 
				                          ProductTable.Action);
			return _database.ExecuteDataTable(sql, new object[]{action});
		}

		/// <summary>
		/// Values follow the ? order: manufacturer first, then the action to exclude.
		/// </summary>
		public DataTable GetProductsByManufacturer(int manufacturerIdn, int actionPredefine)
		{
			string sql = string.Format("select * from {0} where {1} = ? and {2} <> ?", 
				                          ProductTable.TableName, 
				                          ProductTable.Manufacturer_Idn,
				                          ProductTable.Action);
			return _database.ExecuteDataTable(sql, new object[]{manufacturerIdn, actionPredefine});
		}

		#endregion

		#region GetComputersByUserDefinedUsageFilesAndProductAction
		/// <summary>
		/// Like the single product select/from but adds the product table (alias p) and its id as
		/// the first column, so one result set covers many products. Index {13} appears first in
		/// the text but is the last argument.
		/// </summary>
		private string GetUsageSQLSelectFromWithProduct ()
		{
			string sql = "SELECT p.{13}, c.{0}, c.{1}, c.{2}, c.{3}, c.{4} as ComputerName, " +
									 "\r\n\t\t\t\t\t                               max(fi.{5}) as LastUser, " +
									 "\r\n\t\t\t\t\t                               max(fi.{6}) as LastUsed, " +
									 "\r\n\t\t\t\t\t                               case " +
									 "\r\n\t\t\t\t\t\t                                when sum(fi.{7}) is null then 0" +
									 "\r\n\t\t\t\t\t\t                                else sum(fi.{7})" +
											 "\r\n\t\t\t\t\t                               end as NumExecutions, " +
									 "\r\n\t\t\t\t\t                               sum(cast(fi.{8} as decimal)) as Duration," +
									 "\r\n\t\t\t\t\t                               max(fi.{9}) as DateDiscovered" +
									 "\r\n                                                   FROM" +
									 "\r\n\t\t\t\t                                   {10} fi, {11} c, {12} p ";
			// Product id is passed last to match {13}; the others keep the same positions as in
			// the single product builder.
			sql = String.Format(sql, 
					ComputerTable.Computer_Idn, 
					ComputerTable.DisplayName,
					ComputerTable.Type,
					ComputerTable.DeviceId,
					ComputerTable.DisplayName,
					FileInfoInstanceTable.SCM_LastUser,
					FileInfoInstanceTable.SCM_LastSessionStart,
					FileInfoInstanceTable.SCM_SessionCount,
					FileInfoInstanceTable.SCM_TotalSessionTime,
					FileInfoInstanceTable.SCM_DateDiscovered,
					FileInfoInstanceTable.TableName,
					ComputerTable.TableName,
					ProductTable.TableName,
					ProductTable.Product_Idn);
			return sql;
		}
		private string GetUsageSQLGroupByWithProduct ()
		{
			// Groups by product as well as computer, so each row is one product on one computer,
			// ordered by product and then by computer id.
			string sqlGrp = " GROUP BY p.{0}, c.{1}, c.{2}, c.{3}, c.{4} ORDER BY p.{0}, c.{1}";
			sqlGrp = String.Format(sqlGrp, ProductTable.Product_Idn, ComputerTable.Computer_Idn, ComputerTable.DisplayName, ComputerTable.Type, ComputerTable.DeviceId);
			return sqlGrp;
		}

		/// <summary>
		/// Joins user-defined usage files to products and keeps products whose action equals the
		/// value; one row per product and computer pair.
		/// </summary>
		public DataTable GetComputersByUserDefinedUsageFilesAndProductAction (int action)
		{
			string sqlStart = GetUsageSQLSelectFromWithProduct ();
			string sqlGroupBy = GetUsageSQLGroupByWithProduct ();

			// puf.{5} = p.{6} ties each usage file to its product, replacing the fixed product id
			// used by the single product version.
			string sql = " ,{0} puf WHERE fi.{1} = c.{2} AND puf.{3} = fi.{4} AND puf.{5} = p.{6} and p.{7} = ?";
			sql = String.Format(sql, ProductUsageFileTable.TableName, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductUsageFileTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductUsageFileTable.Product_Idn,
				ProductTable.Product_Idn,
				ProductTable.Action);

			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{action});
		}

		public DataTable GetComputersByMainExeAndProductAction (int action, int sourceTypeESIDApp)
		{
			string sqlStart = GetUsageSQLSelectFromWithProduct ();
			string sqlGroupBy = GetUsageSQLGroupByWithProduct ();

			// No extra table is joined: the instance's file id is matched to the product's main
			// executable column. The fragment has no leading space because the select/from text
			// already ends in one.
			string sql = "WHERE fi.{0} = c.{1} AND fi.{2} = p.{3} and p.{4} = ? and p.{5} = ?";
			sql = String.Format(sql, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductTable.MainExe,
				ProductTable.Action,
				ProductTable.DataSourceType);

			// Values follow the ? order: action, then data source type.
			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{action, sourceTypeESIDApp});
		}

		public DataTable GetComputersByDefaultUsageFilesAndProductAction (int action)
		{
			string sqlStart = GetUsageSQLSelectFromWithProduct ();
			string sqlGroupBy = GetUsageSQLGroupByWithProduct ();

			string sql = " ,{0} pf WHERE fi.{1} = c.{2} AND pf.{3} = fi.{4} AND pf.{5} = p.{6} and p.{7} = ?";
			sql = String.Format(sql, ProductFileTable.TableName, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductFileTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductFileTable.Product_Idn,
				ProductTable.Product_Idn,
				ProductTable.Action);

			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{action});
		}

		#endregion

		#region GetComputersByUserDefinedUsageFilesAndManufacturer

		/// <summary>
		/// Same shape as the action variant but filters products by manufacturer.
		/// </summary>
		public DataTable GetComputersByUserDefinedUsageFilesAndManufacturer(int manufacturerIdn)
		{
			string sqlStart = GetUsageSQLSelectFromWithProduct ();
			string sqlGroupBy = GetUsageSQLGroupByWithProduct ();

			string sql = " ,{0} puf WHERE fi.{1} = c.{2} AND puf.{3} = fi.{4} AND puf.{5} = p.{6} and p.{7} = ?";
			sql = String.Format(sql, ProductUsageFileTable.TableName, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductUsageFileTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductUsageFileTable.Product_Idn,
				ProductTable.Product_Idn,
				ProductTable.Manufacturer_Idn);

			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{manufacturerIdn});
		}

		public DataTable GetComputersByMainExeAndManufacturer(int manufacturerIdn, int sourceTypeESIDApp, int actionPredefine)
		{
			string sqlStart = GetUsageSQLSelectFromWithProduct ();
			string sqlGroupBy = GetUsageSQLGroupByWithProduct ();

			// Three conditions on p follow the two joins: manufacturer, data source type, then
			// action.
			string sql = "WHERE fi.{0} = c.{1} AND fi.{2} = p.{3} and p.{4} = ? and p.{5} = ? and p.{6} <> ?";
			sql = String.Format(sql, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductTable.MainExe,
				ProductTable.Manufacturer_Idn,
				ProductTable.DataSourceType,
				ProductTable.Action);

			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{manufacturerIdn, sourceTypeESIDApp, actionPredefine});
		}

		public DataTable GetComputersByDefaultUsageFilesAndManufacturer(int manufacturerIdn)
		{
			string sqlStart = GetUsageSQLSelectFromWithProduct ();
			string sqlGroupBy = GetUsageSQLGroupByWithProduct ();

			// Default file table variant of the manufacturer filter; the single ? is the
			// manufacturer id.
			string sql = " ,{0} pf WHERE fi.{1} = c.{2} AND pf.{3} = fi.{4} AND pf.{5} = p.{6} and p.{7} = ?";
			sql = String.Format(sql, ProductFileTable.TableName, 
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductFileTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				ProductFileTable.Product_Idn,
				ProductTable.Product_Idn,
				ProductTable.Manufacturer_Idn);

			string fullsql = sqlStart + sql + sqlGroupBy;
			return _database.ExecuteDataTable(fullsql, new object[]{manufacturerIdn});
		}

		#endregion

		#region GetComputersByXXXXNew
		private string GetUsageSQLMain (string sqlProductComputer)
		{
			// Wraps a per-product, per-computer aggregate r and joins it to the computer table,
			// adding display name, type and device id, with display name repeated as ComputerName.
			// Rows are ordered by product, then by computer id. The hint {8} follows the computer
			// alias, so on SQL Server the text reads "<table> c (nolock) where".
			string sql = "select r.*, c.{0}, c.{1}, c.{2}, c.{0} as ComputerName from ({3}) r, {4} c {8} where r.{5} = c.{6} order by r.{7}, r.{5}";
			sql = String.Format(sql, 
				ComputerTable.DisplayName,
				ComputerTable.Type,
				ComputerTable.DeviceId,
				sqlProductComputer,
				ComputerTable.TableName,
				FileInfoInstanceTable.Computer_Idn,
				ComputerTable.Computer_Idn,
				ProductTable.Product_Idn,
				WithNoLockSql);

			return sql;
		}
		private string GetUsageSQLProductComputerWithProductFile (string sqlProduct, string tableName)
		{
			// Aggregates file instance rows per product and computer: the product subquery {7}
			// picks the products, {8} is the file table linking products to files, and {13} places
			// the hint after the instance alias. The ? marks inside the product subquery are the
			// only parameters.
			string sql = "select p.{0}, " +
											"\r\n                                                               fi.{1}, " +
											"\r\n            \t\t\t\t\t                               max(fi.{2}) as LastUser, " +
											"\r\n\t\t\t\t\t                                           max(fi.{3}) as LastUsed, " +
											"\r\n\t\t\t\t\t                                           case " +
											"\r\n\t\t\t\t\t\t                                       when sum(fi.{4}) is null then 0" +
											"\r\n\t\t\t\t\t\t                                       else sum(fi.{4})" +
											"\r\n\t\t\t\t\t                                           end as NumExecutions, " +
											"\r\n\t\t\t\t\t                                           sum(cast(fi.{5} as decimal)) as Duration," +
											"\r\n\t\t\t\t\t                                           max(fi.{6}) as DateDiscovered" +
											"\r\n                                                        from" +
											"\r\n                                                               ({7}) p," +
											"\r\n                                                               {8} f," +
											"\r\n                                                               {9} fi" +
											"\r\n                                                               {13}" +
											"\r\n                                                        where" +
											"\r\n                                                               p.{0} = f.{10} and" +
											"\r\n                                                               f.{11} = fi.{12}" +
											"\r\n                                                        group by" +
											"\r\n                                                               p.{0}, fi.{1}";

			// The link table's columns are always named with ProductFileTable constants, even when
			// tableName is the user-defined usage file table, so that table must use the same
			// column names.
			sql = String.Format(sql,
												ProductTable.Product_Idn,
												FileInfoInstanceTable.Computer_Idn,
												FileInfoInstanceTable.SCM_LastUser,
												FileInfoInstanceTable.SCM_LastSessionStart,
												FileInfoInstanceTable.SCM_SessionCount,
												FileInfoInstanceTable.SCM_TotalSessionTime,
												FileInfoInstanceTable.SCM_DateDiscovered,
												sqlProduct,
												tableName,
												FileInfoInstanceTable.TableName,
												ProductFileTable.Product_Idn,
												ProductFileTable.FileInfo_Idn,
												FileInfoInstanceTable.FileInfo_Idn,
												WithNoLockSql);
			
			return sql;
		}
		private string GetUsageSQLProductComputerWithMainExe (string sqlProduct)
		{
			// Main executable variant: instead of a link table, each product's main executable id
			// is matched directly to the instance's file id. The product subquery must therefore
			// return the main executable column as well as the product id.
			string sql = "select p.{0}, " +
											"\r\n                                                               fi.{1}, " +
											"\r\n            \t\t\t\t\t                               max(fi.{2}) as LastUser, " +
											"\r\n\t\t\t\t\t                                           max(fi.{3}) as LastUsed, " +
											"\r\n\t\t\t\t\t                                           case " +
											"\r\n\t\t\t\t\t\t                                       when sum(fi.{4}) is null then 0" +
											"\r\n\t\t\t\t\t\t                                       else sum(fi.{4})" +
											"\r\n\t\t\t\t\t                                           end as NumExecutions, " +
											"\r\n\t\t\t\t\t                                           sum(cast(fi.{5} as decimal)) as Duration," +
											"\r\n\t\t\t\t\t                                           max(fi.{6}) as DateDiscovered" +
											"\r\n                                                        from" +
											"\r\n                                                               ({7}) p," +
											"\r\n                                                               {8} fi" +
											"\r\n                                                                {11}" +
											"\r\n                                                        where" +
											"\r\n                                                               p.{9} = fi.{10}" +
											"\r\n                                                        group by" +
											"\r\n                                                               p.{0}, fi.{1}";

			sql = String.Format(sql,
				ProductTable.Product_Idn,
				FileInfoInstanceTable.Computer_Idn,
				FileInfoInstanceTable.SCM_LastUser,
				FileInfoInstanceTable.SCM_LastSessionStart,
				FileInfoInstanceTable.SCM_SessionCount,
				FileInfoInstanceTable.SCM_TotalSessionTime,
				FileInfoInstanceTable.SCM_DateDiscovered,
				sqlProduct,
				FileInfoInstanceTable.TableName,
				ProductTable.MainExe,
				FileInfoInstanceTable.FileInfo_Idn,
				WithNoLockSql);

			return sql;
		}
		public DataTable GetComputersByDefaultUsageFiles (int actionPredefine)
		{
			// Product subquery: every product except those with the given action; it supplies the
			// only ? in the assembled query.
			string sqlProduct = string.Format ("select {0} from {1} {3} where {2} <> ?",
				                                  ProductTable.Product_Idn,
				                                  ProductTable.TableName,
				                                  ProductTable.Action,
				                                  WithNoLockSql);

											  								                         
			// Build order is product subquery, then the per-product, per-computer aggregate around
			// it, then the outer computer join from GetUsageSQLMain.
			string sqlProductComputer = GetUsageSQLProductComputerWithProductFile (sqlProduct, ProductFileTable.TableName);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{actionPredefine});
		}

		public DataTable GetComputersByMainExe (int sourceTypeESIDApp, int actionPredefine)
		{
			// Selects the main executable column alongside the id because the main executable join
			// reads p.<main exe>. Values follow the ? order: data source type, then action to
			// exclude.
			string sqlProduct = string.Format ("select {0}, {1} from {2} {5} where {3} = ? and {4} <> ?",
				                                  ProductTable.Product_Idn,
				                                  ProductTable.MainExe,
				                                  ProductTable.TableName,
				                                  ProductTable.DataSourceType,
				                                  ProductTable.Action,
				                                  WithNoLockSql);
											  								                         
			// The action value is excluded with <>, while the data source type must match exactly.
			string sqlProductComputer = GetUsageSQLProductComputerWithMainExe (sqlProduct);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{sourceTypeESIDApp, actionPredefine});
		}

		public DataTable GetComputersByUserDefinedUsageFiles (int actionPredefine)
		{
			// User-defined usage files variant: the same product subquery as
			// GetComputersByDefaultUsageFiles, joined through the usage file table instead of the
			// default file table.
			string sqlProduct = string.Format ("select {0} from {1} {3} where {2} <> ?",
				                                  ProductTable.Product_Idn,
				                                  ProductTable.TableName,
				                                  ProductTable.Action,
				                                  WithNoLockSql);
											  								                         
			string sqlProductComputer = GetUsageSQLProductComputerWithProductFile (sqlProduct, ProductUsageFileTable.TableName);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{actionPredefine});
		}
		public DataTable GetComputersByDefaultUsageFilesAndProductActionEx (int action)
		{
			// Keeps only products whose action equals the value, the reverse of the <> filter in
			// the non-Ex methods.
			string sqlProduct = string.Format ("select {0} from {1} {3} where {2} = ?",
				                                  ProductTable.Product_Idn,
				                                  ProductTable.TableName,
				                                  ProductTable.Action,
				                                  WithNoLockSql);
											  								                         
			string sqlProductComputer = GetUsageSQLProductComputerWithProductFile (sqlProduct, ProductFileTable.TableName);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{action});
		}

		public DataTable GetComputersByMainExeAndProductActionEx (int action, int sourceTypeESIDApp)
		{
			// Selects every product column, which includes the main executable column that
			// GetUsageSQLProductComputerWithMainExe needs.
			string sqlProduct = string.Format ("select * from {0} {3} where {1} = ? and {2} = ?",
				                                  ProductTable.TableName,
				                                  ProductTable.Action,
				                                  ProductTable.DataSourceType,
				                                  WithNoLockSql);
											  								                         
			string sqlProductComputer = GetUsageSQLProductComputerWithMainExe (sqlProduct);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{action, sourceTypeESIDApp});
		}
		public DataTable GetComputersByUserDefinedUsageFilesAndProductActionEx (int action)
		{
			// Same product subquery as GetComputersByDefaultUsageFilesAndProductActionEx,
			// aggregated through the user-defined usage file table.
			string sqlProduct = string.Format ("select {0} from {1} {3} where {2} = ?",
				ProductTable.Product_Idn,
				ProductTable.TableName,
				ProductTable.Action,
				WithNoLockSql);
											  								                         
			string sqlProductComputer = GetUsageSQLProductComputerWithProductFile (sqlProduct, ProductUsageFileTable.TableName);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{action});
		}
		public DataTable GetComputersByUserDefinedUsageFilesAndManufacturerEx (int manufacturerIdn, int actionPredefine)
		{
			// Values follow the ? order: manufacturer to match, then action to exclude.
			string sqlProduct = string.Format ("select {0} from {1} {4} where {2} = ? and {3} <> ?",
				ProductTable.Product_Idn,
				ProductTable.TableName,
				ProductTable.Manufacturer_Idn,
				ProductTable.Action,
				WithNoLockSql);
											  								                         
			string sqlProductComputer = GetUsageSQLProductComputerWithProductFile (sqlProduct, ProductUsageFileTable.TableName);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{manufacturerIdn, actionPredefine});
		}
		public DataTable GetComputersByMainExeAndManufacturerEx (int manufacturerIdn, int sourceTypeESIDApp)
		{
			// No action filter here: products are chosen by manufacturer and data source type
			// only.
			string sqlProduct = string.Format ("select * from {0} {3} where {1} = ? and {2} = ?",
				ProductTable.TableName,
				ProductTable.Manufacturer_Idn,
				ProductTable.DataSourceType,
				WithNoLockSql);
											  								                         
			string sqlProductComputer = GetUsageSQLProductComputerWithMainExe (sqlProduct);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{manufacturerIdn, sourceTypeESIDApp});
		}
		public DataTable GetComputersByDefaultUsageFilesAndManufacturerEx (int manufacturerIdn, int actionPredefine)
		{
			// Default file table counterpart of
			// GetComputersByUserDefinedUsageFilesAndManufacturerEx, with the same parameter order.
			string sqlProduct = string.Format ("select {0} from {1} {4} where {2} = ? and {3} <> ?",
				ProductTable.Product_Idn,
				ProductTable.TableName,
				ProductTable.Manufacturer_Idn,
				ProductTable.Action,
				WithNoLockSql);
											  								                         
			string sqlProductComputer = GetUsageSQLProductComputerWithProductFile (sqlProduct, ProductFileTable.TableName);
			string sqlMain = GetUsageSQLMain(sqlProductComputer);
			return _database.ExecuteDataTable(sqlMain, new object[]{manufacturerIdn, actionPredefine});
		}
		#endregion

		#region Product/Computer
		public DataTable GetProductComputers()
		{
			// Returns the product-computer link rows with their computer columns, for every
			// product, ordered by product id. The product table is joined only to order and, in
			// the variants below, to filter.
			string sql = "select pc.*, c.* from {0} p, {1} pc, {2} c where p.{3} = pc.{4} and c.{5} = pc.{6} order by p.{3}";
			sql = String.Format(sql, 
				ProductTable.TableName,
				ProductComputerTable.TableName,
				ComputerTable.TableName,
				ProductTable.Product_Idn,
				ProductComputerTable.Product_Idn,
				ComputerTable.Computer_Idn,
				ProductComputerTable.Computer_Idn);

			return _database.ExecuteDataTable(sql, new object[0]);
		}

		public DataTable GetProductComputersByProductAction(int action)
		{
			// Values: the single ? filters the product's action.
			string sql = "select pc.*, c.* from {0} p, {1} pc, {2} c where p.{3} = pc.{4} and p.{5} = ? and c.{6} = pc.{7} order by p.{3}";
			sql = String.Format(sql, 
				ProductTable.TableName,
				ProductComputerTable.TableName,
				ComputerTable.TableName,
				ProductTable.Product_Idn,
				ProductComputerTable.Product_Idn,
				ProductTable.Action,
				ComputerTable.Computer_Idn,
				ProductComputerTable.Computer_Idn);

			return _database.ExecuteDataTable(sql, new object[]{action});
		}
		public DataTable GetProductComputersByManufacturer(int manufacturerIdn)
		{
			// Same as GetProductComputersByProductAction but filtered on the product's
			// manufacturer.
			string sql = "select pc.*, c.* from {0} p, {1} pc, {2} c where p.{3} = pc.{4} and p.{5} = ? and c.{6} = pc.{7} order by p.{3}";
			sql = String.Format(sql, 
				ProductTable.TableName,
				ProductComputerTable.TableName,
				ComputerTable.TableName,
				ProductTable.Product_Idn,
				ProductComputerTable.Product_Idn,
				ProductTable.Manufacturer_Idn,
				ComputerTable.Computer_Idn,
				ProductComputerTable.Computer_Idn);

			return _database.ExecuteDataTable(sql, new object[]{manufacturerIdn});
		}
		#endregion

		#region ProductUsageFiles
		public DataTable GetProductsHasUserdefinedUsageFiles(int actionPredefine)
		{
			// Distinct is needed because a product can have several user-defined usage files, and
			// each would yield a row.
			string sql = "select distinct puf.{0} from {1} puf, {2} p where puf.{0} = p.{3} and p.{4} <> ?";
			sql = String.Format(sql, 
				ProductUsageFileTable.Product_Idn,
				ProductUsageFileTable.TableName,
				ProductTable.TableName,
				ProductTable.Product_Idn,
				ProductTable.Action);

			return _database.ExecuteDataTable(sql, new object[]{actionPredefine});
		}

		public DataTable GetProductsHasUserdefinedUsageFilesByAction(int action)
		{
			// Same as GetProductsHasUserdefinedUsageFiles but keeps only the given action.
			string sql = "select distinct puf.{0} from {1} puf, {2} p where puf.{0} = p.{3} and p.{4} = ?";
			sql = String.Format(sql, 
				ProductUsageFileTable.Product_Idn,
				ProductUsageFileTable.TableName,
				ProductTable.TableName,
				ProductTable.Product_Idn,
				ProductTable.Action);

			return _database.ExecuteDataTable(sql, new object[]{action});
		}

		public DataTable GetProductsHasUserdefinedUsageFilesByManufacturer(int manufacturerIdn)
		{
			// Same distinct product list, filtered by manufacturer instead of action.
			string sql = "select distinct puf.{0} from {1} puf, {2} p where puf.{0} = p.{3} and p.{4} = ?";
			sql = String.Format(sql, 
				ProductUsageFileTable.Product_Idn,
				ProductUsageFileTable.TableName,
				ProductTable.TableName,
				ProductTable.Product_Idn,
				ProductTable.Manufacturer_Idn);

			return _database.ExecuteDataTable(sql, new object[]{manufacturerIdn});
		}
		#endregion

		#region Softmon products 
		public DataTable GetProductsIsESIDApp(int actionPredefine, int sourceTypeESIDApp)
		{
			// Values follow the ? order: data source type to match, then action to exclude.
			string sql = "select distinct {0} from {1} where {2} = ? and {3} <> ?";
			sql = String.Format(sql, 
				ProductTable.Product_Idn,
				ProductTable.TableName,
				ProductTable.DataSourceType,
				ProductTable.Action);

			return _database.ExecuteDataTable(sql, new object[]{sourceTypeESIDApp, actionPredefine});
		}

		public DataTable GetProductsIsESIDAppByAction(int action, int sourceTypeESIDApp)
		{
			// Here the action column comes first, so the values are action, then data source type.
			string sql = "select distinct {0} from {1} where {2} = ? and {3} = ?";
			sql = String.Format(sql, 
				ProductTable.Product_Idn,
				ProductTable.TableName,
				ProductTable.Action,
				ProductTable.DataSourceType);

			return _database.ExecuteDataTable(sql, new object[]{action, sourceTypeESIDApp});
		}

		public DataTable GetProductsIsESIDAppByManufacturer(int manufacturerIdn, int sourceTypeESIDApp)
		{
			// Values follow the ? order: manufacturer, then data source type.
			string sql = "select distinct {0} from {1} where {2} = ? and {3} = ?";
			sql = String.Format(sql, 
				ProductTable.Product_Idn,
				ProductTable.TableName,
				ProductTable.Manufacturer_Idn,
				ProductTable.DataSourceType);

			return _database.ExecuteDataTable(sql, new object[]{manufacturerIdn, sourceTypeESIDApp});
		}
		#endregion

		#region ProductUsageResult
		/// <summary>
		/// columns and values are parallel arrays; the returned number is whatever ExecuteInsert
		/// reports for the new row.
		/// </summary>
		public Int32 InsertProductUsage(string[] columns, object[] values)
		{
			return _database.ExecuteInsert (ProductUsageResultTable.TableName, columns, values);
		}

		/// <summary>
		/// Updates the result row identified by usageId; columns and values are parallel arrays
		/// passed through unchanged.
		/// </summary>
		public void UpdateProductUsage(Int32 usageId, string[] columns, object[] values)
		{
			_database.ExecuteUpdate(ProductUsageResultTable.TableName, columns, values, usageId);
		}

		/// <summary>
		/// Removes every result row for this product and computer pair and returns the affected row
		/// count from ExecuteNonQuery.
		/// </summary>
		public int DeleteProductUsage(int productIdn, int computerIdn)
		{
			string sql = string.Format ("delete from {0} where {1} = ? and {2} = ?",
				                           ProductUsageResultTable.TableName,
				                           ProductUsageResultTable.Product_Idn,
				                           ProductUsageResultTable.Computer_Idn);
			return _database.ExecuteNonQuery (sql, new object[]{productIdn, computerIdn});
		}

		public int TruncateTable (string tableName)
		{
			// A table name cannot be passed as a ? value, so it is checked as a plain identifier
			// first. A rejected name, such as one containing a space or semicolon, returns 0
			// without running anything, and so does an empty or null name.
			if (!IsSafeSqlToken(tableName))
			{
				return 0;
			}

			// The name is inserted into the text directly, which is why the token check above must
			// stay in front of it.
			string sql = string.Format ("truncate table {0}", tableName);
			return _database.ExecuteNonQuery(sql, new object[0]);
		}
		#endregion

		#region Suite usages
		/// <summary>
		/// Gets all the suite usages from the product usage result table.
		/// </summary>
		public DataTable GetSuiteUsagesFromResult ()
		{
			// Keeps result rows whose product id is a suite id in the suite reference table. A
			// suite has one reference row per member, so the join repeats each result and distinct
			// collapses the copies; rows are ordered by product, then by computer.
			string sql = "select distinct pur.* from {0} pur, {1} psr where pur.{2} = psr.{3} order by pur.{2}, pur.{4}";
			sql = String.Format(sql, ProductUsageResultTable.TableName, 
				ProductSuiteREFTable.TableName,
				ProductUsageResultTable.Product_Idn,
				ProductSuiteREFTable.ProductSuite_Idn,
				ProductUsageResultTable.Computer_Idn);

			return _database.ExecuteDataTable(sql, new object[0]);
		}
		#endregion

		#region VersionWildcard usages
		/// <summary>
		/// Gets all the version wildcared usages from the product usage result table.
		/// </summary>
		public DataTable GetVersionWildcardUsagesFromResult (int productTypeVersionWildcard)
		{
			// The ? holds the product type value; results are ordered by product, then by
			// computer.
			string sql = "select pur.* from {0} pur, {1} p where pur.{2} = p.{3} and p.{4} = ? order by pur.{2}, pur.{5}";
			sql = String.Format(sql, ProductUsageResultTable.TableName, 
				ProductTable.TableName,
				ProductUsageResultTable.Product_Idn,
				ProductTable.Product_Idn,
				ProductTable.DALSALORProduct,
				ProductUsageResultTable.Computer_Idn);

			return _database.ExecuteDataTable(sql, new object[]{productTypeVersionWildcard});
		}
		#endregion
		
		#region UsageTree
		public int BuildUsageTree4Suite (Int32 usageIdn, Int32 suiteIdn, Int32 computerIdn)
		{
			// Member products of one suite, matched by the suite id; the final ? in the insert.
			string sqlSubSelect = String.Format ("select {0} from {1} where {2} = ?",		
				                                    ProductSuiteREFTable.Product_Idn,
												    ProductSuiteREFTable.TableName,
												    ProductSuiteREFTable.ProductSuite_Idn);

			// Each matching child result id is selected together with the ? value (the parent
			// usage id) as a constant second column. With no column list on the insert, these two
			// values fill the tree table's columns in their declared order.
			string sqlInsertInto = "select {0}, ? from {1} where {2} = ? and {3} in ({4})";
			sqlInsertInto = String.Format (sqlInsertInto,
											  ProductUsageResultTable.ProductUsageResult_Idn,
											  ProductUsageResultTable.TableName,
											  ProductUsageResultTable.Computer_Idn,
											  ProductUsageResultTable.Product_Idn,
											  sqlSubSelect);

		
			// Insert-select needs no values clause: every selected row becomes one tree row.
			string sql = string.Format ("insert into {0} {1} ",
											ProductUsageTreeTable.TableName,
											sqlInsertInto);
		
			// Values follow the ? order: parent usage id (select list), computer, suite. Example:
			// usage 55, computer 7, suite 10 with members 3 and 4, and computer 7 holding results
			// 100 for product 3 and 101 for product 4, inserts (100, 55) and (101, 55), and the
			// call returns 2.
			return _database.ExecuteNonQuery (sql, new object[]{usageIdn, computerIdn, suiteIdn});
		}

		public int BuildUsageTree4VersionWildcard(int usageIdn, int computerIdn, String title, String version, int typeVersionWildcard)
		{
			// Candidate child products match title and version by LIKE, and those whose product
			// type equals the wildcard type are excluded, so the wildcard product itself never
			// becomes its own child.
			string sqlSubSelect = String.Format ("select {0} from {1} where {2} like ? and {3} like ? and {4} <> ?",		
			                                     ProductTable.Product_Idn,
			                                     ProductTable.TableName,
			                                     ProductTable.Title,
			                                     ProductTable.Version,
			                                     ProductTable.DALSALORProduct);

			// Same insert-select shape as the suite tree: child result id plus the parent usage id
			// as a constant column.
			string sqlInsertInto = "select {0}, ? from {1} where {2} = ? and {3} in ({4})";
			sqlInsertInto = String.Format (sqlInsertInto,
			                               ProductUsageResultTable.ProductUsageResult_Idn,
			                               ProductUsageResultTable.TableName,
			                               ProductUsageResultTable.Computer_Idn,
			                               ProductUsageResultTable.Product_Idn,
			                               sqlSubSelect);

			
			string sql = string.Format ("insert into {0} {1} ",
			                            ProductUsageTreeTable.TableName,
			                            sqlInsertInto);
			
			// The * wildcards are turned into SQL % so LIKE can use them; for example title
			// "Editor*" and version "12.*" match "Editor%" and "12.%". A null title or version
			// throws here, before any SQL runs.
			return _database.ExecuteNonQuery (sql, new object[]{usageIdn, computerIdn, title.Replace('*','%'), version.Replace('*','%'), typeVersionWildcard});
		}
		
		public DataTable GetProductUsageTree ()
		{
			// Every tree row, ordered by child result id.
			string sql = string.Format("select * from {0} order by {1}", ProductUsageTreeTable.TableName, ProductUsageTreeTable.Result_Idn);
			return _database.ExecuteDataTable(sql, new object[0]);
		}
		
		private string BuildUsageTreeSQL (string childResultSql, string parentResultSql)
		{
			// Keeps the child rows whose parent id also appears in the parent query. The child
			// query's ? marks come first in the text, so their values must come first in the
			// array.
			string sql = string.Format("select * from ({0}) usageTree where usageTree.{1} in ({2})", 
											        childResultSql, 
											        ProductUsageTreeTable.ParentResult_Idn,
											        parentResultSql);
			return sql;
		}

		public DataTable GetProductUsageTreeByAction(int action)
		{
			// Both halves filter on action: the child's product and the parent's product must
			// share it.
			string childResultSql = string.Format(" {0} and p.{1} = ?",
											         UsageTreeSQL4ChildResult, 
													 ProductTable.Action);
			
			string parentResultSql = string.Format(" {0} and p.{1} = ?",
											          UsageTreeSQL4ParentResult, 
													  ProductTable.Action);
			string sql = BuildUsageTreeSQL(childResultSql, parentResultSql);
			// Values: action for the child query, then action again for the parent query.
			return _database.ExecuteDataTable(sql, new object[]{action, action});
		}
		public DataTable GetProductUsageTreeByActionAndManufacturer(int action, int manufactuerIdn)
		{
			// Each half adds two ? marks, action then manufacturer.
			string childResultSql = string.Format("{0} and p.{1} = ? and p.{2} = ?",
													 UsageTreeSQL4ChildResult, 
													 ProductTable.Action,
													 ProductTable.Manufacturer_Idn);
			
			string parentResultSql = string.Format("{0} and p.{1} = ? and p.{2} = ?",
													  UsageTreeSQL4ParentResult, 
													  ProductTable.Action,
													  ProductTable.Manufacturer_Idn);
			string sql = BuildUsageTreeSQL(childResultSql, parentResultSql);
			// Values come in four, two per half in ? order: child action, child manufacturer,
			// parent action, parent manufacturer.
			return _database.ExecuteDataTable(sql, new object[]{action, manufactuerIdn, action, manufactuerIdn});
		}
		public DataTable GetProductUsageTreeByActionAndProductGroup(int action, int groupIdn)
		{
			// The product must both have the action and belong to the custom group through the
			// grouping reference table.
			string childResultSql = string.Format("{0} and p.{1} = ? and p.{2} in (select {3} from {4} where {5} = ?)",
													 UsageTreeSQL4ChildResult, 
													 ProductTable.Action,
													 ProductTable.Product_Idn,
													 ProdGroupingRefTable.Element_Idn,
				                                     ProdGroupingRefTable.TableName,
				                                     ProdGroupingRefTable.CustomGroup_Idn);
			
			string parentResultSql = string.Format("{0} and p.{1} = ? and p.{2} in (select {3} from {4} where {5} = ?)",
													  UsageTreeSQL4ParentResult, 
													  ProductTable.Action,
													  ProductTable.Product_Idn,
													  ProdGroupingRefTable.Element_Idn,
					                                  ProdGroupingRefTable.TableName,
					                                  ProdGroupingRefTable.CustomGroup_Idn);
			string sql = BuildUsageTreeSQL(childResultSql, parentResultSql);
			// Values follow the same pattern as the manufacturer variant: action and group for the
			// child, then again for the parent.
			return _database.ExecuteDataTable(sql, new object[]{action, groupIdn, action, groupIdn});
		}

		public DataTable GetUsageResultByProductID(int productIdn)
		{
		 // UsageResultSQL ends in join conditions, so the product id filter is added with "and".
		 string sql = string.Format("{0} and p.{1} = ?", 
										UsageResultSQL,
										ProductTable.Product_Idn);
			return _database.ExecuteDataTable(sql, new object[]{productIdn});

		}
		
		public DataTable GetUsageResultByProductAction(int action)
		{
			// The single ? holds the product action.
			string sql = string.Format("{0} and p.{1} = ?", 
				                          UsageResultSQL,
				                          ProductTable.Action);
			return _database.ExecuteDataTable(sql, new object[]{action});
		}

		public DataTable GetUsageResultByActionAndProductGroup(int action, int groupIdn)
		{
			// Group membership is tested with an in-subquery on the grouping reference table, so a
			// product in the group appears once and is not repeated by a join.
			string sql = string.Format("{0} and p.{1} = ? and p.{2} in (select {3} from {4} where {5} = ?)",
					  UsageResultSQL, 
					  ProductTable.Action,
					  ProductTable.Product_Idn,
					  ProdGroupingRefTable.Element_Idn,
			          ProdGroupingRefTable.TableName,
			          ProdGroupingRefTable.CustomGroup_Idn);
		
			return _database.ExecuteDataTable(sql, new object[]{action, groupIdn});
		}
		
		public DataTable GetUsageResultByActionAndManufacturer(int action, int manufactuerIdn)
		{
			// Values follow the ? order: action, then manufacturer.
			string sql = string.Format("{0} and p.{1} = ? and p.{2} = ?",
										 UsageResultSQL, 
										 ProductTable.Action,
										 ProductTable.Manufacturer_Idn);
			return _database.ExecuteDataTable(sql, new object[]{action, manufactuerIdn});
		}
		#endregion

		#region UsageUIResult
		/// <summary>
		/// Counts the rows the usage screen would show for this filter, before paging, using the
		/// same filter chain as GetUsageResult.
		/// </summary>
		public int GetUsageCount(UsageFilter usageFilter, Int32 consoleUserId, Int32[] scopes, IComputerGroup computerGroup)
		{
			// Starts from the count template; GetUsageUISql appends the filters and returns the
			// matching values.
			string sql = UsageUIResultCountSQL;
			object[] parameters = null;

			GetUsageUISql(usageFilter, consoleUserId, scopes, computerGroup, ref sql, ref parameters);

			SLMLog.DebugLog("GetUsageCount: sql {0}", sql);

			// ExecuteScalar returns the first column of the first row as an object, so its runtime
			// type depends on the provider.
			object o = _database.ExecuteScalar(sql, parameters);
			// No value at all is treated as an empty result.
			if (o == null)
			{
				return 0;
			}

			// The usual case: the count arrives as a 32-bit integer and is unboxed directly.
			if (o is Int32)
			{
				return (Int32)o;
			}

			SLMLog.DebugLog("GetUsageCount - don't know object type: o {0}", o);
			int count = 0;
			// Another numeric type, such as a long or decimal whose text is a whole number like
			// "42", is parsed from its string form; anything unparsable ends as 0.
			if (Int32.TryParse(o.ToString(), out count))
			{
				return count;
			}

			// Reached only when the value cannot be read as an int.
			return 0;
		}

		public DataTable GetUsageResult(UsageFilter usageFilter, Int32 consoleUserId, Int32[] scopes, IComputerGroup computerGroup)
		{
			// Same filter chain as GetUsageCount, but starting from the row template.
			string sql = UsageUIResultSQL;
			object[] parameters = null;

			// Filtering must happen before paging, because paging wraps or rewrites the finished
			// query text.
			GetUsageUISql(usageFilter, consoleUserId, scopes, computerGroup, ref sql, ref parameters);

			// add paging
			AddPagingToSql(usageFilter, ref sql);

			// The parameter array comes from GetUsageUISql; paging adds no ? marks, so the values
			// still line up.
			return _database.ExecuteDataTable(sql, parameters);
		}

		/// <summary>
		/// Applies each optional filter in a fixed order and collects the values for the ? marks
		/// each one adds. The order of dbParams must match the order of ? marks in the text, so
		/// filters must not be reordered without keeping the two in step. The table hints go last
		/// so they also reach the scope table alias that AddScope adds.
		/// </summary>
		private void GetUsageUISql(UsageFilter usageFilter, Int32 consoleUserId, Int32[] scopes, IComputerGroup computerGroup, ref string sql, ref object[] parameters)
		{
			// Filters append their values here in the same order that they append ? marks.
			List<object> dbParams = new List<object>();

			// add action filter
			AddActionFilter(usageFilter, ref sql, dbParams);

			// add manufacture filter
			AddManufacturerFilter(usageFilter, ref sql, dbParams);

			// add product group filter
			AddProductGroupFilter(usageFilter, ref sql, dbParams);

			// add product filter
			AddProductFilter(usageFilter, ref sql, dbParams);

			// add device filter
			AddDeviceFilter(usageFilter, consoleUserId, computerGroup, ref sql, dbParams);

			// add product type filter
			AddProductTypeFilter(usageFilter, ref sql, dbParams);

			// add scope
			AddScope(usageFilter, scopes, ref sql, dbParams);

			// no lock
			AddNoLock(ref sql);

			// An empty list gives a zero-length array, which is valid when no filter added a ?
			// mark.
			parameters = dbParams.ToArray();
		}

		private void AddActionFilter(UsageFilter usageFilter, ref string sql, List<object> dbParams)
		{
			// A null product action means "any action", so no condition is added.
			if(usageFilter.ProductAction == null)
			{
				return;
			}

			// Appends one condition and one ? mark, then its value, keeping text and values in
			// step.
			sql = String.Concat(sql, string.Format(" and p.{0} = ?",ProductTable.Action));
			dbParams.Add(usageFilter.ProductAction.Value);
		}

		private void AddManufacturerFilter(UsageFilter usageFilter, ref string sql, List<object> dbParams)
		{
			if (usageFilter.ManufacturerId == null)
			{
				return;
			}

			// Filters on the manufacturer table's id rather than the product's copy; the join
			// makes them equal.
			sql = String.Concat(sql, string.Format(" and m.{0} = ?", ManufacturerTable.Manufacturer_Idn));
			dbParams.Add(usageFilter.ManufacturerId.Value);
		}

		private void AddProductGroupFilter(UsageFilter usageFilter, ref string sql, List<object> dbParams)
		{
			if (usageFilter.ProductGroupId == null)
			{
				return;
			}

			// Membership uses an in-subquery, so a product is not repeated even if it appears in
			// the group more than once.
			sql += string.Format(" and p.{0} in (select {1} from {2} where {3} = ?)",
				ProductTable.Product_Idn,
				ProdGroupingRefTable.Element_Idn,
				ProdGroupingRefTable.TableName,
				ProdGroupingRefTable.CustomGroup_Idn);
			dbParams.Add(usageFilter.ProductGroupId.Value);
		}

		private void AddProductFilter(UsageFilter usageFilter, ref string sql, List<object> dbParams)
		{
			// A product id takes precedence: when it is set, the product name and type are
			// ignored.
			if (usageFilter.ProductId != null)
			{
				sql = String.Concat(sql, string.Format(" and pur.{0} = ?", ProductUsageResultTable.Product_Idn));
				dbParams.Add(usageFilter.ProductId.Value);
			}
			else if (usageFilter.ProductName != null)
			{
				// Matching by title can hit several products, so the data source type condition
				// below narrows which ones count.
				sql = String.Concat(sql, string.Format(" and p.{0} = ?", ProductTable.Title));
				dbParams.Add(usageFilter.ProductName);

				// The data source condition is written as a literal, so it adds no ? mark and no
				// value. The ESIDApp type keeps only source type 1, and any other or null type
				// excludes it.
				if (usageFilter.ProductType != null && usageFilter.ProductType == ProductType.ESIDApp)
				{
					sql = String.Concat(sql, string.Format(" and p.{0} = 1", ProductTable.DataSourceType));
				}
				else
				{
					sql = String.Concat(sql, string.Format(" and p.{0} <> 1", ProductTable.DataSourceType));
				}
			}
		}

		private void AddDeviceFilter(UsageFilter usageFilter, Int32 consoleUserId, IComputerGroup computerGroup, ref string sql, List<object> dbParams)
		{
			// A device filter id of zero means no device filter; the group argument is not read in
			// that case.
			if (usageFilter.DeviceFilterId == 0)
			{
				return;
			}

			// Data-driven groups are resolved to a SQL subquery of computer ids from the group's
			// stored query; other group types use the custom group membership table.
			if (computerGroup.GroupType == ComputerGroupType.DataDriven)
			{
				// The Query API takes these as object references to string arrays: a single where
				// field, the computer id, with empty values and options.
				object whereValues = new string[] { "" };
				object whereFields = new string[] { CyviVia.ManagementSuite.Database.Bnf.Computer.ID };
				object options = new string[] { "" };

				// A fresh database object is used only to produce the subquery text and is
				// disposed as soon as the text is read.
				using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
				{
					// The group's member id identifies the stored query; the console user id is
					// passed to GetSQL along with it.
					Query query = new Query(db, computerGroup.MemberID);
					string subSql = query.Idal.GetSQL(db.ConnectionString,
					                                  query.Bnf,
					                                  ref options,
					                                  ref whereValues,
					                                  ref whereFields,
					                                  consoleUserId);

					SLMLog.DebugLog("AddDeviceFilter: subSql {0}", subSql);

					// If the stored query yields no SQL, the device filter is left out entirely.
					if (!String.IsNullOrEmpty(subSql))
					{
						sql += String.Format(" and c.{0} in ({1})", ComputerTable.Computer_Idn, subSql);
					}
				}
			}
			else
			{
				// Inserts the membership table after the computer alias by replacing "<computer
				// table> c,". Because the result still contains that text, AddScope can later
				// insert its own table the same way, giving "c, <scope table> sc, <group table>
				// cg,".
				sql = sql.Replace(String.Format("{0} c,", ComputerTable.TableName), String.Format("{0} c, {1} cg,", ComputerTable.TableName, CustomGroupComputerTable.TableName));
				// The group id is written into the text as a number rather than passed as a ?
				// value, so dbParams is unchanged here.
				sql += String.Format(" and cg.{0} = {1} and c.{2} = cg.{3}",
					                 CustomGroupComputerTable.CustomGroup_Idn,
					                 computerGroup.MemberID,
					                 ComputerTable.Computer_Idn,
					                 CustomGroupComputerTable.Member_Idn);
			}
		}

		private void AddProductTypeFilter(UsageFilter usageFilter, ref string sql, List<object> dbParams)
		{
			// When all three product kinds are shown, no condition is added.
			if (!usageFilter.ShowStandaloneProducts || !usageFilter.ShowParentProducts || !usageFilter.ShowChildProducts)
			{
				// Starts with -1 so the in-list is never empty; with all three flags off the list
				// is "-1" and the condition still parses.
				string usageResultTypeList = "-1";

				if (usageFilter.ShowStandaloneProducts == true)
				{
					usageResultTypeList += ",0";
				}

				if (usageFilter.ShowParentProducts == true)
				{
					usageResultTypeList += ",1";
				}

				if (usageFilter.ShowChildProducts == true)
				{
					usageResultTypeList += ",2";
				}

				// Example: standalone on, parent off, child on gives "pur.<type> in (-1,0,2)". The
				// values are literals, so no ? mark or value is added.
				sql = String.Concat(sql, string.Format(" and pur.{0} in ({1})", ProductUsageResultTable.UsageResultType, usageResultTypeList));
			}
		}

		private void AddScope(UsageFilter usageFilter, Int32[] scopes, ref string sql, List<object> dbParams)
		{
			// Null or empty scopes apply no scope restriction.
			if (scopes == null || scopes.Length == 0)
			{
				return;
			}

			// Builds a comma-separated list of scope ids, written into the text as numbers rather
			// than ? values.
			StringBuilder sb = new StringBuilder();
			foreach (Int32 scope in scopes)
			{
				//if our computer list contains the all computer scope - we do not need to filter
				if (scope == 2)
				{
					return;
				}

				// Each id is followed by a comma; the trailing one is removed after the loop.
				// Example: scopes {5, 7} give "5,7,", then "5,7". The loop leaves early before
				// that point when the all-computers scope is found.
				sb.AppendFormat("{0},", scope);
			}

			//get rid of last comma
			sb.Remove(sb.Length - 1, 1);

			// The scope table is added by replacing "<computer table> c," in the from list, so the
			// base query must contain that exact text; the join condition and scope list are
			// appended below.
			sql = sql.Replace(String.Format("{0} c,", ComputerTable.TableName), String.Format("{0} c, {1} sc,", ComputerTable.TableName, ScopeComputerTable.TableName));
			sql += String.Format(" and sc.{0} in ({1}) and c.{2} = sc.{3}",
													  ScopeComputerTable.Scope_Idn,
													  sb.ToString(),
													  ComputerTable.Computer_Idn,
													  ScopeComputerTable.Computer_Idn);
		}

		/// <summary>
		/// Limits the result to PagingCriteria.RecordsPerPage rows and, when given, adds a sort. It
		/// reads the database type through BaseDAO.Database rather than _database because it is
		/// static.
		/// </summary>
		private static void AddPagingToSql(UsageFilter usageFilter, ref string sql)
		{
			// Sort column and direction cannot be ? values, so both go through IsSafeSqlToken
			// before being written into the text.
			if (!String.IsNullOrEmpty(usageFilter.PagingCriteria.SortColumn) && IsSafeSqlToken(usageFilter.PagingCriteria.SortColumn))
			{
				// The direction is turned into text, for example an enum's name; if that text
				// fails the token check it is dropped and the database's default order applies.
				string sortDirection = Convert.ToString(usageFilter.PagingCriteria.SortDirection);
				if (!IsSafeSqlToken(sortDirection))
				{
					sortDirection = "";
				}
				sql += String.Format(" order by {0} {1}", usageFilter.PagingCriteria.SortColumn, sortDirection);
			}

			// Oracle has no "top", so the whole query is wrapped and cut with ROWNUM.
			if (BaseDAO.Database.IsOracle)
			{
				sql = String.Format("SELECT * FROM ({0}) WHERE ROWNUM <= {1}", sql, usageFilter.PagingCriteria.RecordsPerPage);
			}
			else
			{
				// On SQL Server, "top N" is inserted after the first lowercase word "select" in
				// the text.
				int selectPos = sql.IndexOf("select", StringComparison.Ordinal);
				sql = sql.Insert(selectPos + "select".Length, String.Format(" top {0} ", usageFilter.PagingCriteria.RecordsPerPage));
			}
		}

		/// <summary>
		/// Accepts a non-empty string made only of letters, digits, underscores and dots. For
		/// example "pur.LastUsed" passes, while "LastUsed desc" fails because of the space; null or
		/// empty always fails.
		/// </summary>
		private static bool IsSafeSqlToken(string token)
		{
			if (String.IsNullOrEmpty(token))
			{
				return false;
			}

			foreach (char ch in token)
			{
				// Char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII ones.
				if (!Char.IsLetterOrDigit(ch) && ch != '_' && ch != '.')
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Adds "(nolock)" after each known alias by replacing its exact text: " pur,", " p,", "
		/// c,", " m " and " sc,". These fragments depend on the spacing of the base templates and
		/// of the scope rewrite, so changing that spacing silently drops the hints. The cg alias
		/// from the device filter gets no hint here.
		/// </summary>
		private void AddNoLock(ref string sql)
		{
			// Oracle has no table hint syntax, so its text is left unchanged.
			if (_database.IsOracle)
			{
				return;
			}

			//ProductUsageResult
			sql = sql.Replace(" pur,", " pur (nolock),");

			//Product
			sql = sql.Replace(" p,", " p (nolock),");

			//Computer
			sql = sql.Replace(" c,", " c (nolock),");

			//Manufacturer
			sql = sql.Replace(" m ", " m (nolock) ");

			//ScopeComputer
			sql = sql.Replace(" sc,", " sc (nolock),");
		}
		#endregion
	}
}
