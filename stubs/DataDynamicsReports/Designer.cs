// Stand-in for DataDynamics Reports: the designer control. There is no layout surface: the Layout view lists the
// definition's items, the Code view edits its XML text, and the Preview view runs it. Its actions are those of the
// Code view (undo, clipboard, select all, delete), the views and a new empty report; the layout and formatting
// actions are never enabled.
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DataDynamics.Reports.Extensibility;
using DataDynamics.Reports.Extensibility.Definition.Components;
using DataDynamics.Reports.ReportObjectModel;
using DataDynamics.Reports.Windows.Forms;
using TextBox = System.Windows.Forms.TextBox;

namespace DataDynamics.Reports.Design
{
    public sealed class DesignerActionStatus
    {
        private readonly Func<bool> _enabled;
        private readonly Func<bool> _selected;

        internal DesignerActionStatus(Func<bool> enabled, Func<bool> selected)
        {
            _enabled = enabled;
            _selected = selected;
        }

        public bool IsEnabled { get { return _enabled(); } }

        public bool IsSelected { get { return _selected(); } }
    }

    /// <summary>One command of the designer; Execute does nothing while it is not enabled.</summary>
    public sealed class DesignerAction
    {
        private static readonly Func<bool> Never = () => false;
        private readonly Action _run;

        internal DesignerAction()
            : this(Never, Never, null)
        {
        }

        internal DesignerAction(Func<bool> enabled, Func<bool> selected, Action run)
        {
            Status = new DesignerActionStatus(enabled, selected);
            _run = run;
        }

        public DesignerActionStatus Status { get; private set; }

        public void Execute(ICollection parameters, out ICollection results)
        {
            results = null;
            if (_run != null && Status.IsEnabled)
                _run();
        }
    }

    public sealed class DesignerActions
    {
        internal DesignerActions(Func<bool> inCode, Func<bool> hasSelection, Func<User.UserDesignerControl.TabView, bool> isView,
            Action<User.UserDesignerControl.TabView> show, TextBoxBase code, Action fileNew)
        {
            Func<bool> always = () => true;
            FileNew = new DesignerAction(always, () => false, fileNew);
            Undo = new DesignerAction(() => inCode() && code.CanUndo, () => false, code.Undo);
            Cut = new DesignerAction(() => inCode() && hasSelection(), () => false, code.Cut);
            Copy = new DesignerAction(() => inCode() && hasSelection(), () => false, code.Copy);
            Paste = new DesignerAction(inCode, () => false, code.Paste);
            Delete = new DesignerAction(() => inCode() && hasSelection(), () => false, () => code.SelectedText = string.Empty);
            SelectAll = new DesignerAction(inCode, () => false, code.SelectAll);
            ViewLayout = new DesignerAction(always, () => isView(User.UserDesignerControl.TabView.Layout), () => show(User.UserDesignerControl.TabView.Layout));
            ViewCode = new DesignerAction(always, () => isView(User.UserDesignerControl.TabView.Code), () => show(User.UserDesignerControl.TabView.Code));
            Preview = new DesignerAction(always, () => isView(User.UserDesignerControl.TabView.Preview), () => show(User.UserDesignerControl.TabView.Preview));
        }

        public DesignerAction FileNew { get; private set; }
        public DesignerAction FileOpen { get; } = new DesignerAction();
        public DesignerAction SaveAs { get; } = new DesignerAction();
        public DesignerAction Undo { get; private set; }
        public DesignerAction Redo { get; } = new DesignerAction();
        public DesignerAction Cut { get; private set; }
        public DesignerAction Copy { get; private set; }
        public DesignerAction Paste { get; private set; }
        public DesignerAction Delete { get; private set; }
        public DesignerAction SelectAll { get; private set; }
        public DesignerAction ViewLayout { get; private set; }
        public DesignerAction ViewCode { get; private set; }
        public DesignerAction Preview { get; private set; }
        public DesignerAction Toolbox { get; } = new DesignerAction();
        public DesignerAction DocumentOutline { get; } = new DesignerAction();
        public DesignerAction DataWindow { get; } = new DesignerAction();
        public DesignerAction PropertiesWindow { get; } = new DesignerAction();
        public DesignerAction Bold { get; } = new DesignerAction();
        public DesignerAction Italic { get; } = new DesignerAction();
        public DesignerAction Underline { get; } = new DesignerAction();
        public DesignerAction ForeColor { get; } = new DesignerAction();
        public DesignerAction BackColor { get; } = new DesignerAction();
        public DesignerAction JustifyLeft { get; } = new DesignerAction();
        public DesignerAction JustifyCenter { get; } = new DesignerAction();
        public DesignerAction JustifyRight { get; } = new DesignerAction();
        public DesignerAction FontSize { get; } = new DesignerAction();
        public DesignerAction FontName { get; } = new DesignerAction();
        public DesignerAction BorderStyle { get; } = new DesignerAction();
        public DesignerAction BorderWidth { get; } = new DesignerAction();
        public DesignerAction BorderColor { get; } = new DesignerAction();
        public DesignerAction OutsideBorder { get; } = new DesignerAction();
        public DesignerAction TopBorder { get; } = new DesignerAction();
        public DesignerAction RightBorder { get; } = new DesignerAction();
        public DesignerAction BottomBorder { get; } = new DesignerAction();
        public DesignerAction LeftBorder { get; } = new DesignerAction();
        public DesignerAction NoBorder { get; } = new DesignerAction();
        public DesignerAction AlignLeft { get; } = new DesignerAction();
        public DesignerAction AlignVerticalCenters { get; } = new DesignerAction();
        public DesignerAction AlignRight { get; } = new DesignerAction();
        public DesignerAction AlignTop { get; } = new DesignerAction();
        public DesignerAction AlignHorizontalCenters { get; } = new DesignerAction();
        public DesignerAction AlignBottom { get; } = new DesignerAction();
        public DesignerAction AlignToGrid { get; } = new DesignerAction();
        public DesignerAction CenterHorizontally { get; } = new DesignerAction();
        public DesignerAction CenterVertically { get; } = new DesignerAction();
        public DesignerAction SizeToControlWidth { get; } = new DesignerAction();
        public DesignerAction SizeToControlHeight { get; } = new DesignerAction();
        public DesignerAction SizeToControl { get; } = new DesignerAction();
        public DesignerAction SizeToGrid { get; } = new DesignerAction();
        public DesignerAction HorizontalSpaceMakeEqual { get; } = new DesignerAction();
        public DesignerAction HorizontalSpaceIncrease { get; } = new DesignerAction();
        public DesignerAction HorizontalSpaceDecrease { get; } = new DesignerAction();
        public DesignerAction HorizontalSpaceConcatenate { get; } = new DesignerAction();
        public DesignerAction VerticalSpaceMakeEqual { get; } = new DesignerAction();
        public DesignerAction VerticalSpaceIncrease { get; } = new DesignerAction();
        public DesignerAction VerticalSpaceDecrease { get; } = new DesignerAction();
        public DesignerAction VerticalSpaceConcatenate { get; } = new DesignerAction();
        public DesignerAction BringToFront { get; } = new DesignerAction();
        public DesignerAction SendToBack { get; } = new DesignerAction();
        public DesignerAction ReportParameters { get; } = new DesignerAction();
        public DesignerAction ReportImages { get; } = new DesignerAction();
        public DesignerAction ReportProperties { get; } = new DesignerAction();
        public DesignerAction PageHeader { get; } = new DesignerAction();
        public DesignerAction PageFooter { get; } = new DesignerAction();
        public DesignerAction Help { get; } = new DesignerAction();
        public DesignerAction About { get; } = new DesignerAction();
    }
}

namespace DataDynamics.Reports.Design.User
{
    using DataDynamics.Reports.Design;

    public class UserDesignerControl : UserControl
    {
        public enum TabView
        {
            Layout,
            Code,
            Preview
        }

        private readonly TabControl _views = new TabControl { Dock = DockStyle.Fill };
        private readonly TreeView _layout = new TreeView { Dock = DockStyle.Fill };
        private readonly TextBox _code = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true, AcceptsTab = true };
        private readonly ReportPreview _preview = new ReportPreview { Dock = DockStyle.Fill };
        private bool _loading;

        public UserDesignerControl()
        {
            foreach (TabView view in Enum.GetValues(typeof(TabView)))
                _views.TabPages.Add(new TabPage(view.ToString()));
            _views.TabPages[(int)TabView.Layout].Controls.Add(_layout);
            _views.TabPages[(int)TabView.Code].Controls.Add(_code);
            _views.TabPages[(int)TabView.Preview].Controls.Add(_preview);
            Controls.Add(_views);
            Actions = new DesignerActions(() => SelectedView == TabView.Code, () => _code.SelectionLength > 0, view => SelectedView == view,
                view => SelectedView = view, _code, () => _code.Text = new ReportDefinition().ToRdlString());
            _code.TextChanged += delegate
            {
                if (!_loading)
                    IsDirty = true;
                OnCommandStatusChanged();
            };
            _code.MouseUp += delegate { OnCommandStatusChanged(); };
            _code.KeyUp += delegate { OnCommandStatusChanged(); };
            _views.SelectedIndexChanged += delegate { ShowView(); };
        }

        public event EventHandler CommandStatusChanged;

        public DesignerActions Actions { get; private set; }

        public ResourceLocator ResourceLocator { get; set; }

        public bool PromptForSaveOnExit { get; set; }

        public bool ShowExitCommand { get; set; }

        public bool ShowToolbar { get; set; }

        public bool IsDirty { get; private set; }

        public TabView SelectedView
        {
            get { return (TabView)_views.SelectedIndex; }
            set { _views.SelectedIndex = (int)value; }
        }

        public void LoadReport(Stream stream)
        {
            string text = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            Parse(text);
            _loading = true;
            _code.Text = text;
            _loading = false;
            IsDirty = false;
            ShowView();
        }

        /// <summary>Writes the definition of the Code view's text (which must load) as UTF-8.</summary>
        public void SaveReport(Stream stream)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(Parse(_code.Text).ToRdlString());
            stream.Write(bytes, 0, bytes.Length);
            IsDirty = false;
        }

        private ReportDefinition Parse(string text)
        {
            ReportDefinition definition = new ReportDefinition();
            if (ResourceLocator != null)
                definition.ResourceLocator = ResourceLocator;
            definition.Load(new StringReader(text));
            return definition;
        }

        private void ShowView()
        {
            try
            {
                ReportDefinition definition = Parse(_code.Text);
                if (SelectedView == TabView.Layout)
                {
                    _layout.Nodes.Clear();
                    Report report = definition.Report;
                    if (report.PageHeader != null)
                        AddItems(_layout.Nodes.Add("PageHeader").Nodes, report.PageHeader.ReportItems);
                    AddItems(_layout.Nodes.Add("Body").Nodes, report.Body.ReportItems);
                    TreeNode dataSets = _layout.Nodes.Add("DataSets");
                    foreach (DataDynamics.Reports.ReportObjectModel.DataSet dataSet in report.DataSets)
                        dataSets.Nodes.Add(dataSet.Name + ": " + dataSet.Query.CommandText);
                    _layout.ExpandAll();
                }
                else if (SelectedView == TabView.Preview)
                    _preview.OpenReport(new ReportRuntime(definition), definition.Report.Name);
            }
            catch (Exception e)
            {
                _layout.Nodes.Clear();
                _layout.Nodes.Add(e.Message);
            }
            OnCommandStatusChanged();
        }

        private static void AddItems(TreeNodeCollection nodes, ReportItemCollection items)
        {
            foreach (ReportItem item in items)
            {
                TreeNode node = nodes.Add(item.GetType().Name + " " + item.Name);
                if (item is CustomReportItem)
                    AddItems(node.Nodes, ((CustomReportItem)item).ReportItems);
            }
        }

        private void OnCommandStatusChanged()
        {
            if (CommandStatusChanged != null)
                CommandStatusChanged(this, EventArgs.Empty);
        }
    }
}
