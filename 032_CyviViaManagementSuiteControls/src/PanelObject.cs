/*
 * A base class for a page hosted in the property sheet. DoLoad stores the panel manager for
 * subclasses and then runs the overridable OnLoad, and Ok runs OnOk; both of these must be
 * overridden because the base versions throw NotImplementedException. ShowPanel and HidePanel
 * switch Visibility between Visible and Collapsed. The tree item, name, ID, child list and
 * UsePanel flag are plain settable state.
 */
using System.Collections.Generic;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;

namespace CyviVia.ManagementSuite.Controls
{
    public class PanelObject : UserControl
    {

        /// <summary>
        /// This field is null until DoLoad runs, so subclasses can rely on it only from OnLoad
        /// onward.
        /// </summary>
        protected PanelManager _panelManager;

        /// <summary>
        /// Defaults to true, so a panel counts as in use unless UsePanel is set to false.
        /// </summary>
        private bool _usePanel = true;

        public PanelObject()
        {

        }

        /*
         * TreeViewItem
         **/
        public RadTreeViewItem TreeViewItem { get; set; }

        public string TreeViewItemName { get; set; }

        /*
         * ShowPanel
         **/
        public virtual void ShowPanel()
        {
            Visibility = Visibility.Visible;
        }

        /*
         * HidePanel
         **/
        public virtual void HidePanel()
        {
            Visibility = Visibility.Collapsed;
        }

        /*
         * ShouldEnableControl
         **/
        public virtual bool ShouldEnableControl()
        {
            return true;
        }

        /*
         * UsePanel
         **/
        public bool UsePanel
        {
            get
            {
                return _usePanel;
            }
            set
            {
                _usePanel = value;
            }
        }

        /*
         * ChildPanels
         **/
        public List<PanelObject> ChildPanels { get; set; }

        /*
         * ID
         **/
        public string ID { get; set; }

        /*
         * Ok
         **/
        public bool Ok()
        {
            return OnOk();
        }

        /*
         * DoLoad
         **/
        public bool DoLoad(PanelManager panelManager)
        {
            // The manager is stored before OnLoad runs so that the override can already reach it.
            _panelManager = panelManager;

            return OnLoad();
        }

        /*
         * Help
         **/
        public bool Help()
        {
            // Always returns true and does no work; unlike Ok and DoLoad, it has no virtual hook
            // behind it.
            return true;
        }

        /*
         * OnLoad
         **/
        public virtual bool OnLoad()
        {
            throw new System.NotImplementedException("The method or operation is not implemented.  The OnLoad method must be overridden.");
        }

        /*
         * OnOk
         **/
        public virtual bool OnOk()
        {
            throw new System.NotImplementedException("The method or operation is not implemented.  The OnOk method must be overridden.");
        }

        /*
         *  Close
         * */
        public virtual void OnClosed()
        {
        }
    }
}
