/*
 * A Windows Forms panel where the user builds detection checks and keeps them in a list. A
 * drop-down picks the kind of check, and each entry is a ComboItem that records which extra
 * controls to show and which captions go on the three labels; ChangeUI applies that entry whenever
 * the selection changes. OnLoad localizes the captions, fills the drop-down and then loads the
 * stored items. The Add button turns the current field values into a Hashtable through
 * PackageDetection and appends it to the list box and to the panel manager's DetectableItems.
 * Remove deletes the same indices from both lists, so the two must stay in the same order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	[DesignerCategory("UserControl")]public class Detection : PanelObject
	{
		#region UI Elements
		private ListBox _detectableItemsListBox;
		private Button _addButton;
		private Button _removeButton;
		private ComboBox _detectByComboBox;
		private Label _detectByLabel;
		private TextBox _pathTextBox;
		private Label _pathLabel;
		private DateTimePicker _minDateTimePicker;
		private Label _helpLabel;
		private TextBox _altTextBox;
		private TextBox _altTextBox2;
		private Label _altLabel2;
		private Label _altLabel;
		private CheckBox _recursiveSearchCheckBox;
		#endregion
		#region Variables
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		/// <summary>
		/// Sets the fixed captions. _pathLabel and _altLabel are overwritten by ChangeUI as soon as
		/// a drop-down entry is selected.
		/// </summary>
		protected void LocalizeComponent()
		{
			_addButton.Text = L10n.GetString("Button.AddText");
			_removeButton.Text = L10n.GetString("Button.RemoveText");
			_detectByLabel.Text = L10n.GetString("Label.DetectBy");
			_pathLabel.Text = L10n.GetString("Label.FilePath");
			_altLabel.Text = L10n.GetString("Label.MinimumFileVersion");
			_helpLabel.Text = L10n.GetString("Label.HelpText.DetectionPanel");
			_recursiveSearchCheckBox.Text = L10n.GetString("CheckBox.SearchRecursively");
		}

		public Detection()
		{
			// required for windows form designer
			InitializeComponent();
		}

		/// <summary>
		/// Each label array is in the order path label, first extra label, second extra label,
		/// which matches labelsToFix in ChangeUI. An empty string goes to a label that stays hidden
		/// for that entry.
		/// </summary>
		protected void InitializeControlStuff()
		{
			//Setting up values for the ComboBox
			string checkSumText = L10n.GetString("Label.MinimumFileVersion");
			string checkSumText2 = L10n.GetString("Label.CheckSum");
			string checkSumText3 = L10n.GetString("Label.FileSize");
			string dateText = L10n.GetString("Label.MinimumDateTime");
			string regPathText = L10n.GetString("Label.RegistryPath");
			string pathText = L10n.GetString("Label.FilePath");
			string valueNameText = L10n.GetString("Label.ValueName");
			string dataText = L10n.GetString("Label.Data");

			_detectByComboBox.Items.Add(new ComboItem(L10n.GetString("ComboBox.FileExists"),
				new Control[]{_recursiveSearchCheckBox}, new string[]{pathText, "", ""}));
			_detectByComboBox.Items.Add(new ComboItem(L10n.GetString("ComboBox.FileVersion"),
				new Control[]{_altLabel, _altTextBox, _recursiveSearchCheckBox}, new string[]{pathText, checkSumText, ""}));
			// For this entry _altLabel gets the file-size caption and _altLabel2 the checksum
			// caption, so _altTextBox holds the size and _altTextBox2 the checksum.
			_detectByComboBox.Items.Add(new ComboItem(L10n.GetString("ComboBox.FileSizeChecksum"),
				new Control[]{_altLabel2, _altTextBox2, _altLabel, _altTextBox, _recursiveSearchCheckBox}, 
				new string[]{pathText, checkSumText3, checkSumText2}));
			_detectByComboBox.Items.Add(new ComboItem(L10n.GetString("ComboBox.FileDate"),
				new Control[]{_altLabel, _minDateTimePicker, _recursiveSearchCheckBox}, new string[]{pathText, dateText, ""}));
			_detectByComboBox.Items.Add(new ComboItem(L10n.GetString("ComboBox.RegistryKeyExists"),
				new Control[]{}, new string[]{regPathText, "", ""}));
			_detectByComboBox.Items.Add(new ComboItem(L10n.GetString("ComboBox.RegistryValueExists"),
				new Control[]{_altLabel, _altTextBox }, new string[]{regPathText, valueNameText, ""}));
			_detectByComboBox.Items.Add(new ComboItem(L10n.GetString("ComboBox.RegistryValueMatches"),
				new Control[]{_altLabel, _altTextBox, _altLabel2, _altTextBox2}, new string[]{regPathText, valueNameText, dataText}));
			// Moving from no selection to index 0 raises SelectedIndexChanged, which runs ChangeUI
			// and shows the file-exists layout. The items must therefore be added before this
			// line.
			_detectByComboBox.SelectedItem = _detectByComboBox.Items[0];
		}

		/// <summary>
		/// The struct's ToString text is shown in the drop-down. GetDetectableItem also compares
		/// that text to work out which check to build.
		/// </summary>
		private struct ComboItem
		{
			private string _display;
			private string[] _labelNames;
			/// <summary>
			/// Only the keys are used: the table is the set of controls to show.
			/// </summary>
			private Hashtable _hash;
			public override string ToString()
			{
				return _display;
			}
			public ComboItem(string display, Control[] objectsToShow, string[] labelNames)
			{
				_display = display;
				_hash = new Hashtable();
				_labelNames = labelNames;
				// An empty array leaves the set empty, so every extra control is hidden, as for
				// the registry-key entry.
				foreach (Control c in objectsToShow)
				{
					_hash[c] = true;
				}
			}
			/// <summary>
			/// Every passed control not in the set is hidden, so a single call fully replaces the
			/// previous entry's layout.
			/// </summary>
			public void ShowHideControls(Control[] controls)
			{
				foreach (Control c in controls)
				{
					if (_hash.ContainsKey(c))
					{
						c.Show();
					}
					else
					{
						c.Hide();
					}
				}
			}
			/// <summary>
			/// The labels array must have at least as many entries as _labelNames (three here), or
			/// indexing throws.
			/// </summary>
			public void FixLabels(Control[] labels)
			{
				for (int i = 0; i < _labelNames.Length; i++)
				{
					labels[i].Text = _labelNames[i];
				}
			}
		}

		/// <summary>
		/// Changes the UI based on what is selected in the ComboBox.
		/// </summary>
		protected void ChangeUI()
		{
			// The path label and path text box are left out, so they stay visible for every kind
			// of check.
			Control[] controlsToHide = new Control[]{_altLabel, _altTextBox, _altLabel2, _altTextBox2, 
				_recursiveSearchCheckBox, _minDateTimePicker};
			
			Control[] labelsToFix = new Control[]{_pathLabel, _altLabel, _altLabel2};
			
			
			//Hide/Show the extra controls
			((ComboItem)_detectByComboBox.SelectedItem).ShowHideControls(
				controlsToHide);

			//Adjust the contents of the labels
			((ComboItem)_detectByComboBox.SelectedItem).FixLabels(
				labelsToFix);
		}

		#region Form Overrides
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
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
		#endregion

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Detection));
			this._detectableItemsListBox = new System.Windows.Forms.ListBox();
			this._addButton = new System.Windows.Forms.Button();
			this._removeButton = new System.Windows.Forms.Button();
			this._helpLabel = new System.Windows.Forms.Label();
			this._detectByComboBox = new System.Windows.Forms.ComboBox();
			this._detectByLabel = new System.Windows.Forms.Label();
			this._pathTextBox = new System.Windows.Forms.TextBox();
			this._pathLabel = new System.Windows.Forms.Label();
			this._minDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this._altLabel = new System.Windows.Forms.Label();
			this._altTextBox = new System.Windows.Forms.TextBox();
			this._altTextBox2 = new System.Windows.Forms.TextBox();
			this._altLabel2 = new System.Windows.Forms.Label();
			this._recursiveSearchCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// _detectableItemsListBox
			// 
			this._detectableItemsListBox.AccessibleDescription = resources.GetString("_detectableItemsListBox.AccessibleDescription");
			this._detectableItemsListBox.AccessibleName = resources.GetString("_detectableItemsListBox.AccessibleName");
			this._detectableItemsListBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_detectableItemsListBox.Anchor")));
			this._detectableItemsListBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_detectableItemsListBox.BackgroundImage")));
			this._detectableItemsListBox.ColumnWidth = ((int)(resources.GetObject("_detectableItemsListBox.ColumnWidth")));
			this._detectableItemsListBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_detectableItemsListBox.Dock")));
			this._detectableItemsListBox.Enabled = ((bool)(resources.GetObject("_detectableItemsListBox.Enabled")));
			this._detectableItemsListBox.Font = ((System.Drawing.Font)(resources.GetObject("_detectableItemsListBox.Font")));
			this._detectableItemsListBox.HorizontalExtent = ((int)(resources.GetObject("_detectableItemsListBox.HorizontalExtent")));
			this._detectableItemsListBox.HorizontalScrollbar = ((bool)(resources.GetObject("_detectableItemsListBox.HorizontalScrollbar")));
			this._detectableItemsListBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_detectableItemsListBox.ImeMode")));
			this._detectableItemsListBox.IntegralHeight = ((bool)(resources.GetObject("_detectableItemsListBox.IntegralHeight")));
			this._detectableItemsListBox.ItemHeight = ((int)(resources.GetObject("_detectableItemsListBox.ItemHeight")));
			this._detectableItemsListBox.Location = ((System.Drawing.Point)(resources.GetObject("_detectableItemsListBox.Location")));
			this._detectableItemsListBox.Name = "_detectableItemsListBox";
			this._detectableItemsListBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_detectableItemsListBox.RightToLeft")));
			this._detectableItemsListBox.ScrollAlwaysVisible = ((bool)(resources.GetObject("_detectableItemsListBox.ScrollAlwaysVisible")));
			this._detectableItemsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this._detectableItemsListBox.Size = ((System.Drawing.Size)(resources.GetObject("_detectableItemsListBox.Size")));
			this._detectableItemsListBox.TabIndex = ((int)(resources.GetObject("_detectableItemsListBox.TabIndex")));
			this._detectableItemsListBox.Visible = ((bool)(resources.GetObject("_detectableItemsListBox.Visible")));
			// 
			// _addButton
			// 
			this._addButton.AccessibleDescription = resources.GetString("_addButton.AccessibleDescription");
			this._addButton.AccessibleName = resources.GetString("_addButton.AccessibleName");
			this._addButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_addButton.Anchor")));
			this._addButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_addButton.BackgroundImage")));
			this._addButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_addButton.Dock")));
			this._addButton.Enabled = ((bool)(resources.GetObject("_addButton.Enabled")));
			this._addButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_addButton.FlatStyle")));
			this._addButton.Font = ((System.Drawing.Font)(resources.GetObject("_addButton.Font")));
			this._addButton.Image = ((System.Drawing.Image)(resources.GetObject("_addButton.Image")));
			this._addButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_addButton.ImageAlign")));
			this._addButton.ImageIndex = ((int)(resources.GetObject("_addButton.ImageIndex")));
			this._addButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_addButton.ImeMode")));
			this._addButton.Location = ((System.Drawing.Point)(resources.GetObject("_addButton.Location")));
			this._addButton.Name = "_addButton";
			this._addButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_addButton.RightToLeft")));
			this._addButton.Size = ((System.Drawing.Size)(resources.GetObject("_addButton.Size")));
			this._addButton.TabIndex = ((int)(resources.GetObject("_addButton.TabIndex")));
			this._addButton.Text = resources.GetString("_addButton.Text");
			this._addButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_addButton.TextAlign")));
			this._addButton.Visible = ((bool)(resources.GetObject("_addButton.Visible")));
			this._addButton.Click += new System.EventHandler(this._addButton_Click);
			// 
			// _removeButton
			// 
			this._removeButton.AccessibleDescription = resources.GetString("_removeButton.AccessibleDescription");
			this._removeButton.AccessibleName = resources.GetString("_removeButton.AccessibleName");
			this._removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_removeButton.Anchor")));
			this._removeButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_removeButton.BackgroundImage")));
			this._removeButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_removeButton.Dock")));
			this._removeButton.Enabled = ((bool)(resources.GetObject("_removeButton.Enabled")));
			this._removeButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_removeButton.FlatStyle")));
			this._removeButton.Font = ((System.Drawing.Font)(resources.GetObject("_removeButton.Font")));
			this._removeButton.Image = ((System.Drawing.Image)(resources.GetObject("_removeButton.Image")));
			this._removeButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_removeButton.ImageAlign")));
			this._removeButton.ImageIndex = ((int)(resources.GetObject("_removeButton.ImageIndex")));
			this._removeButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_removeButton.ImeMode")));
			this._removeButton.Location = ((System.Drawing.Point)(resources.GetObject("_removeButton.Location")));
			this._removeButton.Name = "_removeButton";
			this._removeButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_removeButton.RightToLeft")));
			this._removeButton.Size = ((System.Drawing.Size)(resources.GetObject("_removeButton.Size")));
			this._removeButton.TabIndex = ((int)(resources.GetObject("_removeButton.TabIndex")));
			this._removeButton.Text = resources.GetString("_removeButton.Text");
			this._removeButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_removeButton.TextAlign")));
			this._removeButton.Visible = ((bool)(resources.GetObject("_removeButton.Visible")));
			this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
			// 
			// _helpLabel
			// 
			this._helpLabel.AccessibleDescription = resources.GetString("_helpLabel.AccessibleDescription");
			this._helpLabel.AccessibleName = resources.GetString("_helpLabel.AccessibleName");
			this._helpLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_helpLabel.Anchor")));
			this._helpLabel.AutoSize = ((bool)(resources.GetObject("_helpLabel.AutoSize")));
			this._helpLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_helpLabel.Dock")));
			this._helpLabel.Enabled = ((bool)(resources.GetObject("_helpLabel.Enabled")));
			this._helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._helpLabel.Font = ((System.Drawing.Font)(resources.GetObject("_helpLabel.Font")));
			this._helpLabel.Image = ((System.Drawing.Image)(resources.GetObject("_helpLabel.Image")));
			this._helpLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_helpLabel.ImageAlign")));
			this._helpLabel.ImageIndex = ((int)(resources.GetObject("_helpLabel.ImageIndex")));
			this._helpLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_helpLabel.ImeMode")));
			this._helpLabel.Location = ((System.Drawing.Point)(resources.GetObject("_helpLabel.Location")));
			this._helpLabel.Name = "_helpLabel";
			this._helpLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_helpLabel.RightToLeft")));
			this._helpLabel.Size = ((System.Drawing.Size)(resources.GetObject("_helpLabel.Size")));
			this._helpLabel.TabIndex = ((int)(resources.GetObject("_helpLabel.TabIndex")));
			this._helpLabel.Text = resources.GetString("_helpLabel.Text");
			this._helpLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_helpLabel.TextAlign")));
			this._helpLabel.Visible = ((bool)(resources.GetObject("_helpLabel.Visible")));
			// 
			// _detectByComboBox
			// 
			this._detectByComboBox.AccessibleDescription = resources.GetString("_detectByComboBox.AccessibleDescription");
			this._detectByComboBox.AccessibleName = resources.GetString("_detectByComboBox.AccessibleName");
			this._detectByComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_detectByComboBox.Anchor")));
			this._detectByComboBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_detectByComboBox.BackgroundImage")));
			this._detectByComboBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_detectByComboBox.Dock")));
			this._detectByComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._detectByComboBox.Enabled = ((bool)(resources.GetObject("_detectByComboBox.Enabled")));
			this._detectByComboBox.Font = ((System.Drawing.Font)(resources.GetObject("_detectByComboBox.Font")));
			this._detectByComboBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_detectByComboBox.ImeMode")));
			this._detectByComboBox.IntegralHeight = ((bool)(resources.GetObject("_detectByComboBox.IntegralHeight")));
			this._detectByComboBox.ItemHeight = ((int)(resources.GetObject("_detectByComboBox.ItemHeight")));
			this._detectByComboBox.Location = ((System.Drawing.Point)(resources.GetObject("_detectByComboBox.Location")));
			this._detectByComboBox.MaxDropDownItems = ((int)(resources.GetObject("_detectByComboBox.MaxDropDownItems")));
			this._detectByComboBox.MaxLength = ((int)(resources.GetObject("_detectByComboBox.MaxLength")));
			this._detectByComboBox.Name = "_detectByComboBox";
			this._detectByComboBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_detectByComboBox.RightToLeft")));
			this._detectByComboBox.Size = ((System.Drawing.Size)(resources.GetObject("_detectByComboBox.Size")));
			this._detectByComboBox.TabIndex = ((int)(resources.GetObject("_detectByComboBox.TabIndex")));
			this._detectByComboBox.Text = resources.GetString("_detectByComboBox.Text");
			this._detectByComboBox.Visible = ((bool)(resources.GetObject("_detectByComboBox.Visible")));
			this._detectByComboBox.SelectedIndexChanged += new System.EventHandler(this._detectByComboBox_SelectedIndexChanged);
			// 
			// _detectByLabel
			// 
			this._detectByLabel.AccessibleDescription = resources.GetString("_detectByLabel.AccessibleDescription");
			this._detectByLabel.AccessibleName = resources.GetString("_detectByLabel.AccessibleName");
			this._detectByLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_detectByLabel.Anchor")));
			this._detectByLabel.AutoSize = ((bool)(resources.GetObject("_detectByLabel.AutoSize")));
			this._detectByLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_detectByLabel.Dock")));
			this._detectByLabel.Enabled = ((bool)(resources.GetObject("_detectByLabel.Enabled")));
			this._detectByLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._detectByLabel.Font = ((System.Drawing.Font)(resources.GetObject("_detectByLabel.Font")));
			this._detectByLabel.Image = ((System.Drawing.Image)(resources.GetObject("_detectByLabel.Image")));
			this._detectByLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_detectByLabel.ImageAlign")));
			this._detectByLabel.ImageIndex = ((int)(resources.GetObject("_detectByLabel.ImageIndex")));
			this._detectByLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_detectByLabel.ImeMode")));
			this._detectByLabel.Location = ((System.Drawing.Point)(resources.GetObject("_detectByLabel.Location")));
			this._detectByLabel.Name = "_detectByLabel";
			this._detectByLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_detectByLabel.RightToLeft")));
			this._detectByLabel.Size = ((System.Drawing.Size)(resources.GetObject("_detectByLabel.Size")));
			this._detectByLabel.TabIndex = ((int)(resources.GetObject("_detectByLabel.TabIndex")));
			this._detectByLabel.Text = resources.GetString("_detectByLabel.Text");
			this._detectByLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_detectByLabel.TextAlign")));
			this._detectByLabel.Visible = ((bool)(resources.GetObject("_detectByLabel.Visible")));
			// 
			// _pathTextBox
			// 
			this._pathTextBox.AccessibleDescription = resources.GetString("_pathTextBox.AccessibleDescription");
			this._pathTextBox.AccessibleName = resources.GetString("_pathTextBox.AccessibleName");
			this._pathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_pathTextBox.Anchor")));
			this._pathTextBox.AutoSize = ((bool)(resources.GetObject("_pathTextBox.AutoSize")));
			this._pathTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_pathTextBox.BackgroundImage")));
			this._pathTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_pathTextBox.Dock")));
			this._pathTextBox.Enabled = ((bool)(resources.GetObject("_pathTextBox.Enabled")));
			this._pathTextBox.Font = ((System.Drawing.Font)(resources.GetObject("_pathTextBox.Font")));
			this._pathTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_pathTextBox.ImeMode")));
			this._pathTextBox.Location = ((System.Drawing.Point)(resources.GetObject("_pathTextBox.Location")));
			this._pathTextBox.MaxLength = ((int)(resources.GetObject("_pathTextBox.MaxLength")));
			this._pathTextBox.Multiline = ((bool)(resources.GetObject("_pathTextBox.Multiline")));
			this._pathTextBox.Name = "_pathTextBox";
			this._pathTextBox.PasswordChar = ((char)(resources.GetObject("_pathTextBox.PasswordChar")));
			this._pathTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_pathTextBox.RightToLeft")));
			this._pathTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("_pathTextBox.ScrollBars")));
			this._pathTextBox.Size = ((System.Drawing.Size)(resources.GetObject("_pathTextBox.Size")));
			this._pathTextBox.TabIndex = ((int)(resources.GetObject("_pathTextBox.TabIndex")));
			this._pathTextBox.Text = resources.GetString("_pathTextBox.Text");
			this._pathTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("_pathTextBox.TextAlign")));
			this._pathTextBox.Visible = ((bool)(resources.GetObject("_pathTextBox.Visible")));
			this._pathTextBox.WordWrap = ((bool)(resources.GetObject("_pathTextBox.WordWrap")));
			// 
			// _pathLabel
			// 
			this._pathLabel.AccessibleDescription = resources.GetString("_pathLabel.AccessibleDescription");
			this._pathLabel.AccessibleName = resources.GetString("_pathLabel.AccessibleName");
			this._pathLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_pathLabel.Anchor")));
			this._pathLabel.AutoSize = ((bool)(resources.GetObject("_pathLabel.AutoSize")));
			this._pathLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_pathLabel.Dock")));
			this._pathLabel.Enabled = ((bool)(resources.GetObject("_pathLabel.Enabled")));
			this._pathLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._pathLabel.Font = ((System.Drawing.Font)(resources.GetObject("_pathLabel.Font")));
			this._pathLabel.Image = ((System.Drawing.Image)(resources.GetObject("_pathLabel.Image")));
			this._pathLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_pathLabel.ImageAlign")));
			this._pathLabel.ImageIndex = ((int)(resources.GetObject("_pathLabel.ImageIndex")));
			this._pathLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_pathLabel.ImeMode")));
			this._pathLabel.Location = ((System.Drawing.Point)(resources.GetObject("_pathLabel.Location")));
			this._pathLabel.Name = "_pathLabel";
			this._pathLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_pathLabel.RightToLeft")));
			this._pathLabel.Size = ((System.Drawing.Size)(resources.GetObject("_pathLabel.Size")));
			this._pathLabel.TabIndex = ((int)(resources.GetObject("_pathLabel.TabIndex")));
			this._pathLabel.Text = resources.GetString("_pathLabel.Text");
			this._pathLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_pathLabel.TextAlign")));
			this._pathLabel.Visible = ((bool)(resources.GetObject("_pathLabel.Visible")));
			// 
			// _minDateTimePicker
			// 
			this._minDateTimePicker.AccessibleDescription = resources.GetString("_minDateTimePicker.AccessibleDescription");
			this._minDateTimePicker.AccessibleName = resources.GetString("_minDateTimePicker.AccessibleName");
			this._minDateTimePicker.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_minDateTimePicker.Anchor")));
			this._minDateTimePicker.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_minDateTimePicker.BackgroundImage")));
			this._minDateTimePicker.CalendarFont = ((System.Drawing.Font)(resources.GetObject("_minDateTimePicker.CalendarFont")));
			this._minDateTimePicker.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_minDateTimePicker.Dock")));
			this._minDateTimePicker.DropDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("_minDateTimePicker.DropDownAlign")));
			this._minDateTimePicker.Enabled = ((bool)(resources.GetObject("_minDateTimePicker.Enabled")));
			this._minDateTimePicker.Font = ((System.Drawing.Font)(resources.GetObject("_minDateTimePicker.Font")));
			this._minDateTimePicker.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_minDateTimePicker.ImeMode")));
			this._minDateTimePicker.Location = ((System.Drawing.Point)(resources.GetObject("_minDateTimePicker.Location")));
			this._minDateTimePicker.MaxDate = new System.DateTime(2150, 12, 31, 0, 0, 0, 0);
			this._minDateTimePicker.MinDate = new System.DateTime(1850, 1, 1, 0, 0, 0, 0);
			this._minDateTimePicker.Name = "_minDateTimePicker";
			this._minDateTimePicker.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_minDateTimePicker.RightToLeft")));
			this._minDateTimePicker.Size = ((System.Drawing.Size)(resources.GetObject("_minDateTimePicker.Size")));
			this._minDateTimePicker.TabIndex = ((int)(resources.GetObject("_minDateTimePicker.TabIndex")));
			this._minDateTimePicker.Visible = ((bool)(resources.GetObject("_minDateTimePicker.Visible")));
			// 
			// _altLabel
			// 
			this._altLabel.AccessibleDescription = resources.GetString("_altLabel.AccessibleDescription");
			this._altLabel.AccessibleName = resources.GetString("_altLabel.AccessibleName");
			this._altLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_altLabel.Anchor")));
			this._altLabel.AutoSize = ((bool)(resources.GetObject("_altLabel.AutoSize")));
			this._altLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_altLabel.Dock")));
			this._altLabel.Enabled = ((bool)(resources.GetObject("_altLabel.Enabled")));
			this._altLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._altLabel.Font = ((System.Drawing.Font)(resources.GetObject("_altLabel.Font")));
			this._altLabel.Image = ((System.Drawing.Image)(resources.GetObject("_altLabel.Image")));
			this._altLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_altLabel.ImageAlign")));
			this._altLabel.ImageIndex = ((int)(resources.GetObject("_altLabel.ImageIndex")));
			this._altLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_altLabel.ImeMode")));
			this._altLabel.Location = ((System.Drawing.Point)(resources.GetObject("_altLabel.Location")));
			this._altLabel.Name = "_altLabel";
			this._altLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_altLabel.RightToLeft")));
			this._altLabel.Size = ((System.Drawing.Size)(resources.GetObject("_altLabel.Size")));
			this._altLabel.TabIndex = ((int)(resources.GetObject("_altLabel.TabIndex")));
			this._altLabel.Text = resources.GetString("_altLabel.Text");
			this._altLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_altLabel.TextAlign")));
			this._altLabel.Visible = ((bool)(resources.GetObject("_altLabel.Visible")));
			// 
			// _altTextBox
			// 
			this._altTextBox.AccessibleDescription = resources.GetString("_altTextBox.AccessibleDescription");
			this._altTextBox.AccessibleName = resources.GetString("_altTextBox.AccessibleName");
			this._altTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_altTextBox.Anchor")));
			this._altTextBox.AutoSize = ((bool)(resources.GetObject("_altTextBox.AutoSize")));
			this._altTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_altTextBox.BackgroundImage")));
			this._altTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_altTextBox.Dock")));
			this._altTextBox.Enabled = ((bool)(resources.GetObject("_altTextBox.Enabled")));
			this._altTextBox.Font = ((System.Drawing.Font)(resources.GetObject("_altTextBox.Font")));
			this._altTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_altTextBox.ImeMode")));
			this._altTextBox.Location = ((System.Drawing.Point)(resources.GetObject("_altTextBox.Location")));
			this._altTextBox.MaxLength = ((int)(resources.GetObject("_altTextBox.MaxLength")));
			this._altTextBox.Multiline = ((bool)(resources.GetObject("_altTextBox.Multiline")));
			this._altTextBox.Name = "_altTextBox";
			this._altTextBox.PasswordChar = ((char)(resources.GetObject("_altTextBox.PasswordChar")));
			this._altTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_altTextBox.RightToLeft")));
			this._altTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("_altTextBox.ScrollBars")));
			this._altTextBox.Size = ((System.Drawing.Size)(resources.GetObject("_altTextBox.Size")));
			this._altTextBox.TabIndex = ((int)(resources.GetObject("_altTextBox.TabIndex")));
			this._altTextBox.Text = resources.GetString("_altTextBox.Text");
			this._altTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("_altTextBox.TextAlign")));
			this._altTextBox.Visible = ((bool)(resources.GetObject("_altTextBox.Visible")));
			this._altTextBox.WordWrap = ((bool)(resources.GetObject("_altTextBox.WordWrap")));
			// 
			// _altTextBox2
			// 
			this._altTextBox2.AccessibleDescription = resources.GetString("_altTextBox2.AccessibleDescription");
			this._altTextBox2.AccessibleName = resources.GetString("_altTextBox2.AccessibleName");
			this._altTextBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_altTextBox2.Anchor")));
			this._altTextBox2.AutoSize = ((bool)(resources.GetObject("_altTextBox2.AutoSize")));
			this._altTextBox2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_altTextBox2.BackgroundImage")));
			this._altTextBox2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_altTextBox2.Dock")));
			this._altTextBox2.Enabled = ((bool)(resources.GetObject("_altTextBox2.Enabled")));
			this._altTextBox2.Font = ((System.Drawing.Font)(resources.GetObject("_altTextBox2.Font")));
			this._altTextBox2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_altTextBox2.ImeMode")));
			this._altTextBox2.Location = ((System.Drawing.Point)(resources.GetObject("_altTextBox2.Location")));
			this._altTextBox2.MaxLength = ((int)(resources.GetObject("_altTextBox2.MaxLength")));
			this._altTextBox2.Multiline = ((bool)(resources.GetObject("_altTextBox2.Multiline")));
			this._altTextBox2.Name = "_altTextBox2";
			this._altTextBox2.PasswordChar = ((char)(resources.GetObject("_altTextBox2.PasswordChar")));
			this._altTextBox2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_altTextBox2.RightToLeft")));
			this._altTextBox2.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("_altTextBox2.ScrollBars")));
			this._altTextBox2.Size = ((System.Drawing.Size)(resources.GetObject("_altTextBox2.Size")));
			this._altTextBox2.TabIndex = ((int)(resources.GetObject("_altTextBox2.TabIndex")));
			this._altTextBox2.Text = resources.GetString("_altTextBox2.Text");
			this._altTextBox2.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("_altTextBox2.TextAlign")));
			this._altTextBox2.Visible = ((bool)(resources.GetObject("_altTextBox2.Visible")));
			this._altTextBox2.WordWrap = ((bool)(resources.GetObject("_altTextBox2.WordWrap")));
			// 
			// _altLabel2
			// 
			this._altLabel2.AccessibleDescription = resources.GetString("_altLabel2.AccessibleDescription");
			this._altLabel2.AccessibleName = resources.GetString("_altLabel2.AccessibleName");
			this._altLabel2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_altLabel2.Anchor")));
			this._altLabel2.AutoSize = ((bool)(resources.GetObject("_altLabel2.AutoSize")));
			this._altLabel2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_altLabel2.Dock")));
			this._altLabel2.Enabled = ((bool)(resources.GetObject("_altLabel2.Enabled")));
			this._altLabel2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._altLabel2.Font = ((System.Drawing.Font)(resources.GetObject("_altLabel2.Font")));
			this._altLabel2.Image = ((System.Drawing.Image)(resources.GetObject("_altLabel2.Image")));
			this._altLabel2.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_altLabel2.ImageAlign")));
			this._altLabel2.ImageIndex = ((int)(resources.GetObject("_altLabel2.ImageIndex")));
			this._altLabel2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_altLabel2.ImeMode")));
			this._altLabel2.Location = ((System.Drawing.Point)(resources.GetObject("_altLabel2.Location")));
			this._altLabel2.Name = "_altLabel2";
			this._altLabel2.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_altLabel2.RightToLeft")));
			this._altLabel2.Size = ((System.Drawing.Size)(resources.GetObject("_altLabel2.Size")));
			this._altLabel2.TabIndex = ((int)(resources.GetObject("_altLabel2.TabIndex")));
			this._altLabel2.Text = resources.GetString("_altLabel2.Text");
			this._altLabel2.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_altLabel2.TextAlign")));
			this._altLabel2.Visible = ((bool)(resources.GetObject("_altLabel2.Visible")));
			// 
			// _recursiveSearchCheckBox
			// 
			this._recursiveSearchCheckBox.AccessibleDescription = resources.GetString("_recursiveSearchCheckBox.AccessibleDescription");
			this._recursiveSearchCheckBox.AccessibleName = resources.GetString("_recursiveSearchCheckBox.AccessibleName");
			this._recursiveSearchCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_recursiveSearchCheckBox.Anchor")));
			this._recursiveSearchCheckBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("_recursiveSearchCheckBox.Appearance")));
			this._recursiveSearchCheckBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_recursiveSearchCheckBox.BackgroundImage")));
			this._recursiveSearchCheckBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_recursiveSearchCheckBox.CheckAlign")));
			this._recursiveSearchCheckBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_recursiveSearchCheckBox.Dock")));
			this._recursiveSearchCheckBox.Enabled = ((bool)(resources.GetObject("_recursiveSearchCheckBox.Enabled")));
			this._recursiveSearchCheckBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_recursiveSearchCheckBox.FlatStyle")));
			this._recursiveSearchCheckBox.Font = ((System.Drawing.Font)(resources.GetObject("_recursiveSearchCheckBox.Font")));
			this._recursiveSearchCheckBox.Image = ((System.Drawing.Image)(resources.GetObject("_recursiveSearchCheckBox.Image")));
			this._recursiveSearchCheckBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_recursiveSearchCheckBox.ImageAlign")));
			this._recursiveSearchCheckBox.ImageIndex = ((int)(resources.GetObject("_recursiveSearchCheckBox.ImageIndex")));
			this._recursiveSearchCheckBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_recursiveSearchCheckBox.ImeMode")));
			this._recursiveSearchCheckBox.Location = ((System.Drawing.Point)(resources.GetObject("_recursiveSearchCheckBox.Location")));
			this._recursiveSearchCheckBox.Name = "_recursiveSearchCheckBox";
			this._recursiveSearchCheckBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_recursiveSearchCheckBox.RightToLeft")));
			this._recursiveSearchCheckBox.Size = ((System.Drawing.Size)(resources.GetObject("_recursiveSearchCheckBox.Size")));
			this._recursiveSearchCheckBox.TabIndex = ((int)(resources.GetObject("_recursiveSearchCheckBox.TabIndex")));
			this._recursiveSearchCheckBox.Text = resources.GetString("_recursiveSearchCheckBox.Text");
			this._recursiveSearchCheckBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_recursiveSearchCheckBox.TextAlign")));
			this._recursiveSearchCheckBox.Visible = ((bool)(resources.GetObject("_recursiveSearchCheckBox.Visible")));
			// 
			// Detection
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this._recursiveSearchCheckBox);
			this.Controls.Add(this._altTextBox2);
			this.Controls.Add(this._altLabel2);
			this.Controls.Add(this._altTextBox);
			this.Controls.Add(this._altLabel);
			this.Controls.Add(this._minDateTimePicker);
			this.Controls.Add(this._pathLabel);
			this.Controls.Add(this._pathTextBox);
			this.Controls.Add(this._detectByLabel);
			this.Controls.Add(this._detectByComboBox);
			this.Controls.Add(this._helpLabel);
			this.Controls.Add(this._removeButton);
			this.Controls.Add(this._addButton);
			this.Controls.Add(this._detectableItemsListBox);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "Detection";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
		#endregion
	
		#region Event Handlers
		public override string TreeNodeName
		{
			get
			{
				return L10n.GetString("Panel.Title.Detection");
			}
		}

		public override bool OnLoad()
		{
			LocalizeComponent();
			
			InitializeControlStuff();
			
			// All three text boxes share the same length limit, whichever kind of check is
			// selected.
			_pathTextBox.MaxLength = Package.MaxPrimaryFileLength;
			_altTextBox.MaxLength = Package.MaxPrimaryFileLength;
			_altTextBox2.MaxLength = Package.MaxPrimaryFileLength;

			if (((object)PanelManager as Package).DetectableItems != null)
			{
				// Stored items go through AddDetectableItem, so they get the same display text and
				// duplicate check as items added by hand.
				foreach (Hashtable ht in ((object)PanelManager as Package).DetectableItems)
				{
					AddDetectableItem(ht);
				}

			}
			return true;
		}
	
		/// <summary>
		/// Needs no extra work, because adding and removing already update DetectableItems as they
		/// happen.
		/// </summary>
		public override bool OnOk()
		{
			return true;
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.PackageDetectionItem;
			}
		}
		#endregion

		#region Detectable Items
		/// <summary>
		/// Picks the builder by comparing the selected entry's text with the same localized strings
		/// used in InitializeControlStuff, and returns null if none matches. The registry checks
		/// reuse _pathTextBox as the key path. A builder may throw PackageDetectionException, which
		/// _addButton_Click shows as a warning.
		/// </summary>
		protected Hashtable GetDetectableItem()
		{
			bool recursiveSearch = _recursiveSearchCheckBox.Checked;
			string path = _pathTextBox.Text;
			string combo = _detectByComboBox.SelectedItem.ToString();

			if (L10n.GetString("ComboBox.FileExists") == combo)
			{
				return PackageDetection.GetFileExistsCheck(path, recursiveSearch);
			}
			else if (L10n.GetString("ComboBox.FileVersion") == combo)
			{
				return PackageDetection.GetFileVersionCheck(path, _altTextBox.Text, recursiveSearch);
			}
			else if (L10n.GetString("ComboBox.FileSizeChecksum") == combo)
			{
				return PackageDetection.GetFileSizeAndChecksumCheck(path, _altTextBox.Text, _altTextBox2.Text, recursiveSearch);
			}
			else if (L10n.GetString("ComboBox.FileDate") == combo)
			{
				return PackageDetection.GetFileDateCheck(path, _minDateTimePicker.Value, recursiveSearch);
			}
			else if (L10n.GetString("ComboBox.RegistryKeyExists") == combo)
			{
				return PackageDetection.GetRegistryKeyExistsCheck(path);
			}
			else if (L10n.GetString("ComboBox.RegistryValueExists") == combo)
			{
				return PackageDetection.GetRegistryValueExistsCheck(path, _altTextBox.Text);
			}
			else if (L10n.GetString("ComboBox.RegistryValueMatches") == combo)
			{
				return PackageDetection.GetRegistryDataEqualsCheck(path, _altTextBox.Text, _altTextBox2.Text);
			}
			return null;
		}

		protected void AddDetectableItem(Hashtable detectableItem)
		{
			// Duplicates are found by display text alone. Two checks that produce the same string
			// count as one, even if their Hashtables differ.
			string displayString = PackageDetection.GetString(detectableItem) + "  ";

			if (_detectableItemsListBox.Items.Contains(displayString))
			{
				MessageBox.Show(this, L10n.GetString("Detection.DuplicateItem"), 
					L10n.GetString("PackageDialog.Title"), 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			else
			{
				// The list box entry and the stored Hashtable are appended together, keeping index
				// i in both lists for the same check.
				_detectableItemsListBox.Items.Add(displayString);
				(PanelManager as PackagePanelManager).DetectableItems.Add(detectableItem);
			}
		}

		private void _addButton_Click(object sender, EventArgs e)
		{
			try
			{
				// Nothing is added if the builder throws, because AddDetectableItem is skipped.
				Hashtable detectableItem = GetDetectableItem();
				AddDetectableItem(detectableItem);
			}
			catch (PackageDetectionException ex)
			{
				MessageBox.Show(this, ex.Message, L10n.GetString("PackageDialog.Title"), 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void _removeButton_Click(object sender, EventArgs e)
		{
			if (_detectableItemsListBox.SelectedIndices != null && 
				_detectableItemsListBox.SelectedIndices.Count > 0)
			{
				//Removing in descending order so data doesn't shift
				int[] indices = new int[_detectableItemsListBox.SelectedIndices.Count];
				_detectableItemsListBox.SelectedIndices.CopyTo(indices, 0);
				// Example: if indices 3 and 1 are selected, sorting then reversing gives 3, 1.
				// Removing 3 first leaves index 1 unchanged. In ascending order, removing 1 would
				// move the old item 3 to index 2, and the wrong item would then be removed.
				Array.Sort(indices);
				Array.Reverse(indices);
				foreach(int i in indices)
				{
					// The same index is removed from DetectableItems, which relies on the two
					// lists being kept in the same order.
					_detectableItemsListBox.Items.RemoveAt(i);
					(PanelManager as PackagePanelManager).DetectableItems.RemoveAt(i);
				}
			}
		}

		private void _detectByComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ChangeUI();
		}		
		#endregion
	}
}
