/*
 * Gives COM and .NET callers one licensing object whose members forward to an ILicenseManager
 * built by LicenseFactory, along with helpers used while the database is installed or upgraded.
 * Ldpgp checks detached signatures on a helper executable and a certificate against an embedded
 * RSA public key. Only if both checks pass does it run the executable hidden, waiting up to five
 * seconds. InstallLogStreamWriter writes a pipe-delimited log: the constructor writes a Start
 * line, phase, item and count lines follow, and Close adds an End line.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Net.Sockets;
using System.Runtime.Remoting.Contexts;
using System.Security;
using Microsoft.Win32;
using CyviVia.Licensing;
using CyviVia;
using CyviVia.ManagementSuite.Diagnostics;




namespace CyviVia.ManagementSuite.Database
{
    /// <summary>
    /// COM clients find and create this class through the fixed Guid and ProgId, so changing either
    /// breaks existing registrations; ClassInterfaceType.None exposes only the implemented
    /// interfaces to COM, not a generated class interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("4DEE9AFB-D3A6-4294-A346-689BEFD5103E")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("CyviVia.ManagementSuite.Database.LicenseManager")]
    public class LicenseManager : IDisposable, ILicenseManager
    {
        /// <summary>
        /// Set once by a constructor and never replaced. Every instance member except IsRolledBack
        /// and the version properties forwards to it, so their behavior rests on what
        /// LicenseFactory returns.
        /// </summary>
        private ILicenseManager _license_itf;


        #region Initialization
        /// <summary>
        /// Use Amp Licensing Proxy by default
        /// </summary>
        public LicenseManager()
        {
            _license_itf = LicenseFactory.GetLicenseManagerInstance();
        }

        /// <summary>
        /// Use Amp Licensing proxy that points to specified Licensing server
        /// </summary>        
        public LicenseManager(string licensing_server)
        {
            // The server name reaches the factory unchanged; nothing here checks it.
            _license_itf = LicenseFactory.GetLicenseManagerInstance(licensing_server);
        }   

        /// <summary>
        /// activation_xml is filled by the underlying manager, and its error code is returned
        /// without any handling here.
        /// </summary>
        public ActivationUtility.ActivationError CreateActivationFile(string username, string password, out string activation_xml)
        {
            return _license_itf.CreateActivationFile(username, password, out activation_xml);
        }

        public ActivationUtility.ActivationError SendActivationFile(string activation_xml_file_path)
        {
            return _license_itf.SendActivationFile(activation_xml_file_path);
        }

        public string StoreAuthorization(string base64emailContent)
        {
            return _license_itf.StoreAuthorization(base64emailContent);
        }

        public string ActivateNDALicense(string authorizationFile, string contactName, string password)
        {
            return _license_itf.ActivateNDALicense(authorizationFile, contactName, password);
        }

        /// <summary>
        /// All proxy settings, the password included, are forwarded as given, and the returned
        /// string is passed back unchanged.
        /// </summary>
        public string SetProxyInfo(string address, int port, bool useProxy, bool requiresLogin, string userID, string password, string domain)
        {
            return _license_itf.SetProxyInfo(address, 
                                             port, 
                                             useProxy, 
                                             requiresLogin, 
                                             userID, 
                                             password, 
                                             domain);
        }

        /// <summary>
        /// The retry count is whatever the caller passes; nothing here reads
        /// LicenseSettings.AvailabilityRetries.
        /// </summary>
        public bool LicensingProxyAvailable(int tries)
        {
            return _license_itf.LicensingProxyAvailable(tries);
        }

        #endregion

        #region Operations

        /// <summary>
        /// The static members go to LicenseUtility rather than to a factory-built manager, so they
        /// need no instance.
        /// </summary>
        public static string CurrentDatabaseDLLVersionStatic { get { return LicenseUtility.CurrentDatabaseDLLVersionStatic; } }
        public static IFormatProvider EnglishDateFormat { get { return LicenseUtility.EnglishDateFormat; } }

        /// <summary>
        /// Takes the authorization document as raw bytes and returns LicenseUtility's string result
        /// unchanged.
        /// </summary>
        public static string Write(byte[] authorizationFile)
        {
            return
                LicenseUtility.Write(authorizationFile);

        }
        #endregion

        #region Properties
        public string ConnectionString
        {
            get { return _license_itf.ConnectionString; }
            // The setter changes the connection string on the underlying manager, so later
            // forwarded calls use it.
            set { _license_itf.ConnectionString = value; }
        }
        public string Validate(string authorizationFileName)
        {
            return
                _license_itf.Validate(authorizationFileName);
        }
        public bool IsAuthorized
        {
            get
            {
                return
                    _license_itf.IsAuthorized;
            }
        }
        public bool IsTrial
        {
            get
            {
                return
                    _license_itf.IsTrial;
            }
        }
        public bool IsDelinquent
        {
            get
            {
                return
                    _license_itf.IsDelinquent;
            }
        }
        /// <summary>
        /// Unlike the other status flags, this one is read from the registry through
        /// LicenseSettings on each access, not from the licensing service.
        /// </summary>
        public bool IsRolledBack
        {
            get
            {
                return LicenseSettings.IsRolledBack;
            }
        }

        /// <summary>
        /// This clock check and the date and day-count members below are computed by the underlying
        /// manager; this class does no date arithmetic.
        /// </summary>
        public bool ClockIsBeforeLastReportedDate
        {
            get { return _license_itf.ClockIsBeforeLastReportedDate; }
        }

        public bool ClockIsBeforeFirstReportedDate
        {
            get { return _license_itf.ClockIsBeforeFirstReportedDate; }
        }

        public bool IsDelinquencyDateUnlimited
        {
            get
            {
                return _license_itf.IsDelinquencyDateUnlimited;
            }
        }
        public DateTime DelinquencyDate
        {
            get 
            {
                return _license_itf.DelinquencyDate;
            }
        }
        public DateTime UsageReportingDate
        {
            get
            {
                return _license_itf.UsageReportingDate;
            }
        }
        public DateTime UpdateDate
        {
            get
            {
                return _license_itf.UpdateDate;
            }
        }

        public DateTime FirstReportedDate
        {
            get
            {
                return _license_itf.FirstReportedDate;
            }
        }

        public string UpdateDateTimeString
        {
            get
            {
                return _license_itf.UpdateDateTimeString;
            }
        }

        public int DaysTillDelinquent 
        { 
            get 
            { 
                return _license_itf.DaysTillDelinquent; 
            }
        }
        public int DaysTillUsageReportingDate
        {
            get
            {
                return _license_itf.DaysTillUsageReportingDate;
            }
        }
        public int DaysTillExpiration
        {
            get
            {
                return _license_itf.DaysTillExpiration;
            }
        }
        public int TrialDaysTillExpiration
        {
            get
            {
                return _license_itf.TrialDaysTillExpiration;
            }
        }
        public int NonTrialDaysTillExpiration
        {
            get
            {
                return _license_itf.NonTrialDaysTillExpiration;
            }
        }

        public string Restrictions
        {
            get
            {
                return _license_itf.Restrictions;
            }
        }

        public Product[] Products
        {
            get
            {
                return _license_itf.Products;
            }
        }

        public License GetLicense(string featureName, string version)
        {
            return 
                _license_itf.GetLicense(featureName, version);
        }

        public bool MonitoringIsLicensed()
        {
            return
                _license_itf.MonitoringIsLicensed();
        }

        public bool DALSALORIsAuthorized()
        {
            return
                _license_itf.DALSALORIsAuthorized();
        }

        public bool IsVirtualizationAuthorized()
        {
            return
                _license_itf.IsVirtualizationAuthorized();
        }

        public bool IsSLMAuthorized()
        {
            return
                _license_itf.IsSLMAuthorized();
        }

        public bool TMCIsAuthorized()
        {
            return
                _license_itf.TMCIsAuthorized();
        }

        public bool WebConsoleIsAuthorized(string connectionString)
        {
            return
                _license_itf.WebConsoleIsAuthorized(connectionString);
        }

        public bool WinConsoleIsAuthorized()
        {
            return
                _license_itf.WinConsoleIsAuthorized();
        }

        public byte[] GetAuthorizationDocumentAsByteArray()
        {
            return _license_itf.GetAuthorizationDocumentAsByteArray();
        }

        /// <summary>
        /// Both version properties end at the same LicenseUtility value: CurrentProductVersion
        /// reads CurrentDatabaseDLLVersion, which reads CurrentDatabaseDLLVersionStatic.
        /// </summary>
        public string CurrentDatabaseDLLVersion
        {
            get
            {
                return CurrentDatabaseDLLVersionStatic;
            }
        }

        public string CurrentProductVersion
        {
            get
            {
                return CurrentDatabaseDLLVersion;
            }
        }


        /// <summary>
        /// The feature name is forwarded unchanged, so spelling and case are judged by the
        /// underlying manager.
        /// </summary>
        public bool IsLicenseAuthorized(string FeatureName) 
        {
            return
                _license_itf.IsLicenseAuthorized(FeatureName);
        }

        public string ReportUsage(string usage_report)
        {
            return 
                _license_itf.ReportUsage(usage_report);
        }

        public bool CheckUsage()
        {
            return
                _license_itf.CheckUsage();
        }

        public bool StoreUsage(string usage_blob)
        {
            return
                _license_itf.StoreUsage(usage_blob);
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Nothing is released here and _license_itf is not disposed, so the wrapper still works
        /// after this call.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }

    /// <summary>
    /// Runs the helper executable from a given folder only after both it and the certificate beside
    /// it pass a signature check against the embedded public key.
    /// </summary>
    public class Ldpgp
    {
        /// <summary>
        /// An RSA public key in XML form, used for both signature checks and by Encrypto for the
        /// licensing log; the signature files in the target folder must match it.
        /// </summary>
        internal static string CyviviaPublicKey = @"<RSAKeyValue><Modulus>xVcGDFF2xOpQuamMnjMKXgyfJlW0sO5zfW96tQfLaW/S91LGlXHuSf/OorQA4kCflyKkFhJ1OUktwI71rxl9py/ZXTfKQolenP+uvYukYDDwJ7oaKFQc25+TXfkppxZ6TtLaqzBSqnf5xWKeRY4DDXAf90d7MtLkfxIvqZu1kMQIKASiPlmOoPoWRCSa+8FmuPWM8uPWqx3Hy3sIxM5KfiHChtnzdrcR3eeP1pANrAzqUIeekx+qbl6QT1fv00TXrKqN88KP44wJdjNndmbbmjtIEMciUsf2qWyA35o2+mCPlVSE12Z/d1FeyEUbI6ydSUCn9YrGPTkjAoRv9rNIfQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Throws away the diagnostic text; the overload with debug returns the check and exit
        /// details.
        /// </summary>
        public static bool Run(string path, string arguments)
        {
            string tmp_string = string.Empty;
            return RunInternal(path, arguments, ref tmp_string);
        }

        public static bool Run(string path, string arguments, ref string debug)
        {
            return RunInternal(path, arguments, ref debug);
        }

        /// <summary>
        /// path names the folder, not the executable, and that folder must hold the executable, the
        /// certificate and a signature file for each. debug goes by reference into each check and
        /// then gets exit details appended, so text already in it is kept.
        /// </summary>
        private static bool RunInternal(string path, string arguments, ref string debug)
        {
            // The executable is checked before the certificate; if either check fails, false is
            // returned and no process is started.
            if (!ExternalSignature.VerifyExternalSignature(System.IO.Path.Combine(path, "ldpgp.exe"),
                                                           System.IO.Path.Combine(path, "ldpgp.sig"),
                                                           CyviviaPublicKey,
                                                           ref debug))
            {
                return false;
            }

            if (!ExternalSignature.VerifyExternalSignature(System.IO.Path.Combine(path, "CyviVia2004.crt"),
                                               System.IO.Path.Combine(path, "CyviVia2004.sig"),
                                               CyviviaPublicKey,
                                               ref debug))
            {
                return false;
            }


            bool ok = false;
            ProcessStartInfo psi = new
                ProcessStartInfo(System.IO.Path.Combine(path, "ldpgp.exe"), arguments);
            psi.CreateNoWindow = true;

            psi.WindowStyle = ProcessWindowStyle.Hidden;
            using (Process p = System.Diagnostics.Process.Start(psi))
            {
                // The wait is capped at 5000 ms; success needs an exit within that time and exit
                // code 0, so a tool that hangs or returns 1 gives false.
                bool exited = p.WaitForExit(5000);
                debug = debug + string.Format("\r\n Ldpgp.Run exited = {0}", exited.ToString()) +
                                     string.Format("\r\n Ldpgp.Run ExitCode = {0}", p.ExitCode.ToString());
                ok = (exited && p.ExitCode == 0);
            }
            return ok;
        }                        
    }


	/// <summary>
	/// Each line reads type|timestamp|text, where type is the LineType number: Start 0, End 1,
	/// Phase 2, Item 3, ItemCount 4. A CreatingViews phase line therefore reads 2|&lt;current
	/// time&gt;|CreatingViews. LineType goes out as a number and PhaseType as its name, so
	/// reordering LineType or renaming PhaseType members changes what log readers see.
	/// </summary>
	public class InstallLogStreamWriter : StreamWriter, IDisposable
	{
		public enum PhaseType
		{
			CreatingTables,
			CreatingProcedures,
			CreatingViews,
			CreatingMetaData,
			CreatingValues,
			CreatingTranslations,
            DroppingSequences,
			DroppingProcedures,
			DroppingForeignKeyConstraints,
			DroppingTables,
			DroppingViews,
			ReadingSoftwareConfigurationXML,
			ImportingScopes,
			ImportingFiles,
			ImportingProducts,
			ImportingProductGroups,
			UpdatingCannedReports,
			ImportingAlias,
			UpgradingScopes ,
			UpgradingCyvivia,
			UpgradingSLM ,
			ExportingSLM,
			DeleteSLM,
			ImportSLM,
			Constraints,
			UpgradingAlerts,
			NotNULLConstraints,
			CheckingCount,
			CheckingDefaultValue,
			UpdatingNULLs,
			TableOwner,
			UpgradingReports,
			UpgradeComplete,
			Schema70,
			Schema81,
			Schema85,
			Translation,
			UpgradingTo85,
			UpgradingTasksTo85,
			UpgradingAPMTo85 ,
			UpgradingTo86 ,
			UpgradingSWD ,
			UpgradingPatch ,
			DBVersionCheck,
			XMLVersionCheck,
			UpgradingOOBCredentials,
			UpgradingTo861 ,
			UpgradingTo87 ,
			UpgradingTo875 ,
			UpgradingTo876 ,
			ImportProductHashes,
			UpgradingTo90,
			UpgradingTo877,
			UpgradingTo880
		}
		private enum LineType
		{
			Start,
			End,
			Phase,
			Item,
			ItemCount
		}

		/// <summary>
		/// Time of the previous line, first set at construction; WriteLine measures the gap since
		/// it to decide whether to flush.
		/// </summary>
		private DateTime m_lastWrite = DateTime.Now;

		private bool m_closed = false;


		/// <summary>
		/// FileMode.Create truncates any existing log, and FileShare.Read lets another process read
		/// the file while it is written; the base writer opens the file before the Start line is
		/// written.
		/// </summary>
		public InstallLogStreamWriter(string path) : base(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
		{
			WriteLine( LineType.Start, LineType.Start.ToString() );
		}


		/// <summary>
		/// The finalizer is not as good as calling Close.  We need to keep it here
		/// so that, if Close is not called, we call the base class'es finalizer 
		/// to ensure that the file is closed.
		/// </summary>
		~InstallLogStreamWriter()
		{
			base.Dispose(false);
		}


		/// <summary>
		/// The End line is written before the stream closes, so a log without it was not ended
		/// through Close or Dispose.
		/// </summary>
		public override void	Close()
		{
			if (m_closed)
			{
				return;
			}
			m_closed = true;
			WriteLine(LineType.End, LineType.End.ToString() );
			base.Close();
		}


		public void	WritePhase(PhaseType kind)
		{
			WriteLine(LineType.Phase, kind.ToString() );
		}


		public void	WriteItem(string text)
		{
			WriteLine(LineType.Item, text);
		}


		public void	WriteItemCount(int count)
		{
			// Logged as an ItemCount line whose text is the number itself.
			WriteLine(LineType.ItemCount, count.ToString() );
		}


		private void WriteLine(LineType kind, string text)
		{
			// The timestamp comes from DateTime.Now.ToString(), so its format follows the current
			// culture.
			base.WriteLine("{0}|{1}|{2}", Convert.ToInt32(kind), DateTime.Now.ToString(), text);
			//flush so that the number of sequences being created can be tracked
			//and is not lost between processes.
			if( (DateTime.Now.Ticks - m_lastWrite.Ticks) > 1000L )
			{
				// A tick is 100 ns, so the 1000-tick threshold is 0.1 ms. A line written more than
				// 0.1 ms after the previous one triggers a flush, while lines in a tight burst
				// stay buffered until a slower write or Close.
				base.Flush();
			}
			// Updated after every line, flushed or not, so the gap is measured from the most
			// recent write.
			m_lastWrite = DateTime.Now;
		}

		public void Dispose()
		{
			// Goes through Close so the End line is written before the stream is released.
			Close();
			base.Dispose (true);
		}
	}






}
