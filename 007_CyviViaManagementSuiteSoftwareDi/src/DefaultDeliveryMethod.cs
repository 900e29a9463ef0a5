/*
 * Finds the delivery method to use when a task asks for the default, loading it from the database
 * on first use. GetDefaultDeliveryMethod fetches all push-and-pull methods for the stored
 * connection string and takes the first one whose settings match a fixed profile. If none matches,
 * it falls back to the first method in the list. The Id and Name properties read through
 * DefaultDM, so reading either one triggers the load, and they give 0 or an empty string when no
 * method is found.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for DefaultDeliveryMethod.
	/// </summary>
	public class DefaultDeliveryMethod
	{
        #region Private Properties
        /// <summary>
        /// Cache filled by DefaultDM; it stays null until a lookup succeeds.
        /// </summary>
        private DeliveryMethod      _defaultDeliveryMethod;
        /// <summary>
        /// Set only by the constructor and read by GetDeliveryMethodsByType on each query.
        /// </summary>
        private String              DBConnectionString { get; set; }
        #endregion

        #region Public Properties
        /// <summary>
        /// Commonly used by other callers to get the default's Id.  We need to leave the DefaultMethodID
        /// as 0 when we really mean "default."  The TaskEditorControl uses this DefaultMethodID to save the
        /// SCHEDULETASK schema which has DeliveryMethod ID defaulted to 0 to imply "default."  It would
        /// be bad if this DefaultDeliveryMethod could not find a default method in the database, was it to return
        /// 0 (Id 0 typically equates to default).  So callers can get the underlying default method Id by
        /// using this property as opposed to grabbing DefaultMethodID.
        /// </summary>
        public Int32 DefaultDeliveryMethodId
        {
            get
            {
                if (DefaultDM == null)
                    return 0;
                return DefaultDM.Id;
            }
        }

        public String DefaultDeliveryMethodName
        {
            get
            {
                if (DefaultDM == null)
                    return string.Empty;
                return DefaultDM.Name;
            }
        }

        /// <summary>
        /// Used to retrieve the true default DeliveryMethod, or the default
        /// delivery method to use if the user chooses 0 (eg default) when executing a task.
        /// 
        /// This property will either return an underlying private delivery method, or a new
        /// default delivery method loaded from the database.
        /// </summary>
        public DeliveryMethod DefaultDM
        {
            get
            {
                // A null result is not cached, so while the database holds no push-and-pull method
                // every access queries it again.
                if (_defaultDeliveryMethod == null)
                    _defaultDeliveryMethod = GetDefaultDeliveryMethod();
                return _defaultDeliveryMethod;
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Static GetInstance method to adhere to tier2 rules.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <returns></returns>
        public static DefaultDeliveryMethod GetInstance(String connectionString)
        {
            return new DefaultDeliveryMethod(connectionString);
        }

        /// <summary>
        /// This constructor is private to enforce
        /// that the object must be created via the GetInstance method
        /// </summary>
        /// <param name="connectionString"></param>
        private DefaultDeliveryMethod(String connectionString)
        {
            DBConnectionString = connectionString;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Examines a DeliveryMethod to check if it is the "hard-coded" DefaultDeliveryMethod/
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        private Boolean IsDefaultDeliveryMethod(DeliveryMethod method)
        {
            // A null method never counts as the default.
            if (method == null)
                return false;
            // All seven settings must match. For example, a push-and-pull method with WAN
            // bandwidth 50 but LAN bandwidth 80 is not the default.
            return (method.Type == DELIVERY_METHODS.PUSH_AND_PULL
                && method.APMType == APMAPI_POLICY_TYPE.POLICY_CACHE
                && method.APMFrequency == APMAPI_FREQUENCY.OBJECT_TYPE_NOTIFY_SERVICE_ONLY
                && method.AllowedBandwidthWAN == 50
                && method.AllowedBandwidthLAN == 75
                && method.RunFromSource == false
                && method.HideAllFeedback == true);
        }


        private ArrayList GetDeliveryMethodsByType(DELIVERY_METHODS methodType)
        {
            // DeliveryMethodTypes is built on each call, so each lookup reads the database again.
            DeliveryMethodTypes m = new DeliveryMethodTypes(DBConnectionString, methodType);
            return m.GetMethods();
        }

        /// <summary>
        /// Loads the DeliveryMethod which we expect to be the "hard-coded" DefaultDeliveryMethod.
        /// </summary>
        /// <returns></returns>
        private DeliveryMethod GetDefaultDeliveryMethod()
        {
            // Eventually there could be multiple default push-and-pull delivery methods passed back so they
            // need to be reviewed for an exact match against the default delivery method.  If it can't be found,
            // by chance, send the first push and pull
            var push_and_pullTypes = GetDeliveryMethodsByType(DELIVERY_METHODS.PUSH_AND_PULL);
            DeliveryMethod defaultMethod = null;
            // The loop stops at the first match, so when several methods fit the profile, the one
            // listed first wins.
            foreach (DeliveryMethod method in push_and_pullTypes)
            {
                if (IsDefaultDeliveryMethod(method))
                {
                    defaultMethod = method;
                    break;
                }
            }
            // With no exact match the first push-and-pull method is used; an empty list leaves the
            // result null.
            if (defaultMethod == null && push_and_pullTypes != null && push_and_pullTypes.Count > 0)
                defaultMethod = push_and_pullTypes[0] as DeliveryMethod;
            return defaultMethod;
        }
        #endregion
    }
}
