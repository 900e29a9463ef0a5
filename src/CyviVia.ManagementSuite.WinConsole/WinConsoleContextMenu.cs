using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>
    /// A node's context menu. Item names starting with "@" are shown as written; other names are
    /// console string keys (MenuItem.Copy...). A command's handler gets the nodes the menu was
    /// built for in a WinconsoleEventArgs.
    /// </summary>
    public class WinConsoleContextMenu : ContextMenu
    {
        private TreeListNodeCollection _nodes = new TreeListNodeCollection();

        public WinConsoleContextMenu() { }

        public WinConsoleContextMenu(TreeListNodeCollection nodes)
        {
            Nodes = nodes;
        }

        /// <summary>
        /// The menu of a selection: built by its first node; when the nodes are list items of
        /// another node, that node is asked before each command runs.
        /// </summary>
        public static WinConsoleContextMenu Create(TreeListNodeCollection nodes, TreeListNode parent)
        {
            WinConsoleContextMenu menu = new WinConsoleContextMenu(nodes);
            if (menu.Nodes.Count == 0)
                return menu;
            menu.Nodes[0].ShowContextMenu(menu);
            if (parent != null && !menu.Nodes.Contains(parent))
                menu.BeforeClick = item => parent.BeforeListViewContextMenuClick(item, menu.Nodes);
            return menu;
        }

        /// <summary>The command of that name runs when it is there and enabled.</summary>
        public bool Execute(string name)
        {
            WinConsoleMenuItem item = Find(name);
            if (item == null || !item.Enabled)
                return false;
            item.PerformClick();
            return true;
        }

        /// <summary>The command Enter or a double click runs: set as the item or as its command name.</summary>
        public object DefaultItem
        {
            get
            {
                foreach (MenuItem item in MenuItems)
                {
                    if (item.DefaultItem)
                        return item;
                }
                return null;
            }
            set
            {
                MenuItem chosen = value is string ? Find((string)value) : value as MenuItem;
                foreach (MenuItem item in MenuItems)
                    item.DefaultItem = item == chosen;
            }
        }

        public void Remove(string name)
        {
            WinConsoleMenuItem item = Find(name);
            if (item != null)
                item.Parent.MenuItems.Remove(item);
        }

        /// <summary>The nodes the commands act on.</summary>
        public TreeListNodeCollection Nodes
        {
            get { return _nodes; }
            set { _nodes = value ?? new TreeListNodeCollection(); }
        }

        /// <summary>Asked before a command runs; false cancels it.</summary>
        internal Func<WinConsoleMenuItem, bool> BeforeClick;

        public MenuItem Add(string name)
        {
            if (name == "-")
                return MenuItems.Add("-");
            return Add(name, null, false, true);
        }

        public WinConsoleMenuItem Add(string name, EventHandler handler)
        {
            return Add(name, handler, false, true);
        }

        public WinConsoleMenuItem Add(string name, EventHandler handler, bool defaultItem)
        {
            return Add(name, handler, defaultItem, true);
        }

        public WinConsoleMenuItem Add(string name, EventHandler handler, bool defaultItem, bool enabled)
        {
            WinConsoleMenuItem item = new WinConsoleMenuItem(name, handler, defaultItem, enabled);
            MenuItems.Add(item);
            return item;
        }

        public WinConsoleMenuItem Add(string name, EventHandler handler, bool visible, bool enabled, bool isChecked, bool radioCheck = false)
        {
            WinConsoleMenuItem item = Add(name, handler, false, enabled);
            item.Visible = visible;
            item.Checked = isChecked;
            item.RadioCheck = radioCheck;
            return item;
        }

        public WinConsoleMenuItem Add(string name, MenuItem[] items)
        {
            WinConsoleMenuItem item = new WinConsoleMenuItem(name, null, false, true);
            item.MenuItems.AddRange(items);
            MenuItems.Add(item);
            return item;
        }

        public WinConsoleMenuItem Add(WinConsoleMenuItem item)
        {
            MenuItems.Add(item);
            return item;
        }

        public WinConsoleMenuItem[] WinConsoleMenuItems
        {
            get
            {
                List<WinConsoleMenuItem> items = new List<WinConsoleMenuItem>();
                foreach (MenuItem item in MenuItems)
                {
                    if (item is WinConsoleMenuItem)
                        items.Add((WinConsoleMenuItem)item);
                }
                return items.ToArray();
            }
        }

        /// <summary>The command of that name, in the menu or its submenus.</summary>
        public WinConsoleMenuItem Find(string name)
        {
            return Find(MenuItems, name);
        }

        private static WinConsoleMenuItem Find(Menu.MenuItemCollection items, string name)
        {
            foreach (MenuItem item in items)
            {
                WinConsoleMenuItem command = item as WinConsoleMenuItem;
                if (command != null && command.CommandName == name)
                    return command;
                WinConsoleMenuItem inner = Find(item.MenuItems, name);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        internal WinconsoleEventArgs CreateArgs()
        {
            return new WinconsoleEventArgs(_nodes);
        }
    }

    public class WinConsoleMenuItem : MenuItem
    {
        private readonly string _commandName;
        private readonly EventHandler _handler;

        public WinConsoleMenuItem(string name, EventHandler handler, bool defaultItem, bool enabled)
            : base(Resources.GetMenuText(name))
        {
            _commandName = name;
            _handler = handler;
            DefaultItem = defaultItem;
            Enabled = enabled;
        }

        public string CommandName
        {
            get { return _commandName; }
        }

        public EventHandler Handler
        {
            get { return _handler; }
        }

        private WinConsoleContextMenu OwnerMenu
        {
            get
            {
                Menu menu = Parent;
                while (menu is MenuItem)
                    menu = ((MenuItem)menu).Parent;
                return menu as WinConsoleContextMenu;
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (_handler == null)
                return;
            WinConsoleContextMenu menu = OwnerMenu;
            if (menu != null && menu.BeforeClick != null && !menu.BeforeClick(this))
                return;
            _handler(this, menu != null ? menu.CreateArgs() : new WinconsoleEventArgs(new TreeListNodeCollection()));
        }
    }
}
