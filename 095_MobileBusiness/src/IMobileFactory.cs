/*
 * Contract for the object that MobileFactory.Get returns, through which BESCredentials reaches the
 * security provider and the command database. It gives out the application's security provider and
 * one data-store object for each kind of stored data. Some are exposed as properties and others
 * through methods.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using Mobile.Business.Database;
using Mobile.Public;

namespace Mobile.Business
{
    public interface IMobileFactory
    {
        /// <summary>
        /// Return the security provider for the application.
        /// </summary>
        ISecurityProvider SecurityProvider { get; }

        /// <summary>
        /// Return a CommandDB object of the configured type.
        /// </summary>
        ICommandsDb CommandDb { get; }

        /// <summary>
        /// Return a ComputersDb object of the configured type.
        /// </summary>
        IComputersDb ComputersDb { get; }

        /// <summary>
        /// Return an ADEntry DB object of the configured type.
        /// </summary>
        IADEntryDb ADEntryDb { get; }

        /// <summary>
        /// Return an ADEntry Policy Assignment DB object of the configured type.
        /// </summary>
        IADEntryPoliciesDb ADEntryPoliciesDb { get; }

        /// <summary>
        /// The only accessor that takes arguments: the display name and the description for the
        /// default policy.
        /// </summary>
        IDevicePolicySettingsDb GetDevicePolicySettingsDb(string prettyDefaultPolicyName, string prettyDefaultPolicyDescription);

        IDeviceConfigSettingsDb DeviceConfigSettingsDb();

        IConnectionRuleDb GetConnectionRuleDb();

        IADEntryExceptionsDb GetADEntryExceptionsDb();

        IMailboxExceptionDb GetMailboxExceptionDb();

        IMailboxRuleListDb GetMailboxRuleListDb();
    }
}
