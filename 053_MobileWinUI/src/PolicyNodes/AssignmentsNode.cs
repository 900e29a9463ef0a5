/*
 * A tree-list node that lists policy assignments as its children, with ShowChildrenInTree false.
 * The constructor stores a delegate that fetches the assignments. Initialize must run before Name
 * or GetChildNodes, because both read the services it stores. Each GetChildNodes call runs the
 * delegate again and wraps every AssignedPolicy in a new AssignmentNode that shares this node's
 * image.
 */
using System;
using System.Collections.Generic;
using Mobile.WinUI.Framework;
using Mobile.Public;
using CyviVia.ManagementSuite.WinConsole;
using System.Linq;

namespace Mobile.WinUI.PolicyNodes
{
    public class AssignmentsNode :
        IMobileTreeListNode
    {
        private IMobileServices _services;
        /// <summary>
        /// The delegate is called with the services on every GetChildNodes call; a null list makes
        /// the Select call throw ArgumentNullException.
        /// </summary>
        private System.Func<IMobileServices, List<AssignedPolicy>> _assignments;
        private string _resourceKeyForName;
        private int _imageIndex;

        public bool SortChildren
        {
            get { return true; }
        }

        public void Initialize(Framework.IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        public AssignmentsNode(string resourceKeyForName, System.Func<IMobileServices, List<AssignedPolicy>> getAssignments,
            int imageIndex)
        {
            _assignments = getAssignments;
            _resourceKeyForName = resourceKeyForName;
            _imageIndex = imageIndex;
        }

        public string Name
        {
            get { return _services.GetLocalizedString(_resourceKeyForName); }
        }

        public int ImageIndex
        {
            get { return _imageIndex; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public bool ShowChildrenInTree
        {
            get { return false; }
        }

        public bool CanSearch
        {
            get { return true; }
        }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // The delegate runs right away, but Select is lazy, so the AssignmentNode objects are
            // built only when the result is enumerated, and again on each enumeration.
            return _assignments(_services)
                .Select(node => new AssignmentNode(node, false , ImageIndex));
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        /// <summary>
        /// Adds the UserName and PolicyName column keys, in that order, through
        /// DefaultColumnSizes.AddColumns with the value 100.
        /// </summary>
        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate, bool showOwner)
        {
            var columns = new List<string>();

            columns.Add(Mobile.WinUI.ColumnKeys.UserName);
            columns.Add(Mobile.WinUI.ColumnKeys.PolicyName);

            DefaultColumnSizes.AddColumns(addColumnDelegate, 100, columns.ToArray());
        }


        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            AssignmentNode.AddDefaultColumns(addColumnDelegate, true);
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
        }

        /// <summary>
        /// Because this returns false, HandleDelete is not expected to run; if it does, it throws.
        /// </summary>
        public bool DeleteSupported()
        {
            return false;
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            throw new Exception("Unexpectedly in HandleDelete");
        }

        /// <summary>
        /// Returns false and hands back an empty, non-null list, so a caller reading newList never
        /// gets null.
        /// </summary>
        public bool OnShowListItems(
            System.Collections.ArrayList List,
            out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();

            return false;
        }
    }
}
