/*
 * Registers the service with Windows at install time, running it under the LocalSystem account and
 * starting it automatically at boot under the name SelmelinProfileService.
 */
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;
 
namespace Selmelin.MDM.Service {
    [RunInstaller(true)]
    public class ProjectInstaller : Installer {
        private IContainer components;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;
 
        public ProjectInstaller() {
            InitializeComponent();
        }
 
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
          this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
          this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
          // 
          // serviceProcessInstaller1
          // 
          this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
          this.serviceProcessInstaller1.Password = null;
          this.serviceProcessInstaller1.Username = null;
          // 
          // serviceInstaller1
          // 
          this.serviceInstaller1.Description = "Evaluates and refreshes device Profiles.";
          this.serviceInstaller1.DisplayName = "Selmelin Profile Service";
          this.serviceInstaller1.ServiceName = "SelmelinProfileService";
          this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
          // 
          // ProjectInstaller
          // 
          this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }
    }
}
