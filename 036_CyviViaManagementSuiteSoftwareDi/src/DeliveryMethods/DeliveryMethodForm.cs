/*
 * Hosts the delivery-methods panel: a TreeListControl rooted at one static
 * DeliveryMethodsRootNode, a shared image list loaded from the resources folder, and a toolbar
 * whose New drop-down creates multicast, push-and-pull, push or pull methods. Both creation and
 * property editing go through EditDeliveryMethod, which shows a property sheet driven by a
 * DeliveryMethodManager and a type-specific XML layout, then refreshes the root and reselects the
 * item. Delete and Properties are re-enabled from the selection and the nodes' rights every time
 * the list selection changes. ShowError, ShowWarning and HandleException are static so the node
 * classes can report through them too.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.ldPropertySheet;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods
{
	/// <summary>
	/// Tool form listing the delivery methods.
	/// </summary>

	[DesignerCategory("Form")]	
	
	public class DeliveryMethodForm : ToolForm
	{
		/// <summary>
		/// Static, and replaced by each form's InitializeTreeView. The static EditDeliveryMethod
		/// refreshes whichever root was set last, so a form must have been built before it reaches
		/// its OK branch.
		/// </summary>
		private static DeliveryMethodsRootNode _rootNode			= null;
		
		/// <summary>
		/// An image index is a position in this array: the root is 0, the four types are 1 to 4,
		/// and 5 to 7 share one bitmap. If a bitmap fails to load it is logged and skipped, so
		/// every later image moves down one index.
		/// </summary>
		private static readonly string[] bitmaps =							
		{
			"swdDeliveryMethods.bmp",																//Root bitmap
			"swdMulticast.bmp", "swdPushPull.bmp", "swdPush.bmp", "swdPull.bmp",					//Types
			"MyDeliveryMethod.bmp", "MyDeliveryMethod.bmp", "MyDeliveryMethod.bmp"					//Synch Types
		};

		/// <summary>
		/// Shared by all instances. It is filled once by LoadViewImageList and reused after that.
		/// </summary>
		private static ImageList viewImageList						= new ImageList();
				
		private CyviVia.ManagementSuite.WinConsole.TreeListControl treeListControl;
        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.ImageList toolBarImageList;
        private System.Windows.Forms.ToolBarButton newMethodToolBarButton;
        private System.Windows.Forms.ToolBarButton deleteToolBarButton;
        private System.Windows.Forms.ToolBarButton propertiesToolBarButton;
        private System.Windows.Forms.ToolBarButton seperator;
        private System.Windows.Forms.ToolBarButton refreshToolBarButton;
        private System.Windows.Forms.ToolBarButton helpbtn;
        private System.Windows.Forms.ImageList deliveryMethodsImageList;
		private System.Windows.Forms.ContextMenu deliveryMethodContextMenu;
		private System.Windows.Forms.MenuItem multicastMenuItem;
		private System.Windows.Forms.MenuItem pushPullMenuItem;
		private System.Windows.Forms.MenuItem pushMenuItem;
		private System.Windows.Forms.MenuItem pullMenuItem;
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Create toolbar and toolbar buttons
        /// </summary>
        protected void InitializeToolBar()
		{
			// The images are loaded first. The Tag strings set below match the ToolBarTags
			// constants and the names DeliveryMethodNode.SupportedToolBarButtons returns.
			LoadToolbarImageList();

			newMethodToolBarButton.Tag				= "New";
			newMethodToolBarButton.ToolTipText		= L10n.GetString( "ToolBar.NewDeliveryMethod" );

			refreshToolBarButton.Tag				= "Refresh";
			refreshToolBarButton.ToolTipText		= L10n.GetString( "ToolBar.Refresh" );

			deleteToolBarButton.Tag					= "Delete";
			deleteToolBarButton.ToolTipText			= L10n.GetString( "ToolBar.Delete" );

			propertiesToolBarButton.Tag				= "Properties";
			propertiesToolBarButton.ToolTipText		= L10n.GetString( "ToolBar.Properties" );

			treeListControl.FixedToolBarButtons = new string[] { "Refresh" };

			helpbtn.ToolTipText						= L10n.GetString( "ToolBar.Help" );

			multicastMenuItem.Text					= L10n.GetString( "ToolBar.NewMethod.Multicast" );
			pushPullMenuItem.Text					= L10n.GetString( "ToolBar.NewMethod.PushAndPull" );
			pushMenuItem.Text						= L10n.GetString( "ToolBar.NewMethod.Push" );
			pullMenuItem.Text						= L10n.GetString( "ToolBar.NewMethod.Pull" );


			//para6 and 6a  grey out toolbar buttons if user does not have the privelege
			if(!RightsHelper.CanEditDeliveryMethod())
			{
				// Without the general edit right, New and Delete start out disabled.
				// UpdateToolbarButtons later sets Delete again from the selection and each node's
				// CanDelete, but it never touches New.
				newMethodToolBarButton.Enabled		= false;
				deleteToolBarButton.Enabled			= false;
			}

		}

        /// <summary>
        /// Intializes the imagelist to use for the tree and list views.
        /// </summary>
		private void InitializeImageList()
		{
			// Overwrites the deliveryMethodsImageList that InitializeTreeView assigned, so this
			// must run after InitializeTreeView for the loaded bitmaps to take effect.
			viewImageList				= LoadViewImageList();
			treeListControl.ViewImageList			= viewImageList;
		}

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public DeliveryMethodForm()
		{
		
			InitializeComponent();

			Text		= L10n.GetString( "Tab.DeliveryMethods" );


			// The tree must exist before the image list and toolbar steps, which both work on
			// treeListControl.
			InitializeTreeView();		// Creates the tree to be displayed in the treeListControl

			/*Initilaize ImageLists for treeview and control*/
			InitializeImageList();		// ImageList to be displayed in the ListView
			InitializeToolBar();
			// Sets Delete and Properties from whatever is selected once the tree is built,
			// overriding the Delete state InitializeToolBar just set.
			UpdateToolbarButtons();

			((ListView)treeListControl.ListView).SelectedIndexChanged += new EventHandler(listSelectionChanged);
		}

        /// <summary>
        /// Loads images from disk into an imagelist, or returns imagelist.
        /// </summary>
        /// <returns></returns>
		internal static ImageList LoadViewImageList()
		{
			// A non-empty list means an earlier call loaded at least one bitmap, so it is returned
			// unchanged. If every bitmap failed, the next call tries the whole load again.
			if(viewImageList.Images.Count>0)
			{
				return viewImageList;
			}
			
			viewImageList.ColorDepth			= ColorDepth.Depth32Bit;
			viewImageList.TransparentColor		= Color.Fuchsia;
			viewImageList.ImageSize				= new Size(18, 18);
			// Bitmaps are read from a fixed folder under the application's startup directory.
			string path							= Application.StartupPath + "\\resources\\softwaredistribution\\";
			
			foreach(string bmp in bitmaps)
			{
				try
				{
					using(Bitmap image = new Bitmap(path + bmp))
					{
						viewImageList.Images.Add(new Bitmap(image));
					}
				}
				catch(Exception exception)
				{
					RollingLog.Log(String.Format("Error loading bitmap {0}, {1}", path + bmp, exception.ToString()));
				}
			} // end foreach()
			
			return viewImageList;
		} // end LoadViewImageList()

		private void LoadToolbarImageList()
		{
			string path							= Application.StartupPath + "\\resources\\softwaredistribution\\";
			toolBarImageList.ColorDepth			= ColorDepth.Depth32Bit;
			toolBarImageList.TransparentColor	= Color.Fuchsia;
			toolBarImageList.ImageSize			= new Size(18, 18);

			try
			{
				// Clearing first keeps repeated calls from appending duplicates. One failing
				// bitmap aborts the rest of the block, so every image after it is missing.
				toolBarImageList.Images.Clear();
				using(Bitmap image = new Bitmap(path + "swdNewPackage.bmp")) toolBarImageList.Images.Add(new Bitmap(image));	//NewPackage
				using(Bitmap image = new Bitmap(path + "delete.bmp")) toolBarImageList.Images.Add(new Bitmap(image));			//Delete
				using(Bitmap image = new Bitmap(path + "Properties.bmp")) toolBarImageList.Images.Add(new Bitmap(image));		//Properties
				using(Bitmap image = new Bitmap(path + "refresh.bmp")) toolBarImageList.Images.Add(new Bitmap(image));			//Refresh
				using(Bitmap image = new Bitmap(path + "help.bmp")) toolBarImageList.Images.Add(new Bitmap(image));			//Help
			}
			catch(Exception exception)
			{
				RollingLog.Log(exception.ToString());
			}
		}

		/// <summary>
		/// Clean up any resources begin used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Intializes rootnode and adds it to the tree.
        /// </summary>
		protected void InitializeTreeView()
		{
			// A temporary list; InitializeImageList replaces it straight after.
			treeListControl.ViewImageList			= deliveryMethodsImageList;

			treeListControl.TreeView.Nodes.Clear();

			// Replaces the static root, so any earlier form's root stops being the one
			// EditDeliveryMethod refreshes.
			_rootNode								= new DeliveryMethodsRootNode(L10n.GetString( "Tab.DeliveryMethods" ));

			treeListControl.SetRootTreeNodes(_rootNode);
			treeListControl.TreeView.ShowPlusMinus	= true;
			treeListControl.TreeView.ShowRootLines	= true;

			// The children are loaded before expanding so the first level is visible at once.
			_rootNode.Refresh();
			_rootNode.Expand();
		}
		#endregion

        /// <summary>
        /// Refreshes the currently selected node, or the treeView if nothing is selected.
        /// </summary>
		private void RefreshSelectedNode()
		{
			if(treeListControl.SelectedNodes != null && treeListControl.SelectedNodes.Count > 0)
			{
				// Only the first selected node is considered. A selected delivery method refreshes
				// its parent group, which reloads the method's siblings as well; a selected group
				// refreshes itself.
				TreeListNode node	= treeListControl.SelectedNodes[0];

				if(node is DeliveryMethodNode)
				{
					node = node.Parent;
				}

				node.Refresh();
				return;
			}

			// If nothing is selected in the list but the list has focus, the tree's current node
			// is refreshed instead.
			if(treeListControl.ListView.Focused && treeListControl.TreeView.SelectedNode != null)
			{
				treeListControl.TreeView.SelectedNode.Refresh();
			}

			return;
		}

        /// <summary>
        /// Called by the framework to refresh this panel.
        /// </summary>
		protected override void OnRefresh()
		{
			RefreshSelectedNode();
		}
       
        /// <summary>
        /// C# IDE Generated
        /// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeliveryMethodForm));
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.newMethodToolBarButton = new System.Windows.Forms.ToolBarButton();
            this.deliveryMethodContextMenu = new System.Windows.Forms.ContextMenu();
            this.multicastMenuItem = new System.Windows.Forms.MenuItem();
            this.pushPullMenuItem = new System.Windows.Forms.MenuItem();
            this.pushMenuItem = new System.Windows.Forms.MenuItem();
            this.pullMenuItem = new System.Windows.Forms.MenuItem();
            this.deleteToolBarButton = new System.Windows.Forms.ToolBarButton();
            this.propertiesToolBarButton = new System.Windows.Forms.ToolBarButton();
            this.seperator = new System.Windows.Forms.ToolBarButton();
            this.refreshToolBarButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarImageList = new System.Windows.Forms.ImageList(this.components);
            this.treeListControl = new CyviVia.ManagementSuite.WinConsole.TreeListControl();
            this.deliveryMethodsImageList = new System.Windows.Forms.ImageList(this.components);
            this.helpbtn = new System.Windows.Forms.ToolBarButton();
            this.SuspendLayout();
            // 
            // toolBar
            // 
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.newMethodToolBarButton,
            this.deleteToolBarButton,
            this.propertiesToolBarButton,
            this.seperator,
            this.refreshToolBarButton,
            this.helpbtn});
            this.toolBar.ImageList = this.toolBarImageList;
            this.toolBar.Name = "toolBar";
            this.toolBar.TabStop = true;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // newMethodToolBarButton
            // 
            this.newMethodToolBarButton.DropDownMenu = this.deliveryMethodContextMenu;
            resources.ApplyResources(this.newMethodToolBarButton, "newMethodToolBarButton");
            this.newMethodToolBarButton.Name = "newMethodToolBarButton";
            this.newMethodToolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            // 
            // deliveryMethodContextMenu
            // 
            this.deliveryMethodContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.multicastMenuItem,
            this.pushPullMenuItem,
            this.pushMenuItem,
            this.pullMenuItem});
            // 
            // multicastMenuItem
            // 
            this.multicastMenuItem.Index = 0;
            resources.ApplyResources(this.multicastMenuItem, "multicastMenuItem");
            this.multicastMenuItem.Click += new System.EventHandler(this.multicastMenuItem_Click);
            // 
            // pushPullMenuItem
            // 
            this.pushPullMenuItem.Index = 1;
            resources.ApplyResources(this.pushPullMenuItem, "pushPullMenuItem");
            this.pushPullMenuItem.Click += new System.EventHandler(this.pushPullMenuItem_Click);
            // 
            // pushMenuItem
            // 
            this.pushMenuItem.Index = 2;
            resources.ApplyResources(this.pushMenuItem, "pushMenuItem");
            this.pushMenuItem.Click += new System.EventHandler(this.pushMenuItem_Click);
            // 
            // pullMenuItem
            // 
            this.pullMenuItem.Index = 3;
            resources.ApplyResources(this.pullMenuItem, "pullMenuItem");
            this.pullMenuItem.Click += new System.EventHandler(this.pullMenuItem_Click);
            // 
            // deleteToolBarButton
            // 
            resources.ApplyResources(this.deleteToolBarButton, "deleteToolBarButton");
            this.deleteToolBarButton.Name = "deleteToolBarButton";
            // 
            // propertiesToolBarButton
            // 
            resources.ApplyResources(this.propertiesToolBarButton, "propertiesToolBarButton");
            this.propertiesToolBarButton.Name = "propertiesToolBarButton";
            // 
            // seperator
            // 
            this.seperator.Name = "seperator";
            this.seperator.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // refreshToolBarButton
            // 
            resources.ApplyResources(this.refreshToolBarButton, "refreshToolBarButton");
            this.refreshToolBarButton.Name = "refreshToolBarButton";
            // 
            // toolBarImageList
            // 
            this.toolBarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.toolBarImageList, "toolBarImageList");
            this.toolBarImageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // treeListControl
            // 
            this.treeListControl.CanKeyboardPaste = true;
            resources.ApplyResources(this.treeListControl, "treeListControl");
            this.treeListControl.FixedToolBarButtons = new string[0];
            this.treeListControl.Name = "treeListControl";
            this.treeListControl.ToolBar = this.toolBar;
            this.treeListControl.ViewImageList = null;
            // 
            // deliveryMethodsImageList
            // 
            this.deliveryMethodsImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.deliveryMethodsImageList, "deliveryMethodsImageList");
            this.deliveryMethodsImageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // helpbtn
            // 
            resources.ApplyResources(this.helpbtn, "helpbtn");
            this.helpbtn.Name = "helpbtn";
            // 
            // DeliveryMethodForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.treeListControl);
            this.Controls.Add(this.toolBar);
            this.Name = "DeliveryMethodForm";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        /// <summary>
        /// Creates a new delivery method using the specified type and consoleUserId 
        /// </summary>
        /// <param name="type">Type of delivery</param>
        /// <param name="consoleUserIdn">Consoleuser id of the delivery method</param>
        internal static void NewDeliveryMethod( DELIVERY_METHODS type, int consoleUserIdn )
		{
			// When the owner no longer exists, the user is warned and the whole tree is rebuilt,
			// and no DeliveryMethod is created.
			if ( !User.UserExists( consoleUserIdn ) )
			{
				ShowWarning( L10n.GetString( "Error.UserDoesNotExist" ) );
				DeliveryMethodsRootNode.RefreshAll();
				return;
			}
			
			// Built without an id. It is therefore passed to EditDeliveryMethod with a null path,
			// because there is no existing tree position to reselect.
			DeliveryMethod newMethod	= new DeliveryMethod ( Global.ConnectionString );
			newMethod.Type				= type;
			newMethod.ConsoleUserIdn    = consoleUserIdn;
            
			newMethod.SetDefaultName(); //Set the default name to some thing approperate to the type so the user doesn't have to retype it

			EditDeliveryMethod( newMethod, null );
		}

		internal static bool VerifyDeliveryMethodExists( int id )
		{
			try
			{
				// Loading by id is the existence probe, and the object itself is discarded. A
				// WarningException means the method is missing and shows a warning; any other
				// failure opens ErrorForm. Both cases return false.
				DeliveryMethod d = new DeliveryMethod( Global.ConnectionString, id );
			}
			catch( Exception e )
			{
				if (e is Business.WarningException) // it doesn't exist
				{
					ShowWarning(e.Message);
				}
				else 
				{
					ErrorForm.ShowError( e, e.Message );
				}

				return false;
			}
		
			return true;
		}

        /// <summary>
        /// Handles click event for MulticastMenuItem Menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void multicastMenuItem_Click(object sender, System.EventArgs e)
		{
			// GetSelectedUser decides the owner of the new method.
			NewDeliveryMethod( DELIVERY_METHODS.ldMulticast, GetSelectedUser() );
		}

		private void pushPullMenuItem_Click(object sender, System.EventArgs e)
		{
			NewDeliveryMethod( DELIVERY_METHODS.ldPushAndPull, GetSelectedUser() );
		}

		private void pushMenuItem_Click(object sender, System.EventArgs e)
		{
			NewDeliveryMethod( DELIVERY_METHODS.ldPush, GetSelectedUser() );
		}

		private void pullMenuItem_Click(object sender, System.EventArgs e)
		{
			NewDeliveryMethod( DELIVERY_METHODS.ldPull, GetSelectedUser() );
		}		

        /// <summary>
        /// Gets the ConsoleUserId of the selected node in the tree list view
        /// </summary>
        /// <returns></returns>
		private int GetSelectedUser()
		{
			// For example, a selected DeliveryMethodGroup with ConsoleUserIdn 7 gives 7. A
			// selected DeliveryMethodNode matches neither group type, so the result falls back to
			// the logged-in user's ID.
			TreeListNodeCollection selectedNodes		= treeListControl.SelectedNodes;

			if(selectedNodes != null && selectedNodes.Count > 0)
			{
				TreeListNode node						= selectedNodes[0];
				
				if(node is DeliveryMethodGroup)
				{
					return (node as DeliveryMethodGroup).ConsoleUserIdn;
				}

				if(node is FilteredDeliveryMethodsGroup)
				{
					return (node as FilteredDeliveryMethodsGroup).ConsoleUserId;
				}
			}

			return Global.MainForm.User.ID; // if nothing else fits default to viewUser
		}

		private bool IsDeliveryMethodNodeSelected()
		{
			try
			{
				// A null SelectedNodes throws here and is caught below, so it yields false.
				if (treeListControl.SelectedNodes.Count > 0)
				{
					if (treeListControl.SelectedNodes[0] is DeliveryMethodNode)
					{
						return true;
					}
				}

				return false;
			}
			catch(Exception)
			{
				return false;
			}
		}
		#region SelectedIndexChanged
		/// <summary>
		/// Triggered when a configuration is in the listview is selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void listSelectionChanged(object sender, EventArgs args)
		{
			UpdateToolbarButtons();
		}
		#endregion		
	
		/// <summary>
		/// Determine whether this particular form has actual data selected
		/// and if the data is in the proper state
		/// </summary>
		public void UpdateToolbarButtons()
		{

			// Both buttons are reset first so that no state from the previous selection survives.
			deleteToolBarButton.Enabled		= false;
			propertiesToolBarButton.Enabled	= false;

			
			//if we have a delivery method selected
			if ( IsDeliveryMethodNodeSelected() )
			{                	
				// Only the first node's type is checked, but deletion needs CanDelete on every
				// selected node.
				if(CanAllSelectedNodesDeleted()) 
				{
			    	deleteToolBarButton.Enabled =true;
                }

				// Enable properties if only one delivery method is selected.
				if (treeListControl.SelectedNodes.Count == 1)
				{
					// Properties edits a single method, so it needs exactly one selected node.
					propertiesToolBarButton.Enabled = true;    
				}

			}   
		}
        /// <summary>
        /// Return true if the selected nodes can be deleted, otherwise return false;
        /// </summary>
        /// <returns></returns>
        bool CanAllSelectedNodesDeleted()
        {
            // For example, with three nodes selected where the second lacks CanDelete, the loop
            // returns false at i = 1.
            int Count = treeListControl.SelectedNodes.Count;
			if (Count == 0) return false;
            for(int i = 0; i < Count; i++)
            {
                if (!treeListControl.SelectedNodes[i].CanDelete)
           			{
					    return false;
				    } 
            }
            return true;

        }

		/// <summary>
		/// Triggered when a button is clicked on the toolbar.
		/// </summary>
		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if(refreshToolBarButton == e.Button)
			{
				RefreshSelectedNode();
			}
			else if(deleteToolBarButton == e.Button)
			{
				//Execute delete code
				treeListControl.ExecuteWinContextMenuItem("MenuItem.Delete");
			}
			else if(newMethodToolBarButton == e.Button)
			{
				// A click on the button body, not its arrow, opens the same type menu at the
				// control's top-left corner.
				deliveryMethodContextMenu.Show(treeListControl, new Point(0,0));
            }
			else if(propertiesToolBarButton == e.Button)
			{
				if (IsDeliveryMethodNodeSelected())
				{
					// IsDeliveryMethodNodeSelected has already confirmed the first node's type, so
					// this cast does not give null.
					DeliveryMethodNode node	= treeListControl.SelectedNodes[0] as DeliveryMethodNode;
					EditDeliveryMethod(node.Method, node.FullyQualifiedPath);
				}
			}

			else if (helpbtn == e.Button)
			{
				LaunchHelp();
			}
			else
			{
				// Any button not matched above raises an exception, including the separator.
				throw new ArgumentException( );
			}
		}

		private void LaunchHelp()
		{
			CyviVia.ManagementSuite.WinConsole.Help.HelpApi.Help.ShowHelp(CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.TaskDeliveryMethods);

		}
		#region Menu and Toolbar Options (Events)

		#region Launch Delivery Method Wizard

        /// <summary>
        /// Launch Delivery Method Properties
        /// </summary>
        /// <param name="method"></param>
        /// <param name="fullPath"></param>
		public static void EditDeliveryMethod( DeliveryMethod method, string fullPath )
		{
			try
			{
				// The manager and the sheet refer to each other. The link is cleared after the
				// dialog closes.
				DeliveryMethodManager manager	= new DeliveryMethodManager( method );

				ldPropertySheetDialog propertySheet = new ldPropertySheetDialog();
				try
				{
					manager.Dialog					= propertySheet;
					propertySheet.panelManager		= manager;
					propertySheet.Text				= (DeliveryMethodTypes.MethodPropertySheetTitle( manager.Type ));
					// The sheet's title and its XML page layout both depend on the manager's delivery
					// method type.
					propertySheet.LoadXMLFile(Application.StartupPath + "\\resources\\SoftwareDistribution\\" + DeliveryMethodTypes.DeliveryMethodXMLFile( manager.Type ));
					propertySheet.SheetTitle		= L10n.GetString( "Label.DeliveryMethodProperties" );
					propertySheet.SetSheetTitleImage( Application.StartupPath + "\\resources\\SoftwareDistribution\\swdHeader696.bmp" );

					if (DialogResult.OK == propertySheet.ShowDialog())
					{
						// Only an OK result refreshes the tree and reselects the item; a cancel leaves
						// the tree as it was.
						_rootNode.Refresh(); //Because the hierarcy might change by changing the owner we refresh the entire root tree
						
						if(method.ConsoleUserIdn != manager.ConsoleUserIdn)
						{
							// An owner change moves the method to another group, so the old path is
							// dropped and null is passed instead.
							fullPath = null;
						}

						_rootNode.SelectDeliveryMethod(   fullPath, manager );
						
					}
				}
				finally
				{
					// Runs after OK, cancel or an exception, before HandleException is reached.
					manager.Dialog = null;
					propertySheet.CloseDialog();
				}
			}
			catch (Exception e)
			{
				HandleException(e);
			}
		}
        /// <summary>
        /// Display error message
        /// </summary>
        /// <param name="message">error message</param>
		internal static void ShowError(string message)
		{
			MessageBox.Show(message,
				L10n.GetString("Tab.DeliveryMethods"), 
				MessageBoxButtons.OK, 
				MessageBoxIcon.Error);
		}

        /// <summary>
        /// Display warning message
        /// </summary>
        /// <param name="message">warning message</param>
		internal static void ShowWarning(string message)
		{
			MessageBox.Show(message, 
				L10n.GetString("Tab.DeliveryMethods"), 
				MessageBoxButtons.OK, 
				MessageBoxIcon.Warning);
		}

        /// <summary>
        /// Error Processing Method
        /// </summary>
        /// <param name="ex">Exception</param>
		internal static void HandleException(Exception ex)
		{
			//Handles errors passed as exceptions by the business layer

			if (ex is ValidationException)
				ShowError(ex.Message);
			else if (ex is Business.WarningException)
				ShowWarning(ex.Message);
			else //Catch all others
				ErrorForm.ShowError(ex, ex.Message);

		}
		#endregion

		private void ApplyRBAOnToolBarButtons()
		{
		}
		#endregion

		public class ToolBarTags
		{
			/// <summary>
			/// The values are the same strings assigned as button Tags in InitializeToolBar.
			/// </summary>
			public const string RefreshTag				= "Refresh";
			public const string DeleteTag				= "Delete";
			public const string PropertiesTag			= "Properties";
			public const string NewTag					= "New";
			public const string HelpTag					= "Help";
		}
	}

}
