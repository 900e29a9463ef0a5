/*
 * Collects a device policy name and description, and validates the name when OK is pressed. The
 * first constructor is for a new policy. The second takes a policy ID for renaming, and that ID is
 * skipped in the duplicate check so a policy can keep its own name. OK sets DialogResult only when
 * the trimmed name is not empty and matches no other policy's name, compared ignoring case in the
 * current culture. Callers read the values from the public text boxes.
 */
using System;
using System.Windows.Forms;

namespace Mobile.WinUI.Policies
{
    public class PolicyNameForm : Form
    {
        Framework.IMobileServices _services;
        private string _prettyDefaultPolicyName;
        private string _prettyDefaultPolicyDescription;
        private bool _renaming;
        private int _policyID;

        private System.ComponentModel.IContainer components;

        public TextBox policyNameTB;
        private Label label1;
        private Button okBtn;
        private Button cancelBtn;
        private Label label2;
        public TextBox descriptionTB;

        public PolicyNameForm(Framework.IMobileServices services, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            _services = services;
            _prettyDefaultPolicyName = prettyDefaultPolicyName;
            _prettyDefaultPolicyDescription = prettyDefaultPolicyDescription;
            _renaming = false;
            // Because _renaming is false on this path, the ID is never compared, and every policy
            // takes part in the duplicate check.
            _policyID = -1;
            InitializeComponent();
        }

        public PolicyNameForm(Framework.IMobileServices services, string prettyDefaultPolicyName, string prettyDefaultPolicyDescription, int policyID)
        {
            _services = services;
            _prettyDefaultPolicyName = prettyDefaultPolicyName;
            _prettyDefaultPolicyDescription = prettyDefaultPolicyDescription;
            _renaming = true;
            _policyID = policyID;
            InitializeComponent();
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            // The trimmed text is written back, so the caller reads the name without surrounding
            // spaces; a name of only spaces becomes empty and is rejected below.
            policyNameTB.Text = policyNameTB.Text.Trim();

            if (policyNameTB.Text.Length == 0)
            {
                string title = _services.GetLocalizedString("Message_DefaultCaption");
                System.Windows.Forms.MessageBox.Show(_services.GetLocalizedString("Message_PolicyNameMustNotBeEmpty"), title);
                // Selecting the text and focusing the box lets the user retype at once; returning
                // without a DialogResult keeps the dialog open.
                policyNameTB.SelectAll();
                policyNameTB.Focus();
                return;
            }

            if (CheckPolicyNameDuplicated())
            {
                string title = _services.GetLocalizedString("Message_DefaultCaption");
                System.Windows.Forms.MessageBox.Show(_services.GetLocalizedString("Message_PolicyNameDuplicated"), title);
                policyNameTB.SelectAll();
                policyNameTB.Focus();
                return;
            }

            this.DialogResult = DialogResult.OK;
        }

        private bool CheckPolicyNameDuplicated()
        {
            Public.IMobileWebService wsInstance = _services.GetMobileWSInstance();

            // Fetches every policy identity and then each policy's name by a separate call, so the
            // number of calls grows with the number of policies.
            int[] identities = wsInstance.GetDevicePolicyIdentities(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);

            foreach (int identity in identities)
            {
                if (!(_renaming && identity == _policyID))
                {
                    string policyName = wsInstance.GetDevicePolicyName(identity, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);

                    // For example, "Sales" matches an existing "SALES" and counts as a duplicate.
                    if (policyName.Equals(policyNameTB.Text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyNameForm));
            this.label1 = new System.Windows.Forms.Label();
            this.policyNameTB = new System.Windows.Forms.TextBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.descriptionTB = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // policyNameTB
            // 
            resources.ApplyResources(this.policyNameTB, "policyNameTB");
            this.policyNameTB.Name = "policyNameTB";
            // 
            // okBtn
            // 
            resources.ApplyResources(this.okBtn, "okBtn");
            this.okBtn.Name = "okBtn";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelBtn, "cancelBtn");
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // descriptionTB
            // 
            resources.ApplyResources(this.descriptionTB, "descriptionTB");
            this.descriptionTB.Name = "descriptionTB";
            // 
            // PolicyNameForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.descriptionTB);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.policyNameTB);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PolicyNameForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
