/*
 * Identifies a task query by name, type and id, and folds type and id into one long key. A named
 * system mutex on that key serialises work on the same query across processes.
 */
using System;
using System.Threading;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class TaskQuery
	{
		protected string _name;
		protected int _type;
		protected int _id;

		public string Name { get { return _name; } }
		public int Type { get { return _type; } }
		public int Id { get { return _id; } }

		public TaskQuery(string name, int type, int id)
		{
			_name = name;
			_type = type;
			_id = id;
		}

		public static long Key(int type, int id)
		{
			// Example: type 2 and id 5 give 2×2147483647+5 = 4294967299.
			return Convert.ToInt64(type) * Convert.ToInt64(Int32.MaxValue) + Convert.ToInt64(id);
		}

		public long Key()
		{
			return Key(Type, Id);
		}

		public Mutex Lock()
		{
			Mutex mut = new Mutex(false, "TaskQuery-" + Key().ToString());
			// Blocks until other holders release it. The caller then owns the mutex.
			mut.WaitOne();	// Wait for any previous locks to release
			return mut;
		}

	}
}
