/*
 * Groups target machines under one package name and id. Machines can be added one at a time or
 * from an array; they are kept in insertion order, and duplicates are not filtered.
 */
using System.Collections;
using CyviVia.ManagementSuite.TaskHandler;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class PackageMachines
	{							//packageMachines[]
		public string PackageName;			// packageMachines[].Name
		public int PackageIdn;				// packageMachines[].IDN
		private ArrayList _machines;				// packageMachines[].machines[]
		
		public PackageMachines(string packageName, int packageIdn)
		{
			_machines = new ArrayList();
			PackageName = packageName;
			PackageIdn = packageIdn;
		}							// c'tor

		/// <summary>
		/// Each read builds a fresh array copy, so changing the returned array does not touch the
		/// list. The cast cannot fail because only ITargetMachine values are ever added.
		/// </summary>
		public ITargetMachine[] Machines
		{
			get
			{
				ITargetMachine[] machineArray = new ITargetMachine[_machines.Count];
				for (int i=0;i<_machines.Count;i++)
				{
					machineArray[i] = (ITargetMachine) _machines[i];
				}
				return machineArray;
			}
		}								// get Machines
		public void AddMachine(ITargetMachine machine)
		{
			_machines.Add(machine);
		}								// AddMachine()
		public void AddMachines(ITargetMachine[] machines)
		{
			foreach (ITargetMachine machine in machines)
			{
				_machines.Add(machine);
			}
		}								// AddMachines()
	}									// class PackageMachines
}										// CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
