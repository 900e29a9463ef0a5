using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.PanelObjectInterface
{
    /// <summary>
    /// The owner of a property sheet's pages. Each call gets every page of the sheet, keyed by its
    /// class name; OnOk and OnCancel close the dialog themselves.
    /// </summary>
    public interface PanelManager
    {
        bool OnLoad(Hashtable hashTable);

        bool OnOk(Hashtable hashTable);

        bool OnApply(Hashtable hashTable);

        bool OnCancel(Hashtable hashTable);
    }

    /// <summary>One page of a property sheet, listed in the sheet's tree under TreeNodeName.</summary>
    public class PanelObject : UserControl
    {
        protected PanelManager _panelManager;
        private bool _usePanel = true;

        public PanelManager PanelManager
        {
            get { return _panelManager; }
            set { _panelManager = value; }
        }

        /// <summary>False keeps the page out of the sheet.</summary>
        public bool UsePanel
        {
            get { return _usePanel; }
            set { _usePanel = value; }
        }

        public virtual string TreeNodeName
        {
            get { return Name; }
        }

        public virtual HelpIDs HelpID
        {
            get { return default(HelpIDs); }
        }

        /// <summary>Called once when the sheet is built, after the manager's OnLoad.</summary>
        public virtual bool OnLoad()
        {
            return true;
        }

        public virtual bool OnOk()
        {
            return true;
        }

        public virtual bool ValidatePanel(out string errorMsg)
        {
            errorMsg = "";
            return true;
        }

        /// <summary>Called each time the page is brought up.</summary>
        public virtual void ShowPanel()
        {
            Show();
        }

        /// <summary>Called when another page is brought up in its place.</summary>
        public virtual void HidePanel()
        {
            Hide();
        }

        /// <summary>Shows the page's help topic.</summary>
        public void Help()
        {
            HelpApi.Help.ShowHelp(HelpID);
        }

        public virtual bool ShouldEnableControl()
        {
            return true;
        }

        public virtual void EnableControls()
        {
            foreach (Control control in Controls)
                control.Enabled = true;
        }

        public virtual void DisableControls()
        {
            foreach (Control control in Controls)
                control.Enabled = false;
        }
    }
}
