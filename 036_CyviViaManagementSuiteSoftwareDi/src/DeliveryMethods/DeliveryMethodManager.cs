/*
 * Drives a property-sheet dialog for one delivery method: the class inherits the method's data
 * from Business.DeliveryMethod and is the PanelManager the sheet calls on load, apply, ok and
 * cancel. The Dialog property must be set before any of these calls, and OnLoad must run before
 * OnApply, because OnLoad caches the typed settings pages and builds the title control that
 * OnApply reads. OnApply checks edit rights, copies the title text into Name, runs each page's own
 * validation, selects the first failing page or else commits, showing any error in a message box. OnOk
 * closes the dialog only when OnApply succeeds.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods
{
	public class DeliveryMethodManager : Business.DeliveryMethod,PanelManager
	{


		/// <summary>
		/// Set through Dialog; OnOk, OnCancel, OnApply and OnLoad dereference it without a null
		/// check.
		/// </summary>
		private CyviVia.ManagementSuite.ldPropertySheet.ldPropertySheetDialog		_dialog;
		
		private SheetTitleControl				_titleCtrl;

		/// <summary>
		/// These page fields stay null until OnLoad finds a page of the matching type, and the
		/// properties below fall back to fixed values while they are null.
		/// </summary>
		private CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Multicast _multicastPanel;
		private CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Reboot _rebootPanel;
		private CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.FeedbackAndTiming _feedbackAndTiming;
		private CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.BandwidthUsage _bandwidthUsage;

		public DeliveryMethodManager( string connectionString) : base( connectionString)
		{
		}

		public DeliveryMethodManager(Business.DeliveryMethod method) : base(method)
		{
		}
		
		public bool MulticastEnabled
		{
			get
			{
				// With no multicast page, multicast reports as disabled.
				if (_multicastPanel == null)
					return false;
				else
					return _multicastPanel.MulticastEnabled;

			}
		}

		public bool FeedbackEnabled
		{
			get 
			{
				// With no feedback page, feedback counts as enabled.
				if (_feedbackAndTiming == null)
					return true;
				return _feedbackAndTiming.FeedbackEnabled;
			}
		}

		public bool EnablePeerDownloadOnly
		{
			set 
			{
				// The value is dropped when no bandwidth page was loaded.
				if (_bandwidthUsage != null)
					_bandwidthUsage.EnabledPeerDownloadOnly = value;
			}
		}


		public 	bool	UserDeferralEnabled
		{
			get 
			{
				// Like FeedbackEnabled, deferral counts as enabled when the page is absent.
				if (_feedbackAndTiming == null)
					return true;
				return _feedbackAndTiming.UserDeferralEnabled;			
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

		/// <summary>
		/// Invoked when the ok button is pressed.
		/// </summary>
		public bool OnOk(Hashtable hashTable)
		{
			// OnApply shows its own error message, so a failure here only keeps the dialog open.
			if(OnApply(hashTable) == false)
			{
				return false;
			}

			_dialog.DialogResult = DialogResult.OK;

			_dialog.Close();

			return true;
		}

		/// <summary>
		/// Invoked when the cancel button is pressed.
		/// </summary>
		public bool OnCancel(Hashtable hashTable)
		{
			_dialog.DialogResult = DialogResult.Cancel;
			
			_dialog.Close();

			return true;
		}

		/// <summary>
		/// Invoked when the apply button is pressed.
		/// </summary>
		public bool OnApply(Hashtable hashTable)
		{

			try
			{
				// Checked before the general rights test so that a user without edit rights on a
				// public method gets the specific public-method message; in the other order the
				// generic permissions message would always win.
				if(RightsHelper.IsPublic(ConsoleUserIdn) && !RightsHelper.CanEditDeliveryMethod(_eDeliveryMethod))
				{
					MessageBox.Show(L10n.GetString("Error.CantEditPublicMethod"), L10n.GetString("Tab.DeliveryMethods"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				if(!RightsHelper.CanEditDeliveryMethod(_eDeliveryMethod))
				{
					MessageBox.Show(L10n.GetString("Error.NeedPermisionsEdit"), L10n.GetString("Tab.DeliveryMethods"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}


				// A Description page whose owner is public blocks the save unless the user may
				// edit public methods.
				foreach(PanelObject item in hashTable.Values)
				{
					if(item is CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Description) 
					{
						if(RightsHelper.IsPublic((item as CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Description).ConsoleUserIdn) && !RightsHelper.CanEditPublicDeliveryMethod())
						{
							MessageBox.Show(L10n.GetString("Error.CantEditPublicMethod"), L10n.GetString("Tab.DeliveryMethods"), MessageBoxButtons.OK, MessageBoxIcon.Information);
							return false;
						}
					}
				}

				this.Name = _titleCtrl.TextBox;

				// The result of ValidateName is shown as the title control's error text.
				string name = ValidateName();

				_titleCtrl.SetErrorString(name);
				
				PanelObject firstInvalidPanel = null;

				// Every page's OnOk runs even after one fails, so each page can flag its own
				// errors; only the first failure in table order is remembered.
				foreach(PanelObject item in hashTable.Values)
				{
					if(!item.OnOk())
					{
						if(firstInvalidPanel == null)
						{
							firstInvalidPanel = item;
						}
					}
				}

				if(firstInvalidPanel != null)
				{
					_dialog.SelectPanel(firstInvalidPanel);
					return false;
				}
				
				// A failed commit is turned into an exception so that the catch below reports it
				// through the same message box and returns false.
				if (!Commit())
				{
					throw new System.Exception(L10n.GetString("Exception.MethodValidation"));
				}
		
				return true;
			}
			catch (System.Exception e)
			{
				// This catch also reports exceptions thrown by the rights checks and the pages'
				// OnOk.
				MessageBox.Show(e.Message, L10n.GetString("DeliveryMethod.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		
		}

		/// <summary>
		/// Invoked when the page is loaded and ready.
		/// </summary>
		public bool OnLoad(Hashtable hashTable)
		{
		
			// Hashtable order is unspecified, so if two pages share a type, whichever is
			// enumerated last is kept.
			foreach(PanelObject item in hashTable.Values)
			{
				
				if(item is CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Multicast) 
				{
					_multicastPanel = item as CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Multicast;
				}
				else if (item is CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Reboot)
				{
					_rebootPanel = item as CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.Reboot;
				}
				else if (item is CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.BandwidthUsage)
				{
					_bandwidthUsage = item as CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.BandwidthUsage ;
				}
				else if(item is CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.FeedbackAndTiming)
				{
					_feedbackAndTiming = item as CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages.FeedbackAndTiming;
				}
			}

			_titleCtrl				= new SheetTitleControl();
			_titleCtrl.Label		= L10n.GetString("Label.DeliveryMethodName");
			_titleCtrl.TextBox		= this.Name;
			// Limits typed names to the business layer's maximum name length.
			_titleCtrl.MaxTextBoxLength = Business.DeliveryMethod.MaxNameLength;
			

			bool canEdit = RightsHelper.CanEditDeliveryMethod(_eDeliveryMethod);
			
			if(!canEdit)
			{
				_titleCtrl.DisableTaskNameTextBox();
			}

			// Without edit rights, the whole dialog is switched to read-only, not just the name
			// box.
			CyviVia.ManagementSuite.WinConsole.Tools.CoreSync.MakeReadOnly.ApplyReadOnlyMode( _dialog, _eDeliveryMethod, !canEdit);
				
			_dialog.SetSheetTitleControl(_titleCtrl);

			return true;
		}
	}
}
