/*
 * Wraps one scheduled task record for display and access checks. It exposes the task's fields with
 * null names turned into empty strings. It picks an image index once from the task's recurrence
 * flags and status. It decides from the user's rights and the task's scheduler program whether
 * that user may open the task.
 */
using System;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.ResultCodes;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// This summary class is the one used by most snapins within the software distribution
	/// suite.
	/// 
	/// It is stored in the nodes for faster access, and for just plain ease of use in 
	/// the various snapins
	/// 
	/// In theory, only better constructors and accessors should be added to this class.
	/// </summary>
	public class TaskSummary
	{
		// the task itself
		public ETask _eTask = new ETask();
		/// <summary>
		/// 5 is the fallback index, and it stays in place for summaries built from just a name and
		/// owner.
		/// </summary>
		protected int _imageIndex = 5;

		/// <summary>
		/// The checks run in order and the first match wins. For example, a recurring task that is
		/// neither failed nor succeeded gets 18. A one-time task is tested for failed, succeeded,
		/// active, pending and pull in turn, and anything else gets 5.
		/// </summary>
		protected int GetImageIndex( bool bReoccuring, STATUS status )
		{
			if (bReoccuring)
			{
				if ( TaskStatus.IsFailed( status ) )
				{
					return 28;
				}
				if ( TaskStatus.IsSucceeded( status ) )
				{
					return 27;
				}
				return 18;
			}
			else
			{
				if ( TaskStatus.IsFailed( status ) )
				{
					return 20;
				}
				if ( TaskStatus.IsSucceeded( status ) )
				{
					return 19;
				}
				if ( TaskStatus.IsActive( status ) )
				{
					return 8;
				}
				if ( TaskStatus.IsPending( status ) )
				{
					return 10;
				}
				if ( TaskStatus.IsPull( status ) )
				{
					return 31;
				}
			}
			return 5;
		}

		public TaskSummary( ETask taskData )
		{
			_eTask = taskData;

			// A task counts as recurring when either the day flags or the week flags are non-zero.
			bool bReoccuring = (_eTask.dayFlags!=0 || 0!=_eTask.weekFlags);

			_imageIndex = GetImageIndex( bReoccuring, _eTask.taskStatus );
		}

		/// <summary>
		/// Builds a summary for a task that is not yet stored; the image index keeps its default of
		/// 5.
		/// </summary>
		public TaskSummary( string name, int consoleUserIdn )
		{
			_eTask.Name = name;
			_eTask.OwnerID = consoleUserIdn;
		}

		/// <summary>
		/// Negative task IDs are reported as 0.
		/// </summary>
		public int Id{ get { return Math.Max(0, _eTask.ID); } }
		public string Name { get { return _eTask.Name; } set{_eTask.Name = value;}}

		public System.DateTime SortDate
		{
			get{return _eTask.timeNextStart;}
		}

		public string Date
		{
			get
			{
				// DateTime.MinValue marks a task without a next start time and is shown as a
				// localized message instead.
				if ( System.DateTime.MinValue == _eTask.timeNextStart )
				{
					return L10n.GetString( "StartTime.NotSpecified" );
				}
				return _eTask.timeNextStart.ToString();
			}
		}
		public string Owner { get { return _eTask.Owner; } }
        public string ScopeUser { get { return _eTask.ScopeUser; } }
		public int OwnerId { get { return _eTask.OwnerIDAsInt; } }

		public string Status { get { return Messages.LoadTaskStatus((int)_eTask.taskStatus); } }

		public string PackageName
		{
			get 
			{
				if( _eTask.PackageName == null )
					return "";
				else
					return _eTask.PackageName; 
			}
		}
        		
		public string MethodName
		{
			get 
			{
				if( _eTask.MethodName == null)
					return "";
				else
					return _eTask.MethodName; 
			}
		}
		
		public string MethodType { get {
				if( _eTask.DeliveryMethodTypeAsString == null )
					return "";
				else
					return _eTask.DeliveryMethodTypeAsString; 
			} }

		public int ImageIndex { get { return _imageIndex; } }
		public int UserGroupId { get { return _eTask.userGroupId; } }
		public int CommonGroupId { get { return _eTask.commonGroupId; } }

		public string ScheduleExeName { get { return _eTask.taskConfig.ScheduleExe.EXE_NAME; } }

		public string LastSavedBy { get { return _eTask.LastSavedBy; } }
		public string SourceCore { get { return _eTask.SourceCore; } }

		public bool IsPublishReport()
		{
			if( ScheduleExeName == "PublishReport")
				return true;
			return false;
		}

		public bool TargetsRequired()
		{
			return SchedulerSnapin.TargetsRequired(ScheduleExeName);
		}

		/// <summary>
		/// Admins and the task's owner always get access. Otherwise the scheduler program decides
		/// which right is needed, and a program not named here gives access to everyone.
		/// </summary>
		public bool CanUserAccessTask(User user)
		{
			if ( user.HasAdminRights() )
			{
				return true;
			}
			if ( OwnerId == user.ConsoleUserIdn )
			{
				return true;
			}
			if( ScheduleExeName == ScheduleExe.CustjobExeName )
			{
				return user.HasOSDRights() || user.HasDistributionRight() || user.HasInventoryOnlyRights() || user.HasPatchRights();
			}
			else if ( ScheduleExeName == ScheduleExe.SecurityAndPatchManagerExeName )
			{
				return user.HasPatchRights() || user.HasInventoryOnlyRights();
			}
			else if ( ScheduleExeName == ScheduleExe.SoftwareDistributionExeName )
			{
				return user.HasDistributionOrDistributionConfigurationRight();
			}
			else if ( ScheduleExeName == ScheduleExe.UDDExeName )
			{
				return user.HasDeviceDiscoveryRights() || user.HasInventoryOnlyRights();
			}
			return true;
		}
	}
}
