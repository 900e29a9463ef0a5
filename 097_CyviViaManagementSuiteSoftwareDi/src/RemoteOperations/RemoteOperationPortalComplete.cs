/*
 * Closes a policy on the client once its package ran: records it as done for the delivery method,
 * with the policy type, frequency and period that decide whether and when it runs again.
 */
using CyviVia.ManagementSuite.Database;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	class RemoteOperationPortalComplete : RemoteOperationBase
	{
		public static RemoteOperation GetInstance(int deliveryMethodId, APMAPI_POLICY_TYPE policyType, APMAPI_FREQUENCY frequency, int period)
		{
			return new RemoteOperationPortalComplete(deliveryMethodId, policyType, frequency, period);
		}

		private readonly int _methodId;
		private readonly string _policyType;
		private readonly string _frequency;
		private readonly int _period;

		protected RemoteOperationPortalComplete(int deliveryMethodId, APMAPI_POLICY_TYPE policyType, APMAPI_FREQUENCY frequency, int period)
		{
			_methodId = deliveryMethodId;
			_policyType = policyType.ToString().ToLower();
			_frequency = frequency.ToString();
			_period = period;
		}

		public override string Type
		{
			get { return "Policy.PortalComplete"; }
		}

		public override string Identifier
		{
			get { return "SWD.PortalComplete." + _methodId; }
		}

		public override string Marshal()
		{
			return "\n<portalcomplete>\n"
				+ XmlConversion.ConvertToXml("RecommendedOrOptional", _policyType) + "\n"
				+ XmlConversion.ConvertToXml("PolicyType", _frequency) + "\n"
				+ XmlConversion.ConvertToXml("PolicyPeriod", _period) + "\n"
				+ "</portalcomplete>\n";
		}

		public override bool Optional
		{
			get { return false; }
		}
	}
}
