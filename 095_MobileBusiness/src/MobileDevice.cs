/*
 * Decides whether a device record belongs to the mobile agent and, if so, wraps its id in an
 * MDMMobileDevice; otherwise callers get null. A device can be found from a stored id, where the
 * scan type decides, or from a Public.Device, where the id is looked up by EAS id on Windows
 * Mobile or by phone number on Android. After enrollment, hasEnrolled loads the managed record,
 * finds the mail-sync record for the same device and passes both ids and a fixed list of attribute
 * names to MergeMobileDeviceAttributeRecords. All database work goes through
 * ComputersDb.GetInstance(), and each step is skipped when it returns null.
 */
using System;
using Mobile.Business.Database;
using Mobile.Diagnostics;

namespace Mobile.Business
{
    /// <summary>
    /// Both static factories may return null, so callers must check the result: the id factory
    /// when the record is not agent-managed, the device factory when no record id is found.
    /// </summary>
    public abstract class MobileDevice  : IMobileDevice
    {
        /// <summary>
        /// Stays -1 when the Public.Device constructor assigns no id.
        /// </summary>
        protected int m_DeviceId;
        public abstract void hasEnrolled();
        public abstract void MergeDevice(Public.Device  device);
        /// <summary>
        /// Returns an MDMMobileDevice only when GetIsMDMType is true; for any other id, or when the
        /// database is unavailable, it returns null.
        /// </summary>
        public static IMobileDevice GetMobileDevice(int deviceId)
        {
            IMobileDevice mobileDevice = null;
            RollingLog.Log("MobileDevice:GetMobileDevice Enter");
            if (MDMMobileDevice.GetIsMDMType(deviceId))
            {
                mobileDevice = new MDMMobileDevice(deviceId);
            }
            RollingLog.Log("MobileDevice:GetMobileDevice Exit");
            return mobileDevice;
        }

        public static IMobileDevice GetMobileDevice(Public.Device device)
        {
            IMobileDevice mobileDevice = null;
            mobileDevice = new MDMMobileDevice(device);
            // The constructor leaves -1 when the OS is neither Windows Mobile nor Android, the
            // database is unavailable, or the Android phone lookup returns no data, and such a
            // device is reported as null.
            if (((MDMMobileDevice)mobileDevice).m_DeviceId == -1)
            {
                mobileDevice = null;
            }
            return mobileDevice;
        }
    }

    public class MDMMobileDevice : MobileDevice, IMobileDevice
    {
        ILog _logger = LogForNet.GetLogger("MDMMobileDevice");
        public MDMMobileDevice(int deviceId)
        {
            m_DeviceId = deviceId;
        }

        public MDMMobileDevice(Public.Device device)
        {
            // -1 is the marker that GetMobileDevice(Public.Device) tests; it stays unless one of
            // the branches below assigns an id.
            m_DeviceId = -1;
            if(device.OperatingSystem == Public.Device.OperatingSystems.WindowsMobile)
            {
                IComputersDb computersDb = ComputersDb.GetInstance();
                if(computersDb != null)
                {
                    m_DeviceId = computersDb.GetIdByEASID(device.DeviceID);
                }
            }
            else if (device.OperatingSystem == Public.Device.OperatingSystems.Android)
            {
                IComputersDb computersDb = ComputersDb.GetInstance();
                if (computersDb != null)
                {
                    Public.IMobileDeviceData mobileDeviceData = computersDb.GetMobileDevicesForPhoneNumber(device.PhoneNumber);
                    if (mobileDeviceData != null)
                    {
                        m_DeviceId = mobileDeviceData.computerIdn;
                    }
                }
            }
        }

        public static bool GetIsMDMType(int deviceId)
        {
            bool retVal = false;
            RollingLog.Log("MobileDevice:GetIsMDMType Enter");
            IComputersDb computersDb = ComputersDb.GetInstance();
            if (computersDb != null)
            {
                RollingLog.Log("MobileDevice:GetIsMDMType calling GetScanType");
                String scanType = computersDb.GetScanType(deviceId);

                RollingLog.Log("MobileDevice:GetIsMDMType GetScanType returned {0}", scanType);
                // The value is lowercased before an ordinal compare, so "Mobile Agent" and "MOBILE
                // AGENT" both match; a null scan type gives false.
                if (scanType != null && (String.Compare(scanType.ToLower(), "mobile agent") == 0))
                {
                    RollingLog.Log("MobileDevice:GetIsMDMType it is mobile agent");
                    retVal = true;
                }
            }
            RollingLog.Log("MobileDevice:GetIsMDMType Exit");
            return retVal;
        }

        private void MergeDuplicates(Public.IMobileDeviceData mobileDeviceData, Public.DeviceUIData EASDevice)
        {
            // The names are passed verbatim as strings; the managed record's id goes first and the
            // EAS record's id second.
            String[] attributesToMerge = { "IMEI", "SMTPAddress", "Type", "ModelOriginal", "FirstSyncTime", "LastSyncAttemptTime", "LastSyncTime", "WipeSentTime", "WipeRequestTime", "WipeAckTime", "LastPingHeartbeat", "ManagmentServer", "WipeState", "Ownership", "SimID" };

            IComputersDb computersDb = ComputersDb.GetInstance();
            if (computersDb != null)
            {
                computersDb.MergeMobileDeviceAttributeRecords(mobileDeviceData.computerIdn, EASDevice.Computer_Idn, attributesToMerge);
            }
        }
        public override void MergeDevice(Public.Device device)
        {
            IComputersDb computersDb = ComputersDb.GetInstance();
            if (computersDb != null)
            {
                computersDb.MergeDevice(m_DeviceId, device);
            }
        }

        private void FindAndroidDuplicates(Public.IMobileDeviceData mobileDeviceData, Public.DeviceUIData[] EASDevices)
        {
            RollingLog.Log("MobileDevice:FindAndroidDuplicates Enter");
            // With exactly one EAS record for the owner, it is merged without a phone check. With
            // several, each whose phone number matches exactly (ordinal, case-sensitive) is
            // merged, so more than one may be merged. For example, records A (555-1) and B (555-2)
            // with managed phone 555-2 merge only B; an empty array merges nothing.
            if (EASDevices.Length == 1)
            {
                RollingLog.Log("MobileDevice:FindAndroidDuplicates Merging duplicates based on single record");
                MergeDuplicates(mobileDeviceData, EASDevices[0]);
            }
            else
            {
                RollingLog.Log("MobileDevice:FindAndroidDuplicates found {0} records", EASDevices.Length);
                foreach (Public.DeviceUIData currentDevice in EASDevices)
                {
                    RollingLog.Log("MobileDevice:FindAndroidDuplicates checking {0} for phone number", currentDevice.DeviceID);
                    if (String.Compare(currentDevice.PhoneNumber, mobileDeviceData.phoneNumber) == 0)
                    {
                        RollingLog.Log("MobileDevice:FindAndroidDuplicates Merging duplicates based on phone number");
                        MergeDuplicates(mobileDeviceData, currentDevice);
                    }
                }
            }
            RollingLog.Log("MobileDevice:FindAndroidDuplicates Exit");
        }

        public override void hasEnrolled()
        {
            IComputersDb computersDb = ComputersDb.GetInstance();
            RollingLog.Log("MobileDevice:hasEnrolled Enter");
            if (computersDb != null)
            {
                RollingLog.Log("MobileDevice:hasEnrolled calling GetMobileDevice");
                Public.IMobileDeviceData mobileDeviceData = computersDb.GetMobileDevice(m_DeviceId);

                if (mobileDeviceData != null)
                {
                    RollingLog.Log("MobileDevice:hasEnrolled GetMobileDevice got a device");
                    // The OS is compared case-insensitively. Android looks up EAS records by the
                    // single owner name, iOS by EAS id, and any other OS does nothing.
                    if (String.Compare(mobileDeviceData.os, "Android", true) == 0)
                    {
                        Public.DeviceUIData[] EASDevices = computersDb.GetAndroidEASDeviceDatasForUserNames(new String[] { mobileDeviceData.owner });
                        if (EASDevices != null)
                        {

                            FindAndroidDuplicates(mobileDeviceData, EASDevices);
                        }
                    }
                    else if (String.Compare(mobileDeviceData.os, "IOS", true) == 0)
                    {
                        RollingLog.Log("MobileDevice:hasEnrolled IOS");
                        // The returned record's DeviceID is checked again, case-insensitively,
                        // against the EAS id, so a record for a different id is not merged.
                        Public.DeviceUIData EASDevice = computersDb.GetDevicesUIByEASID(mobileDeviceData.EASID);
                        if ((EASDevice != null) && (String.Compare(mobileDeviceData.EASID, EASDevice.DeviceID, true) == 0))
                        {
                            RollingLog.Log("MobileDevice:hasEnrolled Merging records");
                            MergeDuplicates(mobileDeviceData, EASDevice);
                        }
                        RollingLog.Log("MobileDevice:hasEnrolled Exit");
                        return;
                    }
                }
                else
                {
                    RollingLog.Log("MobileDevice:hasEnrolled deviceData was null");
                }
            }
        }
    }

    public class EASMobileDevice : MobileDevice, IMobileDevice
    {
        public EASMobileDevice(int deviceId)
        {
        }

        public override void hasEnrolled()
        {
        }

        public override void MergeDevice(Public.Device device)
        {
        }
    }
}
