/*
 * Runs the property dialog for adding or editing a preferred server. The manager builds an
 * ldPropertySheetDialog from an XML page list and, when the dialog loads, collects the created
 * panels by type. It fills those panels from the server being edited. On OK it validates every
 * panel, copies the panel values back onto the PreferredServer and commits it. The Hashtable
 * passed to OnLoad, OnApply and OnOk holds the PanelObjects as its values, and OnLoad must call
 * SetPanelObjects before anything reads the panel fields.
 */
using System;
using System.Collections;
using System.Windows.Forms;


using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Strings = CyviVia.ManagementSuite.FileReplBiz.Strings;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Tools.CoreSync;
using CyviVia.ManagementSuite.UserManagement.Business;
using System.ComponentModel;
using IDALLib;
using CyviVia.ManagementSuite.WinConsole;
namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    /// <summary>
    /// Hosts a single label shown above the property sheet. The manager clears it to string.Empty
    /// at the start of each apply and writes the failing panel's message into it.
    /// </summary>
    public class PreferredServerTitleSheetControl : System.Windows.Forms.UserControl
    {
        #region Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Backs ErrorMessage; its text, position and size all come from the resource file.
        /// </summary>
        private Label _labelError;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreferredServerTitleSheetControl));
            this._labelError = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _labelError
            // 
            resources.ApplyResources(this._labelError, "_labelError");
            this._labelError.Name = "_labelError";
            // 
            // PreferredServerTitleSheetControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._labelError);
            this.Name = "PreferredServerTitleSheetControl";
            this.ResumeLayout(false);
        }
        #endregion


        /// <summary>
        /// Reads and writes the label text directly, so assigning string.Empty hides the previous
        /// message without removing the label from the sheet.
        /// </summary>
        public string ErrorMessage
        {
            get { return this._labelError.Text; }
            set { this._labelError.Text = value; }
        }

        /// <summary>
        /// InitializeComponent must run here because ErrorMessage dereferences _labelError, which
        /// is created only there.
        /// </summary>
        public PreferredServerTitleSheetControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }
 
    }
    /// <summary>
    /// Collects information about preferred servers and passes them in a central place
    /// to the individual panels/pages of the preferred server property dialog.
    /// </summary>
    public class PreferredServerPanelManager : CyviVia.ManagementSuite.PanelObjectInterface.PanelManager
    {
        #region Vars 

        /// <summary>
        /// False when the constructor received no server. It gates LoadPreferredServerData and is
        /// copied into every PreferredServerCustomPanelObject by SetPanelObjects.
        /// </summary>
        private bool _bIsEditing = false;

        /// <summary>
        /// Holds the first panel whose OnOk returned false in the latest OnApply; OnApply reads its
        /// message through IPreferredServerPanel and selects it in the dialog.
        /// </summary>
        private PanelObject _errorPanel;
        /// <summary>
        /// Non-null after construction, because the constructor substitutes a new PreferredServer
        /// when none is passed.
        /// </summary>
        private PreferredServer _preferredServer;
        internal ReplicationBehavior replicationBehavior; //cached replication behavior... set in LoadReplicatorSettings, if ever loaded

        //the panels the PSM is aware of...
        #region Panel Vars
        private PreferredServerCredentials _psCredentials;
        /// <summary>
        /// These panel fields are assigned only by SetPanelObjects during OnLoad and stay null
        /// until then, or for good if the page list yields no panel of that type.
        /// </summary>
        private PreferredServerIPAddresses _psIPAddresses;
        private PreferredServerPushCredentials _psPushCredentials;


        public ReplicatorPanel PSReplicatorPanel;
        public SourcePathsPanel PSSourcePathsPanel;

        /// <summary>
        /// Settings and schedule pages handed to ReplicatorPanelManager for loading, change
        /// detection and saving; LoadReplicatorSettings checks each for null before enabling it.
        /// </summary>
        public PoliciesEntry_Schedule ReplicatorSchedulePanel;
        public PoliciesEntry_Settings ReplicatorSettingsPanel;
        #endregion Panel Vars

        //the control we're going to put at the top of the dialog box, indicating errors
        private PreferredServerTitleSheetControl _titleSheetControl;
        //the property sheet dialog for this preferred server...
        private ldPropertySheetDialog _dialog;


        #endregion Vars
  
        #region Properties

        #region Simple Properties
        public bool IsEditing
        {
            get { return this._bIsEditing; }
            set { this._bIsEditing = value; }
        }

        public PanelObject ErrorPanel
        {
            get { return this._errorPanel; }
            set { this._errorPanel = value; }
        }

        /// <summary>
        /// The preferred server being edited, or a new one if we are adding one
        /// </summary>
        public CyviVia.ManagementSuite.SoftwareDistribution.Business.PreferredServer CurrentPreferredServer
        {
            get { return this._preferredServer; }
            set { this._preferredServer = value; }
        }

        public PreferredServerCredentials PSCredentials
        {
            get { return this._psCredentials; }
            set { this._psCredentials = value; }
        }

        public PreferredServerIPAddresses PSIPAddresses
        {
            get { return this._psIPAddresses; }
            set { this._psIPAddresses = value; }
        }

        public PreferredServerPushCredentials PSPushCredentials
        {
            get { return this._psPushCredentials; }
            set { this._psPushCredentials = value; }
        }

        /// <summary>
        /// Created on first access and then reused, so Initialize attaches the same control whose
        /// label OnApply later writes to.
        /// </summary>
        public PreferredServerTitleSheetControl TitleSheetControl
        {
            get
            {
                if (this._titleSheetControl == null)
                {
                    this._titleSheetControl = new PreferredServerTitleSheetControl();
                }

                return this._titleSheetControl;
            }
        }

        /// <summary>
        /// Builds a dialog on demand; after Close sets it to null, the next access creates a fresh
        /// one that lacks everything Initialize configures until Initialize runs again.
        /// </summary>
        public ldPropertySheetDialog Dialog
        {
            get
            {
                //instantiate a new dialog?
                if (this._dialog == null)
                {
                    this._dialog = new ldPropertySheetDialog();
                }

                return this._dialog;
            }
            set { this._dialog = value; }
        }
        #endregion Simple Properties

        /// <summary>
        /// Each Collection names a panel class and its assembly, and the nesting places the
        /// Settings and Schedule pages under the ReplicatorPanel page. A new page needs an entry
        /// here and a matching branch in SetPanelObjects.
        /// </summary>
        public string PreferredServerPagesXML
        {
            get
            {
                return
@"<?xml version=""1.0"" encoding=""utf-8""?>
<ldPropertySheet xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
<Collection class=""CyviVia.ManagementSuite.FileReplUI.PreferredServers.PreferredServerCredentials"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
<Collection class=""CyviVia.ManagementSuite.FileReplUI.PreferredServers.PreferredServerIPAddresses"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
<Collection class=""CyviVia.ManagementSuite.FileReplUI.PreferredServers.ReplicatorPanel"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll"">
  <Collection class=""CyviVia.ManagementSuite.FileReplUI.PoliciesEntry_Settings"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
  <Collection class=""CyviVia.ManagementSuite.FileReplUI.PoliciesEntry_Schedule"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
</Collection>
<Collection class=""CyviVia.ManagementSuite.FileReplUI.PreferredServers.SourcePathsPanel"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
<Collection class=""CyviVia.ManagementSuite.FileReplUI.PreferredServers.PreferredServerPushCredentials"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
</ldPropertySheet>
";
            }
        }
        #endregion Properties



        #region Methods
        /// <summary>
        /// Apply the current dialog's information to our internal representation 
        /// without committing it to the database
        /// </summary>
        /// <returns>True if there were no errors applying these settings.</returns>
        public bool OnApply(Hashtable hashTable)
        {
            // Turns false only when some panel's OnOk returns false, so an empty table counts as
            // success.
            bool bSucceeded = true;

            //clear any existing error message...
            this.TitleSheetControl.ErrorMessage = string.Empty;


            //while one or more panels fails validation, try to apply them...
            foreach (PanelObject panel in hashTable.Values)
            {
                // Each panel validates and applies its own input in OnOk. Hashtable enumeration
                // order is unspecified, so when several panels are invalid, which one reports
                // first can vary.
                if (!panel.OnOk())
                {
                    //if this panel failed, pass off its error message to the title area
                    bSucceeded = false;
                    this.ErrorPanel = panel;
                    // Stopping here leaves the remaining panels unapplied and shows one error at a
                    // time.
                    break; //stop on failure...
                }
            }

            //if one or more panels failed to OnOk, make sure an error is showing on the title area
            if (!bSucceeded)
            {
                // Reads the message the failing panel set through IPreferredServerPanel, which
                // PreferredServerCustomPanelObject implements.
                this.TitleSheetControl.ErrorMessage = (this.ErrorPanel as IPreferredServerPanel).ErrorMessage;

                //select the panel that generated the error
                this.Dialog.SelectPanel(this.ErrorPanel);
            }

            // OnOk commits only when this is true; otherwise the dialog stays open on the failing
            // panel.
            return bSucceeded;
        }

        /// <summary>
        /// Close -- changes will not be committed to database
        /// </summary>
        /// <param name="hashTable"></param>
        /// <returns></returns>
        public bool OnCancel(Hashtable hashTable)
        {
            // The result is set before closing so the ShowDialog call in Show returns Cancel;
            // nothing is written to the database on this path.
            this.Dialog.DialogResult = DialogResult.Cancel;
            this.Dialog.Close();
            return true;
        }

        /// <summary>
        /// SetPanelObjects must come first because both loaders below dereference the panel fields
        /// it assigns.
        /// </summary>
        public bool OnLoad(Hashtable hashTable)
        {
            this.SetPanelObjects(hashTable);

            //if this is editing, load up the preferred servers credentials...once we do that, we may load up replicator settings, too, 
            //which would need the Credentials panel having already loaded
            LoadPreferredServerData();

            // Also runs when adding. When Replicator_Idn is null or not positive,
            // LoadReplicatorSettings disables the settings and schedule pages.
            LoadReplicatorSettings(this.CurrentPreferredServer.Replicator_Idn);

            return true;
        }

        /// <summary>
        /// Validates all panels, commits the server, saves replicator behavior when there is a
        /// replicator, closes with OK, then notifies the user.
        /// </summary>
        public bool OnOk(Hashtable hashTable)
        {
            //get the mouse to wait...the user gets tired
            Cursor holdCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            //make sure all the panels are happy with what's going on -- and returned an OK
            if (!this.OnApply(hashTable))
            {
                //ensure we restore the user's cursor.
                Cursor.Current = holdCursor;
                // A failed apply returns before Commit, leaving the dialog open with OnApply's
                // message at the top.
                return false;
            }


            // Commit logs and rethrows its exceptions; a failed commit keeps the dialog open with
            // the message at the top.
            try
            {
                this.Commit();
            }
            catch (Exception err)
            {
                this.TitleSheetControl.ErrorMessage = err.Message;
                Cursor.Current = holdCursor;
                return false;
            }

            //save replicator settings once the preferred server has been committed
            if ( this.CurrentPreferredServer.Replicator_Idn is int && ((int)this.CurrentPreferredServer.Replicator_Idn) > 0)
            {
                // Uses the pages gathered by SetPanelObjects and the id on the just-committed
                // server. For example, a null or 0 id skips this save, while 7 saves the behavior
                // for replicator 7.
                ReplicatorPanelManager.SaveReplicationBehavior((int)this.CurrentPreferredServer.Replicator_Idn, this.ReplicatorSettingsPanel, this.ReplicatorSchedulePanel);
            }

            // The result is set before Close so the modal ShowDialog in Show returns OK.
            this.Dialog.DialogResult = DialogResult.OK;
            this.Dialog.Close();

            //bring up the default mouse cursor
            Cursor.Current = holdCursor;

            // Same positive-id test as above, evaluated after the dialog has closed, so the notice
            // appears once the property sheet is gone.
            if (this.CurrentPreferredServer.Replicator_Idn != null && ((int)this.CurrentPreferredServer.Replicator_Idn) > 0)
            {
                CheckedMessageBox.Show(CyviVia.ManagementSuite.FileReplBiz.Strings.Message_ChangesAppliedNextJobRun);
            }
            return true;
        }
        #endregion


        #region construction

        /// <summary>
        /// Construct a new preferred server panel -- using the passed preferred server
        /// </summary>
        /// <param name="ps">The preferred server object being edited. If this parameter is not provided, we assume you are adding a new preferred server</param>
        public PreferredServerPanelManager(PreferredServer ps)
        {
            // A null argument means a new server. IsEditing records that before the null is
            // replaced, since CurrentPreferredServer is never null afterwards.
            this.CurrentPreferredServer = ps;
            this.IsEditing = (this.CurrentPreferredServer == null) ? false : true;

            if (this.CurrentPreferredServer == null)
            {
                this.CurrentPreferredServer = new PreferredServer();
            }

        }

        #endregion construction
        /// <summary>
        /// Initialize ourselves so that it's time to Show()
        /// </summary>
        public void Initialize()
        {
            //get the mouse to wait...the user gets tired
            Cursor holdCursor = Cursor.Current;
            // Wires this manager into the dialog, then sets its caption, layout and pages, and
            // finally attaches the title control that OnApply writes errors into.
            Cursor.Current = Cursors.WaitCursor;

            //hook up this instance of the PSPanelManager
            this.Dialog.panelManager = this;

            //The property dialog that has all the fields to create a new 
            //preferred server has the following features:
            //has no header panel (no description or title)
            //...and other XML settings

            //set the title at the top of the parent form
            this.Dialog.Text = CyviVia.ManagementSuite.FileReplBiz.Strings.Caption_PreferredServerProperties;
            this.Dialog.HideHeaderPanels();
            this.Dialog.ResizeForm(105, 6);

            //load up the xml that defines the structure of the PreferredServer
            //property Dialog
            this.Dialog.LoadXML(this.PreferredServerPagesXML);

            this.Dialog.SheetTitle = CyviVia.ManagementSuite.FileReplBiz.Strings.PreferredServer_PanelProperties;

            //set up our title sheet, and verify/credential errors
            this.Dialog.SetSheetTitleControl(this.TitleSheetControl);

            //ensure we restore the user's cursor...
            Cursor.Current = holdCursor;
        }

        /// <summary>
        /// Show the dialog
        /// </summary>
        public void Show()
        {
            //mark this guy as read-only if the user doesn't have FrSyncOn permissions...
            if (!FileReplForm.HasRight)
            {
                // Read-only mode has to be applied before ShowDialog, because ShowDialog blocks
                // until the dialog closes.
                MakeReadOnly.ApplyReadOnlyMode(this.Dialog, null, true);
            }

            // Modal call; it returns only once OnOk, OnCancel or the user closes the dialog.
            this.Dialog.ShowDialog();

        }

        /// <summary>
        /// Close out the panel
        /// </summary>
        public void Close()
        {
            // Drops the dialog reference so the next Dialog access builds a new one; GC.Collect
            // forces an immediate full collection.
            if (this._dialog != null)
            {
                this._dialog.Dispose();
            }
            this.Dialog = null;
            GC.Collect();
        }

        /// <summary>
        /// Go through all of the PanelObjects that this dialog knows about and grab them
        /// </summary>
        /// <param name="hashTable"></param>
        // Hop through the hashtable to get the correct pointers
        void SetPanelObjects(Hashtable hashTable)
        {
            //grab our objects...
            foreach (ManagementSuite.PanelObjectInterface.PanelObject panel in hashTable.Values)
            {
                //if this is a PreferredServerCustomPanel, let's go ahead and tell it whether we're edting
                if (panel is PreferredServerCustomPanelObject)
                {
                    (panel as PreferredServerCustomPanelObject).IsEditing = this.IsEditing;
                }

                // Panels are matched by type in an else-if chain. A type not listed here is
                // ignored, and if two panels of one type were present, the last one enumerated
                // would win.
                if (panel is PreferredServerCredentials)
                {
                    this.PSCredentials = panel as PreferredServerCredentials;
                }
                else if (panel is PreferredServerIPAddresses)
                {
                    this.PSIPAddresses = panel as PreferredServerIPAddresses;
                }
                else if (panel is PreferredServerPushCredentials)
                {
                    this.PSPushCredentials = panel as PreferredServerPushCredentials;
                }
                else if (panel is ReplicatorPanel)
                {
                    this.PSReplicatorPanel = panel as ReplicatorPanel;
                }
                else if (panel is SourcePathsPanel)
                {
                    this.PSSourcePathsPanel = panel as SourcePathsPanel;
                }
                else if (panel is PoliciesEntry_Settings)
                {
                    this.ReplicatorSettingsPanel = panel as PoliciesEntry_Settings;
                }
                else if (panel is PoliciesEntry_Schedule)
                {
                    this.ReplicatorSchedulePanel = panel as PoliciesEntry_Schedule;
                }
            }//end foreach
        }//end SetPanelObjects


        /// <summary>
        /// Populate any editable controls that this dialog has with 
        /// Preferred Server data
        /// </summary>
        void LoadPreferredServerData()
        {
            //if we are editing (and the server has been passed to us), 
            //take PreferredServer data and stick it into the various controls...

            if (this.CurrentPreferredServer == null || this.IsEditing == false)
                return;

            // Runs only when editing; these copies assume the credentials and address panels were
            // found by SetPanelObjects.
            this.PSCredentials.ServerName = this.CurrentPreferredServer.Name;
            this.PSCredentials.Description = this.CurrentPreferredServer.Description;
            this.PSCredentials.UserName = this.CurrentPreferredServer.Username;

            //add the "dummy password" in here if we have a password...
            if (string.IsNullOrEmpty(this.CurrentPreferredServer._credentials))
            {
                // No stored credential leaves the box empty, so Commit writes an empty password
                // unless the user types one.
                this.PSCredentials.Password = "";
            }
            else
            {
                // A stored credential is shown as the placeholder constant, so the real password
                // never reaches the panel; Commit recognizes the constant and keeps the stored
                // password.
                this.PSCredentials.Password = PreferredServerCredentials.DUMMY_PASSWORD;
            }

            this.PSIPAddresses.IPAddresses = this.CurrentPreferredServer.IPAddresses;
            this.PSCredentials.HttpTestUri = this.CurrentPreferredServer.HttpTestUri;
            this.PSCredentials.TestMode = this.CurrentPreferredServer.TestMode;
        }

        /// <summary>
        /// Commit the item we're working on to the database.
        /// </summary>
        void Commit()
        {
            //get the mouse to wait...the user gets tired
            Cursor holdCursor = Cursor.Current;
            // Copies every panel value onto the server and commits it; an exception anywhere
            // inside is logged and rethrown, and the cursor is restored either way.
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                PreferredServer psThingy;

                // The constructor supplies a non-null server, so unless the public setter later
                // set it to null, this edits that same object in place.
                psThingy = (this.CurrentPreferredServer != null) ? this.CurrentPreferredServer : new PreferredServer();

                psThingy.Name = this.PSCredentials.ServerName;
                psThingy.Description = this.PSCredentials.Description;
                psThingy.Username = this.PSCredentials.UserName;
                // Only a changed password is written. For example, editing a server with a stored
                // credential shows the placeholder, and leaving it untouched keeps the stored
                // password.
                if (this.PSCredentials.Password != PreferredServerCredentials.DUMMY_PASSWORD)
                {
                    psThingy.Password = this.PSCredentials.Password;
                }

                // When LoadedUsernameAndPassword is false, the server's existing write username
                // and password are left as they are.
                if(this.PSPushCredentials.LoadedUsernameAndPassword)
                {
                    psThingy.WriteUsername = this.PSPushCredentials.Username;
                    psThingy.WritePassword = this.PSPushCredentials.Password;
                }

                psThingy.IPAddresses = this.PSIPAddresses.IPAddresses;

                psThingy.HttpTestUri = this.PSCredentials.HttpTestUri;
                psThingy.TestMode = this.PSCredentials.TestMode;

                // The database write; if it throws, only the catch below runs and the server
                // object keeps the values assigned above.
                psThingy.Commit();

            }
            catch (Exception err)
            {
                // The message is logged and the exception is passed on to OnOk.
                RollingLog.Log(err.Message);
                Cursor.Current = holdCursor;
                throw;
            }

            //ensure we restore the user's cursor
            Cursor.Current = holdCursor;
        }//end Commit


        /// <summary>
        /// Pulls replication behavior off the database, and fills in our policy boxen with them
        /// </summary>
        /// <param name="computerIdn"></param>
        internal void LoadReplicatorSettings(int? computerIdn)
        {
            // Loads even for a null or zero id and stores the result. The pages are then enabled
            // only for a positive id: null or 0 disables both, while 12 enables them.
            this.replicationBehavior = ReplicatorPanelManager.LoadReplicationBehavior(computerIdn, this.ReplicatorSettingsPanel, this.ReplicatorSchedulePanel);
            bool bEnablePolicyStuff = (computerIdn.HasValue && computerIdn.Value > 0);
            if (this.ReplicatorSettingsPanel != null) this.ReplicatorSettingsPanel.Enabled = bEnablePolicyStuff;
            if (this.ReplicatorSchedulePanel != null) this.ReplicatorSchedulePanel.Enabled = bEnablePolicyStuff;
        }

        /// <summary>
        /// If the replicator settings have changed, asks the user whether to save them
        /// and saves them if so.
        /// </summary>
        internal bool HandleSaveReplicatorSettingsIfNeeded(int? replicatorIdn)
        {
            //see if the "replication behavior" node panel (the schedule and settings and selected target machine) has changed, that is.
            //if it has, then we need to save
            ReplicationBehavior newBehavior;
            // Compares the current page values with what is stored for replicatorIdn; when nothing
            // changed it returns true without prompting.
            if (!ReplicatorPanelManager.ReplicationBehaviorChanged(replicatorIdn, this.ReplicatorSettingsPanel, this.ReplicatorSchedulePanel, out newBehavior))
                return true; //nothing to save, return OK

            //it's changed, let's ask the user if they want to save it...
            DialogResult result = MessageBox.Show(Strings.Prompt_SaveReplicatorChanges, Strings.Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            // Yes saves and returns the save result, No discards the changes and reports success,
            // and Cancel returns false so the caller can stop.
            if (result == DialogResult.Yes)
            {
                //get the mouse to wait...the user gets tired
                Cursor holdCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                bool bSaved = newBehavior.Save(replicatorIdn);

                //ensure we restore the user's cursor
                Cursor.Current = holdCursor;

                return bSaved;
            }
            else if (result == DialogResult.No)
            {
                //just return ok, we don't care (discard them)
                return true;
            }
            else
            {
                //then somebody who's calling us can take heed to know that we're not OK...
                return false;
            }
        }
    }//end class





    /// <summary>
    /// Provides a baseline for what our custom panel objects will do (when created).
    /// </summary>
    public class PreferredServerCustomPanelObject : PanelObject, IPreferredServerPanel
    {

        #region Properties
        /// <summary>
        /// Defaults to false; SetPanelObjects overwrites it before LoadPreferredServerData runs.
        /// </summary>
        private bool _bIsEditing = false;

        //encapsulate/inherit error messages...
        private string _errorMessage = string.Empty;
        #endregion

        #region Overrides

        /// <summary>
        /// Virtual, so a derived panel may supply its own message; the manager reads it through
        /// IPreferredServerPanel when this panel's OnOk fails.
        /// </summary>
        public virtual string ErrorMessage
        {
            get { return this._errorMessage; }
            set { this._errorMessage = value; }
        }

        public virtual bool IsEditing
        {
            get { return this._bIsEditing; }
            set { this._bIsEditing = value; }
        }
        #endregion 

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PreferredServerCustomPanelObject
            // 
            this.Name = "PreferredServerCustomPanelObject";
            this.ResumeLayout(false);
        }

    }//end class PreferredServerCustomPanelObject

}//end Namespace
