/*
 * Reads and rewrites the links between products and computers in the inventory database, working
 * out which computers have a product from file inventory, operating system records and main
 * executables. Callers use the per-product queries to find matching computers, then compare them
 * with LoadComputers and add or remove links one at a time with InsertProductComputer and
 * DeleteProductComputer. The two UpdateProductComputer methods do the same reconciliation in bulk
 * SQL, through a scratch table named ProductCompTemp that each one creates and drops. Sync rows
 * read by LoadTouchedProducts are cleared afterwards, and FixESIDNonSuites reshapes certain suite
 * records.
 */
using System;
using System.Data;
using CyviVia.DataServices;
using SLM.Common;
using SLM.DAO.Tables;
using SLM.Interface.SharedType;

namespace SLM.DAO
{
	/// <summary>
	/// All SQL goes through the inherited _database. Column and table names come from the table
	/// classes, and values are passed as positional ? parameters in the order they appear in the
	/// text.
	/// </summary>
	public class ProductDiscoverDAO : BaseDAO
	{
		public ProductDiscoverDAO()
		{
		}

		public DataTable GetComputers4ProductDirectly(int productIdn)
		{
			// Joins the link rows with the computer rows, so select * returns the columns of both
			// tables for every computer already linked to the product.
			string sql = string.Format("select * from {0} pc, {1} c where pc.{2} = ? and pc.{3} = c.{4}", ProductComputerTable.TableName, ComputerTable.TableName, 
                ProductComputerTable.Product_Idn, ProductComputerTable.Computer_Idn, ComputerTable.Computer_Idn);
			return _database.ExecuteDataTable(sql, productIdn);
		}

        public DataTable GetComputers4OSProduct(int productIdn)
		{
			// Finds computers whose Operating_System OSType equals the product's Title. Distinct
			// collapses repeated OS rows for the same computer into one row.
			string sql = string.Format(@"
        				select distinct
        					os.{1},
                            c.*
        				from
                            {0} os,					
        					{2} p,
                            {6} c
        				where				
        					(p.{3} = ?) and
        					(os.{4} = p.{5}) and 
                            (os.{1}  = c.{7})",
				Operating_SystemTable.TableName, 
				Operating_SystemTable.Computer_Idn,
				ProductTable.TableName, 
				ProductTable.Product_Idn, 
				Operating_SystemTable.OSType, 
				ProductTable.Title, 
                ComputerTable.TableName,
                ComputerTable.Computer_Idn);
			return _database.ExecuteDataTable(sql, productIdn);
		}

		public DataTable LoadTouchedProducts()
		{
			// Each sync row comes back with the product's DALSALOR flag, source type and matching
			// mode, which the caller needs in order to choose a discovery query. The sync row's
			// timestamp is part of psync.*, and DeleteTouchedProduct needs it later.
			string sql = string.Format(@"select psync.*, p.{0}, p.{1}, p.{2} from {3} psync, {4} p where p.{5} = psync.{6}", 
				ProductTable.DALSALORProduct, ProductTable.DataSourceType, ProductTable.FileMatching,
				ProductNeedSyncTable.TableName, ProductTable.TableName,
				ProductTable.Product_Idn, ProductNeedSyncTable.Product_Idn);
			return _database.ExecuteDataTable(sql);
		}

		public DataTable LoadComputers(int productIdn)
		{
			// Returns only the computer ids already linked to the product, which is the current
			// state the caller compares against.
			string sql = string.Format("select {0} from {1} {3} where {2} = ?", 
                ProductComputerTable.Computer_Idn, 
                ProductComputerTable.TableName, 
                ProductComputerTable.Product_Idn,
                WithNoLockSql);
			return _database.ExecuteDataTable(sql, productIdn);
		}

		public DataTable GetComputers4ESIDApp(int productIdn)
		{
			// Matches only files flagged IsMainExe = 1. A computer counts if it has any one of the
			// product's main executables, and distinct keeps each computer once.
			string sql = string.Format(@"select distinct fi.{0} from {1} fi {6}, {2} pf {6} where fi.{3} = pf.{4} and pf.{5} = ? and pf.{7} = ?", 
                FileInfoInstanceTable.Computer_Idn, 
                FileInfoInstanceTable.TableName, 
                ProductFileTable.TableName,
                FileInfoInstanceTable.FileInfo_Idn, 
                ProductFileTable.FileInfo_Idn, 
                ProductFileTable.Product_Idn,
                WithNoLockSql,
                ProductFileTable.IsMainExe);
			return _database.ExecuteDataTable(sql, new object[]{productIdn, 1});
		}

		public DataTable GetComputers4CustomMatchAny(int productIdn)
		{
			// The inner select lists the product's file ids and takes the only parameter. The
			// outer select returns every computer that has at least one of those files, whatever
			// their Include value.
			string sqlProductFile = string.Format("select {0} from {1} {3} where {2} = ?", 
                ProductFileTable.FileInfo_Idn, 
                ProductFileTable.TableName, 
                ProductFileTable.Product_Idn,
                WithNoLockSql);
			// WithNoLockSql is placed after each table name in both the inner and the outer
			// select.
			string sql = string.Format("select distinct {0} from {1} {4} where {2} in ({3})", 
                FileInfoInstanceTable.Computer_Idn, 
                FileInfoInstanceTable.TableName, 
                FileInfoInstanceTable.FileInfo_Idn, 
                sqlProductFile,
                WithNoLockSql);
			return _database.ExecuteDataTable(sql, productIdn);
		}

		public int GetFileNumOfProduct(int productIdn)
		{
			// Counts distinct file names rather than file ids, and only for files with Include =
			// 1. For example, three included rows where two share the name a.exe give 2. This is
			// the count GetComputers4CustomMatchAll expects as fileNum.
			string sql = string.Format(@"select count(distinct fi.{1}) from {0} fi {7}, {2} pf {7} where pf.{3} = fi.{4} and pf.{5} = ? and pf.{6} = ?", 
                FileInfoTable.TableName, 
                FileInfoTable.FileName, 
                ProductFileTable.TableName, 
                ProductFileTable.FileInfo_Idn, 
                FileInfoTable.FileInfo_Idn,
				ProductFileTable.Product_Idn,
				ProductFileTable.Include,
                WithNoLockSql);
			int fileNum = OptionalInt(_database.ExecuteScalar(sql, productIdn, 1));
			return fileNum;
		}

		/// <summary>
		/// fileNum should be the value from GetFileNumOfProduct, because the having clause compares
		/// it with the same count of distinct file names.
		/// </summary>
		public DataTable GetComputers4CustomMatchAll(int productIdn, int fileNum)
		{
			// Groups the product's file instances by computer. A computer qualifies only when it
			// has exactly fileNum distinct file names and sum(Include - 1) is 0. With Include
			// values of 0 or 1, each Include 0 row adds -1 to that sum. For example, with fileNum
			// 3, a computer with three included files passes, while one that also has an Include 0
			// file sums to -1 and is dropped.
			string sql = string.Format(
				@"
				select
					{0}.{1}
				from
					{2} {10},
					{3} {10},
					{0} {10}
				where
					{2}.{4} = ?
					and ({2}.{5} = {3}.{6})
					and ({3}.{6} = {0}.{7})
				group by
					{0}.{1}
				having
					(count(distinct {3}.{8}) = ?)
					and (sum({9} - 1) = 0)",

				FileInfoInstanceTable.TableName,
				FileInfoInstanceTable.Computer_Idn,
				ProductFileTable.TableName,
				FileInfoTable.TableName,
				ProductFileTable.Product_Idn,
				ProductFileTable.FileInfo_Idn,
				FileInfoTable.FileInfo_Idn,
				FileInfoInstanceTable.FileInfo_Idn,
				FileInfoTable.FileName,
				ProductFileTable.Include,
                WithNoLockSql);
			return _database.ExecuteDataTable(sql, productIdn, fileNum);
		}

		public int InsertProductComputer(int computerIdn, int productIdn)
		{
			// Adds one link row. This is the single-link counterpart of the bulk insert in the
			// Update methods.
			string[] columns = new string[]{ProductComputerTable.Computer_Idn, ProductComputerTable.Product_Idn};
			object[] values = new object[]{computerIdn, productIdn};
			return _database.ExecuteInsert(ProductComputerTable.TableName, columns, values);
		}

		public void DeleteProductComputer(int computerIdn, int productIdn)
		{
			// Removes every link row for this computer and product pair, whether there is one row
			// or several.
			string sql = string.Format("delete {0} where {1} = ? and {2} = ?", ProductComputerTable.TableName, 
				ProductComputerTable.Computer_Idn, ProductComputerTable.Product_Idn);
			_database.ExecuteNonQuery(sql, computerIdn, productIdn);
		}

		public void DeleteTouchedProduct(int productIdn, DateTime? timestamp)
		{
			// Deletes the sync row only when CreateOrUpdateTime still equals the value read
			// earlier. A row whose time has changed since LoadTouchedProducts is kept for the next
			// pass.
			string sql = string.Format("delete {0} where {1} = ? and {2} = ?", 
				ProductNeedSyncTable.TableName, 
				ProductNeedSyncTable.Product_Idn, ProductNeedSyncTable.CreateOrUpdateTime);
			_database.ExecuteNonQuery(sql, productIdn, timestamp);
		}

		public void DeleteAllTouchedProducts()
		{
			// Clears the whole sync table, whatever the timestamps, unlike DeleteTouchedProduct.
			string sql = string.Format("delete {0}", ProductNeedSyncTable.TableName);
			_database.ExecuteNonQuery(sql);
		}

        public void NotifyInv32()
        {
            // The current-time function differs by server: GetDate() on SQL Server and SYSDATE on
            // Oracle. It is evaluated by the database, not taken from the client clock.
            string timeStampSql = "GetDate()";
            if(_database.IsOracle)
                timeStampSql = "SYSDATE";

            // Stamps PFILECACHEMODIFIED on the METASYSTEMS row whose SYSTEM_IDN is 0.
            string sql = string.Format("UPDATE METASYSTEMS SET PFILECACHEMODIFIED = {0} WHERE SYSTEM_IDN = ?", timeStampSql);
            _database.ExecuteNonQuery(sql, 0);
        }

		public void DropTableProtected(string TableName)
		{
			// The name is written straight into the DROP text, so any name with a character other
			// than a letter, digit or underscore is silently ignored. An empty name is ignored
			// too.
			if (string.IsNullOrEmpty(TableName))
				return;
			foreach (char ch in TableName)
			{
				if (!char.IsLetterOrDigit(ch) && ch != '_')
					return;
			}
			string sql = string.Format("DROP TABLE {0}", TableName);
			// Any failure, such as the table not existing, is swallowed. This lets callers drop
			// the table before creating it without checking first.
			try
			{
				_database.ExecuteNonQuery(sql);
			}
			catch(Exception)
			{
			}
		}

		public void UpdateProductComputer4AllNonADPProducts()
		{
			// Builds the full wanted set of links in ProductCompTemp, then makes productcomputer
			// match it. The index on both columns supports the outer joins in the delete and
			// insert steps.
			string createTemp = "create table ProductCompTemp (computer_idn int, product_idn int)";
			string createIndex = "create index xifPCT on productcomptemp(computer_idn, product_idn)";
			// Union of three sources. It keeps the existing links of CyviVia DALSALOR products, keeps
			// the existing links of products with ProductHash rows, and adds computers that have a
			// main executable of a File-source product. Union removes duplicates only within this
			// one statement.
			string insert1 = 
				string.Format(@"insert into ProductCompTemp (computer_idn, product_idn)
                        select distinct pc.computer_idn, pc.product_idn
                        from ProductComputer pc{0}, Product p{0}
                        where p.Product_Idn = pc.Product_Idn
                        and (p.DataSourceType = ? and p.DALSALORProduct = ?)
                        UNION
                        select distinct pc.computer_idn, pc.product_idn
                        from ProductComputer pc{0}, ProductHash ph{0}
                        where ph.Product_Idn = pc.Product_Idn
                        UNION
                        select distinct fi.Computer_Idn, pf.Product_Idn
                        from FileInfoInstance fi{0}, ProductFile pf{0}, Product p{0} 
                        where fi.FileInfo_Idn = pf.FileInfo_Idn 
                        and pf.Product_Idn = p.Product_Idn
                        and p.DataSourceType = ?
                        and pf.IsMainExe = ?", WithNoLockSql);
			// Any-file matching for CyviVia non-DALSALOR products: one file instance of the product is
			// enough.
			string insert2 = 
				string.Format(@"insert into ProductCompTemp (computer_idn, product_idn)
                        select distinct fi.computer_idn, pf.product_idn
                        from FileInfoInstance fi{0}, ProductFile pf{0}, Product p{0}
                        where fi.FileInfo_Idn = pf.FileInfo_Idn 
                        and pf.Product_Idn = p.Product_Idn
                        and p.DataSourceType = ?
                        and p.DALSALORProduct = ?
                        and p.FileMatching = ?", WithNoLockSql);
			// All-files matching for CyviVia non-DALSALOR products whose Action is Block or Monitor.
			// The count of a computer's instance rows for the product must equal the product's
			// count of productfile rows. For example, a product with two files keeps a computer
			// that has both, with 2 = 2, and drops one that has only one, with 1 ≠ 2.
			string insert2_1 = 
				string.Format(@"insert into ProductCompTemp (computer_idn, product_idn)
                        select distinct b.computer_idn, a.product_idn 
                        from ProductFile a{0}, FileInfoInstance b{0}, Product c{0} 
                        where a.fileinfo_idn = b.fileinfo_idn 
                        and a.product_idn = c.product_idn 
                        and c.filematching = ? 
                        and c.DALSALORProduct = ? 
                        and c.datasourcetype = ? 
                        and (c.Action = ? or c.Action = ?) 
                        group by a.product_idn, b.computer_idn 
                        having count(b.fileinfo_idn) = 
                        (select count(fileinfo_idn) from productfile d{0} where d.product_idn = a.product_idn)", WithNoLockSql);

			// The right outer join keeps every existing link. Where no temp row matches, the temp
			// columns are NULL, so these are the links to remove.
			string sql = @"delete from productcomputer where productcomputer_idn in (
						select distinct b.productcomputer_idn
						from ProductCompTemp a right outer join productcomputer b
						on a.computer_idn = b.computer_idn and a.product_idn = b.product_idn
						where a.computer_idn IS NULL and a.product_idn IS NULL)";

			// The reverse of the delete: temp pairs with no existing link are inserted. Distinct
			// is needed because the separate inserts can put the same pair into the temp table
			// more than once.
			string fix1 = @"insert into productcomputer (computer_idn, product_idn)
						select distinct a.computer_idn, a.product_idn
						from ProductCompTemp a left outer join productcomputer b
						on a.computer_idn = b.computer_idn and a.product_idn = b.product_idn
						where b.computer_idn IS NULL and b.product_idn IS NULL";
            // Clears any ProductCompTemp left by an earlier run that stopped before its final
            // drop, because the create would fail otherwise. Both Update methods use this same
            // table name, so their calls must not overlap.
            DropTableProtected("ProductCompTemp");		
            _database.ExecuteNonQuery(createTemp);
            _database.ExecuteNonQuery(createIndex);
            
			// Parameter order follows the ? marks in insert1: source type CyviVia, type DALSALOR,
			// source type File, and IsMainExe 1.
			_database.ExecuteNonQuery(insert1, ProductSourceType.CyviVia, ProductType.DALSALOR, ProductSourceType.File, 1);
			_database.ExecuteNonQuery(insert2, ProductSourceType.CyviVia, ProductType.NonDALSALOR, ProductMatching.Any);
			// The arguments line up with insert2_1's placeholders: matching All, type NonDALSALOR,
			// source CyviVia, then the two accepted Action values.
			_database.ExecuteNonQuery(insert2_1, ProductMatching.All, ProductType.NonDALSALOR, ProductSourceType.CyviVia, ProductAction.Block, ProductAction.Monitor);

			_database.ExecuteNonQuery(sql);
			_database.ExecuteNonQuery(fix1);
			DropTableProtected("ProductCompTemp");	

		}

		public void UpdateProductComputer4TouchedNonADPProducts()
		{			
			// Same reconciliation as the all-products version, except that every source and both
			// final steps are joined with SLM_ProductNeedSync, so only products with a sync row
			// are recomputed.
			string createTemp = "create table ProductCompTemp (computer_idn int, product_idn int)";
			string createIndex = "create index xifPCT on productcomptemp(computer_idn, product_idn)";
			string insert1 = string.Format(@"insert into ProductCompTemp (computer_idn, product_idn)
                        select distinct pc.computer_idn, pc.product_idn
                        from ProductComputer pc{0}, Product p{0}, SLM_ProductNeedSync pns{0}
                        where p.Product_Idn = pc.Product_Idn
                        and p.Product_Idn = pns.Product_Idn 
                        and (p.DataSourceType = ? and p.DALSALORProduct = ?)
                        UNION
                        select distinct pc.computer_idn, pc.product_idn
                        from ProductComputer pc{0}, ProductHash ph{0}, SLM_ProductNeedSync pns{0}
                        where ph.Product_Idn = pc.Product_Idn
                        and pc.Product_Idn = pns.Product_Idn 
                        UNION
                        select distinct fi.Computer_Idn, pf.Product_Idn
                        from FileInfoInstance fi{0}, ProductFile pf{0}, Product p{0}, SLM_ProductNeedSync pns{0} 
                        where fi.FileInfo_Idn = pf.FileInfo_Idn 
                        and pf.Product_Idn = p.Product_Idn
                        and p.Product_Idn = pns.Product_Idn 
                        and p.DataSourceType = ?
                        and pf.IsMainExe = ?", WithNoLockSql);
			string insert2 = string.Format(@"insert into ProductCompTemp (computer_idn, product_idn)
                        select distinct fi.computer_idn, pf.product_idn
                        from FileInfoInstance fi{0}, ProductFile pf{0}, Product p{0}, SLM_ProductNeedSync pns{0}
                        where fi.FileInfo_Idn = pf.FileInfo_Idn 
                        and pf.Product_Idn = p.Product_Idn
                        and p.Product_Idn = pns.Product_Idn 
                        and p.DataSourceType = ?
                        and p.DALSALORProduct = ?
                        and p.FileMatching = ?", WithNoLockSql);
			string insert2_1 = string.Format(@"insert into ProductCompTemp (computer_idn, product_idn)
                        select distinct b.computer_idn, a.product_idn 
                        from ProductFile a{0}, FileInfoInstance b{0}, Product c{0}, SLM_ProductNeedSync pns{0} 
                        where a.fileinfo_idn = b.fileinfo_idn 
                        and a.product_idn = c.product_idn 
                        and c.Product_Idn = pns.Product_Idn 
                        and c.filematching = ? 
                        and c.DALSALORProduct = ? 
                        and c.datasourcetype = ? 
                        and (c.Action = ? or c.Action = ?) 
                        group by a.product_idn, b.computer_idn 
                        having count(b.fileinfo_idn) = 
                        (select count(fileinfo_idn) from productfile d{0} where d.product_idn = a.product_idn)", WithNoLockSql);
			// The join with SLM_ProductNeedSync is essential here. The temp table holds only
			// touched products, so without it every link of every untouched product would look
			// missing and would be deleted.
			string sql = @"delete from productcomputer where productcomputer_idn in (
						select distinct b.productcomputer_idn
						from ProductCompTemp a right outer join productcomputer b
						on a.computer_idn = b.computer_idn and a.product_idn = b.product_idn, SLM_ProductNeedSync pns
						where a.computer_idn IS NULL and a.product_idn IS NULL
                        and b.product_idn = pns.product_idn)";
			// Inserts are likewise limited to touched products. Distinct also absorbs repeats when
			// a product has more than one sync row.
			string fix1 = @"insert into productcomputer (computer_idn, product_idn)
						select distinct a.computer_idn, a.product_idn
						from ProductCompTemp a left outer join productcomputer b
						on a.computer_idn = b.computer_idn and a.product_idn = b.product_idn, SLM_ProductNeedSync pns
						where b.computer_idn IS NULL and b.product_idn IS NULL
                        and a.product_idn = pns.product_idn";

            DropTableProtected("ProductCompTemp");
			_database.ExecuteNonQuery(createTemp);
			_database.ExecuteNonQuery(createIndex);
            
			_database.ExecuteNonQuery(insert1, ProductSourceType.CyviVia, ProductType.DALSALOR, ProductSourceType.File, 1);
			_database.ExecuteNonQuery(insert2, ProductSourceType.CyviVia, ProductType.NonDALSALOR, ProductMatching.Any);
			_database.ExecuteNonQuery(insert2_1, ProductMatching.All, ProductType.NonDALSALOR, ProductSourceType.CyviVia, ProductAction.Block, ProductAction.Monitor);

			_database.ExecuteNonQuery(sql);
			_database.ExecuteNonQuery(fix1);
			DropTableProtected("ProductCompTemp");	

		}				

		public void FixESIDNonSuites()
		{
			// The repeated subquery selects suites from slm_productsuiteref whose own product row
			// has datasourcetype 3 and whose member main executables share a single file name,
			// compared without regard to case. For example, members with APP.EXE and app.exe give
			// a count of 1, so the suite qualifies. This step removes the suite's own productfile
			// rows.
			string delFile = @"
					delete from productfile from fileinfo f, product prod
					where productfile.fileinfo_idn = f.fileinfo_idn and prod.product_idn = productfile.product_idn
					and productfile.product_idn in
					(
						select distinct r.productsuite_idn
						from slm_productsuiteref r, fileinfo f, productfile p, product prod
						where f.fileinfo_idn = p.fileinfo_idn and p.ismainexe = 1 and p.product_idn = r.product_idn and r.productsuite_idn = prod.product_idn and prod.datasourcetype = 3
						group by r.productsuite_idn
						having count(distinct(upper(f.filename))) = 1 --and count(distinct(r.product_idn)) = 1--?????
					)";

			// Sets DALSALORProduct to 1 on each qualifying suite. The subquery tests datasourcetype,
			// not DALSALORProduct, so later statements still find the same suites.
			string liftSuite = @"
					update product set DALSALORProduct = 1 where product_idn in
					(
						select distinct r.productsuite_idn
						from slm_productsuiteref r, fileinfo f, productfile p, product prod
						where f.fileinfo_idn = p.fileinfo_idn and p.ismainexe = 1 and p.product_idn = r.product_idn and r.productsuite_idn = prod.product_idn and prod.datasourcetype = 3
						group by r.productsuite_idn
						having count(distinct(upper(f.filename))) = 1
					)";

			// Copies each member's main executable rows onto the suite, with include 0 and
			// ismainexe 1.
			string liftProd = @"
					insert into productfile (product_idn, fileinfo_idn, include, ismainexe)
					select distinct a.productsuite_idn, b.fileinfo_idn, 0, 1
					from slm_productsuiteref a, fileinfo b, productfile c
					where b.fileinfo_idn = c.fileinfo_idn and c.ismainexe = 1 and c.product_idn = a.product_idn
					and a.productsuite_idn in
					(
						select distinct r.productsuite_idn
						from slm_productsuiteref r, fileinfo f, productfile p, product prod
						where f.fileinfo_idn = p.fileinfo_idn and p.ismainexe = 1 and p.product_idn = r.product_idn and r.productsuite_idn = prod.product_idn and prod.datasourcetype = 3
						group by r.productsuite_idn
						having count(distinct(upper(f.filename))) = 1
					)";

			// Removes the suite reference rows. This must run last, because every other statement
			// finds its suites through these rows.
			string delSuiteRef = @"
					delete from slm_productsuiteref where productsuite_idn in 
					(
						select distinct r.productsuite_idn
						from slm_productsuiteref r, fileinfo f, productfile p, product prod
						where f.fileinfo_idn = p.fileinfo_idn and p.ismainexe = 1 and p.product_idn = r.product_idn and r.productsuite_idn = prod.product_idn and prod.datasourcetype = 3
						group by r.productsuite_idn
						having count(distinct(upper(f.filename))) = 1
					)";

			// delFile must run before liftProd, otherwise the rows just copied onto the suite
			// would be deleted with the old ones.
			_database.ExecuteNonQuery(liftSuite);
			_database.ExecuteNonQuery(delFile);
			_database.ExecuteNonQuery(liftProd);
			_database.ExecuteNonQuery(delSuiteRef);
		}

		public DataTable LoadAllProducts()
		{
			// Returns only the four columns used to choose a discovery method for each product.
			string sql = string.Format("select {0}, {1}, {2}, {3} from {4} {5}", 
				ProductTable.Product_Idn, ProductTable.FileMatching, ProductTable.DataSourceType, ProductTable.DALSALORProduct, ProductTable.TableName, WithNoLockSql);
			return _database.ExecuteDataTable(sql);
		}
        
        public DataTable GetProductGUIDs()
        {
            // In the format string, {{ produces a literal {, so the LIKE matches GUIDs that begin
            // with a brace. Suite products are excluded, and only File or ESID sources are
            // returned.
            string sql = string.Format("select {0}, {1}, {2}, {5} from {3} {6} where {2} like '{{%' AND {4} <>  ? AND ({5} = ? or {5} = ?)",
                ProductTable.Product_Idn,
                ProductTable.Title,
                ProductTable.ProductGUID,
                ProductTable.TableName,
                ProductTable.DALSALORProduct,
                ProductTable.DataSourceType,
                WithNoLockSql);

            return _database.ExecuteDataTable(sql, ProductType.Suite, ProductSourceType.File, ProductSourceType.ESID);
        }
	}
}
