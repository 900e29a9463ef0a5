/*
 * Serves as the base tree node for a task group backed by an ECustomGroup, whose name becomes the
 * node text. Its properties read the group's fields and fall back to an empty string, or 0 for
 * Revision, when _eGroup is null. Two recursive searches walk the child nodes: one finds a task
 * node by id through nested task groups, and the other finds a CustomGroupsGroup by id.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	#region Class TaskGroup
	/// <summary>
	/// Abstract task group node class
	/// </summary>
	public abstract class TaskGroup : BaseWinUIGroup
	{
		#region Variables
		internal CyviVia.ManagementSuite.Data.ECustomGroup _eGroup;
		#endregion
		#region Constructor
		/// <summary>
		/// Constructor for the TaskGroup class
		/// </summary>
		/// <param name="group">CustomGroup where the data is found</param>
		public TaskGroup(CyviVia.ManagementSuite.Data.ECustomGroup group, int imageIndex) : base(group.Name, imageIndex)
		{
			this._eGroup = group;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Expands a collapsed group before scanning Nodes and collapses it again only when nothing
		/// is found, so a successful search leaves the whole path to the task expanded. Children
		/// that are neither TaskNode nor TaskGroup are skipped.
		/// </summary>
		public TaskNode FindTaskNode(int taskId)
		{
			TaskNode retTask=null;
			bool bExpandedHere = false;
			
			if(!this.IsExpanded)
			{
				this.Expand();
				bExpandedHere = true;
			}

			foreach(CyviVia.ManagementSuite.WinConsole.TreeListNode node in this.Nodes)
			{
				if(node is TaskNode)
				{
					TaskNode task = node as TaskNode;
					if(task.TaskSummary.Id==taskId)
					{
						retTask=task;
						break;
					}
				}
				else if(node is TaskGroup)
				{
					retTask=((TaskGroup)node).FindTaskNode(taskId);
					if(retTask!=null)
					{
						break;
					}
				}
			}

			if(bExpandedHere && retTask==null)
			{
				this.Collapse();
			}

			return retTask;
		}
		#endregion
		#region Properties
		public string Owner
		{
			get
			{
				if(this._eGroup==null)
					return "";

				return this._eGroup.Owner;
			}
		}

		public virtual string LastSavedBy
		{
			get
			{
				if(this._eGroup==null)
					return "";

				return this._eGroup.LastSavedBy;
			}
		}

		public virtual string LastSavedDate
		{
			get
			{
				if(this._eGroup==null)
					return "";

				return this._eGroup.LastSavedDate.ToString();
			}
		}

		public virtual string SourceCore
		{
			get
			{
				if(this._eGroup==null)
					return "";

				return this._eGroup.SourceCore;
			}
		}

		public virtual string Name
		{
			get
			{
				if(this._eGroup == null)
					return string.Empty;

				return _eGroup.Name;
			}
		}

		public string SyncEnabledAsString
		{
			get
			{
				if(this._eGroup==null)
					return "";

				return this._eGroup.SyncEnabledAsString;
			}
		}

		public int Revision
		{
			get
			{
				if(this._eGroup==null)
					return 0;

				return this._eGroup.Revision;
			}
		}

		/// <summary>
		/// Unlike FindTaskNode, it never expands nodes and descends only through CustomGroupsGroup
		/// children, checking each one's id before searching below it. It returns null when nothing
		/// matches.
		/// </summary>
		public CustomGroupsGroup FindGroupNode(int groupId)
		{
			CustomGroupsGroup retGroup = null;

			foreach(CyviVia.ManagementSuite.WinConsole.TreeListNode node in this.Nodes)
			{
				if(node is CustomGroupsGroup)
				{
					CustomGroupsGroup group = node as CustomGroupsGroup;
					if(group.GroupIdn==groupId)
					{
						retGroup=group;
						break;
					}
					else
					{
						retGroup=group.FindGroupNode(groupId);
						if(retGroup!=null)
						{
							break;
						}
					}
				}
			}
			return retGroup;
		}
		#endregion
	}
	#endregion
}
