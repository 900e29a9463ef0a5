using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Authentication;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.WinConsole.Plugins;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Users;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>
    /// The console's main window: it signs a console user in to the core database, shows its
    /// network view, lists the tools the user may open and hosts the open tool windows. The tools are those of its tool
    /// table, found by type name in this assembly or in the tool assemblies beside it.
    /// </summary>
    public class FormMain : Form
    {
        /// <summary>
        /// The sign-in of a user named without a password: it reads the user and rights from the core
        /// database.
        /// </summary>
        public const string AuthenticationName = "CyviVia Default Unattended Authentication";

        /// <summary>
        /// The sign-in of a user with a password: the core's web service (mbsdkservice on the core
        /// server) checks the Windows account and answers its rights.
        /// </summary>
        public const string DefaultAuthenticationName = "CyviVia Default Authentication";

        /// <summary>The tools: type name, assembly file (empty for this one), caption.</summary>
        private static readonly string[][] ToolTable =
        {
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.CustomDataForms", "", "Custom data forms" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.PxeMenuForm", "", "PXE boot menu" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.Alerts.AlertHistoryForm", "", "Alert history" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.AlertFilterSettings", "", "Alert filter settings" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.Alerts.AlertForm", "", "Alert rulesets" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.AgentDiscovery.AgentDiscoveryForm", "", "Agent discovery" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.OSDWizard", "", "OS deployment script wizard" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.SDWizard", "", "Custom script wizard" },
            new[] { "CyviVia.ManagementSuite.WinConsole.Tools.Scripts.ScriptForm", "", "Manage scripts" },
            new[] { "CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm", "CyviVia.ManagementSuite.SoftwareDistribution.WinUI.dll", "Scheduled tasks" },
            new[] { "CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackageManagerForm", "CyviVia.ManagementSuite.SoftwareDistribution.WinUI.dll", "Distribution packages" },
            new[] { "CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodForm", "CyviVia.ManagementSuite.SoftwareDistribution.WinUI.dll", "Delivery methods" },
            new[] { "CyviVia.ManagementSuite.FileReplUI.FileReplForm", "CyviVia.ManagementSuite.FileReplUI.dll", "Content replication" },
            new[] { "Mobile.WinUI.MobilityPluginForm", "Mobile.WinUI.dll", "Mobile devices" },
            new[] { "Mobile.WinUI.MobilePolicyPluginForm", "Mobile.WinUI.dll", "Mobile policies" },
            new[] { "_DiscDll._DiscMainWnd", "_DiscDll.dll", "Unmanaged device discovery" },
            new[] { "CyviVia.ManagementSuite.ClientConfigUI.ClientConfigForm", "CyviVia.ManagementSuite.ClientConfigUI.dll", "Agent configuration" },
            new[] { "CyviVia.ManagementSuite.PatchManagement.PatchForm", "CyviVia.ManagementSuite.PatchManagement.WinUI.dll", "Agent behaviors" },
        };

        private static readonly List<ToolForm> _openTools = new List<ToolForm>();

        private readonly ListView _toolList = new ListView();
        private readonly NetworkView _networkView = new NetworkView();
        private readonly StatusBar _statusBar = new StatusBar();
        private NTUser _ntUser;
        private User _user;
        private string _currentCore = string.Empty;
        private bool _shouldInitNetwork = true;

        public bool showCMP;

        /// <summary>Tools to open once the window shows (the command line's type names).</summary>
        public readonly List<string> StartTools = new List<string>();

        public FormMain()
        {
            Text = Global.ApplicationTitle;
            Name = "FormMain";
            // The left pane and the widest tool window (the software distribution tools, 768 px) side by side.
            Width = 1250;
            Height = 700;
            IsMdiContainer = true;
            _toolList.Dock = DockStyle.Bottom;
            _toolList.Height = 270;
            _toolList.View = View.Details;
            _toolList.FullRowSelect = true;
            _toolList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            _toolList.Columns.Add("Tools", 220);
            _toolList.ItemActivate += delegate
            {
                if (_toolList.SelectedItems.Count > 0)
                    OpenTool((string)_toolList.SelectedItems[0].Tag);
            };
            // The left pane: the network view above the tool list.
            Panel left = new Panel { Dock = DockStyle.Left, Width = 460 };
            _networkView.Dock = DockStyle.Fill;
            left.Controls.Add(_networkView);
            left.Controls.Add(_toolList);
            Controls.Add(left);
            Controls.Add(_statusBar);
        }

        public static FormMain CreateFormMain()
        {
            Global.MainForm = new FormMain();
            return Global.MainForm;
        }

        /// <summary>False when the window is made for its sign-in only: the network view and tool list are not filled.</summary>
        public bool ShouldInitNetwork
        {
            get { return _shouldInitNetwork; }
            set { _shouldInitNetwork = value; }
        }

        public NTUser NTUser
        {
            get { return _ntUser; }
        }

        public User User
        {
            get { return _user; }
        }

        public string CurrentCore
        {
            get { return _currentCore; }
        }

        public ListView ToolList
        {
            get { return _toolList; }
        }

        /// <summary>The devices, device groups and queries the tools take (InitNetwork fills it).</summary>
        public NetworkView NetworkView
        {
            get { return _networkView; }
        }

        /// <summary>
        /// Opens the core database from the registry settings and signs the console user in: a
        /// SID, or a console user name; none means the account the console runs under.
        /// </summary>
        public bool Login(string user)
        {
            return Login(user, null);
        }

        /// <summary>
        /// As Login(user); with a password, the Windows account (DOMAIN\name) signs in through the
        /// default sign-in, at the core's web service.
        /// </summary>
        public bool Login(string user, SecureString password)
        {
            try
            {
                if (!CyviViaDatabase.IsOpen && !CyviViaDatabase.OpenFromRegistry())
                {
                    RollingLog.Log("Sign-in failed: no core database settings");
                    return false;
                }
                _currentCore = CyviViaDatabase.Get().CoreName;
                DefaultCredential credential = new DefaultCredential();
                credential.CoreName = _currentCore;
                string name = string.IsNullOrEmpty(user) ? Environment.UserDomainName + "\\" + Environment.UserName : user;
                if (password != null)
                {
                    credential.UserName = name;
                    credential.Password = password;
                }
                else if (name.StartsWith("S-1-", StringComparison.OrdinalIgnoreCase))
                {
                    credential.UserName = name;
                }
                else
                {
                    ConsoleUser consoleUser = LDConsoleUser.GetByUserName(name);
                    if (consoleUser == null)
                    {
                        RollingLog.Log("Sign-in failed: {0} is not a console user", name);
                        return false;
                    }
                    credential.Tag = consoleUser.Idn;
                }
                IAuthPlugin plugin = AuthFactory.GetAuthPlugin(password != null ? DefaultAuthenticationName : AuthenticationName, credential);
                ResolutionFactory.authPlugin = plugin;
                _ntUser = new NTUser(plugin);
                _user = new User(plugin.GetUser());
                ShowStatus(null);
                RollingLog.Log("{0} signed in to {1}", _ntUser.UserName, _currentCore);
                return true;
            }
            catch (Exception ex)
            {
                RollingLog.Log("Sign-in failed: {0}", ex.Message);
                return false;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_shouldInitNetwork)
                InitNetwork();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            foreach (string tool in StartTools)
                OpenTool(tool);
        }

        /// <summary>Fills the network view and lists the tools whose type is here and that the user may open.</summary>
        public void InitNetwork()
        {
            if (_user != null)
                _networkView.Fill(_user.ID);
            _toolList.Items.Clear();
            foreach (string[] tool in ToolTable)
            {
                Type type = FindToolType(tool[0]);
                if (type != null && MayOpen(type))
                {
                    ListViewItem item = new ListViewItem(tool[2]);
                    item.Tag = type.FullName;
                    _toolList.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Opens a tool the way its kind is opened: a tool window is shown in the console, a
        /// dialog modally, a wizard or settings dialog through its interface.
        /// </summary>
        public object OpenTool(string typeName)
        {
            Type type = FindToolType(typeName);
            if (type == null || !MayOpen(type))
                return null;
            if (typeof(ToolForm).IsAssignableFrom(type))
                return GetTool(type.FullName);
            MethodInfo launch = type.GetMethod("LaunchDiscMainForm", BindingFlags.Public | BindingFlags.Static);
            if (launch != null)
                return LaunchDiscovery(type, launch);
            object tool = Activator.CreateInstance(type);
            if (tool is IAlertFilterSettings)
            {
                ((IAlertFilterSettings)tool).DisplaySettingsDialog(Global.ApplicationTitle, Resources.GetString("AlertFilter.Caption") ?? "Alert filter settings");
            }
            else if (tool is IOSDWizard)
            {
                string scriptName;
                if (((IOSDWizard)tool).CreateNewScript(out scriptName))
                    RollingLog.Log("OS deployment script {0} created", scriptName);
            }
            else if (tool is ISDMakIni)
            {
                string scriptName = string.Empty;
                if (((ISDMakIni)tool).CreateCustomScript(ref scriptName))
                    RollingLog.Log("Custom script {0} created", scriptName);
            }
            else if (tool is Form)
            {
                ((Form)tool).ShowDialog(this);
            }
            if (tool is IDisposable)
                ((IDisposable)tool).Dispose();
            return tool;
        }

        /// <summary>
        /// A sheet of the manager's pages, listed in &lt;manager type&gt;.xml beside its assembly; the
        /// manager is handed the sheet (its Dialog, when it has one).
        /// </summary>
        public static ldPropertySheet.ldPropertySheetDialog CreatePropertySheet(PanelObjectInterface.PanelManager manager)
        {
            Type type = manager.GetType();
            ldPropertySheet.ldPropertySheetDialog dialog = new ldPropertySheet.ldPropertySheetDialog();
            dialog.panelManager = manager;
            PropertyInfo dialogProperty = type.GetProperty("Dialog", typeof(ldPropertySheet.ldPropertySheetDialog));
            if (dialogProperty != null)
                dialogProperty.SetValue(manager, dialog, null);
            dialog.LoadXMLFile(Path.Combine(Path.GetDirectoryName(type.Assembly.Location), type.FullName + ".xml"));
            return dialog;
        }

        /// <summary>
        /// The unmanaged-device discovery (049): the user's discovery rights go into its static
        /// switches (View to open it, Edit to change configurations, Deploy to scan and schedule)
        /// and its own entry shows the dialog beside the console, which it returns.
        /// </summary>
        private object LaunchDiscovery(Type type, MethodInfo launch)
        {
            if (_ntUser == null || !_ntUser.CheckRights(DALSALORRights.UnmanagedDeviceDiscoveryView))
                return null;
            type.GetField("_canEdit").SetValue(null, _ntUser.CheckRights(DALSALORRights.UnmanagedDeviceDiscoveryEdit));
            type.GetField("_canDeploy").SetValue(null, _ntUser.CheckRights(DALSALORRights.UnmanagedDeviceDiscoveryDeploy));
            type.GetField("ConsoleUserIdn").SetValue(null, _user != null ? _user.ID : 0);
            object settings = Activator.CreateInstance(launch.GetParameters()[1].ParameterType);
            launch.Invoke(null, new object[] { 0, settings, System.Drawing.Point.Empty });
            return type.GetField("discMainWnd").GetValue(null);
        }

        public static ToolForm GetTool(string typeName)
        {
            return GetTool(typeName, true, true);
        }

        /// <summary>
        /// The open tool of that type (full or short name); when none is open and create is set,
        /// a new one, if the user may open it. show brings it up.
        /// </summary>
        public static ToolForm GetTool(string typeName, bool show, bool create)
        {
            foreach (ToolForm open in _openTools)
            {
                if (IsNamed(open.GetType(), typeName))
                {
                    if (show)
                    {
                        open.Show();
                        open.Activate();
                    }
                    return open;
                }
            }
            if (!create)
                return null;
            Type type = FindToolType(typeName);
            if (type == null || !typeof(ToolForm).IsAssignableFrom(type) || !MayOpen(type))
                return null;
            ToolForm tool = (ToolForm)Activator.CreateInstance(type);
            _openTools.Add(tool);
            tool.Disposed += delegate { _openTools.Remove(tool); };
            if (Global.MainForm != null && Global.MainForm.IsMdiContainer && !Global.MainForm.IsDisposed)
            {
                tool.MdiParent = Global.MainForm;
                // At the client area's top left: Mono cascades each later window 22 px on, past the area's edge.
                tool.StartPosition = FormStartPosition.Manual;
                tool.Location = System.Drawing.Point.Empty;
            }
            tool.Initialize();
            if (show)
                tool.Show();
            return tool;
        }

        internal void ShowStatus(string text)
        {
            _statusBar.Text = string.IsNullOrEmpty(text) && _ntUser != null ? string.Format("{0} on {1}", _ntUser.UserName, _currentCore) : text;
        }

        public void CloseTool(string typeName)
        {
            ToolForm tool = GetTool(typeName, false, false);
            if (tool != null)
                tool.Close();
        }

        private static bool IsNamed(Type type, string name)
        {
            return type.FullName == name || type.Name == name;
        }

        /// <summary>
        /// The type of a tool of the tool table named by its full or short name: in the loaded
        /// assemblies, else in its tool assembly beside the console. No other type is a tool.
        /// </summary>
        private static Type FindToolType(string typeName)
        {
            foreach (string[] tool in ToolTable)
            {
                if (tool[0] != typeName && !tool[0].EndsWith("." + typeName))
                    continue;
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(tool[0]);
                    if (type != null)
                        return type;
                }
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, tool[1]);
                if (tool[1].Length == 0 || !File.Exists(file))
                    continue;
                try
                {
                    return Assembly.LoadFrom(file).GetType(tool[0]);
                }
                catch (Exception ex)
                {
                    RollingLog.Log("Tool {0} could not be loaded: {1}", tool[0], ex.Message);
                }
            }
            return null;
        }

        /// <summary>A tool's own checks: its static VerifyRights(IAuthPlugin) and IsLicenseAuthorized().</summary>
        private static bool MayOpen(Type type)
        {
            try
            {
                MethodInfo rights = type.GetMethod("VerifyRights", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(IAuthPlugin) }, null);
                if (rights != null)
                {
                    IAuthPlugin plugin = Global.MainForm != null && Global.MainForm.NTUser != null ? Global.MainForm.NTUser.AuthPlugin : null;
                    if (!(bool)rights.Invoke(null, new object[] { plugin }))
                        return false;
                }
                MethodInfo licence = type.GetMethod("IsLicenseAuthorized", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                return licence == null || (bool)licence.Invoke(null, null);
            }
            catch (Exception ex)
            {
                RollingLog.Log("Checking whether {0} may open failed: {1}", type.FullName, ex.InnerException != null ? ex.InnerException.Message : ex.Message);
                return false;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            foreach (ToolForm tool in _openTools.ToArray())
                tool.Close();
            base.OnFormClosing(e);
        }
    }
}
