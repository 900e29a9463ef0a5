using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.WinConsole.Tools
{
    /// <summary>
    /// A tool window of the console. The console calls OnInitialize once after creating it, F5 and
    /// RefreshTool call OnRefresh, and the window size is kept per tool in the user's settings.
    /// </summary>
    public class ToolForm : Form
    {
        private const string SettingsKey = @"Software\CyviVia\ManagementSuite\WinConsole\Tools\";
        private readonly WinConsoleControl _control;
        private string _statusBarText;

        public ToolForm()
        {
            KeyPreview = true;
        }

        public ToolForm(WinConsoleControl control) : this()
        {
            _control = control;
        }

        /// <summary>The console area the tool was opened in, when it was given one.</summary>
        public WinConsoleControl WinConsoleControl
        {
            get { return _control; }
        }

        /// <summary>The tool's status line, shown in the console's status bar.</summary>
        public string StatusBarText
        {
            get { return _statusBarText; }
            set
            {
                _statusBarText = value;
                if (Global.MainForm != null)
                    Global.MainForm.ShowStatus(value);
            }
        }

        internal void Initialize()
        {
            OnInitialize();
        }

        /// <summary>Called once after the console created the tool: restores its size.</summary>
        protected virtual void OnInitialize()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey + GetType().Name))
            {
                object width = key == null ? null : key.GetValue("Width");
                object height = key == null ? null : key.GetValue("Height");
                if (width is int && height is int)
                    Size = new Size((int)width, (int)height);
            }
        }

        public void RefreshTool()
        {
            OnRefresh();
        }

        protected virtual void OnRefresh() { }

        protected virtual void SaveSize()
        {
            // A maximized or minimized tool keeps its normal size (Mono's RestoreBounds of an MDI child follows its bounds).
            if (WindowState != FormWindowState.Normal)
                WindowState = FormWindowState.Normal;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey + GetType().Name))
            {
                key.SetValue("Width", Size.Width);
                key.SetValue("Height", Size.Height);
            }
        }

        /// <summary>Called when the tool or the console closes.</summary>
        public virtual void OnSaveSettings()
        {
            SaveSize();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
                OnRefresh();
            base.OnKeyDown(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            try
            {
                OnSaveSettings();
            }
            catch (Exception ex)
            {
                Diagnostics.RollingLog.Log("Saving the settings of {0} failed: {1}", GetType().Name, ex.Message);
            }
            base.OnFormClosing(e);
        }

        /// <summary>The tool's content in the console: the window and its controls.</summary>
        public ToolContent Content
        {
            get { return new ToolContent(this); }
        }
    }

    /// <summary>What a tool window shows: Control is the window itself.</summary>
    public class ToolContent
    {
        private readonly Control _control;

        public ToolContent(Control control)
        {
            _control = control;
        }

        public Control Control
        {
            get { return _control; }
        }
    }
}
