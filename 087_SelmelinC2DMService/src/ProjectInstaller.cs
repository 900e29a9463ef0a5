/*
 * Lets installation tools register the service, which they find through the RunInstaller(true)
 * attribute.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace Selmelin.C2DMService {

    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer {
        
        public ProjectInstaller() {
            InitializeComponent();
        }

    }
}
