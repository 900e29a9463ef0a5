/*
 * Forms the top node for public tasks: it wraps the root task group of owner 1 and applies the
 * public-only display filter. Creating tasks or subfolders here needs the public create/manage
 * right, and new subfolders are custom group nodes. Paste follows the same drag-drop path as a
 * drop.
 */
using System;
using System.Text;
using System.Windows.Forms;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;

using Global=CyviVia.ManagementSuite.WinConsole.Global;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
    public class PublicTasksGroup : FilteredTasksGroup
    {
        /// <summary>
        /// Gets the root group of task-user groups for owner 1, the owner that custom group nodes
        /// treat as public.
        /// </summary>
        private static ERootTasksGroup CreateFakePublicTasksRootGroup()
        {
            var root = (ERootTasksGroup)ECustomGroup.GetRoot(GroupMemberType.TaskUser, 1);
            return root;
        }

        public PublicTasksGroup()
            : base(CreateFakePublicTasksRootGroup(), (int)DisplayFilter.public_only)
        {
        }

        /// <summary>
        /// Returns the logged-in console user's ID, not the group owner's, unlike custom group
        /// nodes.
        /// </summary>
        override public int ConsoleUserIdn
        {
            get
            {
                return Global.MainForm.User.ID;
            }
        }

        override public GroupMemberType GroupType
        {
            get { return GroupMemberType.PublicTasksGroup; }
        }

        public override Type BaseType
        {
            get
            {
                return typeof(PublicTasksGroup);
            }
        }

        public override bool CanAcceptPaste
        {
            get { return GetDragDropEffects(null, CutCopyNodes) != DragDropEffects.None; }
        }

        override protected bool CanItemPaste
        {
            get
            {
                return true;
            }
        }

        public override bool HasRight
        {
            get
            {
                return Global.MainForm.NTUser.CheckRights(DALSALORRights.SoftwareTasksPublicCreateManage, default(DALSALORRights));
            }
        }

        override protected void ItemPaste(bool cutting, TreeListNodeCollection nodes)
        {
            DragDrop(null, nodes);
        }

        /// <summary>
        /// Both menu items are always listed but are enabled only with the public right, and new
        /// tasks are also blocked in patch-only mode.
        /// </summary>
        override protected void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            if (RightsHelper.CanCreateSWDTask())
            {
                menu.Add("@" + L10n.GetString("ToolTip.NewSoftwareDistributionTask") + "...", new EventHandler(this.HandleCreateNewTask), false, this.HasRight && !Global.PatchOnly);
            }
            menu.Add("@" + L10n.GetString("ToolTip.AddNewGroup") + "...", new EventHandler(this.HandleCreateNewGroup), false, this.HasRight);

            base.OnShowContextMenu(menu);
        }

        /// <summary>
        /// The new subfolder gets a unique name and opens for editing straight away, so its first
        /// rename goes through the custom group node's rename checks.
        /// </summary>
        private void HandleCreateNewGroup(object sender, EventArgs e)
        {
            var eGroup = (ETaskUserGroup)_eGroup.NewGroup(GetUniqueGroupName());
            CustomGroupsGroup newNode = new CustomGroupsGroup(eGroup);
            this.Nodes.Add(newNode);
            this.TreeView.SelectedNode = newNode;
            newNode.BeginEdit();
        }
    }
}
