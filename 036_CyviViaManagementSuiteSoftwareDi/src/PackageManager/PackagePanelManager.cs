/*
 * Drives a property-sheet dialog that edits one distribution package; the class is itself the
 * business package object, so the pages write into it and it commits itself. OnLoad runs first: it
 * caches the information and additional-files pages, builds the title control from the current
 * name, and makes the sheet read-only when the user lacks edit rights. OnApply checks rights,
 * copies the title into Name, lets every page save, validates, commits, offers the missing-library
 * form for reference packages, and saves return codes last. OnOk reuses OnApply and closes only on
 * success. ConsoleUser supplies the logged-in user's credentials for the commit.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Package=CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages;
using CyviVia.ManagementSuite.WinConsole.Tools.CoreSync;

using System.Windows.Forms;
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{	
	/// <summary>
	/// Reads the NT credential of the user logged into the main console form each time it is asked,
	/// so a commit uses whoever is signed in at that moment.
	/// </summary>
	public class ConsoleUser
	{
		public static System.Net.ICredentials Credentails
		{
			get
			{
				return CyviVia.ManagementSuite.WinConsole.Global.MainForm.NTUser.Credential;
			}
		}

	}
}

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	/// <summary>
	/// Property sheet manager used to edit a distribution package.
	/// </summary>
	public class PackagePanelManager : CyviVia.ManagementSuite.SoftwareDistribution.Business.Package, CyviVia.ManagementSuite.PanelObjectInterface.PanelManager
	{
		private CyviVia.ManagementSuite.ldPropertySheet.ldPropertySheetDialog	_dialog						= null;
		private PackagePages.PackageInformation						_pkgInfoPage				= null;
		private PackagePages.AdditionalFiles						_pkgAdditionalFilesPage		= null;
		private CyviVia.ManagementSuite.SoftwareDistribution.WinUI.SheetTitleControl	_titleCtrl					= null;
		private bool												_committed					= false;	// set once the package has been committed

		/// <summary>
		/// Filled with Hashtable entries from outside this class; OnApply copies them into the base
		/// DetectableItems array, and that ToArray cast throws InvalidCastException for any entry
		/// that is not a Hashtable.
		/// </summary>
		private System.Collections.ArrayList detectableItems = new ArrayList();

		public PackagePanelManager(string connectionString): base(connectionString)
		{
		}

		public PackagePanelManager(string connectionString, int packageIdn) : base(connectionString, packageIdn)
		{
			
		}

		#region 9.0.0(1447) OnOk, OnCancel, ValidatePanels changes
		/// <summary>
		/// OnApply runs first; when it returns false the dialog stays open so the user can correct
		/// input, otherwise it closes with OK.
		/// </summary>
		public bool OnOk(System.Collections.Hashtable hashTable)
		{
			if (false == OnApply(hashTable))
				return false;

			_dialog.DialogResult = System.Windows.Forms.DialogResult.OK;
			_dialog.Close();
			return true;
		}

		/// <summary>
		/// Closes without applying, so nothing is committed and Committed keeps whatever value an
		/// earlier Apply left.
		/// </summary>
		public bool OnCancel(System.Collections.Hashtable hashTable)
		{
			_dialog.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			_dialog.Close();
			return true;
		}

		/// <summary>
		/// Reports problems only by throwing InvalidDistributionPackageException; returning
		/// normally means both the package and the shortcut page passed.
		/// </summary>
		public void ValidatePanels(System.Collections.Hashtable panels)
		{	
			// create empty operatioanl message
			string opMessage = "";

			// go through the panels
			foreach (CyviVia.ManagementSuite.PanelObjectInterface.PanelObject p in panels.Values)
			{
				// collect the shortcut page's validation message
				if (p is CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages.Shortcut)
					opMessage = ((PackagePages.Shortcut) p).ValidateUI();	
			}


			try
			{
				// trim whitespace from ends of name
				this.Name = this.Name.Trim();

				// rename space to empty string, then let the rest of the validation take care of the rest
				Validate();
			}
			catch(CyviVia.ManagementSuite.SoftwareDistribution.Business.InvalidDistributionPackageException ex)
			{
				// The shortcut page's message is handed to the package's own exception before
				// rethrowing, so one exception carries both kinds of error.
				ex.CheckValidationForError(opMessage);
				throw ex;
			}
			// send operational messages
			CyviVia.ManagementSuite.SoftwareDistribution.Business.InvalidDistributionPackageException exo
				= new CyviVia.ManagementSuite.SoftwareDistribution.Business.InvalidDistributionPackageException();
			// With no package error, a fresh exception carries only the shortcut message, and
			// ThrowIfNeeded decides whether it is thrown.
			exo.CheckValidationForError(opMessage);
			exo.ThrowIfNeeded();
		}
		#endregion

		#region	Panel physical events
		/// <summary>
		/// Returns true only after a successful commit; every failure, including exceptions from
		/// ValidatePanels or Commit, shows a message box and returns false so the sheet stays open.
		/// </summary>
		public bool OnApply(System.Collections.Hashtable hashTable)
		{
			try
			{
				// Public packages are checked first so the user sees the public-package message
				// rather than the general permission one; both branches rest on the same
				// CanEditPackage result.
				if(RightsHelper.IsPublic(ConsoleUserIdn) && !RightsHelper.CanEditPackage(this._PackageData)) 
				{
					MessageBox.Show(L10n.GetString("Error.CantEditPublicPackage"),
						L10n.GetString("Tab.DistributionPackages"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
				}
				else if (!RightsHelper.CanEditPackage(this._PackageData))
				{
					MessageBox.Show(L10n.GetString("Error.NeedPermisionsEdit"),
						L10n.GetString("Tab.DistributionPackages"), MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;						
				}
				
				// for all items need edit public rights
				foreach(CyviVia.ManagementSuite.PanelObjectInterface.PanelObject p in hashTable.Values)
				{
					// if you cannot edit the public package and info page modified
					// inform the user
					if((p is CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages.PackageInformation) &&
						RightsHelper.IsPublic(ConsoleUserIdn) && !RightsHelper.CanEditPublicPackage()) 
					{
						MessageBox.Show(L10n.GetString("Error.CantEditPublicPackage"),
							L10n.GetString("Tab.DistributionPackages"), MessageBoxButtons.OK, MessageBoxIcon.Information);
						return false;
					}
				}

				// take the name from the UI
				this.Name = _titleCtrl.TextBox;
				
				// perform name validation to display error message if necessary
				string titleError = ValidateName();

				// The name error is only displayed here; apply continues to the page saves and
				// validation.
				_titleCtrl.SetErrorString(titleError);

				// set the credentials of the logged in user to be used for any replication
				// package pushes needed for the commit
				this.Credentials = ConsoleUser.Credentails;

				# region 9.0.0(2154) sets panel to the selected panel if commit is not successful
				// Every page's OnOk runs even after one fails, so all pages get to save; the first
				// failing page is selected, and apply still goes on to validation and commit.
				PanelObject errPanel = null;
				foreach (PanelObject p in hashTable.Values)
				{
					// remember the first panel whose OnOk fails so it can be selected
					if (!p.OnOk() && errPanel == null)
						errPanel = p;
				}
				if (errPanel != null)
					_dialog.SelectPanel(errPanel);
				#endregion

				// Copies the collected items into the base package before validation and commit,
				// so they are stored with it.
				base.DetectableItems = (Hashtable[])DetectableItems.ToArray(typeof(Hashtable));

				// Check for errors and report back as appropriate
				ValidatePanels(hashTable);

				// We are here so it is good to go - try to commit
				if(!this.Commit())
					throw new Exception(L10n.GetString("Exception.MethodCommit"));
				
				// for this package type look for missing libraries among our dependencies
				if(this.Type == CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.Package_Reference)
				{
					// find out if we have any missing libraries in our dependency list
					System.Collections.ArrayList missingLib = this.CheckDependencies();
					
					// The user may cancel this form to make OnApply return false, but Commit has
					// already run by then; cancelling leaves _committed false without undoing the
					// save.
					if(missingLib.Count>0)
					{
						MissingLibrariesForm form= new MissingLibrariesForm();
						form.MissingLibraries = missingLib;
						form.ConnectionString = (this as CyviVia.ManagementSuite.SoftwareDistribution.Business.Package).ConnectionString;
						DialogResult localresult =  form.ShowDialog();
						if (localresult==DialogResult.Cancel)
							return false;
					}
				}
				
				// Only the first AssignReturnCode page gets this second OnOk; it already ran once
				// in the loop above, before branch ids existed.
				foreach (PanelObject p in hashTable.Values)
				{
					// we need to commit the assign return codes after the branches have been stored so that we have a valuse branch_idn
					if(p is AssignReturnCode)
					{
						p.OnOk();
						break;
					}
				}
				
				// Set only when every step has passed, so Committed tells the caller after the
				// dialog closes whether a save went through.
				_committed	= true;

				return true;
			}
			catch(Exception ex)
			{
				MessageBox.Show(
					ex.Message,
					L10n.GetString("PackageDialog.Title"),
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error);
				return false;
			}
		}

		/// <summary>
		/// Dialog must be set before this runs, because read-only mode and the title control are
		/// applied to it.
		/// </summary>
		public bool OnLoad(System.Collections.Hashtable hashTable)
		{
			// load pages from package in here
			foreach (CyviVia.ManagementSuite.PanelObjectInterface.PanelObject p in hashTable.Values)
			{
				// obtain the package information page
				if(p is PackagePages.PackageInformation)
					_pkgInfoPage = (PackagePages.PackageInformation)p;

				if (p is PackagePages.AdditionalFiles)
					_pkgAdditionalFilesPage = (PackagePages.AdditionalFiles)p;
			}

			#region		Add title control
			// The title starts with the package name and is capped at MaxNameLength; OnApply reads
			// it back into Name.
			_titleCtrl = new SheetTitleControl();
			_titleCtrl.Label						= L10n.GetString("Label.DistributionPackageName");
			_titleCtrl.TextBox						= this.Name;
			_titleCtrl.MaxTextBoxLength				= Business.Package.MaxNameLength;
			#endregion
			
			bool editRight = RightsHelper.CanEditPackage(this._PackageData);
			if (!editRight)
				_titleCtrl.DisableTaskNameTextBox();
	
			// Passing !editRight makes the whole sheet read-only for users who cannot edit this
			// package, matching the disabled title box.
			MakeReadOnly.ApplyReadOnlyMode(_dialog, this._PackageData, !editRight);
			_dialog.SetSheetTitleControl(_titleCtrl);

			return true;
		}

		#endregion

		#region		Public properties
		public PackagePages.PackageInformation	PackageInformationPage
		{
			get
			{
				return _pkgInfoPage;
			}
		}

		public PackagePages.AdditionalFiles PackageAdditionalFilesPage
		{
			get
			{
				return _pkgAdditionalFilesPage;
			}
		}

		public ldPropertySheetDialog Dialog
		{
			get
			{
				return _dialog;
			}
			set
			{
				_dialog = value;
			}
		}


		public System.Collections.ArrayList DetectableItems
		{
			get
			{
				return detectableItems;
			}
		}

		public bool Committed
		{
			get
			{
				return _committed;
			}
		}
		#endregion

	}
}
