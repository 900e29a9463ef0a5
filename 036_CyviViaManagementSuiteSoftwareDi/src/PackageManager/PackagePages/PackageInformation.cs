/*
 * Lets a user set a package's description and primary file, browsing source locations in a list
 * view before accepting a path. OnLoad must run first: it copies package data into the controls,
 * fills the combo box with source locations, and sets _manager and _filter, which the browsing
 * code relies on. The Go and Up toolbar buttons, the Enter and Backspace keys, and list clicks all
 * lead into DoGoButton. DoGoButton checks the combo text, lists that location, and records
 * _currentpath so list items can be turned into full paths. OnOk writes both fields back to the
 * package and reports whether the package's validators accept them.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;

using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SharedLibrary;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.WinConsole.Users;
using User = CyviVia.ManagementSuite.SoftwareDistribution.Business.User;

using System.Drawing;


namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	#region details
	/// <summary>
	/// Summary description for PackageInformation.
	/// </summary>
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class PackageInformation : PanelObject
	{
		System.Windows.Forms.TextBox descriptionTextBox;
		System.Windows.Forms.Label descriptionLabel;
		System.Windows.Forms.GroupBox browseForPrimaryFileGroupBox;
		AllowEnterListView browseForPrimaryFileListView;
        private System.Windows.Forms.ImageList browseForPrimaryFileImageList;
		System.Windows.Forms.ErrorProvider errorProvider;
		System.Windows.Forms.Label helpLabel;
		private AllowEnterComboBox primaryFileComboBox;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label pathEntryLabel;
		private System.Windows.Forms.ToolBar toolBarGoUp;
		private System.Windows.Forms.ToolBarButton toolBarButtonGo;
		private System.Windows.Forms.ToolBarButton toolBarButtonUp;
		private System.Windows.Forms.ImageList imageListToolbar;
		private System.Windows.Forms.Label packageOwnerLabel;
		private System.Windows.Forms.Label packageTypeLabel;
		
		/// <summary>
		/// Set in OnLoad to the same object as PanelManager; UpdatePackageType and the
		/// additional-files check dereference it, so both need OnLoad to have run.
		/// </summary>
		private PackagePanelManager _manager = null;
		/// <summary>
		/// Base directory of the last successful listing; item names are appended to it with no
		/// separator added, e.g. base "base/" and item "setup.exe" give "base/setup.exe".
		/// </summary>
		private string _currentpath = "";
		/// <summary>
		/// Listing filter; "*.*" until OnLoad replaces it with the filter for the package type.
		/// </summary>
		private string _filter = "*.*";

		public PackageInformation()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// With AutoSize off the fixed size holds, leaving room for the two 24-pixel Go and Up
			// buttons.
			toolBarGoUp.AutoSize = false;
			toolBarGoUp.Size = new Size( 56, 28 );
			toolBarGoUp.ButtonSize = new Size( 24, 24 );
		}

		protected void LocalizeComponent()
		{
			// Mac and Linux packages get their own path prompt; they are the two types that
			// DoGoButton limits to HTTP paths.
			if( ( TYPES.TYPE_MAC == ( this.PanelManager as Package ).Type ||
				( TYPES.TYPE_LINUX == ( this.PanelManager as Package ).Type ) )
				)
			{
				this.pathEntryLabel.Text = L10n.GetString( "Label.PrimaryFilePromptMacintosh" );
			}
			else
			{
				this.pathEntryLabel.Text = L10n.GetString( "Label.PrimaryFilePrompt" );
			}

			this.descriptionLabel.Text = L10n.GetString( "Label.Description" );
			this.browseForPrimaryFileGroupBox.Text = L10n.GetString( "ColumnHeader.PrimaryFile" );
			this.helpLabel.Text = L10n.GetString( "HelpLabel.PackageInformation" );
			// This owner caption is replaced by InitOwner, which OnLoad calls right after.
			packageOwnerLabel.Text = L10n.GetString( "Label.PackageOwner" );

			toolBarButtonUp.ToolTipText = L10n.GetString( "Button.Up" );
			toolBarButtonGo.ToolTipText = L10n.GetString( "Button.Go" );
		}

		protected void ResetPrimaryFileList()
		{
			// Clear drops the columns as well as the items, so the single 400-pixel column is
			// added back each time.
			browseForPrimaryFileListView.Clear();
			browseForPrimaryFileListView.Columns.Add( L10n.GetString( "ColumnHeader.PrimaryFile" ),
				400, HorizontalAlignment.Left );
		}

		/// <summary>
		/// Returns the raw combo text, which is checked only when OnOk runs; it may still hold a
		/// folder path or text the user typed.
		/// </summary>
		public string PrimaryFile
		{
			get 
			{ 
				return primaryFileComboBox.Text; 
			}
		}
		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                // components owns the two image lists and the error provider created in
                // InitializeComponent.
                if (components != null)
                {
                    components.Dispose();
                }
            }

			base.Dispose (disposing);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageInformation));
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.descriptionTextBox = new System.Windows.Forms.TextBox();
			this.browseForPrimaryFileGroupBox = new System.Windows.Forms.GroupBox();
			this.toolBarGoUp = new System.Windows.Forms.ToolBar();
			this.toolBarButtonGo = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonUp = new System.Windows.Forms.ToolBarButton();
			this.imageListToolbar = new System.Windows.Forms.ImageList( this.components );
			this.pathEntryLabel = new System.Windows.Forms.Label();
			this.browseForPrimaryFileImageList = new System.Windows.Forms.ImageList(this.components);
			this.errorProvider = new System.Windows.Forms.ErrorProvider( this.components );
			this.helpLabel = new System.Windows.Forms.Label();
			this.packageOwnerLabel = new System.Windows.Forms.Label();
			this.packageTypeLabel = new System.Windows.Forms.Label();
			this.primaryFileComboBox = new CyviVia.ManagementSuite.SoftwareDistribution.WinUI.AllowEnterComboBox();
			this.browseForPrimaryFileListView = new CyviVia.ManagementSuite.SoftwareDistribution.WinUI.AllowEnterListView();
			this.browseForPrimaryFileGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.descriptionLabel.Name = "descriptionLabel";
			resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
			// 
			// descriptionTextBox
			// 
			this.descriptionTextBox.Name = "descriptionTextBox";
			resources.ApplyResources(this.descriptionTextBox, "descriptionTextBox");
			// 
			// browseForPrimaryFileGroupBox
			// 
			this.browseForPrimaryFileGroupBox.Controls.Add(this.toolBarGoUp);
			this.browseForPrimaryFileGroupBox.Controls.Add(this.pathEntryLabel);
			this.browseForPrimaryFileGroupBox.Controls.Add(this.primaryFileComboBox);
			this.browseForPrimaryFileGroupBox.Controls.Add(this.browseForPrimaryFileListView);
			this.browseForPrimaryFileGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.browseForPrimaryFileGroupBox.Name = "browseForPrimaryFileGroupBox";
			this.browseForPrimaryFileGroupBox.TabStop = false;
			resources.ApplyResources(this.browseForPrimaryFileGroupBox, "browseForPrimaryFileGroupBox");
			// 
			// toolBarGoUp
			// 
			this.toolBarGoUp.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					this.toolBarButtonGo,
																					this.toolBarButtonUp});
			this.toolBarGoUp.Divider = false;
			this.toolBarGoUp.ImageList = this.imageListToolbar;
			this.toolBarGoUp.Name = "toolBarGoUp";
			this.toolBarGoUp.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarGoUp_ButtonClick);
			resources.ApplyResources(this.toolBarGoUp, "toolBarGoUp");
			// 
			// toolBarButtonGo
			// 
			this.toolBarButtonGo.Name = "toolBarButtonGo";
			resources.ApplyResources(this.toolBarButtonGo, "toolBarButtonGo");
			// 
			// toolBarButtonUp
			// 
			this.toolBarButtonUp.Name = "toolBarButtonUp";
			resources.ApplyResources(this.toolBarButtonUp, "toolBarButtonUp");
			// 
			// imageListToolbar
			// 
			this.imageListToolbar.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListToolbar.ImageStream")));
			this.imageListToolbar.TransparentColor = System.Drawing.Color.Magenta;
			this.imageListToolbar.Images.SetKeyName(0, "");
			this.imageListToolbar.Images.SetKeyName(1, "");
			// 
			// pathEntryLabel
			// 
			this.pathEntryLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pathEntryLabel.Name = "pathEntryLabel";
			resources.ApplyResources(this.pathEntryLabel, "pathEntryLabel");
			// 
			// browseForPrimaryFileImageList
			// 
			this.browseForPrimaryFileImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("browseForPrimaryFileImageList.ImageStream")));
			this.browseForPrimaryFileImageList.TransparentColor = System.Drawing.Color.Magenta;
			this.browseForPrimaryFileImageList.Images.SetKeyName(0, "");
			this.browseForPrimaryFileImageList.Images.SetKeyName(1, "");
			this.browseForPrimaryFileImageList.Images.SetKeyName(2, "");
			this.browseForPrimaryFileImageList.Images.SetKeyName(3, "");
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// helpLabel
			// 
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpLabel.Name = "helpLabel";
			resources.ApplyResources(this.helpLabel, "helpLabel");
			// 
			// packageOwnerLabel
			// 
			this.packageOwnerLabel.Name = "packageOwnerLabel";
			resources.ApplyResources(this.packageOwnerLabel, "packageOwnerLabel");
			// 
			// packageTypeLabel
			// 
			this.packageTypeLabel.Name = "packageTypeLabel";
			resources.ApplyResources(this.packageTypeLabel, "packageTypeLabel");
			// 
			// primaryFileComboBox
			// 
			this.primaryFileComboBox.Name = "primaryFileComboBox";
			this.primaryFileComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.primaryFileComboBox_KeyDown);
			resources.ApplyResources(this.primaryFileComboBox, "primaryFileComboBox");
			// 
			// browseForPrimaryFileListView
			// 
			this.browseForPrimaryFileListView.MultiSelect = false;
			this.browseForPrimaryFileListView.Name = "browseForPrimaryFileListView";
			this.browseForPrimaryFileListView.SmallImageList = this.browseForPrimaryFileImageList;
			this.browseForPrimaryFileListView.UseCompatibleStateImageBehavior = false;
			this.browseForPrimaryFileListView.View = System.Windows.Forms.View.Details;
			this.browseForPrimaryFileListView.DoubleClick += new System.EventHandler(this.browseForPrimaryFileListView_DoubleClick);
			this.browseForPrimaryFileListView.Click += new System.EventHandler(this.browseForPrimaryFileListView_Click);
			this.browseForPrimaryFileListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.browseForPrimaryFileListView_KeyDown);
			resources.ApplyResources(this.browseForPrimaryFileListView, "browseForPrimaryFileListView");
			// 
			// PackageInformation
			// 
			this.Controls.Add(this.packageTypeLabel);
			this.Controls.Add(this.packageOwnerLabel);
			this.Controls.Add(this.helpLabel);
			this.Controls.Add(this.browseForPrimaryFileGroupBox);
			this.Controls.Add(this.descriptionTextBox);
			this.Controls.Add(this.descriptionLabel);
			this.Name = "PackageInformation";
			resources.ApplyResources(this, "$this");
			this.browseForPrimaryFileGroupBox.ResumeLayout(false);
			this.browseForPrimaryFileGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Copies both fields to the package before validating, so the package holds the entered
		/// values even when the page fails. Each validator returns an error message, and an empty
		/// message means valid. A valid description with a non-empty primary-file message therefore
		/// returns false and marks only the combo box.
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				Package package = this.PanelManager as Package;

				package.Description = descriptionTextBox.Text;
				package.PrimaryFile = primaryFileComboBox.Text;
        
				// SetError with an empty message clears an earlier mark, so running OnOk again
				// after a correction removes it.
				errorProvider.SetError( descriptionTextBox, package.ValidateDescription() );
				errorProvider.SetError( primaryFileComboBox, package.ValidatePrimaryFile() );

				return ( 0 == errorProvider.GetError( descriptionTextBox ).Length ) && 
					( 0 == errorProvider.GetError( primaryFileComboBox ).Length );         
			}
			catch(Exception e)
			{
				// Any exception, including a null from the cast when PanelManager is not a
				// Package, fails the page with only a trace line.
				System.Diagnostics.Trace.WriteLine( "Exception saving package " + e.Message );
				return false;
			}
		}

		private void UpdatePackageType()
		{
			// Reads the type from _manager, so OnLoad must assign _manager before calling this.
			packageTypeLabel.Text = string.Format( "{0} {1}", L10n.GetString( "Label.PackageType" ),
				PackageTypes.PackageTypeName ( _manager.Type ) );
		}

		public override bool OnLoad()
		{
			try
			{
				// Localization runs before _manager is set, so it reads the type through
				// PanelManager directly.
				this.LocalizeComponent();

				this.InitOwner();

				this.ResetPrimaryFileList();
                
				Package package = this.PanelManager as Package;

				// Assigning this before UpdatePackageType is what that call depends on.
				_manager = package as PackagePanelManager;

				UpdatePackageType();

				descriptionTextBox.Text = package.Description;
				descriptionTextBox.MaxLength = Package.MaxDescriptionLength;
          
				primaryFileComboBox.Text = package.PrimaryFile;
				// The current primary file becomes the first drop-down entry, ahead of the source
				// locations.
				primaryFileComboBox.Items.Add( package.PrimaryFile );
				primaryFileComboBox.MaxLength = Package.MaxPrimaryFileLength;         

				string[]  paths = null; 
                    
				// Administrators get every source location; other users get only those looked up
				// by their user ID.
				if( true == Global.MainForm.User.IsAdmin )
				{
					paths = Package.GetSourceLocations( Global.ConnectionString );
				}
				else
				{
					paths = Package.GetSourceLocations( Global.ConnectionString, 
						Global.MainForm.User.ID );
				}

				foreach( string path in paths )
				{
					primaryFileComboBox.Items.Add( path );
				}

				// DoGoButton passes this filter to FileList to limit which files are listed.
				_filter = PackageTypes.PackageFileFilter( package.Type );      

				return true;
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine( "Exception loading package " + e.Message );
				return false;
			}
		}

		protected void InitOwner()
		{
			// Owner ID 1 is shown as public; any other ID is looked up and its user name is shown.
			if( 1 == ( this.PanelManager as Package ).ConsoleUserIdn )
			{
				packageOwnerLabel.Text = string.Format( "{0} {1}",
					L10n.GetString( "Label.PackageOwner" ),
					L10n.GetString( "Public" ) );
			}
			else
			{
				User User = new User();

				packageOwnerLabel.Text = string.Format( "{0} {1}",
					L10n.GetString( "Label.PackageOwner" ),
					User.GetUserById( ( this.PanelManager as Package ).ConsoleUserIdn ).UserName );
			}
		}

		public override HelpIDs HelpID
		{
			get { return HelpIDs.PackagesConfigureInfo; }
		}

		public override string TreeNodeName
		{
			get { return L10n.GetString( "PackagePages.PackageInformation" ); }
		}

		#region folder browsing
		/// <summary>
		/// A folder (image index 0) is opened: the combo gets the joined path and Go lists it. A
		/// file is copied into the combo unless its full path is already one of the package's
		/// additional files. In that case a message is shown and the combo keeps its old text.
		/// </summary>
		private void HandleSingleOrDoubleClick()
		{
			if( IsFolderSelected() )
			{	
				primaryFileComboBox.Text = _currentpath + browseForPrimaryFileListView.FocusedItem.Text;
				this.DoGoButton();
			}
			else
			{
				if( null != browseForPrimaryFileListView.FocusedItem )
				{
					bool found = false;
					string filepath = _currentpath + browseForPrimaryFileListView.FocusedItem.Text;
					try 
					{
						// With no additional-files page the check is skipped, so any file is
						// accepted.
						if( null != _manager.PackageAdditionalFilesPage ) //not required if the dialog is launched from rilpackagepanel
						{
							foreach( string additionalfile in _manager.AdditionalFiles )
							{
								if( true == additionalfile.Equals( filepath ) )
								{
									found = true;
								}
							}
						}
					}
					catch( Exception e )
					{
						// A failure while reading the additional files is logged, and the file is
						// treated as not found.
						RollingLog.Log("Exception accessing additional files panel: {0}\n", e.Message );
					}
					if( false == found )
					{
						primaryFileComboBox.Text = filepath;
					}
					else // warn the user.
					{
						MessageBox.Show( L10n.GetString(true,"Error.CantUseAdditionalFileAsMainFile") );
					}					
				}	
			}
		}

		private void browseForPrimaryFileListView_DoubleClick(object sender, System.EventArgs e)
		{
			HandleSingleOrDoubleClick();
		}

		private void DoUpButton()
		{			   
            // Up replaces the combo text with its parent path and relists, so it passes the same
            // checks as Go.
            primaryFileComboBox.Text = PathHelper.GetParentPath( primaryFileComboBox.Text );
			this.DoGoButton();
        }

		private void DoGoButton()
		{
			FileList list = null;
            // Characters rejected in HTTP paths below.
            var wildCards = new[] { '#', '?', '*' };

			// Shows the wait cursor while listing; it is put back after the list is filled or when
			// an exception is caught.
			Cursor curs = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			try
			{
				//the shim needs to be HTTP path with / as path separator. Add some validation for this:
				if( TYPES.TYPE_MAC == ( this.PanelManager as Package ).Type && false == PathHelper.IsHTTPPath(primaryFileComboBox.Text) )
				{ 
					// Mac and Linux packages may only browse HTTP paths; for any other path these
					// checks show a message and stop without listing.
					MessageBox.Show( L10n.GetString( "Validation.MacMustBeHTTP" ), L10n.GetString( "Tab.DistributionPackages" ),
						MessageBoxButtons.OK,
						MessageBoxIcon.Hand );

					return;
				}
                if (TYPES.TYPE_LINUX == (this.PanelManager as Package).Type && false == PathHelper.IsHTTPPath(primaryFileComboBox.Text))
                {
                    MessageBox.Show(L10n.GetString("Validation.LinuxMustBeHTTP"), L10n.GetString("Tab.DistributionPackages"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);

                    return;
                }

                //if the user has used a HTTP share, confirm that the HTTP path does not contain wildcard characters
                //as this will just show the root folder of the HTTP shares, instead of the user specified files etc.
                if (true == primaryFileComboBox.Text.Contains("http://") || true == primaryFileComboBox.Text.Contains("https://"))
                {
                    // An HTTP path ending in "*.msi" gives an index of 0 or more and is rejected;
                    // a path with none of '#', '?', '*' gives -1 and continues.
                    if (-1 != primaryFileComboBox.Text.IndexOfAny(wildCards))
                    {
                        var errorMessage = string.Format(L10n.GetString("Validation.HttpPathInvalid"), primaryFileComboBox.Text);       
                        MessageBox.Show(errorMessage, L10n.GetString("Tab.DistributionPackages"),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);

                        return;
                    }
                }

				// FileList lists the location using the console core and user credentials; an
				// exception from it or from the checks above is shown and leaves the current list
				// unchanged.
				list = new FileList( primaryFileComboBox.Text, _filter, 
					Global.Core,ConsoleUser.Credentails );

			}
			catch( Exception e )
			{
				MessageBox.Show( e.Message, L10n.GetString("PackageDialog.Title"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation );
				Cursor.Current = curs;
				return;
			}
			
			// The old entries are cleared only after a successful listing.
			this.ResetPrimaryFileList();

            // Saved so that item names can later be joined to the listed directory.
            _currentpath = list.BaseDirectory;

			foreach( string directory in list.Directories )
			{
				// Image index 0 marks a folder and 1 a file; IsFolderSelected relies on this.
				browseForPrimaryFileListView.Items.Add( directory, 0 );
			}

			foreach( string file in list.Files )
			{
				browseForPrimaryFileListView.Items.Add( file, 1 );
			}
			Cursor.Current = curs;
		}

		private void SetFocusToBrowserList()
		{
			if( browseForPrimaryFileListView.Items.Count > 0 )
			{
				browseForPrimaryFileListView.Focus();
				browseForPrimaryFileListView.Items[0].Selected = true;
				browseForPrimaryFileListView.Items[0].Focused = true;
			}
		}

		/// <summary>
		/// Returns true when Enter was handled, and in that case moves focus to the first list
		/// item.
		/// </summary>
		private bool ProcessEnterKey()
		{
			bool result = false;

			if( true == primaryFileComboBox.ContainsFocus )
			{
				// Enter in the combo acts as the Go button.
				toolBarGoUp_ButtonClick( this, new ToolBarButtonClickEventArgs( toolBarButtonGo ) );
				result = true;
			}
			else
			{	
				if( true == browseForPrimaryFileListView.ContainsFocus )
				{	
					// An empty list has nothing to open, so Enter lists the combo's path instead.
					if( null == browseForPrimaryFileListView.Items || 0 == browseForPrimaryFileListView.Items.Count )
					{
						DoGoButton();
					}
					else
					{
						//in the case of a folder entry, this will open that folder in the explorer.
						//in the case of a file entry this will display that file path in the primary file path.
						HandleSingleOrDoubleClick();
					}
					result = true;
				}
			}

			if( true == result )
			{
				SetFocusToBrowserList();
			}
			return result;
		}

		private bool ProcessBackspaceKey()
		{
			if( true == browseForPrimaryFileListView.ContainsFocus )
			{
				// Backspace in the list acts as the Up button.
				toolBarGoUp_ButtonClick( this, new ToolBarButtonClickEventArgs( toolBarButtonUp ) );
				SetFocusToBrowserList();
				return true;
			}
            return false;
		}

		private void browseForPrimaryFileListView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch( e.KeyValue )
			{
				case 13: //Enter
					ProcessEnterKey();
					break;
				// Backspace.
				case 8:
					ProcessBackspaceKey();
					break;
			}
		}

		private void primaryFileComboBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			int val = e.KeyValue;
			if( 13 == val ) //Enter
			{
				ProcessEnterKey();
			} 
		}

		/// <summary>
		/// True only when a focused item exists and carries the folder image index 0.
		/// </summary>
		private bool IsFolderSelected()
		{
			if( null != browseForPrimaryFileListView.FocusedItem && 
				0 == browseForPrimaryFileListView.FocusedItem.ImageIndex )
			{
				return true;
			}

			return false;
		}

		private void browseForPrimaryFileListView_Click(object sender, System.EventArgs e)
		{
			if( false == IsFolderSelected() ) //wait for the double-click to handle traversing a directory.
			{
				//selects file and displays path in primary file name textbox
				HandleSingleOrDoubleClick();
			}
		}

		/// <summary>
		/// Handles real toolbar clicks as well as the synthetic ones sent by the key handlers.
		/// </summary>
		private void toolBarGoUp_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if( e.Button == toolBarButtonGo )
			{
				DoGoButton();
			}
			else if( e.Button == toolBarButtonUp )
			{
				DoUpButton();
			}
		}
		#endregion

	}

	#endregion // details
}
