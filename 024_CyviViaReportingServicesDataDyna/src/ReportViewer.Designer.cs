using DataDynamics.Reports.Windows.Forms;
using DataDynamics.Reports.Design;
using DataDynamics.Reports.Configuration;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
	partial class ReportViewer
	{
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param> 
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            DataDynamics.Reports.Configuration.DefaultConfigurationProvider defaultConfigurationProvider1 = new DataDynamics.Reports.Configuration.DefaultConfigurationProvider();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportViewer));
            this.reportPreview = new DataDynamics.Reports.Windows.Forms.ReportPreview();
			this.SuspendLayout();
			// 
			// reportPreview
			// 
            this.reportPreview.BackColor = System.Drawing.Color.WhiteSmoke;
            this.reportPreview.ConfigurationProvider = defaultConfigurationProvider1;
            this.reportPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.reportPreview.EnableSidebars = (DataDynamics.Reports.Windows.Forms.SidebarKinds)(DataDynamics.Reports.Windows.Forms.SidebarKinds.All & ~DataDynamics.Reports.Windows.Forms.SidebarKinds.PreviewCodeSidebar);
            this.reportPreview.IsTaskPaneVisible = false;
            this.reportPreview.IsToolbarVisible = true;
            this.reportPreview.Location = new System.Drawing.Point(0, 0);
            this.reportPreview.Name = "reportPreview";
            this.reportPreview.PageBorder = DataDynamics.Reports.Windows.Forms.PageBorder.None;
            this.reportPreview.PreviewControlMode = DataDynamics.Reports.Windows.Forms.PreviewControlMode.Screen;
            this.reportPreview.Size = new System.Drawing.Size(1008, 730);
            this.reportPreview.TabIndex = 0;
            this.reportPreview.VisibleSidebar = DataDynamics.Reports.Windows.Forms.SidebarType.Thumbnail;
			// 
			// ReportViewer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1008, 730);
            this.Controls.Add(this.reportPreview);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ReportViewer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Report Viewer";
			this.ResumeLayout(false);

		}

        #endregion
	}
}
