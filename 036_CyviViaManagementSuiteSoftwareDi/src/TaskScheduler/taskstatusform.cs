/*
 * Shows one task's status and follows its newest log file on the core server's log share,
 * refreshing once a second. The constructor loads the task, its name and its script name once; on
 * Load and on every timer tick, DisplayFileContents appends any new log bytes and UpdateTaskStatus
 * sets which buttons are enabled. The open stream _sr and the path _lastWrittenFile persist across
 * ticks, so each read continues where the previous one stopped. The cancel and abort handlers
 * confirm with the user, pause the timer, call the remote service built by GetCustJobRemote, and
 * report failure when the call does not return true.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.IO;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
    public class TaskStatusForm : System.Windows.Forms.Form
	{
		#region Constructors
		/// <summary>
		/// InitializeComponent must run first because Localization writes into the controls, and
		/// _taskid must be set before Initialize queries the task table by it.
		/// </summary>
		public TaskStatusForm(Int32 taskid)
		{
			InitializeComponent();
			_taskid = taskid;
			Initialize();
		}
		#endregion

		#region Info from TaskHistory

		/// <summary>
		/// Counts refreshes once a log file is known; the newest-file search then runs only when
		/// the count is a multiple of 10, about every ten seconds at the timer's 1000 ms interval.
		/// </summary>
		Int32 _numTicks;

        private System.Windows.Forms.Panel panel1;
		#endregion

		#region Primary Form UI methods

		/// <summary>
		/// Initializes the form when it loads.  Gets the Task table from the configuration database and
		/// reads the task, its name and its script name.
        /// </summary>
        private bool Initialize()
		{
			// The table is scoped to the ID of the current user node.
			_taskTable = new TaskTable(Global.ConnectionString, ((TreeListNode) Global.MainForm.User).ID);

			_coreName = Global.MainForm.CurrentCore;

			_task = _taskTable.GetTask(_taskid);
			_taskName = _task.Name;

			_taskScriptName = _taskTable.GetTaskScriptName(_taskid);

			Localization();
			// Must follow Localization, whose title string supplies the {0} placeholder that
			// receives the task name.
			Text = String.Format(Text, _taskName);
			return true;
		}

		private void Localization()
		{
			Text = L10n.GetString("Title.TaskStatusFor");
			_logFileLabel.Text = L10n.GetString("Label.LogFileName");
			_currentTaskStatusLabel.Text = L10n.GetString("Label.CurrentStatus");
			AbortTask.Text = L10n.GetString("Button.DiscontinueTask");
			CancelTask.Text = L10n.GetString("Button.CancelTask");
		}



		#endregion
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
            // The log stream is not registered in components, so it has to be closed separately
            // here.
            if (_sr != null)
            {
                _sr.Close();
                _sr = null;
            }
        }
		
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TaskStatusForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.AbortTask = new System.Windows.Forms.Button();
            this.CancelTask = new System.Windows.Forms.Button();
            this.TaskStatus = new System.Windows.Forms.TextBox();
            this._currentTaskStatusLabel = new System.Windows.Forms.Label();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this._logFileLabel = new System.Windows.Forms.Label();
            this.LogFileName = new System.Windows.Forms.TextBox();
            this.LogText = new System.Windows.Forms.RichTextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AccessibleDescription = resources.GetString("panel1.AccessibleDescription");
            this.panel1.AccessibleName = resources.GetString("panel1.AccessibleName");
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("panel1.Anchor")));
            this.panel1.AutoScroll = ((bool)(resources.GetObject("panel1.AutoScroll")));
            this.panel1.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMargin")));
            this.panel1.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("panel1.AutoScrollMinSize")));
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.AbortTask);
            this.panel1.Controls.Add(this.CancelTask);
            this.panel1.Controls.Add(this.TaskStatus);
            this.panel1.Controls.Add(this._currentTaskStatusLabel);
            this.panel1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("panel1.Dock")));
            this.panel1.Enabled = ((bool)(resources.GetObject("panel1.Enabled")));
            this.panel1.Font = ((System.Drawing.Font)(resources.GetObject("panel1.Font")));
            this.panel1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("panel1.ImeMode")));
            this.panel1.Location = ((System.Drawing.Point)(resources.GetObject("panel1.Location")));
            this.panel1.Name = "panel1";
            this.panel1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("panel1.RightToLeft")));
            this.panel1.Size = ((System.Drawing.Size)(resources.GetObject("panel1.Size")));
            this.panel1.TabIndex = ((int)(resources.GetObject("panel1.TabIndex")));
            this.panel1.Text = resources.GetString("panel1.Text");
            this.panel1.Visible = ((bool)(resources.GetObject("panel1.Visible")));
            // 
            // AbortTask
            // 
            this.AbortTask.AccessibleDescription = resources.GetString("AbortTask.AccessibleDescription");
            this.AbortTask.AccessibleName = resources.GetString("AbortTask.AccessibleName");
            this.AbortTask.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("AbortTask.Anchor")));
            this.AbortTask.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("AbortTask.BackgroundImage")));
            this.AbortTask.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("AbortTask.Dock")));
            this.AbortTask.Enabled = ((bool)(resources.GetObject("AbortTask.Enabled")));
            this.AbortTask.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("AbortTask.FlatStyle")));
            this.AbortTask.Font = ((System.Drawing.Font)(resources.GetObject("AbortTask.Font")));
            this.AbortTask.Image = ((System.Drawing.Image)(resources.GetObject("AbortTask.Image")));
            this.AbortTask.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("AbortTask.ImageAlign")));
            this.AbortTask.ImageIndex = ((int)(resources.GetObject("AbortTask.ImageIndex")));
            this.AbortTask.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("AbortTask.ImeMode")));
            this.AbortTask.Location = ((System.Drawing.Point)(resources.GetObject("AbortTask.Location")));
            this.AbortTask.Name = "AbortTask";
            this.AbortTask.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("AbortTask.RightToLeft")));
            this.AbortTask.Size = ((System.Drawing.Size)(resources.GetObject("AbortTask.Size")));
            this.AbortTask.TabIndex = ((int)(resources.GetObject("AbortTask.TabIndex")));
            this.AbortTask.Text = resources.GetString("AbortTask.Text");
            this.AbortTask.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("AbortTask.TextAlign")));
            this.AbortTask.Visible = ((bool)(resources.GetObject("AbortTask.Visible")));
            this.AbortTask.Click += new System.EventHandler(this.AbortTask_Click);
            // 
            // CancelTask
            // 
            this.CancelTask.AccessibleDescription = resources.GetString("CancelTask.AccessibleDescription");
            this.CancelTask.AccessibleName = resources.GetString("CancelTask.AccessibleName");
            this.CancelTask.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("CancelTask.Anchor")));
            this.CancelTask.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("CancelTask.BackgroundImage")));
            this.CancelTask.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("CancelTask.Dock")));
            this.CancelTask.Enabled = ((bool)(resources.GetObject("CancelTask.Enabled")));
            this.CancelTask.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("CancelTask.FlatStyle")));
            this.CancelTask.Font = ((System.Drawing.Font)(resources.GetObject("CancelTask.Font")));
            this.CancelTask.Image = ((System.Drawing.Image)(resources.GetObject("CancelTask.Image")));
            this.CancelTask.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("CancelTask.ImageAlign")));
            this.CancelTask.ImageIndex = ((int)(resources.GetObject("CancelTask.ImageIndex")));
            this.CancelTask.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("CancelTask.ImeMode")));
            this.CancelTask.Location = ((System.Drawing.Point)(resources.GetObject("CancelTask.Location")));
            this.CancelTask.Name = "CancelTask";
            this.CancelTask.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("CancelTask.RightToLeft")));
            this.CancelTask.Size = ((System.Drawing.Size)(resources.GetObject("CancelTask.Size")));
            this.CancelTask.TabIndex = ((int)(resources.GetObject("CancelTask.TabIndex")));
            this.CancelTask.Text = resources.GetString("CancelTask.Text");
            this.CancelTask.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("CancelTask.TextAlign")));
            this.CancelTask.Visible = ((bool)(resources.GetObject("CancelTask.Visible")));
            this.CancelTask.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // TaskStatus
            // 
            this.TaskStatus.AccessibleDescription = resources.GetString("TaskStatus.AccessibleDescription");
            this.TaskStatus.AccessibleName = resources.GetString("TaskStatus.AccessibleName");
            this.TaskStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("TaskStatus.Anchor")));
            this.TaskStatus.AutoSize = ((bool)(resources.GetObject("TaskStatus.AutoSize")));
            this.TaskStatus.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("TaskStatus.BackgroundImage")));
            this.TaskStatus.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("TaskStatus.Dock")));
            this.TaskStatus.Enabled = ((bool)(resources.GetObject("TaskStatus.Enabled")));
            this.TaskStatus.Font = ((System.Drawing.Font)(resources.GetObject("TaskStatus.Font")));
            this.TaskStatus.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("TaskStatus.ImeMode")));
            this.TaskStatus.Location = ((System.Drawing.Point)(resources.GetObject("TaskStatus.Location")));
            this.TaskStatus.MaxLength = ((int)(resources.GetObject("TaskStatus.MaxLength")));
            this.TaskStatus.Multiline = ((bool)(resources.GetObject("TaskStatus.Multiline")));
            this.TaskStatus.Name = "TaskStatus";
            this.TaskStatus.PasswordChar = ((char)(resources.GetObject("TaskStatus.PasswordChar")));
            this.TaskStatus.ReadOnly = true;
            this.TaskStatus.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("TaskStatus.RightToLeft")));
            this.TaskStatus.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("TaskStatus.ScrollBars")));
            this.TaskStatus.Size = ((System.Drawing.Size)(resources.GetObject("TaskStatus.Size")));
            this.TaskStatus.TabIndex = ((int)(resources.GetObject("TaskStatus.TabIndex")));
            this.TaskStatus.Text = resources.GetString("TaskStatus.Text");
            this.TaskStatus.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("TaskStatus.TextAlign")));
            this.TaskStatus.Visible = ((bool)(resources.GetObject("TaskStatus.Visible")));
            this.TaskStatus.WordWrap = ((bool)(resources.GetObject("TaskStatus.WordWrap")));
            // 
            // _currentTaskStatusLabel
            // 
            this._currentTaskStatusLabel.AccessibleDescription = resources.GetString("_currentTaskStatusLabel.AccessibleDescription");
            this._currentTaskStatusLabel.AccessibleName = resources.GetString("_currentTaskStatusLabel.AccessibleName");
            this._currentTaskStatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_currentTaskStatusLabel.Anchor")));
            this._currentTaskStatusLabel.AutoSize = ((bool)(resources.GetObject("_currentTaskStatusLabel.AutoSize")));
            this._currentTaskStatusLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_currentTaskStatusLabel.Dock")));
            this._currentTaskStatusLabel.Enabled = ((bool)(resources.GetObject("_currentTaskStatusLabel.Enabled")));
            this._currentTaskStatusLabel.Font = ((System.Drawing.Font)(resources.GetObject("_currentTaskStatusLabel.Font")));
            this._currentTaskStatusLabel.Image = ((System.Drawing.Image)(resources.GetObject("_currentTaskStatusLabel.Image")));
            this._currentTaskStatusLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_currentTaskStatusLabel.ImageAlign")));
            this._currentTaskStatusLabel.ImageIndex = ((int)(resources.GetObject("_currentTaskStatusLabel.ImageIndex")));
            this._currentTaskStatusLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_currentTaskStatusLabel.ImeMode")));
            this._currentTaskStatusLabel.Location = ((System.Drawing.Point)(resources.GetObject("_currentTaskStatusLabel.Location")));
            this._currentTaskStatusLabel.Name = "_currentTaskStatusLabel";
            this._currentTaskStatusLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_currentTaskStatusLabel.RightToLeft")));
            this._currentTaskStatusLabel.Size = ((System.Drawing.Size)(resources.GetObject("_currentTaskStatusLabel.Size")));
            this._currentTaskStatusLabel.TabIndex = ((int)(resources.GetObject("_currentTaskStatusLabel.TabIndex")));
            this._currentTaskStatusLabel.Text = resources.GetString("_currentTaskStatusLabel.Text");
            this._currentTaskStatusLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_currentTaskStatusLabel.TextAlign")));
            this._currentTaskStatusLabel.Visible = ((bool)(resources.GetObject("_currentTaskStatusLabel.Visible")));
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 1000;
            this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
            // 
            // _logFileLabel
            // 
            this._logFileLabel.AccessibleDescription = resources.GetString("_logFileLabel.AccessibleDescription");
            this._logFileLabel.AccessibleName = resources.GetString("_logFileLabel.AccessibleName");
            this._logFileLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_logFileLabel.Anchor")));
            this._logFileLabel.AutoSize = ((bool)(resources.GetObject("_logFileLabel.AutoSize")));
            this._logFileLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_logFileLabel.Dock")));
            this._logFileLabel.Enabled = ((bool)(resources.GetObject("_logFileLabel.Enabled")));
            this._logFileLabel.Font = ((System.Drawing.Font)(resources.GetObject("_logFileLabel.Font")));
            this._logFileLabel.Image = ((System.Drawing.Image)(resources.GetObject("_logFileLabel.Image")));
            this._logFileLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_logFileLabel.ImageAlign")));
            this._logFileLabel.ImageIndex = ((int)(resources.GetObject("_logFileLabel.ImageIndex")));
            this._logFileLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_logFileLabel.ImeMode")));
            this._logFileLabel.Location = ((System.Drawing.Point)(resources.GetObject("_logFileLabel.Location")));
            this._logFileLabel.Name = "_logFileLabel";
            this._logFileLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_logFileLabel.RightToLeft")));
            this._logFileLabel.Size = ((System.Drawing.Size)(resources.GetObject("_logFileLabel.Size")));
            this._logFileLabel.TabIndex = ((int)(resources.GetObject("_logFileLabel.TabIndex")));
            this._logFileLabel.Text = resources.GetString("_logFileLabel.Text");
            this._logFileLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_logFileLabel.TextAlign")));
            this._logFileLabel.Visible = ((bool)(resources.GetObject("_logFileLabel.Visible")));
            // 
            // LogFileName
            // 
            this.LogFileName.AccessibleDescription = resources.GetString("LogFileName.AccessibleDescription");
            this.LogFileName.AccessibleName = resources.GetString("LogFileName.AccessibleName");
            this.LogFileName.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("LogFileName.Anchor")));
            this.LogFileName.AutoSize = ((bool)(resources.GetObject("LogFileName.AutoSize")));
            this.LogFileName.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("LogFileName.BackgroundImage")));
            this.LogFileName.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("LogFileName.Dock")));
            this.LogFileName.Enabled = ((bool)(resources.GetObject("LogFileName.Enabled")));
            this.LogFileName.Font = ((System.Drawing.Font)(resources.GetObject("LogFileName.Font")));
            this.LogFileName.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("LogFileName.ImeMode")));
            this.LogFileName.Location = ((System.Drawing.Point)(resources.GetObject("LogFileName.Location")));
            this.LogFileName.MaxLength = ((int)(resources.GetObject("LogFileName.MaxLength")));
            this.LogFileName.Multiline = ((bool)(resources.GetObject("LogFileName.Multiline")));
            this.LogFileName.Name = "LogFileName";
            this.LogFileName.PasswordChar = ((char)(resources.GetObject("LogFileName.PasswordChar")));
            this.LogFileName.ReadOnly = true;
            this.LogFileName.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("LogFileName.RightToLeft")));
            this.LogFileName.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("LogFileName.ScrollBars")));
            this.LogFileName.Size = ((System.Drawing.Size)(resources.GetObject("LogFileName.Size")));
            this.LogFileName.TabIndex = ((int)(resources.GetObject("LogFileName.TabIndex")));
            this.LogFileName.Text = resources.GetString("LogFileName.Text");
            this.LogFileName.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("LogFileName.TextAlign")));
            this.LogFileName.Visible = ((bool)(resources.GetObject("LogFileName.Visible")));
            this.LogFileName.WordWrap = ((bool)(resources.GetObject("LogFileName.WordWrap")));
            // 
            // LogText
            // 
            this.LogText.AccessibleDescription = resources.GetString("LogText.AccessibleDescription");
            this.LogText.AccessibleName = resources.GetString("LogText.AccessibleName");
            this.LogText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("LogText.Anchor")));
            this.LogText.AutoSize = ((bool)(resources.GetObject("LogText.AutoSize")));
            this.LogText.BackColor = System.Drawing.SystemColors.Control;
            this.LogText.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("LogText.BackgroundImage")));
            this.LogText.BulletIndent = ((int)(resources.GetObject("LogText.BulletIndent")));
            this.LogText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("LogText.Dock")));
            this.LogText.Enabled = ((bool)(resources.GetObject("LogText.Enabled")));
            this.LogText.Font = ((System.Drawing.Font)(resources.GetObject("LogText.Font")));
            this.LogText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("LogText.ImeMode")));
            this.LogText.Location = ((System.Drawing.Point)(resources.GetObject("LogText.Location")));
            this.LogText.MaxLength = ((int)(resources.GetObject("LogText.MaxLength")));
            this.LogText.Multiline = ((bool)(resources.GetObject("LogText.Multiline")));
            this.LogText.Name = "LogText";
            this.LogText.ReadOnly = true;
            this.LogText.RightMargin = ((int)(resources.GetObject("LogText.RightMargin")));
            this.LogText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("LogText.RightToLeft")));
            this.LogText.ScrollBars = ((System.Windows.Forms.RichTextBoxScrollBars)(resources.GetObject("LogText.ScrollBars")));
            this.LogText.Size = ((System.Drawing.Size)(resources.GetObject("LogText.Size")));
            this.LogText.TabIndex = ((int)(resources.GetObject("LogText.TabIndex")));
            this.LogText.Text = resources.GetString("LogText.Text");
            this.LogText.Visible = ((bool)(resources.GetObject("LogText.Visible")));
            this.LogText.WordWrap = ((bool)(resources.GetObject("LogText.WordWrap")));
            this.LogText.ZoomFactor = ((float)(resources.GetObject("LogText.ZoomFactor")));
            // 
            // TaskStatusForm
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.LogText);
            this.Controls.Add(this.LogFileName);
            this.Controls.Add(this._logFileLabel);
            this.Controls.Add(this.panel1);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "TaskStatusForm";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.Load += new System.EventHandler(this.TaskStatus_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Main operational methods

        /// <summary>
        /// DisplayFileContents - method that actually displays the task log file
        /// called once a second
        /// </summary>
        private void DisplayFileContents()
        {
            try
            {
                // Also starts the timer: the designer leaves it disabled, and the finally block of
                // the first call from Load enables it.
                refreshTimer.Enabled = false; // the condition is reenabled in the FINALLY block
                // The counter is not advanced while no file is known, because the ||
                // short-circuits. The first successful search therefore leaves it at 0, so the
                // next call searches again and moves it to 1; the next search happens at 10.
                if (_lastWrittenFile.Length == 0 || (_numTicks++ % 10) == 0)
                {
                    string lastRead = GetNewestFile();

                    // An empty result means no match, and the current file is kept. A newer file
                    // closes the old stream and clears the box, so only the new file's text is
                    // shown.
                    if (lastRead.Length > 0 && lastRead != _lastWrittenFile)
                    {
                        if (_sr != null)
                        {
                            _sr.Close();
                            _sr = null;
                        }
                        _decoder = null;

                        _lastWrittenFile = lastRead;

                        LogText.Clear();
                    }

                }

				// Opening is retried on every tick until it succeeds. FileShare.ReadWrite lets the
				// job keep writing to the file while it is read here.
				if (_sr == null && _lastWrittenFile.Length > 0)
				{
					try
					{
						_sr = File.Open(_lastWrittenFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
					}
					catch (Exception)
					{
					}
				}

				if (_sr != null)
				{
					if (buffer == null)
					{
						buffer = new byte[2048];
					}

					Int32 numBytesRead = 0;
					// Reads until the current end of file. The stream keeps its position, so the
					// next tick gets only the bytes appended since this one.
					while (( numBytesRead = _sr.Read(buffer, 0, buffer.Length)) > 0)
					{
						string s = FileList.CodePageFromCulture;
						// An empty code page name falls back to the system default code page.
						Encoding e = (s == string.Empty) ? Encoding.Default : Encoding.GetEncoding(s);
						if (_decoder == null)
						{
							_decoder = e.GetDecoder();
						}
						char[] chars = new char[_decoder.GetCharCount(buffer, 0, numBytesRead)];
						Int32 numChars = _decoder.GetChars(buffer, 0, numBytesRead, chars, 0);
						string str = new string(chars, 0, numChars);
						LogText.AppendText(str);
						LogText.ScrollToCaret();
					}
				}

                // Assigns only on change, so the box is not rewritten every second.
                if (LogFileName.Text != _lastWrittenFile)
                {
					LogFileName.Text = _lastWrittenFile;
                }
            }
            catch (Exception exception)
            {
                // Any failure, such as an unreachable share in GetNewestFile, is logged and the
                // timer still resumes.
                RollingLog.Log("Exception in DisplayFileContents: " + exception.Message);
            }
            finally
            {
                refreshTimer.Enabled = true;
            }
        }
		#endregion

		#region AutoDistribution Server Access methods

		public string LogPath
		{
			get
			{
				// For example, a core named SRV01 gives \\SRV01\LDMain\Log\.
				return string.Format(@"\\{0}\LDMain\Log\", _coreName);
			}
		}

        private string GetNewestFile()
        {
            DateTime bestFile = DateTime.MinValue;
            string fname = "";

            ArrayList fileCollections = new ArrayList();
            // For script Deploy and task 42, the patterns are CJ-Deploy-42*.log and
            // CJ-OSD-Deploy-42*.log.
            fileCollections.Add(Directory.GetFiles(LogPath, string.Format("CJ-{0}-{1}*.log", _taskScriptName, _taskid) ));
            fileCollections.Add(Directory.GetFiles(LogPath, string.Format("CJ-OSD-{0}-{1}*.log", _taskScriptName, _taskid)));

            foreach (string[] dir in fileCollections)
            {
                for (Int32 i = 0; i < dir.Length; ++i)
                {
                    DateTime creationTime = Directory.GetLastWriteTime(dir[i]);
                    // The strict comparison keeps the first file seen on a tie; with no files the
                    // method returns "".
                    if (creationTime > bestFile)
                    {
                        bestFile = creationTime;
                        fname = dir[i];
                    }
                }

            }

            return fname;
        }

        #endregion

		#region Events
   
        /// <summary>
        /// Full path of the log currently followed; it is empty until the first match.
        /// </summary>
        private string	 _lastWrittenFile	  = "";
        private string	 _taskName			= "";
        private string	 _taskScriptName	= "";

        private string	 _coreName		= "";
        #endregion

		#region File Update routines

		#region Events

		private void TaskStatus_Load(object sender, System.EventArgs e)
		{
			// This first DisplayFileContents call is also what enables the refresh timer.
			UpdateTaskStatus();
			DisplayFileContents();
		}

		#endregion

		private void UpdateTaskStatus()
		{
			// Without a loaded task both buttons stay off and the status text is blank.
			if (_taskTable == null || _task == null)
			{
				TaskStatus.Text	  = "";
				CancelTask.Enabled = false;
				AbortTask.Enabled  = false;
				return;
			}

			try
			{
				_task = _taskTable.GetTask(_taskid);
				TaskStatus.Text	  = _task.Status;

				// Only an active task enables cancel and abort; every other state disables both.
				if (_task.IsActive())
				{
					CancelTask.Enabled = true;
					AbortTask.Enabled  = true;
				}
				else if (_task.IsPending() || _task.IsPull())
				{
					CancelTask.Enabled = false;
					AbortTask.Enabled  = false;
				}
				else if (_task.IsUnscheduled())
				{
					CancelTask.Enabled = false;
					AbortTask.Enabled  = false;
				}
				else
				{
					CancelTask.Enabled = false;
					AbortTask.Enabled  = false;
				}
			}
			catch (Exception exception)
			{
				RollingLog.Log("UpdateTaskStatus failed to get message string: " + exception.Message );
				return;
			}
		}

		private void refreshTimer_Tick(object sender, System.EventArgs e)
		{
			// Each tick refreshes the log first and then the button states, which also resets
			// buttons disabled by the click handlers.
			DisplayFileContents();
			UpdateTaskStatus();
		}

		#endregion

        private CustJobRemote.CustJobRemote GetCustJobRemote()
		{
			try
			{
                CustJobRemote.CustJobRemote custJobRemote = new CustJobRemote.CustJobRemote();
				// The proxy's default URL points at localhost, so the host is replaced with the
				// core name and the call reaches the server.
				custJobRemote.Url = custJobRemote.Url.Replace("localhost", _coreName);

				System.Net.NetworkCredential cred = Global.MainForm.NTUser.Credential;

				custJobRemote.Credentials = cred;

				return custJobRemote;
			}
			catch (Exception exception)
			{
				RollingLog.Log("GetCustJobRemote failed " + exception.Message);
				// A null result makes the callers skip the call, leaving their result false, so
				// the error box appears.
				return null;
			}
		}

        private void cancelButton_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show(
                string.Format(Resources.GetString("Confirm.Cancel"), _taskName), 
                Resources.GetString("Task.Status"), 
                MessageBoxButtons.YesNo, 
                MessageBoxIcon.Exclamation);
			if (result == DialogResult.Yes)
			{
				Cursor cursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				bool bRetVal = false;

				try 
				{
					// Returning inside the try still runs the finally block, which re-enables the
					// timer.
					if (_task == null) 
						return;
					refreshTimer.Enabled = false; // the condition is reenabled in FINALLY block
					CancelTask.Enabled	 = false;

					// Pending or pull tasks make no service call; bRetVal stays false and the user
					// sees the cannot-cancel message.
					if (!_task.IsPending() && !_task.IsPull()) 
					{
						CustJobRemote.CustJobRemote svc = GetCustJobRemote();
						if (svc != null)
                            bRetVal = svc.CancelCustomScriptTask(_taskid);
					}

				} 
				catch (Exception exception)
				{
					RollingLog.Log(string.Format("Failed to cancel script id {0}.  Exception: {1}",_taskid, exception.Message) );
				}
				finally
				{
					refreshTimer.Enabled = true; // reinstate the condition that we disabled in the try block
				}

				Cursor.Current = cursor;
				if (!bRetVal)
				{
					MessageBox.Show(string.Format(
                        Resources.GetString("Error.CantCancelTask"), 
                        _taskName), 
                        Resources.GetString("Task.Status"), 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Exclamation);
				}
			}
		}

		private void AbortTask_Click(object sender, System.EventArgs e)
		{
			DialogResult result = MessageBox.Show(string.Format(Resources.GetString("Confirm.Abort"), _taskName), Resources.GetString("Task.Status"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
			if (result == DialogResult.Yes)
			{
				Cursor cursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				refreshTimer.Enabled = false; // the condition is reenabled in FINALLY block
				AbortTask.Enabled	 = false;
				
				bool bRetVal = false;

				try 
				{
					// Unlike cancel, abort calls the service whatever the task state.
					CustJobRemote.CustJobRemote svc = GetCustJobRemote();
					if (svc != null)
                        bRetVal = svc.AbortCustomScriptTask(_taskid);
				} 
				catch (Exception exception)
				{
					RollingLog.Log(string.Format("Failed to abort script id {0}.  Exception: {1}", _taskid, exception.Message));
				}
				finally
				{
					refreshTimer.Enabled = true; // reinstate the condition that we disabled in the try block

				}

				Cursor.Current = cursor;
				if (!bRetVal)
				{
					MessageBox.Show(
                        string.Format(Resources.GetString("Error.CantAbortTask"), 
                        _taskName),
                        Resources.GetString("Task.Status"), 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Exclamation);
				}
			}
		}

		#region Private Member Vars

		private Int32			    _taskid;
        private System.Windows.Forms.Timer refreshTimer;
        /// <summary>
        /// Stays open across ticks; its position marks how much of the log has been displayed.
        /// </summary>
        private System.IO.Stream    _sr;
		private System.Windows.Forms.TextBox TaskStatus;		
		/// <summary>
		/// Allocated on first use and reused for every 2048-byte read.
		/// </summary>
		private byte[]				buffer;
		/// <summary>
		/// Keeps partial multi-byte characters between reads of the current log file.
		/// </summary>
		private Decoder				_decoder;
		private System.Windows.Forms.Button CancelTask;
		private System.Windows.Forms.Button AbortTask;
		private System.Windows.Forms.TextBox LogFileName;
		private System.Windows.Forms.RichTextBox LogText;
		private System.ComponentModel.IContainer components;
		private CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskTable _taskTable;
		private System.Windows.Forms.Label _currentTaskStatusLabel;
		private System.Windows.Forms.Label _logFileLabel;
		private CyviVia.ManagementSuite.SoftwareDistribution.Business.Task _task;
		#endregion
	}
}
