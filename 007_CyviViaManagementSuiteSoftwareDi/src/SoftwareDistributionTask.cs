/*
 * Models a software distribution task made of one main package, an optional package run before it,
 * an optional package run after it, and a delivery method. Loading reads the package and
 * delivery-method ids from the task record, and reads the pre and post packages from task content
 * rows. Saving validates the combination in SetTaskData; PostCommit then writes the pre and post
 * packages back as content rows. The class also decides whether clients can pull the task,
 * publishes pull command lines, notifies the scheduler, and supplies the ordered list of packages
 * to install.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class SoftwareDistributionTask : Task
    {
        private DeliveryMethod deliveryMethod;
        public Package package;
        private Package preTaskPackage;
        private Package postTaskPackage;

        protected static string preTaskPackageType = CyviVia.SWD.Package.Data.EPackage.preTaskPackageType;
        protected static string postTaskPackageType = CyviVia.SWD.Package.Data.EPackage.postTaskPackageType;

        /// <summary>
        /// Scans the task's content rows and keeps the last row of each pre or post type. When
        /// there are no rows, the existing pre and post packages are left as they are, not cleared.
        /// </summary>
        protected void InitializePreAndPostTaskPackages()
        {
            TaskContentTable contentTable = new TaskContentTable(_taskTable.ConnectionString);
            DataTable content = contentTable.GetTaskContent(((CyviVia.ManagementSuite.Data.Exportable)_eTask).ID);
            if (content == null || content.Rows == null || content.Rows.Count == 0)
            {
                return;
            }
            foreach (DataRow row in content.Rows)
            {
                string contentType = "";
                int contentId = 0;
                int order = 0;
                TaskContentTable.GetTaskContentData(row, ref contentType, ref contentId, ref order);
                if (preTaskPackageType == contentType)
                {
                    preTaskPackage = new Package(_taskTable.ConnectionString, contentId);
                }
                else if (postTaskPackageType == contentType)
                {
                    postTaskPackage = new Package(_taskTable.ConnectionString, contentId);
                }
            }
        }

        public void UpdateDeliveryMethod()
        {
            LoadDeliveryMethod(_eTask.deliverymethodid);
        }

        /// <summary>
        /// Ids of zero or below are rejected before any database read.
        /// </summary>
        protected void LoadDeliveryMethod(int deliveryMethodId)
        {
            if (deliveryMethodId <= 0)
            {
                throw new InvalidSoftwareDistributionTask();
            }
            deliveryMethod = new DeliveryMethod(_taskTable.ConnectionString, deliveryMethodId);
        }

        /// <summary>
        /// The delivery method is loaded first, so a bad delivery-method id throws even when the
        /// package id is fine. A package id of 0 is accepted but loads nothing, leaving the package
        /// and the pre and post packages unset; only a positive id loads them.
        /// </summary>
        protected void InitPackageAndDeliveryMethod(int packageId, int deliveryMethodId)
        {
            LoadDeliveryMethod(deliveryMethodId);
            if (packageId < 0)
            {
                throw new InvalidSoftwareDistributionTask();
            }
            if (packageId > 0)
            {
                package = new Package(_taskTable.ConnectionString, packageId);
                InitializePreAndPostTaskPackages();
            }
        }

        /// <summary>
        /// Refreshes the base task first, so the package and delivery-method ids read from _eTask
        /// are the reloaded ones.
        /// </summary>
        public override void Update()
        {
            base.Update();
            InitPackageAndDeliveryMethod(_eTask.packageid, _eTask.deliverymethodid);
        }

        public SoftwareDistributionTask(int taskId, string connectionString, int consoleUserIdn)
            : base(taskId, connectionString, consoleUserIdn)
        {
            _eTask.cfgid = CreateSoftwareDistributionTaskConfig();
        }

        public SoftwareDistributionTask(string connectionString, int consoleUserIdn)
            : base(connectionString, consoleUserIdn)
        {
            _eTask.cfgid = CreateSoftwareDistributionTaskConfig();
        }

        /// <summary>
        /// The constructor assigns a configuration id to its own new task data, which taskData then
        /// replaces. The result therefore carries taskData's cfgid until SetTaskData sets it again.
        /// </summary>
        public static SoftwareDistributionTask FromTaskData(CyviVia.ManagementSuite.Data.ETask taskData, string connectionString, int consoleUserIdn)
        {
            SoftwareDistributionTask task = new SoftwareDistributionTask(connectionString, consoleUserIdn);
            task._eTask = taskData;
            task.InitPackageAndDeliveryMethod(taskData.packageid, taskData.deliverymethodid);
            return task;
        }

        public override Task LoadSameTaskFromDb()
        {
            return new SoftwareDistributionTask(Id, _taskTable.ConnectionString, _taskTable.ConsoleUserIdn);
        }

        public Package Package
        {
            get { return package; }
            set { package = value; }
        }

        public DeliveryMethod DeliveryMethod
        {
            get { return deliveryMethod; }
            set { deliveryMethod = value; }
        }

        public override string XmlFileName
        {
            get { return "Task.Distribution.xml"; }
        }

        public Package PreTaskPackage
        {
            get { return preTaskPackage; }
            set { preTaskPackage = value; }
        }

        public Package PostTaskPackage
        {
            get { return postTaskPackage; }
            set { postTaskPackage = value; }
        }

        public static string PreTaskPackageContentType
        {
            get { return preTaskPackageType; }
        }

        public static string PostTaskPackageContentType
        {
            get { return postTaskPackageType; }
        }

        /// <summary>
        /// Looks up the configuration named after the distribution executable and returns its id
        /// when positive; otherwise it inserts a new configuration with no parameters. Every read
        /// of SoftwareDistributionTaskConfigId runs this lookup again.
        /// </summary>
        protected int CreateSoftwareDistributionTaskConfig()
        {
            int configId = _taskTable.FindTaskConfigurationByName(ScheduleExe.SoftwareDistributionExeName, ScheduleExe.SoftwareDistributionExeName);
            if (configId > 0)
            {
                return configId;
            }
            TASK_CFG_DATA configData = new TASK_CFG_DATA();
            configData.cfgid = 0;
            configData.exeid = CyviVia.ManagementSuite.SoftwareDistribution.Data.ScheduleExe.SoftwareDistributionExeId(_taskTable.ConnectionString);
            configData.sParams = null;
            configData.szCfgName = ScheduleExe.SoftwareDistributionExeName;
            return _taskTable.AddTaskConfiguration(configData);
        }

        protected int SoftwareDistributionTaskConfigId
        {
            get { return CreateSoftwareDistributionTaskConfig(); }
        }

        /// <summary>
        /// All checks run before base.SetTaskData, so an invalid task throws without touching the
        /// stored data. IsValid requires both a package and a delivery method, which the OS and
        /// delay checks that follow dereference.
        /// </summary>
        protected override void SetTaskData()
        {
            if (!IsValid())
            {
                throw new InvalidSoftwareDistributionTask();
            }
            ValidatePackageOSTypes();
            ValidateDeliveryMethodCompatibility();
            base.SetTaskData();
            _eTask.deliveryMethod = this.DeliveryMethod._eDeliveryMethod;
            _eTask.package = this.Package._PackageData;
            _eTask.userGroupId = UserGroupId;
            _eTask.cfgid = SoftwareDistributionTaskConfigId;
        }

        /// <summary>
        /// The main package's type decides which platform flag the pre and post packages must
        /// carry; any type other than Macintosh or Linux demands the Windows flag. For example, a
        /// Linux main package with a pre-task package lacking LinuxPackage throws
        /// InvalidPrePostPackageOS. A missing pre or post package always passes.
        /// </summary>
        protected void ValidatePackageOSTypes()
        {
            switch (this.Package.Type)
            {
                case TYPES.MACINTOSH:
                    if ((PreTaskPackage != null && !PreTaskPackage.MacintoshPackage) || (PostTaskPackage != null && !PostTaskPackage.MacintoshPackage))
                    {
                        throw new InvalidPrePostPackageOS();
                    }
                    break;
                case TYPES.LINUX:
                    if ((PreTaskPackage != null && !PreTaskPackage.LinuxPackage) || (PostTaskPackage != null && !PostTaskPackage.LinuxPackage))
                    {
                        throw new InvalidPrePostPackageOS();
                    }
                    break;
                default:
                    if ((PreTaskPackage != null && !PreTaskPackage.WindowsPackage) || (PostTaskPackage != null && !PostTaskPackage.WindowsPackage))
                    {
                        throw new InvalidPrePostPackageOS();
                    }
                    break;
            }
        }

        /// <summary>
        /// A delivery method that lets the user delay, or that waits until login, is rejected as
        /// soon as a pre or post package is present.
        /// </summary>
        protected void ValidateDeliveryMethodCompatibility()
        {
            if (this.DeliveryMethod.AllowUserDelay || this.DeliveryMethod.DelayUntilLogin)
            {
                if (PreTaskPackage != null || PostTaskPackage != null)
                {
                    throw new InvalidDelayOptionForMultiplePackages();
                }
            }
        }

        /// <summary>
        /// With no package, every content row of this type is removed. Otherwise the package is set
        /// with order 0, and content rows of the same type for any other package id are purged,
        /// leaving only this package for the type.
        /// </summary>
        protected void UpdateTaskContent(TaskContentTable content, Package package, string type)
        {
            int taskId = ((CyviVia.ManagementSuite.Data.Exportable)_eTask).ID;
            if (package == null)
            {
                content.RemoveTaskContent(taskId, type);
                return;
            }
            content.SetTaskContent(taskId, type, package.Id, 0);
            content.PurgeTaskContent(taskId, type, new int[] { package.Id });
        }

        /// <summary>
        /// Runs after the task itself is committed rather than in SetTaskData, because the content
        /// rows are keyed by the task's ID.
        /// </summary>
        protected override void PostCommit()
        {
            TaskContentTable content = new TaskContentTable(_taskTable.ConnectionString);
            UpdateTaskContent(content, PreTaskPackage, preTaskPackageType);
            UpdateTaskContent(content, PostTaskPackage, postTaskPackageType);
        }

        private bool IsValid()
        {
            return deliveryMethod != null && package != null;
        }

        /// <summary>
        /// Only pull and push-and-pull delivery methods qualify. Any directory user, group or
        /// machine target makes the task pullable; otherwise at least one machine must be in one of
        /// the listed statuses.
        /// </summary>
        public virtual bool CanTaskBePulled()
        {
            switch (this.DeliveryMethod.Type)
            {
                case DELIVERY_METHODS.PUSH_AND_PULL:
                case DELIVERY_METHODS.PULL:
                    break;
                default:
                    return false;
            }

            if (_taskTable.GetLdapObjectsInTaskCount(Id) != 0)
            {
                return true;
            }

            MACSTATUS[] pullableStatuses = new MACSTATUS[]
            {
                MACSTATUS.PENDING,
                MACSTATUS.DOWNLOADING,
                MACSTATUS.HANDLED,
                MACSTATUS.WAITING,
                MACSTATUS.BUSY,
                MACSTATUS.OFF,
                MACSTATUS.UNKNOWN,
                MACSTATUS.ACTIVE,
                MACSTATUS.CANCELLED,
                MACSTATUS.DELAYED_BY_USER
            };
            return _taskTable.GetMachineCountByStatus(Id, pullableStatuses) != 0;
        }

        public void MakeTaskAvailableForPull(CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines commands)
        {
            MakeTaskAvailableForPull(_taskTable.ConnectionString, Id, commands);
        }

        /// <summary>
        /// Every version that lacks a command line first gets an empty one, so the committed set
        /// covers all versions. The scheduler is told about the task only after the command lines
        /// are stored.
        /// </summary>
        public static void MakeTaskAvailableForPull(string connStr, int taskId, CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines commands)
        {
            FillInMissingCommandLines(ref commands);
            CyviVia.ManagementSuite.SoftwareDistribution.Data.ApmCommandLines commandLines = new CyviVia.ManagementSuite.SoftwareDistribution.Data.ApmCommandLines();
            commandLines.CommitCmdLines(connStr, taskId, commands);
            GlobalScheduler.GlobalSchedulerServerApi schedulerApi = new GlobalScheduler.GlobalSchedulerServerApi();
            schedulerApi.UpdateAllWorkingMachines(connStr, taskId, 0, 1001);
        }

        private static void FillInMissingCommandLines(ref CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines commands)
        {
            foreach (CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions version in Enum.GetValues(typeof(CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions)))
            {
                if (!commands.Contains(version))
                {
                    commands[version] = "";
                }
            }
        }

        /// <summary>
        /// Packages are listed as pre-task package, main package, post-task package. The main
        /// package is always added, even when it is unset.
        /// </summary>
        public ArrayList BuildPackagesList()
        {
            ArrayList packages = new ArrayList();
            if (PreTaskPackage != null)
            {
                packages.Add(PreTaskPackage);
            }
            packages.Add(this.Package);
            if (PostTaskPackage != null)
            {
                packages.Add(PostTaskPackage);
            }
            return packages;
        }
    }
}
