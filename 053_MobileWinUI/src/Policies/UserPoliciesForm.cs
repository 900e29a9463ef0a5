/*
 * Shows a dialog that browses the entries of a chosen directory server in a column tree, showing
 * each entry's policy and inherited policy, and lets the administrator assign a policy, open the
 * policy manager or edit the server list. Choosing a server in the combo box builds a new
 * ADBrowserModel from that server's address and credentials, and the tree reads its rows from that
 * model. Find Next hands the search to a BackgroundWorker and disables the other controls until
 * the worker reports back through ProgressChanged. An AutoResetEvent lets cancel and close block
 * until the running search has stopped. When a search reaches the end without a match, the dialog
 * offers to wrap around from the first node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.DirectoryServices;
using System.Threading;
using Mobile.Public;
using System.Collections;
using Mobile.WinUI.Framework;
using System.Linq;
using Aga.Controls.Tree;
using System.Drawing.Design;

namespace Mobile.WinUI.Policies
{
    public class UserPoliciesForm : Form
    {
		/// <summary>
		/// Holds one configured server in the combo box. Its ToString is both the shown text and
		/// the server address passed to ADBrowserModel.
		/// </summary>
		private class ComboBoxItem
		{
			public ComboBoxItem(CyviVia.DirectoryService.Business.DirectoryManager.LDAPServerInfo serverInfo)
			{
                ServerInfo = serverInfo;
			}
            public CyviVia.DirectoryService.Business.DirectoryManager.LDAPServerInfo ServerInfo
			{
				get;
				set;
			}
			public override string ToString()
			{
				if(ServerInfo.LDAPServer.StartsWith("LDAP://"))
				{
                    return ServerInfo.LDAPServer.Substring("LDAP://".Length);
				}
				return ServerInfo.LDAPServer;
			}
		}

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button policyMgrBtn;
        private System.Windows.Forms.Button closeBtn;
        private Aga.Controls.Tree.TreeViewAdv treeView;
        private Aga.Controls.Tree.TreeColumn nameColumn;
        private Aga.Controls.Tree.TreeColumn policyColumn;
        private Aga.Controls.Tree.TreeColumn inheritedColumn;
        private Aga.Controls.Tree.TreeColumn distinguishedNameColumn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox domainServerCB;
        private System.Windows.Forms.Button changePolicyBtn;
        private Aga.Controls.Tree.NodeControls.NodeStateIcon nodeStateIcon;
        private Aga.Controls.Tree.NodeControls.NodeTextBox nameTextBox;
        private Aga.Controls.Tree.NodeControls.NodeTextBox policyNameTextBox;
        private Aga.Controls.Tree.NodeControls.NodeTextBox inheritedTextBox;
        private Aga.Controls.Tree.NodeControls.NodeTextBox distinguishedNameTextBox;
        private System.Windows.Forms.Button manageDirBtn;
        private System.Windows.Forms.TextBox findTB;
        private System.Windows.Forms.Button findNextBtn;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button cancelFindBtn;

        /// <summary>
        /// Taken from the services object in the constructor and used only to store a changed
        /// policy.
        /// </summary>
        private Mobile.Public.IMobileWebService _webService = null;
        private IMobileServices _services = null;
        /// <summary>
        /// Runs one search at a time. The search result comes back through ReportProgress rather
        /// than RunWorkerCompleted.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Signalled by the worker as its last step. CancelFind waits on it so the UI thread knows
        /// the search has ended.
        /// </summary>
        private AutoResetEvent _findDoneEvent;

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The node controls bind through DataPropertyName to the Icon, Name, PolicyName, Inherited
        /// and DistinguishedName properties of each row. Model stays null until a server is
        /// selected.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserPoliciesForm));
            this.policyMgrBtn = new System.Windows.Forms.Button();
            this.closeBtn = new System.Windows.Forms.Button();
            this.treeView = new Aga.Controls.Tree.TreeViewAdv();
            this.nameColumn = new Aga.Controls.Tree.TreeColumn();
            this.policyColumn = new Aga.Controls.Tree.TreeColumn();
            this.inheritedColumn = new Aga.Controls.Tree.TreeColumn();
            this.distinguishedNameColumn = new Aga.Controls.Tree.TreeColumn();
            this.nodeStateIcon = new Aga.Controls.Tree.NodeControls.NodeStateIcon();
            this.nameTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.policyNameTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.inheritedTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.distinguishedNameTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.domainServerCB = new System.Windows.Forms.ComboBox();
            this.changePolicyBtn = new System.Windows.Forms.Button();
            this.manageDirBtn = new System.Windows.Forms.Button();
            this.findTB = new System.Windows.Forms.TextBox();
            this.findNextBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.cancelFindBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // policyMgrBtn
            // 
            resources.ApplyResources(this.policyMgrBtn, "policyMgrBtn");
            this.policyMgrBtn.Name = "policyMgrBtn";
            this.policyMgrBtn.UseVisualStyleBackColor = true;
            this.policyMgrBtn.Click += new System.EventHandler(this.policyMgrBtn_Click);
            // 
            // closeBtn
            // 
            resources.ApplyResources(this.closeBtn, "closeBtn");
            this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.UseVisualStyleBackColor = true;
            // 
            // treeView
            // 
            resources.ApplyResources(this.treeView, "treeView");
            this.treeView.BackColor = System.Drawing.SystemColors.Window;
            this.treeView.Columns.Add(this.nameColumn);
            this.treeView.Columns.Add(this.policyColumn);
            this.treeView.Columns.Add(this.inheritedColumn);
            this.treeView.Columns.Add(this.distinguishedNameColumn);
            this.treeView.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeView.DefaultToolTipProvider = null;
            this.treeView.DragDropMarkColor = System.Drawing.Color.Black;
            this.treeView.FullRowSelect = true;
            this.treeView.GridLineStyle = Aga.Controls.Tree.GridLineStyle.HorizontalAndVertical;
            this.treeView.LineColor = System.Drawing.SystemColors.ControlDark;
            this.treeView.LoadOnDemand = true;
            this.treeView.Model = null;
            this.treeView.Name = "treeView";
            this.treeView.NodeControls.Add(this.nodeStateIcon);
            this.treeView.NodeControls.Add(this.nameTextBox);
            this.treeView.NodeControls.Add(this.policyNameTextBox);
            this.treeView.NodeControls.Add(this.inheritedTextBox);
            this.treeView.NodeControls.Add(this.distinguishedNameTextBox);
            this.treeView.SelectedNode = null;
            this.treeView.UseColumns = true;
            this.treeView.NodeMouseClick += new System.EventHandler<Aga.Controls.Tree.TreeNodeAdvMouseEventArgs>(this.treeView_NodeMouseClick);
            this.treeView.NodeMouseDoubleClick += new System.EventHandler<Aga.Controls.Tree.TreeNodeAdvMouseEventArgs>(this.treeView_NodeMouseDoubleClick);
            this.treeView.SelectionChanged += new System.EventHandler(this.treeView_SelectionChanged);
            // 
            // nameColumn
            // 
            resources.ApplyResources(this.nameColumn, "nameColumn");
            this.nameColumn.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // policyColumn
            // 
            resources.ApplyResources(this.policyColumn, "policyColumn");
            this.policyColumn.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // inheritedColumn
            // 
            resources.ApplyResources(this.inheritedColumn, "inheritedColumn");
            this.inheritedColumn.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // distinguishedNameColumn
            // 
            resources.ApplyResources(this.distinguishedNameColumn, "distinguishedNameColumn");
            this.distinguishedNameColumn.SortOrder = System.Windows.Forms.SortOrder.None;
            // 
            // nodeStateIcon
            // 
            this.nodeStateIcon.DataPropertyName = "Icon";
            this.nodeStateIcon.LeftMargin = 1;
            this.nodeStateIcon.ParentColumn = this.nameColumn;
            this.nodeStateIcon.ScaleMode = Aga.Controls.Tree.ImageScaleMode.Clip;
            // 
            // nameTextBox
            // 
            this.nameTextBox.DataPropertyName = "Name";
            this.nameTextBox.IncrementalSearchEnabled = true;
            this.nameTextBox.LeftMargin = 3;
            this.nameTextBox.ParentColumn = this.nameColumn;
            // 
            // policyNameTextBox
            // 
            this.policyNameTextBox.DataPropertyName = "PolicyName";
            this.policyNameTextBox.IncrementalSearchEnabled = true;
            this.policyNameTextBox.LeftMargin = 3;
            this.policyNameTextBox.ParentColumn = this.policyColumn;
            // 
            // inheritedTextBox
            // 
            this.inheritedTextBox.DataPropertyName = "Inherited";
            this.inheritedTextBox.IncrementalSearchEnabled = true;
            this.inheritedTextBox.LeftMargin = 3;
            this.inheritedTextBox.ParentColumn = this.inheritedColumn;
            // 
            // distinguishedNameTextBox
            // 
            this.distinguishedNameTextBox.DataPropertyName = "DistinguishedName";
            this.distinguishedNameTextBox.IncrementalSearchEnabled = true;
            this.distinguishedNameTextBox.LeftMargin = 3;
            this.distinguishedNameTextBox.ParentColumn = this.distinguishedNameColumn;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // domainServerCB
            // 
            this.domainServerCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.domainServerCB.FormattingEnabled = true;
            resources.ApplyResources(this.domainServerCB, "domainServerCB");
            this.domainServerCB.Name = "domainServerCB";
            this.domainServerCB.SelectedIndexChanged += new System.EventHandler(this.domainServerCB_SelectedIndexChanged);
            // 
            // changePolicyBtn
            // 
            resources.ApplyResources(this.changePolicyBtn, "changePolicyBtn");
            this.changePolicyBtn.Name = "changePolicyBtn";
            this.changePolicyBtn.UseVisualStyleBackColor = true;
            this.changePolicyBtn.Click += new System.EventHandler(this.changePolicyBtn_Click);
            // 
            // manageDirBtn
            // 
            resources.ApplyResources(this.manageDirBtn, "manageDirBtn");
            this.manageDirBtn.Name = "manageDirBtn";
            this.manageDirBtn.UseVisualStyleBackColor = true;
            this.manageDirBtn.Click += new System.EventHandler(this.manageDirBtn_Click);
            // 
            // findTB
            // 
            resources.ApplyResources(this.findTB, "findTB");
            this.findTB.Name = "findTB";
            // 
            // findNextBtn
            // 
            resources.ApplyResources(this.findNextBtn, "findNextBtn");
            this.findNextBtn.Name = "findNextBtn";
            this.findNextBtn.UseVisualStyleBackColor = true;
            this.findNextBtn.Click += new System.EventHandler(this.findNextBtn_Click);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // cancelFindBtn
            // 
            resources.ApplyResources(this.cancelFindBtn, "cancelFindBtn");
            this.cancelFindBtn.Name = "cancelFindBtn";
            this.cancelFindBtn.UseVisualStyleBackColor = true;
            this.cancelFindBtn.Click += new System.EventHandler(this.cancelFindBtn_Click);
            // 
            // UserPoliciesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cancelFindBtn);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.findNextBtn);
            this.Controls.Add(this.findTB);
            this.Controls.Add(this.manageDirBtn);
            this.Controls.Add(this.changePolicyBtn);
            this.Controls.Add(this.domainServerCB);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.policyMgrBtn);
            this.MinimizeBox = false;
            this.Name = "UserPoliciesForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UserPoliciesForm_FormClosing);
            this.Load += new System.EventHandler(this.UserPoliciesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region UI management

        public UserPoliciesForm(IMobileServices services)
        {
            InitializeComponent();
            this._webService = services.GetMobileWSInstance();
            _services = services;

            // ProgressChanged is raised on the thread that started the worker, so FindNextDone can
            // update controls directly.
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += new DoWorkEventHandler(FindNextRoutine);
            _worker.ProgressChanged += new ProgressChangedEventHandler(FindNextDone);
            // Starts unsignalled. FindNextImpl resets it again before each run.
            _findDoneEvent = new AutoResetEvent(false);
        }
        #endregion

        /// <summary>
        /// Reloads the saved server list. Selecting index 0 raises SelectedIndexChanged, which
        /// builds the tree model. With no servers nothing is selected here, so no model is built.
        /// </summary>
        private void ResetDirs()
        {
            // The current selection is about to belong to a tree that gets replaced, so the button
            // waits for a new selection.
            changePolicyBtn.Enabled = false;

            domainServerCB.Items.Clear();

            CyviVia.DirectoryService.Business.DirectoryManager dirManager = new CyviVia.DirectoryService.Business.DirectoryManager();
            ArrayList servers = dirManager.LoadLDAPServers();
            foreach (CyviVia.DirectoryService.Business.DirectoryManager.LDAPServerInfo serverInfo in servers)
            {
                domainServerCB.Items.Add(new ComboBoxItem(serverInfo));
            }

            if (domainServerCB.Items.Count > 0)
            {
                domainServerCB.SelectedIndex = 0;
            }
        }

        private void UserPoliciesForm_Load(object sender, EventArgs e)
        {
            ResetDirs();

            //This is to keep windows 7 from not thinking the tree view has focus at startup.  Apparently at this point
            //the view port does not think it is large enough until I resize it somehow. So...that is what this does.
            Rectangle bounds = treeView.Bounds;
            bounds.Height += 1;
            treeView.Bounds = bounds;
            bounds.Height -= 1;
            treeView.Bounds = bounds;
        }
        /// <summary>
        /// A null nodeData opens the manager with no policy preselected. Otherwise it opens on the
        /// node's policy name.
        /// </summary>
        private void ManagePolicies(ADTreeNodeData nodeData)
        {
            PoliciesForm policyMgr = default(PoliciesForm);
            if (nodeData == null)
            {
                policyMgr = new PoliciesForm(_services);
            }
            else
            {
                policyMgr = new PoliciesForm(_services, nodeData.PolicyName);
            }
            policyMgr.ShowDialog(this);
            policyMgr.Dispose();
            // Policies may have been renamed or deleted in the dialog, so the whole model is
            // rebuilt for the current server rather than refreshed per node.
            ComboBoxItem domain = (ComboBoxItem)domainServerCB.SelectedItem;
            if (domain != null)
            {
                this.treeView.Model = new ADBrowserModel(_services, domain.ToString(), domain.ServerInfo.userName, domain.ServerInfo.password); ;
            }
        }
        private void policyMgrBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (treeView.SelectedNode == null)
                {
                    ManagePolicies(null);
                }
                else
                {
                    // The cast assumes every tree row's Tag is an ADTreeNodeData. Any failure is
                    // shown in a message box.
                    ManagePolicies((ADTreeNodeData)treeView.SelectedNode.Tag);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>
        /// Every change of server builds a fresh model with that server's stored user name and
        /// password, dropping the old tree and its selection.
        /// </summary>
        private void domainServerCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBoxItem domain = (ComboBoxItem)domainServerCB.SelectedItem;
            if (domain == null)
            {
                treeView.Model = null;
            }
            else
            {
                treeView.Model = new ADBrowserModel(_services, domain.ToString(), domain.ServerInfo.userName, domain.ServerInfo.password);
            }
            changePolicyBtn.Enabled = false;
        }

        /// <summary>
        /// Saves only when the dialog returns OK, so Cancel writes nothing. The ADEntry is built
        /// from the node's domain server, distinguished name, name and entry type.
        /// </summary>
        private void ChangePolicy(ADTreeNodeData node)
        {
            using (SelectPolicyForm assignPolicy = new SelectPolicyForm(node.PolicyName, _services))
            {
                assignPolicy.ShowDialog(this);
                if (assignPolicy.DialogResult == DialogResult.OK)
                {
                    _webService.SetADEntryPolicy(new ADEntry(node._data.DomainServer, node.DistinguishedName, node.Name, node._data.EntryType), assignPolicy.SelectedPolicy);
                    ADBrowserModel model = (ADBrowserModel)treeView.Model;
                    // Called after the server write so that the refreshed policy and inherited values
                    // come from the stored assignment.
                    model.RefreshPolicyEvaluations(node);
                }
            }
        }

        private void changePolicyBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (treeView.SelectedNode != null)
                {
                    ChangePolicy((ADTreeNodeData)treeView.SelectedNode.Tag);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void treeView_SelectionChanged(object sender, EventArgs e)
        {
            // The change button is only usable while a row is selected. Selecting a row also
            // refreshes that one node's evaluated policy.
            ADTreeNodeData node = (this.treeView.SelectedNode == null) ? null : (ADTreeNodeData)this.treeView.SelectedNode.Tag;
            changePolicyBtn.Enabled = (node != null);

            if (node != null)
            {
                ADBrowserModel model = (ADBrowserModel)treeView.Model;
                model.RefreshPolicyEvaluation(node);
            }
        }

        /// <summary>
        /// Reloads the list after the editor closes, which always selects the first server, even if
        /// another was chosen before.
        /// </summary>
        private void ManageDirs(IWin32Window owner)
        {
            using (CyviVia.DirectoryService.UI.DirectoryManager dirManager = new CyviVia.DirectoryService.UI.DirectoryManager())
            {
                dirManager.ShowDialog(owner);
            }
            ResetDirs();
        }
        private void manageDirBtn_Click(object sender, EventArgs e)
        {
            ManageDirs(this);
        }

        //*
        //*The Find code is a bit odd.  It is the way it is so that the Find is responsive and does not go non-responsive
        //*for potentially long periods of time, while it is looking for the next match.
        //*
        private void FindNextImpl(TreeNodeAdv startNode, TreeNodeAdv stopNode)
        {
            //*
            //*This is special handling in case the person searches for something in the first node... The search will never find this entry
            //*and go into a prompt to starting from the beginning again, which we don't want.
            //*
            if (startNode == null)
            {
                // With no selection the worker would begin after the first node and skip it, so
                // the first node is checked here on the UI thread.
                startNode = this.treeView.AllNodes.First<TreeNodeAdv>();
                ADTreeNodeData node = (ADTreeNodeData)startNode.Tag;
                if (node._data.Name.IndexOf(findTB.Text, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    treeView.SelectedNode = startNode;
                    treeView.Focus();
                    return;
                }
            }

            // Everything except Cancel is disabled so the model and selection can't change under
            // the running search. If the worker is already busy, no new run starts and the
            // controls stay disabled until that run reports back.
            domainServerCB.Enabled = false;
            this.manageDirBtn.Enabled = false;
            this.findTB.Enabled = false;
            this.findNextBtn.Enabled = false;
            this.cancelFindBtn.Enabled = true;
            this.treeView.Enabled = false;
            this.changePolicyBtn.Enabled = false;
            this.policyMgrBtn.Enabled = false;

            if (!_worker.IsBusy)
            {
                // Clears any leftover signal so that CancelFind can't return before this run has
                // finished.
                _findDoneEvent.Reset();

                // The search text and nodes are copied on the UI thread so the worker never reads
                // the text box.
                WorkerThreadData d = new WorkerThreadData();
                d.searchText = findTB.Text;
                d.startAfterNode = startNode;
                d.stopAfterNode = stopNode;

                _worker.RunWorkerAsync(d);
            }
        }
        private void findNextBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Needs non-empty text and at least one tree node. The wait cursor only covers the
                // synchronous start, because the finally block restores it while the search is
                // still running.
                if (findTB.Text.Length > 0 && this.treeView.AllNodes.Count<TreeNodeAdv>() > 0)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    FindNextImpl(this.treeView.SelectedNode, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        /// <summary>
        /// Sets the model's cancel flag, then blocks the UI thread until FindNextRoutine signals.
        /// The flag is cleared afterwards so the next search isn't cancelled at once. This can't
        /// deadlock on FindNextDone, because ReportProgress only posts that call, and it runs after
        /// this method returns. With a null model the method returns without waiting.
        /// </summary>
        private void CancelFind()
        {
            if(_worker.IsBusy)
            {
                if (this.treeView.Model != null)
                {
                    ADBrowserModel model = (ADBrowserModel)this.treeView.Model;
                    model.CancelFind = true;
                    _findDoneEvent.WaitOne();
                    model.CancelFind = false;
                }
            }
        }
        private void cancelFindBtn_Click(object sender, EventArgs e)
        {
            CancelFind();
        }

        /// <summary>
        /// Runs on the worker thread. Cancelled is read from the model's flag after FindNext
        /// returns, so FindNextDone can tell a cancel from a plain miss.
        /// </summary>
        private void FindNextRoutine(object sender, DoWorkEventArgs e)
        {
            WorkerThreadData workerThreadData = (WorkerThreadData)e.Argument;
            //*
            //*Copy this the searchText because...about the only way this will be changed is if the user cancels the
            //*search possibly causing problems if we use the member variable
            //*
            FindDoneData data = new FindDoneData();
            data.result = null;
            data.workerThreadData = workerThreadData;
            data.cancelled = false;
            if (this.treeView.Model != null)
            {
                ADBrowserModel model = (ADBrowserModel)this.treeView.Model;
                data.result = model.FindNext(workerThreadData.startAfterNode, workerThreadData.stopAfterNode, workerThreadData.searchText);
                data.cancelled = model.CancelFind;
            }
            // Reported before the event is set, so the result is already queued to the UI thread
            // when CancelFind wakes.
            _worker.ReportProgress(0, data);
            _findDoneEvent.Set();
        }
        private void FindNextDone(object sender, ProgressChangedEventArgs e)
        {
            // Re-enables every control, including the change button, whether or not a row is
            // selected.
            domainServerCB.Enabled = true;
            this.manageDirBtn.Enabled = true;
            this.findTB.Enabled = true;
            this.findNextBtn.Enabled = true;
            this.cancelFindBtn.Enabled = false;
            this.treeView.Enabled = true;
            this.changePolicyBtn.Enabled = true;
            this.policyMgrBtn.Enabled = true;

            if (e.UserState != null)
            {
                FindDoneData data = (FindDoneData)e.UserState;
                if (data.result == null)
                {
                    if (!data.cancelled)
                    {
                        String caption = _services.GetLocalizedString("Message_DefaultCaption");

                        // Wrap-around is offered only on a first pass that did not start at the
                        // first node. Example: the search starts after node 5 and finds nothing up
                        // to the end. Choosing Yes searches from the first node and stops at node
                        // 5. If that pass also misses, stopAfterNode is set, so the plain
                        // not-found message is shown instead of asking again.
                        if ((data.workerThreadData.stopAfterNode == null) &&
                            (data.workerThreadData.startAfterNode != (this.treeView.AllNodes.First<TreeNodeAdv>())))
                        {
                            String msg = _services.GetLocalizedString("Message_SearchTextNotFound");
                            DialogResult mbresult = MessageBox.Show(this, msg,
                                caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                            if (mbresult == DialogResult.Yes)
                            {
                                FindNextImpl(null, data.workerThreadData.startAfterNode);
                            }
                        }
                        else
                        {
                            String msg = _services.GetLocalizedString("Message_SearchTextNotFoundNoContinue");
                            DialogResult mbresult = MessageBox.Show(this, msg,
                                caption);
                        }
                    }
                }
                else
                {
                    // The result is a model object, so FindNode maps it back to its TreeNodeAdv
                    // before selecting it.
                    treeView.SelectedNode = ADBrowserModel.FindNode(data.result, treeView);
                    treeView.Focus();
                }
            }
        }

        /// <summary>
        /// Waits for any running search to end before stopping the model's own worker thread.
        /// </summary>
        private void UserPoliciesForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CancelFind();

            if (this.treeView.Model != null)
            {
                ADBrowserModel model = (ADBrowserModel)this.treeView.Model;
                model.CancelWorkerThread();
            }
        }

        #region Context Menu
        /// <summary>
        /// Double-clicking assigns a policy to the clicked node, not to the selection.
        /// </summary>
        private void treeView_NodeMouseDoubleClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            try
            {
                ChangePolicy((ADTreeNodeData)e.Node.Tag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void treeView_NodeMouseClick(object sender, TreeNodeAdvMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The node is selected first because both menu handlers act on SelectedNode. A new
                // menu is built on every right-click.
                treeView.SelectedNode = e.Node;

                MenuItem changePolicyMenuItem = new MenuItem(_services.GetLocalizedString("ContextMenu_ChangePolicy"));
                changePolicyMenuItem.Click += new EventHandler(this.changePolicyMenuItem_Click);

                MenuItem editPolicyMenuItem = new MenuItem(_services.GetLocalizedString("ContextMenu_EditPolicy"));
                editPolicyMenuItem.Click += new EventHandler(this.editPolicyMenuItem_Click);

                System.Windows.Forms.ContextMenu contextMenu = new System.Windows.Forms.ContextMenu();
                contextMenu.MenuItems.AddRange(new MenuItem[] { changePolicyMenuItem, editPolicyMenuItem });
                contextMenu.Show(treeView, new Point(e.X, e.Y));
            }
        }
        /// <summary>
        /// Acts on the node selected by the right-click. Errors are shown in a message box.
        /// </summary>
        private void changePolicyMenuItem_Click(object o, EventArgs e)
        {
            try
            {
                ChangePolicy((ADTreeNodeData)treeView.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Opens the policy manager on the selected node's policy, then rebuilds the tree as
        /// ManagePolicies does.
        /// </summary>
        private void editPolicyMenuItem_Click(object o, EventArgs e)
        {
            try
            {
                ManagePolicies((ADTreeNodeData)treeView.SelectedNode.Tag);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion
    }
}
