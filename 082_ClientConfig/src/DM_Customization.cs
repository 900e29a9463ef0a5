/*
 * Keeps five shortcut and startup check boxes in step with the desktopManagerDataObject held by
 * the ClientCfgPanelManager behind PanelManager. OnLoad copies the stored values into the boxes
 * and OnOk copies the boxes back, so both methods must name the same five fields. The panel keeps
 * no state of its own beyond the check boxes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
    public partial class DM_Customization : ClientConfigPanelObject
    {       
        #region Constructor
        /// <summary>
        /// Constructor for the control.
        /// </summary>
        public DM_Customization ()
        {
            InitializeComponent();
            tagName = "DM_Customization";
			// UsePanel is false whenever IsLicenseInventoryOnly returns true.
			UsePanel = !IsLicenseInventoryOnly();		
			component = ComponentType.DESKTOPMANAGEMENT;						
		}


		#endregion


		#region Properties		 
        public override string TreeNodeName
		{
			get
			{
				// A new ResourceManager over the ClientConfig.Resource1 resources of this assembly
				// is built on every read.
				System.Resources.ResourceManager resource1 = new  System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());  
                return resource1.GetString("DM_Customization.Name");
			}
        }

        /// <summary>
        /// Returns true if the user is allowed to lock down.
        /// </summary>
        public bool AllowLockDown
        {
            get
            {
                // Read straight from the check box, so it reflects edits not yet saved by OnOk,
                // not the stored value.
                return this.checkBoxAllowLockDown.Checked;
            }
        }
		#endregion


		#region Methods

	    public override bool OnOk()
		{  
            bool retValue = true;
            Cursor.Current = Cursors.WaitCursor;
            // This cast runs before the try, so a PanelManager that is null or not a
            // ClientCfgPanelManager throws out of OnOk instead of giving false.
            DesktopManagerDataObject dmDataObj = ((ClientCfgPanelManager)PanelManager).desktopManagerDataObject;
            try
            {
                dmDataObj.Component = component;
                dmDataObj.Pm = (ClientCfgPanelManager)PanelManager;

                // Each assignment mirrors one in OnLoad; a field added here needs its match there,
                // or the saved value will not show when the page reopens.
                dmDataObj.InstallToDesktop = checkBoxDesktop.Checked;
                dmDataObj.InstallToStartMenu = checkBoxStartMenu.Checked;
                dmDataObj.InstallToProgramGroup = checkBoxProgramGroup.Checked;
                dmDataObj.RunOnLogon = checkBoxRunOnLogon.Checked;
                dmDataObj.AllowToLockDown = checkBoxAllowLockDown.Checked;
                
                Cursor.Current = Cursors.Default;
                return true;
            }
            catch (Exception)
            {
                retValue = false;
            }
            Cursor.Current = Cursors.Default;
            return retValue;
		}	

        public override bool OnLoad()
        {
            // With no panel manager the boxes keep their designer defaults: program group checked,
            // the other four clear.
            if (this.PanelManager == null)
                return false;

            try
            {
                DesktopManagerDataObject dmDataObj = ((ClientCfgPanelManager)PanelManager).desktopManagerDataObject;

                checkBoxDesktop.Checked = dmDataObj.InstallToDesktop;
                checkBoxStartMenu.Checked = dmDataObj.InstallToStartMenu;
                checkBoxProgramGroup.Checked = dmDataObj.InstallToProgramGroup;
                checkBoxRunOnLogon.Checked = dmDataObj.RunOnLogon;
                checkBoxAllowLockDown.Checked = dmDataObj.AllowToLockDown;            
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        } 

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.clientconfig6346;
			}
		} 
		#endregion
	}
}
