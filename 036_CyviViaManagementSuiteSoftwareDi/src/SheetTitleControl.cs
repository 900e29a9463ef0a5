/*
 * Provides the title strip for the top of property sheets: a caption label above a single-line
 * text box. An ErrorProvider shows a validation message beside that box. Owners set the caption
 * and the text through Label and TextBox, cap the input through MaxTextBoxLength and report
 * problems through SetErrorString.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
{
	/// <summary>
	/// Represent the title control placed on top of property sheets
	/// </summary>
	public class SheetTitleControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label titleLabel;
		private System.Windows.Forms.TextBox titleTextBox;
		private System.Windows.Forms.ErrorProvider titleErrorProvider;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Ctor
		/// </summary>
		public SheetTitleControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Set the error string for this control
		/// </summary>
		public void SetErrorString( string error )
		{
			// The error icon and its tooltip attach to the text box rather than to the whole
			// control; the ErrorProvider's container is this control.
			titleErrorProvider.SetError( titleTextBox, error );
		}

		/// <summary>
		/// The label property
		/// </summary>
		public string Label
		{
			set { titleLabel.Text = value; }
			get { return titleLabel.Text; }
		}

		/// <summary>
		/// The Text box property
		/// </summary>
		public string TextBox
		{
			set { titleTextBox.Text = value;  }
			get { return titleTextBox.Text; }
		}


		/// <summary>
		/// Disable the title textbox, text box can not editable
		/// </summary>
		public void DisableTaskNameTextBox()
		{
			// Nothing in this class enables the box again; the TextBox property can still change
			// its content from code.
			titleTextBox.Enabled = false;
		}

		/// <summary>
		/// The maximum characters of the text box
		/// </summary>
		public int MaxTextBoxLength
		{
			// Starts at 255, as set in InitializeComponent. It limits typing only, so text
			// assigned through the TextBox property is not cut to this length.
			get { return titleTextBox.MaxLength; }
			set { titleTextBox.MaxLength = value; }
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


		private void InitializeComponent()
		{
			this.titleLabel = new System.Windows.Forms.Label();
			this.titleTextBox = new System.Windows.Forms.TextBox();
			this.titleErrorProvider = new System.Windows.Forms.ErrorProvider();
			this.SuspendLayout();
			// 
			// titleLabel
			// 
			this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.titleLabel.Location = new System.Drawing.Point(4, 0);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(684, 23);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Nom de la méthode livraison";
			// 
			// titleTextBox
			// 
			this.titleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.titleTextBox.Location = new System.Drawing.Point(4, 16);
			this.titleTextBox.MaxLength = 255;
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.Size = new System.Drawing.Size(668, 20);
			this.titleTextBox.TabIndex = 1;
			this.titleTextBox.Text = "";
			// 
			// titleErrorProvider
			// 
			this.titleErrorProvider.ContainerControl = this;
			// 
			// SheetTitleControl
			// 
			this.Controls.Add(this.titleTextBox);
			this.Controls.Add(this.titleLabel);
			this.Name = "SheetTitleControl";
			this.Size = new System.Drawing.Size(696, 40);
			this.ResumeLayout(false);

		}
	}
}
