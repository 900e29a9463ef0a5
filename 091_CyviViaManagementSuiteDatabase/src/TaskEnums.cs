/*
 * Codes the task API reads from its COM clients: how a device was discovered (bit flags of
 * DISCOVERY_DATA.dwInfoMask), the console user that stands for the administrator, and the task
 * type of a distribution task, which is also the query type of its database-query targets.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
    [ComVisible(true)]
    public enum DISCMETHOD : uint
    {
        DISCMETHOD_MANUAL = 0x1,
        DISCMETHOD_CBA = 0x2
    }

    [ComVisible(true)]
    public enum CONSOLE_USERS
    {
        ADMINISTRATOR = 1
    }

    [ComVisible(true)]
    public enum TASK_TYPE
    {
        DISTRIBUTE = (int)APM_QUERY_TYPE.DATABASE
    }
}
