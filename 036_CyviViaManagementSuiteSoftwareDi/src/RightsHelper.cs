/*
 * Decides what the signed-in console user may do with delivery methods, packages and scheduled
 * tasks by combining ownership, sync state and role rights checked through MainForm.NTUser. Simple
 * yes/no checks pair one specific right with ADMINISTRATOR. For scheduled tasks, a dispatcher
 * picks the right pair from the task kind and reduces it to an EditPart value, which
 * CanEditScheduledTask and CanDeployScheduledTask then read. Custom job and distribution tasks are
 * sorted into patch or security categories by matching regex arrays against a script .ini file or
 * a package command line. No state is kept between calls, so each check reads the current user's
 * rights afresh.
 */
using System;
using CyviVia.ManagementSuite.UserManagement.Business;
using static CyviVia.ManagementSuite.WinConsole.Global;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Users;
using System.Security.Principal;
using CyviVia.UserManagement;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using System.Text.RegularExpressions;
using System.IO;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
{
    /// <summary>
    /// Only static members, so callers use it without an instance and every answer depends solely
    /// on the arguments, MainForm.NTUser and DB.
    /// </summary>
    public class RightsHelper
    {
        /// <summary>
        /// An item in the GS sync state is refused before any rights are checked. After that,
        /// ownership decides whether the public or the private delivery method right is asked for.
        /// </summary>
        public static bool CanEditDeliveryMethod( EDeliveryMethod method )
        {
            //
            // If this is a GS item, don't let them edit it
            // 

            if(method.SyncEnabled == SITE_TRANSFER_STATE.GS)
            {
                return false;
            }
            // OwnerID is nullable, so a method with no owner falls to the private branch rather
            // than being treated as public.
            if(method.OwnerID.HasValue && method.OwnerID==(int)USER_TYPE.ADMIN)
            {
                return MainForm.NTUser.CheckRights(DALSALORRights.EDIT_PUBLIC_DELIVERY_METHODS, DALSALORRights.ADMINISTRATOR);
            }
            else
            {
                return MainForm.NTUser.CheckRights(DALSALORRights.EDIT_PRIVATE_DELIVERY_METHODS, DALSALORRights.ADMINISTRATOR);
            }
        }

        public static bool CanCreateSWDTask()
        {
            return MainForm.NTUser.CheckRights(DALSALORRights.DEPLOY_PUBLISHED_PACKAGE, DALSALORRights.ADMINISTRATOR);
        }

        public static bool CanDeployCustomDataForm()
        {
            // When the database reports IsRollup, deployment is refused whatever rights the user
            // holds; the three methods below share this guard.
            if(DB.db.IsRollup)
            {
                return false;
            }

            return MainForm.NTUser.CheckRights(DALSALORRights.DEPLOY_FORM, DALSALORRights.ADMINISTRATOR);
        }

        public static bool CanDeployManagedScripts()
        {
            if(DB.db.IsRollup)
            {
                return false;
            }

            return MainForm.NTUser.CheckRights(DALSALORRights.DEPLOY_MANAGE_SCRIPTS, DALSALORRights.ADMINISTRATOR);
        }

        public static bool CanDeployHandHeld()
        {
            if(DB.db.IsRollup)
            {
                return false;
            }

            return MainForm.NTUser.CheckRights(DALSALORRights.DEPLOY_INVENTORY, DALSALORRights.ADMINISTRATOR);
        }

        public static bool CanDeployAgentConfig()
        {
            if(DB.db.IsRollup)
            {
                return false;
            }

            return MainForm.NTUser.CheckRights(DALSALORRights.DEPLOY_AGENT_SETTINGS, DALSALORRights.ADMINISTRATOR);
        }

        /// <summary>
        /// Result of the scheduled task dispatch: CanEditScheduledTask accepts AllPanes or
        /// EditPanes and CanDeployScheduledTask accepts AllPanes or DeployPanes.
        /// </summary>
        enum EditPart
        {
            AllPanes = 0,
            EditPanes,
            DeployPanes,
            NonePanes
        }
        /// <summary>
        /// should get all editable parts for scheduled task.
        /// new and easy code for improvement of checking many rights one time.
        /// </summary>
        /// <param name="editPublic">right for edit public</param>
        /// <param name="deployRight">right for deploy</param>
        /// <param name="isPublicTask">public job judge</param>
        /// <returns></returns>
        private static EditPart WhatCanEditOnScheduledTask(DALSALORRights[] editPublic, DALSALORRights[] deployRight, bool isPublicTask)
        {
            // Both right sets are checked before branching, so CheckRights runs twice even when
            // the task is private and the edit result is ignored.
            bool editPublicRight = MainForm.NTUser.CheckRights(editPublic);
            bool deployRightRight = MainForm.NTUser.CheckRights(deployRight);
            // For a public task: edit plus deploy gives AllPanes, deploy alone gives DeployPanes,
            // and edit without deploy gives NonePanes. For example, a user holding only the deploy
            // right sees a public task as DeployPanes, so it can be deployed but not edited.
            if (isPublicTask)
            {
                if (editPublicRight)
                {
                    if (deployRightRight)
                        return EditPart.AllPanes;
                }
                if (!editPublicRight)
                {
                    if (deployRightRight)
                        return EditPart.DeployPanes;
                }
                return EditPart.NonePanes;

            }
            else
            {
                // A private task needs only the deploy right to be fully editable; the edit-public
                // right plays no part.
                if (deployRightRight)
                    return EditPart.AllPanes;
                return EditPart.NonePanes;
            }
        }

        /// <summary>
        /// should get all editable parts for scheduled task.
        /// The scheduled task like ThinkWork scheduled task.
        /// </summary>
        /// <param name="editPublic">right for edit public</param>
        /// <param name="deployRight">right for deploy</param>
        /// <param name="isPublicTask">public job judge</param>
        private static EditPart WhatCanEditOnScheduledTask(
            DALSALORRights editPublic, DALSALORRights deployRight, bool isPublicTask)
        {
            // Same decision table as the array overload, but each single right is checked together
            // with ADMINISTRATOR instead of a caller-built array.
            bool editPublicRight = MainForm.NTUser.CheckRights(editPublic, DALSALORRights.ADMINISTRATOR);
            bool deployRightRight = MainForm.NTUser.CheckRights(deployRight, DALSALORRights.ADMINISTRATOR);
            if (isPublicTask)
            {
                if (editPublicRight)
                {
                    if (deployRightRight)
                        return EditPart.AllPanes;
                }
                if (!editPublicRight)
                {
                    if (deployRightRight)
                        return EditPart.DeployPanes;
                }
                return EditPart.NonePanes;

            }
            else
            {
                if (deployRightRight)
                    return EditPart.AllPanes;
                return EditPart.NonePanes;
            }
        }

        /// <summary>
        /// should get all editable parts for scheduled task.
        /// The scheduled task like ThinkWork scheduled task.
        /// </summary>
        /// <param name="deployRight">right for deploy</param>
        private static EditPart WhatCanEditOnScheduledTask(DALSALORRights deployRight)
        {
            // For task kinds with no public/private split, one right decides everything: AllPanes
            // or NonePanes.
            bool deployRightRight = MainForm.NTUser.CheckRights(deployRight, DALSALORRights.ADMINISTRATOR);
            if (deployRightRight)
                return EditPart.AllPanes;
            return EditPart.NonePanes;
        }

        /// <summary>
        /// should get all editable parts for scheduled task.
        /// </summary>
        /// <param name="task">task</param>
        private static EditPart WhatCanEditOnScheduledTask(Task task)
        {
            // Ownership is computed for every task, though the single-right branches below do not
            // use it.
            bool isPublic = IsPublic(task._eTask.consoleuserid);

            // The task kinds are tested in order and the first match wins. A task flagged both as
            // a custom job and as software distribution, for example, is judged only by the custom
            // job rules.
            if (task.IsAdvanceAgent || task.IsClientConfig)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_AGENT_CONFIG_SETTINGS, DALSALORRights.DEPLOY_AGENT_SETTINGS, isPublic);
            }
            else if (task.IsAlerting)
            {
                //It is not necessary to check "edit public" right for "AlertingAgent" scheduled task,
                //because the scheduled task is for an administrator 
                //and the administrator does not want to spread.
                return WhatCanEditOnScheduledTask(DALSALORRights.AGENT_ALERTING_UI);
            }
            else if (task.IsCustjob || task.IsRestoreClientRecords)
            {
                // Patch checks come before security checks. A script matching both pattern sets is
                // therefore judged by patch and compliance rights.
                if (IsPatchAndComplianceCustjobTask(task))
                {
                    return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_PATCH_AND_COMPLIANCE,
                        DALSALORRights.DEPLOY_PATCH_AND_COMPLIANCE, isPublic);
                }

                else if (IsSecurityConfigurationsCustjobTask(task))
                {
                    return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_SECURITY_CONFIGURATIONS,
                        DALSALORRights.DEPLOY_SECURITY_CONFIGURATIONS, isPublic);
                }
                else
                {
                    // Generic custom jobs use arrays that list ADMINISTRATOR explicitly, since the
                    // array overload does not add it itself.
                    DALSALORRights[] editPublicSD = { DALSALORRights.EDIT_PUBLIC_CUSTOM_DATA, DALSALORRights.EDIT_PUBLIC_MANAGE_SCRIPTS, DALSALORRights.ADMINISTRATOR };
                    DALSALORRights[] deploySD = { DALSALORRights.DEPLOY_CUSTOM_DATA, DALSALORRights.DEPLOY_MANAGE_SCRIPTS, DALSALORRights.ADMINISTRATOR };
                    return WhatCanEditOnScheduledTask(editPublicSD, deploySD, isPublic);
                }
            }
            else if (task.IsLinkManagement)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.DEPLOY_LINKS);
            }
            else if (task.IsSecurityAndPatchManager || task.IsVulscan)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_PATCH_AND_COMPLIANCE,
                    DALSALORRights.DEPLOY_PATCH_AND_COMPLIANCE, isPublic);
            }
            else if (task.IsServerProvisioning)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_MANAGE_SCRIPTS,
                        DALSALORRights.DEPLOY_MANAGE_SCRIPTS, isPublic);
            }
            else if (task.IsSoftwareDistribution)
            {
                if (IsPatchAndCompliancePolicyTask(task))
                {
                    return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_PATCH_AND_COMPLIANCE,
                        DALSALORRights.DEPLOY_PATCH_AND_COMPLIANCE, isPublic);
                }
                else if (IsSecurityConfigurationsPolicyTask(task))
                {
                    return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_SECURITY_CONFIGURATIONS,
                        DALSALORRights.DEPLOY_SECURITY_CONFIGURATIONS, isPublic);
                }
                else
                {
                    return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_PUBLIC_PACKAGE,
                        DALSALORRights.DEPLOY_PUBLISHED_PACKAGE, isPublic);
                }
            }
            else if (task.IsUDD)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.DEPLOY_UDD_STATE);
            }
            else if (task.IsPowerManagement)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.EDIT_GLOBAL_POWER_MANAGEMENT_SCHEMES,
                        DALSALORRights.DEPLOY_POWER_MANAGEMENT, isPublic);
            }
            else if (task.IsReport)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.CREATE_REPORT_SCHEDULES);
            }
            else if (task.IsThinkManagementSMC)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.DEPLOY_PUBLISHED_PACKAGE);
            }
            else if (task.IsManageLocalUserAndGroup)
            {
                return WhatCanEditOnScheduledTask(DALSALORRights.LOCAL_ADMIN_MANAGE_LOCAL_USER);
            }

            // Task kinds not recognised above are logged by name and then require the
            // ADMINISTRATOR right alone.
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("special task type({0}) for RBA control, check administrator right.", task.Name);
            if (MainForm.NTUser.CheckRights(DALSALORRights.ADMINISTRATOR))
                return EditPart.AllPanes;
            return EditPart.NonePanes;
        }

        public static bool CanEditScheduledTask(Task task)
        {
            // Each call repeats the whole dispatch, including its rights lookups and any script
            // file read. Calling both this and CanDeployScheduledTask costs two full evaluations.
            EditPart editRight = WhatCanEditOnScheduledTask(task);
            return (editRight == EditPart.AllPanes || editRight == EditPart.EditPanes);
        }

        public static bool CanDeployScheduledTask(Task task)
        {
            EditPart editRight = WhatCanEditOnScheduledTask(task);
            return (editRight == EditPart.AllPanes || editRight == EditPart.DeployPanes);
        }

        private static bool IsPatchAndComplianceCustjobTask(Task task)
        {
            // Custom jobs are classified by the text of the .ini script that shares the task's
            // name, not by the task object itself.
            return IsPatchAndComplianceIniFile(task.Name);
        }

        private static bool IsPatchAndCompliancePolicyTask(Task task)
        {
            return IsPatchAndCompliancePolicy(task);
        }

        private static bool IsSecurityConfigurationsCustjobTask(Task task)
        {
            return IsSecurityConfigurationIniFile(task.Name);
        }

        private static bool IsSecurityConfigurationsPolicyTask(Task task)
        {
            return IsSecurityConfigurationsPolicy(task);
        }

        private static bool IsPatchAndComplianceIniFile(string taskName)
        {
            return CheckRegexArrayOnScriptFile(regexPatchAndCompliance, taskName);
        }

        private static bool IsSecurityConfigurationIniFile(string taskName)
        {
            return CheckRegexArrayOnScriptFile(regexSecurityConfigurations, taskName);
        }

        private static bool IsPatchAndCompliancePolicy(Task task)
        {
            // Distribution policies are classified by their package command line instead of a
            // script file.
            return CheckRegexArrayOnPackageCommandline(regexPatchAndCompliance, task);
        }

        private static bool IsSecurityConfigurationsPolicy(Task task)
        {
            return CheckRegexArrayOnPackageCommandline(regexSecurityConfigurations, task);
        }

        #region CheckRegexArrayOnScriptFile and CheckRegexArrayOnPackageCommandline
        // Type regexArray: string[], represent a regular expression array
        // Type taskName: string, represent a name of the script file which executing of the custjob
        internal static bool CheckRegexArrayOnScriptFile(string[] regexArray, string taskName)
        {
            // The script is expected at the scripts folder under DB.LDMainPath, named after the
            // task with an .ini extension. A task named "Nightly" maps to scripts\Nightly.ini.
            string strFile = Path.Combine(DB.LDMainPath + "\\scripts\\", taskName + ".ini");
            // A missing script counts as no match, so the task falls through to the next category.
            if (!(File.Exists(strFile)))
            {
                return false;
            }
            string fileContent = "";
            bool isMatchArray = false;
            try
            {
                StreamReader iniReader = new StreamReader(strFile);
                fileContent = iniReader.ReadToEnd();
                iniReader.Close();

                Regex regex;
                // Patterns are tried in array order and the loop stops at the first match.
                // Matching ignores case, so "VULSCAN.EXE" matches too.
                foreach (string regexString in regexArray)
                {
                    regex = new Regex(regexString, RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    if (regex.IsMatch(fileContent))
                    {
                        isMatchArray = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(ex.Message);
            }
            return isMatchArray;
        }


        // Type regexArray: string[], represent a regular expression array
        // Type task: Task, represent a policy
        internal static bool CheckRegexArrayOnPackageCommandline(string[] regexArray, Task task)
        {
            // If the task has no package, or the package is not an EPackage, the cast yields null
            // and the result is false.
            CyviVia.SWD.Package.Data.EPackage package = task._eTask.package as CyviVia.SWD.Package.Data.EPackage;
            bool isMatchArray = false;
            if (package != null)
            {
                Regex regex;
                foreach (string regexString in regexArray)
                {
                    regex = new Regex(regexString, RegexOptions.IgnoreCase);
                    // A package with no command line never matches, and the loop checks this
                    // before calling IsMatch.
                    if (package.CommandLine != null && regex.IsMatch(package.CommandLine))
                    {
                        isMatchArray = true;
                        break;
                    }
                }
            }
            return isMatchArray;
        }
        #endregion

        // Regular expression array for patch and compliance
        internal static string[] regexPatchAndCompliance = 
        {
            @".*vulscan.exe(('')|(\"")) /agentbehavior=-1",
            @".*vulscan.exe.*/compliance2",
            @".*vulscan.exe.*/changebehaviors /agentbehavior=.+/cvbehavior=.+/compliancebehavior=.+",
            @".*vulscan.exe.*/rebootIfNeeded /agentbehavior=-1",
            @".*vulscan.exe.*/repair.*vulnerability="
        };

        // Regular expression array for security configurations
        internal static string[] regexSecurityConfigurations =
        {
            @"(.*vulscan.exe.*/changebehaviors )(?!/agentbehavior=.+/cvbehavior=.+/compliancebehavior=.+)",
            @".*vulscan.exe.*/((installav)|(installhips))",
            @".*vulscan.exe.*/((removeccm)|(removeav)|(removehips))",
            @".*ldav.exe.*/((update)|(scancomputer)|(updateandscan))"
        };

        #region delivery method check rights
        /// <summary>
        /// Owner-independent variant that passes both delivery method rights plus ADMINISTRATOR in
        /// a single CheckRights call, for use before a specific method is chosen.
        /// </summary>
        public static bool CanEditDeliveryMethod()
        {
            // either user can edit delivery method?
            return MainForm.NTUser.CheckRights(
                DALSALORRights.EDIT_PRIVATE_DELIVERY_METHODS, 
                DALSALORRights.EDIT_PUBLIC_DELIVERY_METHODS,
                DALSALORRights.ADMINISTRATOR);
        }

        #endregion

        #region package method check rights

        /// <summary>
        /// For a publicly owned package, both the public check and the private check below must
        /// pass. A private package needs only the private check.
        /// </summary>
        public static bool CanEditPackage(int ownerid)
        {
            if (IsPublic(ownerid))
            {
                if (!MainForm.NTUser.CheckRights(DALSALORRights.EDIT_PUBLIC_PACKAGE, DALSALORRights.ADMINISTRATOR))
                    return false;
            }
            return MainForm.NTUser.CheckRights(DALSALORRights.EDIT_PRIVATE_PACKAGE, DALSALORRights.ADMINISTRATOR);
        }

        /// <summary>
        /// Packages in the GS sync state are refused before ownership is considered, matching the
        /// delivery method rule.
        /// </summary>
        public static bool CanEditPackage(CyviVia.SWD.Package.Data.EPackage package)
        {
            // make sure we can't edit sync'd packages
            if (package.SyncEnabled == SITE_TRANSFER_STATE.GS)
            {
                return false;
            }

            return CanEditPackage(package.OwnerIDAsInt);
        }

        public static bool CanEditPackage()
        {
            return MainForm.NTUser.CheckRights(DALSALORRights.EDIT_PRIVATE_PACKAGE, DALSALORRights.ADMINISTRATOR);
        }

        public static bool CanDeployPackage()
        {
            return MainForm.NTUser.CheckRights(DALSALORRights.DEPLOY_PUBLISHED_PACKAGE, DALSALORRights.ADMINISTRATOR);
        }

        /// <summary>
        /// Public means owned by the ADMIN user type id. Every other owner value, including zero,
        /// counts as private.
        /// </summary>
        public static bool IsPublic(int owner)
        {
            return (owner == (int)USER_TYPE.ADMIN);
        }

        public static bool CanEditPublicDeliveryMethod()
        {
            return MainForm.NTUser.CheckRights(DALSALORRights.EDIT_PUBLIC_DELIVERY_METHODS, DALSALORRights.ADMINISTRATOR);
        }

        public static bool CanEditPublicPackage()
        {
            return MainForm.NTUser.CheckRights(DALSALORRights.EDIT_PUBLIC_PACKAGE, DALSALORRights.ADMINISTRATOR);
        }
        #endregion
    }
}
