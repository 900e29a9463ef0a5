// Stand-in for the core's custom job service (SOAP, namespace http://tempuri.org/). The core's service stops a
// running custom-script task on its agents; here there are no agents to stop, so the request is recorded in the
// core's database: the task is marked cancel-requested and its machines that have not finished are canceled
// (cancel: the ones still waiting; abort: also the ones at work). Both answer false for a task that does not exist.
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using System.Web.Services;

namespace CustJobRemoteService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(Name = "CustJobRemoteSoap", Namespace = "http://tempuri.org/")]
    public class CustJobRemote : WebService
    {
        [WebMethod]
        public bool CancelCustomScriptTask(int taskId)
        {
            return Stop(taskId, (int)MACSTATUS.WAITING, (int)MACSTATUS.WAITING);
        }

        [WebMethod]
        public bool AbortCustomScriptTask(int taskId)
        {
            return Stop(taskId, (int)MACSTATUS.WORKING, (int)MACSTATUS.ACTIVE);
        }

        private static bool Stop(int taskId, int running, int active)
        {
            if (DB.db.ExecuteScalarP("SELECT COUNT(*) FROM LD_TASK WHERE LD_TASK_IDN = ?", taskId) == 0)
                return false;
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET TASK_STATUS = ? WHERE LD_TASK_IDN = ?", (int)STATUS.CANCEL_REQUESTED, taskId);
            DB.db.ExecuteNonQueryP("UPDATE LD_TASK_MACHINE SET MAC_STATUS = ? WHERE LD_TASK_IDN = ? AND MAC_STATUS IN (?, ?, ?)",
                (int)MACSTATUS.CANCELED, taskId, (int)MACSTATUS.WAITING, running, active);
            return true;
        }
    }
}
