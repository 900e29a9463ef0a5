/*
 * Lets an administrator choose, as one page of a panel wizard, between standard HTML pages and a
 * custom text message for a delivery method. OnLoad copies UseCustomMessage and CustomMessage from
 * the DeliveryMethodManager into two radio buttons and a text box. ShowPanel greys the whole page
 * out unless user deferral is enabled. OnOk writes the choice back to the manager. The text box
 * can be edited only while the custom message option is selected.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	/// <summary>
	/// Delivery method page for the custom message shown to users
	/// </summary>
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class CustomMessage : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private System.Windows.Forms.RadioButton useHTMLRadioButton;
		private System.Windows.Forms.RadioButton includeCustomMessageRadioButton;
		private System.Windows.Forms.Label helpLabel1;
		private System.Windows.Forms.TextBox customMessageText;

		private System.ComponentModel.Container components = null;
		
		public CustomMessage()
		{
			InitializeComponent();
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomMessage));
			this.useHTMLRadioButton = new System.Windows.Forms.RadioButton();
			this.includeCustomMessageRadioButton = new System.Windows.Forms.RadioButton();
			this.helpLabel1 = new System.Windows.Forms.Label();
			this.customMessageText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// useHTMLRadioButton
			// 
			resources.ApplyResources(this.useHTMLRadioButton, "useHTMLRadioButton");
			this.useHTMLRadioButton.Name = "useHTMLRadioButton";
			this.useHTMLRadioButton.CheckedChanged += new System.EventHandler(this.useHTMLRadioButton_CheckedChanged);
			// 
			// includeCustomMessageRadioButton
			// 
			resources.ApplyResources(this.includeCustomMessageRadioButton, "includeCustomMessageRadioButton");
			this.includeCustomMessageRadioButton.Name = "includeCustomMessageRadioButton";
			// 
			// helpLabel1
			// 
			resources.ApplyResources(this.helpLabel1, "helpLabel1");
			this.helpLabel1.Name = "helpLabel1";
			// 
			// customMessageText
			// 
			resources.ApplyResources(this.customMessageText, "customMessageText");
			this.customMessageText.Name = "customMessageText";
			// 
			// CustomMessage
			// 
			this.Controls.Add(this.customMessageText);
			this.Controls.Add(this.helpLabel1);
			this.Controls.Add(this.includeCustomMessageRadioButton);
			this.Controls.Add(this.useHTMLRadioButton);
			this.Name = "CustomMessage";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Both radio buttons sit in the same container, so checking either one unchecks the other
		/// and raises this event. One handler on the HTML button is therefore enough to keep the
		/// text box in step with whichever option is selected.
		/// </summary>
		private void useHTMLRadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			customMessageText.Enabled = !useHTMLRadioButton.Checked;
		}

		/// <summary>
		/// Replaces the resource texts of the two radio buttons and the help label with L10n
		/// strings. The message text box gets its content from the manager in OnLoad instead.
		/// </summary>
		protected void LocalizeComponent()
		{
			this.useHTMLRadioButton.Text = L10n.GetString( "CustomMessage.UseHTMLPages" );
			this.includeCustomMessageRadioButton.Text = L10n.GetString( "CustomMessage.includeCustomMessage" );
			this.helpLabel1.Text = L10n.GetString( "CustomMessage.HelpLabel1" );
		}

		public override void ShowPanel()
		{
			// The page expects its PanelManager to be a DeliveryMethodManager; here, as in OnLoad
			// and OnOk, the result of the as-cast is used directly.
			DeliveryMethodManager deliveryManager = PanelManager as DeliveryMethodManager;
			
			useHTMLRadioButton.Enabled = deliveryManager.UserDeferralEnabled;
			includeCustomMessageRadioButton.Enabled = deliveryManager.UserDeferralEnabled;
			customMessageText.Enabled = deliveryManager.UserDeferralEnabled;
			helpLabel1.Enabled = deliveryManager.UserDeferralEnabled;

			// The lines above also enable the text box, so when deferral is on the handler runs to
			// disable it again if HTML pages are selected. When deferral is off, every control
			// stays disabled.
			if (deliveryManager.UserDeferralEnabled)
			{
				useHTMLRadioButton_CheckedChanged(null, null);
			}

			this.Show();
		}

		public override bool OnLoad()
		{
			try
			{
				LocalizeComponent();
				
				DeliveryMethodManager deliveryManager = PanelManager as DeliveryMethodManager;
			
				// Exactly one radio button ends up checked, matching the stored UseCustomMessage
				// flag.
				useHTMLRadioButton.Checked = !deliveryManager.UseCustomMessage;
				includeCustomMessageRadioButton.Checked = deliveryManager.UseCustomMessage;
				customMessageText.Text = deliveryManager.CustomMessage;
				// Caps what the user can type at DeliveryMethod.MaxCustomMessageLength; the text
				// loaded just above is assigned from code and is not cut by this limit.
				customMessageText.MaxLength = DeliveryMethod.MaxCustomMessageLength;

				return true;
			}
			catch (Exception e)
			{
				// Any exception, including one from the manager, is traced and reported as false
				// instead of propagating to the caller.
				System.Diagnostics.Trace.WriteLine("Exception loading " + this.ToString() + " options " + e.Message);
				return false;
			}
		}
		
		public override bool OnOk()
		{
			try
			{
				DeliveryMethodManager deliveryManager = PanelManager as DeliveryMethodManager;
				
				deliveryManager.UseCustomMessage = includeCustomMessageRadioButton.Checked;
				
				// The text is saved only when the custom option is chosen; with HTML pages
				// selected, the manager's earlier CustomMessage is left untouched.
				if (deliveryManager.UseCustomMessage)
				{
					deliveryManager.CustomMessage = customMessageText.Text;
				}
				
				return true;
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception storing " + this.ToString() + " options " + e.Message);
				return false;
			}
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.SW_Wizard_DMSpecifyMessageSheet;
			}
		}

        /// <summary>
        /// The page's entry in the panel tree is a localized name rather than a fixed string.
        /// </summary>
        public override String TreeNodeName
		{
			get
			{
				return L10n.GetString( "CustomMessage.Name" );
			}
		}
	}
}
