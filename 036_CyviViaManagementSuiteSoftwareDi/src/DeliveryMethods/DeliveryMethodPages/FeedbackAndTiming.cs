/*
 * Edits a delivery method's feedback and deferral settings, loading them from and saving them to
 * the DeliveryMethodManager behind PanelManager. OnLoad fills the progress drop-down and copies
 * the stored flags into the controls. ShowPanel then syncs which controls are enabled, and OnOk
 * writes the controls back, forcing dependent flags off when feedback or deferral is off. The
 * handlers keep the controls consistent: feedback counts as on only for progress value 2,
 * delay-until-login and the two popups exclude each other, and the pre-download popup stays off
 * under multicast while the last user choice for it is remembered.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Trace = System.Diagnostics.Trace;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	/// <summary>
	/// Summary description for FeedbackAndTiming.
	/// </summary>
	[DesignerCategory("UserControl")]
	public class FeedbackAndTiming : PanelObject
	{
		private System.Windows.Forms.GroupBox feedBackOptionGroup;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox showFullUICheckBox;
		private System.Windows.Forms.CheckBox allowCancelCheckBox;
        private System.Windows.Forms.RadioButton allowDelayRButton;
        private System.Windows.Forms.RadioButton runImmediatelyRButton;
		private System.Windows.Forms.CheckBox showStatusCheckBox;
        private System.Windows.Forms.CheckBox delayUntilLoginCheck;
        private System.Windows.Forms.CheckBox allowPreDeployPopupCheckbox;
		private System.Windows.Forms.CheckBox allowPreDownloadPopupCheckbox;
        private System.Windows.Forms.Label showProgressLable;
        private System.Windows.Forms.ComboBox packageProgressDropDown;
        private System.Windows.Forms.Label labelUserOptonsHint;
        private System.Windows.Forms.Label onlyAvailableWithoutMulticast;
		/// <summary>
		/// Holds the pre-download popup choice while that box is disabled, so
		/// SetAllDeferralControls can restore it when deferral is enabled again. OnLoad seeds it.
		/// </summary>
		private bool allowPreDownloadPopupCheckbox_LastStateFromUser;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Item type for packageProgressDropDown. ValueMember holds a PackageProgressOption value
        /// as an int, and DisplayMember holds its localized text.
        /// </summary>
        class ListItem
        {
            public int ValueMember { get; set; }
            public string DisplayMember { get; set; }
        }

        // initialize controls based on radio buttons
        private void runImmediatelyRButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // Wired to the Click events of both radio buttons, so it runs only on user clicks and
            // not when Checked is set in code. A real event passes the control as sender, which
            // makes setValue true and applies defaults. ShowPanel passes null so that only enabled
            // states are synced.
            SetAllDeferralControls(sender != null);            
        }

		// initialize controls based on feedback enabled or not
		private void packageProgressDropDown_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // Unlike Click, SelectedIndexChanged also fires when the selection changes in code, as
            // in InitDropDownList and the FeedbackEnabled setter, so those paths apply defaults
            // too. The deferral controls are refreshed next because UserDeferralEnabled depends on
            // FeedbackEnabled.
            SetFeedbackControls(sender != null);
			runImmediatelyRButton_CheckedChanged(sender, null);
		}


        /// <summary>
        /// Handles Click on both popup boxes. If either box is checked, delay-until-login is
        /// cleared, and if both are clear, it is checked. Setting Checked in code raises no Click,
        /// so this does not re-enter the delay handler.
        /// </summary>
        private void allowPreDownloadPopupCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            if (allowPreDeployPopupCheckbox.Checked || allowPreDownloadPopupCheckbox.Checked)
                delayUntilLoginCheck.Checked = false;
            else
                delayUntilLoginCheck.Checked = true;
        }

        private void delayUntilLoginCheck_CheckedChanged(object sender, EventArgs e)
        {
            // With feedback on, both popups take the opposite of the delay box: checking the delay
            // box clears both popups, and unchecking it checks both.
            if (FeedbackEnabled)
            {
                allowPreDeployPopupCheckbox.Checked = !delayUntilLoginCheck.Checked;
                allowPreDownloadPopupCheckbox.Checked = !delayUntilLoginCheck.Checked && !((DeliveryMethodManager)PanelManager).MulticastEnabled;
            }
            else
            { //feedback is not enabled
                if (!FeedbackEnabled && !delayUntilLoginCheck.Checked)
                {
                    // Here feedback is off and the user has cleared delay-until-login. Selecting
                    // run-immediately unchecks allowDelayRButton, since both buttons share a group
                    // box. The delay box is disabled here directly because a Checked change made
                    // in code raises no Click to run SetAllDeferralControls.
                    runImmediatelyRButton.Checked = !delayUntilLoginCheck.Checked;
                    delayUntilLoginCheck.Enabled = false;
                }
            }
        }

		public FeedbackAndTiming()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedbackAndTiming));
            this.feedBackOptionGroup = new System.Windows.Forms.GroupBox();
            this.onlyAvailableWithoutMulticast = new System.Windows.Forms.Label();
            this.allowPreDeployPopupCheckbox = new System.Windows.Forms.CheckBox();
            this.showStatusCheckBox = new System.Windows.Forms.CheckBox();
            this.packageProgressDropDown = new System.Windows.Forms.ComboBox();
            this.allowPreDownloadPopupCheckbox = new System.Windows.Forms.CheckBox();
            this.showProgressLable = new System.Windows.Forms.Label();
            this.showFullUICheckBox = new System.Windows.Forms.CheckBox();
            this.runImmediatelyRButton = new System.Windows.Forms.RadioButton();
            this.delayUntilLoginCheck = new System.Windows.Forms.CheckBox();
            this.allowDelayRButton = new System.Windows.Forms.RadioButton();
            this.allowCancelCheckBox = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelUserOptonsHint = new System.Windows.Forms.Label();
            this.feedBackOptionGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // feedBackOptionGroup
            // 
            this.feedBackOptionGroup.Controls.Add(this.onlyAvailableWithoutMulticast);
            this.feedBackOptionGroup.Controls.Add(this.allowPreDeployPopupCheckbox);
            this.feedBackOptionGroup.Controls.Add(this.showStatusCheckBox);
            this.feedBackOptionGroup.Controls.Add(this.packageProgressDropDown);
            this.feedBackOptionGroup.Controls.Add(this.allowPreDownloadPopupCheckbox);
            this.feedBackOptionGroup.Controls.Add(this.showProgressLable);
            this.feedBackOptionGroup.Controls.Add(this.showFullUICheckBox);
            this.feedBackOptionGroup.Controls.Add(this.runImmediatelyRButton);
            this.feedBackOptionGroup.Controls.Add(this.delayUntilLoginCheck);
            this.feedBackOptionGroup.Controls.Add(this.allowDelayRButton);
            this.feedBackOptionGroup.Controls.Add(this.allowCancelCheckBox);
            resources.ApplyResources(this.feedBackOptionGroup, "feedBackOptionGroup");
            this.feedBackOptionGroup.Name = "feedBackOptionGroup";
            this.feedBackOptionGroup.TabStop = false;
            // 
            // onlyAvailableWithoutMulticast
            // 
            resources.ApplyResources(this.onlyAvailableWithoutMulticast, "onlyAvailableWithoutMulticast");
            this.onlyAvailableWithoutMulticast.Name = "onlyAvailableWithoutMulticast";
            // 
            // allowPreDeployPopupCheckbox
            // 
            resources.ApplyResources(this.allowPreDeployPopupCheckbox, "allowPreDeployPopupCheckbox");
            this.allowPreDeployPopupCheckbox.Name = "allowPreDeployPopupCheckbox";
            this.allowPreDeployPopupCheckbox.Click += new System.EventHandler(this.allowPreDownloadPopupCheckbox_CheckedChanged);
            // 
            // showStatusCheckBox
            // 
            resources.ApplyResources(this.showStatusCheckBox, "showStatusCheckBox");
            this.showStatusCheckBox.Name = "showStatusCheckBox";
            // 
            // packageProgressDropDown
            // 
            this.packageProgressDropDown.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.packageProgressDropDown.FormattingEnabled = true;
            resources.ApplyResources(this.packageProgressDropDown, "packageProgressDropDown");
            this.packageProgressDropDown.Name = "packageProgressDropDown";
            this.packageProgressDropDown.SelectedIndexChanged += new System.EventHandler(this.packageProgressDropDown_SelectedIndexChanged);
            // 
            // allowPreDownloadPopupCheckbox
            // 
            resources.ApplyResources(this.allowPreDownloadPopupCheckbox, "allowPreDownloadPopupCheckbox");
            this.allowPreDownloadPopupCheckbox.Name = "allowPreDownloadPopupCheckbox";
            this.allowPreDownloadPopupCheckbox.Click += new System.EventHandler(this.allowPreDownloadPopupCheckbox_CheckedChanged);
            // 
            // showProgressLable
            // 
            resources.ApplyResources(this.showProgressLable, "showProgressLable");
            this.showProgressLable.Name = "showProgressLable";
            // 
            // showFullUICheckBox
            // 
            resources.ApplyResources(this.showFullUICheckBox, "showFullUICheckBox");
            this.showFullUICheckBox.Name = "showFullUICheckBox";
            // 
            // runImmediatelyRButton
            // 
            resources.ApplyResources(this.runImmediatelyRButton, "runImmediatelyRButton");
            this.runImmediatelyRButton.Name = "runImmediatelyRButton";
            this.runImmediatelyRButton.Click += new System.EventHandler(this.runImmediatelyRButton_CheckedChanged);
            // 
            // delayUntilLoginCheck
            // 
            resources.ApplyResources(this.delayUntilLoginCheck, "delayUntilLoginCheck");
            this.delayUntilLoginCheck.Name = "delayUntilLoginCheck";
            this.delayUntilLoginCheck.Click += new System.EventHandler(this.delayUntilLoginCheck_CheckedChanged);
            // 
            // allowDelayRButton
            // 
            resources.ApplyResources(this.allowDelayRButton, "allowDelayRButton");
            this.allowDelayRButton.Name = "allowDelayRButton";
            this.allowDelayRButton.Click += new System.EventHandler(this.runImmediatelyRButton_CheckedChanged);
            // 
            // allowCancelCheckBox
            // 
            resources.ApplyResources(this.allowCancelCheckBox, "allowCancelCheckBox");
            this.allowCancelCheckBox.Name = "allowCancelCheckBox";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // labelUserOptonsHint
            // 
            resources.ApplyResources(this.labelUserOptonsHint, "labelUserOptonsHint");
            this.labelUserOptonsHint.Name = "labelUserOptonsHint";
            // 
            // FeedbackAndTiming
            // 
            this.Controls.Add(this.labelUserOptonsHint);
            this.Controls.Add(this.feedBackOptionGroup);
            this.Name = "FeedbackAndTiming";
            resources.ApplyResources(this, "$this");
            this.feedBackOptionGroup.ResumeLayout(false);
            this.feedBackOptionGroup.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        public bool FeedbackEnabled
        {
            get
            {
                // Package progress with feedback means package progress and or user options are enabled
                ListItem currentItem = packageProgressDropDown.SelectedItem as ListItem;
                // Only value 2 counts as feedback on. A missing selection or any other value
                // counts as off.
                return (currentItem != null && currentItem.ValueMember == 2);
            }
            set
            {
                // Selects the item whose value is 2 for true or 1 for false, and leaves the
                // selection unchanged when no item matches. A changed selection fires the handler
                // that checks the default feedback boxes.
                int progressValToSet = 0;
                if (value)
                    progressValToSet = 2;
                else
                    progressValToSet = 1;

                foreach (var item in packageProgressDropDown.Items)
                {
                    ListItem currentItem = item as ListItem;
                    if (currentItem != null && currentItem.ValueMember == progressValToSet)
                        packageProgressDropDown.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Indicates whether user defered becomes enabled for the package delivery
        /// </summary>
        public bool UserDeferralEnabled
        {
            get
            {
                // True only with feedback on, allow-delay selected and delay-until-login clear. It
                // gates the popup boxes both in SetAllDeferralControls and in OnOk.
                return FeedbackEnabled && allowDelayRButton.Checked && !delayUntilLoginCheck.Checked;
            }
        }

        private bool DelayUntilNextLogonEnabled
        {
            get
            {
                // Gives the value SetAllDeferralControls assigns to delay-until-login when
                // setValue is true. It is checked only when delay is allowed without feedback.
                return (!this.FeedbackEnabled && this.allowDelayRButton.Checked);
            }
        }

        // localize the defrral and feedback UI components
		protected void LocalizeComponent()
		{
			// remove ':' from the end of the label since it's redundant
			string text = L10n.GetString("Label.FeedbackOptions");
			// Cuts only a colon at the very end, so "Feedback options:" becomes "Feedback options";
			// any other text, with a colon elsewhere or none, is kept whole.
			this.feedBackOptionGroup.Text = text.EndsWith(":") ? text.Substring(0, text.Length - 1) : text;

            this.showProgressLable.Text = L10n.GetString("Label.ShowProgressLable");
			this.allowCancelCheckBox.Text = L10n.GetString("CheckBox.AllowUserCancel");
			this.allowPreDownloadPopupCheckbox.Text = L10n.GetString("CheckBox.AllowPreDownloadPopup");
			this.onlyAvailableWithoutMulticast.Text = L10n.GetString("Label.onlyAvailableWithoutMulticast");
			this.allowPreDeployPopupCheckbox.Text = L10n.GetString("CheckBox.AllowPreDeployPopup");
            this.showFullUICheckBox.Text = L10n.GetString("CheckBox.DisplayPackageInterface");
            this.showStatusCheckBox.Text = L10n.GetString("CheckBox.ShowStatus");
            this.runImmediatelyRButton.Text = L10n.GetString("DeployAdmin.Immediately");
            this.allowDelayRButton.Text = L10n.GetString("DeployAdmin.AllowDelay");
            this.delayUntilLoginCheck.Text = L10n.GetString("DeployAdmin.AllowDelay.NextLogin");
            this.labelUserOptonsHint.Text = L10n.GetString("Label.DeferralOptionsHint");
		}

		public override void ShowPanel()
		{
            // Passing null makes setValue false, so only enabled states and forced-off popups are
            // synced, and the values OnLoad restored are kept.
            packageProgressDropDown_SelectedIndexChanged(null, null);
			base.ShowPanel ();
		}

        public override bool OnOk()
        {
            try
            {
                // If PanelManager is not a DeliveryMethodManager, manager is null and the first
                // assignment throws. The catch traces the exception and returns false.
                DeliveryMethodManager manager = PanelManager as DeliveryMethodManager;

                // set feedback options
                manager.HideAllFeedback = !this.FeedbackEnabled;
                if (manager.HideAllFeedback)
                {
                    manager.ShowFullUI = false;
                    manager.AllowCancel = false;
                    manager.DisplayResultToUser = false;
                }
                else
                {
                    manager.ShowFullUI = showFullUICheckBox.Checked;
                    manager.AllowCancel = allowCancelCheckBox.Checked;
                    manager.DisplayResultToUser = showStatusCheckBox.Checked;
                }


                // set deferral options
                manager.AllowUserDelay = !runImmediatelyRButton.Checked;
                if (runImmediatelyRButton.Checked)
                {
                    manager.DelayUntilLogin = false;
                }
                else
                {
                    manager.DelayUntilLogin = delayUntilLoginCheck.Checked;
                    manager.AllowUserDelay = allowDelayRButton.Checked;
                }

                // The popup flags are stored from the boxes only while user deferral is possible.
                // Otherwise both are saved as false.
                if (UserDeferralEnabled)
                {
                    manager.AllowPreDownloadPopup = allowPreDownloadPopupCheckbox.Checked;
                    manager.AllowPreDeployPopup = allowPreDeployPopupCheckbox.Checked;

                }
                else//no deferrral
                {
                    manager.AllowPreDownloadPopup = false;
                    manager.AllowPreDeployPopup = false;
                }

                return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Exception storing " + this.ToString() + " options " + e.Message);
                return false;
            }                   
                
        }


        // Loads the graphcal UI components
        public override bool OnLoad()
        {
            try
            {
                LocalizeComponent();
                // This must run before FeedbackEnabled is set, because the setter searches the
                // drop-down items.
                InitDropDownList();

                // get the manager
                DeliveryMethodManager manager = PanelManager as DeliveryMethodManager;
                
                // Setting this can change the selection and fire the handler that checks the
                // default feedback boxes, so the stored values are copied in after it.
                FeedbackEnabled = !manager.HideAllFeedback;
                // Radio buttons set in code raise no Click, so SetAllDeferralControls does not run
                // here. ShowPanel syncs the enabled states later.
                runImmediatelyRButton.Checked = !manager.AllowUserDelay && !manager.DelayUntilLogin;
                allowDelayRButton.Checked = !runImmediatelyRButton.Checked;


                if (FeedbackEnabled)
                {
                    showFullUICheckBox.Checked = manager.ShowFullUI;
                    allowCancelCheckBox.Checked = manager.AllowCancel;
                    showStatusCheckBox.Checked = manager.DisplayResultToUser;
                }

                // This must come before the UserDeferralEnabled test, which reads it. For example,
                // with AllowUserDelay and DelayUntilLogin both true, allow-delay is selected and
                // this box is checked, so deferral is off and the popup flags are not loaded.
                delayUntilLoginCheck.Checked = manager.DelayUntilLogin && manager.AllowUserDelay;

                if (UserDeferralEnabled)
                { //or feedback with deferral on
                    allowPreDownloadPopupCheckbox.Checked = manager.AllowPreDownloadPopup && !manager.MulticastEnabled;
                    allowPreDeployPopupCheckbox.Checked = manager.AllowPreDeployPopup;

                }
                // Seeds the remembered choice so that a later re-enable restores the loaded state.
                allowPreDownloadPopupCheckbox_LastStateFromUser = allowPreDownloadPopupCheckbox.Checked;
                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception loading " + this.ToString() + " options " + e.Message);
                return false;
            }
        }

		public override HelpIDs HelpID
		{
			get
			{
				return (HelpIDs)CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.DEPLOYMENTPROPERTIESFEEDBACKANDTIMING;
			}
		}

		public override string TreeNodeName
		{
			get
			{
				return L10n.GetString("DeliveryPages.FeedbackAndTiming");
			}
		}

        /// <summary>
        /// Adds one ListItem for each PackageProgressOption, with its text looked up as
        /// ListItem.&lt;name&gt;. Selecting index 0 raises SelectedIndexChanged when the list had
        /// no selection before.
        /// </summary>
        private void InitDropDownList()
        {
            packageProgressDropDown.ValueMember = "ValueMember";
            packageProgressDropDown.DisplayMember = "DisplayMember";

            ListItem itemToAdd;
            foreach (int progressOption in Enum.GetValues(typeof(PackageProgressOption)))
            {
                itemToAdd = new ListItem();
                itemToAdd.ValueMember = progressOption;
                string dispalyString = String.Format("{0}.{1}", "ListItem",
                    Enum.GetName(typeof(PackageProgressOption), progressOption));
                itemToAdd.DisplayMember = L10n.GetString(dispalyString);
                packageProgressDropDown.Items.Add(itemToAdd);
            }
            packageProgressDropDown.SelectedIndex = 0;
        }

        /// <summary>
        /// setValue true applies defaults after a change, while false only syncs enabled states and
        /// clears what deferral no longer allows. Delay-until-login is set first because
        /// UserDeferralEnabled reads it.
        /// </summary>
        private void SetAllDeferralControls(bool setValue)
        {

            //delay until login control
            if (setValue)
                delayUntilLoginCheck.Checked = DelayUntilNextLogonEnabled;

            delayUntilLoginCheck.Enabled = allowDelayRButton.Checked;

            // notification control shoud be turn off according to setting
            allowPreDeployPopupCheckbox.Enabled = UserDeferralEnabled;

            // pre download popup control
            if (UserDeferralEnabled && !((DeliveryMethodManager)PanelManager).MulticastEnabled)
            { // not multicast
                // Restores the remembered choice only on the change from disabled to enabled, so
                // repeated calls do not overwrite a later click.
                if (!allowPreDownloadPopupCheckbox.Enabled)
                {
                    allowPreDownloadPopupCheckbox.Enabled = true;
                    allowPreDownloadPopupCheckbox.Checked = allowPreDownloadPopupCheckbox_LastStateFromUser;
                }
            }
            else
            {// disable it and unchecke it
                // Saves the choice only while the box is still enabled. A second pass while
                // disabled would otherwise store false over it.
                if (allowPreDownloadPopupCheckbox.Enabled)
                {
                    allowPreDownloadPopupCheckbox_LastStateFromUser = allowPreDownloadPopupCheckbox.Checked;
                    allowPreDownloadPopupCheckbox.Checked = false;
                    allowPreDownloadPopupCheckbox.Enabled = false;
                }
            }

            if (!UserDeferralEnabled)
            {//progress only. hide both notifications
                allowPreDeployPopupCheckbox.Checked = false;
                allowPreDownloadPopupCheckbox.Checked = false;
            }
            else 
            { 
                if (setValue)
                {// we are changing things
                    allowPreDeployPopupCheckbox.Checked = true; // default to checked when changing att this level
                
                    // Under multicast, the pre-download box was disabled above and stays clear.
                    // Otherwise it gets the remembered choice.
                    if (((DeliveryMethodManager) PanelManager).MulticastEnabled)
                    {
                        allowPreDownloadPopupCheckbox.Checked = false;
                    }
                    else
                    { // not multicast
                        allowPreDownloadPopupCheckbox.Checked = allowPreDownloadPopupCheckbox_LastStateFromUser;
                    }
                }
            }

        }

        //based on Advanced Feedback enabled or not. set the options UI component properly
        private void SetFeedbackControls(bool setValue)
        {
            // The enabled state follows FeedbackEnabled, and turning feedback off also clears the
            // three boxes. A change that turns feedback on checks showFullUI and allowCancel but
            // leaves showStatus as it was.
            showFullUICheckBox.Enabled = FeedbackEnabled;
            allowCancelCheckBox.Enabled = FeedbackEnabled;
            showStatusCheckBox.Enabled = FeedbackEnabled;

            if (!FeedbackEnabled)
            {//none. uncheck, disable those
                showFullUICheckBox.Checked = false;
                allowCancelCheckBox.Checked = false;
                showStatusCheckBox.Checked = false;
            }
            if (setValue && FeedbackEnabled)
            {
                showFullUICheckBox.Checked = true;
                allowCancelCheckBox.Checked = true;
            }
        }
	}
}
