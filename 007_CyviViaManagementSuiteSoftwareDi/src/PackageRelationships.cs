/*
 * Wraps the data-layer PackageRelationships class to load, save and remove links between packages
 * and to check whether a new link is allowed. GetPackageRelations turns data rows into
 * Relationships structs, and RelationshipsToIds reduces those to package ids for Commit. The two
 * Can methods walk the stored links recursively before a link is added. Most data errors are
 * passed to FriendlyExceptionThrower.Throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using CyviVia.SWD.Package.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class PackageRelationships
	{
		public struct Relationships
		{
			public Int32 packageId;
			public TYPES type;
			public string name;
		};

        public static List<int> RelationshipsToIds(ArrayList relationships)
        {
            List<int> childrenIds = new List<int>();
            // Every element must be a boxed Relationships struct; any other element makes the
            // foreach cast throw InvalidCastException.
            foreach (Relationships item in relationships)
            {
                childrenIds.Add(item.packageId);
            }
            return childrenIds;
        }

		private CyviVia.SWD.Package.Data.PackageRelationships packageRelationships = null;

		public PackageRelationships( string connectionString )
		{
			packageRelationships = new CyviVia.SWD.Package.Data.PackageRelationships(connectionString);
		}

		public PackageRelationships()
		{
            packageRelationships = new CyviVia.SWD.Package.Data.PackageRelationships();
		}

		public ArrayList GetPackageRelations( int packageId, int relationshipType )
		{
			ArrayList arr = new ArrayList();
			try
			{
				DataTable dev =  packageRelationships.LoadPackagesByType( packageId, relationshipType );
				// A null or empty table gives an empty list, not null.
				if( dev != null && dev.Rows.Count > 0 )
				{
					foreach( DataRow row in dev.Rows )
					{
						Relationships rela = new Relationships();
						rela.name = row[ "Name" ].ToString();
						// Type holds the integer value of a TYPES member, and Package_Idn holds
						// the related package.
						rela.type = (TYPES)Convert.ToInt32( row[ "Type" ] );
						rela.packageId = Convert.ToInt32( row[ "Package_Idn" ] );
						arr.Add( rela );
					}
				}
			}
			catch(Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
			return arr;
		}

		public void DeletePackageRelationships( int pkgRelationshipIdn )
		{
			packageRelationships.DeletePackageRelationships( pkgRelationshipIdn );
		}

		public void Commit(int packageId, List<int> list, int relationshipType)
		{
			try
			{
				// list holds the related package ids, for example as produced by
				// RelationshipsToIds.
				packageRelationships.Commit(packageId, list, relationshipType );
			}
			catch(Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
		}

		public void RemovePackageRelationship(int packageId, int childPackageId, int relationshipType)
		{
			try
			{
				packageRelationships.RemovePackageRelationship(packageId, childPackageId, relationshipType);
			}
			catch(Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
		}
		public void RemoveAllPackageRelationships(int packageId, int relationshipType)
		{
			try
			{
				packageRelationships.RemoveAllPackageRelationships(packageId, relationshipType);
			}
			catch(Exception e)
			{
				FriendlyExceptionThrower.Throw(e);
			}
		}

		// This oversees the check of not existing interConflict 
		public bool CanAddConflict( int packageId, int childPackageId )
		{
			// Loads the child's relationships of type 0 and recurses depth first; if packageId is
			// reachable anywhere below the child, the conflict is refused. Example: adding A to B
			// when B already links to C and C links to A returns false. Exceptions from the data
			// layer are not caught here.
			DataTable childTable = packageRelationships.LoadPackageRelationships( childPackageId, 0 );
			foreach( DataRow childRow in childTable.Rows )
			{
				int chilOfChild = Convert.ToInt32( childRow[ "PACKAGE_IDN" ] );
				Convert.ToInt32( childRow[ "TYPE" ] );

				if( packageId == chilOfChild )
					return false;

				if( !CanAddConflict( packageId, chilOfChild ) )
					return false;
			}
			return true;
		}

		// This oversees the check of cycles
		public bool CanAddRelationship(int packageId, int childPackageId, int relationshipType)
		{
			bool bRet = true;
			int relationship = 0;
			try
			{
				// Each row names a relationship id. The second query lists the packages in that
				// relationship, and each one is checked and then explored recursively.
				DataTable childTable = packageRelationships.LoadPackageRelationships( childPackageId, relationshipType );
				if( childTable != null && childTable.Rows.Count > 0 )
				{
					foreach( DataRow childRow in childTable.Rows )
					{
						if(!bRet) break;
						relationship = Convert.ToInt32( childRow[ "Relationship_Idn" ] );
						DataTable relTable = packageRelationships.LoadPackageRelationshipsByRelationshipId( relationship, relationshipType );
						foreach( DataRow relRow in relTable.Rows )
						{
							if(!bRet) break;

							int individualChild = Convert.ToInt32( relRow[ "Package_Idn" ] );
							// Finding packageId among the descendants means the new link would
							// close a cycle, so the walk stops here.
							if( packageId == individualChild )
							{
								bRet = false;
								break;
							}
							// Check the children
							bRet = CanAddRelationship( packageId, individualChild, relationshipType );
						}
					}
				}
			}
			catch(Exception e)
			{
				// Any data error makes the answer false before the exception is passed on.
				bRet = false;
				FriendlyExceptionThrower.Throw(e);
			}
			return bRet;
		}

		public bool IsADependency( int packageId )
		{
			// Passes the call to the data layer's Exists method with 0 for both remaining
			// arguments.
			return packageRelationships.Exists( packageId, 0, 0);
		}
	}
}
