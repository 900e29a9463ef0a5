/*
 * Base for the service's background workers. Each carries an id, the service event log and a
 * ServiceStarted flag, which the service sets before starting the worker's thread and clears to
 * ask ExecuteTask to return.
 */
using System.ServiceProcess;
using System.Diagnostics;

namespace Selmelin.C2DMService
{
    public abstract class Worker
    {

        public Worker( int id, EventLog serviceEventLog )
        {

            m_id = id;
            m_serviceEventLog = serviceEventLog;
        }

        /// <summary>
        /// Runs on a dedicated thread and is expected to return once ServiceStarted turns false.
        /// </summary>
        public abstract void ExecuteTask();

        protected bool m_serviceStarted;

        protected int m_id;

        protected int m_interval = 60;

        protected EventLog m_serviceEventLog;

        public int Interval
        {
            get
            {
                return m_interval;
            }
            set
            {
                m_interval = value;
            }
        }

        public bool ServiceStarted
        {
            get
            {
                return m_serviceStarted;
            }
            set
            {
                m_serviceStarted = value;
            }
        }



    }
}
