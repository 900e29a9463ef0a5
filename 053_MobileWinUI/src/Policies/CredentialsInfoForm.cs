/*
 * Dialog that chooses Wi-Fi credentials: none, a user name and password, or a user certificate
 * plus a root certificate picked from the device configurations the web service returns. A caller
 * may set Creds before showing the dialog to preselect a choice. On load, the certificate lists
 * are filled and Creds is reflected in the controls. On OK the controls are read back into a new
 * Creds, which stays null for the none choice, and the dialog closes only when the chosen mode is
 * complete.
 */
using System;
using System.Windows.Forms;
using Mobile.Public.Configurations;
using Mobile.Public.Configurations.Wifi;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
	public partial class CredentialsInfoForm : Form
	{
		/// <summary>
		/// Updated when the user has confirmed this configuration is okay.
		/// </summary>
		public Mobile.Public.Configurations.Wifi.Credentials Creds { get; set; }

		public CredentialsInfoForm()
		{
			InitializeComponent();
		}

		private void CredentialsInfoForm_Load(object sender, EventArgs e)
		{
			IMobileServices mobileServices = MobileServices.GetInstance();
			Mobile.Public.IMobileWebService webService = mobileServices.GetMobileWSInstance(); 
			DeviceConfigInfo devInfo = webService.GetDeviceConfigInformation();
			// Only configurations whose ConfigType exactly equals one of the two certificate
			// strings are listed; their Identity is kept as DBIndex for matching and saving.
			foreach (EvritraDeviceConfigInfo config in devInfo.EvritraConfigList)
			{
				if (config.ConfigType == "ConfigType_UserCertificate")
				{
					CertComboBoxItem cbItem = new CertComboBoxItem();
					cbItem.Text = config.Name;
					cbItem.DBIndex = config.Identity;
					userCertCB.Items.Add(cbItem);
				}
				else if (config.ConfigType == "ConfigType_RootCertificate")
				{
					CertComboBoxItem cbItem = new CertComboBoxItem();
					cbItem.Text = config.Name;
					cbItem.DBIndex = config.Identity;
					rootCertCB.Items.Add(cbItem);
				}
			}
			// now set the selected items
			if (Creds != null)
			{
				// A stored index with no matching item leaves that combo box unselected, and
				// okBtn_Click then rejects it.
				if (Creds.UseCert)
				{
					useCertRB.Checked = true;
					foreach (CertComboBoxItem item in userCertCB.Items)
					{
						if (item.DBIndex == Creds.UserCertificateIndex)
						{
							userCertCB.SelectedItem = item;
							break;
						}
					}
					foreach (CertComboBoxItem item in rootCertCB.Items)
					{
						if (item.DBIndex == Creds.CACertificateIndex)
						{
							rootCertCB.SelectedItem = item;
							break;
						}
					}
				}
				else
				{
					// Checking a radio button raises its CheckedChanged, which enables the
					// matching controls.
					useCredsRB.Checked = true;
					userNameTB.Text = Creds.UserID;
					passwordTB.Text = Creds.Password;
				}
			}
		}

		private void noneRB_CheckedChanged(object sender, EventArgs e)
		{
			OnRadioSelectionChanged();
		}

		private void useCredsRB_CheckedChanged(object sender, EventArgs e)
		{
			OnRadioSelectionChanged();
		}

		private void useCertRB_CheckedChanged(object sender, EventArgs e)
		{
			OnRadioSelectionChanged();
		}

		/// <summary>
		/// Each handler also fires when its button is unchecked. This recomputes every control's
		/// Enabled state from the checked buttons, so the none choice disables all four.
		/// </summary>
		private void OnRadioSelectionChanged()
		{
			userNameTB.Enabled = useCredsRB.Checked;
			passwordTB.Enabled = useCredsRB.Checked;
			rootCertCB.Enabled = useCertRB.Checked;
			userCertCB.Enabled = useCertRB.Checked;
		}

		private void okBtn_Click(object sender, EventArgs e)
		{
			// Cleared first so that the none choice, which builds nothing, returns a null Creds.
			Creds = null;
			if (useCertRB.Checked)
			{
				// Both certificates are required; if one is missing, a message is shown and the
				// method returns without setting DialogResult, so the dialog stays open.
				if (userCertCB.SelectedIndex == -1 || rootCertCB.SelectedIndex == -1)
				{
					IMobileServices mobileServices = MobileServices.GetInstance();
					mobileServices.MessageBox(mobileServices.GetLocalizedString("Message_MustSpecifyBothCerts"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				Creds = new Credentials();
				Creds.UseCert = true;
				CertComboBoxItem item = (CertComboBoxItem)userCertCB.SelectedItem;
				Creds.UserCertificateIndex = item.DBIndex;
				item = (CertComboBoxItem)rootCertCB.SelectedItem;
				Creds.CACertificateIndex = item.DBIndex;
			}
			else if (useCredsRB.Checked)
			{
				// Only the user name is required; an empty password is accepted.
				if (userNameTB.Text.Length == 0)
				{
					IMobileServices mobileServices = MobileServices.GetInstance();
					mobileServices.MessageBox(mobileServices.GetLocalizedString("Message_MustSpecifyUserName"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				Creds = new Credentials();
				Creds.UseCert = false;
				Creds.UserID = userNameTB.Text;
				Creds.Password = passwordTB.Text;
			}
			// Setting DialogResult on a form shown as a modal dialog closes it with OK.
			this.DialogResult = DialogResult.OK;
		}

		#region Local

		/// <summary>
		/// Combo box item whose ToString supplies the shown Text, while DBIndex holds the
		/// configuration Identity.
		/// </summary>
		private class CertComboBoxItem
		{
			public string Text { get; set; }
			public int DBIndex { get; set; }
			public override string ToString()
			{
				return Text;
			}
		}

		#endregion
	}
}
