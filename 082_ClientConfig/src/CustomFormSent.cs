/*
 * Shows two list boxes, with the custom data forms still available on the left and the forms to
 * send on the right, and lets the user move entries between them by button, double-click or space
 * bar. The constructor loads the full available list through GetCoreInfo. OnLoad then reads the
 * sent list from the panel manager's customFormSentDataObject, and FillFormListBox reconciles the
 * two lists so each name appears in only one pane. OnOk rebuilds the sent list from the right pane
 * and stores it back on the same data object. Each move button is enabled only while its source
 * pane has a selection, rechecked after every move, selection change and visibility change.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using CyviVia.ManagementSuite.Database;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using LaunchPad.Link.Data;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.XDD.WinConsole;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Data;
using PanelManager;

namespace ClientConfig
{
	public class CustomFormSent : ClientConfigPanelObject	{
		System.Windows.Forms.Label label1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListBox listBoxLeft;
		private System.Windows.Forms.ListBox listBoxRight;
		private System.Windows.Forms.Button buttonDeselet;
		private System.Windows.Forms.Button buttonSelect;
		private System.Windows.Forms.RichTextBox richTextBoxHelp;
		private System.ComponentModel.IContainer components;
		//NOTES: the list of AVAIALBE  custom form items added to internal. 
		//during the tab speicifc instantiation phases we clear local list and repopulate
		//with the offical list and see if they are in the available list.
		//on the OnOk the available list is synch with this local list
		private System.Collections.ArrayList customDataFormAvailable;
		/// <summary>
		/// Names chosen to be sent: read from the data object in OnLoad, trimmed by
		/// FillFormListBox, and rebuilt from the right pane in OnOk.
		/// </summary>
		private System.Collections.ArrayList customDataFormSent;

		public CustomFormSent()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// The available list must exist before OnLoad, because FillFormListBox filters against
			// it; both buttons start disabled since neither pane has a selection yet.
			InitialCustomDataFormAvailable();
			SetSelectButtonSatus();

			// The panel is not used when either the patch-only or the RC-only license check is
			// true.
			UsePanel = !(ClientConfigPanelObject.IsLicensePatchOnly() || 
				ClientConfigPanelObject.IsLicenseRCOnly());

			tagName = "CustomFormSent";
			component = ComponentType.CustomFormSent;

		}

		/// <summary>
		/// Replaces the caller's list contents with the left pane's entries, in pane order.
		/// </summary>
		public void GetLeftPaneItems(System.Collections.ArrayList LeftPaneItems)
		{
			LeftPaneItems.Clear();
			foreach(string s in listBoxLeft.Items)
			{
				LeftPaneItems.Add(s);
			}
		}

		public void GetRightPaneItems(System.Collections.ArrayList RightPaneItems)
		{
			RightPaneItems.Clear();
			foreach(string s in listBoxRight.Items)
			{
				RightPaneItems.Add(s);
			}
		}


		/// <summary>
		/// Clean up any resources being used.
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
		/// Makes the two lists disjoint before filling the panes. Both passes walk backwards, so
		/// removing the current entry never shifts the entries still to visit. The first pass drops
		/// sent names that are not available; the second drops available names that are already
		/// sent. Example: available {A,B,C} and sent {B,D} become sent {B} and available {A,C}, so
		/// the left pane shows A and C and the right pane shows B.
		/// </summary>
		private void FillFormListBox()
		{
			bool found = false;
			int entryCount =  customDataFormSent.Count;
			for(int j = entryCount-1; j >= 0; j--)
			{
				found = customDataFormAvailable.Contains(customDataFormSent[j]);
				if(!found)
				{
					customDataFormSent.Remove(customDataFormSent[j]);
				}
			}

			entryCount = customDataFormAvailable.Count;
			for(int i = entryCount-1; i >=0; i--)
			{
				found = customDataFormSent.Contains(customDataFormAvailable[i]);
				if(found)
				{
					customDataFormAvailable.Remove(customDataFormAvailable[i]);	
				}
			}

			//add left pane data
			foreach(string s in customDataFormAvailable)
			{
				listBoxLeft.Items.Add(s);
			}

			//add right pane data
			foreach (string s in customDataFormSent)
			{
				listBoxRight.Items.Add(s);
			}
		}

		//Skipjack: List current CustomDataForms available.
		public void InitialCustomDataFormAvailable()
		{
			// A new list replaces the old one on every call, so any trimming FillFormListBox did
			// to the previous list is discarded.
			customDataFormAvailable = new System.Collections.ArrayList();
			GetCoreInfo gci = new GetCoreInfo();
			gci.GetCustomDataFormAvailable(customDataFormAvailable);
		}
		
		/// <summary>
		/// Returns the field itself, so callers share the same list that FillFormListBox trims.
		/// </summary>
		public System.Collections.ArrayList GetCustomDataFormAvailable()
		{
			return customDataFormAvailable;
		}


		public override bool OnOk()
		{
			bool returnVal = false;

			// Any exception makes OnOk return false, for example when PanelManager is not a
			// ClientCfgPanelManager; the data object gets this tab's component and panel manager
			// before its list is replaced.
			try
			{
				//NOTES: Get DataObject of this Tab impl
				((ClientConfigDataObject) ((ClientCfgPanelManager)PanelManager).customFormSentDataObject).Component = base.component;
				((ClientConfigDataObject) ((ClientCfgPanelManager)PanelManager).customFormSentDataObject).Pm = (ClientCfgPanelManager)PanelManager;
				
				// A fresh list built from the right pane means the data object receives exactly
				// what the user left on the send side, in pane order.
				customDataFormSent = new System.Collections.ArrayList();

				foreach(string s in listBoxRight.Items)
				{					             
					customDataFormSent.Add(s);
				}

				((ClientCfgPanelManager)PanelManager).customFormSentDataObject.CustomDataFormSentList = customDataFormSent;
			
				returnVal = true;
			}
			catch(Exception)
			{
				returnVal = false;
			}
			return returnVal;
		}

        /// <summary>
        /// Wraps every entry in the [~] marker: {A,B} gives "[~]A[~]B[~]", and an empty list gives
        /// "[~]".
        /// </summary>
        string BuildRegMultiString(ArrayList list)
        {
            string value = "[~]";
            for (int i = 0 ; i < list.Count ; i++)
            {
                value += (string)list[i] + "[~]";
            }
            return value;
        }

		
		public override bool OnLoad()
		{
			// Returns false without filling the panes when there is no panel manager, or when
			// reading the list or filling the panes throws.
			if(PanelManager != null)
			{
				try
				{	
					//NOTES: prepare data from module.
					customDataFormSent = ((ClientCfgPanelManager)PanelManager).customFormSentDataObject.CustomDataFormSentList;
					FillFormListBox();

					return true;
				}
				catch(Exception)
				{
					return false;
				}
			}
			else 
			{
				return false;
			}
		}

		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{
				return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ClientConfig_CustomFormSentTab;
			}
		}


		public override string TreeNodeName
		{

			get
			{
				// Uses the same TreeList.Text resource that ApplyResources gives the TreeList
				// label.
				ResourceManager configDialogResourceManager = new ResourceManager(typeof(CustomFormSent));
				return configDialogResourceManager.GetString("TreeList.Text");
				
			}
		}


		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			Help();
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomFormSent));
			this.label1 = new System.Windows.Forms.Label();
			this.richTextBoxHelp = new System.Windows.Forms.RichTextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.TreeList = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.listBoxLeft = new System.Windows.Forms.ListBox();
			this.listBoxRight = new System.Windows.Forms.ListBox();
			this.buttonDeselet = new System.Windows.Forms.Button();
			this.buttonSelect = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// richTextBoxHelp
			// 
			this.richTextBoxHelp.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBoxHelp.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBoxHelp.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.richTextBoxHelp, "richTextBoxHelp");
			this.richTextBoxHelp.Name = "richTextBoxHelp";
			this.richTextBoxHelp.ReadOnly = true;
			this.richTextBoxHelp.TabStop = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// TreeList
			// 
			this.TreeList.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// listBoxLeft
			// 
			resources.ApplyResources(this.listBoxLeft, "listBoxLeft");
			this.listBoxLeft.Name = "listBoxLeft";
			this.listBoxLeft.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxLeft.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
			this.listBoxLeft.DoubleClick += new System.EventHandler(this.listBoxLeft_DoubleClick);
			this.listBoxLeft.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxLeft_KeyPress);
			// 
			// listBoxRight
			// 
			resources.ApplyResources(this.listBoxRight, "listBoxRight");
			this.listBoxRight.Name = "listBoxRight";
			this.listBoxRight.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxRight.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
			this.listBoxRight.DoubleClick += new System.EventHandler(this.listBoxRight_DoubleClick);
			this.listBoxRight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxRight_KeyPress);
			// 
			// buttonDeselet
			// 
			resources.ApplyResources(this.buttonDeselet, "buttonDeselet");
			this.buttonDeselet.Name = "buttonDeselet";
			this.buttonDeselet.Click += new System.EventHandler(this.buttonDeselet_Click);
			// 
			// buttonSelect
			// 
			resources.ApplyResources(this.buttonSelect, "buttonSelect");
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// CustomFormSent
			// 
			this.Controls.Add(this.buttonSelect);
			this.Controls.Add(this.buttonDeselet);
			this.Controls.Add(this.listBoxRight);
			this.Controls.Add(this.listBoxLeft);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.TreeList);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.richTextBoxHelp);
			this.ForeColor = System.Drawing.SystemColors.Control;
			this.Name = "CustomFormSent";
			resources.ApplyResources(this, "$this");
			this.VisibleChanged += new System.EventHandler(this.CustomFormSent_VisibleChanged);
			this.ResumeLayout(false);

		}
		private void buttonDeselet_Click(object sender, System.EventArgs e)
		{
			DeselectForms();
		}

		private void buttonSelect_Click(object sender, System.EventArgs e)
		{
			SelectForms();
		}

		private void listBoxRight_DoubleClick(object sender, System.EventArgs e)
		{
			DeselectForms();
		}

		private void listBoxLeft_DoubleClick(object sender, System.EventArgs e)
		{
			SelectForms();
		}

		/// <summary>
		/// Copies every selected left entry to the end of the right pane, then removes them from
		/// the left. The copy must finish before any removal, because each removal shrinks
		/// SelectedItems. Counting down from the saved count keeps each index valid as the
		/// collection shrinks. Selecting A and then C appends C and then A.
		/// </summary>
		private void SelectForms()
		{
			int count = listBoxLeft.SelectedItems.Count;
			for(int i = (count-1); i >=0; i--)
			{
				this.listBoxRight.Items.Add(listBoxLeft.SelectedItems[i]);
			}
			for(int i = (count - 1); i >= 0; i--)
			{
				this.listBoxLeft.Items.Remove(listBoxLeft.SelectedItems[i]);
			}
			SetSelectButtonSatus();
		}

		/// <summary>
		/// Mirror of SelectForms: moves the selected right entries to the end of the left pane, in
		/// reverse selection order.
		/// </summary>
		private void DeselectForms()
		{
			int count = listBoxRight.SelectedItems.Count;
			for(int i = (count-1); i >=0; i--)
				{
					this.listBoxLeft.Items.Add(listBoxRight.SelectedItems[i]);
				}
			for(int i = (count-1); i >=0; i--)
			{
				this.listBoxRight.Items.Remove(listBoxRight.SelectedItems[i]);
			}
			SetSelectButtonSatus();
		}

		/// <summary>
		/// Each button is enabled only while its source pane has at least one selected entry.
		/// </summary>
		private void SetSelectButtonSatus() 
		{
			this.buttonSelect.Enabled =  (listBoxLeft.SelectedItems.Count > 0);
			this.buttonDeselet.Enabled =  (listBoxRight.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Shared by both panes, so a selection change in either pane rechecks both buttons.
		/// </summary>
		private void listBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SetSelectButtonSatus();
		}

		private void CustomFormSent_VisibleChanged(object sender, System.EventArgs e)
		{
			SetSelectButtonSatus();
		}

		/// <summary>
		/// The space bar moves the selection in the same way as a double-click or the Select
		/// button.
		/// </summary>
		private void listBoxLeft_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == ' ')
			{
				SelectForms();
			}
		}

		private void listBoxRight_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == ' ')
			{
				DeselectForms();
			}		
		}

	}
}
