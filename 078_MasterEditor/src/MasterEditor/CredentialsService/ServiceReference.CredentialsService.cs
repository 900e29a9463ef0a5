namespace MasterEditor.CredentialsService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MECredentialsServiceClient : System.ServiceModel.ClientBase<IMECredentialsService>, IMECredentialsService {

        private BeginOperationDelegate onBeginGetPayloadListDelegate;

        private EndOperationDelegate onEndGetPayloadListDelegate;

        private System.Threading.SendOrPostCallback onGetPayloadListCompletedDelegate;

        private BeginOperationDelegate onBeginGetPayloadDelegate;

        private EndOperationDelegate onEndGetPayloadDelegate;

        private System.Threading.SendOrPostCallback onGetPayloadCompletedDelegate;

        private BeginOperationDelegate onBeginUpdatePayloadDelegate;

        private EndOperationDelegate onEndUpdatePayloadDelegate;

        private System.Threading.SendOrPostCallback onUpdatePayloadCompletedDelegate;

        private BeginOperationDelegate onBeginRemovePayloadDelegate;

        private EndOperationDelegate onEndRemovePayloadDelegate;

        private System.Threading.SendOrPostCallback onRemovePayloadCompletedDelegate;

        private BeginOperationDelegate onBeginGetIdentityCertListDelegate;

        private EndOperationDelegate onEndGetIdentityCertListDelegate;

        private System.Threading.SendOrPostCallback onGetIdentityCertListCompletedDelegate;

        private BeginOperationDelegate onBeginGetRootCertListDelegate;

        private EndOperationDelegate onEndGetRootCertListDelegate;

        private System.Threading.SendOrPostCallback onGetRootCertListCompletedDelegate;

        private BeginOperationDelegate onBeginGetCredDetailsDelegate;

        private EndOperationDelegate onEndGetCredDetailsDelegate;

        private System.Threading.SendOrPostCallback onGetCredDetailsCompletedDelegate;

        private BeginOperationDelegate onBeginGetDetailsFromByteArrDelegate;

        private EndOperationDelegate onEndGetDetailsFromByteArrDelegate;

        private System.Threading.SendOrPostCallback onGetDetailsFromByteArrCompletedDelegate;

        private BeginOperationDelegate onBeginOpenDelegate;

        private EndOperationDelegate onEndOpenDelegate;

        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;

        private BeginOperationDelegate onBeginCloseDelegate;

        private EndOperationDelegate onEndCloseDelegate;

        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public event System.EventHandler<GetPayloadListCompletedEventArgs> GetPayloadListCompleted;

        public event System.EventHandler<GetPayloadCompletedEventArgs> GetPayloadCompleted;

        public event System.EventHandler<UpdatePayloadCompletedEventArgs> UpdatePayloadCompleted;

        public event System.EventHandler<RemovePayloadCompletedEventArgs> RemovePayloadCompleted;

        public event System.EventHandler<GetIdentityCertListCompletedEventArgs> GetIdentityCertListCompleted;

        public event System.EventHandler<GetRootCertListCompletedEventArgs> GetRootCertListCompleted;

        public event System.EventHandler<GetCredDetailsCompletedEventArgs> GetCredDetailsCompleted;

        public event System.EventHandler<GetDetailsFromByteArrCompletedEventArgs> GetDetailsFromByteArrCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;

        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        public MECredentialsServiceClient() {
        }

        public MECredentialsServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public MECredentialsServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public MECredentialsServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public MECredentialsServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an" +
                            " HttpCookieContainerBindingElement.");
                }
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginGetPayloadList(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPayloadList(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.Dictionary<string, string> IMECredentialsService.EndGetPayloadList(System.IAsyncResult result) {
            return base.Channel.EndGetPayloadList(result);
        }

        private System.IAsyncResult OnBeginGetPayloadList(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IMECredentialsService)(this)).BeginGetPayloadList(callback, asyncState);
        }

        private object[] OnEndGetPayloadList(System.IAsyncResult result) {
            System.Collections.Generic.Dictionary<string, string> retVal = ((IMECredentialsService)(this)).EndGetPayloadList(result);
            return new object[] {
                    retVal};
        }

        private void OnGetPayloadListCompleted(object state) {
            if ((this.GetPayloadListCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetPayloadListCompleted(this, new GetPayloadListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetPayloadListAsync() {
            this.GetPayloadListAsync(null);
        }

        public void GetPayloadListAsync(object userState) {
            if ((this.onBeginGetPayloadListDelegate == null)) {
                this.onBeginGetPayloadListDelegate = new BeginOperationDelegate(this.OnBeginGetPayloadList);
            }
            if ((this.onEndGetPayloadListDelegate == null)) {
                this.onEndGetPayloadListDelegate = new EndOperationDelegate(this.OnEndGetPayloadList);
            }
            if ((this.onGetPayloadListCompletedDelegate == null)) {
                this.onGetPayloadListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPayloadListCompleted);
            }
            base.InvokeAsync(this.onBeginGetPayloadListDelegate, null, this.onEndGetPayloadListDelegate, this.onGetPayloadListCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetPayload(itemGuid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CredentialsPayload IMECredentialsService.EndGetPayload(System.IAsyncResult result) {
            return base.Channel.EndGetPayload(result);
        }

        private System.IAsyncResult OnBeginGetPayload(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string itemGuid = ((string)(inValues[0]));
            return ((IMECredentialsService)(this)).BeginGetPayload(itemGuid, callback, asyncState);
        }

        private object[] OnEndGetPayload(System.IAsyncResult result) {
            CredentialsPayload retVal = ((IMECredentialsService)(this)).EndGetPayload(result);
            return new object[] {
                    retVal};
        }

        private void OnGetPayloadCompleted(object state) {
            if ((this.GetPayloadCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetPayloadCompleted(this, new GetPayloadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetPayloadAsync(string itemGuid) {
            this.GetPayloadAsync(itemGuid, null);
        }

        public void GetPayloadAsync(string itemGuid, object userState) {
            if ((this.onBeginGetPayloadDelegate == null)) {
                this.onBeginGetPayloadDelegate = new BeginOperationDelegate(this.OnBeginGetPayload);
            }
            if ((this.onEndGetPayloadDelegate == null)) {
                this.onEndGetPayloadDelegate = new EndOperationDelegate(this.OnEndGetPayload);
            }
            if ((this.onGetPayloadCompletedDelegate == null)) {
                this.onGetPayloadCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetPayloadCompleted);
            }
            base.InvokeAsync(this.onBeginGetPayloadDelegate, new object[] {
                        itemGuid}, this.onEndGetPayloadDelegate, this.onGetPayloadCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginUpdatePayload(CredentialsPayload bp, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginUpdatePayload(bp, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IMECredentialsService.EndUpdatePayload(System.IAsyncResult result) {
            return base.Channel.EndUpdatePayload(result);
        }

        private System.IAsyncResult OnBeginUpdatePayload(object[] inValues, System.AsyncCallback callback, object asyncState) {
            CredentialsPayload bp = ((CredentialsPayload)(inValues[0]));
            return ((IMECredentialsService)(this)).BeginUpdatePayload(bp, callback, asyncState);
        }

        private object[] OnEndUpdatePayload(System.IAsyncResult result) {
            int retVal = ((IMECredentialsService)(this)).EndUpdatePayload(result);
            return new object[] {
                    retVal};
        }

        private void OnUpdatePayloadCompleted(object state) {
            if ((this.UpdatePayloadCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.UpdatePayloadCompleted(this, new UpdatePayloadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void UpdatePayloadAsync(CredentialsPayload bp) {
            this.UpdatePayloadAsync(bp, null);
        }

        public void UpdatePayloadAsync(CredentialsPayload bp, object userState) {
            if ((this.onBeginUpdatePayloadDelegate == null)) {
                this.onBeginUpdatePayloadDelegate = new BeginOperationDelegate(this.OnBeginUpdatePayload);
            }
            if ((this.onEndUpdatePayloadDelegate == null)) {
                this.onEndUpdatePayloadDelegate = new EndOperationDelegate(this.OnEndUpdatePayload);
            }
            if ((this.onUpdatePayloadCompletedDelegate == null)) {
                this.onUpdatePayloadCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnUpdatePayloadCompleted);
            }
            base.InvokeAsync(this.onBeginUpdatePayloadDelegate, new object[] {
                        bp}, this.onEndUpdatePayloadDelegate, this.onUpdatePayloadCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginRemovePayload(itemGuid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        int IMECredentialsService.EndRemovePayload(System.IAsyncResult result) {
            return base.Channel.EndRemovePayload(result);
        }

        private System.IAsyncResult OnBeginRemovePayload(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string itemGuid = ((string)(inValues[0]));
            return ((IMECredentialsService)(this)).BeginRemovePayload(itemGuid, callback, asyncState);
        }

        private object[] OnEndRemovePayload(System.IAsyncResult result) {
            int retVal = ((IMECredentialsService)(this)).EndRemovePayload(result);
            return new object[] {
                    retVal};
        }

        private void OnRemovePayloadCompleted(object state) {
            if ((this.RemovePayloadCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.RemovePayloadCompleted(this, new RemovePayloadCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void RemovePayloadAsync(string itemGuid) {
            this.RemovePayloadAsync(itemGuid, null);
        }

        public void RemovePayloadAsync(string itemGuid, object userState) {
            if ((this.onBeginRemovePayloadDelegate == null)) {
                this.onBeginRemovePayloadDelegate = new BeginOperationDelegate(this.OnBeginRemovePayload);
            }
            if ((this.onEndRemovePayloadDelegate == null)) {
                this.onEndRemovePayloadDelegate = new EndOperationDelegate(this.OnEndRemovePayload);
            }
            if ((this.onRemovePayloadCompletedDelegate == null)) {
                this.onRemovePayloadCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnRemovePayloadCompleted);
            }
            base.InvokeAsync(this.onBeginRemovePayloadDelegate, new object[] {
                        itemGuid}, this.onEndRemovePayloadDelegate, this.onRemovePayloadCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginGetIdentityCertList(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetIdentityCertList(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.Dictionary<string, string> IMECredentialsService.EndGetIdentityCertList(System.IAsyncResult result) {
            return base.Channel.EndGetIdentityCertList(result);
        }

        private System.IAsyncResult OnBeginGetIdentityCertList(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IMECredentialsService)(this)).BeginGetIdentityCertList(callback, asyncState);
        }

        private object[] OnEndGetIdentityCertList(System.IAsyncResult result) {
            System.Collections.Generic.Dictionary<string, string> retVal = ((IMECredentialsService)(this)).EndGetIdentityCertList(result);
            return new object[] {
                    retVal};
        }

        private void OnGetIdentityCertListCompleted(object state) {
            if ((this.GetIdentityCertListCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetIdentityCertListCompleted(this, new GetIdentityCertListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetIdentityCertListAsync() {
            this.GetIdentityCertListAsync(null);
        }

        public void GetIdentityCertListAsync(object userState) {
            if ((this.onBeginGetIdentityCertListDelegate == null)) {
                this.onBeginGetIdentityCertListDelegate = new BeginOperationDelegate(this.OnBeginGetIdentityCertList);
            }
            if ((this.onEndGetIdentityCertListDelegate == null)) {
                this.onEndGetIdentityCertListDelegate = new EndOperationDelegate(this.OnEndGetIdentityCertList);
            }
            if ((this.onGetIdentityCertListCompletedDelegate == null)) {
                this.onGetIdentityCertListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetIdentityCertListCompleted);
            }
            base.InvokeAsync(this.onBeginGetIdentityCertListDelegate, null, this.onEndGetIdentityCertListDelegate, this.onGetIdentityCertListCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginGetRootCertList(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRootCertList(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Collections.Generic.Dictionary<string, string> IMECredentialsService.EndGetRootCertList(System.IAsyncResult result) {
            return base.Channel.EndGetRootCertList(result);
        }

        private System.IAsyncResult OnBeginGetRootCertList(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((IMECredentialsService)(this)).BeginGetRootCertList(callback, asyncState);
        }

        private object[] OnEndGetRootCertList(System.IAsyncResult result) {
            System.Collections.Generic.Dictionary<string, string> retVal = ((IMECredentialsService)(this)).EndGetRootCertList(result);
            return new object[] {
                    retVal};
        }

        private void OnGetRootCertListCompleted(object state) {
            if ((this.GetRootCertListCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetRootCertListCompleted(this, new GetRootCertListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetRootCertListAsync() {
            this.GetRootCertListAsync(null);
        }

        public void GetRootCertListAsync(object userState) {
            if ((this.onBeginGetRootCertListDelegate == null)) {
                this.onBeginGetRootCertListDelegate = new BeginOperationDelegate(this.OnBeginGetRootCertList);
            }
            if ((this.onEndGetRootCertListDelegate == null)) {
                this.onEndGetRootCertListDelegate = new EndOperationDelegate(this.OnEndGetRootCertList);
            }
            if ((this.onGetRootCertListCompletedDelegate == null)) {
                this.onGetRootCertListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRootCertListCompleted);
            }
            base.InvokeAsync(this.onBeginGetRootCertListDelegate, null, this.onEndGetRootCertListDelegate, this.onGetRootCertListCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginGetCredDetails(string itemGuid, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetCredDetails(itemGuid, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CertificateDetails IMECredentialsService.EndGetCredDetails(System.IAsyncResult result) {
            return base.Channel.EndGetCredDetails(result);
        }

        private System.IAsyncResult OnBeginGetCredDetails(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string itemGuid = ((string)(inValues[0]));
            return ((IMECredentialsService)(this)).BeginGetCredDetails(itemGuid, callback, asyncState);
        }

        private object[] OnEndGetCredDetails(System.IAsyncResult result) {
            CertificateDetails retVal = ((IMECredentialsService)(this)).EndGetCredDetails(result);
            return new object[] {
                    retVal};
        }

        private void OnGetCredDetailsCompleted(object state) {
            if ((this.GetCredDetailsCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetCredDetailsCompleted(this, new GetCredDetailsCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetCredDetailsAsync(string itemGuid) {
            this.GetCredDetailsAsync(itemGuid, null);
        }

        public void GetCredDetailsAsync(string itemGuid, object userState) {
            if ((this.onBeginGetCredDetailsDelegate == null)) {
                this.onBeginGetCredDetailsDelegate = new BeginOperationDelegate(this.OnBeginGetCredDetails);
            }
            if ((this.onEndGetCredDetailsDelegate == null)) {
                this.onEndGetCredDetailsDelegate = new EndOperationDelegate(this.OnEndGetCredDetails);
            }
            if ((this.onGetCredDetailsCompletedDelegate == null)) {
                this.onGetCredDetailsCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetCredDetailsCompleted);
            }
            base.InvokeAsync(this.onBeginGetCredDetailsDelegate, new object[] {
                        itemGuid}, this.onEndGetCredDetailsDelegate, this.onGetCredDetailsCompletedDelegate, userState);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IMECredentialsService.BeginGetDetailsFromByteArr(byte[] rawCertData, string password, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetDetailsFromByteArr(rawCertData, password, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CertificateDetails IMECredentialsService.EndGetDetailsFromByteArr(System.IAsyncResult result) {
            return base.Channel.EndGetDetailsFromByteArr(result);
        }

        private System.IAsyncResult OnBeginGetDetailsFromByteArr(object[] inValues, System.AsyncCallback callback, object asyncState) {
            byte[] rawCertData = ((byte[])(inValues[0]));
            string password = ((string)(inValues[1]));
            return ((IMECredentialsService)(this)).BeginGetDetailsFromByteArr(rawCertData, password, callback, asyncState);
        }

        private object[] OnEndGetDetailsFromByteArr(System.IAsyncResult result) {
            CertificateDetails retVal = ((IMECredentialsService)(this)).EndGetDetailsFromByteArr(result);
            return new object[] {
                    retVal};
        }

        private void OnGetDetailsFromByteArrCompleted(object state) {
            if ((this.GetDetailsFromByteArrCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.GetDetailsFromByteArrCompleted(this, new GetDetailsFromByteArrCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }

        public void GetDetailsFromByteArrAsync(byte[] rawCertData, string password) {
            this.GetDetailsFromByteArrAsync(rawCertData, password, null);
        }

        public void GetDetailsFromByteArrAsync(byte[] rawCertData, string password, object userState) {
            if ((this.onBeginGetDetailsFromByteArrDelegate == null)) {
                this.onBeginGetDetailsFromByteArrDelegate = new BeginOperationDelegate(this.OnBeginGetDetailsFromByteArr);
            }
            if ((this.onEndGetDetailsFromByteArrDelegate == null)) {
                this.onEndGetDetailsFromByteArrDelegate = new EndOperationDelegate(this.OnEndGetDetailsFromByteArr);
            }
            if ((this.onGetDetailsFromByteArrCompletedDelegate == null)) {
                this.onGetDetailsFromByteArrCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetDetailsFromByteArrCompleted);
            }
            base.InvokeAsync(this.onBeginGetDetailsFromByteArrDelegate, new object[] {
                        rawCertData,
                        password}, this.onEndGetDetailsFromByteArrDelegate, this.onGetDetailsFromByteArrCompletedDelegate, userState);
        }

        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }

        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }

        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void OpenAsync() {
            this.OpenAsync(null);
        }

        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }

        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }

        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }

        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }

        public void CloseAsync() {
            this.CloseAsync(null);
        }

        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }

        protected override IMECredentialsService CreateChannel() {
            return new MECredentialsServiceClientChannel(this);
        }
        
        private class MECredentialsServiceClientChannel : ChannelBase<IMECredentialsService>, IMECredentialsService {
            
            public MECredentialsServiceClientChannel(System.ServiceModel.ClientBase<IMECredentialsService> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("GetPayloadList", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.Dictionary<string, string> _result = ((System.Collections.Generic.Dictionary<string, string>)(base.EndInvoke("GetPayloadList", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = itemGuid;
                System.IAsyncResult _result = base.BeginInvoke("GetPayload", _args, callback, asyncState);
                return _result;
            }
            
            public CredentialsPayload EndGetPayload(System.IAsyncResult result) {
                object[] _args = new object[0];
                CredentialsPayload _result = ((CredentialsPayload)(base.EndInvoke("GetPayload", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginUpdatePayload(CredentialsPayload bp, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = bp;
                System.IAsyncResult _result = base.BeginInvoke("UpdatePayload", _args, callback, asyncState);
                return _result;
            }
            
            public int EndUpdatePayload(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("UpdatePayload", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = itemGuid;
                System.IAsyncResult _result = base.BeginInvoke("RemovePayload", _args, callback, asyncState);
                return _result;
            }
            
            public int EndRemovePayload(System.IAsyncResult result) {
                object[] _args = new object[0];
                int _result = ((int)(base.EndInvoke("RemovePayload", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetIdentityCertList(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("GetIdentityCertList", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.Dictionary<string, string> EndGetIdentityCertList(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.Dictionary<string, string> _result = ((System.Collections.Generic.Dictionary<string, string>)(base.EndInvoke("GetIdentityCertList", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetRootCertList(System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[0];
                System.IAsyncResult _result = base.BeginInvoke("GetRootCertList", _args, callback, asyncState);
                return _result;
            }
            
            public System.Collections.Generic.Dictionary<string, string> EndGetRootCertList(System.IAsyncResult result) {
                object[] _args = new object[0];
                System.Collections.Generic.Dictionary<string, string> _result = ((System.Collections.Generic.Dictionary<string, string>)(base.EndInvoke("GetRootCertList", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetCredDetails(string itemGuid, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[1];
                _args[0] = itemGuid;
                System.IAsyncResult _result = base.BeginInvoke("GetCredDetails", _args, callback, asyncState);
                return _result;
            }
            
            public CertificateDetails EndGetCredDetails(System.IAsyncResult result) {
                object[] _args = new object[0];
                CertificateDetails _result = ((CertificateDetails)(base.EndInvoke("GetCredDetails", _args, result)));
                return _result;
            }
            
            public System.IAsyncResult BeginGetDetailsFromByteArr(byte[] rawCertData, string password, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[2];
                _args[0] = rawCertData;
                _args[1] = password;
                System.IAsyncResult _result = base.BeginInvoke("GetDetailsFromByteArr", _args, callback, asyncState);
                return _result;
            }
            
            public CertificateDetails EndGetDetailsFromByteArr(System.IAsyncResult result) {
                object[] _args = new object[0];
                CertificateDetails _result = ((CertificateDetails)(base.EndInvoke("GetDetailsFromByteArr", _args, result)));
                return _result;
            }
        }
    }
}
