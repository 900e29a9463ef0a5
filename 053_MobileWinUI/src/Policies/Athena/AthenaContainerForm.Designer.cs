namespace Mobile.WinUI.Policies.Athena
{
    partial class AthenaContainerForm
    {

        /// <summary>
        /// Dispose of the resources (other than memory) used by the class
        /// These resource belong to the browser controls
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The WIndows divice browser control
        /// </summary>
        private System.Windows.Forms.WebBrowser AthenaBrowser;

        private System.Windows.Forms.Button cancelBtn;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.AthenaBrowser = new System.Windows.Forms.WebBrowser();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AthenaBrowser
            // 
            this.AthenaBrowser.Dock = System.Windows.Forms.DockStyle.Top;
            this.AthenaBrowser.Location = new System.Drawing.Point(0, 0);
            this.AthenaBrowser.Name = "AthenaBrowser";
            this.AthenaBrowser.Size = new System.Drawing.Size(912, 538);
            this.AthenaBrowser.TabIndex = 0;
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelBtn.Location = new System.Drawing.Point(812, 545);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(80, 24);
            this.cancelBtn.TabIndex = 1;
            this.cancelBtn.Text = "Close";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.closeBtn_Click);
            // 
            // AthenaContainerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(912, 573);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.AthenaBrowser);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AthenaContainerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "General device payload settings";
            this.ResumeLayout(false);

        }

        #endregion

        public void CallMeInForm(string something)
        {
            System.Windows.Forms.MessageBox.Show("Silverlight said: " + something);
        }


    }
}
