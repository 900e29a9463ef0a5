/*
 * Modal dialog that asks for a policy name and closes with OK only when the trimmed name is
 * non-empty and unused. The one-argument constructor is for a new name. The two-argument
 * constructor is for renaming the configuration with the given id, and that configuration's own
 * name then does not count as a clash. The entered text is written back trimmed into the public
 * text box, where the caller can read it.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public.Configurations.Wifi;


namespace Mobile.WinUI.Policies
{
    /// <summary>
    /// Dialog used for create a new policy
    /// </summary>
    public partial class ConfigNameForm : Form
    {
       private Framework.IMobileServices _services;
       /// <summary>
       /// The constructors set _renaming and _configID together: false and -1 for a new name, true
       /// and the given id for a rename.
       /// </summary>
       private bool _renaming;
       private int _configID;

         /// <summary>
        /// constructor
        /// </summary>
        /// <param name="services">needed services</param>
        public ConfigNameForm(IMobileServices services)
        {
            _services = services;
            _renaming = false;
            _configID = -1;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

         
         }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="services">needed services</param>
        /// <param name="configID">configuration id from db</param>
        public ConfigNameForm(IMobileServices services, int configID)
        {
            _services = services;
            _renaming = true;
            _configID = configID;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();


        }


        /// <summary>
        /// Save the create the new policy
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okBtn_Click(object sender, EventArgs e)
        {
           // The trimmed text is written back so the caller reads exactly what was validated; a
           // name of only spaces becomes empty and is rejected below.
           configNameTB.Text = configNameTB.Text.Trim();
           if (configNameTB.Text.Length == 0)
           {
               string caption = _services.GetLocalizedString("Message_DefaultCaption");
               System.Windows.Forms.MessageBox.Show(_services.GetLocalizedString("Message_ConfigNameMustNotBeEmpty"),caption);
               configNameTB.SelectAll();
               configNameTB.Focus();
               // Returning without setting DialogResult keeps the dialog open, with the text
               // selected for retyping.
               return;
           }

           if (CheckConfigNameDuplicated())
           {
               string caption = _services.GetLocalizedString("Message_DefaultCaption");
               System.Windows.Forms.MessageBox.Show(_services.GetLocalizedString("Message_ConfigNameDuplicated"),caption);
               configNameTB.SelectAll();
               configNameTB.Focus();
               return;
           }

           // Setting DialogResult on a modal form closes it and makes ShowDialog return OK.
           this.DialogResult = DialogResult.OK;
        }

         /// <summary>
        /// returns true if the profile already exists
        /// </summary>
        /// <returns></returns>
        private bool CheckConfigNameDuplicated()
        {
            IMobileWebService mobileWebService = _services.GetMobileWSInstance();
            // The configuration info is fetched from the web service on every OK click, so names
            // added elsewhere since the dialog opened are seen.
            DeviceConfigInfo deviceConfigList = mobileWebService.GetDeviceConfigInformation();

            // Only this one list within the returned info is checked for clashes.
            foreach (EvritraDeviceConfigInfo deviceConfig in deviceConfigList.EvritraConfigList)
            {
                //are we renaming the same profile? and if so don't check it for a match 
                if (!_renaming || deviceConfig.Identity != _configID)
                {
                    // The comparison ignores case under the current culture, so Office and OFFICE
                    // clash. When renaming, the skipped entry lets a configuration keep its name
                    // or change only its case.
                    if (deviceConfig.Name.Equals(configNameTB.Text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return true;
                    }
                }


            }

            return false;
        }

      
        
    }
}
