/*
 * Assembles the argument string for the client install agent from one software distribution task
 * and its package, and also provides a static helper that wraps such a string into a pull-style
 * launch of sdclient.exe. BuildCmdLine calls one helper per option group in a fixed order and
 * joins their results. Each helper returns either an empty string or switches ending in a space,
 * and reads the task's DeliveryMethod, the package chosen by SWDPackage and the agent version
 * given at construction. When a helper meets an option the version cannot handle, it drops it
 * silently if the delivery method allows ClientDowngrade and otherwise throws, which aborts the
 * whole build. Two helpers also write manifest files under FileListDir and register them in the
 * handler's file list, so a build has side effects even when a later helper throws.
 */
using System;
using System.Text;
using System.IO;

using CyviVia.Policy.Shared.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;      
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;      
using CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations;
using CyviVia.ManagementSuite.Data;
using RO=CyviVia.Policy.Shared.Business.RemoteOperation;



namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler {
	public class WindowsCmdLine : ICmdLine
	{
		/// <summary>
		/// Prefix for dependency manifest names built in DependencyOption, as in
		/// taskmanifest.12.&lt;core&gt;7.cab.
		/// </summary>
		public const string ManifestName = "taskmanifest";
		private SoftwareDistributionTaskHandler _handler;
        private SWDVersions _version;
        /// <summary>
        /// May be null; SWDPackage then falls back to the handler's own package, so every helper
        /// reads one effective package.
        /// </summary>
        protected Package _package;
        protected Package SWDPackage
        {
            get
            {
                // If our version of the package is null then the default task handler package is the one
                if (_package == null)
                    return _handler.Package;

                return _package;
            }
        }
        protected SoftwareDistributionTaskHandler Handler{get{return _handler;}}
        protected SWDVersions Version{get{return _version;}}
        /// <summary>
        /// Defaults to true; the two- and three-argument constructors keep it true, so only the
        /// four-argument constructor can stop DependencyOption from being appended.
        /// </summary>
        private bool _addDependencies = true;
        protected bool AddDependencies{get{return _addDependencies;}}
        protected DeliveryMethod DeliveryMethod{get{return Handler.Task.DeliveryMethod;}}
        

		public WindowsCmdLine(SoftwareDistributionTaskHandler handler, SWDVersions version, Package package, bool bAddDependencies ) {
			_handler = handler;
            _version = version;
            _package = package;
            _addDependencies = bAddDependencies;
		}

        public WindowsCmdLine(SoftwareDistributionTaskHandler handler, SWDVersions version, Package package)
            : this(handler, version, package, true)
        {
        }

        public WindowsCmdLine(SoftwareDistributionTaskHandler handler, SWDVersions version) : this(handler, version, null, true)
        {
        }

        /// <summary>
        /// Prefixes the quoted sdclient.exe path under %DALSALOR_CLIENT_DIR%, then appends /token for
        /// provisioning or /E otherwise, and from Version_9_0 adds detached mode with the primary
        /// package id. Example: "/p=x", a 9.0 or later version, id 42 and not provisioning give the
        /// quoted sdclient.exe path followed by /p=x /E /detachedmode /primaryPkgId=42.
        /// </summary>
        public static string UpdateCmdLineForPull(string cmdLine, SWDVersions version, int packageId, bool isProv)
        {
            cmdLine = "\"%DALSALOR_CLIENT_DIR%\\sdclient.exe\" " + cmdLine;
            if (isProv)
            {
                cmdLine += " /token ";
            }
            else
            {
                cmdLine += " /E ";
            }
            if (version >= SWDVersions.Version_9_0)
            {
                cmdLine += "/detachedmode /primaryPkgId=" + packageId;
            }
            return cmdLine;
        }

        /// <summary>
        /// Defaults isProv to false, so the line always gets /E.
        /// </summary>
        public static string UpdateCmdLineForPull(string cmdLine, SWDVersions version, int packageId)
        {
            return UpdateCmdLineForPull(cmdLine, version, packageId, false);
        }

        [MTAThread]
        public string BuildCmdLine() {

            // Runs first so an unsupported multi-package run fails before PackageHashOption writes
            // any manifest file.
            CheckMultiplePackageSupport();

            // Operands run left to right, so a helper that throws stops every helper after it,
            // while a manifest already written by PackageHashOption stays on disk and in
            // Handler.Files.
            string cmdline =
                PackagePathOption() +
                WindowsScriptHostOptions() +
                BatchFileOptions() +
                PackageHashOption() +
                PackageTypeFlag() +
                RebootOption() +
                DelayOptions() +
                OfflineInstallOption() +
                RunAtNextLoginOption() +
                UIOptions() +
                PeerOptions();
                
                
            // Only Version_10_0 exactly gets the combined /wan and /lan switches; every other
            // version value gets the /bw, /polite and per-packet sleep switches instead.
            if(SWDVersions.Version_10_0 == Version)
            {
                cmdline += BandwidthSetting();
            }
            else
            {
                cmdline +=
                    BandwidthOption() +
                    PoliteOptions() +
                    PerPacketSleeps();
            }
                
             cmdline += InstallUninstallOptions() +
                CommandLineOptions() +
                TaskIdOption() +
                PreReqCommandOption() +
                CoreNameOption() +
                SadPercentageOption() +
                RunFromSource() +
                RunAs() +
                DeferralOptions() +
                ShortcutOptions() +
                VirtualizedApplciationOptions() +
                CheckUninstallPackage() +
                DisableClientQueueOptions();

            if (AddDependencies)
            {
                cmdline += DependencyOption();
            }

            return cmdline;
        }

        [MTAThread]
        public string BuildFileDownloadCommand() {

            // Always returns an empty string.
            return "";
        }
        // make sure that our version supports running multiple packages at once, as we
        // don't detect that at a higher level
        protected void CheckMultiplePackageSupport()
        {
            // Passes when the handler is on its last package or the agent is Version_8_7_SA or
            // later; any older agent asked to run a package that is not the last one gets
            // ClientDoesntSupportMultiplePackages.
            if (Handler.LastPackage)
                return;
            if (SWDVersions.Version_8_7_SA <= Version)
                return;
            throw new ClientDoesntSupportMultiplePackages();
        }

        protected string SadPercentageOption()
        {
            // if they didn't specify an override then we're done, don't worry about the version
            if (!Handler.Task.DeliveryMethod.SADEnabled) {
                return "";
            }
            // Without TMC licensing the SAD request is dropped silently, whatever ClientDowngrade
            // says.
            if (!Handler.IsTMCLicensed())
            {
                return "";
            }

            // Example: with SAD enabled, licensing present and SADPercentage 50 on a 9.0 or later
            // agent, this returns "/sad=50 ".
            if (SWDVersions.Version_9_0 <= Version)
            {
                return "/sad=" + Handler.Task.DeliveryMethod.SADPercentage + " ";
            }
            else 
            {
                if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                    return "";
                Handler.VerboseLogMessage("client version " + Version + " not supported for SAD options");
                throw new ClientDowngradeNotSupported();
            }
        }

        protected string FileListSubDir
        {
            get
            {
                // used both in FileListDir and telling the consumer just below 
                // the ldlogon head where we put the manifest
                // need to use the same path separator as Files, we can't do a join here
                return "/ldlogon/FileLists/";
            }
        }

        protected virtual string FileListDir
        {
            get
            {
                // Creates the directory on every read if it is missing, so callers can write into
                // the returned path directly.
                string fileListDir = AssemblyPath.Get() + FileListSubDir;

                //Create the directory if it doesn't exist
                if(!System.IO.Directory.Exists(fileListDir))
                    System.IO.Directory.CreateDirectory(fileListDir);

                return fileListDir;
            }
        }

        protected string PackageHashOption(){

            //
            // ensure we have a task id, this may get hit by accident
            if (Handler.Task.Id <= 0)
            {
                Handler.VerboseLogMessage("no task id associated with the package");
                throw new InvalidForNewPackageException();
            }
            //
            // ensure that we have a database id as well, otherwise it hasn't been committed
            //
            if (SWDPackage.Id <= 0)
            {
                Handler.VerboseLogMessage("no database id associated with the package, it has not been committed");
                throw new InvalidForNewPackageException();
            }
            //
            // old clients ( pre 8.5 ) do not support the manifest, and in fact they don't support 
            //    listing files so fail 

            if ((SWDVersions.Version_8_7 == Version) || (SWDVersions.Version_Unknown == Version))
            {
                // Version_8_7 and Version_Unknown agents get no manifest at all; a package with
                // additional files cannot be expressed for them and throws, while one without
                // simply gets no switches.
                if (0 < SWDPackage.AdditionalFiles.Length)
                {
                    Handler.VerboseLogMessage("ERROR: Additional files in packages are not supported for pre 8.5 clients");
                    throw new ClientVersionDoesNotSupportOption();
                }
				return "";
			}

            string taskManifestName = SWDPackage.GetManifestName(Handler.Task.Id);
            //
            // need to generate the package manifest, and hash it down
            string manifestPath = System.IO.Path.Combine(FileListDir, taskManifestName);

            // The manifest is written and closed before hashing, because the hash is taken over
            // the finished file on disk.
            StreamWriter manifest = File.CreateText(manifestPath);
            manifest.WriteLine("{0}", SWDPackage.GetManifestContents());
            manifest.Close();
            using (Hasherizer hasher = new Hasherizer())
            {
                string manifestHash = hasher.Hasherize(manifestPath, false);
                // Handler.Files gets the forward-slash relative path /ldlogon/FileLists/<name>,
                // while the command line carries only the bare file name and its hash.
                string manifestRelPath = FileListSubDir.Replace("\\", "/") + taskManifestName;
                Handler.Files.AddFile(manifestRelPath,
                                      FileListSubDir,
                                      manifestHash);

                return (string.Format("/FileListName=\"{0}\" /FileListHash=\"{1}\" ",
                                      Path.GetFileName(manifestPath), manifestHash));
            }
        }

        protected int LevelsInName(string path)// Relpath from source to expected for destination
        {
            if (path == null || path.Length <= 2)
            {
                return 0;
            }            
            //
            //  normalize to http style path seperators
            path = path.Replace('\\', '/');
            //
            //  http:// etc has an extra two seperators that don't count
            //
            int startPos = 2;
            if (path.Length >= "http://".Length)
            {
                if ("http://" == path.Substring(0, "http://".Length).ToLower())
                {
                    // skip "http://", trim it off
                    startPos = "http://".Length;
                }
            }
            path = path.Substring(startPos);
            int levels = 0;
            int offset;
            while (true)
            {
                // skip any starting seperators
                path = path.TrimStart('/');
                offset = path.IndexOf('/');
                if (-1 == offset)
                {
                    break;
                }
                ++levels;
                path = path.Substring(offset + 1);
            }
            return levels;
        }
        [MTAThread]
        protected string PackagePathOption()
        {
                // Example: primary file \\srv\share\a.exe gives /p="\\srv\share\a.exe" /levels=2
                // followed by /Hash= and the primary file hash.
                return "/p=\""+SWDPackage.PrimaryFile+"\" /levels=" + LevelsInName(SWDPackage.PrimaryFile) 
                    + " /Hash=" + SWDPackage.PrimaryFileHash+" ";
        }

        /// <summary>
        /// Maps the package type to its switch. Batch needs an agent newer than Version_8_7 or
        /// Version_Unknown; MSI adds /msiexec when the package asks for it and /noparse from 9.0;
        /// PowerShell needs Version_10_0 or later. Every other type gets no switch.
        /// </summary>
        [MTAThread]
        protected string PackageTypeFlag(){
            if(TYPES.BatchFile == SWDPackage.Type)
            {
                if ((SWDVersions.Version_Unknown == Version) ||
                    (SWDVersions.Version_8_7 == Version))
                {
                    Handler.VerboseLogMessage("Batch file packages are not supported on pre 8.5 clients");
                    throw new ClientDoesntSupportBatchPackages();
                }

                return "/bat ";
            }
            
			if(TYPES.Executable == SWDPackage.Type){

				return "/exe ";
			}

			if(TYPES.MSI == SWDPackage.Type){
                var options = "/msi ";

                if (SWDPackage.RunMsiexecDirectly) {
                    options += "/msiexec ";
                }
                if (SWDVersions.Version_9_0 <= Version)
                {
                    options += "/noparse ";
                }

                return options;
			}
            
            if (TYPES.PowerShell == SWDPackage.Type)
            {
                if (SWDVersions.Version_10_0 > Version)
                {
                    Handler.VerboseLogMessage("PowerShell packages are not supported on pre 9 clients");
                    throw new ClientDoesntSupportPowerShellPackages();
                }
                return "/ps1 ";
            }

			return "";
        }

		[MTAThread]
        protected string RebootOption(){
            
            // Forced-rapidly-reboot-after-install-completes
            if(REBOOT_OPTIONS.OneMinute == Handler.Task.DeliveryMethod.RebootOption){
                return "/R ";
            }
            
            // Option zero is no rebooting ever
            if(REBOOT_OPTIONS.Never == Handler.Task.DeliveryMethod.RebootOption){
                return "/N ";
            }

            // Any other reboot setting adds nothing.
            return "";
        }

		[MTAThread]
        protected string BandwidthSetting()
        {
            // Example: WAN limit 200, LAN limit 0 and no peer-only download give "/wan=200 ". A
            // LAN limit of 0 omits /lan, and a peer-only task never gets /wan, whatever its WAN
            // limit.
            string command = "";

            bool onlyDownloadFromPeer = Handler.Task.DeliveryMethod.OnlyDownloadFromPeer;
            int allowedWanBandwidth = Handler.Task.DeliveryMethod.AllowedBandwidthWAN;
            int allowedLanBandwidth = Handler.Task.DeliveryMethod.AllowedBandwidthLAN;
                                                    
            // Only append /wan switch if there is no peer download and wan has restriction
            if (!onlyDownloadFromPeer && allowedWanBandwidth > 0)
                command += "/wan=" + allowedWanBandwidth + " ";

            // Append /lan switch if there is restriction, otherwise use unlimited
            if (allowedLanBandwidth > 0)
                command += "/lan=" + allowedLanBandwidth + " ";

            return command;
        }

		[MTAThread]
        protected string BandwidthOption(){
            
            // Option one is WAN
            if(BANDWIDTH.WAN == Handler.Task.DeliveryMethod.BandwidthOption){
                return "/bw=WAN ";
            }
            
            // Option two is LAN
            if(BANDWIDTH.LAN == Handler.Task.DeliveryMethod.BandwidthOption){
                return "/bw=LAN ";
            }

            // If unspecified download as fast as possible in LAN or WAN environments
            return "";
        }

        [MTAThread]
        protected string RunAs()
        {
            if (RUN_AS.Unspecified == SWDPackage.RunAs)
            {
                return "";
            }

            // Needs an agent whose version converts to 8 or more; /uacelevation is only ever added
            // together with /runasuser.
            if (8 <= (int)Version)
            {
                if (SWDPackage.UACElevation)
                    return "/runasuser /uacelevation ";
                else
                    return "/runasuser ";
            }

            // When ClientDowngrade is set, the unsupported option is dropped silently instead of
            // throwing ClientDowngradeNotSupported; the same pattern recurs in the helpers below.
            if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                return "";

            Handler.VerboseLogMessage("client version " + Version +
                                      " not supported for run as option " + SWDPackage.RunAs);
            throw new ClientDowngradeNotSupported();
        }

        [MTAThread]
        protected string RunFromSource()
        {
            if (!Handler.Task.DeliveryMethod.RunFromSource)
            {
                return "";
            }
            if (4 <= (int)Version)
            {
                // Run from source is accepted for UNC-path packages of any type and for MSI or MSP
                // packages on any path. Anything else is dropped under ClientDowngrade or throws
                // PackageNotSupportRunFromSource.
                if (!SWDPackage.IsUNCPath && TYPES.MSI != SWDPackage.Type && TYPES.MSP != SWDPackage.Type)
                {
                    if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                        return "";
                    if (!Handler.Task.DeliveryMethod.ClientDowngrade)
                        Handler.VerboseLogMessage("Package type " + SWDPackage.Type + " not supported for run from source");
                    throw new PackageNotSupportRunFromSource();
                }
            }
            else
            {
                // Agents whose version converts below 4 cannot run from source at all.
                if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                    return "";

                Handler.VerboseLogMessage("client version " + Version +
                                          " not supported for run from source");
                throw new ClientNotSupportRunFromSource();
            }

            return "/runfromsource ";
        }

		[MTAThread]
		protected string DelayOptions(){
			
			// No need to look at other options if the message isn't visible anyway
			if(Handler.Task.DeliveryMethod.HideAllFeedback || !Handler.Task.DeliveryMethod.AllowUserDelay)
				return "";
		    
			    // The delay is the custom message timeout in seconds, and it is emitted even when
			    // no custom message text is used.
			    string dc = "/Delay=" + Handler.Task.DeliveryMethod.GetCustomMessageTimeoutInSeconds() + " ";
			
				// If we're using a custom message we need to append it to the delay options
                if (Handler.Task.DeliveryMethod.UseCustomMessage && Handler.Task.DeliveryMethod.CustomMessage.Length > 0)
				{
                    // Quotes are doubled before line breaks are escaped. Example: Save "work"
                    // followed by \r\n becomes Save ""work""&cr;&lf; on newer agents.
                    string customMessage = EscapeQuotes(Handler.Task.DeliveryMethod.CustomMessage);
                    customMessage = EscapeNewLineIfNeeded(customMessage);
                    dc += "/DPrompt=\"" + customMessage + "\" ";
				}
			
			return dc;
		}

        /// <summary>
        /// Agents whose version converts to 5 or less get the message with raw line breaks. Newer
        /// agents get each \n as &amp;lf; and each \r as &amp;cr;, so \r\n becomes
        /// &amp;cr;&amp;lf;.
        /// </summary>
        private string EscapeNewLineIfNeeded(string message)
        {
            // Don't escape if less or equal than 5.
            if ((int)Version <= 5)
                return message;

            // replace \n \r with other characters
            message = message.Replace("\n", "&lf;");
            message = message.Replace("\r", "&cr;");

            return message;
        }

        /// <summary>
        /// Doubling quotes keeps the text inside one quoted switch value; the same doubling is
        /// applied to /cmds, /prcmd and the deferral name switches.
        /// </summary>
        private string EscapeQuotes(string message)
        {
            // Change every " to "" .
            return message.Replace("\"", "\"\"");
        }

        [MTAThread]
        protected string OfflineInstallOption()
        {

            // Only exists in 10 or higher
            if (SWDVersions.Version_10_0 <= Version)
            {

                if (Handler.Task.DeliveryMethod.AllowOfflineInstall)
                {
                    return "/offlineinst ";
                }

            }

            // Ordinarily no extra options exist
            return "";
        }

      	[MTAThread]
        protected string RunAtNextLoginOption()
        {
            // Ordinarily no extra options exist
            if (!Handler.Task.DeliveryMethod.DelayUntilLogin)
			    return "";
            else
                return "/Login ";
        }

      	[MTAThread]
		protected string UIOptions(){
			
			// If all the UI is to be hidden, we just need one option and we're done
			if(Handler.Task.DeliveryMethod.HideAllFeedback)
				return "/An ";
				
			string optionsString = "";
			
			// If not visible to user, just hide the background window
			if(!SWDPackage.Background && TYPES.MSP == SWDPackage.Type){
				optionsString += "/Ab ";
			}
            // Make the window non cancelable if cancelling isn't allowed
            if (!Handler.Task.DeliveryMethod.AllowCancel)
            {
                optionsString += "/Ac ";
            }

            // Don't put in the fui item if it isn't set
            if (Handler.Task.DeliveryMethod.ShowFullUI && ((TYPES.Executable == SWDPackage.Type) || (TYPES.MSI == SWDPackage.Type)))
            {
                optionsString += "/fui ";
            }
			
			return optionsString;
		}
		
		[MTAThread]
	    protected string PoliteOptions() {
			
			// No additional options needed if no polite downloading is desired
			if(!Handler.Task.DeliveryMethod.UseDynamicBandwidth){
				return "";
			}

            // anything but 8.5 supports it
            if(SWDVersions.Version_8_7 == Version)
            {
                if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                    return "";
                Handler.VerboseLogMessage("client version "+Version+" does not support polite options");
                throw new ClientDowngradeNotSupported();
            }
            
            return "/polite=" + Handler.Task.DeliveryMethod.MinDynamicBandwidth + " ";
		}

        protected string CheckUninstallPackage()
        {
            // pull/prov packages, and ap packs, and server provisioned packages don't support this
            // also, old clients support < 8.8, older the package version doesn't support
            // and we have two different ways to provision, legacy and the command line way (that we use only in server provisioning)
            if (DELIVERY_METHODS.PullPackage == Handler.Task.DeliveryMethod.Type ||
                DELIVERY_METHODS.PolicyPackage == Handler.Task.DeliveryMethod.Type ||
                DELIVERY_METHODS.ProvPackage == Handler.Task.DeliveryMethod.Type ||
                Handler.Task.IsServerProvisioning)
            {
                return "";
            }
            // in this case the package doesn't provide an overide with an alternate uninstall string
            // so the client will run whatever it wants to anyway
            if (0 == SWDPackage.UninstallPackageID)
                return "";

            if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                return "";
            
            Handler.VerboseLogMessage("Legacy pull command lines (i.e. those used before 8.8) do not support associated uninstall packages.");
            throw new ClientDowngradeNotSupported();
        }
		
		[MTAThread]
		protected string PeerOptions() {
						
			// No special options needed if we're not downloading from peers
			if(!Handler.Task.DeliveryMethod.OnlyDownloadFromPeer)
				return "";

            // Without TMC licensing the peer-only request is dropped silently, whatever
            // ClientDowngrade says.
            if (!Handler.IsTMCLicensed())
            {
                return "";
            }

            // If the client is too old, we're out of luck
			if(SWDVersions.Version_8_7 == Version)
			{
                if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                    return "";

                Handler.VerboseLogMessage("client version "+Version+" does not support peer options");
                throw new ClientDowngradeNotSupported();
			}

			return "/L ";
		}

		[MTAThread]
		protected string InstallUninstallOptions() {

            // Decision order: unsupported packages get nothing, uninstalls get /All, and only MSP
            // installs continue. A visible task with the Enabled heal bit then gets nothing;
            // otherwise the Verify bit picks /Ah- over /Ah+. Example: a hidden MSP install whose
            // HealOptions has Verify set returns "/Ah- ".
            if (!SWDPackage.IsInstallUninstallSupported())
                return "";
			
			// If in uninstall mode we're done
			if(SWDPackage.Install == false)
				return "/All ";
			

            // Health checking doesn't apply to anything but MSP
			if(TYPES.MSP != SWDPackage.Type)
				return "";
			
			// Visible UI with healing enabled needs no heal options
			if(!Handler.Task.DeliveryMethod.HideAllFeedback && ((int)HealOptions.Enabled & SWDPackage.HealOptions) != 0)
				return "";
			
			// If we're verifying we better be verifying
			if(((int)HealOptions.Verify & SWDPackage.HealOptions) != 0){
				return "/Ah- ";
			}else{
				return "/Ah+ ";
			}
		}

		[MTAThread]
		protected string PerPacketSleeps() {
			
			// Don't add any sleep options if there aren't any - old clients won't understand it
			if(SWDVersions.Version_8_7 == Version)
				return "";

			string pps = "/lanpps=" + Handler.Task.DeliveryMethod.PeerPacketDelay + " ";
			
			// Let's add on WAN sleeping options as well
            pps += "/wanpps=" + Handler.Task.DeliveryMethod.SourcePacketDelay + " ";
			
			return pps;
		}
		
		[MTAThread]
		protected string CommandLineOptions() {
			
			if((SWDPackage.CommandLine == null) || (SWDPackage.CommandLine.Length == 0))
				return "";
			
			// Example: the package command line /S "x" becomes /cmds="/S ""x""" followed by a
			// space.
			return "/cmds=\"" + SWDPackage.CommandLine.Replace("\"", "\"\"") + "\" ";
		}
		
		[MTAThread]
		protected string TaskIdOption() {
			
			string taskIdString;
			
			// Version_8_7 and Version_Unknown get no task id. Otherwise a delegated handler passes
			// the HandlerMacros.TaskIdMacro text in place of the literal Task.Id.
			switch(Version) {
				case SWDVersions.Version_8_7:
				case SWDVersions.Version_Unknown:
					taskIdString = "";
					break;
				default:

			if(Handler.Delegate)
				taskIdString = "/taskid=" + HandlerMacros.TaskIdMacro + " ";
			else
				taskIdString = "/taskid=" + Handler.Task.Id + " ";
					
					break;
			}
			
			return taskIdString;
		}

		[MTAThread]
        protected string PreReqCommandOption() {
			
			string packagefileString = SWDPackage.PrereqPackageFileString;
			string pcmdString = SWDPackage.PrereqCommandLine;
			
			// No need to do anything if we don't have a prereq package
			if((packagefileString == null) || (packagefileString.Length == 0))
				return "";
			
			// If the client isn't 8.5, then we're out of luck
            if ((SWDVersions.Version_8_7 == Version) ||
                (SWDVersions.Version_Unknown == Version))
			{
                if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                    return "";
                Handler.VerboseLogMessage("client version "+Version+" does not support prereq options");
                throw new ClientDowngradeNotSupported();
			}

            string prereqOption = "/prereq=\"" + packagefileString + "\" ";

			if((pcmdString != null) && (pcmdString.Length > 0)) {
                prereqOption += "/prcmd=\"" + pcmdString.Replace("\"", "\"\"") + "\" ";
            }
			
			return prereqOption;
		}

        protected string CoreNameOption(){
            
            // Old clients obviously don't support this feature, so don't put it on the command line
            if ((SWDVersions.Version_8_7 == Version) ||
                (SWDVersions.Version_Unknown == Version))
			{
				return "";
			}

            // our multiple ip split incorporation allows us to append asyc lookups for extra corenames to the primary core name
            // the client will query the second to Xth items in the semi-colon list until it gets a response
            return "/core=\"" + HandlerMacros.CoreNameAndIpAddressMacro + "\" ";
        }
		
        protected string DependencyOption() {
			
			// Don't add anything if there aren't any dependencies
			if(! SWDPackage.HasDependencies())
				return "";
			
			// If we have dependencies, but the client doesn't support it
            if ((SWDVersions.Version_8_7 == Version) ||
                (SWDVersions.Version_Unknown == Version))
			{
                if (Handler.Task.DeliveryMethod.ClientDowngrade == true)
                        return "";
                Handler.VerboseLogMessage("client version "+Version+" does not support dependancy options");
                throw new ClientDowngradeNotSupported();
			}
			
			PackageManifest pm = new PackageManifest(SoftwareDistributionTaskHandler.ConnectionString, Handler, SWDPackage.Id);
			
			string versionString = "";
            // Defaults come from Version_9_0. From Version_Magic_Version upward they are replaced
            // by version-specific values, and the name also gets a dot plus the short version
            // string.
            string hashName = HandlerMacros.DependencyCabFileHashMacro(SWDVersions.Version_9_0);
            string depFileExtension = HandlerMacros.TemplatedDepFileExtension(SWDVersions.Version_9_0);

            if (Version >= SWDVersions.Version_Magic_Version)
            {
				versionString = "." + SWDVersion.ShortVersionString(Version);
				hashName = HandlerMacros.DependencyCabFileHashMacro(Version);
                depFileExtension = HandlerMacros.TemplatedDepFileExtension(Version);
            }

            // MANIFEST.PACKAGE_ID.CORE_FILE_NAME TASKID.VERSION
            string depManifestNameBase = String.Format("{0}.{1}.{2}{3}{4}",
                ManifestName, SWDPackage.Id.ToString(), SoftwareDistributionTaskHandler.GetCoreFileName(), 
                Handler.Task.Id, versionString);
			
			// The names for the two files
            string depCabName = depManifestNameBase + ".cab";
            string depManifestFilename = depManifestNameBase + depFileExtension;
            string depManifestPathname = Path.Combine(FileListDir, depManifestFilename);
			
            // Build the manifest
            if (!pm.Build(depManifestPathname, Version))
			{
				Handler.VerboseLogMessage("An error occured building the manifest for dependancies");
                throw new FailedToBuildDependencyManifest();
			}
			
			// Only the manifest file is hashed and registered with Handler.Files; the /dephash
			// value passed to the agent is the hash macro, not this computed hash.
			using (Hasherizer hz = new Hasherizer())
			{
				// Get the hash for the manifest so we can add it when we transfer these files later
	            string depManifestHash = hz.Hasherize(depManifestPathname, false);
	            string depManifestRelPathname = FileListSubDir.Replace("\\", "/") + depManifestFilename;
				Handler.Files.AddFile(depManifestRelPathname,
	                                  FileListSubDir,
									  depManifestHash );
			}
			
            return "/depfile=\"" + depCabName + "\" /dephash=" + hashName + " ";
        }
        [MTAThread]
        protected string DeferralOptions()
        {
            if (Handler.Task.DeliveryMethod.HideAllFeedback)
            {   // not visible, no point in putting these options on the command line
                return "";
            }

            System.Text.StringBuilder optionsString = new System.Text.StringBuilder();

            // Agents whose version converts to 5 or more get the task name, package name and
            // description, each with its quotes doubled.
            if (5 <= (int)Version)
            { // new stuff the webplat pages provide
                optionsString.Append("/taskname=\"" + Handler.Task.Name.Replace("\"", "\"\"") + "\" ");
                optionsString.Append("/pkgname=\"" + Handler.Task.Package.Name.Replace("\"", "\"\"") + "\" ");
                optionsString.Append("/pkgdesc=\"" + Handler.Task.Package.Description.Replace("\"", "\"\"") + "\" ");
            }

            //only put the displayresult option if ProvisionResults=='display' 
            //   AND (it is not a dependency package OR the embedded AppPack)
            if (Handler.Task.DeliveryMethod.DisplayResultToUser && Handler.Task.package.Name == SWDPackage.Name)
            {
                optionsString.Append("/displayresult ");
            }

            // Mandatory tasks return the name and /displayresult switches built so far, with none
            // of the deferral switches.
            if (!Handler.Task.DeliveryMethod.AllowUserDelay)
            {   // whatever it is it must be mandatory for the user now, no delay options
                return optionsString.ToString();
            }

            // Below 5, these non-default deferral settings are unsupported: limited deferrals,
            // waiting for the user, a timeout action other than Deploy, or showing results. The
            // task passes with an empty string when ClientDowngrade or UnlimitedDeferrals is set
            // and throws otherwise. Either way this branch returns empty, discarding the
            // /displayresult collected above.
            if (5 > (int)Version)
            {
                if ((!DeliveryMethod.UnlimitedDeferrals) || (DeliveryMethod.WaitForUserResponse) || 
                        (DeliveryMethod.DefaultTimeoutAction != TimeoutAction.Deploy) || (DeliveryMethod.DisplayResultToUser))
                {
                    if (Handler.Task.DeliveryMethod.ClientDowngrade == true || Handler.Task.DeliveryMethod.UnlimitedDeferrals)
                        return "";
                    Handler.VerboseLogMessage("client version " + Version + " does not support deferral options");
                    throw new ClientDowngradeNotSupported();
                }
                else
                {
                    // no need to append anything, bypass old clients, shouldn't be hit because the logic in the GUI is pretty tight
                    return "";
                }
            }
            
            // Example: 3 deferrals allowed, no waiting, the Snooze action and a snooze time of 600
            // seconds give "/maxdeferrals=3 /allowdeferraltimeout /timeoutaction=snooze
            // /snoozetime=600 " after any name switches.
            if (false == Handler.Task.DeliveryMethod.UnlimitedDeferrals)
            {
                optionsString.Append("/maxdeferrals=" + Handler.Task.DeliveryMethod.MaximumNumberOfDeferrals + " ");
            }

            if (Handler.Task.DeliveryMethod.WaitForUserResponse)
            {
                optionsString.Append("/waitforuserresponse ");
            }
            else
            {
                optionsString.Append("/allowdeferraltimeout ");
                // A TimeoutAction outside these three cases leaves /allowdeferraltimeout with no
                // /timeoutaction.
                switch (Handler.Task.DeliveryMethod.DefaultTimeoutAction)
                {
                    case TimeoutAction.Deploy:
                        optionsString.Append("/timeoutaction=deploy ");
                        break;
                    case TimeoutAction.Snooze:
                        optionsString.Append("/timeoutaction=snooze ");
                        break;
                    case TimeoutAction.Cancel:
                        optionsString.Append("/timeoutaction=cancel ");
                        break;
                }
            }
            optionsString.Append("/snoozetime=" + Handler.Task.DeliveryMethod.GetDeferralSnoozeTimeInSeconds() + " ");
            // Both pop-up switches need Version_10_0 or later. /predeploy is limited to the task's
            // own package, like /displayresult, while /predownload applies to any package.
            if (SWDVersions.Version_10_0 <= Version)
            {
                if (Handler.Task.DeliveryMethod.AllowPreDeployPopup && SWDPackage.Name == Handler.Task.package.Name)
                {
                    optionsString.Append("/predeploy ");
                }
                if (Handler.Task.DeliveryMethod.AllowPreDownloadPopup)
                {
                    optionsString.Append("/predownload ");
                }
            }

            return optionsString.ToString();
        }

        [MTAThread]
        protected string DisableClientQueueOptions()
        {
            if (SWDPackage.DisableClientQueue)
            {
                return "/disableclientqueue ";
            }

            return string.Empty;
        }

        /// <summary>
        /// Version gates: VApp2 packages need Version_10_0 or throw. Other packages throw below 4,
        /// or below 6 when of type VLIC; non-VLIC packages on versions 4 and 5 silently get no
        /// shortcut switches.
        /// </summary>
        protected string ShortcutOptions()
        {
            StringBuilder sb;

            if (!SWDPackage.EnableVirtualAppShortcuts)
            {
                return "";
            }

            // VAppv1 packages throw an exception for versionps less than 6
            // VAppv2 packages throw an exception for versionps less than 10
            if (SWDPackage.IsCyviviaVirtualApp2)
            {
                if (SWDVersions.Version_10_0 > Version)
                {
                    throw
                        new VirtualApplicationNotSupportedException();
                }
            }
            else
            {
                if (6 > (int)Version)
                {
                    if ((4 > (int)Version) || (TYPES.VLIC == SWDPackage.Type))
                    {
                        throw
                            new VirtualApplicationNotSupportedException();
                    }
                    return "";
                }
            }

            sb = new StringBuilder();

            // /EnableVirtualAppShortcuts appears only from Version_10_0, so older agents get just
            // the shortcut switches.
            if (SWDVersions.Version_10_0 <= Version)
            {
                sb.Append("/EnableVirtualAppShortcuts ");
            }

            if (SWDPackage.HasDesktopShortcut || SWDPackage.HasStartMenuShortcut)
            {
                // End with a space to simplify the processing above;
                // - they should just utilize the returned value.
                sb.Append("\"/shortcut=" + SWDPackage.ShortcutName + "\" ");

                if (SWDPackage.HasDesktopShortcut)
                    sb.Append("/desktoplink ");
                if (SWDPackage.HasStartMenuShortcut)
                    sb.Append("\"/startlink=" + SWDPackage.ShortcutStartMenuPath + "\" ");
            }

            return sb.ToString();
        }    

        /// <summary>
        /// Non-VLIC packages get nothing. VLIC packages get /vapp on agents whose version converts
        /// to 6 or more, or /vapp2 for VApp2 on Version_10_0 or later. Otherwise this throws
        /// VirtualApplicationNotSupportedException, with no ClientDowngrade escape.
        /// </summary>
        protected string VirtualizedApplciationOptions()
        {
			
			if(TYPES.VLIC != SWDPackage.Type){
				return "";
			}
			
			if(!SWDPackage.IsCyviviaVirtualApp2){
                // VAppv1 compatible, version 6 and up
                if (6 <= (int)Version)
                {
                    return "/vapp ";
                }

				throw new VirtualApplicationNotSupportedException();				
			}else{				
                // VAppv2 compatible, version 10 and up
                if (SWDVersions.Version_10_0 <= Version)
				{
					return "/vapp2 ";
				}
					
				throw new VirtualApplicationNotSupportedException();				
			}
            
        }

        protected string WindowsScriptHostOptions()
        {
            if (TYPES.WSH != SWDPackage.Type)
                return "";

            // WSH Apps are set to version as 7
            if (SWDVersions.Version_Win7SP1 <= Version && 8 != (int)Version) 
            {
                string wshOption = "/wsh ";

                // Option for bypassing WOW64redirection
                if (SWDPackage.DisableWow64Redirect)
                {
                    wshOption += "/DisableWow64FsRedirect ";
                }

                return wshOption;
            }

            // Client version does not support WSH 
            Handler.VerboseLogMessage("Information: client version " + Version + " does not support Windows Script Host packages");
            throw new WindowsScriptHostApplicationNotSupportedException();
        }

        protected string BatchFileOptions()
        {
            if (TYPES.BatchFile != SWDPackage.Type)
                return "";

            // Batch packages get only the WOW64 switch here; their /bat switch and its version
            // check come from PackageTypeFlag.
            if (SWDPackage.DisableWow64Redirect)
                return "/DisableWow64FsRedirect ";
            return "";
        }
	}
}
