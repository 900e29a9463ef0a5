/*
 * A modal window that lists files for the user to pick. LoadFiles fills it and skips files whose
 * ID already appears in another list view. GetSelectedFiles returns the picks after the window
 * closes. OK ends the dialog with a true result, while Escape or Cancel closes it without one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class Select_File : Window
	{
		public Select_File()
		{
			//User interface style
			InitializeComponent();

			//Define keystrokes that cause the window to close (Escape, Windows close button)
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
													//An anonymous method to close the form on Escape
													(sender, args) => { this.Close(); }
													)
								);
		}

		public void DragWindow(object sender, MouseButtonEventArgs args)
		{
			//Allows the form to follow the mouse
			DragMove();
		}

		/// <summary>
		/// Fills the file list with the given files that are not already shown in the given list view.
		/// </summary>
		public void LoadFiles(List<FileSlice> list, ListView listView)
		{
			// Clears first, so repeated calls do not pile up entries.
			lstView.Items.Clear();
			foreach (FileSlice slice in list)
			{
				if (!IsAlreadyAdded(slice, listView))
				{
					lstView.Items.Add(slice);
				}
			}
		}

		private bool IsAlreadyAdded(FileSlice slice, ListView listView)
		{
			// Matches on ID only. Every item in the given list view must be a FileSlice, or the
			// cast in the loop throws.
			foreach (FileSlice s in listView.Items)
			{
				if (slice.ID == s.ID) return true;
			}
			return false;
		}

		/// <summary>
		/// Searches through the Files List for items that are selected.
		/// </summary>
		public IList<FileSlice> GetSelectedFiles()
		{
			IList<FileSlice> retList = new List<FileSlice>();
			foreach (FileSlice fs in lstView.SelectedItems)
			{
				retList.Add(fs);
			}
			return retList;
		}

		/// <summary>
		/// Closes the window with a positive result.
		/// </summary>
		private void GoButtonClick(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult on a window shown with ShowDialog also closes it.
			this.DialogResult = true;
		}
	}
}
