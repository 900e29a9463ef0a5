/*
 * Base class for the service's background workers. The service sets Interval and ServiceStarted
 * from outside, then runs ExecuteTask on its own thread, which loops while ServiceStarted stays
 * true.
 */
using System.Diagnostics;

namespace Selmelin.APNSService
{
	public abstract class Worker
	{
        protected bool	m_serviceStarted		= false;
        /// <summary>
        /// Interval in seconds. Callers convert configured minutes by multiplying by 60.
        /// </summary>
        protected int	m_interval				= 60;
        protected int	m_id;
        protected EventLog m_serviceEventLog;
		
		public abstract void ExecuteTask();

        public Worker(int id, EventLog serviceEventLog)
        {
            m_id = id;
            m_serviceEventLog = serviceEventLog;
        }


        public int Interval
        {
            get { return m_interval; }
            set { m_interval = value; }
        }

        public bool	ServiceStarted
	    {
            get { return m_serviceStarted; }
            set { m_serviceStarted = value; }
	    }
	}
}
