/*
 * Shows the caller's groups as checkable children under a single "All Groups" root in a tree that
 * always stays expanded, and on OK copies the checked nodes into chkgrouplist. The constructor
 * filters grouplist in place, removing entries tagged UNMANAGEDID or FINDRESULTSID, so the
 * caller's own list gets shorter too. Checking the root checks every child, and a child cannot be
 * unchecked while the root is checked; the select-all and clear-all buttons set the root and the
 * children together. Enter collects the selection just as OK does, and F1 or the help button opens
 * the dialog's help topic.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace _DiscDll
{
	/// <summary>
	/// Users may select device groups in this dialog.
	/// </summary>
	public class GroupList : System.Windows.Forms.Form {
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.ComponentModel.Container components;

		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button4;
		/// <summary>
		/// The caller's list of TreeNode items; the constructor stores the same instance, so the
		/// removals in AddItems change the caller's list.
		/// </summary>
		public System.Collections.ArrayList grouplist;
		/// <summary>
		/// GetItems appends to this list on every call and never clears it first.
		/// </summary>
		public ArrayList chkgrouplist = new ArrayList();
		
		//hard-coded response from DB for find results 
		private string strFINDRESULTS	= Resources.GetString("strFINDRESULTS");
		/// <summary>
		/// Node tags are compared with these values: groups tagged UNMANAGEDID or FINDRESULTSID are
		/// filtered out, and TREEROOTNODE marks the All Groups root.
		/// </summary>
		private string UNMANAGEDID		= "000";
		private string FINDRESULTSID	= "000007";
		private string TREEROOTNODE		= "1000";

		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label1;
		private UDDTreeview treeView1;
		private System.Windows.Forms.TreeNode rootnode;

		private HelpIDs helpid_grouplistForm = (HelpIDs)6102;

		public GroupList(System.Collections.ArrayList grplist) {
			
			grouplist = grplist;				
			InitializeComponent();	

			//Go and get All Groups tree node text
			treeView1.Nodes.Add(new TreeNode(Resources.GetString("TreeNode.AllGroups.Text")));
			// rootnode is cached only after the All Groups node exists, because GetRootNode
			// returns null on an empty tree; the AfterCheck handler reads this cached node.
			rootnode = GetRootNode();			
			
			AddItems();
			treeView1.ItemHeight = treeView1.Font.Height + 6;
		}

		private int AddItems() {
		
			TreeNode	roottnode = GetRootNode();
			roottnode.Tag = this.TREEROOTNODE; 

			for (int i = 0; i < grouplist.Count; i++)
			{
				TreeNode node = (TreeNode)grouplist[i];

                if ((FINDRESULTSID != (string)node.Tag) && (UNMANAGEDID != (string)node.Tag))
				{
					// A new node carrying only the tag and text is added, and the source node from
					// grouplist is not reused.
					TreeNode	tnode  = new TreeNode();
					tnode.Tag  = node.Tag;
					tnode.Text = node.Text;
					roottnode.Nodes.Add(tnode);
				}	
				else 
				{
					// Removing an entry shifts the later ones down by one, so i steps back to look
					// at the same index again; for example, after index 2 of 5 is removed, the old
					// index 3 is checked next.
					grouplist.RemoveAt(i);
					i--;
				}
			}
			
			treeView1.ExpandAll();
			
			return grouplist.Count;
		}

		private void UnCheckAllChildNode(bool bCheck)
		{
			TreeNode        tnode  = GetRootNode();

			// The root is set before its children, so its AfterCheck fires first; when bCheck is
			// true that handler calls back in here and checks the children itself.
			if(tnode.Checked != bCheck) 
				tnode.Checked = bCheck;

			int tnodecount = tnode.Nodes.Count;

			for (int i=0; i<tnodecount; i++)
			{
				// Comparing first means only nodes that actually change raise AfterCheck, which
				// stops the nested call above from repeating work.
				if(tnode.Nodes[i].Checked != bCheck) 
					tnode.Nodes[i].Checked = bCheck;
			} 
		}

		private int GetItems()  
		{
			TreeNode	tnode  = 	GetRootNode();
			int tnodecount     = 	tnode.Nodes.Count;

			// A checked root is added along with every checked child, so picking All Groups yields
			// the root plus all its children; the count returned also includes items left from
			// earlier calls.
			if(tnode.Checked == true)  
				chkgrouplist.Add(tnode);

			for (int i=0; i<tnodecount; i++)
			{
				bool bcheck   = tnode.Nodes[i].Checked;
					
				if(bcheck == true) 
					chkgrouplist.Add(tnode.Nodes[i]);
			} 
			return chkgrouplist.Count;
		}

		// <summary>
		// Clean up any resources being used.
		// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		// <summary>
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(GroupList));
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.label17 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.treeView1 = new _DiscDll.UDDTreeview();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			resources.ApplyResources(this.button4, "button4");
			this.button4.Name = "button4";
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button5
			// 
			resources.ApplyResources(this.button5, "button5");
			this.button5.Name = "button5";
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// label17
			// 
			this.label17.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// treeView1
			// 
			this.treeView1.CheckBoxes = true;
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.ItemHeight = 18;
			this.treeView1.Name = "treeView1";
			this.treeView1.ShowLines = false;
			this.treeView1.ShowPlusMinus = false;
			this.treeView1.ShowRootLines = false;
			this.treeView1.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCheck);
			this.treeView1.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeCollapse);
			// 
			// GroupList
			// 
			this.AcceptButton = this.button1;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.button2;
			this.Controls.Add(this.treeView1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.button5);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "GroupList";
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.GroupList_HelpRequested);
			this.KeyDown += new KeyEventHandler(GroupList_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion

		
		private void button1_Click(object sender, System.EventArgs e) {					
		    GetItems();				
		}
	
		private void button3_Click(object sender, System.EventArgs e) {	
			UnCheckAllChildNode(true);
		}

		private void button4_Click(object sender, System.EventArgs e) {	
			UnCheckAllChildNode(false);
		}
		
		public TreeNode GetRootNode()
		{
			// Walks up from the first top-level node until Parent is null; a top-level node has no
			// parent, so the loop ends on its first pass and returns treeView1.Nodes[0].
			int i=treeView1.Nodes.Count;

			if (i == 0)
				return null;

			TreeNode node = treeView1.Nodes[0];

			TreeNode parentnode;

			while(true)
			{
				parentnode=node.Parent;

				if (parentnode==null)
					return node;

				node=parentnode;
			}

		}

		private void treeView1_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			//check whether "All Groups" is selected			
			if ((string)e.Node.Tag == TREEROOTNODE)
			{
				// Only checking the root pushes down to the children; unchecking the root leaves
				// them as they are.
				if (e.Node.Checked)
					UnCheckAllChildNode(true);
			}
			else
			{
				if ((string)e.Node.Tag != TREEROOTNODE)
				{
					// While the root is checked, unchecking a child is undone by checking it
					// again, which raises AfterCheck once more with Checked true and then stops.
					if (rootnode.Checked == true)
					{
						if (e.Node.Checked == false)
							e.Node.Checked = true;
					}
				}
			}

		}

		private void GroupList_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs

			hlpevent)
		{
			hlpevent.Handled = true;
			_DiscMainWnd.LaunchHelp(helpid_grouplistForm);
		}

		private void button5_Click(object sender, System.EventArgs e)
		{
			_DiscMainWnd.LaunchHelp(helpid_grouplistForm);
		}

		private void GroupList_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// Enter collects the checked groups directly; this handler does not set
				// DialogResult.
				this.button1_Click(null, null);
			}
		}

		private void treeView1_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			// Cancelling every collapse keeps the tree fully expanded after the ExpandAll in
			// AddItems, which fits the hidden plus/minus buttons.
			e.Cancel = true;
		}
	}
}
