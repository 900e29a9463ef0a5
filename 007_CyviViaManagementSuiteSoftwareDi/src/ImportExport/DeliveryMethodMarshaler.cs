/*
 * Serializes one DeliveryMethod to an XML string, as PackageMarshaler does a package: a DeliveryMethod
 * element with one child element for each setting the client's policy needs.
 */
using System.Xml;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport
{
	public class DeliveryMethodMarshaler
	{
		protected static readonly string[] DeliveryMethodAttributes = { "Name", "Description", "Type", "Guid",
			"APMType", "APMFrequency", "APMPeriodicPeriod", "APMStartNow", "RebootOption", "BandwidthOption",
			"HideAllFeedback", "AllowCancel", "AllowUserDelay", "DelayUntilLogin", "WaitForUserResponse",
			"UnlimitedDeferrals", "MaximumNumberOfDeferrals", "DefaultTimeoutAction", "DeferralSnoozeTime",
			"DisplayResultToUser", "AllowOfflineInstall", "RunFromSource" };

		public static DeliveryMethodMarshaler GetInstance()
		{
			return new DeliveryMethodMarshaler();
		}

		protected DeliveryMethodMarshaler()
		{
		}

		public string Marshal(DeliveryMethod method)
		{
			XmlDocument document = new XmlDocument();
			XmlNode methodNode = document.CreateElement("DeliveryMethod");
			XmlPorterHelper.FillXmlNode(document, ref methodNode, method, method.GetType(), DeliveryMethodAttributes);
			return XmlPorterHelper.MarshalXmlNode(methodNode);
		}
	}
}
