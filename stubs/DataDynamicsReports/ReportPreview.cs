// Stand-in for DataDynamics Reports: the preview control. It runs the report and lists what the run laid out:
// the report's texts above each table's rows (no page rendering).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DataDynamics.Reports.Configuration
{
    public class DefaultConfigurationProvider
    {
    }
}

namespace DataDynamics.Reports.Windows.Forms
{
    [Flags]
    public enum SidebarKinds
    {
        None = 0,
        ThumbnailsSidebar = 1,
        SearchSidebar = 2,
        DocumentMapSidebar = 4,
        ParametersSidebar = 8,
        PreviewCodeSidebar = 16,
        All = 31
    }

    public enum SidebarType
    {
        Thumbnail,
        Search,
        DocumentMap,
        Parameters
    }

    public enum PageBorder
    {
        None,
        Shadow
    }

    public enum PreviewControlMode
    {
        Screen,
        Print
    }

    public class ReportPreview : UserControl
    {
        private readonly ToolStrip _toolbar = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
        private readonly ToolStripLabel _status = new ToolStripLabel();
        private readonly ListBox _taskPane = new ListBox { Dock = DockStyle.Left, Width = 160, Visible = false };
        private readonly FlowLayoutPanel _page = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, BackColor = Color.White };

        public ReportPreview()
        {
            _toolbar.Items.Add(_status);
            Controls.Add(_page);
            Controls.Add(_taskPane);
            Controls.Add(_toolbar);
        }

        public DataDynamics.Reports.Configuration.DefaultConfigurationProvider ConfigurationProvider { get; set; }

        public SidebarKinds EnableSidebars { get; set; }

        public SidebarType VisibleSidebar { get; set; }

        public PageBorder PageBorder { get; set; }

        public PreviewControlMode PreviewControlMode { get; set; }

        /// <summary>The side pane that lists the report's tables.</summary>
        public bool IsTaskPaneVisible
        {
            get { return _taskPane.Visible; }
            set { _taskPane.Visible = value; }
        }

        public bool IsToolbarVisible
        {
            get { return _toolbar.Visible; }
            set { _toolbar.Visible = value; }
        }

        public void OpenReport(ReportRuntime runtime, string name)
        {
            OpenReport(runtime, name, true);
        }

        /// <summary>Runs the report and shows it; the flag changes nothing here.</summary>
        public void OpenReport(ReportRuntime runtime, string name, bool flag)
        {
            ReportResult result = runtime.Run();
            _page.Controls.Clear();
            _taskPane.Items.Clear();
            foreach (string text in result.Texts)
                _page.Controls.Add(new Label { Text = text, AutoSize = true, Font = new Font(Font, FontStyle.Bold) });
            int rows = 0;
            foreach (TableResult table in result.Tables)
            {
                ListView list = new ListView { Name = table.Name, View = View.Details, FullRowSelect = true, GridLines = true, Width = 960, Height = 480 };
                foreach (string column in table.Columns)
                    list.Columns.Add(column, 160);
                foreach (string[] row in table.Rows)
                    list.Items.Add(new ListViewItem(row));
                _page.Controls.Add(list);
                _taskPane.Items.Add(table.Name);
                rows += table.Rows.Count;
            }
            _status.Text = string.Format("{0}: {1} rows", name, rows);
        }
    }
}
