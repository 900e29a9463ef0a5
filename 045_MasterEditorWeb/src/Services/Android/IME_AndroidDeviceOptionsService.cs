using MasterEditor.Web.Services.Android;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace MasterEditor.Web.Services.Android
{
    /// <summary>
    /// Interface to define the CRUD structure for a AndroidDeviceOptionsPayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IME_AndroidDeviceOptionsService
    {
        /// <summary>
        ///  Retrieves a list of AndroidDeviceOptionsPayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of AndroidDeviceOptionsPayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific AndroidDeviceOptionsPayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>AndroidDeviceOptionsPayload object with SubDocument information.</returns>
        [OperationContract]
        AndroidDeviceOptionsPayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">AndroidDeviceOptionsPayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(AndroidDeviceOptionsPayload bp);

        /// <summary>
        ///  Removes a specific AndroidDeviceOptionsPayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }

    /// <summary>
    /// Interface to define the CRUD structure for a AndroidPasscodePayload object.
    /// Implemented at the service level so the web controller abstracts away
    /// interactions with the database.
    /// </summary>
    [ServiceContract]
    public interface IME_AndroidPasscodeService
    {
        /// <summary>
        ///  Retrieves a list of AndroidPasscodePayload objects that are currently in
        ///  the database, but without their SubDocument information.
        /// </summary>
        /// <returns>List of AndroidPasscodePayload objects from database</returns>
        [OperationContract]
        Dictionary<string, string> GetPayloadList();

        /// <summary>
        ///  Retrieves a specific AndroidPasscodePayload object including its
        ///  subdocument information.
        /// </summary>
        /// <param name="itemGuid">GUID of the object that needs to
        /// be retrieved from the database.</param>
        /// <returns>AndroidPasscodePayload object with SubDocument information.</returns>
        [OperationContract]
        AndroidPasscodePayload GetPayload(string itemGuid);

        /// <summary>
        ///  Creates a new or updates an existing payload object in the database.
        ///  Returns an integer value indicating whether an action was taken
        ///  on the database or if no action was necessary.
        /// </summary>
        /// <param name="bp">AndroidPasscodePayload object to be updated.</param>
        /// <returns>Integer value of possible actions.</returns>
        [OperationContract]
        int UpdatePayload(AndroidPasscodePayload bp);

        /// <summary>
        ///  Removes a specific AndroidPasscodePayload object from the database.
        /// </summary>
        /// <param name="itemGuid">The GUID of the object to be removed.</param>
        /// <returns>Integer value indicating if an action was taken.</returns>
        [OperationContract]
        int RemovePayload(string itemGuid);
    }
}
