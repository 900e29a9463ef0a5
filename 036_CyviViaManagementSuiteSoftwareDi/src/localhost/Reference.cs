namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.localhost {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="SoftwareDistributionSoap", Namespace="http://tempuri.org/")]
    public partial class SoftwareDistribution : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ListAvailableScriptsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public SoftwareDistribution() {
            this.Url = "http://localhost/cyvivia/managementsuite/core/core.anonymous/softwaredistribution.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event ListAvailableScriptsCompletedEventHandler ListAvailableScriptsCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ListAvailableScripts", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] ListAvailableScripts(int consoleUserIdn, bool showOsd) {
            object[] results = this.Invoke("ListAvailableScripts", new object[] {
                        consoleUserIdn,
                        showOsd});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BeginListAvailableScripts(int consoleUserIdn, bool showOsd, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListAvailableScripts", new object[] {
                        consoleUserIdn,
                        showOsd}, callback, asyncState);
        }
        
        public string[] EndListAvailableScripts(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        public void ListAvailableScriptsAsync(int consoleUserIdn, bool showOsd) {
            this.ListAvailableScriptsAsync(consoleUserIdn, showOsd, null);
        }
        
        public void ListAvailableScriptsAsync(int consoleUserIdn, bool showOsd, object userState) {
            if ((this.ListAvailableScriptsOperationCompleted == null)) {
                this.ListAvailableScriptsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListAvailableScriptsOperationCompleted);
            }
            this.InvokeAsync("ListAvailableScripts", new object[] {
                        consoleUserIdn,
                        showOsd}, this.ListAvailableScriptsOperationCompleted, userState);
        }
        
        private void OnListAvailableScriptsOperationCompleted(object arg) {
            if ((this.ListAvailableScriptsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListAvailableScriptsCompleted(this, new ListAvailableScriptsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class ListAvailableScriptsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ListAvailableScriptsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public string[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string[])(this.results[0]));
            }
        }
    }
}
