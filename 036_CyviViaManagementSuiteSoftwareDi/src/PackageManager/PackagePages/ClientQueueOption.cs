/*
 * A package options page with one checkbox mirroring the package's DisableClientQueue flag. The
 * constructor swaps the designer's English texts for localized ones. OnLoad copies the flag into
 * the box and OnOk copies it back, so nothing changes on the package until OnOk.
 */
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
	/// Summary description for ClientQueueOption.
	/// </summary>
	internal class ClientQueueOption : PanelObject
	{
		private System.Windows.Forms.GroupBox _groupBox;
		private System.Windows.Forms.CheckBox _clientQueueCheckBox;
		private System.Windows.Forms.Label _clientQueueLabel;

		public ClientQueueOption()
		{
			// 
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Localize
			//
			_groupBox.Text = L10n.GetString("PackagePages.ClientQueueOptions");
			_clientQueueCheckBox.Text = L10n.GetString("PackagePages.ClientQueueBtnText");
			_clientQueueLabel.Text = L10n.GetString("PackagePages.ClientQueueLabelText");
		}

		public override bool OnLoad() 
		{
			// A direct cast, so a PanelManager that is not a Package throws InvalidCastException
			// here.
			_clientQueueCheckBox.Checked = ((Package)PanelManager).DisableClientQueue;
			return true;
		}

		/// <summary>
		/// Always reports success, since storing the flag has no validation.
		/// </summary>
		public override bool OnOk()
		{
			((Package)PanelManager).DisableClientQueue = _clientQueueCheckBox.Checked;
			return true;
		}

		public override string TreeNodeName
		{
			get
			{
				return L10n.GetString("PackagePages.ClientQueueOptions");
			}
		}

		public override WinConsole.Help.HelpIDs HelpID
		{
			get { return WinConsole.Help.HelpIDs.DistPackageOptions; }
		}

		#region Panel Methods
		/// <summary>
		/// Only delegates to the base; no page-specific work happens on show.
		/// </summary>
		public override void ShowPanel()
		{
			base.ShowPanel ();
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._groupBox = new System.Windows.Forms.GroupBox();
			this._clientQueueLabel = new System.Windows.Forms.Label();
			this._clientQueueCheckBox = new System.Windows.Forms.CheckBox();
			this._groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _groupBox
			// 
			this._groupBox.Controls.Add(this._clientQueueLabel);
			this._groupBox.Controls.Add(this._clientQueueCheckBox);
			this._groupBox.Location = new System.Drawing.Point(34, 28);
			this._groupBox.Name = "_groupBox";
			this._groupBox.Size = new System.Drawing.Size(383, 125);
			this._groupBox.TabIndex = 0;
			this._groupBox.TabStop = false;
			this._groupBox.Text = "Client Queue Option";
			// 
			// _clientQueueLabel
			// 
			this._clientQueueLabel.Location = new System.Drawing.Point(16, 56);
			this._clientQueueLabel.Name = "_clientQueueLabel";
			this._clientQueueLabel.Size = new System.Drawing.Size(351, 58);
			this._clientQueueLabel.TabIndex = 1;
			this._clientQueueLabel.Text = "Check this box will not put the package into client queue when another install p" +
				"rocess is running. The result is installation failure.";
			// 
			// _clientQueueCheckBox
			// 
			this._clientQueueCheckBox.Location = new System.Drawing.Point(19, 29);
			this._clientQueueCheckBox.Name = "_clientQueueCheckBox";
			this._clientQueueCheckBox.Size = new System.Drawing.Size(329, 24);
			this._clientQueueCheckBox.TabIndex = 0;
			this._clientQueueCheckBox.Text = "Disable client queuing for this package";
			this._clientQueueCheckBox.UseVisualStyleBackColor = true;
			// 
			// ClientQueueOption
			// 
			this.Controls.Add(this._groupBox);
			this.Name = "ClientQueueOption";
			this.Size = new System.Drawing.Size(457, 321);
			this._groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
