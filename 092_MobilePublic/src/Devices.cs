/*
 * Keeps devices in a private list and exposes them only as arrays.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace Mobile.Public
{
    public class Devices
    {
        List<Device> deviceList;

        public Devices()
        {
            this.deviceList = new List<Device>();
        }

        /// <summary>
        /// Each get returns a fresh array, so editing it leaves the list untouched; set replaces
        /// the whole contents.
        /// </summary>
        public Device[] DeviceList
        {
            get
            {
                return this.deviceList.ToArray();
            }
            set
            {
                this.deviceList.Clear();
                this.deviceList.AddRange(value);
            }
        }
    }
}
