/*
 * Dialog code that adds files in one of two ways: the user picks known files that match a typed
 * prefix, or types a new file's name, version and size. The radio buttons set _fileAddMode, and
 * ToggleMode shows the matching panel. SetSaveButtonEnabling checks whether OK should be enabled
 * again after every mode switch, selection change or text edit. Searches go through the delegate's
 * GetFilesStartingWithString and leave out files already in the parent list view. SaveAndClose
 * validates the define-mode input and closes with DialogResult true, and GetFiles reads
 * _fileAddMode to decide which inputs become the returned slices.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Collections;
using System.Collections.Generic;

using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using com.CyviVia.ManagementSuite.SLM.Console.View.ValidationRules;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class Add_File {
	    
		public SLM_form parentForm { get; set; }
		
		/// <summary>
		/// This is the minimum trimmed length of the search text that enables Find and lets
		/// FindFiles query; whitespace-only text counts as empty.
		/// </summary>
		private const int THRESHOLD_LENGTH_FINDBUTTONENABLING = 1;
		
		/// <summary>
		/// These are compared with the upper-cased file name, so "setup.exe" and "Setup.Exe" both
		/// pass.
		/// </summary>
		private const string EXTENSION_UPPER_EXE = ".EXE";
		private const string EXTENSION_UPPER_APP = ".APP";
		
		/// <summary>
		/// SaveAndClose rejects a version that is exactly x, in either case.
		/// </summary>
		private const string LOWER_X = "x";
		private const string UPPER_X = "X";

		/// <summary>
		/// Set to true once a selection exists in known-files mode, and reset to false whenever a
		/// new, non-empty result set is loaded.
		/// </summary>
		private bool _filenameSelectionChangeHandled = false;
        private FileAddMode _fileAddMode = FileAddMode.SelectFromKnownFiles;
		private ProductDetailsViewDelegate _pdvd;
        /// <summary>
        /// The Items of the parent list view; search results leave out any file equivalent to an
        /// entry here, so files already listed are not offered again.
        /// </summary>
        private IList _parentFileSliceList;
		public enum FileAddMode {
			SelectFromKnownFiles, 
			DefineNewFile
		}
		
		// CONSTRUCTORS
		
		public Add_File(ProductDetailsViewDelegate inPDVD,
                                 ListView inListView) {
			this._pdvd = inPDVD;
			this._parentFileSliceList = inListView.Items;
		        	
			this.InitializeComponent();
			
			// These bindings give the Save and Close commands, which the OK and Cancel buttons
			// use, their handlers.
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, 
				(sender, args) => Close()));

			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save,
				(sender, args) => SaveAndClose()));

			this.PreviewKeyDown += new KeyEventHandler(MyPreviewKeyDown);

			txtName.ToolTip		= Properties.Resources.ValueIsRequired;
			txtSize.ToolTip		= Properties.Resources.ValueIsRequired;
			txtVersion.ToolTip	= Properties.Resources.ValueIsRequired;

			// The dialog opens in known-files mode with nothing selected, so OK starts disabled.
			this.SetSaveButtonEnabling();

			this.FileFind_TextBox.Focus();
		}

        /// <summary>
        /// Escape closes the dialog without setting DialogResult.
        /// </summary>
        private void MyPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

		private void SaveAndClose()
		{
			// Only define mode is validated. The checks run in the order name, version, size; the
			// first failure shows a message, selects its field and returns without closing.
			if(FileAddMode.DefineNewFile == _fileAddMode)
			{
				// The name is not trimmed here, so "tool.exe " with a trailing space fails, while
				// "tool.app" passes.
				string fileNameUpper = txtName.Text.ToUpper();
				if (false == fileNameUpper.EndsWith(EXTENSION_UPPER_EXE) &&
					false == fileNameUpper.EndsWith(EXTENSION_UPPER_APP))
				{
					Message_Alert.Show(Properties.Resources.FileNameMustBeAnExecutable); 
					txtName.SelectAll();
					txtName.Focus();
					return;
			    }
			
				// Only an exact single x is rejected; "1.x" or " x" pass.
				if(txtVersion.Text.CompareTo(LOWER_X) == 0 ||
				   txtVersion.Text.CompareTo(UPPER_X) == 0)
				{
					Message_Alert.Show(Properties.Resources.FileVersionMustNotBeX);
					txtVersion.SelectAll();
					txtVersion.Focus();
					return;
				}

				int size = 0;
				// Parsing the same trimmed text here means GetFiles can later call int.Parse on
				// it.
				if(false == int.TryParse(txtSize.Text.Trim(), out size))
				{
					Message_Alert.Show(Properties.Resources.MustBeInteger);
					txtSize.SelectAll();
					txtSize.Focus();
					return;
				}
                // Sizes of 1 or less are rejected, so 2 is the smallest size accepted.
                if (1 >= size)
                {
                    Message_Alert.Show(Properties.Resources.FileSizeMustBeGreaterThanOne);
                    txtSize.SelectAll();
                    txtSize.Focus();
                    return;
                }
			}

			// The opener of the dialog sees this true as the result of ShowDialog.
			this.DialogResult = true;
			this.Close();
		}

        private void DefineNewFileRadio_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this._fileAddMode = FileAddMode.DefineNewFile;
			this.ToggleMode(this._fileAddMode);
		}

        private void SelectFromKnownFilesRadio_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this._fileAddMode = FileAddMode.SelectFromKnownFiles;
			this.ToggleMode(this._fileAddMode);
		}

		/// <summary>
		/// On key down, Text does not include the pressed key yet, so the length is predicted: Back
		/// or Delete subtracts one and any other key adds one.
		/// </summary>
		private void FileFindTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			String searchText = this.FileFind_TextBox.Text.ToString();
			if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
			{

				this.FindFiles();
			}
			else
			{
				int currentTextLength = searchText.Trim().Length;
				int predictedTextLength = currentTextLength;
				
				if (e.Key == System.Windows.Input.Key.Delete || e.Key == System.Windows.Input.Key.Back)
				{
					predictedTextLength--;
				}
				else
				{
					predictedTextLength++;
				}
				this.FileFind_Button.IsEnabled = (predictedTextLength >= THRESHOLD_LENGTH_FINDBUTTONENABLING) ? true : false;
			}
		}

        /// <summary>
        /// On key up, Text already includes the key, so the current trimmed length decides whether
        /// Find is enabled; Return runs the search at once.
        /// </summary>
        private void FileFindTextBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {            
            String searchText = this.FileFind_TextBox.Text.ToString();

            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {

                this.FindFiles();
            }
            else
            {
                int currentTextLength = searchText.Trim().Length;
                this.FileFind_Button.IsEnabled = (currentTextLength >= THRESHOLD_LENGTH_FINDBUTTONENABLING) ? true : false;
            }
        }

		private void FilenameSelection_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			this.SetSaveButtonEnabling();
		}

		private void FileFindButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.FindFiles();
		}
		
		/// <summary>
		/// Text shorter than the threshold clears the list without querying; otherwise the prefix
		/// results, minus files already listed, fill the list and the count label.
		/// </summary>
		private void FindFiles()
		{
			String searchText = this.FileFind_TextBox.Text;
			
			int matchCount = 0;
			if (searchText.Trim().Length < THRESHOLD_LENGTH_FINDBUTTONENABLING) 
			{
                this.filenameMatches.ItemsSource = null;
			}
			else 
			{	
				FileSlice[] matches = this._pdvd.GetFilesStartingWithString(searchText);
				FileSlice[] filteredMatches = this.FilterFileSliceArrayByListView(matches, this._parentFileSliceList);
				matchCount = filteredMatches.Length;
				// An empty result sets ItemsSource to null, which clears the list.
				if (matchCount > 0) {
					this.filenameMatches.ItemsSource = filteredMatches;
                    _filenameSelectionChangeHandled = false;

				}
				else {
                    this.filenameMatches.ItemsSource = null;
				}
			}
			String matchFoundCountText = matchCount.ToString();
	
			Brush findTextBrush = Brushes.Black;
			FontWeight textWeight = FontWeights.Normal;
			// matchCount is taken after filtering, so a query that reaches MAX_RETRIEVED_MATCHES
			// but loses entries to the filter shows no "+" and no red text.
			if (matchCount >= ProductDetailsViewDelegate.MAX_RETRIEVED_MATCHES) 
			{
				matchFoundCountText += "+";
				findTextBrush = Brushes.Red;
				textWeight = FontWeights.DemiBold;
			}
			this.MatchesFound_TextBlock.Foreground = findTextBrush;
			this.MatchesFound_TextBlock.FontWeight = textWeight;
			this.MatchesFound_TextBlock.Text = matchFoundCountText;
		}
		
		/// <summary>
		/// Keeps the order of inFSArray and returns the same array when the list is empty. Each
		/// match scans the whole list, so the cost is matches times list entries.
		/// </summary>
		private FileSlice[] FilterFileSliceArrayByListView(FileSlice[] inFSArray, IList inList)
		{
			if(inList.Count == 0) {
				return inFSArray;
			}
						
			List<FileSlice> filteredList = new List<FileSlice>();		
			foreach (FileSlice fs in inFSArray) 
			{
				if(! FileSliceInList(fs, inList)) { 
					filteredList.Add(fs);
				}
			}
			FileSlice[] filteredList_ = filteredList.ToArray();
			
			return filteredList_;
		}
		
		/// <summary>
		/// A null slice counts as not present, so it passes the filter. Matching uses
		/// FileSlice.Equivalent, and the foreach casts every list item to FileSlice.
		/// </summary>
		private Boolean FileSliceInList(FileSlice inFileSlice, 
										IList inList) 
		{
			if(inFileSlice == null) {
				return false;
			}
			
			foreach (FileSlice domainSlice in inList) 
			{
				if (inFileSlice.Equivalent(domainSlice)) 
				{
					return true;
				}
			}
			return false;
		}
		
		// OTHER METHODS

		public void DragWindow(
			object	sender, 
			MouseButtonEventArgs args)
		{
			this.DragMove();
		}

		/// <summary>
		/// Shows one panel and hides the other, after checking each for null, then focuses the
		/// first input of the panel now shown. Ending with SetSaveButtonEnabling updates OK for the
		/// new mode at once, so switching to define mode with empty fields disables OK even if
		/// files were selected.
		/// </summary>
		private void ToggleMode(FileAddMode inFileAddMode)
		{
			switch (inFileAddMode) {
				case FileAddMode.DefineNewFile:
					if (this.DefineFile_StackPanel != null) {
						this.DefineFile_StackPanel.Visibility = Visibility.Visible;
					}
					if (this.SelectKnownFiles_StackPanel != null) {
						this.SelectKnownFiles_StackPanel.Visibility = Visibility.Hidden;
					}
					this.txtName.Focus();
					break;
				case FileAddMode.SelectFromKnownFiles:
					if (this.DefineFile_StackPanel != null) {
						this.DefineFile_StackPanel.Visibility = Visibility.Hidden;
					}
					if (this.SelectKnownFiles_StackPanel != null) {
					    this.SelectKnownFiles_StackPanel.Visibility = Visibility.Visible;
					}
					this.FileFind_TextBox.Focus();
					break;
				default:
					break;
			}
			this.SetSaveButtonEnabling();
		}

		private void InputChanged(object sender, TextChangedEventArgs e)
		{
			this.SetSaveButtonEnabling();
		}

		/// <summary>
		/// Define mode needs all three trimmed fields to be non-empty, and SaveAndClose applies the
		/// stricter checks. Known-files mode needs at least one selected match.
		/// </summary>
		private void SetSaveButtonEnabling()
		{
			switch (this._fileAddMode) {
				case FileAddMode.DefineNewFile:
					if (	this.txtName.Text.Trim().Length > 0
						&&	this.txtSize.Text.Trim().Length > 0
						&&	this.txtVersion.Text.Trim().Length > 0)
					{
						this.saveButton.IsEnabled = true;
					}
					else {
						this.saveButton.IsEnabled = false;
					}
					break;
					
				case FileAddMode.SelectFromKnownFiles:
					int selectionCount = this.filenameMatches.SelectedItems.Count;
                    bool shouldEnable = 0 < selectionCount;
                    this.saveButton.IsEnabled = shouldEnable;
					
                    if (selectionCount >= 1)
                        _filenameSelectionChangeHandled = true;
					break;
					
				default:
					break;
			}
		}

		/*==================                 *** ACCESSORS ***                 ==================*/
		
		internal FileSlice[] GetFiles() {
			// Starts as an empty array, so any mode without a case returns zero files.
			FileSlice[] fileSlices = new FileSlice[0];
			
			switch (this._fileAddMode) {
				case FileAddMode.DefineNewFile:
		            FileSlice fileSlice			= new FileSlice();
		            fileSlice.Name 				= txtName.Text.Trim();
					fileSlice.Version 			= txtVersion.Text.Trim();
					// int.Parse throws if this runs in define mode on text that SaveAndClose's
					// TryParse check would have rejected.
					fileSlice.Size 				= int.Parse(txtSize.Text.Trim());
					fileSlices 					= new FileSlice[1];
					fileSlices[0] 				= fileSlice;
					break;
					
				case FileAddMode.SelectFromKnownFiles:
					IList selectedItems 		= filenameMatches.SelectedItems;
					// SelectedItems is copied into an ArrayList so that ToArray can build a typed
					// FileSlice array.
					ArrayList selectedItemsList = new ArrayList(selectedItems);
					fileSlices = (FileSlice[])selectedItemsList.ToArray(typeof(FileSlice));
					break;
					
				default:
					break;
			}
			return fileSlices;
		}
	}
}
