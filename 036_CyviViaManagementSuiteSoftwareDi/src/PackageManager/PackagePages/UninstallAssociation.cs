/*
 * Links a Windows package to another package that uninstalls it, keeping the chosen package's id
 * in _currentUninstPackageID. OnLoad reads that id from the Package acting as panel manager, the
 * Set and Clear buttons change it from the tree selection, and OnOk writes it back. ShowPanel
 * binds the AvailablePackagesView to the tree and type list, and changing the type reloads the
 * packages.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	[System.ComponentModel.DesignerCategoryAttribute( "UserControl" )]
	public class UninstallAssociation : PanelObject
	{
		private PackageItemCache _packageTypeCache;
		private bool _bLoaded;
		private Label _currentLabel;
		private Button _buttonSet;
		private Button _buttonClear;
		private TextBox _currentUninstPackage;
		private TreeView _availablePackages;
		private ComboBox _packageTypes;
		private Label typeLabel;
		private AvailablePackagesView _apView;
		private Label treeViewLabel;
		private System.ComponentModel.IContainer components;
        private Label helpLabel;
        private Label labelUninstallLimitations;
		/// <summary>
		/// 0 means no uninstall package is set; Clear returns to 0, and OnLoad only looks up
		/// positive ids.
		/// </summary>
		private int _currentUninstPackageID = 0;

		protected PackageItemCache PackageCache
		{
			get
			{
				if( null == _packageTypeCache ) _packageTypeCache = new PackageItemCache();
				return _packageTypeCache;
			}
			set
			{
				_packageTypeCache = value;
			}
		}

		public bool Loaded
		{
			get
			{
				return _bLoaded;
			}
			set
			{
				_bLoaded = value;
			}
		}

		internal AvailablePackagesView ApView
		{
			get
			{
				// The view is created on first read. The Set button reads the _apView field
				// directly, so it relies on ShowPanel having created the view through this
				// property.
				if( null == _apView ) _apView = new AvailablePackagesView();

				return _apView;
			}
			set
			{
				_apView = value;
			}
		}

		public UninstallAssociation()
		{
			InitializeComponent();

			// The image list is attached after InitializeComponent, because the tree is created
			// there.
			_availablePackages.ImageList = PackageImages.LoadTreeViewImageList();
		}

		protected void LocalizeComponent()
		{
			typeLabel.Text				= L10n.GetString( "Label.Type" );
		    helpLabel.Text              = L10n.GetString( "Panel.UninstallPackagesHelpText" );
			_currentLabel.Text			= L10n.GetString( "Label.CurrentPackage" );
			treeViewLabel.Text			= L10n.GetString( "Label.DistributionPackage" );
			_buttonClear.Text			= L10n.GetString( "PackageDialog.Button.Clear" );
			_buttonSet.Text				= L10n.GetString( "PackageDialog.Button.Set" );
            labelUninstallLimitations.Text = L10n.GetString("Package.UninstallAssoc.LimitationText");
		}

		override public bool OnOk()
		{
			try
			{
				// If the manager is not a Package, pkg is null. The resulting exception is caught,
				// traced and turned into false.
				Package pkg = PanelManager as Package;
				if (pkg.WindowsPackage)
					pkg.UninstallPackageID = _currentUninstPackageID;

				return true;
			}
			catch(Exception ex)
			{
				Trace.WriteLine( "Exception saving package " + ex.Message );
				return false;
			}
		}

		override public bool OnLoad()
		{
			try
			{
				Package pkg = PanelManager as Package;
				// Non-Windows packages return false before any localizing or lookup.
				if (!pkg.WindowsPackage)
					return false;

				// localize the control
				LocalizeComponent();

				// Only a positive id triggers a database read of the uninstall package's name
				// through Global.ConnectionString.
				if( 0 < pkg.UninstallPackageID )
				{
					_currentUninstPackageID			= pkg.UninstallPackageID;
					Package uninstallPkg				= Package.GetPackageById( Global.ConnectionString, _currentUninstPackageID );
					_currentUninstPackage.Text	    = uninstallPkg.Name;
				}

				return true;
			}
			catch(Exception ex)
			{
				Trace.WriteLine( "Exception loading package " + ex.Message );
				return false;
			}
		}

		public override void ShowPanel()
		{
			// Only the first show initializes the view: each initializing adds the types to the list again.
			if (!Loaded)
				ApView.Initialize(_availablePackages, _packageTypes, true);
			Loaded = true;
			base.ShowPanel ();
		}

		override public HelpIDs HelpID{ get{ return HelpIDs.WinCon_PackageAuth_Packages_Panels_Uninstall_Packages_HelpID; } }
		override public string TreeNodeName{ get{ return L10n.GetString("PackagePages.UninstallAssociation"); } }
		
		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._availablePackages = new System.Windows.Forms.TreeView();
            this._currentLabel = new System.Windows.Forms.Label();
            this._buttonSet = new System.Windows.Forms.Button();
            this._buttonClear = new System.Windows.Forms.Button();
            this._currentUninstPackage = new System.Windows.Forms.TextBox();
            this._packageTypes = new System.Windows.Forms.ComboBox();
            this.typeLabel = new System.Windows.Forms.Label();
            this.treeViewLabel = new System.Windows.Forms.Label();
            this.helpLabel = new System.Windows.Forms.Label();
            this.labelUninstallLimitations = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _availablePackages
            // 
            this._availablePackages.Location = new System.Drawing.Point(37, 74);
            this._availablePackages.Name = "_availablePackages";
            this._availablePackages.Size = new System.Drawing.Size(410, 142);
            this._availablePackages.TabIndex = 0;
            // 
            // _currentLabel
            // 
            this._currentLabel.AutoSize = true;
            this._currentLabel.Location = new System.Drawing.Point(39, 235);
            this._currentLabel.Name = "_currentLabel";
            this._currentLabel.Size = new System.Drawing.Size(47, 13);
            this._currentLabel.TabIndex = 1;
            this._currentLabel.Text = "Current :";
            // 
            // _buttonSet
            // 
            this._buttonSet.AutoEllipsis = true;
            this._buttonSet.Location = new System.Drawing.Point(299, 262);
            this._buttonSet.Name = "_buttonSet";
            this._buttonSet.Size = new System.Drawing.Size(71, 26);
            this._buttonSet.TabIndex = 2;
            this._buttonSet.Text = "Set";
            this._buttonSet.UseVisualStyleBackColor = true;
            this._buttonSet.Click += new System.EventHandler(_buttonSet_Click);
            // 
            // _buttonClear
            // 
            this._buttonClear.Location = new System.Drawing.Point(376, 262);
            this._buttonClear.Name = "_buttonClear";
            this._buttonClear.Size = new System.Drawing.Size(71, 26);
            this._buttonClear.TabIndex = 3;
            this._buttonClear.Text = "Clear";
            this._buttonClear.UseVisualStyleBackColor = true;
            this._buttonClear.Click += new System.EventHandler(_buttonClear_Click);
            // 
            // _currentUninstPackage
            // 
            this._currentUninstPackage.Enabled = false;
            this._currentUninstPackage.Location = new System.Drawing.Point(140, 232);
            this._currentUninstPackage.Name = "_currentUninstPackage";
            this._currentUninstPackage.Size = new System.Drawing.Size(307, 20);
            this._currentUninstPackage.TabIndex = 4;
            this._currentUninstPackage.TabStop = false;
            // 
            // _packageTypes
            // 
            this._packageTypes.FormattingEnabled = true;
            this._packageTypes.Location = new System.Drawing.Point(281, 43);
            this._packageTypes.Name = "_packageTypes";
            this._packageTypes.Size = new System.Drawing.Size(166, 21);
            this._packageTypes.TabIndex = 1;
            this._packageTypes.SelectedIndexChanged += new System.EventHandler(_packageTypes_SelectedIndexChanged);
            // 
            // typeLabel
            // 
            this.typeLabel.AutoSize = true;
            this.typeLabel.Location = new System.Drawing.Point(231, 46);
            this.typeLabel.Name = "typeLabel";
            this.typeLabel.Size = new System.Drawing.Size(37, 13);
            this.typeLabel.TabIndex = 6;
            this.typeLabel.Text = "Type :";
            // 
            // treeViewLabel
            // 
            this.treeViewLabel.AutoSize = true;
            this.treeViewLabel.Location = new System.Drawing.Point(34, 46);
            this.treeViewLabel.Name = "treeViewLabel";
            this.treeViewLabel.Size = new System.Drawing.Size(156, 13);
            this.treeViewLabel.TabIndex = 7;
            this.treeViewLabel.Text = "Available distribution packages:";
            // 
            // helpLabel
            // 
            this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.helpLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.helpLabel.Location = new System.Drawing.Point(34, 12);
            this.helpLabel.Name = "helpLabel";
            this.helpLabel.Size = new System.Drawing.Size(413, 28);
            this.helpLabel.TabIndex = 8;
            // 
            // labelUninstallLimitations
            // 
            this.labelUninstallLimitations.Location = new System.Drawing.Point(39, 300);
            this.labelUninstallLimitations.Name = "labelUninstallLimitations";
            this.labelUninstallLimitations.Size = new System.Drawing.Size(405, 42);
            this.labelUninstallLimitations.TabIndex = 9;
            this.labelUninstallLimitations.Text = "Uninstall packages are only used with policy based deployment.";
            // 
            // UninstallAssociation
            // 
            this.Controls.Add(this.labelUninstallLimitations);
            this.Controls.Add(this.helpLabel);
            this.Controls.Add(this.treeViewLabel);
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this._packageTypes);
            this.Controls.Add(this._currentUninstPackage);
            this.Controls.Add(this._buttonClear);
            this.Controls.Add(this._buttonSet);
            this.Controls.Add(this._currentLabel);
            this.Controls.Add(this._availablePackages);
            this.Name = "UninstallAssociation";
            this.Size = new System.Drawing.Size(489, 374);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion


		private void _buttonSet_Click(object sender, EventArgs e)
		{
		    // Nodes with empty text are ignored. The package is looked up by the node's name and
		    // accepted only when it is found and has a non-null Description; the text and the id
		    // are then set together.
		    if (_availablePackages.SelectedNode != null && _availablePackages.SelectedNode.Text != "")
		    {
		        Package pkg = _apView.GetPackageByName(_availablePackages.SelectedNode.Text);                
		        if (pkg != null && pkg.Description != null)
		        {
		            _currentUninstPackage.Text = _availablePackages.SelectedNode.Text;
		            _currentUninstPackageID = pkg.Id;
		        }
		    }
		}

		private void _buttonClear_Click(object sender, EventArgs e)
		{
			// The text and the id are reset together, so OnOk stores 0.
			_currentUninstPackage.Clear();
			_currentUninstPackageID = 0;
		}

		private void _packageTypes_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Reloads the tree whenever a different package type is picked.
			ApView.LoadAvailablePackages();
		}
	}
}
