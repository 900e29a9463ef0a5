/*
 * A user control that edits and checks the name of an EAgentBehavior. The text box and the bound
 * object are kept in step both ways. Setting AgentBehavior copies its name into the box, and
 * typing copies the text back into the object. ValidateName trims the name, tests it against three
 * rules in order, and shows the first failure beside the box through the ErrorProvider.
 */
using System;
using System.IO;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using Biz = CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class ConfigurationName : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        public System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// May be null. While it is, BehaviorName reads as empty whatever the box holds, so
        /// ValidateName reports a blank name.
        /// </summary>
        private EAgentBehavior _ab;

        public EAgentBehavior AgentBehavior
        {
            get { return _ab; }
            set
            {
                _ab = value;
                // Assigning null leaves the box showing the previous name.
                if (_ab != null)
                    this.textBoxName.Text = _ab.Name;
            }
        }

        public string BehaviorName
        {
            get
            {
                // Returns an empty string rather than null, so ValidateName can call Trim and
                // Length without a check.
                if (_ab != null && _ab.Name != null)
                    return _ab.Name;
                return "";
            }
            set
            {
                if (_ab != null)
                    _ab.Name = value;
                // Writing the box raises TextChanged. The handler then finds the names equal and
                // skips the write, but it still clears any shown error.
                this.textBoxName.Text = value;
            }
        }

        public ConfigurationName()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationName));
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.TextChanged += new System.EventHandler(this.textBoxBehaviorName_TextChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            resources.ApplyResources(this.errorProvider, "errorProvider");
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // ConfigurationName
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.panel1);
            this.Name = "ConfigurationName";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void textBoxBehaviorName_TextChanged(object sender, EventArgs e)
        {
            // The equality test avoids a redundant write when the text came from code. Any edit
            // also clears an earlier error, so a stale message never stays beside corrected text.
            if (_ab != null && _ab.Name != this.textBoxName.Text)
                _ab.Name = this.textBoxName.Text;
            this.errorProvider.SetError(textBoxName, "");
        }

        public void SetNameError(string errorMsg)
        {
            this.errorProvider.SetError(this.textBoxName, errorMsg);
            // Focus moves to the box so the user can correct the name straight away.
            this.textBoxName.Select();
        }
        public void MakeReadOnly()
        {
            this.textBoxName.ReadOnly = true;
        }
        public bool ValidateName(out string errorMsg)
        {
            // Checked in addition to the platform's invalid file-name set.
            char[] chars = new char[] { '*', '?', '\\', '/', ':' };
            // Writing the trimmed value back stores it in both the object and the box, so "
            // Nightly " is kept as "Nightly". The resulting TextChanged clears errors before any
            // new error is set below.
            this.BehaviorName = this.BehaviorName.Trim();

            // Rules run in order: blank, then bad characters, then length. Only the first failure
            // is reported.
            if (this.BehaviorName.Length == 0)
            {
                errorMsg = Biz.Strings.Message_ErrorBlankName;
                SetNameError(errorMsg);
                return false;
            }
            else if (this.BehaviorName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                this.BehaviorName.IndexOfAny(chars) >= 0)
            {
                errorMsg = Biz.Strings.Message_InvalidBehaviorName;
                SetNameError(errorMsg);
                return false;
            }
            else if (this.BehaviorName.Length > 50)
            {
                errorMsg = Biz.Strings.Message_BehaviorNameTooLong;
                SetNameError(errorMsg);
                return false;
            }

            errorMsg = "";
            return true;
        }
    }
}
