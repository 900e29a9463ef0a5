/*
 * One iOS command as the service queues it for a device: the device's UDID, the command's UUID,
 * type, subtype, plist body and priority.
 */
namespace CommandQueueAccess
{
    public class iOSCommand
    {
        public string DeviceId { get; set; }
        public string CommandId { get; set; }
        public string CommandType { get; set; }
        public string CommandSubType { get; set; }
        public string Command { get; set; }
        public int Priority { get; set; }
    }
}
