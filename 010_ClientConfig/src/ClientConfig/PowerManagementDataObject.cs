/*
 * Keeps the chosen power policy and its enable flags, round-trips them through the PowerManagement
 * element, and turns them into client commands and packaged files at build time. BuildMsi always
 * queues PWMCfg /disable and the removal of local scheduler task 96, then configures the client in
 * one of three ways. A selected policy packages its generated scheme scripts. Enabled with no
 * policy, or disabled, packages empty or off configurations. Every generated file passes through
 * AddFileToCab, which copies it to a fixed name in the LDLogon directory, adds it and removes the
 * generated source. All files of one build share one random sVersionString prefix.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using CyviVia.ManagementSuite.SimpleMsi;
using CyviVia.PWM.Data;
using CyviVia.ManagementSuite.Diagnostics;

namespace ClientConfig
{
    public class PowerManagementDataObject : ClientConfigDataObject
    {
        private string _selectedPolicyName = string.Empty;
        /// <summary>
        /// An empty value means no policy is chosen. In that case BuildMsi packages an empty
        /// ProcTriggerSvc configuration instead of scheme scripts.
        /// </summary>
        private string _selectedPolicyGuid = "";

        private bool _enablePWM;
        private bool _enableTracking;
        private bool _startMonitorProgram;


        public string SelectedPolicyName
        {
            get
            {
                return _selectedPolicyName;
            }

            set
            {
                _selectedPolicyName = value;
            }
        }

        public string SelectedPolicyGuid
        {
            get
            {
                return _selectedPolicyGuid;
            }

            set
            {
                _selectedPolicyGuid = value;
            }
        }

        public bool EnablePWM
        {
            get
            {
                return _enablePWM;
            }

            set
            {
                _enablePWM = value;
            }
        }

        public bool EnableTracking
        {
            get
            {
                return _enableTracking;
            }

            set
            {
                _enableTracking = value;
            }
        }

        public bool StartMonitorProgram
        {
            get
            {
                return _startMonitorProgram;
            }

            set
            {
                _startMonitorProgram = value;
            }
        }
        public static string PWMScriptFileName
        {
            get
            {
                return @"PWMScript.ini";
            }
        }

        public static string ProcScriptFileName
        {
            get
            {
                return @"PWMProcScript.ini";
            }
        }

        public static string WakeUpScriptFileName
        {
            get
            {
                return @"PWMWakeUpScript.ini";
            }
        }

        public PowerManagementDataObject() : base()
        {
            tagName = "PowerManagement";
            // Matches the attribute name OnOk uses for the policy GUID.
            IDAttributeName = "SelectedPolicyIDN";
        }

        public override bool OnOk(XmlDocument settings)
        {
            bool bRet = false;

            if (!InitXmlDoc(settings))
                return false;

            try
            {
                AppendAttribute("SelectedPolicyName", SelectedPolicyName);
                // Written under SelectedPolicyIDN. OnLoad passes this value through
                // ConvertIDToGuid when it reads it back.
                AppendAttribute("SelectedPolicyIDN", SelectedPolicyGuid);
                // bool.ToString gives "True" or "False". Convert.ToBoolean in OnLoad accepts
                // either case.
                AppendAttribute("EnablePWM", EnablePWM.ToString());
                AppendAttribute("EnableTracking", EnableTracking.ToString());
                AppendAttribute("StartMonitorProgram", StartMonitorProgram.ToString());

                FinalizeXmlDoc();

                bRet = true;
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception in OnOk(): " + e.StackTrace);
                bRet = false;
            }

            return bRet;
        }

        public override Type ExportableType
        {
            get
            {
                return typeof(PolicyDef);
            }
        }

        public override bool OnLoad(XmlDocument settings)
        {
            XmlNodeList itemList = null;
            try
            {
            // Each attribute overwrites its property only when present. A value Convert.ToBoolean
            // cannot parse throws FormatException, and OnLoad returns false with the earlier
            // properties already set.
            itemList = settings.GetElementsByTagName(tagName);
            foreach (XmlNode node in itemList)
            {
                XmlAttributeCollection children = node.Attributes;
               
                children = node.Attributes;

                XmlNode child = children.GetNamedItem("SelectedPolicyName");
                if (child != null)
                {
                    SelectedPolicyName = child.Value;
                }

                child = children.GetNamedItem("SelectedPolicyIDN");
                if (child != null)
                {
                    SelectedPolicyGuid = ConvertIDToGuid(child.Value);
                }

                child = children.GetNamedItem("EnablePWM");
                if (child != null)
                {
                    EnablePWM = (Convert.ToBoolean(child.Value));
                }

                child = children.GetNamedItem("EnableTracking");
                if (child != null)
                {
                    EnableTracking = (Convert.ToBoolean(child.Value));
                }

                child = children.GetNamedItem("StartMonitorProgram");
                if (child != null)
                {
                    StartMonitorProgram = (Convert.ToBoolean(child.Value));
                }
            }
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception in OnLoad(): " + e.StackTrace);
                return false;
            }

            return true;
        }

        private void AddFileToCab(string source, string destination)
        {
            // A missing source does nothing. The fixed destination is overwritten, and the source
            // is deleted even if the copy check fails, so the next build regenerates it.
            if (File.Exists(source))
            {
                File.Copy(source, destination, true);
                if (File.Exists(destination))
                {
                    Pm.Cab.AddFile(destination);

                    Pm.NeedToDeleteCabTmpFiles.Add(destination);
                }

                File.Delete(source);
            }
        }

        public override bool BuildMsi()
        {
            bool bRet = false;

            // Without msiApi nothing is queued, and the build gets false.
            if (Pm.msiApi == null)
                return false;

            try
            {
                // Check if this Component is active or not
                if (Pm.IsComponentActive(ComponentType.PowerManagement))
                {
                    Pm.msiApi.RunApplication(@"[LDCLIENT]\tracksvc.exe", @"/install", OSType.Independent, RunType.RunSystemAccount, true);
                    Pm.msiApi.RunApplication(@"[LDCLIENT]\ProcTriggerSvc.exe", @"/install", OSType.Independent, RunType.RunSystemAccount, true);
                }

                string sourceFile = string.Empty;
                string destinationFile = string.Empty;

                // add version number for these config files by random number
                string sVersionString = string.Format("AgCfg_{0}_", (new Random()).Next(1, 999));
                
                // These two commands are queued on every build, before either branch below adds
                // its own configuration.
                Pm.msiApi.RunApplication(@"[LDCLIENT]\PWMCfg.exe", "/disable", OSType.Independent, RunType.RunSystemAccountAtUser, true);

                // delete the Tracksvc script
                Pm.msiApi.RunApplication(@"[LDCLIENT]\localsch.exe", "/del /taskid=96", OSType.Independent, RunType.RunSystemAccount, false);

                if (Pm.IsComponentActive(ComponentType.PowerManagement) && EnablePWM)
                {
                    // A policy GUID is needed to generate scheme scripts. Each generated file is
                    // packaged under a fixed name, whatever prefix it was generated with.
                    if (!String.IsNullOrEmpty(SelectedPolicyGuid))
                    {
                        SchemeScript schemeScript = new SchemeScript(SelectedPolicyGuid, sVersionString);
                        schemeScript.CreateSchemeScript();

                        sourceFile = schemeScript.SchemeScriptFullFileName;
                        destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, PWMScriptFileName);
                        AddFileToCab(sourceFile, destinationFile);


                        sourceFile = schemeScript.ProcessListScriptFullFileName;
                        destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, ProcScriptFileName);
                        AddFileToCab(sourceFile, destinationFile);

                        sourceFile = schemeScript.ProcTriggerSvcCfgFullFileName;
                        destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, "ProcTriggerSvcCfg.xml");
                        AddFileToCab(sourceFile, destinationFile);

                        sourceFile = schemeScript.PoweronScriptFullFileName;
                        destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, WakeUpScriptFileName);
                        AddFileToCab(sourceFile, destinationFile);

                        // if the profile has a tvtprofile, need add tvtprofile name to script and add tvt file to package
                        if (schemeScript.TVTProfileNames.Count > 0)
                        {
                            //tvt power manager setting xml file
                            sourceFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, @"tvts\powermanager\Ldsetparams.exe");
                            destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, @"Ldsetparams.exe");
                            if (File.Exists(sourceFile))
                            {
                                File.Copy(sourceFile, destinationFile, true);
                                Pm.Cab.AddFile(destinationFile);
                                Pm.NeedToDeleteCabTmpFiles.Add(destinationFile);
                            }

                            //tvt profile fle
                            foreach (string strTVTProfileName in schemeScript.TVTProfileNames)
                            {
                                // For example, with prefix "AgCfg_417_", GUID G and profile P,
                                // "PWM\AgCfg_417_GP_.ini" is not used; the source is
                                // "PWM\AgCfg_417_G_P.ini" and it is packaged as "P.ini".
                                sourceFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, string.Format(@"PWM\{0}{1}_{2}.ini", sVersionString, SelectedPolicyGuid, strTVTProfileName));
                                destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, string.Format(@"{0}.ini", strTVTProfileName));
                                AddFileToCab(sourceFile, destinationFile);
                            }
                        }

                        // Queued after the scripts are added, so the command runs with the new
                        // files in place.
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\PWMCfg.exe", "/init", OSType.Independent, RunType.RunSystemAccount, true);

                        // start the monitor program if it is enabled
                        if (StartMonitorProgram)
                        {
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\ProcTriggerSvc.exe", "/start", OSType.Independent, RunType.RunSystemAccount, false);
                        }
                    }
                    else
                    {
                        // With no policy chosen, an empty ProcTriggerSvc configuration is packaged
                        // so that any earlier one on the client is replaced.
                        sourceFile = SchemeScript.CreateProcTriggerSvcCfgXMLFile(sVersionString, false, null);
                        destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, "ProcTriggerSvcCfg.xml");
                        AddFileToCab(sourceFile, destinationFile);
                    }

                    // tracksvc config file
                    sourceFile = SchemeScript.CreateTracksvcCfgXMLFile(sVersionString, EnableTracking);
                    destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, "tracksvcCfg.xml");
                    AddFileToCab(sourceFile, destinationFile);

                    if (EnableTracking)
                    {
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\tracksvc.exe", @"/start", OSType.Independent, RunType.RunSystemAccount, false);
                        // Recreates task 96, the same id removed earlier in this build, so
                        // repeated builds do not add extra tasks.
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\localsch.exe", @"/exe=""[LDCLIENT]\PWMClientUsageAnalyzer.exe"" /freq=86400 /taskid=96", OSType.Independent, RunType.RunSystemAccount, false);
                    }
                    else
                    {
                        Pm.msiApi.RunApplication(@"[LDCLIENT]\tracksvc.exe", @"/stop", OSType.Independent, RunType.RunSystemAccount, false);
                    }
                }
                else // disable PM
                {
                    // Generate empty TrackSvcProcTriggerCfg script file to overwrite the old one
                    sourceFile = SchemeScript.CreateProcTriggerSvcCfgXMLFile(sVersionString, false, null);
                    destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, "ProcTriggerSvcCfg.xml");
                    AddFileToCab(sourceFile, destinationFile);

                    // tracksvc config file
                    sourceFile = SchemeScript.CreateTracksvcCfgXMLFile(sVersionString, false);
                    destinationFile = Path.Combine(ClientCfgPanelManager.LDLogonDir, "tracksvcCfg.xml");
                    AddFileToCab(sourceFile, destinationFile);

                    // The disabled branch stops tracksvc but queues no ProcTriggerSvc start.
                    Pm.msiApi.RunApplication(@"[LDCLIENT]\tracksvc.exe", @"/stop", OSType.Independent, RunType.RunSystemAccount, false);
                }

                bRet = true;
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception in BuildMsi(): " + e.StackTrace);

                bRet = false;
            }

            return bRet;
        }
    }
}
