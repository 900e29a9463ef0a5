using System;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Users;

namespace CyviVia.ManagementSuite.WinConsole.Groups
{
    /// <summary>
    /// A user's folder of records of one kind, kept in the CustomGroup table (ECustomGroup). The
    /// tree shows its subgroups (FillGroups), and its members too when ShowMembersInTree; the list
    /// shows subgroups and members (FillMembers). Paste copies (CopyGroup) or moves (UpdateGroup)
    /// groups and moves or copies members (CreateNewMemberNode, then OnAfterItemPaste). A group made
    /// from an owner alone stands for the owner's root group of the kind.
    /// </summary>
    public abstract class CustomGroup : TreeListNodeEx
    {
        protected ECustomGroup _eCustomGroup;
        private readonly User _owner;
        private ArrayList _items;

        protected CustomGroup(User owner)
        {
            _owner = owner;
            _eCustomGroup = ECustomGroup.GetRoot(GroupMemberType, owner == null ? 0 : owner.ID);
            if (_eCustomGroup == null)
            {
                _eCustomGroup = ECustomGroup.New(GroupMemberType);
                _eCustomGroup.Guid = "fake";
            }
            Text = _eCustomGroup.Name;
            SetImages();
        }

        protected CustomGroup(ECustomGroup g, User owner)
        {
            _owner = owner;
            _eCustomGroup = g;
            Text = g.Name;
            SetImages();
        }

        private void SetImages()
        {
            base.ImageIndex = ImageIndex;
            base.SelectedImageIndex = SelectedImageIndex;
        }

        /// <summary>The console user whose group this is.</summary>
        public User Owner
        {
            get { return _owner; }
        }

        public override int ID
        {
            get { return _eCustomGroup.ID; }
            set { _eCustomGroup.ID = value; }
        }

        public string Name
        {
            get { return _eCustomGroup.Name; }
            set
            {
                _eCustomGroup.Name = value;
                Text = value;
            }
        }

        public ECustomGroup ECustomGroup
        {
            get { return _eCustomGroup; }
        }

        /// <summary>The member nodes, read on first use and each time the list shows them.</summary>
        public ArrayList Items
        {
            get
            {
                if (_items == null)
                    _items = FillMembers();
                return _items;
            }
        }

        #region What each kind of group says
        protected abstract GroupMemberType GroupMemberType { get; }
        protected abstract Type GroupType { get; }
        protected abstract Type MemberType { get; }
        protected virtual bool ShowMembersInTree { get { return false; } }
        protected new virtual int ImageIndex { get { return 0; } }
        protected new virtual int SelectedImageIndex { get { return ImageIndex; } }
        protected virtual string AddMemberMenuItem { get { return null; } }
        protected virtual TreeListNode AddMemberRootNode { get { return null; } }
        protected virtual string MemberFormText { get { return Text; } }
        protected virtual bool AllowChildGroups { get { return true; } }
        protected virtual bool AllowMembers { get { return true; } }
        public abstract string MemberTable { get; }

        protected abstract ArrayList FillMembers();
        public abstract ArrayList FillGroups();
        public abstract CustomGroup Make(ECustomGroup g, User owner);
        protected abstract TreeListNode CreateNewMemberNode(int memberId, bool cutting);
        protected virtual void CopyGroup(CustomGroup parent, CustomGroup child) { }
        protected virtual void UpdateGroup(CustomGroup group) { }
        protected virtual void OnAfterItemPaste(TreeListNode oldMember, TreeListNode newMember) { }
        public virtual void HandleAddMemberMenuClick(object sender, EventArgs e) { }
        #endregion

        /// <summary>A new subgroup of this one, stored and shown.</summary>
        public CustomGroup NewGroup(string name)
        {
            CustomGroup group = Make(_eCustomGroup.NewGroup(name), _owner);
            Nodes.Add(group);
            return group;
        }

        /// <summary>Stores the record of a member node in this group and shows it.</summary>
        public void NewMember(TreeListNode member)
        {
            _eCustomGroup.AddMember(member.ExportableItem);
            Items.Add(member);
            if (ShowMembersInTree)
                Nodes.Add(member);
        }

        /// <summary>Reads the group's subgroups and members again, and its parent group's too.</summary>
        public void TriggerGroupRefresh(bool refreshParent)
        {
            TriggerGroupRefresh(refreshParent, false);
        }

        /// <summary>As above; refreshSubGroups also reads each subgroup again.</summary>
        public void TriggerGroupRefresh(bool refreshParent, bool refreshSubGroups)
        {
            Refresh();
            if (refreshSubGroups)
            {
                foreach (TreeNode node in Nodes)
                {
                    if (node is CustomGroup)
                        ((CustomGroup)node).TriggerGroupRefresh(false, true);
                }
            }
            if (refreshParent && Parent is CustomGroup)
                ((CustomGroup)Parent).TriggerGroupRefresh(false, false);
        }

        public override void Refresh()
        {
            _items = null;
            base.Refresh();
        }

        protected override void OnShowTreeNodes()
        {
            foreach (CustomGroup g in FillGroups())
                Nodes.Add(g);
            if (ShowMembersInTree)
            {
                foreach (TreeListNode m in Items)
                    Nodes.Add(m);
            }
        }

        protected override void OnShowListItems(ArrayList items)
        {
            foreach (TreeNode node in Nodes)
            {
                if (node is CustomGroup)
                    items.Add(node);
            }
            // Each showing lists the members as stored (a package Add packages moved leaves the list of its old group).
            _items = null;
            _eCustomGroup.Members = null;
            items.AddRange(Items);
        }

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            menu.Add("MenuItem.NewGroup", HandleNewGroupClick, false, HasRight);
            if (AddMemberMenuItem != null)
                menu.Add(AddMemberMenuItem, HandleAddMemberMenuClick, false, HasRight);
        }

        private void HandleNewGroupClick(object sender, EventArgs e)
        {
            CustomGroup group = NewGroup("New group");
            if (TreeView != null)
            {
                Expand();
                group.BeginEdit();
            }
        }

        public override bool CanRename { get { return ID > 0 && HasRight; } }
        public override bool CanDelete { get { return ID > 0 && HasRight; } }
        public override bool CanItemCopy { get { return ID > 0; } }
        public override bool CanItemCut { get { return ID > 0 && HasRight; } }
        protected override bool CanItemPaste { get { return HasRight; } }
        protected override bool CanItemDrag { get { return ID > 0; } }
        public override Exportable ExportableItem { get { return _eCustomGroup; } }

        protected override bool OnRename(string text)
        {
            _eCustomGroup.Name = text;
            _eCustomGroup.SaveToDB();
            return true;
        }

        public override bool OnDelete()
        {
            return _eCustomGroup.Delete();
        }

        protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
        {
            if (!CanItemPaste || nodes == null || nodes.Contains(this))
                return DragDropEffects.None;
            return (e.KeyState & 8) != 0 ? DragDropEffects.Copy : DragDropEffects.Move;
        }

        protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
        {
            ItemPaste(e.Effect != DragDropEffects.Copy, nodes);
        }

        /// <summary>
        /// Groups: a copy is made under this one (CopyGroup), a cut one is moved here (UpdateGroup).
        /// Members: moved (or copied) into this group, then OnAfterItemPaste.
        /// </summary>
        protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
        {
            if (nodes == null)
                return;
            foreach (TreeListNode node in nodes)
            {
                if (node is CustomGroup)
                {
                    CustomGroup group = (CustomGroup)node;
                    if (group == this)
                        continue;
                    if (cutting)
                    {
                        group._eCustomGroup.SetParent(_eCustomGroup);
                        group._eCustomGroup.SaveToDB();
                        UpdateGroup(group);
                    }
                    else
                        CopyGroup(this, group);
                }
                else if (MemberType != null && MemberType.IsInstanceOfType(node))
                {
                    TreeListNode member = CreateNewMemberNode(node.ID, cutting);
                    CustomGroup from = node.Parent as CustomGroup;
                    if (cutting && from != null && from.ID > 0)
                        from._eCustomGroup.RemoveMember(node.ExportableItem);
                    NewMember(member);
                    OnAfterItemPaste(node, member);
                }
            }
            Refresh();
        }
    }
}
