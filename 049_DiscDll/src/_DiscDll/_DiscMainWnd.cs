/*
 * Runs a discovery dialog whose scan is a timer-driven state machine. StartScanning sets
 * currentSCANOPER to 1, and scanOperationTimerTick runs one step per state, moving on only while
 * currentSCANOPERover is true. Each step calls ResetEnvironment, which clears the counters and the
 * flag, then starts its work; its completion handler sets the flag again through
 * RefreshScanStatusUIPrepareNextScanningOperation. Every step reads the static scansettings and
 * appends to or merges into machineInfoList, which ScanFinished classifies and writes through the
 * unmanaged-node API. Static entry points run the form on its own thread or hidden for a scheduled
 * task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Text;
using System.Text.RegularExpressions;
using NetBIOSUtils;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole.Help;
using Microsoft.Win32;

namespace _DiscDll
{
    /// <summary>
    /// discovery main form
    /// </summary>
    public class _DiscMainWnd : System.Windows.Forms.Form
    {
        #region constants

        /// <summary>
        /// maximum threads for net bios
        /// </summary>
        private const int MAXTHREAD  = 28;

        /// <summary>
        /// string timeout value
        /// </summary>
        private const int TIMEOUT = 1000;

        /// <summary>
        /// error message box timeout for ldap/domain
        /// </summary>
        private const int DOMAIN_TIMEOUT = 60;

        /// <summary>
        /// configure operation is success
        /// </summary>
        private int CFGOPER_NOERR = 0;

        /// <summary>
        /// configure ini file is not exist
        /// </summary>
        private int CFGINI_NOEXIST = 2;

        /// <summary>
        /// maximum subnet number in one configuartion
        /// </summary>
        public int MAX_SUBNETS = 32;

        /// <summary>
        /// ip place holder string
        /// </summary>
        public const string IPFORMATSTRING = "---.---.---.---";
        #endregion constants

        /// <summary>
        /// cancel handlers of the running scan
        /// </summary>
        private event CancelScanHandler stopEvent;

        /// <summary>
        /// define timer event
        /// </summary>
        private event EventHandler timerEvent;

        /// <summary>
        /// notification when the machine info list changed
        /// </summary>
        public delegate void MachineInfoListChangeEvent();

        #region VARIABE

        /// <summary>
        /// Shared by every instance and handed directly to the SNMP, domain and LDAP configuration
        /// dialogs. Entry points assign it before the form is constructed, and the constructor
        /// reads it at once through RefreshGUIByCurrentScansettings, so it must be non-null by
        /// then. While CanScan is true in an interactive dialog, the 40 ms button refresh copies
        /// the checkboxes and scope rows back into it, so it follows the GUI between saves.
        /// </summary>
        public static INIReaderAPI.SCANSettings scansettings = null;

        /// <summary>
        /// Vertical distance in pixels between label14 and label9. SwitchDialogVersion measures it
        /// once and then stores it with the sign of the last switch: negative after collapsing,
        /// positive after expanding.
        /// </summary>
        private int _displacement = 0;
        /// <summary>
        /// True while the discovery option rows are hidden and the form is shortened by the
        /// displacement.
        /// </summary>
        private bool _isSimplifiedDialog = false;
        /// <summary>
        /// Set when the IPMI, AMT and virtual host checkboxes are hidden by license, so
        /// SwitchDialogVersion does not make them visible again.
        /// </summary>
        private bool _isDisableFeatures = false;
        /// <summary>
        /// Tracks the pointer over the Advanced button, so SwitchDialog only moves the pointer
        /// along with the button when the pointer was on it.
        /// </summary>
        private bool _isCursorOverAdvBtn = false;

        /// <summary>
        /// Independent copy of scansettings taken after every load or save by
        /// BackupCurrentScanSettings. Any difference from it counts as unsaved edits: it enables
        /// Save and triggers the save prompts on selection change, scheduling and closing.
        /// </summary>
        public static INIReaderAPI.SCANSettings scansettingsBackup = null;

        /// <summary>
        /// MUTEXNAME is not thread safe
        /// need new method
        /// </summary>
        private static string g_MUTEXNAME = "6568543201-1784834711-10478686961-618436611-618436611";

        /// <summary>
        /// use this to syncronize the threads
        /// </summary>
        private static Mutex g_Mutex = new Mutex( false, g_MUTEXNAME );
        #endregion VARIABE


        #region Operation info

        /// <summary>
        /// follow the number sequence for the operations
        /// 0  - idle
        /// 1  - ping scan
        /// 2  - NetBIOS scan
        /// 3  - fingerprint analysis using SNMP
        /// 4  - fingerprint analysis using nmap
        /// 5  - SNMP scan
        /// 6  - NTDomain scan
        /// 7  - LDAP scan
        /// 8  - CBA8 scan 
        /// 9  - IPMI scan
        /// 10 - AMT scan
        /// 11 - VH scan
        /// 12  - update the database
        /// 13 - finger print over
        /// </summary>
        public ScanOverEventHandler scanoverEvent;

        /// <summary>
        /// current scab operation ID
        /// </summary>
        public int currentSCANOPER = 0;

        /// <summary>
        /// current number, which has been found
        /// cba discovery
        /// </summary>
        private int mach_CBA_Found = 0;

        /// <summary>
        /// number of the scan done
        /// </summary>
        private int nScanDone = 0;

        /// <summary>
        /// number of the work thread
        /// </summary>
        private int nWorkThread = 0;

        /// <summary>
        /// Total number of the scane items
        /// </summary>
        private int nTotalMachine = 0;

        /// <summary>
        /// initial subnetinfo
        /// </summary>
        private IPUtil.subnetInfo CurrentScanOfSubnet = null;

        /// <summary>
        /// indicate whether enable PDS2
        /// </summary>
        private bool bEnablePDS2 = false;

        /// <summary>
        /// true , if you want to cancel the scan
        /// </summary>
        public bool bCancelScan = false;

        #endregion Operation info

        #region vaiables

        public bool bDoIPMIDiscovery = false;
        public bool bDoAMTDiscovery = false;
        public bool bDoVHDiscovery = false;

        /// <summary>
        /// devices found by the scan
        /// </summary>
        public System.Collections.Generic.List<IPUtil._MachineInfo> machineInfoList = new System.Collections.Generic.List<IPUtil._MachineInfo>();

        /// <summary>
        /// index of the next subnet to scan
        /// </summary>
        private int nNextSubnet = -1;

        /// <summary>
        /// index of the last added machine info
        /// </summary>
        private int nMachineInfoIndex = -1;

        /// <summary>
        /// number of addresses in the ping scan
        /// </summary>
        private int totalScanItems;

        /// <summary>
        /// number of addresses already pinged
        /// </summary>
        private int scanItemsFound;

        /// <summary>
        /// pinger of the ping scan
        /// </summary>
        private UddPing.IcmpBatchPinger batchPinger;

        /// <summary>
        /// Subscribed only for the ping step, from DoScanning_PING to
        /// PING_CompletedEventHandler_UI, so list-change notifications move the found count and
        /// progress bar only during ping.
        /// </summary>
        private MachineInfoListChangeEvent machineInfoListChangeEventHandler;

        /// <summary>
        /// subnet mask of each ip given to nmap
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> nmapIpSubnetLookup;

        /// <summary>
        /// Lower bar position used when a step starts and when the heartbeat wraps around; the
        /// upper bound lives on the status form's own progress bar.
        /// </summary>
        private int ProgressBar_MIN = 1;

        /// <summary>
        /// Reads and writes the status form's bar Maximum directly, so a step that changes it, as
        /// DoScan_AMT does, affects every later step until the value is put back.
        /// </summary>
        private int ProgressBar_MAX
        {
            get
            {
                return scanstatusform.progressBarScanningStatus.Maximum;
            }
            set
            {
                scanstatusform.progressBarScanningStatus.Maximum = value;
            }
        }

        /// <summary>
        /// Gate for the state machine: scanOperationTimerTick does nothing while it is false.
        /// ResetEnvironment clears it when a step starts;
        /// RefreshScanStatusUIPrepareNextScanningOperation and
        /// RefreshScanStatusUIAfterCancelScanning set it when a step ends. Every step that calls
        /// ResetEnvironment has to end through one of those two, or the following state never runs.
        /// </summary>
        public bool currentSCANOPERover = true;

        /// <summary>
        /// Index of the configuration whose settings the GUI shows, or -1. Mouse and key handlers
        /// compare it with the current selection to decide whether to offer saving the previous
        /// configuration before loading the new one.
        /// </summary>
        private int lastSelectedConfigurationIndex = -1;

        /// <summary>
        /// Ticks every TIMEOUT ms. It drives the progress heartbeat, cancel forwarding, the NT
        /// domain timer event and the delayed exit of a scheduled run.
        /// </summary>
        private System.Windows.Forms.Timer scheduletaskTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// While false, scanning is blocked and the Closing handler cancels any attempt to close
        /// the form.
        /// </summary>
        private bool canScan = true;

        /// <summary>
        /// Setting it re-evaluates Scan Now and Schedule Task and enables Close only when scanning
        /// is allowed, so a caller can lock the dialog open during outside work.
        /// </summary>
        public bool CanScan
        {
            get
            {
                return canScan;
            }
            set
            {
                canScan = value;
                EnableScanNowScheduleTaskButt();
                btnClose.Enabled = canScan;
            }
        }
        #endregion End, variables

        #region WindowsControls
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox CBADiscovery;
        private System.Windows.Forms.CheckBox NetworkScan;
        private System.Windows.Forms.CheckBox TCPFingerPrint;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox IPAddrMask;
        private System.Windows.Forms.Button ScheduleTask;
        private System.Windows.Forms.CheckBox LDAP;
        private System.Windows.Forms.CheckBox NTDomain;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.CheckBox LDAP_FILTERBYIP;
        private System.Windows.Forms.CheckBox NT_DOMAIN_FILTERBYIP;
        private System.Windows.Forms.CheckBox includepds2;
        private System.Windows.Forms.CheckBox cbIPMI;
        private System.Windows.Forms.CheckBox cbAMT;
        private System.Windows.Forms.CheckBox cbVH;

		private System.Windows.Forms.CheckBox checkBoxSNMP;
		private System.Windows.Forms.Button btnSNMPConfigure;

        private System.Windows.Forms.Timer checkSubnetCountTimer;
        private System.Windows.Forms.Button btnNewConfiguration;

        private System.Windows.Forms.Timer scanOperationTimer;
        private System.Windows.Forms.Timer releaseMemoryTimer;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnSaveConfiguration;
        private System.Windows.Forms.Button btnRenameConfiguration;
        private System.Windows.Forms.Button btnDeleteConfiguration;
        private System.Windows.Forms.Button btnNTDomainConfiguration;
        private System.Windows.Forms.Button btnLDAPConfiguration;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.TextBox txtEndingIP;
        private System.Windows.Forms.TextBox txtStartingIP;
        private System.Windows.Forms.Button btnAddScanningScope;
        private System.Windows.Forms.Button btnRemoveScanningScope;
        //the treeview container for all scan scope and detailed info
        private UDDListview lvScanningScope;
        //the treeview container for all named configruation files
        private UDDListview lvScanningConfiguration;
        private System.Windows.Forms.Button btnScanNow;
        private System.ComponentModel.IContainer components;

        #endregion WindowsControls
        private System.Windows.Forms.Button btnAdvanced;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Makes ExecuteUDDAdvanced run at most once per form instance, on the first Load.
        /// </summary>
        private bool _isExecutedUDDAdvanced = false;
        #region constructor
        /// <summary>
        /// Order matters here: InitializeEx fills the controls from scansettings before either
        /// branch runs. In scheduled mode the scan is started straight away from the task's stored
        /// settings and the configuration list is never loaded. Otherwise the list is loaded, which
        /// selects the first configuration or creates a new one. Button states and license-based
        /// hiding come last because they depend on the loaded selection and settings.
        /// </summary>
        public _DiscMainWnd()
        {
            InitializeComponent();
            InitializeEx();

            // isScheduledTask is static and is set by BackgroundMain before this constructor runs.
            if (isScheduledTask == true)
            {
                /*
                 * called by agent scheduled task
                 * only start scan
                 */
                DoScheduledTask();
            }
            else
            {
                /*
                 * called by init agent
                 */
                initializeLVScanningConfiguration();
            }
            // Enable states are computed once here and afterwards every 40 ms by
            // checkSubnetCountTimer in interactive mode.
            EnableButtons();
            DisableFeaturesBasedOnLicense();
            // Name editing follows the static edit right and replaces the designer's default of
            // true.
            lvScanningConfiguration.LabelEdit = _canEdit;
        }
        //do the clenup memory
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /*
         * second part for the constructor ,because
         * most parameters are got from outside
         * so these part of operation must be done
         * out of the constructor
         */
        private void InitializeEx()
        {
            // Fills the scope list and the checkboxes from the static settings and takes the first
            // backup, before any configuration is selected.
            RefreshGUIByCurrentScansettings();

            // The object only answers whether PDS2 discovery is available; the answer gates the
            // include-PDS2 checkbox in SetCBADiscGroupStatus.
            CBADiscovery cs = new CBADiscovery();
            bEnablePDS2 = cs.csEnableDoPDS2();
            // Selects the first predefined subnet mask; its TextChanged handler may recalculate
            // the ending address.
            IPAddrMask.SelectedIndex = 0;
            // One-second heartbeat; see scheduletaskTimerTick for what each tick does.
            scheduletaskTimer.Interval = TIMEOUT;
            scheduletaskTimer.Enabled = true;
            scheduletaskTimer.Tick+= new System.EventHandler(scheduletaskTimerTick);
            // The 40 ms refresh, which also copies the GUI into scansettings, only runs for an
            // interactive dialog, never for a scheduled run.
            checkSubnetCountTimer.Enabled = (isScheduledTask != true);
        }
        #endregion constructor

        private void unInitializeTimer()
        {
            scheduletaskTimer.Enabled = false;
            scheduletaskTimer.Tick -= new System.EventHandler(scheduletaskTimerTick);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(_DiscMainWnd));
			this.NTDomain = new System.Windows.Forms.CheckBox();
			this.LDAP = new System.Windows.Forms.CheckBox();
			this.CBADiscovery = new System.Windows.Forms.CheckBox();
			this.NetworkScan = new System.Windows.Forms.CheckBox();
			this.TCPFingerPrint = new System.Windows.Forms.CheckBox();
			this.btnScanNow = new System.Windows.Forms.Button();
			this.ScheduleTask = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.txtEndingIP = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtStartingIP = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.btnAddScanningScope = new System.Windows.Forms.Button();
			this.btnRemoveScanningScope = new System.Windows.Forms.Button();
			this.IPAddrMask = new System.Windows.Forms.ComboBox();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.label9 = new System.Windows.Forms.Label();
			this.label14 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.LDAP_FILTERBYIP = new System.Windows.Forms.CheckBox();
			this.scanOperationTimer = new System.Windows.Forms.Timer(this.components);
			this.NT_DOMAIN_FILTERBYIP = new System.Windows.Forms.CheckBox();
			this.btnNTDomainConfiguration = new System.Windows.Forms.Button();
			this.btnLDAPConfiguration = new System.Windows.Forms.Button();
			this.btnNewConfiguration = new System.Windows.Forms.Button();
			this.btnSaveConfiguration = new System.Windows.Forms.Button();
			this.btnDeleteConfiguration = new System.Windows.Forms.Button();
			this.btnRenameConfiguration = new System.Windows.Forms.Button();
			this.releaseMemoryTimer = new System.Windows.Forms.Timer(this.components);
			this.checkSubnetCountTimer = new System.Windows.Forms.Timer(this.components);
			this.includepds2 = new System.Windows.Forms.CheckBox();
			this.cbIPMI = new System.Windows.Forms.CheckBox();
			this.cbAMT = new System.Windows.Forms.CheckBox();
			this.cbVH = new System.Windows.Forms.CheckBox();
			this.checkBoxSNMP = new System.Windows.Forms.CheckBox();
			this.btnSNMPConfigure = new System.Windows.Forms.Button();
			this.btnAdvanced = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lvScanningConfiguration = new UDDListview();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.lvScanningScope = new UDDListview();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// NTDomain
			// 
			resources.ApplyResources(this.NTDomain, "NTDomain");
			this.NTDomain.Name = "NTDomain";
			this.NTDomain.Click += new System.EventHandler(this.NTDomain_Click);
			// 
			// LDAP
			// 
			resources.ApplyResources(this.LDAP, "LDAP");
			this.LDAP.Name = "LDAP";
			this.LDAP.Click += new System.EventHandler(this.LDAP_Click);
			// 
			// CBADiscovery
			// 
			resources.ApplyResources(this.CBADiscovery, "CBADiscovery");
			this.CBADiscovery.Name = "CBADiscovery";
			this.CBADiscovery.Click += new System.EventHandler(this.CBADiscovery_Click);
			// 
			// NetworkScan
			// 
			resources.ApplyResources(this.NetworkScan, "NetworkScan");
			this.NetworkScan.Name = "NetworkScan";
			this.NetworkScan.Click += new System.EventHandler(this.NetworkScan_Click);
			// 
			// TCPFingerPrint
			// 
			resources.ApplyResources(this.TCPFingerPrint, "TCPFingerPrint");
			this.TCPFingerPrint.Name = "TCPFingerPrint";
			// 
			// btnScanNow
			// 
			resources.ApplyResources(this.btnScanNow, "btnScanNow");
			this.btnScanNow.Name = "btnScanNow";
			this.btnScanNow.Click += new System.EventHandler(this.btnScanNow_Click);
			// 
			// ScheduleTask
			// 
			resources.ApplyResources(this.ScheduleTask, "ScheduleTask");
			this.ScheduleTask.Name = "ScheduleTask";
			this.ScheduleTask.Click += new System.EventHandler(this.ScheduleTask_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// txtEndingIP
			// 
			resources.ApplyResources(this.txtEndingIP, "txtEndingIP");
			this.txtEndingIP.Name = "txtEndingIP";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtStartingIP
			// 
			resources.ApplyResources(this.txtStartingIP, "txtStartingIP");
			this.txtStartingIP.Name = "txtStartingIP";
			this.txtStartingIP.TextChanged += new System.EventHandler(this.txtStartingIP_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// btnAddScanningScope
			// 
			resources.ApplyResources(this.btnAddScanningScope, "btnAddScanningScope");
			this.btnAddScanningScope.Name = "btnAddScanningScope";
			this.btnAddScanningScope.Click += new System.EventHandler(this.btnAddScanningScope_Click);
			// 
			// btnRemoveScanningScope
			// 
			resources.ApplyResources(this.btnRemoveScanningScope, "btnRemoveScanningScope");
			this.btnRemoveScanningScope.Name = "btnRemoveScanningScope";
			this.btnRemoveScanningScope.Click += new System.EventHandler(this.btnRemoveScanningScope_Click);
			// 
			// IPAddrMask
			// 
			resources.ApplyResources(this.IPAddrMask, "IPAddrMask");
			this.IPAddrMask.Items.AddRange(new object[] {
            resources.GetString("IPAddrMask.Items"),
            resources.GetString("IPAddrMask.Items1"),
            resources.GetString("IPAddrMask.Items2")});
			this.IPAddrMask.Name = "IPAddrMask";
			this.IPAddrMask.TextChanged += new System.EventHandler(this.IPAddrMask_TextChanged);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.Name = "btnClose";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// btnHelp
			// 
			resources.ApplyResources(this.btnHelp, "btnHelp");
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// label14
			// 
			resources.ApplyResources(this.label14, "label14");
			this.label14.Name = "label14";
			// 
			// label17
			// 
			this.label17.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label17, "label17");
			this.label17.Name = "label17";
			// 
			// LDAP_FILTERBYIP
			// 
			resources.ApplyResources(this.LDAP_FILTERBYIP, "LDAP_FILTERBYIP");
			this.LDAP_FILTERBYIP.Name = "LDAP_FILTERBYIP";
			// 
			// scanOperationTimer
			// 
			this.scanOperationTimer.Enabled = true;
			this.scanOperationTimer.Tick += new System.EventHandler(this.scanOperationTimerTick);
			// 
			// NT_DOMAIN_FILTERBYIP
			// 
			resources.ApplyResources(this.NT_DOMAIN_FILTERBYIP, "NT_DOMAIN_FILTERBYIP");
			this.NT_DOMAIN_FILTERBYIP.Name = "NT_DOMAIN_FILTERBYIP";
			// 
			// btnNTDomainConfiguration
			// 
			resources.ApplyResources(this.btnNTDomainConfiguration, "btnNTDomainConfiguration");
			this.btnNTDomainConfiguration.Name = "btnNTDomainConfiguration";
			this.btnNTDomainConfiguration.Click += new System.EventHandler(this.btnNTDomainConfiguration_Click);
			// 
			// btnLDAPConfiguration
			// 
			resources.ApplyResources(this.btnLDAPConfiguration, "btnLDAPConfiguration");
			this.btnLDAPConfiguration.Name = "btnLDAPConfiguration";
			this.btnLDAPConfiguration.Click += new System.EventHandler(this.ldapsettings_Click);
			// 
			// btnNewConfiguration
			// 
			resources.ApplyResources(this.btnNewConfiguration, "btnNewConfiguration");
			this.btnNewConfiguration.Name = "btnNewConfiguration";
			this.btnNewConfiguration.Click += new System.EventHandler(this.btnNewConfiguration_Click);
			// 
			// btnSaveConfiguration
			// 
			resources.ApplyResources(this.btnSaveConfiguration, "btnSaveConfiguration");
			this.btnSaveConfiguration.Name = "btnSaveConfiguration";
			this.btnSaveConfiguration.Click += new System.EventHandler(this.btnSaveConfiguration_Click);
			// 
			// btnDeleteConfiguration
			// 
			resources.ApplyResources(this.btnDeleteConfiguration, "btnDeleteConfiguration");
			this.btnDeleteConfiguration.Name = "btnDeleteConfiguration";
			this.btnDeleteConfiguration.Click += new System.EventHandler(this.btnDeleteConfiguration_Click);
			// 
			// btnRenameConfiguration
			// 
			resources.ApplyResources(this.btnRenameConfiguration, "btnRenameConfiguration");
			this.btnRenameConfiguration.Name = "btnRenameConfiguration";
			this.btnRenameConfiguration.Click += new System.EventHandler(this.btnRenameConfiguration_Click);
			// 
			// releaseMemoryTimer
			// 
			this.releaseMemoryTimer.Enabled = true;
			this.releaseMemoryTimer.Interval = 20000;
			this.releaseMemoryTimer.Tick += new System.EventHandler(this.releaseMemoryTimerTick);
			// 
			// checkSubnetCountTimer
			// 
			this.checkSubnetCountTimer.Interval = 40;
			this.checkSubnetCountTimer.Tick += new System.EventHandler(this.checkSubnetCountTimerTick);
			// 
			// includepds2
			// 
			resources.ApplyResources(this.includepds2, "includepds2");
			this.includepds2.Name = "includepds2";
			// 
			// cbIPMI
			// 
			resources.ApplyResources(this.cbIPMI, "cbIPMI");
			this.cbIPMI.Name = "cbIPMI";
			// 
			// cbAMT
			// 
			resources.ApplyResources(this.cbAMT, "cbAMT");
			this.cbAMT.Name = "cbAMT";
			// 
			// cbVH
			// 
			resources.ApplyResources(this.cbVH, "cbVH");
			this.cbVH.Name = "cbVH";
			// 
			// checkBoxSNMP
			// 
			resources.ApplyResources(this.checkBoxSNMP, "checkBoxSNMP");
			this.checkBoxSNMP.Name = "checkBoxSNMP";
			this.checkBoxSNMP.CheckedChanged += new System.EventHandler(this.checkBoxSNMP_CheckedChanged);
			// 
			// btnSNMPConfigure
			// 
			resources.ApplyResources(this.btnSNMPConfigure, "btnSNMPConfigure");
			this.btnSNMPConfigure.Name = "btnSNMPConfigure";
			this.btnSNMPConfigure.Click += new System.EventHandler(this.btnSNMPConfigure_Click);
			// 
			// btnAdvanced
			// 
			resources.ApplyResources(this.btnAdvanced, "btnAdvanced");
			this.btnAdvanced.Name = "btnAdvanced";
			this.btnAdvanced.MouseLeave += new System.EventHandler(this.btnAdvanced_MouseLeave);
			this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
			this.btnAdvanced.MouseEnter += new System.EventHandler(this.btnAdvanced_MouseEnter);
			// 
			// label7
			// 
			this.label7.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// lvScanningConfiguration
			// 
			this.lvScanningConfiguration.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4});
			this.lvScanningConfiguration.FullRowSelect = true;
			this.lvScanningConfiguration.HideSelection = false;
			this.lvScanningConfiguration.LabelEdit = true;
			resources.ApplyResources(this.lvScanningConfiguration, "lvScanningConfiguration");
			this.lvScanningConfiguration.MultiSelect = false;
			this.lvScanningConfiguration.Name = "lvScanningConfiguration";
			this.lvScanningConfiguration.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.lvScanningConfiguration.UseCompatibleStateImageBehavior = false;
			this.lvScanningConfiguration.View = System.Windows.Forms.View.Details;
			this.lvScanningConfiguration.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvScanningConfiguration_AfterLabelEdit);
			this.lvScanningConfiguration.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvScanningConfiguration_MouseUp);
			this.lvScanningConfiguration.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lvScanningConfiguration_KeyUp);
			// 
			// columnHeader4
			// 
			resources.ApplyResources(this.columnHeader4, "columnHeader4");
			// 
			// lvScanningScope
			// 
			this.lvScanningScope.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
			this.lvScanningScope.FullRowSelect = true;
			this.lvScanningScope.HideSelection = false;
			resources.ApplyResources(this.lvScanningScope, "lvScanningScope");
			this.lvScanningScope.Name = "lvScanningScope";
			this.lvScanningScope.UseCompatibleStateImageBehavior = false;
			this.lvScanningScope.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// columnHeader3
			// 
			resources.ApplyResources(this.columnHeader3, "columnHeader3");
			// 
			// _DiscMainWnd
			// 
			this.AcceptButton = this.btnScanNow;
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnClose;
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.btnAdvanced);
			this.Controls.Add(this.TCPFingerPrint);
			this.Controls.Add(this.checkBoxSNMP);
			this.Controls.Add(this.cbAMT);
			this.Controls.Add(this.cbIPMI);
			this.Controls.Add(this.cbVH);
			this.Controls.Add(this.includepds2);
			this.Controls.Add(this.btnRenameConfiguration);
			this.Controls.Add(this.btnDeleteConfiguration);
			this.Controls.Add(this.btnSaveConfiguration);
			this.Controls.Add(this.btnNewConfiguration);
			this.Controls.Add(this.lvScanningConfiguration);
			this.Controls.Add(this.btnLDAPConfiguration);
			this.Controls.Add(this.btnNTDomainConfiguration);
			this.Controls.Add(this.NT_DOMAIN_FILTERBYIP);
			this.Controls.Add(this.LDAP_FILTERBYIP);
			this.Controls.Add(this.label17);
			this.Controls.Add(this.label14);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lvScanningScope);
			this.Controls.Add(this.ScheduleTask);
			this.Controls.Add(this.btnScanNow);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtStartingIP);
			this.Controls.Add(this.txtEndingIP);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.btnAddScanningScope);
			this.Controls.Add(this.btnRemoveScanningScope);
			this.Controls.Add(this.IPAddrMask);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.LDAP);
			this.Controls.Add(this.CBADiscovery);
			this.Controls.Add(this.NetworkScan);
			this.Controls.Add(this.NTDomain);
			this.Controls.Add(this.btnSNMPConfigure);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "_DiscMainWnd";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this._DiscMainWnd_Load);
			this.Closed += new System.EventHandler(this._DiscMainWnd_Closed);
			this.VisibleChanged += new System.EventHandler(this._DiscMainWnd_VisibleChanged);
			this.Closing += new System.ComponentModel.CancelEventHandler(this._DiscMainWnd_Closing);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this._DiscMainWnd_HelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();

        }
        #endregion Windows Form Designer generated code

        #region real operation 


        #region controls opertion

        /// <summary>
        /// this id can be used by derived objects
        /// </summary>
        private CyviVia.ManagementSuite.WinConsole.Help.HelpIDs helpid_discmainForm = CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.DALSALOR_DISCOVERY_DLG;

        /// <summary>
        /// Static, so a help topic can be opened without a form instance; the help button and F1
        /// both come through here.
        /// </summary>
        public static void LaunchHelp(HelpIDs helpid)
        {
            HelpApi.Help.ShowHelp(helpid); ;
        }
        #endregion


        /// <summary>
        /// check whether in scan
        /// </summary>
        /// <returns>true if in scan</returns>
        public bool IsInScan()
        {
            // State 0 is idle and 14 is the end state, set before ScanFinished runs and by
            // RefreshScanStatusUIAfterCancelScanning; every other value means a step is pending or
            // running.
            return currentSCANOPER != 0 && currentSCANOPER != 14;
        }

        #region Scan related


        /// <summary>
        /// reset environment for scan, according to the parameter scan type
        /// </summary>
        /// <param name="statusIndex">the index in the scan status aarry</param>
        /// <param name="count">number of the scan operations</param>
        /// <param name="bNtdomain">number of iteration for the new method</param>
        /// <returns>true , if user want to quit the scan operation based on the step index</returns>
        private bool ScanReset(int statusIndex, int count , bool bNtdomain)
        {
            // A true from ResetEnvironment means the scan was cancelled, so the caller is told not
            // to start. Otherwise the step's status text is shown, and with no servers or LDAP
            // entries (count 0) the step is finished at once with a full bar: status 18 for NT
            // domain, 4 otherwise. Example: LDAP with an empty ldapsettingList gets false after
            // the step is marked done, so no search starts and the next tick moves on.
            if ( ResetEnvironment() )
            {                
                return false;
            }

            RefreshScanStatusUIForCurrentScanningOperation(this.ProgressBar_MIN, statusIndex);
            if (count == 0)
            {
                if (bNtdomain == true)
                {
                    RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX, 18);                    
                }
                else
                {
                    RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX, 4);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// this function must be called before doing any thread operation
        /// for Netbios operation only
        /// </summary>
        /// <returns>true if you want to cancel, false else</returns>
        private bool ResetEnvironment()
        {
            // Must run at the start of every step. On cancel it only refreshes the cancelled UI
            // and reports true, leaving all counters as they were. Otherwise nTotalMachine
            // snapshots the list size: NetBIOS and SNMP take targets from the front and append
            // their results at the back, and this bound keeps them from scanning their own
            // results.
            if ( bCancelScan == true )
            {                
                RefreshScanStatusUIAfterCancelScanning();                
                return true;
            }

            // set progress bar
            nTotalMachine = machineInfoList.Count;
            nMachineInfoIndex = -1;
            // -1 makes the next GetCurrentScanSubnet load the first subnet again, so each step
            // walks the subnets from the start.
            nNextSubnet =  -1;
            nWorkThread = 0;
            nScanDone   =  0;
            mach_CBA_Found = 0;

            // Holds the state machine on the current step until its completion handler marks it
            // over.
            currentSCANOPERover = false;

            scanstatusform.btnStopScanning.Enabled = true;
            scanstatusform.SetLabel10Font(false);
            return false;
        }
        
        #endregion Scan related

        #region UI
        /// <summary>
        /// Confirmation of scan
        /// </summary>
        /// <returns>DialogResult.Yes, if you want to scan</returns>
        private bool ProceedforCBAandPDS2()
        {
            bool r = true;
            // Only CBA or PDS2 discovery needs confirmation; the message box defaults to No, so
            // pressing Enter declines.
            if (this.CBADiscovery.Checked || this.includepds2.Checked )
            {
                DialogResult res = MessageBox.Show(this, Resources.GetString("CBAPDSWARN"),
                    Resources.GetString("MSGBOXTITLE"), MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2 );

                if (res == DialogResult.No)
                    r = false;
            }

            return r;
        }
        #region Event Handlers

        /// <summary>
        /// do the disocovery 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventargs</param>
        private void btnScanNow_Click(object sender, System.EventArgs e)
        {
            if ( this.ProceedforCBAandPDS2() == true )
            {
                // Forces a collection before a new scan fills machineInfoList again.
                ReleaseMemory();
                // The selected configuration is saved from the GUI first; a failed save, or no
                // selection at all, aborts the scan before anything starts.
                if (!SaveModifyingConfig(GetSelectedConfig()))
                {
                    return;
                }
                // Only sets state 1; the work begins on the next tick of scanOperationTimer, which
                // keeps firing while ShowDialog below runs its modal message loop.
                StartScanning();
                try
                {
                    scanstatusform.discMainWnd = this;
                    scanstatusform.lblConfigurationName.Text = GetSelectedConfigureName();
                    scanstatusform.btnStopScanning.Text = Resources.GetString("STOPSCAN");
                    scanstatusform.ShowDialog();
                }
                catch
                { }            
            }
         }

        /// <summary>
        /// get next ip 
        /// </summary>
        /// <returns>next ip</returns>
        private string GetNextTargetIP()
        {
            string ip;
            // Walks every address of every subnet in order, moving to the next subnet when the
            // current one runs dry. The lock is reentrant, so the recursive call inside it is
            // allowed. Example: subnet A with two addresses and B with one yield a1, a2, b1, then
            // String.Empty. Without ResetEnvironment first, the walk continues from where the
            // previous step left off.
            lock (this)
            {
                if (CurrentScanOfSubnet != null)
                {
                    ip = CurrentScanOfSubnet.GetNextAddress();
                    // Null or empty from GetNextAddress means this subnet is exhausted.
                    if (ip != null && ip.Length > 0)
                    {
                        return ip;
                    }
                }

                if (GetCurrentScanSubnet() == false)
                {
                    // All subnets are consumed; callers loop until they see an empty string.
                    return String.Empty;
                }

                return GetNextTargetIP();
            }
        }

        #endregion Event Handlers

        #region network / operation
            
        /// <summary>
        /// ATTACH EventHandler for netbios scan
        /// </summary>
        /// <param name="netbios">handler for the netbios network objects</param>
        private void  NetBIOSEventAttach( CNetBIOSUtils netbios )
        {
           // Attached once per lookup in DoNetBIOS; the finish event is what chains the next
           // lookup.
           netbios.scanFinishedEventHandlers +=  new ScanFinishedEventHandler(NetBIOSScanFinishedEventHandler);
        }

        /// <summary>
        /// detach the EventHandler for netbios scan
        /// </summary>
        /// <param name="netbios">handler for the netbios network objects</param>
        private void NetBIOSEventDetach( CNetBIOSUtils netbios )
        {
            netbios.scanFinishedEventHandlers -= new ScanFinishedEventHandler(NetBIOSScanFinishedEventHandler);
        }

        #endregion network / operation

        #region OPERAION and RESULT
        /// <summary>
        /// add the machine infomation to the listview
        /// </summary>
        /// <param name="machinfo">machine infomation</param>
        /// <param name="flag">0 , adding one more item
        ///                    1 , adding at the existing index
        /// </param>
        private void AddItemtoMachineList( IPUtil._MachineInfo machinfo , int flag )
        {
            string strMachineInfoId;
            int nMachinesFound;
            string strMachineFound;
            lock ( this )
            {
                nMachineInfoIndex ++;
                strMachineInfoId = nMachineInfoIndex.ToString();                
                if ( flag == 0 )
                {
                    machinfo.strId = strMachineInfoId;
                }
                machineInfoList.Add( machinfo );

                nMachinesFound = nMachineInfoIndex + 1;

                strMachineFound = nMachinesFound.ToString();

                scanstatusform.lblDevicesFoundNumber.Text = strMachineFound;
            }
        }
        /// <summary>
        /// get netbios list ,wrapper
        /// </summary>
        /// <returns>mahinfo member is alway not null</returns>
        private bool GetCurrentScanSubnet()
        {
            bool r = false;

            lock ( this )
            {
                // Pre-increments nNextSubnet, so after ResetEnvironment (-1) the first call loads
                // index 0. ResetScan rewinds the subnet's address walk, which lets several steps
                // go over the same subnets. Once the index passes the end, every later call fails
                // until the index is reset, and CurrentScanOfSubnet keeps pointing at the last
                // subnet.
                if  ( ( ( nNextSubnet = nNextSubnet +1 ) < scansettings.subnetList.Count ) )
                {
                    CurrentScanOfSubnet = (IPUtil.subnetInfo)scansettings.subnetList[nNextSubnet];
                    CurrentScanOfSubnet.ResetScan();
                    r = true;
                }
            }

            return r;
        }
        /// <summary>
        /// get next not null target
        /// </summary>
        /// <returns>mahinfo member is alway not null</returns>
        private IPUtil._MachineInfo GetNextTarget()
        {
            // Takes targets from the front of machineInfoList. Once nScanDone reaches
            // nTotalMachine it returns null even though the list still holds the results appended
            // by finished lookups, which is what ends the NetBIOS and SNMP chains.
            if ( nScanDone >= nTotalMachine || machineInfoList.Count <= 0 || nTotalMachine == 0 )
            {
                return null;
            }

            IPUtil._MachineInfo r = (IPUtil._MachineInfo)machineInfoList[0];

            // Removing the head shifts every element, so the list works as a queue whose tail
            // holds completed results.
            machineInfoList.RemoveAt( 0 );

            return r;
        }
        /// <summary>
        /// mahinfo member is alway not null
        /// </summary>
        /// <returns></returns>
        private IPUtil._MachineInfo GetSpecTarget( int index )
        {
            // Null for an index past the end, for example index 3 in a list of three.
            if ( machineInfoList.Count < index + 1 )
            {
                return null;
            }

            return (IPUtil._MachineInfo)machineInfoList[index];
        }

        /// <summary>
        /// treats unknown as the same to handle dhcp devices
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="other"></param>
        private static void OverwriteConditionally(ref string dest, string other)
        {
            // Values starting with UNKNOWN never replace what is stored. Otherwise a non-empty
            // value replaces dest, and an empty value is only copied when dest is empty as well.
            // Example: dest "PC1" stays "PC1" for "UNKNOWN" or "", but becomes "PC2" for "PC2".
            if (!other.StartsWith("UNKNOWN"))
            {
                if (String.IsNullOrEmpty(dest))
                {
                    dest = other;
                }
                else if (!String.IsNullOrEmpty(other))
                {
                    dest = other;
                }
            }
        }

        /// <summary>
        /// remove the same network device by original index
        /// avoiding make the list held so big trunk
        /// that the application used memory will be really big
        /// </summary>
        /// <param name="newItem">machine info object</param>
        /// <returns>true if merge was done</returns>
        private bool MergeInfo(IPUtil._MachineInfo newItem)
        {
            // Linear scan of the whole list, so merging n devices one by one costs on the order of
            // n squared comparisons; isEqual decides identity and only the first match is updated.
            int nLisCount = machineInfoList.Count;            
            for ( int i = 0; i < nLisCount ; i++ )
            {
                IPUtil._MachineInfo origItem = GetSpecTarget( i );

                if (origItem.isEqual(newItem))
                {
                    // handle null names and others
                    if (origItem.strDeviceName == null || origItem.strDeviceName.Length == 0)
                    {
                        // The name is only filled when the stored one is empty, so a device keeps
                        // the first real name it was given.
                        OverwriteConditionally(ref origItem.strDeviceName, newItem.strDeviceName);
                    }

                    OverwriteConditionally(ref origItem.strIPAddress, newItem.strIPAddress);
                    OverwriteConditionally(ref origItem.strSubnetMask, newItem.strSubnetMask);
                    OverwriteConditionally(ref origItem.strOSDescr, newItem.strOSDescr);
                    OverwriteConditionally(ref origItem.strJoinedGroup, newItem.strJoinedGroup);
                    // only overwrite CBA found if the new item contains cba info
                    // this handles the special case where merge is based on IP address
                    if (newItem.strCBApresent.Equals("Y"))
                        OverwriteConditionally(ref origItem.strCBApresent, newItem.strCBApresent);
                    OverwriteConditionally(ref origItem.strHasInventoryScan, newItem.strHasInventoryScan);
                    OverwriteConditionally(ref origItem.strUserName, newItem.strUserName);
                    OverwriteConditionally(ref origItem.strMACAddress, newItem.strMACAddress);
                    OverwriteConditionally(ref origItem.strDeviceType, newItem.strDeviceType);
                    // The type id only changes for a positive value, so -1 or 0 from a weaker
                    // source does not erase an earlier classification.
                    if (newItem.nDeviceTypeId > 0)
                        origItem.nDeviceTypeId = newItem.nDeviceTypeId;

                    // True tells the caller not to append newItem, because its data went into the
                    // existing entry.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// this function is to fire all the signal from external
        /// and internal objects
        /// </summary>
        protected virtual void FireScanOverEvent()
        {
            // The delegate is copied first, so an unsubscribe between the check and the call
            // cannot leave it null; the form passes itself both as sender and as the last
            // argument.
            ScanOverEventHandler e = scanoverEvent;
            if( e != null )
            {
                e(this, EventArgs.Empty, this);
            }
        }
        #endregion OPERAION and RESULT


        #region schedule
        /// <summary>
        /// check subnet count
        /// </summary>
        private void checkSubnetCountTimerTick(object sender, System.EventArgs e)
        {
            // Runs every 40 ms in interactive mode; EnableButtons also copies the GUI into
            // scansettings, so change detection and the Scan Now state follow edits almost at
            // once.
            EnableButtons();
        }
		#endregion

        #region lvScanningConfiguration

        private void _DiscMainWnd_Closed(object sender, System.EventArgs e)
        {
            // Keeps the shared settings in line with the last GUI state for later launches; a
            // scheduled run has no GUI edits to copy.
            if (!isScheduledTask)
            {
                ResetCurrentScansettingsByGUI(true);
            }

            // Cancels any running step, then blocks the UI thread for TIMEOUT ms before clearing
            // both cancel flags, so worker threads that check bCancelScan during that second still
            // see it set.
            CancelScanning();
            System.Threading.Thread.Sleep(TIMEOUT);
            this.bCancelScan = false;
            // Cleared so a later launch in the same process does not start out already cancelled.
            CbaDiscDll.SetCancelScanFlag(false);
            ReleaseMemory();
        }        
        
        #endregion

        /// <summary>
        /// do the schedule task
        /// this action will take more time , launching the new thread
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void ScheduleTask_Click(object sender, System.EventArgs e)
        {
            if (this.ProceedforCBAandPDS2() == true)
            {
                // The configuration is saved before the task is created, and the task refers to it
                // by its shown name; no selection or a failed save aborts.
                ListViewItem selectedItem = GetSelectedConfig();
                if ((selectedItem == null) || (!SaveModifyingConfig(GetSelectedConfig())))
                {
                    return;
                }
                // Prompts only if the settings still differ from the backup after that save.
                CheckConfigurationSaveStatus();
                Cursor.Current = Cursors.WaitCursor;
                DeviceGroupInfo cs = new DeviceGroupInfo(null);
                // The dialog is hidden while the task is created and closed afterwards whether
                // creation succeeded or not.
                this.Hide();
                int taskid = -1;
                if (!cs.CreateTask(selectedItem.SubItems[0].Text, ref taskid, ConsoleUserIdn))
                {
                    MessageBox.Show(Resources.GetString("SCHEDULETASKERR_2"),
                        Resources.GetString("MSGBOXTITLE"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // Task ids go into the static list, which outlives this form.
                    scheduletaskList.Add(taskid);
                }
                Cursor.Current = Cursors.Default;
                Close();
            }
        }

        /// <summary>
        /// set button
        /// </summary>
        private void CBADiscovery_Click(object sender, System.EventArgs e)
        {
            // PDS2 discovery only applies together with CBA discovery, so unchecking CBA clears
            // PDS2 in both the GUI and the settings.
            if (!this.CBADiscovery.Checked)
            {
                includepds2.Checked = false;
                scansettings.IncludePDS2 = false;
            }
            SetNetworkScanButtonsStatus();
            SetCBADiscGroupStatus();
        }
        /// <summary>
        /// set button
        /// </summary>
        private void NetworkScan_Click(object sender, System.EventArgs e)
        {
            // Fingerprinting and SNMP depend on the network scan; unchecking it clears both and
            // disables the SNMP configure button.
            if (!NetworkScan.Checked)
            {
                scansettings.TCPFingerprint = false;
                TCPFingerPrint.Checked = false;
				checkBoxSNMP.Checked = false;
				scansettings.SNMPDiscovery = false;
				btnSNMPConfigure.Enabled = false;
            }
            SetNetworkScanButtonsStatus();
            SetCBADiscGroupStatus();
        }
        /// <summary>
        /// set button
        /// </summary>
        private void LDAP_Click(object sender, System.EventArgs e)
        {
            // Any toggle of LDAP resets its filter-by-IP option; SetLDAPButtonsStatus then enables
            // the option only when LDAP is checked and scopes exist.
            LDAP_FILTERBYIP.Checked = false;
            SetLDAPButtonsStatus();
        }
        /// <summary>
        /// set button
        /// </summary>
        private void NTDomain_Click(object sender, System.EventArgs e)
        {
            // Same rule as LDAP_Click, for the NT domain filter option.
            NT_DOMAIN_FILTERBYIP.Checked = false;
            SetNetDomainButtonsStatus();
        }
                
        /// <summary>
        /// scan now when schedule task is launched
        /// taskbar will jump to the foreground
        /// the application will be closed automatically
        /// </summary>        
        private void _DiscMainWnd_Load(object sender, System.EventArgs e)
        {
            // A scheduled run keeps a 16 by 16 form at (-1000, -1000) and invisible, so nothing
            // appears on screen while the message loop runs the scan.
            if ( isScheduledTask == true )
            {
                Size = new System.Drawing.Size( 16, 16 );
                Location = new System.Drawing.Point(-1000, -1000);
                StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                this.Visible = false;
            }
            else
            {
                CenterToScreen();
            }

            // Switches to the simplified layout once, after the configuration list was loaded in
            // the constructor.
            if (!_isExecutedUDDAdvanced)
            {
                _isExecutedUDDAdvanced = true;
                ExecuteUDDAdvanced();
            }
        }

        /// <summary>
        /// scan now when schedule task is launched
        /// taskbar will jump to the foreground
        /// the application will be closed automatically
        /// </summary>        
        private void _DiscMainWnd_VisibleChanged(object sender, System.EventArgs e)
        {
            // Any attempt to show the scheduled-run form is undone at once; an interactive form is
            // recentered whenever its visibility changes.
            if ( isScheduledTask == true )
            {
                Visible = false;
            }
            else
            {
                CenterToScreen();
            }

        }

        /// <summary>
        /// close the dialog
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void CheckConfigurationSaveStatus()
        {
            // Compares against the snapshot from the last load or save. Nothing is asked when no
            // configuration is selected, because there would be no item to save into.
            if (!scansettings.isEqual(scansettingsBackup))
            {
                if (GetSelectedConfigIndex() == -1)
                {
                    return;
                }
                DialogResult res = MessageBox.Show(Resources.GetString("PROMPTAFTERCONFIGURCHANGED"),
                    Resources.GetString("MSGBOXTITLE"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (res == DialogResult.Yes)
                {
                    SaveModifyingConfig(GetSelectedConfig());
                }                
            }
        }

        /// <summary>
        /// check whether the ip is in one of the scan subnets
        /// </summary>
        /// <param name="ip">ip address</param>
        /// <returns>true if the ip is in range</returns>
        private bool FilterByIP(string ip)
        {
            // True as soon as any scan subnet contains ip; with an empty subnet list every address
            // is reported as out of range.
            for (int i = 0; i < scansettings.subnetList.Count; i++)
            {
                IPUtil.subnetInfo subnetobj = (IPUtil.subnetInfo) scansettings.subnetList[i];
                bool bInRange = subnetobj.isInRange(ip);
                if (bInRange == true)
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// open ip orgnization dialog
        /// </summary>
        private void btnNTDomainConfiguration_Click(object sender, System.EventArgs e)
        {
            SetDOMAININFO();
        }
        protected void SetDOMAININFO()
        {
            // The dialog receives the shared settings object itself, and its read-only mode
            // follows the static edit right.
            ConfigureDlg cf = new ConfigureDlg(scansettings)
            {
                CanEdit = _canEdit
            };

            cf.ShowDialog();
        }

        protected void SetLDAPINFO()
        {
            // Same arrangement as SetDOMAININFO for the LDAP entries.
            AdCfgDlg cf = new AdCfgDlg(scansettings)
            {
                CanEdit = _canEdit
            };

            cf.ShowDialog();

        }

        /// <summary>
        /// open ldap configure box
        /// </summary>
        private void ldapsettings_Click(object sender, System.EventArgs e)
        {
            SetLDAPINFO();
        }

        /// <summary>
        /// utility: uncheck all checkboxes of the dialog
        /// </summary>
        private void UncheckAllCheckBoxes()
        {
            // set all of the checkboxes
            // to unchecked state
            foreach (Control ctrl in this.Controls)
            {
                // Exact type match over direct children of the form only; every discovery checkbox
                // here is a direct child, added in InitializeComponent.
                if ( ctrl.GetType() == typeof ( System.Windows.Forms.CheckBox ) )
                {
                    ( (System.Windows.Forms.CheckBox)ctrl ).Checked = false;
                }
            }
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            LaunchHelp(helpid_discmainForm);
        }

        private void _DiscMainWnd_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
        {
            // Marked handled so the default help handling does not run as well.
            hlpevent.Handled = true;
            LaunchHelp(helpid_discmainForm);
        }

        /// <summary>
        /// release memory for garbage-colleator-managered pointer
        /// </summary>
        private void ReleaseMemory()
        {
            // Full blocking collection; it runs before a scan, on close, and every 20 s from
            // releaseMemoryTimer while currentSCANOPER is not 0.
            GC.Collect();
        }

        /// <summary>
        /// workaround to prevent system from not getting response time.
        /// /// </summary>
        private void _DiscMainWnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The save prompt runs even when the close is then cancelled because scanning is
            // blocked.
            CheckConfigurationSaveStatus();
            if (canScan == false)
            {
                e.Cancel = true;
            }
        }
		#region SNMP

		private void btnSNMPConfigure_Click(object sender, System.EventArgs e)
		{
			// The SNMP v2 and v3 parameter objects held in scansettings are passed to the form;
			// read-only mode follows the edit right.
			SnmpConfigForm cf = new SnmpConfigForm(scansettings.snmpv2param, scansettings.snmpv3param)
            {
                CanEdit = _canEdit
            };
            cf.ShowDialog();
		}

		private void checkBoxSNMP_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps the configure button in step with the checkbox; SetNetworkScanButtonsStatus
			// additionally requires a selection and the network scan option.
			btnSNMPConfigure.Enabled = this.checkBoxSNMP.Checked;
		}

		#endregion SNMP

        private void ExecuteUDDAdvanced()
        {
            // Always collapses to the simplified layout first. When the loaded configuration uses
            // options the simplified view cannot show, the first item is deselected, every
            // discovery checkbox is cleared and lastSelectedConfigurationIndex becomes -1, so the
            // next selection loads without a save prompt.
            _isSimplifiedDialog = true;
            SwitchDialogVersion(_isSimplifiedDialog);
            if (!scansettings.isSimplified() && lvScanningConfiguration.Items.Count > 0)
            {
                this.lvScanningConfiguration.Items[0].Selected = false;
                this.lvScanningConfiguration.Refresh();
                DisableDiscoveryButtonsStatus();
                lastSelectedConfigurationIndex = -1;
            }
        }

        private void btnAdvanced_Click(object sender, System.EventArgs e)
        {
            SwitchDialog();
        }

        private void btnAdvanced_MouseEnter(object sender, EventArgs e)
        {
            _isCursorOverAdvBtn = true;
        }

        private void btnAdvanced_MouseLeave(object sender, EventArgs e)
        {
            _isCursorOverAdvBtn = false;
        }

        private void SwitchDialog()
        {
            // Flips the layout flag and the label and button texts before resizing, so the texts
            // describe what the button will do next.
            _isSimplifiedDialog = !_isSimplifiedDialog;
            label4.Text = (_isSimplifiedDialog == true ? Resources.GetString("strMORE_text"):Resources.GetString("strLESS_text"));
            btnAdvanced.Text = (_isSimplifiedDialog == true ? Resources.GetString("strMORE"):Resources.GetString("strLESS"));
            // wh is the title bar plus border height; with it the pointer's screen position is
            // turned into an offset from the Advanced button.
            int wh = this.Height - this.ClientSize.Height;
            int x, y;
            {
                Point pt = System.Windows.Forms.Cursor.Position;
                x = pt.X - (this.Left + this.btnAdvanced.Left);
                y = System.Windows.Forms.Cursor.Position.Y - (this.Top + this.btnAdvanced.Top + wh);
                SwitchDialogVersion(_isSimplifiedDialog);
                
                // If the taller form now runs past the bottom of the primary screen's working
                // area, it is recentered vertically, and a pointer that was on the button is moved
                // by the same offsets so it stays over the moved button.
                if (this.Top + this.Height > System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height)
                {
                    this.Top = (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / 2) - (this.Height / 2);
                    if (_isCursorOverAdvBtn)
                    {
                        System.Windows.Forms.Cursor.Position =
                            new Point(
                                this.Left + btnAdvanced.Left + x,
                                this.Top + btnAdvanced.Top + btnAdvanced.Height + y
                                );   
                    }
                }
            }
        }

        private void SwitchDialogVersion(bool isSimplified)
        {
            label14.Visible = !isSimplified;
            NetworkScan.Visible = !isSimplified;
            TCPFingerPrint.Visible = !isSimplified;
            checkBoxSNMP.Visible = !isSimplified;
            btnSNMPConfigure.Visible = !isSimplified;
            NTDomain.Visible = !isSimplified;
            btnNTDomainConfiguration.Visible = !isSimplified;
            NT_DOMAIN_FILTERBYIP.Visible = !isSimplified;
            CBADiscovery.Visible = !isSimplified;
            includepds2.Visible = !isSimplified;
            LDAP.Visible = !isSimplified;
            btnLDAPConfiguration.Visible = !isSimplified;
            LDAP_FILTERBYIP.Visible = !isSimplified;
            if (!_isDisableFeatures)
            {
                cbIPMI.Visible = !isSimplified;
                cbAMT.Visible = !isSimplified;
                cbVH.Visible = !isSimplified;
            }
            // The distance is measured only once, while the controls are still at their designer
            // positions; Math.Abs then strips the sign left by the last switch. Example:
            // label14.Top 120 and label9.Top 320 give -200, kept as 200; collapsing moves the IP
            // and action controls up 200 and shrinks the form by 200, expanding reverses both.
            if (_displacement == 0)
            {
                _displacement = label14.Top - label9.Top;
            }
            _displacement = Math.Abs(_displacement);
            _displacement = (isSimplified == true ? -_displacement : _displacement);
            SetIPRelatedControlPosition(_displacement);
            SetActionRelatedControlPosition(_displacement);
            this.Height += _displacement;
        }

        private bool IsCursorIntersected()
        {
            int iTitleBarHeight = this.Height - this.ClientSize.Height;
            if (this.Left + this.btnAdvanced.Left < System.Windows.Forms.Cursor.Position.X) 
            {
                if (this.Left + this.btnAdvanced.Left + this.btnAdvanced.Width > System.Windows.Forms.Cursor.Position.X) 
                {
                    if (this.Top + this.btnAdvanced.Top + this.btnAdvanced.Height < System.Windows.Forms.Cursor.Position.Y) 
                    {
                        if (this.Top + this.btnAdvanced.Top + iTitleBarHeight + this.btnAdvanced.Height > System.Windows.Forms.Cursor.Position.Y) 
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void SetDiscoveryRelatedControlPosition(int displacement)
        {
            label14.Top += displacement;
            NetworkScan.Top += displacement;
            TCPFingerPrint.Top += displacement;
            checkBoxSNMP.Top += displacement;
            btnSNMPConfigure.Top += displacement;
            NTDomain.Top += displacement;
            NT_DOMAIN_FILTERBYIP.Top += displacement;
            btnNTDomainConfiguration.Top += displacement;
            CBADiscovery.Top += displacement;
            includepds2.Top += displacement;
            LDAP.Top += displacement;
            btnLDAPConfiguration.Top += displacement;
            LDAP_FILTERBYIP.Top += displacement;
            label3.Top += displacement;            
        }

        private void SetAdditionalControlPosition(int displacement)
        {
            label4.Top += displacement;
            cbIPMI.Top += displacement;
            cbAMT.Top += displacement;
            cbVH.Top += displacement;
        }
        
        private void SetIPRelatedControlPosition(int displacement)
        {
            // Shifts the whole IP range block together: labels, address fields, mask box, scope
            // list and its buttons.
            label9.Top += displacement;
            label1.Top += displacement;
            label5.Top += displacement;
            label2.Top += displacement;
            txtStartingIP.Top += displacement;
            txtEndingIP.Top += displacement;
            IPAddrMask.Top += displacement;
            lvScanningScope.Top += displacement;
            btnAddScanningScope.Top += displacement;
            btnRemoveScanningScope.Top += displacement;
        }

        private void SetActionRelatedControlPosition(int displacement)
        {
            // Shifts the bottom separator and the action buttons.
            label17.Top += displacement;
            ScheduleTask.Top += displacement;
            btnScanNow.Top += displacement;
            btnClose.Top += displacement;
            btnHelp.Top += displacement;
        }

        private void RefreshDialogVersionByConfiguration()
        {
            // Only ever expands: a simplified view switches to advanced when the loaded
            // configuration is not simplified, and an advanced view is never collapsed here.
            if (_isSimplifiedDialog && (scansettings.isSimplified() != _isSimplifiedDialog))
            {
                SwitchDialog();
            }
        }

        #region devices

        private void AddNewDevice(
            String strDeviceType,
            String name,
            String osdescr,
            String ip,
            String subnetmask)
        {
            // Code "000000" maps to computer and "000001" to printer; any other code leaves the
            // type at -1 and nothing is added. The device is appended without an id and without
            // merging.
            int type = -1;
            IPUtil._MachineInfo machInfo = new IPUtil._MachineInfo();
            if (strDeviceType == "000000")
            {
                type = IPUtil._MachineInfo.groupIdn_Comp;
                machInfo.strDeviceType = IPUtil._MachineInfo.strCOMP;
            }
            else if (strDeviceType == "000001")
            {
                type = IPUtil._MachineInfo.groupIdn_Printer;
                machInfo.strDeviceType = IPUtil._MachineInfo.strPRNT;
            }

            if (type == -1)
            {
                return;
            }

            machInfo.strDeviceName = name;
            machInfo.strOSDescr = osdescr;
            machInfo.strIPAddress = ip; 
            machInfo.strSubnetMask = subnetmask;
            machInfo.nDeviceTypeId = type;
            machineInfoList.Add(machInfo);
        }

        private void AddNewComputer(
            String name ,
            String osdescr,
            String ip,
            String subnetmask)
        {
            // Called for LDAP and NT domain computers that did not merge into an existing entry
            // and have a known subnet mask.
            AddNewDevice("000000", name, osdescr, ip, subnetmask);
        }

        private void AddNewPrinter(
            String name,
            String osdescr,
            String ip)
        {
            AddNewDevice("000001", name, osdescr, ip, string.Empty);
        }

        #region DEVICE FINGERPRINTING
        /// <summary>
        /// function is called when all scan operations are over
        /// </summary>
        protected void ScanFinished()
        {
            // Runs only once every asynchronous worker has reported back; an earlier call returns
            // without touching the list.
            if ( nWorkThread != 0 )
            {
                return;
            }

            RollingLog.Log("Processing {0} raw devices",machineInfoList.Count);
            
            Cursor.Current = Cursors.WaitCursor;
            scanstatusform.lblCurrentScanningIP.Text = IPFORMATSTRING;
            scanstatusform.SetLabel10Font(true);
            // Status 14 with the bar at its minimum while devices are written to the database.
            RefreshScanStatusUIForCurrentScanningOperation(this.ProgressBar_MIN, 14);

            // save found number of device.
            int totalMachines = machineInfoList.Count;
            scanstatusform.lblDevicesFoundNumber.Text = totalMachines.ToString();

            // reset unmanaged node operation counter
            unmanagednodesapi.unmanagedmachinesupdated = 0;
            unmanagednodesapi.unmanagedmachinesadded = 0;

            // The loop edits the list it walks: when a device is dropped, i and totalMachines are
            // both decremented so the element that shifted into slot i is not skipped. Example:
            // with three devices where the second is dropped, the indices visited are 0, 1 and 1
            // again.
            for ( int i = 0; i < totalMachines; i++ )
            {
                IPUtil._MachineInfo machinfo = (IPUtil._MachineInfo)machineInfoList[i];
                // Classification runs before the database update, so the update receives the
                // guessed type.
                GuessNodeOSAndDeviceType( machinfo );
                // some versions of pds2 left this hack in instead of running 
                // hardwarescan on all PCs
                ScanController.RemoveFakeMacAddress( ref machinfo );
                // reset progress bar every 20 devices
                if ( ( ( i % 20 ) == 0 ) )
                {
                    // This is also the heartbeat of this phase: at i = 0, 20, 40 and so on the bar
                    // steps and the updated and added counters are repainted.
                    progressBarScanningStatusReset();
                    updateUDDStatistics( unmanagednodesapi.unmanagedmachinesupdated.ToString(),
                        unmanagednodesapi.unmanagedmachinesadded.ToString() );
                }

                machinfo.strDeviceName = ScanController.FormatDeviceName( machinfo.strDeviceName );
                // if the device has NULL devicename, delete it
                if ( UpdateUnmanagedDeviceInformation( machinfo ) )
                {
                    // True from the update means the device was not kept, so it leaves the list as
                    // well.
                    machineInfoList.RemoveAt( i );
                    i--;
                    totalMachines--;
                }
            }

            // show final stats
            updateUDDStatistics( unmanagednodesapi.unmanagedmachinesupdated.ToString(),
                unmanagednodesapi.unmanagedmachinesadded.ToString() );

            RollingLog.Log("Processing {0} filtered devices",machineInfoList.Count);

            // One alert for the whole batch, carrying the number of newly added devices.
            if ( unmanagednodesapi.unmanagedmachinesadded > 0 )
            {
                alerting aa = new alerting();
                aa.IssueAlert( unmanagednodesapi.unmanagedmachinesadded );
            }

            // Status 15 with a full bar marks the end, and the stop button becomes a close button.
            RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX, 15);
            // notify user to close this dialog and stop timer
            // so we don't flash the scan messages so quickly
            // then update the form
            SetCancelButtonText(true);
            scanstatusform.btnStopScanning.Enabled = true;

            if ( isScheduledTask == true )
            {
                // Lets scheduletaskTimerTick count DELAYEXIT down and close the hidden form.
                bScheduleTaskOver = true;
            }

            // unset cancel scan because the agent process is still up and running
            // so when they hit the agent alert launch scan again, it says cancel scanning immediately
            CbaDiscDll.SetCancelScanFlag(false);

            // notify owner to close
            FireScanOverEvent();
            Cursor.Current = Cursors.Default;

            RollingLog.Log("Finished processing devices");
        } // scanfinished



        /// <summary>
        /// unmanaged device has null device name
        /// </summary>
        private bool UpdateUnmanagedDeviceInformation( IPUtil._MachineInfo machinfo )
        {
            // False keeps the device in the list; that includes every exception, which the empty
            // catch swallows.
            bool bNullDevice = false;
            bool bOwned = false;

            try
            {
                int iTimeOut = 5000;
                // wait for the mutex to free or 5 seconds
                bOwned = g_Mutex.WaitOne( iTimeOut, true );
                // The named mutex serializes this database call with any thread or process that
                // opens a mutex of the same name.
                bNullDevice = unmanagednodesapi.UpdateUnmanagedDeviceInformation( machinfo );
            }
            catch
            {}
            finally
            {
                // release mutex so other threads can access
                if ( bOwned )
                {
                    g_Mutex.ReleaseMutex();
                }
            }

            return bNullDevice;
        }

        private void GuessLastDitchDeviceType(IPUtil._MachineInfo machinfo, bool isNetInfracture)
        {
            // Used for the exact "Router(Linux)" description, giving network infrastructure, and
            // for devices nothing else classified, giving other. The id is only written when the
            // chosen constant is positive.
            int type;
            if (isNetInfracture)
            {
                type = IPUtil._MachineInfo.groupIdn_NetworkInfrastructure;
                machinfo.strDeviceType = IPUtil._MachineInfo.strNETGEAR;
            }
            else
            {
                type = IPUtil._MachineInfo.groupIdn_Other;
                machinfo.strDeviceType = IPUtil._MachineInfo.strOTHER;
            }
            if (type > 0)
                machinfo.nDeviceTypeId = type;
        }

        /// <summary>
        /// guess the device type from the os description
        /// </summary>
        private void GuessNodeOSAndDeviceType(IPUtil._MachineInfo machinfo)
        {
            // return unknown if there is not ip address info
            if ( machinfo.strIPAddress.Length == 0 )
            {
                return;
            }
            try
            {
                // Exact, case-sensitive match, and only for devices still unclassified (-1) or
                // classed as other, so the router rule never replaces a real classification.
                const string lastDitchRouterOsString = "Router(Linux)";

                // guard against matching this last case since the logic below will match Linux
                if (IPUtil._MachineInfo.groupIdn_Other == machinfo.nDeviceTypeId || -1 == machinfo.nDeviceTypeId)
                {
                    if (lastDitchRouterOsString == machinfo.strOSDescr)
                    {
                        GuessLastDitchDeviceType(machinfo, true);
                        return;
                    }
                }
               
                // Printer keywords are only tried on devices that are not already printers, and
                // only while the registry lookup has not failed before.
                if ( machinfo.nDeviceTypeId != IPUtil._MachineInfo.groupIdn_Printer && continueRegistryVariableScan )
                {
                    string[] valuesReturned = GetPrinterDesignatorKeywords();

                    if ( valuesReturned != null && valuesReturned.Length > 0 )
                    {
                        for ( int i = 0; i < valuesReturned.Length; i++ )
                        {
                            // Keywords are stored uppercased and trimmed, so this is a
                            // case-insensitive substring test. Example: keywords "PRINT" and "MFP"
                            // mark "Network Print Server" as a printer. Setting i to the length
                            // ends the loop at the first hit.
                            if ( valuesReturned[i].Length > 0 && machinfo.strOSDescr.ToUpper().IndexOf( valuesReturned[i]) > -1 )
                            {
                                machinfo.strDeviceType = IPUtil._MachineInfo.strPRNT;
                                machinfo.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_Printer;
                                i = valuesReturned.Length;
                            }
                        }
                    }
                }
            }
            catch
            {
                // call failed, couldn't set device to printer
            }

            // Anything still unclassified here becomes other.
            if ( machinfo.nDeviceTypeId == -1 )
            {
                // all else fails, mark this as unknown
                GuessLastDitchDeviceType(machinfo, false);
            }
        }

        /// <summary>
        /// Attempt to get the keywords 
        /// that designate this device as a printer
        /// </summary>
        /// <returns>design string array if success, otherwise false</returns>
        private string[] GetPrinterDesignatorKeywords()
        {
            // Loads into the static cache. A missing registry value leaves the cache null and the
            // flag set, so the next device tries the registry again; any exception stops all
            // further attempts.
            if ( designatorString == null && continueRegistryVariableScan )
            {
                try
                {
                    // Reads the local-machine hive of the core server named by
                    // ScanController.GetCoreName through the remote registry API.
                    RegistryKey regkey = RegistryKey.OpenRemoteBaseKey( RegistryHive.LocalMachine , ScanController.GetCoreName() );
                    if ( regkey != null )
                    {
                        // open subkey for core
                        RegistryKey subkey = regkey.OpenSubKey("SOFTWARE\\CyviVia\\ManagementSuite\\Core" , false );

                        if ( subkey != null )
                        {
                            // get the value for the keyword
                            Object designators = subkey.GetValue("PrinterDesignators");
                            if ( designators != null )
                            {
                                string strKeyWord = designators.ToString();

                                // parse
                                designatorString = strKeyWord.Split( printDelimitors , 1024 );

                                if ( designatorString == null || designatorString.Length == 0 )
                                {
                                    // stop repeating unsuccessful scans for printers
                                    continueRegistryVariableScan = false;
                                }
                                else
                                {
                                    // Normalised to upper case without surrounding spaces, to
                                    // match the uppercased OS description. Example: "print; mfp"
                                    // splits into "print" and " mfp" and becomes "PRINT" and
                                    // "MFP".
                                    for ( int i = 0; i < designatorString.Length; i++ )
                                    {
                                        designatorString[i] = designatorString[i].ToUpper().Trim();
                                    }
                                }
                            }
                            subkey.Close();
                        }
                        regkey.Close();
                    }
                }
                catch
                {
                    // stop repeating unsuccessful scans for printers
                    continueRegistryVariableScan = false;
                }
            }

            return designatorString;
        }
        #endregion DEVICE FINGERPRINTING

        #endregion devices

        #region list view controls


        #region LV SCANNIGN SCOPE

        private void AddItemToLVScanningScope(string startip , string subnetmask , string endip)
        {
            // Column order is start, end, mask while the parameters are start, mask, end;
            // GetSubnetList reads the values back by column.
            ListViewItem itemscope = new ListViewItem(startip, 0);            
            itemscope.SubItems.Add(endip);
            itemscope.SubItems.Add(subnetmask);                       
            lvScanningScope.Items.AddRange(new ListViewItem[] { itemscope });
        }

        private void btnRemoveScanningScope_Click(object sender, System.EventArgs e)
        {
            // Every selected scope row is removed.
            foreach (ListViewItem item in lvScanningScope.Items)
            {
                if (item.Selected)
                {
                    lvScanningScope.Items.Remove(item);
                }
            }

            // Selecting the first remaining row leaves a selection after removal; the button
            // states are refreshed either way.
            if (lvScanningScope.Items.Count > 0)
            {
                SelectItemInLVScanningScope(0);
            }

            SetScanningScopeButtonsStatus();
        }

        private void SelectItemInLVScanningScope(int index)
        {
            lvScanningScope.Focus();
            lvScanningScope.Items[index].EnsureVisible();
            lvScanningScope.Items[index].Selected = true;
            lvScanningScope.Items[index].Focused = true;
        }

        private void btnAddScanningScope_Click(object sender, System.EventArgs e)
        {
            // At most MAX_SUBNETS (32) scopes per configuration; the 33rd is refused with a
            // warning.
            if (lvScanningScope.Items.Count >= MAX_SUBNETS)
            {
                System.Windows.Forms.MessageBox.Show(Resources.GetString("SUBNETTOOMORE"),
                    Resources.GetString("MSGBOXTITLE"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }            
            // Parse failures and ranges the subnetInfo constructor rejects are caught below and
            // shown with the same invalid-subnet warning; parsing and printing each address again
            // normalises the text that is stored.
            try
            {
                // don't allow leading zeroes in the masks
                string sIP = IPUtil.IPv4Address.Parse(txtStartingIP.Text).ToString();
                string eIP = IPUtil.IPv4Address.Parse(txtEndingIP.Text).ToString();
                string mask = IPUtil.IPv4Address.Parse(this.IPAddrMask.Text).ToString();

                // check legal for start and end ip
                IPUtil.subnetInfo subnetobj = new IPUtil.subnetInfo( sIP,
                                                                                                            eIP,
                                                                                                            mask);

                if ( subnetobj == null )
                {
                    return;
                }

                // Further checks are left to ScanController.isAddSubnetEnabled, which also
                // receives the current scope list; false adds nothing and shows nothing here.
                if ( ScanController.isAddSubnetEnabled( sIP , eIP , mask , ref this.lvScanningScope ) == false )
                {
                    return;
                }

                AddItemToLVScanningScope(sIP , mask , eIP);
                if (lvScanningScope.Items.Count > 0)
                {
                    // The new row is the last one, so it is the one selected.
                    SelectItemInLVScanningScope(lvScanningScope.Items.Count - 1);
                }
                SetScanningScopeButtonsStatus();
            }
            catch ( System.ArgumentOutOfRangeException ex )
            {
                ex.ToString();

                System.Windows.Forms.MessageBox.Show(
                    Resources.GetString("INVALIDATESUBNET"),
                    Resources.GetString("MSGBOXTITLE"),
                    System.Windows.Forms.MessageBoxButtons.OK, 
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }
            catch ( System.FormatException ex )
            {
                ex.ToString();

                System.Windows.Forms.MessageBox.Show(
                    Resources.GetString("INVALIDATESUBNET"),
                    Resources.GetString("MSGBOXTITLE"),
                    System.Windows.Forms.MessageBoxButtons.OK, 
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        #endregion LV SCANNIGN SCOPE

        /// <summary>
        /// update subnet list when scan subnet are changed
        /// </summary>
        private void GetSubnetList()
        {
            // Rebuilds scansettings.subnetList from the scope rows. Rows the subnetInfo
            // constructor rejects are dropped silently, so the settings can hold fewer subnets
            // than the list shows.
            scansettings.subnetList.Clear();
            for (int i = 0; i < lvScanningScope.Items.Count; i++)
            {
                ListViewItem item = lvScanningScope.Items[i];
                try
                {
                    IPUtil.subnetInfo subnetobj = new IPUtil.subnetInfo(
                        item.Text,
                        item.SubItems[1].Text,
                        item.SubItems[2].Text);
                    scansettings.subnetList.Add(subnetobj);
                }
                catch ( System.ArgumentOutOfRangeException )
                {
                     /*
                     * the item cannot be added to scan list,
                     * but the configure ini file will handle the 
                     * problem
                     */
                }
            }
        }

        /// <summary>
        /// caculate ending ip for scanning operation
        /// </summary>
        /// <returns></returns>
        private void CaculateEndingIP()
        {
            // AdjustEndingIP may rewrite eip from the start address and mask; the text box only
            // changes when it reports true.
            string eip = txtEndingIP.Text;
            if (IPUtil.subnetInfo.AdjustEndingIP(txtStartingIP.Text,
                IPAddrMask.Text, ref eip))
            {
                txtEndingIP.Text = eip;
            }
        }

        private static bool IsFullIpAddr(string testAddr)
        {
            // Requires a parse and an exact round trip, so partial or non-canonical text, such as
            // an address with a leading zero, is refused and the ending address is left alone
            // while the user is still typing.
            IPUtil.IPv4Address unused;
            return IPUtil.IPv4Address.TryParse(testAddr, out unused)
                && unused.ToString().Equals(testAddr);
        }

        /// <summary>
        /// ip border changed
        /// </summary>
        private void txtStartingIP_TextChanged(object sender, EventArgs e)
        {
            // if we have a spurious zero in the string, the constructor fails and app throw
            if (IsFullIpAddr(txtStartingIP.Text))
                CaculateEndingIP();
        }

        /// <summary>
        /// the content for subnetmask is changed
        /// </summary>
        private void IPAddrMask_TextChanged(object sender, EventArgs e)
        {
            // if we have a spurious zero in the string, the constructor fails and app throw
            if (IsFullIpAddr(IPAddrMask.Text))
                CaculateEndingIP();
        }

        /// <summary>
        /// initial scan operation configure list
        /// </summary>
        private void initializeLVScanningConfiguration()
        {
            // Rebuilds the configuration list from the names kept in storage.
            lvScanningConfiguration.Items.Clear();

            // get List
            DeviceGroupInfo dgi = new DeviceGroupInfo(null);
            System.Collections.ArrayList cfgList = new System.Collections.ArrayList();
            dgi.GetCfgList(cfgList);
            // Sorted with the default string comparer; a duplicate name makes SortedList.Add
            // throw.
            System.Collections.Generic.SortedList<string, string> sortedCfgList = new System.Collections.Generic.SortedList<string, string>();
            foreach (string cfgName in cfgList)
            {
                sortedCfgList.Add(cfgName, cfgName);
            }

            foreach (string cfgName in sortedCfgList.Keys)
            {
                AddNewItemInListViewConfigureations(cfgName);
            }

            // The first configuration is selected and loaded; with none stored, a new one is
            // created and opened for naming.
            if (0 < lvScanningConfiguration.Items.Count)
            {
                SetFocusedItemOfListView(0);
                RefreshGUIBySelectedLVIndex(0);
                lastSelectedConfigurationIndex = 0;
            }
            else
            {
                lastSelectedConfigurationIndex = -1;
                btnNewConfiguration_Click(null, null);
            }
        }

        /// <summary>
        /// change the subnetlist by the name of the type 
        /// </summary>
        private bool UpdateCurrentScansettingsBySelectedLVIndex(int selected)
        {
            // Loads by the item's Tag, which holds the stored name; the shown text can differ
            // while a rename is being saved. The settings are reset before the load.
            scansettings.Reset();
            DeviceGroupInfo cs = new DeviceGroupInfo(null);
            return cs.GetTaskConfiguration(ref scansettings,
                lvScanningConfiguration.Items[selected].Tag.ToString());
        }

        /// <summary>
        /// refresh gui
        /// </summary>
        private void RefreshGUIBySelectedLVIndex(int selected)
        {
            // After a failed load the warning is shown and the whole list is read again from
            // storage.
            if (UpdateCurrentScansettingsBySelectedLVIndex(selected))
            {                
                RefreshGUIByCurrentScansettings();
                RefreshDialogVersionByConfiguration();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Resources.GetString("SCANNERCFG_NOEXIST"),
                    Resources.GetString("MSGBOXTITLE"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                initializeLVScanningConfiguration();
            }            
        }

        public void RefreshGUIByCurrentScansettings()
        {
            // refresh lvScanningScope
            lvScanningScope.Items.Clear();
            for (int i = 0; i < scansettings.subnetList.Count; i++)
            {
                IPUtil.subnetInfo subnetobj = (IPUtil.subnetInfo)scansettings.subnetList[i];
                AddItemToLVScanningScope(subnetobj.strStartingIP,
                    subnetobj.strSubnetMask , subnetobj.strEndingIP);
            }

            this.CBADiscovery.Checked = scansettings.CBADiscovery;
            this.NetworkScan.Checked = scansettings.Networkscan;
            this.TCPFingerPrint.Checked = scansettings.TCPFingerprint;
			this.checkBoxSNMP.Checked = scansettings.SNMPDiscovery;
            this.includepds2.Checked = scansettings.IncludePDS2;
            this.LDAP.Checked = scansettings.LDAP;
            this.NTDomain.Checked = scansettings.DOMAIN;
            this.LDAP_FILTERBYIP.Checked = scansettings.LDAPFILTERBYIP;
            this.NT_DOMAIN_FILTERBYIP.Checked = scansettings.DMFILTERBYIP;
            this.cbIPMI.Checked = scansettings.IPMIDiscovery;
            this.cbAMT.Checked = scansettings.AMTDiscovery;
            this.cbVH.Checked = scansettings.VHDiscovery;

            // The enable states depend on the checkbox values just set, so they run after them.
            SetNetworkScanButtonsStatus();
            SetCBADiscGroupStatus();            
            SetLDAPButtonsStatus();            
            SetNetDomainButtonsStatus();

            // select for appearance
            if (lvScanningScope.Items.Count > 0)
            {
                SelectItemInLVScanningScope(0);
                this.lvScanningConfiguration.Focus();
            }
            SetScanningScopeButtonsStatus();
            // The snapshot is taken last, once GUI and settings agree, so a freshly loaded
            // configuration counts as unchanged.
            BackupCurrentScanSettings();
        }

        private void BackupCurrentScanSettings()
        {
            // Copies by writing with Format and reading back with unFormat into a new object, so
            // later edits to scansettings do not reach the backup.
            scansettingsBackup = new INIReaderAPI.SCANSettings();
            scansettingsBackup.unFormat(scansettings.Format());
        }

        /// <summary>
        /// set focused item in the list view of the scan settings
        /// </summary>
        private void SetFocusedItemOfListView(int index)
        {
            // Out-of-range indexes, such as -1 from an empty list, end in the empty catch.
            try
            {
                lvScanningConfiguration.Focus();
                lvScanningConfiguration.Items[index].Selected = true;
                lvScanningConfiguration.Items[index].Focused = true;
                lvScanningConfiguration.Items[index].EnsureVisible();
                lvScanningScope.Refresh();
            }
            catch
            {
            }
        }

        /// <summary>
        /// begin to edit the name of configure file
        /// </summary>
        private void BeginEditCfgItemByIndex(int itemIndex)
        {
            try
            {
                // Starts in-place editing of the name; the result arrives in
                // lvScanningConfiguration_AfterLabelEdit.
                SetFocusedItemOfListView(itemIndex);
                lvScanningConfiguration.Items[itemIndex].BeginEdit();
            }
            catch
            {
            }
        }

        private void AddNewItemInListViewConfigureations(string cfgname)
        {
            ListViewItem item = new ListViewItem(cfgname, 0);
            // Tag keeps the stored name and only changes after a successful rename; loads and
            // saves use it, while the text is the name being shown or edited.
            item.Tag = cfgname;
            lvScanningConfiguration.Items.Add(item);
        }

        /// <summary>
        /// get selected config index , return -1 if not found
        /// </summary>
        /// <returns>return the index </returns>
        private int GetSelectedConfigIndex()
        {
            foreach (ListViewItem item in lvScanningConfiguration.Items)
            {
                if (item.Selected)
                {
                    return item.Index;
                }
            }

            return -1;
        }

        /// <summary>
        /// return the selected subnet configure item
        /// return null if none of them are selected
        /// </summary>
        private ListViewItem GetSelectedConfig()
        {
            foreach (ListViewItem item in lvScanningConfiguration.Items)
            {
                if (item.Selected)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// get subnetconfig by name
        /// return last one if not found
        /// </summary>        
        private int GetConfigByName(string cfgName)
        {
            foreach (ListViewItem item in lvScanningConfiguration.Items)
            {
                // Case-sensitive, culture-aware comparison with each Tag. When nothing matches,
                // the last index is returned, which is -1 for an empty list.
                if (0 == string.Compare(item.Tag.ToString(), cfgName))
                {
                    return item.Index;
                }
            }

            return lvScanningConfiguration.Items.Count - 1;

        }

        private void PromptSaveInCaseConfigurationChanged()
        {
            // if last selected index is not current selected
            // and last selected is in the valid range
            // and current selected is valid.
            // that means last selected has be deleted
            if ((lastSelectedConfigurationIndex >= 0)
                && (lastSelectedConfigurationIndex < lvScanningConfiguration.Items.Count)
                )
            {
                // When this runs the GUI still shows the previous configuration, so copying it
                // into scansettings and comparing with the backup finds that configuration's
                // unsaved edits; Yes saves them into the item at the old index.
                ResetCurrentScansettingsByGUI(true);
                if (!scansettings.isEqual(scansettingsBackup))
                {
                    DialogResult res = MessageBox.Show(Resources.GetString("PROMPTAFTERCONFIGURCHANGED"),
                        Resources.GetString("MSGBOXTITLE"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (res == DialogResult.Yes)
                    {
                        SaveModifyingConfig(lvScanningConfiguration.Items[lastSelectedConfigurationIndex]);
                    }
                }
            }

            // The new selection becomes the last selection before it is loaded.
            lastSelectedConfigurationIndex = GetSelectedConfigIndex();
            lvScanningConfigurationSelectedItemChanged();
        }
        /// <summary>
        /// possibly changed DevicegroupInfo
        /// </summary>
        private void lvScanningConfigurationSelectedItemChanged()
        {
            EnableButtons();
            int selected = GetSelectedConfigIndex();
            if (selected == -1)
            {
                // didn't get a valid update index,  assume scan has
                // been deleted - so uncheck all the boxes
                UncheckAllCheckBoxes();
                return;
            }
            // Loading replaces both the GUI and the backup with the stored configuration.
            RefreshGUIBySelectedLVIndex(selected);
        }

        /// <summary>
        /// set current scansettings
        /// 
        /// </summary>
        private void ResetCurrentScansettingsByGUI(bool bGetNow)
        {
            // Copies every control into scansettings; GetSubnetList rebuilds the subnet list from
            // the scope rows.
            GetSubnetList();
            scansettings.CBADiscovery = this.CBADiscovery.Checked;
            scansettings.Networkscan = this.NetworkScan.Checked;
            scansettings.TCPFingerprint = this.TCPFingerPrint.Checked;
			scansettings.SNMPDiscovery = this.checkBoxSNMP.Checked;
            scansettings.IncludePDS2 = this.includepds2.Checked;
            scansettings.LDAP = this.LDAP.Checked;
            scansettings.DOMAIN = this.NTDomain.Checked;
            scansettings.DMFILTERBYIP = this.NT_DOMAIN_FILTERBYIP.Checked;
            scansettings.LDAPFILTERBYIP = this.LDAP_FILTERBYIP.Checked;
            scansettings.IPMIDiscovery = cbIPMI.Checked;
            scansettings.AMTDiscovery = cbAMT.Checked;
            scansettings.VHDiscovery = cbVH.Checked;
            // bGetNow stamps dt with the current time; every call in this form passes true.
            if (bGetNow)
            {
                scansettings.dt = DateTime.Now;
            }
        }

        /// <summary>
        /// save current scansettings
        /// </summary>
        private bool SaveModifyingConfig(ListViewItem selectedItem)
        {
            // Null means no configuration is selected; callers treat false as a reason not to
            // proceed.
            if (selectedItem == null)
            {
                return false;
            }

            ResetCurrentScansettingsByGUI(true);
            DeviceGroupInfo cs = new DeviceGroupInfo(null);
            // Passes the stored name (Tag) and the shown name; when they differ this is a rename
            // as well as a save.
            int ret = cs.ModifyTaskConfiguration(selectedItem.Tag.ToString(),
                                                                             selectedItem.SubItems[0].Text,
                                                                             scansettings);
            // Both error branches warn, refocus the list and, when the stored configuration is
            // gone (CFGINI_NOEXIST, 2), reload the list; one message is used when the names
            // differ, the other when they match.
            if ((ret != CFGOPER_NOERR) && (selectedItem.Tag.ToString() != selectedItem.SubItems[0].Text))
            {
                System.Windows.Forms.MessageBox.Show(Resources.GetString("CREATEINIERR_3"),
                Resources.GetString("MSGBOXTITLE"),
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                lvScanningConfiguration.Focus();
                if (ret == CFGINI_NOEXIST)
                {
                    initializeLVScanningConfiguration();
                }
                return false;
            }
            else if ((ret != CFGOPER_NOERR) && (selectedItem.Tag.ToString() == selectedItem.SubItems[0].Text))
            {
                System.Windows.Forms.MessageBox.Show(Resources.GetString("CREATEINIERR_1"),
                Resources.GetString("MSGBOXTITLE"),
                System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                lvScanningConfiguration.Focus();
                if (ret == CFGINI_NOEXIST)
                {
                    initializeLVScanningConfiguration();
                }
                return false;
            }
            // Only a successful save moves the snapshot, so after a failed save the edits stay
            // marked as unsaved.
            BackupCurrentScanSettings();
            return true;
        }

        private string GetSelectedConfigureName()
        {
            // Shown on the status form as the name of the running configuration; empty without a
            // selection.
            ListViewItem item = GetSelectedConfig();
            if (item != null)
            {
                return item.SubItems[0].Text;
            }
            return string.Empty;
        }


        /// <summary>
        /// save modified configure infomation
        /// </summary>
        private void btnSaveConfiguration_Click(object sender, System.EventArgs e)
        {
            SaveModifyingConfig(GetSelectedConfig());            
        }

        /// <summary>
        /// rename configure file
        /// </summary>
        private void btnRenameConfiguration_Click(object sender, System.EventArgs e)
        {
            try
            {
                int itemIndex = GetSelectedConfigIndex();
                if (itemIndex == -1)
                {
                    return;
                }
                BeginEditCfgItemByIndex(itemIndex);
            }
            catch
            {
            }
        }


        /// <summary>
        /// delete configure file
        /// </summary>
        private void btnDeleteConfiguration_Click(object sender, System.EventArgs e)
        {
            try
            {
                ListViewItem selectedItem = GetSelectedConfig();
                if ( selectedItem == null )
                {
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;
                if (MessageBox.Show(this, Resources.GetString("DELETEINIMSG"),
                    Resources.GetString("MSGBOXTITLE"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                // Cleared before deleting, so no later selection change offers to save into the
                // deleted item's index.
                lastSelectedConfigurationIndex = -1;
                
                DeviceGroupInfo cs = new DeviceGroupInfo(null);
                int expectedResultCode = 0;
                // error , operation is failed
                int ret = cs.DeleteTaskConfiguration(selectedItem.Tag.ToString());
                // Any nonzero code is a failure, and the list is reloaded to match storage.
                if (ret != expectedResultCode)
                {
                    MessageBox.Show(Resources.GetString("CREATEINIERR_2"),
                        Resources.GetString("MSGBOXTITLE"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    lvScanningConfiguration.Focus();
                    initializeLVScanningConfiguration();
                }
                else
                {
                    int index = selectedItem.Index;
                    // operation is successful
                    lvScanningConfiguration.Items.RemoveAt(index);
                    if (lvScanningConfiguration.Items.Count > 0)
                    {
                        // Selects the item before the deleted one, or the new first item. Example:
                        // deleting index 0 of three selects index 0, the old second item; deleting
                        // index 2 selects index 1. An emptied list is reloaded, which creates a
                        // new configuration.
                        int selected = index - 1;
                        if (selected < 0)
                        {
                            selected = 0;
                        }
                        SetFocusedItemOfListView(selected);
                        lastSelectedConfigurationIndex = selected;
                        RefreshGUIBySelectedLVIndex(selected);
                    }
                    else
                    {
                        initializeLVScanningConfiguration();
                    }
                }
                Cursor.Current = Cursors.Default;
            }
            catch
            {
            }
        }

        /// <summary>
        /// create a new configure file
        /// </summary>
        private void btnNewConfiguration_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Offers to save the current configuration before the shared settings object is
                // reused for the new one.
                PromptSaveInCaseConfigurationChanged();
                // clean the structure
                scansettings.Reset();
                // A new configuration starts with only network scan and fingerprinting on; the GUI
                // refresh also takes the backup, so these defaults count as unchanged.
                scansettings.Networkscan = true;
                scansettings.TCPFingerprint = scansettings.Networkscan;
                RefreshGUIByCurrentScansettings();

                // insert new item in the database
                string newcfgname = string.Empty;
                DeviceGroupInfo cs = new DeviceGroupInfo(null);
                // Storage chooses the new name and returns it in newcfgname.
                if (!cs.AddTaskConfiguration(scansettings, ref newcfgname))
                {
                    MessageBox.Show(Resources.GetString("CREATEINIERR_0"),
                        Resources.GetString("MSGBOXTITLE"),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    lvScanningConfiguration.Focus();
                    return;
                }

                // if successfull, select the new item and then edit
                AddNewItemInListViewConfigureations(newcfgname);
                // The new row is found by name because the sorted list view may have placed it
                // anywhere; edit mode then lets the user rename it at once.
                int itemIndex = GetConfigByName(newcfgname);
                SetFocusedItemOfListView(itemIndex);
                BeginEditCfgItemByIndex(itemIndex);
                lastSelectedConfigurationIndex = itemIndex;
            }
            catch
            {
            }
        }

        private void lvScanningConfiguration_AfterLabelEdit(
            object sender, System.Windows.Forms.LabelEditEventArgs e)
        {
            // get old cfgobj
            ListViewItem itemSelected = lvScanningConfiguration.Items[e.Item];
            // Label is null when editing ended without a change; an empty or unchanged name
            // cancels the edit.
            string newcfgItemText = e.Label != null ? e.Label : string.Empty;
            if ( newcfgItemText.Length == 0 || itemSelected.SubItems[0].Text.Equals( newcfgItemText ) )
            {
                e.CancelEdit = true;
                this.Refresh();
                return;
            }

            // save operation
            Cursor.Current = Cursors.WaitCursor;
            // A throwaway item carries the old stored name as Tag and the new name as text, so
            // SaveModifyingConfig performs the rename without touching the real row until it
            // succeeds.
            ListViewItem newcfgItem = new ListViewItem();
            newcfgItem.Tag = itemSelected.Tag;
            newcfgItem.SubItems[0].Text = newcfgItemText;
            if (!SaveModifyingConfig(newcfgItem))
            {
                // Cancelling puts the old text back into the row.
                e.CancelEdit = true;
                return;
            }
            this.Refresh();

            // save succeeded, edit name
            itemSelected.Tag = newcfgItemText;
            Cursor.Current = Cursors.Default;
        }

        private void lvScanningConfiguration_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicking a different configuration goes through the save prompt and loads it;
            // clicking the same one does not reload it.
            if (lastSelectedConfigurationIndex != GetSelectedConfigIndex())
            {
                PromptSaveInCaseConfigurationChanged();
            }

            // A click on empty space can leave nothing selected, so the layout check needs a
            // selection.
            if (GetSelectedConfigIndex() >= 0)
            	RefreshDialogVersionByConfiguration();

            this.Refresh();
        }

        private void lvScanningConfiguration_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // if the selected index is in the list
            if ( e.KeyCode == System.Windows.Forms.Keys.Down	||
                 e.KeyCode == System.Windows.Forms.Keys.Up		||
                 e.KeyCode == System.Windows.Forms.Keys.Next	||
                 e.KeyCode == System.Windows.Forms.Keys.Prior	||
                 e.KeyCode == System.Windows.Forms.Keys.Home	||
                 e.KeyCode == System.Windows.Forms.Keys.End )
            {
                if (lastSelectedConfigurationIndex != GetSelectedConfigIndex())
                {
                    PromptSaveInCaseConfigurationChanged();
                }
            }

            // Any key other than Tab with a selection reloads the selected configuration from
            // storage, even when the selection did not change.
            if (GetSelectedConfigIndex() >= 0 && e.KeyCode != System.Windows.Forms.Keys.Tab)
            {
                lastSelectedConfigurationIndex = GetSelectedConfigIndex();
                lvScanningConfigurationSelectedItemChanged();
            }
        }

        #endregion lvScanningConfiguration

        #endregion


        #endregion real operation

        #region Normal /Daemon

        /// <summary>
        /// scan now when schedule task is launched
        /// taskbar will jump to the foreground
        /// the application will be closed automatically
        /// </summary>
        private void DoScheduledTask()
        {
            // Called from the constructor in scheduled mode; it only sets state 1, so the scan
            // begins when the form's message loop starts ticking scanOperationTimer.
            try
            {
                StartScanning();
            }
            catch
            { }
        }

        #endregion normal / revice
        /// <summary>
        /// Separators between keywords in the printer designator registry value.
        /// </summary>
        private static char[] printDelimitors = ",:;".ToCharArray();
        /// <summary>
        /// Cache of uppercased printer keywords shared by all instances; null until loaded.
        /// </summary>
        private static string[] designatorString = null;

        /// <summary>
        /// Set by BackgroundMain before the form is constructed; switches the form into its hidden,
        /// scan-at-once mode.
        /// </summary>
        public static bool isScheduledTask = false;
        /// <summary>
        /// Set by ScanFinished in scheduled mode; starts the exit countdown.
        /// </summary>
        public static bool bScheduleTaskOver = false;
        /// <summary>
        /// Number of one-second scheduletaskTimer ticks between the end of a scheduled scan and
        /// closing the form; the tick handler decrements this field in place.
        /// </summary>
        public static int DELAYEXIT = 5;

        /// <summary>
        /// Counts heartbeat ticks toward the NT domain timer event; reset to 0 when the event fires
        /// and when a domain search is set up.
        /// </summary>
        private static int timerTick = 0;

        /// <summary>
        /// Cleared on the first registry failure, so printer keywords are not looked up again.
        /// </summary>
        private static bool continueRegistryVariableScan = true;
        /// <summary>
        /// Ids of the tasks created from this dialog in this process.
        /// </summary>
        public static System.Collections.Generic.List<int> scheduletaskList = new System.Collections.Generic.List<int>();

        #region new main

        /// <summary>
        /// scan thread
        /// </summary>
        public static System.Threading.Thread _DiscMainThread = null;

        /// <summary>
        /// main form for the discovery
        /// </summary>
        public static _DiscMainWnd discMainWnd = null;

        /// <summary>
        /// serialize pump execution
        /// </summary>
        public static System.Threading.AutoResetEvent startingEvent = new AutoResetEvent( false );

        /// <summary>
        /// exitcode of the scan thread
        /// </summary>
        private enum THREAD_EXIT_CODE
        {
            NORMAL = 0,
            CAUSE_EXCEPTION = 1,
        }

        /// <summary>
        /// exitcode of the scan thread
        /// </summary>
        private enum THREAD_START_CODE
        {
            NORMAL = 0,
            CAUSE_EXCEPTION = 1,
        }

        /// <summary>
        /// Console user passed to task creation.
        /// </summary>
        public static int ConsoleUserIdn = 0;
        /// <summary>
        /// Deploy right; Scan Now and Schedule Task require it.
        /// </summary>
        public static bool _canDeploy = false;
        /// <summary>
        /// Edit right; it gates the editing controls and is handed on to the configuration dialogs.
        /// </summary>
        public static bool _canEdit = false;


        /// <summary>
        /// launch the schedule task even if dialog is not visible
        /// </summary>
        public static bool BackgroundMain(int taskid)
        {
            // BackgroundInitScanSettingObj must have filled scansettings first, and the flags are
            // set before construction because the constructor reads isScheduledTask and starts the
            // scan.
            try
            {
                // set dialog in schedule mode
                isScheduledTask = true;
                bScheduleTaskOver = false;

                discMainWnd = new _DiscMainWnd();
				discMainWnd.Visible = false;

                // let the function return to avoid blocking the statement
                startingEvent.Set();                
                
                // Blocks until the form closes, which scheduletaskTimerTick does DELAYEXIT ticks
                // after ScanFinished; a cancelled scan reports false.
                Application.Run( discMainWnd );
                return discMainWnd.bCancelScan ? false : true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// get schedule parameter and convert to the c# native version
        /// </summary>
        /// <param name="cmdpara">agent scan operation parameters</param>
        /// <param name="taskid">task id</param>
        /// <returns></returns>
        public static bool BackgroundInitScanSettingObj(
            string cmdpara , ref int taskid )
        {
            try
            {
                DeviceGroupInfo taskinfoManager = new DeviceGroupInfo(null);
                // The task id is parsed out of the command parameter; an id of 0 or less means the
                // parameter could not be used.
                taskid = taskinfoManager.UnformatCMDPARAM( cmdpara );

                if ( taskid <= 0 )
                {
                    // load taskinfo failed
                    return false;
                }

                // A fresh settings object with an empty subnet list is filled from the task's
                // stored parameters and replaces the shared one used by every form.
                scansettings = new INIReaderAPI.SCANSettings();
                scansettings.subnetList = new List<IPUtil.subnetInfo>();

                return taskinfoManager.GetTaskParas(taskid, ref scansettings);
            }
            catch
            {
                return false;
            }
        }

        #region Update the Status
        /// <summary>
        /// 刷新进度条和状态汇报
        /// </summary>
        /// <param name="progressbarPos">进度条的位置</param>
        /// <param name="scanStatustxtIndex">新的状态</param>
        /// <param name="scanOver">是否已经完成所有用户操作</param>
        private void RefreshScanStatusUIHelper(int progressbarPos, int scanStatustxtIndex, bool scanOver)
        {
            // Every status update goes through here. The text is looked up as the resource
            // "scanstatus_{n}", so index 14 reads "scanstatus_14", and scanOver writes
            // currentSCANOPERover, which releases or holds the state machine. The button shows
            // Stop unless the scan is cancelled.
            SetCancelButtonText(false);
            scanstatusform.progressBarScanningStatus.Value = progressbarPos;
            scanstatusform.lblCurrentScanningStatus.Text = Resources.GetString(String.Format("scanstatus_{0}", scanStatustxtIndex));
            currentSCANOPERover = scanOver;
        }

        /// <summary>
        /// 刷新进度条和状态汇报
        /// </summary>
        /// <param name="progressbarPos">进度条的位置</param>
        /// <param name="scanStatustxtIndex">新的状态</param>
        private void RefreshScanStatusUIPrepareNextScanningOperation(int progressbarPos, int scanStatustxtIndex)
        {
            // Ends a step: the flag is set, so the next operation timer tick advances.
            RefreshScanStatusUIHelper(progressbarPos, scanStatustxtIndex, true);
        }

        /// <summary>
        /// 刷新进度条和状态汇报
        /// </summary>
        /// <param name="progressbarPos">进度条的位置</param>
        /// <param name="scanStatustxtIndex">新的状态</param>
        private void RefreshScanStatusUIForCurrentScanningOperation(int progressbarPos, int scanStatustxtIndex)
        {
            // Starts or continues a step: the flag is cleared, so the state machine keeps waiting.
            RefreshScanStatusUIHelper(progressbarPos, scanStatustxtIndex, false);
        }

        /// <summary>
        /// 刷新进度条和状态汇报
        /// </summary>
        private void RefreshScanStatusUIAfterCancelScanning()
        {
            // Waits for the last worker: earlier callbacks return here, and the final one
            // (nWorkThread 0) turns Stop into Close, resets the bar and moves to end state 14,
            // which scanOperationTimerTick ignores.
            if (nWorkThread != 0)
            {
                return;
            }

            scanstatusform.SetLabel10Font(true);
            scanstatusform.btnStopScanning.Enabled = true;
            scanstatusform.btnStopScanning.Text = Resources.GetString("CLOSEFORM");
            // Only the CBA cancel flag is cleared here; bCancelScan stays set until the next
            // StartScanning or until the form closes.
            CbaDiscDll.SetCancelScanFlag(false);
            scanstatusform.lblCurrentScanningIP.Text = IPFORMATSTRING;
            scanstatusform.progressBarScanningStatus.Value = scanstatusform.progressBarScanningStatus.Minimum;
            currentSCANOPERover = true;
            currentSCANOPER = 14;
        }

        private void RefreshControlsInScanStatusForm(string lblCurrentIPTitleText , string lblCurrentScanningIPText , string lblDevicesFoundNumberText)
        {
            scanstatusform.lblCurrentIPTitle.Text = lblCurrentIPTitleText;
            scanstatusform.lblCurrentScanningIP.Text = lblCurrentScanningIPText;
            scanstatusform.lblDevicesFoundNumber.Text = lblDevicesFoundNumberText;
        }

        private void RefreshScanStatusUI()
        {
            // Resets the bar range, step, status texts and counters from status_para at the start
            // of each step, undoing changes the previous step made.
            scanstatusform.progressBarScanningStatus.Maximum = status_para.nProgressBarMax;
            scanstatusform.progressBarScanningStatus.Minimum = status_para.nProgressBarMin;
            scanstatusform.progressBarScanningStatus.Step = status_para.nProgressBarStep;

            scanstatusform.lblCurrentScanningStatus.Text = status_para.strNetworkscanstatus;
            scanstatusform.lblDevicesFoundNumber.Text = status_para.strMachninesfound;
            scanstatusform.lblCurrentSubnetString.Text = status_para.strCurrentsubnet;

            scanstatusform.lblCurrentScanningIP.Text = String.Empty;
            scanstatusform.progressBarScanningStatus.Value = status_para.nProgressBarMin;

            updateUDDStatistics( status_para.strUnmanagedUpdated , status_para.strUnmanagedAdded);
        }

        /// <summary>
        /// 更新扫描数据到数据库前的界面更新
        /// </summary>
        private bool UpdateStatusBeforeUpdateDatabase()
        {
            // Strings localization (C#)
            String strScanStatus_14 = Resources.GetString("scanstatus_14");
            // State 12 takes two ticks. The first only changes the status text and returns true,
            // leaving the message loop a tick to paint it before the long database work; the
            // second finds the text already set, returns false, and ScanFinished runs.
            if ( currentSCANOPER == 12 && this.scanstatusform.lblCurrentScanningStatus.Text != strScanStatus_14 )
            {
                this.scanstatusform.lblCurrentScanningStatus.Text = strScanStatus_14;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void progressBarScanningStatusReset()
        {
            // Makes the bar cycle: at or past the maximum it wraps to the minimum before stepping.
            // Example: minimum 1, maximum 100, step 10 gives 91, then 100 (clamped), then 1 and
            // 11. Steps that set Step to 0, ping and nmap, leave the bar where they put it.
            if ( scanstatusform.progressBarScanningStatus.Value >= ProgressBar_MAX)
            {
                scanstatusform.progressBarScanningStatus.Value = ProgressBar_MIN;
            }
            scanstatusform.progressBarScanningStatus.PerformStep();
        }

        /// <summary>
        /// update unmanaged devices 
        /// </summary>
        /// <param name="strNumberUpdated"></param>
        /// <param name="strNumberAdded"></param>
        private void updateUDDStatistics( string strNumberUpdated , string strNumberAdded)
        {
            scanstatusform.lblUnmanagedDevicesUpdatedNumber.Text = strNumberUpdated;
            scanstatusform.lblUnmanagedDevicesAddedNumber.Text = strNumberAdded;
        }

        /// <summary>
        /// set cancel button text
        /// </summary>
        private void SetCancelButtonText(bool isClosedTxt)
        {
            // Close once the scan is over or cancelled, otherwise Stop.
            if ( isClosedTxt == true || bCancelScan == true )
            {
                scanstatusform.btnStopScanning.Text = Resources.GetString("CLOSEFORM");
            }
            else
            {                
                scanstatusform.btnStopScanning.Text = Resources.GetString("STOPSCAN");
            }
        }

        private void scheduletaskTimerTick(object sender, EventArgs e)
        {
            // Work only happens while a step is running.
            if (!currentSCANOPERover)
            {
                // The cancel is forwarded on every tick while the step runs, not only once.
                if (bCancelScan)
                {
                    FireAbortScanEvent();
                }
                // One-second heartbeat step of the progress bar.
                progressBarScanningStatusReset();

                // Post-increment compared with DOMAIN_TIMEOUT (60): the event fires when the
                // counter was 61, that is on the 62nd running tick after a reset, roughly once a
                // minute, and the count restarts.
                if (timerTick++ > DOMAIN_TIMEOUT)
                {
                    FireTimerEvent();
                    timerTick = 0;
                }
            }
            // Scheduled runs close themselves DELAYEXIT ticks after ScanFinished.
            if (isScheduledTask && bScheduleTaskOver)
            {
                DELAYEXIT--;
                if (DELAYEXIT <= 0)
                {
                    Close();
                }
            }
        }
        #endregion Update the Status


        /// <summary>
        /// Bar range and status texts that RefreshScanStatusUI applies at the start of each step.
        /// </summary>
        private STATUS_para status_para = new STATUS_para();

        #region backgound operation		
        private void FireAbortScanEvent()
        {
            // Each handler receives the stopEvent field by reference, the same field it was
            // registered on through AddCancelHandler.
            CancelScanHandler e = stopEvent;
            if (e != null)
            {
                e(ref stopEvent);
            }
        }

        private void FireTimerEvent()
        {
            // Reaches only the NT domain searches that GetSearchThread hooked up.
            EventHandler e = timerEvent;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Database side of the scan; ScanFinished resets and shows its updated and added counters.
        /// </summary>
        private UnManagedNodesApi unmanagednodesapi = new UnManagedNodesApi();

        /// <summary>
        /// Status window shared by every step; created with the form and shown modally by Scan Now.
        /// </summary>
        private scanstatusForm scanstatusform = new scanstatusForm();

        /// <summary>
        /// 所有的生命周期事件都在这个函数里面
        /// 用户在该函数里面修改用户界面
        /// 在这里面内部事件进行处理
        /// 在本函数里面不进行耗时性操作，且忽略耗时性操作的操
        ///	作结果
        /// </summary>
        private void scanOperationTimerTick(object sender, System.EventArgs e)
        {
            // if waiting for closing, don't update information any more
            if (bCancelScan || !currentSCANOPERover)
            {
                return;
            }

            // One state per tick of the timer's default interval. Each case either starts its
            // step, which clears currentSCANOPERover, or, when its option is off, falls straight
            // to the increment; either way the state advances by one after the switch. Cases that
            // return (0, 14, 12 and unknown values) do not increment.
            switch (currentSCANOPER)
            {
                // idle
                case 0:
                    {
                        return;
                    }
                case 14:   // added to fix error when clicking stop scan prior to scan start - occurs about 1 out of 10 times
                    {
                        return;
                    }
                // update database
                case 12:
                    {
                        // Reached after state 11; see UpdateStatusBeforeUpdateDatabase for the
                        // two-tick handshake, after which state 14 stops the machine.
                        RollingLog.Log("state: update the database ...");
                        if (!UpdateStatusBeforeUpdateDatabase())
                        {
                            currentSCANOPER = 14;
                            ScanFinished();
                        }
                        return;
                    }
                default:
                    {
                        // Any other value, 13 or above 14, puts the machine back to idle.
                        RollingLog.Log("state: unknown state: {0}",currentSCANOPER);
                        // 如果遇到奇怪的操作,初始化环境
                        currentSCANOPER = 0;
                        return;
                    }
                // PING (PING性能很好，不要做任何改变) 
                case 1:
                    {
                        RollingLog.Log("state: ICMP ping sweep ...");
                        // Ping and NetBIOS both depend on the network scan option; ping builds the
                        // device list that NetBIOS and SNMP take their targets from.
                        if (this.NetworkScan.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScanning_PING();
                        }
                        break;
                    }
                case 2:
                    {
                        RollingLog.Log("state: NetBIOS scan ... ");
                        if (this.NetworkScan.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScanning_NETBIOS();
                        }
                        break;
                    }
                // fingerprint discovery
                case 3:
                    {
                        // State 3 has no work; it only logs and advances.
                        RollingLog.Log("state: fingerprinting (SNMP) ...");
                        break;
                    }
                case 4:
                    {
                        RollingLog.Log("state: fingerprinting (nmap) ...");
                        // nmap runs only with fingerprinting checked and walks every subnet
                        // address itself rather than the ping results.
                        if (this.TCPFingerPrint.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScanning_nmap();
                        }
                        break;
                    }

                case 5:
                    {
                        RollingLog.Log("state: SNMP scan ...");
                        if (this.checkBoxSNMP.Checked)
                        {
							RefreshScanStatusUI();
							DoScanning_SNMP();
                        }
                        break;
                    }
                // scan NT Domain
                case 6:
                    {
                        RollingLog.Log("state: NT Domain scan ...");
                        if (this.NTDomain.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScanningNTDomain();
                        }
                        break;
                    }
                // Scanning LDAP
                case 7:
                    {
                        RollingLog.Log("state: LDAP scan ...");
                        if (this.LDAP.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScanningLDAP();
                        }
                        break;
                    }
                case 8:
                    {
                        RollingLog.Log("state: CBA8 scan ...");
                        if (this.CBADiscovery.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScanning_CBADISC();
                        }
                        break;
                    }
                case 9:
                    {
                        RollingLog.Log("state: IPMI scan ...");
                        if (this.cbIPMI.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScan_IPMI();
                        }
                        break;
                    }
                case 10:
                    {
                        RollingLog.Log("state: AMT scan ...");
                        if (this.cbAMT.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScan_AMT();
                        }
                        break;
                    }
                case 11:
                    {
                        RollingLog.Log("state: Virtual Host scan ...");
                        if (this.cbVH.Checked)
                        {
                            RefreshScanStatusUI();
                            DoScan_VH();
                        }
                        break;
                    }

            }			// switch
            // Runs right after a step was started, so the next state is already set while the
            // current one works; the gate at the top keeps it from running early.
            currentSCANOPER++;
        }

        private void releaseMemoryTimerTick(object sender, EventArgs e)
        {
            // Every 20 s outside idle, including the end state 14.
            if (currentSCANOPER != 0)
            {
                ReleaseMemory();
            }
        }

        #endregion backgound operation


        #region scriptinterface


        /// <summary>
        /// startscript 
        /// </summary>
        public static int _DiscDllStart(int nOperate, INIReaderAPI.SCANSettings settings)
        {
            try
            {
                RollingLog.Log("Starting _discdll.dll");
                // The settings object from the caller replaces the shared one before any form is
                // built.
                scansettings = settings;
                // A missing thread, or one whose state is not Running, is replaced by a new thread
                // that builds its own form; otherwise the existing form is brought to the front.
                if (null == _DiscMainThread)
                {
                    _DiscMainThread = CreateAndStartMainThread();
                    // signal the C++ COM object that we ran, but thread is running
                    return (int)THREAD_START_CODE.NORMAL;
                }
                else if (null != _DiscMainThread && _DiscMainThread.ThreadState != System.Threading.ThreadState.Running)
                {
                    // signal the C++ COM object that we ran, but thread is running
                    _DiscMainThread = CreateAndStartMainThread();
                    return (int)THREAD_START_CODE.NORMAL;
                }

                // for initial operation , show mainform
                startingEvent.Set();

                // An exception here, for example when no form exists yet, is caught below and
                // reported as CAUSE_EXCEPTION (1).
                discMainWnd.Activate();
            }
            catch
            {
                // startingEvent is signalled on failure too, so a waiter is not left blocked.
                startingEvent.Set();
                return (int)THREAD_START_CODE.CAUSE_EXCEPTION;
            }

            return (int) THREAD_START_CODE.NORMAL;
        }

        /// <summary>
        /// start the main thread for startscan
        /// </summary>
        /// <returns>main thread om</returns>
        private static System.Threading.Thread CreateAndStartMainThread()
        {
            // Mainx builds the form and runs its message loop on this thread.
            System.Threading.Thread ret = new System.Threading.Thread(new System.Threading.ThreadStart(Mainx));
            ret.Name = "_DiscDllStart main thread";
            // The UI language is applied to the thread before it starts, so the form is built with
            // matching resources.
            Resources.SetCurrentLanguage(ret);
            ret.Priority = System.Threading.ThreadPriority.AboveNormal;
            ret.Start();
            return ret;
        }

        /// <summary>
        /// no safe syncfunction
        /// </summary>
        public static int _DiscDllStop()
        {
            try
            {
                RollingLog.Log( "Stopping _discdll.dll" );
                // stop thread if thread is running
                if (System.Threading.ThreadState.Running == _DiscMainThread.ThreadState)
                {
                    // Closes the form, then aborts the thread; Mainx catches the
                    // ThreadAbortException and resets it, and Join waits for the thread to end.
                    discMainWnd.Close();
                    _DiscMainThread.Abort();
                    _DiscMainThread.Join();
                    _DiscMainThread = null;
                    return (int)THREAD_START_CODE.NORMAL;
                }
                else
                {
                    // A thread that is not running is only forgotten.
                    _DiscMainThread = null;
                    return (int)THREAD_START_CODE.NORMAL;
                }
            }
            catch
            {
                // Any exception, such as calling this before a thread was ever started, also
                // forgets the thread and returns 1.
                _DiscMainThread = null;
                return (int)THREAD_EXIT_CODE.CAUSE_EXCEPTION;
            }
        }

        /// <summary>
        /// main entry point for disposable thread
        /// </summary>
        public static void Mainx()
        {
            try
            {
                // Constructed on this thread, so the form's controls belong to it.
                discMainWnd = new _DiscMainWnd();

                // let the function return to avoid blocking the statement
                startingEvent.Set();
                // Runs until the form closes.
                Application.Run(discMainWnd);

            }
            catch (System.Threading.ThreadAbortException ex)
            {
                RollingLog.Log("Thread - caught ThreadAbortException - resetting.");
                RollingLog.Log("Exception message: {0}", ex.Message);
                // ResetAbort cancels the automatic rethrow, so the thread ends normally after
                // _DiscDllStop's abort.
                System.Threading.Thread.ResetAbort();
            }
        }

        /// <summary>
        /// launch the _discmain operation form
        /// </summary>
        public static int LaunchDiscMainForm(
            int nOperate, INIReaderAPI.SCANSettings settings , Point pt)
        {
            // Replaces the shared settings first, then shows and activates the existing form. If
            // that throws, for example because the form is null or disposed, a new form is created
            // on the calling thread and 1 is returned.
            scansettings = settings;
            try
            {
                discMainWnd.Show();
                discMainWnd.Activate();
            }
            catch
            {
                discMainWnd = new _DiscMainWnd();
                discMainWnd.Show();
                return 1;
            }
            return 0;
        }
        #endregion scriptinterface

        #region  Operation
        public void StartScanning()
        {
            // Clears both cancel flags and drops every cancel handler left over from a previous
            // scan.
            this.bCancelScan = false;
            CbaDiscDll.SetCancelScanFlag(false);
            this.stopEvent = null;
            RefreshScanStatusUI();
            
            // Subnets come from the scope rows on screen, not from stored settings.
            GetSubnetList();
            // Each scan starts from an empty device list.
            this.machineInfoList.Clear();

            // State 1 is picked up by the next operation timer tick.
            currentSCANOPER = 1;
        }

        public void CancelScanning()
        {            
            // Sets both cancel flags, disables Stop and calls every registered cancel handler;
            // running steps notice the flag in their callbacks and finish through
            // RefreshScanStatusUIAfterCancelScanning.
            this.bCancelScan = true;
            CbaDiscDll.SetCancelScanFlag(true);
            scanstatusform.btnStopScanning.Enabled = false;
            RefreshScanStatusUI();
            scanstatusform.lblCurrentScanningStatus.Text = Resources.GetString("scanstatus_17");
            FireAbortScanEvent();            
        }
        

        /// <summary>
        /// get ip count of the scan subnet
        /// </summary>
        /// <returns></returns>
        private void CountScanItems()
        {
            // Walks every address of every subnet once just to count them for the ping percentage;
            // DoScanning_PING then calls ResetEnvironment again, which starts the walk over from
            // the first subnet.
            if (ResetEnvironment())
            {
                return;
            }
            if (!GetCurrentScanSubnet() || (this.CurrentScanOfSubnet == null))
            {
                return;
            }
            totalScanItems = 0;
            for (string ip = GetNextTargetIP(); !String.IsNullOrEmpty(ip); ip = GetNextTargetIP() )
            {
                totalScanItems++;
            }
        }

		#region Ping Scan 
		/// <summary>
		/// Scans current subnet for live hosts
		/// </summary>
        private void DoScanning_PING()
		{
            // Counting runs first so totalScanItems is known before any result arrives.
            CountScanItems();
            RollingLog.Log("Do ping scan");
            if ( ResetEnvironment() )
			{				
				return;
			}
			// With no subnets the step ends at once with status 1.
			if ( !GetCurrentScanSubnet() || this.CurrentScanOfSubnet == null )
			{
				RefreshScanStatusUIPrepareNextScanningOperation(
					this.ProgressBar_MIN,1);
				return;
			}

			RefreshScanStatusUIForCurrentScanningOperation(
				this.ProgressBar_MIN,0);
			// Step 0 stops the one-second heartbeat from moving the bar; progress comes from
			// MachineInfoListChangeEventHandler instead.
			scanstatusform.progressBarScanningStatus.Step = 0;
            this.scanItemsFound = 0;

            // The pinger is obtained with MAXTHREAD (28) and pulls its addresses through
            // GetTargetDelegate.
            batchPinger = UddPing.IcmpBatchPinger.getInstance( (uint)MAXTHREAD );
            // hook up messages
            batchPinger.GetTargetDelegate = new UddPing.IcmpBatchPinger.GetNextTargetDelegate(PING_GetNextTarget);
            // Two result handlers: the business one records hosts on the pinger's thread, the UI
            // one marshals to the form's thread to show the current address.
            batchPinger.resultsEventHander += new UddPing.IcmpBatchPinger.PingResultEventHandler(PING_ResultsEventHandler_Biz);
            batchPinger.resultsEventHander += new UddPing.IcmpBatchPinger.PingResultEventHandler(PING_ResultsEventHandler_UI);
            batchPinger.completedEventHandler += new UddPing.IcmpBatchPinger.ScanCompletedEventHandler(PING_CompletedEventHandler_UI);
            machineInfoListChangeEventHandler += new MachineInfoListChangeEvent(MachineInfoListChangeEventHandler);

            // The whole sweep counts as one worker; PING_CompletedEventHandler_UI takes it back.
            nWorkThread++;
          
            batchPinger.BatchPingAsync(); 
		}

        private bool PING_GetNextTarget(out IPUtil.IPv4Address targetAddress, out object userData)
        {
            targetAddress = null;
            userData = null;
            // False tells the pinger there are no more targets, so both cancel and running out of
            // addresses end the sweep.
            if ( bCancelScan == true )
            {
                return false;
            }

            string ip =  GetNextTargetIP();
            if (String.IsNullOrEmpty(ip))
            {
                return false;
            }

            targetAddress = new IPUtil.IPv4Address( ip );
            // The mask of the address's subnet rides along as userData and comes back with the
            // result.
            userData = this.CurrentScanOfSubnet.strSubnetMask;

            return true;
        }

        public void PING_CompletedEventHandler_UI()
        {
            // Re-posts itself to the form's thread before touching any state.
            if (this.InvokeRequired)
            {
                this.BeginInvoke( new UddPing.IcmpBatchPinger.ScanCompletedEventHandler( PING_CompletedEventHandler_UI));
                return;
            }

            lock (this)
            {
                // The null check limits the cleanup to once per pinger.
                if (batchPinger != null)
                {
                    nWorkThread--;
                    machineInfoListChangeEventHandler -= new MachineInfoListChangeEvent(MachineInfoListChangeEventHandler);
                    batchPinger.resultsEventHander -= new UddPing.IcmpBatchPinger.PingResultEventHandler(PING_ResultsEventHandler_Biz);
                    batchPinger.resultsEventHander -= new UddPing.IcmpBatchPinger.PingResultEventHandler(PING_ResultsEventHandler_UI);
                    batchPinger.completedEventHandler -= new UddPing.IcmpBatchPinger.ScanCompletedEventHandler(PING_CompletedEventHandler_UI);
                    batchPinger = null;
                }
            }

            if (bCancelScan)
            {
                RefreshScanStatusUIAfterCancelScanning();
                return;
            }

            // need special logic for totally empty scan
            if (machineInfoList.Count == 0)
            {
                RefreshScanStatusUIPrepareNextScanningOperation(ProgressBar_MAX, 15);
            }
            else
            {
                RefreshScanStatusUIPrepareNextScanningOperation(ProgressBar_MAX, 1);
            }
        }

        /// <summary>
        /// class mutatable elements in this function
        /// but common functions them not in this handler
        /// </summary>
        private void PING_ResultsEventHandler_Biz(IPUtil.IPv4Address target, 
            object userData, uint msRoundTrip)
        {
            // handler called on scan thread, no GUI allowed
            if (bCancelScan)
            {
                return;
            }

            bool fAddedMachine = false;

            // cast our user data back to a string
            string subnetMask = String.Empty;
            if (typeof(string) == userData.GetType())
            {
                subnetMask = (string)userData;
            }

            lock (this)
            {
                // A round trip of uint.MaxValue is taken as no reply, and the address only counts
                // toward progress. Any other value records a new device with the next sequential
                // id and its mask; answered addresses are counted in
                // MachineInfoListChangeEventHandler instead, so every address is counted once.
                if (uint.MaxValue == msRoundTrip)
                {
                    ++scanItemsFound;
                }
                else
                {
                    IPUtil._MachineInfo machineInfo = new IPUtil._MachineInfo();
                    machineInfo.strId = Convert.ToString(machineInfoList.Count + 1);
                    machineInfo.strIPAddress = target.ToString();
                    machineInfo.strSubnetMask = subnetMask ;
                    machineInfoList.Add( machineInfo );
                    fAddedMachine = true;
                }
            }

            // don't need to lock properties
            if (fAddedMachine)
            {
                // Raised outside the lock; the handler marshals to the form's thread.
                FireEvent_MachineInfoListChanged();
            }
        }

        private void PING_ResultsEventHandler_UI(IPUtil.IPv4Address target, 
            object userData, uint msRoundTrip)
        {
            // min necessary method to ensure control safety
            if (this.InvokeRequired)
            {
                this.BeginInvoke( 
                    new UddPing.IcmpBatchPinger.PingResultEventHandler(PING_ResultsEventHandler_UI),
                    new object[] { target, userData, msRoundTrip });
                return;
            }

            // cast our user data back to a string
            string subnetMask = String.Empty;
            if (typeof(string) == userData.GetType())
            {
                subnetMask = (string)userData;
            }

            // update the widgets
            lock (this)
            {
                if (bCancelScan)
                {
                    RefreshScanStatusUIAfterCancelScanning();
                    return;
                }

                string strIPAddress = target.ToString();

                // Shows the address that just answered or timed out, together with its subnet
                // mask.
                scanstatusform.lblCurrentScanningIP.Text = strIPAddress;
                scanstatusform.lblCurrentSubnetString.Text = subnetMask;          
            }
        }

        public void FireEvent_MachineInfoListChanged()
        {
            MachineInfoListChangeEvent eventHandler = machineInfoListChangeEventHandler;
            if (eventHandler != null)
            {
                eventHandler();
            }
        }

        private void MachineInfoListChangeEventHandler()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new MachineInfoListChangeEvent(MachineInfoListChangeEventHandler));
                return;
            }
            scanstatusform.lblDevicesFoundNumber.Text = Convert.ToString(machineInfoList.Count);
            // Counts this answered address and turns the running total into a bar position.
            int pos = CalculateStatusPos(++scanItemsFound, totalScanItems);
            RefreshScanStatusUIForCurrentScanningOperation(pos, 0);
        }

        private int CalculateStatusPos(int scanItemsFound, int totalScanItems)
        {
            // Integer scaling to the bar maximum, with totalScanItems from CountScanItems.
            // Example: 50 of 254 addresses with a maximum of 100 gives 5000 / 254 = 19.
            int ret = (scanItemsFound * ProgressBar_MAX) / totalScanItems;
            return ret;
        }

        #endregion Ping Scan

        #region NetBIOS Scan 

        /// <summary>
        /// Scans current subnet for netbios source
        /// </summary>
        private void DoScanning_NETBIOS()
        {
            if (bCancelScan)
            {
                RefreshScanStatusUIAfterCancelScanning();
                return;
            }

            RollingLog.Log("Do NETBIOS scan");
            // Starts up to MAXTHREAD (28) lookups; each completion chains the next one, so at most
            // 28 are in flight at a time.
            lock (this)
            {
                if (ResetEnvironment())
                {
                    return;
                }

                int i;
                for (i = 0; i < MAXTHREAD; i++)
                {
                    if (!DoNetBIOS(null))
                        break;
                }

                // i counts lookups started; with none started, DoNetBIOS has already ended the
                // step through DoNetBIOSAfter.
                if (i > 0)
                {
                    RefreshScanStatusUIForCurrentScanningOperation(this.ProgressBar_MIN, 2);
                }
            }
        }

        private void DoNetBIOSAfter()
        {
            // Only the last worker to finish (nWorkThread 0) ends the step, with status 3 and a
            // full bar; a cancelled scan ends through the cancel path instead.
            if (nWorkThread == 0)
            {
                if (bCancelScan)
                {
                    return;
                }
                RefreshScanStatusUIPrepareNextScanningOperation(
                    this.ProgressBar_MAX, 3);
            }
        }

        /// <summary>
        ///		start the netbios scan of the next target
        /// </summary>
        /// <returns>true if the more is success</returns>
        private bool DoNetBIOS(CNetBIOSUtils list)
        {
            // list is the finished lookup when chaining and null for the first burst. Example with
            // three devices: the burst starts three lookups (nScanDone 3), and the fourth call
            // gets null from GetNextTarget and stops the loop. Each completion calls again with
            // its list; nScanDone >= nTotalMachine, so DoNetBIOSAfter runs, and only the third
            // completion, with nWorkThread 0, ends the step.
            if ((((list != null) && (nScanDone >= nTotalMachine))) ||(nTotalMachine == 0))
            {
                DoNetBIOSAfter();
                return false;
            }

            IPUtil._MachineInfo machineObj = (IPUtil._MachineInfo)GetNextTarget();
            if (machineObj == null)
            {
                if (((list != null) && (nScanDone >= nTotalMachine)) ||(nTotalMachine == 0))
                {
                    DoNetBIOSAfter();
                }

                return false;
            }

            if (bCancelScan)
            {
                RefreshScanStatusUIAfterCancelScanning();
                return false;
            }

            CNetBIOSUtils pNetBios = new CNetBIOSUtils();
            pNetBios.netbiosparameter.target = machineObj.strIPAddress;
            // Wait time is TIMEOUT (1000) times the value from GetTimeoutValueFromRegistry; a
            // value of 3 gives 3000.
            pNetBios.netbiosparameter.nWaitTimeOut = TIMEOUT * SNMPQuery.GetTimeoutValueFromRegistry();
            // The lookup's own machineinfo receives the device's data, and that object, not
            // machineObj, is appended when the lookup finishes.
            machineObj.CopyDataTo( ref pNetBios.machineinfo );
            pNetBios.pLast = list;
            NetBIOSEventAttach( pNetBios );
            pNetBios.StartScan();
            // One more worker in flight and one more target taken.
            nWorkThread ++;
            nScanDone ++;
            scanstatusform.lblCurrentScanningIP.Text = machineObj.strIPAddress ;

            return true;
        }

        /// <summary>
        /// callback for netbios scan
        /// </summary>
        private void NetBIOSScanFinishedEventHandler( object sender ,
            EventArgs e , CNetBIOSUtils list)
        {
            // Re-posts to the form's thread before touching the list.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new ScanFinishedEventHandler(
                    this.NetBIOSScanFinishedEventHandler),
                    new object[] {sender , e , list}
                 );
                return;
            }
            lock (this)
            {
                // The worker is released before the cancel check, so the last one to arrive can
                // complete the cancel.
                nWorkThread --;
                nMachineInfoIndex ++;

                if (bCancelScan)
                {
                    RefreshScanStatusUIAfterCancelScanning();
                    return;
                }
                // add the machinfo to the list
                list.machineinfo.strId = Convert.ToString( nMachineInfoIndex );
                // Appended at the back; GetNextTarget does not return it again because nScanDone
                // bounds the dequeue.
                machineInfoList.Add( list.machineinfo );

                scanstatusform.lblDevicesFoundNumber.Text = Convert.ToString(nMachineInfoIndex);
                // Starts the next lookup or ends the step.
                DoNetBIOS( list );
            }
        }

        #endregion NetBIOS Scan

        #region SNMP Scan

        private void DoScanning_SNMP()
		{
            RollingLog.Log("Do SNMP analysis");
			// Same burst-and-chain scheme as NetBIOS, with SNMPDiscovery objects taking devices
			// from the front of the list.
			lock (this)
			{
				if ( ResetEnvironment() )
				{				
					return;
				}

				int i ;
				for(i = 0; i < MAXTHREAD; i ++)
				{
					// begin to scan machinfo, this first from the  list which is filled by netbios scan
					if ( DoSNMP(null) == false )
					{
						break;
					}
				}

                if ( i > 0 )
                {
                    // refresh scan status UI
                    RefreshScanStatusUIForCurrentScanningOperation(
                        ProgressBar_MIN,MAXTHREAD);
                }			
			}
		}

		private void DoSNMPAfter()
		{
			// The last worker ends the step with status 29 and a full bar.
			if ( nWorkThread == 0 )
			{
				if ( bCancelScan )
				{
					RollingLog.Log("SNMP scanning canceled.");
					return;
				}

					RefreshScanStatusUIPrepareNextScanningOperation(
							this.ProgressBar_MAX , 29);
			}
		}

		/// <summary>
		/// main entry for SNMP scan
		/// </summary>
		private bool DoSNMP( SNMPDiscovery snmpDiscovery)
		{
            // Same end and target rules as DoNetBIOS: chained calls finish the step once nScanDone
            // reaches the snapshot size.
            if (((snmpDiscovery != null) && (nScanDone >= nTotalMachine)) ||(nTotalMachine == 0))
			{
				DoSNMPAfter();
				return false;
			}

			if ( bCancelScan )
			{
				RefreshScanStatusUIAfterCancelScanning();
				return false;
			}

			IPUtil._MachineInfo machinfo = (IPUtil._MachineInfo)GetNextTarget();

			if ( machinfo == null  )
			{
                if (((snmpDiscovery != null) && (nScanDone >= nTotalMachine)) ||(nTotalMachine == 0))
				{
					DoSNMPAfter();
				}
				return false;
			}
            // update the scanning ip by snmp_discovery, do not change the ip
			if ( nMachineInfoIndex >= 0)
			{
				scanstatusform.lblDevicesFoundNumber.Text = Convert.ToString(nMachineInfoIndex);
			}

            // Each probe gets the shared settings, from which its SNMP parameters come.
            SNMPDiscovery snmpObj = new SNMPDiscovery(scansettings);
			
			snmpObj.machinfo = machinfo;
			snmpObj.pLast = snmpDiscovery;
			snmpObj.snmpOver+= new SNMPDiscoveryEventHandler(SNMPOver);
			snmpObj.StartSNMPDoing();
			nWorkThread ++;
			nScanDone ++;
			return true;
		}

		private void SNMPOver( object sender , EventArgs e , SNMPDiscovery pLast )
		{
			// The lock serializes completions that arrive together.
			lock (this)
			{
				nWorkThread --;
                // The index only advances for a successful probe, while the device is appended
                // either way.
                if ( pLast.SNMPOperationSucceed == true )
                {
                    nMachineInfoIndex ++;
                }

				if ( bCancelScan )
				{
					RefreshScanStatusUIAfterCancelScanning();
					return;
				}
                {
                    pLast.machinfo.strId = Convert.ToString(nMachineInfoIndex);
                    machineInfoList.Add(pLast.machinfo);
                }

				scanstatusform.lblCurrentScanningIP.Text = pLast.machinfo.strIPAddress;
				DoSNMP( pLast );
			}		
		}

        #endregion SNMP Scan

        #region CBA Scan

        /// <summary>
        /// start the CBA discovery
        /// </summary>
        private void DoScanning_CBADISC()
		{
            RollingLog.Log("Do CBA scan");
            // Unlike NetBIOS, CBA discovery probes one address at a time: each finished discoverer
            // starts the next address until all subnets are walked.
            if ( ResetEnvironment() )
			{				
				return;
			}
            // With no address at all the step ends at once with status 5.
            string ip = GetNextTargetIP();
            if (String.IsNullOrEmpty(ip))
            {
                RefreshScanStatusUIPrepareNextScanningOperation(ProgressBar_MAX, 5);
                return;
            }
            SpinUpNewCbaDiscoverer(ip, null);
			RefreshScanStatusUIForCurrentScanningOperation( ProgressBar_MIN , 4);
			scanstatusform.lblCurrentSubnetString.Text = this.CurrentScanOfSubnet.strSubnetMask;
			scanstatusform.lblCurrentScanningIP.Text = ip;
			scanstatusform.lblDevicesFoundNumber.Text =  "0";
		}

        private void SetupNextCbaDiscovery(CBADiscovery prev)
        {
            if (bCancelScan)
            {
                RefreshScanStatusUIAfterCancelScanning();
                return;
            }
            // Takes the next address; running out ends the step with status 5.
            string ip = GetNextTargetIP();
            if (String.IsNullOrEmpty(ip))
            {
                RefreshScanStatusUIPrepareNextScanningOperation(
                    ProgressBar_MAX, 5);
                return;
            }
            SpinUpNewCbaDiscoverer(ip, prev);
            scanstatusform.lblCurrentSubnetString.Text = this.CurrentScanOfSubnet.strSubnetMask;
            scanstatusform.lblCurrentScanningIP.Text = ip;
        }

        private void SpinUpNewCbaDiscoverer(string ip, CBADiscovery prev)
        {
            // Each discoverer handles one address within the current subnet, and PDS2 follows the
            // checkbox.
            CBADiscovery cbaDisc = new CBADiscovery();
            cbaDisc.cbadiscoveryOver +=
                new cbadiscoveryEventHandler(CBADiscoveryOver);
            cbaDisc.subnetinfo = this.CurrentScanOfSubnet;
            cbaDisc.bDoPDS2Discovery = this.includepds2.Checked;
            cbaDisc.pLast = prev;
            cbaDisc.ip = ip;
            nWorkThread++;
            cbaDisc.StartCBADiscover();
        }

        private void CBADiscoveryOver( object sender , EventArgs e , CBADiscovery prev) 
        {
            lock (this)
            {
                // free current thread
                nWorkThread--;

                // Drains every device the discoverer reported. Only addresses inside the current
                // subnet are kept; each one either merges into an existing entry through MergeInfo
                // or is appended.
                while (true)
                {
                    IPUtil.MachineInfoFromCBADiscovery machineObj =
                        prev.csGetNextMachineInfo();
                    if (machineObj == null)
                    {
                        break;
                    }
                    if ( this.CurrentScanOfSubnet.isInRange( machineObj.stripAddr ) == true )
                    {
                        // The count shown is CBA devices found in range, not the size of the list.
                        scanstatusform.lblDevicesFoundNumber.Text =
                                Convert.ToString(++mach_CBA_Found);

                        IPUtil._MachineInfo machInfo = BuildMachineInfoFromCBA(machineObj,
                            prev.subnetinfo.strSubnetMask);

                        // check for duplicated mac address
                        // which indicates the same device on both networks
                        if ( !MergeInfo(machInfo) )
                        {
                            machineInfoList.Add( machInfo );
                        }
                    }
                }

                // The next discoverer is started from inside this callback and lock.
                if (!bCancelScan)
                {
                    SetupNextCbaDiscovery(prev);
                }
                else
                {
                    RefreshScanStatusUIAfterCancelScanning();
                }
            }

        }

        private static IPUtil._MachineInfo BuildMachineInfoFromCBA(IPUtil.MachineInfoFromCBADiscovery machineObj,
            string subnet)
        {
            IPUtil._MachineInfo ret = new IPUtil._MachineInfo();
            ret.strIPAddress = machineObj.stripAddr;
            ret.strSubnetMask = subnet;
            ret.CopyDataFrom(machineObj);

            // On multibyte code pages the Unicode name is converted to the default encoding.
            if (IPUtil.MBCConvertor.IsMultiBytesCharSetUsed())
            {
                ret.strDeviceName =
                    IPUtil.MBCConvertor.ConvertUnicodeStringToDefaultEncodedString(ret.strDeviceName);
            }

            // pds2 device decision is made on the ccm
            ret.strCBApresent = "Y";
            ret.strDeviceType = IPUtil._MachineInfo.strCOMP;
            // The id is only set when the group constant is positive; otherwise the new object's
            // default stays.
            int groupIdn = IPUtil._MachineInfo.groupIdn_Comp;
            if (groupIdn > 0)
                ret.nDeviceTypeId = groupIdn;
            return ret;
        }

        private void CBADiscoveryEventDetach( CBADiscovery prev)
        {
            prev.cbadiscoveryOver -= new cbadiscoveryEventHandler(CBADiscoveryOver);
        }
        #endregion CBA Scan

        #region Finger Print

        private void DoScanning_nmap()
        {
            RollingLog.Log("Do nmap fingerprint analysis");
            if ( ResetEnvironment() )
            {
                return;
            }

            // Loads and rewinds the first subnet; the loop below then walks all subnets through
            // GetNextTargetIP.
            GetCurrentScanSubnet();

            RefreshScanStatusUIForCurrentScanningOperation(this.ProgressBar_MIN, 12);
            // Step 1 lets the heartbeat move the bar until nmap reports a real percentage.
            scanstatusform.progressBarScanningStatus.Step = 1;

            NmapFingerprinter nmapper = NmapFingerprinter.getInstance(true);
            // Without a usable nmap executable no scan is started.
            if ( !nmapper.haveValidExecutable )
            {
                RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX, 13);
                return;
            }
            nmapIpSubnetLookup = new System.Collections.Generic.Dictionary<string,string>();
            for (string ip = GetNextTargetIP(); !String.IsNullOrEmpty(ip); ip = GetNextTargetIP())
            {
                if (!nmapIpSubnetLookup.ContainsKey(ip))
                {
                    nmapIpSubnetLookup.Add(ip, CurrentScanOfSubnet.strSubnetMask);
                    nmapper.AddScanItem(ip);
                    ++nScanDone;
                }
            }
            nmapper.finishedHandler += new EventHandler(NmapFingerprintingOver);
            nmapper.resultNodeHandler += new EventHandler<NmapResultNodeEventArgs>(NmapResultNodeEventHandler);
            nmapper.AddProgressObserver(NmapProgressEventHandler);
            // register the cancel handler through the Cancelable interface
            ((Cancelable)nmapper).AddCancelHandler(ref stopEvent, new CancelScanHandler(nmapper.CancelScan));
            // Runs asynchronously; NmapFingerprintingOver ends the step.
            nmapper.StartScan();
            ++nWorkThread;
        }

        protected void CancelNmapScan(object instance)
        {
            // Dispatches on the exact runtime type of the sender; other types are not aborted, but
            // the cancelled UI is refreshed either way.
            Type type = instance.GetType();
            // this violates the spirit of interfaces, but those classes don't have a common ancestor
            if (type == typeof(_DiscDll.Nmap.NmapRunner))
            {
                ((_DiscDll.Nmap.NmapRunner)instance).Abort();
            }
            else if (type == typeof(NmapFingerprinter))
            {
                ((NmapFingerprinter)instance).AbortScan();
            }
            
            RefreshScanStatusUIAfterCancelScanning();
        }

        protected virtual void NmapProgressEventHandler(object sender, _DiscDll.Nmap.NmapProgressEventArgs args)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<_DiscDll.Nmap.NmapProgressEventArgs>(NmapProgressEventHandler),
                        new object[] { sender, args });

                return;
            }

            // A cancel is acted on from inside the callbacks by aborting the sender.
            if (bCancelScan)
            {
                CancelNmapScan(sender);
                return;
            }

            // interesting - ipv4 identifies the machine just completed
            if (!String.IsNullOrEmpty(args.ipv4))
            {
                scanstatusform.lblCurrentScanningIP.Text = args.ipv4;
            }
            if (args.totalHosts > 0)
            {
                // The found count shows hosts finished: 254 total with 200 remaining shows 54.
                scanstatusform.lblDevicesFoundNumber.Text = (args.totalHosts - args.remainingHosts).ToString();
                // nmap won't update this with sub 10% status, and we don't particularly want it to step over the status text
                if (args.percentComplete > 0)
                {
                    // The first real percentage switches the bar from heartbeat stepping to
                    // absolute values: Step 0 stops the heartbeat and a maximum of 101 keeps 100
                    // percent within range.
                    if (scanstatusform.progressBarScanningStatus.Step > 0)
                    {
                        scanstatusform.progressBarScanningStatus.Step = 0;
                        scanstatusform.progressBarScanningStatus.Maximum = 101;
                    }
                    scanstatusform.progressBarScanningStatus.Value = args.percentComplete;
                }
            }
        }

        private void NmapResultNodeEventHandler(object sender, NmapResultNodeEventArgs args)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler<NmapResultNodeEventArgs>(NmapResultNodeEventHandler),
                    new object[] { sender, args });
                return;
            }

            if (bCancelScan)
            {
                CancelNmapScan(sender);
                return;
            }
            
            _DiscDll.Nmap.NmapResultNode result;
            try
            {
                result = args.Results;
                // Only hosts with at least one open or closed TCP port become devices.
                if (result.haveClosedTcpPort || result.haveOpenTcpPort)
                {
                    IPUtil._MachineInfo machInfo = BuildMachineInfoFromNmapResultNode(result);
                    // The mask comes from the lookup built when the scan started; an address
                    // missing from it keeps an empty mask.
                    if (nmapIpSubnetLookup.ContainsKey(result.ipv4))
                        machInfo.strSubnetMask = nmapIpSubnetLookup[result.ipv4];
                    // A merged device keeps its existing id; a new one gets the next sequential
                    // id.
                    if (!MergeInfo(machInfo))
                    {
                        int nextId = machineInfoList.Count + 1;
                        machInfo.strId = nextId.ToString();
                        machineInfoList.Add(machInfo);
                        scanstatusform.lblDevicesFoundNumber.Text = machineInfoList.Count.ToString();
                    }
                }
            }
            catch (Exception pigs)
            {
                string info = pigs.ToString();
                // An error for one node goes to standard error and does not stop the scan.
                Console.Error.WriteLine("Exception thrown gleaning nmap data: {0}", info);
            }
        }
        
        public static IPUtil._MachineInfo BuildMachineInfoFromNmapResultNode(_DiscDll.Nmap.NmapResultNode node)
        {
            IPUtil._MachineInfo ret = new IPUtil._MachineInfo();
            // host name is frequently, but not always, available (better here, in comparison with mac address)
            if (node.hostname.Length > 0)
                ret.strDeviceName = node.hostname;
            ret.strIPAddress = node.ipv4;
            ret.strSubnetMask = String.Empty;
            // machine info does not identify devices without mac address
            if (node.mac.Length > 0)
            {
                ret.bHasMacAddress = true;
                // Separators are stripped after uppercasing: "00:1a:2B-3c" becomes "001A2B3C".
                ret.strMACAddress = HexOnly(node.mac);
            }
            ret.strOSDescr = node.runningOs;
            // Device classes map to the internal groups; a class not listed leaves the defaults of
            // a new _MachineInfo.
            switch (node.deviceClass)
            {
                case _DiscDll.Nmap.NmapResultNode.DeviceClass.computer:
                    // Only computers get an OS type code, guessed from the reported OS family.
                    ret.usOSType = (ushort)GuessOsTypeFromOsString(node.runningOsFamily);
                    ret.strDeviceType = IPUtil._MachineInfo.strCOMP;
                    ret.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_Comp;                    
                    break;
                case _DiscDll.Nmap.NmapResultNode.DeviceClass.printer:
                    ret.strDeviceType = IPUtil._MachineInfo.strPRNT;
                    ret.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_Printer;
                    break;
                case _DiscDll.Nmap.NmapResultNode.DeviceClass.infrastructure:
                    ret.strDeviceType = IPUtil._MachineInfo.strNETGEAR;
                    ret.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_NetworkInfrastructure;
                    break;
                case _DiscDll.Nmap.NmapResultNode.DeviceClass.unknown:
                    ret.strDeviceType = IPUtil._MachineInfo.strOTHER;
                    ret.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_Other;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// removes any non-alphanumeric from aString
        /// </summary>
        private static string HexOnly(string aString)
        {
            return Regex.Replace(aString.ToUpper(), "[^0-9A-Z]", "");
        }

        private static int GuessOsTypeFromOsString(string osString)
        {
            const int Unknown = 0;
            const int Linux = 2;
            const int Mac = 3;
            const int Other = 14;
            const int NT = 15;
            const int Win98 = 16;
            const int MacOSX = 18;
            // Case-sensitive substring checks in a fixed order: Linux first, then Windows
            // versions, then the third family. Example: "Windows XP" gives 15, "Windows 98" gives
            // 16, "Windows 7" gives 14, a third-family string with "OS X" gives 18 and without it
            // 3, "FreeBSD" gives 0.
            if (osString.Contains("Linux"))
                return Linux;
            else if (osString.Contains("Windows"))
            {
                if (osString.Contains("Vista"))
                {
                    return NT;
                }
                else if (osString.Contains(" XP"))
                {
                    return NT;
                }
                else if (osString.Contains(" 2000"))
                {
                    return NT;
                }
                else if (osString.Contains(" 2003"))
                {
                    return NT;
                }
                else if (osString.Contains(" 98"))
                {
                    return Win98;
                }
                else if (osString.Contains(" ME"))
                {
                    return Win98;
                }
                else if (osString.Contains(" 95"))
                {
                    return Win98;
                }
                else return Other;
            }
            else if (osString.Contains("Apple"))
            {
                if (osString.Contains("OS X"))
                    return MacOSX;
                else
                    return Mac;
            }
            else
                return Unknown;
        }

        /// <summary>
        /// event handler for nmap scan run behind NmapFingerprinter
        /// </summary>
        private void NmapFingerprintingOver(object sender, EventArgs args)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                        new EventHandler(
                        this.NmapFingerprintingOver),
                        new object[] { sender, args }
                     );
                return;
            }

            lock (this)
            {
                // The nmap run counts as a single worker, so zero is set directly.
                nWorkThread = 0;
                nMachineInfoIndex++;

                ((NmapFingerprinter)sender).RemoveProgressObserver(NmapProgressEventHandler);

                if (bCancelScan)
                {
                    RefreshScanStatusUIAfterCancelScanning();
                    return;
                }

                // Status 13 with a full bar ends the step.
                RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX, 13);
            }
        }

        /// <summary>
        ///		do the osdetection and machine type detection. The analysis is based on tcp unified
        ///		algorithm various operating systems.
        /// </summary>
        /// <remarks>
        /// This method is no longer called
        /// </remarks>
        [Obsolete]
        private void DoScanning_FingerPrint()
        {
            RollingLog.Log("Do fingerprint analysis");
            lock (this)
            {
                if ( ResetEnvironment() )
                {				
                    return;
                }

				int i;
                for( i = 0; i < 9 ; i ++)
                {
                    if ( DoFingerPrint(null) == false )
                    {
                        break;
                    }
                }

                if ( i > 0 )
                {
                    // refresh scan status UI
                    RefreshScanStatusUIForCurrentScanningOperation(this.ProgressBar_MIN,12);
                }
            }
        }

        private void DoFingerPrintAfter()
        {
            if ( nWorkThread == 0 )
            {
                if ( !bCancelScan )
                {
                    RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX,13);
                }
            }
        }

        [Obsolete]
        private bool DoFingerPrint(FingerPrint fingerobj)
        {
            if (((fingerobj != null) && (nScanDone >= nTotalMachine)) ||(nTotalMachine == 0))
            {
                DoFingerPrintAfter();
                return false;
            }

            if ( bCancelScan )
            {
                RefreshScanStatusUIAfterCancelScanning();
                return false;
            }

            IPUtil._MachineInfo machinfo = (IPUtil._MachineInfo)GetNextTarget();
            if ( machinfo == null  )
            {
                if (((fingerobj != null) && (nScanDone >= nTotalMachine)) ||(nTotalMachine == 0))
                {
                    DoFingerPrintAfter();
                }
                return false;
            }
            if ( nMachineInfoIndex >= 0)
            {
                scanstatusform.lblDevicesFoundNumber.Text = Convert.ToString(nMachineInfoIndex);
            }

            FingerPrint obj = new FingerPrint();
			obj.bUseSnmp = checkBoxSNMP.Checked;
			obj.strCommunityName = scansettings.snmpv2param.community;
			obj.machinfo = machinfo;
            obj.pLast = fingerobj;
            obj.fingerprintOver+= new FingerPrintEventHandler(FingerPrintOver);
            obj.StartScan();
            nWorkThread ++;
            nScanDone ++;
            return true;
        }

		/// <summary>
		/// callback of finger print
		/// </summary>
		[Obsolete]
        private void FingerPrintOver( object sender , EventArgs e , FingerPrint fpobj )
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(
                    new FingerPrintEventHandler(this.FingerPrintOver),
                    new object[] { sender, e, fpobj });
                return;
            }

            lock (this)
            {
                nWorkThread --;

                nMachineInfoIndex ++;

                if ( bCancelScan )
                {
                    RefreshScanStatusUIAfterCancelScanning();
                    return;
                }
                fpobj.machinfo.strId =  Convert.ToString( nMachineInfoIndex);
                machineInfoList.Add( fpobj.machinfo );
                scanstatusform.lblCurrentScanningIP.Text = fpobj.machinfo.strIPAddress;
                DoFingerPrint( fpobj );
            }
        }
#endregion Finger Print

#region IPMI
        
        private void DoScan_IPMI()
        {
            RollingLog.Log("Do IPMI scan");
            if (ResetEnvironment())
            {
                return;
            }

            // ipmi search is not sensitive to protected subnet, so operate
            // subnet by subnet regardless
            RefreshScanStatusUIForCurrentScanningOperation(
                  this.ProgressBar_MIN, 22);

            // The whole step runs inside this call: each subnet's range goes to IPMIDiscovery and
            // its nodes are recorded before the next subnet, and the step is marked over before
            // returning.
            while (GetCurrentScanSubnet()
                && this.CurrentScanOfSubnet != null)
            {
                IPMIDiscovery ipmiDiscovery = new IPMIDiscovery();
                ipmiDiscovery.StartAddr.addrType = 0;

                // Both range ends are converted to 32-bit address values, and addrType 0 is passed
                // for each.
                ipmiDiscovery.StartAddr.addrIP =
                    ipmiDiscovery.StringAddrToUint32
                    (this.CurrentScanOfSubnet.strStartingIP);

                ipmiDiscovery.EndAddr.addrType = 0;
                ipmiDiscovery.EndAddr.addrIP =
                    ipmiDiscovery.StringAddrToUint32
                    (this.CurrentScanOfSubnet.strEndingIP);

                ipmiDiscovery.DoDiscover();

                if (ipmiDiscovery.DiscoveredNodeCount > 0)
                {
                    foreach (IPMIDiscovery.NodeInfo aNode
                        in ipmiDiscovery.DiscoveredNodes)
                    {
                        // A GUID equal to IPMIDiscovery.BadGUID is stored as the empty GUID.
                        if (IPMIDiscovery.BadGUID == aNode.guid)
                            aNode.guid = Guid.Empty;
                       IPMIAddComputer
                           (aNode, this.CurrentScanOfSubnet.strSubnetMask);
                       scanstatusform.lblDevicesFoundNumber.Text =
                           Convert.ToString(machineInfoList.Count);
                    }
                }
            }

            RefreshScanStatusUIPrepareNextScanningOperation(
                this.ProgressBar_MAX, 23);
        }

        private bool IPMIAddComputer(IPMIDiscovery.NodeInfo node, String strSubnetMask)
        {
            bool bIpExists = false;
            string machName = String.Empty;
            try
            {
                // Reverse lookup of the node's address; any failure leaves the name empty.
                System.Net.IPHostEntry hostEntry =
                    System.Net.Dns.GetHostEntry(node.IPAddr);
                try
                {
                    // a host name that parses as an address is no name
                    System.Net.IPAddress.Parse(hostEntry.HostName);
                }
                catch
                {
                    // Only a host name that does not itself parse as an address is kept.
                    machName = hostEntry.HostName;
                }

                // some versions of the IPMI firmware return "BMC DHCP." names
                // and DNS reverse resolution will match those names, we want to discard those
                if (machName.ToUpper().StartsWith("BMC DHCP."))
                {
                    machName = String.Empty;
                }
            }
            catch (Exception)
            {
            }

            IPUtil._MachineInfo machinfo = new IPUtil._MachineInfo();

            machinfo.strDeviceName = machName;
            machinfo.strIPAddress = node.IPAddr.ToString();

            machinfo.strSubnetMask = strSubnetMask;
            machinfo.strIPMIGUID = node.guid.ToString().ToUpper();
            machinfo.strDeviceType = IPUtil._MachineInfo.strIPMI;

            machinfo.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_IPMI;

            // A group id of -1 means the node is not recorded.
            if (machinfo.nDeviceTypeId == -1)  return false;

            // now, check to see if the new node is in the old one.
            // if it is, just replace the memory.
            int index;  // index for machinfo
            IPUtil._MachineInfo macinfoscom;  //machinfo holder.

            // Matching is by address only: an existing entry becomes an IPMI device with the
            // node's GUID but keeps its name; otherwise a new entry gets the next sequential id.
            for (index = 0; index < machineInfoList.Count; index++)
            {
                macinfoscom = (IPUtil._MachineInfo)machineInfoList[index];
                if (machinfo.strIPAddress == macinfoscom.strIPAddress)
                {
                    macinfoscom.strDeviceType = IPUtil._MachineInfo.strIPMI;
                    macinfoscom.nDeviceTypeId = machinfo.nDeviceTypeId;
                    macinfoscom.strIPMIGUID = machinfo.strIPMIGUID;
                    bIpExists = true;
                    break;
                }
            }

            if (!bIpExists)
            {
                machinfo.strId = Convert.ToString(
                    machineInfoList.Count + 1);

                machineInfoList.Add(machinfo);
            }

            return true;
        }

        private bool AmtAddComputer(String ip, String mask, String HostName)
        {
            String name  = string.Empty;

            // The name comes from the AMT node when it has one, else from a reverse lookup; a
            // failed lookup leaves it empty.
            if ((HostName != null) && (HostName.Length > 0))
            {
                name = HostName;
            }
            else
            {
                try
                {
                    System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(ip);
                    name = hostEntry.HostName;
                }
                catch { }
            }

            bool machineFound = false;

            IPUtil._MachineInfo machinfo = new IPUtil._MachineInfo();

            machinfo.strDeviceName = name;
            machinfo.strIPAddress = ip;

            machinfo.strSubnetMask = mask;
            machinfo.strDeviceType = IPUtil._MachineInfo.strAMT;
            machinfo.amtEnabled = true;
            machinfo.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_AMT;

            if (machinfo.nDeviceTypeId == -1)  return false;

            // now, check to see if the new node is in the old one.
            // if it is, just replace the memory.
            int index;  // index for machinfo

            // A match by address overwrites the existing entry's name, type, group and AMT flag,
            // even with an empty name.
            for (index = 0; index < machineInfoList.Count; index++)
            {
                IPUtil._MachineInfo macinfoscom = (IPUtil._MachineInfo)machineInfoList[index];
                if (machinfo.strIPAddress == macinfoscom.strIPAddress)
                {
                    macinfoscom.strDeviceName = machinfo.strDeviceName;
                    macinfoscom.strDeviceType = machinfo.strDeviceType;
                    macinfoscom.nDeviceTypeId = machinfo.nDeviceTypeId;
                    macinfoscom.amtEnabled = machinfo.amtEnabled;
                    machineFound = true;
                    break;
                }
            }

            if (!machineFound)
            {
                machinfo.strId = Convert.ToString(machineInfoList.Count + 1);
                machineInfoList.Add(machinfo);
            }

            return true;
        }

        private void DoScan_AMT()
        {
            // The bar maximum is changed for the discovery and put back at the end.
            int saveProgressBarMax = ProgressBar_MAX;
            try
            {
                RollingLog.Log("DoScan_AMT");
                if (ResetEnvironment())
                {
                    return;
                }

                RefreshScanStatusUIForCurrentScanningOperation(this.ProgressBar_MIN, 26);
                while (GetCurrentScanSubnet() && this.CurrentScanOfSubnet != null)
                {
                    int timeout = 0;
                    _AMTConfig.AMTDiscovery.NodeInfo[] discoveredNodes = null;
                    // get IP addresses from this subnet
                    System.Collections.ArrayList addresses = new System.Collections.ArrayList();
                    for (string ip = this.CurrentScanOfSubnet.GetNextAddress(); !string.IsNullOrEmpty(ip); ip = this.CurrentScanOfSubnet.GetNextAddress())
                    {
                        addresses.Add(ip);
                    }
                    // The maximum equals the number of collected addresses, plus 20 when there are
                    // more than 20: 254 addresses give 274, 10 give 10.
                    ProgressBar_MAX = addresses.Count;
                    if (addresses.Count > 20)
                    {
                        ProgressBar_MAX += 20;
                    }
                    this.scanstatusform.progressBarScanningStatus.Step = 1;
                    this.scanstatusform.lblCurrentScanningStatus.Text = Resources.GetString("scanstatus_26");

                    // give these IP addresses to the API
                    _AMTConfig.AMTDiscovery amtDis = new _AMTConfig.AMTDiscovery();
                    // The discovery receives the address list and the status form's progress bar
                    // itself.
                    amtDis.DoDiscover(addresses, this.scanstatusform.progressBarScanningStatus, ref timeout, ref discoveredNodes);
                    RollingLog.Log("DoScan_AMT - AMTdis.DiscoveredNodeCount: " + amtDis.DiscoveredNodeCount.ToString());
                    if (amtDis.DiscoveredNodeCount > 0)
                    {
                        int k = 0;
                        foreach (_AMTConfig.AMTDiscovery.NodeInfo aNode in amtDis.DiscoveredNodes)
                        {
                            AmtAddComputer(aNode.IPAddr, this.CurrentScanOfSubnet.strSubnetMask, aNode.HostName);
                            // The bar position counts the nodes recorded so far.
                            RefreshScanStatusUIForCurrentScanningOperation(++k, 26);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the step still ends below.
                RollingLog.Log("DoScan_AMT - Exception: " + ex.Message);
            }
            // Ends the step using the changed maximum; the saved maximum is put back afterwards.
            RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX, 27);
            ProgressBar_MAX = saveProgressBarMax;
        }

        private bool VHAddComputer(CyviVia.ManagementSuite.WinConsole.Inventory.VHDiscovery.NodeInfo node,
            String strSubnetMask)
        {
            bool machineFound = false;

            IPUtil._MachineInfo machinfo = new IPUtil._MachineInfo();

            machinfo.strDeviceName = node.Name;
            machinfo.strIPAddress = node.Address;

            machinfo.strSubnetMask = strSubnetMask;
            machinfo.strOSDescr = node.OS;
            machinfo.strDeviceType = node.Type;
            RollingLog.Log("VHAddComputer: Name: {0}, Address: {1}",machinfo.strDeviceName,machinfo.strIPAddress);

            // A group id of -1 means the node is not recorded.
            machinfo.nDeviceTypeId = IPUtil._MachineInfo.groupIdn_VH;

            if (machinfo.nDeviceTypeId == -1) return false;

            for (int index = 0; index < machineInfoList.Count; index++)
            {
                IPUtil._MachineInfo macinfoscom = (IPUtil._MachineInfo)machineInfoList[index];
                // A match by address overwrites the existing entry's name, type, group and OS.
                if (machinfo.strIPAddress == macinfoscom.strIPAddress)
                {
                    macinfoscom.strDeviceName = machinfo.strDeviceName;
                    macinfoscom.strDeviceType = machinfo.strDeviceType;
                    macinfoscom.nDeviceTypeId = machinfo.nDeviceTypeId;
                    macinfoscom.strOSDescr = machinfo.strOSDescr;
                    machineFound = true;
                    break;
                }
            }

            if (!machineFound)
            {
                machinfo.strId = Convert.ToString(machineInfoList.Count + 1);
                machineInfoList.Add(machinfo);
            }

            return true;
        }

        private void DoScan_VH()
        {
            RollingLog.Log("DoScan_VH");

            if (ResetEnvironment())
            {
                return;
            }
                
            RefreshScanStatusUIForCurrentScanningOperation(this.ProgressBar_MIN, 30);
            try
            {
                // Each subnet range goes to one VHDiscovery run; all work finishes inside this
                // call, and the step ends below, also after an exception.
                while (GetCurrentScanSubnet() && this.CurrentScanOfSubnet != null)
                {
                    CyviVia.ManagementSuite.WinConsole.Inventory.VHDiscovery vhDiscovery = new CyviVia.ManagementSuite.WinConsole.Inventory.VHDiscovery();

                    vhDiscovery.strIPStart = this.CurrentScanOfSubnet.strStartingIP;
                    vhDiscovery.strIPEnd = this.CurrentScanOfSubnet.strEndingIP;
                    vhDiscovery.DoDiscover();

                    if (vhDiscovery.DiscoveredNodeCount > 0)
                    {
                        foreach (CyviVia.ManagementSuite.WinConsole.Inventory.VHDiscovery.NodeInfo aNode in vhDiscovery.DiscoveredNodes)
                        {
                            this.VHAddComputer(aNode, this.CurrentScanOfSubnet.strSubnetMask);
                            this.scanstatusform.lblDevicesFoundNumber.Text = Convert.ToString(machineInfoList.Count);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("DoScan_VH - Exception: " + ex.Message);
            }

            this.RefreshScanStatusUIPrepareNextScanningOperation(this.ProgressBar_MAX, 31);
        }
#endregion IPMI

        #region AD Scan

        private SearchThread GetSearchThread(bool bForLDAP)
        {
            scanstatusform.SetLabel10Font( false );
            SearchThread rs;                        
            // LDAP gets an AdSearch; NT domain gets an NTSearch, which also receives the
            // heartbeat's timer event roughly once a minute.
            if ( bForLDAP )
            {
                rs = new AdSearch();
                rs.AddSearchOverHandler(new SearchThreadEventHandler(LDAPOver));
            }
            else
            {
                rs = new NTSearch();
                ((NTSearch)rs).AddSearchOverHandler(new SearchThreadEventHandler(NTDOMAINOver));
                // Restarts the count toward the next timer event.
                timerTick = 0; 
                timerEvent += new EventHandler(((NTSearch)rs).TimerTick);
            }
            ((Cancelable)rs).AddCancelHandler( ref stopEvent , new CancelScanHandler( rs.Stop ) );
            // Every search reports progress to DomainNotify, can be cancelled through stopEvent,
            // and counts as one worker.
            rs.AddNotifyHandler(new DomainEventHandler(DomainNotify));
            nWorkThread++;
            return rs;
        }
        #region Scan AD

        private void DoScanningLDAP()
        {
            CyviVia.ManagementSuite.Database.RollingLog.Log("Do LDAP scan");
            RefreshControlsInScanStatusForm(Resources.GetString("CURRENT_MACHINE"), String.Empty, "0");
            
            lock ( this )
            {
                // False means cancelled or no LDAP entries; in the second case ScanReset has
                // already ended the step.
                if ( ScanReset( 18 , scansettings.ldapsettingList.Count, false) == false )
                {
                    return;
                }

                AdSearch  rs = (AdSearch) GetSearchThread(true);
                // One search covers all LDAP entries.
                rs.Start( scansettings.ldapsettingList );
            }
        }

        private void LDAPOver( object sender , EventArgs e )
        {
            // The cancel handler is removed before the results are read.
            AdSearch  rs = (AdSearch) sender;
            ((Cancelable)rs).RemoveCancelHandler( ref stopEvent , new CancelScanHandler( rs.Stop ) );

            lock ( this )
            {
                RefreshControlsInScanStatusForm(Resources.GetString("CURRENT_IP"), String.Empty, "0");
                nWorkThread --;
                // Computers need both a name and an address. One that merges into an existing
                // entry is not added again; otherwise the optional filter drops addresses outside
                // the scan subnets, and a computer is only added when GuessSubnetMaskByIP yields a
                // mask. Printers are only merged by name and never added.
                foreach( DictionaryEntry ds in rs.GetDeviceList() )
                {
                    SearchInfo si = ( SearchInfo )ds.Value;
                    if ( si.Type == "computer" )
                    {
                        if ( si.Name.Length != 0 && si.Ip.Length != 0 )
                        {
                            // if this machine with the same name already exists, then don't add it
                            if ( !MergerLDAPDOMAININFO( si.Name , si.Os , si.Ip, true ) )
                            {
                                // filter by ip
                                if ( this.LDAP_FILTERBYIP.Checked == true )
                                {
                                    if ( FilterByIP( si.Ip ) == false )
                                    {
                                        continue;
                                    }
                                }
                                // if this IP doesn't exist in this scan's subnets, don't waste time with it
                                string subnetMask = ScanController.GuessSubnetMaskByIP( si.Ip , scansettings.subnetList );
                                if ( subnetMask.Length > 0 )
                                {
                                    AddNewComputer( si.Name , si.Os , si.Ip , subnetMask );
                                }
                            }
                        }
                    }
                    if ( si.Type == "printer" )
                    {
                        MergerLDAPDOMAININFO( si.Name , si.Os , String.Empty, false );
                    }
                }

                if ( bCancelScan )
                {
                    RefreshScanStatusUIAfterCancelScanning();
                    return;
                }
                
                // The step ends with status 19 once no search is left.
                if ( nWorkThread == 0 )
                {
                    RefreshScanStatusUIPrepareNextScanningOperation(
                        ProgressBar_MAX, 19);
                }                
            }
        }

        private void DomainNotify(object sender, DomainEventArgs e)
        {
            lock ( this ) 
            {
                // Progress from a search is shown only while one runs, the scan is not cancelled
                // and Stop is still enabled.
                if ( nWorkThread != 0 && bCancelScan == false && scanstatusform.btnStopScanning.Enabled == true )
                {
                        RefreshControlsInScanStatusForm(Resources.GetString("CURRENT_MACHINE"), e.name, e.count.ToString());              
                }
            }
        }
        /// <summary>
        /// scan NT domain
        /// </summary>
        private void DoScanningNTDomain()
        {
            RollingLog.Log("Do NTDomain scan");
            RefreshControlsInScanStatusForm(Resources.GetString("CURRENT_MACHINE"), String.Empty, "0");
            lock ( this )
            {
                
                // An empty server list ends the step at once through ScanReset.
                if ( ScanReset(20, scansettings.ntdomainsettingList.Count, true) == false )
                {
                    return;
                }

                int i;
                // One NTSearch per configured server, all running at once, each counted as a
                // worker.
                for ( i = 0; i < scansettings.ntdomainsettingList.Count; i++)
                {
                    INIReaderAPI.NTDomainSettings ntobject = 
                        (INIReaderAPI.NTDomainSettings)scansettings.ntdomainsettingList[i];
                    
                    NTSearch rs = (NTSearch)GetSearchThread(false);
                    rs.Start( ntobject.servername , ntobject.username ,
                                   ntobject.password , ntobject.osdetection );
                }
            }
        }

        private void NTDOMAINOver( object sender , EventArgs e )
        {
            NTSearch rs = (NTSearch)sender;
            // Detaches this search from the timer and cancel events before its results are read.
            timerEvent -= new EventHandler(rs.TimerTick);
            ((Cancelable)rs).RemoveCancelHandler( ref stopEvent , new CancelScanHandler( rs.Stop ) );

            lock ( this )
            {
                RefreshControlsInScanStatusForm(Resources.GetString("CURRENT_IP"), String.Empty, "0");
                nWorkThread --;
                // Same merge, filter and mask rules as LDAPOver, using the NT domain filter
                // option.
                foreach( DictionaryEntry ds in rs.GetDeviceList() )
                {
                    SearchInfo si = (SearchInfo)ds.Value;
                    if ( si.Type == "computer" )
                    {
                        if ( si.Name.Length != 0 && si.Ip.Length != 0 )
                        {
                            // merge device data
                            if ( !MergerLDAPDOMAININFO( si.Name , si.Os , si.Ip , true ) )
                            {
                                // filter by ip
                                if ( this.NT_DOMAIN_FILTERBYIP.Checked == true )
                                {
                                    if ( FilterByIP( si.Ip ) == false )
                                    {
                                        continue;
                                    }
                                }

                                // if this IP doesn't exist in this scan's subnets, don't waste time with it
                                string subnetMask = ScanController.GuessSubnetMaskByIP( si.Ip , scansettings.subnetList );
                                if ( subnetMask.Length > 0 )
                                {
                                    AddNewComputer( si.Name , si.Os , si.Ip , subnetMask );
                                }
                            }
                        }
                    }
                    if ( si.Type == "printer" )
                    {
                        MergerLDAPDOMAININFO( si.Name , si.Os , String.Empty, false );
                    }
                }

                if ( bCancelScan )
                {
                    RefreshScanStatusUIAfterCancelScanning();
                    return;
                }
                
                // Only the last search to finish ends the step, with status 21.
                if ( nWorkThread == 0 )
                {
                    RefreshScanStatusUIPrepareNextScanningOperation(
                        ProgressBar_MAX , 21);
                    RefreshControlsInScanStatusForm(Resources.GetString("CURRENT_IP"), String.Empty, "0");
                }
            }
        }

        private bool MergerLDAPDOMAININFO(String name ,
            String osdescr , String ip , bool bCOMP )
        {
            // handle the case when name is ip
            try
            {
                // A name that parses as an address counts as no name; otherwise the domain part is
                // cut off, so "pc1.corp.local" becomes "pc1".
                System.Net.IPAddress.Parse(name);
                name = "";
            }
            catch
            {
                int pos = name.IndexOf('.');
                if ( pos >= 0 )
                {
                    name = name.Substring(0 , pos );
                }
            }

            // try to merge all the ldap/domain scan device 
            // infomation with the others
            bool bSame = false;
            // Every matching entry is updated, not only the first: a case-insensitive name match,
            // or a nameless entry with the same address, which also takes the name.
            for ( int i = 0 ,count = machineInfoList.Count; i < count; i ++)
            {
                IPUtil._MachineInfo machinfo = (IPUtil._MachineInfo)machineInfoList[i];
                if ( name.Length > 0 && machinfo.strDeviceName.ToUpper() == name.ToUpper() )
                {
                    ScanController.MergeOSDecription( osdescr , bCOMP , ref machinfo);
                    bSame = true;
                }
                else if ( machinfo.strDeviceName.Length == 0 && machinfo.strIPAddress.Equals( ip ) )
                {
                    machinfo.strDeviceName = name;
                    ScanController.MergeOSDecription( osdescr , bCOMP , ref machinfo );
                    bSame = true;
                }
            }

            return bSame;
        }
        #endregion Scan AD

		#region UI
        private void SetEnabledStatusForConfigButtons()
        {
            // Delete and rename need the edit right and a selection; Save also needs unsaved
            // changes against the backup.
            btnDeleteConfiguration.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            btnRenameConfiguration.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            btnSaveConfiguration.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0) && ((scansettings.isEqual(scansettingsBackup) == false));
        }

        /// <summary>
        /// hide the IPMI, AMT and virtual host options for remote control or inventory only licenses
        /// </summary>
        private void DisableFeaturesBasedOnLicense()
        {
            // For the restricted license modes the three checkboxes are hidden and everything
            // below moves up by their band. Example: cbIPMI.Top 400, cbVH.Top 440 and cbVH.Height
            // 17 give 57, so the IP and action controls move up 57 and the form shrinks by 57.
            if (CyviVia.ManagementSuite.WinConsole.Global.RemoteControlOnly
                    || CyviVia.ManagementSuite.WinConsole.Global.RcInvOnly
                    || CyviVia.ManagementSuite.WinConsole.Global.RcInvSwdOnly)
            {
                cbIPMI.Visible = false;
                cbAMT.Visible = false;
                cbVH.Visible = false;
                int iHiddenControlsHeight = cbVH.Top + cbVH.Height - cbIPMI.Top;
                SetIPRelatedControlPosition(-iHiddenControlsHeight);
                SetActionRelatedControlPosition(-iHiddenControlsHeight);
                this.Height -= iHiddenControlsHeight;

                _isDisableFeatures = true;
            }
        }
        
        private bool EnableScan(bool check, int count)
        {
            // A method counts only when it is checked and its input list is non-empty.
            return (check && count > 0);
        }

        private void EnableScanNowScheduleTaskButt()
        {
            if (canScan)
            {
                // Copies the GUI into scansettings first, so the decision uses the current
                // controls; this is also how edits reach scansettings between saves.
                ResetCurrentScansettingsByGUI(true);
                // Scan Now needs the deploy right and at least one usable method: NT domain needs
                // servers, LDAP needs entries, the others need subnets. Example: only LDAP checked
                // with no LDAP entries leaves both buttons disabled even when subnets exist.
                btnScanNow.Enabled
                    = _canDeploy && (EnableScan(scansettings.DOMAIN, scansettings.ntdomainsettingList.Count)
                    || EnableScan(scansettings.LDAP, scansettings.ldapsettingList.Count)
                    || EnableScan(scansettings.CBADiscovery, scansettings.subnetList.Count)
                    || EnableScan(scansettings.Networkscan, scansettings.subnetList.Count)
                    || EnableScan(scansettings.TCPFingerprint, scansettings.subnetList.Count)
                    || EnableScan(scansettings.AMTDiscovery, scansettings.subnetList.Count)
                    || EnableScan(scansettings.IPMIDiscovery, scansettings.subnetList.Count)
                    || EnableScan(scansettings.VHDiscovery, scansettings.subnetList.Count));

                ScheduleTask.Enabled = btnScanNow.Enabled;
            }
            else
            {
                // While scanning is blocked, scheduling still follows the deploy right alone.
                btnScanNow.Enabled = false;
                ScheduleTask.Enabled = _canDeploy;
            }
        }

        private void SetCBADiscGroupStatus()
        {
            this.CBADiscovery.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            // PDS2 needs CBA checked, a selection, the edit right and PDS2 support found at
            // start-up.
            this.includepds2.Enabled = _canEdit && this.CBADiscovery.Checked
                && GetSelectedConfigIndex() >= 0 && bEnablePDS2;
        }

		
        private void SetNetworkScanButtonsStatus()
        {
			NetworkScan.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            TCPFingerPrint.Enabled = _canEdit && GetSelectedConfigIndex() >= 0 && NetworkScan.Checked;
			checkBoxSNMP.Enabled = _canEdit && GetSelectedConfigIndex() >= 0 && NetworkScan.Checked;

            // Configure SNMP does not need the edit right; the dialog itself opens read-only
            // without it.
            btnSNMPConfigure.Enabled = GetSelectedConfigIndex() >= 0
                    && this.NetworkScan.Checked && this.checkBoxSNMP.Checked;
		}

        private void SetNetDomainButtonsStatus()
        {
            NTDomain.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            // The filter is only offered when there are scan scopes to filter by.
            this.NT_DOMAIN_FILTERBYIP.Enabled = _canEdit && this.NTDomain.Checked
                && GetSelectedConfigIndex() >= 0 && lvScanningScope.Items.Count > 0;

            // Like Configure SNMP, the domain settings button does not need the edit right.
            btnNTDomainConfiguration.Enabled = this.NTDomain.Checked && (GetSelectedConfigIndex() >= 0);
        }

        private void SetLDAPButtonsStatus()
        {
            LDAP.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            this.LDAP_FILTERBYIP.Enabled = _canEdit && this.LDAP.Checked
                && GetSelectedConfigIndex() >= 0 && lvScanningScope.Items.Count > 0;

            btnLDAPConfiguration.Enabled = this.LDAP.Checked && (GetSelectedConfigIndex() >= 0);
        }
        
        /// <summary>
        /// current use control status for subnet scope
        /// </summary>
        private void SetScanningScopeButtonsStatus()
        {
            bool bValidInput = false;
            try
            {
                IPUtil.IPv4Address start;
                IPUtil.IPv4Address end;
                IPUtil.IPv4Address mask;
                if (IPUtil.IPv4Address.TryParse(txtStartingIP.Text, out start)
                    && IPUtil.IPv4Address.TryParse(txtEndingIP.Text, out end)
                    && IPUtil.IPv4Address.TryParse(IPAddrMask.Text, out mask)
                    && IPUtil.IPv4Address.GetCIDR(mask) > 0)
                {
                    bValidInput = true;
                }
            }
            catch
            {
            }

            btnAddScanningScope.Enabled = (!_canEdit || (GetSelectedConfigIndex() < 0)) ? false : bValidInput;
            // Remove needs at least one row but not a selected one; the click handler removes only
            // selected rows.
            btnRemoveScanningScope.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0) && (lvScanningScope.Items.Count > 0);
        }

        private void SetAdditionalButtonsStatus()
        {
            cbIPMI.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            cbAMT.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
            cbVH.Enabled = _canEdit && (GetSelectedConfigIndex() >= 0);
        }

        private void SetSimplifiedButtonsStatus()
        {
            DisableDiscoveryButtonsStatus();
            NetworkScan.Checked = true;
            TCPFingerPrint.Checked = true;
        }

        private void DisableDiscoveryButtonsStatus()
        {
            // Clears every discovery option in the GUI; while scanning is allowed, the 40 ms
            // refresh then copies the cleared state into scansettings.
            NetworkScan.Checked = false;
            TCPFingerPrint.Checked = false;
            checkBoxSNMP.Checked = false;
            CBADiscovery.Checked = false;
            includepds2.Checked = false;
            NTDomain.Checked = false;
            NT_DOMAIN_FILTERBYIP.Checked = false;
            LDAP.Checked = false;
            LDAP_FILTERBYIP.Checked = false;
            cbIPMI.Checked = false;
            cbAMT.Checked = false;
            cbVH.Checked = false;
        }

        private void EnableButtons()
        {
            // precontion is to select configure file
            btnNewConfiguration.Enabled = _canEdit;

            // Runs on selection changes and every 40 ms in interactive mode; its last call also
            // writes the GUI into scansettings.
            SetEnabledStatusForConfigButtons();
            SetNetDomainButtonsStatus();
            SetNetworkScanButtonsStatus();
            SetLDAPButtonsStatus();
            SetScanningScopeButtonsStatus();
            SetCBADiscGroupStatus();
            SetAdditionalButtonsStatus();
            EnableScanNowScheduleTaskButt();            
        }

		#endregion UI
        #endregion Scan AD
        #endregion Operation
        #endregion new main
    }
}
