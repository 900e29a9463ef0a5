/*
 * Edits the mirroring flag of the source path shared through the SourcePathPanelManager. OnLoad
 * registers the panel with the manager and sets the check box from the stored value. OnOk writes
 * the check box state back as 1 or 0.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.FileReplUI
{
    /// <summary>
    /// Summary description for SourcePathMirroringPanel.
    /// </summary>
    public partial class SourcePathMirroringPanel : PanelObject
    {

        public SourcePathPanelManager Manager
        {
            // Returns null when the sheet's panel manager is some other type, and then SourcePath
            // throws.
            get { return PanelManager as SourcePathPanelManager; }
        }

        public FileReplSourcePath SourcePath
        {
            get { return Manager.SourcePath; }
            set { Manager.SourcePath = value; }
        }

        public bool MirroringIsEnabled
        {
            get { return checkBoxMirroring.Checked; }
            set { checkBoxMirroring.Checked = value; }
        }


        public SourcePathMirroringPanel()
        {
            // Required for designer support.
            InitializeComponent();
        }

        #region PanelObject stuff


        public override bool OnLoad()
        {
            // Retrieve the existing settings.
            Manager.MirroringPanel = this;

            // Mirroring is nullable, and only a value of exactly 1 checks the box; null, 0 or any
            // other number leave it clear.
            MirroringIsEnabled = (SourcePath.Mirroring.HasValue && SourcePath.Mirroring == 1);
            
            return true;
        }

        public override bool OnOk()
        {
            // Store the new settings.
            SourcePath.Mirroring = MirroringIsEnabled ? 1 : 0;

            return true;
        }
        
        public override string TreeNodeName
        {
            get { return CyviVia.ManagementSuite.FileReplBiz.Strings.TreeNode_SourcePathMirroring; }
        }

        public override HelpIDs HelpID
        {
            get{ return HelpIDs.HelpID_FileReplPropertySheets_SourcePathMirroring; }
        }

        #endregion

    }

}
