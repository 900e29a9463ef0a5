/*
 * Registers the service with Windows when run by the installer tool. It installs the service to
 * run as LocalSystem with automatic start, then writes a description and an empty Parameters key
 * under the service's registry entry. Uninstall removes that key again.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace PelmeVio
{
    /// <summary>
    /// RunInstaller(true) lets the installer tool find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceInstaller1.ServiceName = "CyviVia Mobile Management Service";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
            this.Installers.AddRange(new Installer[] {
                this.serviceProcessInstaller1,
                this.serviceInstaller1});
        }

        #region Service Installer Event Handlers

        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }



        #endregion

        #region ProjectInstaller Event Handlers

        /// <summary>
        /// Helps install the service.
        /// </summary>
        /// <param name="stateServer">The IDictionary containing the service state information.</param>

        public override void Install(System.Collections.IDictionary stateServer)
        {
            // Any exception, including one from base.Install, is written to the console and
            // rethrown, so the installation fails and is rolled back.
            try
            {
                base.Install(stateServer);
                //after the service is installed, store the description in the registry
                using (RegistryKey system = Registry.LocalMachine.OpenSubKey("System"))
                using (RegistryKey currentControlSet = system.OpenSubKey("CurrentControlSet"))
                using (RegistryKey services = currentControlSet.OpenSubKey("Services"))
                // Opened writable because SetValue and CreateSubKey write to it; the path is
                // HKLM\System\CurrentControlSet\Services\ followed by the service name.
                using (RegistryKey key = services.OpenSubKey(this.serviceInstaller1.ServiceName, true))
                {
                    key.SetValue("Description", "CyviVia Mobile Management Service");
                    // create a subkey for the service to store custom information
                    key.CreateSubKey("Parameters").Close();
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("An exception was thrown during service installation:\n" + e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Helps uninstall the service.
        /// </summary>
        /// <param name="stateServer">The IDictionary containing the service state information.</param>
        public override void Uninstall(System.Collections.IDictionary stateServer)
        {
            // base.Uninstall runs in finally, so the service is removed even when the Parameters
            // key is missing and DeleteSubKeyTree throws.
            try
            {
                //get rid of our custom key saved
                using (RegistryKey system = Registry.LocalMachine.OpenSubKey("System"))
                using (RegistryKey currentControlSet = system.OpenSubKey("CurrentControlSet"))
                using (RegistryKey services = currentControlSet.OpenSubKey("Services"))
                using (RegistryKey key = services.OpenSubKey(this.serviceInstaller1.ServiceName, true))
                {
                    key.DeleteSubKeyTree("Parameters");
                }
            }
            catch (Exception ex1)
            {
                Console.WriteLine("Exception encountered while uninstalling service:\n" + ex1.ToString());
            }
            finally
            {
                base.Uninstall(stateServer);
            }
        }
        #endregion
    }
}
