/*
 * Marks a web method to run through SoapCompressionExtension, with a settable priority among that
 * method's SOAP extensions.
 */
using System;
using System.Web.Services.Protocols;

namespace Selmelin.SoapCompression
{
	[AttributeUsage(AttributeTargets.Method)]
	public class SoapCompressionAttribute : SoapExtensionAttribute
	{
		private int m_Priority = 0;

		public override Type ExtensionType { get { return typeof(SoapCompressionExtension); } }
		public override int Priority { get { return m_Priority; } set { m_Priority = value; } }
	}
}
