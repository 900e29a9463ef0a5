/*
 * Gives the business layer one object that supplies a security provider and every data store, with
 * a static slot that tests can fill to swap it. Get returns the stored substitute if one is set,
 * otherwise a new MobileFactory on each call. Each store comes from its own type's GetInstance
 * call.
 */
using Mobile.Business.Database;
using Mobile.Public;

namespace Mobile.Business
{
    public class MobileFactory : IMobileFactory
    {
        #region Singleton

        /// <summary>
        /// Stays null until Set assigns it, because Get never stores what it creates.
        /// </summary>
        private static IMobileFactory _mobileFactory;

        /// <summary>
        /// Protected, so code outside this class and its subclasses must obtain an instance through
        /// Get.
        /// </summary>
        protected MobileFactory() { }

        /// <summary>
        /// With no Set call, two Get calls return two distinct MobileFactory objects; after Set(x),
        /// both return x.
        /// </summary>
        public static IMobileFactory Get()
        {
            if (_mobileFactory != null)
            { return _mobileFactory; }
            else
            { return new MobileFactory(); }
        }

        [System.Obsolete("Use only for unit tests")]
        public static void Set(IMobileFactory mobileFactory)
        {
            // Passing null makes Get go back to creating a new MobileFactory on each call.
            _mobileFactory = mobileFactory;
        }

        #endregion Singleton

        #region IMobileFactory Members
        public ISecurityProvider SecurityProvider
        {
            // Each read builds a new SecurityProvider, so two reads never return the same object.
            get { return new SecurityProvider(); }
        }

        public ICommandsDb CommandDb
        {
            get { return CommandsDb.GetInstance(); }
        }

        public IComputersDb ComputersDb
        {
            get { return Mobile.Business.Database.ComputersDb.GetInstance(); }
        }

        public IADEntryDb ADEntryDb
        {
            get { return Mobile.Business.Database.ADEntryDb.GetInstance(); }
        }

        public IADEntryPoliciesDb ADEntryPoliciesDb
        {
            get { return Mobile.Business.Database.ADEntryPoliciesDb.GetInstance(); }
        }

        /// <summary>
        /// Both names are passed unchanged to DevicePolicySettingsDb.GetInstance.
        /// </summary>
        public IDevicePolicySettingsDb GetDevicePolicySettingsDb(string prettyDefaultPolicyName, string prettyDefaultPolicyDescription)
        {
            return DevicePolicySettingsDb.GetInstance(prettyDefaultPolicyName, prettyDefaultPolicyDescription);
        }

        public IDeviceConfigSettingsDb DeviceConfigSettingsDb()
        {
            return Mobile.Business.Database.DeviceConfigSettingsDb.GetInstance();
        }

        public IConnectionRuleDb GetConnectionRuleDb()
        {
            return ConnectionRuleDb.GetInstance();
        }

        public IADEntryExceptionsDb GetADEntryExceptionsDb()
        {
            return ADEntryExceptionsDb.GetInstance();
        }

        public IMailboxExceptionDb GetMailboxExceptionDb()
        {
            return MailboxExceptionDb.GetInstance();
        }

        public IMailboxRuleListDb GetMailboxRuleListDb()
        {
            return MailboxRuleListDb.GetInstance();
        }
        #endregion
    }
}
