/*
 * Shows a source path's properties as a modal property sheet. Go builds the form, puts it in
 * read-only mode when FileReplForm.HasRight is false, and returns the manager's source path only
 * when the dialog ends with OK, otherwise null. The constructor gives the source path to a
 * SourcePathPanelManager, installs it as the sheet's panel manager, and then loads the general,
 * targets, mirroring and agent panels named in PanelXML. The panels reach the shared source path
 * through that manager. The frequency helpers map dropdown indexes 0 to 5 to fixed second values
 * and back.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.FileReplUI
{
    /// <summary>
    /// Summary description for SourcePathForm.
    /// </summary>
    public class SourcePathForm2 : CyviVia.ManagementSuite.ldPropertySheet.ldPropertySheetDialog
    {
        /// <summary>
        /// Created in SetPropertySheet and shared with every panel as the holder of the source path
        /// being edited.
        /// </summary>
        private SourcePathPanelManager _panelManager;

        public FileReplSourcePath SourcePath
        {
            get { return _panelManager.SourcePath; }
        }

        public static FileReplSourcePath Go( FileReplSourcePath sourcePath )
        {
            using (SourcePathForm2 form = new SourcePathForm2( sourcePath ))
            {
                // Read-only mode is applied before ShowDialog, so the form is already locked when it
                // first appears.
                if (!FileReplForm.HasRight)
                    WinConsole.Tools.CoreSync.MakeReadOnly.ApplyReadOnlyMode(form, null, true);

                form.ShowDialog( Global.MainForm );
                // Any result other than OK, such as Cancel or closing the window, returns null, so
                // callers can treat null as no change.
                if (form.DialogResult != DialogResult.OK)
					return null;

				return form.SourcePath;		
            }
        }

        internal SourcePathForm2( FileReplSourcePath sourcePath )
		{
			InitializeComponent();
			// The designer controls must exist before the panel manager is installed and the
			// panels are loaded, so InitializeComponent runs first.
			SetPropertySheet( sourcePath );
            HideHeaderPanels();
		}

        /// <summary>
        /// Each Collection entry names a panel class together with the assembly name and file it is
        /// loaded from.
        /// </summary>
        private string PanelXML
        {
            get
            {
                string xml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<ldPropertySheet xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <Collection class=""CyviVia.ManagementSuite.FileReplUI.SourcePathGeneralPanel"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
  <Collection class=""CyviVia.ManagementSuite.FileReplUI.SourcePathTargetsPanel"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
  <Collection class=""CyviVia.ManagementSuite.FileReplUI.SourcePathMirroringPanel"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
  <Collection class=""CyviVia.ManagementSuite.FileReplUI.SourcePathAgentPanel"" assemblyName=""FileReplUI"" assemblyPath=""FileReplUI.dll""></Collection>
</ldPropertySheet>
";
                return xml;
            }
        }

        private void SetPropertySheet(FileReplSourcePath sourcePath)
        {
            try
            {
                // The manager gets the form both through its constructor and through Dialog, and
                // is also assigned to the base sheet's panelManager so the sheet sends panel calls
                // to it.
                _panelManager = new SourcePathPanelManager(sourcePath, this);
                this._panelManager.Dialog = this;
                this.panelManager = this._panelManager;

                ResizeForm( 105, 6 );
                // The edit caption replaces the designer title only when the manager holds a
                // source path.
                if (_panelManager.SourcePath != null)
                {
                    // Editing an existing source path.
                    DialogTitle = string.Format(CyviVia.ManagementSuite.FileReplBiz.Strings.Caption_EditSourcePath);
                }                

                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("about to load xml for the SourcePathForm2 property sheet");
                LoadXML(this.PanelXML);
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("loaded xml for the SourcePathForm2 property sheet");
            }
            catch (Exception ex)
            {
                // A failure is only logged; the constructor still finishes and the form can still
                // be shown.
                RollingLog.Log("Exception loading Ldpropertysheet " + ex.Message);
            }
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcePathForm2));
			this.SuspendLayout();
			// 
			// ldPropertySheetCtrl
			// 
			resources.ApplyResources(this.ldPropertySheetCtrl, "ldPropertySheetCtrl");
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			// 
			// titlePanel
			// 
			resources.ApplyResources(this.titlePanel, "titlePanel");
			// 
			// helpButton
			// 
			resources.ApplyResources(this.helpButton, "helpButton");
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			// 
			// SourcePathForm2
			// 
			resources.ApplyResources(this, "$this");
			this.DialogTitle = "Source UNC path properties";
			this.Name = "SourcePathForm2";
			this.ShowIcon = false;
			this.ResumeLayout(false);

		}

        /// <summary>
        /// Only the OK button is disabled, so the fields can still change but nothing can be
        /// confirmed.
        /// </summary>
        public void MakeReadOnly()
        {
            // Read-only mode only needs the save button disabled.
            this.OkButtonEnable = false;
        }
        #region Converting Frequency to Seconds

        /// <summary>
        /// converts the method passed in the dropdown list index to seconds
        /// </summary>
        /// <param name="index">index of the settings in the drop down box</param>
        /// <returns></returns>
        internal static int ConvertFrequencyIndexToSeconds(int index)
        {
            // Index 2 gives 7200 seconds; any index outside 0 to 5, including a negative one,
            // falls back to 3600.
            switch (index)
            {
                case 0: return 1800; //30 minutes
                case 1: return 3600; //1 hour (this is our default setting)
                case 2: return 7200; //2 Hours
                case 3: return 14400; //4 hours
                case 4: return 21600; //6 hours
                case 5: return 28800; //8 hours
                default: return 3600; //default is one hour
            }
        }

        /// <summary>
        /// Converts the seconds to the index in the drop down list
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        internal static int ConvertFrequencySecondsToIndex(int seconds)
        {
            // The inverse of the index table: 14400 gives 3, and any value not in the table gives
            // 1, which maps back to 3600 seconds. An unknown stored interval therefore becomes one
            // hour if it is saved again.
            switch (seconds)
            {
                case 1800: return 0; //30 minutes
                case 3600: return 1; //1 hour (this is our default setting)
                case 7200: return 2; //2 Hours
                case 14400: return 3; //4 hours
                case 21600: return 4; //6 hours
                case 28800: return 5; //8 hours
                default: return 1;//default is one hour
            }
        }

        #endregion

    }
}
