namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.CustJobRemote {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CustJobRemoteSoap", Namespace="http://tempuri.org/")]
    public class CustJobRemote : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback CancelCustomScriptTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbortCustomScriptTaskOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public CustJobRemote() {
            this.Url = "http://localhost/cyvivia/ManagementSuite/Core/core.secure/CustJobRemote.asmx";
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
        public event CancelCustomScriptTaskCompletedEventHandler CancelCustomScriptTaskCompleted;
        
        /// <remarks/>
        public event AbortCustomScriptTaskCompletedEventHandler AbortCustomScriptTaskCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/CancelCustomScriptTask", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CancelCustomScriptTask(int taskId) {
            object[] results = this.Invoke("CancelCustomScriptTask", new object[] {
                        taskId});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCancelCustomScriptTask(int taskId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CancelCustomScriptTask", new object[] {
                        taskId}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndCancelCustomScriptTask(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void CancelCustomScriptTaskAsync(int taskId) {
            this.CancelCustomScriptTaskAsync(taskId, null);
        }
        
        /// <remarks/>
        public void CancelCustomScriptTaskAsync(int taskId, object userState) {
            if ((this.CancelCustomScriptTaskOperationCompleted == null)) {
                this.CancelCustomScriptTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCancelCustomScriptTaskOperationCompleted);
            }
            this.InvokeAsync("CancelCustomScriptTask", new object[] {
                        taskId}, this.CancelCustomScriptTaskOperationCompleted, userState);
        }
        
        private void OnCancelCustomScriptTaskOperationCompleted(object arg) {
            if ((this.CancelCustomScriptTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CancelCustomScriptTaskCompleted(this, new CancelCustomScriptTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/AbortCustomScriptTask", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AbortCustomScriptTask(int taskId) {
            object[] results = this.Invoke("AbortCustomScriptTask", new object[] {
                        taskId});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginAbortCustomScriptTask(int taskId, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("AbortCustomScriptTask", new object[] {
                        taskId}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndAbortCustomScriptTask(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void AbortCustomScriptTaskAsync(int taskId) {
            this.AbortCustomScriptTaskAsync(taskId, null);
        }
        
        /// <remarks/>
        public void AbortCustomScriptTaskAsync(int taskId, object userState) {
            if ((this.AbortCustomScriptTaskOperationCompleted == null)) {
                this.AbortCustomScriptTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAbortCustomScriptTaskOperationCompleted);
            }
            this.InvokeAsync("AbortCustomScriptTask", new object[] {
                        taskId}, this.AbortCustomScriptTaskOperationCompleted, userState);
        }
        
        private void OnAbortCustomScriptTaskOperationCompleted(object arg) {
            if ((this.AbortCustomScriptTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AbortCustomScriptTaskCompleted(this, new AbortCustomScriptTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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
    public class CancelCustomScriptTaskCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal CancelCustomScriptTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1433")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AbortCustomScriptTaskCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AbortCustomScriptTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
