/*
 * Records which policy id has been turned into which task, so callers check IsPolicyUpgraded
 * before converting a policy and call SetTaskForPolicy afterwards. The constructor creates the
 * table from a schema file; a static flag shared by every instance keeps later constructions from
 * repeating that.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.ApmUpgrade
{
	/// <summary>
	/// Maintains the table of policy id's to sample task id's where multiple policies from
	/// the same task are converted to that task only once (thus avoiding making a copy of 
	/// that task for each policy).
	/// </summary>
	public class UpgradedPolicies
	{
		/// <summary>
		/// Left false when creation fails, so the next construction tries again.
		/// </summary>
		public static bool _bSchemaCreated = false;

		public UpgradedPolicies( CyviViaDatabase database )
		{
			if ( !_bSchemaCreated )
			{
				string assemPath = "";
				try
				{
					// look for the schema file in the same directory as the Cyvivia.ManagementSuite.ApmUpgrade assembly
					assemPath = Path.Combine( Utility.GetAssemblyPath( Assembly.GetExecutingAssembly() ), 
						"apmupgrade.xml" );
					if ( !File.Exists( assemPath ) )
					{
						// hmmmm, didn't find it in the assembly directory so try the install path
						assemPath = Path.Combine( Data.DB.SetupPath, "apmupgrade.xml" );
						if ( !File.Exists( assemPath ) )
							throw new FileNotFoundException( "Failed to find the apmupgrade.xml file", assemPath );
					}

					database.ApplyTranslations = false;
					try
					{
						database.Create( assemPath );
					}
					finally
					{
						database.ApplyTranslations = true;
					}
					_bSchemaCreated = true;
				}
				catch( Exception ex )
				{
					// The failure is logged and swallowed, so the constructor still returns.
					Log.LogMessage( "Exception creating schema (" + assemPath + ") - " + ex.ToString() );
				}
			}
		}

		protected string sqlPolicyTgExists = "select count(*) from UpgradedPolicies where APM_TG_POLICIES_IDN = ?";

		public bool IsPolicyUpgraded( CyviViaDatabase database, int policyTgId )
		{
			ArrayList parameters = new ArrayList( new string[] { policyTgId.ToString() } );

			// Any nonzero count means the policy already has a task.
			return ( 0 != database.ExecuteScalarStringParameters( sqlPolicyTgExists, 0, parameters ) );
		}

		protected string sqlUpdatedPolicyInsert = "insert into UpgradedPolicies (LD_TASK_IDN, APM_TG_POLICIES_IDN) values (?, ?)";

		public void SetTaskForPolicy( CyviViaDatabase database, int policyTgId, int taskId )
		{
			// The values follow the insert's column order, with the task id first and then the
			// policy id.
			ArrayList parameters = new ArrayList( new string[] { taskId.ToString(), policyTgId.ToString() } );
			database.ExecuteNonQueryStringParameters( sqlUpdatedPolicyInsert, parameters );
		}
	}
}
