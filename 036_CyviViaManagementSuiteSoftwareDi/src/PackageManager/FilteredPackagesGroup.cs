/*
 * A console group listing package summaries. Every constructor gives it the same "All packages"
 * caption and icon; only the view filter and the dependent-package flag differ. Each read of Items
 * queries the database twice: once for every package type, then for summaries of all those types
 * narrowed by the filter, the current user and the dependent flag. Each summary is wrapped in a
 * PackageNode. OnShowListItems appends these nodes to the list.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.SWD.Package.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.FilteredPackages;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	/// <summary>
	/// Summary description for FilteredPackagesGroup.
	/// </summary>
	public class FilteredPackagesGroup : CyviVia.ManagementSuite.WinConsole.Groups.Group
	{
		/// <summary>
		/// Defaults used by the parameterless constructor: dependent packages shown and no
		/// filtering (ALL).
		/// </summary>
		bool _showDependentPackages = true;
        VIEW_FILTERS _filter = VIEW_FILTERS.ALL;
		public FilteredPackagesGroup() : base (L10n.GetString("RootNode.AllPackages"), (int)CyviVia.ManagementSuite.SoftwareDistribution.Business.Images.ImageIndex.PkgManager, (int)CyviVia.ManagementSuite.SoftwareDistribution.Business.Images.ImageIndex.PkgManager)
		{
		}

		public FilteredPackagesGroup(VIEW_FILTERS filter): base (L10n.GetString("RootNode.AllPackages"), (int)CyviVia.ManagementSuite.SoftwareDistribution.Business.Images.ImageIndex.PkgManager, (int)CyviVia.ManagementSuite.SoftwareDistribution.Business.Images.ImageIndex.PkgManager)
		{
			_filter = filter;
		}
        public FilteredPackagesGroup(VIEW_FILTERS filter, bool showDependentPackages)
            : base(L10n.GetString("RootNode.AllPackages"), (int)CyviVia.ManagementSuite.SoftwareDistribution.Business.Images.ImageIndex.PkgManager, (int)CyviVia.ManagementSuite.SoftwareDistribution.Business.Images.ImageIndex.PkgManager)
		{
			_filter = filter;
			_showDependentPackages = showDependentPackages;
		}

        
		/// <summary>
		/// Adds to the caller's list instead of replacing it, so the caller controls clearing.
		/// </summary>
		protected override void OnShowListItems (ArrayList items)
		{
			items.AddRange(Items);
		}

		protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			PackageGroup.AddColumnsForPackageList(listView);
		}

		/// <summary>
		/// Not cached: each access re-queries types and summaries, so callers that read it twice
		/// pay for two round trips.
		/// </summary>
		public virtual ArrayList Items
		{
			get 
			{
				System.Collections.Generic.List<TYPES> types = new System.Collections.Generic.List<TYPES>();
				PackageTypes[] packageTypes = PackageTypes.GetTypes(Global.ConnectionString);
				foreach (PackageTypes t in packageTypes)
				{
					types.Add(t.Type);
				}
				ArrayList alSummaries = new ArrayList();
				// Passes every known type, so only the filter, user ID and dependent flag narrow
				// the result.
				PackageSummary [] summaries = PackageSummaries.GetSummaries(Global.ConnectionString, types, _filter, Global.MainForm.User.ID, 0, _showDependentPackages);
				foreach (PackageSummary summary in summaries)
				{
					alSummaries.Add(new CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.FilteredPackages.PackageNode(summary));
				}
				return alSummaries;
			}
		}
		
		/// <summary>
		/// Enables the console's search for this group.
		/// </summary>
		public override bool CanSearch
		{
			get { return true; }
		}

	}
}
