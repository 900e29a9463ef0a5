/*
 * Gives the fixed names of the programs a scheduled task can run, one read-only static property
 * each. Each property returns the same literal on every call and is not passed through L10n. The
 * text is therefore the same under every language setting and must be compared exactly as written.
 */
using System;
using System.Resources;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for ScheduleExe.
	/// </summary>
	public class ScheduleExe
	{
		public static String ClientCfgExeName
		{

			get
			{
                // The returned text is not the property name; callers compare against this
                // literal.
                return "Agent Configuration";
			}
		}

		public static String AdvanceAgentExeName
		{
			get
			{
				return "Advance Agent";
			}
		}

		public static String SoftwareDistributionExeName
		{
			get
			{
				return "Software Distribution";
			}
		}

		public static String SecurityAndPatchManagerExeName
		{
			get
			{
				return "Update Vulnerability Information";
			}
		}

		public static String CustjobExeName
		{
			get
			{
				return "Execute INI Script";
			}
		}

        public static String UDDExeName
        {
            get
            {
                return "Unmanaged Device Discovery";
            }
        }

        public static String PatchExeName
        {
            get
            {
                return "Patch Management";
            }
        }

        public static String ServerProvisioningExeName
        {
            get
            {
                return "Server Provisioning";
            }
        }

        public static String AlertingExeName
        {
            get
            {
                return "Alert Sync";
            }
        }
        public static String CompositeOperationExeName
        {
            get
            {
                return "Composite Task";
            }
        }
        public static String DeployPowerPolicyExeName
        {
            get
            {
                return "Deploy Power Policy";
            }
        }
        public static String PWMRemoteWakeupExeName
        {
            get
            {
                return "PWM Remote Wakeup";
            }
        }
        public static String PWMTurnonProcessExeName
        {
            get
            {
                return "PWM TurnOn process";
            }
        }
        public static String CollectClientUsageInfoExeName
        {
            get
            {
                return "Collect Client Usage Info";
            }
        }
        public static String DisablePowerManagementExeName
        {
            get
            {
                return "Disable Power Management";
            }
        }
        public static String PublishReportExeName
        {
            get
            {
                // This value has no space between its words, unlike the others here.
                return "PublishReport";
            }
        }
        public static String ThinkManagementSMC
        {
            get
            {
                // Returns TCM, a short code rather than a descriptive name.
                return "TCM";
            }
        }
        public static String ManageLocalUserAndGroup
        {
            get
            {
                // The returned text differs from the property name; this literal is what callers
                // receive.
                return "Set User Password For MultiMachines";
            }
        }
	}
}
