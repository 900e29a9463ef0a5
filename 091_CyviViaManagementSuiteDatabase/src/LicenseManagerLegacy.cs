/*
 * Reads the stored authorization record and answers licensing questions from it. The record is the
 * first row of the AuthorizationFile table. Its bytes are written to a temp file, checked and
 * unpacked by the external Ldpgp tool, and the output is loaded as XML and cached until Dispose.
 * The date properties, Products and Restrictions read attributes from that XML, and IsDelinquent
 * combines the dates. GetLicense uses both to decide each feature, and the product-level checks
 * are built on GetLicense. Nearly every failure is logged and turned into a restrictive default
 * rather than thrown, and all log text passes through Encrypto.EncryptRSA first.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using System.IO;

using CyviVia.ManagementSuite.Diagnostics;
using Dranenex.AMP.Licensing;

namespace CyviVia.ManagementSuite.Database
{
	#region LicenseManagerLegacy
	internal class LicenseManagerLegacy : IDisposable, ILicenseManager
	{
		private ILicensingProxy _licensing_service;
		private string _secret_logging_info = string.Empty;
		private static readonly string SECRET_LOG_FILE = "licensing.log";

		/// <summary>
		/// When set, the authorization record is read from this database instead of the
		/// registry-configured one. It only matters when the XML is not yet cached.
		/// </summary>
		public string ConnectionString
		{
			get { return _connectionString; }
			set { this._connectionString = value; }
		}

		/// <summary>
		/// Created on first use and reused for the lifetime of the instance.
		/// </summary>
		private ILog Log
		{
			get
			{
				if (this._log == null)
				{
					this._log = LogForNet.GetLogger("Licensing.Database.LicenseManagerLegacy");
				}
				return this._log;
			}
		}

		/// <summary>
		/// These activation and proxy members return fixed values and touch no state of the
		/// instance.
		/// </summary>
		public ActivationUtility.ActivationError CreateActivationFile(string username, string password, out string activation_xml)
		{
			activation_xml = string.Empty;
			return ActivationUtility.ActivationError.Inconsistent;
		}

		public ActivationUtility.ActivationError SendActivationFile(string activation_file_path)
		{
			return ActivationUtility.ActivationError.Inconsistent;
		}

		public string StoreAuthorization(string base64emailContent)
		{
			return string.Empty;
		}

		public string ActivateNDALicense(string authorizationFile, string contactName, string password)
		{
			return string.Empty;
		}

		public string SetProxyInfo(string address, int port, bool useProxy, bool requiresLogin, string userID, string password, string domain)
		{
			return string.Empty;
		}

		/// <summary>
		/// Compares the argument with itself, so it returns true for any value of tries.
		/// </summary>
		public bool LicensingProxyAvailable(int tries)
		{
			return tries == tries;
		}
		
		public LicenseManagerLegacy(ILicensingProxy licensing_service)
		{
			this._licensing_service = licensing_service;
		}

		#region FileUtility.Validate
		public string Validate(string authorizationFileName)
		{
			return ValidateInternal(authorizationFileName);
		}

		private string ValidateInternal(string authorizationFileName)
		{
			try
			{
				// GetTempFileName creates an empty file and returns its path. Ldpgp writes the
				// validated content there, and the caller is responsible for deleting it.
				string ldpgpOutputFilename = Path.GetTempFileName();
				string argumentsString =
					String.Format("validate -f \"{0}\" -o \"{1}\" -c \"{2}\"",
						authorizationFileName, ldpgpOutputFilename,
						LicenseSettings.Keys.CyviViaPublicFileName);

				Log.Info(Encrypto.EncryptRSA(String.Format("Validate ldpgp arguments = {0}", argumentsString)));

				String outString = String.Empty;
				// A false return from Run means validation failed. outString carries the tool's
				// message, which is logged before throwing.
				if (!Ldpgp.Run(LicenseSettings.LdMainPath, argumentsString, ref outString))
				{
					Log.Error(Encrypto.EncryptRSA(
						String.Format("ValidateInternal() error from use of Ldpgp.exe, message given: {0}",
						outString)));
					throw new AuthValidationException("Unable to validate the authorization file");
				}

				return ldpgpOutputFilename;
			}
			catch (Exception e)
			{
				// Every failure, including the one thrown just above, is rewrapped as
				// AuthValidationException with the original as its inner exception, so callers
				// catch a single type.
				Log.Error(Encrypto.EncryptRSA(String.Format("Validate exception = {0}", e.ToString())));
				throw new AuthValidationException(e.Message, e);
			}
		}
		#endregion 

		public LicenseManagerLegacy()
		{
		}

		/// <summary>
		/// True when the AuthorizationFile table has at least one row; the contents are not
		/// validated here. The registry-configured database is opened on every read, and failure to
		/// open throws rather than returning false.
		/// </summary>
		public bool IsAuthorized
		{
			get
			{
				bool retVal = false;
				if (!CyviViaDatabase.OpenFromRegistry())
				{
					throw new ApplicationException("Unable to open the authorization database");
				}
				using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
				{
					using (DataTable datatable = db.ExecuteDataTable("select * from AuthorizationFile"))
					{
						if (datatable.Rows != null)
						{
							retVal = datatable.Rows.Count > 0;
						}
					}
				}
				return retVal;
			}
		}

		/// <summary>
		/// The match on "trial" is exact and case-sensitive, unlike the case-insensitive version
		/// match in GetLicenseInternal.
		/// </summary>
		public bool IsTrial
		{
			get
			{
				foreach (Product p in this.Products)
				{
					if (p.Version == "trial")
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsDelinquent
		{
			get
			{
				try
				{
					// Any one of four conditions makes this true: the delinquency date has passed,
					// the clock reads more than five days before the last update date or the first
					// reported date, or the settings report a rollback. A missing or unreadable
					// record gives DelinquencyDate = MinValue, so the first test is then true.
					bool retVal = DateTime.UtcNow > this.DelinquencyDate || this.ClockIsBeforeLastReportedDate || this.ClockIsBeforeFirstReportedDate || this.IsRolledBack;
					Log.Info(Encrypto.EncryptRSA(String.Format("IsDeliquent = {0}", retVal.ToString())));
					return retVal;
				}
				catch
				{
					// Any exception defaults to delinquent, which in turn makes GetLicense deny
					// every feature.
					Log.Error(Encrypto.EncryptRSA("IsDelinquent property exception, defaulting to true, e.g. is delinquent"));
					return true;
				}
			}
		}

		public bool IsRolledBack
		{
			get
			{
				return LicenseSettings.IsRolledBack;
			}
		}

		public bool ClockIsBeforeLastReportedDate
		{
			get
			{
				bool retVal;
				try
				{
					// Allows five days of clock slack: with an update date on day 20, this is true
					// only while now is before day 15. If UpdateDate fell back to MinValue,
					// subtracting five days underflows and throws, so the catch makes the result
					// true.
					bool retVal2 = (System.DateTime.Compare(System.DateTime.UtcNow, this.UpdateDate.Subtract(new System.TimeSpan(5, 0, 0, 0))) < 0);
					retVal = retVal2;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("ClockIsBeforeLastReportedDate property exception, defaulting to true, e.g. is before last reported date"));
					retVal = true;
				}
				return retVal;
			}
		}

		public bool ClockIsBeforeFirstReportedDate
		{
			get
			{
				bool retVal;
				try
				{
					// Same five-day rule as the last-reported check, applied to the first reported
					// date.
					bool retVal2 = (System.DateTime.Compare(System.DateTime.UtcNow, this.FirstReportedDate.Subtract(new System.TimeSpan(5, 0, 0, 0))) < 0);
					retVal = retVal2;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("ClockIsBeforeFirstReportedDate property exception, defaulting to true, e.g. is before last first date"));
					retVal = true;
				}
				return retVal;
			}
		}

		public bool IsDelinquencyDateUnlimited
		{
			get
			{
				// Only an exact match with DateTime.MaxValue counts as unlimited.
				bool retVal = 0 == this.DelinquencyDate.CompareTo(DateTime.MaxValue);
				return retVal;
			}
		}

		private string _connectionString = null;
		private ILog _log;

		public System.DateTime DelinquencyDate
		{
			get
			{
				try
				{
					// The record's dates are attributes on the root authorization element, parsed
					// with LicenseUtility.EnglishDateFormat. A null document, a missing attribute
					// or unparsable text all land in the catch.
					string retVal = this.AuthorizationDocument.SelectSingleNode("authorization").Attributes["delinquencyDateTime"].Value;
					DateTime retVal2 = DateTime.Parse(retVal, LicenseUtility.EnglishDateFormat);
					return retVal2;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("DelinquencyDate property exception, defaulting to DateTime object min value for delinquency date"));
					// MinValue makes IsDelinquent true, since the current time is always later
					// than it.
					return DateTime.MinValue;
				}
			}
		}

		/// <summary>
		/// The other date properties follow the same pattern and fall back to MinValue on any
		/// failure.
		/// </summary>
		public System.DateTime UsageReportingDate
		{
			get
			{
				try
				{
					DateTime retVal = DateTime.Parse(this.AuthorizationDocument.SelectSingleNode("authorization").Attributes["reportUsageDateTime"].Value, LicenseUtility.EnglishDateFormat);
					return retVal;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("UsageReportingDate property exception, defaulting to DateTime object min value for usage reporting date"));
					return DateTime.MinValue;
				}
			}
		}

		public System.DateTime UpdateDate
		{
			get
			{
				try
				{
					DateTime retVal = DateTime.Parse(this.AuthorizationDocument.SelectSingleNode("authorization").Attributes["updateDateTime"].Value, LicenseUtility.EnglishDateFormat);
					return retVal;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("UpdateDate property exception, defaulting to DateTime object min value for update date"));
					return DateTime.MinValue;
				}
			}
		}

		public System.DateTime FirstReportedDate
		{
			get
			{
				try
				{
					DateTime retVal = DateTime.Parse(this.AuthorizationDocument.SelectSingleNode("authorization").Attributes["firstReportedDateTime"].Value, LicenseUtility.EnglishDateFormat);
					return retVal;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("FirstReportedDate property exception, defaulting to DateTime object min value for first reported date"));
					return DateTime.MinValue;
				}
			}
		}

		public string UpdateDateTimeString
		{
			get
			{
				string retVal;
				try
				{
					DateTime x = this.UpdateDate;
					// ToString uses the current thread culture, so the text format depends on
					// machine settings.
					retVal = x.ToString();
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("UpdateDateTimeString property exception, defaulting to DateTime object min value for update date time as string"));
					DateTime dt = DateTime.MinValue;
					retVal = dt.ToString();
				}
				return retVal;
			}
		}

		public int DaysTillDelinquent
		{
			get
			{
				int retVal;
				try
				{
					// TimeSpan.Days truncates toward zero. A date 2 days 20 hours ahead gives 2,
					// and a date 1.5 days past gives -1.
					int retVal2 = this.DelinquencyDate.Subtract(DateTime.UtcNow).Days;
					retVal = retVal2;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("DaysTillDelinquent property exception, defaulting to 0 as number of days until delinquent"));
					retVal = 0;
				}
				return retVal;
			}
		}

		public int DaysTillUsageReportingDate
		{
			get
			{
				int retVal;
				try
				{
					int retVal2 = this.UsageReportingDate.Subtract(DateTime.UtcNow).Days;
					retVal = retVal2;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("DaysTillUsageReportingDate property exception, defaulting to 0 as number of days until usage report due"));
					retVal = 0;
				}
				return retVal;
			}
		}

		public int DaysTillExpiration
		{
			get
			{
				int retVal;
				try
				{
					// Finds the earliest expiration still in the future across all products, and
					// ignores products that have already expired. With no future expiration,
					// smallestDate stays MaxValue, so the result is the very large day count to
					// that date, the same value the catch uses.
					DateTime smallestDate = DateTime.MaxValue;
					foreach (Product p in this.Products)
					{
						// Compare returns -1 only for a strictly earlier date, so an equal date
						// doesn't replace the current minimum.
						if ((System.DateTime.Compare(p.UtcExpirationDate, smallestDate) == -1) && (System.DateTime.Compare(p.UtcExpirationDate, System.DateTime.UtcNow) > 0))
						{
							smallestDate = p.UtcExpirationDate;
						}
					}
					TimeSpan ts = smallestDate.Subtract(DateTime.UtcNow);
					int numberOfDays = ts.Days;
					retVal = numberOfDays;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("DaysTillExpiration property exception, defaulting to DateTime max date minus now as the number of days until expiration"));
					DateTime smallestDate = DateTime.MaxValue;
					retVal = smallestDate.Subtract(DateTime.UtcNow).Days;
				}
				return retVal;
			}
		}

		public int TrialDaysTillExpiration
		{
			get
			{
				int retVal;
				try
				{
					// Same search as DaysTillExpiration, limited to products whose version is
					// exactly "trial". NonTrialDaysTillExpiration below applies the complement.
					DateTime smallestDate = DateTime.MaxValue;
					foreach (Product p in this.Products)
					{
						if (p.Version == "trial")
						{
							if ((System.DateTime.Compare(p.UtcExpirationDate, smallestDate) == -1) && (System.DateTime.Compare(p.UtcExpirationDate, System.DateTime.UtcNow) > 0))
							{
								smallestDate = p.UtcExpirationDate;
							}
						}
					}
					TimeSpan ts = smallestDate.Subtract(DateTime.UtcNow);
					int numberOfDays = ts.Days;
					retVal = numberOfDays;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("TrialDaysTillExpiration property exception, defaulting to DateTime max date minus now as the number of days until expiration, for this trial edition"));
					DateTime smallestDate = DateTime.MaxValue;
					retVal = smallestDate.Subtract(DateTime.UtcNow).Days;
				}
				return retVal;
			}
		}

		public int NonTrialDaysTillExpiration
		{
			get
			{
				int retVal;
				try
				{
					DateTime smallestDate = DateTime.MaxValue;
					foreach (Product p in this.Products)
					{
						if (p.Version != "trial")
						{
							if ((System.DateTime.Compare(p.UtcExpirationDate, smallestDate) == -1) && (System.DateTime.Compare(p.UtcExpirationDate, System.DateTime.UtcNow) > 0))
							{
								smallestDate = p.UtcExpirationDate;
							}
						}
					}
					TimeSpan ts = smallestDate.Subtract(DateTime.UtcNow);
					int numberOfDays = ts.Days;
					retVal = numberOfDays;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("NonTrialDaysTillExpiration property exception, defaulting to DateTime max date minus now as the number of days until expiration"));
					DateTime smallestDate = DateTime.MaxValue;
					retVal = smallestDate.Subtract(DateTime.UtcNow).Days;
				}
				return retVal;
			}
		}

		public string Restrictions
		{
			get
			{
				try
				{
					// Returned as the raw attribute text; a missing attribute gives an empty
					// string.
					string retString = this.AuthorizationDocument.SelectSingleNode("authorization").Attributes["restrictions"].Value;
					return retString;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("Restrictions property exception, defaulting to no known restrictions as the restrictions list"));
					return string.Empty;
				}
			}
		}

		public Product[] Products
		{
			get
			{
				// Rebuilt from the cached XML on every access, so each caller gets fresh Product
				// objects. If loading the document throws, an empty array is returned.
				ArrayList ar = new ArrayList();

				XmlDocument xmlDoc;
				try
				{
					xmlDoc = this.AuthorizationDocument;
				}
				catch
				{
					Log.Error(Encrypto.EncryptRSA("Products property exception, will return the products gotten from the authorization document"));
					return(Product[])ar.ToArray(typeof(Product));
				}

				bool isDel = this.IsDelinquent;
				XmlNodeList productNodes = xmlDoc.SelectNodes("//authorization//products//product");
				foreach (XmlNode productNode in productNodes)
				{
					Product product = new Product();
					product.Name = productNode.Attributes["name"].Value;
					product.Version = productNode.Attributes["version"].Value;
					// Quantity is optional and becomes 0 when absent. Name, version and
					// expirationDate are read without a null check, so a missing one throws out of
					// this property.
					product.Quantity = productNode.Attributes["quantity"] == null ? 0 : Convert.ToInt32(productNode.Attributes["quantity"].Value);
					product.DisplayQuantity = product.Quantity.ToString();
					product.UtcExpirationDate = DateTime.Parse(productNode.Attributes["expirationDate"].Value, LicenseUtility.EnglishDateFormat);

					ArrayList featureArray = new ArrayList();
					// Only the first child element named features is read, and the break skips any
					// later one. A product without it gets an empty feature list.
					foreach (XmlNode childNode in productNode.ChildNodes)
					{
						if (childNode.Name == "features")
						{
							XmlNodeList featureNodes = childNode.ChildNodes;
							foreach( XmlNode featureNode in featureNodes )
							{
								Feature feature = new Feature();
								feature.Name = featureNode.Attributes["name"].Value;
								featureArray.Add(feature);
							}
							break;
						}
					}
					product.Features = featureArray;
					ar.Add(product);
				}
				return(Product[])ar.ToArray(typeof(Product));
			}
		}

		public License GetLicense(string featureName, string version)
		{
			return GetLicenseInternal(featureName, version);
		}

		private License GetLicenseInternal(string featureName, string version)
		{
			// A new License is not purchased, so returning it unchanged means not authorized.
			License retval = new License();
			if (this.IsDelinquent)
			{
				return retval;
			}

			foreach (Product p in this.Products)
			{
				// The first trial product met grants every feature and version, with the
				// delinquency date as its expiry. It wins over any matching product listed after
				// it.
				if (p.Version == "trial")
				{
					retval.IsPurchased = true;
					retval.UtcExpirationDate = this.DelinquencyDate;
					Log.Info(Encrypto.EncryptRSA("GetLicense trial version"));
					return retval;
				}
				// Version and feature name are both matched case-insensitively.
				if (String.Compare(version, p.Version, true) == 0)
				{
					foreach (Feature f in p.Features)
					{
						if (String.Compare(featureName, f.Name, true) == 0)
						{
							retval.IsPurchased = true;
							retval.UtcExpirationDate = p.UtcExpirationDate;
							retval.Restrictions = this.Restrictions;
							// An expired match leaves IsPurchased and that expiry set but keeps
							// searching later products. If nothing later matches, this expired
							// license is returned and reports not authorized.
							if(retval.IsAuthorized)
							{
								Log.Info(Encrypto.EncryptRSA(String.Format("GetLicense license matched for = {0}, version {1}, product {2}",
									featureName, version, p.Name)));
								return retval;
							}
							else
							{
								Log.Warn(Encrypto.EncryptRSA(String.Format("GetLicense license not matched for = {0}, version {1}, product {2}",
									featureName, version, p.Name)));
							}
						}
					}
				}
			}

			Log.Info(Encrypto.EncryptRSA(String.Format("GetLicense returned no matching license for featureName = {0}, version {1}",
				featureName, version)));
			return retval;
		}

		public bool MonitoringIsLicensed()
		{
			return MonitoringIsLicensedInternal();
		}

		private bool MonitoringIsLicensedInternal()
		{
			// Uses the version from LicenseSettings, whereas IsLicenseAuthorized uses the database
			// DLL version.
			License license = this.GetLicense("Monitoring", LicenseSettings.GetVersionString());
			return license.IsAuthorized;
		}

		public bool DALSALORIsAuthorized()
		{
			return DALSALORIsAuthorizedInternal();
		}

		private bool DALSALORIsAuthorizedInternal()
		{
			string version = LicenseSettings.GetVersionString();
			// The three feature names are tried in order, and the first authorized one ends the
			// check. Each call re-reads Products.
			if (this.GetLicense("DALSALOR Workstation", version).IsAuthorized
				|| this.GetLicense("DALSALOR Server", version).IsAuthorized
				|| this.GetLicense("DALSALOR", version).IsAuthorized)
			{
				return true;
			}
			Log.Info(Encrypto.EncryptRSA("WinConsoleIsAuthorized Not authorized"));
			return false;
		}

		public bool IsVirtualizationAuthorized()
		{
			return this.IsLicenseAuthorized(this.ApplicationVirtualizationFeatureName);
		}

		public bool IsSLMAuthorized()
		{
			return this.IsLicenseAuthorized("SLM");
		}

		private string ApplicationVirtualizationFeatureName
		{
			get
			{
				return "AppVirtualization";
			}
		}


		public bool TMCIsAuthorized()
		{
			return TMCIsAuthorizedInternal();
		}

		private bool TMCIsAuthorizedInternal()
		{
			// 'TMC' is no longer a product, and as such TMC licensing
			//  will be based on DALSALOR standing. See SB 43619.

			bool retval = false;
			string version = LicenseSettings.GetVersionString();

			if (this.DALSALORIsAuthorized())
			{
				Log.Info(Encrypto.EncryptRSA(
					"TMCIsAuthorizedInternal(): TMC is authorized as a feature"));
				retval = true;
			}

			return retval;
		}

		public bool WebConsoleIsAuthorized(string connectionString)
		{
			return WebConsoleIsAuthorizedInternal(connectionString);
		}

		private bool WebConsoleIsAuthorizedInternal(string connectionString)
		{
			// The connection string steers only the first load of the authorization XML; an
			// already cached document is reused whatever this holds. It is cleared afterwards so
			// later calls go back to the registry-configured database.
			this.ConnectionString = connectionString;

			// 'Web Console' is no longer a product, and as such Web Console licensing
			//  will be based on DALSALOR standing. See SB 43619.

			bool retval = false;
			string version = LicenseSettings.GetVersionString();

			if (this.DALSALORIsAuthorized())
			{
				Log.Info(Encrypto.EncryptRSA(
					"WebConsoleIsAuthorizedInternal(): WebConsole is authorized as a feature"));
				retval = true;
			}

			this.ConnectionString = null;

			return retval;
		}

		public bool WinConsoleIsAuthorized()
		{
			return WinConsoleIsAuthorizedInternal();
		}

		private bool WinConsoleIsAuthorizedInternal()
		{
			// 'Win Console' is no longer a product, and as such Win Console licensing
			//  will be based on DALSALOR standing. See SB 43619.

			bool retval = false;

			try
			{
				string version = LicenseSettings.GetVersionString();
				if (this.DALSALORIsAuthorized())
				{
					Log.Info(Encrypto.EncryptRSA(
						"WinConsoleIsAuthorizedInternal(): WinConsole is authorized as a feature"));
					retval = true;
				}

				return retval;
			}
			finally
			{
			}
		}

		private DataTable GetAuthorizationDocument()
		{
			DataTable retVal = null;
			// Ordering by AuthorizationFile_Idn makes row 0 the record with the lowest id.
			string select = "select * from AuthorizationFile order by AuthorizationFile_Idn";
			try
			{
				// With a ConnectionString, a separate connection to that database is opened and
				// disposed. Otherwise the shared registry-configured database is opened if needed.
				// Errors are logged and give null.
				if (this.ConnectionString != null)
				{
					using (CyviViaDatabase db = CyviViaDatabase.NewOpen(this.ConnectionString))
					{
						retVal = db.ExecuteDataTable(select);
					}
				}
				else
				{
					if (!CyviViaDatabase.IsOpen)
					{
						if (!CyviViaDatabase.OpenFromRegistry())
						{
							throw new ApplicationException("Unable to open the authorization database");
						}
					}
					using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
					{
						retVal = db.ExecuteDataTable(select);
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(Encrypto.EncryptRSA(String.Format("GetAuthorizationDocument() failed, exception occured: {0}", ex.Message)));
			}
			return retVal;
		}

		public byte[] GetAuthorizationDocumentAsByteArray()
		{
			byte[] retVal = null;
			using (DataTable dt = this.GetAuthorizationDocument())
			{
				if (dt.Rows == null || dt.Rows.Count == 0)
				{
					return null;
				}
				// Contents holds the raw stored record, and only the first row is used.
				retVal = (byte[])dt.Rows[0]["Contents"];
			}
			return retVal;
		}

		XmlDocument AuthorizationDocument
		{
			get
			{
				// Loaded once and cached in authorizationDocument. When there is no stored record
				// it returns null without caching, so the next access queries the database again.
				if (this.authorizationDocument == null)
				{
					string tempFileForAuthZipped = string.Empty;
					string tempFileForAuthUnzipped = string.Empty;
					try
					{
						byte[] file_content = GetAuthorizationDocumentAsByteArray();
						if (file_content == null)
						{
							return null;
						}

						tempFileForAuthZipped = LicenseUtility.Write(file_content);
						// Validate may throw AuthValidationException, which reaches the caller
						// after the temp files are removed.
						tempFileForAuthUnzipped = this.Validate(tempFileForAuthZipped);

						this.authorizationDocument = new XmlDocument();
						this.authorizationDocument.Load(tempFileForAuthUnzipped);
					}
					finally
					{
						// Both temp files are removed whatever happened. Delete errors are
						// ignored, including those for a path that was never assigned.
						try
						{
							File.Delete(tempFileForAuthZipped);
						}
						catch
						{
						}

						try
						{
							File.Delete(tempFileForAuthUnzipped);
						}
						catch
						{
						}
					}
				}
				return this.authorizationDocument;
			}
		}

		XmlDocument authorizationDocument = null;

		public string CurrentProductVersion
		{
			get
			{
				// The product version is taken to be the database DLL version reported by
				// LicenseUtility.
				return this.CurrentDatabaseDLLVersion;
			}
		}

		public string CurrentDatabaseDLLVersion
		{
			get
			{
				return LicenseUtility.CurrentDatabaseDLLVersionStatic;
			}
		}

		public bool IsLicenseAuthorized(string FeatureName)
		{
			return GetLicense(FeatureName, this.CurrentProductVersion).IsAuthorized;
		}

		#region IDisposable Members
		/// <summary>
		/// Clears the cached XML, so the next read loads and validates the record again.
		/// </summary>
		public void Dispose()
		{
			if (this.authorizationDocument != null)
			{
				this.authorizationDocument.RemoveAll();
				this.authorizationDocument = null;
			}
		}
		#endregion

		public bool CheckUsage()
		{
			return true;
		}

		public string ReportUsage(string usage_document)
		{
			return string.Empty;
		}

		public bool StoreUsage(string usage_blob)
		{
			return true;
		}
	}

	/// <summary>
	/// By default a License is not purchased and never expires, so it is authorized only once
	/// IsPurchased is set and while its expiry is in the future.
	/// </summary>
	public class License
	{
		public bool IsPurchased = false;
		public string Restrictions = string.Empty;
		public System.DateTime UtcExpirationDate = System.DateTime.MaxValue;

		public License() { }

		public bool IsExpired
		{
			get
			{
				// The comparison is against UTC now, so UtcExpirationDate must hold a UTC time.
				return this.UtcExpirationDate.CompareTo(System.DateTime.UtcNow) < 0;
			}
		}

		public bool IsAuthorized
		{
			get
			{
				return this.IsPurchased && !this.IsExpired;
			}
		}
	}

	#endregion LicenseManagerLegacy
}
