/*
 * Shows a fixed dialog while a thread-pool worker parses the given installer package and closes
 * itself once the worker is done. The worker polls the parser every 100 ms, stores the parsed
 * results in MSIFiles, records OK or Abort as the result, and then clears Processing. A UI timer
 * polls Processing, applies that result and closes the form when it turns false, so the caller gets the result the
 * worker chose. The animation starts on the first paint; each frame change invalidates the form,
 * and the repaint draws the current frame where the hidden panel sits.
 */
using System;
using System.Threading;
using System.Drawing;
using System.Collections;
using System.Resources;
using System.Windows.Forms;
using System.Diagnostics;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public class MSIAutoDetectWaitForm : System.Windows.Forms.Form
    {
		private System.Windows.Forms.Timer backgroundTimer;
		private System.Windows.Forms.Label waitLabel;
		private System.Windows.Forms.Panel animationPanel;
		private System.ComponentModel.IContainer components;	// containes all elements on this form
		private Bitmap animatedImage;

		// Indicates if the image is animating.
		private bool animating = false;
		private string _msifile;
		private bool _processing;
		private DialogResult _result = DialogResult.None;

		/// <summary>
		/// Shared by the worker, which clears it when parsing ends, and the UI timer, which reads
		/// it; both accessors lock the form so reads and writes use the same monitor.
		/// </summary>
		public bool Processing
		{
			get
			{
				lock (this)
				{
					return _processing;
				}
			}
			set
			{
				lock (this)
				{
					_processing = value;
				}
			}
		}

		public string MSIFile
		{
			get
			{
				return _msifile;
			}
		}

		private ArrayList _msifiles = new ArrayList();
		/// <summary>
		/// Filled only when parsing succeeds; on failure or an exception it stays the initial empty
		/// list.
		/// </summary>
		public ArrayList MSIFiles
		{
			get
			{
				return _msifiles;
			}
			set
			{
				_msifiles = value;
			}
		}
		
		public MSIAutoDetectWaitForm(string msifilename)
		{
			_msifile = msifilename;
			// Set before the worker is queued, so the timer cannot read false before the worker
			// has run.
			Processing = true;

			ThreadPool.QueueUserWorkItem(new WaitCallback(AutoDetectMSI), this);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			//   Start up background timer for ticks that tell when MSI detection is complete
			//
			this.backgroundTimer.Start();

			// Hide the animation panel initially.
			this.animationPanel.Hide();

			this.Cursor = Cursors.WaitCursor;

			this.waitLabel.Text = Business.L10n.GetString("Label.MSIAutoDetectWait");
			this.Text = Business.L10n.GetString("Label.MSIAutoDetectWait");

			animatedImage = new Bitmap(Application.StartupPath + "\\resources\\SoftwareDistribution\\msiwait.gif");			
		}

		public void AnimateImage()
		{
			// ImageAnimator.Animate is called on the first paint only, so the frame handler is
			// registered once.
			if(!animating) 
			{
				// Begin the animation only once.
				ImageAnimator.Animate(animatedImage,new EventHandler(this.OnFrameChanged));
				animating = true;
			}
		}

		private void OnFrameChanged(object o, EventArgs e) 
		{
			// Force a call to the Paint event handler.
			this.Invalidate();
		}

		/// <summary>
		/// Each repaint advances the frame and draws it at the hidden panel's position, which
		/// serves only as a location marker.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) 
		{
			AnimateImage();
			// Get the next frame ready for rendering.
			ImageAnimator.UpdateFrames();

			// Draw the next frame in the animation.
			e.Graphics.DrawImage(animatedImage,animationPanel.Location);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(animatedImage != null)
				{
					if(animating)
					{
						ImageAnimator.StopAnimate(animatedImage,new EventHandler(this.OnFrameChanged));
					}
					animatedImage.Dispose();
					animatedImage = null;
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MSIAutoDetectWaitForm));
			this.backgroundTimer = new System.Windows.Forms.Timer(this.components);
			this.waitLabel = new System.Windows.Forms.Label();
			this.animationPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// backgroundTimer
			// 
			this.backgroundTimer.Tick += new System.EventHandler(this.backgroundTimer_Tick);
			// 
			// waitLabel
			// 
			this.waitLabel.AccessibleDescription = resources.GetString("waitLabel.AccessibleDescription");
			this.waitLabel.AccessibleName = resources.GetString("waitLabel.AccessibleName");
			this.waitLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("waitLabel.Anchor")));
			this.waitLabel.AutoSize = ((bool)(resources.GetObject("waitLabel.AutoSize")));
			this.waitLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("waitLabel.Dock")));
			this.waitLabel.Enabled = ((bool)(resources.GetObject("waitLabel.Enabled")));
			this.waitLabel.Font = ((System.Drawing.Font)(resources.GetObject("waitLabel.Font")));
			this.waitLabel.Image = ((System.Drawing.Image)(resources.GetObject("waitLabel.Image")));
			this.waitLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("waitLabel.ImageAlign")));
			this.waitLabel.ImageIndex = ((int)(resources.GetObject("waitLabel.ImageIndex")));
			this.waitLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("waitLabel.ImeMode")));
			this.waitLabel.Location = ((System.Drawing.Point)(resources.GetObject("waitLabel.Location")));
			this.waitLabel.Name = "waitLabel";
			this.waitLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("waitLabel.RightToLeft")));
			this.waitLabel.Size = ((System.Drawing.Size)(resources.GetObject("waitLabel.Size")));
			this.waitLabel.TabIndex = ((int)(resources.GetObject("waitLabel.TabIndex")));
			this.waitLabel.Text = resources.GetString("waitLabel.Text");
			this.waitLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("waitLabel.TextAlign")));
			this.waitLabel.Visible = ((bool)(resources.GetObject("waitLabel.Visible")));
			// 
			// animationPanel
			// 
			this.animationPanel.AccessibleDescription = resources.GetString("animationPanel.AccessibleDescription");
			this.animationPanel.AccessibleName = resources.GetString("animationPanel.AccessibleName");
			this.animationPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("animationPanel.Anchor")));
			this.animationPanel.AutoScroll = ((bool)(resources.GetObject("animationPanel.AutoScroll")));
			this.animationPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("animationPanel.AutoScrollMargin")));
			this.animationPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("animationPanel.AutoScrollMinSize")));
			this.animationPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("animationPanel.BackgroundImage")));
			this.animationPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("animationPanel.Dock")));
			this.animationPanel.Enabled = ((bool)(resources.GetObject("animationPanel.Enabled")));
			this.animationPanel.Font = ((System.Drawing.Font)(resources.GetObject("animationPanel.Font")));
			this.animationPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("animationPanel.ImeMode")));
			this.animationPanel.Location = ((System.Drawing.Point)(resources.GetObject("animationPanel.Location")));
			this.animationPanel.Name = "animationPanel";
			this.animationPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("animationPanel.RightToLeft")));
			this.animationPanel.Size = ((System.Drawing.Size)(resources.GetObject("animationPanel.Size")));
			this.animationPanel.TabIndex = ((int)(resources.GetObject("animationPanel.TabIndex")));
			this.animationPanel.Text = resources.GetString("animationPanel.Text");
			this.animationPanel.Visible = ((bool)(resources.GetObject("animationPanel.Visible")));
			// 
			// MSIAutoDetectWaitForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.ControlBox = false;
			this.Controls.Add(this.animationPanel);
			this.Controls.Add(this.waitLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "MSIAutoDetectWaitForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Runs on the UI thread; the form stays open for as long as the worker has not cleared
		/// Processing.
		/// </summary>
		private void backgroundTimer_Tick(object sender, System.EventArgs e)
		{
			if (!this.Processing)
			{
				backgroundTimer.Stop();
				if(animating)
				{
					ImageAnimator.StopAnimate(animatedImage,new EventHandler(this.OnFrameChanged));
				}
				this.DialogResult = _result;
				Close();
			}
		}

		/// <summary>
		/// stateInfo is the form that the constructor passed to the thread pool.
		/// </summary>
		private static void AutoDetectMSI (Object stateInfo)
		{
			MSIAutoDetectWaitForm f = (stateInfo as MSIAutoDetectWaitForm);
			f.DialogResult = DialogResult.None;
			try
			{
				Business.ParseMsi parseMsi = new Business.ParseMsi();
				parseMsi.ParseMsiInit(f.MSIFile);
				// Any state other than the two end states keeps the loop going, checked every 100
				// ms.
				while(
					(parseMsi.ParseMsiGetStatus() != Business.ParseMsi.ParseMsiState.ParseMsiFailed) &&
					(parseMsi.ParseMsiGetStatus() != Business.ParseMsi.ParseMsiState.ParseMsiSuccess))
				{
					Thread.Sleep(100);
				}
				
				if(parseMsi.ParseMsiGetStatus() == Business.ParseMsi.ParseMsiState.ParseMsiSuccess)
				{
					f.MSIFiles = (parseMsi.ParseMsiGetResults());
					f._result = DialogResult.OK;
				}
				else
				{
					Trace.WriteLine("Business.ParseMsi returned FAILED");
					f._result = System.Windows.Forms.DialogResult.Abort;
				}

			} catch (System.Exception productDetectionException)
			{
				Trace.WriteLine("Exception in AutoDetectMSI" + productDetectionException.Message);
				f._result = System.Windows.Forms.DialogResult.Abort;
			}
			// Reached on success, failure and exception alike, so the timer always closes the
			// dialog.
			f.Processing = false;
		}
	}
}
