using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.Core
{
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="SoftwareDistributionSoap", Namespace="http://tempuri.org/")]
public class SoftwareDistribution : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ListAvailableScriptsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
    /// <remarks/>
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
        
    /// <remarks/>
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
        
    /// <remarks/>
    public new bool UseDefaultCredentials {
        get {
            return base.UseDefaultCredentials;
        }
        set {
            base.UseDefaultCredentials = value;
            this.useDefaultCredentialsSetExplicitly = true;
        }
    }
        
    /// <remarks/>
    public event ListAvailableScriptsCompletedEventHandler ListAvailableScriptsCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ListAvailableScripts", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] ListAvailableScripts(int consoleUserIdn, bool showOsd) {
            object[] results = this.Invoke("ListAvailableScripts", new object[] {
                        consoleUserIdn,
                        showOsd});
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginListAvailableScripts(int consoleUserIdn, bool showOsd, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ListAvailableScripts", new object[] {
                        consoleUserIdn,
                        showOsd}, callback, asyncState);
        }
        
        /// <remarks/>
        public string[] EndListAvailableScripts(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <remarks/>
        public void ListAvailableScriptsAsync(int consoleUserIdn, bool showOsd) {
            this.ListAvailableScriptsAsync(consoleUserIdn, showOsd, null);
        }
        
        /// <remarks/>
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
        
    /// <remarks/>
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
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ListAvailableScriptsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ListAvailableScriptsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string[] Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string[])(this.results[0]));
            }
        }
    }

        /// <remarks/>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
        public delegate void ListAvailableScriptsCompletedEventHandler(object sender, ListAvailableScriptsCompletedEventArgs e);
}
