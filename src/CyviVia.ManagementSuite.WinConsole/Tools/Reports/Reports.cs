using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole.Tools.Reports
{
    /// <summary>The kinds of log a scheduled task leaves in the core's log share.</summary>
    public enum ReportType
    {
        TaskCustomJobLog,
        TaskCustomJobOSD,
        TaskSubscribeScriptLog,
        TaskManageClientLog
    }

    /// <summary>One log file as a list row: its name (the time it was written), its kind and its file.</summary>
    public class ReportNode : TreeListNode
    {
        private readonly ReportType _type;
        private readonly string _filename;

        public ReportNode(ReportType type, string name, string filename) : base(name)
        {
            _type = type;
            _filename = filename;
        }

        public string Name { get { return Text; } }
        public string TaskType { get { return _type.ToString(); } }
        public string TaskName { get { return System.IO.Path.GetFileName(_filename); } }
        public string Filename { get { return _filename; } }

        public override bool CanProperties { get { return true; } }

        /// <summary>Opens the log file.</summary>
        protected override void OnProperties()
        {
            Process.Start(_filename);
        }
    }

    /// <summary>A window listing a report node's rows; a double-click opens a row.</summary>
    public class ReportListForm : Form
    {
        private readonly WinConsoleListView _listView = new WinConsoleListView();

        public ReportListForm()
        {
            Width = 720;
            Height = 400;
            StartPosition = FormStartPosition.CenterParent;
            _listView.Dock = DockStyle.Fill;
            _listView.DoubleClick += delegate
            {
                foreach (TreeListNode node in _listView.SelectedNodes)
                    node.Properties();
            };
            Controls.Add(_listView);
        }

        /// <summary>The node whose list the window shows.</summary>
        public TreeListNode RootNode { get; set; }

        /// <summary>The window's caption.</summary>
        public string DisplayNode
        {
            get { return Text; }
            set { Text = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (RootNode != null)
            {
                RootNode.ListView = _listView;
                RootNode.ShowList();
            }
        }
    }
}
