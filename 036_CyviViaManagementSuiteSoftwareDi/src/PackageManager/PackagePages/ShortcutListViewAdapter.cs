/*
 * Exposes a ListView of shortcuts through IShortcutListView, building on ControlAdapter for
 * Enabled. Each row holds a display name, an application-path subitem and a business object in its
 * Tag.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
    public interface IShortcutListView : IControl
    {
        bool ItemsSelected { get; }
        void AddShortcut(string displayName, string applicationPath, object business);
        void UpdateSelectedShortcut(object business);
        void DeleteShortcut(int index);
    }

    public class ShortcutListViewAdapter : ControlAdapter, IShortcutListView
    {
        private readonly ListView _view;

        private ShortcutListViewAdapter(System.Windows.Forms.ListView view)
            : base(view)
        {
            _view = view;
        }

        public bool ItemsSelected
        {
            get
            {
                return (_view.SelectedItems.Count > 0);
            }
        }

        public void AddShortcut(string displayName, string applicationPath, object business)
        {
            ListViewItem newitem = new ListViewItem(displayName);
            newitem.SubItems.Add(applicationPath);
            newitem.Tag = business;
            _view.Items.Add(newitem);
        }

        /// <summary>
        /// The index goes straight to RemoveAt, so it must be within the current item count.
        /// </summary>
        public void DeleteShortcut(int index)
        {
            _view.Items.RemoveAt(index);
        }

        /// <summary>
        /// Works on the first selected item, so at least one item must be selected (see
        /// ItemsSelected). It stores business (a shortcut form, as the mediator lists) in the Tag and
        /// shows its display name and application path in the row, as AddShortcut does.
        /// </summary>
        public void UpdateSelectedShortcut(object business)
        {
            ListViewItem item = _view.SelectedItems[0];
            item.Text = ((ILaunchPadShortcutForm)business).DisplayName;
            item.SubItems[1].Text = ((ILaunchPadShortcutForm)business).ApplicationPath;
            item.Tag = business;
        }

        public static ShortcutListViewAdapter GetInstance(System.Windows.Forms.ListView view)
        {
            return new ShortcutListViewAdapter(view);
        }
    }
}
