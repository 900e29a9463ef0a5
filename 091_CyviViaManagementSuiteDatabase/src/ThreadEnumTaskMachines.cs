/*
 * Per-thread cursors over the machines of a task, walked by TaskApi's FindFirstTaskMachine and
 * FindNextTaskMachine. A cursor opens on a task id (its scoped machines) or on a query whose rows
 * carry the task machine columns, and hands out one MACHINE_DATA per row.
 */
using System.Data;

namespace CyviVia.ManagementSuite.Database
{
    public class ThreadEnumTaskMachines : ThreadObject
    {
        public class TaskMachineEnum
        {
            /// <summary>
            /// The LD_TASK_MACHINE source type of rows that only carry the status of a machine
            /// reached through a directory target.
            /// </summary>
            public const int StatusOnlyMachineSource = (int)Tasks.TaskMachine.TargetSourceType.StatusOnly;

            private DataTable _table;
            private int _index;

            public bool OpenTaskMachineEnumeration(int taskId)
            {
                return Open(Tasks.TaskMachine.GetTaskMachineTable(CyviViaDatabase.Get(), taskId, ""));
            }

            public bool OpenTaskMachineEnumeration(string sql)
            {
                return Open(CyviViaDatabase.Get().ExecuteDataTable(sql));
            }

            private bool Open(DataTable table)
            {
                _table = table;
                _index = 0;
                return _table != null && _table.Rows.Count > 0;
            }

            public bool GetNext(out MACHINE_DATA macData)
            {
                if (_table == null || _index >= _table.Rows.Count)
                {
                    macData = new MACHINE_DATA();
                    return false;
                }
                return TaskApi.GetTaskMachineDataFromRow(_table.Rows[_index++], out macData);
            }
        }

        protected override object GetNewObject()
        {
            return new TaskMachineEnum();
        }

        public TaskMachineEnum Get()
        {
            return (TaskMachineEnum)GetObject();
        }
    }
}
