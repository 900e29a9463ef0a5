/*
 * Carries out the shortcut panel's actions: Add asks for a shortcut in a form from the factory and
 * lists it (the form's values ride in the row), EditShortcut asks in such a form again and puts it in
 * the selected row, the selection count enables edit (one row) and delete (any rows), and
 * DeleteShortcut removes a row.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public class LaunchPadShortcutsPanelMediator
	{
		private readonly ILaunchPadShortcutsPanel _panel;
		private readonly ILaunchPadShortcutFormFactory _formFactory;

		public static LaunchPadShortcutsPanelMediator GetInstance(ILaunchPadShortcutsPanel panel, ILaunchPadShortcutFormFactory formFactory)
		{
			return new LaunchPadShortcutsPanelMediator(panel, formFactory);
		}

		private LaunchPadShortcutsPanelMediator(ILaunchPadShortcutsPanel panel, ILaunchPadShortcutFormFactory formFactory)
		{
			_panel = panel;
			_formFactory = formFactory;
			ShortcutSelectionItemCountChanged(0);
		}

		public void Add(object sender, System.EventArgs e)
		{
			ILaunchPadShortcutForm form = _formFactory.Create(null);
			if (form.ShowDialog(_panel as IWin32Window) == DialogResult.OK)
				_panel.ShortcutsListView.AddShortcut(form.DisplayName, form.ApplicationPath, form);
		}

		public void EditShortcut(object business)
		{
			ILaunchPadShortcutForm form = _formFactory.Create(business);
			if (form.ShowDialog(_panel as IWin32Window) == DialogResult.OK)
				_panel.ShortcutsListView.UpdateSelectedShortcut(form);
		}

		public void ShortcutSelectionItemCountChanged(int count)
		{
			_panel.EditButton.Enabled = count == 1;
			_panel.DeleteButton.Enabled = count > 0;
		}

		public void DeleteShortcut(int index)
		{
			_panel.ShortcutsListView.DeleteShortcut(index);
			ShortcutSelectionItemCountChanged(0);
		}
	}
}
