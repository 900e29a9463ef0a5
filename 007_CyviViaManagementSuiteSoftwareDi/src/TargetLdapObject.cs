/*
 * Represents a directory user, group or machine that is the target of a distribution task, reading
 * its fields from the machine record it shares with TargetMachine. Its Id is the policy user id
 * rather than a machine id. Adding it to a task and removing it from one both go through the task
 * table's directory-object calls using that id.
 */
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class TargetLdapObject : TargetMachine
    {
        public TargetLdapObject(string connectionString, MACHINE_DATA machineData, bool bHasLog, int queryId, string queryName)
            : base(connectionString, machineData, bHasLog, queryId, queryName)
        {
        }

        /// <summary>
        /// Returns the localized unresolved text when the display name is null or empty; otherwise
        /// the base class supplies the name.
        /// </summary>
        public override string Name
        {
            get
            {
                if (_machineData.szDisplayName == null || _machineData.szDisplayName.Length == 0)
                {
                    return L10n.GetString("MachineName.UnResolved");
                }
                return base.Name;
            }
        }

        public override string ObjectName
        {
            get
            {
                if (_machineData.apmPolicyUserObjectName == null || _machineData.apmPolicyUserObjectName.Length == 0)
                {
                    return L10n.GetString("MachineName.UnResolved");
                }
                return _machineData.apmPolicyUserObjectName;
            }
        }

        /// <summary>
        /// Removes this object from the task recorded in its own data, not from a task chosen by
        /// the caller.
        /// </summary>
        public override void DeleteFromTask()
        {
            _taskTable.RemoveLdapObjectFromTask(_machineData.taskid, _machineData.apmPolicyUserId);
        }

        public override void AddToTask(int taskId)
        {
            _taskTable.AddLdapObjectsToTask(taskId, new int[] { Id });
        }

        public override int Id
        {
            get
            {
                return _machineData.apmPolicyUserId;
            }
        }

        public override string CustomMessage
        {
            get
            {
                if (_machineData.customMessage != null)
                {
                    return _machineData.customMessage;
                }
                return "";
            }
        }

        public bool IsMachine()
        {
            return _machineData.apmPolicyUserType == LDAP_OBJECT_TYPE.LDAP_MACHINE;
        }

        public bool IsUser()
        {
            return _machineData.apmPolicyUserType == LDAP_OBJECT_TYPE.LDAP_USER;
        }

        public bool IsGroup()
        {
            return _machineData.apmPolicyUserType == LDAP_OBJECT_TYPE.LDAP_GROUP;
        }

        public override int ImageIndex
        {
            get
            {
                return LdapImageIndex;
            }
        }

        /// <summary>
        /// Groups get image index 32; users, machines and any other type share 21.
        /// </summary>
        public virtual int LdapImageIndex
        {
            get
            {
                if (IsGroup())
                {
                    return 32;
                }
                return 21;
            }
        }

        public override Target.TargetType TypeOfTarget
        {
            get
            {
                return Target.TargetType.LdapObject;
            }
        }

        /// <summary>
        /// Passes the given task and computer ids straight to the task table; this object's own
        /// fields are not used.
        /// </summary>
        public bool MoreThanOneLdapUserResolvedTargets(int taskId, int computerId)
        {
            return _taskTable.MoreThanOneLdapUserResolvedTargets(taskId, computerId);
        }
    }
}
