namespace Mobile.WinUI.Dialogs
{
	partial class WipeForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WipeForm));
            this._lblExplanation = new System.Windows.Forms.Label();
            this._flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this._wipeDevicesBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._listView = new System.Windows.Forms.ListView();
            this._columnOwner = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._columnDeviceID = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._columnModel = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._columnOS = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._columnServerType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // _lblExplanation
            // 
            resources.ApplyResources(this._lblExplanation, "_lblExplanation");
            this._lblExplanation.Name = "_lblExplanation";
            // 
            // _flowLayoutPanel
            // 
            resources.ApplyResources(this._flowLayoutPanel, "_flowLayoutPanel");
            this._flowLayoutPanel.Name = "_flowLayoutPanel";
            // 
            // _wipeDevicesBtn
            // 
            this._wipeDevicesBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this._wipeDevicesBtn, "_wipeDevicesBtn");
            this._wipeDevicesBtn.Name = "_wipeDevicesBtn";
            this._wipeDevicesBtn.UseVisualStyleBackColor = true;
            // 
            // _cancelBtn
            // 
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this._cancelBtn, "_cancelBtn");
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _listView
            // 
            this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._columnOwner,
            this._columnDeviceID,
            this._columnModel,
            this._columnOS,
            this._columnServerType});
            resources.ApplyResources(this._listView, "_listView");
            this._listView.Name = "_listView";
            this._listView.UseCompatibleStateImageBehavior = false;
            this._listView.View = System.Windows.Forms.View.Details;
            this._listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._listView_ColumnClick);
            // 
            // _columnOwner
            // 
            resources.ApplyResources(this._columnOwner, "_columnOwner");
            // 
            // _columnDeviceID
            // 
            resources.ApplyResources(this._columnDeviceID, "_columnDeviceID");
            // 
            // _columnModel
            // 
            resources.ApplyResources(this._columnModel, "_columnModel");
            // 
            // _columnOS
            // 
            resources.ApplyResources(this._columnOS, "_columnOS");
            // 
            // _columnServerType
            // 
            resources.ApplyResources(this._columnServerType, "_columnServerType");
            // 
            // _imageList
            // 
            this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this._imageList, "_imageList");
            this._imageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // WipeForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelBtn;
            this.Controls.Add(this._listView);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._wipeDevicesBtn);
            this.Controls.Add(this._flowLayoutPanel);
            this.Controls.Add(this._lblExplanation);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WipeForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label _lblExplanation;
		private System.Windows.Forms.FlowLayoutPanel _flowLayoutPanel;
        private System.Windows.Forms.Button _wipeDevicesBtn;
		private System.Windows.Forms.Button _cancelBtn;
        private System.Windows.Forms.ListView _listView;
        private System.Windows.Forms.ColumnHeader _columnOwner;
        private System.Windows.Forms.ColumnHeader _columnDeviceID;
        private System.Windows.Forms.ColumnHeader _columnOS;
        private System.Windows.Forms.ColumnHeader _columnModel;
        private System.Windows.Forms.ColumnHeader _columnServerType;
        private System.Windows.Forms.ImageList _imageList;
	}
}
