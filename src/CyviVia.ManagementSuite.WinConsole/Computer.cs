using System;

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

        public string Type { get; set; }
        public string DeviceID { get; set; }
        public ComputerStatus Status { get; set; }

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
