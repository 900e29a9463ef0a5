using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.WinConsole.Tools.Scripts
{
    /// <summary>
    /// The console's script tool: the core's custom scripts (the .ini files of its scripts folder, where the custom
    /// script wizard writes), each a Script node. Dragged (or copied and pasted) onto the scheduled
    /// tasks tool, a script becomes a task of its name.
    /// </summary>
    public class ScriptForm : ToolForm
    {
        private readonly TreeListControl _treeListControl = new TreeListControl();

        public ScriptForm()
        {
            Text = "Manage scripts";
            Size = new Size(520, 360);
            _treeListControl.Dock = DockStyle.Fill;
            Controls.Add(_treeListControl);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            _treeListControl.SetRootTreeNodes(new ScriptsNode());
        }

        protected override void OnRefresh()
        {
            ((TreeListNode)_treeListControl.TreeView.Nodes[0]).Refresh();
        }
    }

    /// <summary>The scripts of the core's scripts folder, by name.</summary>
    public class ScriptsNode : TreeListNode
    {
        public ScriptsNode() : base("Scripts") { }

        protected override void OnShowTreeNodes()
        {
            string folder = EScript.GetScriptDirectory(DB.db.CoreName);
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*.ini"))
                Nodes.Add(new Script(Path.GetFileNameWithoutExtension(file)));
        }
    }
}
