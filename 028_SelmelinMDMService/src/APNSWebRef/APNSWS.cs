/*
 * Client proxy of the APNS web service (APNSWS.asmx): SOAP calls that ask it to push devices so
 * they check in, and to hand back the push feedback. The URL comes from the application settings.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Selmelin.MDM.Service.APNSWebRef
{
    [WebServiceBinding(Name = "APNSWSSoap", Namespace = "http://tempuri.org/")]
    public class APNSWS : SoapHttpClientProtocol
    {
        public APNSWS()
        {
            this.Url = global::Selmelin.MDM.Service.Properties.Settings.Default.InventoryService_APNSWebRef_APNSWS;
        }

        [SoapDocumentMethod("http://tempuri.org/PushDevice", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int PushDevice(string siteserverid, DeviceInfo deviceInfo)
        {
            object[] results = this.Invoke("PushDevice", new object[] { siteserverid, deviceInfo });
            return ((int)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/PushDevices", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int PushDevices(string siteserverid, DeviceInfo[] deviceInfos)
        {
            object[] results = this.Invoke("PushDevices", new object[] { siteserverid, deviceInfos });
            return ((int)(results[0]));
        }

        [SoapDocumentMethod("http://tempuri.org/GetFeedback", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public Feedback[] GetFeedback(string siteserverid)
        {
            object[] results = this.Invoke("GetFeedback", new object[] { siteserverid });
            return ((Feedback[])(results[0]));
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class DeviceInfo
    {
        public string Udid;
        public string Token;
        public string Magic;
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class Feedback
    {
        public string Token;
        public DateTime Timestamp;
    }

    public class PushDeviceCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal PushDeviceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result { get { this.RaiseExceptionIfNecessary(); return ((int)(this.results[0])); } }
    }

    public class PushDevicesCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal PushDevicesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public int Result { get { this.RaiseExceptionIfNecessary(); return ((int)(this.results[0])); } }
    }

    public class GetFeedbackCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetFeedbackCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Feedback[] Result { get { this.RaiseExceptionIfNecessary(); return ((Feedback[])(this.results[0])); } }
    }
}
