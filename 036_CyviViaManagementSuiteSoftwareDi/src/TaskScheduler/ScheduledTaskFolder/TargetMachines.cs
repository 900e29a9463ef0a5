/*
 * Shows a scheduled task's targets in a read-only tree and edits only the task's wake-up flag.
 * OnLoad sets the text and icons of the five category roots and loads the check box from the Task.
 * It then attaches the shared image list and fills each category from the Task's target and query
 * lists. The Task is reached through the panel manager, so the panel must be hosted by a
 * ScheduledTaskPanelManager before OnLoad runs. OnOk writes the check box back to
 * Task.WakeupMachines and saves nothing from the tree.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
	/// Summary description for TargetMachines.
	/// </summary>
	public class TargetMachines : PanelObject
	{
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.CheckBox wakeupMachinesCheckBox;
		private System.Windows.Forms.Label labelTargetedItems;
		private System.Windows.Forms.TreeView treeViewTargetedItems;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The five category roots are created with the panel and kept for its lifetime;
		/// FillTargetedItemsTree adds them to the tree and puts each target under the matching
		/// root.
		/// </summary>
		TargetTypeTreeNode treeNodeTargetedDevices = new TargetTypeTreeNode();
		TargetTypeTreeNode treeNodeTargetedLDAPObjects = new TargetTypeTreeNode();
		TargetTypeTreeNode treeNodeTargetedQueries = new TargetTypeTreeNode();
		TargetTypeTreeNode treeNodeTargetedLDAPQueries = new TargetTypeTreeNode();
		TargetTypeTreeNode treeNodeTargetedDeviceGroups = new TargetTypeTreeNode();

		public TargetMachines()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TargetMachines));
			this.helpLabel = new System.Windows.Forms.Label();
			this.wakeupMachinesCheckBox = new System.Windows.Forms.CheckBox();
			this.treeViewTargetedItems = new System.Windows.Forms.TreeView();
			this.labelTargetedItems = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// helpLabel
			// 
			this.helpLabel.AccessibleDescription = resources.GetString("helpLabel.AccessibleDescription");
			this.helpLabel.AccessibleName = resources.GetString("helpLabel.AccessibleName");
			this.helpLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("helpLabel.Anchor")));
			this.helpLabel.AutoSize = ((bool)(resources.GetObject("helpLabel.AutoSize")));
			this.helpLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("helpLabel.Dock")));
			this.helpLabel.Enabled = ((bool)(resources.GetObject("helpLabel.Enabled")));
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpLabel.Font = ((System.Drawing.Font)(resources.GetObject("helpLabel.Font")));
			this.helpLabel.Image = ((System.Drawing.Image)(resources.GetObject("helpLabel.Image")));
			this.helpLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.ImageAlign")));
			this.helpLabel.ImageIndex = ((int)(resources.GetObject("helpLabel.ImageIndex")));
			this.helpLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("helpLabel.ImeMode")));
			this.helpLabel.Location = ((System.Drawing.Point)(resources.GetObject("helpLabel.Location")));
			this.helpLabel.Name = "helpLabel";
			this.helpLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("helpLabel.RightToLeft")));
			this.helpLabel.Size = ((System.Drawing.Size)(resources.GetObject("helpLabel.Size")));
			this.helpLabel.TabIndex = ((int)(resources.GetObject("helpLabel.TabIndex")));
			this.helpLabel.Text = resources.GetString("helpLabel.Text");
			this.helpLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.TextAlign")));
			this.helpLabel.Visible = ((bool)(resources.GetObject("helpLabel.Visible")));
			// 
			// wakeupMachinesCheckBox
			// 
			this.wakeupMachinesCheckBox.AccessibleDescription = resources.GetString("wakeupMachinesCheckBox.AccessibleDescription");
			this.wakeupMachinesCheckBox.AccessibleName = resources.GetString("wakeupMachinesCheckBox.AccessibleName");
			this.wakeupMachinesCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("wakeupMachinesCheckBox.Anchor")));
			this.wakeupMachinesCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("wakeupMachinesCheckBox.Appearance")));
			this.wakeupMachinesCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("wakeupMachinesCheckBox.BackgroundImage")));
			this.wakeupMachinesCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wakeupMachinesCheckBox.CheckAlign")));
			this.wakeupMachinesCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("wakeupMachinesCheckBox.Dock")));
			this.wakeupMachinesCheckBox.Enabled = ((bool)(resources.GetObject("wakeupMachinesCheckBox.Enabled")));
			this.wakeupMachinesCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("wakeupMachinesCheckBox.FlatStyle")));
			this.wakeupMachinesCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("wakeupMachinesCheckBox.Font")));
			this.wakeupMachinesCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("wakeupMachinesCheckBox.Image")));
			this.wakeupMachinesCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wakeupMachinesCheckBox.ImageAlign")));
			this.wakeupMachinesCheckBox.ImageIndex = ((int)(resources.GetObject("wakeupMachinesCheckBox.ImageIndex")));
			this.wakeupMachinesCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("wakeupMachinesCheckBox.ImeMode")));
			this.wakeupMachinesCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("wakeupMachinesCheckBox.Location")));
			this.wakeupMachinesCheckBox.Name = "wakeupMachinesCheckBox";
			this.wakeupMachinesCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("wakeupMachinesCheckBox.RightToLeft")));
			this.wakeupMachinesCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("wakeupMachinesCheckBox.Size")));
			this.wakeupMachinesCheckBox.TabIndex = ((int)(resources.GetObject("wakeupMachinesCheckBox.TabIndex")));
			this.wakeupMachinesCheckBox.Text = resources.GetString("wakeupMachinesCheckBox.Text");
			this.wakeupMachinesCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("wakeupMachinesCheckBox.TextAlign")));
			this.wakeupMachinesCheckBox.Visible = ((bool)(resources.GetObject("wakeupMachinesCheckBox.Visible")));
			// 
			// treeViewTargetedItems
			// 
			this.treeViewTargetedItems.AccessibleDescription = resources.GetString("treeViewTargetedItems.AccessibleDescription");
			this.treeViewTargetedItems.AccessibleName = resources.GetString("treeViewTargetedItems.AccessibleName");
			this.treeViewTargetedItems.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("treeViewTargetedItems.Anchor")));
			this.treeViewTargetedItems.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("treeViewTargetedItems.BackgroundImage")));
			this.treeViewTargetedItems.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("treeViewTargetedItems.Dock")));
			this.treeViewTargetedItems.Enabled = ((bool)(resources.GetObject("treeViewTargetedItems.Enabled")));
			this.treeViewTargetedItems.Font = ((System.Drawing.Font)(resources.GetObject("treeViewTargetedItems.Font")));
			this.treeViewTargetedItems.FullRowSelect = true;
			this.treeViewTargetedItems.HideSelection = false;
			this.treeViewTargetedItems.ImageIndex = ((int)(resources.GetObject("treeViewTargetedItems.ImageIndex")));
			this.treeViewTargetedItems.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("treeViewTargetedItems.ImeMode")));
			this.treeViewTargetedItems.Indent = ((int)(resources.GetObject("treeViewTargetedItems.Indent")));
			this.treeViewTargetedItems.ItemHeight = ((int)(resources.GetObject("treeViewTargetedItems.ItemHeight")));
			this.treeViewTargetedItems.Location = ((System.Drawing.Point)(resources.GetObject("treeViewTargetedItems.Location")));
			this.treeViewTargetedItems.Name = "treeViewTargetedItems";
			this.treeViewTargetedItems.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("treeViewTargetedItems.RightToLeft")));
			this.treeViewTargetedItems.SelectedImageIndex = ((int)(resources.GetObject("treeViewTargetedItems.SelectedImageIndex")));
			this.treeViewTargetedItems.Size = ((System.Drawing.Size)(resources.GetObject("treeViewTargetedItems.Size")));
			this.treeViewTargetedItems.TabIndex = ((int)(resources.GetObject("treeViewTargetedItems.TabIndex")));
			this.treeViewTargetedItems.Text = resources.GetString("treeViewTargetedItems.Text");
			this.treeViewTargetedItems.Visible = ((bool)(resources.GetObject("treeViewTargetedItems.Visible")));
			// 
			// labelTargetedItems
			// 
			this.labelTargetedItems.AccessibleDescription = resources.GetString("labelTargetedItems.AccessibleDescription");
			this.labelTargetedItems.AccessibleName = resources.GetString("labelTargetedItems.AccessibleName");
			this.labelTargetedItems.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelTargetedItems.Anchor")));
			this.labelTargetedItems.AutoSize = ((bool)(resources.GetObject("labelTargetedItems.AutoSize")));
			this.labelTargetedItems.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelTargetedItems.Dock")));
			this.labelTargetedItems.Enabled = ((bool)(resources.GetObject("labelTargetedItems.Enabled")));
			this.labelTargetedItems.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.labelTargetedItems.Font = ((System.Drawing.Font)(resources.GetObject("labelTargetedItems.Font")));
			this.labelTargetedItems.Image = ((System.Drawing.Image)(resources.GetObject("labelTargetedItems.Image")));
			this.labelTargetedItems.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelTargetedItems.ImageAlign")));
			this.labelTargetedItems.ImageIndex = ((int)(resources.GetObject("labelTargetedItems.ImageIndex")));
			this.labelTargetedItems.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelTargetedItems.ImeMode")));
			this.labelTargetedItems.Location = ((System.Drawing.Point)(resources.GetObject("labelTargetedItems.Location")));
			this.labelTargetedItems.Name = "labelTargetedItems";
			this.labelTargetedItems.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelTargetedItems.RightToLeft")));
			this.labelTargetedItems.Size = ((System.Drawing.Size)(resources.GetObject("labelTargetedItems.Size")));
			this.labelTargetedItems.TabIndex = ((int)(resources.GetObject("labelTargetedItems.TabIndex")));
			this.labelTargetedItems.Text = resources.GetString("labelTargetedItems.Text");
			this.labelTargetedItems.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelTargetedItems.TextAlign")));
			this.labelTargetedItems.Visible = ((bool)(resources.GetObject("labelTargetedItems.Visible")));
			// 
			// TargetMachines
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.labelTargetedItems);
			this.Controls.Add(this.treeViewTargetedItems);
			this.Controls.Add(this.wakeupMachinesCheckBox);
			this.Controls.Add(this.helpLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "TargetMachines";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Order matters here: the roots get their text and icons before FillTargetedItemsTree adds
		/// them, and the check box is loaded from the Task before the user can change it. Returning
		/// true keeps the page in use.
		/// </summary>
		public override bool OnLoad()
		{
			LocalizeComponent();
			InitWakeupMachines();
			InitTargetedItems();
			return true;
		}


		public ScheduledTaskPanelManager ScheduledTaskPanelManager
		{
			get
			{ return PanelManager as ScheduledTaskPanelManager; }
		}

		/// <summary>
		/// PanelManager is cast on every read, so if the host is not a ScheduledTaskPanelManager
		/// the cast gives null and the member access throws.
		/// </summary>
		public CyviVia.ManagementSuite.SoftwareDistribution.Business.Task Task
		{
			get
			{ return (PanelManager as ScheduledTaskPanelManager).Task; }
		}
		
		protected void InitWakeupMachines()
		{
			// OnOk writes this same flag back, so the check box round-trips the task's value
			// unchanged unless the user toggles it.
			wakeupMachinesCheckBox.Checked = Task.WakeupMachines;
		}

		protected void LocalizeComponent()
		{
			// The help text is still assigned even though the label is hidden.
			helpLabel.Hide ();
			helpLabel.Text = L10n.GetString("TargetPane.HelpText");
			wakeupMachinesCheckBox.Text = L10n.GetString("CheckBox.WakeUpComputers");
			labelTargetedItems.Text = L10n.GetString("Label.TargetedItems");
			
			// Each root uses the same image for the normal and selected states; the numbers are
			// indexes into TaskSchedulerForm.TargetImageList, which InitializeTargetedItemsTree
			// attaches.
			treeNodeTargetedDevices.ImageIndex = treeNodeTargetedDevices.SelectedImageIndex = 12;
			treeNodeTargetedDevices.Text = L10n.GetString(true, "Header.TargetedMachines");
			treeNodeTargetedDeviceGroups.ImageIndex = treeNodeTargetedDeviceGroups.SelectedImageIndex = 24;
			treeNodeTargetedDeviceGroups.Text = L10n.GetString(true, "Header.TargetedDeviceGroups");
			treeNodeTargetedLDAPObjects.ImageIndex = treeNodeTargetedLDAPObjects.SelectedImageIndex = 21;
			treeNodeTargetedLDAPObjects.Text = L10n.GetString(true, "Header.TargetedLDAPObjects");
			treeNodeTargetedLDAPQueries.ImageIndex = treeNodeTargetedLDAPQueries.SelectedImageIndex = 22;
			treeNodeTargetedLDAPQueries.Text = L10n.GetString(true, "Header.TargetedLDAPQueries");
			treeNodeTargetedQueries.ImageIndex = treeNodeTargetedQueries.SelectedImageIndex = 23;
			treeNodeTargetedQueries.Text = L10n.GetString(true, "Header.TargetedQueries");
		}

		private void InitTargetedItems()
		{
			//initialize the Targeted Items treeview
			InitializeTargetedItemsTree();
			//populate the treeview
			FillTargetedItemsTree();
		}

		public override bool OnOk()
		{
			// Only the wake-up flag is saved; the targets tree is display only, so pressing OK
			// never changes what the task targets.
			Task.WakeupMachines = wakeupMachinesCheckBox.Checked;
			return true;
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.IDH_ScheduledTasks_TargetFolder_Panel;
			}
		}

		//we return the name of the Nodes as it should be displayed on the scheduler
		public override string TreeNodeName
		{
			get
			{
				return L10n.GetString("Title.TargetMachines");
			}
		}

		private void InitializeTargetedItemsTree()
		{
			// Both the root indexes set in LocalizeComponent and each target's own ImageIndex are
			// resolved against this one shared list.
			treeViewTargetedItems.ImageList = TaskSchedulerForm.TargetImageList;
		}

		private void FillTargetedItemsTree()
		{
			TreeNode treeNode = null;
			// The roots are always added in this fixed order, so all five categories appear even
			// when one has no targets.
			treeViewTargetedItems.Nodes.Add(treeNodeTargetedDevices);
			treeViewTargetedItems.Nodes.Add(treeNodeTargetedLDAPObjects);
			treeViewTargetedItems.Nodes.Add(treeNodeTargetedQueries);
			treeViewTargetedItems.Nodes.Add(treeNodeTargetedLDAPQueries);
			treeViewTargetedItems.Nodes.Add(treeNodeTargetedDeviceGroups);


			Target[] targets = null;
			TaskQuery[] queries = null;

			/*** Single Targeted Machines ***/
			targets = Task.GetSingleTargetMachines();
			// A null array leaves the devices root empty and collapsed, while an empty array still
			// expands it.
			if (targets != null)
			{
				foreach(Target target in targets)
				{
					// Devices are labelled with Name and directory objects below with ObjectName;
					// the Target is stored in Tag so that IsChild can compare Ids.
					treeNode = new TreeNode(target.Name, target.ImageIndex, target.ImageIndex);
					treeNode.Tag = target;
					// A target whose Id is already under this root is skipped, so a device listed
					// twice appears once and the first entry is kept.
					if (!treeNodeTargetedDevices.IsChild(treeNode))
						treeNodeTargetedDevices.Nodes.Add(treeNode);
				}
				treeNodeTargetedDevices.Expand();
			}
				
			/*** Targeted LDAP objects ***/
			targets = Task.GetLdapSingleTargetMachines();
			if (targets != null)
			{
				foreach(Target target in targets)
				{
					treeNode = new TreeNode(target.ObjectName, target.ImageIndex, target.ImageIndex);
					treeNode.Tag = target;
					if (!treeNodeTargetedLDAPObjects.IsChild(treeNode))
						treeNodeTargetedLDAPObjects.Nodes.Add(treeNode);
				}
				treeNodeTargetedLDAPObjects.Expand();
			}

			/*** Targeted Queries ***/
			TaskQuery[] allQueries = Task.TargetedQueries();
			// All three query sections filter the one allQueries array, each through its own Task
			// method, so the task's queries are fetched once.
			queries = Task.TargetedDbQueries(allQueries);
			foreach(TaskQuery query in queries)
			{
				// Each query gets its own MACHINE_DATA carrying only the task Id. The wrapper is
				// built from the global connection string, the current user's ID, that data,
				// false, and the query's Id and Name.
				MACHINE_DATA mdata = new MACHINE_DATA();
				mdata.taskid = Task.Id;
				TargetQuery targetQuery = new TargetQuery(Global.ConnectionString, Global.MainForm.User.ID, mdata, false, query.Id, query.Name);
				treeNode = new TreeNode(targetQuery.QueryName, targetQuery.ImageIndex, targetQuery.ImageIndex);
				treeNode.Tag = targetQuery;
				if (!treeNodeTargetedQueries.IsChild(treeNode))
					treeNodeTargetedQueries.Nodes.Add(treeNode);

			}
			// Unlike the two single-target sections, the query roots are expanded even when no
			// query was added.
			treeNodeTargetedQueries.Expand();

			/*** Targeted LDAP Queries ***/
			queries = Task.TargetedLdapQueries(allQueries);
			foreach(TaskQuery query in queries)
			{
				MACHINE_DATA mdata = new MACHINE_DATA();
				mdata.taskid = Task.Id;
				// Same pattern as the database queries, but each query is wrapped in a
				// TargetLdapQuery.
				TargetLdapQuery targetQuery = new TargetLdapQuery(Global.ConnectionString, Global.MainForm.User.ID, mdata, false, query.Id, query.Name);
				treeNode = new TreeNode(targetQuery.QueryName, targetQuery.ImageIndex, targetQuery.ImageIndex);
				treeNode.Tag = targetQuery;
				if (!treeNodeTargetedLDAPQueries.IsChild(treeNode))
					treeNodeTargetedLDAPQueries.Nodes.Add(treeNode);

			}
			treeNodeTargetedLDAPQueries.Expand();

			/*** Targeted Device Groups ***/
			queries = Task.TargetedDeviceGroups(allQueries);
			foreach(TaskQuery query in queries)
			{
				MACHINE_DATA mdata = new MACHINE_DATA();
				mdata.taskid = Task.Id;
				// Device groups reuse the query pattern; here the variable targetQuery holds a
				// TargetDeviceGroup.
				TargetDeviceGroup targetQuery = new TargetDeviceGroup(Global.ConnectionString, Global.MainForm.User.ID, mdata, false, query.Id, query.Name);
				treeNode = new TreeNode(targetQuery.QueryName, targetQuery.ImageIndex, targetQuery.ImageIndex);
				treeNode.Tag = targetQuery;
				if (!treeNodeTargetedDeviceGroups.IsChild(treeNode))
					treeNodeTargetedDeviceGroups.Nodes.Add(treeNode);

			}
			treeNodeTargetedDeviceGroups.Expand();

		}

	}

	//return true if the Target is already there
	class TargetTypeTreeNode: TreeNode
	{
		/// <summary>
		/// Scans the direct children one by one and compares the Id of each Tag, read as a Target,
		/// with the candidate's; a null candidate gives false. Every Tag under these roots must
		/// therefore be readable as a Target. Example: with child Ids 3 and 7, a candidate with Id
		/// 7 returns true at the second node.
		/// </summary>
		public bool IsChild(TreeNode child)
		{
			bool isChild = false;
			if (child != null)
			{
				foreach(TreeNode node in this.Nodes)
				{
					if (((Target)node.Tag).Id == ((Target)child.Tag).Id)
					{
						isChild = true;
						break;
					}
				}
			}
			return isChild;
		}
	}
}
