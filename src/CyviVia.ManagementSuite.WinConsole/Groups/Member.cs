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

    /// <summary>A group of devices of the network view (its ID names the device group to target).</summary>
    public class DeviceGroup : Group
    {
        public DeviceGroup(string text, int id, int imageIndex)
            : base(text, imageIndex, imageIndex)
        {
            ID = id;
        }
    }
}
