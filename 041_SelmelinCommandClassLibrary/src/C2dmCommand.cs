/*
 * Holds the data for one push message to a device. It names the target device and its
 * registration, and carries a collapse key, the payload text and the auth token. It only stores
 * these values and does no sending or checking of its own.
 */
namespace Selmelin.CommandClassLibrary
{
    public class C2dmCommand
    {
        /// <summary>
        /// the id of device
        /// </summary>
        public string DeviceId { get; set; }
        /// <summary>
        /// the registration id generated when device connect to google cloud server
        /// </summary>
        public string DeviceRegistrationId { get; set; }
        /// <summary>
        /// 如果队列中有消息，设备第二次返回激活令牌的时候，则会覆盖掉之前的消息
        /// </summary>
        public string CollapseKey { get; set; }
        /// <summary>
        /// Put the real content here
        /// </summary>
        public string Payload { get; set; }
        /// <summary>
        /// be sure to get the newest authentication token
        /// </summary>
        public string AuthToken { get; set; }

        /// <summary>
        /// The parameterless constructor leaves every property null until the caller sets it.
        /// </summary>
        public C2dmCommand() { }

        /// <summary>
        /// Copies each argument into its property unchanged and without checks, so null or empty
        /// values are kept exactly as given.
        /// </summary>
        public C2dmCommand(string deviceId, string deviceRegistrationId, string collapseKey, string payload, string authToken) {
            this.DeviceId = deviceId;
            this.DeviceRegistrationId = deviceRegistrationId;
            this.CollapseKey = collapseKey;
            this.Payload = payload;
            this.AuthToken = authToken;
        }
    }
}
