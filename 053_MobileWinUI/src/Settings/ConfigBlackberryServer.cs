/*
 * Shows the stored BlackBerry Enterprise Server entries in a list box, lets the list be edited
 * through BesCredsForm dialogs, and writes the whole list back through the web service. The
 * hosting dialog calls Initialize first, then SetupData to load the entries, and OnSave or
 * OnCancel at the end. Each edit sets Dirty, which reports the change through the handler passed
 * to SetupData. Entries exist only as BESServer objects in listBoxServers.Items until OnSave turns
 * them into Credentials. BESServer picks how an entry is tested from the form of its user name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Mobile.Public;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Settings
{
	public partial class ConfigBlackberryServer : UserControl, IMobileConfigurationPage
	{
		public ConfigBlackberryServer()
		{
			InitializeComponent();
		}

		#region IMobileConfigurationPage Members

		private IMobileServices _services;
		private TreeNode _node;
		/// <summary>
		/// Backing value of Dirty; setting it directly, as SetupData does, skips the change
		/// handler.
		/// </summary>
		bool _dirty = false;
		/// <summary>
		/// Set only at the end of SetupData and read through DataSetup.
		/// </summary>
		bool _initialized = false;
		Configure_Dialog.DirtyHandler _dirtyHandler;

		public TreeNode Node
		{
			get
			{
				return _node;
			}
		}

		/// <summary>
		/// Reads a localized string through _services, so it works only after Initialize has stored
		/// the services.
		/// </summary>
		public string DisplayName
		{
			get
			{
				return _services.GetLocalizedString("TreeNode_BlackberryServer");
			}
		}

		public bool Dirty
		{
			get
			{
				return _dirty;
			}
			set
			{
				_dirty = value;
				// Sends this page's ToString text and the new state to the handler; before
				// SetupData stores the handler, changes are not reported.
				if (_dirtyHandler != null)
				{
					_dirtyHandler(new object(), new Configure_Dialog.DirtyComponentEventArgs() { Component = this.ToString(), CurrentState = value });
				}
			}
		}

		public bool DataSetup
		{
			get
			{
				return _initialized;
			}
		}

		public void Initialize(IMobileServices mobileServices)
		{
			_services = mobileServices;
			// The node's Tag points back to this page, so code holding the tree node can reach the
			// page.
			_node = new TreeNode(DisplayName);
			_node.Tag = this;
		}

		public void SetupData(Configure_Dialog.DirtyHandler DirtyHandler)
		{
			Cursor.Current = Cursors.WaitCursor;
			IMobileWebService webService = _services.GetMobileWSInstance(); 
			// A null result leaves the list empty, and only the button states are refreshed.
			Credentials[] servers = webService.GetBESCredentials();
			if (servers != null)
			{
				foreach (Credentials info in servers)
				{
					listBoxServers.Items.Add(new BESServer(info));
				}
				if (listBoxServers.Items.Count > 0)
				{
					// Focusing the list and selecting the first entry raises SelectedIndexChanged,
					// which fills the read-only detail boxes.
					listBoxServers.Select();
					listBoxServers.SelectedIndex = 0;
				}
			}
			SetButtonStates();
			// Cleared without the setter because loading is not an edit, and the handler is stored
			// only after this.
			_dirty = false;
			_dirtyHandler = DirtyHandler;
			_initialized = true;
			Cursor.Current = Cursors.Default;
		}

		private void SetButtonStates()
		{
			// Delete is enabled only while an entry is selected; with no selection, focus moves to
			// Add.
			deleteBtn.Enabled = (listBoxServers.SelectedItem == null) ? false : true;
			if (!deleteBtn.Enabled) { addBtn.Focus(); }
		}

		public void OnSave()
		{
			if (Dirty == true)
			{
				Cursor.Current = Cursors.WaitCursor;
				try
				{
					IMobileWebService webService = _services.GetMobileWSInstance(); 
					if (webService != null)
					{
						// Delete all the existing ones and add ours
						webService.DeleteAllBESCredentials();
						List<Credentials> infos = new List<Credentials>();
						// Every entry in the list is stored in list order, including entries that
						// were not changed.
						foreach (BESServer info in listBoxServers.Items)
						{
							infos.Add(info.ToCredentials());
						}
						webService.StoreBESCredentials(infos.ToArray());
					}
				}
				finally
				{
					Cursor.Current = Cursors.Default;
				}
			}
			// Runs even when nothing was saved, so the handler is told the page is clean after
			// every OnSave call.
			Dirty = false;
		}

		public void OnCancel()
		{
			// Nothing to do
		}

		/// <summary>
		/// Make sure the current server name and credentials are valid.
		/// </summary>
		public bool OnTest()
		{
			bool validated = false;
			BESServer selectedServer = listBoxServers.SelectedItem as BESServer;
			// ActiveDirectory entries (empty user name, or one containing a backslash) are checked
			// by BESCredentials.ValidateCredentials; all others are sent to the web service as
			// Credentials.
			if (selectedServer.AuthSource.Equals(BESServer.AuthorizationSource.ActiveDirectory))
			{
				validated = Mobile.Business.BESCredentials.ValidateCredentials(selectedServer.ServerName, selectedServer.UserName, selectedServer.Password);
			}
			else
			{
				IMobileWebService webService = _services.GetMobileWSInstance(); 
				Credentials cred = selectedServer.ToCredentials();
				validated = webService.CheckBESCredentials(cred);
			}
			return validated;
		}

		public IMobileConfigurationPage[] GetChildPages()
		{
			return null;
		}

		public int GetChildPagesCount()
		{
			return 0;
		}

		#endregion

		#region Local stuff

		private string _newKeyName
		{
			get
			{
				return _services.GetLocalizedString("NewBESServer");
			}
		}

		/// <summary>
		/// Returns the ServerName of every entry, leaving out the selected one when
		/// skipSelectedItem is true. The check compares object references, so with two entries both
		/// named "A" only the selected object is skipped, and the other "A" stays in the result.
		/// </summary>
		private string[] GetServerNames(bool skipSelectedItem)
		{
			List<string> names = new List<string>();
			foreach (BESServer info in listBoxServers.Items)
			{
				bool skipThis = false;
				if (skipSelectedItem && listBoxServers.SelectedItem == info)
				{
					skipThis = true;
				}
				if (!skipThis) { names.Add(info.ServerName); }
			}
			return names.ToArray();
		}

		private void listBoxServers_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With no selection the detail boxes are emptied and Test is disabled.
			if (listBoxServers.SelectedItem == null)
			{
				textBoxServerAddress.Text = "";
				textBoxUser.Text = "";
				textBoxAuthSource.Text = string.Empty;
				testCredentialsButton.Enabled = false;
				return;
			}

			BESServer info = listBoxServers.SelectedItem as BESServer;
			textBoxServerAddress.Text = info.ServerName;
			textBoxUser.Text = info.UserName;
			testCredentialsButton.Enabled = true;
			textBoxAuthSource.Text = _services.GetLocalizedString(info.AuthSource.Equals(BESServer.AuthorizationSource.ActiveDirectory) ? "Value_AD" : "Value_BAS");
		}

		#endregion

		#region Editing stuff

		private void EditSelectedItem()
		{

			BESServer info = listBoxServers.SelectedItem as BESServer;
			if (info != null)
			{
				// The dialog gets the selected entry and the names of all other entries; on OK,
				// its ServerInfo replaces the entry at the same index.
				BesCredsForm form = new BesCredsForm(_services, info, GetServerNames(true));
				if (form.ShowDialog() == DialogResult.OK)
				{
					listBoxServers.Items[listBoxServers.SelectedIndex] = form.ServerInfo;
					SetButtonStates();
					Dirty = true;
				}
			}
		}

		private void DeleteSelectedItem()
		{
			if (listBoxServers.SelectedItem != null)
			{
				// The entry is removed only when the user confirms with OK; the message is
				// formatted with the entry's display text, which is its ServerName.
				if (DialogResult.OK == MessageBox.Show(string.Format(_services.GetLocalizedString("Message_DeleteServer"), listBoxServers.SelectedItem.ToString()),
													   _services.GetLocalizedString("Message_DeleteServerTitle"),
													   MessageBoxButtons.OKCancel))
				{
					listBoxServers.Items.Remove(listBoxServers.SelectedItem);
					SetButtonStates();
					Dirty = true;
				}
			}
		}

		/// <summary>
		/// Keeps Delete's enabled state in step with every selection change.
		/// </summary>
		private void listBoxServers_SelectedValueChanged(object sender, EventArgs e)
		{
			SetButtonStates();
		}

		private void listBoxServers_DoubleClick(object sender, EventArgs e)
		{
			EditSelectedItem();
		}

		private void listBoxServers_KeyUp(object sender, KeyEventArgs e)
		{
			// Only the Delete key is marked handled; other keys keep their default handling.
			if (e.KeyCode == Keys.Delete)
			{
				DeleteSelectedItem();
				e.Handled = true;
			}
			else
			{
				e.Handled = false;
			}
		}

		private void testCredentialsButton_Click(object sender, EventArgs e)
		{
			if (listBoxServers.SelectedItem == null)
			{
				return;
			}

			// Disabled while OnTest runs and its result box is shown, so the button cannot be
			// clicked again in the meantime; it is re-enabled afterwards.
			testCredentialsButton.Enabled = false;
			string title = _services.GetLocalizedString("Message_TestCredentialsTitle");
			if (OnTest())
			{
				string message = _services.GetLocalizedString("Message_TestCredentialsOK");
				MessageBox.Show(message, title);
			}
			else
			{
				string message = _services.GetLocalizedString("Message_TestCredentialsFailed");
				MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			testCredentialsButton.Enabled = true;
		}

		private void addBtn_Click(object sender, EventArgs e)
		{
			// The dialog gets every existing name, since no entry is being replaced.
			BesCredsForm form = new BesCredsForm(_services, GetServerNames(false));
			if (DialogResult.OK == form.ShowDialog())
			{
				listBoxServers.Items.Add(form.ServerInfo);
				if (listBoxServers.Items.Count > 0)
				{
					listBoxServers.Select();
					// FindStringExact matches display text (ServerName) without regard to case.
					// With duplicate names it selects the first match, and a result of -1 leaves
					// nothing selected.
					listBoxServers.SelectedIndex = listBoxServers.FindStringExact(form.ServerInfo.ServerName);
				}
				Dirty = true;
			}
		}

		private void editBtn_Click(object sender, EventArgs e)
		{
			EditSelectedItem();
		}

		private void deleteBtn_Click(object sender, EventArgs e)
		{
			DeleteSelectedItem();
		}

		#endregion
	}

	/// <summary>
	/// A BES server entry and the credentials used to reach it
	/// </summary>
	public class BESServer
	{
		/// <summary>
		/// We're setting the default to AD, but there are cases where we'll have stored something else that we loaded
		/// and this thing won't see it.  When there is no credential then we won't leverage either source and AD has
		/// an easier "tester" mechanism
		/// </summary>
		private const AuthorizationSource DefaultSource = AuthorizationSource.ActiveDirectory;

		public string ServerName = "";
		public string UserName = "";
		public System.Security.SecureString Password;

		/// <summary>
		/// Builds an entry with the localized placeholder name, an empty user and no password.
		/// </summary>
		public static BESServer GetDefault(IMobileServices services)
		{
			BESServer server = new BESServer();
			server.ServerName = services.GetLocalizedString("NewBESServer");
			server.UserName = "";
			server.Password = null;
			return server;
		}

		public BESServer()
		{
		}

		/// <summary>
		/// Copies the name, the user and the SecurePassword from stored Credentials.
		/// </summary>
		public BESServer(Credentials credentials)
		{
			ServerName = credentials.ServerName;
			UserName = credentials.UserName;
			Password = credentials.SecurePassword;
		}

		public Credentials ToCredentials()
		{
			Credentials cred = new Credentials(ServerName, ServerName, UserName, Password);
			return cred;
		}

		/// <summary>
		/// Which way should we authorize this credential/server?
		/// </summary>
		public AuthorizationSource AuthSource
		{
			get
			{
				if (String.IsNullOrEmpty(UserName))
				{
					return AuthorizationSource.ActiveDirectory;
				}
				if (UserName.Contains('\\'))
				{
					return AuthorizationSource.ActiveDirectory;
				}
				return AuthorizationSource.BlackBerryAdministrationService;
			}
		}

		// Display the server name just like we show it in the listbox
		public override string ToString()
		{
			return ServerName;
		}

		/// <summary>
		/// How is this BES Server authenticated?
		/// </summary>
		public enum AuthorizationSource
		{
			ActiveDirectory, // "DOMAIN\USERNAME", UNC
			BlackBerryAdministrationService, // "name@domain" is BAS
		};
	}
}
