/*
 * Declares the dual COM interface for licensing. It covers building and sending activation files,
 * proxy settings for reaching the licensing service, and storing and validating authorization. It
 * also answers per-feature authorization checks, gives expiry, delinquency and usage-reporting
 * dates, and handles usage reporting. Results come back as ActivationError codes, strings, bools
 * or read-only properties, so native and managed callers share one view of license state.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	[ComVisible(true)]
	[Guid("B8713EEC-92C7-4a04-8EC6-663C13C70ABB")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ILicenseManager
	{
		//Make sure the username, password and registeredemailaddress are set before calling this!
		ActivationUtility.ActivationError CreateActivationFile(string username, string password, out string activation_xml);

		ActivationUtility.ActivationError SendActivationFile(string activation_file_path);

		//returns xml document
		string SetProxyInfo(string address, int port, bool use_proxy, bool requires_login, string user_id, string password, string domain);

		bool LicensingProxyAvailable(int tries);

		//the UpdateHistory key must be present to store authorization
		string StoreAuthorization(string base64emailContent);

		string ActivateNDALicense(string authorizationFile, string contactName, string password);

		bool IsLicenseAuthorized(String FeatureName);

		bool ClockIsBeforeLastReportedDate { get; }
		
		bool ClockIsBeforeFirstReportedDate { get; }

		/// <summary>
		/// ConnectionString is the only property with a setter; every other property in this
		/// interface is read-only.
		/// </summary>
		string ConnectionString { get; set;}

		string CurrentProductVersion { get; }

		string CurrentDatabaseDLLVersion { get; }

		int DaysTillDelinquent { get; }

		int DaysTillExpiration { get; }
		int DaysTillUsageReportingDate { get; }

		DateTime DelinquencyDate { get; }

		DateTime FirstReportedDate { get; }

		/// <summary>
		/// The byte[] return reaches COM callers as a SAFEARRAY of bytes, which is the default
		/// marshaling for arrays on a COM interface.
		/// </summary>
		byte[] GetAuthorizationDocumentAsByteArray(); 

		License GetLicense(string featureName, string version);

		bool IsAuthorized { get; }

		bool IsDelinquent { get; }

		bool IsDelinquencyDateUnlimited { get; }

		bool IsRolledBack { get; }

		bool IsTrial { get; }

		bool IsVirtualizationAuthorized();

		bool DALSALORIsAuthorized();

		bool MonitoringIsLicensed();

		int NonTrialDaysTillExpiration { get; }

		bool IsSLMAuthorized();
		
		/// <summary>
		/// Returns every Product in one array, so callers get the whole set at once rather than
		/// enumerating them.
		/// </summary>
		Product[] Products { get; }

		/// <summary>
		/// Usage documents pass as plain strings: ReportUsage returns a string, StoreUsage accepts
		/// a usage_response string, and both CheckUsage and StoreUsage report their outcome as a
		/// bool.
		/// </summary>
		bool CheckUsage();
	
		string ReportUsage(string usage_document);

		bool StoreUsage( string usage_response);

		string Restrictions { get; }

		bool TMCIsAuthorized();

		int TrialDaysTillExpiration { get; }

		DateTime UpdateDate { get; }

		string UpdateDateTimeString { get; }

		DateTime UsageReportingDate { get; }

		string Validate(string authorizationFileName);

		bool WebConsoleIsAuthorized(string connectionString);

		bool WinConsoleIsAuthorized();
	}

}
