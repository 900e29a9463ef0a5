/*
 * Shows one preferred server as a list row, exposing its record's fields as columns and picking
 * one of four icons from whether it has source paths and a relay. Its context menu copies the
 * union of the selected servers' source paths into the shared TreeListNode.CutCopyNodes clipboard
 * and pastes that clipboard into the selected servers. It also starts copying by grouping the
 * selected servers by relay and sending each relay one server-side script command that lists its
 * target server IDs. Each menu handler is called once per selected node but acts only for the call
 * marked bFirstHandler, and then covers every node in args.Nodes. Edits made through paste or the
 * properties panel recompute the icon and redraw the row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.FileReplUI
{
#region IndividualPreferredServerNode
	public class IndividualPreferredServerNode : TreeListNode
	{
		private PreferredServer _currentPreferredServer;

		public bool CanCopySourcePath = false;
		public bool CanPasteSourcePath = true;

		/// <summary>
		/// ps must not be null: the name and icon are read from it at once.
		/// </summary>
		public IndividualPreferredServerNode( PreferredServer ps )
		{
			CurrentPreferredServer = ps;
			Text = ps.Name;
			SetImageIndex();
		}

		public PreferredServer CurrentPreferredServer
		{
			get{ return _currentPreferredServer; }
			set{ _currentPreferredServer = value; }
		}

		/// <summary>
		/// Reads and writes go straight through to the wrapped record, so setting ID changes the
		/// record itself.
		/// </summary>
		public override int ID{ get{ return _currentPreferredServer.ID; } set {_currentPreferredServer.ID = value;} }
		public string ServerName{ get{ return CurrentPreferredServer.Name; } }
		public string Description{ get{ return CurrentPreferredServer.Description; } }
		public string LastSavedBy{ get{ return CurrentPreferredServer.LastSavedBy; } }
		public string ConnectAs{ get{ return CurrentPreferredServer.UsernameInDBOptional; } }

		/// <summary>
		/// Joins the source path names with ", " and cuts the text short once it passes 250
		/// characters, keeping the column readable.
		/// </summary>
		public string SourcePaths
		{
			get
			{
				String sSourcePaths = "";
				for( int i=0; i < _currentPreferredServer.SourcePaths.Count; i++ )
				{
					FileReplSourcePath node = _currentPreferredServer.SourcePaths[i] as FileReplSourcePath;
					if( sSourcePaths.Length > 0 )
						sSourcePaths += ", ";
					// The length is checked after the separator is added, so cut text ends in ",
					// ...". With 9-character names, k names take 11k-2 characters; 22 names give
					// 242 plus ", " = 244, so a 23rd is added, while 23 names plus ", " give 253,
					// so "..." ends the text after 23 names.
					if( sSourcePaths.Length > 250 )
					{
						sSourcePaths += "...";	// too many to show!!
						return sSourcePaths;
					}
					sSourcePaths += node.Name;
				}
				return sSourcePaths;
			}
		}

		public int SourcePathCount
		{
			get{ return _currentPreferredServer.SourcePathCount; }
		}

		public string Replicator{ get{ return CurrentPreferredServer.ReplicatorName; } }

		public string LastSavedDate
		{
			get
			{ 
				// DateTime.MinValue marks a record that was never saved, and it shows as an empty
				// cell (null) rather than a year-one date.
				if( CurrentPreferredServer.LastSavedDate != DateTime.MinValue )
					return CurrentPreferredServer.LastSavedDate.ToString( "G", System.Globalization.CultureInfo.CurrentCulture );
				return null;
			}
		}
		public string SourceCore{ get{ return CurrentPreferredServer.SourceCore; } }
		public int Revision{ get{ return CurrentPreferredServer.Revision; } }

		protected override void OnProperties()
		{
			// The icon and row are refreshed after the panel call so that any change made there to
			// the source paths or the relay shows in the list.
			FileReplForm.LaunchPreferredServerPanel( CurrentPreferredServer );
			SetImageIndex();
			this.ListView.UpdateItem(this);
		}

		public override void ShowContextMenu(WinConsoleContextMenu menu)
		{
			base.ShowContextMenu (menu);

			// Nodes with no Parent get no default menu item.
			if( Parent == null )
				menu.DefaultItem = null;
		
		}

		public override bool CanProperties
		{
			get { return true; }
		}

		protected override bool CanItemPaste
		{
			get 
			{
				// Blocks the base paste path; source paths are pasted only through the Paste
				// Source Paths menu item.
				return false; // Can copy but not paste
			}
		} 

		protected bool ClipboardContainsSourcePaths
		{
			get
			{
				if( null == TreeListNode.CutCopyNodes || 0 == TreeListNode.CutCopyNodes.Count )
					return false;

				// Only the first clipboard entry is tested, so a mixed clipboard counts as source
				// paths when it begins with one.
				if( TreeListNode.CutCopyNodes[0] is SourcePathNode )
					return true;

				return false;
			}
		}

		public override bool HasRight
		{
			get 
			{
				DALSALORRights[] rightsToTest = new DALSALORRights[1];
				rightsToTest[0] = DALSALORRights.RIGHT_SETTYP;
				// Every menu item below is enabled only when the user holds RIGHT_SETTYP.
				return ResolutionFactory.CheckRights(rightsToTest);
			}
		}

		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{
			menu.Add("@"+CyviVia.ManagementSuite.FileReplBiz.Strings.MenuItem_CopySourcePaths, new EventHandler(HandleCopySourcePaths), true, HasRight);
			menu.Add("@"+CyviVia.ManagementSuite.FileReplBiz.Strings.MenuItem_PasteSourcePaths, new EventHandler(HandlePasteSourcePaths), true, (ClipboardContainsSourcePaths && HasRight));
			menu.Add("-");
			
			menu.Add("@"+CyviVia.ManagementSuite.FileReplBiz.Strings.MenuItem_ReplicateNow,new EventHandler(HandleReplicateNow), true, HasRight );
			// Reuses the form's own schedule menu item for its text and click handler, so both
			// entry points behave the same.
			menu.Add("@"+FileReplForm.CurrentInstance.menuItemScheduleReplicate.Text, new EventHandler(FileReplForm.CurrentInstance.menuItemScheduleReplicate_Click), true, HasRight);
		}

		protected void HandleReplicateNow(object sender, EventArgs e)
		{
			WinconsoleEventArgs args = e as WinconsoleEventArgs;
			if( args == null )
				return;

			// Without this guard, each selected node would send the same commands again.
			if( ! args.bFirstHandler )
				return;

			// Maps relay ID to the server IDs it must serve. For example, servers 4 and 7 on relay
			// 12 and server 9 on relay 15 give {12:[4,7], 15:[9]}, which means two commands.
			Dictionary<int,List<int>> dReplInt2SvrQueue = new Dictionary<int,List<int>>();
			foreach (IndividualPreferredServerNode node in args.Nodes)
			{
				// Servers whose relay is missing or not positive are skipped; the warning below
				// appears only when every selected server was skipped.
				if( node.CurrentPreferredServer.Replicator_Idn.HasValue &&
					node.CurrentPreferredServer.Replicator_Idn.GetValueOrDefault() > 0 )
				{
					List<int> ltServerPool;
					if (!dReplInt2SvrQueue.TryGetValue(node.CurrentPreferredServer.Replicator_Idn.Value, out ltServerPool))
					{
						ltServerPool = new List<int>();
						dReplInt2SvrQueue[node.CurrentPreferredServer.Replicator_Idn.Value] = ltServerPool;
					}
					ltServerPool.Add(node.ID);
				}

			}
			if (dReplInt2SvrQueue.Count == 0)
			{
				MessageBox.Show(FileReplBiz.Strings.Message_CantReplicateWithoutReplicator, FileReplBiz.Strings.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			foreach( int iRepl in dReplInt2SvrQueue.Keys )
			{
				ComputerWithNoGroupMenuOptions repl = ComputerWithNoGroupMenuOptions.Load( iRepl );
				// A relay that fails to load is skipped, and its servers get no command.
				if (repl != null)
				{
					String strTargetList = "";
					foreach( int iTarget in dReplInt2SvrQueue[iRepl])
						strTargetList = strTargetList + iTarget.ToString() + ",";
					// Removes the trailing comma, so "4,7," becomes "4,7" and the argument reads
					// /targets="4,7".
					strTargetList = strTargetList.TrimEnd(new char[] {','});
					String extraParamStr = String.Format("/replicate /replicationbehavior=default /targets=\"{0}\"", strTargetList);
				
					ShutdownRebootForm.Go( repl, ShutdownReboot.CommandType.SERVERSIDESCRIPT, null, extraParamStr);
				}
			}
		}

		private void HandleCopySourcePaths(object sender, EventArgs e)
		{
			WinconsoleEventArgs args = e as WinconsoleEventArgs;
			if( args == null )
				return;

			if( ! args.bFirstHandler )
				return;

			// Gather unique set of source paths
			Dictionary<int,FileReplSourcePath> sourcePathSet = new Dictionary<int,FileReplSourcePath>() ;
			IndividualPreferredServerNode prefServer;
			foreach( TreeListNode node in args.Nodes )
			{
				prefServer = node as IndividualPreferredServerNode;
				if( prefServer != null )
				{
					// Load source paths
					prefServer._currentPreferredServer.LoadSourcePaths();

					// Store them uniquely by ID
					foreach( FileReplSourcePath fileReplSourcePath in prefServer._currentPreferredServer.SourcePaths )
					{
						// Keying by ID means a path shared by several servers goes onto the
						// clipboard once; a later object with the same ID replaces the earlier
						// one.
						sourcePathSet[fileReplSourcePath.ID] = fileReplSourcePath;
					}
				}
			}

			// Build clipboard ListView
			TreeListNode.CutCopyNodes = new TreeListNodeCollection();
			SourcePathNode nodePath;
			foreach( FileReplSourcePath sourcePath in sourcePathSet.Values )
			{
				nodePath = new SourcePathNode(sourcePath );
				// The new clipboard replaces whatever was cut or copied before, including nodes
				// from other lists.
				TreeListNode.CutCopyNodes.Add( nodePath );
			}
			// Lets the form re-evaluate its buttons now that the clipboard holds source paths.
			FileReplForm.CurrentInstance.EnableButtons();

			RollingLog.Log("{0} unique source paths were added to the clipboard", TreeListNode.CutCopyNodes.Count );
		}

		private void AddSourcePaths( List<FileReplSourcePath> paths )
		{
			// The record takes the list first; the icon and row are then updated, because a server
			// that had no paths may now show the "with data" icon.
			_currentPreferredServer.AddSourcePaths( paths );
			SetImageIndex();
			this.ListView.UpdateItem(this);	// so ui gets updated
		}

		private void HandlePasteSourcePaths(object sender, EventArgs e)
		{
			WinconsoleEventArgs args = e as WinconsoleEventArgs;
			if( args == null )
				return;

			if( ! args.bFirstHandler )
				return;

			// could be a mix of source paths and preferred servers (though we'll never put that in the clipboard ourselves)
			List<FileReplSourcePath> sourcePaths = new List<FileReplSourcePath>();
			// Entries that are not SourcePathNode are ignored, so only source paths are pasted.
			foreach( TreeListNode node in TreeListNode.CutCopyNodes )
				if( node is SourcePathNode )
					sourcePaths.Add( ((SourcePathNode)node)._data ); //Accessing the data directly to avoid unneccessary calls

			// The same path list is handed to every selected server.
			foreach( TreeListNode node in args.Nodes )
			{
				if( node is IndividualPreferredServerNode )
					((IndividualPreferredServerNode)node).AddSourcePaths(sourcePaths);
			}
		}

		public override bool CanAcceptPaste
		{
			get
			{
				if( TreeListNode.CutCopyNodes == null ) 
					return false;

				// Builds a synthetic drag event so that the paste check reuses the drag-and-drop
				// rule in GetDragDropEffects.
				DragEventArgs de = new DragEventArgs(null, 0,0,0, DragDropEffects.All, DragDropEffects.Copy);
				DragDropEffects effect = GetDragDropEffects(de, TreeListNode.CutCopyNodes);

				if( effect == DragDropEffects.None )
					return false;

				return true;
			}
		}

		protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
		{
			// Allows Copy if any entry is a source path, unlike ClipboardContainsSourcePaths,
			// which tests only the first entry.
			foreach( TreeListNode node in nodes )
			{
				if( node is SourcePathNode )
					return DragDropEffects.Copy;
			}

			return DragDropEffects.None;
		}

		public override bool CanDelete
		{
			get
			{
				// Deletion is offered only while the node sits in a tree; the setter passes its
				// value to the base, but this getter ignores it.
				if (TreeView == null) return false;
				return true;
			}
			set
			{
				base.CanDelete = value;
			}
		}

		public override bool OnDelete()
		{
			// Deletes the stored record and returns true.
			CurrentPreferredServer.Delete();
			return true;
		}

		private void SetImageIndex()
		{
			// Chooses among four icons: paths with a relay, paths without a relay, a relay without
			// paths, or neither.
			int iImageIndex = 0;
			if( this.SourcePathCount > 0 )
			{
				if( CurrentPreferredServer.Replicator_Idn.HasValue &&
					CurrentPreferredServer.Replicator_Idn.GetValueOrDefault() > 0 )
					iImageIndex = (int)FRImagesEnum.preferred_server_with_sources_with_replicator; // (items -> replicator)
				else
					iImageIndex = (int)FRImagesEnum.preferred_server_with_sources_no_replicator; // Items, no Replicator
			}
			else
			{
				if( CurrentPreferredServer.Replicator_Idn.HasValue &&
					CurrentPreferredServer.Replicator_Idn.GetValueOrDefault() > 0 )
					iImageIndex = (int)FRImagesEnum.preferred_server_no_sources_with_replicator; // (no files, but has a replicator)
				else
					iImageIndex = (int)FRImagesEnum.preferred_server_no_sources_no_replicator; // No files, no Replicator
			}

			ImageIndex = SelectedImageIndex = iImageIndex;
		}
   }
#endregion
}
