/*
 * Lets the user pick trusted certificates for Mac clients, set a path, and give a core server
 * name. The core name can be checked by resolving it through DNS. The constructor fills the list
 * from GetCoreInfo with every item checked. OnLoad then restores the saved path and core name, and
 * unchecks items that are not in the saved certificate set. OnOk requires at least one checked
 * certificate, then rewrites the MacCbaDataObject from the controls. The ItemCheck handler keeps
 * the last checked item from being cleared, and the test button reports the resolve result through
 * an ErrorProvider.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for MacCba.
	/// </summary>
	public class MacCba : ClientConfigPanelObject
	{
		private System.Windows.Forms.CheckedListBox checkedListBoxTrustedCertificates;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.RichTextBox richTextBox2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBoxPath;
		private System.Windows.Forms.Label TreeList;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Resource strings for message boxes; it is created only after InitialCertificates has run
		/// in the constructor.
		/// </summary>
		private System.Resources.ResourceManager resources;
		private System.Windows.Forms.TextBox textBoxCoreName;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button buttonCoreNameTest;
		private System.Windows.Forms.ErrorProvider errorProviderCoreName;
		/// <summary>
		/// Holds the items returned by GetCoreInfo; each is added to the checked list as-is.
		/// </summary>
		private ArrayList listCertificates;

		#region UI init and construcion
		public MacCba()
		{
			// This call is required by the Windows.Forms Designer.					
			InitializeComponent();
			InitialCertificates();
			resources = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		public void InitialCertificates()
		{
			listCertificates = new ArrayList();
			GetCoreInfo resolveNameServer = new GetCoreInfo();

			resolveNameServer.GetTrustedCertificateList(listCertificates);
			foreach(object obj in listCertificates)
			{
				// Every certificate starts checked, and OnLoad later narrows the selection.
				checkedListBoxTrustedCertificates.Items.Add(obj, true);
			}
		}

		/// <summary>
		/// Returns true only when the list has items and at least one is checked. An empty list
		/// shows Cert_Error, and no checked items shows Certificate_Text.
		/// </summary>
		public bool ValidateCertificates()
		{
			if (this.checkedListBoxTrustedCertificates.Items.Count > 0)
			{
				if (this.checkedListBoxTrustedCertificates.CheckedItems.Count == 0)
				{
					string msg = resources.GetString("Certificate_Text");
					string caption = resources.GetString("Remote_Client_Config");
					MessageBox.Show(msg, 
						caption,
						MessageBoxButtons.OK, 
						MessageBoxIcon.Warning);
					return false;
				}
				else
					return true;
			}
			else
			{
				string msg = resources.GetString("Cert_Error");
				string caption = resources.GetString("Remote_Client_Config");
				MessageBox.Show(msg, 
					caption,
					MessageBoxButtons.OK, 
					MessageBoxIcon.Warning);
				return false;
			}
		}

		public override bool OnOk()
		{	
			bool returnValue = false;
			if (!ValidateCertificates())
			{
				return false;
			}
			try 
			{							
				MacCbaDataObject o = ((MacClientCfgPanelManager)PanelManager).macCbaDataObject;						
				o.Path = this.textBoxPath.Text.Trim();			
				o.CoreName = this.textBoxCoreName.Text.Trim();			
				// The saved set is cleared and rebuilt, so unchecked certificates drop out.
				o.certs.Clear();
				foreach(object cert in this.checkedListBoxTrustedCertificates.CheckedItems)
				{
					// The flag passed is true for every item, because the loop walks CheckedItems.
					o.AddCertificate((((CheckedListBoxItem)cert).KEY), 
						this.checkedListBoxTrustedCertificates.CheckedItems.Contains(cert));
				}
				returnValue = true;
			} 
			catch(Exception) 
			{
				// Any failure, including a PanelManager that is not a MacClientCfgPanelManager,
				// reports false instead of throwing.
				returnValue = false;
			}
			return returnValue;
		}
		
		/// <summary>
		/// Wraps each entry in "[~]" markers; ["a","b"] gives "[~]a[~]b[~]", and an empty list
		/// gives "[~]".
		/// </summary>
		private string BuildRegMultiString(ArrayList list)
		{
			string returnList = "[~]";
			for(int i=0; i < list.Count; i++)
			{
				returnList += list[i] + "[~]";
			}
			return returnList;
		}

		public CheckedListBox.ObjectCollection GetCheckedListBoxObjectCollection()
		{
			return this.checkedListBoxTrustedCertificates.Items;
		}

		public override bool OnLoad() 
		{			
			if (PanelManager == null) return false;		
			bool returnValue = false;
			try 
			{				
				MacCbaDataObject o = ((MacClientCfgPanelManager)PanelManager).macCbaDataObject;
				this.textBoxPath.Text = o.Path;		
				this.textBoxCoreName.Text = o.CoreName;
				ArrayList listSelectedCertificates = new ArrayList();
				foreach(string path in o.certs.Keys)
				{
					// Saved keys are matched through Items.Contains, which compares with Equals,
					// so a match depends on how CheckedListBoxItem compares an item built with an
					// empty first argument.
					CheckedListBoxItem item = new CheckedListBoxItem("", path);
					if(checkedListBoxTrustedCertificates.Items.Contains(item))
					{
						listSelectedCertificates.Add(item);
					}
				}
				// If no saved key matches, every item stays checked from construction.
				if(listSelectedCertificates.Count > 0)
				{
					for(int i=0; i < checkedListBoxTrustedCertificates.Items.Count; i++)
					{
						object obj = checkedListBoxTrustedCertificates.Items[i];
						if(!listSelectedCertificates.Contains(obj))
						{
							// The matched items stay checked throughout, so the ItemCheck guard
							// never blocks these unchecks.
							checkedListBoxTrustedCertificates.SetItemChecked(checkedListBoxTrustedCertificates.Items.IndexOf(obj), false);
						}
					}
				}
				returnValue = true;
			} 
			catch(Exception) 
			{
				returnValue = false;
			}
			return returnValue;
		}
		#endregion UI init and construcion
		#region ClientConfigPanelObject Implementation 
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID { get { return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.Workspaces_ClientConfig_wirelensecurity_cba; } } 
		public override string TreeNodeName 
		{
			get
			{  
				// The tree label text is read from the resources of cba under "TreeList.Text".
				System.Resources.ResourceManager manager = new System.Resources.ResourceManager(typeof(cba));
				return manager.GetString("TreeList.Text");
			} 
		}

		#endregion ClientConfigPanelObject Implementation

		#region  Component designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacCba));
			this.checkedListBoxTrustedCertificates = new System.Windows.Forms.CheckedListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.TreeList = new System.Windows.Forms.Label();
			this.textBoxPath = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.richTextBox2 = new System.Windows.Forms.RichTextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.textBoxCoreName = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.buttonCoreNameTest = new System.Windows.Forms.Button();
			this.errorProviderCoreName = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderCoreName)).BeginInit();
			this.SuspendLayout();
			// 
			// checkedListBoxTrustedCertificates
			// 
			this.checkedListBoxTrustedCertificates.CheckOnClick = true;
			resources.ApplyResources(this.checkedListBoxTrustedCertificates, "checkedListBoxTrustedCertificates");
			this.checkedListBoxTrustedCertificates.Name = "checkedListBoxTrustedCertificates";
			this.checkedListBoxTrustedCertificates.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxTrustedCertificates_ItemCheck);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.TreeList);
			this.groupBox1.Controls.Add(this.textBoxPath);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// TreeList
			// 
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// textBoxPath
			// 
			resources.ApplyResources(this.textBoxPath, "textBoxPath");
			this.textBoxPath.Name = "textBoxPath";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// richTextBox2
			// 
			this.richTextBox2.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox2.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.richTextBox2, "richTextBox2");
			this.richTextBox2.Name = "richTextBox2";
			this.richTextBox2.ReadOnly = true;
			this.richTextBox2.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.Controls.Add(this.richTextBox2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// textBoxCoreName
			// 
			resources.ApplyResources(this.textBoxCoreName, "textBoxCoreName");
			this.textBoxCoreName.Name = "textBoxCoreName";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// buttonCoreNameTest
			// 
			resources.ApplyResources(this.buttonCoreNameTest, "buttonCoreNameTest");
			this.buttonCoreNameTest.Name = "buttonCoreNameTest";
			this.buttonCoreNameTest.Click += new System.EventHandler(this.buttonCoreNameTest_Click);
			// 
			// errorProviderCoreName
			// 
			this.errorProviderCoreName.ContainerControl = this;
			resources.ApplyResources(this.errorProviderCoreName, "errorProviderCoreName");
			// 
			// MacCba
			// 
			this.Controls.Add(this.buttonCoreNameTest);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.textBoxCoreName);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.checkedListBoxTrustedCertificates);
			this.Controls.Add(this.label1);
			this.Name = "MacCba";
			resources.ApplyResources(this, "$this");
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProviderCoreName)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion  Component designer generated code

		private void checkedListBoxTrustedCertificates_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// ItemCheck fires before the change, so a count of 1 while a checked item is being
			// unchecked means it is the last one; it is forced back to Checked.
			if(this.checkedListBoxTrustedCertificates.CheckedItems.Count == 1)
			{
				if( e.CurrentValue == CheckState.Checked && e.NewValue == CheckState.Unchecked)
				{
					e.NewValue = CheckState.Checked;
					// The warning appears only while the panel is visible, so changes made in code
					// before it is shown stay silent.
					if(this.Visible)
					{
						MessageBox.Show(resources.GetString("Certificate_Text"), 
							resources.GetString("Remote_Client_Config"), 
							MessageBoxButtons.OK, 
							MessageBoxIcon.Warning);						
					}
				}
			}
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			this.Help();
		}
		
		private void buttonCoreNameTest_Click(object sender, System.EventArgs e)
		{		
			string errorMsg;
			if(ValidatePanel(out errorMsg))
			{
				MessageBox.Show(string.Format(resources.GetString("ResolveName.OK"), this.textBoxCoreName.Text),
					resources.GetString("ResolveName.Caption"));			
			}
			else
			{
				MessageBox.Show(errorMsg, resources.GetString("ResolveName.Caption"));
			}
		}

		/// <summary>
		/// Returns null instead of throwing, so the caller can fall back to a forward DNS lookup.
		/// </summary>
		System.Net.IPAddress ParseIpAddress(string host)
		{
			try
			{
				return System.Net.IPAddress.Parse(host);			
			}
			catch
			{
				return null;
			}
		}

		protected bool ValidateCoreName(System.Windows.Forms.ErrorProvider errorprovider, object coreNameControl)
		{
			bool returnValue = false;
			// Always reads textBoxCoreName; coreNameControl only chooses where the error icon
			// appears.
			string hostName = this.textBoxCoreName.Text.Trim();						
			if(hostName == string.Empty)
			{
				errorprovider.SetError((System.Windows.Forms.Control)coreNameControl, 
					resources.GetString("ResolveName.Empty"));
			}
			else if(hostName.IndexOf(".") == -1)
			{
				errorprovider.SetError((System.Windows.Forms.Control)coreNameControl, 
					resources.GetString("ResolveName.NotFqdnNorIpAddr"));
			}
			else
			{
				try // try to resolve FQDN or IP
				{
					System.Net.IPAddress ipAddr = ParseIpAddress(hostName);
					if(ipAddr != null)
					{
						System.Net.Dns.GetHostByAddress(ipAddr);
					}
					else
					{
						System.Net.Dns.GetHostEntry(hostName);
					}
					returnValue = true;
					errorprovider.SetError((System.Windows.Forms.Control)coreNameControl, string.Empty);
				}			
				catch //failed translation!
				{
					errorprovider.SetError((System.Windows.Forms.Control)coreNameControl, 
						string.Format(resources.GetString("ResolveName.Fail"), hostName));
				}
			}

			return returnValue;
		}
		public override bool ValidatePanel(out string errorMsg)
		{			
			bool returnValue = ValidateCoreName(this.errorProviderCoreName, this.textBoxCoreName);
			// The message is read back from the ErrorProvider, so it carries whatever error
			// ValidateCoreName set on the box.
			errorMsg = this.errorProviderCoreName.GetError(this.textBoxCoreName);
			return returnValue;
		}
	}
}
