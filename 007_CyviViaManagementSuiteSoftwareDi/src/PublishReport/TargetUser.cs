/*
 * Binds the recipient list of a publish report to one task id and passes each call to the
 * data-layer TargetUser of the same name, which runs the queries. GetTargetedUserIds turns the
 * returned rows into console user ids and never returns an empty list.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.PublishReport
{
	public class TargetUser
	{
      public TargetUser(string connectionString, int taskId)
        {
            _taskId = taskId;
            _targetUser = new CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.TargetUser(connectionString);
        }

        public DataTable GetTargetedUsers()
        {
            return _targetUser.GetTargetedUsers(_taskId);
        }

        public ArrayList GetTargetedUserIds()
        {
            ArrayList userIdns = new ArrayList();
            DataTable table = _targetUser.GetTargetedUsers(_taskId);

            foreach (DataRow row in table.Rows)
            {
                // Convert.ToInt32 throws on a DBNull ConsoleUser_Idn; it does not skip it.
                userIdns.Add(Convert.ToInt32(row["ConsoleUser_Idn"]));
            }

            // No one selected defaults to console user 1
            if (userIdns.Count == 0)
            {
                // With no rows the result is [1], so a report always has a recipient.
                userIdns.Add(1);
            }

            return userIdns;
        }

        public void Update(ArrayList users)
        {
            _targetUser.Update(users, _taskId);
        }

        public DataTable GetUsersWithEmail()
        {
            return _targetUser.GetUsersWithEmail();
        }

        #region " Member variables "
        private CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport.TargetUser _targetUser;
        private int _taskId;
		#endregion
    }
}
