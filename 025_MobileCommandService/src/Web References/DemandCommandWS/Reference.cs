// The web-reference proxy of 060's DemandCommandWS.asmx (namespace http://tempuri.org/), with the
// operations this service calls, each synchronous and asynchronous (fire and forget).
namespace MobileCommandService.DemandCommandWS {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    [System.Web.Services.WebServiceBindingAttribute(Name="DemandCommandWSSoap", Namespace="http://tempuri.org/")]
    public partial class DemandCommandWS : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public DemandCommandWS() {
            this.Url = global::MobileCommandService.Properties.Settings.Default.MobileCommandService_DemandCommandWS_DemandCommandWS;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Command", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Command(int platformtype, string deviceid, int commandid, string[] args) {
            object[] results = this.Invoke("Command", new object[] {platformtype, deviceid, commandid, args});
            return ((int)(results[0]));
        }
        
        public void CommandAsync(int platformtype, string deviceid, int commandid, string[] args) {
            this.InvokeAsync("Command", new object[] {platformtype, deviceid, commandid, args}, this.OnOperationCompleted);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Lock", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Lock(string UDID, string Token, string Magic) {
            object[] results = this.Invoke("Lock", new object[] {UDID, Token, Magic});
            return ((int)(results[0]));
        }
        
        public void LockAsync(string UDID, string Token, string Magic) {
            this.InvokeAsync("Lock", new object[] {UDID, Token, Magic}, this.OnOperationCompleted);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Wipe", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int Wipe(string UDID, string Token, string Magic) {
            object[] results = this.Invoke("Wipe", new object[] {UDID, Token, Magic});
            return ((int)(results[0]));
        }
        
        public void WipeAsync(string UDID, string Token, string Magic) {
            this.InvokeAsync("Wipe", new object[] {UDID, Token, Magic}, this.OnOperationCompleted);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/RemovePasscode", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int RemovePasscode(string UDID, string Token, string Magic, string UnlockToken) {
            object[] results = this.Invoke("RemovePasscode", new object[] {UDID, Token, Magic, UnlockToken});
            return ((int)(results[0]));
        }
        
        public void RemovePasscodeAsync(string UDID, string Token, string Magic, string UnlockToken) {
            this.InvokeAsync("RemovePasscode", new object[] {UDID, Token, Magic, UnlockToken}, this.OnOperationCompleted);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UnManageDevice", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UnManageDevice(string UDID, string Token, string Magic) {
            object[] results = this.Invoke("UnManageDevice", new object[] {UDID, Token, Magic});
            return ((int)(results[0]));
        }
        
        public void UnManageDeviceAsync(string UDID, string Token, string Magic) {
            this.InvokeAsync("UnManageDevice", new object[] {UDID, Token, Magic}, this.OnOperationCompleted);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetInventory", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetInventory(string UDID, string InventoryCommandSubType, string Token, string Magic) {
            object[] results = this.Invoke("GetInventory", new object[] {UDID, InventoryCommandSubType, Token, Magic});
            return ((int)(results[0]));
        }
        
        public void GetInventoryAsync(string UDID, string InventoryCommandSubType, string Token, string Magic) {
            this.InvokeAsync("GetInventory", new object[] {UDID, InventoryCommandSubType, Token, Magic}, this.OnOperationCompleted);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/UpdatePolicies", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdatePolicies(string UDID, string Token, string Magic) {
            object[] results = this.Invoke("UpdatePolicies", new object[] {UDID, Token, Magic});
            return ((int)(results[0]));
        }
        
        public void UpdatePoliciesAsync(string UDID, string Token, string Magic) {
            this.InvokeAsync("UpdatePolicies", new object[] {UDID, Token, Magic}, this.OnOperationCompleted);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ForceDeviceCheckin", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ForceDeviceCheckin(string UDID, string Token, string Magic) {
            object[] results = this.Invoke("ForceDeviceCheckin", new object[] {UDID, Token, Magic});
            return ((int)(results[0]));
        }
        
        public void ForceDeviceCheckinAsync(string UDID, string Token, string Magic) {
            this.InvokeAsync("ForceDeviceCheckin", new object[] {UDID, Token, Magic}, this.OnOperationCompleted);
        }
        
        private void OnOperationCompleted(object arg) {
        }
    }
}
