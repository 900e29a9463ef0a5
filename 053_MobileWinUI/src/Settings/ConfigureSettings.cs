/*
 * Backs an options page that edits the recently discovered interval and starts or schedules device
 * discovery. SetupData fills the combo box from the RecentlyDiscoveredInterval enum, selects the
 * stored value and only then arms dirty tracking, so a later user selection marks the page dirty
 * and OnSave writes that choice back. Starting discovery disables the button, pushes the device
 * request at once, and checks the stored credentials on background threads that report any
 * failures in a message box before re-enabling the button. Each visibility change re-checks
 * whether any credentials are filled in and enables the start button only if so.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Settings
{
    public partial class ConfigureSettings : UserControl, IMobileConfigurationPage
    {
        /// <summary>
        /// Set by Initialize; DisplayName and the credential checks read it.
        /// </summary>
        private IMobileServices _services;
        private TreeNode _node;
        private bool _dirty;
        private bool _initialized;
        /// <summary>
        /// Null until SetupData stores it, so Dirty changes before then update _dirty but are not
        /// reported.
        /// </summary>
        private Configure_Dialog.DirtyHandler _dirtyHandler;

        /// <summary>
        /// Used to keep track of any bad credentials we get from a remote
        /// Can be either a stored password value that's out-of-date or an incompletely filled in setting
        /// (i.e. password, but no user name)
        /// </summary>
        private List<Credentials> m_badCredentials;

        /// <summary>
        /// True from a start click until its credential check has re-enabled the button.
        /// </summary>
        private volatile bool _checkRunning;

        #region IMobileConfigurationPage

        public TreeNode Node
        {
            get
            {
                return _node;
            }
        }

        public string DisplayName
        {
            get { return _services.GetLocalizedString("TreeNode_Options"); }
        }

        public bool Dirty
        {
            get
            {
                return _dirty;
            }
            set
            {
                _dirty = value;
                // Every set is reported, even when the value does not change, and the component
                // name sent is the result of this.ToString().
                if (_dirtyHandler != null)
                {
                    _dirtyHandler.Invoke(new object(), new Configure_Dialog.DirtyComponentEventArgs() { Component = this.ToString(), CurrentState = value });
                }
            }
        }

        public bool DataSetup
        {
            get { return _initialized; }
        }

        public ConfigureSettings()
        {
            InitializeComponent();
            startDiscoveryBtn.Enabled = true;
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
            // The node is built from DisplayName, which needs _services, so the assignment above
            // must come first; the tag lets the node lead back to this page.
            _node = new TreeNode(DisplayName);
            _node.Tag = this;
        }

        public void SetupData(Configure_Dialog.DirtyHandler dirtyHandler)
        {
            // Adds one combo item per enum value, in ascending order of the underlying values,
            // with text from the resource key Value_ followed by the value's name.
            foreach (RecentlyDiscoveredInterval enumeratedValue in Enum.GetValues(typeof(RecentlyDiscoveredInterval)))
            {
                string localizedText = _services.GetLocalizedString("Value_" + enumeratedValue);
                _recentlyDiscoveredComboBox.Items.Add(new IntervalComboValue()
                {
                    _display = localizedText,
                    _interval = enumeratedValue
                });
            }

            // If the stored interval matches no item, nothing is selected and the combo box stays
            // blank.
            var currentValue = _services.GetMobileWSInstance().GetRecentlyDiscoveredInterval();
            foreach (var value in _recentlyDiscoveredComboBox.Items)
            {
                if (((IntervalComboValue) value)._interval == currentValue)
                {
                    // Selecting here raises SelectedIndexChanged and sets Dirty. The reset below
                    // undoes that, and on a first call the handler is not yet stored, so the
                    // change is not reported.
                    _recentlyDiscoveredComboBox.SelectedItem = value;
                    break;
                }
            }

            _dirty = false;
            _dirtyHandler = dirtyHandler;
            _initialized = true;
        }

        public void OnSave()
        {
            // Nothing is written unless a selection changed after SetupData; the selected item is
            // cast back to read its enum value.
            if (this.Dirty)
            {
                var comboBoxItem = _recentlyDiscoveredComboBox.SelectedItem as IntervalComboValue;
                _services.GetMobileWSInstance().SetRecentlyDiscoveredInterval(comboBoxItem._interval);
            }
        }

        public void OnCancel()
        {
            // not implemented
        }

        /// <summary>
        /// Always reports success; this page has no test step.
        /// </summary>
        public bool OnTest()
        {
            return true;
        }

        /// <summary>
        /// This page has no child pages: null here and 0 from GetChildPagesCount.
        /// </summary>
        public IMobileConfigurationPage[] GetChildPages()
        {
            return null;
        }

        public int GetChildPagesCount()
        {
            return 0;
        }

        #endregion

        private void _recentlyDiscoveredComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Dirty = true;
        }

        private void scheduleDiscoveryBtn_Click(object sender, EventArgs e)
        {
            // Uses the shared MobileServices instance rather than _services, so it does not depend
            // on Initialize having run.
            IMobileServices mobileServices = MobileServices.GetInstance();
            IMobileWebService mobileWebService = mobileServices.GetMobileWSInstance();
            if (mobileWebService != null)
            {
                // The recurring discovery task is created first, under the localized task name and
                // the current console user's ID. Its returned ID is then handed to the scheduler
                // tool.
                int discoverTaskId = mobileWebService.
                    ScheduleRecurringDiscovery(mobileServices.GetLocalizedString("DiscoveryTaskName"), Global.MainForm.User.ID);

                object tool = FormMain.GetTool("CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm");
                CyviVia.ManagementSuite.WinConsole.Tools.IScheduler scheduleTool = tool as CyviVia.ManagementSuite.WinConsole.Tools.IScheduler;
                // If the scheduler tool is not found or does not implement IScheduler, the task
                // stays created but no scheduling window opens.
                if (scheduleTool != null)
                {
                    scheduleTool.SelectAndScheduleTask(discoverTaskId);
                }
            }
        }

        /// <summary>
        /// Gets any Exchange 2010 servers with bad credentials.  Adds them to the m_badCredentials list
        /// </summary>
        /// <param name="_mobileWebService">the Mobile Web Service</param>
        private void GetExchange2010FailedCredentials(object _mobileWebService)
        {
            // Takes object so it can serve as a ParameterizedThreadStart for the threads started
            // in GetAllFailedCredentials.
            IMobileWebService mobileWebService = (IMobileWebService)_mobileWebService;

            Credentials exchange2010Credentials = mobileWebService.GetExchange2010Credentials();
            if (null != exchange2010Credentials)
            {
                // Don't pass in a blank credential setting to the web service - (ticket LPT-2606 & LPT-3068 & LPT-4572)
                if ((exchange2010Credentials.CombinedUserName != string.Empty) &&
                    (exchange2010Credentials.UserName != string.Empty))
                {
                    // If get back false, then that means bad credentials that both have values
                    if (false == mobileWebService.CheckExchange2010Credentials(exchange2010Credentials))
                    {
                        // Keep track of these failures so that we can display appropriate message to user
                        lock (m_badCredentials)
                        {
                            // The lock is needed because the other two checker threads add to the
                            // same list at the same time. Contains keeps the same credentials from
                            // being added twice, as Credentials equality decides.
                            if (false == m_badCredentials.Contains(exchange2010Credentials))
                            {
                                m_badCredentials.Add(exchange2010Credentials);
                            }
                        }
                    }
                }// else if these values are null, then they just haven't setup Exchange yet, and shouldn't
                // be possible, but ignore it if it happens
            }
        }

        /// <summary>
        /// Gets any Exchange 2007 servers with bad credentials.  Adds them to the m_badCredentials list
        /// </summary>
        /// <param name="_mobileWebService">the Mobile Web Service</param>
        private void GetExchange2070FailedCredentials(object _mobileWebService)
        {
            // Unlike the 2010 check, only CombinedUserName must be non-empty here before the
            // server is asked.
            IMobileWebService mobileWebService = (IMobileWebService)_mobileWebService;
            Credentials exchange2007Credentials = mobileWebService.GetExchange2007Credentials();
            if (null != exchange2007Credentials)
            {
                // Don't pass in a blank credential setting to the web service - (ticket LPT-2606 & LPT-3068 & LPT-4572)
                if (exchange2007Credentials.CombinedUserName != string.Empty)
                {
                    // If get back false, then that means bad credentials
                    if (false == mobileWebService.CheckExchange2007Credentials(exchange2007Credentials))
                    {
                        // Keep track of these failures so that we can display appropriate message to user
                        lock (m_badCredentials)
                        {
                            // Same locked, duplicate-free add as the other checkers, since all
                            // three run at once.
                            if (false == m_badCredentials.Contains(exchange2007Credentials))
                            {
                                m_badCredentials.Add(exchange2007Credentials);
                            }
                        }
                    }
                } // else if this value is null, then they just haven't setup Exchange yet, and shouldn't
                // be possible, but ignore it if it happens
            }
        }

        /// <summary>
        /// Gets any BES server with bad credentials.  Adds them to the m_badCredentials list
        /// </summary>
        /// <param name="_mobileWebService">the Mobile Web Service</param>
        private void GetBESFailedCredentials(object _mobileWebService)
        {
            IMobileWebService mobileWebService = (IMobileWebService)_mobileWebService;
            Credentials[] BESCredentials = mobileWebService.GetBESCredentials();
            // A null or empty array means there is nothing to check.
            if ((null != BESCredentials) && (BESCredentials.Length >= 1))
            {
                // Each entry is checked in turn on this one thread; entries lacking a user name or
                // server name are passed over without a server call.
                foreach (Credentials bescredentials in BESCredentials)
                {
                    // Don't pass in a blank credential setting to the web service - (ticket LPT-2606 & LPT-3068 & LPT-4572)
                    if ((bescredentials.UserName != null) && (bescredentials.UserName != string.Empty) &&
                        (bescredentials.ServerName != null) && (bescredentials.ServerName != string.Empty))
                    {
                        // If get back false, then that means bad credentials
                        if (false == mobileWebService.CheckBESCredentials(bescredentials))
                        {
                            // Keep track of these failures so that we can display an appropriate message to user
                            lock (m_badCredentials)
                            {
                                if (false == m_badCredentials.Contains(bescredentials))
                                {
                                    m_badCredentials.Add(bescredentials);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets any Exchange 2010, 2007, or BES servers with bad credentials.  Adds them to the m_badCredentials list
        /// </summary>
        /// <returns>List of Credentials the server considered bad.  These are Credentials with either a bad
        /// stored password, or Credentials that were not completely setup (i.e. password but no user name</returns>
        private List<Credentials> GetAllFailedCredentials()
        {
            // The list is created on first use and then reused. It is cleared at the start of each
            // run, so only this run's failures are returned.
            if (null == m_badCredentials)
            {
                m_badCredentials = new List<Credentials>();
            }
            m_badCredentials.Clear();
            // Stays null when _services or the web service is missing, which the caller treats the
            // same as no failures.
            List<Credentials> failedCredentials = null;
            if (_services != null)
            {
                IMobileWebService mobileWebService = _services.GetMobileWSInstance();
                if (null != mobileWebService)
                {
                    // Doing threads here, b/c each call is blocking and the slower thread
                    // was delaying the other's results
                    Thread exchange2010thread = new Thread(GetExchange2010FailedCredentials);
                    Thread exchange2007thread = new Thread(GetExchange2070FailedCredentials);
                    Thread BESThread = new Thread(GetBESFailedCredentials);

                    // The three checks start together and each Join waits in turn, so the method
                    // returns only after all have finished; the total wait is about that of the
                    // slowest check.
                    exchange2010thread.Start(mobileWebService);
                    exchange2007thread.Start(mobileWebService);
                    BESThread.Start(mobileWebService);

                    exchange2010thread.Join();
                    exchange2007thread.Join();
                    BESThread.Join();

                    // The returned list is the shared field itself, not a copy, so a later run
                    // clears and refills the same object.
                    failedCredentials = m_badCredentials;
                }
            }
            return failedCredentials;
        }

        /// <summary>
        /// Helper function to see if there are any servers we can discovery from
        /// </summary>
        /// <param name="mobileServices">the Mobile Services</param>
        /// <returns>false if there's no Mobile Services or no Mobile Web Service</returns>
        private bool canGetDevices(IMobileServices mobileServices)
        {
            // Returns true as soon as one source has usable credentials, checking 2010, then 2007,
            // then the BES list; later sources are not even fetched once one passes. It only looks
            // at whether the fields are filled in and never asks the server whether they work.
            bool returnValue = false;
            if (null != mobileServices)
            {
                IMobileWebService mobileWebService = mobileServices.GetMobileWSInstance();
                if (null != mobileWebService)
                {
                    Credentials exchange2010credentials = mobileWebService.GetExchange2010Credentials();
                    // It's possible that they didn't provide any Exchange credentials, so that the
                    // values could be null - in that case, skip that one
                    if ((null != exchange2010credentials) && (exchange2010credentials.CombinedUserName != string.Empty) &&
                        (exchange2010credentials.UserName != string.Empty))
                    {
                        returnValue = true;
                    }
                    else
                    {
                        Credentials exchange2007Credentials = mobileWebService.GetExchange2007Credentials();
                        // It's possible that they didn't provide any Exchange 2007 credentials, so that the
                        // exchange2007Credentials could be null - in that case, skip that one
                        if ((null != exchange2007Credentials) && (exchange2007Credentials.CombinedUserName != string.Empty) &&
                            (exchange2007Credentials.UserName != string.Empty))
                        {
                            returnValue = true;
                        }
                        else
                        {
                            Credentials[] BESCredentialList = mobileWebService.GetBESCredentials();
                            // It's possible that they didn't provide any BES credentials, so that the
                            // BESCredentials could be null - in that case, skip that one
                            if ((null != BESCredentialList) && (BESCredentialList.Length >= 1))
                            {
                                // The loop stops at the first BES entry with both a user name and
                                // a server name; for example, entries blank, full, full stop after
                                // index 1.
                                int currentCredential = 0;
                                while ((returnValue == false) &&
                                        (currentCredential < BESCredentialList.Length))
                                {
                                    Credentials BESCreds = BESCredentialList[currentCredential];
                                    // Don't pass in a blank credential setting to the web service - (ticket LPT-2606 & LPT-3068 & LPT-4572)
                                    if ((BESCreds.UserName != null) && (BESCreds.UserName != string.Empty) &&
                                        (BESCreds.ServerName != null) && (BESCreds.ServerName != string.Empty))
                                    {
                                        returnValue = true;
                                    }
                                    currentCredential++;
                                }
                            }
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Helper function to see if there are any servers we can discovery from.
        /// Uses this instance's Mobile Services.
        /// </summary>
        /// <returns>false if there's no Mobile Services or no Mobile Web Service</returns>
        private bool canGetDevices()
        {
            // Stays false when Initialize has not run, without calling the overload.
            bool returnValue = false;
            if (null != _services)
            {
                returnValue = canGetDevices(_services);
            }
            return returnValue;
        }

        /// <summary>
        /// Pops up a message box notifying the user of any bad credentials encountered
        /// </summary>
        private void displayBadCredentials()
        {
            // Get list of bad credentials
            List<Credentials> failedCredentialList = GetAllFailedCredentials();

            // Display them to the user as needed
            if ((null != failedCredentialList) && (failedCredentialList.Count > 0))
            {
                // The message has a single or multiple warning line chosen by count, one
                // Server:name line per failure, then a single or multiple fix-up line. For
                // example, two failures give the multiple warning, two server lines and the
                // multiple fix-up text.
                StringBuilder errorMessage = new StringBuilder();

                // Notify user about bad credentials
                if (failedCredentialList.Count > 1)
                {
                    errorMessage.AppendFormat("{0}\n", Resources.WinConsole_MultipleBadServerCredentialsWarningMessage);
                }
                else
                {
                    errorMessage.AppendFormat("{0}\n", Resources.WinConsole_SingleBadServerCredentialWarningMessage);
                }
                
                // Notify user about bad server name
                foreach (Credentials badCredential in failedCredentialList)
                {
                    // An empty server name is shown with the TreeNode_Exchange2007Server resource
                    // text in place of a name.
                    if (badCredential.ServerName == string.Empty)
                    {
                        errorMessage.AppendFormat("{0}:{1}\n", Resources.WinConsole_Server, Resources.TreeNode_Exchange2007Server);
                    }
                    else
                    {
                        errorMessage.AppendFormat("{0}:{1}\n", Resources.WinConsole_Server, badCredential.ServerName);
                    }
                }

                // Notify user of how to fix server name
                if (failedCredentialList.Count > 1)
                {
                    errorMessage.AppendFormat("{0}\n", Resources.WinConsole_MultipleBadServerCredentialsDiscoveryFailureMessage);
                }
                else
                {
                    errorMessage.AppendFormat("{0}\n", Resources.WinConsole_SingleBadServerCredentialsDiscoveryFailureMessage);
                }

                MessageBox.Show(errorMessage.ToString(), Resources.WinConsole_BadServerWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Runs whether or not anything failed, so the start button always comes back once the
            // check ends; locking the button matches the lock taken in startDiscoveryBtn_Click.
            lock (startDiscoveryBtn)
            {
                if (startDiscoveryBtn.IsHandleCreated)
                    startDiscoveryBtn.BeginInvoke((MethodInvoker)delegate { _checkRunning = false; startDiscoveryBtn.Enabled = true; });
                else
                    _checkRunning = false;
            }
        }

        private void startDiscoveryBtn_Click(object sender, EventArgs e)
        {
            lock (startDiscoveryBtn)
            {
                // The button stays disabled until displayBadCredentials finishes, which blocks
                // repeated starts while a check is running.
                _checkRunning = true;
                startDiscoveryBtn.Enabled = false;
            }

            ThreadStart myThreadStart = new ThreadStart(displayBadCredentials);
            Thread myThread = new Thread(myThreadStart);
            // The credential check runs on its own thread so the blocking server calls and the
            // message box do not hold up this handler.
            myThread.Start();

            IMobileServices mobileServices = MobileServices.GetInstance();
            IMobileWebService mobileWebService = mobileServices.GetMobileWSInstance();
            if (mobileWebService != null)
            {
                // The device request is pushed right away, without waiting for the credential
                // check, so discovery starts even if some credentials turn out bad.
                mobileWebService.PushGetDevicesRequest();
            }
        }

        /// <summary>
        /// Runs on both show and hide and each time re-reads the stored credentials through
        /// canGetDevices, so the start button follows credential changes made since the page was
        /// last shown.
        /// </summary>
        private void ConfigureSettings_VisibleChanged(object sender, EventArgs e)
        {
            // check to see if the necessary credentials are set
            if (!canGetDevices())
            {
                textBoxMessage.Text = Resources.WinConsole_NoServersForDiscovery;
                startDiscoveryBtn.Enabled = false; 
            }
            else
            {
                textBoxMessage.Text = "";
                startDiscoveryBtn.Enabled = !_checkRunning;
            }
        }

        /// <summary>
        /// Combo item pairing an interval with its localized text; ToString supplies the text the
        /// combo box displays, and OnSave reads _interval from the selected item.
        /// </summary>
        private class IntervalComboValue
        {
            public RecentlyDiscoveredInterval _interval;
            public string _display;

            public override string ToString()
            {
                return _display;
            }
        }
    }
}
