/*
 * Shows a settings panel for agent authentication: a checked list of the core's trusted
 * certificates, a share path and a core server name. The constructor fills the list from
 * GetCoreInfo with every certificate checked, and OnLoad then unchecks those not named in the cba
 * data object held by the panel manager. OnOk requires at least one checked certificate and writes
 * the path, core name and checked certificate keys back to that data object. The ItemCheck handler
 * stops the user from unchecking the last certificate. ValidatePanel checks through DNS that the
 * core name resolves and reports failures through errorProviderCoreName.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
    /// <summary>
    /// Panel for the agent certificate based authentication settings.
    /// </summary>
    public class cba : ClientConfigPanelObject
    {
        private System.Windows.Forms.CheckedListBox checkedListBoxTrustedCertificates;
        private System.Windows.Forms.Label TrustedCertLabel;
        private System.Windows.Forms.GroupBox groupBoxLocation;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label labelLocationPart1;
        private System.Windows.Forms.Label labelLocationPart2;
        private System.Windows.Forms.Label labelPath;
        private System.Windows.Forms.Label labelSamplePath;
        private System.Windows.Forms.TextBox textBoxPath;
        private System.Windows.Forms.Label TreeList;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Create a place to keep Resources that can be re-used by multiple panels
        /// </summary>
        private System.Resources.ResourceManager resources;
        private System.Windows.Forms.RichTextBox ClientCaption;
        private System.Windows.Forms.TextBox textBoxCoreName;
        private System.Windows.Forms.Button buttonCoreNameTest;
        private System.Windows.Forms.Label labelPossibleValuesIPAddr;
        /// <summary>
        /// Holds the core-name error text; ValidatePanel reads it back as its error message.
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProviderCoreName;
        private System.Windows.Forms.Label labelPossibleValuesCoreName;
        private System.Windows.Forms.Label labelPossibleValuesCoreNameInDomain;
        /// <summary>
        /// This is where the certificates list is built from 
        /// </summary>
        private ArrayList listCertificates;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public cba()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The certificate list can only be filled after InitializeComponent has created the
            // list box.
            InitialCertificates();

            // Create a manager to retrieve Resources.
            resources = new System.Resources.ResourceManager("ClientConfig.Resource1",
                                                                System.Reflection.Assembly.GetExecutingAssembly());


            this.tagName = "Agent_AuthenticationSettings";
        }

        #endregion

        #region override methods

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        public void InitialCertificates() 
        {
            this.listCertificates = new ArrayList();
            GetCoreInfo getCoreInfo = new GetCoreInfo();
            getCoreInfo.GetTrustedCertificateList(this.listCertificates);

            // Each certificate is added checked, so every listed certificate counts as selected
            // until OnLoad narrows the selection.
            foreach (object o in this.listCertificates)
            {
                this.checkedListBoxTrustedCertificates.Items.Add(o, true);
            }
        }

        /// <summary>
        /// This function is used to validate the selection of certificate(s).
        /// Returns True if validated correctly.
        ///		  False otherwise.
        /// </summary>
        public bool ValidateCertificates() 
        {
            // Either failure returns false so the panel stays open. An empty list shows the
            // Cert_Error warning, and a list with nothing checked shows Certificate_Text.
            if (this.checkedListBoxTrustedCertificates.Items.Count > 0) 
            {
                if(checkedListBoxTrustedCertificates.CheckedItems.Count == 0) 
                {
                    string message = resources.GetString("Certificate_Text");
                    string caption = resources.GetString("Remote_Client_Config");
                    MessageBox.Show(message, caption,MessageBoxButtons.OK,MessageBoxIcon.Warning);
                    return false;
                }
                else 
                {
                    return true;
                }
            }
            else 
            {
                string message = resources.GetString("Cert_Error");
                string caption = resources.GetString("Remote_Client_Config");
                MessageBox.Show(message, caption,MessageBoxButtons.OK,MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Collect, persist and validate the data from the panel
        /// </summary>
        /// <returns>true if data is sucessfully validated.  
        /// False otherwise.  If false, the panel will not be allowed to close</returns>
        public override bool OnOk()
        {
            // Certificates are checked before anything is written, so a rejected selection leaves
            // the data object untouched.
            if (!ValidateCertificates()) 
            { 
                return false;
            }
            bool ret = false;
            try
            {
                CbaDataObject data = (this.PanelManager as ClientCfgPanelManager).cbaDataObject;

                data.Pm = (this.PanelManager as ClientCfgPanelManager);
                data.Component = this.component;

                // Path and core name are trimmed before saving, so surrounding spaces never reach
                // the data object.
                data.Location = this.textBoxPath.Text.Trim();
                data.CoreName = this.textBoxCoreName.Text.Trim();

                // The saved list is rebuilt from scratch in list-box order and holds the KEY of
                // each checked item. For example, with A and C checked out of A, B, C, it becomes
                // the keys of A, then C.
                data.Certificates.Clear();
                foreach (Object o in checkedListBoxTrustedCertificates.Items)
                {
                    if (checkedListBoxTrustedCertificates.CheckedItems.Contains(o))
                    {
                        // Items are taken to be CheckedListBoxItem. Any other type makes the cast
                        // throw, and the catch turns that into a false result.
                        data.Certificates.Add(((CheckedListBoxItem)o).KEY);
                    }
                }

                ret = true; // Success is only reached if the above succeeds
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Puts [~] before, between and after the strings: ["a", "b"] gives [~]a[~]b[~], and an
        /// empty list gives [~]. An element that is not a string makes the cast throw.
        /// </summary>
        private string BuildRegMultiString( ArrayList list )
        {
            string regMultiStr = "[~]";

            for( int ii=0; ii < list.Count; ii++ )
            {
                regMultiStr = regMultiStr + (string)list[ii] + "[~]";
            }
            return regMultiStr;
        }

        /// <summary>
        /// Method to return the CheckedListBox items colelction from an instance of cba.
        /// This method is used to delegate the item collection to the ValidateConfigDownload
        /// class
        /// </summary>
        /// <returns>ObjectCollection containing certificates and checked state</returns>
        public CheckedListBox.ObjectCollection GetCheckedListBoxObjectCollection()
        {
            // This is the list box's live collection, so changes made through it appear in the
            // panel at once.
            return checkedListBoxTrustedCertificates.Items;
        }


		/// <summary>
		/// Load the data from the Data Object into the panel,
		/// or initialize data if necessary
		/// </summary>
		/// <returns>true on success</returns>
		public override bool OnLoad() 
        {
			if (this.PanelManager == null)
			{
				return false;
			}
            
			bool ret = false;	
            try
            {
                // Collects the list items that match a saved certificate key.
                ArrayList temp = new ArrayList();

                CbaDataObject data = (this.PanelManager as ClientCfgPanelManager).cbaDataObject;

				this.textBoxPath.Text = data.Location;
				this.textBoxCoreName.Text = data.CoreName;

                for (int i = 0; i < data.Certificates.Count; i++) 
                {
                    string key = data.Certificates[i].ToString();
                    // The probe carries only the key, so whether Contains finds a listed item
                    // depends on how CheckedListBoxItem compares instances.
                    CheckedListBoxItem o = new CheckedListBoxItem("", key);
                    if (this.checkedListBoxTrustedCertificates.Items.Contains(o))
                    {
                        temp.Add(o);
                    }
                }

                // When no saved key matches, the check states are left unchanged. Otherwise every
                // unmatched item is unchecked. For example, with A, B, C listed and saved keys B
                // and X, B stays checked while A and C are unchecked.
                if (temp.Count > 0) 
                {
                    for (int i = 0; i < checkedListBoxTrustedCertificates.Items.Count; i++) 
                    {
                        object certObject = checkedListBoxTrustedCertificates.Items[i];
                        if (!temp.Contains(certObject)) 
                        {
                            checkedListBoxTrustedCertificates.SetItemChecked(checkedListBoxTrustedCertificates.Items.IndexOf(certObject),false);
                        }
                        
                    }
                }

                ret = true;			// success
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns the DBHelp ID for this panel
        /// </summary>
        /// <value></value>
        public override HelpIDs HelpID
        {
            get { return HelpIDs.Tasks_ClientConfigurationConfigurationServerUniversalApplication; }
        }

        /// <summary>
        /// Returns the Tree Node Name for this panel
        /// </summary>
        /// <value></value>
        public override string TreeNodeName
        {
            get
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(cba));
                // Reads the TreeList.Text resource, which the designer also applies to the
                // TreeList label, from this panel's own resources.
                return resources.GetString("TreeList.Text");
            }
        }

        #region Windows assigned generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(cba));
            this.checkedListBoxTrustedCertificates = new System.Windows.Forms.CheckedListBox();
            this.TrustedCertLabel = new System.Windows.Forms.Label();
            this.groupBoxLocation = new System.Windows.Forms.GroupBox();
            this.TreeList = new System.Windows.Forms.Label();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.labelSamplePath = new System.Windows.Forms.Label();
            this.labelPath = new System.Windows.Forms.Label();
            this.labelLocationPart2 = new System.Windows.Forms.Label();
            this.labelLocationPart1 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.ClientCaption = new System.Windows.Forms.RichTextBox();
            this.textBoxCoreName = new System.Windows.Forms.TextBox();
            this.buttonCoreNameTest = new System.Windows.Forms.Button();
            this.labelPossibleValuesIPAddr = new System.Windows.Forms.Label();
            this.errorProviderCoreName = new System.Windows.Forms.ErrorProvider(this.components);
            this.labelPossibleValuesCoreName = new System.Windows.Forms.Label();
            this.labelPossibleValuesCoreNameInDomain = new System.Windows.Forms.Label();
            this.groupBoxLocation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCoreName)).BeginInit();
            this.SuspendLayout();
            // 
            // checkedListBoxTrustedCertificates
            // 
            this.checkedListBoxTrustedCertificates.CheckOnClick = true;
            this.errorProviderCoreName.SetIconAlignment(this.checkedListBoxTrustedCertificates, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("checkedListBoxTrustedCertificates.IconAlignment"))));
            resources.ApplyResources(this.checkedListBoxTrustedCertificates, "checkedListBoxTrustedCertificates");
            this.checkedListBoxTrustedCertificates.Name = "checkedListBoxTrustedCertificates";
            this.checkedListBoxTrustedCertificates.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxTrustedCertificates_ItemCheck);
            // 
            // TrustedCertLabel
            // 
            this.TrustedCertLabel.AccessibleRole = System.Windows.Forms.AccessibleRole.HotkeyField;
            this.TrustedCertLabel.CausesValidation = false;
            this.errorProviderCoreName.SetIconAlignment(this.TrustedCertLabel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TrustedCertLabel.IconAlignment"))));
            resources.ApplyResources(this.TrustedCertLabel, "TrustedCertLabel");
            this.TrustedCertLabel.Name = "TrustedCertLabel";
            // 
            // groupBoxLocation
            // 
            this.groupBoxLocation.Controls.Add(this.TreeList);
            this.groupBoxLocation.Controls.Add(this.textBoxPath);
            this.groupBoxLocation.Controls.Add(this.labelSamplePath);
            this.groupBoxLocation.Controls.Add(this.labelPath);
            this.groupBoxLocation.Controls.Add(this.labelLocationPart2);
            this.groupBoxLocation.Controls.Add(this.labelLocationPart1);
            this.groupBoxLocation.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.errorProviderCoreName.SetIconAlignment(this.groupBoxLocation, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("groupBoxLocation.IconAlignment"))));
            resources.ApplyResources(this.groupBoxLocation, "groupBoxLocation");
            this.groupBoxLocation.Name = "groupBoxLocation";
            this.groupBoxLocation.TabStop = false;
            // 
            // TreeList
            // 
            this.errorProviderCoreName.SetIconAlignment(this.TreeList, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("TreeList.IconAlignment"))));
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            // 
            // textBoxPath
            // 
            this.errorProviderCoreName.SetIconAlignment(this.textBoxPath, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxPath.IconAlignment"))));
            resources.ApplyResources(this.textBoxPath, "textBoxPath");
            this.textBoxPath.Name = "textBoxPath";
            // 
            // labelSamplePath
            // 
            this.errorProviderCoreName.SetIconAlignment(this.labelSamplePath, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelSamplePath.IconAlignment"))));
            resources.ApplyResources(this.labelSamplePath, "labelSamplePath");
            this.labelSamplePath.Name = "labelSamplePath";
            // 
            // labelPath
            // 
            this.labelPath.AccessibleRole = System.Windows.Forms.AccessibleRole.HotkeyField;
            this.labelPath.CausesValidation = false;
            this.errorProviderCoreName.SetIconAlignment(this.labelPath, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelPath.IconAlignment"))));
            resources.ApplyResources(this.labelPath, "labelPath");
            this.labelPath.Name = "labelPath";
            // 
            // labelLocationPart2
            // 
            this.errorProviderCoreName.SetIconAlignment(this.labelLocationPart2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelLocationPart2.IconAlignment"))));
            resources.ApplyResources(this.labelLocationPart2, "labelLocationPart2");
            this.labelLocationPart2.Name = "labelLocationPart2";
            // 
            // labelLocationPart1
            // 
            this.errorProviderCoreName.SetIconAlignment(this.labelLocationPart1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelLocationPart1.IconAlignment"))));
            resources.ApplyResources(this.labelLocationPart1, "labelLocationPart1");
            this.labelLocationPart1.Name = "labelLocationPart1";
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // ClientCaption
            // 
            this.ClientCaption.BackColor = System.Drawing.SystemColors.Control;
            this.ClientCaption.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ClientCaption.CausesValidation = false;
            this.ClientCaption.Cursor = System.Windows.Forms.Cursors.Default;
            this.errorProviderCoreName.SetIconAlignment(this.ClientCaption, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("ClientCaption.IconAlignment"))));
            resources.ApplyResources(this.ClientCaption, "ClientCaption");
            this.ClientCaption.Name = "ClientCaption";
            this.ClientCaption.ReadOnly = true;
            this.ClientCaption.TabStop = false;
            // 
            // textBoxCoreName
            // 
            this.errorProviderCoreName.SetIconAlignment(this.textBoxCoreName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxCoreName.IconAlignment"))));
            resources.ApplyResources(this.textBoxCoreName, "textBoxCoreName");
            this.textBoxCoreName.Name = "textBoxCoreName";
            // 
            // buttonCoreNameTest
            // 
            resources.ApplyResources(this.buttonCoreNameTest, "buttonCoreNameTest");
            this.errorProviderCoreName.SetIconAlignment(this.buttonCoreNameTest, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonCoreNameTest.IconAlignment"))));
            this.buttonCoreNameTest.Name = "buttonCoreNameTest";
            this.buttonCoreNameTest.Click += new System.EventHandler(this.buttonCoreNameTest_Click);
            // 
            // labelPossibleValuesIPAddr
            // 
            this.errorProviderCoreName.SetIconAlignment(this.labelPossibleValuesIPAddr, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelPossibleValuesIPAddr.IconAlignment"))));
            resources.ApplyResources(this.labelPossibleValuesIPAddr, "labelPossibleValuesIPAddr");
            this.labelPossibleValuesIPAddr.Name = "labelPossibleValuesIPAddr";
            // 
            // errorProviderCoreName
            // 
            this.errorProviderCoreName.ContainerControl = this;
            resources.ApplyResources(this.errorProviderCoreName, "errorProviderCoreName");
            // 
            // labelPossibleValuesCoreName
            // 
            this.errorProviderCoreName.SetIconAlignment(this.labelPossibleValuesCoreName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelPossibleValuesCoreName.IconAlignment"))));
            resources.ApplyResources(this.labelPossibleValuesCoreName, "labelPossibleValuesCoreName");
            this.labelPossibleValuesCoreName.Name = "labelPossibleValuesCoreName";
            // 
            // labelPossibleValuesCoreNameInDomain
            // 
            this.errorProviderCoreName.SetIconAlignment(this.labelPossibleValuesCoreNameInDomain, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("labelPossibleValuesCoreNameInDomain.IconAlignment"))));
            resources.ApplyResources(this.labelPossibleValuesCoreNameInDomain, "labelPossibleValuesCoreNameInDomain");
            this.labelPossibleValuesCoreNameInDomain.Name = "labelPossibleValuesCoreNameInDomain";
            // 
            // cba
            // 
            this.Controls.Add(this.labelPossibleValuesCoreNameInDomain);
            this.Controls.Add(this.labelPossibleValuesCoreName);
            this.Controls.Add(this.labelPossibleValuesIPAddr);
            this.Controls.Add(this.buttonCoreNameTest);
            this.Controls.Add(this.textBoxCoreName);
            this.Controls.Add(this.groupBoxLocation);
            this.Controls.Add(this.checkedListBoxTrustedCertificates);
            this.Controls.Add(this.TrustedCertLabel);
            this.Controls.Add(this.ClientCaption);
            this.errorProviderCoreName.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.Name = "cba";
            resources.ApplyResources(this, "$this");
            this.groupBoxLocation.ResumeLayout(false);
            this.groupBoxLocation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderCoreName)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void checkedListBoxTrustedCertificates_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // CheckedItems still reflects the state before this change. A count of 1 with this
            // item going from checked to unchecked therefore means it is the last checked one, and
            // forcing NewValue back to Checked cancels the change. For example, with only B
            // checked, clicking B leaves it checked.
            if ((checkedListBoxTrustedCertificates.CheckedItems.Count == 1) &&
                (e.CurrentValue == CheckState.Checked) &&
                (e.NewValue == CheckState.Unchecked)
                ) 
            {
                e.NewValue = CheckState.Checked;
                // The warning appears only while the panel is visible, so a change made while it
                // is hidden is reverted silently.
                if (this.Visible == true)
                {
                    MessageBox.Show(resources.GetString("Certificate_Text"), resources.GetString("Remote_Client_Config"), MessageBoxButtons.OK, MessageBoxIcon.Warning);                    
                }
            }
         }

        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            this.Help();
        }


        private void buttonCoreNameTest_Click(object sender, System.EventArgs e)
        {
            string errorMessage;
            // Runs the same check used when the panel closes. The success message formats the text
            // as typed, untrimmed.
            if (this.ValidatePanel(out errorMessage))
            {
                MessageBox.Show(String.Format(resources.GetString("ResolveName.OK"), textBoxCoreName.Text), resources.GetString("ResolveName.Caption"));
            }
            else
            {
                MessageBox.Show(errorMessage, resources.GetString("ResolveName.Caption"));
            }
        }

        /// <summary>
        /// Try to parse an IP address
        /// </summary>
        /// <param name="host">name of a host machine</param>
        /// <returns>a host address or null if not</returns>
        private System.Net.IPAddress ParseIpAddress(string host)
        {
            // IPAddress.Parse throws on text that is not a literal IPv4 or IPv6 address. Any
            // exception yields null, so the caller falls back to a name lookup.
            try
            {
                return System.Net.IPAddress.Parse(host);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Validate the Core server name resolution using dns
        /// </summary>
        protected bool ValidateCoreName(System.Windows.Forms.ErrorProvider errorprovider, object coreNameControl)
        {
            bool OK = false;
            string coreNameValue = textBoxCoreName.Text.Trim();
            // Only surrounding whitespace is trimmed, so a blank entry gets the ResolveName.Empty
            // error without any lookup.
            if (coreNameValue == "")
            {
                errorprovider.SetError((Control)coreNameControl, resources.GetString("ResolveName.Empty"));
            }
            else
            {
                try
                {
                    System.Net.IPAddress addr = ParseIpAddress(coreNameValue);
                    // A literal address passes only if its reverse lookup succeeds, and any other
                    // text must resolve as a host name. Both lookups are synchronous, so the
                    // caller waits on DNS.
                    if (addr != null)
                    {
                        System.Net.Dns.GetHostByAddress(addr);
                    }
                    else
                    {
                        System.Net.Dns.GetHostEntry(coreNameValue);                       
                    }
                    OK = true;
                    errorprovider.SetError((Control)coreNameControl, "");
                }
                catch
                {
                    // Any lookup exception becomes the ResolveName.Fail error, formatted with the
                    // trimmed name.
                    errorprovider.SetError((Control)coreNameControl, string.Format(resources.GetString("ResolveName.Fail"), coreNameValue));
                }
            }
            return OK;
        }

        /// <summary>
        /// Called before panel closes. If the function returns false, the panel will not close
        /// </summary>
        /// <param name="errorMsg"></param>
        public override bool ValidatePanel(out string errorMsg)
        {
            bool x = ValidateCoreName(errorProviderCoreName, textBoxCoreName);
            // The message is whatever error text the provider holds for textBoxCoreName after the
            // check.
            errorMsg = errorProviderCoreName.GetError(textBoxCoreName);
            return x;
        }

    }
}
