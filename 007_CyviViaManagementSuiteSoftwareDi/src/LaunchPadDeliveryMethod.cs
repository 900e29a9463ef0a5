/*
 * Returns the id of the delivery method with the given name and creates it with fixed pull
 * settings when the lookup fails. The lookup constructor signals that the method is absent with
 * DeliveryMethodNotFoundException. Only that exception leads to creation, so other failures reach
 * the caller.
 */
using System;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class LaunchPadDeliveryMethod
    {
        public static int GetDeliveryMethodId(string name, string description)
        {
            CyviViaDatabase connection = CyviViaDatabase.Get();
            DeliveryMethod method;

            try
            {
                // The same value 1 is used as ConsoleUserIdn when the method is created below.
                method = new DeliveryMethod(connection.ConnectionString, name, 1);
            }
            catch (DeliveryMethodNotFoundException)
            {
                // we need to create the delivery method for software delivery
                method = new DeliveryMethod(connection.ConnectionString);

                // set the name
                method.Name = name;

                // description
                method.Description = description;

                // pull
                method.Type = DELIVERY_METHODS.PULL;

                // reboot options (if needed)
                method.RebootOption = REBOOT_OPTIONS.IF_NEEDED;

                // dont use multicast
                method.UseMulticast = false;

                // wan
                method.BandwidthOption = BANDWIDTH.WAN;

                // periodic
                method.APMType = APMAPI_POLICY_TYPE.POLICY_PERIODIC;

                // twice a day
                method.APMFrequency = APMAPI_FREQUENCY.TWICE_A_DAY;

                // once a day
                method.APMPeriodicPeriod = 86400;

                // hide all - false, business rule, we do not want to hide this
                method.HideAllFeedback = false;

                // allow canceling this is set by the deliver server agent
                method.AllowCancel = false;

                // display result to user - set by deliver server agent
                method.DisplayResultToUser = false;

                // console user 1
                method.ConsoleUserIdn = 1;

                // client downgrade
                method.ClientDowngrade = false;

                // sad percentage to 50
                method.SADPercentage = 50;

                // update the table
                method.Commit();
            }

            // For a new method, Id is read after Commit. The description is used only on creation,
            // so an existing method keeps its own.
            return method.Id;
        }
    }
}
