/*
 * Declares a delegate that returns preferred server tree nodes, and the set of image indexes used
 * by the file replication tree.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI
{
	public delegate List<IndividualPreferredServerNode> GetAssociatedPreferredServersDelegate();

	/// <summary>
	/// Values count up from 0 in declaration order, so inserting or reordering a member changes the
	/// number of every member after it.
	/// </summary>
	public enum FRImagesEnum
	{
		sources_folder=0,
		preferred_server_no_sources_with_replicator,
		preferred_server_folder,
		preferred_server_no_sources_no_replicator,
		replicators,
		individualPolicy,
		
		//Job images
		jobs,
		job,
		sources,
		preferred_server_with_sources_no_replicator,
		preferred_server_with_sources_with_replicator,
		job_paused,
		job_in_progress,
		job_cancelled,
		job_succeeded,
		job_failed
	}
}
