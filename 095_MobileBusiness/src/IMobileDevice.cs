/*
 * Contract for a device object that receives the enrollment notice and merges in another Device.
 */
using Mobile.Public;

namespace Mobile.Business
{
    public interface IMobileDevice
    {
        /// <summary>
        /// Sends the HasEnrolled command to the device.
        /// </summary>
        void hasEnrolled();
        void MergeDevice(Device device);

    }
}
