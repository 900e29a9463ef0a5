/*
 * Defines a plain data structure that holds one delivery method's settings as public fields, with
 * no logic of its own. Because it is a struct, it is copied whole on assignment and when passed by
 * value, so changes made to a copy do not reach the original.
 */
using System;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// In a default instance every number is 0, every flag is false and every string is null, so
	/// reading a text field before it is set yields null.
	/// </summary>
	public struct DELIVERY_METHOD_DATA
	{
		public int       DeliveryMethodIdn;
		public int       ConsoleUserIdn;
		public int       Type;
		public string    Name;
		public string    Description;
		public int       BandwidthOption;
		public bool      HideAllFeedback;
		public bool      AllowCancel;
		public bool      AllowPreDownloadPopup;
		public bool      AllowPreDeployPopup;
		public bool      ShowFullUI;
		public bool      OnlyDownloadFromPeer;
		public bool      DownloadFromSourceOnly;
		public bool      UseDynamicBandwidth;
		public int       MinDynamicBandwidth;
		public int       PeerPacketDelay;
		public int       SourcePacketDelay;
		public int       RebootOption;
		public bool      DelayUntilLogin;
		public bool      AllowUserDelay;
		public bool		 AllowOfflineInstall;
		public bool      UseCustomMessage;
		public string    CustomMessage;
		public int       CustomMessageTimeout;
		public int       MaxDistThreads;
		public int       APMType;
		public int       APMFrequency;
		public int       APMPeriodicPeriod;
		public bool      APMStartNow;
		public bool      OSDowngrade;
		public bool      ClientDowngrade;
		public int       DiscoveryRetries;
		public int       DiscoveryTimeout;
		public int       SubnetBroadcastTimeout;
		public bool		 IsSubnetBroadcastDisabled;
		public bool		 IsDNSWINSLookupDisabled;
		public int		 SADPercentage;
		public int		 DeferralSnoozeTime;
		public int		 MaximumNumberOfDeferrals;
		public bool		 WaitForUserResponse;
		public int		 DefaultTimeoutAction;
		public bool		 DisplayResultToUser;
	}
}
