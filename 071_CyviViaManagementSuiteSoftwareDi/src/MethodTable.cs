/*
 * Reads delivery methods, together with any multicast settings they have, into key/value
 * dictionaries, tells whether any task still uses a method, and deletes inside a transaction. The
 * static loader runs on the shared DB.db connection: each joined row goes through LoadMethodData,
 * which builds a dictionary from the row's id and the columns in _columns, then merges in the
 * multicast values when the method has some. The instance methods use the provider built from the
 * constructor's connection string.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Wrapper for Task table in database.
	/// </summary>
	public class MethodTable
	{
		/// <summary>
		/// Column names copied from each joined DeliveryMethod/MulticastOptions row, so every name
		/// must exist in that join's result.
		/// </summary>
		private static readonly string[] _columns = {
													   "MulticastOptions_Idn",
													   "ConsoleUser_Idn",
													   "Type",
													   "Name",
													   "Description",
													   "BandwidthOptions",
													   "HideAllFeedback",
													   "AllowCancel",
													   "AllowPreDownloadPopup",
													   "AllowPreDeployPopup",
													   "ShowFullUI",
													   "OnlyDownloadFromPeer",
													   "DownloadFromSourceOnly",
													   "RunFromSource",
													   "UseDynamicBandwidth",
													   "MinDynamicBandwidth",
													   "PeerPacketDelay",
													   "SourcePacketDelay",
													   "RebootOption",
													   "DelayUntilLogin",
													   "AllowUserDelay",
													   "AllowOfflineInstall",
													   "UseCustomMessage",
													   "CustomMessage",
													   "CustomMessageTimeout",
													   "MaxDistThreads",
													   "APMType",
													   "APMFrequency",
													   "APMPeriodicPeriod",
													   "APMStartNow",
													   "OSDowngrade",
													   "ClientDowngrade",
													   "DiscoveryRetries",
													   "DiscoveryTimeout",
													   "SubnetBroadcastTimeout",
													   "IsSubnetBroadcastDisabled",
													   "IsDNSWINSLookupDisabled",
													   "DiscoveryMethod",
													   "SADPercentage",
													   "DeferralSnoozeTime",
													   "MaximumNumberOfDeferrals",
													   "WaitForUserResponse",
													   "DefaultTimeoutAction",
													   "DisplayResultToUser"};

		/// <summary>
		/// Length limits published for callers; none of the methods here check them.
		/// </summary>
		public static readonly int MaxNameLength = 250;
		public static readonly int MaxDescriptionLength = 250;
		public static readonly int MaxCustomMessageLength = 255;

		private DatabaseProvider _provider = null;

		public string ConnectionString
		{
			get
			{
				if (_provider == null)
				{
					throw new ConnectionStringNotProvidedException();
				}
				return _provider.ConnectionString;
			}
		}
		
		public MethodTable(string connectionString)
		{
			_provider = new DatabaseProvider(connectionString);
		}

		private static HybridDictionary LoadMethodData(DataRow method)
		{
			MulticastTable multicast_table = new MulticastTable(DB.db.ConnectionString);

			HybridDictionary attributes = DatabaseProvider.HybridDictionaryFromDataRow("DeliveryMethod_Idn", _columns, method);

			// The LEFT OUTER JOIN gives DBNull here for a method with no multicast row, and that
			// is read as 0, meaning there is nothing to merge.
			int multicast_options_idn = method["MulticastOptions_Idn"] == System.DBNull.Value ? 0 : Convert.ToInt32(method["MulticastOptions_Idn"]);
			if (multicast_options_idn != 0)
			{
				// The multicast loader reads the same joined row; its values replace any key of
				// the same name already taken from the delivery method columns.
				HybridDictionary multicast_attributes = multicast_table.Load(method);
				foreach (string key in multicast_attributes.Keys)
				{
					attributes[key] = multicast_attributes[key];
				}
			}

			return attributes;
		}

		public static List<HybridDictionary> LoadMethodsFromOldMethodTable()
		{
			List<HybridDictionary> methods = new List<HybridDictionary>();

			// The outer join keeps methods that have no multicast options; if no table comes back,
			// an empty list is returned.
			DataTable methods_table = DB.db.ExecuteDataTable("SELECT * FROM DeliveryMethod LEFT OUTER JOIN MulticastOptions on DeliveryMethod.MulticastOptions_Idn = MulticastOptions.MulticastOptions_Idn");
			if (methods_table != null)
			{
				foreach (DataRow method in methods_table.Rows)
				{
					methods.Add(LoadMethodData(method));
				}
			}

			return methods;
		}

		public bool IsUsedByTask(int deliveryMethodIdn)
		{
			bool result;
			using (CyviViaDatabase ldd = _provider.Database)
			{
				// Counts the tasks that point at this method; any count above zero means it is in
				// use.
				int count = ldd.ExecuteScalarP("SELECT COUNT(LD_TASK_IDN) FROM LD_TASK WHERE DELIVERYMETHOD_IDN = ?", deliveryMethodIdn);

				result = (count > 0);
			}
			return result;
		}

		public bool Delete(int deliveryMethodIdn)
		{
			using (CyviViaDatabase ldd = _provider.Database)
			{
				// True is returned only after the commit; any failure is rolled back, logged and
				// rethrown, so this method never returns false.
				try
				{
					ldd.BeginTransaction();
					ldd.ExecuteDelete("AgentBehavior", deliveryMethodIdn);
					ldd.CommitTransaction();
					return true;
				}
				catch (Exception e)
				{
					ldd.RollbackTransaction();
					RollingLog.Log("Exception: {0}\n", e.ToString());
					throw e;
				}
			}
		}

	}
}
