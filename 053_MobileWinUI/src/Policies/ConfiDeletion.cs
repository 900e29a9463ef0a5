/*
 * Deletes device configurations after detaching them from every policy that lists them. Integer
 * IDs are device configs and string IDs are general configs. For integer IDs,
 * CheckDeleteCertConfig first finds L2TP IPSec and 802.1x Wi-Fi configs that use the config as a
 * certificate, asks the user, and prepares changed copies without saving them. Writes happen only
 * after every prompt is answered Yes, in a fixed order: certificate users, then policies, then the
 * optional removal of policies left empty (never the default policy), and finally the config
 * itself.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Mobile.Public.Configurations;
using Mobile.Public.Configurations.VPN;
using Mobile.Public.Configurations.Wifi;
using Mobile.Public;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    /// <summary>
    /// Pairs a prototype DeviceConfig with its localized type name; ToString returns that name, so
    /// a list control that displays items by ToString shows the localized text.
    /// </summary>
    class ConfigTypeComboItem
    {
        private string _typeName;

        public ConfigTypeComboItem(string typeResourceString, DeviceConfig prototype, IMobileServices services)
        {
            // The resource key is localized once, at construction.
            _typeName = services.GetLocalizedString(typeResourceString);
            Prototype = prototype;
        }
        public DeviceConfig Prototype { get; set; }

        public override string ToString()
        {
            return _typeName;
        }
    }

    public class ConfigDeletion
    {
        private IMobileServices _services;
        private IMobileWebService _webService;
        /// <summary>
        /// Localized once and passed with every web-service policy call in this class.
        /// </summary>
        private string _prettyDefaultPolicyName;
        private string _prettyDefaultPolicyDescription;

        public ConfigDeletion(IMobileServices services)
        {
            _services = services;
            _webService = _services.GetMobileWSInstance();
            _prettyDefaultPolicyName = _services.GetLocalizedString("Value_PrettyDefaultPolicyName");
            _prettyDefaultPolicyDescription = _services.GetLocalizedString("Value_PrettyDefaultPolicyDescription");
        }

        /// <summary>
        /// Fetches the full object of every L2TP IPSec certificate config and every 802.1x Wi-Fi
        /// config, and compares their certificate fields with configToDelete. The result is false
        /// only when the user declines; otherwise it is true, with configsToModify holding changed
        /// objects that the caller must save.
        /// </summary>
        private bool CheckDeleteCertConfig(int configToDelete, out List<KeyValuePair<int, DeviceConfig>> configsToModify)
        {
            configsToModify = new List<KeyValuePair<int, DeviceConfig>>();
            var configInfo = _webService.GetDeviceConfigInformation();
            var l2tpCerts = new Dictionary<int, L2TP_IPSecCRTConfig>();
            var configsWith8021x = new Dictionary<int, W8021xConfig>();

            foreach (var config in configInfo.EvritraConfigList)
            {
                EvritraDeviceConfigInfo conType;

                if (config.ConfigType == "ConfigType_VPN_L2TP_IPSecCRT")
                {
                    var L2TPConfig = (L2TP_IPSecCRTConfig)_webService.GetDeviceConfig(config.Identity, out conType);

                    // && binds tighter than ||, so the config matches when either its CA
                    // certificate or its user certificate is set and points at configToDelete.
                    if ((L2TPConfig.CACertificate != null) && (L2TPConfig.CACertificate.ChosenIndex == configToDelete)
                        || (L2TPConfig.UserCertificate != null) && (L2TPConfig.UserCertificate.ChosenIndex == configToDelete))
                    {
                        l2tpCerts.Add(config.Identity, L2TPConfig);
                    }
                }
                else if (config.ConfigType == "ConfigType_Wifi_8021x")
                {
                    var new8021xConfig = (W8021xConfig)_webService.GetDeviceConfig(config.Identity, out conType);

                    // An 802.1x config counts only when it has credentials and UseCert is on;
                    // certificate indexes on configs with UseCert off are left untouched.
                    if (new8021xConfig.CredentialsInfo != null
                        && new8021xConfig.CredentialsInfo.UseCert)
                    {
                        if ((new8021xConfig.CredentialsInfo.CACertificateIndex == configToDelete)
                           || (new8021xConfig.CredentialsInfo.UserCertificateIndex == configToDelete))
                        {
                            configsWith8021x.Add(config.Identity, new8021xConfig);
                        }
                    }
                }
            }

            if ((l2tpCerts.Count > 0) || (configsWith8021x.Count > 0))
            {
                var template = _services.GetLocalizedString("Message_CertUsedInConfigs");
                var message = string.Format(template, _webService.GetDeviceConfigName(configToDelete));
                var caption = _services.GetLocalizedString("Message_DefaultCaption");
                // Both System.Windows and System.Windows.Forms are imported, so MessageBox is
                // fully qualified; the Windows Forms dialog, since WPF's does not run here.
                var result = System.Windows.Forms.MessageBox.Show(message, caption, MessageBoxButtons.YesNo);

                if (result == DialogResult.No)
                {
                    return false;
                }
                else
                {
                    // The matching certificate reference is set to null, and the config is queued
                    // with its ID to be saved later.
                    foreach (var configPair in l2tpCerts)
                    {
                        if (configPair.Value.UserCertificate != null
                            && configPair.Value.UserCertificate.ChosenIndex == configToDelete)
                        {
                            configPair.Value.UserCertificate = null;
                            configsToModify.Add(new KeyValuePair<int, DeviceConfig>(configPair.Key, configPair.Value));
                        }
                        if (configPair.Value.CACertificate != null
                            && configPair.Value.CACertificate.ChosenIndex == configToDelete)
                        {
                            configPair.Value.CACertificate = null;
                            configsToModify.Add(new KeyValuePair<int, DeviceConfig>(configPair.Key, configPair.Value));
                        }
                    }

                    foreach (var configPair in configsWith8021x)
                    {
                        // UseCert is switched off for every matched 802.1x config, and the
                        // matching index is then set to -1.
                        configPair.Value.CredentialsInfo.UseCert = false;

                        if (configPair.Value.CredentialsInfo.UserCertificateIndex == configToDelete)
                        {
                            configPair.Value.CredentialsInfo.UserCertificateIndex = -1;
                            configsToModify.Add(new KeyValuePair<int, DeviceConfig>(configPair.Key, configPair.Value));
                        }
                        if (configPair.Value.CredentialsInfo.CACertificateIndex == configToDelete)
                        {
                            configPair.Value.CredentialsInfo.CACertificateIndex = -1;
                            configsToModify.Add(new KeyValuePair<int, DeviceConfig>(configPair.Key, configPair.Value));
                        }
                    }
                }
            }

            // Also returns true, with an empty list, when no config referenced the certificate and
            // no prompt was shown.
            return true;
        }

        /// <summary>
        /// Clears every certificate reference in config that points at one of the given IDs.
        /// </summary>
        private static void ClearCertReferences(DeviceConfig config, List<object> configIDs)
        {
            var l2tp = config as L2TP_IPSecCRTConfig;
            if (l2tp != null)
            {
                if (l2tp.UserCertificate != null && configIDs.Contains(l2tp.UserCertificate.ChosenIndex))
                {
                    l2tp.UserCertificate = null;
                }
                if (l2tp.CACertificate != null && configIDs.Contains(l2tp.CACertificate.ChosenIndex))
                {
                    l2tp.CACertificate = null;
                }
            }

            var w8021x = config as W8021xConfig;
            if (w8021x != null && w8021x.CredentialsInfo != null)
            {
                if (configIDs.Contains(w8021x.CredentialsInfo.UserCertificateIndex))
                {
                    w8021x.CredentialsInfo.UserCertificateIndex = -1;
                }
                if (configIDs.Contains(w8021x.CredentialsInfo.CACertificateIndex))
                {
                    w8021x.CredentialsInfo.CACertificateIndex = -1;
                }
            }
        }

        /// <summary>
        /// configID is an int for a device config or a string for a general config; only ints get
        /// the certificate check.
        /// </summary>
        public bool DeleteConfig(object configID, IWin32Window owner)
        {
            var configsToModify = new List<KeyValuePair<int, DeviceConfig>>();

            if (configID is int)
            {
                if (!CheckDeleteCertConfig((int)configID, out configsToModify))
                {
                    return false;
                }
            }

            var policiesWithEmptyContent = new Dictionary<string, object>();
            var policyIDs = _webService.GetDevicePolicyIdentities(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            // The default policy's ID is read so that it is never offered for removal when it
            // becomes empty.
            var defaultPolicyID = _webService.GetDefaultPolicyID(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            var prompted = false;

            foreach (var policyID in policyIDs)
            {
                var policy = _webService.GetDevicePolicy(policyID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription,
                    DeviceConfigInfo.PayloadSource.TargetDevice.All);

                if (policy.ConfigurationIDs.Contains(configID))
                {
                    // The prompt appears only at the first policy containing the config. A "No"
                    // there returns before any policy or certificate config is written.
                    if (!prompted)
                    {
                        var template = _services.GetLocalizedString("Message_ConfigNameUsedInPolicies");
                        var message = string.Format(template, configID is int ? _webService.GetDeviceConfigName((int)configID) : _webService.GetDeviceGeneralConfigName((string)configID));
                        var caption = _services.GetLocalizedString("Message_DefaultCaption");
                        var result = System.Windows.Forms.MessageBox.Show(message, caption, MessageBoxButtons.YesNo);

                        if (result == DialogResult.No)
                        {
                            return false;
                        }

                        prompted = true;
                    }

                    // A count of one before removal means this config was the policy's only entry.
                    // Such non-default policies are gathered as name to ID, and two of them with
                    // the same name would make Add throw.
                    if ((policy.ConfigurationIDs.Count() == 1) && (policyID != defaultPolicyID))
                    {
                        policiesWithEmptyContent.Add(_webService.GetDevicePolicyName(policyID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription),
                            policyID);
                    }

                    policy.ConfigurationIDs.Remove(configID);
                    // Each policy is saved as soon as the config is removed from it.
                    _webService.OverwriteDevicePolicy(policyID, policy, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
                }
            }

            foreach (var configPair in configsToModify)
            {
                _webService.OverwriteDeviceConfig(configPair.Key, configPair.Value);
            }

            if (policiesWithEmptyContent.Count > 0)
            {
                var deleteEmptyDialog = new DeleteEmptyPoliciesForm(policiesWithEmptyContent);

                deleteEmptyDialog.ShowDialog(owner);

                // The values are policy IDs boxed as objects, unboxed here as int; checked items
                // are deleted even when the dialog was closed with Cancel.
                foreach (int policyID in deleteEmptyDialog.PoliciesToDelete)
                {
                    _webService.DeleteDevicePolicy(policyID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
                }
            }

            // The config is deleted last, after every reference to it has been removed or cleared.
            if (configID is int)
            {
                _webService.DeleteDeviceConfig((int)configID);
            }
            else if (configID is string)
            {
                _webService.DeleteDeviceGeneralConfig((string)configID);
            }

            return true;
        }

        public bool DeleteConfigs(List<object> configIDs, IWin32Window owner)
        {
            // A single ID goes to DeleteConfig, which has its own per-policy prompt.
            if (configIDs.Count() == 1)
            {
                return DeleteConfig(configIDs[0], owner);
            }

            var certificateConfigsToModify = new List<KeyValuePair<int, DeviceConfig>>();

            // The first pass only collects changes: each integer ID may prompt about certificate
            // use, and any "No" or any ID that is neither int nor string returns false before
            // anything is written.
            foreach (var configID in configIDs)
            {
                List<KeyValuePair<int, DeviceConfig>> configsToModify = null;

                if (configID is int)
                {
                    if (!CheckDeleteCertConfig((int)configID, out configsToModify))
                    {
                        return false;
                    }

                    certificateConfigsToModify.AddRange(configsToModify);
                }
                else if (!(configID is string))
                {
                    return false;
                }
            }

            var configNames = new HashSet<string>();
            var policyNames = new Dictionary<string, object>();
            var policiesToModify = new Dictionary<int, MobileDevicePolicy>();

            var policyIDs = _webService.GetDevicePolicyIdentities(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            var defaultPolicyID = _webService.GetDefaultPolicyID(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);

            foreach (var configID in configIDs)
            {
                foreach (var policyID in policyIDs)
                {
                    // Policies already changed are reused from policiesToModify, so removals for
                    // several configs build up on one object. Example: policy {A, B, C} while
                    // deleting A and B; A's pass leaves {B, C}, and B's pass takes that cached
                    // copy and leaves {C}.
                    var policy = policiesToModify.ContainsKey(policyID) ? policiesToModify[policyID] : _webService.GetDevicePolicy(policyID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription,
                        DeviceConfigInfo.PayloadSource.TargetDevice.All);

                    if (policy.ConfigurationIDs.Contains(configID))
                    {
                        policy.ConfigurationIDs.Remove(configID);
                        policiesToModify[policyID] = policy;

                        configNames.Add(configID is int ? _webService.GetDeviceConfigName((int)configID) : _webService.GetDeviceGeneralConfigName((string)configID));

                        if (policyID != defaultPolicyID)
                        {
                            var foundAllConfigs = true;

                            // A non-default policy is offered for removal when every entry still
                            // in it is also being deleted, which includes a policy left with no
                            // entries. Example: policy {A, B} while deleting {A, B} is offered
                            // after A's pass, because B remains and B is in the list.
                            foreach (var id in policy.ConfigurationIDs)
                            {
                                if (!configIDs.Contains(id))
                                {
                                    foundAllConfigs = false;
                                    break;
                                }
                            }

                            if (foundAllConfigs)
                            {
                                // Keyed by policy.Name through the indexer, so a policy found
                                // again on a later pass overwrites its entry instead of throwing.
                                policyNames[policy.Name] = policyID;
                            }
                        }
                    }
                }
            }

            // One combined prompt lists each distinct config name on its own line after a blank
            // line. It is shown even when none of the configs is in a policy.
            var configNamesTemplate = _services.GetLocalizedString("Message_ConfigNamesUsedInPolicies") + "\n";
            var caption = _services.GetLocalizedString("Message_DefaultCaption");

            foreach (var configName in configNames)
            {
                configNamesTemplate = configNamesTemplate + "\n" + configName;
            }

            if (System.Windows.Forms.MessageBox.Show(configNamesTemplate, caption, MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return false;
            }

            // Reached only after all prompts were answered Yes. Certificate users are saved first,
            // then policies, then the empty-policy dialog runs, and the configs are deleted last.
            foreach (var configPair in certificateConfigsToModify)
            {
                ClearCertReferences(configPair.Value, configIDs);
                _webService.OverwriteDeviceConfig(configPair.Key, configPair.Value);
            }

            foreach (var policyPair in policiesToModify)
            {
                _webService.OverwriteDevicePolicy(policyPair.Key, policyPair.Value, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            }

            if (policyNames.Count > 0)
            {
                var deleteEmptyDialog = new DeleteEmptyPoliciesForm(policyNames);

                deleteEmptyDialog.ShowDialog(owner);

                foreach (int policyID in deleteEmptyDialog.PoliciesToDelete)
                {
                    _webService.DeleteDevicePolicy(policyID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
                }
            }

            foreach (var configID in configIDs)
            {
                if (configID is int)
                {
                    _webService.DeleteDeviceConfig((int)configID);
                }
                else if (configID is string)
                {
                    _webService.DeleteDeviceGeneralConfig((string)configID);
                }
            }

            return true;
        }
    }
}
