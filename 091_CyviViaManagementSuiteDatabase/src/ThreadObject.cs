/*
 * Keeps one object per thread for an enumeration that COM clients walk with FindFirst/FindNext
 * calls: GetObject hands the calling thread its own object, made by GetNewObject on first use,
 * and Release drops it so the next FindFirst starts afresh.
 */
using System.Collections.Generic;
using System.Threading;

namespace CyviVia.ManagementSuite.Database
{
    public abstract class ThreadObject
    {
        private readonly Dictionary<int, object> _objects = new Dictionary<int, object>();

        protected abstract object GetNewObject();

        public object GetObject()
        {
            int thread = Thread.CurrentThread.ManagedThreadId;
            lock (_objects)
            {
                object value;
                if (!_objects.TryGetValue(thread, out value))
                {
                    value = GetNewObject();
                    _objects[thread] = value;
                }
                return value;
            }
        }

        public void Release()
        {
            lock (_objects)
            {
                _objects.Remove(Thread.CurrentThread.ManagedThreadId);
            }
        }
    }

    /// <summary>
    /// The TaskApi that a script-task search keeps between its FindFirst and FindNext calls.
    /// </summary>
    public class ThreadTaskApi : ThreadObject
    {
        protected override object GetNewObject()
        {
            return new TaskApi();
        }

        public TaskApi Get()
        {
            return (TaskApi)GetObject();
        }
    }
}
