/*
 * Dialog that lists every source path included on the preferred-server panel, lets the user tick
 * paths, and tests each ticked path on its own thread. Initialize builds one row per source path
 * and stores in its Tag a UNCWriteContainer that pairs the path with the dialog's UNC user name
 * and password and with this form as the status callback. A test run takes a snapshot of the
 * checked rows into CheckedPaths, stamps each container with its row index and starts a
 * UNCPathProcessor thread for it. Workers report back through StatusMessage, which moves to the UI
 * thread and writes the text into that row's status column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
	/// <summary>
	/// Summary description for PSTargetPathsTest.
	/// </summary>
	public class PreferredServerPathsTest : System.Windows.Forms.Form, IStatusCallback
	{
		/// <summary>
		/// Sub-item order per row, as Initialize adds them: share at 0 (the item text), derived
		/// path 1, source path 2, status 3.
		/// </summary>
		private const int StatusColumnOffset = 3;

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button buttonTest;
		private System.Windows.Forms.ListView listViewTargetPaths;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderShare;
		private System.Windows.Forms.ColumnHeader columnHeaderStatus;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonCheckAll;
		private System.Windows.Forms.Button buttonUncheckAll;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelPreferredServerInfo;
		private System.Windows.Forms.ColumnHeader columnHeaderSharePath;

		#region Member Variables
		private PreferredServerPanelManager _manager;

		/// <summary>
		/// Cached snapshot of the checked rows. Setting it to null forces a rebuild from the
		/// current check boxes on the next read, which buttonTest_Click does before every run.
		/// </summary>
		private System.Collections.ArrayList _checkedPaths;
		private List<FileReplSourcePath> _sourcePaths;
		private object _oSync;
		#endregion // end Member Variables

		#region Properties
		public UNCShareInfo ShareInfo { get; set; }

		public PreferredServerPanelManager Manager
		{
			get
			{
				return _manager;
			}
			set
			{
				_manager = value;
			}
		}

		public ArrayList CheckedPaths
		{
			get
			{
				// The list holds ListViewItem objects in list order, not paths.
				if ( _checkedPaths == null )
				{
					_checkedPaths = new ArrayList();

					for ( int i = 0; i < listViewTargetPaths.Items.Count; i++ )
					{
						// If it's checked, add it
						if ( listViewTargetPaths.Items[i].Checked )
							_checkedPaths.Add( listViewTargetPaths.Items[i] );
					} // end for
				} // end if

				return _checkedPaths;
			}
			set
			{
				_checkedPaths = value;
			}
		}

		public List<FileReplSourcePath> SourcePaths
		{
			get
			{
				// Built once from the Items of the manager's included source paths panel, taking
				// each row's SourcePathNode data. Because it is cached, later changes on that
				// panel are not picked up here.
				if ( _sourcePaths == null )
				{
					_sourcePaths = new List<FileReplSourcePath>();
					foreach ( WinConsoleListViewItem lvItem in Manager.PSSourcePathsPanel.IncludedSourcePaths.Items )
					{
						SourcePathNode node = lvItem.TreeNode as SourcePathNode;
						_sourcePaths.Add( node._data );
					} // end foreach
				} // end if
				return _sourcePaths;
			} // end property
		} // end property

		private string CurrentUNC
		{
			// Reads sub-item 1, the derived path, of the row RunTests assigned last.
			get { return CurrentTestItem.SubItems[1].Text; }
		}

		private int ItemIndex { get; set; } // end property

		private System.Windows.Forms.ListViewItem CurrentTestItem { get; set; }

		/// <summary>
		/// Created on first read and handed to every UNCPathProcessor, so all worker threads
		/// receive the same lock object.
		/// </summary>
		public object OSync
		{
			get
			{
				if ( _oSync == null )
				{
					_oSync = new object();
				} // end if
				return _oSync;
			}
		} // end property

		/// <summary>
		/// Stops at the first checked row. An empty list gives false.
		/// </summary>
		private bool AreSourcePathsChecked
		{
			get
			{
				bool areAnyChecked = false;

				// Loop thru the listview and look for a checkmark
				foreach ( ListViewItem lvi in listViewTargetPaths.Items )
				{
					if ( lvi.Checked )
					{
						areAnyChecked = true;
						break;
					} // end if
				} // end foreach
				return areAnyChecked;
			}
		} // end property
		#endregion // end Properties

		#region ctor
		public PreferredServerPathsTest( PreferredServerPanelManager manager, UNCShareInfo shareInfo )
		{
			// Manager and ShareInfo must be set before Initialize, which reads the source paths,
			// server name and credentials through them.
			Manager = manager;
			ShareInfo = shareInfo;

			InitializeComponent();
			Initialize();
		} // end ctor

		#endregion // end ctor

		#region Methods
		/// <summary>
		/// Initialize the listview with the data from the source paths
		/// </summary>
		private void Initialize()
		{
			foreach ( FileReplSourcePath source in this.SourcePaths )
			{
				// Create the listview item for the testing list
				ListViewItem lvi = new ListViewItem();

				// Create a new data container to share the individual
				// testing state.
				UNCShareInfo shareInfo = new UNCShareInfo( source.SourcePath, this.ShareInfo.UNCUsername, this.ShareInfo.UNCPassword );

				// The index passed here is replaced with the row's position by RunTests before
				// each run.
				UNCWriteContainer uncContainer = new UNCWriteContainer( this.Manager.PSCredentials.ServerName, shareInfo, -1, this );

				// Set the tag as the object that should be passed around
				// for the tests, this should eliminate any issues when we come
				// back from the tests to determine a specific result
				lvi.Tag = uncContainer;

				// Set up the test listview item
				lvi.Text = uncContainer.UNCDerivedShare;
				lvi.SubItems.Add( uncContainer.UNCDerivedPath );
				lvi.SubItems.Add( source.SourcePath );
				lvi.SubItems.Add(Strings.TargetPathStatusUnknown);

				listViewTargetPaths.Items.Add( lvi );
			} // end foreach

			// Set up the columns for the list view
			listViewTargetPaths.AutoResizeColumns( ColumnHeaderAutoResizeStyle.HeaderSize );
			
			this.ActiveControl = listViewTargetPaths;

			// Update the labelPreferredServerInfo
			labelPreferredServerInfo.Text 
				= string.Format( 
					Strings.PathTest_PreferredServerConnectionInfo, 
					this.Manager.PSCredentials.ServerName, 
					this.ShareInfo.UNCUsername );

			// All rows start checked. Clearing the cache first makes the next read of CheckedPaths
			// reflect the finished list.
			CheckedPaths = null;
			SetCheckedState( true );
			EnableDisableButtons();
		} // end Initialize()

		private void EnableDisableButtons()
		{
			// Check All and Uncheck All depend only on there being source paths. Test needs at
			// least one ticked row.
			bool isSourceListNotZero = SourcePaths.Count > 0;

			buttonCheckAll.Enabled = isSourceListNotZero;
			buttonUncheckAll.Enabled = isSourceListNotZero;

			buttonTest.Enabled = AreSourcePathsChecked;
		} // end method

		/// <summary>
		/// Compares every pair of checked rows by share text, ignoring case, and skips a row
		/// compared with itself by Index. Only one warning is shown, at the first duplicate found.
		/// </summary>
		private void CheckForIdenticalSources()
		{
			foreach ( ListViewItem item in CheckedPaths )
			{
				foreach ( ListViewItem innerItem in CheckedPaths )
				{
					if ( item.Text.ToLower() == innerItem.Text.ToLower() && item.Index != innerItem.Index )
					{
						MessageBox.Show( Strings.PathTest_PreferredServerDuplicateSources, Strings.MessageAuthenticationCaption, MessageBoxButtons.OK );
						return;
					} // end if
				} // end inner foreach
			} // end outer foreach
		} // end method

		/// <summary>
		/// Run each of the tests that are currently checked in the listview control
		/// </summary>
		private void RunTests()
		{
			// Starts one thread per checked row without waiting for any of them, so the method
			// returns before the tests end and results arrive later through StatusMessage. An
			// exception while starting a run is shown in the status of the row whose index was
			// assigned last.
			try
			{
				foreach ( ListViewItem myItem in CheckedPaths )
				{
					// Update this so the SubItem references have a common
					// place to get the data
					CurrentTestItem = myItem;

					// always update the itemindex for listview
					ItemIndex = myItem.Index;

					UNCWriteContainer uncWriteContainer = myItem.Tag as UNCWriteContainer;

					// The container carries its row index to the worker, and StatusMessage uses
					// that index to find the row again.
					uncWriteContainer.ItemIndex = ItemIndex;
					UNCPathProcessor processor = new UNCPathProcessor( uncWriteContainer, OSync );
					new Thread( processor.Process ).Start();
				} // end foreach
			} // end try
			catch ( Exception e )
			{
				StatusMessage( e.Message.ToString().TrimEnd(), ItemIndex );
			} // end outer catch
		} // end RunTests()
		#endregion // end Methods

		#region Event Handlers
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		private void buttonTest_Click(object sender, System.EventArgs e)
		{
			// Takes a new snapshot so rows ticked or unticked since the last run are included or
			// left out.
			CheckedPaths = null;
			RunTests();
		}

		private void buttonUncheckAll_Click(object sender, System.EventArgs e)
		{
			SetCheckedState(false);
			EnableDisableButtons();
		}

		private void buttonCheckAll_Click(object sender, System.EventArgs e)
		{
			SetCheckedState(true);
			EnableDisableButtons();
		}

		private void SetCheckedState( bool bCheck )
		{
			foreach (ListViewItem myItem in listViewTargetPaths.Items)	
				myItem.Checked = bCheck;
		} // end SetCheckedState

		// Handles events from worker through cross-thread invoke
		/// <summary>
		/// Handle a message from the testing thread indicating a status has happened
		/// </summary>
		/// <param name="message">Status Text Message</param>
		/// <param name="index">Respective index of the listview item to associate the message with</param>
		public void StatusMessage( string message, int index )
		{
			// Calls from worker threads are queued onto the UI thread with BeginInvoke, which does
			// not block the worker. The queued call then comes back here on the UI thread and
			// skips this branch.
			if ( this.InvokeRequired)
			{
				// We're not in the UI thread, so we need to call BeginInvoke
				BeginInvoke( new StatusMessageDelegate( StatusMessage ), new object[] { message, index });
				return;
			} // end if

			// Must be in the UI thread, so we can directly update the status
			lock( this )
			{
				// Only rows in the current snapshot are searched, so a status for a row unticked
				// and left out by a newer run is dropped.
				foreach ( ListViewItem myItem in CheckedPaths )
				{
					if ( myItem.Index == index )
					{
						myItem.SubItems[StatusColumnOffset].Text = message;
						break;
					} // end if
				} // end foreach
			} // end lock
		} // end StatusMessage()

		private void listViewTargetPaths_SelectedIndexChanged( object sender, EventArgs e )
		{
			EnableDisableButtons();
		} // end method

		private void listViewTargetPaths_ItemChecked( object sender, ItemCheckedEventArgs e )
		{
			EnableDisableButtons();
		} // end method 
		#endregion // end Event Handlers

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null)
					components.Dispose();

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferredServerPathsTest));
			this.buttonTest = new System.Windows.Forms.Button();
			this.listViewTargetPaths = new System.Windows.Forms.ListView();
			this.columnHeaderShare = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderSharePath = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonCheckAll = new System.Windows.Forms.Button();
			this.buttonUncheckAll = new System.Windows.Forms.Button();
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelPreferredServerInfo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonTest
			// 
			resources.ApplyResources(this.buttonTest, "buttonTest");
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.UseVisualStyleBackColor = true;
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// listViewTargetPaths
			// 
			resources.ApplyResources(this.listViewTargetPaths, "listViewTargetPaths");
			this.listViewTargetPaths.CheckBoxes = true;
			this.listViewTargetPaths.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderShare,
            this.columnHeaderSharePath,
            this.columnHeaderName,
            this.columnHeaderStatus});
			this.listViewTargetPaths.HideSelection = false;
			this.listViewTargetPaths.Name = "listViewTargetPaths";
			this.listViewTargetPaths.UseCompatibleStateImageBehavior = false;
			this.listViewTargetPaths.View = System.Windows.Forms.View.Details;
			this.listViewTargetPaths.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewTargetPaths_ItemChecked);
			this.listViewTargetPaths.SelectedIndexChanged += new System.EventHandler(this.listViewTargetPaths_SelectedIndexChanged);
			// 
			// columnHeaderShare
			// 
			resources.ApplyResources(this.columnHeaderShare, "columnHeaderShare");
			// 
			// columnHeaderSharePath
			// 
			resources.ApplyResources(this.columnHeaderSharePath, "columnHeaderSharePath");
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Tag = "";
			resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
			// 
			// columnHeaderStatus
			// 
			resources.ApplyResources(this.columnHeaderStatus, "columnHeaderStatus");
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonCheckAll
			// 
			resources.ApplyResources(this.buttonCheckAll, "buttonCheckAll");
			this.buttonCheckAll.Name = "buttonCheckAll";
			this.buttonCheckAll.UseVisualStyleBackColor = true;
			this.buttonCheckAll.Click += new System.EventHandler(this.buttonCheckAll_Click);
			// 
			// buttonUncheckAll
			// 
			resources.ApplyResources(this.buttonUncheckAll, "buttonUncheckAll");
			this.buttonUncheckAll.Name = "buttonUncheckAll";
			this.buttonUncheckAll.UseVisualStyleBackColor = true;
			this.buttonUncheckAll.Click += new System.EventHandler(this.buttonUncheckAll_Click);
			// 
			// labelTitle
			// 
			resources.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.Name = "labelTitle";
			// 
			// labelDescription
			// 
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.Name = "labelDescription";
			// 
			// labelPreferredServerInfo
			// 
			resources.ApplyResources(this.labelPreferredServerInfo, "labelPreferredServerInfo");
			this.labelPreferredServerInfo.Name = "labelPreferredServerInfo";
			// 
			// PreferredServerPathsTest
			// 
			this.AcceptButton = this.buttonTest;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.labelPreferredServerInfo);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.buttonUncheckAll);
			this.Controls.Add(this.buttonCheckAll);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.listViewTargetPaths);
			this.Controls.Add(this.buttonTest);
			this.Name = "PreferredServerPathsTest";
			this.ShowIcon = false;
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		/// <summary>
		/// Signature used to queue StatusMessage onto the UI thread.
		/// </summary>
		private delegate void StatusMessageDelegate( string message, int index );
	} // end Form PSTargetPathstest
} // end namespace
