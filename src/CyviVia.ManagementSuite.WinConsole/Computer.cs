using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.WinConsole
{
    [Flags]
    public enum ComputerStatus
    {
        None = 0,
        Manageable = 1
    }

    /// <summary>
    /// A computer of the network view. Tool assemblies add items to its context menu through
    /// AddingContextMenus, raised when the menu is built.
    /// </summary>
    public class Computer : TreeListNode
    {
        public delegate void AddContextMenusHandler(object sender, WinConsoleContextMenu menu);

        public static event AddContextMenusHandler AddingContextMenus;

        public Computer(int id, string name, string type, string deviceID)
            : base(name)
        {
            ID = id;
            Type = type;
            DeviceID = deviceID;
        }

        /// <summary>
        /// A computer from an inventory query: the row's values, column by column, under the
        /// attribute (BNF) each column was queried for. The list shows them by those names.
        /// </summary>
        public Computer(DataRow row, ArrayList columns)
        {
            for (int i = 0; i < columns.Count && i < row.Table.Columns.Count; i++)
                AddToInventory((string)columns[i], row[i] == DBNull.Value ? null : row[i]);
            ID = Convert.ToInt32(_inventoryRaw[Bnf.Computer.ID]);
            Type = Convert.ToString(_inventoryRaw[Bnf.Computer.Type]);
            Text = DisplayName;
        }

        /// <summary>The values shown, as text, and as read, by attribute name.</summary>
        protected Hashtable _inventory = new Hashtable();
        protected Hashtable _inventoryRaw = new Hashtable();

        protected void AddToInventory(string name, object value)
        {
            _inventoryRaw[name] = value;
            _inventory[name] = Convert.ToString(value);
        }

        /// <summary>A value read for the computer, by attribute name (null when not read).</summary>
        public object this[string name]
        {
            get { return _inventoryRaw[name]; }
        }

        /// <summary>The values read, by attribute name; a computer made from its fields shows its properties.</summary>
        public override object ListViewData
        {
            get { return _inventory.Count > 0 ? (object)_inventory : this; }
        }

        public string DisplayName
        {
            get { return Convert.ToString(_inventoryRaw[Bnf.Computer.DisplayName]); }
        }

        public string IpAddress
        {
            get { return Convert.ToString(_inventoryRaw[Bnf.Computer.Network.TcpIp.Address]); }
        }

        /// <summary>Whether its operating system is a Windows one.</summary>
        public bool IsWindows
        {
            get { return Convert.ToString(_inventoryRaw[Bnf.Computer.OperatingSystem.Name]).IndexOf("Windows", StringComparison.OrdinalIgnoreCase) >= 0; }
        }

        public string Type { get; set; }
        public string DeviceID { get; set; }
        public ComputerStatus Status { get; set; }

        public override bool CanItemCopy { get { return true; } }
        protected override bool CanItemDrag { get { return true; } }

        public override void ShowContextMenu(WinConsoleContextMenu menu)
        {
            base.ShowContextMenu(menu);
            if (AddingContextMenus != null)
                AddingContextMenus(this, menu);
        }
    }

    /// <summary>Marks a tree item that holds other items.</summary>
    public interface IFolderItem
    {
    }
}
