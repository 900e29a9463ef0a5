/*
 * Implements IOSDWizard as a thin pass-through to one OSD COM object that is created on first use.
 * Each method passes its arguments unchanged and returns the object's bool, so script names come
 * back through the out and ref parameters exactly as the COM side sets them.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Plugins;
using OSDPLUGLib;

namespace CyviVia.ManagementSuite.WinConsole.Tools
{
    /// <summary>
    /// Wrapper class that implements the IOSDWizard interface
    /// </summary>
    public class OSDWizard : IOSDWizard
    {
        /// <summary>
        /// Stays null until the Wizard property first runs; after that, all three methods share
        /// this instance.
        /// </summary>
        private OsdInterfaceClass _osd = null;

        /// <summary>
        /// Obtain thre reference to the OsdInterfaceClass wrapper
        /// </summary>
        OsdInterfaceClass Wizard
        {
            get
            {
                if (_osd == null)
                {
                    _osd = new OsdInterfaceClass();
                }
                return _osd;
            }
        }

        /// <summary>
        /// Wrapper for the CreateNewScript method of the OsdInterfaceClass, launches the OSD wizard
        /// </summary>
        /// <param name="scriptname">Output string for the name of the created script</param>
        /// <returns>bool indicating success or failure</returns>
        public bool CreateNewScript( out string scriptName )
        {
            // The COM call assigns the out parameter, so its value after a false result depends on
            // that object alone.
            return Wizard.CreateNewScript( out scriptName );
        }

        /// <summary>
        /// Wrapper for the ModifyScript method of the OsdInterfaceClass, launches the OSD editor
        /// </summary>
        /// <param name="scriptname">reference to string with the name of the script to modify</param>
        /// <returns>bool indicating success or failure</returns>
        public bool ModifyScript( ref string scriptName )
        {
            // scriptName goes in as the script to edit and may be replaced by the COM call.
            return Wizard.ModifyScript( ref scriptName );
        }

        /// <summary>
        /// Wrapper for the LaunchCollectionManager method, launches the library manager
        /// </summary>
        /// <returns>bool indicating success or failure</returns>
        public bool LaunchCollectionManager()
        {
            return Wizard.LaunchCollectionManager();
        }
    }
}
