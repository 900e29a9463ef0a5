/*
 * Reads and writes dependency and conflict links between packages through one shared database
 * object, using a statement from SqlLibrary for each query. A linked package first gets a
 * relationship row of its own, whose id is found with GetRelationshipId, and a parent is linked by
 * adding a row that points to that id. Commit brings a package's links of one type in line with a
 * given list of child package ids, and the delete methods reduce any id list to integers before
 * placing it in the SQL text.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.SWD.Package.Data
{
    public class PackageRelationships
    {
        /// <summary>
        /// Dependent is 0 and Conflict is 1 by declaration order, while the methods below take the
        /// relationship type as a plain int.
        /// </summary>
        public enum Relationships
        {
            Dependent,
            Conflict
        }

        /// <summary>
        /// expose the smart CyviVia Database
        /// </summary>
        public CyviViaDatabase Database
        {
            get
            {
                // Every instance uses this one static database object, so neither constructor's
                // argument changes which database is used.
                return CyviVia.ManagementSuite.Data.DB.db;
            }
        }

        public PackageRelationships()
        {
        }

        /// <summary>
        /// The connection string is accepted but not stored or used; ConnectionString still reports
        /// the shared database's value.
        /// </summary>
        public PackageRelationships(string connectionString)
        {
        }

        public string ConnectionString
        {
            get { return Database.ConnectionString; }
        }

        /// <summary>
        /// Load all packages associated with the specified packageId and
        /// relationshipType.  These are packages that are required/conflicts
        /// of the supplied packageId
        /// </summary>
        /// <param name="packageId">Parent Package Id</param>
        /// <param name="relationshipType">Relationship Type</param>
        /// <returns>DataTable containing all related Packages</returns>
        public DataTable LoadPackagesByType(int packageId, int relationshipType)
        {
            // Argument order has to match the order of the placeholders in the chosen statement.
            object[] args = new object[] { packageId, relationshipType };

            return Database.ExecuteDataTableP(SqlLibrary.Get(Database, Sql.RelationshipsByPackageId), args);
        }

        /// <summary>
        /// Retrieve a DataTable containing all of the packages which require
        /// (depend) the relationship identified by parentRelationshipId
        /// </summary>
        /// <param name="parentRelationshipId">Relationship Id to look for</param>
        /// <param name="relationshipType">Relationship Type</param>
        /// <returns>DataTable listing packages that depend on the key parentRelationshipId</returns>
        public DataTable LoadPackagesByRelationships(int parentRelationshipId, int relationshipType)
        {
            object[] args = new object[] { parentRelationshipId, relationshipType };
            // load all packages that have a relationship to the parentRelationshipId
            return Database.ExecuteDataTableP(string.Format(SqlLibrary.Get(Database, Sql.RelationshipsByRelationId)),
                args);
        }

        public void DeletePackageRelationships(int pkgRelationshipIdn)
        {
            object[] args = new object[] { pkgRelationshipIdn };

            Database.ExecuteNonQueryP(string.Format(SqlLibrary.Get(Database, Sql.DeletePackageRelationships)),
                args);
        }

        public bool Exists(int packageId, int relationshipId, int relationshipType)
        {
            bool exists = false;
            object[] args = new object[] { packageId, relationshipId, relationshipType };

            int count = Database.ExecuteScalarP(string.Format(SqlLibrary.Get(Database, Sql.PackageRelationshipExists)),
                args);
            // Any count above zero means at least one matching link row exists.
            if (count > 0)
            {
                exists = true;
            }
            return exists;
        }

        public void Add(int packageId, int relationshipId, int relationshipType)
        {
            object[] args = new object[] { packageId, relationshipId, relationshipType };
            Database.ExecuteNonQueryP(string.Format(SqlLibrary.Get(Database, Sql.AddRelationship)),
                args);
        }

        public void Delete(int relationshipId)
        {
            // Turns a single id into a one-item list so both Delete overloads take the same
            // sanitising path.
            string idList = string.Format("{0}", relationshipId);

            this.Delete(idList);
        }

        public void Delete(string idList)
        {
            string safeIdList = SanitizeIdList(idList);
            // The id list is formatted into the SQL text rather than bound as parameters, which is
            // why it is sanitised first.
            Database.ExecuteNonQuery(string.Format(SqlLibrary.Get(Database, Sql.DeletePackageRelationship), safeIdList));
        }

        /// <summary>
        /// Splits on commas and keeps only parts that parse as integers after trimming, so " 3,
        /// x,5" becomes "3,5"; a null or all-invalid input gives an empty string.
        /// </summary>
        private static string SanitizeIdList(string idList)
        {
            StringBuilder ids = new StringBuilder();
            if (idList != null)
            {
                foreach (string part in idList.Split(','))
                {
                    int id;
                    if (int.TryParse(part.Trim(), out id))
                    {
                        if (ids.Length > 0) ids.Append(",");
                        ids.Append(id);
                    }
                }
            }
            return ids.ToString();
        }

        public int GetRelationshipId(int packageId, int relationshipType)
        {
            object[] args = new object[] { packageId, relationshipType };

            return Database.ExecuteScalarP(string.Format(SqlLibrary.Get(Database, Sql.GetRelationship)), args);
        }

        public int GetParentRelationshipId(int packageId, int childPackageId, int relationshipType)
        {
            // The relationship type is passed second and the child id third, following the
            // statement's placeholder order rather than the method's parameter order.
            object[] args = new object[] { packageId, relationshipType, childPackageId };

            return Database.ExecuteScalarP(string.Format(SqlLibrary.Get(Database, Sql.GetPackageParentRelationship)), args);
        }

        public DataTable LoadPackageRelationships(int packageId, int relationshipType)
        {
            object[] args = new object[] { packageId, relationshipType };

            return Database.ExecuteDataTableP(
                string.Format(SqlLibrary.Get(Database, Sql.GetPackageRelationships)),
                args);
        }
        public DataTable LoadPackageRelationshipsByRelationshipId(int relationshipId, int relationshipType)
        {
            object[] args = new object[] { relationshipId, relationshipType };

            return Database.ExecuteDataTableP(
                string.Format(SqlLibrary.Get(Database, Sql.GetPackageRelationshipsByRelationshipId)),
                args);
        }

        public DataTable GetRelationshipsForPackageDeletion(int packageId, int relationshipType)
        {
            // The package id and type are each passed twice because the statement uses four
            // placeholders, one pair for each side of the relationship.
            object[] args = new object[] { packageId, relationshipType, packageId, relationshipType };
            string sql = SqlLibrary.Get(Database, Sql.GetRelatedPackageRelationships);

            return Database.ExecuteDataTableP(sql, args);
        }

        
        public void Commit(int packageId, List<int> list, int relationshipType)
        {
            // Holds the ids of the package's current links; ids still present after the loop are
            // deleted as no longer wanted.
            List<int> masterList = LoadPackageRelationshipIdns(packageId, relationshipType);
            foreach (int childId in list)
            {
                int relationshipId = this.GetRelationshipId(childId, relationshipType);
                //relationshipId does not exist, create it
                if (relationshipId <= 0)
                {
                    // A child with no relationship row of its own gets one with relationship id 0,
                    // and the lookup is repeated so the new row's id is used for the link below.
                    this.Add(childId, 0, relationshipType);
                    relationshipId = this.GetRelationshipId(childId, relationshipType);
                }
                // Checked first so that committing the same list twice does not add duplicate
                // links.
                if ( false == this.Exists(packageId, relationshipId, relationshipType ) )
                {
                    this.Add(packageId, relationshipId, relationshipType);
                }
                // The id of this child's link row is removed from the master list, and whatever
                // remains afterwards is passed to Delete one id at a time.
                masterList.Remove(this.GetParentRelationshipId(packageId, childId, relationshipType));
            }
            foreach (int deletePackageIdn in masterList)
            {
                this.Delete(deletePackageIdn);
            }
        }
        

        /// <summary>
        /// This is used to retrieve the package Idns that are related to this package
        /// </summary>
        public List<int> LoadPackageRelationshipTargetPackageIdns(int packageId, int relationshipType)
        {
            List<int> packageList = new List<int>();
            DataTable relationships = LoadPackageRelationships(packageId, relationshipType);
            foreach (DataRow row in relationships.Rows)
            {
                // Rows with a missing or non-positive Package_Idn are skipped, since GetInt
                // returns 0 when no value can be read.
                int idn = CyviVia.ManagementSuite.Data.RowHelper.GetInt(row, "Package_Idn", 0);
                if (idn > 0)
                {
                    packageList.Add(idn);
                }
            }

            return packageList;
        }
        
        /// <summary>
        /// Retrieve the Package_Relationship_Idns for those packages associated with this package
        /// </summary>
        public List<int> LoadPackageRelationshipIdns(int packageId, int relationshipType)
        {
            List<int> relationshipList = new List<int>();
            DataTable relationships = LoadPackageRelationships(packageId, relationshipType);
            foreach (DataRow row in relationships.Rows)
            {
                // Same filter as above, applied to the link row's own id instead of the target
                // package.
                int idn = CyviVia.ManagementSuite.Data.RowHelper.GetInt(row, "Package_Relationships_Idn", 0);
                if (idn > 0)
                {
                    relationshipList.Add(idn);
                }
            }

            return relationshipList;
        }

        public void RemovePackageRelationship(int packageId, int childPackageId, int relationshipType)
        {
            int relationshipId = this.GetParentRelationshipId(packageId, childPackageId, relationshipType);
            
            // A result of zero or less means no link was found, so nothing is deleted.
            if (relationshipId > 0)
            {
                this.Delete(relationshipId);
            }
        }

        /// <summary>
        /// remove all package relationships - this deletes all relationships that this package has
        /// a relationship with, KEEPS the package_relationships table ordered
        /// </summary>
        public void RemoveAllPackageRelationships(int packageId, int relationshipType)
        {
            string idList = "";
            DataTable dt = this.GetRelationshipsForPackageDeletion(packageId, relationshipType);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Reads the first column of each row as the link id; rows 7 and 9, for
                    // example, build the list "7,9".
                    int relationshipId = Convert.ToInt32(dr[0]);
                    if (idList.Length > 0) idList += ",";
                    idList = string.Format("{0}{1}", idList, relationshipId);
                }
            }

            // All links are removed with a single Delete call, and no statement runs when the
            // query returned no rows.
            if (idList.Length > 0)
            {
                this.Delete(idList);
            }
        }
    }
}
