namespace Mobile.MDMSecure
{
    using Mobile.Public.Profiles;
    using Mobile.Public.Configurations;

    using System;
    using System.ServiceModel;
    using System.ServiceModel.Activation;
    using System.ServiceModel.Web;

    /// <summary>
    /// MDMSecure: Device MDM Backend service
    /// 
    /// INVARIANTS
    /// - Requires WCF Rest
    /// - All return types must be serializable
    /// - All return types must have a blank constructor
    /// - For a WebGet method the only input parameters supported are base types, arrays of base types and nested arrays
    /// - For a WebInvoke method all base types and serializable types are supported
    /// 
    /// </summary>
    [ServiceContract]
    public interface IMDMSecureWebService
    {
        #region enrollment
        ////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Something has enrolled
        /// </summary>
        /// <param name="deviceIdentity">Device identity</param>
        /// <returns>Nothing</returns>
        [OperationContract]
        [WebInvoke(Method = "POST",
           RequestFormat = WebMessageFormat.Json,
           ResponseFormat = WebMessageFormat.Json )]
        void DeviceEnrolled(string deviceIdentity);

        #endregion enrollment

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Check if the device was previously enrolled
        /// </summary>
        /// <param name="ComputerIdn">Computer ID</param>
        /// <returns>True if the device has enrolled</returns>
        ///
        [OperationContract]
        [WebGet(UriTemplate = "DeviceHasEnrolledIdn?ComputerIdn={ComputerIdn}",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        bool DeviceHasEnrolledIdn(int ComputerIdn);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Check if the device was previously unenrolled
        /// </summary>
        /// <param name="ComputerIdn">Computer ID</param>
        /// <returns>True if the device has unenrolled</returns>
        ///
        [OperationContract]
        [WebGet(UriTemplate = "DeviceHasUnEnrolledIdn?ComputerIdn={ComputerIdn}",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        bool DeviceHasUnEnrolledIdn(int ComputerIdn);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Check if the device was previously enrolled
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <returns>True if the device has enrolled</returns>
        ///
        [OperationContract]
        [WebGet(UriTemplate = "DeviceHasEnrolled?deviceId={deviceId}",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        bool DeviceHasEnrolled(string deviceId);


        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Check if the device was previously unenrolled
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <returns>True if the device has unenrolled</returns>
        ///
        [OperationContract]
        [WebGet(UriTemplate = "DeviceHasUnEnrolled?deviceId={deviceId}",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json)]
        bool DeviceHasUnEnrolled(string deviceId);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Unmanage the device
        /// </summary>
        /// <param name="mdmToken">MDM device token</param>
        /// <returns>nothing</returns>
        ///
        [OperationContract]
        [WebInvoke(Method="POST",
           RequestFormat = WebMessageFormat.Json,
           ResponseFormat = WebMessageFormat.Json)]
        void UnManage(string mdmToken);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Get configuration profile IDs for a device
        /// </summary>
        /// <param name="deviceIdentity">Device identity</param>
        /// <returns>GeneralDeviceProfileIDs</returns>
        ///
        [OperationContract]
        [WebGet(UriTemplate = "MDMDeviceProfileIDs?deviceIdentity={deviceIdentity}", ResponseFormat = WebMessageFormat.Json)]
        GeneralDeviceProfileIDs MDMDeviceProfileIDs(string deviceIdentity);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Get configuration profiles for a device
        /// </summary>
        /// <param name="deviceIdentity">Device identity</param>
        /// <returns>GeneralDeviceProfiles</returns>
        //
        [OperationContract]
        [WebGet(UriTemplate = "MDMDeviceProfiles?deviceIdentity={deviceIdentity}", ResponseFormat = WebMessageFormat.Json)]
        GeneralDeviceProfiles MDMDeviceProfiles(string deviceIdentity);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Get a configuration profile
        /// </summary>
        /// <param name="profileIdentity">Profile identity</param>
        /// <returns>GeneralDeviceProfile</returns>
        //
        [OperationContract]
        [WebGet(UriTemplate = "MDMDeviceProfile?profileIdentity={profileIdentity}", ResponseFormat = WebMessageFormat.Json)]
        GeneralDeviceProfile MDMDeviceProfile(int profileIdentity);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Get the enrollment settings
        /// </summary>
        /// <param name="enrollmentIdentity">Enrollment identity</param>
        /// <returns>iOSEnrollmentSettings</returns>
        //
        [OperationContract]
        [WebGet(UriTemplate = "MDMEnrollmentSettings?enrollmentIdentity={enrollmentIdentity}", ResponseFormat = WebMessageFormat.Json)]
        iOSEnrollmentSettings MDMEnrollmentSettings(int enrollmentIdentity);

        //////////////////////////////////////////////////////////////////////////////
        //
        /// <summary>
        /// Get a general payload
        /// </summary>
        /// <param name="payloadIdentity">Payload identity</param>
        /// <returns>GeneralDeviceConfigInfo</returns>
        //
        [OperationContract]
        [WebGet(UriTemplate = "MDMGeneralPayload?payloadIdentity={payloadIdentity}", ResponseFormat = WebMessageFormat.Json)]
        GeneralDeviceConfigInfo MDMGeneralPayload(string payloadIdentity);
    }
}
