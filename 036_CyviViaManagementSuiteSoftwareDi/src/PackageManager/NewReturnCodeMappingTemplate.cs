/*
 * Shows a small modal dialog for naming, describing and typing a new return-code mapping template.
 * Callers get it through GetInstance, optionally passing a filter type that decides which
 * localized type strings the combo box offers. After the dialog returns OK, callers read
 * TemplateName, TemplateDescription and TemplateType. OK closes the dialog only once a name is
 * entered, while Cancel and the Esc key close it as cancelled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	/// <summary>
	/// Summary description for NewReturnCodeMappingTemplate.
	/// </summary>
	public class NewReturnCodeMappingTemplate : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelTemplateName;
        private System.Windows.Forms.Label labelTemplateDescription;
        private System.Windows.Forms.TextBox textBoxTemplateName;
        private System.Windows.Forms.TextBox textBoxTemplateDescription;
        private System.Windows.Forms.ComboBox comboBoxTemplateType;
        private System.Windows.Forms.Label labelTemplateType;
        /// <summary>
        /// Backs FilterType. InitializeCombobox reads it, so it must hold its final value before
        /// that method runs.
        /// </summary>
        private SharedResources.ComboboxFilterType _filterType;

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

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(NewReturnCodeMappingTemplate));
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelTemplateName = new System.Windows.Forms.Label();
            this.labelTemplateDescription = new System.Windows.Forms.Label();
            this.textBoxTemplateName = new System.Windows.Forms.TextBox();
            this.textBoxTemplateDescription = new System.Windows.Forms.TextBox();
            this.comboBoxTemplateType = new System.Windows.Forms.ComboBox();
            this.labelTemplateType = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelTemplateName
            // 
            resources.ApplyResources(this.labelTemplateName, "labelTemplateName");
            this.labelTemplateName.Name = "labelTemplateName";
            // 
            // labelTemplateDescription
            // 
            resources.ApplyResources(this.labelTemplateDescription, "labelTemplateDescription");
            this.labelTemplateDescription.Name = "labelTemplateDescription";
            // 
            // textBoxTemplateName
            // 
            resources.ApplyResources(this.textBoxTemplateName, "textBoxTemplateName");
            this.textBoxTemplateName.Name = "textBoxTemplateName";
            // 
            // textBoxTemplateDescription
            // 
            resources.ApplyResources(this.textBoxTemplateDescription, "textBoxTemplateDescription");
            this.textBoxTemplateDescription.Name = "textBoxTemplateDescription";
            // 
            // comboBoxTemplateType
            // 
            this.comboBoxTemplateType.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxTemplateType, "comboBoxTemplateType");
            this.comboBoxTemplateType.Name = "comboBoxTemplateType";
            // 
            // labelTemplateType
            // 
            resources.ApplyResources(this.labelTemplateType, "labelTemplateType");
            this.labelTemplateType.Name = "labelTemplateType";
            // 
            // NewReturnCodeMappingTemplate
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelTemplateType);
            this.Controls.Add(this.comboBoxTemplateType);
            this.Controls.Add(this.textBoxTemplateDescription);
            this.Controls.Add(this.textBoxTemplateName);
            this.Controls.Add(this.labelTemplateDescription);
            this.Controls.Add(this.labelTemplateName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "NewReturnCodeMappingTemplate";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        protected SharedResources.ComboboxFilterType FilterType
        {
            get { return this._filterType; }
            set { this._filterType = value; }
        }

        public string TemplateName
        {
            get { return textBoxTemplateName.Text; }
        }

        public string TemplateDescription
        {
            get { return textBoxTemplateDescription.Text; }
        }

        /// <summary>
        /// Returns the displayed, localized text of the selected entry rather than an enum, so
        /// callers must compare it against the same localized strings. It throws if nothing is
        /// selected.
        /// </summary>
        public string TemplateType
        {
            get { return comboBoxTemplateType.SelectedItem.ToString(); }
        }

        protected string TemplateTypeMSI
        {
            get { return L10n.GetString("ComboBox.ReturnCodeMappingTemplateTypeMSI"); }
        }

        protected string TemplateTypeOther
        {
            get { return L10n.GetString("ComboBox.ReturnCodeMappingTemplateTypeOther"); }
        }

        protected string TemplateTypePowerShell
        {
            get { return L10n.GetString("ComboBox.ReturnCodeMappingTemplateTypePowerShell"); }
        }

        /// <summary>
        /// The constructors are private, so these factories are the only way to create the dialog.
        /// This overload leaves FilterType at the enum's zero value.
        /// </summary>
        public static NewReturnCodeMappingTemplate GetInstance()
		{
			NewReturnCodeMappingTemplate internGui = new NewReturnCodeMappingTemplate();

			return internGui;
		}

        public static NewReturnCodeMappingTemplate GetInstance(SharedResources.ComboboxFilterType type)
        {
            NewReturnCodeMappingTemplate internGui = new NewReturnCodeMappingTemplate(type);
            return internGui;
        }

		private NewReturnCodeMappingTemplate()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			LocalizeComponent();
            InitializeCombobox();
            HandleControls();
		}

        /// <summary>
        /// FilterType is assigned after localization but before InitializeCombobox, because the
        /// switch there reads it to choose the items.
        /// </summary>
        private NewReturnCodeMappingTemplate(SharedResources.ComboboxFilterType type)
        {
            InitializeComponent();
            LocalizeComponent();
            FilterType = type;
            InitializeCombobox();
            HandleControls();
        }

		private void LocalizeComponent()
		{
			this.Text = L10n.GetString("Title.NewReturnCodeMappingTemplateTitle");
			this.labelTemplateName.Text = L10n.GetString("Label.NewReturnCodeMappingTemplateName");
			this.labelTemplateDescription.Text = L10n.GetString("Label.NewReturnCodeMappingTemplateDescription");
            this.labelTemplateType.Text = L10n.GetString("Label.ReturnCodeMappingTemplateTypeFilter");
		}

        /// <summary>
        /// Adds only the matching type for the MSI, POWERSHELL and OTHER filters, or all three in
        /// MSI, PowerShell, Other order for MSIandOTHER, and then selects the first entry. A
        /// FilterType that matches no case adds nothing, and setting SelectedIndex to 0 on an empty
        /// list throws ArgumentOutOfRangeException.
        /// </summary>
        private void InitializeCombobox()
        {
            switch (FilterType)
            {
                case SharedResources.ComboboxFilterType.MSIandOTHER:
                    comboBoxTemplateType.Items.Add(TemplateTypeMSI);
                    comboBoxTemplateType.Items.Add(TemplateTypePowerShell);
                    comboBoxTemplateType.Items.Add(TemplateTypeOther);
                    break;
                case SharedResources.ComboboxFilterType.MSI:
                    comboBoxTemplateType.Items.Add(TemplateTypeMSI);
                    break;
                case SharedResources.ComboboxFilterType.POWERSHELL:
                    comboBoxTemplateType.Items.Add(TemplateTypePowerShell);
                    break;
                case SharedResources.ComboboxFilterType.OTHER:
                    comboBoxTemplateType.Items.Add(TemplateTypeOther);
                    break;
            }
            comboBoxTemplateType.SelectedIndex = 0;
        }

        private void HandleControls()
        {
            ActiveControl = textBoxTemplateName;
        }

        /// <summary>
        /// buttonOk has no DialogResult of its own, so the dialog stays open while the name is
        /// empty. A name made only of spaces passes IsNullOrEmpty and is accepted, and the
        /// description is never checked.
        /// </summary>
        private void buttonOk_Click(object sender, System.EventArgs e)
        {
            //for safety sake, make sure the user entered a valid input
            if (string.IsNullOrEmpty(textBoxTemplateName.Text))
            {
                MessageBox.Show(L10n.GetString("MessageBox.InvalidTemplateName"),
                  L10n.GetString("Title.NewReturnCodeMappingTemplateTitle"),
                  MessageBoxButtons.OK);
            }
                //input is valid
            else
            {
                // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
                DialogResult = DialogResult.OK;
            }
        }

        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Repeats the designer-set DialogResult.Cancel. Because the button is the form's
            // CancelButton, Esc also runs this handler.
            DialogResult = DialogResult.Cancel;
        }
 
	}
}
