/*
 * Runs a device discovery query through the handler and reports the outcome in two places: the
 * device list goes to the web service through UploadDeviceDiscovery, and a
 * GetDevicesCommandResults record with the handler name and device count goes to the command
 * services. A FaultInfoException from the query becomes a zero-count result plus UI and log
 * messages, and is then rethrown so the caller still sees the failure. The success string is saved
 * only when both the query and the upload complete.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;

namespace Mobile.Handlers.GetDevices
{
    public static class GetDevicesHelper
    {
        public static void Run(IHandler handler, IProcessCommandServices commandServices, Mobile.Public.IMobileWebService mobileWS)
        {
            // Stays empty when the query yields null, so the upload in the else branch sends an
            // empty list rather than null.
            List<Mobile.Public.Device> deviceList = new List<Mobile.Public.Device>();
            IEnumerable<Mobile.Public.Device> allDevices;
            try
            {
                // query the exchange server for a list of devices
                handler.QueryForDevices(commandServices.GetCommandData<Mobile.Public.GetDevicesCommandData>(), out allDevices);
            }
            catch (Business.FaultInfoException ex)
            {
                // save the information about how many devices were found so that the script in handlers.xml can use the variable
                Mobile.Public.GetDevicesCommandResults results = new Mobile.Public.GetDevicesCommandResults()
                {
                    CommonResults = new Mobile.Public.CommandResults()
                    {
                        HandlerName = handler.Name,
                    },
                    NumberDevicesDiscovered = 0
                };

                // The zero-count result is stored before rethrowing, so scripts that read
                // NumberDevicesDiscovered get a value even when the query failed.
                commandServices.SaveReturnedData<Mobile.Public.GetDevicesCommandResults>(results);
                commandServices.SaveUIString(ex.FaultInformation.PrettyMessage);
                commandServices.SaveLogData(ex.FaultInformation.TechnicalMessage);
                throw;
            }

            // A null sequence from the handler counts as zero devices; both branches still upload
            // a list and save a result record.
            if (allDevices != null)
            {
                deviceList.AddRange(allDevices);

                // deviceList holds exactly the devices from allDevices, so this logged count is
                // the number uploaded.
                RollingLog.Log("ProcessGetDevicesCommand got {0} devices", deviceList.Count);

                // save and upload the device list to the Core Server
                mobileWS.UploadDeviceDiscovery(deviceList, handler.Name.ToString(), handler.Version);

                // save the information about how many devices we found so that the script in handlers.xml can use the variable
                Mobile.Public.GetDevicesCommandResults results = new Mobile.Public.GetDevicesCommandResults()
                {
                    CommonResults = new Mobile.Public.CommandResults()
                    {
                        HandlerName = handler.Name,
                    },
                    NumberDevicesDiscovered = allDevices.Count()
                };

                commandServices.SaveReturnedData<Mobile.Public.GetDevicesCommandResults>(results);
            }
            else
            {
                RollingLog.Log("ProcessGetDevicesCommand got 0 devices");

                // save and upload the (empty) device list to the Core Server
                mobileWS.UploadDeviceDiscovery(deviceList, handler.Name.ToString(), handler.Version);

                // save the information about how many devices we found so that the script in handlers.xml can use the variable
                Mobile.Public.GetDevicesCommandResults results = new Mobile.Public.GetDevicesCommandResults()
                {
                    CommonResults = new Mobile.Public.CommandResults()
                    {
                        HandlerName = handler.Name,
                    },
                    NumberDevicesDiscovered = 0
                };

                commandServices.SaveReturnedData<Mobile.Public.GetDevicesCommandResults>(results);
            }            

            // Reached only when nothing threw, including UploadDeviceDiscovery; a failed upload
            // happens before SaveReturnedData, so it leaves neither a result record nor a success
            // string.
            commandServices.SaveUIString(new ResourceStringData("Result_Succeeded"));
        }
    }
}
