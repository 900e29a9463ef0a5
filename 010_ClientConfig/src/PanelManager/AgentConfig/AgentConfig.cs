// The web-reference proxy of 013's AgentConfig.asmx (core.secure, namespace http://tempuri.org/): Update,
// Rename and Delete of an agent configuration on the core, each synchronous and asynchronous with its
// completed event (the delegates are in Reference.cs).
namespace PanelManager.AgentConfig {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    [System.Web.Services.WebServiceBindingAttribute(Name="AgentConfigSoap", Namespace="http://tempuri.org/")]
    public partial class AgentConfig : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public AgentConfig() {
            this.Url = "http://localhost/cyvivia/managementsuite/core/core.secure/AgentConfig.asmx";
        }
        
        public event UpdateCompletedEventHandler UpdateCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Update", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Update(string configurationName) {
            object[] results = this.Invoke("Update", new object[] {configurationName});
            return ((bool)(results[0]));
        }
        
        public void UpdateAsync(string configurationName) {
            this.UpdateAsync(configurationName, null);
        }
        
        public void UpdateAsync(string configurationName, object userState) {
            this.InvokeAsync("Update", new object[] {configurationName}, this.OnUpdateOperationCompleted, userState);
        }
        
        private void OnUpdateOperationCompleted(object arg) {
            if ((this.UpdateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateCompleted(this, new UpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public event RenameCompletedEventHandler RenameCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Rename", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Rename(string newConfigurationName, string oldConfigurationName) {
            object[] results = this.Invoke("Rename", new object[] {newConfigurationName, oldConfigurationName});
            return ((bool)(results[0]));
        }
        
        public void RenameAsync(string newConfigurationName, string oldConfigurationName) {
            this.RenameAsync(newConfigurationName, oldConfigurationName, null);
        }
        
        public void RenameAsync(string newConfigurationName, string oldConfigurationName, object userState) {
            this.InvokeAsync("Rename", new object[] {newConfigurationName, oldConfigurationName}, this.OnRenameOperationCompleted, userState);
        }
        
        private void OnRenameOperationCompleted(object arg) {
            if ((this.RenameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RenameCompleted(this, new RenameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public event DeleteCompletedEventHandler DeleteCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Delete", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool Delete(string configurationName) {
            object[] results = this.Invoke("Delete", new object[] {configurationName});
            return ((bool)(results[0]));
        }
        
        public void DeleteAsync(string configurationName) {
            this.DeleteAsync(configurationName, null);
        }
        
        public void DeleteAsync(string configurationName, object userState) {
            this.InvokeAsync("Delete", new object[] {configurationName}, this.OnDeleteOperationCompleted, userState);
        }
        
        private void OnDeleteOperationCompleted(object arg) {
            if ((this.DeleteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteCompleted(this, new DeleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    public partial class UpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    public partial class RenameCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal RenameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    public partial class DeleteCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DeleteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
