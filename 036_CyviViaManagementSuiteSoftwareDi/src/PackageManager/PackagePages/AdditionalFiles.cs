/*
 * Lets the user browse a location, list its directories and files, and move chosen entries into a
 * list of extra file paths for the package. Browsing goes through DoGoButton, which fills the left
 * list and records the base directory that turns item names into full paths. Add, remove and
 * auto-detect clicks all pass through DoAddRemoveWork. It locks the buttons and the dialog's OK
 * button, hands the job to an AdditionalFilesDoWork object, and unlocks them in AddRemoveWorkDone.
 * The right-hand list and the _additionalFiles table are kept in step by a few helpers, and after
 * each add or remove the list is copied to the panel manager.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;

using CyviVia.ManagementSuite.SharedLibrary;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
	/// Item image index doubles as the entry's type in both lists: 0 marks a directory and 1 a
	/// file, which IsDirectory, DoAddWork and OnLoad all rely on.
	/// </summary>
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class AdditionalFiles : PanelObject
	{
		private System.Windows.Forms.Label additionalFilesIntroLabel;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button autoDetectButton;
		private AllowEnterListView availableFilesListView;
		private System.Windows.Forms.Button addButton;
		private System.Windows.Forms.ImageList fileImageList;
		private AllowEnterListView additionalFilesListView;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Base directory of the last successful browse. Item text is appended to it directly, with
		/// no separator added, to build a full path.
		/// </summary>
		private string _currentPath = "";
		/// <summary>
		/// Set of paths already in additionalFilesListView, keyed by item text, so duplicates are
		/// found without scanning the list. Only AddAdditionalFile, RemoveAdditionalFile and
		/// ClearAdditionalFiles change it, so the two stay in step.
		/// </summary>
		protected Hashtable _additionalFiles = new Hashtable();
		/// <summary>
		/// True from DoAddRemoveWork until AddRemoveWorkDone; while set, selection changes in the
		/// additional list leave the remove button disabled.
		/// </summary>
		private bool _inAddRemoveWork = false;
		/// <summary>
		/// Cursor saved by DoAddRemoveWork and restored by AddRemoveWorkDone.
		/// </summary>
		private Cursor _original;
		private Label helpLabel;
		private AllowEnterComboBox browseComboBox;
		private System.Windows.Forms.ToolBar toolBarGoUp;
		private System.Windows.Forms.ToolBarButton toolBarButtonGo;
		private System.Windows.Forms.ToolBarButton toolBarButtonUp;
		private System.Windows.Forms.ImageList imageListToolbar;
		/// <summary>
		/// Set in OnLoad; the add, auto-detect and work-lock paths dereference it, so they need
		/// OnLoad to have run first.
		/// </summary>
		private PackagePanelManager _manager;
		private CyviVia.WinForms.Control.AnimationControlLib.AnimationControl animationControl;

		public AdditionalFiles()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Both resets run here so the lists have their column headers before any items are
			// added.
			ResetAdditionalFiles();
			ResetAvailableFiles();

			// Fixes the toolbar at two 24-pixel buttons, overriding the sizes loaded from
			// resources in InitializeComponent.
			toolBarGoUp.AutoSize = false;
			toolBarGoUp.Size = new Size(56,28);
			toolBarGoUp.ButtonSize = new Size(24, 24);
		}

		// property returns a list of strings representing the 
		// currently listed Additional Files
		private string[] CurrentAdditionalFiles
		{
			get
			{
				// Snapshot in list order; an empty list gives a zero-length array, never null.
				string[] additionalFiles = new string[additionalFilesListView.Items.Count];
				for(int i=0; i<additionalFilesListView.Items.Count; i++)
				{
					additionalFiles[i] = additionalFilesListView.Items[i].Text;
				}
				return additionalFiles;
			}
		}

		protected void LocalizeComponent()
		{
			additionalFilesIntroLabel.Text = L10n.GetString("Label.AdditionalFileIntro");
			removeButton.Text = L10n.GetString("Button.Remove");
			autoDetectButton.Text = L10n.GetString("Button.AutoDetect");
			addButton.Text = L10n.GetString("Button.Add");
            helpLabel.Text = L10n.GetString("HelpLabel.AdditionalFiles");
			toolBarButtonUp.ToolTipText = L10n.GetString("Button.Up");
			toolBarButtonGo.ToolTipText = L10n.GetString("Button.Go");
            
        }

		protected void ResetAdditionalFiles()
		{
			ClearAdditionalFiles();
			// ListView.Clear also drops columns, so the header is re-added each time and repeated
			// resets do not stack columns.
			additionalFilesListView.Columns.Add( L10n.GetString("ColumnHeader.AdditionalFiles"), 250, HorizontalAlignment.Left);
		}

		protected void ResetAvailableFiles()
		{
			// clear all items in the "Available to add" ListView 
			availableFilesListView.Clear();

			// and then add the column header back.
			availableFilesListView.Columns.Add( L10n.GetString("ColumnHeader.AvailableFiles"), 250, HorizontalAlignment.Left);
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdditionalFiles));
			this.additionalFilesIntroLabel = new System.Windows.Forms.Label();
			this.removeButton = new System.Windows.Forms.Button();
			this.autoDetectButton = new System.Windows.Forms.Button();
			this.availableFilesListView = new AllowEnterListView();
			this.fileImageList = new System.Windows.Forms.ImageList(this.components);
			this.additionalFilesListView = new AllowEnterListView();
			this.addButton = new System.Windows.Forms.Button();
			this.helpLabel = new System.Windows.Forms.Label();
			this.browseComboBox = new AllowEnterComboBox();
			this.toolBarGoUp = new System.Windows.Forms.ToolBar();
			this.toolBarButtonGo = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUp = new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar = new System.Windows.Forms.ImageList(this.components);
			this.animationControl = new CyviVia.WinForms.Control.AnimationControlLib.AnimationControl();
			this.SuspendLayout();
			// 
			// additionalFilesIntroLabel
			// 
			this.additionalFilesIntroLabel.AccessibleDescription = resources.GetString("additionalFilesIntroLabel.AccessibleDescription");
			this.additionalFilesIntroLabel.AccessibleName = resources.GetString("additionalFilesIntroLabel.AccessibleName");
			this.additionalFilesIntroLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("additionalFilesIntroLabel.Anchor")));
			this.additionalFilesIntroLabel.AutoSize = ((bool)(resources.GetObject("additionalFilesIntroLabel.AutoSize")));
			this.additionalFilesIntroLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("additionalFilesIntroLabel.Dock")));
			this.additionalFilesIntroLabel.Enabled = ((bool)(resources.GetObject("additionalFilesIntroLabel.Enabled")));
			this.additionalFilesIntroLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.additionalFilesIntroLabel.Font = ((System.Drawing.Font)(resources.GetObject("additionalFilesIntroLabel.Font")));
			this.additionalFilesIntroLabel.Image = ((System.Drawing.Image)(resources.GetObject("additionalFilesIntroLabel.Image")));
			this.additionalFilesIntroLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("additionalFilesIntroLabel.ImageAlign")));
			this.additionalFilesIntroLabel.ImageIndex = ((int)(resources.GetObject("additionalFilesIntroLabel.ImageIndex")));
			this.additionalFilesIntroLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("additionalFilesIntroLabel.ImeMode")));
			this.additionalFilesIntroLabel.Location = ((System.Drawing.Point)(resources.GetObject("additionalFilesIntroLabel.Location")));
			this.additionalFilesIntroLabel.Name = "additionalFilesIntroLabel";
			this.additionalFilesIntroLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("additionalFilesIntroLabel.RightToLeft")));
			this.additionalFilesIntroLabel.Size = ((System.Drawing.Size)(resources.GetObject("additionalFilesIntroLabel.Size")));
			this.additionalFilesIntroLabel.TabIndex = ((int)(resources.GetObject("additionalFilesIntroLabel.TabIndex")));
			this.additionalFilesIntroLabel.Text = resources.GetString("additionalFilesIntroLabel.Text");
			this.additionalFilesIntroLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("additionalFilesIntroLabel.TextAlign")));
			this.additionalFilesIntroLabel.Visible = ((bool)(resources.GetObject("additionalFilesIntroLabel.Visible")));
			// 
			// removeButton
			// 
			this.removeButton.AccessibleDescription = resources.GetString("removeButton.AccessibleDescription");
			this.removeButton.AccessibleName = resources.GetString("removeButton.AccessibleName");
			this.removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("removeButton.Anchor")));
			this.removeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("removeButton.BackgroundImage")));
			this.removeButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("removeButton.Dock")));
			this.removeButton.Enabled = ((bool)(resources.GetObject("removeButton.Enabled")));
			this.removeButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("removeButton.FlatStyle")));
			this.removeButton.Font = ((System.Drawing.Font)(resources.GetObject("removeButton.Font")));
			this.removeButton.Image = ((System.Drawing.Image)(resources.GetObject("removeButton.Image")));
			this.removeButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("removeButton.ImageAlign")));
			this.removeButton.ImageIndex = ((int)(resources.GetObject("removeButton.ImageIndex")));
			this.removeButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("removeButton.ImeMode")));
			this.removeButton.Location = ((System.Drawing.Point)(resources.GetObject("removeButton.Location")));
			this.removeButton.Name = "removeButton";
			this.removeButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("removeButton.RightToLeft")));
			this.removeButton.Size = ((System.Drawing.Size)(resources.GetObject("removeButton.Size")));
			this.removeButton.TabIndex = ((int)(resources.GetObject("removeButton.TabIndex")));
			this.removeButton.Text = resources.GetString("removeButton.Text");
			this.removeButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("removeButton.TextAlign")));
			this.removeButton.Visible = ((bool)(resources.GetObject("removeButton.Visible")));
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// autoDetectButton
			// 
			this.autoDetectButton.AccessibleDescription = resources.GetString("autoDetectButton.AccessibleDescription");
			this.autoDetectButton.AccessibleName = resources.GetString("autoDetectButton.AccessibleName");
			this.autoDetectButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("autoDetectButton.Anchor")));
			this.autoDetectButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("autoDetectButton.BackgroundImage")));
			this.autoDetectButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("autoDetectButton.Dock")));
			this.autoDetectButton.Enabled = ((bool)(resources.GetObject("autoDetectButton.Enabled")));
			this.autoDetectButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("autoDetectButton.FlatStyle")));
			this.autoDetectButton.Font = ((System.Drawing.Font)(resources.GetObject("autoDetectButton.Font")));
			this.autoDetectButton.Image = ((System.Drawing.Image)(resources.GetObject("autoDetectButton.Image")));
			this.autoDetectButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("autoDetectButton.ImageAlign")));
			this.autoDetectButton.ImageIndex = ((int)(resources.GetObject("autoDetectButton.ImageIndex")));
			this.autoDetectButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("autoDetectButton.ImeMode")));
			this.autoDetectButton.Location = ((System.Drawing.Point)(resources.GetObject("autoDetectButton.Location")));
			this.autoDetectButton.Name = "autoDetectButton";
			this.autoDetectButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("autoDetectButton.RightToLeft")));
			this.autoDetectButton.Size = ((System.Drawing.Size)(resources.GetObject("autoDetectButton.Size")));
			this.autoDetectButton.TabIndex = ((int)(resources.GetObject("autoDetectButton.TabIndex")));
			this.autoDetectButton.Text = resources.GetString("autoDetectButton.Text");
			this.autoDetectButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("autoDetectButton.TextAlign")));
			this.autoDetectButton.Visible = ((bool)(resources.GetObject("autoDetectButton.Visible")));
			this.autoDetectButton.Click += new System.EventHandler(this.autoDetectButton_Click);
			// 
			// availableFilesListView
			// 
			this.availableFilesListView.AccessibleDescription = resources.GetString("availableFilesListView.AccessibleDescription");
			this.availableFilesListView.AccessibleName = resources.GetString("availableFilesListView.AccessibleName");
			this.availableFilesListView.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("availableFilesListView.Alignment")));
			this.availableFilesListView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("availableFilesListView.Anchor")));
			this.availableFilesListView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("availableFilesListView.BackgroundImage")));
			this.availableFilesListView.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("availableFilesListView.Dock")));
			this.availableFilesListView.Enabled = ((bool)(resources.GetObject("availableFilesListView.Enabled")));
			this.availableFilesListView.Font = ((System.Drawing.Font)(resources.GetObject("availableFilesListView.Font")));
			this.availableFilesListView.FullRowSelect = true;
			this.availableFilesListView.HideSelection = false;
			this.availableFilesListView.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("availableFilesListView.ImeMode")));
			this.availableFilesListView.LabelWrap = ((bool)(resources.GetObject("availableFilesListView.LabelWrap")));
			this.availableFilesListView.Location = ((System.Drawing.Point)(resources.GetObject("availableFilesListView.Location")));
			this.availableFilesListView.Name = "availableFilesListView";
			this.availableFilesListView.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("availableFilesListView.RightToLeft")));
			this.availableFilesListView.Size = ((System.Drawing.Size)(resources.GetObject("availableFilesListView.Size")));
			this.availableFilesListView.SmallImageList = this.fileImageList;
			this.availableFilesListView.TabIndex = ((int)(resources.GetObject("availableFilesListView.TabIndex")));
			this.availableFilesListView.Text = resources.GetString("availableFilesListView.Text");
			this.availableFilesListView.View = System.Windows.Forms.View.Details;
			this.availableFilesListView.Visible = ((bool)(resources.GetObject("availableFilesListView.Visible")));
			this.availableFilesListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.availableFilesListView_KeyDown);
			this.availableFilesListView.DoubleClick += new System.EventHandler(this.availableFilesListView_DoubleClick);
			this.availableFilesListView.SelectedIndexChanged += new System.EventHandler(this.availableFilesListView_SelectionChanged);
			// 
			// fileImageList
			// 
			this.fileImageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("fileImageList.ImageSize")));
			this.fileImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("fileImageList.ImageStream")));
			this.fileImageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// additionalFilesListView
			// 
			this.additionalFilesListView.AccessibleDescription = resources.GetString("additionalFilesListView.AccessibleDescription");
			this.additionalFilesListView.AccessibleName = resources.GetString("additionalFilesListView.AccessibleName");
			this.additionalFilesListView.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("additionalFilesListView.Alignment")));
			this.additionalFilesListView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("additionalFilesListView.Anchor")));
			this.additionalFilesListView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("additionalFilesListView.BackgroundImage")));
			this.additionalFilesListView.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("additionalFilesListView.Dock")));
			this.additionalFilesListView.Enabled = ((bool)(resources.GetObject("additionalFilesListView.Enabled")));
			this.additionalFilesListView.Font = ((System.Drawing.Font)(resources.GetObject("additionalFilesListView.Font")));
			this.additionalFilesListView.FullRowSelect = true;
			this.additionalFilesListView.HideSelection = false;
			this.additionalFilesListView.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("additionalFilesListView.ImeMode")));
			this.additionalFilesListView.LabelWrap = ((bool)(resources.GetObject("additionalFilesListView.LabelWrap")));
			this.additionalFilesListView.Location = ((System.Drawing.Point)(resources.GetObject("additionalFilesListView.Location")));
			this.additionalFilesListView.Name = "additionalFilesListView";
			this.additionalFilesListView.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("additionalFilesListView.RightToLeft")));
			this.additionalFilesListView.Size = ((System.Drawing.Size)(resources.GetObject("additionalFilesListView.Size")));
			this.additionalFilesListView.SmallImageList = this.fileImageList;
			this.additionalFilesListView.TabIndex = ((int)(resources.GetObject("additionalFilesListView.TabIndex")));
			this.additionalFilesListView.Text = resources.GetString("additionalFilesListView.Text");
			this.additionalFilesListView.View = System.Windows.Forms.View.Details;
			this.additionalFilesListView.Visible = ((bool)(resources.GetObject("additionalFilesListView.Visible")));
			this.additionalFilesListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.additionalFilesListView_KeyDown);
			this.additionalFilesListView.DoubleClick += new System.EventHandler(this.additionalFilesListView_DoubleClick);
			this.additionalFilesListView.SelectedIndexChanged += new System.EventHandler(this.additionalFilesListView_SelectionChanged);
			// 
			// addButton
			// 
			this.addButton.AccessibleDescription = resources.GetString("addButton.AccessibleDescription");
			this.addButton.AccessibleName = resources.GetString("addButton.AccessibleName");
			this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("addButton.Anchor")));
			this.addButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("addButton.BackgroundImage")));
			this.addButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("addButton.Dock")));
			this.addButton.Enabled = ((bool)(resources.GetObject("addButton.Enabled")));
			this.addButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("addButton.FlatStyle")));
			this.addButton.Font = ((System.Drawing.Font)(resources.GetObject("addButton.Font")));
			this.addButton.Image = ((System.Drawing.Image)(resources.GetObject("addButton.Image")));
			this.addButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("addButton.ImageAlign")));
			this.addButton.ImageIndex = ((int)(resources.GetObject("addButton.ImageIndex")));
			this.addButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("addButton.ImeMode")));
			this.addButton.Location = ((System.Drawing.Point)(resources.GetObject("addButton.Location")));
			this.addButton.Name = "addButton";
			this.addButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("addButton.RightToLeft")));
			this.addButton.Size = ((System.Drawing.Size)(resources.GetObject("addButton.Size")));
			this.addButton.TabIndex = ((int)(resources.GetObject("addButton.TabIndex")));
			this.addButton.Text = resources.GetString("addButton.Text");
			this.addButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("addButton.TextAlign")));
			this.addButton.Visible = ((bool)(resources.GetObject("addButton.Visible")));
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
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
			// browseComboBox
			// 
			this.browseComboBox.AccessibleDescription = resources.GetString("browseComboBox.AccessibleDescription");
			this.browseComboBox.AccessibleName = resources.GetString("browseComboBox.AccessibleName");
			this.browseComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("browseComboBox.Anchor")));
			this.browseComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("browseComboBox.BackgroundImage")));
			this.browseComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("browseComboBox.Dock")));
			this.browseComboBox.Enabled = ((bool)(resources.GetObject("browseComboBox.Enabled")));
			this.browseComboBox.Font = ((System.Drawing.Font)(resources.GetObject("browseComboBox.Font")));
			this.browseComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("browseComboBox.ImeMode")));
			this.browseComboBox.IntegralHeight = ((bool)(resources.GetObject("browseComboBox.IntegralHeight")));
			this.browseComboBox.ItemHeight = ((int)(resources.GetObject("browseComboBox.ItemHeight")));
			this.browseComboBox.Location = ((System.Drawing.Point)(resources.GetObject("browseComboBox.Location")));
			this.browseComboBox.MaxDropDownItems = ((int)(resources.GetObject("browseComboBox.MaxDropDownItems")));
			this.browseComboBox.MaxLength = ((int)(resources.GetObject("browseComboBox.MaxLength")));
			this.browseComboBox.Name = "browseComboBox";
			this.browseComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("browseComboBox.RightToLeft")));
			this.browseComboBox.Size = ((System.Drawing.Size)(resources.GetObject("browseComboBox.Size")));
			this.browseComboBox.TabIndex = ((int)(resources.GetObject("browseComboBox.TabIndex")));
			this.browseComboBox.Text = resources.GetString("browseComboBox.Text");
			this.browseComboBox.Visible = ((bool)(resources.GetObject("browseComboBox.Visible")));
			this.browseComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.browseComboBox_KeyDown);
			// 
			// toolBarGoUp
			// 
			this.toolBarGoUp.AccessibleDescription = resources.GetString("toolBarGoUp.AccessibleDescription");
			this.toolBarGoUp.AccessibleName = resources.GetString("toolBarGoUp.AccessibleName");
			this.toolBarGoUp.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("toolBarGoUp.Anchor")));
			this.toolBarGoUp.Appearance = ((System.Windows.Forms.ToolBarAppearance)(resources.GetObject("toolBarGoUp.Appearance")));
			this.toolBarGoUp.AutoSize = ((bool)(resources.GetObject("toolBarGoUp.AutoSize")));
			this.toolBarGoUp.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolBarGoUp.BackgroundImage")));
			this.toolBarGoUp.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																							this.toolBarButtonGo,
																							this.toolBarButtonUp});
			this.toolBarGoUp.ButtonSize = ((System.Drawing.Size)(resources.GetObject("toolBarGoUp.ButtonSize")));
			this.toolBarGoUp.Divider = false;
			this.toolBarGoUp.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("toolBarGoUp.Dock")));
			this.toolBarGoUp.DropDownArrows = ((bool)(resources.GetObject("toolBarGoUp.DropDownArrows")));
			this.toolBarGoUp.Enabled = ((bool)(resources.GetObject("toolBarGoUp.Enabled")));
			this.toolBarGoUp.Font = ((System.Drawing.Font)(resources.GetObject("toolBarGoUp.Font")));
			this.toolBarGoUp.ImageList = this.imageListToolbar;
			this.toolBarGoUp.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("toolBarGoUp.ImeMode")));
			this.toolBarGoUp.Location = ((System.Drawing.Point)(resources.GetObject("toolBarGoUp.Location")));
			this.toolBarGoUp.Name = "toolBarGoUp";
			this.toolBarGoUp.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("toolBarGoUp.RightToLeft")));
			this.toolBarGoUp.ShowToolTips = ((bool)(resources.GetObject("toolBarGoUp.ShowToolTips")));
			this.toolBarGoUp.Size = ((System.Drawing.Size)(resources.GetObject("toolBarGoUp.Size")));
			this.toolBarGoUp.TabIndex = ((int)(resources.GetObject("toolBarGoUp.TabIndex")));
			this.toolBarGoUp.TextAlign = ((System.Windows.Forms.ToolBarTextAlign)(resources.GetObject("toolBarGoUp.TextAlign")));
			this.toolBarGoUp.Visible = ((bool)(resources.GetObject("toolBarGoUp.Visible")));
			this.toolBarGoUp.Wrappable = ((bool)(resources.GetObject("toolBarGoUp.Wrappable")));
			this.toolBarGoUp.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarGoUp_ButtonClick);
			// 
			// toolBarButtonGo
			// 
			this.toolBarButtonGo.Enabled = ((bool)(resources.GetObject("toolBarButtonGo.Enabled")));
			this.toolBarButtonGo.ImageIndex = ((int)(resources.GetObject("toolBarButtonGo.ImageIndex")));
			this.toolBarButtonGo.Text = resources.GetString("toolBarButtonGo.Text");
			this.toolBarButtonGo.ToolTipText = resources.GetString("toolBarButtonGo.ToolTipText");
			this.toolBarButtonGo.Visible = ((bool)(resources.GetObject("toolBarButtonGo.Visible")));
			// 
			// toolBarButtonUp
			// 
			this.toolBarButtonUp.Enabled = ((bool)(resources.GetObject("toolBarButtonUp.Enabled")));
			this.toolBarButtonUp.ImageIndex = ((int)(resources.GetObject("toolBarButtonUp.ImageIndex")));
			this.toolBarButtonUp.Text = resources.GetString("toolBarButtonUp.Text");
			this.toolBarButtonUp.ToolTipText = resources.GetString("toolBarButtonUp.ToolTipText");
			this.toolBarButtonUp.Visible = ((bool)(resources.GetObject("toolBarButtonUp.Visible")));
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageListToolbar.ImageSize")));
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// animationControl
			// 
			this.animationControl.AccessibleDescription = resources.GetString("animationControl.AccessibleDescription");
			this.animationControl.AccessibleName = resources.GetString("animationControl.AccessibleName");
			this.animationControl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("animationControl.Anchor")));
			this.animationControl.AutoCenter = false;
			this.animationControl.AutoPlay = false;
			this.animationControl.AutoScroll = ((bool)(resources.GetObject("animationControl.AutoScroll")));
			this.animationControl.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("animationControl.AutoScrollMargin")));
			this.animationControl.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("animationControl.AutoScrollMinSize")));
			this.animationControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("animationControl.BackgroundImage")));
			this.animationControl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("animationControl.Dock")));
			this.animationControl.Enabled = ((bool)(resources.GetObject("animationControl.Enabled")));
			this.animationControl.Font = ((System.Drawing.Font)(resources.GetObject("animationControl.Font")));
			this.animationControl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("animationControl.ImeMode")));
			this.animationControl.Location = ((System.Drawing.Point)(resources.GetObject("animationControl.Location")));
			this.animationControl.Name = "animationControl";
			this.animationControl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("animationControl.RightToLeft")));
			this.animationControl.Size = ((System.Drawing.Size)(resources.GetObject("animationControl.Size")));
			this.animationControl.TabIndex = ((int)(resources.GetObject("animationControl.TabIndex")));
			this.animationControl.TabStop = false;
			this.animationControl.Visible = false;
			this.animationControl.AutoCenter = true;
			this.animationControl.AutoPlay = true;
			this.animationControl.Transparent = true;
			// 
			// AdditionalFiles
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.animationControl);
			this.Controls.Add(this.toolBarGoUp);
			this.Controls.Add(this.browseComboBox);
			this.Controls.Add(this.helpLabel);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.additionalFilesListView);
			this.Controls.Add(this.availableFilesListView);
			this.Controls.Add(this.autoDetectButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.additionalFilesIntroLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "AdditionalFiles";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Writes the current list to the package through its AdditionalFiles property. Any
		/// exception, including one from PanelManager not being a Package, is traced and turned
		/// into false.
		/// </summary>
		public override bool OnOk()
		{
			bool bSuccess;

			try
			{
				Package pkg = this.PanelManager as Package;
				pkg.AdditionalFiles = CurrentAdditionalFiles;
				bSuccess = true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception saving package " + e.Message);
				bSuccess = false;
			}

			return bSuccess;
		}

		/// <summary>
		/// Fills the page from the package each time it loads; exceptions are traced and reported
		/// as false.
		/// </summary>
		public override bool OnLoad()
		{
			bool bSuccess;

			try
			{
				LocalizeComponent();

				Package pkg = this.PanelManager as Package;
				// Clears both the list and the duplicate table before reloading, so loading twice
				// does not double the entries.
				ResetAdditionalFiles();
				foreach(string item in pkg.AdditionalFiles)
				{
					// Image index 1 marks every stored entry as a file; AddAdditionalFile drops
					// any repeated path.
					ListViewItem newitem = new ListViewItem(item, 1);
					AddAdditionalFile(newitem);
				}

				_manager = pkg as PackagePanelManager;

				// The auto-detect button is shown only when the package reports support for it.
				if(pkg.IsAdditionalFileAutoDetectSupported())
				{
					autoDetectButton.Show();
				}
				else
				{
					autoDetectButton.Hide();
				}

				// Each source location becomes a choice in the browse box; the text can still be
				// typed freely, up to MaxPrimaryFileLength characters.
				string[] sourceLocations = Package.GetSourceLocations(CyviVia.ManagementSuite.WinConsole.Global.ConnectionString);

				foreach(string location in sourceLocations)
				{
					if(!browseComboBox.Items.Contains(location))
					{
						browseComboBox.Items.Add(location);
					}
				}

				browseComboBox.MaxLength = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package.MaxPrimaryFileLength;
				bSuccess = true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception loading package " + e.Message);
				bSuccess = false;
			}
			return bSuccess;
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.MenuPackageAdditionalFiles;
			}
		}

		public override string TreeNodeName
		{
			get
			{ 
				return L10n.GetString("PackagePages.AdditionalFiles");
			}
		}

		/// <summary>
		/// Lists the directories and then the files found at the browse box's path, with a wait
		/// cursor shown meanwhile.
		/// </summary>
		private void DoGoButton()
		{
			// get the current cursor and set it to the wait cursor while processing
			Cursor tempcursor=Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			// The list is cleared first, so a failed listing leaves it empty rather than showing
			// the previous directory.
			ResetAvailableFiles();  // reset the display	
			FileList filelist = null;

			try
			{
				filelist = new FileList(browseComboBox.Text, "*.*", CyviVia.ManagementSuite.WinConsole.Global.Core, ConsoleUser.Credentails);
			}
			catch (Exception e)
			{
				// On failure _currentPath is left unchanged, still pointing at the last directory
				// that listed successfully.
				MessageBox.Show(e.Message, L10n.GetString("PackageDialog.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				
				Cursor.Current = tempcursor;

				return;
			}

			// set the current path for future additions to the current Additional files
			_currentPath = filelist.BaseDirectory;

			// for each directory in the directories fill in the ListView
			foreach (string _directory in filelist.Directories)
			{
				// Directories get image index 0 and files index 1, which is how IsDirectory and
				// DoAddWork later tell them apart.
				availableFilesListView.Items.Add(_directory, 0);
			}

			foreach (string _file in filelist.Files)
			{
				availableFilesListView.Items.Add(_file, 1);
			}

			// reset the cursor to it's previous value
			Cursor.Current = tempcursor;
		}

		// checks to see if the given list view item is a directory
		private bool IsDirectory(ListViewItem item)
		{
			return (0 == item.ImageIndex);
		}

		private void availableFilesListView_DoubleClick(object sender, System.EventArgs e)
		{
			// Uses FocusedItem rather than the selection, so the focused item decides between
			// navigating and adding.
			if (null != availableFilesListView.FocusedItem && IsDirectory(availableFilesListView.FocusedItem))
			{
				// set the Text index to include the previous path name so that it works
				// then go into that directory
				browseComboBox.Text = _currentPath + availableFilesListView.FocusedItem.Text;
				// Example: with _currentPath "\\srv\apps\" and a folder named "tools", the box
				// becomes "\\srv\apps\tools" and that folder is listed.
				DoGoButton();
			}
			else
			{
				// Goes through the normal add path, so every selected item is added, not only the
				// focused one.
				addButton_Click(null, null);
			}
		}

		private void availableFilesListView_SelectionChanged(
			object sender, System.EventArgs e)
		{
			addButton.Enabled = availableFilesListView.SelectedItems.Count > 0;
		}

		private void HandleRecursiveDirectoryPrompt(ref bool bAddDirectories,
													ref bool bRecursive )
		{
			// The answer decides how every directory in the current selection is handled.
			DialogResult result = MessageBox.Show(
				L10n.GetString("Prompt.AddAdditionalDirectories"), 
				L10n.GetString("PackageDialog.Title"),
				MessageBoxButtons.YesNoCancel,
				MessageBoxIcon.Question );

			switch(result)
			{
				// add directories and contents
				case DialogResult.Yes:
					bAddDirectories = true;
					bRecursive = true;
					break;
				// add only the files in the directories, not the contents
				case DialogResult.No:
					bAddDirectories = true;
					bRecursive = false;
					break;
				// forget about it.
				default:
					// Cancel, or closing the box, skips directories; both flags are always written
					// on every path.
					bAddDirectories = false;
					bRecursive = false;
					break;
			}
		}

		protected void AddAdditionalFile(ListViewItem item)
		{
			// Hashtable keys compare with exact string equality, so paths differing only in case
			// count as different entries.
			if(_additionalFiles.ContainsKey(item.Text))
			{
				return;
			}

			_additionalFiles[item.Text] = true;
			additionalFilesListView.Items.Add(item);
		}

		protected void RemoveAdditionalFile(ListViewItem item)
		{
			// Hashtable.Remove ignores a missing key, so for an untracked item only the list
			// removal has an effect.
			_additionalFiles.Remove(item.Text);
			additionalFilesListView.Items.Remove(item);
		}

		protected void ClearAdditionalFiles()
		{
			additionalFilesListView.Clear();
			_additionalFiles.Clear();
		}

		private void AddFileToAddtionalFilesList(string filepath)
		{		
			// if primaryfile or an already-existing additional file, then return.
			ListViewItem item = new ListViewItem(filepath, 1);
			bool contains = _additionalFiles.ContainsKey(filepath);

			// The comparison is exact and case-sensitive. On a match an error is shown, and the
			// path is then treated like an existing entry, so nothing is added.
			if(_manager.PackageInformationPage.PrimaryFile.Equals(filepath))
			{
				MessageBox.Show(
					L10n.GetString(
					true, "Error.CantAddMainFile" ),
					L10n.GetString("PackageDialog.Title"), 
					MessageBoxButtons.OK,
					MessageBoxIcon.Error );
				contains = true;
			}

			if(!contains)
			{
				AddAdditionalFile(item);
			}
		}

		private void AddDirectoryContentesToList(string directory, bool bRecursive)
		{
			string[] filePaths = new string[0];
			// get the current cursor and set it to the wait cursor while processing
			Cursor tempCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				if ( bRecursive )
				{
					// FilePaths is used as given, with no base directory prefixed.
					RecursiveFileList recursiveFileList = new RecursiveFileList(directory, "*.*", CyviVia.ManagementSuite.WinConsole.Global.Core, ConsoleUser.Credentails);
					filePaths = recursiveFileList.FilePaths;
				}
				else
				{
					FileList fileList = new FileList(directory, "*.*", CyviVia.ManagementSuite.WinConsole.Global.Core, ConsoleUser.Credentails);
					// Only files directly in the directory are taken and its subdirectories are
					// ignored; each name is prefixed with BaseDirectory to form a path.
					filePaths = new string[fileList.Files.Length];

					for ( int i = 0; i < fileList.Files.Length; i ++ )
					{
						filePaths[i] = fileList.BaseDirectory + fileList.Files[i];
					}
				}
			}
			catch ( Exception e )
			{
				// Errors are reported and the method carries on with whatever paths were gathered,
				// which is none when the listing itself fails.
				MessageBox.Show(e.Message, L10n.GetString("PackageDialog.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// reset the cursor to it's previous value
			Cursor.Current = tempCursor;
					
			// The cursor is restored before this loop, and each path still goes through the
			// main-file and duplicate checks.
			foreach(string file in filePaths)
			{
				AddFileToAddtionalFilesList(file);
			}
		}

		private void AddRemoveWorkDone()
		{
			animationControl.Goto(-1);
			System.Threading.Thread.Sleep(200);
			// Buttons are re-enabled from the selections as they now stand; auto-detect is always
			// re-enabled, whether or not it is visible.
			addButton.Enabled = availableFilesListView.SelectedItems.Count > 0;
			removeButton.Enabled = additionalFilesListView.SelectedItems.Count > 0;
			autoDetectButton.Enabled = true;
			_manager.Dialog.OkButtonEnable = true;
			animationControl.Stop();
			animationControl.Visible = false;
			Cursor.Current = _original;
			// Cleared last, after the controls are restored, so selection events raised during the
			// work keep the remove button disabled.
			_inAddRemoveWork = false;
		}

		private void DoAddRemoveWork(WorkType type)
		{
			_inAddRemoveWork = true;
			// AddRemoveWorkDone must run for the cursor, buttons and OK button to come back.
			_original = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			animationControl.Visible = true;
			// An animation left open from an earlier run is closed before a new one is opened.
			if ( true==animationControl.IsOpen )
				animationControl.Close();
			animationControl.Open(151);
			addButton.Enabled = false;
			removeButton.Enabled = false;
			autoDetectButton.Enabled = false;
			addButton.Invalidate();
			removeButton.Invalidate();
			autoDetectButton.Invalidate();
			// Disabling OK keeps the dialog from being confirmed while the list is being changed.
			_manager.Dialog.OkButtonEnable = false;

			System.Threading.Thread.Sleep(200);

			AdditionalFilesDoWork doWork = new AdditionalFilesDoWork(this);
			// The completion handler is attached before StartWork, so it is already in place when
			// the work finishes.
			doWork.OnWorkDone = new AdditionalFilesDoWork.WorkDoneHandler(this.AddRemoveWorkDone);
			doWork.StartWork(type);
		}

		
		/// <summary>
		/// Marked internal so other types in the assembly can call it.
		/// </summary>
		internal void DoAddWork()
		{
			ListView.SelectedListViewItemCollection items = availableFilesListView.SelectedItems;

			if(null != items)
			{
				// These flags make the directory prompt appear at most once per add. The first
				// directory in the selection asks, and that answer applies to every later
				// directory.
				bool bAskPromptRecursive = true;
				bool bInRecursiveArea = false;
				bool bRecursiveDirectories = false;

				foreach (ListViewItem item in items)
				{
					// prompt only once for recursion options.
					if(!(1 == item.ImageIndex)) // a directory
					{
						if(bAskPromptRecursive)
						{
							bAskPromptRecursive = false;
							HandleRecursiveDirectoryPrompt(ref bInRecursiveArea,
								ref bRecursiveDirectories);
						}
						// Any image index other than 1 counts as a directory here. After a
						// cancelled prompt, directories are skipped, while plain files in the same
						// selection are still added.
						if(bInRecursiveArea)
						{
							AddDirectoryContentesToList(_currentPath + item.Text, bRecursiveDirectories);
						}
					}
					else // just a normal file
					{
						AddFileToAddtionalFilesList(_currentPath + item.Text);
					}
				}

				// The manager's copy is refreshed only after the whole selection is processed.
				SyncPackageAdditionalFiles();
			}
		}

		internal void DoRemoveWork()
		{
			ListView.SelectedListViewItemCollection items = additionalFilesListView.SelectedItems;

			if(null == items)
			{
				return;
			}

			// for each of the items in the items array, remove them from the 
			// additionalFiles list
			foreach (ListViewItem item in items)
			{
				// Each removal updates both the list and the duplicate table.
				RemoveAdditionalFile(item);
			}
	
			SyncPackageAdditionalFiles();
		}

		internal void DoAutoDetectWork()
		{
			try
			{
				ParseMsi parseMsi = new ParseMsi();
				// The package's main file is the installer that gets parsed.
				parseMsi.ParseMsiInit(_manager.PackageInformationPage.PrimaryFile);

				// Polls every 100 ms until parsing reaches one of its two end states; only
				// FindDone means results are available.
				while ((parseMsi.ParseMsiGetStatus() != ParseMsi.ParseMsiState.ParseMsiAddDone) &&
						(parseMsi.ParseMsiGetStatus() != ParseMsi.ParseMsiState.ParseMsiFindDone))
				{
					System.Threading.Thread.Sleep(100);
				}

				if(parseMsi.ParseMsiGetStatus() == ParseMsi.ParseMsiState.ParseMsiFindDone)
				{
					ArrayList msifiles = parseMsi.ParseMsiGetResults();
					foreach (string msifile in msifiles)
					{
						// Detected files pass through the same main-file and duplicate checks as
						// manual adds.
						AddFileToAddtionalFilesList(msifile);
					}
					// Returning here skips the error box, which is shown for any other end state
					// and for any exception.
					return;
				}
				else
				{
					System.Diagnostics.Trace.WriteLine("Business.ParseMsi returned FAILED");
				}
			}
			catch(System.Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("Exception in AutoDetectMSI" + ex.Message);
			}

			MessageBox.Show(
				L10n.GetString(
				true, "Error.ParseMSI" ),
				L10n.GetString("PackageDialog.Title"), 
				MessageBoxButtons.OK,
				MessageBoxIcon.Error );
		}

		private void SyncPackageAdditionalFiles()
		{
			// Pushes a fresh snapshot to the panel manager after every add or remove, separately
			// from OnOk's write to the Package.
			PackagePanelManager manager = this.PanelManager as PackagePanelManager;
			manager.AdditionalFiles = CurrentAdditionalFiles;
		}

		#region Events

		private void addButton_Click(object sender, System.EventArgs e)
		{
			DoAddRemoveWork(WorkType.AddFiles);
		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{
			DoAddRemoveWork(WorkType.RemoveFiles);
		}

		private void autoDetectButton_Click(object sender, System.EventArgs e)
		{
			DoAddRemoveWork(WorkType.AutoDetect);
		}

		private void goButton_Click(object sender, System.EventArgs e)
		{
			DoGoButton();
		}

		private void upButton_Click(object sender, System.EventArgs e)
		{
			// Replaces the box text with its parent path, then browses there.
			browseComboBox.Text = PathHelper.GetParentPath(browseComboBox.Text);
			DoGoButton();
		}

		private void SetFocusToBrowserList(ListView list)
		{
			ListViewItem firstitem = null;

			list.Focus();

			// An existing selection is kept and its first item focused; otherwise the first item
			// is selected; an empty list only receives focus.
			if(list.SelectedItems.Count != 0)
			{
				firstitem = list.SelectedItems[0];
			}
			else if(list.Items.Count != 0)
			{
				firstitem = list.Items[0];
			}

			if(null != firstitem)
			{
				firstitem.Selected = true;
				firstitem.Focused = true;
			}
		}

		private void ProcessEnterKey()
		{
			// Enter is routed by which control holds focus, not by the sender.
			if(browseComboBox.ContainsFocus)
			{
				goButton_Click(this, EventArgs.Empty);
				SetFocusToBrowserList(availableFilesListView);
			}
			else if(availableFilesListView.ContainsFocus)
			{
				// With an empty list, Enter browses the typed path; otherwise it acts like a
				// double-click on the focused item.
				if(availableFilesListView.Items.Count == 0)
				{
					goButton_Click(this, EventArgs.Empty);
				}
				else
				{
					availableFilesListView_DoubleClick(this, EventArgs.Empty);
				}
				SetFocusToBrowserList(availableFilesListView);
			}
			else if(additionalFilesListView.ContainsFocus)
			{
				// Enter in the additional list removes the selected files.
				additionalFilesListView_DoubleClick(this, EventArgs.Empty);
				SetFocusToBrowserList(additionalFilesListView);
			}
		}

		private bool ProcessBackspaceKey()
		{
			bool bSuccess;
			// Only the available list reacts, by going up one level; false means nothing was done.
			if(availableFilesListView.ContainsFocus)
			{
				upButton_Click(this, EventArgs.Empty);
				SetFocusToBrowserList(availableFilesListView);
				bSuccess = true;
			}
			else bSuccess = false;

			return bSuccess;
		}

		private void additionalFilesListView_DoubleClick(object sender, System.EventArgs e)
		{
			removeButton_Click(null, null);
		}

		private void additionalFilesListView_SelectionChanged(
			object sender, System.EventArgs e)
		{
			// Suppressed during add/remove work, so the button stays disabled until
			// AddRemoveWorkDone sets it.
			if(!_inAddRemoveWork)
			{
				removeButton.Enabled = additionalFilesListView.SelectedItems.Count > 0;
			}
		}

		private void browseComboBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int keyValue = e.KeyValue;

			switch(keyValue)
			{
				// Only Enter is handled; other keys keep the combo box's normal behavior.
				case (int) Constants.VKEYS.ENTER:
					ProcessEnterKey();
					break;
				default:
					break;
			}
		}

		private void availableFilesListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int keyValue = e.KeyValue;

			switch(keyValue)
			{
				case (int) Constants.VKEYS.ENTER:
					ProcessEnterKey();
					break;
				case (int) Constants.VKEYS.BACKSPACE:
					ProcessBackspaceKey();
					break;
				case (int) Constants.VKEYS.A:
					// Ctrl+A selects every entry; plain A is left alone.
					if(e.Control)
					{
						SelectAllAvailableFiles();
					}
					break;	
				default:
					break;
			}
		}

		private void additionalFilesListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int keyValue = e.KeyValue;

			switch(keyValue)
			{
				case (int) Constants.VKEYS.ENTER:
					ProcessEnterKey();
					break;
				case (int) Constants.VKEYS.BACKSPACE:
					ProcessBackspaceKey();
					break;
				case (int) Constants.VKEYS.A:
					if(e.Control)
					{
						SelectAllAdditionalFiles();
					}
					break;	
				default:
					break;
			}
		}

		private void SelectAllAvailableFiles()
		{
			SelectAllFiles(availableFilesListView);
		}

		private void SelectAllAdditionalFiles()
		{
			SelectAllFiles(additionalFilesListView);
		}

		private void SelectAllFiles(ListView list)
		{
			foreach(ListViewItem item in list.Items)
			{
				// Selecting each item raises SelectedIndexChanged, which updates the add or remove
				// button.
				item.Selected = true;
			}
		}


		private void toolBarGoUp_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The clicked button is matched by reference; Up behaves the same as upButton_Click.
			if(e.Button == toolBarButtonGo)
			{
				this.DoGoButton();
			}
			else if(e.Button == toolBarButtonUp)
			{
				this.browseComboBox.Text = PathHelper.GetParentPath(this.browseComboBox.Text);
				this.DoGoButton();
			}
		}

		#endregion
	}
}
