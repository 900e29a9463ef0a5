/*
 * Pairs a sequence of selected contents with the category they belong to, in one object; both
 * properties can be set freely, and nothing here checks that the contents actually come from that
 * category.
 */
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using System.Collections.Generic;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop.Behaviors;
using Telerik.Windows.Controls.DragDrop;
using Telerik.Windows.Controls.TreeView;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.Navigation;

namespace LaunchPad.WebConsole
{
    public class LibraryDragPayload
    {
        /// <summary>
        /// Stays null until it is assigned; as an IEnumerable it may be lazy and be evaluated again
        /// on each enumeration.
        /// </summary>
        public IEnumerable<Content> SelectedContents { get; set; }
        public OBCCategoryWithContents Category { get; set; }
    }
}
