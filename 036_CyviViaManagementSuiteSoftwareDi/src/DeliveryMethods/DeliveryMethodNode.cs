/*
 * Wraps one DeliveryMethod business object as a tree node and passes its fields through as
 * read-only properties. Edit, delete, rename, cut and drag all depend on
 * RightsHelper.CanEditDeliveryMethod for this particular method. Copy instead depends on the
 * user's general rights. Renames and owner changes rebuild the whole tree from
 * DeliveryMethodsRootNode inside a TreeRefresh bracket, and Properties opens
 * DeliveryMethodForm.EditDeliveryMethod.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods
{
	/// <summary>
	/// Tree node representing a single delivery method.
	/// </summary>
	public class DeliveryMethodNode : TreeListNode
	{
		
		/// <summary>
		/// Set only by the constructor, and every pass-through property reads from it.
		/// </summary>
		DeliveryMethod _method;
	
		public DeliveryMethod Method
		{
			get
			{
				return _method;
			}
		}

		public string Name
		{
			get
			{
				return _method.Name;
			}
		}

		public string Description
		{
			get
			{
				return _method.Description;
			}
		}
		
		public string Owner
		{
			get
			{
				return _method.Owner;
			}
		}

		public string LastSavedBy
		{
			get
			{
				return _method.LastSavedBy;
			}
		}

		public string LastSavedDate
		{
			get
			{
				return _method.LastSavedDate;
			}
		}

		public string SourceCore
		{
			get
			{
				return _method.SourceCore;
			}
		}

		public int Revision
		{
			get
			{
				return _method.Revision;
			}
		}

		public string SyncEnabledAsString
		{
			get
			{
				return _method.SyncEnabledAsString;
			}
		}

		public bool CanEdit
		{
			get
			{
				return HasRight;
			}
		}

		/// <summary>
		/// Several capabilities share this one per-method check, so changing it changes edit,
		/// delete, rename, cut and drag together.
		/// </summary>
		public override bool HasRight
		{
			get 
			{
				return RightsHelper.CanEditDeliveryMethod(_method._eDeliveryMethod);
			}
		}
       
		/// <summary>
		/// Control whether the item can be dragged
		/// </summary>
		protected override bool CanItemDrag
		{
			get
			{
				return HasRight;
			}
		}		

		/// <summary>
		/// Constructor
		/// </summary>
		public DeliveryMethodNode(DeliveryMethod method)
			: base(method.Name, DeliveryMethodImages.ImageIndexFromType( method.Type ), DeliveryMethodImages.ImageIndexFromType( method.Type ))
		{
			// The base call has already read method.Name and method.Type, so a null method fails
			// before this assignment. The same image index is given for the normal and selected
			// states.
			_method = method;
		

		}

		/// <summary>
		/// Returns true whenever the control or its selection is null, so only a non-null selection
		/// of zero or one node gives false. For example, two selected nodes give true.
		/// </summary>
		public bool AreMultipleDeliveyMethodsSelected()
		{	
			// if at most one delivery method is selected return false, otherwise return true
			if(TreeListControl != null && TreeListControl.SelectedNodes != null && TreeListControl.SelectedNodes.Count <= 1)
				return false;
			return true;
		}



		/// <summary>
		/// Called just before a context menu is show. Allows you to add menu items.
		/// </summary>
		/// <param name="menu">The menu to add menu items to.</param>
		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{
		}	

		public override bool CanProperties
		{ 
			get
			{
				return true;
			}
		}

		public override bool CanExport
		{
			get { return true; }
		}

		public override void OnInfoChanged(bool changedOwner)
		{
			base.OnInfoChanged (changedOwner);

			if(changedOwner) //If the user owned item changed then phys move it within the tree.
			{
				// An owner change can place the node under another owner's group, so the whole
				// tree is rebuilt from the root rather than just this node.
				TreeRefresh tr = new TreeRefresh(this.TreeView, DeliveryMethodsRootNode.RootNode);
			
				tr.BeginRefresh();

				DeliveryMethodsRootNode.RefreshAll();
			
				tr.EndRefresh();
	
			}
		}

		public override ManagementSuite.Data.Exportable ExportableItem
		{
			get
			{
				return _method.ExportableItem;
			}
		}
		
		/// <summary>
		/// Called by the shell when your plugins properties are to be displayed in the UI.
		/// This function will be invoked when someone selects your menu item off the nodes
		/// context menu.
		/// </summary>
		protected override void OnProperties()
		{
			DeliveryMethodForm.EditDeliveryMethod( Method, FullyQualifiedPath );
		}	

		public override bool CanDelete
		{
			get
			{
				return HasRight;
			}
		}

		public override bool CanRename
		{
			get
			{
				return HasRight;
			}
		}
		protected override bool OnRename(string text)
		{
			
			string oldName = _method.Name;
			// The refresh bracket is opened before the commit, so every exit path below must call
			// EndRefresh.
			TreeRefresh tr = new TreeRefresh(this.TreeView, DeliveryMethodsRootNode.RootNode);

			tr.BeginRefresh();
			
			try
			{
				_method.Name = text;
				_method.Commit();
			}
			catch(Exception e)
			{
				tr.EndRefresh();

				// Restores the in-memory name so that the object again matches what was last
				// committed. Returning false then lets the caller keep the old label.
				_method.Name = oldName;

				DeliveryMethodForm.HandleException(e);

				return false;
			}

			// Reached only after a successful commit.
			DeliveryMethodsRootNode.RefreshAll();
			
			tr.EndRefresh();

			return true;
		}
		public override bool CanItemCopy
		{
			get
			{
				// Copying uses the user's general rights, not this method's own right. It is
				// allowed if the user can edit either delivery methods or public ones, so copy can
				// be offered where cut and delete are not.
				return RightsHelper.CanEditDeliveryMethod() || RightsHelper.CanEditPublicDeliveryMethod();
			}
		}
		public override bool CanItemCut
		{
			get
			{
				return HasRight;
			}
		}
		
		public override string[] SupportedToolBarButtons
		{
			get
			{
				System.Collections.ArrayList supportedToolbarButtons = new System.Collections.ArrayList();

				// These strings match the Tag values set in DeliveryMethodForm.InitializeToolBar.
				// Properties is always offered, while New and Delete need the edit right on this
				// method.
				supportedToolbarButtons.Add("Properties");

				// if he can't edit it then he can't create or delete it
				if(RightsHelper.CanEditDeliveryMethod(_method._eDeliveryMethod))
				{
				
					supportedToolbarButtons.Add("New");
					supportedToolbarButtons.Add("Delete");
				}

				return (string[])supportedToolbarButtons.ToArray(typeof(string));
			}
		}
	}
}
