using System;

namespace CyviVia.ManagementSuite.WinConsole.Groups
{
    /// <summary>
    /// A record shown in a custom group (a package, a task...): its group kind and the table that
    /// links it to its groups.
    /// </summary>
    public class Member : TreeListNodeEx
    {
        public Member(string text, int imageIndex, int selectedImageIndex)
            : base(text)
        {
            ImageIndex = imageIndex;
            SelectedImageIndex = selectedImageIndex;
        }

        /// <summary>The class of the group node that holds this kind of member.</summary>
        protected virtual Type CustomGroupType
        {
            get { return null; }
        }

        /// <summary>The table of group-to-member rows.</summary>
        protected virtual string MemberTable
        {
            get { return null; }
        }
    }

    /// <summary>A plain folder node of a tool's tree (not stored as a custom group).</summary>
    public class Group : TreeListNodeEx
    {
        public Group(string text, int imageIndex, int selectedImageIndex)
            : base(text)
        {
            ImageIndex = imageIndex;
            SelectedImageIndex = selectedImageIndex;
        }
    }

    /// <summary>
    /// A group of devices of the network view (its ID names the device group to target): its
    /// subgroups in the tree, its subgroups and devices (CustomGroupComputer) in the list.
    /// </summary>
    public class DeviceGroup : Group
    {
        public DeviceGroup(string text, int id, int imageIndex)
            : base(text, imageIndex, imageIndex)
        {
            ID = id;
        }

        public override bool CanItemCopy { get { return true; } }
        protected override bool CanItemDrag { get { return true; } }

        protected override void OnShowTreeNodes()
        {
            foreach (DeviceGroup group in NetworkView.DeviceGroups("SELECT CustomGroup_Idn, Name FROM CustomGroup WHERE Type = 0 AND ParentCustomGroup_Idn = ? ORDER BY Name", ID))
                Nodes.Add(group);
        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            NetworkView.DeviceColumns(listView);
        }

        protected override void OnShowListItems(System.Collections.ArrayList items)
        {
            base.OnShowListItems(items);
            items.AddRange(NetworkView.Computers("SELECT c.Computer_Idn, c.DeviceName, c.DisplayName, c.Type, c.DeviceID FROM Computer c INNER JOIN CustomGroupComputer g ON g.Member_Idn = c.Computer_Idn WHERE g.CustomGroup_Idn = ? ORDER BY c.DisplayName", ID));
        }
    }
}
