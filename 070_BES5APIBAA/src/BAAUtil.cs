// The client of the administration web service's utility endpoint (BAAUtil): listing the
// authenticators and encoding a user name for basic authentication against the core endpoint.
// Contract, message contracts and types in the shape BAACoreClient has; members are those callers use.
namespace BES5API.BAA_util {
    using System.ServiceModel;
    using System.Xml.Serialization;

    internal static class BAAUtilNamespaces {
        public const string Util = "http://www.rim.com/com.rim.bes.bas.baaws.util";
    }

    [ServiceContract(Namespace = BAAUtilNamespaces.Util, ConfigurationName = "BES5API.BAA_util.BAAUtil")]
    public interface BAAUtil {
        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        findAuthenticatorsResponse1 findAuthenticators(findAuthenticatorsRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        encodeUsernameResponse1 encodeUsername(encodeUsernameRequest request);
    }

    public class BAAUtilClient : ClientBase<BAAUtil>, BAAUtil {
        public BAAUtilClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        findAuthenticatorsResponse1 BAAUtil.findAuthenticators(findAuthenticatorsRequest request) {
            return base.Channel.findAuthenticators(request);
        }

        public Authenticator[] findAuthenticators(findAuthenticators findAuthenticators1) {
            findAuthenticatorsRequest inValue = new findAuthenticatorsRequest();
            inValue.findAuthenticators = findAuthenticators1;
            findAuthenticatorsResponse1 retVal = ((BAAUtil)(this)).findAuthenticators(inValue);
            return retVal.findAuthenticatorsResponse.returnValue;
        }

        encodeUsernameResponse1 BAAUtil.encodeUsername(encodeUsernameRequest request) {
            return base.Channel.encodeUsername(request);
        }

        public encodeUsernameResponse encodeUsername(encodeUsername encodeUsername1) {
            encodeUsernameRequest inValue = new encodeUsernameRequest();
            inValue.encodeUsername = encodeUsername1;
            encodeUsernameResponse1 retVal = ((BAAUtil)(this)).encodeUsername(inValue);
            return retVal.encodeUsernameResponse;
        }
    }

    [MessageContract(IsWrapped = false)]
    public class findAuthenticatorsRequest {
        [MessageBodyMember(Namespace = BAAUtilNamespaces.Util, Order = 0)]
        public findAuthenticators findAuthenticators;
    }

    [MessageContract(IsWrapped = false)]
    public class findAuthenticatorsResponse1 {
        [MessageBodyMember(Namespace = BAAUtilNamespaces.Util, Order = 0)]
        public findAuthenticatorsResponse findAuthenticatorsResponse;
    }

    [MessageContract(IsWrapped = false)]
    public class encodeUsernameRequest {
        [MessageBodyMember(Namespace = BAAUtilNamespaces.Util, Order = 0)]
        public encodeUsername encodeUsername;
    }

    [MessageContract(IsWrapped = false)]
    public class encodeUsernameResponse1 {
        [MessageBodyMember(Namespace = BAAUtilNamespaces.Util, Order = 0)]
        public encodeUsernameResponse encodeUsernameResponse;
    }

    [XmlType(AnonymousType = true, Namespace = BAAUtilNamespaces.Util)]
    public class findAuthenticators {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string locale;
    }

    [XmlType(AnonymousType = true, Namespace = BAAUtilNamespaces.Util)]
    public class findAuthenticatorsResponse {
        [XmlElement("returnValue", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public Authenticator[] returnValue;
    }

    [XmlType(Namespace = BAAUtilNamespaces.Util)]
    public class Authenticator {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public int id;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public string name;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public ExternalAuthenticatorTypesEnum authenticatorType;
    }

    [XmlType(Namespace = BAAUtilNamespaces.Util)]
    public class ExternalAuthenticatorTypesEnum {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public ExternalAuthenticatorTypesEnumType @enum;

        [XmlIgnore]
        public bool enumSpecified;
    }

    [XmlType(Namespace = BAAUtilNamespaces.Util)]
    public enum ExternalAuthenticatorTypesEnumType {
        AD,
        BAA,
    }

    [XmlType(AnonymousType = true, Namespace = BAAUtilNamespaces.Util)]
    public class encodeUsername {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string username;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)]
        public string domain;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)]
        public ExternalAuthenticatorTypesEnum type;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)]
        public int identifier;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)]
        public string credentialType;
    }

    [XmlType(AnonymousType = true, Namespace = BAAUtilNamespaces.Util)]
    public class encodeUsernameResponse {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)]
        public string returnValue;
    }
}
