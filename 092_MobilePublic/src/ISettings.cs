/*
 * Exposes configuration values for the command service host, its retry count and wait, call
 * timeouts and diagnostic switches.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Mobile.Public
{
    public interface ISettings
    {
        String ServerURL { get; }
        /// <summary>
        /// ViewRootType is the only property with a setter, so callers may change it.
        /// </summary>
        String ViewRootType { get; set; }
        string CommandsServiceHostName { get; }
        int NumberRetriesThumpCommandsService { get; }
        int WaitMSBetweenThumpRetries { get; }
        int MobilityCallTimeoutMinutes { get; }
        int FirstSyncTimeSameSeconds { get; }
        bool DumpActiveSyncDiscoveryData { get; }
        bool CleanupExchangeHandlerTempFiles { get; }
    }
}
