/*
 * Builds the replicator property sheet. The constructor hands the replicator to a panel manager
 * and titles the dialog by whether a replicator exists. It then loads the panel tree from embedded
 * XML. Static helpers translate a frequency list index to seconds and back, with matching
 * defaults.
 */
using System;
using System.Windows.Forms;
using CyviVia.ManagementSuite.ldPropertySheet;
using SoftwareDistribution = CyviVia.ManagementSuite.SoftwareDistribution;
using Business = CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.FileReplUI
{
	public class ReplicatorForm : ldPropertySheetDialog
	{
		internal ReplicatorPanelManager _panelManager;

		internal ReplicatorForm(ComputerWithNoGroupMenuOptions replicator)
		{
			InitializeComponent();
			SetPropertySheet(replicator);
			HideHeaderPanels();
		}

		#region Windows Form Designer
		/// <summary>
		/// Each Collection element names a panel class and the assembly to load it from. The
		/// settings and schedule panels sit inside the settings overview element, while the
		/// configuration and targets panels are listed beside it.
		/// </summary>
		private string PanelXML
		{
			get 
			{ 
				return 
					"<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
					"<ldPropertySheet xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n" +
					"  <Collection class=\"CyviVia.ManagementSuite.FileReplUI.ReplicatorConfigurationPanel\" assemblyName=\"FileReplUI\" assemblyPath=\"FileReplUI.dll\"></Collection>\r\n" +
					"  <Collection class=\"CyviVia.ManagementSuite.FileReplUI.PoliciesEntry_Targets\" assemblyName=\"FileReplUI\" assemblyPath=\"FileReplUI.dll\"></Collection>\r\n" +
					"  <Collection class=\"CyviVia.ManagementSuite.FileReplUI.SettingsOverviewPanel\" assemblyName=\"FileReplUI\" assemblyPath=\"FileReplUI.dll\">\r\n" +
					"  <Collection class=\"CyviVia.ManagementSuite.FileReplUI.PoliciesEntry_Settings\" assemblyName=\"FileReplUI\" assemblyPath=\"FileReplUI.dll\"></Collection>\r\n" +
					"  <Collection class=\"CyviVia.ManagementSuite.FileReplUI.PoliciesEntry_Schedule\" assemblyName=\"FileReplUI\" assemblyPath=\"FileReplUI.dll\"></Collection>\r\n" +
					"	</Collection>\r\n" +
					"</ldPropertySheet>\r\n"; 
			}
		}

		private void SetPropertySheet(ComputerWithNoGroupMenuOptions replicator)
		{
			try
			{
				// The manager is built first because the title below reads its Replicator. Any
				// exception in these steps is only traced, so the form still opens.
				_panelManager = new ReplicatorPanelManager(replicator, this);
				_panelManager.Dialog = this;
				panelManager = _panelManager;
				ResizeForm(105, 6);
				// A null Replicator selects the new-replicator caption; otherwise the caption
				// carries the replicator's display name.
				if (_panelManager.Replicator == null)
				{
					DialogTitle = FileReplBiz.Strings.Caption_NewReplicator;
				}
				else
				{
					DialogTitle = string.Format(FileReplBiz.Strings.Caption_ReplicatorStatusForX, _panelManager.Replicator.DisplayName);
				}

				LoadXML(PanelXML);
			}
			catch (Exception e) { System.Diagnostics.Trace.WriteLine("Exception loading Ldpropertysheet " + e.Message); }
		}



	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplicatorForm));
			this.SuspendLayout();
			// 
			// ldPropertySheetCtrl
			// 
			resources.ApplyResources(this.ldPropertySheetCtrl, "ldPropertySheetCtrl");
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			// 
			// titlePanel
			// 
			resources.ApplyResources(this.titlePanel, "titlePanel");
			// 
			// helpButton
			// 
			resources.ApplyResources(this.helpButton, "helpButton");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			// 
			// ReplicatorForm
			// 
			resources.ApplyResources(this, "$this");
			this.DialogTitle = "Replicator properties";
			this.Name = "ReplicatorForm";
			this.SheetTitle = "";
			this.ShowIcon = false;
			this.ResumeLayout(false);

		}
	#endregion

	#endregion

	#region Timing code

		/// <summary>
		/// Disabling OK leaves the sheet viewable but blocks committing it.
		/// </summary>
		public void MakeReadOnly()
		{
			OkButtonEnable = false;
		}

		/// <summary>
		/// Indexes 0 to 5 give 1800, 3600, 7200, 14400, 21600 and 28800 seconds, so index 3 is four
		/// hours. Any other index falls back to 3600.
		/// </summary>
		internal static int ConvertFrequencyIndexToSeconds(int index)
		{
			switch (index)
			{
				case 0: return 1800;
				case 1: return 3600;
				case 2: return 7200;
				case 3: return 14400;
				case 4: return 21600;
				case 5: return 28800;
				default: return 3600;
			}
		}

		/// <summary>
		/// Inverse of the map above. A value not in the list, such as 5400, gives index 1, which
		/// maps back to 3600.
		/// </summary>
		internal static int ConvertFrequencySecondsToIndex(int seconds)
		{
			switch (seconds)
			{
				case 1800  : return 0;
				case 3600  : return 1;
				case 7200  : return 2;
				case 14400 : return 3;
				case 21600 : return 4;
				case 28800 : return 5;
				default: return 1;
			}
		}

		#endregion
	}
}
