/*
 * Lays out the mirroring panel: a heading label, a check box that turns mirroring on, and a
 * description label, with text and placement taken from the resources.
 */
namespace CyviVia.ManagementSuite.FileReplUI
{
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using CyviVia.ManagementSuite.WinConsole;
    using CyviVia.ManagementSuite.Data;
    using CyviVia.ManagementSuite.PanelObjectInterface;
    using CyviVia.ManagementSuite.WinConsole.Help;

    /// <summary>
    /// Summary description for SourcePathMirroringPanel.
    /// </summary>
    partial class SourcePathMirroringPanel
    {
        /// <summary>
        /// The container is disposed only on an explicit dispose and only when it exists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcePathMirroringPanel));
            this.labelMirrorIng = new System.Windows.Forms.Label();
            this.checkBoxMirroring = new System.Windows.Forms.CheckBox();
            this.labelMirroringDescription = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelMirrorIng
            // 
            resources.ApplyResources(this.labelMirrorIng, "labelMirrorIng");
            this.labelMirrorIng.Name = "labelMirrorIng";
            // 
            // checkBoxMirroring
            // 
            resources.ApplyResources(this.checkBoxMirroring, "checkBoxMirroring");
            this.checkBoxMirroring.Name = "checkBoxMirroring";
            this.checkBoxMirroring.UseVisualStyleBackColor = true;
            // 
            // labelMirroringDescription
            // 
            resources.ApplyResources(this.labelMirroringDescription, "labelMirroringDescription");
            this.labelMirroringDescription.Name = "labelMirroringDescription";
            // 
            // SourcePathMirroringPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelMirroringDescription);
            this.Controls.Add(this.checkBoxMirroring);
            this.Controls.Add(this.labelMirrorIng);
            this.Name = "SourcePathMirroringPanel";
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelMirrorIng;
        /// <summary>
        /// Its Checked state is the panel's whole value, read and written through
        /// MirroringIsEnabled.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxMirroring;
        private System.Windows.Forms.Label labelMirroringDescription;
    }
}
