/*
 * Maps each HelpTopics value to the name of a web help page, using a lookup table that the static
 * constructor fills once before any call to GetHelpFile.
 */
using System;
using System.Collections.Specialized;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for HelpTopic wrapper around web help file.
	/// </summary>
	public class HelpTopic
	{
		static HelpTopic()
		{
			_topics = new HybridDictionary();
			_topics.Add( HelpTopics.ScheduledTasks, "hlp_sdtask_pane" );
			_topics.Add ( HelpTopics.DistributionPackages, "hlp_sdbuild_pane" );
			_topics.Add ( HelpTopics.DeliveryMethods, "hlp_sddelivery_pane" );
			_topics.Add ( HelpTopics.DirectoryManager, "hlp_ldap_directories" );
			_topics.Add ( HelpTopics.LDAPTargets, "hlp_ldap_target_list" );
			_topics.Add ( HelpTopics.LDAPQueries, "hlp_ldap_queries" );
		}

		public static string GetHelpFile( HelpTopics topic )
		{
			// Topics that are not in the table fall back to this generic page name, so callers
			// always get a non-null string back.
			string helpFile = "hlp_am_unknown";
			if (_topics.Contains(topic))
			{
				helpFile = _topics[topic].ToString();
			}

			return helpFile;
		}


		static private HybridDictionary _topics;
	}
}
