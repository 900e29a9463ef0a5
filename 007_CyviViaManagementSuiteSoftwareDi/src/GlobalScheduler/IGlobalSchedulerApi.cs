/*
 * Declares two COM-visible dual interfaces for the global scheduler. One loads machines by id and
 * returns a single MACHINE_DATA per GetNextMachine call. The other records per-machine and overall
 * task status, logs, cancellation and related task data. Each Guid, plus the order and signatures
 * of the members, is the binary contract COM clients see, so new members go at the end and
 * existing ones must not move or change.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.GlobalScheduler
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("E6D3D1EF-1974-4e38-BDFC-87A0CDA04308")]
    public interface IGlobalSchedulerComputersApi
    {
        [MTAThread]
        bool LoadMachines(string connectionString, int[] ids);
        [MTAThread]
        bool GetNextMachine(out CyviVia.ManagementSuite.Database.MACHINE_DATA macData);
    }

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("A5D2BC37-0706-47b8-B4B1-BD2C49F824F6")]
    public interface IGlobalSchedulerServerApi
    {
        [MTAThread]
        bool SetTaskMachineStatus(string connectionString, int taskIdn, int computerIdn, int status, int retcode);
        [MTAThread]
        bool UpdateAllWorkingMachines(string connectionString, int taskidn, int status, int retcode);
        [MTAThread]
        bool ResetPXEHoldingQueue(string connectionString, int taskIdn);
        [MTAThread]
        void SaveTaskMachineLog(string connectionString, int taskIdn, int computerIdn, string logdata);
        [MTAThread]
        void CancelTask(string connectionString, int taskIdn);
        [MTAThread]
        bool IsTaskCanceled(string connectionString, int taskIdn);
        [MTAThread]
        void SetTaskStatus(string connectionString, int taskIdn, int status);
        [MTAThread]
        void SetRemoteOperatoinInfo(string connectionString, int taskIdn, string objectName, string hash);
    }
}
