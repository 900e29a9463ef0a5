using System;
using System.Collections.Generic;
using Mobile.Public;

namespace Mobile.Business
{
    /// <summary>
    /// Common operations of a mail server device handler.
    /// </summary>
    public interface IHandler
    {
        /// <summary>
        /// Prepares the handler for use.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Releases whatever the handler set up in Initialize.
        /// </summary>
        void Uninitialize();

        /// <summary>
        /// Queries the server for its devices.
        /// </summary>
        /// <param name="data">A GetDevicesCommandData object that contains the query information.</param>
        /// <param name="presentDevices">The devices found.</param>
        void QueryForDevices(Mobile.Public.GetDevicesCommandData data, out IEnumerable<Device> presentDevices);

        /// <summary>
        /// Wipes a device.
        /// </summary>
        /// <param name="data">A WipeDeviceCommandData object that contains the device to wipe.</param>
        /// <returns>A Device object that contains current device information.</returns>
        Device WipeDevice(Mobile.Public.WipeDeviceCommandData data);

        /// <summary>
        /// Cancels a pending wipe of a device.
        /// </summary>
        /// <param name="data">A WipeDeviceCommandData object that contains the device.</param>
        /// <returns>A Device object that contains current device information.</returns>
        Device CancelWipeDevice(Mobile.Public.WipeDeviceCommandData data);

        /// <summary>
        /// Queries the server for its users.
        /// </summary>
        /// <param name="data">A GetUsersCommandData object that contains the query information.</param>
        /// <param name="users">The users found.</param>
        void QueryForUsers(Mobile.Public.GetUsersCommandData data, out IEnumerable<User> users);

        /// <summary>
        /// Queries the server for its groups.
        /// </summary>
        /// <param name="data">A GetGroupsCommandData object that contains the query information.</param>
        /// <param name="groups">The groups found.</param>
        void QueryForGroups(Mobile.Public.GetGroupsCommandData data, out IEnumerable<ADEntry> groups);

        /// <summary>
        /// The type of server this handler works with.
        /// </summary>
        ServerTypes Name { get; }

        /// <summary>
        /// The version of the server this handler works with.
        /// </summary>
        string Version { get; }

    } // End of Interface - IHandler

} // End of Namespace
