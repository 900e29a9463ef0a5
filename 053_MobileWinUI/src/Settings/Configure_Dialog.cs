/*
 * The mobility settings dialog: a tree of the settings pages on the left, the chosen page on the
 * right. A page loads its data the first time it is shown and reports changes through the dirty
 * handler it is given; Apply and OK save every loaded page, Cancel hands each loaded page its
 * OnCancel, Test runs the shown page's test.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Settings
{
    public class Configure_Dialog : Form
    {
        public delegate void DirtyHandler(object sender, DirtyComponentEventArgs e);

        public class DirtyComponentEventArgs : EventArgs
        {
            public string Component { get; set; }
            public bool CurrentState { get; set; }
        }

        private readonly IMobileServices _services;
        private readonly List<IMobileConfigurationPage> _pages = new List<IMobileConfigurationPage>();
        private readonly HashSet<string> _dirtyComponents = new HashSet<string>();
        private readonly TreeView _pageTree = new TreeView();
        private readonly Panel _pagePanel = new Panel();
        private readonly Button _okButton = new Button();
        private readonly Button _cancelButton = new Button();
        private readonly Button _applyButton = new Button();
        private readonly Button _testButton = new Button();

        public Configure_Dialog()
            : this(MobileServices.GetInstance())
        {
        }

        public Configure_Dialog(IMobileServices services)
        {
            _services = services;
            Text = services.GetLocalizedString("Title_Configure");
            Width = 760;
            Height = 560;
            StartPosition = FormStartPosition.CenterParent;
            _pageTree.Dock = DockStyle.Left;
            _pageTree.Width = 200;
            _pageTree.HideSelection = false;
            _pageTree.AfterSelect += delegate(object sender, TreeViewEventArgs e) { ShowPage(e.Node.Tag as IMobileConfigurationPage); };
            _pagePanel.Dock = DockStyle.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            AddButton(buttons, _applyButton, "Button_Apply", delegate { Save(); });
            AddButton(buttons, _cancelButton, "Button_Cancel", delegate { Cancel(); DialogResult = DialogResult.Cancel; });
            AddButton(buttons, _okButton, "Button_OK", delegate { Save(); DialogResult = DialogResult.OK; });
            AddButton(buttons, _testButton, "Button_Test", delegate { if (SelectedPage != null) SelectedPage.OnTest(); });
            AcceptButton = _okButton;
            CancelButton = _cancelButton;
            _applyButton.Enabled = false;
            Controls.Add(_pagePanel);
            Controls.Add(_pageTree);
            Controls.Add(buttons);

            AddPages(_pageTree.Nodes, new IMobileConfigurationPage[]
            {
                new ConfigureSettings(), new ConfigureExchange2007(), new ConfigureExchange2010(),
                new ConfigBlackberryServer(), new ConfigureiOSSettings(), new ConfigureiOSEnrollmentSettings()
            });
            if (_pageTree.Nodes.Count > 0)
                _pageTree.SelectedNode = _pageTree.Nodes[0];
        }

        /// <summary>Every page, children after their parent.</summary>
        public IList<IMobileConfigurationPage> Pages
        {
            get { return _pages.AsReadOnly(); }
        }

        public IMobileConfigurationPage SelectedPage { get; private set; }

        /// <summary>True while a page reports unsaved changes.</summary>
        public bool IsDirty
        {
            get { return _dirtyComponents.Count > 0; }
        }

        private void AddButton(Control parent, Button button, string textId, EventHandler click)
        {
            button.Text = _services.GetLocalizedString(textId);
            button.Click += click;
            parent.Controls.Add(button);
        }

        private void AddPages(TreeNodeCollection nodes, IMobileConfigurationPage[] pages)
        {
            if (pages == null)
                return;
            foreach (IMobileConfigurationPage page in pages)
            {
                page.Initialize(_services);
                _pages.Add(page);
                nodes.Add(page.Node);
                if (page.GetChildPagesCount() > 0)
                    AddPages(page.Node.Nodes, page.GetChildPages());
            }
        }

        /// <summary>Shows a page, loading its data the first time.</summary>
        public void ShowPage(IMobileConfigurationPage page)
        {
            if (page == null)
                return;
            if (_pageTree.SelectedNode != page.Node)
                _pageTree.SelectedNode = page.Node;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (!page.DataSetup)
                    page.SetupData(OnDirtyChanged);
            }
            catch (Exception ex)
            {
                _services.MessageBox(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
            SelectedPage = page;
            _pagePanel.Controls.Clear();
            Control control = page as Control;
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                _pagePanel.Controls.Add(control);
            }
        }

        private void OnDirtyChanged(object sender, DirtyComponentEventArgs e)
        {
            if (e.CurrentState)
                _dirtyComponents.Add(e.Component);
            else
                _dirtyComponents.Remove(e.Component);
            _applyButton.Enabled = IsDirty;
        }

        /// <summary>Saves every page whose data was loaded.</summary>
        public void Save()
        {
            foreach (IMobileConfigurationPage page in _pages)
            {
                if (page.DataSetup)
                    page.OnSave();
            }
            _dirtyComponents.Clear();
            _applyButton.Enabled = false;
        }

        private void Cancel()
        {
            foreach (IMobileConfigurationPage page in _pages)
            {
                if (page.DataSetup)
                    page.OnCancel();
            }
        }
    }
}
