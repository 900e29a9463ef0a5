using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace PelmeVio.TrackerInfoDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadFileInfo(Stream filedata)
        {
            try
            {
                // Created before loading, so input with no Device element still returns a record
                // holding only the defaults set after the loop.
                deviceRecord deviceRecord = new deviceRecord();
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, the load never fetches external DTDs or entities.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(filedata);

                // Device elements are found at any depth in the document, in document order.
                XmlNodeList xnlSource = xmlDocument.GetElementsByTagName("Device");
                foreach (XmlElement xeSrc in xnlSource)
                {
                    // Only direct children are examined; nested elements inside a child contribute
                    // only through that child's InnerText.
                    XmlNodeList xnlDevice = xeSrc.ChildNodes;
                    // Only element children are visited; a comment or text node directly
                    // under Device is skipped.
                    foreach (XmlElement xeDevice in xnlDevice.OfType<XmlElement>())
                    {
                        // Upper-casing makes the match case-insensitive, so <DeviceId> and
                        // <DEVICEID> both fill deviceId; if a name repeats, the later value
                        // overwrites the earlier one.
                        switch (xeDevice.Name.ToUpperInvariant())
                        {
                            // Case labels must be upper-case to match after ToUpper; a label
                            // written in mixed case would never match.
                            case "DEVICEID":
                                deviceRecord.deviceId = xeDevice.InnerText;
                                break;
                            case "DEVICENAME":
                                deviceRecord.deviceName = xeDevice.InnerText;
                                break;
                            case "HOSTNAME":
                                deviceRecord.hostName = xeDevice.InnerText;
                                break;
                            // HOSTIPADDRESS and IPADDRESS fill separate fields, and each gets its
                            // own default below.
                            case "HOSTIPADDRESS":
                                deviceRecord.hostIpAddress = xeDevice.InnerText;
                                break;
                            case "IPADDRESS":
                                deviceRecord.ipAddress = xeDevice.InnerText;
                                break;
                            case "PORT":
                                // Convert.ToInt32 throws on empty or non-numeric text, such as an
                                // empty <Port/> element, which fails the whole read; values
                                // outside the int range throw OverflowException with the same
                                // effect.
                                deviceRecord.port = Convert.ToInt32(xeDevice.InnerText);
                                break;
                            case "SSLPORT":
                                deviceRecord.sslport = Convert.ToInt32(xeDevice.InnerText);
                                break;
                            // MAC, phone, model and id fields are plain text copies, and nothing
                            // checks their format.
                            case "MACADDRESS":
                                deviceRecord.macAddress = xeDevice.InnerText;
                                break;
                            case "PHONENUMBER":
                                deviceRecord.phoneNumber = xeDevice.InnerText;
                                break;
                            case "MFGMODEL":
                                deviceRecord.mfgModel = xeDevice.InnerText;
                                break;
                            case "SMSID":
                                deviceRecord.smsId = xeDevice.InnerText;
                                break;
                            case "ALTERNATEID":
                                deviceRecord.alternateId = xeDevice.InnerText;
                                break;
                            case "LOCALEID":
                                // Locale and code page values are parsed like the ports, so the
                                // same empty or non-numeric text aborts the read.
                                deviceRecord.localeId = Convert.ToInt32(xeDevice.InnerText);
                                break;
                            case "ANSICODEPAGE":
                                deviceRecord.ansiCodePage = Convert.ToInt32(xeDevice.InnerText);
                                break;
                            case "OEMCODEPAGE":
                                deviceRecord.oemCodePage = Convert.ToInt32(xeDevice.InnerText);
                                break;
                            case "CLIENTVERSION":
                                deviceRecord.clientVersion = xeDevice.InnerText;
                                break;
                            // The four NIC blocks are filled independently; a device reporting
                            // fewer interfaces leaves the remaining NIC fields null.
                            case "NIC1_TYPE":
                                deviceRecord.nic1_type = xeDevice.InnerText;
                                break;
                            case "NIC1_NAME":
                                deviceRecord.nic1_Name = xeDevice.InnerText;
                                break;
                            case "NIC1_DESCRIPTION":
                                deviceRecord.nic1_Description = xeDevice.InnerText;
                                break;
                            case "NIC1_IPADDRESS":
                                deviceRecord.nic1_IpAddress = xeDevice.InnerText;
                                break;
                            case "NIC1_HWADDRESS":
                                deviceRecord.nic1_HwAddress = xeDevice.InnerText;
                                break;
                            case "NIC2_TYPE":
                                deviceRecord.nic2_type = xeDevice.InnerText;
                                break;
                            case "NIC2_NAME":
                                deviceRecord.nic2_Name = xeDevice.InnerText;
                                break;
                            case "NIC2_DESCRIPTION":
                                deviceRecord.nic2_Description = xeDevice.InnerText;
                                break;
                            case "NIC2_IPADDRESS":
                                deviceRecord.nic2_IpAddress = xeDevice.InnerText;
                                break;
                            case "NIC2_HWADDRESS":
                                deviceRecord.nic2_HwAddress = xeDevice.InnerText;
                                break;
                            case "NIC3_TYPE":
                                deviceRecord.nic3_type = xeDevice.InnerText;
                                break;
                            case "NIC3_NAME":
                                deviceRecord.nic3_Name = xeDevice.InnerText;
                                break;
                            case "NIC3_DESCRIPTION":
                                deviceRecord.nic3_Description = xeDevice.InnerText;
                                break;
                            case "NIC3_IPADDRESS":
                                deviceRecord.nic3_IpAddress = xeDevice.InnerText;
                                break;
                            case "NIC3_HWADDRESS":
                                deviceRecord.nic3_HwAddress = xeDevice.InnerText;
                                break;
                            case "NIC4_TYPE":
                                deviceRecord.nic4_type = xeDevice.InnerText;
                                break;
                            case "NIC4_NAME":
                                deviceRecord.nic4_Name = xeDevice.InnerText;
                                break;
                            case "NIC4_DESCRIPTION":
                                deviceRecord.nic4_Description = xeDevice.InnerText;
                                break;
                            case "NIC4_IPADDRESS":
                                deviceRecord.nic4_IpAddress = xeDevice.InnerText;
                                break;
                            case "NIC4_HWADDRESS":
                                deviceRecord.nic4_HwAddress = xeDevice.InnerText;
                                break;
                            // User fields are copied as raw text, with no parsing or defaults.
                            case "USERFIELD1":
                                deviceRecord.userField1 = xeDevice.InnerText;
                                break;
                            case "USERFIELD2":
                                deviceRecord.userField2 = xeDevice.InnerText;
                                break;
                            case "USERFIELD3":
                                deviceRecord.userField3 = xeDevice.InnerText;
                                break;
                            case "USERFIELD4":
                                deviceRecord.userField4 = xeDevice.InnerText;
                                break;
                            case "USERFIELD5":
                                deviceRecord.userField5 = xeDevice.InnerText;
                                break;
                            case "USERFIELD6":
                                deviceRecord.userField6 = xeDevice.InnerText;
                                break;
                            case "USERFIELD7":
                                deviceRecord.userField7 = xeDevice.InnerText;
                                break;
                            case "USERFIELD8":
                                deviceRecord.userField8 = xeDevice.InnerText;
                                break;
                            case "USERFIELD9":
                                deviceRecord.userField9 = xeDevice.InnerText;
                                break;
                            case "USERFIELD10":
                                deviceRecord.userField10 = xeDevice.InnerText;
                                break;
                        }
                    }
                    // Timestamps come from the local clock at read time; the two separate
                    // DateTime.Now calls can differ by a few ticks.
                    deviceRecord.createdDateTime = System.DateTime.Now;
                    deviceRecord.lastUpdatedDateTime = System.DateTime.Now;
                    // Leaving after the first Device element means any later Device elements are
                    // ignored.
                    break;
                }

                // Defaults apply only when the element was absent: an element that is present but
                // empty sets an empty string, which is kept. For example, <IpAddress/> gives "",
                // while no IpAddress element gives 0.0.0.0.
                if (deviceRecord.hostIpAddress == null)
                {
                    deviceRecord.hostIpAddress = "0.0.0.0";
                }
                if (deviceRecord.ipAddress == null)
                {
                    deviceRecord.ipAddress = "0.0.0.0";
                }
                // deviceId and deviceName fall back to UNKNOWN by the same null-only rule.
                if (deviceRecord.deviceId == null)
                {
                    deviceRecord.deviceId = "UNKNOWN";
                }
                if (deviceRecord.deviceName == null)
                {
                    deviceRecord.deviceName = "UNKNOWN";
                }
                // The record is returned typed as object, so callers must cast it to deviceRecord.
                return deviceRecord;
            }
            catch (Exception ex)
            {
                // Unlike the other readers, this one logs through LogException with error 102 and
                // passes the literal "Device" as the identifier.
                Exporting.LogException(ex, "Device", "Error", "102", "TrackerInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "TRACKERINFO");
                // Callers receive null for any failure, including a partly read Device element, so
                // no partial record is returned.
                return null;
            }
        }
    }
}
