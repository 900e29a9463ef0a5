/*
 * A Windows Forms panel that lists a package's shortcuts in a two-column list view with add, edit
 * and delete buttons, and passes every user action to a mediator. The mediator is built from this
 * panel and a shortcut form factory, and the panel exposes its controls to it through adapter
 * interfaces.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public class LaunchPadShortcutsPanel : UserControl, ILaunchPadShortcutsPanel
	{
		#region WinForm Generated Code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button _addButton;
		private System.Windows.Forms.Button _editButton;
		private System.Windows.Forms.Button _deleteButton;
		private System.Windows.Forms.ListView _shortcutsListView;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing );
		}
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LaunchPadShortcutsPanel));
			System.Windows.Forms.ColumnHeader columnHeader1;
			System.Windows.Forms.ColumnHeader columnHeader2;
			this._addButton = new System.Windows.Forms.Button();
			this._editButton = new System.Windows.Forms.Button();
			this._deleteButton = new System.Windows.Forms.Button();
			this._shortcutsListView = new System.Windows.Forms.ListView();
			columnHeader1 = new System.Windows.Forms.ColumnHeader();
			columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// columnHeader1
			// 
			resources.ApplyResources(columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(columnHeader2, "columnHeader2");
			// 
			// _addButton
			// 
			resources.ApplyResources(this._addButton, "_addButton");
			this._addButton.Name = "_addButton";
			this._addButton.UseVisualStyleBackColor = true;
			this._addButton.Click += new System.EventHandler(this._addButton_Click);
			// 
			// _editButton
			// 
			resources.ApplyResources(this._editButton, "_editButton");
			this._editButton.Name = "_editButton";
			this._editButton.UseVisualStyleBackColor = true;
			this._editButton.Click += new System.EventHandler(this._editButton_Click);
			// 
			// _deleteButton
			// 
			resources.ApplyResources(this._deleteButton, "_deleteButton");
			this._deleteButton.Name = "_deleteButton";
			this._deleteButton.UseVisualStyleBackColor = true;
			this._deleteButton.Click += new System.EventHandler(this._deleteButton_Click);
			// 
			// _shortcutsListView
			// 
			this._shortcutsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader2});
			resources.ApplyResources(this._shortcutsListView, "_shortcutsListView");
			this._shortcutsListView.Name = "_shortcutsListView";
			this._shortcutsListView.UseCompatibleStateImageBehavior = false;
			this._shortcutsListView.SelectedIndexChanged += new System.EventHandler(this._shortcutsListView_SelectedIndexChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._shortcutsListView);
			this.Controls.Add(this._deleteButton);
			this.Controls.Add(this._editButton);
			this.Controls.Add(this._addButton);
			this.Name = "PackageShortcuts";
			this.ResumeLayout(false);
		}

		#endregion

		private readonly LaunchPadShortcutsPanelMediator _mediator;
		private readonly ControlAdapter _editButtonAdapter;
		private readonly ControlAdapter _deleteButtonAdapter;
		private readonly ShortcutListViewAdapter _shortcutsListViewAdapter;

		public LaunchPadShortcutsPanel()
		{
			// InitializeComponent must run first, because the adapters below wrap the button and
			// list controls it creates.
			InitializeComponent();

			_editButtonAdapter = ControlAdapter.GetInstance(_editButton);
			_deleteButtonAdapter = ControlAdapter.GetInstance(_deleteButton);
			_shortcutsListViewAdapter = ShortcutListViewAdapter.GetInstance(_shortcutsListView);
			_mediator = LaunchPadShortcutsPanelMediator.GetInstance(this,
			    LaunchPadShortcutFormFactory.GetInstance());
		}

		private void _addButton_Click(object sender, System.EventArgs e)
		{
			_mediator.Add(sender, e);
		}

		private void _shortcutsListView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Forwards only the number of selected rows, which may be zero, and not the items
			// themselves.
			_mediator.ShortcutSelectionItemCountChanged(_shortcutsListView.SelectedItems.Count);
		}

		private void _editButton_Click(object sender, System.EventArgs e)
		{
			// The edit button is enabled for exactly one selected row.
			_mediator.EditShortcut(_shortcutsListView.SelectedItems[0].Tag);
		}

		private void _deleteButton_Click(object sender, System.EventArgs e)
		{
			// Deletes the row at the first selected index; when several rows are selected, only
			// that one is passed.
			_mediator.DeleteShortcut(_shortcutsListView.SelectedIndices[0]);
		}

		#region Getters

		public IControl EditButton
		{
			get { return _editButtonAdapter; }
		}

		public IControl DeleteButton
		{
			get { return _deleteButtonAdapter; }
		}

		public IShortcutListView ShortcutsListView
		{
			get { return _shortcutsListViewAdapter; }
		}

		#endregion
	}
}
