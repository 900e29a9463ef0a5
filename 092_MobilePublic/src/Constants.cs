/*
 * Holds the two fixed labels, Mobile Agent and Agentless Mobile, as shared constants.
 */
using System;

namespace Mobile.Public
{
	public class Constants
	{
		public const String AGENT_MOBILE = "Mobile Agent";
		public const String AGENTLESS = "Agentless Mobile";
	} 
}
