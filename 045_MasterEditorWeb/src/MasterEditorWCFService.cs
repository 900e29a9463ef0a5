/*
 * Declares DebugLevel and the WCF contracts through which the editor lists, loads, saves and
 * deletes each payload kind. Each per-payload contract repeats the four operations of the generic
 * IMEBaseService<T> with T replaced by one payload class. So a class like MEVPNService, deriving
 * from MEBaseService<VPNPayload> with an empty body, satisfies IMEVPNService through inherited
 * members. Listing returns a string-to-string dictionary rather than payloads, so a client lists
 * first and then calls GetPayload with an item GUID. IMECredentialsService adds certificate
 * lookups and publishes its byte-array GetCredDetails overload as GetDetailsFromByteArr, because
 * WCF rejects duplicate operation names in one contract.
 */
using MasterEditor.Web.Services;
using MasterEditor.Web.Services.Android;
using MasterPolicyEditorLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;

namespace MasterEditor.Web
{
    /// <summary>
    /// Backed by int, with every member given an explicit value, so each name keeps its number even
    /// if the declarations are reordered, unlike the implicitly numbered payload enums. The numbers
    /// rise from Error to Debug, which lets levels be compared with ordinary operators. For
    /// example, DebugLevel.Informational &gt; DebugLevel.Warning is true because 2 &gt; 1.
    /// </summary>
    public enum DebugLevel
    {
        /// <summary>
        /// Pinned to 0, which is also default(DebugLevel), so a field of this type that is never
        /// assigned reads as Error.
        /// </summary>
        Error = 0,
        /// <summary>
        /// With these values, a test such as level &lt;= DebugLevel.Warning admits exactly Error
        /// (0) and Warning (1) and rejects Informational and Debug.
        /// </summary>
        Warning = 1,
        /// <summary>
        /// Casting 2 to DebugLevel yields Informational. Casting a number outside 0 to 3, such as
        /// 7, still succeeds but matches no named member, and Enum.IsDefined returns false for it.
        /// </summary>
        Informational = 2,
        /// <summary>
        /// The highest value, 3, so a threshold of Debug passes all four levels in a
        /// less-than-or-equal test. A new member given an existing number would compare equal to
        /// that member, and ToString would return only one of the two names.
        /// </summary>
        Debug = 3
    }

    /// <summary>
    /// Interface to define the CRUD structure for a AdvancedPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEAdvancedService
    {
        /// <summary>
        ///  Retrieves a list of AdvancedPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of AdvancedPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific AdvancedPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>AdvancedPayload object with SubDocument information.</returns>
        [OperationContract]
        AdvancedPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">AdvancedPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(AdvancedPayload bp);

        /// <summary>
        ///  Removes a specific AdvancedPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Generic interface to define the CRUD structure for a payload object,
    /// so that a CRUD interface specific to a Payload type can be created.
    /// </summary>
    [ServiceContract]
    public interface IMEBaseService<T> where T : BasicPayload
    {
        /// <summary>
        ///  Retrieves a list of payload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of payload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific payload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>payload object with SubDocument information.</returns>
        [OperationContract]
        T GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">payload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(T bp);

        /// <summary>
        ///  Removes a specific payload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a CalDAVPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMECalDavService
    {
        /// <summary>
        ///  Retrieves a list of CalDAVPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of CalDAVPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific CalDAVPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>CalDAVPayload object with SubDocument information.</returns>
        [OperationContract]
        CalDAVPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">CalDAVPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(CalDAVPayload bp);

        /// <summary>
        ///  Removes a specific CalDAVPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a CardDAVPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMECardDavService
    {
        /// <summary>
        ///  Retrieves a list of CardDAVPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of CardDAVPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific CardDAVPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>CardDAVPayload object with SubDocument information.</returns>
        [OperationContract]
        CardDAVPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">CardDAVPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(CardDAVPayload bp);

        /// <summary>
        ///  Removes a specific CardDAVPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a CredentialsPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMECredentialsService
    {
        /// <summary>
        ///  Retrieves a list of CredentialsPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of CredentialsPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific CredentialsPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>CredentialsPayload object with SubDocument information.</returns>
        [OperationContract]
        CredentialsPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">CredentialsPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(CredentialsPayload bp);

        /// <summary>
        ///  Removes a specific CredentialsPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);

        /// <summary>
        /// Get a list of identity certificates containing both key and specifications
        /// about the certificate
        /// </summary>
        /// <returns>Dictionary of certificates</returns>
        [OperationContract]
        Dictionary<string, string> GetIdentityCertList();

        /// <summary>
        /// Get a list of root certificates
        /// </summary>
        /// <returns>Dictionary of certificates</returns>
        [OperationContract]
        Dictionary<string, string> GetRootCertList();

        /// <summary>
        /// Retrieves the details of a specific certificate
        /// </summary>
        /// <param name="itemGuid">certifcate ID to search on</param>
        /// <returns>CertificateDetails object containing the name, content type, and base64 encoded raw certificate data</returns>
        [OperationContract]
        CertificateDetails GetCredDetails(string itemGuid);

        /// <summary>
        /// Retrieves the details of a specific certificate
        /// </summary>
        /// <param name="rawCertData">Base 64 encoded raw data</param>
        /// <param name="password">the password for the certificate</param>
        /// <returns>CertificateDetails object containing the name, content type, and base64 encoded raw certificate data</returns>
        [OperationContract(Name = "GetDetailsFromByteArr")]
        CertificateDetails GetCredDetails(Byte[] rawCertData, string password);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a EASPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEEASService
    {
        /// <summary>
        ///  Retrieves a list of EASPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of EASPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific EASPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>EASPayload object with SubDocument information.</returns>
        [OperationContract]
        EASPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">EASPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(EASPayload bp);

        /// <summary>
        ///  Removes a specific EASPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a EmailPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEEmailService
    {
        /// <summary>
        ///  Retrieves a list of EmailPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of EmailPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific EmailPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>EmailPayload object with SubDocument information.</returns>
        [OperationContract]
        EmailPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">EmailPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(EmailPayload bp);

        /// <summary>
        ///  Removes a specific EmailPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a LDAPPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMELDAPService
    {
        /// <summary>
        ///  Retrieves a list of LDAPPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of LDAPPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific LDAPPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>LDAPPayload object with SubDocument information.</returns>
        [OperationContract]
        LDAPPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">LDAPPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(LDAPPayload bp);

        /// <summary>
        ///  Removes a specific LDAPPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a MDMPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEMDMService
    {
        /// <summary>
        ///  Retrieves a list of MDMPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of MDMPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific MDMPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>MDMPayload object with SubDocument information.</returns>
        [OperationContract]
        MDMPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">MDMPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(MDMPayload bp);

        /// <summary>
        ///  Removes a specific MDMPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a PasscodePayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEPasscodeService
    {
        /// <summary>
        ///  Retrieves a list of PasscodePayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of PasscodePayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific PasscodePayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>PasscodePayload object with SubDocument information.</returns>
        [OperationContract]
        PasscodePayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">PasscodePayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(PasscodePayload bp);

        /// <summary>
        ///  Removes a specific PasscodePayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a ProvisioningProfilePayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEProvisioningProfileService
    {
        /// <summary>
        ///  Retrieves a list of ProvisioningProfilePayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of ProvisioningProfilePayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific ProvisioningProfilePayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>ProvisioningProfilePayload object with SubDocument information.</returns>
        [OperationContract]
        ProvisioningProfilePayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">ProvisioningProfilePayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(ProvisioningProfilePayload bp);

        /// <summary>
        ///  Removes a specific ProvisioningProfilePayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a RestrictionsPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMERestrictionsService
    {
        /// <summary>
        ///  Retrieves a list of RestrictionsPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of RestrictionsPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific RestrictionsPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>RestrictionsPayload object with SubDocument information.</returns>
        [OperationContract]
        RestrictionsPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">RestrictionsPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(RestrictionsPayload bp);

        /// <summary>
        ///  Removes a specific RestrictionsPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a SCEPPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMESCEPService
    {
        /// <summary>
        ///  Retrieves a list of SCEPPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of SCEPPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific SCEPPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>SCEPPayload object with SubDocument information.</returns>
        [OperationContract]
        SCEPPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">SCEPPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(SCEPPayload bp);

        /// <summary>
        ///  Removes a specific SCEPPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a SubscribedCalsPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMESubscribedCalendarsService
    {
        /// <summary>
        ///  Retrieves a list of SubscribedCalsPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of SubscribedCalsPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific SubscribedCalsPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>SubscribedCalsPayload object with SubDocument information.</returns>
        [OperationContract]
        SubscribedCalsPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">SubscribedCalsPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(SubscribedCalsPayload bp);

        /// <summary>
        ///  Removes a specific SubscribedCalsPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a VPNPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEVPNService
    {
        /// <summary>
        ///  Retrieves a list of VPNPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of VPNPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific VPNPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>VPNPayload object with SubDocument information.</returns>
        [OperationContract]
        VPNPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">VPNPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(VPNPayload bp);

        /// <summary>
        ///  Removes a specific VPNPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a WebClipsPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEWebClipsService
    {
        /// <summary>
        ///  Retrieves a list of WebClipsPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of WebClipsPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific WebClipsPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>WebClipsPayload object with SubDocument information.</returns>
        [OperationContract]
        WebClipsPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">WebClipsPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(WebClipsPayload bp);

        /// <summary>
        ///  Removes a specific WebClipsPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a WifiPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IMEWifiService
    {
        /// <summary>
        ///  Retrieves a list of WifiPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of WifiPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific WifiPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>WifiPayload object with SubDocument information.</returns>
        [OperationContract]
        WifiPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">WifiPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(WifiPayload bp);

        /// <summary>
        ///  Removes a specific WifiPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }


}
