#pragma warning disable 1591

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.localhost {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    public delegate void ListAvailableScriptsCompletedEventHandler(object sender, ListAvailableScriptsCompletedEventArgs e);
}

#pragma warning restore 1591
