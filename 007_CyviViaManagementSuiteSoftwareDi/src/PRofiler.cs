/*
 * Records the tick count on creation, and Dispose turns the elapsed ticks into seconds, for
 * example 2500 into 2.5.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class Profiler : IDisposable
	{
		private string _msg;
		private int _tickCount;

		public Profiler(string msg)
		{
			_msg=msg;
			_tickCount = Environment.TickCount;
		}

		#region IDisposable Members
		public void Dispose()
		{
			double diff = Environment.TickCount - _tickCount;
			diff/=1000;
		}

		#endregion
	}
}
