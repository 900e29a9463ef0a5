/*
 * Holds the credential fields of a preferred-server setup panel and checks them through one
 * ErrorProvider, which also serves as the record of which fields are in error. Each field's
 * Validating handler sets or clears that field's error. ValidateData runs all of the handlers
 * directly and then reads the errors back, so OnOk and the test button both depend on a valid
 * field being left with an empty string. ErrorMessage reads the same errors in a fixed order. The
 * test button copies the current fields into a PreferredServerTestCredentials dialog and keeps the
 * mode and URI it returns only when the dialog ends with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.Data;
using System.Collections;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
	/// <summary>
	/// Summary description for PSCredentials.
	/// </summary>
	public class PreferredServerCredentials : PreferredServerCustomPanelObject
	{
		#region Properties
		protected string _httpTestUri = "";
		/// <summary>
		/// The test mode starts as enum value 1 and stays there until a test dialog closed with OK
		/// replaces it.
		/// </summary>
		protected CyviVia.ManagementSuite.SoftwareDistribution.Business.TestingModes _testMode = (CyviVia.ManagementSuite.SoftwareDistribution.Business.TestingModes)1;

		/// <summary>
		/// Sentinel compared against the password box. While the box holds it, the user-name
		/// requirement is skipped and the test button sends the edited server's stored password
		/// instead of the box text.
		/// </summary>
		internal static readonly String DUMMY_PASSWORD = "__pbh__was__here";

		/// <summary>
		/// Filled from the database on the first read of PreferredServerList and never refreshed
		/// afterwards, so later database changes are not seen through this property.
		/// </summary>
		private ArrayList _preferredServerList;
		private IContainer components;
		private Label userNameRequiresLabel;
		private PictureBox warningPictureBox;
		private Label passwordWarningLabel;
		private TextBox descriptionTextBox;
		private TextBox confirmPasswordTextBox;
		private TextBox passwordTextBox;
		private TextBox userNameTextBox;
		private TextBox deviceNameTextBox;
		private Label descriptionLabel;
		private Label passwordLabel;
		private Label confirmPasswordLabel;
		private Label label2;
		private Label deviceNameLabel;
		private Button testCredentialsButton;
		private ErrorProvider PSConfigErrorProvider;
		private GroupBox groupBox1;
		private Label label1;
		private Label label3;

		/// <summary>
		/// Uses as rather than a cast, so this is null when PanelManager is some other manager
		/// type.
		/// </summary>
		private PreferredServerPanelManager Manager
		{
			get
			{
				return PanelManager as PreferredServerPanelManager;
			}
		}

		/// <summary>
		/// ArrayList of existing PreferredServerConfig objects
		/// Used for client-side comparisons.
		/// </summary>
		public ArrayList PreferredServerList
		{
			get
			{
				if ( _preferredServerList == null )
					_preferredServerList = PreferredServer.GetAll( CyviVia.ManagementSuite.Data.DB.db.ConnectionString );

				return _preferredServerList;
			} // end get
		} // end property

		/// <summary>
		/// The page used to test credentials.
		/// </summary>
		public string HttpTestUri
		{
			get
			{
				return _httpTestUri;
			}
			set
			{
				_httpTestUri = value;
			}
		}

		/// <summary>
		/// The test mode to use during credentials testing.
		/// </summary>
		public CyviVia.ManagementSuite.SoftwareDistribution.Business.TestingModes TestMode
		{
			get
			{
				return _testMode;
			}
			set
			{
				_testMode = value;
			}
		}

		/// <summary>
		/// Maximum size of a field from the PreferredServerConfig table
		/// </summary>
		protected int MaxFieldSize
		{
			// One limit of 255 characters applies to the server name, user name, password,
			// confirmation and description checks.
			get { return 255; }
		}

		public string ServerName
		{
			get
			{
				return deviceNameTextBox.Text;
			}
			set
			{
				deviceNameTextBox.Text = value; ;
			}
		}

		public string UserName
		{
			get
			{
				return userNameTextBox.Text;
			}
			set
			{
				userNameTextBox.Text = value; ;
			}
		}

		public string Password
		{
			get
			{
				return passwordTextBox.Text;
			}
			set
			{
				// Both boxes get the value, so a password set in code, including the sentinel,
				// passes the match check in confirmPasswordTextBox_Validating.
				passwordTextBox.Text = value;
				confirmPasswordTextBox.Text = value;
			}
		}

		public string Description
		{
			get
			{
				return descriptionTextBox.Text;
			}
			set
			{
				descriptionTextBox.Text = value;
			}
		} // end property Description
		#endregion
		public PreferredServerCredentials()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		} // end ctor()

		public override bool OnLoad()
		{
			return true;
		}

		#region PanelObject Implementation
		/// <summary>
		/// Nothing is written here. A false result leaves messages on the failing fields, which
		/// ErrorMessage can then report.
		/// </summary>
		public override bool OnOk()
		{
			// Validate to see if everything checks out
			if ( !ValidateData() )
				return false; // Things didn't validate, do not save the data or move on

			return true;
		}

		public override string TreeNodeName
		{
			get
			{
				return CyviVia.ManagementSuite.FileReplBiz.Strings.PreferredServer_ConfigurationNodeName;
			}
		}

		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{
				return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.PreferredServerCredentials;
			} // end get
		} // end property HelpID
		#endregion
		/// <summary>
		/// Runs every field handler with null sender and arguments, which the handlers never read.
		/// The panel counts as valid only when all four tracked boxes carry an empty error. The
		/// confirmation check runs last because it and the password length check both write
		/// passwordTextBox's error, and the last writer wins. For example, a ten-character password
		/// with a different confirmation is first cleared by the length check and then ends with
		/// the mismatch message.
		/// </summary>
		private bool ValidateData()
		{
			// Validate the user-entered data
			this.deviceNameTextBox_Validating( null, null );
			this.userNameTextBox_Validating( null, null );
			this.descriptionTextBox_Validating( null, null );
			this.passwordTextBox_Validating( null, null );

			// Validate the password
			this.confirmPasswordTextBox_Validating( null, null );

			// If anything falls in error, return false
			return PSConfigErrorProvider.GetError( passwordTextBox ).Length == 0 && PSConfigErrorProvider.GetError( deviceNameTextBox ).Length == 0 && PSConfigErrorProvider.GetError( userNameTextBox ).Length == 0 && PSConfigErrorProvider.GetError( descriptionTextBox ).Length == 0;
		}

		/// <summary>
		/// Checks run in order and the first failure sets the message: empty, longer than 255
		/// characters, containing a backslash or forward slash, then already used by another
		/// server. The database lookup happens only after the cheaper checks pass, so a name such
		/// as "srv\share" never reaches it.
		/// </summary>
		private void deviceNameTextBox_Validating( object sender, CancelEventArgs e )
		{
			if ( deviceNameTextBox.Text.Length == 0 )
			{
				PSConfigErrorProvider.SetError( deviceNameTextBox, Strings.PSErrorNoServer );
				return;
			}
			else if ( deviceNameTextBox.Text.Length > MaxFieldSize )
			{
				PSConfigErrorProvider.SetError( deviceNameTextBox, Strings.PSErrorServerNameLengthExceeded );
				return;
			}
			else if ( deviceNameTextBox.Text.LastIndexOfAny( new char[]{ '\\', '/' } ) >= 0 )
			{
				PSConfigErrorProvider.SetError( deviceNameTextBox, Strings.PSErrorServerNameInvalidCharacters );
				return;
			}
			else if ( !ServerNameIsUnique() )
			{
				PSConfigErrorProvider.SetError(deviceNameTextBox, String.Format(Strings.PSErrorServerAlreadyExists, deviceNameTextBox.Text));
				return;
			}

			PSConfigErrorProvider.SetError( deviceNameTextBox, "" );
		}

		/// <summary>
		/// A user name is required only when a new password is typed. When the box holds the
		/// sentinel, or when both password boxes are empty, an empty user name is accepted. The
		/// length limit applies in every case.
		/// </summary>
		private void userNameTextBox_Validating( object sender, CancelEventArgs e )
		{
			if ( passwordTextBox.Text != DUMMY_PASSWORD )
			{
				if ( passwordTextBox.Text.Length > 0 || confirmPasswordTextBox.Text.Length > 0 )
				{
					if ( userNameTextBox.Text.Length == 0 )
					{
						PSConfigErrorProvider.SetError( userNameTextBox, Strings.PSErrorNoUserName );
						return;
					} // end inner if
				} // end outer if
			} // end outer if

			// Now check the userNameTextBox length is valid
			if (userNameTextBox.Text.Length > MaxFieldSize)
			{
				PSConfigErrorProvider.SetError(userNameTextBox, Strings.PSErrorUserNameLengthExceeded);
				return;
			}
			PSConfigErrorProvider.SetError( userNameTextBox, "" );
		}

		private void passwordTextBox_Validating( object sender, CancelEventArgs e )
		{
			if ( passwordTextBox.Text.Length > MaxFieldSize )
			{
				PSConfigErrorProvider.SetError( passwordTextBox, Strings.PSErrorPasswordLengthExceeded );
				return;
			}
			PSConfigErrorProvider.SetError( passwordTextBox, "" );
		}

		/// <summary>
		/// Writes its result to passwordTextBox, not the confirm box, so the password box carries
		/// the only password error. The length check is repeated because the final clear would
		/// otherwise erase a length error set by passwordTextBox_Validating. The comparison is
		/// case-sensitive and ordinal.
		/// </summary>
		private void confirmPasswordTextBox_Validating( object sender, CancelEventArgs e )
		{
			if ( passwordTextBox.Text.Length > MaxFieldSize )
			{
				PSConfigErrorProvider.SetError( passwordTextBox, Strings.PSErrorPasswordLengthExceeded );
				return;
			}
			else if ( !passwordTextBox.Text.Equals( confirmPasswordTextBox.Text ) )
			{
				PSConfigErrorProvider.SetError( passwordTextBox, Strings.PSErrorPasswordMismatch );
				return;
			}
			PSConfigErrorProvider.SetError( passwordTextBox, "" );
		}

		private void descriptionTextBox_Validating( object sender, CancelEventArgs e )
		{
			if ( descriptionTextBox.Text.Length > MaxFieldSize )
			{
				PSConfigErrorProvider.SetError( descriptionTextBox, Strings.PSErrorDescriptionLengthExceeded );
				return;
			}
			PSConfigErrorProvider.SetError( descriptionTextBox, "" );
		}

		/// <summary>
		/// Loads every server whose ServerName column matches the box. Any match with an ID other
		/// than the server being edited counts as a conflict, so saving the current server again
		/// under its own name passes. No matches returns true.
		/// </summary>
		private bool ServerNameIsUnique()
		{
			List<Exportable> psList = CyviVia.ManagementSuite.Data.Exportable.LoadFromDBByColumn( typeof( PreferredServer ), "ServerName", ServerName );

			foreach (PreferredServer ps in psList)
			{
				if (ps.ID != Manager.CurrentPreferredServer.ID)
				{
					return false;
				}
			}

			return true;
		}

		private void testCredentialsButton_Click(object sender, System.EventArgs e)
		{
			// Stricter than userNameTextBox_Validating. A user name of only spaces, or an empty
			// one with no password typed, passes validation but still blocks the test.
			if ( !ValidateData() || userNameTextBox.Text.Trim().Length == 0 )
			{
				MessageBox.Show( this, Strings.MessageAuthenticationCantValidate, Strings.MessageAuthenticationCaption );
				return;
			} // end if not validated

			PreferredServerTestCredentials testForm = new PreferredServerTestCredentials();
			testForm.Server = this.ServerName;
			testForm.Username = this.UserName;
			// The sentinel is never sent to the test. The stored password of the server being
			// edited is used instead.
			if ( this.Password != DUMMY_PASSWORD )
				testForm.Password = this.Password;
			else
				testForm.Password = Manager.CurrentPreferredServer.Password;

			testForm.TestUri = this.HttpTestUri;
			testForm.TestMode = this.TestMode;

			// Mode and URI are copied back only on OK, so cancelling the dialog keeps the earlier
			// values.
			if ( DialogResult.OK == testForm.ShowDialog()  )
			{
				this.TestMode = testForm.TestMode;
				this.HttpTestUri = testForm.TestUri;
			}
			testForm.Dispose();
		}

		/// <summary>
		/// Public read-only property that returns the first error found. Empty string if no errors.
		/// </summary>
		public override string ErrorMessage
		{
			get
			{
				// The password error is reported first, then server name, user name and
				// description. This differs from the order ValidateData runs the checks, and only
				// the first non-empty message is returned.
				if ( !string.IsNullOrEmpty( PSConfigErrorProvider.GetError( passwordTextBox ) ) )
				{
					return PSConfigErrorProvider.GetError( passwordTextBox );
				}
				else if ( !string.IsNullOrEmpty( PSConfigErrorProvider.GetError( deviceNameTextBox ) ) )
				{
					return PSConfigErrorProvider.GetError( deviceNameTextBox );
				}
				else if ( !string.IsNullOrEmpty( PSConfigErrorProvider.GetError( userNameTextBox ) ) )
				{
					return PSConfigErrorProvider.GetError( userNameTextBox );
				}
				else if ( !string.IsNullOrEmpty( PSConfigErrorProvider.GetError( descriptionTextBox ) ) )
				{
					return PSConfigErrorProvider.GetError( descriptionTextBox );
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if ( components != null )
					components.Dispose();

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferredServerCredentials));
			this.userNameRequiresLabel = new System.Windows.Forms.Label();
			this.warningPictureBox = new System.Windows.Forms.PictureBox();
			this.passwordWarningLabel = new System.Windows.Forms.Label();
			this.descriptionTextBox = new System.Windows.Forms.TextBox();
			this.confirmPasswordTextBox = new System.Windows.Forms.TextBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.deviceNameTextBox = new System.Windows.Forms.TextBox();
			this.descriptionLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.confirmPasswordLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.deviceNameLabel = new System.Windows.Forms.Label();
			this.testCredentialsButton = new System.Windows.Forms.Button();
			this.PSConfigErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.warningPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.PSConfigErrorProvider)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// userNameRequiresLabel
			// 
			resources.ApplyResources(this.userNameRequiresLabel, "userNameRequiresLabel");
			this.userNameRequiresLabel.Name = "userNameRequiresLabel";
			// 
			// warningPictureBox
			// 
			resources.ApplyResources(this.warningPictureBox, "warningPictureBox");
			this.warningPictureBox.Name = "warningPictureBox";
			this.warningPictureBox.TabStop = false;
			// 
			// passwordWarningLabel
			// 
			resources.ApplyResources(this.passwordWarningLabel, "passwordWarningLabel");
			this.passwordWarningLabel.Name = "passwordWarningLabel";
			// 
			// descriptionTextBox
			// 
			resources.ApplyResources(this.descriptionTextBox, "descriptionTextBox");
			this.descriptionTextBox.Name = "descriptionTextBox";
			this.descriptionTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.descriptionTextBox_Validating);
			// 
			// confirmPasswordTextBox
			// 
			resources.ApplyResources(this.confirmPasswordTextBox, "confirmPasswordTextBox");
			this.confirmPasswordTextBox.Name = "confirmPasswordTextBox";
			this.confirmPasswordTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.confirmPasswordTextBox_Validating);
			// 
			// passwordTextBox
			// 
			resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.passwordTextBox_Validating);
			// 
			// userNameTextBox
			// 
			resources.ApplyResources(this.userNameTextBox, "userNameTextBox");
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.userNameTextBox_Validating);
			// 
			// deviceNameTextBox
			// 
			resources.ApplyResources(this.deviceNameTextBox, "deviceNameTextBox");
			this.deviceNameTextBox.Name = "deviceNameTextBox";
			this.deviceNameTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.deviceNameTextBox_Validating);
			// 
			// descriptionLabel
			// 
			resources.ApplyResources(this.descriptionLabel, "descriptionLabel");
			this.descriptionLabel.Name = "descriptionLabel";
			// 
			// passwordLabel
			// 
			resources.ApplyResources(this.passwordLabel, "passwordLabel");
			this.passwordLabel.Name = "passwordLabel";
			// 
			// confirmPasswordLabel
			// 
			resources.ApplyResources(this.confirmPasswordLabel, "confirmPasswordLabel");
			this.confirmPasswordLabel.Name = "confirmPasswordLabel";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// deviceNameLabel
			// 
			resources.ApplyResources(this.deviceNameLabel, "deviceNameLabel");
			this.deviceNameLabel.Name = "deviceNameLabel";
			// 
			// testCredentialsButton
			// 
			resources.ApplyResources(this.testCredentialsButton, "testCredentialsButton");
			this.testCredentialsButton.Name = "testCredentialsButton";
			this.testCredentialsButton.Click += new System.EventHandler(this.testCredentialsButton_Click);
			// 
			// PSConfigErrorProvider
			// 
			this.PSConfigErrorProvider.ContainerControl = this;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.userNameTextBox);
			this.groupBox1.Controls.Add(this.passwordTextBox);
			this.groupBox1.Controls.Add(this.confirmPasswordTextBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.testCredentialsButton);
			this.groupBox1.Controls.Add(this.confirmPasswordLabel);
			this.groupBox1.Controls.Add(this.userNameRequiresLabel);
			this.groupBox1.Controls.Add(this.passwordLabel);
			this.groupBox1.Controls.Add(this.warningPictureBox);
			this.groupBox1.Controls.Add(this.passwordWarningLabel);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// PreferredServerCredentials
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.descriptionTextBox);
			this.Controls.Add(this.deviceNameTextBox);
			this.Controls.Add(this.descriptionLabel);
			this.Controls.Add(this.deviceNameLabel);
			this.Name = "PreferredServerCredentials";
			((System.ComponentModel.ISupportInitialize)(this.warningPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.PSConfigErrorProvider)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	} // end class
} // end namespace
