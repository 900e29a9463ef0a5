/*
 * Deletes device policies through the web service, warning the user when a policy is still
 * assigned to a built-in directory entry. Calls that take names resolve them to IDs by scanning
 * every policy and then use the ID-based methods. A single ID gets a per-policy prompt in
 * DeletePolicy(int); several IDs get either that prompt through recursion, when exactly one is in
 * use, or one combined prompt listing all in-use names. A "No" answer returns false before
 * anything is deleted, and true means the delete calls were made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Mobile.Public;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    public class PolicyDeletion
    {
        private IMobileServices _services;
        private IMobileWebService _webService;

        /// <summary>
        /// Both localized strings are read once here and passed with every web-service policy call
        /// below.
        /// </summary>
        private string _prettyDefaultPolicyName;
        private string _prettyDefaultPolicyDescription;

        public PolicyDeletion(IMobileServices services)
        {
            _services = services;
            _webService = _services.GetMobileWSInstance();

            _prettyDefaultPolicyName = _services.GetLocalizedString("Value_PrettyDefaultPolicyName");
            _prettyDefaultPolicyDescription = _services.GetLocalizedString("Value_PrettyDefaultPolicyDescription");
        }

        public bool DeletePolicies(string[] policyNames)
        {
            // Every policy ID is fetched and named one call at a time; an ID is kept when its name
            // is in the list, so names matching several policies add all of them, and names
            // matching none add nothing.
            var deletionIDs = _webService.GetDevicePolicyIdentities(_prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            var idsListToDelete = new List<int>();
            string policyName;

            foreach (var id in deletionIDs)
            {
                policyName = _webService.GetDevicePolicyName(id, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);

                if (policyNames.Contains(policyName))
                {
                    idsListToDelete.Add(id);
                }
            }

            // An empty array reaches the multi-ID path, finds nothing in use and returns true
            // without deleting anything.
            return DeletePolicies(idsListToDelete.ToArray());
        }

        public bool DeletePolicy(string policyName)
        {
            return DeletePolicies(new string[] { policyName });
        }

        public bool DeletePolicy(int policyID)
        {
            // The first built-in entry using this policy triggers one prompt, and the break keeps
            // further matching entries from asking again.
            var ids = _webService.GetActiveDirectoryEntryIDsWithPolicy(ADTypeFilter.BuiltInEntries);

            foreach (var id in ids)
            {
                var polID = _webService.GetActiveDirectoryPolicyID(id);

                if (polID == policyID)
                {
                    var template = _services.GetLocalizedString("Message_PolicyInUsePrompt");
                    var message = string.Format(template, _webService.GetDevicePolicyName(policyID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription));
                    var caption = _services.GetLocalizedString("Message_DefaultCaption");
                    var result = MessageBox.Show(message, caption, MessageBoxButtons.YesNo);

                    if (result == DialogResult.No)
                    {
                        return false;
                    }

                    break;
                }
            }

            // Reached when no built-in entry uses the policy or the user answered Yes.
            _webService.DeleteDevicePolicy(policyID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            return true;
        }

        public bool DeletePolicies(int[] policyIDs)
        {
            var count = policyIDs.Count();

            // One ID goes to DeletePolicy(int) so the user gets the per-policy wording.
            if (count == 1)
            {
                return DeletePolicy(policyIDs[0]);
            }

            var ids = _webService.GetActiveDirectoryEntryIDsWithPolicy(ADTypeFilter.BuiltInEntries);
            var policyNamesInUse = new HashSet<string>();
            // Ends up holding the ID of the last in-use policy found, which is the in-use policy
            // itself when exactly one name is collected.
            int defaultPolicyID = 0;

            foreach (var id in ids)
            {
                var polID = _webService.GetActiveDirectoryPolicyID(id);

                if (policyIDs.Contains(polID))
                {
                    policyNamesInUse.Add(_webService.GetDevicePolicyName(polID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription));
                    defaultPolicyID = polID;
                }
            }

            // Example: IDs {3, 5, 7} with only 5 in use; 5 is deleted by ID, which prompts
            // through DeletePolicy(int), then {3, 7} recurse, find nothing in use and are deleted;
            // declining returns false with none deleted.
            if (policyNamesInUse.Count == 1)
            {
                if (DeletePolicy(defaultPolicyID))
                {
                    var adjustedPolicies = new List<int>();

                    foreach (var polID in policyIDs)
                    {
                        if (polID != defaultPolicyID)
                        {
                            adjustedPolicies.Add(polID);
                        }
                    }

                    return DeletePolicies(adjustedPolicies.ToArray());
                }

                return false;
            }

            if (policyNamesInUse.Count > 1)
            {
                // The HashSet keeps each in-use name once even when several entries share a
                // policy; names follow the header after a blank line, one per line.
                var policyNames = _services.GetLocalizedString("Message_PoliciesInUsePrompt") + "\n";

                foreach (var policyName in policyNamesInUse)
                {
                    policyNames = policyNames + "\n" + policyName;
                }

                var caption = _services.GetLocalizedString("Message_DefaultCaption");
                var result = MessageBox.Show(policyNames, caption, MessageBoxButtons.YesNo);

                if (result == DialogResult.No)
                {
                    return false;
                }
            }

            // Reached when nothing is in use or the user confirmed, and deletes every given ID in
            // order.
            foreach (var polID in policyIDs)
            {
                _webService.DeleteDevicePolicy(polID, _prettyDefaultPolicyName, _prettyDefaultPolicyDescription);
            }

            return true;
        }
    }
}
