// The members of the user search, device lookup and remote wipe calls of BAACore that 077's
// BlackBerry handler uses (findUsers, findDeviceForUser, killHandheld, isKillHandheldPending,
// cancelKillHandheld), with the DTO types they carry.
namespace BES5API.BAA {
    using System;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public partial class findUsers {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public UserSearchCriteria searchCriteria;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public BASUserSearchResultSortByEnum sortBy;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public bool sortAscendingOrder;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public UserSearchResult lastResultElement;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public int pageSize;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string locale;
    }

    public partial class findUsersResponse {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public FindUsersResult returnValue;
    }

    public partial class findDeviceForUser {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int userId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public bool loadDeviceServiceAttributes;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string locale;
    }

    public partial class findDeviceForUserResponse {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public FindDeviceForUserResult returnValue;
    }

    public partial class killHandheld {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int deviceId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public int delayTime;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public bool userOverride;
    }

    public partial class killHandheldResponse {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public KillHandheldResult returnValue;
    }

    public partial class isKillHandheldPending {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int deviceId;
    }

    public partial class isKillHandheldPendingResponse {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public IsKillHandheldPendingResult returnValue;
    }

    public partial class cancelKillHandheld {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int deviceId;
    }

    public partial class cancelKillHandheldResponse {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public CancelKillHandheldResult returnValue;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class UserSearchCriteria : BASBaseDTO {
        [XmlElement("userSearchCriteriaServiceAttributes", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public UserSearchCriteriaServiceAttributesType[] userSearchCriteriaServiceAttributes;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    [XmlInclude(typeof(BASUserSearchCriteriaServiceAttributes))]
    public abstract class UserSearchCriteriaServiceAttributesType : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class BASUserSearchCriteriaServiceAttributes : UserSearchCriteriaServiceAttributesType {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string displayName;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string devicePIN;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class BASUserSearchResultSortByEnum : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public BASUserSearchResultSortByEnumType @enum;

        [XmlIgnore]
        public bool enumSpecified;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum BASUserSearchResultSortByEnumType {
        DisplayName,
        EmailAddress,
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class FindUsersResult : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public FindUsersReturnStatus findUsersReturnStatus;

        [XmlElement("userSearchResult", Form = XmlSchemaForm.Unqualified, Order = 1)]
        public UserSearchResult[] userSearchResult;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class FindUsersReturnStatus : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public FindUsersReturnStatusEnumType code;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum FindUsersReturnStatusEnumType {
        SUCCESS,
        FAILURE,
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class UserSearchResult : BASBaseDTO {
        [XmlElement("userSearchResultServiceAttributes", Form = XmlSchemaForm.Unqualified, Order = 0)]
        public UserSearchResultServiceAttributesType[] userSearchResultServiceAttributes;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    [XmlInclude(typeof(BASUserSearchResultServiceAttributes))]
    [XmlInclude(typeof(DispatcherUserSearchResultServiceAttributes))]
    [XmlInclude(typeof(EmailExchangeUserSearchResultServiceAttributes))]
    public abstract class UserSearchResultServiceAttributesType : BASBaseDTO {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public abstract class BASUserSearchResultServiceAttributesType : UserSearchResultServiceAttributesType {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public int userId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string basUserId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string displayName;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public int deviceId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string devicePIN;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string deviceModel;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 6)]
        public string phoneNumber;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 7)]
        public string carrier;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class BASUserSearchResultServiceAttributes : BASUserSearchResultServiceAttributesType {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public abstract class DispatcherUserSearchResultServiceAttributesType : UserSearchResultServiceAttributesType {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string dispatcherServiceInstanceName;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class DispatcherUserSearchResultServiceAttributes : DispatcherUserSearchResultServiceAttributesType {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public abstract class EmailExchangeUserSearchResultServiceAttributesType : UserSearchResultServiceAttributesType {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public string mailServerName;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string userEmailAddress;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string userState;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public DateTime lastContactDate;

        [XmlIgnore]
        public bool lastContactDateSpecified;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class EmailExchangeUserSearchResultServiceAttributes : EmailExchangeUserSearchResultServiceAttributesType {
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class FindDeviceForUserResult : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public Device device;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class Device : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public long hardwareId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public string PIN;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 2)]
        public string serialNumber;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 3)]
        public string blackBerryModel;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 4)]
        public string blackBerryVersion;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 5)]
        public string phoneNumber;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 6)]
        public string SIMId;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 7)]
        public string screenLanguage;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class KillHandheldResult : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public KillHandheldReturnStatus killHandheldReturnStatus;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class KillHandheldReturnStatus : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public KillHandheldReturnStatusEnumType code;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum KillHandheldReturnStatusEnumType {
        SUCCESS,
        FAILURE,
        INVALID_VALUE,
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class IsKillHandheldPendingResult : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public IsKillHandheldPendingReturnStatus isKillHandheldPendingReturnStatus;

        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 1)]
        public bool killHandheldPending;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class IsKillHandheldPendingReturnStatus : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public IsKillHandheldPendingReturnStatusEnumType code;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum IsKillHandheldPendingReturnStatusEnumType {
        SUCCESS,
        FAILURE,
        INVALID_VALUE,
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class CancelKillHandheldResult : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public CancelKillHandheldReturnStatus cancelKillHandheldReturnStatus;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public class CancelKillHandheldReturnStatus : BASBaseDTO {
        [XmlElement(Form = XmlSchemaForm.Unqualified, Order = 0)]
        public CancelKillHandheldReturnStatusEnumType code;
    }

    [XmlType(Namespace = BAANamespaces.Dto)]
    public enum CancelKillHandheldReturnStatusEnumType {
        SUCCESS,
        FAILURE,
        INVALID_VALUE,
    }
}
