/*
 * Hosts the DataDynamics user designer control in a form and uses it to edit the stored layout
 * bytes of one Report object. The constructor binds the designer's actions to this form's menus
 * and three toolbars, so most commands can be reached from both a menu item and a toolbar button.
 * Callers set Report and then call Design, which loads Report.Layout into the designer. SaveLayout
 * writes the designer's current document back into Report.Layout and sets DialogResult to OK. The
 * closing paths share DialogResult as state: Cancel suppresses the unsaved-changes prompt, and any
 * other value lets FormClosing ask whenever the designer reports changes.
 */
using System;
using System.Text;
using System.Data;
using System.Drawing;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DataDynamics.Reports;
using DataDynamics.Reports.Design;
using DataDynamics.Reports.Design.User;
using DataDynamics.Reports.Extensibility;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ReportingServices.DataDynamicsReports.Properties;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ReportingServices.DataDynamicsReports
{
    /// <summary>
    /// A Form whose public surface is the Report property, the virtual Design method and the Dirty
    /// flag, plus the protected SaveLayout virtual. Everything else is UI wiring that forwards to
    /// userDesignerControl.
    /// </summary>
    public class ReportDesigner : System.Windows.Forms.Form
    {
        /// <summary>
        /// The embedded designer. Every command bound in the constructor targets it, Design loads
        /// into it and SaveLayout serializes from it. It is protected so derived forms can reach
        /// the same instance.
        /// </summary>
        protected DataDynamics.Reports.Design.User.UserDesignerControl userDesignerControl;
        /// <summary>
        /// Standard toolbar with file, undo/redo, clipboard and report-properties items. Its
        /// visibility is mirrored by standardToolStripContextMenuItem.
        /// </summary>
        private ToolStrip commandStrip;
        private ToolStripButton newButton;
        private ToolStripButton openButton;
        private ToolStripButton cancelButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton saveAsButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton undoButton;
        private ToolStripButton redoButton;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton cutButton;
        private ToolStripButton copyButton;
        private ToolStripButton pasteButton;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton reportPropertiesButton;

        /// <summary>
        /// Formatting toolbar. The three border combo boxes on it are passed to all six
        /// BorderCommand instances built in the constructor.
        /// </summary>
        private ToolStrip formatStrip;
        private ToolStripComboBox borderStyle;
        private ToolStripComboBox borderWidth;
        private ToolStripComboBox borderColor;
        private ToolStripDropDownButton borderToolStripDropDownButton;
        private ToolStripMenuItem outsideBordersToolStripMenuItem;
        private ToolStripMenuItem noBordersToolStripMenuItem;
        private ToolStripMenuItem topBorderToolStripMenuItem;
        private ToolStripMenuItem bottomBorderToolStripMenuItem;
        private ToolStripMenuItem leftBorderToolStripMenuItem;
        private ToolStripMenuItem rightBorderToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripComboBox fontName;
        private ToolStripComboBox fontSize;
        private ToolStripButton boldButton;
        private ToolStripButton italicButton;
        private ToolStripButton underlineButton;
        private ToolStripButton fontColorButton;
        private ToolStripButton fontBackgroundButton;
        private ToolStripButton alignLeftButton;
        private ToolStripButton alignCenterButton;
        private ToolStripButton alignRightButton;
        /// <summary>
        /// Layout toolbar for aligning, sizing, spacing, centering and z-ordering the designer's
        /// selected items.
        /// </summary>
        private ToolStrip controlCommandsStrip;
        private ToolStripDropDownButton alignmentToolStripDropDownButton;
        private ToolStripMenuItem alignLeftsToolStripMenuItem;
        private ToolStripMenuItem alignCentersToolStripMenuItem;
        private ToolStripMenuItem alignRightsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem alignTopsToolStripMenuItem;
        private ToolStripMenuItem alignMiddlesToolStripMenuItem;
        private ToolStripMenuItem alignBottomsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem alignToGridToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton sizeToControlWidthButton;
        private ToolStripButton sizeToControlHeightButton;
        private ToolStripButton sizeToControlButton;
        private ToolStripButton sizeToGridButton;
        private ToolStripButton makeHSpaceEqualButton;
        private ToolStripButton increaseHSpaceButton;
        private ToolStripButton decreaseHSpaceButton;
        private ToolStripButton removeHSpaceButton;
        private ToolStripButton makeVSpaceEqualButton;
        private ToolStripButton increaseVSpaceButton;
        private ToolStripButton decreaseVSpaceButton;
        private ToolStripButton removeVSpaceButton;
        private ToolStripButton centerHorizontal;
        private ToolStripButton centerVertical;
        private ToolStripButton bringToFrontButton;
        private ToolStripButton sendToBackButton;

        /// <summary>
        /// Main menu. Most of its items are bound in the constructor to the same command object as
        /// the matching toolbar button.
        /// </summary>
        private MenuStrip menuStrip;
        private ToolStripMenuItem fileMenu;
        private ToolStripMenuItem fileMenuNew;
        private ToolStripMenuItem fileMenuOpen;
        private ToolStripSeparator fileMenuSeparatorA;
        private ToolStripMenuItem fileMenuSave;
        private ToolStripMenuItem fileMenuSaveAs;
        private ToolStripSeparator fileMenuSeparatorB;
        private ToolStripMenuItem fileMenuExit;
        private ToolStripMenuItem editMenu;
        private ToolStripMenuItem editMenuUndo;
        private ToolStripMenuItem editMenuRedo;
        private ToolStripSeparator editMenuSeparatorA;
        private ToolStripMenuItem editMenuCut;
        private ToolStripMenuItem editMenuCopy;
        private ToolStripMenuItem editMenuPaste;
        private ToolStripMenuItem editMenuDelete;
        private ToolStripSeparator editMenuSeparatorB;
        private ToolStripMenuItem editMenuSelectAll;
        private ToolStripMenuItem viewMenu;
        private ToolStripMenuItem viewMenuToolbox;
        private ToolStripMenuItem viewMenuDocOutline;
        private ToolStripMenuItem viewMenuReportDataExplorer;
        private ToolStripSeparator viewMenuSepA;
        private ToolStripMenuItem viewMenuProperties;
        private ToolStripMenuItem formatMenu;
        private ToolStripMenuItem formatFGColor;
        private ToolStripMenuItem formatBGColor;
        private ToolStripSeparator formatMenuSepA;
        private ToolStripMenuItem fontSubMenu;
        private ToolStripMenuItem fontBold;
        private ToolStripMenuItem fontItalic;
        private ToolStripMenuItem fontUnderline;
        private ToolStripMenuItem justifySubMenu;
        private ToolStripMenuItem justifyLeft;
        private ToolStripMenuItem justifyCenter;
        private ToolStripMenuItem justifyRight;
        private ToolStripSeparator formatMenuSepB;
        private ToolStripMenuItem alignSubMenu;
        private ToolStripMenuItem alignLefts;
        private ToolStripMenuItem alignCenters;
        private ToolStripMenuItem alignRights;
        private ToolStripSeparator alignSepA;
        private ToolStripMenuItem alignTops;
        private ToolStripMenuItem alignMiddles;
        private ToolStripMenuItem alignBottoms;
        private ToolStripSeparator alignSepB;
        private ToolStripMenuItem alignToGrid;
        private ToolStripMenuItem makeSameSizeToolStripMenuItem;
        private ToolStripMenuItem widthToolStripMenuItem;
        private ToolStripMenuItem heightToolStripMenuItem;
        private ToolStripMenuItem bothToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem sizeToGridToolStripMenuItem;
        private ToolStripSeparator formatMenuSepC;
        private ToolStripMenuItem hoToolStripMenuItem;
        private ToolStripMenuItem makeHSpaceEqualToolStripMenuItem;
        private ToolStripMenuItem increaseHSpaceToolStripMenuItem;
        private ToolStripMenuItem decreaseHSpaceToolStripMenuItem;
        private ToolStripMenuItem removeHSpaceToolStripMenuItem;
        private ToolStripMenuItem verticalSpacingToolStripMenuItem;
        private ToolStripMenuItem makeVSpaceEqualToolStripMenuItem;
        private ToolStripMenuItem increaseVSpaceToolStripMenuItem;
        private ToolStripMenuItem decreaseVSpaceToolStripMenuItem;
        private ToolStripMenuItem removeVSpaceToolStripMenuItem;
        private ToolStripSeparator formatMenuSepD;
        private ToolStripMenuItem centerInContainerToolStripMenuItem;
        private ToolStripMenuItem horizonallyToolStripMenuItem;
        private ToolStripMenuItem verticallyToolStripMenuItem;
        private ToolStripSeparator formatMenuSepE;
        private ToolStripMenuItem orderToolStripMenuItem;
        private ToolStripMenuItem bringToFrontToolStripMenuItem;
        private ToolStripMenuItem sendToBackToolStripMenuItem;
        private ToolStripMenuItem reportToolStripMenuItem;
        private ToolStripMenuItem reportParametersToolStripMenuItem;
        private ToolStripMenuItem reportImagesToolStripMenuItem;
        private ToolStripMenuItem reportPropertiesToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem layoutToolStripMenuItem;
        private ToolStripMenuItem codeToolStripMenuItem;
        private ToolStripMenuItem previewToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem pageHeaderToolStripMenuItem;
        private ToolStripMenuItem pageFooterToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem helpTopicsToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;

        /// <summary>
        /// Holds three checkable items whose checkmarks track which of the three toolbars is
        /// visible.
        /// </summary>
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem standardToolStripContextMenuItem;
        private ToolStripMenuItem formattingToolStripContextMenuItem;
        private ToolStripMenuItem layoutToolStripContextMenuItem;
        private ToolStripButton saveButton;
        /// <summary>
        /// The report being edited. It must be set before Design or SaveLayout runs, because both
        /// dereference it without a null check.
        /// </summary>
        private Report _report;
        private IReportDataAccess _reportDataAccess;
        
        /// <summary>
        /// Handed to the DALSALORResourceLocator that Design installs on the designer.
        /// </summary>
        protected IReportService _reportService;

        /// <summary>
        /// Container owned by this form. The context menu is created into it, so disposing the
        /// container releases that menu.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases the component container only on an explicit dispose. The base form then tears
        /// down its child controls, the designer among them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every menu, toolbar and the designer control from the form's resources. The
        /// designer's own toolbar, exit command and save-on-exit prompt are switched off because
        /// this form supplies its own toolbars and does its own prompting in
        /// ReportDesigner_FormClosing. Only save, cancel, exit, help topics and the three context
        /// menu items get Click handlers here; all other items get their behavior later in the constructor through command
        /// objects. ResourceLocator starts as null, and that null is what Design wraps the first
        /// time it runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportDesigner));
            this.userDesignerControl = new DataDynamics.Reports.Design.User.UserDesignerControl();
            this.commandStrip = new System.Windows.Forms.ToolStrip();
            this.newButton = new System.Windows.Forms.ToolStripButton();
            this.saveButton = new System.Windows.Forms.ToolStripButton();
            this.openButton = new System.Windows.Forms.ToolStripButton();
            this.cancelButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveAsButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.undoButton = new System.Windows.Forms.ToolStripButton();
            this.redoButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cutButton = new System.Windows.Forms.ToolStripButton();
            this.copyButton = new System.Windows.Forms.ToolStripButton();
            this.pasteButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.reportPropertiesButton = new System.Windows.Forms.ToolStripButton();
            this.formatStrip = new System.Windows.Forms.ToolStrip();
            this.borderStyle = new System.Windows.Forms.ToolStripComboBox();
            this.borderWidth = new System.Windows.Forms.ToolStripComboBox();
            this.borderColor = new System.Windows.Forms.ToolStripComboBox();
            this.borderToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.outsideBordersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noBordersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.topBorderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bottomBorderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.leftBorderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.rightBorderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.fontName = new System.Windows.Forms.ToolStripComboBox();
            this.fontSize = new System.Windows.Forms.ToolStripComboBox();
            this.boldButton = new System.Windows.Forms.ToolStripButton();
            this.italicButton = new System.Windows.Forms.ToolStripButton();
            this.underlineButton = new System.Windows.Forms.ToolStripButton();
            this.fontColorButton = new System.Windows.Forms.ToolStripButton();
            this.fontBackgroundButton = new System.Windows.Forms.ToolStripButton();
            this.alignLeftButton = new System.Windows.Forms.ToolStripButton();
            this.alignCenterButton = new System.Windows.Forms.ToolStripButton();
            this.alignRightButton = new System.Windows.Forms.ToolStripButton();
            this.controlCommandsStrip = new System.Windows.Forms.ToolStrip();
            this.alignmentToolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.alignLeftsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alignCentersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alignRightsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.alignTopsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alignMiddlesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.alignBottomsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.alignToGridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.sizeToControlWidthButton = new System.Windows.Forms.ToolStripButton();
            this.sizeToControlHeightButton = new System.Windows.Forms.ToolStripButton();
            this.sizeToControlButton = new System.Windows.Forms.ToolStripButton();
            this.sizeToGridButton = new System.Windows.Forms.ToolStripButton();
            this.makeHSpaceEqualButton = new System.Windows.Forms.ToolStripButton();
            this.increaseHSpaceButton = new System.Windows.Forms.ToolStripButton();
            this.decreaseHSpaceButton = new System.Windows.Forms.ToolStripButton();
            this.removeHSpaceButton = new System.Windows.Forms.ToolStripButton();
            this.makeVSpaceEqualButton = new System.Windows.Forms.ToolStripButton();
            this.increaseVSpaceButton = new System.Windows.Forms.ToolStripButton();
            this.decreaseVSpaceButton = new System.Windows.Forms.ToolStripButton();
            this.removeVSpaceButton = new System.Windows.Forms.ToolStripButton();
            this.centerHorizontal = new System.Windows.Forms.ToolStripButton();
            this.centerVertical = new System.Windows.Forms.ToolStripButton();
            this.bringToFrontButton = new System.Windows.Forms.ToolStripButton();
            this.sendToBackButton = new System.Windows.Forms.ToolStripButton();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fileMenuNew = new System.Windows.Forms.ToolStripMenuItem();
            this.fileMenuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.fileMenuSeparatorA = new System.Windows.Forms.ToolStripSeparator();
            this.fileMenuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.fileMenuSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.fileMenuSeparatorB = new System.Windows.Forms.ToolStripSeparator();
            this.fileMenuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenuUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenuRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenuSeparatorA = new System.Windows.Forms.ToolStripSeparator();
            this.editMenuCut = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenuPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.editMenuSeparatorB = new System.Windows.Forms.ToolStripSeparator();
            this.editMenuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.viewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.viewMenuToolbox = new System.Windows.Forms.ToolStripMenuItem();
            this.viewMenuDocOutline = new System.Windows.Forms.ToolStripMenuItem();
            this.viewMenuReportDataExplorer = new System.Windows.Forms.ToolStripMenuItem();
            this.viewMenuSepA = new System.Windows.Forms.ToolStripSeparator();
            this.viewMenuProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.formatMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.formatFGColor = new System.Windows.Forms.ToolStripMenuItem();
            this.formatBGColor = new System.Windows.Forms.ToolStripMenuItem();
            this.formatMenuSepA = new System.Windows.Forms.ToolStripSeparator();
            this.fontSubMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.fontBold = new System.Windows.Forms.ToolStripMenuItem();
            this.fontItalic = new System.Windows.Forms.ToolStripMenuItem();
            this.fontUnderline = new System.Windows.Forms.ToolStripMenuItem();
            this.justifySubMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.justifyLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.justifyCenter = new System.Windows.Forms.ToolStripMenuItem();
            this.justifyRight = new System.Windows.Forms.ToolStripMenuItem();
            this.formatMenuSepB = new System.Windows.Forms.ToolStripSeparator();
            this.alignSubMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.alignLefts = new System.Windows.Forms.ToolStripMenuItem();
            this.alignCenters = new System.Windows.Forms.ToolStripMenuItem();
            this.alignRights = new System.Windows.Forms.ToolStripMenuItem();
            this.alignSepA = new System.Windows.Forms.ToolStripSeparator();
            this.alignTops = new System.Windows.Forms.ToolStripMenuItem();
            this.alignMiddles = new System.Windows.Forms.ToolStripMenuItem();
            this.alignBottoms = new System.Windows.Forms.ToolStripMenuItem();
            this.alignSepB = new System.Windows.Forms.ToolStripSeparator();
            this.alignToGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.makeSameSizeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.widthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.heightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bothToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.sizeToGridToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.formatMenuSepC = new System.Windows.Forms.ToolStripSeparator();
            this.hoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makeHSpaceEqualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.increaseHSpaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decreaseHSpaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeHSpaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.verticalSpacingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.makeVSpaceEqualToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.increaseVSpaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.decreaseVSpaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.removeVSpaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.formatMenuSepD = new System.Windows.Forms.ToolStripSeparator();
            this.centerInContainerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.horizonallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.verticallyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.formatMenuSepE = new System.Windows.Forms.ToolStripSeparator();
            this.orderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bringToFrontToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sendToBackToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportParametersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportImagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reportPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.layoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.codeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.pageHeaderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pageFooterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpTopicsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.standardToolStripContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.formattingToolStripContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.layoutToolStripContextMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commandStrip.SuspendLayout();
            this.formatStrip.SuspendLayout();
            this.controlCommandsStrip.SuspendLayout();
            this.menuStrip.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // userDesignerControl
            // 
            resources.ApplyResources(this.userDesignerControl, "userDesignerControl");
            this.userDesignerControl.Name = "userDesignerControl";
            this.userDesignerControl.PromptForSaveOnExit = false;
            this.userDesignerControl.ResourceLocator = null;
            this.userDesignerControl.SelectedView = DataDynamics.Reports.Design.User.UserDesignerControl.TabView.Layout;
            this.userDesignerControl.ShowExitCommand = false;
            this.userDesignerControl.ShowToolbar = false;
            // 
            // commandStrip
            // 
            resources.ApplyResources(this.commandStrip, "commandStrip");
            this.commandStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newButton,
            this.saveButton,
            this.openButton,
            this.cancelButton,
            this.toolStripSeparator1,
            this.saveAsButton,
            this.toolStripSeparator2,
            this.undoButton,
            this.redoButton,
            this.toolStripSeparator3,
            this.cutButton,
            this.copyButton,
            this.pasteButton,
            this.toolStripSeparator4,
            this.reportPropertiesButton});
            this.commandStrip.Name = "commandStrip";
            this.commandStrip.ContextMenuStrip = this.contextMenuStrip;
            // 
            // newButton
            // 
            this.newButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.NewDocumentHS;
            resources.ApplyResources(this.newButton, "newButton");
            this.newButton.Name = "newButton";
            // 
            // saveButton
            // 
            this.saveButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.saveHS;
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // openButton
            // 
            this.openButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.openHS;
            resources.ApplyResources(this.openButton, "openButton");
            this.openButton.Name = "openButton";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // saveAsButton
            // 
            this.saveAsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveAsButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.MoveToFolderHS;
            resources.ApplyResources(this.saveAsButton, "saveAsButton");
            this.saveAsButton.Name = "saveAsButton";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // undoButton
            // 
            this.undoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.undoButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.Edit_UndoHS;
            resources.ApplyResources(this.undoButton, "undoButton");
            this.undoButton.Name = "undoButton";
            // 
            // redoButton
            // 
            this.redoButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.redoButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.Edit_RedoHS;
            resources.ApplyResources(this.redoButton, "redoButton");
            this.redoButton.Name = "redoButton";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // cutButton
            // 
            this.cutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cutButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.CutHS;
            resources.ApplyResources(this.cutButton, "cutButton");
            this.cutButton.Name = "cutButton";
            // 
            // copyButton
            // 
            this.copyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.CopyHS;
            resources.ApplyResources(this.copyButton, "copyButton");
            this.copyButton.Name = "copyButton";
            // 
            // pasteButton
            // 
            this.pasteButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.pasteButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.PasteHS;
            resources.ApplyResources(this.pasteButton, "pasteButton");
            this.pasteButton.Name = "pasteButton";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // reportPropertiesButton
            // 
            this.reportPropertiesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.reportPropertiesButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.PropertiesHS;
            resources.ApplyResources(this.reportPropertiesButton, "reportPropertiesButton");
            this.reportPropertiesButton.Name = "reportPropertiesButton";
            // 
            // formatStrip
            // 
            resources.ApplyResources(this.formatStrip, "formatStrip");
            this.formatStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.borderStyle,
            this.borderWidth,
            this.borderColor,
            this.borderToolStripDropDownButton,
            this.toolStripSeparator5,
            this.fontName,
            this.fontSize,
            this.boldButton,
            this.italicButton,
            this.underlineButton,
            this.fontColorButton,
            this.fontBackgroundButton,
            this.alignLeftButton,
            this.alignCenterButton,
            this.alignRightButton});
            this.formatStrip.Name = "formatStrip";
            this.formatStrip.ContextMenuStrip = this.contextMenuStrip;
            // 
            // borderStyle
            // 
            this.borderStyle.Items.AddRange(new object[] {
            resources.GetString("borderStyle.Items"),
            resources.GetString("borderStyle.Items1"),
            resources.GetString("borderStyle.Items2"),
            resources.GetString("borderStyle.Items3"),
            resources.GetString("borderStyle.Items4"),
            resources.GetString("borderStyle.Items5"),
            resources.GetString("borderStyle.Items6"),
            resources.GetString("borderStyle.Items7"),
            resources.GetString("borderStyle.Items8"),
            resources.GetString("borderStyle.Items9"),
            resources.GetString("borderStyle.Items10")});
            this.borderStyle.Name = "borderStyle";
            resources.ApplyResources(this.borderStyle, "borderStyle");
            // 
            // borderWidth
            // 
            this.borderWidth.Items.AddRange(new object[] {
            resources.GetString("borderWidth.Items"),
            resources.GetString("borderWidth.Items1"),
            resources.GetString("borderWidth.Items2"),
            resources.GetString("borderWidth.Items3"),
            resources.GetString("borderWidth.Items4"),
            resources.GetString("borderWidth.Items5"),
            resources.GetString("borderWidth.Items6"),
            resources.GetString("borderWidth.Items7"),
            resources.GetString("borderWidth.Items8")});
            this.borderWidth.Name = "borderWidth";
            resources.ApplyResources(this.borderWidth, "borderWidth");
            // 
            // borderColor
            // 
            this.borderColor.Items.AddRange(new object[] {
            resources.GetString("borderColor.Items"),
            resources.GetString("borderColor.Items1"),
            resources.GetString("borderColor.Items2"),
            resources.GetString("borderColor.Items3"),
            resources.GetString("borderColor.Items4"),
            resources.GetString("borderColor.Items5")});
            this.borderColor.Name = "borderColor";
            resources.ApplyResources(this.borderColor, "borderColor");
            // 
            // borderToolStripDropDownButton
            // 
            this.borderToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.borderToolStripDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.outsideBordersToolStripMenuItem,
            this.noBordersToolStripMenuItem,
            this.topBorderToolStripMenuItem,
            this.bottomBorderToolStripMenuItem,
            this.leftBorderToolStripMenuItem,
            this.rightBorderToolStripMenuItem});
            resources.ApplyResources(this.borderToolStripDropDownButton, "borderToolStripDropDownButton");
            this.borderToolStripDropDownButton.Name = "borderToolStripDropDownButton";
            // 
            // outsideBordersToolStripMenuItem
            // 
            this.outsideBordersToolStripMenuItem.Name = "outsideBordersToolStripMenuItem";
            resources.ApplyResources(this.outsideBordersToolStripMenuItem, "outsideBordersToolStripMenuItem");
            // 
            // noBordersToolStripMenuItem
            // 
            this.noBordersToolStripMenuItem.Name = "noBordersToolStripMenuItem";
            resources.ApplyResources(this.noBordersToolStripMenuItem, "noBordersToolStripMenuItem");
            // 
            // topBorderToolStripMenuItem
            // 
            this.topBorderToolStripMenuItem.Name = "topBorderToolStripMenuItem";
            resources.ApplyResources(this.topBorderToolStripMenuItem, "topBorderToolStripMenuItem");
            // 
            // bottomBorderToolStripMenuItem
            // 
            this.bottomBorderToolStripMenuItem.Name = "bottomBorderToolStripMenuItem";
            resources.ApplyResources(this.bottomBorderToolStripMenuItem, "bottomBorderToolStripMenuItem");
            // 
            // leftBorderToolStripMenuItem
            // 
            this.leftBorderToolStripMenuItem.Name = "leftBorderToolStripMenuItem";
            resources.ApplyResources(this.leftBorderToolStripMenuItem, "leftBorderToolStripMenuItem");
            // 
            // rightBorderToolStripMenuItem
            // 
            this.rightBorderToolStripMenuItem.Name = "rightBorderToolStripMenuItem";
            resources.ApplyResources(this.rightBorderToolStripMenuItem, "rightBorderToolStripMenuItem");
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // fontName
            // 
            this.fontName.Name = "fontName";
            resources.ApplyResources(this.fontName, "fontName");
            // 
            // fontSize
            // 
            this.fontSize.Items.AddRange(new object[] {
            resources.GetString("fontSize.Items"),
            resources.GetString("fontSize.Items1"),
            resources.GetString("fontSize.Items2"),
            resources.GetString("fontSize.Items3"),
            resources.GetString("fontSize.Items4"),
            resources.GetString("fontSize.Items5"),
            resources.GetString("fontSize.Items6"),
            resources.GetString("fontSize.Items7"),
            resources.GetString("fontSize.Items8"),
            resources.GetString("fontSize.Items9"),
            resources.GetString("fontSize.Items10"),
            resources.GetString("fontSize.Items11"),
            resources.GetString("fontSize.Items12"),
            resources.GetString("fontSize.Items13"),
            resources.GetString("fontSize.Items14"),
            resources.GetString("fontSize.Items15")});
            this.fontSize.Name = "fontSize";
            resources.ApplyResources(this.fontSize, "fontSize");
            // 
            // boldButton
            // 
            this.boldButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.boldButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.boldhs;
            resources.ApplyResources(this.boldButton, "boldButton");
            this.boldButton.Name = "boldButton";
            // 
            // italicButton
            // 
            this.italicButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.italicButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.ItalicHS;
            resources.ApplyResources(this.italicButton, "italicButton");
            this.italicButton.Name = "italicButton";
            // 
            // underlineButton
            // 
            this.underlineButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.underlineButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.underline;
            resources.ApplyResources(this.underlineButton, "underlineButton");
            this.underlineButton.Name = "underlineButton";
            // 
            // fontColorButton
            // 
            this.fontColorButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fontColorButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.Color_fontHS;
            resources.ApplyResources(this.fontColorButton, "fontColorButton");
            this.fontColorButton.Name = "fontColorButton";
            // 
            // fontBackgroundButton
            // 
            this.fontBackgroundButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.fontBackgroundButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.ColorHS;
            resources.ApplyResources(this.fontBackgroundButton, "fontBackgroundButton");
            this.fontBackgroundButton.Name = "fontBackgroundButton";
            // 
            // alignLeftButton
            // 
            this.alignLeftButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.alignLeftButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignTableCellMiddleLeftHS;
            resources.ApplyResources(this.alignLeftButton, "alignLeftButton");
            this.alignLeftButton.Name = "alignLeftButton";
            // 
            // alignCenterButton
            // 
            this.alignCenterButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.alignCenterButton, "alignCenterButton");
            this.alignCenterButton.Name = "alignCenterButton";
            // 
            // alignRightButton
            // 
            this.alignRightButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.alignRightButton, "alignRightButton");
            this.alignRightButton.Name = "alignRightButton";
            // 
            // controlCommandsStrip
            // 
            resources.ApplyResources(this.controlCommandsStrip, "controlCommandsStrip");
            this.controlCommandsStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alignmentToolStripDropDownButton,
            this.toolStripSeparator6,
            this.sizeToControlWidthButton,
            this.sizeToControlHeightButton,
            this.sizeToControlButton,
            this.sizeToGridButton,
            this.makeHSpaceEqualButton,
            this.increaseHSpaceButton,
            this.decreaseHSpaceButton,
            this.removeHSpaceButton,
            this.makeVSpaceEqualButton,
            this.increaseVSpaceButton,
            this.decreaseVSpaceButton,
            this.removeVSpaceButton,
            this.centerHorizontal,
            this.centerVertical,
            this.bringToFrontButton,
            this.sendToBackButton});
            this.controlCommandsStrip.Name = "controlCommandsStrip";
            this.controlCommandsStrip.ContextMenuStrip = this.contextMenuStrip;
            // 
            // alignmentToolStripDropDownButton
            // 
            this.alignmentToolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.alignmentToolStripDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alignLeftsToolStripMenuItem,
            this.alignCentersToolStripMenuItem,
            this.alignRightsToolStripMenuItem,
            this.toolStripMenuItem1,
            this.alignTopsToolStripMenuItem,
            this.alignMiddlesToolStripMenuItem,
            this.alignBottomsToolStripMenuItem,
            this.toolStripMenuItem2,
            this.alignToGridToolStripMenuItem});
            this.alignmentToolStripDropDownButton.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignObjectsLeftHS1;
            resources.ApplyResources(this.alignmentToolStripDropDownButton, "alignmentToolStripDropDownButton");
            this.alignmentToolStripDropDownButton.Name = "alignmentToolStripDropDownButton";
            // 
            // alignLeftsToolStripMenuItem
            // 
            this.alignLeftsToolStripMenuItem.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignObjectsLeftHS;
            this.alignLeftsToolStripMenuItem.Name = "alignLeftsToolStripMenuItem";
            resources.ApplyResources(this.alignLeftsToolStripMenuItem, "alignLeftsToolStripMenuItem");
            // 
            // alignCentersToolStripMenuItem
            // 
            this.alignCentersToolStripMenuItem.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignObjectsCenteredHorizontalHS;
            this.alignCentersToolStripMenuItem.Name = "alignCentersToolStripMenuItem";
            resources.ApplyResources(this.alignCentersToolStripMenuItem, "alignCentersToolStripMenuItem");
            // 
            // alignRightsToolStripMenuItem
            // 
            this.alignRightsToolStripMenuItem.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignObjectsRightHS;
            this.alignRightsToolStripMenuItem.Name = "alignRightsToolStripMenuItem";
            resources.ApplyResources(this.alignRightsToolStripMenuItem, "alignRightsToolStripMenuItem");
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // alignTopsToolStripMenuItem
            // 
            this.alignTopsToolStripMenuItem.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignObjectsTopHS;
            this.alignTopsToolStripMenuItem.Name = "alignTopsToolStripMenuItem";
            resources.ApplyResources(this.alignTopsToolStripMenuItem, "alignTopsToolStripMenuItem");
            // 
            // alignMiddlesToolStripMenuItem
            // 
            this.alignMiddlesToolStripMenuItem.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignObjectsCenteredVerticalHS;
            this.alignMiddlesToolStripMenuItem.Name = "alignMiddlesToolStripMenuItem";
            resources.ApplyResources(this.alignMiddlesToolStripMenuItem, "alignMiddlesToolStripMenuItem");
            // 
            // alignBottomsToolStripMenuItem
            // 
            this.alignBottomsToolStripMenuItem.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignObjectsBottomHS;
            this.alignBottomsToolStripMenuItem.Name = "alignBottomsToolStripMenuItem";
            resources.ApplyResources(this.alignBottomsToolStripMenuItem, "alignBottomsToolStripMenuItem");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // alignToGridToolStripMenuItem
            // 
            this.alignToGridToolStripMenuItem.Image = global::CyviVia.ReportingServices.DataDynamicsReports.Properties.Resources.AlignToGridHS;
            this.alignToGridToolStripMenuItem.Name = "alignToGridToolStripMenuItem";
            resources.ApplyResources(this.alignToGridToolStripMenuItem, "alignToGridToolStripMenuItem");
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // sizeToControlWidthButton
            // 
            this.sizeToControlWidthButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.sizeToControlWidthButton, "sizeToControlWidthButton");
            this.sizeToControlWidthButton.Name = "sizeToControlWidthButton";
            // 
            // sizeToControlHeightButton
            // 
            this.sizeToControlHeightButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.sizeToControlHeightButton, "sizeToControlHeightButton");
            this.sizeToControlHeightButton.Name = "sizeToControlHeightButton";
            // 
            // sizeToControlButton
            // 
            this.sizeToControlButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.sizeToControlButton, "sizeToControlButton");
            this.sizeToControlButton.Name = "sizeToControlButton";
            // 
            // sizeToGridButton
            // 
            this.sizeToGridButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.sizeToGridButton, "sizeToGridButton");
            this.sizeToGridButton.Name = "sizeToGridButton";
            // 
            // makeHSpaceEqualButton
            // 
            this.makeHSpaceEqualButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.makeHSpaceEqualButton, "makeHSpaceEqualButton");
            this.makeHSpaceEqualButton.Name = "makeHSpaceEqualButton";
            // 
            // increaseHSpaceButton
            // 
            this.increaseHSpaceButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.increaseHSpaceButton, "increaseHSpaceButton");
            this.increaseHSpaceButton.Name = "increaseHSpaceButton";
            // 
            // decreaseHSpaceButton
            // 
            this.decreaseHSpaceButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.decreaseHSpaceButton, "decreaseHSpaceButton");
            this.decreaseHSpaceButton.Name = "decreaseHSpaceButton";
            // 
            // removeHSpaceButton
            // 
            this.removeHSpaceButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.removeHSpaceButton, "removeHSpaceButton");
            this.removeHSpaceButton.Name = "removeHSpaceButton";
            // 
            // makeVSpaceEqualButton
            // 
            this.makeVSpaceEqualButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.makeVSpaceEqualButton, "makeVSpaceEqualButton");
            this.makeVSpaceEqualButton.Name = "makeVSpaceEqualButton";
            // 
            // increaseVSpaceButton
            // 
            this.increaseVSpaceButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.increaseVSpaceButton, "increaseVSpaceButton");
            this.increaseVSpaceButton.Name = "increaseVSpaceButton";
            // 
            // decreaseVSpaceButton
            // 
            this.decreaseVSpaceButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.decreaseVSpaceButton, "decreaseVSpaceButton");
            this.decreaseVSpaceButton.Name = "decreaseVSpaceButton";
            // 
            // removeVSpaceButton
            // 
            this.removeVSpaceButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.removeVSpaceButton, "removeVSpaceButton");
            this.removeVSpaceButton.Name = "removeVSpaceButton";
            // 
            // centerHorizontal
            // 
            this.centerHorizontal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.centerHorizontal, "centerHorizontal");
            this.centerHorizontal.Name = "centerHorizontal";
            // 
            // centerVertical
            // 
            this.centerVertical.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.centerVertical, "centerVertical");
            this.centerVertical.Name = "centerVertical";
            // 
            // bringToFrontButton
            // 
            this.bringToFrontButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.bringToFrontButton, "bringToFrontButton");
            this.bringToFrontButton.Name = "bringToFrontButton";
            // 
            // sendToBackButton
            // 
            this.sendToBackButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.sendToBackButton, "sendToBackButton");
            this.sendToBackButton.Name = "sendToBackButton";
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.editMenu,
            this.viewMenu,
            this.formatMenu,
            this.reportToolStripMenuItem,
            this.helpToolStripMenuItem});
            resources.ApplyResources(this.menuStrip, "menuStrip");
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.ContextMenuStrip = this.contextMenuStrip;
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenuNew,
            this.fileMenuOpen,
            this.fileMenuSeparatorA,
            this.fileMenuSave,
            this.fileMenuSaveAs,
            this.fileMenuSeparatorB,
            this.fileMenuExit});
            this.fileMenu.Name = "fileMenu";
            resources.ApplyResources(this.fileMenu, "fileMenu");
            // 
            // fileMenuNew
            // 
            this.fileMenuNew.Name = "fileMenuNew";
            resources.ApplyResources(this.fileMenuNew, "fileMenuNew");
            // 
            // fileMenuOpen
            // 
            this.fileMenuOpen.Name = "fileMenuOpen";
            resources.ApplyResources(this.fileMenuOpen, "fileMenuOpen");
            // 
            // fileMenuSeparatorA
            // 
            this.fileMenuSeparatorA.Name = "fileMenuSeparatorA";
            resources.ApplyResources(this.fileMenuSeparatorA, "fileMenuSeparatorA");
            // 
            // fileMenuSave
            // 
            this.fileMenuSave.Name = "fileMenuSave";
            resources.ApplyResources(this.fileMenuSave, "fileMenuSave");
            this.fileMenuSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // fileMenuSaveAs
            // 
            this.fileMenuSaveAs.Name = "fileMenuSaveAs";
            resources.ApplyResources(this.fileMenuSaveAs, "fileMenuSaveAs");
            // 
            // fileMenuSeparatorB
            // 
            this.fileMenuSeparatorB.Name = "fileMenuSeparatorB";
            resources.ApplyResources(this.fileMenuSeparatorB, "fileMenuSeparatorB");
            // 
            // fileMenuExit
            // 
            this.fileMenuExit.Name = "fileMenuExit";
            resources.ApplyResources(this.fileMenuExit, "fileMenuExit");
            this.fileMenuExit.Click += new System.EventHandler(this.fileMenuExit_Click);
            // 
            // editMenu
            // 
            this.editMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editMenuUndo,
            this.editMenuRedo,
            this.editMenuSeparatorA,
            this.editMenuCut,
            this.editMenuCopy,
            this.editMenuPaste,
            this.editMenuDelete,
            this.editMenuSeparatorB,
            this.editMenuSelectAll});
            this.editMenu.Name = "editMenu";
            resources.ApplyResources(this.editMenu, "editMenu");
            // 
            // editMenuUndo
            // 
            this.editMenuUndo.Name = "editMenuUndo";
            resources.ApplyResources(this.editMenuUndo, "editMenuUndo");
            // 
            // editMenuRedo
            // 
            this.editMenuRedo.Name = "editMenuRedo";
            resources.ApplyResources(this.editMenuRedo, "editMenuRedo");
            // 
            // editMenuSeparatorA
            // 
            this.editMenuSeparatorA.Name = "editMenuSeparatorA";
            resources.ApplyResources(this.editMenuSeparatorA, "editMenuSeparatorA");
            // 
            // editMenuCut
            // 
            this.editMenuCut.Name = "editMenuCut";
            resources.ApplyResources(this.editMenuCut, "editMenuCut");
            // 
            // editMenuCopy
            // 
            this.editMenuCopy.Name = "editMenuCopy";
            resources.ApplyResources(this.editMenuCopy, "editMenuCopy");
            // 
            // editMenuPaste
            // 
            this.editMenuPaste.Name = "editMenuPaste";
            resources.ApplyResources(this.editMenuPaste, "editMenuPaste");
            // 
            // editMenuDelete
            // 
            this.editMenuDelete.Name = "editMenuDelete";
            resources.ApplyResources(this.editMenuDelete, "editMenuDelete");
            // 
            // editMenuSeparatorB
            // 
            this.editMenuSeparatorB.Name = "editMenuSeparatorB";
            resources.ApplyResources(this.editMenuSeparatorB, "editMenuSeparatorB");
            // 
            // editMenuSelectAll
            // 
            this.editMenuSelectAll.Name = "editMenuSelectAll";
            resources.ApplyResources(this.editMenuSelectAll, "editMenuSelectAll");
            // 
            // viewMenu
            // 
            this.viewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewMenuToolbox,
            this.viewMenuDocOutline,
            this.viewMenuReportDataExplorer,
            this.viewMenuSepA,
            this.viewMenuProperties});
            this.viewMenu.Name = "viewMenu";
            resources.ApplyResources(this.viewMenu, "viewMenu");
            // 
            // viewMenuToolbox
            // 
            this.viewMenuToolbox.Name = "viewMenuToolbox";
            resources.ApplyResources(this.viewMenuToolbox, "viewMenuToolbox");
            // 
            // viewMenuDocOutline
            // 
            this.viewMenuDocOutline.Name = "viewMenuDocOutline";
            resources.ApplyResources(this.viewMenuDocOutline, "viewMenuDocOutline");
            // 
            // viewMenuReportDataExplorer
            // 
            this.viewMenuReportDataExplorer.Name = "viewMenuReportDataExplorer";
            resources.ApplyResources(this.viewMenuReportDataExplorer, "viewMenuReportDataExplorer");
            // 
            // viewMenuSepA
            // 
            this.viewMenuSepA.Name = "viewMenuSepA";
            resources.ApplyResources(this.viewMenuSepA, "viewMenuSepA");
            // 
            // viewMenuProperties
            // 
            this.viewMenuProperties.Name = "viewMenuProperties";
            resources.ApplyResources(this.viewMenuProperties, "viewMenuProperties");
            // 
            // formatMenu
            // 
            this.formatMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.formatFGColor,
            this.formatBGColor,
            this.formatMenuSepA,
            this.fontSubMenu,
            this.justifySubMenu,
            this.formatMenuSepB,
            this.alignSubMenu,
            this.makeSameSizeToolStripMenuItem,
            this.formatMenuSepC,
            this.hoToolStripMenuItem,
            this.verticalSpacingToolStripMenuItem,
            this.formatMenuSepD,
            this.centerInContainerToolStripMenuItem,
            this.formatMenuSepE,
            this.orderToolStripMenuItem});
            this.formatMenu.Name = "formatMenu";
            resources.ApplyResources(this.formatMenu, "formatMenu");
            // 
            // formatFGColor
            // 
            this.formatFGColor.Name = "formatFGColor";
            resources.ApplyResources(this.formatFGColor, "formatFGColor");
            // 
            // formatBGColor
            // 
            this.formatBGColor.Name = "formatBGColor";
            resources.ApplyResources(this.formatBGColor, "formatBGColor");
            // 
            // formatMenuSepA
            // 
            this.formatMenuSepA.Name = "formatMenuSepA";
            resources.ApplyResources(this.formatMenuSepA, "formatMenuSepA");
            // 
            // fontSubMenu
            // 
            this.fontSubMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fontBold,
            this.fontItalic,
            this.fontUnderline});
            this.fontSubMenu.Name = "fontSubMenu";
            resources.ApplyResources(this.fontSubMenu, "fontSubMenu");
            // 
            // fontBold
            // 
            this.fontBold.Name = "fontBold";
            resources.ApplyResources(this.fontBold, "fontBold");
            // 
            // fontItalic
            // 
            this.fontItalic.Name = "fontItalic";
            resources.ApplyResources(this.fontItalic, "fontItalic");
            // 
            // fontUnderline
            // 
            this.fontUnderline.Name = "fontUnderline";
            resources.ApplyResources(this.fontUnderline, "fontUnderline");
            // 
            // justifySubMenu
            // 
            this.justifySubMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.justifyLeft,
            this.justifyCenter,
            this.justifyRight});
            this.justifySubMenu.Name = "justifySubMenu";
            resources.ApplyResources(this.justifySubMenu, "justifySubMenu");
            // 
            // justifyLeft
            // 
            this.justifyLeft.Name = "justifyLeft";
            resources.ApplyResources(this.justifyLeft, "justifyLeft");
            // 
            // justifyCenter
            // 
            this.justifyCenter.Name = "justifyCenter";
            resources.ApplyResources(this.justifyCenter, "justifyCenter");
            // 
            // justifyRight
            // 
            this.justifyRight.Name = "justifyRight";
            resources.ApplyResources(this.justifyRight, "justifyRight");
            // 
            // formatMenuSepB
            // 
            this.formatMenuSepB.Name = "formatMenuSepB";
            resources.ApplyResources(this.formatMenuSepB, "formatMenuSepB");
            // 
            // alignSubMenu
            // 
            this.alignSubMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alignLefts,
            this.alignCenters,
            this.alignRights,
            this.alignSepA,
            this.alignTops,
            this.alignMiddles,
            this.alignBottoms,
            this.alignSepB,
            this.alignToGrid});
            this.alignSubMenu.Name = "alignSubMenu";
            resources.ApplyResources(this.alignSubMenu, "alignSubMenu");
            // 
            // alignLefts
            // 
            this.alignLefts.Name = "alignLefts";
            resources.ApplyResources(this.alignLefts, "alignLefts");
            // 
            // alignCenters
            // 
            this.alignCenters.Name = "alignCenters";
            resources.ApplyResources(this.alignCenters, "alignCenters");
            // 
            // alignRights
            // 
            this.alignRights.Name = "alignRights";
            resources.ApplyResources(this.alignRights, "alignRights");
            // 
            // alignSepA
            // 
            this.alignSepA.Name = "alignSepA";
            resources.ApplyResources(this.alignSepA, "alignSepA");
            // 
            // alignTops
            // 
            this.alignTops.Name = "alignTops";
            resources.ApplyResources(this.alignTops, "alignTops");
            // 
            // alignMiddles
            // 
            this.alignMiddles.Name = "alignMiddles";
            resources.ApplyResources(this.alignMiddles, "alignMiddles");
            // 
            // alignBottoms
            // 
            this.alignBottoms.Name = "alignBottoms";
            resources.ApplyResources(this.alignBottoms, "alignBottoms");
            // 
            // alignSepB
            // 
            this.alignSepB.Name = "alignSepB";
            resources.ApplyResources(this.alignSepB, "alignSepB");
            // 
            // alignToGrid
            // 
            this.alignToGrid.Name = "alignToGrid";
            resources.ApplyResources(this.alignToGrid, "alignToGrid");
            // 
            // makeSameSizeToolStripMenuItem
            // 
            this.makeSameSizeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.widthToolStripMenuItem,
            this.heightToolStripMenuItem,
            this.bothToolStripMenuItem,
            this.toolStripMenuItem6,
            this.sizeToGridToolStripMenuItem});
            this.makeSameSizeToolStripMenuItem.Name = "makeSameSizeToolStripMenuItem";
            resources.ApplyResources(this.makeSameSizeToolStripMenuItem, "makeSameSizeToolStripMenuItem");
            // 
            // widthToolStripMenuItem
            // 
            this.widthToolStripMenuItem.Name = "widthToolStripMenuItem";
            resources.ApplyResources(this.widthToolStripMenuItem, "widthToolStripMenuItem");
            // 
            // heightToolStripMenuItem
            // 
            this.heightToolStripMenuItem.Name = "heightToolStripMenuItem";
            resources.ApplyResources(this.heightToolStripMenuItem, "heightToolStripMenuItem");
            // 
            // bothToolStripMenuItem
            // 
            this.bothToolStripMenuItem.Name = "bothToolStripMenuItem";
            resources.ApplyResources(this.bothToolStripMenuItem, "bothToolStripMenuItem");
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
            // 
            // sizeToGridToolStripMenuItem
            // 
            this.sizeToGridToolStripMenuItem.Name = "sizeToGridToolStripMenuItem";
            resources.ApplyResources(this.sizeToGridToolStripMenuItem, "sizeToGridToolStripMenuItem");
            // 
            // formatMenuSepC
            // 
            this.formatMenuSepC.Name = "formatMenuSepC";
            resources.ApplyResources(this.formatMenuSepC, "formatMenuSepC");
            // 
            // hoToolStripMenuItem
            // 
            this.hoToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.makeHSpaceEqualToolStripMenuItem,
            this.increaseHSpaceToolStripMenuItem,
            this.decreaseHSpaceToolStripMenuItem,
            this.removeHSpaceToolStripMenuItem});
            this.hoToolStripMenuItem.Name = "hoToolStripMenuItem";
            resources.ApplyResources(this.hoToolStripMenuItem, "hoToolStripMenuItem");
            // 
            // makeHSpaceEqualToolStripMenuItem
            // 
            this.makeHSpaceEqualToolStripMenuItem.Name = "makeHSpaceEqualToolStripMenuItem";
            resources.ApplyResources(this.makeHSpaceEqualToolStripMenuItem, "makeHSpaceEqualToolStripMenuItem");
            // 
            // increaseHSpaceToolStripMenuItem
            // 
            this.increaseHSpaceToolStripMenuItem.Name = "increaseHSpaceToolStripMenuItem";
            resources.ApplyResources(this.increaseHSpaceToolStripMenuItem, "increaseHSpaceToolStripMenuItem");
            // 
            // decreaseHSpaceToolStripMenuItem
            // 
            this.decreaseHSpaceToolStripMenuItem.Name = "decreaseHSpaceToolStripMenuItem";
            resources.ApplyResources(this.decreaseHSpaceToolStripMenuItem, "decreaseHSpaceToolStripMenuItem");
            // 
            // removeHSpaceToolStripMenuItem
            // 
            this.removeHSpaceToolStripMenuItem.Name = "removeHSpaceToolStripMenuItem";
            resources.ApplyResources(this.removeHSpaceToolStripMenuItem, "removeHSpaceToolStripMenuItem");
            // 
            // verticalSpacingToolStripMenuItem
            // 
            this.verticalSpacingToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.makeVSpaceEqualToolStripMenuItem,
            this.increaseVSpaceToolStripMenuItem,
            this.decreaseVSpaceToolStripMenuItem,
            this.removeVSpaceToolStripMenuItem});
            this.verticalSpacingToolStripMenuItem.Name = "verticalSpacingToolStripMenuItem";
            resources.ApplyResources(this.verticalSpacingToolStripMenuItem, "verticalSpacingToolStripMenuItem");
            // 
            // makeVSpaceEqualToolStripMenuItem
            // 
            this.makeVSpaceEqualToolStripMenuItem.Name = "makeVSpaceEqualToolStripMenuItem";
            resources.ApplyResources(this.makeVSpaceEqualToolStripMenuItem, "makeVSpaceEqualToolStripMenuItem");
            // 
            // increaseVSpaceToolStripMenuItem
            // 
            this.increaseVSpaceToolStripMenuItem.Name = "increaseVSpaceToolStripMenuItem";
            resources.ApplyResources(this.increaseVSpaceToolStripMenuItem, "increaseVSpaceToolStripMenuItem");
            // 
            // decreaseVSpaceToolStripMenuItem
            // 
            this.decreaseVSpaceToolStripMenuItem.Name = "decreaseVSpaceToolStripMenuItem";
            resources.ApplyResources(this.decreaseVSpaceToolStripMenuItem, "decreaseVSpaceToolStripMenuItem");
            // 
            // removeVSpaceToolStripMenuItem
            // 
            this.removeVSpaceToolStripMenuItem.Name = "removeVSpaceToolStripMenuItem";
            resources.ApplyResources(this.removeVSpaceToolStripMenuItem, "removeVSpaceToolStripMenuItem");
            // 
            // formatMenuSepD
            // 
            this.formatMenuSepD.Name = "formatMenuSepD";
            resources.ApplyResources(this.formatMenuSepD, "formatMenuSepD");
            // 
            // centerInContainerToolStripMenuItem
            // 
            this.centerInContainerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.horizonallyToolStripMenuItem,
            this.verticallyToolStripMenuItem});
            this.centerInContainerToolStripMenuItem.Name = "centerInContainerToolStripMenuItem";
            resources.ApplyResources(this.centerInContainerToolStripMenuItem, "centerInContainerToolStripMenuItem");
            // 
            // horizonallyToolStripMenuItem
            // 
            this.horizonallyToolStripMenuItem.Name = "horizonallyToolStripMenuItem";
            resources.ApplyResources(this.horizonallyToolStripMenuItem, "horizonallyToolStripMenuItem");
            // 
            // verticallyToolStripMenuItem
            // 
            this.verticallyToolStripMenuItem.Name = "verticallyToolStripMenuItem";
            resources.ApplyResources(this.verticallyToolStripMenuItem, "verticallyToolStripMenuItem");
            // 
            // formatMenuSepE
            // 
            this.formatMenuSepE.Name = "formatMenuSepE";
            resources.ApplyResources(this.formatMenuSepE, "formatMenuSepE");
            // 
            // orderToolStripMenuItem
            // 
            this.orderToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bringToFrontToolStripMenuItem,
            this.sendToBackToolStripMenuItem});
            this.orderToolStripMenuItem.Name = "orderToolStripMenuItem";
            resources.ApplyResources(this.orderToolStripMenuItem, "orderToolStripMenuItem");
            // 
            // bringToFrontToolStripMenuItem
            // 
            this.bringToFrontToolStripMenuItem.Name = "bringToFrontToolStripMenuItem";
            resources.ApplyResources(this.bringToFrontToolStripMenuItem, "bringToFrontToolStripMenuItem");
            // 
            // sendToBackToolStripMenuItem
            // 
            this.sendToBackToolStripMenuItem.Name = "sendToBackToolStripMenuItem";
            resources.ApplyResources(this.sendToBackToolStripMenuItem, "sendToBackToolStripMenuItem");
            // 
            // reportToolStripMenuItem
            // 
            this.reportToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.reportParametersToolStripMenuItem,
            this.reportImagesToolStripMenuItem,
            this.reportPropertiesToolStripMenuItem,
            this.toolStripMenuItem3,
            this.viewToolStripMenuItem,
            this.toolStripMenuItem4,
            this.pageHeaderToolStripMenuItem,
            this.pageFooterToolStripMenuItem});
            this.reportToolStripMenuItem.Name = "reportToolStripMenuItem";
            resources.ApplyResources(this.reportToolStripMenuItem, "reportToolStripMenuItem");
            // 
            // reportParametersToolStripMenuItem
            // 
            this.reportParametersToolStripMenuItem.Name = "reportParametersToolStripMenuItem";
            resources.ApplyResources(this.reportParametersToolStripMenuItem, "reportParametersToolStripMenuItem");
            // 
            // reportImagesToolStripMenuItem
            // 
            this.reportImagesToolStripMenuItem.Name = "reportImagesToolStripMenuItem";
            resources.ApplyResources(this.reportImagesToolStripMenuItem, "reportImagesToolStripMenuItem");
            // 
            // reportPropertiesToolStripMenuItem
            // 
            this.reportPropertiesToolStripMenuItem.Name = "reportPropertiesToolStripMenuItem";
            resources.ApplyResources(this.reportPropertiesToolStripMenuItem, "reportPropertiesToolStripMenuItem");
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.layoutToolStripMenuItem,
            this.codeToolStripMenuItem,
            this.previewToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
            // 
            // layoutToolStripMenuItem
            // 
            this.layoutToolStripMenuItem.Name = "layoutToolStripMenuItem";
            resources.ApplyResources(this.layoutToolStripMenuItem, "layoutToolStripMenuItem");
            // 
            // codeToolStripMenuItem
            // 
            this.codeToolStripMenuItem.Name = "codeToolStripMenuItem";
            resources.ApplyResources(this.codeToolStripMenuItem, "codeToolStripMenuItem");
            // 
            // previewToolStripMenuItem
            // 
            this.previewToolStripMenuItem.Name = "previewToolStripMenuItem";
            resources.ApplyResources(this.previewToolStripMenuItem, "previewToolStripMenuItem");
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
            // 
            // pageHeaderToolStripMenuItem
            // 
            this.pageHeaderToolStripMenuItem.Name = "pageHeaderToolStripMenuItem";
            resources.ApplyResources(this.pageHeaderToolStripMenuItem, "pageHeaderToolStripMenuItem");
            // 
            // pageFooterToolStripMenuItem
            // 
            this.pageFooterToolStripMenuItem.Name = "pageFooterToolStripMenuItem";
            resources.ApplyResources(this.pageFooterToolStripMenuItem, "pageFooterToolStripMenuItem");
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpTopicsToolStripMenuItem,
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // helpTopicsToolStripMenuItem
            // 
            this.helpTopicsToolStripMenuItem.Name = "helpTopicsToolStripMenuItem";
            resources.ApplyResources(this.helpTopicsToolStripMenuItem, "helpTopicsToolStripMenuItem");
            this.helpTopicsToolStripMenuItem.Click += new System.EventHandler(this.helpTopicsToolStripMenuItem_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.standardToolStripContextMenuItem,
            this.formattingToolStripContextMenuItem,
            this.layoutToolStripContextMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // standardToolStripContextMenuItem
            // 
            this.standardToolStripContextMenuItem.Name = "standardToolStripContextMenuItem";
            resources.ApplyResources(this.standardToolStripContextMenuItem, "standardToolStripContextMenuItem");
            this.standardToolStripContextMenuItem.Click += new System.EventHandler(this.standardToolStripContextMenuItem_Click);
            // 
            // formattingToolStripContextMenuItem
            // 
            this.formattingToolStripContextMenuItem.Name = "formattingToolStripContextMenuItem";
            resources.ApplyResources(this.formattingToolStripContextMenuItem, "formattingToolStripContextMenuItem");
            this.formattingToolStripContextMenuItem.Click += new System.EventHandler(this.formattingToolStripContextMenuItem_Click);
            // 
            // layoutToolStripContextMenuItem
            // 
            this.layoutToolStripContextMenuItem.Name = "layoutToolStripContextMenuItem";
            resources.ApplyResources(this.layoutToolStripContextMenuItem, "layoutToolStripContextMenuItem");
            this.layoutToolStripContextMenuItem.Click += new System.EventHandler(this.layoutToolStripContextMenuItem_Click);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.menuStrip);
            this.Controls.Add(this.controlCommandsStrip);
            this.Controls.Add(this.formatStrip);
            this.Controls.Add(this.commandStrip);
            this.Controls.Add(this.userDesignerControl);
            this.Name = "ReportDesigner";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReportDesigner_FormClosing);
            this.commandStrip.ResumeLayout(false);
            this.commandStrip.PerformLayout();
            this.formatStrip.ResumeLayout(false);
            this.formatStrip.PerformLayout();
            this.controlCommandsStrip.ResumeLayout(false);
            this.controlCommandsStrip.PerformLayout();
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Both dependencies are stored as given, with no null checks. reportService is used only
        /// once Design runs.
        /// </summary>
        public ReportDesigner(IReportDataAccess reportDataAccess, IReportService reportService)
        {
            // Reading Handle forces the native window to be created now, before
            // InitializeComponent adds any child controls; the returned value itself is discarded.
            IntPtr test = this.Handle;

            _reportDataAccess = reportDataAccess;
            _reportService = reportService;
            // This must run before the code below, which sets icons on the controls it creates and
            // binds commands to them.
            InitializeComponent();
            
            // Subscribed here rather than in InitializeComponent. The handler syncs the
            // context-menu checkmarks when the form first loads.
            this.Load += new EventHandler(ReportDesigner_Load);
            
            // Icons from the designer library's icon sets replace resource images at run time.
            // Each paired ImageTransparentColor makes that set's mask colour render as
            // transparent.
            viewMenuToolbox.Image = StandardMenuIcons.ToolboxIcon;
            viewMenuToolbox.ImageTransparentColor = StandardMenuIcons.TransparentColor;

            reportParametersToolStripMenuItem.Image = CommandBarIcons.ReportParameters;
            reportParametersToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;

            reportImagesToolStripMenuItem.Image = CommandBarIcons.EmbeddedImages;
            reportImagesToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;

            layoutToolStripMenuItem.Image = CommandBarIcons.Designer;
            layoutToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            codeToolStripMenuItem.Image = CommandBarIcons.Code;
            codeToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            previewToolStripMenuItem.Image = CommandBarIcons.Preview;
            previewToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;

            pageHeaderToolStripMenuItem.Image = CommandBarIcons.PageHeader;
            pageHeaderToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            pageFooterToolStripMenuItem.Image = CommandBarIcons.PageFooter;
            pageFooterToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;

            sizeToControlWidthButton.Image = StandardMenuIcons.SizeToControlWidth;
            sizeToControlWidthButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            sizeToControlHeightButton.Image = StandardMenuIcons.SizeToControlHeight;
            sizeToControlHeightButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            sizeToControlButton.Image = StandardMenuIcons.SizeToControl;
            sizeToControlButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            sizeToGridButton.Image = StandardMenuIcons.SizeToGrid;
            sizeToGridButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;

            makeHSpaceEqualButton.Image = StandardMenuIcons.MakeHorizontalSpaceEqual;
            makeHSpaceEqualButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            increaseHSpaceButton.Image = StandardMenuIcons.IncreaseHorizontalSpace;
            increaseHSpaceButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            decreaseHSpaceButton.Image = StandardMenuIcons.DecreaseHorizontalSpace;
            decreaseHSpaceButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            removeHSpaceButton.Image = StandardMenuIcons.RemoveHorizontalSpace;
            removeHSpaceButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;

            makeVSpaceEqualButton.Image = StandardMenuIcons.MakeVerticalSpaceEqual;
            makeVSpaceEqualButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            increaseVSpaceButton.Image = StandardMenuIcons.IncreaseVerticalSpace;
            increaseVSpaceButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            decreaseVSpaceButton.Image = StandardMenuIcons.DecreaseVerticalSpace;
            decreaseVSpaceButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            removeVSpaceButton.Image = StandardMenuIcons.RemoveVerticalSpace;
            removeVSpaceButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;

            centerHorizontal.Image = StandardMenuIcons.CenterHorizontally;
            centerHorizontal.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            centerVertical.Image = StandardMenuIcons.CenterVertically;
            centerVertical.ImageTransparentColor = StandardMenuIcons.TransparentColor;

            bringToFrontButton.Image = StandardMenuIcons.BringToFront;
            bringToFrontButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;
            sendToBackButton.Image = StandardMenuIcons.SendToBack;
            sendToBackButton.ImageTransparentColor = StandardMenuIcons.TransparentColor;

            // The border drop-down button reuses the outside-borders icon, both for itself and for
            // its first item.
            borderToolStripDropDownButton.Image = CommandBarIcons.OutsideBorders;
            borderToolStripDropDownButton.ImageTransparentColor = CommandBarIcons.TransparentColor;
            outsideBordersToolStripMenuItem.Image = CommandBarIcons.OutsideBorders;
            outsideBordersToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            noBordersToolStripMenuItem.Image = CommandBarIcons.NoBorders;
            noBordersToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            leftBorderToolStripMenuItem.Image = CommandBarIcons.LeftBorder;
            leftBorderToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            rightBorderToolStripMenuItem.Image = CommandBarIcons.RightBorder;
            rightBorderToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            topBorderToolStripMenuItem.Image = CommandBarIcons.TopBorder;
            topBorderToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;
            bottomBorderToolStripMenuItem.Image = CommandBarIcons.BottomBorder;
            bottomBorderToolStripMenuItem.ImageTransparentColor = CommandBarIcons.TransparentColor;


            // Each SimpleCommand ties one designer action to one or more ToolStrip items. Binding
            // a menu item and a toolbar button to the same instance makes both invoke that action.
            SimpleCommand cmdNew = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.FileNew);
            cmdNew.AddToolStripItem(fileMenuNew);
            cmdNew.AddToolStripItem(newButton);

            SimpleCommand cmdOpen = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.FileOpen);
            cmdOpen.AddToolStripItem(fileMenuOpen);
            cmdOpen.AddToolStripItem(openButton);

            SimpleCommand cmdSaveAs = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.SaveAs);
            cmdSaveAs.AddToolStripItem(fileMenuSaveAs);
            cmdSaveAs.AddToolStripItem(saveAsButton);

            SimpleCommand cmdUndo = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Undo);
            cmdUndo.AddToolStripItem(editMenuUndo);
            cmdUndo.AddToolStripItem(undoButton);

            SimpleCommand cmdRedo = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Redo);
            cmdRedo.AddToolStripItem(editMenuRedo);
            cmdRedo.AddToolStripItem(redoButton);

            SimpleCommand cmdCut = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Cut);
            cmdCut.AddToolStripItem(editMenuCut);
            cmdCut.AddToolStripItem(cutButton);

            SimpleCommand cmdCopy = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Copy);
            cmdCopy.AddToolStripItem(editMenuCopy);
            cmdCopy.AddToolStripItem(copyButton);

            SimpleCommand cmdPaste = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Paste);
            cmdPaste.AddToolStripItem(editMenuPaste);
            cmdPaste.AddToolStripItem(pasteButton);

            // Delete and Select All appear only in the Edit menu, so each is bound to a single
            // item.
            SimpleCommand cmdDelete = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Delete);
            cmdDelete.AddToolStripItem(editMenuDelete);

            SimpleCommand cmdSelectAll = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.SelectAll);
            cmdSelectAll.AddToolStripItem(editMenuSelectAll);

            // The four tool-window commands are built with an extra false argument, unlike the
            // editing commands above and the formatting commands below.
            SimpleCommand cmdToolbox = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Toolbox, false);
            cmdToolbox.AddToolStripItem(viewMenuToolbox);

            SimpleCommand cmdDocOutline = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.DocumentOutline, false);
            cmdDocOutline.AddToolStripItem(viewMenuDocOutline);

            SimpleCommand cmdDataWindow = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.DataWindow, false);
            cmdDataWindow.AddToolStripItem(viewMenuReportDataExplorer);

            SimpleCommand cmdPropertiesWindow = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.PropertiesWindow, false);
            cmdPropertiesWindow.AddToolStripItem(viewMenuProperties);

            // Fills the font-name list with every font family installed on the machine before
            // cmdFontName is bound to that combo box below. fontSize instead gets a fixed list
            // from resources in InitializeComponent.
            foreach ( FontFamily family in FontFamily.Families )
            {
                fontName.Items.Add(family.Name);
            }

            SimpleCommand cmdBold = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Bold);
            cmdBold.AddToolStripItem(fontBold);
            cmdBold.AddToolStripItem(boldButton);

            SimpleCommand cmdItalic = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Italic);
            cmdItalic.AddToolStripItem(fontItalic);
            cmdItalic.AddToolStripItem(italicButton);

            SimpleCommand cmdUnderline = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Underline);
            cmdUnderline.AddToolStripItem(fontUnderline);
            cmdUnderline.AddToolStripItem(underlineButton);

            SimpleCommand cmdFGColor = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.ForeColor);
            cmdFGColor.AddToolStripItem(formatFGColor);
            cmdFGColor.AddToolStripItem(fontColorButton);

            SimpleCommand cmdBGColor = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.BackColor);
            cmdBGColor.AddToolStripItem(formatBGColor);
            cmdBGColor.AddToolStripItem(fontBackgroundButton);

            SimpleCommand cmdJustifyLeft = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.JustifyLeft);
            cmdJustifyLeft.AddToolStripItem(justifyLeft);
            cmdJustifyLeft.AddToolStripItem(alignLeftButton);

            SimpleCommand cmdJustifyCenter = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.JustifyCenter);
            cmdJustifyCenter.AddToolStripItem(justifyCenter);
            cmdJustifyCenter.AddToolStripItem(alignCenterButton);

            SimpleCommand cmdJustifyRight = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.JustifyRight);
            cmdJustifyRight.AddToolStripItem(justifyRight);
            cmdJustifyRight.AddToolStripItem(alignRightButton);

            // Combo-box commands bind the designer's FontSize and FontName actions to the two
            // formatting combo boxes.
            SimpleComboBoxCommand cmdFontSize = new SimpleComboBoxCommand(userDesignerControl, userDesignerControl.Actions.FontSize);
            cmdFontSize.AddToolStripItem(fontSize);

            SimpleComboBoxCommand cmdFontName = new SimpleComboBoxCommand(userDesignerControl, userDesignerControl.Actions.FontName);
            cmdFontName.AddToolStripItem(fontName);

            // All six border commands receive the same borderStyle, borderWidth and borderColor
            // boxes, so every border item works from one shared set of selections. Each border
            // command is bound to a drop-down menu item only, with no toolbar button of its own.
            BorderCommand cmdOutsideBorder = new BorderCommand(userDesignerControl, userDesignerControl.Actions.OutsideBorder, borderStyle, borderWidth, borderColor);
            cmdOutsideBorder.AddToolStripItem(outsideBordersToolStripMenuItem);

            BorderCommand cmdTopBorder = new BorderCommand(userDesignerControl, userDesignerControl.Actions.TopBorder, borderStyle, borderWidth, borderColor);
            cmdTopBorder.AddToolStripItem(topBorderToolStripMenuItem);

            BorderCommand cmdRightBorder = new BorderCommand(userDesignerControl, userDesignerControl.Actions.RightBorder, borderStyle, borderWidth, borderColor);
            cmdRightBorder.AddToolStripItem(rightBorderToolStripMenuItem);

            BorderCommand cmdBottomBorder = new BorderCommand(userDesignerControl, userDesignerControl.Actions.BottomBorder, borderStyle, borderWidth, borderColor);
            cmdBottomBorder.AddToolStripItem(bottomBorderToolStripMenuItem);

            BorderCommand cmdLeftBorder = new BorderCommand(userDesignerControl, userDesignerControl.Actions.LeftBorder, borderStyle, borderWidth, borderColor);
            cmdLeftBorder.AddToolStripItem(leftBorderToolStripMenuItem);

            BorderCommand cmdNoBorder = new BorderCommand(userDesignerControl, userDesignerControl.Actions.NoBorder, borderStyle, borderWidth, borderColor);
            cmdNoBorder.AddToolStripItem(noBordersToolStripMenuItem);

            // Align Commands
            SimpleCommand cmdAlignLeft = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.AlignLeft);
            // Each align command binds both the Format > Align submenu item and the matching entry
            // in the layout toolbar's alignment drop-down.
            cmdAlignLeft.AddToolStripItem(alignLefts);
            cmdAlignLeft.AddToolStripItem(alignLeftsToolStripMenuItem);

            // The Centers items are bound to AlignVerticalCenters and the Middles items to
            // AlignHorizontalCenters; these pairings are what the UI executes.
            SimpleCommand cmdAlignCenters = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.AlignVerticalCenters);
            cmdAlignCenters.AddToolStripItem(alignCenters);
            cmdAlignCenters.AddToolStripItem(alignCentersToolStripMenuItem);

            SimpleCommand cmdAlignRight = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.AlignRight);
            cmdAlignRight.AddToolStripItem(alignRights);
            cmdAlignRight.AddToolStripItem(alignRightsToolStripMenuItem);

            SimpleCommand cmdAlignTop = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.AlignTop);
            cmdAlignTop.AddToolStripItem(alignTops);
            cmdAlignTop.AddToolStripItem(alignTopsToolStripMenuItem);

            SimpleCommand cmdAlignMiddles = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.AlignHorizontalCenters);
            cmdAlignMiddles.AddToolStripItem(alignMiddles);
            cmdAlignMiddles.AddToolStripItem(alignMiddlesToolStripMenuItem);

            SimpleCommand cmdAlignBottom = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.AlignBottom);
            cmdAlignBottom.AddToolStripItem(alignBottoms);
            cmdAlignBottom.AddToolStripItem(alignBottomsToolStripMenuItem);

            SimpleCommand cmdAlignToGrid = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.AlignToGrid);
            cmdAlignToGrid.AddToolStripItem(alignToGrid);
            cmdAlignToGrid.AddToolStripItem(alignToGridToolStripMenuItem);


            // Layout Commands
            SimpleCommand cmdCenterHorizontal = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.CenterHorizontally);
            // The center-in-container menu items share their commands with the centerHorizontal
            // and centerVertical toolbar buttons.
            cmdCenterHorizontal.AddToolStripItem(horizonallyToolStripMenuItem);
            cmdCenterHorizontal.AddToolStripItem(centerHorizontal);

            SimpleCommand cmdCenterVertical = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.CenterVertically);
            cmdCenterVertical.AddToolStripItem(verticallyToolStripMenuItem);
            cmdCenterVertical.AddToolStripItem(centerVertical);


            // The make-same-size items use the sizeToControl actions. The Both item and
            // sizeToControlButton use SizeToControl to set width and height together.
            SimpleCommand cmdSizeWidth = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.SizeToControlWidth);
            cmdSizeWidth.AddToolStripItem(widthToolStripMenuItem);
            cmdSizeWidth.AddToolStripItem(sizeToControlWidthButton);

            SimpleCommand cmdSizeHeight = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.SizeToControlHeight);
            cmdSizeHeight.AddToolStripItem(heightToolStripMenuItem);
            cmdSizeHeight.AddToolStripItem(sizeToControlHeightButton);

            SimpleCommand cmdSizeBoth = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.SizeToControl);
            cmdSizeBoth.AddToolStripItem(bothToolStripMenuItem);
            cmdSizeBoth.AddToolStripItem(sizeToControlButton);

            SimpleCommand cmdSizeToGrid = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.SizeToGrid);
            cmdSizeToGrid.AddToolStripItem(sizeToGridToolStripMenuItem);
            cmdSizeToGrid.AddToolStripItem(sizeToGridButton);

            SimpleCommand cmdMakeHSpaceEqual = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.HorizontalSpaceMakeEqual);
            cmdMakeHSpaceEqual.AddToolStripItem(makeHSpaceEqualToolStripMenuItem);
            cmdMakeHSpaceEqual.AddToolStripItem(makeHSpaceEqualButton);

            SimpleCommand cmdIncreaseHSpace = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.HorizontalSpaceIncrease);
            cmdIncreaseHSpace.AddToolStripItem(increaseHSpaceToolStripMenuItem);
            cmdIncreaseHSpace.AddToolStripItem(increaseHSpaceButton);

            SimpleCommand cmdDecreaseHSpace = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.HorizontalSpaceDecrease);
            cmdDecreaseHSpace.AddToolStripItem(decreaseHSpaceToolStripMenuItem);
            cmdDecreaseHSpace.AddToolStripItem(decreaseHSpaceButton);

            // The remove-space menu item and button run the designer's HorizontalSpaceConcatenate
            // action. The vertical group below follows the same pattern with
            // VerticalSpaceConcatenate.
            SimpleCommand cmdRemoveHSpace = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.HorizontalSpaceConcatenate);
            cmdRemoveHSpace.AddToolStripItem(removeHSpaceToolStripMenuItem);
            cmdRemoveHSpace.AddToolStripItem(removeHSpaceButton);

            SimpleCommand cmdMakeVSpaceEqual = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.VerticalSpaceMakeEqual);
            cmdMakeVSpaceEqual.AddToolStripItem(makeVSpaceEqualToolStripMenuItem);
            cmdMakeVSpaceEqual.AddToolStripItem(makeVSpaceEqualButton);

            SimpleCommand cmdIncreaseVSpace = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.VerticalSpaceIncrease);
            cmdIncreaseVSpace.AddToolStripItem(increaseVSpaceToolStripMenuItem);
            cmdIncreaseVSpace.AddToolStripItem(increaseVSpaceButton);

            SimpleCommand cmdDecreaseVSpace = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.VerticalSpaceDecrease);
            cmdDecreaseVSpace.AddToolStripItem(decreaseVSpaceToolStripMenuItem);
            cmdDecreaseVSpace.AddToolStripItem(decreaseVSpaceButton);

            SimpleCommand cmdRemoveVSpace = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.VerticalSpaceConcatenate);
            cmdRemoveVSpace.AddToolStripItem(removeVSpaceToolStripMenuItem);
            cmdRemoveVSpace.AddToolStripItem(removeVSpaceButton);

            // Bring-to-front and send-to-back bind the Order submenu items to the last two
            // layout-toolbar buttons.
            SimpleCommand cmdBringToFront = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.BringToFront);
            cmdBringToFront.AddToolStripItem(bringToFrontToolStripMenuItem);
            cmdBringToFront.AddToolStripItem(bringToFrontButton);

            SimpleCommand cmdSendToBack = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.SendToBack);
            cmdSendToBack.AddToolStripItem(sendToBackToolStripMenuItem);
            cmdSendToBack.AddToolStripItem(sendToBackButton);

            // Report Commands
            SimpleCommand cmdReportParameters = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.ReportParameters);
            cmdReportParameters.AddToolStripItem(reportParametersToolStripMenuItem);

            SimpleCommand cmdReportImages = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.ReportImages);
            cmdReportImages.AddToolStripItem(reportImagesToolStripMenuItem);

            // Report Properties is the only report command that has a toolbar button as well as a
            // menu item.
            SimpleCommand cmdReportProperties = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.ReportProperties);
            cmdReportProperties.AddToolStripItem(reportPropertiesButton);
            cmdReportProperties.AddToolStripItem(reportPropertiesToolStripMenuItem);

            SimpleCommand cmdPageHeader = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.PageHeader);
            cmdPageHeader.AddToolStripItem(pageHeaderToolStripMenuItem);

            SimpleCommand cmdPageFooter = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.PageFooter);
            cmdPageFooter.AddToolStripItem(pageFooterToolStripMenuItem);

            // The Report > View items bind the designer's ViewLayout, ViewCode and Preview
            // actions. InitializeComponent starts the designer on its Layout tab.
            SimpleCommand cmdViewLayout = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.ViewLayout);
            cmdViewLayout.AddToolStripItem(layoutToolStripMenuItem);

            SimpleCommand cmdViewCode = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.ViewCode);
            cmdViewCode.AddToolStripItem(codeToolStripMenuItem);

            SimpleCommand cmdViewPreview = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Preview);
            cmdViewPreview.AddToolStripItem(previewToolStripMenuItem);
            
            // HELP COMMANDS
            SimpleCommand cmdHelp = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.Help);
            // helpTopicsToolStripMenuItem is bound to the library's Help action here, and it also
            // has helpTopicsToolStripMenuItem_Click attached in InitializeComponent.
            cmdHelp.AddToolStripItem(helpTopicsToolStripMenuItem);

            SimpleCommand cmdAbout = new SimpleCommand(userDesignerControl, userDesignerControl.Actions.About);
            cmdAbout.AddToolStripItem(aboutToolStripMenuItem);
        }

        /// <summary>
        /// The finalizer only clears the three reference fields and releases nothing; releasing
        /// resources is left to Dispose.
        /// </summary>
        ~ReportDesigner()
        {
            _reportDataAccess = null;
            _reportService = null;
            _report = null;
        }

        private void ReportDesigner_Load( object sender, EventArgs e )
        {
            // Copies each toolbar's actual visibility into its context-menu checkmark, so the menu
            // starts out matching the toolbars.
            standardToolStripContextMenuItem.Checked = commandStrip.Visible;
            formattingToolStripContextMenuItem.Checked = formatStrip.Visible;
            layoutToolStripContextMenuItem.Checked = controlCommandsStrip.Visible;
        }

        private void standardToolStripContextMenuItem_Click( object sender, EventArgs e )
        {
            // The chained assignment flips the toolbar's visibility and writes the new value to
            // the checkmark in one step. For example, a visible toolbar becomes hidden and its
            // item becomes unchecked.
            standardToolStripContextMenuItem.Checked = commandStrip.Visible = !commandStrip.Visible;
        }

        private void formattingToolStripContextMenuItem_Click( object sender, EventArgs e )
        {
            // Same toggle as above, applied to the formatting toolbar.
            formattingToolStripContextMenuItem.Checked = formatStrip.Visible = !formatStrip.Visible;
        }

        private void layoutToolStripContextMenuItem_Click( object sender, EventArgs e )
        {
            // Same toggle, applied to the layout toolbar.
            layoutToolStripContextMenuItem.Checked = controlCommandsStrip.Visible = !controlCommandsStrip.Visible;
        }

        /// <summary>
        /// Loads Report into the designer. Report must be set first, because Report.Name is read
        /// with no guard. The method is virtual so derived forms can change how the layout is
        /// loaded.
        /// </summary>
        public virtual void Design( )
        {
            // Clears any result left from an earlier session, so a leftover Cancel cannot make
            // FormClosing skip its unsaved-changes prompt.
            DialogResult = DialogResult.None;
            this.Text = this.Report.Name;
            // A report with no stored layout leaves the designer's current document untouched and
            // only updates the title.
            if( this.Report.Layout != null )
            {
                // The type check wraps the locator only once, so calling Design again does not
                // nest a second wrapper. It is installed before LoadReport so it is already in
                // place while the layout loads.
                if ( !(userDesignerControl.ResourceLocator is DALSALORResourceLocator) )
                    userDesignerControl.ResourceLocator = new DALSALORResourceLocator(userDesignerControl.ResourceLocator, _reportService);
                // Layout holds the serialized report bytes. The stream wraps that array directly
                // and is not disposed here.
                userDesignerControl.LoadReport(new MemoryStream(this.Report.Layout));
            }
        }

        /// <summary>
        /// A plain field wrapper. Setting it does not reload the designer; Design must be called
        /// again for that.
        /// </summary>
        public Report Report
        {
            get { return _report; }
            set { _report = value; }
        }

        public bool Dirty
        {
            // Reads the designer's own change tracking live on every access; nothing is cached on
            // this form.
            get{ return userDesignerControl.IsDirty; }
        }

        /// <summary>
        /// Shared by the Save toolbar button and File &gt; Save.
        /// </summary>
        private void buttonSave_Click( object sender, EventArgs e )
        {
            try
            {
                SaveLayout();

                // Close raises ReportDesigner_FormClosing, where DialogResult is already OK from
                // SaveLayout.
                Close();
            }
            catch ( Exception ex )
            {
                // Any failure from saving is reported as its message only, and the form stays open
                // with its edits.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Virtual so derived forms can change how the layout is stored. It only updates the
        /// in-memory Report object.
        /// </summary>
        protected virtual void SaveLayout()
        {
            MemoryStream ms = new MemoryStream();
            // Serializes the designer's current document into an in-memory stream.
            userDesignerControl.SaveReport(ms);
            // ToArray copies the stream's contents into a new byte array, which replaces
            // Report.Layout.
            this.Report.Layout = ms.ToArray();
            // OK signals to the caller that a save happened. While the form is shown through
            // ShowDialog, this assignment also ends the dialog.
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click( object sender, EventArgs e )
        {
            // Setting Cancel before Close makes FormClosing skip the unsaved-changes prompt, so
            // cancelling discards edits without asking.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Runs on every close path and prompts only when the designer has changes and the close
        /// was not a cancel.
        /// </summary>
        private void ReportDesigner_FormClosing( object sender, FormClosingEventArgs e )
        {
            DialogResult result;
            if (Dirty && DialogResult != DialogResult.Cancel)
            {
                // The prompt defaults to its second button, which is No, so pressing Enter closes
                // without saving.
                result = MessageBox.Show(Resources.SaveChanges, Resources.Warning, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.Yes)
                {
                    // Yes saves through SaveLayout and lets the close continue with DialogResult
                    // set to OK.
                    SaveLayout();
                }
                else if (result == DialogResult.Cancel)
                {
                    // Vetoing the close leaves the form open with the designer and its unsaved
                    // changes intact; a No answer falls through and the close proceeds without
                    // saving.
                    e.Cancel = true;
                    return;
                }
            }

        }
        /// <summary>
        /// Exit asks only when the designer reports changes.
        /// </summary>
        private void fileMenuExit_Click(object sender, EventArgs e)
        {
            DialogResult result;
            if (Dirty)
            {
                result = MessageBox.Show(Resources.SaveChanges, Resources.Warning, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
                if (result == DialogResult.Yes)
                {
                    // SaveLayout sets DialogResult to OK; no Close call follows on this branch.
                    SaveLayout();
                }
                else if (result == DialogResult.No)
                {
                    // A No answer goes through buttonCancel_Click, which sets Cancel and closes
                    // without a second prompt; a Cancel answer leaves the form open. Null
                    // arguments work because that handler ignores sender and e.
                    buttonCancel_Click(null, null);
                }
            }
            else
            {
                buttonCancel_Click(null, null);
            }
        }
        private void helpTopicsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens a fixed help topic through HelpApi, passing the topic id as an unsigned
            // literal.
            HelpApi.Help.ExtShowHelp(7404u);
        }
    }
    
}
