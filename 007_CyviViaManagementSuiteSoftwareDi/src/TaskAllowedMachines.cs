/*
 * Works out which computer IDs a software distribution task may target, and stores that limit.
 * GetAllowedMachinesList gathers the task's packages and their dependencies, and intersects the
 * computers returned by each package's prerequisite query. It then narrows the result to the
 * task's scope through ApplyScopeToAllowedMachines. A null list from the prerequisite step means
 * no package set a limit. UpdateAllowedMachines saves a list and sets the task's limit flag to
 * match.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for TaskAllowedMachines.
	/// </summary>
	public class TaskAllowedMachines
	{
		public TaskAllowedMachines()
		{
		}

		/// <summary>
		/// Returns null when the package has no prerequisite query. Otherwise it returns the
		/// Computer_Idn of each row the query returns for the console user, or an empty list when
		/// the query has no items.
		/// </summary>
		protected static System.Collections.ArrayList GetAllowedMachineListForPackage(string connectionString, int consoleUserIdn, Package package)
		{
			System.Collections.ArrayList allowedMachines = new ArrayList();
			if (package.PrereqQueryId > 0)
			{
                Query prereqQuery = new Query(connectionString, package.PrereqQueryId);
                prereqQuery.DoQuery(consoleUserIdn, new string[] { "Computer.ID" });
                if (prereqQuery.Items != null)
                {
                    foreach (DataRow row in prereqQuery.Items.Tables[0].Rows)
                    {
                        allowedMachines.Add(Convert.ToInt32(row["Computer_Idn"]));
                    }
                    prereqQuery.Items.Tables[0].Select("");                
                }
			}
			else
			{
				allowedMachines = null;
			}
			return (allowedMachines);
		}

		protected static System.Collections.ArrayList ApplyScopeToAllowedMachines(string connectionString, System.Collections.ArrayList currentAllowedMachines, SoftwareDistributionTask task)
		{
			System.Collections.ArrayList newAllowedMachines = null;
			DatabaseProvider dp = new DatabaseProvider(connectionString);
			using (CyviViaDatabase database = dp.Database)
			{
				TaskScope taskScope = new TaskScope(database, task.Id);
				string scopeQuery = taskScope.GetScopeComputerSubQuery();
				if (scopeQuery.Length > 0)
				{
					System.Collections.ArrayList scopeComputerIdns = new ArrayList();
					DataTable computers = database.ExecuteDataTable(scopeQuery);
					if (computers != null)
					{
						foreach (DataRow row in computers.Rows)
						{
							scopeComputerIdns.Add(Convert.ToInt32(row["computer_idn"]));
						}
					}
					if (currentAllowedMachines == null)
					{
						return scopeComputerIdns;
					}
					else
					{
						System.Collections.ArrayList currComp = new ArrayList(currentAllowedMachines);
						newAllowedMachines = new ArrayList();
						// With a current list of 1, 2, 3 and scope computers 2, 3, 4, the kept IDs
						// are 2 and 3, in the order the scope query returned them.
						foreach(int id in scopeComputerIdns)
						{
							if (currComp.Contains(id))
							{
								if (newAllowedMachines == null)
								{
									newAllowedMachines = new ArrayList();
								}
								newAllowedMachines.Add(id);
							}
						}
					}
				}
				else
				{
					// Without a scope query the earlier limit is passed on as a copy, or as null
					// when there was none.
					if (currentAllowedMachines != null)
					{
						newAllowedMachines = new ArrayList(currentAllowedMachines);
					}
				}
			}
			return (newAllowedMachines);
		}

		public static int[] GetAllowedMachinesList(string connectionString, int taskId)
		{
			SoftwareDistributionTask task = null;
			try
			{
				task = new SoftwareDistributionTask(taskId, connectionString, 1);
			}
			catch (InvalidSoftwareDistributionTask)
			{
				return (null);
			}
			// Dependencies are added before the package itself. A package reached through several
			// chains appears more than once, and its query just runs again.
			ArrayList packagesList = task.BuildPackagesList();
			ArrayList pkgIdnArray = new ArrayList();
			foreach (Package package in packagesList)
			{
				pkgIdnArray.AddRange(package.GetAllPackageDependencies());
				pkgIdnArray.Add(package.Id);
			}

			ArrayList allowedMachines = null;
			// Iterate through all the packages
			foreach (int pkgId in pkgIdnArray)
			{
				Package package = new Package(connectionString, (int)pkgId);
				System.Collections.ArrayList prereqMachineList = GetAllowedMachineListForPackage(connectionString, task.OwnerId, package);
				if (prereqMachineList != null)
				{
					// The first package with a prerequisite query seeds the list, and each later
					// one removes the computers its own query did not return. For example, if A
					// allows 1, 2, 3 and B allows 2, 3, 5, then 2 and 3 remain.
					if (allowedMachines == null)
					{
						allowedMachines = new ArrayList();
						// Copy the computer list
						allowedMachines.AddRange(prereqMachineList);
					}

					// Removals are gathered first because an ArrayList cannot change while foreach
					// walks it.
					ArrayList removeList = new ArrayList();
					foreach(int idn in allowedMachines)
					{
						if (!prereqMachineList.Contains(idn))
						{
							// Compound the restrictions
							removeList.Add(idn);
						}
					}
					foreach(int idn in removeList)
					{
						allowedMachines.Remove(idn);
					}
				}
			}
			allowedMachines = ApplyScopeToAllowedMachines(connectionString, allowedMachines, task);
			if (allowedMachines != null)
			{				
				// The elements are boxed ints, so ToArray with typeof(int) gives the int array.
				return ((int[])allowedMachines.ToArray(typeof(int)));
			}
			else
			{
				return null;
			}
		}
		
		public static void UpdateAllowedMachines(string connectionString, int taskId, int[] computerIdns)
		{
			AllowedMachines.UpdateAllowedMachines(connectionString, taskId, computerIdns);
			// The flag is 1 when a list is given and 0 when it is null, so the task is marked as
			// limited only when a list was stored.
			int flag = 1;
			if (computerIdns == null)
			{
				flag = 0;
			}
			CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable table = new CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable(connectionString);
			table.SetLimitByAllowedMachines(taskId, flag);
		}
	}
}
