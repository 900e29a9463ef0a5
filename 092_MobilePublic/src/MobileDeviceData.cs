/*
 * Flat record of one managed device: its OS, type, IDs, model, owner, phone number, carrier and
 * scan type.
 */
using System.Runtime.Serialization;

namespace Mobile.Public
{
    public class MobileDeviceData : IMobileDeviceData
    {
        /// <summary>
        /// Every member is marked DataMember; the strings start null and computerIdn starts at 0.
        /// </summary>
        [DataMember]
        public int computerIdn { get; set; }
        [DataMember]
        public string os { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string deviceId { get; set; }
        [DataMember]
        public string model { get; set; }
        [DataMember]
        public string owner { get; set; }
        [DataMember]
        public string phoneNumber { get; set; }
        [DataMember]
        public string carrier { get; set; }
        [DataMember]
        public string scanType { get; set; }
        [DataMember]
        public string EASID { get; set; }
    }
}
