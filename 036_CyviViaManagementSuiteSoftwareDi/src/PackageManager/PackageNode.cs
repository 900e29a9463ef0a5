/*
 * Shows one distribution package as a console tree or list node. The node keeps a PackageSummary
 * and reads its display columns from that summary or from its exportable record, while heavier
 * actions go through the summary's FullPackage. Edit rights from RightsHelper decide which menu
 * items, toolbar buttons, rename, cut and delete are offered. Properties, rename and clone change
 * the stored package and then rebuild the summary or refresh the tree so the row matches it.
 * Delete is refused while the package still has dependency or conflict entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.SWD.Package.Data;
using CyviVia.SWD.Package.Business;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;
using PackageNotFoundException = CyviVia.ManagementSuite.SoftwareDistribution.Business.PackageNotFoundException;
using CustomGroup = CyviVia.ManagementSuite.WinConsole.Groups.CustomGroup;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	/// <summary>
	/// Represents a single package node.
	/// </summary>
	public class PackageNode : Member
	{
		/// <summary>
		/// Replaced after a properties edit or a rename; members read it at call time, so they
		/// always see the current summary.
		/// </summary>
		private PackageSummary _package;
		
		/// <summary>
		/// The normal and selected images both come from the package type, and ID is set to the
		/// package Id, which OnProperties uses to reload the record.
		/// </summary>
		public PackageNode(PackageSummary package) : base(package.Name, PackageImages.ImageIndexFromType(package.Type), PackageImages.ImageIndexFromType(package.Type))
		{
            _package = package;
            ID = _package.Id;
        }
        /// <summary>
        /// Prompts user to delete package.
        /// </summary>
        /// <returns></returns>
        public override bool OnAskDeleteSingle()
        {
            // Returns true only when the user answers Yes; the prompt names the node's current
            // Text.
            return (MessageBox.Show(
                string.Format(CyviVia.ManagementSuite.WinConsole.Resources.GetString("Message.AskDeleteSingle"),
                Text),
                CyviVia.ManagementSuite.WinConsole.Global.ApplicationTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes);

        }
	


		// items data
		public string Name
		{
			get
			{
				return _package.Name;
			}
		}

		public string Description
		{
			get
			{
				return _package.Description;
			}
		}

		public string Type
		{
			get
			{
				return PackageTypes.PackageTypeName(_package.Type);
			}
		}

		public string Owner
		{
			get
			{
				// Comes from the full package data, whereas OwnerAsString returns the summary's
				// own owner text.
				return _package.FullPackage._PackageData.Owner;
			}
		}

		public string OwnerAsString
		{
			get
			{
				return _package.Owner;
			}
		}
        
		public string LastSavedBy
		{
			get
			{
				return this.ExportableItem.LastSavedBy;
			}
		}

		public string LastSavedDate
		{
			get
			{
				// DateTime.MinValue is treated as no date and shown as an empty cell.
				if(this.ExportableItem.LastSavedDate != DateTime.MinValue)
					return this.ExportableItem.LastSavedDate.ToString();
				else
					return String.Empty;
			}
		}

		public string SourceCore
		{
			get
			{
				return this.ExportableItem.SourceCore; 
			}
		}

		public int Revision
		{
			get
			{
				return this.ExportableItem.Revision; 
			}
		}

		public string SyncEnabledAsString
		{
			get
			{
				return ExportableItem.SyncEnabledAsString;
			}
		}

		public PackageSummary Package
		{
			get
			{
				return _package;
			}
			set
			{
				_package = value;
			}
		}

		public bool CanEdit
		{
			get
			{
				return (this.HasRight);
			}
		}

		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{
			// Clearing hashes needs edit rights on this package, but scheduling needs only the
			// general deploy right.
			if (HasRight)
			{
				menu.Add("@" + L10n.GetString("ToolBar.ClearFileHashes"), new EventHandler(HandleClearHashes));
			}
			if (RightsHelper.CanDeployPackage())
			{
				menu.Add("@" + L10n.GetString("ToolBar.CreateScheduledTask"), new EventHandler(HandleSchedulePackage));
			}
		}

		public void HandleSchedulePackage(Object sender, EventArgs e)
		{
			CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm.CreateNewDefaultSWDTask(_package.Name);
		}

		//
		// ExportableItem
		// 

		public override CyviVia.ManagementSuite.Data.Exportable ExportableItem
		{
			get
			{
				// Uses the summary's own record when present and falls back to the full package's
				// data otherwise.
				if (Package._packageData != null)
				{
					return Package._packageData;
				}
				else
				{
					return this.Package.FullPackage._PackageData;
				}
			}
		}

		//
		// CanInfo
		// 

		public override bool CanInfo
		{
			get
			{
				return true;
			}
		}

		//
		// CanExport
		// 

		public override bool CanExport
		{
			get
			{
				return true;
			}
		}	



		public void HandleClone(object sender, EventArgs e)
		{
			// EndRefresh still runs when Clone throws, because the exception is handled in
			// between; the copy appears only through RefreshAll.
			TreeRefresh tr = new TreeRefresh(TreeView, RootNode.TheRootNode);
			tr.BeginRefresh();
			try
			{
				_package.FullPackage.Clone();
			}
			catch (Exception ex)
			{
				PackageManagerForm.HandleException(ex);
			}
			RootNode.RefreshAll();
			tr.EndRefresh();
		}

		private void HandleClearHashes(object sender, EventArgs e)
		{
			ClearHashes();
		}

		public void ClearHashes()
		{
			_package.FullPackage.ClearHashes();
		}


		public override bool CanProperties
		{
			get
			{
				return true;
			}
		}

		protected override void OnProperties()
		{
			try
			{
				// When EditPackage returns true, the summary is rebuilt from the database by ID so
				// the row shows the saved values.
				if (PackageManagerForm.EditPackage(_package.FullPackage))
				{
					_package = new PackageSummary((EPackage)Exportable.LoadFromDB(typeof(EPackage), this.ID));
					this.ListView.UpdateItem(this);
				}
			}
			catch(PackageNotFoundException ex)
			{
				MessageBox.Show(
					ex.Message,
					L10n.GetString("Tab.DistributionPackages"),
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);

				// A package that cannot be found removes its node after the message, so the list
				// no longer shows it.
				Remove();
			}
			catch (Exception ex)
			{
				ErrorForm.ShowError(ex, ex.Message);
			}
		}


		public override bool HasRight
		{
			get
			{
				return RightsHelper.CanEditPackage(Package.FullPackage._PackageData);
			}
		}


		public override bool CanDelete
		{
			get
			{
				return HasRight;
			}
		}

		/// <summary>
		/// Null arrays count as empty. For example, 2 dependencies and 1 conflict give cnt 3, so
		/// all three names are listed one per line and false is returned without deleting. A
		/// TaskReferencesPackageException from Delete is shown and then rethrown to the caller.
		/// </summary>
		public override bool OnDelete()
		{
			int cnt = 0;
			string[] deps = Package.FullPackage.GetDependencies();
			string[] conflicts = Package.FullPackage.GetConflicts();
			cnt = (deps == null ? 0 : deps.Length)
				+ (conflicts == null ? 0 : conflicts.Length);

			if (cnt != 0)
			{
				String msg = L10n.GetString("Error.PackageIsReferencedAndCannotBeDeleted");
				msg += "\r\n\r\n";

				if (deps != null)
				{
					foreach (String str in deps)
					{
						msg += str + "\r\n";
					}
				}

				if (conflicts != null)
				{
					foreach (String str in conflicts)
					{
						msg += str + "\r\n";
					}
				}

				MessageBox.Show(msg, this.Package.Name);
				return false;
			}

			bool result;
			try
			{
				result = Package.FullPackage.Delete();
			}
			catch (TaskReferencesPackageException e)
			{
				MessageBox.Show(e.Message, L10n.GetString("RootNode.Packages"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw e;
			}

			return result;
		}

	
		public override string[] SupportedToolBarButtons
		{
			get 
			{
				// Properties is always offered; the return code manager is hidden while a filtered
				// packages group is selected, and New, Delete and ClearHashes need edit rights on
				// this package.
				ArrayList ar = new ArrayList();

				ar.Add("Properties");
				if (this.CanItemCopy) ar.Add("Copy");
				if (RightsHelper.CanDeployPackage()) ar.Add("CreateScheduledTask");
				if (!(this.TreeView.SelectedNode is FilteredPackagesGroup) 
					&& (RightsHelper.CanEditPackage() || RightsHelper.CanEditPublicPackage())) ar.Add("Return code template manager");
				if (HasRight)
				{
					ar.Add("New");
					ar.Add("Delete");
					ar.Add("ClearHashes");
				}

				return (string[])ar.ToArray(typeof(string));
			}
		}

		public override bool CanItemCopy
		{
			get
			{
				// Uses the general edit rights, not this package's data as HasRight does, so a
				// user may copy a package they cannot edit.
				return (RightsHelper.CanEditPackage() || RightsHelper.CanEditPublicPackage());
			}
		}

		public override bool CanItemCut
		{
			get
			{
				return (HasRight);
			}
		}

		public override bool CanRename
		{
			get
			{
				return (HasRight);
			}
		}
		/// <summary>
		/// Renames through the full package and then rebuilds the summary from it; on any exception
		/// the error is handled and false is returned. A custom group parent is told to refresh
		/// only after a successful rename.
		/// </summary>
		protected override bool OnRename(string text)
		{
			try
			{
				Package p = _package.FullPackage;
				p.Name = text;
				p.Rename();
				_package = PackageSummary.GetInstance(p);
			}
			catch (Exception e)
			{
				PackageManagerForm.HandleException(e);
				return false;
			}

			if (this.Parent is CustomGroup)
			{
				((CustomGroup)this.Parent).TriggerGroupRefresh(false);
			}
			return true;
		}

		protected override Type CustomGroupType
		{
			get
			{
				return typeof(PackageGroup);
			}
		}

		protected override string MemberTable
		{
			get
			{
				return "CustomGroupPackage";
			}
		}

		protected override bool CanItemDrag
		{
			get
			{
				// Dragging is allowed when there is no exportable record or when that record is
				// not read-only.
				return (this.ExportableItem == null || ! this.ExportableItem.ExportableReadOnly);
			}
		}
	}
}
