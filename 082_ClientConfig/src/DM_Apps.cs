/*
 * Lets the user move desktop-management applets between an unselected list on the left and a
 * selected list on the right, recording each choice as IsSelected on an AppletInfo in
 * m_AppletList, which is keyed by the applet's resource name. OnLoad fills both lists from the
 * data object's xAppletList, building a default list when it is empty, and fills m_htAppletNameMap
 * so the localized text shown can be turned back into that key. The move handlers flip IsSelected,
 * EnableControls and DisableControls show or hide applets as their components turn on or off, and
 * OnOk writes the list back.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// User Control for DM Apps applet.
	/// </summary>
	public partial class DM_Apps : ClientConfigPanelObject
	{
        
        #region Constructor
        private System.Resources.ResourceManager resources = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());  
        public DM_Apps()
        {
            InitializeComponent();
            tagName = "DM_Apps";
			UsePanel = !IsLicenseInventoryOnly();						
            // Every lookup here uses resource1: applet names are resource keys, and the text in
            // the lists is resource1.GetString of that key.
            resource1 = new System.Resources.ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());  
            component = ComponentType.DESKTOPMANAGEMENT;
            // Maps shown text to resource key; it is filled only in OnLoad.
            m_htAppletNameMap = new System.Collections.Hashtable();		
        }		
		#endregion

		#region Properties
        public override string TreeNodeName
		{
			get
			{				
                return resource1.GetString("DM_Apps.Name");                
			}
        }
		#endregion

		#region Methods

	    public override bool OnOk()
		{
            bool retValue = true;
            Cursor.Current = Cursors.WaitCursor;
            // This cast runs before the try, so a null or wrongly typed PanelManager throws out of
            // OnOk instead of giving false.
            DesktopManagerDataObject dmDataObj = ((ClientCfgPanelManager)PanelManager).desktopManagerDataObject;
            try
            {
                dmDataObj.Component = component;
                dmDataObj.Pm = (ClientCfgPanelManager)PanelManager;

                // m_AppletList is set by OnLoad, so OnLoad must run first; if it is still null,
                // reading Count throws and the catch turns that into false.
                if (m_AppletList.Count == 0)
                {
                    // An empty list is rebuilt with every applet selected and marked active.
                    CreateAppletList();
                    dmDataObj.xAppletList = m_AppletList;
                }
                else
                {                    
                    foreach (KeyValuePair<string, AppletInfo> applet in m_AppletList)
                    {
                        AppletInfo appletInfo = applet.Value;                    
                        // Component state is read again at save time rather than kept from load or
                        // from CreateAppletList.
                        appletInfo.IsComponentActive = ((ClientCfgPanelManager)PanelManager).IsComponentActive(appletInfo.ComponentType);
                        if(!appletInfo.IsComponentActive)
                        {
                            // An applet whose component is off is stored as selected whatever the
                            // lists showed, even one that DisableControls removed from the left
                            // list.
                            appletInfo.IsSelected = true;
                        }
                    }
                    dmDataObj.xAppletList = m_AppletList;
                }
                retValue = true;
            }
            catch (Exception)
            {
                retValue = false;
            }
            Cursor.Current = Cursors.Default;
            return retValue;
		}

        /// <summary>
        /// When change the checkbox, controls will be activated/deactivated as component.
        /// </summary>
        public override void EnableControls()
        {
            base.EnableControls();

            try
            {
                // For each applet whose component is active, puts its text back into the list that
                // matches IsSelected; the Contains checks stop an applet already shown from being
                // added twice, so repeated calls add nothing new.
                foreach (KeyValuePair<string, AppletInfo> applet in m_AppletList)
                {
                    AppletInfo appletInfo = applet.Value;
                    bool compActive = ((ClientCfgPanelManager)PanelManager).IsComponentActive(appletInfo.ComponentType);
                    string appletName = resource1.GetString(appletInfo.Name);
                    if (compActive)
                    {
                        if (appletInfo.IsSelected && !listBoxRight.Items.Contains(appletName))
                        {
                            listBoxRight.Items.Add(appletName);
                        }
                        if (!appletInfo.IsSelected && !listBoxLeft.Items.Contains(appletName))
                        {
                            listBoxLeft.Items.Add(appletName);
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // A failure, such as m_AppletList still being null before OnLoad, is only written
                // to the console, and the lists stay as far as the loop got.
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Inactivate those applets whose components are inactive.
        /// </summary>
        public override void DisableControls()
        {
            base.DisableControls();

            try
            {
                foreach (KeyValuePair<string, AppletInfo> applet in m_AppletList)
                {
                    AppletInfo appletInfo = applet.Value;
                    bool compActive = ((ClientCfgPanelManager)PanelManager).IsComponentActive(appletInfo.ComponentType);
                    string appletName = resource1.GetString(appletInfo.Name);
                    // Removes the applet from both lists without touching IsSelected, so a later
                    // EnableControls returns it to the side it left.
                    if (!compActive)
                    {
                        if (listBoxRight.Items.Contains(appletName))
                        {
                            listBoxRight.Items.Remove(appletName);
                        }
                        if (listBoxLeft.Items.Contains(appletName))
                        {
                            listBoxLeft.Items.Remove(appletName);
                        }
                    }
                   
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

	    public override bool OnLoad()
        {
            if (this.PanelManager == null)
                return false;
            try
            {
                DesktopManagerDataObject dmDataObj = ((ClientCfgPanelManager)PanelManager).desktopManagerDataObject;
                // Both lists are cleared so the display comes from the data object alone.
                listBoxRight.Items.Clear();
                listBoxLeft.Items.Clear();
                m_AppletList = dmDataObj.xAppletList;
                if (m_AppletList.Count == 0)
                {
                    CreateAppletList();
                }
                foreach (KeyValuePair<string, AppletInfo> applet in m_AppletList)
                {
                    AppletInfo appletInfo = applet.Value;
                    // The map is keyed by localized text; two applets whose names localize to the
                    // same text make Add throw, and the load ends with false.
                    m_htAppletNameMap.Add(resource1.GetString(appletInfo.Name), appletInfo.Name);
                    if (appletInfo.IsSelected)
                    {
                        // Only IsSelected picks the side here; component state is left to
                        // EnableControls and DisableControls.
                        listBoxRight.Items.Add(resource1.GetString(appletInfo.Name));
                    }
                    else
                    {
                        listBoxLeft.Items.Add(resource1.GetString(appletInfo.Name));
                    }                    
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                return false;
            }
            return true;
        } 

        /// <summary>
        /// Compares case-insensitively, and only against the right list.
        /// </summary>
        private bool IsContains(string item)
        {
            for (int i = 0; i < listBoxRight.Items.Count; i++)
            {
                if ( ((string)listBoxRight.Items[i]).ToLower() == item.ToLower() )
                    return true;
            }
            return false;            
        }

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.clientconfig6344;			
			}
		}	
        #endregion

        #region Events
        private void DM_Apps_Load(object sender, System.EventArgs e)
        {
            // Nothing is selected on first show, so both move buttons start disabled.
            SetSelectButtonSatus();
        }

        /// <summary>
        /// Put selected items from LeftBox to RightBox.
        /// </summary>
        private void SelectForms()
        {
            // SelectedItems shrinks as items are removed, so the count is taken once and both
            // loops walk from the end.
            int len = listBoxLeft.SelectedItems.Count;
            
            // Walking backwards adds items to the right list in reverse order: with A at selected
            // index 0 and B at 1 (len 2), B is added first, then A.
            for (int i = len - 1; i >= 0; i--)
            {
                string item = listBoxLeft.SelectedItems[i].ToString();         
                listBoxRight.Items.Add(item);				
                // The shown text is turned back into the resource key through m_htAppletNameMap,
                // and that key indexes m_AppletList.
                string appletName = m_htAppletNameMap[item].ToString();                
                m_AppletList[appletName].IsSelected = true;
            }

            // Removal is a separate pass after all items are copied; removing from the end leaves
            // the lower entries of SelectedItems in place, so B goes as SelectedItems[1], then A
            // as SelectedItems[0].
            for (int i = len - 1; i >= 0; i--)
            {
                listBoxLeft.Items.Remove(listBoxLeft.SelectedItems[i]);
            }
            
            SetSelectButtonSatus();
        }

        /// <summary>
        /// Put selected items from RightBox to LeftBox.
        /// </summary>
        private void DeselectForms()
        {            
            int len = listBoxRight.SelectedItems.Count;
            for (int i = len - 1; i >= 0; i--)
            {    			
                // Every selected item is copied first, because the second loop still needs the
                // same selection to map and remove each one.
                listBoxLeft.Items.Add(listBoxRight.SelectedItems[i]);    
            }		
            for(int i = len-1; i>=0; i--)
            {                
                string item = listBoxRight.SelectedItems[i].ToString();
                string appletName = m_htAppletNameMap[item].ToString();                
                m_AppletList[appletName].IsSelected = false;
                // SelectedItems[i] is read before the Remove, since afterwards the collection is
                // one item shorter.
                listBoxRight.Items.Remove(listBoxRight.SelectedItems[i]);
            }
            SetSelectButtonSatus();
        }

        private void SetSelectButtonSatus()
        {
            // Each button is enabled only while its source list has a selection; this runs after
            // every move and every change of selection.
            buttonSelect.Enabled = listBoxLeft.SelectedItems.Count > 0;
            buttonDeselet.Enabled = listBoxRight.SelectedItems.Count > 0;
        }

        private void buttonSelect_Click(object sender, System.EventArgs e)
        {
            SelectForms();
        }

        private void buttonDeselet_Click(object sender, System.EventArgs e)
        {
            DeselectForms();
        }

        private void listBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SetSelectButtonSatus();
        }

        private void listBoxLeft_DoubleClick(object sender, System.EventArgs e)
        {
            SelectForms();
        }

        private void listBoxLeft_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                SelectForms();
            }
        }

        private void listBoxRight_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == ' ')
            {
                DeselectForms();
            }
        }

        private void listBoxRight_DoubleClick(object sender, System.EventArgs e)
        {
            DeselectForms();
        }
        #endregion

        #region Logic
        /// <summary>
        /// Creates applet list.
        /// </summary>
        private void CreateAppletList()
        {
            // A new dictionary replaces any earlier list.
            m_AppletList = new System.Collections.Generic.Dictionary<string, AppletInfo>();

            DesktopManagerDataObject dmDataObj = ((ClientCfgPanelManager)PanelManager).desktopManagerDataObject;
            string[] appletArray = (string[])dmDataObj.GetAllApplets().ToArray(typeof(string));
            AppletInfo appletInfo;

            foreach (string applet in appletArray)
            {
                appletInfo = new AppletInfo();
                appletInfo.Name = applet;
                // Every applet starts selected and active; OnOk and EnableControls later check
                // component state again.
                appletInfo.IsSelected = true;
                appletInfo.IsComponentActive = true;
                // The owning component comes from the data object, and it is what
                // IsComponentActive is later asked about.
                appletInfo.ComponentType = dmDataObj.GetAppletComponent(appletInfo.Name);
                // Names are the keys, so a name repeated by GetAllApplets makes Add throw into the
                // caller's catch.
                m_AppletList.Add(appletInfo.Name, appletInfo);
            }            
        }
        #endregion
    }
}
