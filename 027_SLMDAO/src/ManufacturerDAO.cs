/*
 * Reads and changes manufacturer rows, the merge map that links a mergee (original) manufacturer
 * to its merger (standard), and the manufacturer columns on products. Each query is built with
 * string.Format from the table and column name constants, and caller values are passed as ?
 * parameters to _database. A manufacturer whose OriginalID is empty or null counts as custom and
 * may be renamed or deleted here. Merging moves a product's Manufacturer_Idn into
 * Orig_Manufacturer_Idn and writes the merger in its place. Undoing a merge copies
 * Orig_Manufacturer_Idn back, so the map rows and the product columns must be changed together to
 * stay consistent.
 */
using System;
using System.Data;

using SLM.DAO.Tables;

namespace SLM.DAO
{
    /// <summary>
    /// Stateless apart from _database, which every method uses to run one SQL statement.
    /// </summary>
    public class ManufacturerDAO : BaseDAO
    {
        #region "--- Manufacturer CRUD ---"

        /// <summary>
        /// The OriginalID filter means only custom rows are renamed; for any other id the update
        /// matches nothing, and no error or count is returned.
        /// </summary>
        public void RenameCustomManufacturer(int manufacturerIdn, string newName)
        {
            string sql = string.Format(
                                        "update {0} set {1} = ? where {2} = ? and ({3} = '' or {3} is null)",
                                        ManufacturerTable.TableName,
                                        ManufacturerTable.Name,
                                        ManufacturerTable.Manufacturer_Idn,
                                        ManufacturerTable.OriginalID
                                      );
            _database.ExecuteNonQuery(sql, newName, manufacturerIdn);
        }

        /// <summary>
        /// originalId stays 0 when no row is found, so an id that does not exist is also reported
        /// as custom.
        /// </summary>
        public bool IsCustomManufacturer(int manufacturerIdn)
        {
            //check to see if this is a custom manufacturer ...
            string sql = string.Format(
                                        "select {0} from {1} where {2} = ?", 
                                        ManufacturerTable.OriginalID, 
                                        ManufacturerTable.TableName, 
                                        ManufacturerTable.Manufacturer_Idn
                                      );
            int originalId = 0;

            DataRow dr = _database.ExecuteRow(sql, manufacturerIdn);

            if (dr != null)
            {
                originalId = OptionalInt(dr[ManufacturerTable.OriginalID]);
            }

            // Any value of 0 or less, including a missing OriginalID, gives true.
            return (originalId <= 0);
        }

        /// <summary>
        /// The format indices are out of order on purpose: {1} and {2} are the columns and {0} is
        /// the table.
        /// </summary>
        public DataTable GetManufacturerIdn()
        {
            string sql = string.Format("select {1}, {2} from {0}", ManufacturerTable.TableName, ManufacturerTable.Manufacturer_Idn, ManufacturerTable.OriginalID);
            return _database.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Upper-casing both the column and the argument makes the match case-insensitive, so
        /// "acme" finds "ACME". A null name throws at ToUpper, and -1 is returned when nothing
        /// matches.
        /// </summary>
        public int GetManufacturerIdnByManufacturerName(string manufacturerName)
        {
            string sql = string.Format("select {0} from {1} where upper({2}) = ?", ManufacturerTable.Manufacturer_Idn, ManufacturerTable.TableName, ManufacturerTable.Name);
            object obj = _database.ExecuteScalar(sql, manufacturerName.ToUpper());
            if (obj != null)
            {
                return OptionalInt(obj);
            }
            return -1;
        }

        public DataRow GetManufacturerById(int manufId)
        {
            string sql = string.Format("select * from {0} where {1} = ?", ManufacturerTable.TableName, ManufacturerTable.Manufacturer_Idn);
            return _database.ExecuteRow(sql, manufId);
        }

        /// <summary>
        /// Only the name is written, leaving OriginalID unset, which is what IsCustomManufacturer
        /// and RenameCustomManufacturer treat as custom.
        /// </summary>
        public int AddCustomManufacturer(string customManufacturerName)
        {
            return _database.ExecuteInsert(ManufacturerTable.TableName, new string[] {ManufacturerTable.Name}, new object[] { customManufacturerName });
        }

        public DataRow GetManufacturerNameByManufacturerIdn(int manufacturerIdn)
        {
            string sql = string.Format("select {0} from {1} where {2} = ?", ManufacturerTable.Name, ManufacturerTable.TableName, ManufacturerTable.Manufacturer_Idn);
            return _database.ExecuteRow(sql, manufacturerIdn);
        }

        public DataTable GetAllManufacturers()
        {
            string sql = string.Format("select * from {0}", ManufacturerTable.TableName);
            return _database.ExecuteDataTable(sql);
        }

        /// <summary>
        /// The subquery lists every mergee whose map row points at another manufacturer. A row
        /// mapping a manufacturer to itself (original == standard) does not hide it, so mergers
        /// stay in the result.
        /// </summary>
        public DataTable GetAllManufacturersExcludeMergees()
        {
            string working = string.Format("select map.{0} from {1} map where map.{0} != map.{2}", ManufacturerMapTable.OriginalManufacturerID,
                                            ManufacturerMapTable.TableName, ManufacturerMapTable.StandardManufacturerIdn);

            string sql = string.Format("select * from {0} m where m.{1} not in ( {2} )", ManufacturerTable.TableName, ManufacturerTable.Manufacturer_Idn,
                                            working);
            
            return _database.ExecuteDataTable(sql);
        }
        
        #endregion "--- Manufacturer CRUD ---"

        #region "--- Manufacturer map CRUD ---"

        /// <summary>
        /// Looks the mergee up on the original column and returns the standard id it was merged
        /// into.
        /// </summary>
        public int GetMergerByMergeeIdn(int mergeeIdn)
        {
            string sql = string.Format("select {1} from {0} where {2} = ?", ManufacturerMapTable.TableName, ManufacturerMapTable.StandardManufacturerIdn, ManufacturerMapTable.OriginalManufacturerID);
            return OptionalInt(_database.ExecuteScalar(sql, mergeeIdn));
        }

        /// <summary>
        /// Counts map rows that name this id as the standard side; one or more makes it a merger.
        /// </summary>
        public bool IsManufactuerAMerger(int manufacturerIdn)
        {
            string sql = string.Format("select count({1}) from {0} where {1} = ?", ManufacturerMapTable.TableName, ManufacturerMapTable.StandardManufacturerIdn);
            return OptionalInt(_database.ExecuteScalar(sql, manufacturerIdn)) > 0;
        }

        /// <summary>
        /// Undoes a merge for every product now pointing at the merger, e.g. a product with
        /// Manufacturer_Idn 3 and Orig_Manufacturer_Idn 7 goes back to 7. Products with an original
        /// id of 0 or null never belonged to another manufacturer and keep the merger.
        /// </summary>
        public void RestoreOriginalManufacturerIdnForProducts(int mergerIdn)
        {
            string sql = string.Format("update {0} set {1} = {2} where {1} = ? and {2} > 0",
                                               ProductTable.TableName, ProductTable.Manufacturer_Idn, ProductTable.Orig_Manufacturer_Idn);
            _database.ExecuteNonQuery(sql, mergerIdn); 
        }

        /// <summary>
        /// The right-hand sides use the values before the update, so the old manufacturer is saved
        /// before it is replaced. For merger 3 and mergee 7, a product with Manufacturer_Idn 7 ends
        /// with Orig_Manufacturer_Idn 7 and Manufacturer_Idn 3.
        /// </summary>
        public void UpdateManufacturerOfProducts4Mergee(int mergerId, int mergeeId)
        {
            string  sql= string.Format("update {0} set {1} = {2}, {2} = ? where {2} = ?",
                                               ProductTable.TableName, ProductTable.Orig_Manufacturer_Idn, ProductTable.Manufacturer_Idn);
            _database.ExecuteNonQuery(sql, mergerId, mergeeId);
        }

        /// <summary>
        /// Selects on the saved original id, so it brings back mergee 7 for every product that was
        /// moved away from 7. Orig_Manufacturer_Idn is left as it is.
        /// </summary>
        public void ResetOrigManufacturerOfProducts4Mergee(int mergeeIdn)
        {
            string  sql= string.Format("update {0} set {1} = {2} where {2} = ?",
                                               ProductTable.TableName, ProductTable.Manufacturer_Idn, ProductTable.Orig_Manufacturer_Idn);
            _database.ExecuteNonQuery(sql, mergeeIdn);
        }

        /// <summary>
        /// Moves products that originally belonged to the mergee onto a new merger without touching
        /// their saved original id. Used with UpdateMergeMap, it keeps products and the map
        /// pointing at the same merger.
        /// </summary>
        public void UpdateStandardManufacturerOfProducts4Mergee(int newMergerIdn, int mergeeIdn)
        {
             string sql = string.Format("update {0} set {1} = ? where {2} = ?",
                                               ProductTable.TableName, ProductTable.Manufacturer_Idn, ProductTable.Orig_Manufacturer_Idn);

             _database.ExecuteNonQuery(sql, newMergerIdn, mergeeIdn);
        }

        /// <summary>
        /// One map row per call, with the standard (merger) id first and the original (mergee) id
        /// second.
        /// </summary>
        public int AddMergeMap(int stdManufacturerId, int oriManufacturerId)
        {
            string[] columns = {ManufacturerMapTable.StandardManufacturerIdn, ManufacturerMapTable.OriginalManufacturerID};
            object[] vals = {stdManufacturerId, oriManufacturerId};

            return _database.ExecuteInsert(ManufacturerMapTable.TableName, columns, vals);
        }

        /// <summary>
        /// Deletes every map row for this mergee and returns what ExecuteNonQuery reports.
        /// </summary>
        public int RemoveMergeMap(int mergeeIdn)
        {
            string sql = string.Format("delete from {0} where {1} = ? ",
                                               ManufacturerMapTable.TableName, ManufacturerMapTable.OriginalManufacturerID);
            return _database.ExecuteNonQuery(sql, mergeeIdn);
        }

        /// <summary>
        /// Repoints the mergee's map row to a new merger; the products still need
        /// UpdateStandardManufacturerOfProducts4Mergee.
        /// </summary>
        public int UpdateMergeMap(int newMergerIdn, int mergeeIdn)
        {
            string sql = string.Format("update {0} set {1} = ? where {2} = ?",
                                                ManufacturerMapTable.TableName, ManufacturerMapTable.StandardManufacturerIdn, ManufacturerMapTable.OriginalManufacturerID);
            return _database.ExecuteNonQuery(sql, newMergerIdn, mergeeIdn);
        }
        #endregion "--- Manufacturer map CRUD ---"

        /// <summary>
        /// The join yields one row per matching product, and distinct collapses these to one row
        /// per manufacturer.
        /// </summary>
        public DataTable GetAllMonitoredManufacturers(int actionMonitored)
        {
            string sql = string.Format(
                                        "select distinct m.* from {0} m, {1} p where m.{2} = p.{3} and p.{4} = ?", 
                                        ManufacturerTable.TableName, 
                                        ProductTable.TableName, 
                                        ManufacturerTable.Manufacturer_Idn, 
                                        ProductTable.Manufacturer_Idn, 
                                        ProductTable.Action
                                      );

            return _database.ExecuteDataTable(sql, actionMonitored);
        }

        /// <summary>
        /// Joins on the original column, so each row pairs a mergee's name with the standard id it
        /// maps to; manufacturers that appear in no map are left out.
        /// </summary>
        public DataTable GetAllManufacturerAlias()
        {
            string sql = string.Format(
                                        "select m.{3}, map.{4} from {0} m, {1} map where m.{2} = map.{5}", 
                                        ManufacturerTable.TableName, 
                                        ManufacturerMapTable.TableName, 
                                        ManufacturerTable.Manufacturer_Idn, 
                                        ManufacturerTable.Name, 
                                        ManufacturerMapTable.StandardManufacturerIdn, 
                                        ManufacturerMapTable.OriginalManufacturerID
                                      );
            return _database.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Each merger appears once, however many mergees it has.
        /// </summary>
        public DataTable GetAllManufacturerMergerIdns()
        {
            string sql = string.Format("select distinct({1}) from {0}", ManufacturerMapTable.TableName, ManufacturerMapTable.StandardManufacturerIdn);
            return _database.ExecuteDataTable(sql);
        }

        /// <summary>
        /// The manufacturer table is joined twice, once for each side of the map, and the two names
        /// come back under the OriginalName and StandardName aliases. These are inner joins, so a
        /// map row whose manufacturer row is missing is left out.
        /// </summary>
        public DataTable GetAllManufacturerMergers()
        {
            string sql = string.Format(
                                            @"select map.*, manuOrig.{6} as {3}, 
                                         manuStd.{6} as {4} from {0} map, 
                                        {5} manuOrig, {5} manuStd 
                                        where map.{1} = manuOrig.{7}
                                        and map.{2} = manuStd.{7}
                                        ",

                                        ManufacturerMapTable.TableName, 
                                        ManufacturerMapTable.OriginalManufacturerID,
                                        ManufacturerMapTable.StandardManufacturerIdn, 
                                        ManufacturerMapTable.OriginalName, 
                                        ManufacturerMapTable.StandardName, 
                                        ManufacturerTable.TableName, 
                                        ManufacturerTable.Name, 
                                        ManufacturerTable.Manufacturer_Idn
                                      );
            return _database.ExecuteDataTable(sql);
        }

        /// <summary>
        /// Returns the manufacturer rows mapped to this merger, sorted by name; a self-mapping row
        /// includes the merger itself.
        /// </summary>
        public DataTable GetAllMergeesByMergerIdn(int mergerIdn)
        {
            string sql = string.Format(
                                        @"select mnf.* from {0} mnf, {2} map 
                                         where map.{3} = mnf.{1} and map.{4} = ?
                                         order by mnf.{5}", 
                                         ManufacturerTable.TableName, 
                                         ManufacturerTable.Manufacturer_Idn, 
                                         ManufacturerMapTable.TableName, 
                                         ManufacturerMapTable.OriginalManufacturerID, 
                                         ManufacturerMapTable.StandardManufacturerIdn, 
                                         ManufacturerTable.Name
                                       );

            return _database.ExecuteDataTable(sql, mergerIdn);
        }

        /// <summary>
        /// Removes every map row where this id is the standard side, unlike RemoveMergeMap, which
        /// removes rows for one mergee.
        /// </summary>
        public void DeleteMergingMap(int mergerIdn)
        {
            string sql = string.Format("delete from {0} where {1} = ? ", ManufacturerMapTable.TableName, ManufacturerMapTable.StandardManufacturerIdn);

             _database.ExecuteNonQuery(sql, mergerIdn);
        }

        /// <summary>
        /// Counts products by their saved original manufacturer, not their current one. A count
        /// query always returns one row, so dr is read without a null check.
        /// </summary>
        public int GetProductCountOfMerger(int mergerIdn)
        {
            string sql = string.Format("select count({0}) as RecCount from {1} where {2} = ?",
                                        ProductTable.Product_Idn, ProductTable.TableName, ProductTable.Orig_Manufacturer_Idn);

            DataRow dr = _database.ExecuteRow(sql, mergerIdn);

            return OptionalInt(dr["RecCount"]);
        }

        /// <summary>
        /// Matches only a NULL OriginalID, not the empty string that RenameCustomManufacturer also
        /// accepts, so a catalogue manufacturer is never deleted here.
        /// </summary>
        public void DeleteUselessCustomManufacturer(int manufacturerIdn)
        {
            string sql = string.Format("delete from {0} where {1} = ? and {2} is NULL", 
                                                ManufacturerTable.TableName, ManufacturerTable.Manufacturer_Idn, ManufacturerTable.OriginalID);

             _database.ExecuteNonQuery(sql, manufacturerIdn);
        }

        /// <summary>
        /// Returns every map row unfiltered, self-maps included.
        /// </summary>
        public DataTable GetAllManufacturerMergeMap()
        {
            string sql = string.Format("select * from {0}", ManufacturerMapTable.TableName);
            return _database.ExecuteDataTable(sql);
        }

    }
}
