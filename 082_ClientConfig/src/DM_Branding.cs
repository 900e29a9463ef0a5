/*
 * Lets an administrator edit the client's window title, message, icon and logo, moving these
 * values between the form's controls and the panel manager's shared desktop-manager data object:
 * OnLoad fills the controls from it, and OnOk writes them back. Browsing for an icon or logo
 * checks the image's pixel size, extension and byte size, then names it as its base name plus
 * ICON_POSTFIX plus the SHA-1 hex of its contents. The file is copied to the local setup ldlogon
 * folder and to the ldlogon share on the server named by GetCoreName. The Selected...FileName
 * setters store the lowercased hashed name and show a short display name in the read-only path
 * boxes. Preview writes an XML config to that share and restarts the client executable with it,
 * and WndProc keeps bringing the preview window forward.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.Diagnostics;
using PanelManager;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;

namespace ClientConfig
{
    public partial class DM_Branding : ClientConfigPanelObject
    {
        #region Constant Define

        /// <summary>
        /// Pixel limit, compared against the bitmap that Icon.ToBitmap produces from the chosen
        /// .ico in buttonBrowse_Click; a 256 × 256 icon passes, and a 257-pixel-wide one fails with
        /// the IconSize message.
        /// </summary>
        private const int ICON_MAX_HEIGHT = 256;
        private const int ICON_MAX_WIDTH = 256;
        private const int ICON_MAX_COLOR = 32;
        /// <summary>
        /// Separator placed between the original base name and the content hash in stored file
        /// names; both Selected...FileName setters search for it to rebuild the short display name,
        /// so changing it affects how names already held in the data object are displayed.
        /// </summary>
        private const string ICON_POSTFIX = "_dm_image_";

        /// <summary>
        /// Pixel limits checked in buttonBrowseLogo_Click: a 200 × 42 bitmap passes, while 201 × 42
        /// or 200 × 43 is rejected with the LogoSize message.
        /// </summary>
        private const int LOGO_MAX_HEIGHT = 42;      
        private const int LOGO_MAX_WIDTH = 200;
        private const int LOGO_MAX_COLOR = 32;

        #endregion Constant Define

        #region Public Method

        /// <summary>
        /// Builds the controls, then sets the settings tag, the panel-visibility flag and the
        /// component type that OnOk copies into the data object. resource1 is created here because
        /// the Selected...FileName setters and the browse handlers read localized strings from it,
        /// so they must not run before the constructor finishes.
        /// </summary>
        public DM_Branding()
        {
            InitializeComponent();
            tagName = "DM_Apps";
            //if the current machine is LICENSE_INVENTORY_ONLY, Not to show this panel
            UsePanel = !IsLicenseInventoryOnly();
               
            resource1 = new System.Resources.ResourceManager("ClientConfig.Resource1",
                System.Reflection.Assembly.GetExecutingAssembly());
            component = ComponentType.DESKTOPMANAGER;

          }

        public override string TreeNodeName
        {
            get
            {
                // Creates its own ResourceManager instead of using the resource1 field, so the
                // node name does not depend on that field having been assigned.
                System.Resources.ResourceManager resource1 = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
                return resource1.GetString("DM_Branding.Name");
            }
        }

        /// <summary>
        /// Copies the trimmed title and message, plus the stored hashed icon and logo names, into
        /// the shared data object held by the panel manager. The image names are whatever the last
        /// browse or default click left; an empty name means the default image. The method returns
        /// false only if an assignment throws.
        /// </summary>
        public override bool OnOk()
        {
            bool result = true;

            Cursor.Current = Cursors.WaitCursor;

            DesktopManagerDataObject DMDO = ((ClientCfgPanelManager)PanelManager).desktopManagerDataObject;

            try
            {

                DMDO.Component = this.component;
                DMDO.Pm = (ClientCfgPanelManager)PanelManager;

                // Trimmed the same way as the AppTitle property, so the saved title matches what
                // Preview writes to its XML.
                DMDO.AppTitle = textBoxAppTitle.Text.Trim();

                DMDO.CustomMessage = textBoxMessage.Text.Trim();

                // Stores the hashed lowercase name, not the display text in textBoxIconPath; an
                // empty string means the default icon.
                DMDO.CustomIconFile = this.SelectedIconFileName;

                DMDO.CustomLogoFile = this.SelectedLogoFileName;

                return true;
            }
            catch (Exception exp)
            {
                result = false;
            }

            Cursor.Current = Cursors.Default;

            return result;
        }

        /// <summary>
        /// Returns false when no panel manager is attached or reading the data object throws;
        /// otherwise it loads the four values into the controls.
        /// </summary>
        public override bool OnLoad()
        {
            if (PanelManager == null)
                return false;

            try
            {
                DesktopManagerDataObject DMDO = ((ClientCfgPanelManager)PanelManager).desktopManagerDataObject;

                textBoxAppTitle.Text = DMDO.AppTitle;
                textBoxMessage.Text = DMDO.CustomMessage;

                // Assigning through the property rather than the field makes the setter lowercase
                // the name and put its display form into the path text box.
                this.SelectedIconFileName = (DMDO.CustomIconFile);
                this.SelectedLogoFileName = (DMDO.CustomLogoFile);
                
            }
            catch (Exception exp)
            {
                return false;
            }

            return true;
        }

        #endregion Public Method

        #region Private Field

        /// <summary>
        /// Hashed, lowercased file names as stored in the data object, for example "corp_dm_image_"
        /// followed by 40 hex digits and ".bmp"; an empty string means no custom image.
        /// </summary>
        private string _selectedLogoFileName = string.Empty;

        private string _selectedIconFileName = string.Empty;
        private string tempIconFilePath = string.Empty;

        /// <summary>
        /// 2097152 is 2 × 1024 × 1024 bytes and is compared with the length of the chosen icon
        /// file's stream.
        /// </summary>
        private static readonly int MAX_ICON_FILE_SIZE = 2097152;//the max file size is 2M
        /// <summary>
        /// 268800 is 262.5 × 1024 bytes; a logo file longer than this is rejected with the LogoSize
        /// message.
        /// </summary>
        private static readonly int MAX_LOGO_FILE_SIZE = 268800;//the max file size is 262.5K

        #endregion Private Field

        #region Public Property

        /// <summary>
        /// Trimmed title text that GenerateClientConfigFile puts into the preview XML.
        /// </summary>
        public string AppTitle
        {
            get
            {
                return textBoxAppTitle.Text.Trim();
            }
        }
        public string CorpMessage
        {
            get
            {
                return textBoxMessage.Text.Trim();
            }
        }
        /// <summary>
        /// The getter returns the stored hashed name; the setter lowercases and stores the value,
        /// then derives the text shown in textBoxLogoPath.
        /// </summary>
        public string SelectedLogoFileName
        {
            get
            {
                return this._selectedLogoFileName;
            }

            set
            {
                this._selectedLogoFileName = value.ToLower();
                String displayLogoPath=value;
                try
                {
                    // Shows the part before the postfix plus ".bmp", so
                    // "corp_dm_image_ab12…cd.bmp" displays as "corp.bmp"; an empty name shows the
                    // localized NoneLogo text instead.
                    if (this._selectedLogoFileName.Length > 0)
                    {
                        // If the name lacks the postfix, IndexOf returns -1 and Substring throws,
                        // so the catch below displays the raw value.
                        int index = this._selectedLogoFileName.IndexOf(ICON_POSTFIX.ToLower());
                        displayLogoPath = this._selectedLogoFileName.Substring(0, index) + ".bmp";
                    }
                    else
                    {
                       displayLogoPath = resource1.GetString("DM_Branding.NoneLogo");
                    }
                }
                catch(Exception exp)
                {
                    // Falls back to the value exactly as passed in, not the lowercased copy.
                    displayLogoPath = value;
                    Console.WriteLine(exp.Message);
                }

                this.textBoxLogoPath.Text = displayLogoPath;
                
            }
        }
        /// <summary>
        /// Follows the same scheme as SelectedLogoFileName, using ".ico" and the DefaultIcon text
        /// when empty; the postfix is searched as written, which matches because both it and the
        /// stored name are lowercase.
        /// </summary>
        public string SelectedIconFileName
        {
            get
            {
                return this._selectedIconFileName;
            }
            set
            {
                this._selectedIconFileName = value.ToLower();
                string displayIconPath = string.Empty;

                try
                {
                    int count = this._selectedIconFileName.Length;
                    if (count > 0)
                    {
                        int iIndex = this._selectedIconFileName.IndexOf(ICON_POSTFIX);
                        displayIconPath = this._selectedIconFileName.Substring(0,iIndex)+".ico";
                    }
                    else
                    {
                        displayIconPath = resource1.GetString("DM_Branding.DefaultIcon");
                    }
                }
                catch(Exception exp)
                {
                    // Shows the raw passed-in value when the postfix is absent and Substring
                    // throws.
                    displayIconPath = value;
                    Console.WriteLine(exp.Message);
                }
                
                this.textBoxIconPath.Text = displayIconPath;
            }
        }
        #endregion Public Property

        #region WindowsFormDesigner generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DM_Branding));
            this.gBx_Branding = new System.Windows.Forms.GroupBox();
            this.labelPreviewDesc = new System.Windows.Forms.Label();
            this.groupBoxLogo = new System.Windows.Forms.GroupBox();
            this.labelLogo = new System.Windows.Forms.Label();
            this.labelLogoDesc = new System.Windows.Forms.Label();
            this.btnDefaultLogo = new System.Windows.Forms.Button();
            this.textBoxLogoPath = new System.Windows.Forms.TextBox();
            this.buttonBrowseLogo = new System.Windows.Forms.Button();
            this.groupBoxIcon = new System.Windows.Forms.GroupBox();
            this.labelIcon = new System.Windows.Forms.Label();
            this.textBoxIconPath = new System.Windows.Forms.TextBox();
            this.buttonBrowseIcon = new System.Windows.Forms.Button();
            this.labelIconDesc = new System.Windows.Forms.Label();
            this.btnIconDefault = new System.Windows.Forms.Button();
            this.buttonPreview = new System.Windows.Forms.Button();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxAppTitle = new System.Windows.Forms.TextBox();
            this.errorProviderIconSize = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderLogoSize = new System.Windows.Forms.ErrorProvider(this.components);
            this.errorProviderPreview = new System.Windows.Forms.ErrorProvider(this.components);
            this.gBx_Branding.SuspendLayout();
            this.groupBoxLogo.SuspendLayout();
            this.groupBoxIcon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderIconSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderLogoSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPreview)).BeginInit();
            this.SuspendLayout();
            // 
            // gBx_Branding
            // 
            this.gBx_Branding.Controls.Add(this.labelPreviewDesc);
            this.gBx_Branding.Controls.Add(this.groupBoxLogo);
            this.gBx_Branding.Controls.Add(this.groupBoxIcon);
            this.gBx_Branding.Controls.Add(this.buttonPreview);
            this.gBx_Branding.Controls.Add(this.textBoxMessage);
            this.gBx_Branding.Controls.Add(this.label3);
            this.gBx_Branding.Controls.Add(this.label2);
            this.gBx_Branding.Controls.Add(this.label1);
            this.gBx_Branding.Controls.Add(this.textBoxAppTitle);
            resources.ApplyResources(this.gBx_Branding, "gBx_Branding");
            this.gBx_Branding.Name = "gBx_Branding";
            this.gBx_Branding.TabStop = false;
            // 
            // labelPreviewDesc
            // 
            resources.ApplyResources(this.labelPreviewDesc, "labelPreviewDesc");
            this.labelPreviewDesc.Name = "labelPreviewDesc";
            // 
            // groupBoxLogo
            // 
            this.groupBoxLogo.Controls.Add(this.labelLogo);
            this.groupBoxLogo.Controls.Add(this.labelLogoDesc);
            this.groupBoxLogo.Controls.Add(this.btnDefaultLogo);
            this.groupBoxLogo.Controls.Add(this.textBoxLogoPath);
            this.groupBoxLogo.Controls.Add(this.buttonBrowseLogo);
            resources.ApplyResources(this.groupBoxLogo, "groupBoxLogo");
            this.groupBoxLogo.Name = "groupBoxLogo";
            this.groupBoxLogo.TabStop = false;
            // 
            // labelLogo
            // 
            resources.ApplyResources(this.labelLogo, "labelLogo");
            this.labelLogo.Name = "labelLogo";
            // 
            // labelLogoDesc
            // 
            resources.ApplyResources(this.labelLogoDesc, "labelLogoDesc");
            this.labelLogoDesc.Name = "labelLogoDesc";
            // 
            // btnDefaultLogo
            // 
            resources.ApplyResources(this.btnDefaultLogo, "btnDefaultLogo");
            this.btnDefaultLogo.Name = "btnDefaultLogo";
            this.btnDefaultLogo.UseVisualStyleBackColor = true;
            this.btnDefaultLogo.Click += new System.EventHandler(this.btnDefaultLogo_Click);
            // 
            // textBoxLogoPath
            // 
            this.textBoxLogoPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxLogoPath, "textBoxLogoPath");
            this.textBoxLogoPath.Name = "textBoxLogoPath";
            this.textBoxLogoPath.ReadOnly = true;
            this.textBoxLogoPath.TabStop = false;
            // 
            // buttonBrowseLogo
            // 
            resources.ApplyResources(this.buttonBrowseLogo, "buttonBrowseLogo");
            this.buttonBrowseLogo.Name = "buttonBrowseLogo";
            this.buttonBrowseLogo.UseVisualStyleBackColor = true;
            this.buttonBrowseLogo.Click += new System.EventHandler(this.buttonBrowseLogo_Click);
            // 
            // groupBoxIcon
            // 
            this.groupBoxIcon.Controls.Add(this.labelIcon);
            this.groupBoxIcon.Controls.Add(this.textBoxIconPath);
            this.groupBoxIcon.Controls.Add(this.buttonBrowseIcon);
            this.groupBoxIcon.Controls.Add(this.labelIconDesc);
            this.groupBoxIcon.Controls.Add(this.btnIconDefault);
            resources.ApplyResources(this.groupBoxIcon, "groupBoxIcon");
            this.groupBoxIcon.Name = "groupBoxIcon";
            this.groupBoxIcon.TabStop = false;
            // 
            // labelIcon
            // 
            resources.ApplyResources(this.labelIcon, "labelIcon");
            this.labelIcon.Name = "labelIcon";
            // 
            // textBoxIconPath
            // 
            this.textBoxIconPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxIconPath, "textBoxIconPath");
            this.textBoxIconPath.Name = "textBoxIconPath";
            this.textBoxIconPath.ReadOnly = true;
            this.textBoxIconPath.TabStop = false;
            // 
            // buttonBrowseIcon
            // 
            resources.ApplyResources(this.buttonBrowseIcon, "buttonBrowseIcon");
            this.buttonBrowseIcon.Name = "buttonBrowseIcon";
            this.buttonBrowseIcon.UseVisualStyleBackColor = true;
            this.buttonBrowseIcon.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelIconDesc
            // 
            resources.ApplyResources(this.labelIconDesc, "labelIconDesc");
            this.labelIconDesc.Name = "labelIconDesc";
            // 
            // btnIconDefault
            // 
            resources.ApplyResources(this.btnIconDefault, "btnIconDefault");
            this.btnIconDefault.Name = "btnIconDefault";
            this.btnIconDefault.UseVisualStyleBackColor = true;
            this.btnIconDefault.Click += new System.EventHandler(this.btnIconDefault_Click);
            // 
            // buttonPreview
            // 
            resources.ApplyResources(this.buttonPreview, "buttonPreview");
            this.buttonPreview.Name = "buttonPreview";
            this.buttonPreview.UseVisualStyleBackColor = true;
            this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Click);
            // 
            // textBoxMessage
            // 
            resources.ApplyResources(this.textBoxMessage, "textBoxMessage");
            this.textBoxMessage.Name = "textBoxMessage";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxAppTitle
            // 
            resources.ApplyResources(this.textBoxAppTitle, "textBoxAppTitle");
            this.textBoxAppTitle.Name = "textBoxAppTitle";
            // 
            // errorProviderIconSize
            // 
            this.errorProviderIconSize.ContainerControl = this;
            // 
            // errorProviderLogoSize
            // 
            this.errorProviderLogoSize.ContainerControl = this;
            // 
            // errorProviderPreview
            // 
            this.errorProviderPreview.ContainerControl = this;
            // 
            // DM_Branding
            // 
            this.Controls.Add(this.gBx_Branding);
            this.Name = "DM_Branding";
            resources.ApplyResources(this, "$this");
            this.gBx_Branding.ResumeLayout(false);
            this.gBx_Branding.PerformLayout();
            this.groupBoxLogo.ResumeLayout(false);
            this.groupBoxLogo.PerformLayout();
            this.groupBoxIcon.ResumeLayout(false);
            this.groupBoxIcon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderIconSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderLogoSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProviderPreview)).EndInit();
            this.ResumeLayout(false);

        }
        #region Hidden variables
        private System.Windows.Forms.Button buttonBrowseLogo;
        private System.Windows.Forms.Button buttonBrowseIcon;
        private System.Windows.Forms.TextBox textBoxAppTitle;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxMessage;
        private System.Windows.Forms.Button buttonPreview;
        private System.Windows.Forms.GroupBox gBx_Branding;
        private System.Windows.Forms.ErrorProvider errorProviderIconSize;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ErrorProvider errorProviderLogoSize;

        /// <summary>
        /// Source of the localized error messages and display defaults; it stays null until the
        /// constructor assigns it after InitializeComponent.
        /// </summary>
        private System.Resources.ResourceManager resource1;
        private System.Windows.Forms.TextBox textBoxIconPath;
        private System.Windows.Forms.TextBox textBoxLogoPath;
        private System.Windows.Forms.ErrorProvider errorProviderPreview;
        private System.Windows.Forms.Button btnIconDefault;
        private System.Windows.Forms.Button btnDefaultLogo;
        private System.Windows.Forms.Label labelIconDesc;
        private System.Windows.Forms.GroupBox groupBoxIcon;
        private System.Windows.Forms.GroupBox groupBoxLogo;
        private System.Windows.Forms.Label labelLogo;
        private System.Windows.Forms.Label labelLogoDesc;
        private System.Windows.Forms.Label labelIcon;
        private System.Windows.Forms.Label labelPreviewDesc;

        #endregion Hidden variables
        #endregion
        #region External Operation
        /// <summary>
        /// Serves only as an extra check on a chosen icon: loading it from file must return a
        /// positive handle, or the browse handler treats the file as invalid.
        /// </summary>
        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        static extern IntPtr LoadImage(System.IntPtr hinst, string lpszName, ImageType uType,
         int cxDesired, int cyDesired, LoadImageFlags fuLoad);

        /// <summary>
        /// ExtractIconEx fills the large and small handle arrays for up to nIcons icons, starting
        /// at nIconIndex, and returns the number extracted.
        /// </summary>
        [DllImport("Shell32", CharSet = CharSet.Auto)]
        static extern int ExtractIconEx([MarshalAs(UnmanagedType.LPTStr)]
	        string lpszFile, int nIconIndex, IntPtr[] phIconLarge, IntPtr[] phIconSmall, int nIcons);

        /// <summary>
        /// Frees native icon handles once they have been cloned into managed icons.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern int DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Values match the Win32 IMAGE_BITMAP, IMAGE_ICON, IMAGE_CURSOR and IMAGE_ENHMETAFILE
        /// constants passed as LoadImage's uType.
        /// </summary>
        internal enum ImageType
        {
            Bitmap = 0,
            Icon = 1,
            Cursor = 2,
            EnhMetafile = 3
        }
        /// <summary>
        /// Bit flags matching the Win32 LR_* constants for LoadImage's fuLoad; only LoadFromFile is
        /// used here, which makes lpszName a file path.
        /// </summary>
        [Flags]
        internal enum LoadImageFlags
        {
            DefaultColor = 0x0000,
            Monochrome = 0x0001,
            Color = 0x0002,
            CopyReturnOriginal = 0x0004,
            CopyDeleteOriginal = 0x0008,
            LoadFromFile = 0x0010,
            LoadTransparent = 0x0020,
            DefaultSize = 0x0040,
            VgaColor = 0x0080,
            LoadMap3DColors = 0x1000,
            CreateDibSection = 0x2000,
            CopyFromResource = 0x4000,
            Shared = 0x8000
        }
        /// <summary>
        /// Returns a managed copy of the first large or small icon in the file, or null when none
        /// is found or extraction throws. The requested size goes into hIconEx and the other slot
        /// gets hDummy, so the wanted icon is always read from hIconEx[0].
        /// </summary>
        public static System.Drawing.Icon ExtractIconFromExe(String file, Boolean large)
        {
            Int32 read = 0;
            IntPtr[] hDummy = new IntPtr[1] { IntPtr.Zero };
            IntPtr[] hIconEx = new IntPtr[1] { IntPtr.Zero };

            try
            {
                if (large)
                    read = ExtractIconEx(file, 0, hIconEx, hDummy, 1);
                else
                    read = ExtractIconEx(file, 0, hDummy, hIconEx, 1);

                if (read > 0 && hIconEx[0] != IntPtr.Zero)
                {
                    // Clone makes a copy that no longer depends on the native handle, which is
                    // needed because the finally block destroys every handle even on this return
                    // path.
                    Icon icon = (Icon)Icon.FromHandle(hIconEx[0]).Clone();
                    return icon;
                }
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp.Message);
            }
            finally
            {
                // Runs after success, failure and exceptions alike, so no extracted handle is left
                // alive.
                foreach (IntPtr ptr in hIconEx)
                    if (ptr != IntPtr.Zero)
                        DestroyIcon(ptr);

                foreach (IntPtr ptr in hDummy)
                    if (ptr != IntPtr.Zero)
                        DestroyIcon(ptr);
            }

            return null;
        }


        #endregion


        #region Event Deal with

        /// <summary>
        /// Clears the old error, then checks the chosen file in order: it must load as an Icon, its
        /// bitmap must fit 256 × 256, it must end in ".ico", and its stream length must be within 2
        /// MB. LoadImage must also accept it. On success the file is renamed by content hash and
        /// copied out; on any failure the error provider shows a message and the selection reverts
        /// to the default icon.
        /// </summary>
        private void buttonBrowse_Click(object sender, EventArgs e)
        {
                    OpenFileDialog dlg = new OpenFileDialog();
                    dlg.Filter = "(*.ico)|*.ico";
                    dlg.Multiselect = false;
                    dlg.InitialDirectory = this.textBoxIconPath.Text;
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        errorProviderIconSize.SetError(buttonBrowseIcon
                            , string.Empty);
                        // Any exception here, including the Icon constructor rejecting a non-icon
                        // file or the LoadImage check below, ends in the catch, which shows the
                        // invalid-icon message and clears the selection.
                        try
                        {
                            //check the file is vilid or not
                            Icon icon = new Icon(dlg.FileName);
                            Bitmap bitmap = icon.ToBitmap();

                            //if the picture is vilid, doing the following step
                            bool bValidIcon = true;
                            string strErrMsg = string.Empty;

                            // Only the first failing check sets the message: a 300 × 300 .ico is
                            // reported as IconSize without its extension or byte size being
                            // examined.
                            if (bitmap.Height > ICON_MAX_HEIGHT
                                || bitmap.Width > ICON_MAX_WIDTH)
                            {
                                strErrMsg = resource1.GetString("DesktopManager.IconSize");
                                bValidIcon = false;
                            }
                            else if (!dlg.FileName.EndsWith(".ico"))
                            {
                                strErrMsg = string.Format(resource1.GetString("DesktopManager.InvalidFileExtension"), "ico");
                                bValidIcon = false;
                            }
                            else if (dlg.OpenFile().Length > MAX_ICON_FILE_SIZE)
                            {
                                strErrMsg = resource1.GetString("DesktopManager.IconSize");
                                bValidIcon = false;
                            }
                            // Runs whether or not an earlier check failed; a non-positive handle
                            // throws, so the catch's invalid-icon message replaces any size or
                            // extension message.
                            if (LoadImage(Marshal.GetHINSTANCE(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0]),
                                dlg.FileName, ImageType.Icon, 0, 0, LoadImageFlags.LoadFromFile).ToInt32() <= 0)
                            {
                                throw new Exception();
                            }
                            if (bValidIcon)
                            {
                                // The new name is the base name, the postfix and the SHA-1 of the
                                // file bytes as 40 hex digits without dashes: "Corp.ico" whose
                                // hash begins 3F-A0 becomes "corp_dm_image_3fa0….ico" once the
                                // setter lowercases it. The same base name with the same content
                                // always gives the same name.
                                string sourceICONFile = dlg.FileName;
                                string iconName = Path.GetFileNameWithoutExtension(sourceICONFile);
                                Stream st = dlg.OpenFile();
                                byte[] contents = new byte[st.Length];
                                // Reads the whole file in one call; the cast of the length to int
                                // stays in range because files over 2 MB never reach this branch.
                                st.Read(contents, 0, (int) st.Length);
                                st.Close();
                                SHA1 sha = new SHA1CryptoServiceProvider();
                                sha.ComputeHash(contents);
                                contents = sha.Hash;
                                this.SelectedIconFileName = String.Format("{0}{1}{2}.ico", iconName, ICON_POSTFIX, BitConverter.ToString(sha.Hash).Replace("-", ""));
                                // Must follow the setter so the copy uses the final hashed name;
                                // the source is the user's original file.
                                HandlePictureFile(sourceICONFile, this.SelectedIconFileName);
                               
                            }
                            else
                            {
                                errorProviderIconSize.SetError(buttonBrowseIcon, strErrMsg);
                                this.SelectedIconFileName = String.Empty;
                            }
                        }
                        catch(Exception exp)
                        {
                            errorProviderIconSize.SetError(buttonBrowseIcon, resource1.GetString("DesktopManager.InvliadIcon"));
                            RollingLog.Log("Browse corporation logo exception occur: {0}", exp.Message);
                            this.SelectedIconFileName = String.Empty;
                        }
                    }
            
        }

        /// <summary>
        /// Clears the icon error and empties the selection, which shows the default-icon text and
        /// makes OnOk save an empty name.
        /// </summary>
        private void btnIconDefault_Click(object sender, EventArgs e)
        {
            errorProviderIconSize.SetError(buttonBrowseIcon, string.Empty);
            this.SelectedIconFileName = string.Empty;
        }

        /// <summary>
        /// Follows the icon handler's pipeline, except that each failed check sets strErrMsg and
        /// throws so one catch reports it. The checks run in order: the file must load as a Bitmap,
        /// fit 200 × 42, end in ".bmp" ignoring case, and have a stream length within
        /// MAX_LOGO_FILE_SIZE.
        /// </summary>
        private void buttonBrowseLogo_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "(*.bmp)|*.bmp";
            dlg.Multiselect = false;
            dlg.InitialDirectory = this.textBoxLogoPath.Text;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                errorProviderLogoSize.SetError(buttonBrowseLogo, String.Empty);
                
                string strErrMsg = string.Empty;

                try
                {
                    
                    Bitmap bitmap = null;

                    try
                    {
                        // A file that GDI+ cannot decode is reported with the invalid-extension
                        // message for bmp.
                        bitmap = new Bitmap(dlg.FileName);
                    }
                    catch
                    {
                        strErrMsg = String.Format(resource1.GetString("DesktopManager.InvalidFileExtension"), "bmp");
                        throw (new Exception());
                    }

                    //the image size must be at most 200 * 42
                    if (bitmap.Height > LOGO_MAX_HEIGHT
                        ||bitmap.Width > LOGO_MAX_WIDTH)
                    {
                        strErrMsg = resource1.GetString("DesktopManager.LogoSize");
                        throw (new Exception());
                    }
                    else if (!dlg.FileName.ToLower().EndsWith(".bmp"))
                    {
                        strErrMsg = String.Format(resource1.GetString("DesktopManager.InvalidFileExtension"), "bmp");
                        throw (new Exception());
                    }
                    else if (dlg.OpenFile().Length > MAX_LOGO_FILE_SIZE)
                    {
                        strErrMsg = resource1.GetString("DesktopManager.LogoSize");
                        throw (new Exception());
                    }

                    string sourceLOGOfile = dlg.FileName;
                    string logoName = Path.GetFileNameWithoutExtension(sourceLOGOfile);
                    Stream st = dlg.OpenFile();
                    byte[] contents = new byte[st.Length];
                    st.Read(contents, 0, (int) st.Length);
                    st.Close();
                    SHA1 sha = new SHA1CryptoServiceProvider();
                    sha.ComputeHash(contents);
                    contents = sha.Hash;
                    this.SelectedLogoFileName = String.Format("{0}{1}{2}.bmp", logoName, ICON_POSTFIX, BitConverter.ToString(sha.Hash).Replace("-",""));
                    HandlePictureFile(sourceLOGOfile, this.SelectedLogoFileName);
                }
                catch (Exception exp)
                {
                    // Exceptions not raised by the checks above, such as a failed read, leave
                    // strErrMsg empty and are reported as UnknownError.
                    if (String.IsNullOrEmpty(strErrMsg))
                    {
                        strErrMsg = resource1.GetString("DesktopManager.UnknownError");
                    }

                    errorProviderLogoSize.SetError(buttonBrowseLogo, strErrMsg);
                    
                    RollingLog.Log("Browse corporation logo exception occur: {0}", exp.Message);
                    // Any failure clears the logo selection rather than keeping the previous one.
                    this.SelectedLogoFileName = String.Empty;
                }
            }
        }

        private void btnDefaultLogo_Click(object sender, EventArgs e)
        {
            errorProviderLogoSize.SetError(buttonBrowseLogo, string.Empty);
            this.SelectedLogoFileName = String.Empty;
        }

        /// <summary>
        /// Copies the image under its hashed name to two places, overwriting any existing file: the
        /// ldlogon folder below the local setup path, and the ldlogon share on the server from
        /// GetCoreName. A failed local copy is ignored and a failed share copy is only logged, so
        /// the browse handler still treats the selection as made.
        /// </summary>
        private void HandlePictureFile(string sourceFile, string destFileName)
        {

            string ldLogonPath = Path.Combine(CyviVia.ManagementSuite.Data.DB.SetupPath + @"\ldlogon", destFileName);
            // For a server name "srv" this gives \\srv\ldlogon\ followed by the hashed name, which
            // is the same folder that GenerateClientConfigFile points the preview at.
            string uncCorePath = string.Format(@"\\{0}\ldlogon\{1}",
                ClientCfgPanelManager.GetCoreName(),
                destFileName);

            try
            {
                File.Copy(sourceFile, ldLogonPath, true);
            }
            catch 
            {   
            }

            try
            {
                File.Copy(sourceFile, uncCorePath, true);
            }
            catch (Exception exp)
            {
                RollingLog.Log("Handle picture file exception occur: {0}", exp.Message);
            }
        }
        /// <summary>
        /// Clears all three error markers and checks that the client executable exists in the local
        /// ldlogon folder. It then writes the preview config to the server share, closes or kills a
        /// running instance with the same process name, and starts a new one with "-preview -xml"
        /// and the config path. Exceptions are only written to the console, and leave no preview
        /// process for WndProc.
        /// </summary>
        private void buttonPreview_Click(object sender, EventArgs e)
        {
            try
            {
                errorProviderPreview.SetError(buttonPreview, String.Empty);
                errorProviderLogoSize.SetError(buttonBrowseLogo, String.Empty);
                errorProviderIconSize.SetError(buttonBrowseIcon, String.Empty);

                string path = Path.Combine(CyviVia.ManagementSuite.Data.DB.SetupPath, @"ldlogon\");
                string fileName = "DesktopManager";
                // path ends with a backslash, so the format gives the setup ldlogon folder
                // followed by fileName and ".exe"; if that file is missing, an error box is shown
                // and nothing starts.
                if (!File.Exists(String.Format("{0}{1}.exe", path, fileName)))
                {
                    string msgErr = resource1.GetString("DesktopManager.ExecutableError");
                    string caption = resource1.GetString("DesktopManager.Config_Caption");

                    MessageBox.Show(msgErr, caption,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return;
                }

                string strConfigFile = GenerateClientConfigFile();

                // Kept in the field so WndProc can find the preview window later; each preview
                // click replaces it.
                desktopManager = new System.Diagnostics.Process();
                desktopManager.StartInfo.FileName = fileName;
                desktopManager.StartInfo.Arguments = "-preview -xml " + strConfigFile;
                desktopManager.StartInfo.WorkingDirectory = path;

                // Only the first matching process is closed; CloseMainWindow returns false when
                // that process has no main window or the close message cannot be sent, and then it
                // is killed.
                System.Diagnostics.Process[] app = System.Diagnostics.Process.GetProcessesByName(fileName);
                if (app.Length > 0)
                {
                    if (!app[0].CloseMainWindow())
                    {
                        app[0].Kill();
                    }
                }
                
                
                desktopManager.Start();
            }
            catch (Exception exp)
            {
                desktopManager = null;
                Console.WriteLine(exp.Message);
            }
        }

        #region Window activation

        #region Constants
        //constant define
        public const UInt32 FLASHW_CAPTION = 0x00000001;
        /// <summary>
        /// Win32 non-client paint message; WndProc reacts only to this message.
        /// </summary>
        private const int WM_NCPAINT = 0x0085;
        #endregion Constants

        #region  Enums
        /// <summary>
        /// Cast to int for ShowWindow's nCmdShow; only ShowNormal is used, in WndProc.
        /// </summary>
        private enum WindowShowStyle : uint
        {
            /// <summary>Hides the window and activates another window.</summary>
            /// <remarks>See SW_HIDE</remarks>
            Hide = 0,
            /// <summary>Activates and displays a window. If the window is minimized 
            /// or maximized, the system restores it to its original size and 
            /// position. An application should specify this flag when displaying 
            /// the window for the first time.</summary>
            /// <remarks>See SW_SHOWNORMAL</remarks>
            ShowNormal = 1,
            /// <summary>Activates the window and displays it as a minimized window.</summary>
            /// <remarks>See SW_SHOWMINIMIZED</remarks>
            ShowMinimized = 2,
            /// <summary>Activates the window and displays it as a maximized window.</summary>
            /// <remarks>See SW_SHOWMAXIMIZED</remarks>
            ShowMaximized = 3,
            /// <summary>Maximizes the specified window.</summary>
            /// <remarks>See SW_MAXIMIZE</remarks>
            Maximize = 3,
            /// <summary>Displays a window in its most recent size and position. 
            /// This value is similar to "ShowNormal", except the window is not 
            /// activated.</summary>
            /// <remarks>See SW_SHOWNOACTIVATE</remarks>
            ShowNormalNoActivate = 4,
            /// <summary>Activates the window and displays it in its current size 
            /// and position.</summary>
            /// <remarks>See SW_SHOW</remarks>
            Show = 5,
            /// <summary>Minimizes the specified window and activates the next 
            /// top-level window in the Z order.</summary>
            /// <remarks>See SW_MINIMIZE</remarks>
            Minimize = 6,
            /// <summary>Displays the window as a minimized window. This value is 
            /// similar to "ShowMinimized", except the window is not activated.</summary>
            /// <remarks>See SW_SHOWMINNOACTIVE</remarks>
            ShowMinNoActivate = 7,
            /// <summary>Displays the window in its current size and position. This 
            /// value is similar to "Show", except the window is not activated.</summary>
            /// <remarks>See SW_SHOWNA</remarks>
            ShowNoActivate = 8,
            /// <summary>Activates and displays the window. If the window is 
            /// minimized or maximized, the system restores it to its original size 
            /// and position. An application should specify this flag when restoring 
            /// a minimized window.</summary>
            /// <remarks>See SW_RESTORE</remarks>
            Restore = 9,
            /// <summary>Sets the show state based on the SW_* value specified in the 
            /// STARTUPINFO structure passed to the CreateProcess function by the 
            /// program that started the application.</summary>
            /// <remarks>See SW_SHOWDEFAULT</remarks>
            ShowDefault = 10,
            /// <summary>Windows 2000/XP: Minimizes a window, even if the thread 
            /// that owns the window is hung. This flag should only be used when 
            /// minimizing windows from a different thread.</summary>
            /// <remarks>See SW_FORCEMINIMIZE</remarks>
            ForceMinimized = 11
        }
        #endregion Enums

        #region  Structs
        #region FLASHWINFO
        /// <summary>
        /// Field order and types mirror the Win32 FLASHWINFO layout read by FlashWindowEx; cbSize
        /// must hold the marshaled size before the call.
        /// </summary>
        public struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }
        #endregion FLASHWINFO
        #endregion Structs

        #region import function

        [DllImport("user32.dll")]
        static extern short FlashWindowEx(ref FLASHWINFO pwfi);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        #endregion import function
        #endregion Window activation

        #endregion Event Deal with

        #region External variables

        /// <summary>
        /// Null until a preview process starts and after a preview click that fails; otherwise it
        /// refers to the last preview process started, even after that process exits.
        /// </summary>
        System.Diagnostics.Process desktopManager = null;
        #endregion
       
        #region Event part
        /// <summary>
        /// After normal processing, each WM_NCPAINT that arrives while a preview process exists and
        /// this control lacks focus restores the preview window, brings it to the foreground and
        /// flashes its caption.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // must call base first	
            base.WndProc(ref m);

            // bring the preview window forward on each non-client repaint
            if (desktopManager != null)
            {
                if (WM_NCPAINT == m.Msg)
                {
                    // bFocused holds the negation of Focused, so the activation below runs only
                    // while this control is unfocused.
                    bool bFocused = !this.Focused;

                    // Refresh discards cached process data so that HasExited and MainWindowHandle
                    // reflect the preview's current state.
                    desktopManager.Refresh();
                    if (bFocused && desktopManager.HasExited == false)
                    {
                        IntPtr hWnd = desktopManager.MainWindowHandle;
                        ShowWindow(hWnd, (int)WindowShowStyle.ShowNormal);
                        SetForegroundWindow(hWnd);
                        FLASHWINFO fInfo = new FLASHWINFO();
                        fInfo.cbSize = (uint)Marshal.SizeOf(fInfo);
                        fInfo.hwnd = hWnd;
                        fInfo.dwFlags = FLASHW_CAPTION;
                        // With dwTimeout set below, the caption flashes three times at 100 ms
                        // intervals.
                        fInfo.uCount = 3;
                        fInfo.dwTimeout = 100;
                        FlashWindowEx(ref fInfo);
                    }
                    
                    // Requests a repaint of this control after every non-client paint, whether or
                    // not the preview was activated.
                    this.Invalidate();
                    
                }
            }
        }


        #endregion
        #region Private Method

        /// <summary>
        /// Writes the preview XML to the server share and returns its full path, for example
        /// \\srv\ldlogon\ followed by the fixed config file name. Image paths are the share folder
        /// plus the hashed name, so with no custom icon the icon path is just the folder. A failed
        /// write is swallowed, and the same path is returned either way.
        /// </summary>
        private string GenerateClientConfigFile()
        {
            string uncCorePath = string.Format(@"\\{0}\ldlogon\",
                ClientCfgPanelManager.GetCoreName());
            string configFileName = "DesktopManagerCfg_Preview.xml";

            try
            {
                PanelManager.EClientManagerConfig cfg = new PanelManager.EClientManagerConfig();
                cfg.XmlTitle = this.AppTitle;
                cfg.XmlCorpMessage = this.CorpMessage;
                cfg.XmlIconFilePath = uncCorePath + this.SelectedIconFileName;
                cfg.XmlCorpLogoFilePath = uncCorePath + this.SelectedLogoFileName;
  
                if (!cfg.CreateXml(uncCorePath, configFileName))
                {
                    throw (new Exception());
                }
            }
            catch (Exception exp)
            {
            }

            return uncCorePath + configFileName;
        }
        #endregion

        #region Help 
        public override HelpIDs HelpID
        {
            get
            {
                // Help topic shown for this panel.
                return HelpIDs.DM_Apps_Branding;
            }
        }
        #endregion
    }
}
