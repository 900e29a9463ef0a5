/*
 * Holds command data as plain settable properties: the base class has what is queued for a device,
 * and the detail subclass adds creation time, status and status-change time.
 */
using System;
using NLog;

namespace Selmelin.CommandWS
{
    public class iOSCommand
    {
        public string DeviceId { get; set; }
        public string CommandId { get; set; }
        public string CommandType { get; set; }
        public string CommandSubType { get; set; }
        public string Command { get; set; }
        public int Priority { get; set; }

        /// <summary>
        /// Leaves the strings null and Priority zero; ASMX XML serialization needs a public
        /// parameterless constructor to build objects.
        /// </summary>
        public iOSCommand()
        {}

        public iOSCommand(string deviceId, string commandId, string commandType, string commandSubType, string command, int priority)
        {
            DeviceId = deviceId;
            CommandId = commandId;
            CommandType = commandType;
            CommandSubType = commandSubType;
            Command = command;
            Priority = priority;
        }
    }

    public class iOSCommandDetail : iOSCommand
    {
        public DateTime CreatedDateTime { get; set; }
        public string Status { get; set; }
        public DateTime StatusDateTime { get; set; }

        /// <summary>
        /// Both timestamps come from one UtcNow read, so a new record starts with StatusDateTime
        /// equal to CreatedDateTime, and Status starts empty rather than null.
        /// </summary>
        public iOSCommandDetail()
        {
            CreatedDateTime = DateTime.UtcNow;
            StatusDateTime = CreatedDateTime;
            Status = string.Empty;
        }

        /// <summary>
        /// Runs the base parameterless constructor first, then sets every property itself; the
        /// DateTime values are kept exactly as passed, with no UTC conversion.
        /// </summary>
        public iOSCommandDetail(string deviceId, string commandId, string commandType, string commandSubType, string command, int priority, DateTime createdDateTime, string status, DateTime statusDateTime)
        {
            DeviceId = deviceId;
            CommandId = commandId;
            CommandType = commandType;
            CommandSubType = commandSubType;
            Command = command;
            Priority = priority;
            CreatedDateTime= createdDateTime;
            Status= status;
            StatusDateTime = statusDateTime;
        }
    }
}
