/*
 * Edits a return-code template in a modal dialog. The template's mappings are loaded into a
 * three-column list (code text, message, Success/Failed) and edited row by row through the edit
 * group box. Selecting a row loads it into the single or range fields through the cached
 * SelectedItem and records its index in ModifyingIndex, so collision checks skip that row. Set
 * checks the number text, checks it for overlap with every other row and replaces the row in
 * place. OK writes the rows back to the template, create-copy writes them into a brand-new
 * template, and both paths save the all-others behaviour and the column widths. After ShowDialog
 * returns OK, the caller reads Template and CustomResult to learn which path ran.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager {
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Collections.Generic;
	using CyviVia.ManagementSuite.SoftwareDistribution.Business;
	
	public class PackageReturnCodeMapping : System.Windows.Forms.Form {
		/// <summary>
		/// Key under which ColumnPersistence stores column names and widths on save and reads them
		/// back on load, so widths carry over between openings of this dialog.
		/// </summary>
		private const string ApplicationName = "SWDPackageReturnCodeColumnInfo";		
		/// <summary>
		/// Outcome the caller reads from CustomResult once the dialog returns OK: SaveAs means
		/// Template now refers to a newly built copy, and DialogHandled means the original template
		/// object was updated in place.
		/// </summary>
		public enum Result {
			SaveAs = 100,
			DialogHandled = 101
		}
		
		/// <summary>
		/// Upper bound for generated codes, 32767; both code-generating properties below stop at
		/// this value.
		/// </summary>
		protected int MaximumReturnCodeValue {
			get { return Int16.MaxValue; }
		}
		
		/// <summary>
		/// Picks the filter passed to the new-template dialog from the current template's type; any
		/// type other than inventory or patches falls through to software delivery.
		/// </summary>
		protected SharedResources.ComboboxFilterType FilterType {
			get {		
				if (this.Template.Type == TYPES.SOFTWARE_INVENTORY) {
					return SharedResources.ComboboxFilterType.FILTER_FOR_INVENTORY;
				}
				else if (this.Template.Type == TYPES.PATCH_UPDATES) {
					return SharedResources.ComboboxFilterType.FILTER_FOR_PATCHES_UPDATES;
				}
				else {
					return SharedResources.ComboboxFilterType.FILTER_FOR_SOFTWARE_DELIVERY;
				}
			}
		}
		
		protected bool IsDefaultReturnCodeMapping {
			get {
				return false;
			}
		}
		
		/// <summary>
		/// Index of the row loaded into the edit fields; SingleCollisionCheck and
		/// RangeCollisionCheck skip this row so a mapping is never compared against its own old
		/// value.
		/// </summary>
		protected int ModifyingIndex {
			get; set;
		}
		
		// Gets "411", "210"
		protected ArrayList CurrentReturnCodes {
			// Rows with empty code text are left out.
			get {
				ArrayList returncodes = new ArrayList();
				foreach(ListViewItem item in this.listViewReturnCodeMappings.Items) {
					if (!string.IsNullOrEmpty(item.Text)) {
						returncodes.Add(item.Text);
					}
				}
				
				return returncodes;
			}
		}
		
		/// <summary>
		/// Returns the lowest code from 0 up that no row's text equals exactly, compared as
		/// strings; for rows "0", "1", "3" it returns 2. When the row count already equals 32767,
		/// or the loop finds no free value, it returns 0.
		/// </summary>
		protected int NextPositiveUnusedReturnCode {
			get {
				int iRetVal = 0;				
				ArrayList returncodes = this.CurrentReturnCodes;
				
				// Have we eaten the happy 32K return codes yet?
				if (returncodes.Count == this.MaximumReturnCodeValue) {
					return 0;
				}
				
				// Search linearly for an unused return code that is zero or positive
				for (int i=0; i<this.MaximumReturnCodeValue; i++) {
					if (!returncodes.Contains(i.ToString())) {
						iRetVal = i;
						break;
					}
				}
				
				return iRetVal;
			}
		}
		
		/// <summary>
		/// Proposes the code for a new row: the largest single value or range upper end among the
		/// rows, plus one. With a row 3 and a range ending at 20 it returns 21; with no rows it
		/// returns 0, because the start value is -1. When the result would pass 32767 it falls back
		/// to NextPositiveUnusedReturnCode.
		/// </summary>
		protected int NextHighestValue {
			get {
				int iRetVal = -1;
				int iValue = 0;
				
				ArrayList returncodes = this.CurrentReturnCodes;
								
				foreach (string code in returncodes) {
					if (!RCHelpers.IsRangeSelection(code)) {
						iValue = RCHelpers.ParseValue(code);
						
						if (iValue > iRetVal) {
							iRetVal = iValue;
						}
					}
					else {
						// For a range, only the second part from SplitRange, its upper end, is
						// compared.
						string[] range = RCHelpers.SplitRange(code);
						iValue = RCHelpers.ParseValue(range[1]);
						
						if (iValue > iRetVal) {
							iRetVal = iValue;
						}
					}
				}
				
				// Bump the next highest
				iRetVal++;
				
				// There is a 32K limit on return codes - if we're over that, find the next unused positive value
				if (iRetVal > this.MaximumReturnCodeValue) {
					iRetVal = this.NextPositiveUnusedReturnCode;
				}
				
				return iRetVal;
			}		
		}
		
		/// <summary>
		/// True only when the Success/Failed combo shows the success text, compared without case;
		/// no selection counts as false. The setter acts only on true and leaves the combo
		/// unchanged on false, so switching to failure goes through IsFailedState.
		/// </summary>
		protected bool IsSuccessState {
			get {
				if (this.comboBoxSuccessFailure.SelectedItem == null) {
					return false;
				}
				return this.comboBoxSuccessFailure.SelectedItem.ToString().ToLower() == SharedResources.SuccessString.ToLower();
			}
			set {
				if (value) {
					this.comboBoxSuccessFailure.SelectedItem = SharedResources.SuccessString;
				}
			}
		}
		
		protected bool IsFailedState {
			get {
				if (this.comboBoxSuccessFailure.SelectedItem == null) {
					return false;
				}
				return this.comboBoxSuccessFailure.SelectedItem.ToString().ToLower() == SharedResources.FailedString.ToLower();
			}
			set {
				if (value) {
					this.comboBoxSuccessFailure.SelectedItem = SharedResources.FailedString;
				}
			}
		}
		
		protected string Message {
			get { return this.textBoxMessage.Text; }
			set { this.textBoxMessage.Text = value; }		
		}
		
		/// <summary>
		/// Text of the code being edited: the single box as typed, or both range boxes parsed and
		/// rejoined by FormatRangeField. The range path can throw on bad input, which is why
		/// buttonSet_Click calls TestReturnCodeSelection before reading it.
		/// </summary>
		protected string RawCode {
			get { 
				if (this.IsEditMapSingleSelection) {
					return this.textBoxSingle.Text;
				}
				
				return RCHelpers.FormatRangeField(RCHelpers.ParseValue(this.textBoxRangeFrom.Text), RCHelpers.ParseValue(this.textBoxRangeTo.Text));
			}
		}
								
		/// <summary>
		/// Empty whenever single mode is active; otherwise the from box text exactly as typed,
		/// without parsing.
		/// </summary>
		protected string RawRangeFrom {
			get {
				if (!this.IsEditMapSingleSelection) {
					return this.textBoxRangeFrom.Text;
				}
				return "";
			}
		}
		
		protected string RawRangeTo {
			get {
				if (!this.IsEditMapSingleSelection) {
					return this.textBoxRangeTo.Text;
				}
				return "";
			}
		}
		
		protected int SingleSelection {
			get {
				return RCHelpers.ParseValue(textBoxSingle.Text);
			}
			set {
				textBoxSingle.Text = value.ToString();
			}
		}
		
		protected int RangeSelectionTo {
			get {
				return RCHelpers.ParseValue(this.textBoxRangeTo.Text);
			}
			set {
				this.textBoxRangeTo.Text = value.ToString();
			}
		}
		
		protected int RangeSelectionFrom {
			get {
				return RCHelpers.ParseValue(this.textBoxRangeFrom.Text);
			}
			set {
				this.textBoxRangeFrom.Text = value.ToString();
			}
		}
		
		/// <summary>
		/// Single mode requires the edit group and the single radio to be enabled and the radio
		/// checked. In every other case, including when nothing is selected, callers treat the
		/// input as a range.
		/// </summary>
		protected bool IsEditMapSingleSelection {
			get {
				return (this.groupBoxEditReturnCodeMapping.Enabled && this.radioButtonSingle.Enabled && this.radioButtonSingle.Checked);
			}
		}
						
		//In
		public bool IsDefaultTemplate {get;set;}

		//Out
		public Result CustomResult {get; set;}
		
		/// <summary>
		/// Mapping ID stored in the selected row's Tag, or -1 with no selection; rows loaded from
		/// the template carry their ID as Tag.
		/// </summary>
		protected int SelectedID {
			get {
				if (this.ListHandler.SelectedItem == null) return (-1);
				return (int)ListHandler.SelectedItemTag;
			}
		}
		
		protected int SelectedIndex {
			get {
				if (this.ListHandler.SelectedItem == null) return (-1);
				return ListHandler.SelectedItemIndex;
			}
		}
		

		protected int CurrentIndex {
			get {
				return _currentIndex;
			}
			set {
				_currentIndex = value;
			}
		}
		
		protected string DefaultBehaviorMessage {
			get {return this.textBoxAllOthersMessage.Text;}
		}
		
		/// <summary>
		/// Falls back to the failed text when the all-others combo has nothing selected, so the
		/// saved default action always has a state.
		/// </summary>
		protected string DefaultBehaviorState {
			get {
				if (this.comboBoxAllOthers.SelectedItem == null) {
					return SharedResources.FailedString;
				}
				return this.comboBoxAllOthers.SelectedItem.ToString();
			}
		}
		
		/// <summary>
		/// Opposite of the all-others state, used as the starting state of a new row: Success when
		/// all other codes map to Failed.
		/// </summary>
		protected string DefaultBehaviorStateOpposite {
			get {
				if (DefaultBehaviorState.ToLower() == SharedResources.SuccessString.ToLower()) {
					return SharedResources.FailedString;
				}
				return SharedResources.SuccessString;
			}
		}
		
		/// <summary>
		/// Parses the selected row into one reused InternalReturnCodeMappingItem. The row is read
		/// when the instance is first created, or when SelectedIndex differs from CurrentIndex, and
		/// only if exactly one row is selected. Otherwise the cached object is returned unchanged,
		/// including any flag the radio handlers wrote to it. Sub-items are read by position: 0 is
		/// the code, 1 the message and 2 the state text.
		/// </summary>
		protected InternalReturnCodeMappingItem SelectedItem {
			get {
				if (_selectedItem == null) {
					_selectedItem = InternalReturnCodeMappingItem.GetInstance();
				}
				else {
					if (this.CurrentIndex == this.SelectedIndex) {
						return _selectedItem;
					}
					else {
						this.CurrentIndex = this.SelectedIndex;
					}
				}
				
				if (this.ListHandler.IsOneItemSelected) {
					string sReturnCode = this.ListHandler.SelectedItem.SubItems[0].Text;
					string sDescription = ListHandler.SelectedItem.SubItems[1].Text;
					string sIsSuccessState = ListHandler.SelectedItem.SubItems[2].Text;
					
					if (!string.IsNullOrEmpty(sReturnCode)) {
						// A code that fails to parse is swallowed here, so the item keeps the code
						// values of the previously read row while the description and state below
						// are still updated.
						try {
							_selectedItem.IsSingleSelection = !RCHelpers.IsRangeSelection(sReturnCode);
							_selectedItem.RawReturnCodeString = sReturnCode;
							
							if (_selectedItem.IsSingleSelection) {
								_selectedItem.SingleValue = RCHelpers.ParseValue(sReturnCode);
							}
							else {
								string[] range = RCHelpers.SplitRange(sReturnCode);
								_selectedItem.RangeFrom = RCHelpers.ParseValue(range[0]);
								_selectedItem.RangeTo = RCHelpers.ParseValue(range[1]);
							}
						}
						catch {
							// Do nothing
						}
					}
					
					_selectedItem.Description = sDescription;
					// Any state text other than the success text, compared without case, counts as
					// failure.
					_selectedItem.IsSuccessState = sIsSuccessState.ToLower() == SharedResources.SuccessString.ToLower();
				}
				
				return _selectedItem;
			}
		}
		
		/// <summary>
		/// Load and save share one ColumnPersistence instance; both clear it first so the columns
		/// are not added twice.
		/// </summary>
		protected ColumnPersistence ColumnPersist {
			get {
				if (this._columnPersist == null) {
					this._columnPersist = ColumnPersistence.GetInstance() ;
				}
				return this._columnPersist;
			}
		}
							
		/// <summary>
		/// The template shown and edited. buttonCreateCopy_Click replaces it with the new copy, so
		/// after SaveAs the caller reads the copy from here.
		/// </summary>
		public ReturnCodeTemplateItem Template {get; set;}
		
		public ComboBoxHandler ComboHandler {
			get {
				if (this._comboHandler == null) {
					this._comboHandler = ComboBoxHandler.GetInstance();		
				}
				return this._comboHandler;
			}
		}
		
		public ListViewHandler ListHandler {
			get {
				if (this._listView == null) {
					this._listView = ListViewHandler.GetInstance(this.listViewReturnCodeMappings);
				}
				return this._listView;
			}
		}
		
		static public PackageReturnCodeMapping GetInstance() {
			return new PackageReturnCodeMapping();
		}
		
		/// <summary>
		/// bDefault marks a default template; InitializeControls then disables its name and
		/// description boxes.
		/// </summary>
		static public PackageReturnCodeMapping GetInstance(ReturnCodeTemplateItem template, bool bDefault) {
			return new PackageReturnCodeMapping(template, bDefault);
		}
		
		private PackageReturnCodeMapping() {
			Initialize();
		}
		
		// Assign a default template
		private PackageReturnCodeMapping (ReturnCodeTemplateItem template, bool bDefault) {
			// Template and the flag must be set before Initialize, because LocalizeComponent,
			// InitializeControls and InitializeReturnCodes read them.
			this.Template = template;
			this.IsDefaultTemplate = bDefault;
			Initialize();
		}
		
		/// <summary>
		/// Order matters. The controls must exist before they are localized, and both combos are
		/// filled in LocalizeComponent before LoadDefaultAction selects by index. The rows are
		/// loaded before EnableDisableControls reads the selection.
		/// </summary>
		private void Initialize() {
			InitializeComponent();
			LocalizeComponent();
			InitializeControls();
			InitializeReturnCodes();
			LoadColumnImages();
			LoadColumnInformation();
			EnableDisableControls();
		}
		
		private void LocalizeComponent() {
			this.Text = L10n.GetString("ToolBar.EditReturnCodeMappings");
			this.labelTemplateName.Text = L10n.GetString("Label.ReturnCodeMappingPackageTemplateName");
			this.labelTemplateDescription.Text = L10n.GetString("Label.NewReturnCodeMappingTemplateDescription");
						
			this.textBoxTemplateName.Text = this.Template.Name;
			this.textBoxTemplateDescription.Text = this.Template.Description;

			this.labelAllOthers.Text = L10n.GetString("Label.AllOtherReturnCodesState");
			this.labelAllOthersMessage.Text = L10n.GetString("Label.AllOtherReturnCodesMessage");
			this.labelTo.Text = L10n.GetString("Label.To");
			this.labelMessage.Text = L10n.GetString("Label.Message");
			this.labelSuccessFailure.Text = L10n.GetString("Label.AllOtherReturnCodesState");
			
			// Items are added success first and failed second, and the indices from ComboHandler
			// select among them in that order. The failed selection here is only a starting value,
			// which LoadDefaultAction overrides.
			this.comboBoxAllOthers.Items.Add(this.ComboHandler.SuccessKey);
			this.comboBoxAllOthers.Items.Add(this.ComboHandler.FailedKey);
			this.comboBoxAllOthers.SelectedIndex = this.ComboHandler.FailedValue;
			
			this.comboBoxSuccessFailure.Items.Add(this.ComboHandler.SuccessKey);
			this.comboBoxSuccessFailure.Items.Add(this.ComboHandler.FailedKey);
		}
		
		private void InitializeControls() {
			this.components = new System.ComponentModel.Container();
			toolTip = new System.Windows.Forms.ToolTip(this.components);

			if (this.IsDefaultTemplate) {
				this.textBoxTemplateName.Enabled = false;
				this.textBoxTemplateDescription.Enabled = false;
			}
			
			this.LoadDefaultAction();
			
		}
		
		/// <summary>
		/// Turns the template's stored default action into combo text and an index. An empty stored
		/// message is replaced by the localized default failure message.
		/// </summary>
		private void LoadDefaultAction() {
			DefaultActionHandler handler = DefaultActionHandler.GetInstance();
			string sDefault = handler.GetDefaultActionFromStatus(this.Template.DefaultAction);
			this.comboBoxAllOthers.SelectedIndex = this.ComboHandler.ValueFromString(sDefault);
						
			this.textBoxAllOthersMessage.Text = (string.IsNullOrEmpty(this.Template.DefaultActionMessage) == true ? L10n.GetString("Value.DefaultActionReturnCodeMappingFailed"): this.Template.DefaultActionMessage);			
		}
		
		/// <summary>
		/// Delete is enabled for any selection, the edit group only for exactly one row. Inside the
		/// group the single box is enabled unless range is checked and the range boxes unless
		/// single is checked, so with neither radio checked all three are editable.
		/// </summary>
		private void EnableDisableControls() {
			this.buttonDelete.Enabled	= this.ListHandler.IsOneItemSelected || this.ListHandler.IsMoreThanOneItemSelected;			
			this.groupBoxEditReturnCodeMapping.Enabled = this.ListHandler.IsOneItemSelected;
			
			// Only handle if there is one item enabled
			if (this.groupBoxEditReturnCodeMapping.Enabled == true) {
				HandleSingleSelection(!this.radioButtonRange.Checked);                       
				HandleRangeSelection(!this.radioButtonSingle.Checked);
			}
		}

		private void HandleRangeSelection(bool bEnable) {	
			textBoxRangeFrom.Enabled = bEnable;
			textBoxRangeTo.Enabled = bEnable;
		}
		
		private void HandleSingleSelection(bool bEnable) {
			textBoxSingle.Enabled = bEnable;
		}
		
		/// <summary>
		/// AddUnitializedListItem has already selected the new row. Loading the edit controls puts
		/// its generated code into the single box, and focus moves there so the user can type over
		/// it.
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e) {
			// Add to the view
			AddUnitializedListItem();			
			
			// Force into edit mode
			InitializeReturnCodeMappingEditControls();
			ListHandler.SelectedItem.EnsureVisible();
			this.ActiveControl = this.textBoxSingle;
		}

		private void buttonDelete_Click(object sender, System.EventArgs e) {
			if (this.IsDefaultReturnCodeMapping) {
				MessageBox.Show(L10n.GetString("MessageBox.CantDeleteDefaultReturnCode"), L10n.GetString("ToolBar.EditReturnCodeMappings"), MessageBoxButtons.OK);
				return;
			}
			
			if (MessageBox.Show(L10n.GetString("MessageBox.VerifyReturnCodeDelete"), L10n.GetString("ToolBar.EditReturnCodeMappings"), MessageBoxButtons.OKCancel) != DialogResult.OK) {
				return;
			}
			
			if (this.ListHandler.SelectedItemCount <= 0) return;
			
			// Removal changes only the list; the template itself is not touched until OK or
			// create-copy turns the remaining rows into mappings.
			foreach (ListViewItem item in this.listViewReturnCodeMappings.SelectedItems) {	
				this.listViewReturnCodeMappings.Items.Remove(item);
			}			
		}

		/// <summary>
		/// Writes the all-others state and message into whichever object Template currently refers
		/// to, so calling it after Template is swapped stores them on the copy.
		/// </summary>
		private void SaveDefaultAction() {
			DefaultActionHandler handler = DefaultActionHandler.GetInstance();
			
			this.Template.DefaultAction = handler.GetDefaultActionByString(this.DefaultBehaviorState);
			this.Template.DefaultActionMessage = this.DefaultBehaviorMessage;
		}
		
		/// <summary>
		/// A row is accepted only with non-empty code text and a map code of success or continue;
		/// RCHelpers.MapStateToCode decides which code the state text yields.
		/// </summary>
		private bool ValidateMapping(ReturnCodeMappingItem map) {
			if (map == null) {
				return false;
			}
			if (string.IsNullOrEmpty(map.ReturnCode)) {
				return false;
			}
			if ((map.MapToCode != (int)MapToEnum.MAP_TO_CODE_SUCCESS) && 
			    (map.MapToCode != (int)MapToEnum.MAP_TO_CODE_CONTINUE)) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Rebuilds the template's mapping list from the rows in display order. Rows without a Tag
		/// get ID -1, and because UpdateItem inserts untagged rows, a row changed with Set is also
		/// saved with -1. The first invalid row shows an error and returns before anything on the
		/// template changes, leaving the dialog open.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e) {		
			List<ReturnCodeMappingItem> itemMappingList = new List<ReturnCodeMappingItem>();
			
			// Serialize the listview into list of ReturnCodeMappingItem objects
			ReturnCodeMappingItem map;
			
			foreach (ListViewItem item in this.listViewReturnCodeMappings.Items) {
				map = ReturnCodeMappingItem.GetInstance();
				
				map.TemplateID = this.Template.ID;
				map.ID = (item.Tag == null) ? -1 : (int)item.Tag;
				map.ReturnCode = item.Text;
				map.Description = item.SubItems[1].Text;
				map.MapToCode = RCHelpers.MapStateToCode(item.SubItems[2].Text);
				
				if (!this.ValidateMapping(map)) {
					MessageBox.Show(L10n.GetString("ReturnCodeMapping.Error"), 
					                L10n.GetString("ToolBar.EditReturnCodeMappings"), 
					                MessageBoxButtons.OK);
					return;
				}
				
				itemMappingList.Add(map);
			}
			
			// Save it
			this.Template.ReturnCodeMappings = itemMappingList;
			this.Template.Name = this.textBoxTemplateName.Text;
			this.Template.Description = this.textBoxTemplateDescription.Text;
			this.Template.LastSavedDate = DateTime.Now;	
			
			this.SaveDefaultAction();
			this.SaveColumnInformation();
			
			this.CustomResult = Result.DialogHandled;
			// Setting DialogResult closes the modal dialog and makes ShowDialog return OK;
			// CustomResult tells the caller this was an in-place edit.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// If the new-template dialog is cancelled, nothing changes. Otherwise every row becomes a
		/// mapping with ID -1, and the new template takes its name, description and type from that
		/// dialog. It replaces Template before the default action is saved, so that action lands on
		/// the copy rather than the original.
		/// </summary>
		private void buttonCreateCopy_Click(object sender, System.EventArgs e) {			
			NewReturnCodeMappingTemplate form = NewReturnCodeMappingTemplate.GetInstance(this.FilterType);			
			if (form.ShowDialog() != DialogResult.OK) {
				return;
			}
			
			List<ReturnCodeMappingItem> itemMappingList = new List<ReturnCodeMappingItem>();
			
			// Serialize the listview into list of ReturnCodeMappingItem objects
			ReturnCodeMappingItem map;
			
			foreach (ListViewItem item in this.listViewReturnCodeMappings.Items) {
				map = ReturnCodeMappingItem.GetInstance();
				map.ID = -1;
				map.ReturnCode = item.Text;
				map.Description = item.SubItems[1].Text;
				map.MapToCode = RCHelpers.MapStateToCode(item.SubItems[2].Text);
				itemMappingList.Add(map);
			}
			
			ReturnCodeTemplateItem newTemplate = ReturnCodeTemplateItem.GetInstance();
			newTemplate.Name = form.TemplateName;
			newTemplate.Description = form.TemplateDescription;
			newTemplate.Type = newTemplate.Type = RCHelpers.FilterTypeToPackageType(form.TemplateType);
			newTemplate.LastSavedDate = DateTime.Now;
			newTemplate.ReturnCodeMappings = itemMappingList;
			
			this.Template = newTemplate;			
			
			this.SaveDefaultAction();
			this.SaveColumnInformation();
			
			this.CustomResult = Result.SaveAs;
			this.DialogResult = DialogResult.OK;
			
		}
		
		/// <summary>
		/// Reads the parsed properties only to see whether ParseValue throws; any exception means
		/// invalid, and the values read are discarded. In range mode both ends must parse.
		/// </summary>
		private bool TestReturnCodeSelection() {
			bool bRetVal;
			if (this.IsEditMapSingleSelection) {
				try {
					int iTest = this.SingleSelection;	
					bRetVal = true;
				}
				catch {
					bRetVal = false; 
				}
			}
			else {
				try {
					int iTest = this.RangeSelectionFrom;
					iTest = this.RangeSelectionTo;
					bRetVal = true;
				}
				catch {
					bRetVal = false;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Set commits the edit: a parse check, an item built from the raw code, a collision check
		/// against the other rows, then replacement of the selected row. Integrate must run before
		/// CollisionCheck, which reads the item's single or range values. The edit fields are
		/// cleared only on success, so after an error the user keeps the typed values.
		/// </summary>
		private void buttonSet_Click(object sender, System.EventArgs e) {	
			InternalReturnCodeMappingItem item = InternalReturnCodeMappingItem.GetInstance();
			
			if (!this.TestReturnCodeSelection()) {
				MessageBox.Show(L10n.GetString("MessageBox.InvalidReturnCodesEntered"), L10n.GetString("ToolBar.EditReturnCodeMappings"), MessageBoxButtons.OK);
				return;
			}
			
			item.RawReturnCodeString = this.RawCode;
			item.Integrate();
			
			this.ModifyingIndex = this.SelectedIndex;
			if (this.CollisionCheck(item)) {
				MessageBox.Show(L10n.GetString("MessageBox.OverlappingReturnCodesEntered"), L10n.GetString("ToolBar.EditReturnCodeMappings"), MessageBoxButtons.OK);
				return;
			}
			
			item.Description = this.Message;
			item.IsSuccessState = this.IsSuccessState;
			
			// With no row selected, SelectedIndex is -1 and UpdateItem returns without changing
			// the list.
			this.UpdateItem(item, this.SelectedIndex);	
			this.EnableDisableControls();
			this.ClearEditFields();
		}
		
		/// <summary>
		/// Builds a fresh row from the item and swaps it in at the same index by removing and then
		/// inserting, which keeps the list order; the new row carries no Tag.
		/// </summary>
		private void UpdateItem(InternalReturnCodeMappingItem item, int iIndex) {
			if (item == null || (iIndex < 0 || iIndex > this.listViewReturnCodeMappings.Items.Count)) {
				return;
			}
			
			ListViewItem listViewItem = new ListViewItem();
			
			if (item.IsSingleSelection) {
				listViewItem.Text = item.SingleValue.ToString();
			}
			else {
				listViewItem.Text = RCHelpers.FormatRangeField(item);
			}
			
			listViewItem.SubItems.Add(item.Description);
						
			string sIsSuccessState = (item.IsSuccessState == true ? SharedResources.SuccessString : SharedResources.FailedString);
			listViewItem.SubItems.Add(sIsSuccessState);
						
			this.listViewReturnCodeMappings.Items.RemoveAt(iIndex);
			this.listViewReturnCodeMappings.Items.Insert(iIndex, listViewItem);
		}
		
		/// <summary>
		/// Returns false when ParseValue throws for the value's text, true otherwise.
		/// </summary>
		private bool CanAddNextHighestValue(int iValue) {
			try {
				// Perform bounds checking
				RCHelpers.ParseValue(iValue.ToString());
				
				// No problem
				return true;
			}
			catch (Exception) {
				// Out of bounds
				return false;
			}
		}
		
		/// <summary>
		/// The row's code comes from NextHighestValue, its message is the localized empty text and
		/// its state is the opposite of the all-others state. Clearing the other selections before
		/// selecting it leaves exactly one row selected, which EnableDisableControls needs to
		/// enable the edit group.
		/// </summary>
		private void AddUnitializedListItem() {			
			ListViewItem item = new ListViewItem();
			
			item.Text = this.NextHighestValue.ToString();
			item.SubItems.Add(L10n.GetString("Value.EmptyMessage"));
			item.SubItems.Add(this.DefaultBehaviorStateOpposite);

			this.listViewReturnCodeMappings.Items.Add(item);
			
			ListHandler.ClearAllSelections();
			item.Selected = true;
			
			EnableDisableControls();
		}
		
		/// <summary>
		/// Each mapping becomes a row with its code text, its message and Success or Failed, where
		/// only the success map code shows as Success. The ID goes into Tag for buttonOK_Click. An
		/// exception stops the loading and keeps the rows already added.
		/// </summary>
		private void InitializeReturnCodes() {
			try {
				ListViewItem listViewItem;	
				string sResult;
				
				foreach (ReturnCodeMappingItem item in this.Template.ReturnCodeMappings) {
					listViewItem = new ListViewItem();
					sResult = item.MapToCode == (int)MapToEnum.MAP_TO_CODE_SUCCESS ? SharedResources.SuccessString : SharedResources.FailedString;		
					
					listViewItem.Text = item.ReturnCode;
					listViewItem.SubItems.Add(item.Description);
					listViewItem.SubItems.Add(sResult);
					listViewItem.Tag = item.ID;

					this.listViewReturnCodeMappings.Items.Add(listViewItem);
				}
			}
			catch {
				// Do nothing
			}
		}
		
		/// <summary>
		/// Records each column's header text and current width and stores them under
		/// ApplicationName. Both closing paths call it; cancelling does not.
		/// </summary>
		private void SaveColumnInformation() {
			this.ColumnPersist.Clear();
			ColumnInfo info;
			
			foreach (ColumnHeader header in this.listViewReturnCodeMappings.Columns) {
				info = ColumnInfo.GetInstance();
				info.Name = header.Text;
				info.Width = header.Width;
				this.ColumnPersist.AddColumn(info);
			}
			
			this.ColumnPersist.Persist(ApplicationName);
		}
		
		/// <summary>
		/// Image 0 is the up arrow and image 1 the down arrow, which listViewColumnClick uses for
		/// ascending and descending; red pixels are drawn transparent. Every header starts at index
		/// -1, showing no arrow.
		/// </summary>
		private void LoadColumnImages() {
			string sImagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "SoftwareDistribution") + System.IO.Path.DirectorySeparatorChar;
			ImageList imageList = new ImageList(this.components);
			System.Drawing.Bitmap upArrow = new System.Drawing.Bitmap(sImagePath + "up_arrow.bmp");
			System.Drawing.Bitmap downArrow = new System.Drawing.Bitmap(sImagePath + "down_arrow.bmp");
			imageList.Images.Add(upArrow);
			imageList.Images.Add(downArrow);

			imageList.TransparentColor = System.Drawing.Color.Red;
			imageList.ImageSize = new System.Drawing.Size(8, 8);
			// Creating the handle copies the bitmaps into the image list, so they can be released
			IntPtr imageListHandle = imageList.Handle;
			upArrow.Dispose();
			downArrow.Dispose();
	
			this.listViewReturnCodeMappings.SmallImageList = imageList;	
			
			foreach (ColumnHeader header in this.listViewReturnCodeMappings.Columns) {
				header.ImageIndex = -1;
			}
		}
		
		/// <summary>
		/// Each column is first seeded with an even share of the list width, e.g. 400 pixels over 3
		/// columns gives 400 / 3 - 1 = 132, and Load may then replace it with a stored value. Only
		/// values above zero from GetValue are applied; anything else leaves the header's current
		/// width.
		/// </summary>
		private void LoadColumnInformation() {
			this.ColumnPersist.Clear();
			ColumnInfo info;
			
			foreach (ColumnHeader header in this.listViewReturnCodeMappings.Columns) {
				info = ColumnInfo.GetInstance();
				info.Name = header.Text;
				info.Width = this.listViewReturnCodeMappings.Width / this.listViewReturnCodeMappings.Columns.Count  - 1;
				this.ColumnPersist.AddColumn(info);
			}
			
			this.ColumnPersist.Load(ApplicationName);
			
			int iValue;
			
			foreach (ColumnHeader header in this.listViewReturnCodeMappings.Columns) {
				iValue = this.ColumnPersist.GetValue(header.Text);
				if (iValue > 0) {
					header.Width = iValue;
				}
			}		
		}

		private void listViewReturnCodeMappings_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {			
			this.EnableDisableControls();
		}
		
		private void ClearEditFields() {
			this.ClearSingleEditField();
			this.ClearRangeEditFields();
		}
		
		private void ClearSingleEditField() {
			this.textBoxSingle.Text = "";
		}
		
		private void ClearRangeEditFields() {
			this.textBoxRangeFrom.Text = "";
			this.textBoxRangeTo.Text = "";
		}

		/// <summary>
		/// Loads the single selected row into the edit fields and records its index in
		/// ModifyingIndex; with no selection or several rows it returns and leaves the fields
		/// alone. The fields are cleared first so values from the previous row do not remain.
		/// Checking a radio raises its CheckedChanged handler, which clears the other mode's
		/// fields, so each value is written after its radio is checked.
		/// </summary>
		private void InitializeReturnCodeMappingEditControls() {					
			// Only support on select
			if (this.ListHandler.SelectedItemCount < 1 || this.ListHandler.IsMoreThanOneItemSelected) {
				return;
			}
			
			this.ModifyingIndex = this.ListHandler.SelectedItemIndex;
			// Force SelectedItem to read the row again, as its content or position may have changed
			this.CurrentIndex = -1;
			
			// ClearFieldsBeforeLoadingNew
			this.ClearEditFields();
			
			if (this.SelectedItem.IsSingleSelection) {
				this.radioButtonSingle.Enabled = true;
				this.radioButtonSingle.Checked = true;
				this.textBoxSingle.Text = this.SelectedItem.SingleValue.ToString();
				
				// Gray out the other controls in another if they're not already
				this.textBoxRangeFrom.Enabled = false;
				this.textBoxRangeTo.Enabled = false;
			}
			else if (this.SelectedItem.IsRangeSelection()) {
				this.radioButtonRange.Enabled = true;
                this.radioButtonRange.Checked = true;
                this.textBoxRangeFrom.Text = this.SelectedItem.RangeFrom.ToString();
                this.textBoxRangeTo.Text = this.SelectedItem.RangeTo.ToString();
				
				this.textBoxSingle.Enabled = false;	
			}
			
			// Message and state are loaded in both modes, and also for a row that is neither
			// single nor range.
			this.textBoxMessage.Text = this.SelectedItem.Description;
			this.comboBoxSuccessFailure.SelectedItem = this.SelectedItem.IsSuccessState == true ? SharedResources.SuccessString : SharedResources.FailedString;
		}

		private void listViewReturnCodeMappings_SelectedIndexChanged(object sender, System.EventArgs e) {
			this.InitializeReturnCodeMappingEditControls();
		}

		/// <summary>
		/// Runs whenever Checked changes in either direction. Only for the radio that became
		/// checked is the mode flag written to the cached SelectedItem and the other mode's fields
		/// cleared.
		/// </summary>
		private void radioButtonSingle_CheckedChanged(object sender, System.EventArgs e) {
			this.EnableDisableControls();
						
			if (this.radioButtonSingle.Checked) {
				this.SelectedItem.IsSingleSelection = true;
				this.ClearRangeEditFields();
			}
		}

		private void radioButtonRange_CheckedChanged(object sender, System.EventArgs e) {	
			this.EnableDisableControls();
			
			if (this.radioButtonRange.Checked) {
				this.SelectedItem.IsSingleSelection = false;
				this.ClearSingleEditField();
			}
		}
		
		/// <summary>
		/// Reports an overlap when any other row equals iCode or holds a range containing it, e.g.
		/// setting 15 while another row covers 10 to 20. Every call parses each row's text again
		/// through Integrate.
		/// </summary>
		private bool SingleCollisionCheck(int iCode) {
			InternalReturnCodeMappingItem item;
			
			foreach (ListViewItem listItem in this.listViewReturnCodeMappings.Items) {
				if (listItem.Index != this.ModifyingIndex) {
					item = InternalReturnCodeMappingItem.GetInstance();
					item.RawReturnCodeString = listItem.Text;
					item.Integrate();
					
					if (item.IsSingleCollision(iCode)) {
						return true;
					}
					else if (item.IsSingleInRangeCollision(iCode)) {
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Same scan for a range: an overlap is another range that intersects iFrom..iTo, or a
		/// single value lying inside it.
		/// </summary>
		private bool RangeCollisionCheck(int iFrom, int iTo) {
			InternalReturnCodeMappingItem item;
			
			foreach (ListViewItem listItem in this.listViewReturnCodeMappings.Items) {
				if (listItem.Index != this.ModifyingIndex) {
					item = InternalReturnCodeMappingItem.GetInstance();
					item.RawReturnCodeString = listItem.Text;
					item.Integrate();
					
					if (item.IsRangeCollision(iFrom, iTo)) {
						return true;
					}
					else if (item.IsRangeOverlappingSingle(iFrom, iTo)) {
						return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// A null item counts as no collision. A range whose two ends are equal is reported as a
		/// collision before any row is compared, so 7 to 7 always shows the overlap message.
		/// </summary>
		private bool CollisionCheck(InternalReturnCodeMappingItem item) {
			if (item == null) {
				return false;
			}
			
			if (item.IsSingleSelection) {
				return this.SingleCollisionCheck(item.SingleValue);
			}
			else {			
                if (item.RangeFrom == item.RangeTo) {
                    return true;
                }
                else {
                    return this.RangeCollisionCheck(item.RangeFrom, item.RangeTo);
                }
			}
		}
		
		// When the mouse is over the control displays the tooltip
		private void buttonAdd_MouseHover(object sender, System.EventArgs e) {
			toolTip.SetToolTip(this.buttonAdd, L10n.GetString("Hover.AddMappingButtonTooltip"));
		}
		
	    private void buttonDelete_MouseHover(object sender, System.EventArgs e)	{
			toolTip.SetToolTip(this.buttonDelete, L10n.GetString("Hover.DeleteMappingButtonTooltip"));
		}
	    
		private void buttonSet_MouseHover(object sender, System.EventArgs e)	{
			toolTip.SetToolTip(this.buttonSet, L10n.GetString("Hover.SetMappingButtonTooltip"));
		}
	    private void buttonCreateCopy_MouseHover(object sender, System.EventArgs e)	{
			toolTip.SetToolTip(this.buttonCreateCopy, L10n.GetString("Hover.CreaateTemplateCopyButtonTooltip"));
		}
	    private void buttonOK_MouseHover(object sender, System.EventArgs e)	{
			toolTip.SetToolTip(this.buttonOK, L10n.GetString("Hover.SaveButtonTooltip"));
		}
		
	    private void buttonCancel_MouseHover(object sender, System.EventArgs e)	{
			toolTip.SetToolTip(this.buttonCancel, L10n.GetString("Hover.CancelButtonTooltip"));		
		}		
		
		/// <summary>
		/// The Delete key routes to the delete button handler, which ignores its arguments, so the
		/// key gets the same confirmation prompt.
		/// </summary>
		private void listViewReturnCodeMappings_KeyDown(object sender, KeyEventArgs e) {
			Keys key = e.KeyCode;
			if (key == Keys.Delete) {
				this.buttonDelete_Click(null, null);
			}
		}
		
		/// <summary>
		/// Index of the column whose header shows the sort arrow, -1 before the first sort.
		/// </summary>
		private int _lastSortedCol = -1;		
		/// <summary>
		/// Each column's Tag holds its last direction, 1 for ascending and -1 for descending; the
		/// first click, with no Tag, sorts ascending and each later click flips it. Assigning
		/// ListViewItemSorter sorts the rows at once, and the last argument is true only for column
		/// 0, the code column. Only the previous column's arrow is cleared; its Tag is kept, so
		/// going back to it continues from its last direction.
		/// </summary>
		private void listViewColumnClick(object sender, ColumnClickEventArgs e) {
			bool bAscending;
			ColumnHeader selectedColumn = listViewReturnCodeMappings.Columns[e.Column];
			
			if (selectedColumn.Tag == null || Convert.ToInt32(selectedColumn.Tag) == -1) {
				selectedColumn.Tag = 1;
				selectedColumn.ImageIndex = 0;
				bAscending = true;
			}
			else {
				selectedColumn.Tag = -1;
				selectedColumn.ImageIndex = 1;
				bAscending = false;
			}
			
			// need to remain integer based
			listViewReturnCodeMappings.ListViewItemSorter = new RetrnCodeListViewItemCompare(e.Column,bAscending, e.Column == 0 ? true : false);
					
			// clear the columns we're not soring on
			if (_lastSortedCol >= 0 && _lastSortedCol != e.Column) {
				selectedColumn = listViewReturnCodeMappings.Columns[_lastSortedCol];
				selectedColumn.ImageIndex = -1;
			}
			_lastSortedCol = e.Column;
		}

		/// <summary>
		/// Disposes the designer container only when disposing from code, then lets the base form
		/// release the rest.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && ( this.components != null ) ) {
				this.components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the controls, applies their text and layout from the form's resources, and wires
		/// every event handler used above. Cancel closes with DialogResult.Cancel, and nothing is
		/// saved on that path.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PackageReturnCodeMapping));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonCreateCopy = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBoxEditReturnCodeMapping = new System.Windows.Forms.GroupBox();
			this.buttonSet = new System.Windows.Forms.Button();
			this.labelSuccessFailure = new System.Windows.Forms.Label();
			this.comboBoxSuccessFailure = new System.Windows.Forms.ComboBox();
			this.textBoxMessage = new System.Windows.Forms.TextBox();
			this.labelMessage = new System.Windows.Forms.Label();
			this.labelTo = new System.Windows.Forms.Label();
			this.textBoxRangeTo = new System.Windows.Forms.TextBox();
			this.textBoxRangeFrom = new System.Windows.Forms.TextBox();
			this.textBoxSingle = new System.Windows.Forms.TextBox();
			this.radioButtonRange = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.labelTemplateName = new System.Windows.Forms.Label();
			this.listViewReturnCodeMappings = new System.Windows.Forms.ListView();
			this.columnHeaderErrorCode = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeaderDescription = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.columnHeaderType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
			this.textBoxTemplateName = new System.Windows.Forms.TextBox();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.labelTemplateDescription = new System.Windows.Forms.Label();
			this.textBoxTemplateDescription = new System.Windows.Forms.TextBox();
			this.comboBoxAllOthers = new System.Windows.Forms.ComboBox();
			this.labelAllOthers = new System.Windows.Forms.Label();
			this.textBoxAllOthersMessage = new System.Windows.Forms.TextBox();
			this.labelAllOthersMessage = new System.Windows.Forms.Label();
			this.groupBoxTemplateInformation = new System.Windows.Forms.GroupBox();
			this.groupBoxDefaultBehavior = new System.Windows.Forms.GroupBox();
			this.groupBoxReturnCodeMappings = new System.Windows.Forms.GroupBox();
			this.groupBoxEditReturnCodeMapping.SuspendLayout();
			this.groupBoxTemplateInformation.SuspendLayout();
			this.groupBoxDefaultBehavior.SuspendLayout();
			this.groupBoxReturnCodeMappings.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.MouseHover += new System.EventHandler(this.buttonCancel_MouseHover);
			// 
			// buttonCreateCopy
			// 
			resources.ApplyResources(this.buttonCreateCopy, "buttonCreateCopy");
			this.buttonCreateCopy.Name = "buttonCreateCopy";
			this.buttonCreateCopy.UseVisualStyleBackColor = true;
			this.buttonCreateCopy.Click += new System.EventHandler(this.buttonCreateCopy_Click);
			this.buttonCreateCopy.MouseHover += new System.EventHandler(this.buttonCreateCopy_MouseHover);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			this.buttonOK.MouseHover += new System.EventHandler(this.buttonOK_MouseHover);
			// 
			// groupBoxEditReturnCodeMapping
			// 
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.buttonSet);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.labelSuccessFailure);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.comboBoxSuccessFailure);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.textBoxMessage);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.labelMessage);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.labelTo);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.textBoxRangeTo);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.textBoxRangeFrom);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.textBoxSingle);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.radioButtonRange);
			this.groupBoxEditReturnCodeMapping.Controls.Add(this.radioButtonSingle);
			resources.ApplyResources(this.groupBoxEditReturnCodeMapping, "groupBoxEditReturnCodeMapping");
			this.groupBoxEditReturnCodeMapping.Name = "groupBoxEditReturnCodeMapping";
			this.groupBoxEditReturnCodeMapping.TabStop = false;
			// 
			// buttonSet
			// 
			resources.ApplyResources(this.buttonSet, "buttonSet");
			this.buttonSet.Name = "buttonSet";
			this.buttonSet.UseVisualStyleBackColor = true;
			this.buttonSet.Click += new System.EventHandler(this.buttonSet_Click);
			this.buttonSet.MouseHover += new System.EventHandler(this.buttonSet_MouseHover);
			// 
			// labelSuccessFailure
			// 
			resources.ApplyResources(this.labelSuccessFailure, "labelSuccessFailure");
			this.labelSuccessFailure.Name = "labelSuccessFailure";
			// 
			// comboBoxSuccessFailure
			// 
			this.comboBoxSuccessFailure.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxSuccessFailure, "comboBoxSuccessFailure");
			this.comboBoxSuccessFailure.Name = "comboBoxSuccessFailure";
			// 
			// textBoxMessage
			// 
			resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
			this.textBoxMessage.Name = "textBoxMessage";
			// 
			// labelMessage
			// 
			resources.ApplyResources(this.labelMessage, "labelMessage");
			this.labelMessage.Name = "labelMessage";
			// 
			// labelTo
			// 
			resources.ApplyResources(this.labelTo, "labelTo");
			this.labelTo.Name = "labelTo";
			// 
			// textBoxRangeTo
			// 
			resources.ApplyResources(this.textBoxRangeTo, "textBoxRangeTo");
			this.textBoxRangeTo.Name = "textBoxRangeTo";
			// 
			// textBoxRangeFrom
			// 
			resources.ApplyResources(this.textBoxRangeFrom, "textBoxRangeFrom");
			this.textBoxRangeFrom.Name = "textBoxRangeFrom";
			// 
			// textBoxSingle
			// 
			resources.ApplyResources(this.textBoxSingle, "textBoxSingle");
			this.textBoxSingle.Name = "textBoxSingle";
			// 
			// radioButtonRange
			// 
			resources.ApplyResources(this.radioButtonRange, "radioButtonRange");
			this.radioButtonRange.Name = "radioButtonRange";
			this.radioButtonRange.TabStop = true;
			this.radioButtonRange.UseVisualStyleBackColor = true;
			this.radioButtonRange.CheckedChanged += new System.EventHandler(this.radioButtonRange_CheckedChanged);
			// 
			// radioButtonSingle
			// 
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.TabStop = true;
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.radioButtonSingle_CheckedChanged);
			// 
			// labelTemplateName
			// 
			resources.ApplyResources(this.labelTemplateName, "labelTemplateName");
			this.labelTemplateName.Name = "labelTemplateName";
			// 
			// listViewReturnCodeMappings
			// 
			this.listViewReturnCodeMappings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.columnHeaderErrorCode,
									this.columnHeaderDescription,
									this.columnHeaderType});
			this.listViewReturnCodeMappings.FullRowSelect = true;
			this.listViewReturnCodeMappings.HideSelection = false;
			resources.ApplyResources(this.listViewReturnCodeMappings, "listViewReturnCodeMappings");
			this.listViewReturnCodeMappings.Name = "listViewReturnCodeMappings";
			this.listViewReturnCodeMappings.ShowItemToolTips = true;
			this.listViewReturnCodeMappings.UseCompatibleStateImageBehavior = false;
			this.listViewReturnCodeMappings.View = System.Windows.Forms.View.Details;
			this.listViewReturnCodeMappings.SelectedIndexChanged += new System.EventHandler(this.listViewReturnCodeMappings_SelectedIndexChanged);
			this.listViewReturnCodeMappings.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewReturnCodeMappings_MouseUp);
			this.listViewReturnCodeMappings.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewColumnClick);
			this.listViewReturnCodeMappings.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewReturnCodeMappings_KeyDown);
			// 
			// columnHeaderErrorCode
			// 
			resources.ApplyResources(this.columnHeaderErrorCode, "columnHeaderErrorCode");
			// 
			// columnHeaderDescription
			// 
			resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
			// 
			// columnHeaderType
			// 
			resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
			// 
			// textBoxTemplateName
			// 
			resources.ApplyResources(this.textBoxTemplateName, "textBoxTemplateName");
			this.textBoxTemplateName.Name = "textBoxTemplateName";
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.UseVisualStyleBackColor = true;
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			this.buttonAdd.MouseHover += new System.EventHandler(this.buttonAdd_MouseHover);
			// 
			// buttonDelete
			// 
			resources.ApplyResources(this.buttonDelete, "buttonDelete");
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			this.buttonDelete.MouseHover += new System.EventHandler(this.buttonDelete_MouseHover);
			// 
			// labelTemplateDescription
			// 
			resources.ApplyResources(this.labelTemplateDescription, "labelTemplateDescription");
			this.labelTemplateDescription.Name = "labelTemplateDescription";
			// 
			// textBoxTemplateDescription
			// 
			resources.ApplyResources(this.textBoxTemplateDescription, "textBoxTemplateDescription");
			this.textBoxTemplateDescription.Name = "textBoxTemplateDescription";
			// 
			// comboBoxAllOthers
			// 
			this.comboBoxAllOthers.FormattingEnabled = true;
			resources.ApplyResources(this.comboBoxAllOthers, "comboBoxAllOthers");
			this.comboBoxAllOthers.Name = "comboBoxAllOthers";
			// 
			// labelAllOthers
			// 
			resources.ApplyResources(this.labelAllOthers, "labelAllOthers");
			this.labelAllOthers.Name = "labelAllOthers";
			// 
			// textBoxAllOthersMessage
			// 
			resources.ApplyResources(this.textBoxAllOthersMessage, "textBoxAllOthersMessage");
			this.textBoxAllOthersMessage.Name = "textBoxAllOthersMessage";
			// 
			// labelAllOthersMessage
			// 
			resources.ApplyResources(this.labelAllOthersMessage, "labelAllOthersMessage");
			this.labelAllOthersMessage.Name = "labelAllOthersMessage";
			// 
			// groupBoxTemplateInformation
			// 
			this.groupBoxTemplateInformation.Controls.Add(this.textBoxTemplateDescription);
			this.groupBoxTemplateInformation.Controls.Add(this.labelTemplateDescription);
			this.groupBoxTemplateInformation.Controls.Add(this.textBoxTemplateName);
			this.groupBoxTemplateInformation.Controls.Add(this.labelTemplateName);
			this.groupBoxTemplateInformation.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			resources.ApplyResources(this.groupBoxTemplateInformation, "groupBoxTemplateInformation");
			this.groupBoxTemplateInformation.Name = "groupBoxTemplateInformation";
			this.groupBoxTemplateInformation.TabStop = false;
			// 
			// groupBoxDefaultBehavior
			// 
			this.groupBoxDefaultBehavior.Controls.Add(this.labelAllOthers);
			this.groupBoxDefaultBehavior.Controls.Add(this.labelAllOthersMessage);
			this.groupBoxDefaultBehavior.Controls.Add(this.comboBoxAllOthers);
			this.groupBoxDefaultBehavior.Controls.Add(this.textBoxAllOthersMessage);
			resources.ApplyResources(this.groupBoxDefaultBehavior, "groupBoxDefaultBehavior");
			this.groupBoxDefaultBehavior.Name = "groupBoxDefaultBehavior";
			this.groupBoxDefaultBehavior.TabStop = false;
			// 
			// groupBoxReturnCodeMappings
			// 
			this.groupBoxReturnCodeMappings.Controls.Add(this.listViewReturnCodeMappings);
			this.groupBoxReturnCodeMappings.Controls.Add(this.buttonDelete);
			this.groupBoxReturnCodeMappings.Controls.Add(this.buttonAdd);
			resources.ApplyResources(this.groupBoxReturnCodeMappings, "groupBoxReturnCodeMappings");
			this.groupBoxReturnCodeMappings.Name = "groupBoxReturnCodeMappings";
			this.groupBoxReturnCodeMappings.TabStop = false;
			// 
			// PackageReturnCodeMapping
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBoxReturnCodeMappings);
			this.Controls.Add(this.groupBoxDefaultBehavior);
			this.Controls.Add(this.groupBoxEditReturnCodeMapping);
			this.Controls.Add(this.groupBoxTemplateInformation);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCreateCopy);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PackageReturnCodeMapping";
			this.ShowIcon = false;
			this.groupBoxEditReturnCodeMapping.ResumeLayout(false);
			this.groupBoxEditReturnCodeMapping.PerformLayout();
			this.groupBoxTemplateInformation.ResumeLayout(false);
			this.groupBoxTemplateInformation.PerformLayout();
			this.groupBoxDefaultBehavior.ResumeLayout(false);
			this.groupBoxDefaultBehavior.PerformLayout();
			this.groupBoxReturnCodeMappings.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Row index that _selectedItem was last read from; SelectedItem compares it with the
		/// current selection to decide whether to read the row again.
		/// </summary>
		private int _currentIndex;
		/// <summary>
		/// One item reused for every selected row and overwritten on each read; see SelectedItem.
		/// </summary>
		private InternalReturnCodeMappingItem _selectedItem;
		/// <summary>
		/// Created on first use by ColumnPersist, and kept for the life of the dialog.
		/// </summary>
		private ColumnPersistence _columnPersist;
		private ComboBoxHandler _comboHandler;
		/// <summary>
		/// Created on first use by ListHandler, wrapping the mappings list view.
		/// </summary>
		private ListViewHandler _listView;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonCreateCopy;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBoxEditReturnCodeMapping;
		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.RadioButton radioButtonRange;
		private System.Windows.Forms.Label labelTo;
		private System.Windows.Forms.TextBox textBoxRangeTo;
		private System.Windows.Forms.TextBox textBoxRangeFrom;
		private System.Windows.Forms.TextBox textBoxSingle;
		private System.Windows.Forms.Label labelSuccessFailure;
		private System.Windows.Forms.ComboBox comboBoxSuccessFailure;
		private System.Windows.Forms.TextBox textBoxMessage;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button buttonSet;
		private System.Windows.Forms.Label labelTemplateName;
		private System.Windows.Forms.ListView listViewReturnCodeMappings;
		private System.Windows.Forms.ColumnHeader columnHeaderErrorCode;
		private System.Windows.Forms.ColumnHeader columnHeaderDescription;
		private System.Windows.Forms.ColumnHeader columnHeaderType;
		private System.Windows.Forms.TextBox textBoxTemplateName;
		private System.Windows.Forms.Button buttonAdd;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Label labelTemplateDescription;
		private System.Windows.Forms.TextBox textBoxTemplateDescription;
		private System.Windows.Forms.ComboBox comboBoxAllOthers;
		private System.Windows.Forms.Label labelAllOthers;
		private System.Windows.Forms.TextBox textBoxAllOthersMessage;
		private System.Windows.Forms.Label labelAllOthersMessage;
		private System.Windows.Forms.GroupBox groupBoxTemplateInformation;
		private System.Windows.Forms.GroupBox groupBoxDefaultBehavior;
		private System.Windows.Forms.GroupBox groupBoxReturnCodeMappings;
		/// <summary>
		/// Created in InitializeControls inside the components container, which Dispose
		/// releases.
		/// </summary>
		private ToolTip toolTip;
	}
}
