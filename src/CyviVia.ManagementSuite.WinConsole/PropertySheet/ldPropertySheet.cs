using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.PanelObjectInterface;

namespace CyviVia.ManagementSuite.ldPropertySheet
{
    /// <summary>
    /// A property sheet: a tree of pages beside the selected page. The pages come from an XML
    /// description, one Collection element per page (class, assemblyName, assemblyPath), nested
    /// elements being sub-pages. When the sheet is first shown, the manager's OnLoad gets all pages
    /// keyed by class name, and then each page loads.
    /// </summary>
    public class ldPropertySheetCtrl : UserControl
    {
        private readonly TreeView _pageTree = new TreeView();
        private readonly Panel _pageArea = new Panel();
        private readonly Label _title = new Label();
        private readonly Hashtable _panels = new Hashtable();
        private bool _loaded;

        public PanelManager panelManager;

        public ldPropertySheetCtrl()
        {
            _pageTree.Dock = DockStyle.Left;
            _pageTree.Width = 170;
            _pageTree.HideSelection = false;
            _pageTree.AfterSelect += delegate(object s, TreeViewEventArgs e) { ShowPage(e.Node.Tag as PanelObject); };
            _title.Dock = DockStyle.Top;
            _title.Font = new Font(Font, FontStyle.Bold);
            _pageArea.Dock = DockStyle.Fill;
            Controls.Add(_pageArea);
            Controls.Add(_title);
            Controls.Add(_pageTree);
        }

        /// <summary>The pages, keyed by their class's full name.</summary>
        public Hashtable Panels
        {
            get { return _panels; }
        }

        public string SheetTitle
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }

        public void LoadXMLFile(string path)
        {
            // The tools name their page lists with Windows separators.
            LoadXML(File.ReadAllText(Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path));
        }

        public void LoadXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            _pageTree.Nodes.Clear();
            _panels.Clear();
            _loaded = false;
            AddPages(doc.DocumentElement, _pageTree.Nodes);
            _pageTree.ExpandAll();
        }

        private void AddPages(XmlElement parent, TreeNodeCollection nodes)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                XmlElement element = child as XmlElement;
                if (element == null || element.Name != "Collection")
                    continue;
                PanelObject panel = CreatePanel(element.GetAttribute("class"), element.GetAttribute("assemblyName"), element.GetAttribute("assemblyPath"));
                if (panel == null || !panel.UsePanel)
                    continue;
                panel.PanelManager = panelManager;
                panel.Dock = DockStyle.Fill;
                panel.Visible = false;
                _pageArea.Controls.Add(panel);
                _panels[panel.GetType().FullName] = panel;
                TreeNode node = new TreeNode(panel.TreeNodeName);
                node.Tag = panel;
                nodes.Add(node);
                AddPages(element, node.Nodes);
            }
        }

        /// <summary>The page class from the loaded assemblies, else from the named assembly file.</summary>
        private static PanelObject CreatePanel(string className, string assemblyName, string assemblyPath)
        {
            Type type = null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(className);
                if (type != null)
                    break;
            }
            try
            {
                if (type == null && !string.IsNullOrEmpty(assemblyPath))
                {
                    string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assemblyPath);
                    if (File.Exists(file))
                        type = Assembly.LoadFrom(file).GetType(className);
                }
                if (type == null && !string.IsNullOrEmpty(assemblyName))
                    type = Assembly.Load(assemblyName).GetType(className);
            }
            catch (Exception ex)
            {
                RollingLog.Log("Property page {0} could not be loaded: {1}", className, ex.Message);
            }
            if (type == null)
            {
                RollingLog.Log("Property page {0} not found", className);
                return null;
            }
            try
            {
                return (PanelObject)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException ex)
            {
                // A page that cannot be made here (such as one whose designer code needs what Mono's
                // WinForms lacks) is left out of the sheet.
                RollingLog.Log("Property page {0} could not be created: {1}", className, ex.InnerException);
                return null;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadPanels();
        }

        /// <summary>Hands the pages to the manager, which reads what they show, then loads every page once and shows the first.</summary>
        public bool LoadPanels()
        {
            if (_loaded)
                return true;
            _loaded = true;
            foreach (PanelObject panel in _panels.Values)
                panel.PanelManager = panelManager;
            bool ok = panelManager == null || panelManager.OnLoad(_panels);
            foreach (PanelObject panel in _panels.Values)
            {
                panel.OnLoad();
                // A page that finds in OnLoad that it does not apply (as the task's auto start page
                // when the task is not synchronized) leaves the page list.
                TreeNode node = panel.UsePanel ? null : FindNode(_pageTree.Nodes, panel);
                if (node != null)
                    node.Remove();
            }
            if (_pageTree.Nodes.Count > 0)
                _pageTree.SelectedNode = _pageTree.Nodes[0];
            return ok;
        }

        public void SelectPanel(PanelObject panel)
        {
            TreeNode node = FindNode(_pageTree.Nodes, panel);
            if (node != null)
                _pageTree.SelectedNode = node;
            else
                ShowPage(panel);
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, PanelObject panel)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag == panel)
                    return node;
                TreeNode inner = FindNode(node.Nodes, panel);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        private void ShowPage(PanelObject panel)
        {
            if (panel == null)
                return;
            foreach (Control page in _pageArea.Controls)
            {
                if (page != panel && page.Visible)
                {
                    if (page is PanelObject)
                        ((PanelObject)page).HidePanel();
                    page.Visible = false;
                }
            }
            panel.ShowPanel();
            panel.Visible = true;
        }

        public PanelObject SelectedPanel
        {
            get { return _pageTree.SelectedNode == null ? null : _pageTree.SelectedNode.Tag as PanelObject; }
        }
    }

    /// <summary>
    /// A property sheet dialog: a title panel, the sheet, and OK/Cancel, which go to the panel
    /// manager (it closes the dialog itself).
    /// </summary>
    public class ldPropertySheetDialog : Form
    {
        protected ldPropertySheetCtrl ldPropertySheetCtrl;
        protected Panel titlePanel;
        protected Button okButton;
        protected Button cancelButton;
        protected Button helpButton;
        protected Label label1;
        private readonly Panel _buttonPanel = new Panel();
        private Control _sheetTitleControl;

        public ldPropertySheetDialog()
        {
            ldPropertySheetCtrl = new ldPropertySheetCtrl();
            ldPropertySheetCtrl.Name = "ldPropertySheetCtrl";
            ldPropertySheetCtrl.Dock = DockStyle.Fill;
            titlePanel = new Panel();
            titlePanel.Name = "titlePanel";
            titlePanel.Dock = DockStyle.Top;
            titlePanel.Height = 40;
            okButton = new Button();
            okButton.Name = "okButton";
            okButton.Text = "OK";
            okButton.Click += delegate { OnOkClick(); };
            cancelButton = new Button();
            cancelButton.Name = "cancelButton";
            cancelButton.Text = "Cancel";
            cancelButton.Click += delegate { OnCancelClick(); };
            _buttonPanel.Dock = DockStyle.Bottom;
            _buttonPanel.Height = 36;
            okButton.Location = new Point(8, 6);
            cancelButton.Location = new Point(90, 6);
            helpButton = new Button();
            helpButton.Name = "helpButton";
            helpButton.Text = "Help";
            helpButton.Location = new Point(172, 6);
            helpButton.Click += delegate
            {
                if (ldPropertySheetCtrl.SelectedPanel != null)
                    WinConsole.Help.HelpApi.Help.ShowHelp(ldPropertySheetCtrl.SelectedPanel.HelpID);
            };
            label1 = new Label();
            label1.Name = "label1";
            label1.Dock = DockStyle.Fill;
            titlePanel.Controls.Add(label1);
            _buttonPanel.Controls.Add(okButton);
            _buttonPanel.Controls.Add(cancelButton);
            _buttonPanel.Controls.Add(helpButton);
            Controls.Add(ldPropertySheetCtrl);
            Controls.Add(titlePanel);
            Controls.Add(_buttonPanel);
            Size = new Size(640, 480);
            StartPosition = FormStartPosition.CenterParent;
        }

        public PanelManager panelManager
        {
            get { return ldPropertySheetCtrl.panelManager; }
            set { ldPropertySheetCtrl.panelManager = value; }
        }

        public Hashtable Panels
        {
            get { return ldPropertySheetCtrl.Panels; }
        }

        public string DialogTitle
        {
            get { return Text; }
            set { Text = value; }
        }

        public string SheetTitle
        {
            get { return ldPropertySheetCtrl.SheetTitle; }
            set { ldPropertySheetCtrl.SheetTitle = value; }
        }

        public bool OkButtonEnable
        {
            get { return okButton.Enabled; }
            set { okButton.Enabled = value; }
        }

        public void LoadXML(string xml)
        {
            ldPropertySheetCtrl.LoadXML(xml);
        }

        public void LoadXMLFile(string path)
        {
            ldPropertySheetCtrl.LoadXMLFile(path);
        }

        /// <summary>Grows the dialog by the given number of pixels.</summary>
        public void ResizeForm(int width, int height)
        {
            Size = new Size(Width + width, Height + height);
        }

        public void HideHeaderPanels()
        {
            titlePanel.Visible = false;
        }

        /// <summary>Puts the caller's control in the title panel, shown above the sheet.</summary>
        public void SetSheetTitleControl(Control control)
        {
            if (_sheetTitleControl != null)
                titlePanel.Controls.Remove(_sheetTitleControl);
            _sheetTitleControl = control;
            if (control == null)
                return;
            control.Dock = DockStyle.Fill;
            titlePanel.Controls.Add(control);
            // Above the panel's own (empty) title label, which fills it too.
            control.BringToFront();
            titlePanel.Visible = true;
        }

        public void SelectPanel(PanelObject panel)
        {
            ldPropertySheetCtrl.SelectPanel(panel);
        }

        /// <summary>Selects the page listed under that name.</summary>
        public void SelectPanelByName(string treeNodeName)
        {
            foreach (PanelObject panel in Panels.Values)
            {
                if (panel.TreeNodeName == treeNodeName)
                {
                    SelectPanel(panel);
                    return;
                }
            }
        }

        /// <summary>Shows the picture in the title panel; a missing file leaves the title as it is.</summary>
        public void SetSheetTitleImage(string path)
        {
            if (!File.Exists(path))
                return;
            titlePanel.BackgroundImage = Image.FromFile(path);
        }

        public void CloseDialog()
        {
            Close();
        }

        /// <summary>OK closes with DialogResult.OK unless the manager refuses.</summary>
        protected virtual void OnOkClick()
        {
            ldPropertySheetCtrl.LoadPanels();
            // The manager first: under Mono a modal form closes once its DialogResult is set, even
            // when it is set back to None, so a refused sheet would close.
            if (panelManager != null && !panelManager.OnOk(Panels))
                return;
            if (!IsDisposed)
                DialogResult = DialogResult.OK;
            if (!Modal && !IsDisposed && Visible)
                Close();
        }

        protected virtual void OnCancelClick()
        {
            DialogResult = DialogResult.Cancel;
            if (panelManager != null && !panelManager.OnCancel(Panels))
                DialogResult = DialogResult.None;
            else if (!Modal && !IsDisposed && Visible)
                Close();
        }
    }
}
