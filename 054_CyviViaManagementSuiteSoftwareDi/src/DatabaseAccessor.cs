/*
 * Limits database work to five concurrent holders through one process-wide semaphore. Callers must
 * pair Access with Release themselves, because Dispose frees nothing.
 */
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
				// The semaphore starts with zero free slots, and Release(5) then opens all five.
				Semaphore semaphore = new Semaphore(0, 5);
				semaphore.Release(5);
				// If another thread has already stored a semaphore, this one is closed and the
				// stored one is shared.
				if (null != Interlocked.CompareExchange(ref _accessSemaphore, semaphore, null))
					semaphore.Close();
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
