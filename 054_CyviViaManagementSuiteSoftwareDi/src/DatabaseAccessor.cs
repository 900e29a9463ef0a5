using System;
using System.Threading;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>DatabaseAccessor manages access to it.</summary>
	public class DatabaseAccessor : IDisposable
	{
		private DatabaseAccessor()
		{
			if (null == _accessSemaphore)
			{
				_accessSemaphore = new Semaphore(0, 5);
				_accessSemaphore.Release(5);
			}
		}

		public static DatabaseAccessor GetInstance()
		{ return new DatabaseAccessor(); }

		public void Access() { _accessSemaphore.WaitOne(); }
		public void Release() { _accessSemaphore.Release(); }

		public void Dispose()
		{ }

		private static Semaphore _accessSemaphore;
	}
}
